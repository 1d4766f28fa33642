/*
 * Runs the shopping cart page. When a post carries Stock, Proname, Proinfo, Wholesaleone, ProUrl
 * and ProSeller, SetProduct first creates a product from those fields. Page_Load then finds or
 * creates the cart named by the OrderNo value of the Shopby cookie, adds a priced cart line and
 * raises the cart totals. On every load it binds the cart lines of kinds 1, 2 and 3 to three
 * repeaters, fills the totals, paging links and promotion data, and handles the del and editok
 * query commands. The public string helpers take ids as text and look up the product or cart line
 * again on each call; formatnewstype and Getprojectjia read infotable and project, which Page_Load
 * fills earlier in the same request. Button1_Click and Button2_Click check the cart and the
 * points, may redeem a coupon through B_Arrive, and then send the user on to a payment or order
 * page.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Profile;
using EvreTix.BLL;
using EvreTix.Model;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Dynamic;
using EvreTix.Common;
using EvreTix.Components;
using EvreTix.BLL.Shop;
using EvreTix.BLL.Helper;
using EvreTix.Shop.BLL.Pay;
using EvreTix.SQLDAL;
using EvreTix.Master;

public partial class ShopCar : Page, System.Web.SessionState.IRequiresSessionState
{
    // 实例化业务逻辑层
    protected B_Products bll = new B_Products();
    /// <summary>
    /// Used for the login lookups in Page_Load, SetProduct and the button handlers: GetLogin,
    /// GetUserByName and CheckLogin.
    /// </summary>
    protected B_User buser = new B_User();
    /// <summary>
    /// Cll handles the cart lines (M_CartPros): it adds, lists by cart id and kind, reads and
    /// deletes them. ACl below handles the cart header (M_Cart): it finds a cart by number, user id
    /// or id, and adds and updates carts.
    /// </summary>
    protected B_CartPros Cll = new B_CartPros();
    protected B_Cart ACl = new B_Cart();
    protected B_UserCart b_UserCart = new B_UserCart();
    protected B_UserCartPro b_UserCartPro = new B_UserCartPro();

    //用以操作xml文件
    protected string filename; //xml文件所在的路径
    protected XmlDocument objXmlDoc = new XmlDocument();//引入Xml对象   
    /// <summary>
    /// Filled from /config/Cartinfo.xml on every Page_Load. Its first table feeds infotable.
    /// </summary>
    protected DataSet fileset = new DataSet();
    /// <summary>
    /// Row 0 of this table holds the messageN columns, which supply the display text.
    /// formatnewstype also reads it, so it only works after Page_Load has assigned it in the same
    /// request. A missing row or column throws.
    /// </summary>
    protected DataTable infotable;

    protected B_ModelField bfield = new B_ModelField();
    protected B_Model bmode = new B_Model();
    protected B_Node bnode = new B_Node();
    /// <summary>
    /// Order of work: read the message texts, optionally add a posted product to the cart, make
    /// sure the Shopby cookie names a cart, bind and total that cart's lines, and finally act on
    /// the menu query command.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // For a visitor this may be null. Inside the add branch a null name is replaced by the
        // message32 text, and that text is then used to tell visitors from members.
        string username = buser.GetLogin().UserName;
         // The XML file is read again on each request, postbacks included. Every messageN read
         // below takes its value from the first row.
         filename = Server.MapPath("/config/Cartinfo.xml");
        fileset.ReadXml(filename);
        // DataView.Table returns the view's own table, so this is simply Tables[0].
        infotable = fileset.Tables[0].DefaultView.Table;
        //每页被选中的前缀
        string message1 = infotable.Rows[0]["message1"].ToString();
        //每页未被选中的前缀
        string message2 = infotable.Rows[0]["message2"].ToString();
        //用户购物车为空时的提示信息
        string message3 = infotable.Rows[0]["message3"].ToString();
        //删除后的等待时间提示信息
        string message4 = infotable.Rows[0]["message4"].ToString();
        // 删除失败后的等待时间提示信息
        string message5 = infotable.Rows[0]["message5"].ToString();
        //返回错误后的提示信息
        string message6 = infotable.Rows[0]["message6"].ToString();
        //用户删除批次不存在时的提示信息
        string message7 = infotable.Rows[0]["message7"].ToString();
        //库存不足时的提示信息
        string message8 = infotable.Rows[0]["message8"].ToString();
        //库存不足时的强制后退按钮
        string message9 = infotable.Rows[0]["message9"].ToString();
        //削出非法字符时的提示信息
        string message10 = infotable.Rows[0]["message10"].ToString();
        //非法字符的为空时的提示信息
        string message11 = infotable.Rows[0]["message11"].ToString();
        //用户批次不存在时的提示信息
        string message12 = infotable.Rows[0]["message12"].ToString();
        //返回首页
        string message13 = infotable.Rows[0]["message13"].ToString();
        //下一页
        string message14 = infotable.Rows[0]["message14"].ToString();
        //上一页
        string message15 = infotable.Rows[0]["message15"].ToString();
        //跳转至
        string message16 = infotable.Rows[0]["message16"].ToString();
        //页
        string message17 = infotable.Rows[0]["message17"].ToString();
        //共*页
        string message18 = infotable.Rows[0]["message18"].ToString();
        //跳转到查看变化的提示信息
        string message19 = infotable.Rows[0]["message19"].ToString();
        //0元礼品的商品性质
        string message20 = infotable.Rows[0]["message20"].ToString();
        //商品的质量不合格的备注
        string message21 = infotable.Rows[0]["message21"].ToString();
        //积分
        string message30 = infotable.Rows[0]["message30"].ToString();
        //金额
        string message31 = infotable.Rows[0]["message31"].ToString();
        //用户尚未登陆时的提示
        string message32 = infotable.Rows[0]["message32"].ToString();

        string message = "";
        // Jifenz collects points from each line's quantity rule and from each qualifying
        // promotion. It ends up in the jifen hidden field.
        int Jifenz = 0;
        string Jifens = "";
        // The form value wins over the query string. The hidden field then carries ProClass into
        // SetProduct, into the redirect links after del and editok, and into the payment button
        // handlers.
        ProClass.Value = string.IsNullOrEmpty(Request.Form["ProClass"]) ? Request.QueryString["ProClass"] : Request.Form["ProClass"];
        #region 添加
        // The add branch runs only when all six form fields are non-empty. If any one is missing,
        // nothing is created or added, but the cart is still listed below.
        if ((!string.IsNullOrEmpty(Request.Form["Stock"]) && !string.IsNullOrEmpty(Request.Form["Proname"]) && !string.IsNullOrEmpty(Request.Form["Proinfo"])
            && !string.IsNullOrEmpty(Request.Form["Wholesaleone"]) && !string.IsNullOrEmpty(Request.Form["ProUrl"]) && !string.IsNullOrEmpty(Request.Form["ProSeller"])))
        {
            // A posted Type of 2 only changes the label text. A new product is still created as
            // usual.
            if (!string.IsNullOrEmpty(Request.Form["Type"]) && DataConverter.CLng(Request.Form["Type"]) == 2)
            {
                lblProinfo.Text = "燃油机械费";
            }
            //创建商品
            int proid = SetProduct();
            if (proid > 0 && !string.IsNullOrEmpty(Request.Form["Type"]))
            {
                // The new product id is exposed in projuct only when a Type field was posted,
                // whatever its value.
                projuct.Value = proid.ToString();
            }
            //*****************************************************插入数据到数据库
            int buycount = DataConverter.CLng(Request.Form["Stock"]);
            // This carries the message text put into the query string by the del and editok
            // redirects at the end of Page_Load. It is HTML-encoded before it is shown.
            string Error = Request.QueryString["message"];
            // 如果用户尚未登陆，则当前用户是游客
            if (username == null)
            {
                // Visitors take the message32 text as their user name. It is stored on the cart
                // and the cart line, and it keeps userid at 0 below.
                username = message32;
            }
            if (!string.IsNullOrEmpty(Error))
            {
                Label1.Text = Server.HtmlEncode(Error);
            }
            // A line is added only when the quantity is positive, SetProduct returned a positive
            // id, and GetProductByUid finds at least one row for that id.
            if (buycount > 0 && proid > 0 && bll.GetProductByUid(proid).Rows.Count > 0)
            {
                // 将传来的购买商品的ID赋值给根据ID查找
                // 如果商品不为空
                M_Products probyid = bll.GetproductByid(proid);
                M_Cart Cartinfo = new M_Cart();
                M_CartPros CPinfo = new M_CartPros();
                //匿名为0
                int userid = 0;
                //会员才可以操作
                if (username != message32)
                {
                    // Only members are looked up by name. userid stays 0 for visitors, so all
                    // visitors share the cart lookup by user id 0 below.
                    M_UserInfo miu = buser.GetUserByName(username);
                    userid = miu.UserID;
                }               
                // 判断是否已经有这个表体了，如果没有，那么新建一个表体
                // Cookies不存在，或者Cookie[OrderNo]为空的情况 
                if (((System.Web.HttpContext.Current.Request.Cookies["Shopby"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == "")))
                {
                    //获取当前用户购物车是否存在并返回购物车
                    M_Cart mcl = ACl.GetCartByUserId(userid);
                    // When the request has no cart number, the user's stored cart is reused. Its
                    // number is written to the response cookie and copied into Request.Cookies, so
                    // the checks and reads later in this same request see it.
                    if ((mcl != null && mcl.ID > 0))
                    {
                        string mclcartno = mcl.Cartid;
                        // The response Cookies indexer creates the Shopby cookie if it is absent.
                        // Request.Cookies.Set then replaces the request copy, because later code
                        // reads only Request.Cookies.
                        System.Web.HttpContext.Current.Response.Cookies["Shopby"]["OrderNo"] = mclcartno;
                        Request.Cookies.Set(Response.Cookies["Shopby"]);
                    }
                }
                // 判断是否已经有这个表体了，如果没有，那么新建一个表体
                // 还是这样，Cookies存在，但Cookie[OrderNo]为空的情况  
                if (((System.Web.HttpContext.Current.Request.Cookies["Shopby"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == "")))
                {
                    // 将购物车号和COOKIES写入
                    string Nnoid = "";
                    // A new cart number starts from "CT" followed by the year, month, day, hour,
                    // minute, second and millisecond as plain numbers, not zero-padded.
                    Nnoid = "CT" + Convert.ToString(System.DateTime.Now.Year) +
                            Convert.ToString(System.DateTime.Now.Month) +
                            Convert.ToString(System.DateTime.Now.Day) +
                            Convert.ToString(System.DateTime.Now.Hour) +
                            Convert.ToString(System.DateTime.Now.Minute) +
                            Convert.ToString(System.DateTime.Now.Second) +
                            Convert.ToString(DateTime.Now.Millisecond);
                    // Three StringHelper.MD5A results joined with hyphens form the cart number.
                    // The inputs are the timestamp string, the current time text and the user
                    // name, each with its own pair of numeric arguments.
                    string MD5AStr = StringHelper.MD5A(Nnoid, 10, 6);
                    string timeStr = System.DateTime.Now.ToString();
                    string MDATimeStr = StringHelper.MD5A(timeStr, 5, 10);
                    string MD5ANameStr = StringHelper.MD5A(username, 5, 10);
                    string cartNo = MD5AStr + "-" + MDATimeStr + "-" + MD5ANameStr;
                    //设置购物车Cookies编号
                    System.Web.HttpContext.Current.Response.Cookies["Shopby"]["OrderNo"] = cartNo;
                    // This is the same copy into Request.Cookies as above, so NoCart on the next
                    // line reads the number just created.
                    Request.Cookies.Set(Response.Cookies["Shopby"]);
                }
                // At this point OrderNo holds the number from the request, from the user's stored
                // cart, or the newly built one.
                string NoCart = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"];
                DataTable shoptable = ACl.FondCartno(NoCart);
                int id;
                string cartUser;
                string cartCno;
                int cartUserid;
                DateTime cartAddtime;
                double cartMoney;
                int cartPronum;
                // When no cart row has this number yet, one is inserted with zero money and
                // quantity. It is then read back by number to get the id the database assigned,
                // and that id is what the cart line links to.
                if ((shoptable.Rows.Count < 1))
                {
                    Cartinfo.ID = 0;
                    Cartinfo.Username = username;
                    Cartinfo.Cartid = NoCart;
                    Cartinfo.userid = userid ;
                    Cartinfo.Addtime = System.DateTime.Now;
                    Cartinfo.Getip = getIP();
                    Cartinfo.AllMoney = 0;
                    Cartinfo.Pronum = 0;
                    ACl.Add(Cartinfo);
                    DataTable newshoptable = ACl.FondCartno(NoCart);
                    // 默认购物车表

                    id = DataConverter.CLng(newshoptable.Rows[0]["id"].ToString());
                    cartUser = newshoptable.Rows[0]["Username"].ToString();
                    cartCno = newshoptable.Rows[0]["Cartid"].ToString();
                    cartUserid = DataConverter.CLng(newshoptable.Rows[0]["Userid"].ToString());
                    cartAddtime = DataConverter.CDate(newshoptable.Rows[0]["Addtime"].ToString());
                    cartMoney = DataConverter.CDouble(newshoptable.Rows[0]["AllMoney"].ToString());
                    cartPronum = DataConverter.CLng(newshoptable.Rows[0]["Pronum"].ToString());
                }
                else
                {
                    // 默认购物车表
                    id = DataConverter.CLng(shoptable.Rows[0]["id"].ToString());
                    cartUser = shoptable.Rows[0]["Username"].ToString();
                    cartCno = shoptable.Rows[0]["Cartid"].ToString();
                    cartUserid = DataConverter.CLng(shoptable.Rows[0]["Userid"].ToString());
                    cartAddtime = DataConverter.CDate(shoptable.Rows[0]["Addtime"].ToString());
                    cartMoney = DataConverter.CDouble(shoptable.Rows[0]["AllMoney"].ToString());
                    cartPronum = DataConverter.CLng(shoptable.Rows[0]["Pronum"].ToString());
                }
                //计算单价+数量=总价格
                double danjia = 0;
                double Prozongjia = 0;
                // Buyzong is the posted Stock quantity. It becomes the line quantity and is added
                // to the cart's Pronum.
                int Buyzong = buycount;
                //商品的阶梯价格
                danjia = probyid.LinPrice;
                //判断积分现价为0
                if (probyid.ProClass == 3)
                {
                    danjia = probyid.PointVal;
                }
                // Recommend works as a percent discount on the unit price, and dividing by 100.0
                // keeps the fraction. Example: LinPrice 50 with Recommend 10 gives 45. For
                // ProClass 3 the unit price is PointVal instead of LinPrice.
                danjia -= danjia * (probyid.Recommend / 100.0);
                // This is the pre-adjustment total. Example: 45 times quantity 3 gives 135.
                double Prozongjiacount = danjia * Buyzong;

                int price_type = probyid.Rateset;//商品的价格类型
                double price_lilv = probyid.Rate;//商品价格浮动比例
                // The switch picks how Rate changes that total. With 135 and Rate 20: case 1 gives
                // 108, case 3 gives 162, and cases 2 and 4 keep 135. Any other Rateset leaves
                // Prozongjia at 0. Products made by SetProduct always have Rateset 1.
                switch (price_type)
                {
                    case 1://市场价+商品价格浮动比例=总价格
                        Prozongjia = Prozongjiacount - (Prozongjiacount * (price_lilv / 100));
                        break;
                    case 2://商品价格=总价格
                        Prozongjia = Prozongjiacount;
                        break;
                    case 3://商品价格+商品价格浮动比例=总价格
                        Prozongjia = Prozongjiacount + (Prozongjiacount * (price_lilv / 100));
                        break;
                    case 4://会员价格=总价格
                        Prozongjia = Prozongjiacount;
                        break;
                }
                //购物车加载批次
                CPinfo.Addtime = System.DateTime.Now;
                // CartID ties the line to the cart row found or created above, by its numeric id
                // rather than by the cart number.
                CPinfo.CartID = id;
                CPinfo.ProID = probyid.ID;
                CPinfo.Pronum = Buyzong;
                // Shijia keeps the unit price after the Recommend discount but before the Rateset
                // adjustment. getprojia uses it with Pronum for points products.
                CPinfo.Shijia = danjia;
                CPinfo.Danwei = probyid.ProUnit;
                CPinfo.Proname = probyid.Proname;
                // The line money is the Rateset-adjusted total. The cart-level sum and alljiage
                // are built from this value.
                CPinfo.AllMoney = Prozongjia;
                CPinfo.Username = username;
                CPinfo.Bindpro = "";//批次是否包含有无
                CPinfo.ProSeller = probyid.ProSeller;
                // Request's default indexer searches the query string, form, cookies and server
                // variables, so Attribute may come from any of them.
                CPinfo.Attribute = Request["Attribute"];
                // The product's stock is read before the line is inserted, and it is passed with
                // the product id to ProUpStock after the insert.
                int ProStock = probyid.Stock;
                Cll.Add(CPinfo);
                //减去库存量
                bll.ProUpStock(probyid.ID, ProStock);

                //购物车编号列表
                Cartinfo.ID = id;
                Cartinfo.Username = cartUser;
                Cartinfo.Cartid = cartCno;
                Cartinfo.userid = cartUserid;
                Cartinfo.Addtime = cartAddtime;
                Cartinfo.Getip = getIP();
                // The cart totals are the values read before the insert plus this line. Example: a
                // cart with 200 and 4 items plus a line of 108 and 3 becomes 308 and 7.
                Cartinfo.AllMoney = cartMoney + Prozongjia;
                Cartinfo.Pronum = cartPronum + Buyzong;
                ACl.Update(Cartinfo);

                message = message3 + Jifens + message5;
            }
        }
        #endregion
        // This runs on every load, whether or not something was added. A logged-in user who
        // arrives without the cookie gets their stored cart number, copied into the request so the
        // listing below finds it.
        if (System.Web.HttpContext.Current.Request.Cookies["Shopby"] == null || System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == null || System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == "")
        {
            M_Cart mcl = ACl.GetCartByUserId(buser.GetLogin().UserID);
            if ((mcl != null && mcl.ID > 0))
            {
                string mclcartno = mcl.Cartid;
                System.Web.HttpContext.Current.Response.Cookies["Shopby"]["OrderNo"] = mclcartno;
                Request.Cookies.Set(Response.Cookies["Shopby"]);
            }
        }
        // The whole listing and the menu commands need a non-null OrderNo. The inner check also
        // rejects an empty one.
        if (System.Web.HttpContext.Current.Request.Cookies["Shopby"] != null && System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] != null)
        {
            if (!string.IsNullOrEmpty(System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString()))
            {
                //变量用于取该页码的值的时候进行判断，如果字符型转换成整型失败，则用一个初始值为1页码数。
                int CurrentPage = 0;
                int getCurrentPage;
                // The page number comes from the DropDownList1 post, or else from the CurrentPage
                // query value. A missing value converts to 0, and non-numeric text makes
                // Convert.ToInt32 throw.
                if (Request.Form["DropDownList1"] != null)
                {
                    getCurrentPage = System.Convert.ToInt32(Request.Form["DropDownList1"]);
                }
                else
                {
                    getCurrentPage = System.Convert.ToInt32(Server.HtmlEncode(Request.QueryString["CurrentPage"]));
                }
                if (getCurrentPage > 0)
                {
                    CurrentPage = getCurrentPage;
                }
                // Zero and negative values become 1. The first-page link passes 0 for this reason.
                // Example: ?Currentpage=0 gives page 1.
                if (CurrentPage <= 0)
                    CurrentPage = 1;

                //获取购物车Cookies编号
                string NoCart = Server.HtmlEncode(System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString());

                // 购物车总体信息表
                DataTable shoptableno = ACl.FondCartno(NoCart);
                // 是否超过0
                if (shoptableno.Rows.Count > 0)
                {
                    // Each of the three GetCartProCartID calls below uses this id with kind 1, 2
                    // or 3, and each feeds its own repeater and total.
                    int cartId = DataConverter.CLng(shoptableno.Rows[0]["id"]);
                    // 购物车加载信息表
                    DataTable newPagestable = Cll.GetCartProCartID(cartId, 1);

                    //返回购物车的普通批次
                    PagedDataSource pps_shop = new PagedDataSource();
                    pps_shop.DataSource = newPagestable.DefaultView;
                    pps_shop.AllowPaging = true;
                    // Only kind 1 lines are paged, ten per page. Kinds 2 and 3 are bound through
                    // PagedDataSource without AllowPaging, so all their rows appear.
                    pps_shop.PageSize = 10;

                    //用变量的纪录显示的第几页
                    pps_shop.CurrentPageIndex = CurrentPage - 1;

                    cartinfo.DataSource = pps_shop;
                    cartinfo.DataBind();

                    //返回购物车的特价批次
                    DataTable tejiatable = Cll.GetCartProCartID(cartId, 2);
                    // The kind 2 and kind 3 blocks are hidden through an inline style when they
                    // have no rows. They are still bound, and an empty table binds no items.
                    if (tejiatable == null || tejiatable.Rows.Count == 0)
                    {
                        tejia.Style.Value = "display:none;";
                    }
                    PagedDataSource pps_tejia = new PagedDataSource();
                    pps_tejia.DataSource = tejiatable.DefaultView;
                    cartinfo2.DataSource = pps_tejia;
                    cartinfo2.DataBind();

                    //返回购物车的积分批次
                    DataTable jifenpitable = Cll.GetCartProCartID(cartId, 3);
                    if (jifenpitable == null || jifenpitable.Rows.Count == 0)
                    {
                        jifensp.Style.Value = "display:none;";
                    }
                    PagedDataSource pps_jifen = new PagedDataSource();
                    pps_jifen.DataSource = jifenpitable.DefaultView;
                    cartinfo3.DataSource = pps_jifen;
                    cartinfo3.DataBind();

                    int newitems = newPagestable.DefaultView.Count;//普通批次个数
                    int tuijianitems = tejiatable.DefaultView.Count;//特间批次个数
                    // Allnum counts cart lines, not item quantities. Example: 4 normal, 1 special
                    // and 2 points lines give 7. The payment buttons treat an empty or "0" value
                    // as an empty cart.
                    Allnum.Text = (newitems + tuijianitems + jifenpitable.DefaultView.Count).ToString();//共有多少个商品批次

                    //封装分页信息
                    int totalPageCount = pps_shop.PageCount;//总页数
                    int newGetpage = CurrentPage - 1;
                    int Downnum = CurrentPage + 1;
                    int Lastpage = totalPageCount;
                    //防止跳转过页码
                    if (totalPageCount <= CurrentPage)
                    {
                        Downnum = totalPageCount;
                        Downpage.Enabled = false;
                    }
                    else
                    {
                        Downpage.Enabled = true;
                    }
                    // Nextpage targets CurrentPage-1, and is disabled and clamped to 0 on page 1.
                    // A target of 0 is turned back into page 1 by the check above.
                    if (newGetpage <= 0)
                    {
                        newGetpage = 0;
                        Nextpage.Enabled = false;
                    }
                    else
                    {
                        Nextpage.Enabled = true;
                    }

                    // These labels carry raw anchor HTML. The links use the key Currentpage, which
                    // still matches the CurrentPage read above because QueryString lookups ignore
                    // case.
                    Toppage.Text = "<a href=?Currentpage=0>" + message13 + "</a>";
                    Nextpage.Text = "<a href=?Currentpage=" + newGetpage.ToString() + ">" + message14 + "</a>";
                    Downpage.Text = "<a href=?Currentpage=" + Downnum.ToString() + ">" + message15 + "</a>";
                    Endpage.Text = "<a href=?Currentpage=" + Lastpage.ToString() + ">" + message16 + "</a>";

                    Nowpage.Text = CurrentPage.ToString();
                    PageSize.Text = totalPageCount.ToString();
                    pagess.Text = pps_shop.PageSize.ToString();

                    //给下拉列表框添加数量
                    if (!this.IsPostBack)
                    {
                        for (int i = 1; i <= totalPageCount; i++)
                        {
                            DropDownList1.Items.Add(i.ToString());//添加首页转到的数量
                        }
                    }
                    //根据取出商品价格
                    int dtCount = newPagestable.Rows.Count;
                    int tuijianCount = tejiatable.Rows.Count;
                    double addresult = 0;
                    double zongjia = 0;
                    double tuijianzongjia = 0;
                    // These totals sum AllMoney over every kind 1 and kind 2 row, not just the
                    // rows on the current page.
                    for (int j = 0; j < dtCount; j++)
                    {
                        zongjia = zongjia + System.Convert.ToDouble(newPagestable.Rows[j]["AllMoney"]);
                    }
                    for (int j = 0; j < tuijianCount; j++)
                    {
                        tuijianzongjia = tuijianzongjia + System.Convert.ToDouble(tejiatable.Rows[j]["AllMoney"]);
                    }

                    addresult = zongjia + tuijianzongjia;
                    // The result is rounded to two places, and ".00" is appended only when the
                    // text has no decimal point. Example: 135 shows "135.00", but 12.5 stays
                    // "12.5". The payment buttons parse this text with Convert.ToDecimal.
                    addresult = System.Math.Round(addresult, 2);
                    string addresults = addresult.ToString();
                    if (addresults.IndexOf(".") == -1)
                    { addresults = addresults + ".00"; }
                    alljiage.Text = addresults;

                    int jifentable = jifenpitable.Rows.Count;
                    double jifenzongjia = 0;
                    // Kind 3 lines are totalled on their own into alljifen. The buttons compare
                    // that total with the user's points, separately from alljiage.
                    for (int j = 0; j < jifentable; j++)
                    {
                        jifenzongjia = jifenzongjia + System.Convert.ToDouble(jifenpitable.Rows[j]["AllMoney"]);
                    }
                    //根据取出商品价格

                    jifenzongjia = System.Math.Round(jifenzongjia, 2);
                    string jifenzongjias = jifenzongjia.ToString();
                    if (jifenzongjias.IndexOf(".") == -1)
                    { jifenzongjias = jifenzongjias + ".00"; }
                    alljifen.Text = jifenzongjias;

                    /***************************************************根据促销方案推出调的商品***********************************************/
                    string proPreferential = string.Empty;//商品促销信息
                    // promoids and giftpros are comma-terminated id lists, such as "4,7,". Each is
                    // wrapped in commas before a search, so only whole ids match.
                    string promoids = string.Empty;//已判断的促销方案编号
                    string orderPreferential = string.Empty;//订单促销信息
                    string giftpros = string.Empty;//可换购的礼品编号
                    //普通批次
                    for (int j = 0; j < newPagestable.Rows.Count; j++)
                    {
                        int ProIDThe = DataConverter.CLng(newPagestable.Rows[j]["ProID"].ToString());
                        M_Products NewProduct = bll.GetproductByid(ProIDThe);
                        int ProjectType = NewProduct.ProjectType;//商品的促销方案
                        // Only ProjectType 2 to 7 add a text line. Any other value adds nothing.
                        switch (ProjectType)
                        {
                            case 2://买NUM送一件同样商品
                                proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + NewProduct.ProjectPronum + " 件" + NewProduct.Proname + " 可以送一件" + NewProduct.Proname + "</font></ul>";
                                break;
                            case 3://买数量送商品
                                proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + NewProduct.ProjectPronum + " 件" + NewProduct.Proname + " 可以送一件" + NewProduct.PesentNames + "</font></ul>";
                                break;
                            case 4://买NUM送
                                proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + NewProduct.ProjectPronum + " 件同样商品:" + NewProduct.Proname + "</font></ul>";
                                break;
                            case 5://买NUM送
                                proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + NewProduct.ProjectPronum + " 件" + NewProduct.PesentNames + "</font></ul>";
                                break;
                            case 6://加钱送
                                proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　加 " + NewProduct.ProjectMoney + " 元钱 送一件" + NewProduct.PesentNames + "</font></ul>";
                                break;
                            case 7://满钱送
                                proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　满 " + NewProduct.ProjectMoney + " 元钱 送一件" + NewProduct.PesentNames + "</font></ul>";
                                break;
                        }

                        //获取商品积分促销信息
                        if (NewProduct.IntegralNum > 0 && (NewProduct.IntegralNum <= DataConverter.CLng(newPagestable.Rows[j]["Pronum"].ToString())))
                        {
                            proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　购买" + NewProduct.IntegralNum + "件 " + NewProduct.Proname + " 可以得到 " + NewProduct.Integral + " 积分</font></ul>";
                            Jifenz = Jifenz + ((DataConverter.CLng(newPagestable.Rows[j]["Pronum"]) / NewProduct.IntegralNum) * NewProduct.Integral);
                        }
                        B_Promotions bpp = new B_Promotions();
                        //获取商品的促销方案
                        string presets = NewProduct.Preset;
                        // Preset holds the product's promotion ids separated by commas. Each id is
                        // handled at most once per request across all lines.
                        string[] strArr = presets.Split(',');
                        //获取商品的促销商品
                        string promoword = "";
                        for (int p = 0; p < strArr.Length; p++)
                        {
                            //获取出来的商品进行从促销商品那边的判断
                            string bijiao = "," + promoids + ",";
                            // The dedupe works by comma wrapping. Example: with promoids "4,7,"
                            // the searched text is ",4,7,,", so ",7," is found and promotion 7 is
                            // skipped, while ",1," is not found.
                            if (bijiao.IndexOf("," + strArr[p] + ",") == -1)
                            {
                                promoids = promoids + strArr[p] + ",";
                                //根据促销商品编号调出促销信息
                                M_Promotions promoinfo = bpp.GetPromotionsByid(DataConverter.CLng(strArr[p]));
                                double Pricetop = promoinfo.Pricetop;
                                double Priceend = promoinfo.Priceend;
                                int GetPresent = promoinfo.GetPresent;
                                double Presentmoney = promoinfo.Presentmoney;
                                int IntegralTure = promoinfo.IntegralTure;
                                int Integral = promoinfo.Integral;
                                string PromoProlist = promoinfo.PromoProlist;
                                DateTime Promostart1 = promoinfo.Promostart;
                                DateTime Promoend1 = promoinfo.Promoend;
                                // A promotion applies only strictly inside its time window, and
                                // only when the kind 1 plus kind 2 total lies strictly between
                                // Pricetop and Priceend. Example: with 100 and 500, a total of 308
                                // qualifies and a total of exactly 100 does not.
                                if (System.DateTime.Now > Promostart1 && System.DateTime.Now < Promoend1 && addresult > Pricetop && addresult < Priceend)
                                {
                                    if (!string.IsNullOrEmpty(PromoProlist))
                                    {
                                        promoword = "可以获得下礼品中任一款";
                                        if (!string.IsNullOrEmpty(PromoProlist))
                                        {
                                            // A list with commas is split, and a single id is
                                            // handled alone. Both paths add each gift id to
                                            // giftpros only once, using the same comma-wrapped
                                            // test.
                                            if (PromoProlist.IndexOf(",") > -1)
                                            {
                                                string[] giftids = PromoProlist.Split(',');
                                                for (int a = 0; a < giftids.Length; a++)
                                                {
                                                    string giftprostr = "," + giftpros + ",";
                                                    if (giftprostr.IndexOf("," + giftids[a] + ",") == -1)
                                                    {
                                                        giftpros = giftpros + giftids[a] + ",";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                string giftprostr = "," + giftpros + ",";
                                                if (giftprostr.IndexOf("," + PromoProlist + ",") == -1)
                                                {
                                                    giftpros = giftpros + PromoProlist + ",";
                                                }
                                            }
                                        }
                                    }
                                    // When an upgrade price is set and GetPresent is 1, this
                                    // wording replaces the gift wording. The amount is formatted
                                    // with {0:C}, so it follows the current culture's currency
                                    // format.
                                    if (Presentmoney > 0 && GetPresent == 1)
                                    {
                                        promoword = "可以" + string.Format("{0:C}", Presentmoney) + "元超值换购以下礼品中任一款";
                                    }
                                    // The promotion's points are added once per request, because
                                    // the promoids dedupe stops a second visit. "并" joins them to
                                    // any earlier wording.
                                    if (IntegralTure == 1)
                                    {
                                        if (!string.IsNullOrEmpty(promoword))
                                        {
                                            promoword += "并";
                                        }
                                        promoword += "获得 " + Integral + " 积分";
                                        Jifenz = Jifenz + Integral;
                                    }
                                    // A promotion that qualifies but produces no wording adds
                                    // nothing to orderPreferential.
                                    if (!string.IsNullOrEmpty(promoword))
                                    {
                                        orderPreferential = orderPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　" + Pricetop + "≤订单总价格＜" + Priceend + " 可享受 [" + promoinfo.Promoname + "]: " + promoword + "</font></ul>";
                                    }
                                }
                            }
                        }
                    }
                    // project keeps the comma-terminated giftpros list, for example "12,15,".
                    // Getprojectjia reads it back later in the same request.
                    project.Value = giftpros;
                    jifen.Value = Jifenz.ToString();
                }
            }
            /****************************************************购物车底部所用方式*************************************************************/
            string menu = Server.HtmlEncode(Request.QueryString["menu"]);
            // cid names the cart line for del. For editok it is only echoed in the message.
            int cartlineid = DataConverter.CLng(Server.HtmlEncode(Request.QueryString["cid"]));
            // The menu commands run on any load that has a cart cookie, after the listing, whether
            // or not that cart row was found.
            switch (menu)
            {
                case "del":
                    M_CartPros CPinfon = Cll.GetCartProByid(cartlineid);
                    int CPinfocatid = CPinfon.CartID;
                    int CPinfoprona = CPinfon.Pronum;
                    M_Cart Cartinfon = ACl.GetCartByid(CPinfocatid);
                    // A line is removed only when its cart's number equals the caller's cookie
                    // value. Otherwise the switch just ends.
                    if (Cartinfon.Cartid != Request.Cookies["Shopby"]["OrderNo"])//只能删除自己购物车的批次
                        break;
                    int CartPcount = Cartinfon.Pronum;
                    // The cart quantity is clamped at 0, and the cart money is reduced by the line
                    // money without clamping. Example: Pronum 7 minus a line of 3 gives 4.
                    int PValCount = CartPcount - CPinfoprona;
                    if (PValCount < 0)
                    {
                        PValCount = 0;
                    }
                    M_Cart Cartinfo = new M_Cart();
                    Cartinfo.ID = Cartinfon.ID;
                    Cartinfo.Username = Cartinfon.Username;
                    Cartinfo.Cartid = Cartinfon.Cartid;
                    Cartinfo.userid = Cartinfon.userid;
                    Cartinfo.Addtime = Cartinfon.Addtime;
                    Cartinfo.Getip = getIP();
                    Cartinfo.AllMoney = Cartinfon.AllMoney - CPinfon.AllMoney;
                    Cartinfo.Pronum = PValCount;
                    // The cart totals are written before the line is deleted. Both use values read
                    // at the start of this case.
                    ACl.Update(Cartinfo);
                    Cll.DeleteByID(cartlineid);
                    message = message17 + cartlineid + message19;
                    // Response.Redirect ends the response by default, so the break after it is not
                    // reached. The message text arrives back as the message query value, which the
                    // add branch shows in Label1.
                    Response.Redirect("ShopCar.aspx?message=" + message + "&ProClass=" + ProClass.Value);
                    break;
                case "edit":
                    break;
                case "editok":
                    // editok changes no data. It only redirects with the message17-style text
                    // built from message18, the line id and message19.
                    message = message18 + cartlineid + message19;
                    Response.Redirect("ShopCar.aspx?message=" + message + "&ProClass=" + ProClass.Value);
                    break;
            }
        }
    }
    //获取客户端的IP
    public string getIP()
    {
        string result = String.Empty;
        result = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

        if (result == null || result == String.Empty)
        {
            result = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
        }

        if (result == null || result == String.Empty)
        {
            result = System.Web.HttpContext.Current.Request.UserHostAddress;
        }

        if (result == null || result == String.Empty)
        {
            return "0.0.0.0";
        }

        return result;
    }

    //返回商品图片
    public string getproimg(string proid)
    {
        int proidd = DataConverter.CLng(proid);
        M_Products probyid = bll.GetproductByid(proidd);
        string imghtml = "";
        string thumbpath = probyid.Thumbnails;//图片的相对路径地址
        if (!string.IsNullOrEmpty(thumbpath))
        {
            // The path is lowercased both for the extension test and in the output. Example:
            // "Photos/A.JPG" is emitted as "photos/a.jpg".
            thumbpath = thumbpath.ToLower();
        }
        if (!string.IsNullOrEmpty(thumbpath))
        {
            // .gif, .jpg or .png anywhere in the path counts, not only at the end. Other paths,
            // and empty ones, get the nopic.gif placeholder at 60 by 45.
            if ((thumbpath.IndexOf(".gif") > -1) || (thumbpath.IndexOf(".jpg") > -1) || (thumbpath.IndexOf(".png") > -1))
            {
                imghtml = "<img src=\"../../" + Server.HtmlEncode(thumbpath) + "\" width=60 height=45>";
            }
            else
            {
                imghtml = "<img src=../../UploadFiles/nopic.gif width=60 height=45>";
            }
        }
        else
        {
            imghtml = "<img src=../../UploadFiles/nopic.gif width=60 height=45>";
        }
        return imghtml;
    }
    /// <summary>
    /// Returns the green tag only when the product has Priority 1 and a positive Propeid. Otherwise
    /// it returns an empty string.
    /// </summary>
    public string GetProtype(string id)
    {
        int pid = DataConverter.CLng(id);
        M_Products pinfo = bll.GetproductByid(pid);
        int priority = pinfo.Priority, propeid = pinfo.Propeid;
        if (priority == 1 && propeid > 0)
        {
            return "<font color=green>[绑]</font>";
        }
        else
        {
            return "";
        }
    }
    //返回购物车的特价活动
    public string Getprojectjia(string proid)
    {
        // Builds a select named projiectjiage plus proid. Each entry of project.Value is looked up
        // with GetPromotionsByid, and an option valued at Presentmoney is added when that record's
        // PromoProlist contains proid. An empty list returns "" with no select at all.
        B_Promotions bpp = new B_Promotions();
        //获取当前商品选使用的促销方案
        string promolist = project.Value;
        // The outer commas are trimmed. Example: "12,15," becomes "12,15", which takes the split
        // path, while "12" takes the single lookup.
        promolist = promolist.TrimEnd(',');
        promolist = promolist.TrimStart(',');
        string selecthtml = "";
        if (!string.IsNullOrEmpty(promolist))
        {
            selecthtml = "<select name=\"projiectjiage" + proid + "\">";
            if (promolist.IndexOf(",") > -1)
            {
                string[] promoids = promolist.Split(',');
                for (int x = 0; x < promoids.Length; x++)
                {
                    M_Promotions promoinfo = bpp.GetPromotionsByid(DataConverter.CLng(promoids[x]));
                    string giftlist = "," + promoinfo.PromoProlist + ",";
                    // Comma wrapping makes only whole ids match. Example: proid 5 matches ",3,5,"
                    // but not ",35,".
                    if (giftlist.IndexOf("," + proid + ",") > -1)
                    {
                        selecthtml = selecthtml + "<option value=" + promoinfo.Presentmoney + ">" + string.Format("{0:C}", promoinfo.Presentmoney) + "</option>";
                    }
                }
            }
            else
            {
                M_Promotions promoinfo = bpp.GetPromotionsByid(DataConverter.CLng(promolist));
                string giftlist = "," + promoinfo.PromoProlist + ",";
                if (giftlist.IndexOf("," + proid + ",") > -1)
                {
                    selecthtml = selecthtml + "<option value=" + promoinfo.Presentmoney + ">" + string.Format("{0:C}", promoinfo.Presentmoney) + "</option>";
                }
            }
            selecthtml = selecthtml + "</select>";
        }
        return selecthtml;
    }

    /// <summary>
    /// Returns the product's unit text for the given id string.
    /// </summary>
    public string getProUnit(string proid)
    {
        int proidd = DataConverter.CLng(proid);
        M_Products probyid = bll.GetproductByid(proidd);
        return probyid.ProUnit;
    }

    /// <summary>
    /// Returns the product's Proinfo text for the given id string.
    /// </summary>
    public string getProinfo(string proid)
    {
        int proidd = DataConverter.CLng(proid);
        M_Products probyid = bll.GetproductByid(proidd);
        return probyid.Proinfo;
    }

    /// <summary>
    /// Returns a price as text: type "1" gives ShiPrice and "2" gives LinPrice, both rounded to two
    /// places, and "3" gives PointVal unrounded. Any other type gives "0.00".
    /// </summary>
    public string getjiage(string type, string proid)
    {
        int proidd = DataConverter.CLng(proid);
        M_Products probyid = bll.GetproductByid(proidd);
        string result = "";
        if (type == "1")
        {
            //市场价
            double roundShiPrice = System.Math.Round(probyid.ShiPrice, 2);
            result = roundShiPrice.ToString();
        }
        else if (type == "2")
        {
            //批发价
            result = System.Math.Round(probyid.LinPrice, 2).ToString();
        }
        if (type == "3")
        {
            //积分价
            result = probyid.PointVal.ToString();
        }
        // ".00" is appended only to text without a decimal point. Example: LinPrice 19.999 rounds
        // to 20 and shows "20.00", while 12.5 stays "12.5".
        if (result.IndexOf(".") == -1)
        {
            if (result == "")
            { result = "0.00"; }
            else
            {
                result = result + ".00";
            }
        }
        return result;
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    public string getShu(string num)
    {
        return num;
    }

    public string formatnewstype(string proid)
    {
        int proidd = DataConverter.CLng(proid);
        M_Products  probyid = bll.GetproductByid(proidd);
        //商品质量 0是合格产品 1是非合格产品 2是0元礼物
        int newstype = probyid.ProClass;
        string newstypename = "";//定义为空
        // ProClass 2 shows message20 in red, 1 shows message21 in blue and 3 shows message33 in
        // blue. Any other value shows nothing. The texts come from infotable, which Page_Load
        // fills.
        if (newstype == 2)
        {
            newstypename = "<font color=red>" + infotable.Rows[0]["message20"].ToString() + "</font>";
        }
        else
            if (newstype == 1)
            {
                newstypename = "<font color=blue>" + infotable.Rows[0]["message21"].ToString() + "</font>";
            }
            else if (newstype == 3)
            {
                newstypename = "<font color=blue>" + infotable.Rows[0]["message33"].ToString() + "</font>";
            }
        return newstypename;
    }

    /****************************************************获取方案的折扣*************************************************************/
    public string getproscheme(string cid)
    {
        // Finds the discount for a cart line. It looks for a scheme keyed by the product id, and
        // if there is none, by the product's ModelID. It then asks SelectAgioList for that scheme
        // and the line quantity.
        int cids = DataConverter.CLng(cid);
        M_CartPros CParr = Cll.GetCartProByid(cids);
        M_Products lineproduct = bll.GetproductByid(CParr.ProID);
        B_Scheme schemebll = new B_Scheme();
        B_SchemeInfo scinfo = new B_SchemeInfo();
        DataTable agiotable = new DataTable();
        int zhekou = 100;
        DataTable schemetable = schemebll.GetID(lineproduct.ID.ToString());
        if (schemetable.Rows.Count > 0)
        {
            agiotable = scinfo.SelectAgioList(schemetable.Rows[0]["ID"].ToString(), CParr.Pronum);
        }
        else
        {
            schemetable = schemebll.GetID(lineproduct.ModelID.ToString());
            if (schemetable.Rows.Count > 0)
            {
                agiotable = scinfo.SelectAgioList(schemetable.Rows[0]["ID"].ToString(), CParr.Pronum);
            }
        }
        // SIAgio of the first row is used, and the default of 100 means no discount. Dividing by
        // 10.0 gives a tenths value: 100 returns "10" and 85 returns "8.5".
        if (agiotable.Rows.Count > 0)
        {
            zhekou = DataConverter.CLng(agiotable.Rows[0]["SIAgio"].ToString());
        }
        return (zhekou / 10.0).ToString();
    }
    //批准折扣价的价格显示
    public string getprojia(string cid)
    {
        // Line money with the scheme discount applied, formatted to two decimals.
        int cids = DataConverter.CLng(cid);
        string result = "";
        M_CartPros CParr = Cll.GetCartProByid(cids);
        M_Products CPpro = bll.GetproductByid(CParr.ProID);
        double linemoney = System.Math.Round(CParr.AllMoney, 2);//添加总价格
        if (CPpro.ProClass == 3)
        {
            // For points products the line value is rebuilt as Shijia times Pronum instead of the
            // stored AllMoney.
            linemoney = CParr.Shijia * CParr.Pronum;
        }
        double projectschemes = DataConverter.CDouble(getproscheme(cid));
        // The tenths value from getproscheme is scaled back to a factor. Example: 108 with "8.5"
        // gives 108 × 8.5 × 0.1 = 91.80, and with no scheme the value stays 108.00.
        linemoney = linemoney * projectschemes * 0.1;
        result = linemoney.ToString("F2");
        return result;
    }

    //根据商品加载的时候查出价格并四精五入的准确性
    public string shijia(string jiage)
    {
        // Rounds the text price to two places and appends ".00" only when there is no decimal
        // point. Example: "7" becomes "7.00" and "7.456" becomes "7.46".
        double money = DataConverter.CDouble(jiage);
        double roundmoney = System.Math.Round(money, 2);
        string moneystr = roundmoney.ToString();
        if (moneystr.IndexOf(".") == -1)
        {
            moneystr = moneystr + ".00";
        }
        return moneystr;
    }

    /// <summary>
    /// Creates a product from the posted form and returns the id from AddCommodities. Page_Load
    /// treats only a positive id as success. Members are recorded as AddUser through a Base64
    /// decode of their name, and visitors as a fixed visitor label.
    /// </summary>
    private int SetProduct()
    {
        string username = "";
        if (buser.CheckLogin())
            username = StringHelper.Base64StringDecode(buser.GetLogin().UserName);
        else
            username = "游客";
        //添加商品
        int proid = 0;
        M_Products productinfo = new M_Products();
        productinfo.Class = 0;
        productinfo.Proname = Server.HtmlEncode(Request.Form["Proname"]);
        productinfo.ServerType = 3;
        // ProClass comes from the hidden field set at the start of Page_Load. Zero, negative and
        // unparseable values all become 1.
        productinfo.ProClass = DataConverter.CLng(ProClass.Value) <= 0 ? 1 : DataConverter.CLng(ProClass.Value);
        productinfo.Properties = 0;
        productinfo.Sales = 1;
        productinfo.Proinfo = Server.HtmlEncode(Request.Form["Proinfo"]);
        productinfo.Procontent = Server.HtmlEncode(Request.Form["ProUrl"]);
        productinfo.ProSeller = Server.HtmlEncode(Request.Form["ProSeller"]);
        productinfo.BarCode = Server.HtmlEncode(Request.Params["BarCode"]);
        productinfo.Quota = -1;
        productinfo.DownQuota = -1;
        // Both sides of this conditional produce the same number, so Stock is simply the converted
        // posted value.
        productinfo.Stock = DataConverter.CLng(Request.Form["Stock"]) == 0 ? 0 : DataConverter.CLng(Request.Form["Stock"]);
        productinfo.StockDown = 1;
        // Rateset 1 makes Page_Load's price switch subtract Rate percent from this product's line
        // total.
        productinfo.Rateset = 1;
        productinfo.Dengji = 3;
        //处理用户组价格
        if (productinfo.ProClass == 3)
        {
            productinfo.Wholesaleone = 0;
            productinfo.ShiPrice = 0;
            productinfo.LinPrice = 0;
            productinfo.PointVal = DataConverter.CLng(Request.Form["Wholesaleone"]);
        }
        else
        {
            productinfo.Wholesaleone = DataConverter.CDouble(Request.Form["Wholesaleone"]);
            productinfo.ShiPrice = DataConverter.CDouble(Request.Form["Wholesaleone"]);
            productinfo.LinPrice = DataConverter.CDouble(Request.Form["Wholesaleone"]);
            productinfo.PointVal = 0;
        }
        productinfo.AllClickNum = 1;
        productinfo.UpdateTime = System.DateTime.Now;
        productinfo.AddUser = username;
        productinfo.DownCar = 0;
        productinfo.AddTime = System.DateTime.Now;
        productinfo.Istrue = 1;
        productinfo.Isgood = 0;
        productinfo.MakeHtml = 0;
        productinfo.isnew = 1;
        // Thumbnails is stored as posted. getproimg HTML-encodes it when it renders the image tag.
        productinfo.Thumbnails = Request["Thumbnails"];
        proid = bll.AddCommodities(productinfo);
        return proid;
    }

    /**************************************************余额支付方式开始*******************************************/
    protected void Button1_Click(object sender, EventArgs e)
    {
        // An empty or "0" line count stops payment with an alert script, written before the page
        // output, and the coupon fields are cleared.
        if (string.IsNullOrEmpty(Allnum.Text) || Allnum.Text.Equals("0"))
        {
            Response.Write("<script>alert('购物车没有需要支付的商品！');location.href=window.location.href;</script>");
            yhqtext.Text = null;
            yhqpwd.Text = null;
            return;
        }
        if (DataConverter.CLng(ProClass.Value) == 3)
        {
            //积分商品
            ExpOrderMan expOrder = new ExpOrderMan();
            // A null point dictionary is treated as not logged in, and it leads to the login
            // redirect script in the else branch. The "userpoint" key must exist in the
            // dictionary.
            Dictionary<string, int> usepoint = expOrder.GetUserPoint();
            int pointnow = 0;
            if (usepoint != null)
            {
                pointnow = usepoint["userpoint"];
                // The kind 3 total in alljifen must not exceed the user's current points.
                if (DataConverter.CDouble(alljifen.Text) > pointnow)
                {
                    ClientScript.RegisterClientScriptBlock(GetType(), "scri", "<script>alert('对不起,您积分不够,赶快去充值吧！');</script>");
                    return;
                }
                if (Allnum.Text == null || Allnum.Text == "")
                {
                    Response.Write("<script>alert('购物车没有需要支付的商品！');location.href=window.location.href;</script>");
                    yhqtext.Text = null;
                    yhqpwd.Text = null;
                    return;
                }
                if (Allnum.Text == "0")
                {
                    Response.Write("<script>alert('购物车没有需要支付的商品！');location.href=window.location.href;</script>");
                    yhqtext.Text = null;
                    yhqpwd.Text = null;
                    return;
                }
                // The minimum order amount applies to the money total alljiage, which this path
                // also parses. Example: with a minimum of 10, a total of "8.50" is refused.
                decimal minordermoney = EvreTix.Components.SiteConfig.ShopConfig.OrderNum;
                //确认费用
                decimal ordermoney = System.Convert.ToDecimal(alljiage.Text);
                if (ordermoney < minordermoney || ordermoney < 0)//不够消费条件
                {
                    Response.Write("<script>alert('抱歉，您的订单没有达到系统最小订单金额[" + minordermoney + "]元，点此返回首页继续购物。');location.href=window.location.href;</script>");
                    return;
                }
                //进行消费扣取
                if (yhqtext.Text == "" && yhqpwd.Text == "")
                {
                    // With both coupon fields empty, the user goes straight to the Moneytop page,
                    // with ProClass kept in the query.
                    Response.Redirect("/User/Shopfee/Moneytop.aspx?ProClass=" + ProClass.Value);
                }
                else
                {
                    // Filling only one of the two coupon fields is refused, and both fields are
                    // cleared.
                    if (yhqtext.Text == "" || yhqpwd.Text == "")
                    {
                        Response.Write("<script>alert('请输入完整的优惠券信息！')</script>");
                        yhqtext.Text = null;
                        yhqpwd.Text = null;
                        return;
                    }
                    else if (yhqtext.Text != "" && yhqpwd.Text != "")
                    {
                        string arrivemoneyid = yhqtext.Text.Trim();
                        string arrivemoneypwd = yhqpwd.Text.Trim();
                        B_Arrive barrive = new B_Arrive();
                        M_UserInfo muser = buser.GetLogin();
                        // The coupon is checked against the logged-in user, its number and its
                        // password. A returned value of 0 is treated as invalid.
                        decimal arrivemoney = barrive.GetArriveByuaa(muser.UserID, arrivemoneyid, arrivemoneypwd);
                        if (arrivemoney == 0)
                        {
                            Response.Write("<script>alert('优惠券编号或密码错误！')</script>");
                            yhqtext.Text = null;
                            yhqpwd.Text = null;
                        }
                        else
                        {
                            // A coupon is accepted only when its value is not above the total. The
                            // reduced price appears only in the alert text, and the client-side
                            // navigation carries just ProClass. Response.Write only buffers
                            // output, so the state and use-time updates after it still run.
                            if (System.Convert.ToDecimal(alljiage.Text) >= arrivemoney)
                            {
                                decimal nowprice = System.Convert.ToDecimal(alljiage.Text) - arrivemoney;
                                string alertmsg = "优惠券使用成功！您的优惠券面值为：" + arrivemoney + "。商品原价为：" + alljiage.Text + "。现价为：" + nowprice;
                                Response.Write("<script>alert('" + alertmsg + "'); location='/User/Shopfee/Moneytop.aspx?ProClass=" + HttpUtility.JavaScriptStringEncode(ProClass.Value)+ "';</script>");
                                barrive.UpdateState(arrivemoneyid);
                                barrive.UpdateUseTime(arrivemoneyid);
                            }
                            else//余额不足
                            {
                                Response.Write("<script>alert('优惠券面值高于商品总价，无法使用！')</script>");
                            }
                        }
                    }
                }
            }
            else
            {
                Response.Write("<script>alert('请先登录！');location.href='/User/Login.aspx?ReturnUrl='+encodeURIComponent(window.location.href)</script>");
                return;
            }
        }
        else
        {
            // The non-points path has no points check. An empty string was already caught at the
            // top, so only null and "0" are tested here.
            if (Allnum.Text == null)
            {
                Response.Write("<script>alert('购物车没有需要支付的商品！');location.href=window.location.href;</script>");
                yhqtext.Text = null;
                yhqpwd.Text = null;
                return;
            }
            if (Allnum.Text == "0")
            {
                Response.Write("<script>alert('购物车没有需要支付的商品！');location.href=window.location.href;</script>");
                yhqtext.Text = null;
                yhqpwd.Text = null;
                return;
            }
            decimal minordermoney = EvreTix.Components.SiteConfig.ShopConfig.OrderNum;
            //确认费用
            decimal ordermoney = System.Convert.ToDecimal(alljiage.Text);
            // This applies the same minimum-order rule and the same coupon flow as the points path
            // above.
            if (ordermoney < minordermoney || ordermoney < 0)//不够消费条件
            {
                Response.Write("<script>alert('抱歉，您的订单没有达到系统最小订单金额[" + minordermoney + "]元，点此返回首页继续购物。');location.href=window.location.href;</script>");
                return;
            }
            //进行消费扣取
            if (yhqtext.Text == "" && yhqpwd.Text == "")
            {
                Response.Redirect("/User/Shopfee/Moneytop.aspx?ProClass=" + ProClass.Value);
            }
            else
            {
                if (yhqtext.Text == "" || yhqpwd.Text == "")
                {
                    Response.Write("<script>alert('请输入完整的优惠券信息！')</script>");
                    yhqtext.Text = null;
                    yhqpwd.Text = null;
                    return;
                }
                else if (yhqtext.Text != "" && yhqpwd.Text != "")
                {
                    string arrivemoneyid = yhqtext.Text.Trim();
                    string arrivemoneypwd = yhqpwd.Text.Trim();
                    B_Arrive barrive = new B_Arrive();
                    M_UserInfo muser = buser.GetLogin();
                    decimal arrivemoney = barrive.GetArriveByuaa(muser.UserID, arrivemoneyid, arrivemoneypwd);
                    if (arrivemoney == 0)
                    {
                        Response.Write("<script>alert('优惠券编号或密码错误！')</script>");
                        yhqtext.Text = null;
                        yhqpwd.Text = null;
                    }
                    else
                    {
                        if (System.Convert.ToDecimal(alljiage.Text) >= arrivemoney)
                        {
                            decimal nowprice = System.Convert.ToDecimal(alljiage.Text) - arrivemoney;
                            string alertmsg = "优惠券使用成功！您的优惠券面值为：" + arrivemoney + "。商品原价为：" + alljiage.Text + "。现价为：" + nowprice;
                            Response.Write("<script>alert('" + alertmsg + "'); location='/User/Shopfee/Moneytop.aspx?ProClass=" + HttpUtility.JavaScriptStringEncode(ProClass.Value) + "';</script>");
                            barrive.UpdateState(arrivemoneyid);
                            barrive.UpdateUseTime(arrivemoneyid);
                        }
                        else//余额不足
                        {
                            Response.Write("<script>alert('优惠券价格高于商品总价，无法使用！')</script>");
                        }
                    }
                }
            }
        }
    }
    /**************************************************余额支付方式结束*******************************************/
    protected void Button2_Click(object sender, EventArgs e)
    {
        //不使用余额
        if (DataConverter.CLng(ProClass.Value) == 3)
        {
            //积分商品
            ExpOrderMan expOrder = new ExpOrderMan();
            // Button2_Click repeats Button1_Click's checks but never compares the total with the
            // minimum order amount. Its empty-cart alerts do not reload the page.
            Dictionary<string, int> usepoint = expOrder.GetUserPoint();
            int pointnow = 0;
            if (usepoint != null)
            {
                pointnow = usepoint["userpoint"];
                if (DataConverter.CDouble(alljifen.Text) > pointnow)
                {
                    ClientScript.RegisterClientScriptBlock(GetType(), "scri", "<script>alert('对不起,您积分不够,赶快去充值吧！');</script>");
                    return;
                }
                if (Allnum.Text == null || Allnum.Text == "")
                {
                    Response.Write("<script>alert('购物车没有需要支付的商品！')</script>");
                    yhqtext.Text = null;
                    yhqpwd.Text = null;
                    return;
                }
                if (Allnum.Text == "0")
                {
                    Response.Write("<script>alert('购物车没有需要支付的商品！')</script>");
                    yhqtext.Text = null;
                    yhqpwd.Text = null;
                    return;
                }
                // Without a coupon, points carts go to Moneytop here too.
                if (yhqtext.Text == "" && yhqpwd.Text == "")
                {
                    Response.Redirect("/User/Shopfee/Moneytop.aspx?ProClass=" + ProClass.Value);
                }
                else
                {
                    if (yhqtext.Text == "" || yhqpwd.Text == "")
                    {
                        Response.Write("<script>alert('请输入完整的优惠券信息！')</script>");
                        yhqtext.Text = null;
                        yhqpwd.Text = null;
                        return;
                    }
                    else if (yhqtext.Text != "" && yhqpwd.Text != "")
                    {
                        string arrivemoneyid = yhqtext.Text.Trim();
                        string arrivemoneypwd = yhqpwd.Text.Trim();
                        B_Arrive barrive = new B_Arrive();
                        M_UserInfo muser = buser.GetLogin();
                        // The coupon handling matches Button1_Click: a value of 0 is invalid, and
                        // a coupon above the total is refused.
                        decimal arrivemoney = barrive.GetArriveByuaa(muser.UserID, arrivemoneyid, arrivemoneypwd);
                        if (arrivemoney == 0)
                        {
                            Response.Write("<script>alert('优惠券编号或密码错误！')</script>");
                            yhqtext.Text = null;
                            yhqpwd.Text = null;
                        }
                        else
                        {
                            if (System.Convert.ToDecimal(alljiage.Text) >= arrivemoney)
                            {
                                decimal nowprice = System.Convert.ToDecimal(alljiage.Text) - arrivemoney;
                                string alertmsg = "优惠券使用成功！您的优惠券面值为：" + arrivemoney + "。商品原价为：" + alljiage.Text + "。现价为：" + nowprice;
                                Response.Write("<script>alert('" + alertmsg + "'); location='/User/Shopfee/Moneytop.aspx?ProClass=" + HttpUtility.JavaScriptStringEncode(ProClass.Value) + "';</script>");
                                barrive.UpdateState(arrivemoneyid);
                                barrive.UpdateUseTime(arrivemoneyid);
                            }
                            else//余额不足
                            {
                                Response.Write("<script>alert('优惠券面值高于商品总价，无法使用！')</script>");
                            }
                        }
                    }
                }
            }
            else
            {
                Response.Write("<script>alert('请先登录！');location.href='/User/Login.aspx?ReturnUrl='+encodeURIComponent(window.location.href)</script>");
                return;
            }
        }
        else
        {
            // The non-points path of Button2_Click checks only the line count before the coupon
            // step.
            if (Allnum.Text == null)
            {
                Response.Write("<script>alert('购物车没有需要支付的商品！')</script>");
                yhqtext.Text = null;
                yhqpwd.Text = null;
                return;
            }
            if (Allnum.Text == "0")
            {
                Response.Write("<script>alert('购物车没有需要支付的商品！')</script>");
                yhqtext.Text = null;
                yhqpwd.Text = null;
                return;
            }

            if (yhqtext.Text == "" && yhqpwd.Text == "")
            {
                // Without a coupon, non-points carts go to AdUserOrderinfo.aspx rather than
                // Moneytop. A valid coupon still leads to Moneytop through the alert script below.
                Response.Redirect("/User/Shopfee/AdUserOrderinfo.aspx?ProClass=" + ProClass.Value);
            }
            else
            {
                if (yhqtext.Text == "" || yhqpwd.Text == "")
                {
                    Response.Write("<script>alert('请输入完整的优惠券信息！')</script>");
                    yhqtext.Text = null;
                    yhqpwd.Text = null;
                    return;
                }
                else if (yhqtext.Text != "" && yhqpwd.Text != "")
                {
                    string arrivemoneyid = yhqtext.Text.Trim();
                    string arrivemoneypwd = yhqpwd.Text.Trim();
                    B_Arrive barrive = new B_Arrive();
                    M_UserInfo muser = buser.GetLogin();
                    decimal arrivemoney = barrive.GetArriveByuaa(muser.UserID, arrivemoneyid, arrivemoneypwd);
                    if (arrivemoney == 0)
                    {
                        Response.Write("<script>alert('优惠券编号或密码错误！')</script>");
                        yhqtext.Text = null;
                        yhqpwd.Text = null;
                    }
                    else
                    {
                        if (System.Convert.ToDecimal(alljiage.Text) >= arrivemoney)
                        {
                            decimal nowprice = System.Convert.ToDecimal(alljiage.Text) - arrivemoney;
                            string alertmsg = "优惠券使用成功！您的优惠券面值为：" + arrivemoney + "。商品原价为：" + alljiage.Text + "。现价为：" + nowprice;
                            Response.Write("<script>alert('" + alertmsg + "'); location='/User/Shopfee/Moneytop.aspx?ProClass=" + HttpUtility.JavaScriptStringEncode(ProClass.Value) + "';</script>");
                            barrive.UpdateState(arrivemoneyid);
                            barrive.UpdateUseTime(arrivemoneyid);
                        }
                        else//余额不足
                        {
                            Response.Write("<script>alert('优惠券价格高于商品总价，无法使用！')</script>");
                        }
                    }
                }
            }
        }
    }
}
