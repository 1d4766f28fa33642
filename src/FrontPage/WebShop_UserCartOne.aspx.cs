/*
 * Shows the visitor's shopping cart and turns it into an order. The cart is found through the cart
 * number kept in the "Shopby" cookie under "OrderNo". Page_Load loads the message texts from
 * Cartinfo.xml, binds delivery and payment choices, and pre-fills the receiver details. When the
 * form posts a product id and a count, it prices that product and merges it into the cart, then
 * redirects back. Otherwise it pages the cart lines, shows the total and promotion offers, and
 * handles the delete and edit query actions. Button1_Click then either runs the points purchase
 * with an optional coupon or writes the order, reduces stock and deletes the cart. The public
 * string helpers turn ids passed as strings into price, picture or label text. They share
 * infotable and the hidden field project, which Page_Load fills first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using EvreTix.BLL;
using EvreTix.Model;
using System.Security.Cryptography;
using EvreTix.Common;
using System.Collections.Generic;
using EvreTix.Components;
/// <summary>
/// A page whose Page_Load has to run before Button1_Click and before the string helpers, because it
/// fills infotable, the project hidden field and alljiage, and those values are read there.
/// </summary>
public class WebShop_UserCartOne : System.Web.UI.Page
{
    /// <summary>
    /// Controls used by the page; the Label and Literal controls here receive raw HTML strings
    /// built in code, such as pager links and promotion lists.
    /// </summary>
    protected Label Label1;
    protected Repeater cartinfo;
    /// <summary>
    /// Echoes the posted prolist, the comma-separated ids of bound items, so the value survives the
    /// redirect-free parts of the request.
    /// </summary>
    protected HiddenField prolists;
    protected Label yhq;
    protected TextBox yhqtext;
    protected Label label;
    protected TextBox yhqpwd;
    protected Label Allnum;
    protected Label Toppage;
    protected Label Nextpage;
    protected Label Downpage;
    protected Label Endpage;
    protected Label Nowpage;
    protected Label PageSize;
    protected Label pagess;
    protected DropDownList DropDownList1;
    protected Literal txtHuoName;
    protected Literal txtEmail;
    protected Literal txtJiedao;
    protected Literal txtZipCode;
    protected Literal txtPhone;
    protected Literal txtMobile;
    /// <summary>
    /// These hidden fields mirror the receiver text shown in the Literal controls; Button1_Click
    /// reads Jiedao, Email, Phone and ZipCode back from them, while Receiver and Mobile are read
    /// straight from Request.Form by name.
    /// </summary>
    protected HiddenField Receiver;
    protected HiddenField Email;
    protected HiddenField Phone;
    protected HiddenField ZipCode;
    protected HiddenField Mobile;
    protected HiddenField Jiedao;
    protected Repeater Repeater2;
    protected Repeater Repeater3;
    protected TextBox ujifen;
    protected Literal liUserExp;
    protected HtmlInputCheckBox cbInv;
    protected DropDownList InvType;
    protected TextBox txtInvinfo;
    protected TextBox ddInv;
    protected TextBox txtremark;
    protected Literal ModelHtml;
    /// <summary>
    /// Displayed cart total as a string with at least ".00"; Button1_Click parses it again to
    /// compare against points and coupon values.
    /// </summary>
    protected Label alljiage;
    protected Button Button1;
    /// <summary>
    /// Comma-separated, de-duplicated promotion ids gathered while rendering the cart, with a
    /// trailing comma; Getprojectjia trims and splits it.
    /// </summary>
    protected HiddenField project;
    /// <summary>
    /// Sum of points earned from per-product quantity rules and active promotions, stored on the
    /// order as Integral.
    /// </summary>
    protected HiddenField jifen;
    /// <summary>
    /// Product class of the cart; value 3 makes Button1_Click take the points path and gives the
    /// order Ordertype 4.
    /// </summary>
    protected HiddenField hfproclass;
    protected HtmlGenericControl Div1;
    protected HtmlGenericControl Label2;
    protected HtmlGenericControl Label3;
    protected Repeater Repeater1;
    protected HtmlForm form1;

    /// <summary>
    /// Business-layer objects are created once per page instance and shared by Page_Load, the click
    /// handler and the helper methods.
    /// </summary>
    protected B_Product bll = new B_Product();
    protected B_User buser = new B_User();
    protected B_CartPro Cll = new B_CartPro();
    protected B_Cart ACl = new B_Cart();
    protected B_CartPros bpro = new B_CartPros();
    protected B_OrderList borderlist = new B_OrderList();
    protected XmlDocument objXmlDoc = new XmlDocument();
    /// <summary>
    /// Filled by ReadXml from Cartinfo.xml in Page_Load; its first table supplies infotable.
    /// </summary>
    protected DataSet fileset = new DataSet();
    protected B_OrderBaseField borderBaseField = new B_OrderBaseField();
    protected B_Sensitivity sll = new B_Sensitivity();
    protected B_InvtoType binvtype = new B_InvtoType();
    private B_PayPlat bp = new B_PayPlat();
    protected string filename;
    /// <summary>
    /// First table of the cart config; row 0 holds the columns message1 to message33, which are
    /// used as message and label texts.
    /// </summary>
    protected DataTable infotable;
    /// <summary>
    /// Runs in a fixed order: delivery-fee shortcut, config load, lookup binding, receiver fill,
    /// optional add-to-cart with redirect, cart display with promotions, then the del/editok
    /// actions, then the order field HTML.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // When status=1, the response is just the delivery fee of DeliverID, formatted with two
        // decimals (12.5 becomes "12.50"), flushed and the connection closed.
        if (Request.QueryString["status"] == "1") {
            B_Delivier Delivier = new B_Delivier();
            int ID = Convert.ToInt32(Request.QueryString["DeliverID"]);
            M_Delivier md = Delivier.GetDelivierByid(ID);
            string delifee = md.delitype.ToString("0.00");
            Response.Write(delifee);
            Response.Flush();
            Response.Close();
        }
        string UserName = "";
        UserName = buser.GetLogin().UserName;
        // Pronum, prolist and id come from the add-to-cart form post; adding to the cart happens
        // only when Pronum and id are both positive.
        int ProCount = DataConverter.CLng(Request.Form["Pronum"]);
        string bindList = Request.Form["prolist"] == null ? "" : Request.Form["prolist"];
        prolists.Value = bindList;
        int ProId = DataConverter.CLng(Request.Form["id"]);
        string message = Request.QueryString["message"];

        // Starts from the query string; it is overwritten on first load by the added product's
        // class and later by the first cart row's proclass column.
        hfproclass.Value = Request.QueryString["Proclass"];

        // Accumulates points from two sources further down: per-product IntegralNum rules and
        // promotions with IntegralTure set.
        int jiangfenjisuan = 0;



        string messager = "";
        string messager2 = "";
        //读取配置文件
        filename = Server.MapPath("/config/Cartinfo.xml");
        // The config has to contain at least one row and every messageN column read below, or the
        // indexers throw before anything is shown.
        fileset.ReadXml(filename);
        infotable = fileset.Tables[0].DefaultView.Table;

        string message1 = infotable.Rows[0]["message1"].ToString();
        string message2 = infotable.Rows[0]["message2"].ToString();
        string message3 = infotable.Rows[0]["message3"].ToString();
        string message4 = infotable.Rows[0]["message4"].ToString();
        string message5 = infotable.Rows[0]["message5"].ToString();
        string message6 = infotable.Rows[0]["message6"].ToString();
        string message7 = infotable.Rows[0]["message7"].ToString();
        string message8 = infotable.Rows[0]["message8"].ToString();
        string message9 = infotable.Rows[0]["message9"].ToString();
        string message10 = infotable.Rows[0]["message10"].ToString();
        string message11 = infotable.Rows[0]["message11"].ToString();
        string message12 = infotable.Rows[0]["message12"].ToString();
        string message13 = infotable.Rows[0]["message13"].ToString();
        string message14 = infotable.Rows[0]["message14"].ToString();
        string message15 = infotable.Rows[0]["message15"].ToString();
        string message16 = infotable.Rows[0]["message16"].ToString();
        string message17 = infotable.Rows[0]["message17"].ToString();
        string message18 = infotable.Rows[0]["message18"].ToString();
        string message19 = infotable.Rows[0]["message19"].ToString();
        string message20 = infotable.Rows[0]["message20"].ToString();
        string message21 = infotable.Rows[0]["message21"].ToString();
        string message30 = infotable.Rows[0]["message30"].ToString();
        string message31 = infotable.Rows[0]["message31"].ToString();
        string message32 = infotable.Rows[0]["message32"].ToString();
        // With no login name, message32 replaces UserName; the add-to-cart code compares UserName
        // with message32 to skip the user-id lookup.
        if (UserName == null)
        {
            UserName = message32;
        }

        if (!string.IsNullOrEmpty(message))
        {
            // The query message is HTML-encoded because a Label writes its Text into the page as
            // is.
            Label1.Text = HttpUtility.HtmlEncode(message);
        }
        
        #region 配送方式
        // Delivery methods and payment platforms are bound into Repeater2 and Repeater3; each
        // table is disposed only after DataBind has read its rows.
        B_Delivier Delivier2 = new B_Delivier();
        DataTable dtDelivier2 = Delivier2.GetDelivierAll();
        this.Repeater2.DataSource = dtDelivier2.DefaultView;
        this.Repeater2.DataBind();
        if (dtDelivier2 != null)
        {
            dtDelivier2.Dispose();
        }
        #endregion
        #region 支付方式
        B_PayPlat payplat = new B_PayPlat();
        DataTable dtPayPlatCard = payplat.GetPayPlatAll();
        Repeater3.DataSource = dtPayPlatCard.DefaultView;
        Repeater3.DataBind();
        if (dtPayPlatCard != null)
        {
            dtPayPlatCard.Dispose();
        }
        #endregion

        #region 收货地址
        // The saved receiver address comes first: the first row returned for the user gives the
        // address id, and 0 when there are no rows.
        M_UserInfo minfo = buser.GetLogin();
        liUserExp.Text=minfo.UserExp.ToString();
        B_UserRecei bur = new B_UserRecei();
        DataTable dt = bur.Select_userID(minfo.UserID, -1);
        int UserReceiID = 0;
        if (dt != null && dt.Rows.Count > 0)
        {
            UserReceiID = DataConverter.CLng(dt.Rows[0]["id"].ToString());
        }
        if (dt != null)
        {
            dt.Dispose();
        }
        // GetSelect returns the address record; a null or an ID of 0 falls through to the profile
        // fields in the else branch.
        M_UserRecei mUserRecei = bur.GetSelect(UserReceiID);
        if (mUserRecei != null && mUserRecei.ID > 0)
        {
            txtHuoName.Text = mUserRecei.ReceivName;
            Receiver.Value = mUserRecei.ReceivName;
            // When Provinces holds at least two space-separated parts, the first two become a
            // prefix before Street, e.g. "A B" gives "A省B市"; otherwise Street is shown alone.
            string[] pcc = mUserRecei.Provinces.Split(' ');
            string add = "";
            if (pcc != null && pcc.Length > 1)
            {
                add = pcc[0] + "省" + pcc[1] + "市";
            }
            txtJiedao.Text = add + mUserRecei.Street;
            Jiedao.Value = add + mUserRecei.Street;
            txtEmail.Text = mUserRecei.Email;
            Email.Value = mUserRecei.Email;
            // A phone that is empty or only "-" is not copied, so the phone fields keep their
            // empty values.
            if (!string.IsNullOrEmpty(mUserRecei.phone) && mUserRecei.phone.Trim() != "-")
            {
                txtPhone.Text = mUserRecei.phone;
                Phone.Value = mUserRecei.phone;
            }
            if (!string.IsNullOrEmpty(mUserRecei.MobileNum))
            {
                txtMobile.Text = mUserRecei.MobileNum;
                Mobile.Value = mUserRecei.MobileNum;
            }
            txtZipCode.Text = mUserRecei.Zipcode;
            ZipCode.Value = mUserRecei.Zipcode;
        }
        else
        {
            // With no saved address, the receiver fields come from the user's profile, every null
            // turned into an empty string and the address built as "Province City Address" with
            // spaces.
            M_Uinfo muser2 = buser.GetUserBaseByuserid(minfo.UserID);
            string add1 =(muser2.Province == null ? "":muser2.Province) + " " + (muser2.City == null ? "":muser2.City) + " ";
            txtHuoName.Text = (muser2.TrueName == null ? "" : muser2.TrueName);
            Receiver.Value = (muser2.TrueName == null ? "" : muser2.TrueName);
            txtJiedao.Text = add1 + (muser2.Address == null ? "" : muser2.Address);
            Jiedao.Value = add1 + (muser2.Address == null ? "" : muser2.Address);
            Email.Value = (muser2.Email == null ? "" : muser2.Email);
            txtEmail.Text = (muser2.Email == null ? "" : muser2.Email);
            Phone.Value = (muser2.HomePhone == null ? "" : muser2.HomePhone);
            txtPhone.Text = (muser2.HomePhone == null ? "" : muser2.HomePhone);
            Mobile.Value = (muser2.Mobile == null ? "" : muser2.Mobile);
            txtMobile.Text = (muser2.Mobile == null ? "" : muser2.Mobile);
            ZipCode.Value = (muser2.ZipCode == null ? "" : muser2.ZipCode);
            txtZipCode.Text = (muser2.ZipCode == null ? "" : muser2.ZipCode);
        }
        #endregion
        
        #region 添加商品到购物车
        // The product has to exist (GetProductByUid returns rows); this whole block ends in a
        // redirect, so the cart display below runs on the following GET.
        if ((ProCount > 0) && (ProId > 0) && (bll.GetProductByUid(ProId).Rows.Count > 0))
        {
            M_Product addpro = bll.GetproductByid(ProId);
            M_Cart addcart = new M_Cart();
            M_CartPro mpro = new M_CartPro();
            // Only on first load does the added product's class replace the class taken from the
            // query string.
            if (!IsPostBack)
            {
                hfproclass.Value = addpro.ProClass.ToString();
            }
            #region 绑定商品验证
            // Bundle check, applied only when Priority is 1 and Propeid is positive: prolist must
            // hold exactly Propeid ids and SelByProID must find that many rows, e.g. Propeid 2
            // with prolist "5,9" passes the count test and "5" fails with message30; products
            // without bundles get an empty bindList.
            int bindProNum = addpro.Propeid;
            if (addpro.Priority == 1 && addpro.Propeid > 0)
            {
                if (bindProNum > 0)
                {
                    if (!string.IsNullOrEmpty(bindList))
                    {
                        if (bindList.IndexOf(",") > -1)
                        {
                            string[] ids = bindList.Split(new string[] { "," }, StringSplitOptions.None);
                            if (ids.Length != bindProNum)
                            {
                                bindList = "";
                                function.WriteErrMsg(message30);
                            }
                            else
                            {
                                B_BindPro b_bind = new B_BindPro();
                                DataTable dtPro = b_bind.SelByProID(ProId, bindList);
                                if (dtPro.Rows.Count != bindProNum)
                                {
                                    function.WriteErrMsg(message31);
                                }
                            }
                        }
                        else
                        {
                            if (bindProNum != 1)
                            {
                                bindList = "";
                                function.WriteErrMsg(message30);
                            }
                            else
                            {
                                B_BindPro b_bind = new B_BindPro();
                                DataTable dtPro = b_bind.SelByProID(ProId, bindList);
                                if (dtPro.Rows.Count != bindProNum)
                                {
                                    function.WriteErrMsg(message31);
                                }
                            }
                        }
                    }
                    else
                    {
                        function.WriteErrMsg(message30);
                    }
                }
                else
                {
                    bindList = "";
                }
            }
            else
            {
                bindList = "";
            }
            #endregion
            // Cart header values, filled from the cart row below and later used to build the
            // updated header.
            int CartRowid = 0;
            string CartUser = "";
            string CartCno = "";
            int CartUserid = 0;
            DateTime CartDate;
            double CartAll = 0;
            int CartPronum = 0;
            CartDate = System.DateTime.Now;

            int uid = 0;
            // A user id is looked up only for a real login; an anonymous cart keeps userid 0.
            if (UserName != message32)
            {
                M_UserInfo muser = buser.GetUserByName(UserName);
                uid = muser.UserID;
            }                
            //判断当前是否有购物网车号
            if ((System.Web.HttpContext.Current.Request.Cookies["Shopby"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == ""))
            {

                string code = "";
                // A new cart number is made from the current date and time parts prefixed with
                // "CT", the current time string and the user name; StringHelper.MD5A turns each
                // into a segment and the three are joined with "-".
                code = "CT" + System.Convert.ToString(System.DateTime.Now.Year) + System.Convert.ToString(System.DateTime.Now.Month) + System.Convert.ToString(System.DateTime.Now.Day) + System.Convert.ToString(System.DateTime.Now.Hour) + System.Convert.ToString(System.DateTime.Now.Minute) + System.Convert.ToString(System.DateTime.Now.Second) + System.Convert.ToString(System.DateTime.Now.Millisecond);
                string codeMd5 = StringHelper.MD5A(code, 10, 6);
                string timeStr = System.DateTime.Now.ToString();
                string timeMd5 = StringHelper.MD5A(timeStr, 5, 10);
                string nameMd5 = StringHelper.MD5A(UserName, 5, 10);
                string cartNo = codeMd5 + "-" + timeMd5 + "-" + nameMd5;
                System.Web.HttpContext.Current.Response.Cookies["Shopby"]["OrderNo"] = cartNo;
                // Copying the response cookie into Request.Cookies lets the next line read the new
                // cart number in this same request.
                Request.Cookies.Set(Response.Cookies["Shopby"]);
            }
            string Cartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"];
            // Looks up the cart header by cart number; when none exists a header with zero totals
            // is inserted and read back so its database id is known.
            DataTable Cartnodt = ACl.FondCartno(Cartno);
            if (Cartnodt.Rows.Count < 1)
            {
                addcart.ID = 0;
                addcart.Username = UserName;
                addcart.Cartid = Cartno;
                addcart.userid =uid;
                addcart.Addtime = System.DateTime.Now;
                addcart.Getip = getIP();
                addcart.AllMoney = 0;
                addcart.Pronum = 0;
                ACl.Add(addcart);

                DataTable newcartdt = ACl.FondCartno(Cartno);
                if (newcartdt != null && newcartdt.Rows.Count > 0)
                {
                    CartRowid = DataConverter.CLng(newcartdt.Rows[0]["id"].ToString());
                    CartUser = newcartdt.Rows[0]["Username"].ToString();
                    CartCno = newcartdt.Rows[0]["Cartid"].ToString();
                    CartUserid = DataConverter.CLng(newcartdt.Rows[0]["Userid"].ToString());
                    CartDate = DataConverter.CDate(newcartdt.Rows[0]["Addtime"].ToString());
                    CartAll = DataConverter.CDouble(newcartdt.Rows[0]["AllMoney"].ToString());
                    CartPronum = DataConverter.CLng(newcartdt.Rows[0]["Pronum"].ToString());
                }
            }
            else
            {
                // Existing cart: the header fields are read so the new line's count and money can
                // be added to them.
                if (Cartnodt != null && Cartnodt.Rows.Count > 0)
                {
                    CartRowid = DataConverter.CLng(Cartnodt.Rows[0]["id"].ToString());
                    CartUser = Cartnodt.Rows[0]["Username"].ToString();
                    CartCno = Cartnodt.Rows[0]["Cartid"].ToString();
                    CartUserid = DataConverter.CLng(Cartnodt.Rows[0]["Userid"].ToString());
                    CartDate = DataConverter.CDate(Cartnodt.Rows[0]["Addtime"].ToString());
                    CartAll = DataConverter.CDouble(Cartnodt.Rows[0]["AllMoney"].ToString());
                    CartPronum = DataConverter.CLng(Cartnodt.Rows[0]["Pronum"].ToString());
                }
            }
            //表单读取商品信息          
            double pricemoney = 0;   //批发折扣商品价格
            // allmoney is the line amount after the Rateset rule; the tier thresholds are parsed
            // from Wholesalesinfo below.
            double allmoney = 0;    //折扣后的总价
            double tiernum1 = 0;  //第一批发档的数量
            double tiernum2 = 0;  //第二批发档的数量
            double tiernum3 = 0;  //第三批发档的数量
            // Starts as the requested count; the quota rules may clamp it.
            int ProIDnum = ProCount;
            int shopproid = addpro.ID;
            // Base unit price from GetShiPrice; class 3 products are priced in PointVal instead.
            double shopp = GetShiPrice(shopproid.ToString());
            if (addpro.ProClass == 3)
            {
                shopp = addpro.PointVal;
            }
        // Products without bound items are priced by count: quota limits, then wholesale tiers;
        // bound products are priced as the sum of their bound items.
        if (bindList == "")
        {
            // Quota is an upper limit and DownQuota a lower one, with -1 meaning the limit is
            // skipped; e.g. Quota 5 and a request for 8 gives ProIDnum 5 and the message message1
            // + "5! ".
            if (addpro.Quota < ProCount)
            {
                if (addpro.Quota != -1)
                {
                    ProIDnum = addpro.Quota;
                    messager = message1 + ProIDnum + "! ";
                }
            }
            else if (addpro.DownQuota > ProCount && addpro.DownQuota != -1)
            {
                ProIDnum = addpro.DownQuota;
                messager = message2 + ProIDnum + "! ";
            }
            #region 系统批发
            // Wholesalesinfo holds up to three "quantity|price" tiers separated by commas; missing
            // tiers stay empty strings.
            int Wholesales = addpro.Wholesales;
            string Wholesalesinfo = addpro.Wholesalesinfo;
            string[] tiers = Wholesalesinfo.Split(',');
            string tier1 = "", tier2 = "", tier3 = "";
            if (tiers != null && tiers.Length > 0)
            {
                tier1 = tiers[0];
            }
            if (tiers != null && tiers.Length > 1)
            {
                tier2 = tiers[1];
            }
            if (tiers != null && tiers.Length > 2)
            {
                tier3 = tiers[2];
            }
            // Each tier's threshold is the part before "|" and its price the part after it; a tier
            // without a price part has fewer than two entries.
            string[] tierinfo1 = tier1.Split('|');
            string[] tierinfo2 = tier2.Split('|');
            string[] tierinfo3 = tier3.Split('|');
            if (tierinfo1 != null && tierinfo1.Length > 0)
            {
                tiernum1 = DataConverter.CDouble(tierinfo1[0]);
            }
            if (tierinfo2 != null && tierinfo2.Length > 0)
            {
                tiernum2 = DataConverter.CDouble(tierinfo2[0]);
            }
            if (tierinfo3 != null && tierinfo3.Length > 0)
            {
                tiernum3 = DataConverter.CDouble(tierinfo3[0]);
            }
            //判断做批发促销规则
            if (Wholesales == 1)
            {
                // With Wholesales set to 1, the highest tier whose threshold is reached and that
                // has a price wins, e.g. "10|9.5,50|9,100|8.5" with 60 items skips tier 3 (60 <
                // 100) and takes tier 2's price of 9.
                if (ProIDnum < tiernum3 || tierinfo3.Length < 2)//未设的批发档不会达到
                {
                    if (ProIDnum < tiernum2 || tierinfo2.Length < 2)
                    {
                        if (ProIDnum < tiernum1 || tierinfo1.Length < 2)
                        {
                            shopp = DataConverter.CDouble(shopp);
                        }
                        else
                        {
                            shopp = DataConverter.CDouble(tierinfo1[1]);
                        }
                    }
                    else
                    {
                        shopp = DataConverter.CDouble(tierinfo2[1]);
                    }
                }
                else
                {
                    shopp = DataConverter.CDouble(tierinfo3[1]);
                }
            }
            #endregion
        }
        else
        {
            // With bound items the unit price is only the sum of GetShiPrice for each bound id,
            // e.g. bound prices 30 and 20 give 50.
            shopp = 0;
            if (bindList.IndexOf(",") > -1)
            {
                string[] bindarr = bindList.Split(new string[] { "," }, StringSplitOptions.None);
                for (int j = 0; j < bindarr.Length; j++)
                {
                    shopp = shopp + GetShiPrice(bindarr[j]);
                }
            }
            else
            {
                shopp = shopp + GetShiPrice(bindList);
            }
        }
        
            //会员折扣
            shopp = shopp - (shopp * (addpro.Recommend / 100d));

            //数量计算
            pricemoney = shopp * ProIDnum;
            // At this point shopp has been reduced by the Recommend percent and pricemoney is
            // shopp times ProIDnum, e.g. 100 less 15% gives 85, and 2 items give 170.
            int rateset = addpro.Rateset;
            double prorate = addpro.Rate;
            // Rateset 1 subtracts Rate percent and 3 adds it, e.g. 170 with Rate 10 gives 153 or
            // 187; 2 and 4 keep the amount, and any other value leaves allmoney at 0.
            switch (rateset)
            {
                case 1:
                    //按比例减
                    allmoney = pricemoney - ((pricemoney) * (prorate / 100));
                    break;
                case 2:
                    allmoney = pricemoney;
                    break;
                case 3:
                    //按比例加
                    allmoney = pricemoney + ((pricemoney) * (prorate / 100));
                    break;
                case 4:
                    //用做积分
                    allmoney = pricemoney;
                    break;
            }

            // Fetches any existing line for this product in this cart and overwrites its
            // descriptive fields with current values.
            mpro = Cll.GetSelect(addpro.ID, CartRowid);
            mpro.Addtime = System.DateTime.Now;
            mpro.CartID = CartRowid;
            mpro.ProID = addpro.ID;    //这里要注意的，前台修改要注意修改cartproid的值
            mpro.Shijia = shopp;
            mpro.Danwei = addpro.ProUnit;
            mpro.Proname = addpro.Proname;
            mpro.Username = UserName;
            mpro.Bindpro = bindList;
            // The posted Attribute replaces whatever attribute an existing line had.
            mpro.Attribute = Request.Form["Attribute"];
            bool flag = false;
            // A line with no positive ID is new and gets the count and amount as is; an existing
            // line adds them to its totals and sets flag, so it is updated rather than inserted.
            if (mpro == null || mpro.ID <= 0)
            {
                mpro.Pronum = ProIDnum;
                mpro.AllMoney = allmoney;
            }
            else 
            {
                mpro.Pronum = mpro.Pronum + ProIDnum;
                mpro.AllMoney = mpro.AllMoney + allmoney;
                flag = true;
            }
            // Only products with Sales equal to 1 are added; the branches below decide between
            // writing the line and returning a message.
            int currStock = addpro.Stock;
            if (addpro.Sales == 1)
            {
                // Both tests reduce to Stock below 1 because currStock is Stock; such products
                // need Allowed equal to 1 before they can be added.
                if ((addpro.Stock <= 1) && (currStock < 1))
                {
                    if (addpro.Allowed != 1)
                    {
                        messager2 = message4;
                    }
                    else if (addpro.Wholesaleone == 1 && ProIDnum >= 1 && bindList == "")
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else 
                        {
                            Cll.Add(mpro);
                        }
                      
                        // Writes back the stock value read above, so the stock figure is not
                        // reduced here; Button1_Click reduces it at order time for JisuanFs 1
                        // products.
                        bll.ProUpStock(addpro.ID, currStock);
                        addcart.ID = CartRowid;
                        addcart.Username = CartUser;
                        addcart.Cartid = CartCno;
                        addcart.userid =CartUserid;
                        addcart.Addtime = CartDate;
                        addcart.Getip = getIP();
                        // New header totals are the previous totals plus this addition, e.g. cart
                        // 200 with a 153 line gives 353.
                        addcart.AllMoney = CartAll + allmoney;
                        addcart.Pronum = CartPronum + ProIDnum;
                        ACl.Update(addcart);
                        messager2 = message3 + messager + message5;

                    }
                    else if (addpro.Wholesales == 1 && ProIDnum >= tiernum1)
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else
                        {
                            Cll.Add(mpro);
                        }
                        bll.ProUpStock(addpro.ID, currStock);
                        addcart.ID = CartRowid;
                        addcart.Username = CartUser;
                        addcart.Cartid = CartCno;
                        addcart.userid =CartUserid;
                        addcart.Addtime = CartDate;
                        addcart.Getip = getIP();
                        addcart.AllMoney = CartAll + allmoney;
                        addcart.Pronum = CartPronum + ProIDnum;
                        ACl.Update(addcart);
                        messager2 = message3 + messager + message6;
                    }
                    else
                    {
                        messager2 = message7;
                    }
                }
                else
                {
                    // With stock available the same Wholesaleone and tier tests apply, but no
                    // check on bound items is made here.
                    if (addpro.Wholesaleone == 1 && ProIDnum >= 1)
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else
                        {
                            // Only this insert path uses GetInsert, whose returned line id is
                            // passed to addPromotionShop to record a referral for the new line.
                            addPromotionShop(Cll.GetInsert(mpro));
                        }
                        
                        bll.ProUpStock(addpro.ID, currStock);
                        addcart.ID = CartRowid;
                        addcart.Username = CartUser;
                        addcart.Cartid = CartCno;
                        addcart.userid =CartUserid;
                        addcart.Addtime = CartDate;
                        addcart.Getip = getIP();
                        addcart.AllMoney = CartAll + allmoney;
                        addcart.Pronum = CartPronum + ProIDnum;
                        ACl.Update(addcart);
                        messager2 = message3 + messager + message5;
                    }
                    else if (addpro.Wholesales == 1 && ProIDnum >= tiernum1)
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else
                        {
                            Cll.Add(mpro);
                        }
                        bll.ProUpStock(addpro.ID, currStock);
                        addcart.ID = CartRowid;
                        addcart.Username = CartUser;
                        addcart.Cartid = CartCno;
                        addcart.userid =CartUserid;
                        addcart.Addtime = CartDate;
                        addcart.Getip = getIP();
                        addcart.AllMoney = CartAll + allmoney;
                        addcart.Pronum = CartPronum + ProIDnum;
                        ACl.Update(addcart);
                        messager2 = message3 + messager + message9;
                    }
                    else
                    {
                        // Neither rule matched, so the line is not written and only a message
                        // comes back.
                        messager2 = message3 + message10;
                    }
                }
            }
            else
            {
                // Products whose Sales is not 1 are never added.
                messager2 = message11;
            }
            // Redirecting after the write keeps a page refresh from posting the add again; the
            // message and product class travel in the query string.
            Response.Redirect("UserCartOne.aspx?message=" + messager2 + "&Proclass=" + hfproclass.Value);
        }
        
        #endregion


        #region 购物网车号不为空显示出来
        // Cart display runs whenever a cart number cookie is present, including right after one
        // was created above.
        if ((System.Web.HttpContext.Current.Request.Cookies["Shopby"] != null) && (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString() != ""))
        {
            int CurrentPage = 0;
            int myCurrentPage;
            // The page comes from the pager drop-down when it was posted, otherwise from
            // CurrentPage in the query; a missing value converts to 0, and anything below 1
            // becomes page 1.
            if (Request.Form["DropDownList1"] != null)
            {
                myCurrentPage = System.Convert.ToInt32(Request.Form["DropDownList1"]);
            }
            else
            {
                myCurrentPage = System.Convert.ToInt32(Request.QueryString["CurrentPage"]);
            }
            if (myCurrentPage > 0)
            {
                CurrentPage = myCurrentPage;
            }
            if (CurrentPage <= 0)
            {
                CurrentPage = 1;
            }

            // The cart number is read again from the cookie; with no matching header nothing about
            // the cart is shown.
            string a_Cartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString();
            DataTable cart = ACl.FondCartno(a_Cartno);
            if (cart.Rows.Count > 0)
            {
                int Cartid = DataConverter.CLng(cart.Rows[0]["id"]);
                DataTable cartdt = bpro.GetCartProCartID(Cartid);
                // Ten cart lines per page through PagedDataSource; CurrentPageIndex is zero-based,
                // so page 1 is index 0.
                System.Web.UI.WebControls.PagedDataSource objPage1 = new System.Web.UI.WebControls.PagedDataSource();
                objPage1.DataSource = cartdt.DefaultView;
                objPage1.AllowPaging = true;
                objPage1.PageSize = 10;
                objPage1.CurrentPageIndex = (CurrentPage - 1);
                this.cartinfo.DataSource = objPage1;
                this.cartinfo.DataBind();
                this.Allnum.Text = cartdt.DefaultView.Count.ToString();
                // Nextpage carries the link to the previous page and Downpage the link to the
                // next; e.g. 23 lines give 3 pages, and on page 3 NextPage is held at 3 and
                // Downpage is disabled.
                int PageCount = objPage1.PageCount;
                int ForwardPage = CurrentPage - 1;
                int NextPage = CurrentPage + 1;
                int LastPage = PageCount;
                if (PageCount <= CurrentPage)
                {
                    NextPage = PageCount;
                    Downpage.Enabled = false;
                }
                else
                {
                    Downpage.Enabled = true;
                }
                // On page 1 the previous page becomes 0 and Nextpage is disabled; 0 is clamped
                // back to page 1 when the link is followed.
                if (ForwardPage <= 0)
                {
                    ForwardPage = 0;
                    Nextpage.Enabled = false;
                }
                else
                {
                    Nextpage.Enabled = true;
                }
                // The links use Currentpage with a small p, which still matches because
                // query-string lookup ignores case.
                Toppage.Text = "<a href=?Currentpage=0>" + message13 + "</a>";
                Nextpage.Text = "<a href=?Currentpage=" + ForwardPage + ">" + message14 + "</a>";
                Downpage.Text = "<a href=?Currentpage=" + NextPage + ">" + message15 + "</a>";
                Endpage.Text = "<a href=?Currentpage=" + LastPage + ">" + message16 + "</a>";
                Nowpage.Text = CurrentPage.ToString();
                PageSize.Text = PageCount.ToString();
                pagess.Text = objPage1.PageSize.ToString();
                // Page numbers are added only on the first load, so postbacks do not append the
                // same numbers again.
                if (!this.IsPostBack)
                {
                    for (int i = 1; i <= PageCount; i++)
                    {
                        DropDownList1.Items.Add(i.ToString());
                    }
                }
                // The total adds AllMoney over every cart line, not only the current page, rounded
                // to 2 places.
                int pl = cartdt.Rows.Count;
                double pjia = 0;
                for (int i = 0; i < pl; i++)
                {
                    pjia += Convert.ToDouble(cartdt.Rows[i]["AllMoney"]);
                }
                pjia = Math.Round(pjia, 2);
                string pjiage = pjia.ToString();
                // ".00" is appended only when there is no decimal point, e.g. 353 becomes "353.00"
                // while 12.5 stays "12.5".
                if (pjiage.IndexOf(".") == -1)
                {
                    pjiage += ".00";
                }
                alljiage.Text = pjiage;


                #region 活动优惠
                // Builds per-product offer text and order-level promotion text, gathers gift ids
                // and adds earned points, one cart line at a time.
                string proPreferential = "";
                string orderPreferential = "";
                string giftpros = "";
                string promoids = "";
                for (int i = 0; i < cartdt.Rows.Count; i++)
                {

                    int proid = DataConverter.CLng(cartdt.Rows[i]["ProID"].ToString());
                    M_Product mpro = bll.GetproductByid(proid);
                    int ProjectType = mpro.ProjectType;
                    // ProjectType 2 to 7 each add one HTML list line describing the product's
                    // offer; other values add nothing.
                    switch (ProjectType)
                    {
                        case 2:
                            proPreferential = proPreferential+"<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + mpro.ProjectPronum + " 件" + mpro.Proname + " 可以送一件" + mpro.Proname + "</font></ul>";
                            break;
                        case 3:
                            proPreferential = proPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + mpro.ProjectPronum + " 件" + mpro.Proname + " 可以送一件" + mpro.PesentNames + "</font></ul>";
                            break;
                        case 4:
                            proPreferential = proPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + mpro.ProjectPronum + " 件同样商品:" + mpro.Proname + "</font></ul>";
                            break;
                        case 5:
                            proPreferential = proPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + mpro.ProjectPronum + " 件" + mpro.PesentNames + "</font></ul>";
                            break;
                        case 6:
                            proPreferential = proPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　加 " + mpro.ProjectMoney + " 元钱 送一件" + mpro.PesentNames + "</font></ul>";
                            break;
                        case 7:
                            proPreferential =proPreferential+ "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　满 " + mpro.ProjectMoney + " 元钱 送一件" + mpro.PesentNames + "</font></ul>";
                            break;
                        default:
                            break;
                    }
                    // Quantity points apply once the line count reaches IntegralNum and are earned
                    // per whole multiple through integer division, e.g. 7 items with IntegralNum 3
                    // and Integral 10 give 2 × 10 = 20.
                    if (mpro.IntegralNum > 0 && mpro.IntegralNum <= DataConverter.CLng(cartdt.Rows[i]["Pronum"].ToString()))
                    {
                        proPreferential = proPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　购买" + mpro.IntegralNum + "件 " + mpro.Proname + " 可以得到 " + mpro.Integral + " 积分</font></ul>";
                        jiangfenjisuan = jiangfenjisuan + (DataConverter.CLng(cartdt.Rows[i]["Pronum"]) / mpro.IntegralNum) * mpro.Integral;

                    }
                    B_Promotions promobll = new B_Promotions();
                    // Preset lists the promotion ids of the product; each id is handled once for
                    // the whole cart, tracked in promoids.
                    string[] presetids = mpro.Preset.Split(new string[] { "," }, StringSplitOptions.None);
                    string promotionword = "";
                    for (int k = 0; k < presetids.Length; k++)
                    {

                        // Wrapping the list in commas makes the search match whole ids only, e.g.
                        // ",4,12," holds ",4," but not ",1,".
                        string promoidstr = "," + promoids + ",";
                        if (promoidstr.IndexOf("," + presetids[k] + ",") == -1)
                        {
                            promoids = promoids + presetids[k] + ",";
                        }
                        else
                        {
                            continue;
                        }
                        M_Promotions MPromotions2 = promobll.GetPromotionsByid(DataConverter.CLng(presetids[k]));
                        double Promopricetop = MPromotions2.Pricetop;  //读取区间下限
                        double Promopriceend = MPromotions2.Priceend;  //读取区间上限
                        int GetPresent = MPromotions2.GetPresent;  //读取是否换购
                        double Presentmoney = MPromotions2.Presentmoney;   //读取赠金额
                        int integralture = MPromotions2.IntegralTure;     //读取是否积分
                        int integrals = MPromotions2.Integral;       //读取积分值
                        string promoprolist = MPromotions2.PromoProlist;  //读取礼品
                        DateTime Promostart = MPromotions2.Promostart;   //读取开始时间
                        DateTime Promoend = MPromotions2.Promoend;    //读取结束时间
                        // A promotion counts only while the current time is strictly between its
                        // start and end and the cart total is strictly between Pricetop and
                        // Priceend.
                        if (System.DateTime.Now > Promostart && System.DateTime.Now < Promoend)
                        {
                            if (pjia > Promopricetop && pjia < Promopriceend)
                            {
                                // Gift ids from PromoProlist are merged into giftpros without
                                // duplicates, using the same comma-wrapping check.
                                if (!string.IsNullOrEmpty(promoprolist))
                                {
                                    promotionword = "可以获得下礼品中任一款";
                                    if (!string.IsNullOrEmpty(promoprolist))
                                    {
                                        if (promoprolist.IndexOf(",") > -1)
                                        {
                                            string[] giftids = promoprolist.Split(new string[] { "," }, StringSplitOptions.None);
                                            for (int p = 0; p < giftids.Length; p++)
                                            {
                                                string giftprostr = "," + giftpros + ",";
                                                if (giftprostr.IndexOf("," + giftids[p] + ",") == -1)
                                                {
                                                    giftpros = giftpros + giftids[p] + ",";
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            string giftprostr = "," + giftpros + ",";
                                            if (giftprostr.IndexOf("," + promoprolist + ",") == -1)
                                            {
                                                giftpros = giftpros + promoprolist + ",";
                                            }
                                        }
                                    }
                                }
                                // A positive Presentmoney with GetPresent equal to 1 replaces the
                                // gift wording with the exchange-price wording.
                                if (Presentmoney > 0 && GetPresent == 1)
                                {
                                    promotionword = "可以" + string.Format("{0:C}", Presentmoney) + "元超值换购以下礼品中任一款";
                                }
                                // Promotion points are added to the same running total as the
                                // quantity points and joined to any gift wording with "并".
                                if (integralture == 1)
                                {
                                    if (!string.IsNullOrEmpty(promotionword))
                                    {
                                        promotionword = promotionword + "并";
                                    }
                                    promotionword = promotionword + "获得 " + integrals + " 积分";
                                    jiangfenjisuan = jiangfenjisuan + integrals;
                                }
                                if (!string.IsNullOrEmpty(promotionword))
                                {
                                    orderPreferential = orderPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　" + (Promopricetop) + "≤订单总价格＜" + (Promopriceend) + " 可享受 [" + MPromotions2.Promoname + "]: " + promotionword + "</font></ul>";
                                }
                            }
                        }
                    }

                }
        
                // Getprojectjia reads this list later, including during Button1_Click, since
                // Page_Load fills it again on each postback first.
                project.Value = promoids;

                jifen.Value = jiangfenjisuan.ToString();
                if (cartdt != null && cartdt.Rows.Count > 0)
                {
                    // The first cart line's proclass column decides the class of the whole cart
                    // for Button1_Click.
                    hfproclass.Value = cartdt.Rows[0]["proclass"].ToString();
                }
                // Leading and trailing commas are removed before the gift ids are looked up and
                // bound into Repeater1.
                giftpros = giftpros.TrimStart(',').TrimEnd(',');
                if (!string.IsNullOrEmpty(giftpros))
                {
                    DataTable prodt = bll.Souchprolist(giftpros);
                    Repeater1.DataSource = prodt.DefaultView;
                    Repeater1.DataBind();
                }
                // Product offers come first, then order-level promotions, both written as raw
                // HTML.
                Label2.InnerHtml = proPreferential + orderPreferential;
                #endregion
            }
        }



        #endregion
        // Query actions run after the cart has been rendered: del removes a line, editok only
        // reports.
        string optype = Request.QueryString["menu"];
        int cid = DataConverter.CLng(Request.QueryString["cid"]);
        switch (optype)
        {
            case "del":
                M_CartPro mprodel = Cll.GetCartProByid(cid);
                int mprodelCartid = mprodel.CartID;
                int mprodelpronum = mprodel.Pronum;
                M_Cart mcartnumdel = ACl.GetCartByid(mprodelCartid);
                // A line is deleted only when its cart's number matches the cookie, so only lines
                // of the visitor's own cart can be removed.
                if (Request.Cookies["Shopby"] == null || mcartnumdel.Cartid != Request.Cookies["Shopby"]["OrderNo"]) { break; }//只删除本购物车的商品
                int mcartpronum = mcartnumdel.Pronum;
                // The header count drops by the line's count and stops at 0, e.g. 10 items with a
                // 4-item line gives 6; the money drops by the line's AllMoney.
                int cartnumpro = mcartpronum - mprodelpronum;
                if (cartnumpro < 0)
                {
                    cartnumpro = 0;
                }
                M_Cart mcartup = new M_Cart();
                mcartup.ID = mcartnumdel.ID;
                mcartup.Username = mcartnumdel.Username;
                mcartup.Cartid = mcartnumdel.Cartid;
                mcartup.userid =mcartnumdel.userid;
                mcartup.Addtime = mcartnumdel.Addtime;
                mcartup.Getip = getIP();
                mcartup.AllMoney = mcartnumdel.AllMoney - mprodel.AllMoney;
                mcartup.Pronum = cartnumpro;
                ACl.Update(mcartup);
                // The header is updated before the line row is deleted, because the line's values
                // were read above.
                Cll.DeleteByID(cid);
                messager = message17 + cid + message19;
                // Redirecting clears the menu action from the address so a refresh does not repeat
                // it.
                Response.Redirect("UserCartOne.aspx?message=" + messager + "&Proclass=" + hfproclass.Value);
                break;
            case "editok":
                messager = message18 + cid + message19;
                Response.Redirect("UserCartOne.aspx?message=" + messager + "&Proclass=" + hfproclass.Value);
                break;
        }


        // Turns the order-field table HTML into ul/li markup; the full row ending is replaced
        // before the bare "</td>", so only the label cell's closing tag becomes the "：</b></li>"
        // suffix.
        ModelHtml.Text = borderBaseField.GetHtmlOrder(0).Replace("<tr class=\"tdbg\">\r\n<td align=\"right\" class=\"tdbgleft\">", "<ul><li style='width:150px;text-align:right;'><b>").Replace("<td>","<li style='width:75%'>").Replace("</td>\r\n</tr>\r\n","</li></ul>").Replace("</td>","：</b></li>");
        // Invoice types are bound only on the first load so a postback keeps the chosen value.
        if (!IsPostBack)
        {
            BindInvType();
        }
    }
    /// <summary>
    /// 绑定发票类型
    /// </summary>
    void BindInvType()
    {
        // Fills InvType with InvtoType as text and id as value; a null table leaves the list as it
        // is.
        DataTable dt = binvtype.Select_All();
        if (dt != null)
        {
            InvType.DataSource = dt;
            InvType.DataTextField = "InvtoType";
            InvType.DataValueField = "id";
            InvType.DataBind();
        }
    }
    //IP地址
    public string getIP()
    {
        string userIP = string.Empty;
        userIP = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
        if (userIP == null || userIP == string.Empty)
        {
            userIP = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
        }
        if (userIP == null || userIP == string.Empty)
        {
            userIP = System.Web.HttpContext.Current.Request.UserHostAddress;
        }
        if (userIP == null || userIP == string.Empty)
        {
            return "0.0.0.0";
        }
        return userIP;

    }
    //取产品图片
    public string getproimg(string proid)
    {
        // Builds a 60×45 thumbnail wrapped in a link to Shop.aspx for the product on the
        // configured site address.
        int a_proid = DataConverter.CLng(proid);
        M_Product imgpro = bll.GetproductByid(a_proid);
        string imghtml = "";
        string thumbpath = imgpro.Thumbnails;
        string prourl = EvreTix.Components.SiteConfig.SiteInfo.SiteUrl;
        // One trailing slash is removed, and when the address contains a backslash anywhere its
        // last character is dropped.
        if (prourl.Substring(prourl.Length-1) == "/")
        {
            prourl =prourl.Substring(0, prourl.Length - 1);
        }
        if (prourl.LastIndexOf('\\') > -1)
        {
            prourl = prourl.Substring(0, prourl.Length - 1);
        }
        prourl =prourl + "/Shop.aspx?ItemID=" + proid;
        // The thumbnail path is lowercased and used only when it contains .gif, .jpg or .png;
        // otherwise, or when empty, nopic.gif is shown.
        if (!string.IsNullOrEmpty(thumbpath))
        {
            thumbpath = thumbpath.ToLower();
        }
        
        if (!string.IsNullOrEmpty(thumbpath))
        {
            if (thumbpath.IndexOf(".gif") > -1 || thumbpath.IndexOf(".jpg") > -1 || thumbpath.IndexOf(".png") > -1)
            {
                imghtml = "<a href='" + prourl + "'  target='_blank'><img src=../../" + thumbpath + " width=60 height=45></a>";
            }
            else
            {
                imghtml = "<a href='" + prourl + "'  target='_blank'><img src=../../UploadFiles/nopic.gif width=60 height=45></a>";
            }
        }
        else
        {
            imghtml = "<a href='" + prourl + "'  target='_blank'><img src=../../UploadFiles/nopic.gif width=60 height=45></a>";
        }

        return imghtml;
    }
    public string GetProtype(string id)
    {
        int a_id = DataConverter.CLng(id);
        EvreTix.Model.M_Product prodinfo = bll.GetproductByid(a_id);
        // Marks bundle products with a green "[绑]" by the same Priority 1 and positive Propeid
        // rule that Page_Load uses for the bundle check.
        if (prodinfo.Priority == 1 && prodinfo.Propeid > 0)
        {
            return "<font color=green>[绑]</font>";
        }
        
        return "";
    }
    public string Getprojectjia(string proid)
    {
        B_Promotions promobll = new B_Promotions();
        // Uses the promotion ids that Page_Load stored in project; with none, an empty string is
        // returned and no select is drawn.
        string promolist = project.Value;
        promolist = promolist.TrimEnd(',');
        promolist = promolist.TrimStart(',');
        string priceSelect = "";
        if (!string.IsNullOrEmpty(promolist))
        {
            // Lists one option per promotion whose gift list contains this product, with
            // Presentmoney as the value and a currency-formatted label.
            priceSelect = "<select name=\"projiectjiage" + proid + "\">";
            if (promolist.IndexOf(",") > -1)
            {
                string[] promoids = promolist.Split(new string[] { "," }, StringSplitOptions.None);
                for (int i = 0; i < promoids.Length; i++)
                {
                    M_Promotions mprom = promobll.GetPromotionsByid(DataConverter.CLng(promoids[i]));
                    // Wrapping PromoProlist in commas makes the gift test match whole ids only.
                    string giftlist = "," + mprom.PromoProlist + ",";
                    if (giftlist.IndexOf("," + proid + ",") > -1)
                    {
                        priceSelect = priceSelect + "<option value=" + mprom.Presentmoney + ">" + string.Format("{0:C}", mprom.Presentmoney) + "</option>";
                    }

                }

            }
            else
            {
                M_Promotions mprom = promobll.GetPromotionsByid(DataConverter.CLng(promolist));
                string giftlist = "," + mprom.PromoProlist + ",";
                if (giftlist.IndexOf("," + proid + ",") > -1)
                {
                    priceSelect = priceSelect + "<option value=" + mprom.Presentmoney + ">" + string.Format("{0:C}", mprom.Presentmoney) + "</option>";
                }

            }
            // Button1_Click searches this HTML for "<option value=" plus the posted price to
            // accept a gift purchase.
            priceSelect = priceSelect + "</select>";
        }
        return priceSelect;
    }
    public string getProUnit(string proid)
    {
        int a_proid = DataConverter.CLng(proid);
        M_Product prodinfo = bll.GetproductByid(a_proid);
        return prodinfo.ProUnit;
    }
    /// <summary>
    /// Type "1" shows ShiPrice and type "2" the price from GetShiPrice, both rounded to 2; any
    /// other type yields ".00", and proclass "3" returns PointVal instead.
    /// </summary>
    public string getjiage(string proclass, string type, string proid)
    {
        int a_proid = DataConverter.CLng(proid);
        M_Product prodinfo = bll.GetproductByid(a_proid);
        string jiage = "";

        if (type == "1")
        {
            double jiage2 = Math.Round(prodinfo.ShiPrice, 2);
            jiage = jiage2.ToString();
        }
        else if (type == "2")
        {
            double jiage2 = Math.Round(GetShiPrice(prodinfo.ID.ToString()), 2);
            jiage = jiage2.ToString();
        }
        // ".00" is appended only when the number has no decimal point, e.g. 12 becomes "12.00".
        if (jiage.IndexOf(".") == -1)
        {
            jiage += ".00";
        }
        if (proclass == "3")
        {
            jiage = prodinfo.PointVal.ToString();
        }
        return jiage;
    }
    public string formatnewstype(string proid)
    {
        int a_proid = DataConverter.CLng(proid);
        M_Product prodinfo = bll.GetproductByid(a_proid);
        int newstype = prodinfo.ProClass;
        //判断商品类型,即普通还是推荐商品
        string strclass = "";
        // Class 2 shows message20 in red, 1 shows message21 and 3 shows message33 in blue; other
        // classes give an empty string. infotable must already be loaded by Page_Load.
        if (newstype == 2)
        {
            strclass = "<font color=red>" + infotable.Rows[0]["message20"].ToString() + "</font>";
        }
        else if (newstype == 1)
        {
            strclass = "<font color=blue>" + infotable.Rows[0]["message21"].ToString() + "</font>";
        }
        else if (newstype == 3)
        {
            strclass = "<font color=blue>" + infotable.Rows[0]["message33"].ToString() + "</font>";
        }
        return strclass;
    }
    public string getproscheme(string cid)
    {
        int cartproid = DataConverter.CLng(cid);
        M_CartPro mcartpro = Cll.GetCartProByid(cartproid);
        M_Product lineproduct = bll.GetproductByid(mcartpro.ProID);
        B_Scheme b_Scheme = new B_Scheme();
        B_SchemeInfo b_Schemeinfo = new B_SchemeInfo();
        DataTable dt = new DataTable();
        int siagio = 0;
        // The scheme is looked up by the product id first and by its ModelID when none matches;
        // SelectAgioList picks entries for the line's count.
        DataTable dtscheme = b_Scheme.GetID(lineproduct.ID.ToString());
        if (dtscheme.Rows.Count > 0)
        {
            dt = b_Schemeinfo.SelectAgioList(dtscheme.Rows[0]["ID"].ToString(), mcartpro.Pronum);
        }
        else
        {
            dtscheme = b_Scheme.GetID(lineproduct.ModelID.ToString());
            if (dtscheme.Rows.Count > 0)
            {
                dt = b_Schemeinfo.SelectAgioList(dtscheme.Rows[0]["ID"].ToString(), mcartpro.Pronum);
            }
        }
        if (dt.Rows.Count > 0)
        {
            siagio = DataConverter.CLng(dt.Rows[0]["SIAgio"].ToString());
        }
        // The first entry's SIAgio is divided by 10, e.g. 85 gives "8.5"; with no entry the result
        // is "0".
        return (siagio / 10d).ToString();
    }
    /// <summary>
    /// 读取购物车里价格
    /// </summary>
    public string getprojia(string cid)
    {
        // Recomputes a line amount from its stored unit price and count instead of reading the
        // stored AllMoney.
        int a_cid = DataConverter.CLng(cid);
        string mjiage = "";
        M_CartPro cartline = Cll.GetCartProByid(a_cid);
        M_Product lineproduct = bll.GetproductByid(cartline.ProID);
        double linerate = DataConverter.CDouble(lineproduct.Rate);
        // Rateset 1 turns Rate into a negative percent, 3 keeps it positive, and any other value
        // uses 0, matching the add-to-cart rule.
        if (lineproduct.Rateset != 3) linerate = lineproduct.Rateset == 1 ? -linerate : 0;//同加入购物车:1减去税率,3加上税率,其余不计
        double ratepercent = 0.01;
        // E.g. unit 20, count 3 and Rateset 1 with Rate 10 give 60 − 6 = 54, rounded to 2 places.
        double linemoney = Math.Round(cartline.Shijia * cartline.Pronum + (((cartline.Shijia * cartline.Pronum) * linerate) * ratepercent), 2);
        // Points products use unit times count with no rate and no rounding.
        if (lineproduct.ProClass == 3)        //说明为积分模式
        {
            linemoney = (cartline.Shijia * cartline.Pronum);
        }
        // A positive scheme value scales the amount by a tenth of it, e.g. 8.5 turns 54 into about
        // 45.9; this result is not rounded again.
        double taocan = double.Parse(getproscheme(cid));
        if (taocan > 0)
        {
            linemoney = linemoney * taocan * 0.1;
        }
        mjiage = linemoney.ToString();
        if (mjiage.IndexOf(".") == -1)
        {
            mjiage += ".00";
        }
        return mjiage;
    }
    /// <summary>
    /// 读取商品零售价格
    /// </summary>
    public string shijia(string jiage)
    {
        // Rounds any numeric text to 2 places and appends ".00" when the result has no decimal
        // point.
        double jia = DataConverter.CDouble(jiage);
        double jiage2 = Math.Round(jia, 2);
        string moneystr = jiage2.ToString();
        if (moneystr.IndexOf(".") == -1)
        {
            moneystr += ".00";
        }
        return moneystr;
    }
    /// <summary>
    /// 显示购物车绑定商品
    /// </summary>
    public void cartinfo_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // Header and footer items are skipped; each data row's Bindpro ids are bound into that
        // row's own nested Repeater2, which hides the page field of the same name.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)// 施加于数据行
        {
            Repeater Repeater2 = (Repeater)e.Item.FindControl("Repeater2");
            DataRowView rowv = (DataRowView)e.Item.DataItem;
            string bindlist = rowv["Bindpro"].ToString();
            if (!string.IsNullOrEmpty(bindlist))
            {

                DataTable dtpro = bll.Souchprolist(bindlist);
                Repeater2.DataSource = dtpro.DefaultView;
                Repeater2.DataBind();
            }
        }
    }
    /// <summary>
    /// Class 3 carts take the points path and return early; every other cart goes through order
    /// creation.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        #region 我的金币购买

        if (DataConverter.CLng(hfproclass.Value) == 3)
        {
            // Points from the three keys userpoint, blogpoint and dizpoint are added together and
            // compared with the displayed cart total.
            ExpOrderMan expOrder = new ExpOrderMan();
            Dictionary<string, int> allpoint = expOrder.GetUserPoint();
            if (allpoint != null)
            {
                int allpointsum = allpoint["userpoint"] + allpoint["blogpoint"] + allpoint["dizpoint"];
                if (DataConverter.CDouble(alljiage.Text) > (allpointsum))
                {
                    ClientScript.RegisterClientScriptBlock(this.GetType(), "scri", "<script>alert('对不起,您积分不够,赶快去充值吧！');</script>");
                    return;
                }
                else
                {
                    // No coupon sends the user on to the order list; a half-filled coupon is
                    // rejected and both boxes are cleared.
                    if (yhqtext.Text == "" && yhqpwd.Text == "")
                    {
                        Response.Redirect("UserOrderlist.aspx?Proclass=" + hfproclass.Value);
                    }
                    else
                        if (yhqtext.Text == "" || yhqpwd.Text == "")
                        {
                            Response.Write("<script>alert('请输入完整的优惠券信息！')</script>");
                            yhqtext.Text = null;
                            yhqpwd.Text = null;
                        }
                        else
                            if (yhqtext.Text != "" && yhqpwd.Text != "")
                            {
                                string couponno = yhqtext.Text.Trim();
                                string password = yhqpwd.Text.Trim();
                                B_Arrive barrive = new B_Arrive();
                                M_UserInfo couponuser = buser.GetLogin();
                                // GetArriveByuaa returns the coupon's value for this user, number
                                // and password; 0 counts as a wrong coupon.
                                decimal arrivemoney = barrive.GetArriveByuaa(couponuser.UserID, couponno, password);
                                if (arrivemoney == 0)
                                {
                                    Response.Write("<script>alert('优惠券编号或密码错误！')</script>");
                                    yhqtext.Text = null;
                                    yhqpwd.Text = null;
                                }
                                else
                                    if (Convert.ToDecimal(alljiage.Text) >= arrivemoney)
                                    {
                                        // The coupon is used only when it does not exceed the
                                        // total, e.g. 120 with a 20 coupon leaves 100.
                                        decimal nowprice = Convert.ToDecimal(alljiage.Text) - arrivemoney;
                                        string alertmsg = "优惠券使用成功！您的优惠券面值为：" + arrivemoney + "。商品原价为：" + alljiage.Text + "。现价为：" + nowprice;
                                        Response.Write("<script>alert('" + alertmsg + "'); location=' /User/Shopfee/UserOrderinfo.aspx?ProClass=';</script>");
                                        // The coupon is marked used and time-stamped before the
                                        // discounted total is written.
                                        barrive.UpdateState(couponno);
                                        barrive.UpdateUseTime(couponno);
                                        // The discounted total replaces the cart's AllMoney, found
                                        // by the cookie cart number through parameters, so the
                                        // order list works from the reduced amount.
                                        ACl.Update("AllMoney=@AllMoney", "Cartid=@Cartid", new SqlParameter[] { new SqlParameter("@AllMoney", nowprice), new SqlParameter("@Cartid", Request.Cookies["Shopby"]["OrderNo"]) });   //优惠后的价格存为购物车总价,订单页按它下单
                                        Response.Redirect("UserOrderlist.aspx?Proclass=" + hfproclass.Value);
                                    }
                                    else
                                    {
                                        Response.Write("<script>alert('优惠券面值高于商品总价，无法使用！')</script>");
                                    }
                            }
                }
            }
            else
            {
                Response.Write("<script>alert('对不起,您没有积分,赶快去充值吧！');location.href='/User/Login.aspx'</script>");
                return;
            }

            return;
        }


        #endregion

        #region 生成订单
        // Order creation: required extension fields are checked first, then an optional gift line
        // is added, stock is checked, and only then is anything else written.
        string UserName = buser.GetLogin().UserName;
        //必填的订单扩展字段在写入任何数据之前检查
        DataTable orderfields = borderBaseField.Select_Type(0);
        // Every field marked IsNotNull needs a non-empty posted txt_FieldName value; otherwise an
        // error is written and Response.End stops the request before any write.
        foreach (DataRow dr in orderfields.Rows)
        {
            if (DataConverter.CBool(dr["IsNotNull"].ToString()))
            {
                if (string.IsNullOrEmpty(this.Page.Request.Form["txt_" + dr["FieldName"].ToString()]) || this.Page.Request.Form["txt_" + dr["FieldName"].ToString()] == "")
                {
                    function.WriteErrMsg(dr["FieldAlias"].ToString() + "不能为空!");
                    Response.End();
                }
            }
        }
        //提交表单添加物品信息到产品清单
        int id = DataConverter.CLng(Request.Form["prodectid"]);
        // The posted gift price is accepted only when Getprojectjia offers exactly that option for
        // the posted product, e.g. a price of 5 must appear as "<option value=5>".
        double giftjia = DataConverter.CDouble(Request.Form["projectjiage"]);
        if (id > 0 && Getprojectjia(id.ToString()).IndexOf("<option value=" + giftjia + ">") > -1)   //换购价须为页面为该礼品所列的价格
        {
            string Cartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString();
            M_Product Pro = bll.GetproductByid(id);
            M_CartPro giftline = new M_CartPro();
            giftline.Addtime = System.DateTime.Now;
            // The gift line joins the cookie's cart with count 1 and the gift price as both unit
            // price and amount.
            giftline.CartID = DataConverter.CLng(ACl.FondCartno(Cartno).Rows[0]["ID"]);
            giftline.ProID = id;
            giftline.Pronum = 1;
            giftline.Shijia = giftjia;
            giftline.Danwei = Pro.ProUnit;
            giftline.Proname = Pro.Proname;
            giftline.AllMoney = giftjia;
            giftline.Username = UserName;
            giftline.Attribute = Request.Form["Attribute"];
            giftline.Bindpro = "";
            Cll.Add(giftline);
        }



        //提交表单前判断
        int snum = 0;
        // Lists the names of lines short on stock, separated by "、", for the message shown when
        // the order is refused.
        string SoldOutinfo = "";  //下架商品列表
        int userid = 0;
        // An anonymous order keeps userid 0 and an empty user name.
        if (buser.GetLogin().UserName != null)
        {
            M_UserInfo mui = buser.GetUserByName(buser.GetLogin().UserName);
            userid = mui.UserID;
        }
        else
        {
            UserName = "";
        }




        // Everything below needs a cart header for the cookie's number; without one message27 is
        // shown and the button is disabled.
        string cartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"];
        DataTable ordercart = ACl.FondCartno(cartno);
        if (ordercart.Rows.Count > 0)
        {
            int ordercartid = DataConverter.CLng(ordercart.Rows[0]["id"]);
            DataTable ordercartpros = Cll.GetCartProCartID(ordercartid);
            for (int a = 0; a < ordercartpros.Rows.Count; a++)
            {

                int Pronum1 = DataConverter.CLng(ordercartpros.Rows[a]["Pronum"]);
                int procartid = DataConverter.CLng(ordercartpros.Rows[a]["ProID"]);
                M_Product stockpro = bll.GetproductByid(procartid);
                int soldout = stockpro.Allowed;

                // Stock is checked only for products with JisuanFs 1 and Allowed 0; e.g. stock 3
                // against a line of 5 leaves −2 and blocks the order.
                if (stockpro.JisuanFs == 1 && soldout == 0)
                {
                    int shengyu2 = stockpro.Stock - Pronum1;
                    if (shengyu2 < 0)
                    {
                        snum++;
                        SoldOutinfo += ordercartpros.Rows[a]["Proname"] + "、";
                    }
                }
            }
            // Any line short on stock stops the whole order.
            if (snum == 0)      //判断是否有下架产品
            {
                //写入订单
                int CartRowid = DataConverter.CLng(ordercart.Rows[0]["id"].ToString());
                // The order total is taken from the cart header's AllMoney, which may already
                // include a coupon.
                double CartAll = DataConverter.CDouble(ordercart.Rows[0]["AllMoney"].ToString());
                // CreateOrderNo gives the order number that is used afterwards to read the new
                // order back.
                string OrderCode = B_OrderList.CreateOrderNo(M_OrderList.OrderEnum.OrderList);     //创建唯一订单号


                //表单读取       
                M_OrderList mOrderList = new M_OrderList();

                mOrderList.id = 0;
                // Free-text fields go through DataSecurity.FilterBadChar before they are stored.
                mOrderList.Receiver = DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                mOrderList.Jiedao = DataSecurity.FilterBadChar(Jiedao.Value);
                mOrderList.Email = DataSecurity.FilterBadChar(Email.Value);
                string PayPlatID = Request.Form["PayPlatID"];
                // The chosen payment platform is loaded by the posted PayPlatID, and its id is
                // stored on the order as Payment.
                M_PayPlat PayPlatModel = bp.GetPayPlatByid(Convert.ToInt32(PayPlatID));
                double PayPlatRate = PayPlatModel.Rate;

                mOrderList.Payment = DataConverter.CLng(PayPlatID);
                mOrderList.Invoice = DataSecurity.FilterBadChar(txtInvinfo.Text + ddInv.Text);
                // city takes the pager drop-down's selected value, the same posted value that
                // later goes into Session and the redirect.
                mOrderList.city = DataSecurity.FilterBadChar(DropDownList1.SelectedValue);
                if (cbInv.Checked)
                {
                    mOrderList.Invoiceneeds = 1;
                }
                else
                {
                    mOrderList.Invoiceneeds = 0;
                }
                mOrderList.Deliverytime = 0;
                mOrderList.Phone = DataSecurity.FilterBadChar(Phone.Value);
                mOrderList.ZipCode = DataSecurity.FilterBadChar(ZipCode.Value);
                // The posted mobile number is stored both as a converted number and as the raw
                // text.
                mOrderList.Mobile = DataConverter.CLng(Request.Form["Mobile"]);
                mOrderList.MobileNum = Request.Form["Mobile"];
                mOrderList.Delivery = DataConverter.CLng(Request.Form["DeliverID"]);
                mOrderList.OrderNo = OrderCode;
                mOrderList.Reuser = DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                mOrderList.Rename = UserName;
                mOrderList.Guojia = "";
                mOrderList.Shengfen = "";
                mOrderList.Chengshi = "";
                mOrderList.Diqu = "";
                mOrderList.Outstock = DataConverter.CLng(Request.Form["qh"]);



                mOrderList.Ordermessage = txtremark.Text;
                mOrderList.Merchandiser = "";
                mOrderList.Internalrecords = "";
                mOrderList.IsCount = false;

                mOrderList.Ordersamount = CartAll; //这个是订单总金额
                mOrderList.Receivablesamount = 0;
                mOrderList.Specifiedprice = CartAll;  //商品总价

                mOrderList.InvoType = DataConverter.CLng(InvType.SelectedValue);
                M_InvtoType minvtype = binvtype.GetSelect(mOrderList.InvoType);
                // With an invoice requested and a known type, Invto percent is added to both
                // totals, e.g. 200 with Invto 5 gives 210.
                if (cbInv.Checked && minvtype != null && minvtype.ID > 0)//发票费
                {
                    mOrderList.Ordersamount = mOrderList.Ordersamount + (mOrderList.Ordersamount * (minvtype.Invto / 100f));
                    mOrderList.Specifiedprice = mOrderList.Specifiedprice + (mOrderList.Specifiedprice * (minvtype.Invto / 100f));
                }
                mOrderList.Freight = 0;//运费

                mOrderList.Developedvotes = 0;

                mOrderList.OrderStatus = 0;
                mOrderList.Paymentstatus = 0;
                mOrderList.StateLogistics = 0;
                mOrderList.Signed = 0;
                mOrderList.Settle = 0;
                mOrderList.Aside = 0;
                mOrderList.Suspended = 0;
                mOrderList.Ordertype = 0;
                // Class 3 carts become Ordertype 4; all others stay 0.
                if (DataConverter.CLng(hfproclass.Value) == 3)    //判断是否为积分商品
                {
                    mOrderList.Ordertype = 4;
                }
                mOrderList.AddTime = System.DateTime.Now;
                mOrderList.AddUser = UserName;
                mOrderList.Userid = userid;
                // Points computed during Page_Load come from the jifen hidden field.
                mOrderList.Integral = DataConverter.CLng(jifen.Value);
                mOrderList.Freight_remark = " ";
                mOrderList.Balance_remark = "";  //结算人

                int Integralsum = 0;
                //主订单
                if (borderlist.Add(mOrderList))
                {

                    #region 回调增加订单ID号
                    // The new order is read back by its number to get its id; when no row comes
                    // back, message23 is shown.
                    DataTable dtOrder = borderlist.GetOrderbyOrderNo(OrderCode);
                    if (dtOrder.Rows.Count > 0)
                    {
                        int OrderID = DataConverter.CLng(dtOrder.Rows[0]["id"]);
                        //循环把订单中的产品加到产品表
                        int Cartsid = DataConverter.CLng(ordercart.Rows[0]["id"]);
                        DataTable Cartpro = Cll.GetCartProCartID(Cartsid);
                        // The loop runs from 1 and indexes i − 1, covering every cart line once.
                        for (int i = 1; i <= Cartpro.Rows.Count; i++)
                        {
                            int buynum = DataConverter.CLng(Cartpro.Rows[i-1]["Pronum"].ToString());
                            int proid2 = DataConverter.CLng(Cartpro.Rows[i-1]["ProID"].ToString());
                            M_Product orderpro = bll.GetproductByid(proid2);
                            Integralsum = Integralsum + orderpro.Integral; //获取积分值总和
                            //如果计算方式为下单减库存（JisuanFs为1），则减去库存
                            if (orderpro.JisuanFs == 1)
                            {
                                // Products with JisuanFs 1 have their stock set to stock minus the
                                // bought count when the order is placed.
                                int jsnum = orderpro.Stock - buynum;
                                bll.ProUpStock(proid2, jsnum);  //减去库存表

                            }
                        }

                        OrderID = DataConverter.CLng(dtOrder.Rows[0]["id"]);
                        // Cart lines are moved onto the order before the cart header is deleted,
                        // so the lines remain tied to the order.
                        Cll.UpCartProorcode(OrderID, CartRowid);
                        ACl.DeleteByID(CartRowid);

                        //读取订单扩展字段并写入(必填项已在生成订单前检查)
                        DataTable dtfile = new DataTable();
                        // Collects extension field values as FieldName, FieldType and FieldValue
                        // rows for UpdateOrderFile.
                        dtfile.Columns.Add(new DataColumn("FieldName", typeof(string)));
                        dtfile.Columns.Add(new DataColumn("FieldType", typeof(string)));
                        dtfile.Columns.Add(new DataColumn("FieldValue", typeof(string)));
                        if (orderfields != null && orderfields.Rows.Count > 0)
                        {
                            foreach (DataRow dr in orderfields.Rows)
                            {
                                // FileType and MultiPicType fields keep "key=value" pairs
                                // separated by commas in Content; the first value is a flag and
                                // the second a field name, and an extra FileSize or ThumbField row
                                // is added when the flag is true and the name is non-empty.
                                if (dr["FieldType"].ToString() == "FileType")
                                {
                                    string[] attr = dr["Content"].ToString().Split(',');
                                    bool isbig = DataConverter.CBool(attr[0].Split('=')[1]);//是否生成大小图
                                    string filename = attr[1].Split('=')[1];
                                    if (isbig && filename != "")
                                    {
                                        DataRow dr2 = dtfile.NewRow();
                                        dr2[0] = filename;
                                        dr2[1] = "FileSize";
                                        dr2[2] = this.Page.Request.Form["txt_" + filename];
                                        dtfile.Rows.Add(dr2);
                                    }
                                }
                                if (dr["FieldType"].ToString() == "MultiPicType")
                                {
                                    string[] attr = dr["Content"].ToString().Split(',');
                                    bool istb = DataConverter.CBool(attr[0].Split('=')[1]);//是否生成缩略图
                                    string filename = attr[1].Split('=')[1];
                                    if (istb && filename != "")
                                    {
                                        DataRow dr2 = dtfile.NewRow();
                                        dr2[0] = filename;
                                        dr2[1] = "ThumbField";
                                        dr2[2] = this.Page.Request.Form["txt_" + filename];
                                        dtfile.Rows.Add(dr2);
                                    }
                                }
                                DataRow dr1 = dtfile.NewRow();
                                dr1[0] = dr["FieldName"].ToString();
                                string type = dr["FieldType"].ToString();
                                dr1[1] = type;
                                string val = this.Page.Request.Form["txt_" + dr["FieldName"].ToString()];
                                // Text, multi-line text and HTML fields pass through ProcessSen
                                // before they are stored.
                                if (type == "TextType" || type == "MultipleTextType" || type == "MultipleHtmlType")
                                {
                                    val = sll.ProcessSen(val);
                                }
                                dr1[2] = val;
                                dtfile.Rows.Add(dr1);
                            }
                        }
                        if (dtfile != null && dtfile.Rows.Count > 0)
                        {
                            borderBaseField.UpdateOrderFile(OrderID, 0, dtfile);
                        }
                        // On success the label shows message22 and the order number, and a script
                        // sends the browser to OrderOver.aspx with the order number and the city.
                        Label1.Text = infotable.Rows[0]["message22"].ToString() + OrderCode + "!";
                        #endregion

                        Session["city"] = Request.Form["DropDownList1"].ToString();

                        Response.Write("<script language=javascript>location.href='OrderOver.aspx?OrderCode=" + OrderCode + "&city=" + Request.Form["DropDownList1"].ToString() + "';</script>");
                    }
                    else
                    {
                        // message23 is shown when the order was added but could not be read back,
                        // and message24 when adding it failed.
                        Label1.Text = infotable.Rows[0]["message23"].ToString();
                    }
                }
                else
                {
                    Label1.Text = infotable.Rows[0]["message24"].ToString();
                }
            }
            else
            {
                //剩下下架信息
                Label1.Text = infotable.Rows[0]["message25"].ToString() + SoldOutinfo + infotable.Rows[0]["message26"].ToString();
                // A stock shortage disables the order button, and the label lists the products
                // between message25 and message26.
                Button1.Enabled = false;
            }
        }
        else
        {
            // No cart header matches the cookie number, so there is nothing to order.
            Label1.Text = infotable.Rows[0]["message27"].ToString();
            Button1.Enabled = false;
        }
        #endregion
    }
    //读一个产品编号
    protected string getprono(string poid)
    {
        // Returns the product code for a product id passed as text.
        int proid = DataConverter.CLng(poid);
        return bll.GetproductByid(proid).ProCode;
    }

    #region 推广生成
    /// <summary>
    /// 插入推广商品关系表
    /// </summary>
    /// <param name="id">购物车商品ID</param>
    public void addPromotionShop(int id)
    {
        // Records a referral for a newly inserted cart line; ids of 0 or less are ignored.
        if (id <= 0)
        {
            return;
        }
        Security se = new Security();
        // Request["sus"] and Request["refurl"] may come from the query string or the form; both
        // are passed through DecryptQueryString before use.
        string sus = Request["sus"];
        string returnUrl = Request["refurl"];
        if (sus != null && sus.Trim() != "")
        {
            sus = se.DecryptQueryString(sus);
            returnUrl = se.DecryptQueryString(Request["refurl"] == null ? "" : Request["refurl"]);
            // The decrypted sus has to be a positive user id, otherwise nothing is recorded.
            if (DataConverter.CLng(sus) <= 0)
            {
                return;
            }
            B_ArticlePromotion artPromotion = new B_ArticlePromotion();
            M_ArticlePromotion artPromotionM = new M_ArticlePromotion();
            
            //添加时 查询是否自己的上级是否已经推广 
            M_UserInfo PMUser = new B_User().GetUserByUserID(DataConverter.CLng(sus));
            // An existing referral for this cart line is deleted first, so each line keeps at most
            // one referral record.
            artPromotionM = artPromotion.GetSelectBySqlParams("select * from ZL_ArticlePromotion where cartproid=@cartproid", new SqlParameter[] { new SqlParameter("@cartproid", id) });
            if (artPromotionM.Id > 0)
            {
                artPromotion.DeleteByGroupID(artPromotionM.Id);
                artPromotionM = new M_ArticlePromotion();
            }
            else
            {
                artPromotionM = new M_ArticlePromotion();
            }
            //判断推广用户id,推广网址不为空则 添加推广商品与推广用户的关系
            if (PMUser.UserID > 0)
            {
                // A new record links the cart line to the referring user and address, with
                // IsBalance and IsEnable false.
                artPromotionM.CartProId = id;
                artPromotionM.PromotionUserId = PMUser.UserID;
                artPromotionM.PromotionUrl = returnUrl;
                artPromotionM.IsBalance = false;
                artPromotionM.IsEnable = false;
                artPromotionM.AddTime = DateTime.Now;
                artPromotionM.BalanceTime = DateTime.Now;
                artPromotion.GetInsert(artPromotionM);
            }
        }
    }
    #endregion
    //取一个产品详细
    protected string getproinfo(string poid)
    {
        // Returns the product's Proinfo text for a product id passed as text.
        int proid = DataConverter.CLng(poid);
        return bll.GetproductByid(proid).Proinfo;
    }
    /// <summary>
    /// Works out a product's current unit price; an unknown product gives 0.
    /// </summary>
    private double GetShiPrice(string pid)
    {
        EvreTix.Model.M_Product mproduct = bll.GetproductByid(DataConverter.CLng(pid));
        double sprice = 0;
        if (mproduct != null && mproduct.ID > 0)
        {
            //读取促销日期
            string[] festArray = mproduct.FestPeriod.Split('|');
            // LinPrice is the default; FestPeriod has to hold "start|end" before any special price
            // is considered, so member prices also depend on it.
            sprice = mproduct.LinPrice;
            if (festArray != null && festArray.Length > 1)
            {
                //判断读取的开始到结束日期是否与当前日期相等是则执行 显示促销明细价格
                if (DataConverter.CDate(festArray[0]) <= DateTime.Now && DataConverter.CDate(festArray[1]) >= DateTime.Now && mproduct.FestlPrice > 0)
                {
                    // Inside the period, a positive FestlPrice wins over every other price.
                    sprice = mproduct.FestlPrice;
                }
                else
                {
                    //判断预约周期验证
                    if (DateTime.Now.AddDays(mproduct.bookDay) >= DataConverter.CDate(festArray[0]))
                    {
                        // Booking price: when now plus bookDay falls inside the period and
                        // BookPrice is positive, it is returned at once, e.g. bookDay 7 with a
                        // period starting in 5 days qualifies.
                        if (DateTime.Now.AddDays(mproduct.bookDay) <= DataConverter.CDate(festArray[1]) && mproduct.BookPrice > 0)
                        {
                            sprice = mproduct.BookPrice;
                            return sprice;
                        }
                    }
                    //判断会员价格验证
                    if (!string.IsNullOrEmpty(mproduct.UserPrice) && buser.CheckLogin())
                    {
                        //统一设置会员价格
                        if (mproduct.UserType == 0 && DataConverter.CDouble(mproduct.UserPrice) > 0)
                        {
                            // For a logged-in user, UserType 0 with a positive UserPrice gives one
                            // member price for everybody.
                            sprice = DataConverter.CDouble(mproduct.UserPrice);
                        }
                        else
                        {
                            // Otherwise UserPrice holds "group|price" pairs separated by commas,
                            // and the last pair that matches the user's GroupID with a positive
                            // price wins, e.g. "1|4,2|3.5" gives 3.5 for group 2.
                            string[] UserArray = mproduct.UserPrice.Split(',');
                            //判断 用户组价格存不存在非空格串
                            if (UserArray != null && UserArray.Length > 0)
                            {
                                for (int i = 0; i < UserArray.Length; i++)
                                {
                                    //用户组级别 取出主要是为了与会员组对比
                                    //例取出 1|4 的 1
                                    string[] levelArray = UserArray[i].Split('|');
                                    if (levelArray != null && levelArray.Length > 1 && DataConverter.CLng(levelArray[0]) == buser.GetLogin().GroupID
                                        && DataConverter.CDouble(levelArray[1]) > 0)
                                    {
                                        //读取相应用户组的价格
                                        //例取出 1|4 的 4
                                        sprice = DataConverter.CDouble(levelArray[1]);
                                    }
                                }
                            }
                            else
                            {
                                sprice = mproduct.LinPrice;
                            }
                        }
                    }
                    else
                    {
                        // Without a member price or a login, the price stays LinPrice.
                        sprice = mproduct.LinPrice;
                    }
                }
            }
            else
            {
                sprice = mproduct.LinPrice;
            }
        }
        // Callers add Recommend, tier or rate rules on top of this base price.
        return sprice;
    }
}
