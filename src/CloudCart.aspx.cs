/*
 * Runs a shopping-cart page. A post with a product id and quantity prices that product and stores
 * it in cart rows found by the OrderNo value of the Shopby cookie, then redirects back with a
 * message. Other requests list the cart lines ten per page, total them and build promotion and
 * gift text. Message texts come from row 0 of the table read from /config/Cartinfo.xml. The cart
 * table and id are cached in Session, and Page_Load clears that cache first so each request
 * re-reads the cart. Button1_Click checks login, contents and a minimum total before CreateOrder
 * turns the lines into an order.
 */
namespace ASP
{
 using global::System;
 using global::System.IO;
 using global::System.Xml;
 using global::System.Web;
 using global::System.Data;
 using global::System.Xml.Xsl;
 using global::System.Data.Common;
 using global::System.Web.Caching;
 using global::System.Web.Security;
 using global::System.Web.Profile;
 using global::System.Xml.XPath;
 using global::System.Web.SessionState;
 using global::System.Text.RegularExpressions;
 using global::System.Collections;
 using global::System.Configuration;
 using global::System.Globalization;
 using global::System.Web.UI.WebControls;
 using global::System.Web.UI.WebControls.WebParts;
 using global::System.Web.UI;
 using global::System.Web.UI.HtmlControls;
 using global::EvreTix.Common;
 using global::EvreTix.Components;
 using global::EvreTix.Model;
 using global::EvreTix.BLL;
 using global::System.Data.SqlClient;
 
 public partial class CloudCart  : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState {
 
     /// <summary>
     /// Shows the message passed in the query string, HTML-encoded, and the failure texts that
     /// CreateOrder sets.
     /// </summary>
     protected global::System.Web.UI.WebControls.Label Label1;
 
     protected global::System.Web.UI.WebControls.Repeater cartinfo;
 
     /// <summary>
     /// Echoes the posted prolist, the comma-separated ids of products bound to the added product.
     /// </summary>
     protected global::System.Web.UI.WebControls.HiddenField prolists;
 
     /// <summary>
     /// Holds the cart line count set during listing; Button1_Click treats empty text or "0" as an
     /// empty cart.
     /// </summary>
     protected global::System.Web.UI.WebControls.Label Allnum;
 
     protected global::System.Web.UI.WebControls.Label Toppage;
 
     /// <summary>
     /// Despite its name, carries the link to the previous page; it is marked disabled on page 1.
     /// </summary>
     protected global::System.Web.UI.WebControls.Label Nextpage;
 
     /// <summary>
     /// Carries the link to the following page; it is marked disabled when the current page is the
     /// last one.
     /// </summary>
     protected global::System.Web.UI.WebControls.Label Downpage;
 
     protected global::System.Web.UI.WebControls.Label Endpage;
 
     protected global::System.Web.UI.WebControls.Label Nowpage;
 
     /// <summary>
     /// Shows the total page count, not the rows per page; pagess shows the page size of 10.
     /// </summary>
     protected global::System.Web.UI.WebControls.Label PageSize;
 
     protected global::System.Web.UI.WebControls.Label pagess;
 
     /// <summary>
     /// Lists page numbers 1 to the page count, and its posted value picks the page. CreateOrder
     /// also copies its selected text into the order.
     /// </summary>
     protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div3;
 
     /// <summary>
     /// Shows the gift products collected from active promotions, filled from the Giftpro id list.
     /// </summary>
     protected global::System.Web.UI.WebControls.Repeater cartinfo2;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl tejia;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div5;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div2;
 
     protected global::System.Web.UI.WebControls.Repeater cartinfo3;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl tuangou;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div4;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div6;
 
     protected global::System.Web.UI.WebControls.Repeater cartinfo4;
 
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl jifensp;
 
     /// <summary>
     /// Shows the cart total rounded to two places; Button1_Click parses this text as a decimal for
     /// the minimum-order check.
     /// </summary>
     protected global::System.Web.UI.WebControls.Label alljiage;
 
     protected global::System.Web.UI.WebControls.Button Button1;
 
     /// <summary>
     /// Carries the comma-terminated list of promotion ids met while listing; Getprojectjia reads
     /// it back to build price selectors.
     /// </summary>
     protected global::System.Web.UI.WebControls.HiddenField project;
 
     /// <summary>
     /// Carries the points total from promotions with points enabled; CreateOrder stores it as the
     /// order's Integral.
     /// </summary>
     protected global::System.Web.UI.WebControls.HiddenField jifen;
 
     /// <summary>
     /// Carries the product class into redirect URLs. It is set from the query, then overwritten by
     /// the added product's class on a first load, or by the first cart row's proclass when lines
     /// are listed.
     /// </summary>
     protected global::System.Web.UI.WebControls.HiddenField hfproclass;
 
     /// <summary>
     /// Receives the HTML for product offers and order promotions built while listing.
     /// </summary>
     protected global::System.Web.UI.HtmlControls.HtmlGenericControl Label2;
 
     protected global::System.Web.UI.HtmlControls.HtmlForm form1;

     /// <summary>
     /// Physical path of the XML message file, resolved from the site root.
     /// </summary>
     protected string filename;

     /// <summary>
     /// First table of the message XML. Its row 0 holds every message column this page reads, so
     /// formatnewstype and CreateOrder depend on Page_Load having filled it.
     /// </summary>
     protected System.Data.DataTable infotable;

    

    /// <summary>
    /// Exposes the request's profile typed as DefaultProfile; the cast throws if the configured
    /// profile is of another type.
    /// </summary>
    protected new DefaultProfile Profile {
        get {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }

    

    /// <summary>
    /// Exposes the running application object typed as the site's global_asax class.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// Does three jobs in order: adds a posted product to the cart and redirects, lists the cart
    /// when the Shopby cookie holds an order number, then handles the menu=del and menu=editok
    /// query actions.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e) {
        

// Drops the Session copies of the cart id and table, so the CartID and CartDT getters query them
// again for this request's cookie; without this, a cart read on an earlier request would be
// reused.
ClearCache();
        

        // UserName can be null for a visitor who is not logged in; it is then replaced by the
        // message32 text below.
        string username = buser.GetLogin().UserName;
        // Both Pronum and id must convert to positive numbers for the add branch to run.
        int pronum = DataConverter.CLng(Request.Form["Pronum"]);
        // A missing prolist becomes an empty string, which below means no bound products.
        string prolist = Request.Form["prolist"] == null? "" : Request.Form["prolist"];
        prolists.Value = prolist;
        int id = DataConverter.CLng(Request.Form["id"]);
        string info = Request.QueryString["message"];
        // Query value first; the add branch may overwrite it with the product's own class.
        hfproclass.Value = Request.QueryString["Proclass"];
        
        int addjifen = 0;
        string message = "";
        string message1 = "";

        ////////////读取xml文件,初始化页面////////////////
        filename = Server.MapPath("/config/Cartinfo.xml");//获取config目录下的文件信息
        // Fills fileset from the XML file; a missing or malformed file stops the request with an
        // exception here.
        fileset.ReadXml(filename);
        infotable = fileset.Tables[0].DefaultView.Table;
        // Local names do not follow the column numbers: message2 reads message3, message13p reads
        // message18 and message13j reads message19. Check the column name before changing a text.
        string message1p = infotable.Rows[0]["message1"].ToString();
        string message1l = infotable.Rows[0]["message2"].ToString();
        string message2 = infotable.Rows[0]["message3"].ToString();
        string message2g = infotable.Rows[0]["message4"].ToString();
        string message3 = infotable.Rows[0]["message5"].ToString();
        string message3g = infotable.Rows[0]["message6"].ToString();
        string message4 = infotable.Rows[0]["message7"].ToString();
        string message4g = infotable.Rows[0]["message8"].ToString();
        string message5 = infotable.Rows[0]["message9"].ToString();
        string message5g = infotable.Rows[0]["message10"].ToString();
        string message6 = infotable.Rows[0]["message11"].ToString();
        string message7 = infotable.Rows[0]["message12"].ToString();
        string message8 = infotable.Rows[0]["message13"].ToString();
        string message9 = infotable.Rows[0]["message14"].ToString();
        string message10 = infotable.Rows[0]["message15"].ToString();
        string message11 = infotable.Rows[0]["message16"].ToString();
        string message12 = infotable.Rows[0]["message17"].ToString();
        string message13p = infotable.Rows[0]["message18"].ToString();
        string message13j = infotable.Rows[0]["message19"].ToString();
        string message14 = infotable.Rows[0]["message20"].ToString();
        string message15 = infotable.Rows[0]["message21"].ToString();

        //////////////end//////////////////////////////
        string inMessage1 = infotable.Rows[0]["message30"].ToString();
        string inMessage2 = infotable.Rows[0]["message31"].ToString();
        // Text used as the name of a visitor with no login; the comparison further down treats it
        // as that marker.
        string username2 = infotable.Rows[0]["message32"].ToString();
        if (username == null)
        {
            username = username2;
        }

        // Encoded so text placed in the message query value is shown literally rather than as
        // markup.
        if (!String.IsNullOrEmpty(info))
        {
            Label1.Text = HttpUtility.HtmlEncode(info);
        }
        // GetProductByUid must return at least one row; the full product model is then read with
        // GetproductByid.
        if (pronum > 0 && id > 0 && bll.GetProductByUid(id).Rows.Count > 0)
        {
            EvreTix.Model.M_Product shopproinfo = bll.GetproductByid(id);
            m_Cart = new EvreTix.Model.M_Cart();
            m_CartPro = new EvreTix.Model.M_CartPro();

            // The product's class replaces the query value only on the first request.
            if (!IsPostBack)
            {
                hfproclass.Value = shopproinfo.ProClass.ToString();
            }

            int Propeid = shopproinfo.Propeid;
            // A bound package product has Priority 1 and Propeid above zero, and Propeid is the
            // number of products that must be bound. With Propeid 2, a posted prolist of "5,9"
            // passes the count check and SelByProID must then return two rows. "5" alone or
            // "5,9,12" produces inMessage1.
            if (shopproinfo.Priority == 1 && shopproinfo.Propeid > 0)
            {//只有为绑定套餐商品,并且影响的总价格时才启用下面代码
                if (Propeid > 0)
                {
                    if (prolist != "")
                    {
                        if (prolist.IndexOf(",") > -1)
                        {
                            string[] iStr = prolist.Split(new char[] { ',' });
                            // The number of posted ids must equal Propeid exactly.
                            if (iStr.Length != Propeid)
                            {
                                prolist = "";
                                function.WriteErrMsg(inMessage1);
                            }
                            else
                            {
                                B_BindPro b_Bind = new B_BindPro();
                                // Looks up binding records for this product and the posted ids;
                                // their row count must again equal Propeid.
                                DataTable dtBind = b_Bind.SelByProID(id, prolist);
                                if (dtBind.Rows.Count != Propeid)
                                {//查询关联数据
                                    function.WriteErrMsg(inMessage2);
                                }
                                if (dtBind != null) { dtBind.Dispose(); }
                            }
                        }
                        else
                        {
                            // A single id without a comma is acceptable only when exactly one
                            // product must be bound.
                            if (Propeid != 1)
                            {
                                prolist = ""; function.WriteErrMsg(inMessage1);
                            }
                            else
                            {
                                B_BindPro b_Bind = new B_BindPro();
                                DataTable dtBind = b_Bind.SelByProID(id, prolist);
                                if (dtBind.Rows.Count != Propeid)
                                {
                                    function.WriteErrMsg(inMessage2);
                                }
                                if (dtBind != null) { dtBind.Dispose(); }
                            }
                        }
                    }
                    else
                    {
                        // An empty list for a package product reports inMessage1.
                        function.WriteErrMsg(inMessage1);
                    }
                }
                else
                {
                    prolist = "";
                }//可以没被绑定
            }
            else
            {
                // For products that are not packages, any posted list is dropped, so pricing uses
                // the product alone.
                prolist = "";
            }
            // Defaults kept when no cart row can be read; cartid stays 0 in that case.
            int cartid = 0;
            string cartusername = "";
            string cartcartid = "";
            int userid = 0;
            DateTime addtime = DateTime.Now;
            double AllMoney = 0;
            double AllInteger = 0;
            string farePrice = "";
            int pronums = 0;

            EvreTix.Model.M_UserInfo minfo;

            if (username != username2)
            {
                minfo = buser.GetUserByName(username);
            }

            // Creates the cart number when the Shopby cookie or its OrderNo is missing or empty.
            // Setting it into Request.Cookies as well lets later reads of Request.Cookies in this
            // request, including the CartDT getter, see the new number.
            if (Request.Cookies["Shopby"] == null || Request.Cookies["Shopby"]["OrderNo"] == null || Request.Cookies["Shopby"]["OrderNo"] == "")
            {
                Response.Cookies["Shopby"]["OrderNo"] = GenerateCookie();
                Response.Cookies.Add(Response.Cookies["Shopby"]);
                Request.Cookies.Set(Response.Cookies["Shopby"]);
                
            }



            // No cart row exists for this cookie yet: insert one with zero totals, then query it
            // back to learn its database id.
            if (CartDT.Rows.Count < 1)
            {
                m_Cart.Cartid = Request.Cookies["Shopby"]["OrderNo"];
                m_Cart.userid = buser.GetLogin().UserID;
                // Logged-in users are recorded by name, others under a fixed placeholder name.
                m_Cart.Username = buser.CheckLogin() ? buser.GetLogin().UserName : "匿名";
                m_Cart.Addtime = System.DateTime.Now;
                m_Cart.Pronum = 0;
                m_Cart.AllMoney = 0;
                m_Cart.Getip = GetIP();
                m_Cart.AllIntegral = 0;
                // The cart's fare price is taken from the product that creates the cart.
                m_Cart.FarePrice = shopproinfo.FarePrice;
                b_Cart.Add(m_Cart);
                // Assigning through the property also stores the new table in Session["Cart"].
                CartDT = b_Cart.FondCartno(Request.Cookies["Shopby"]["OrderNo"]);
                if (CartDT != null && CartDT.Rows.Count > 0)
                {
                    cartid = DataConverter.CLng(CartDT.Rows[0]["id"].ToString());
                    cartusername = CartDT.Rows[0]["Username"].ToString();
                    cartcartid = CartDT.Rows[0]["Cartid"].ToString();
                    userid = DataConverter.CLng(CartDT.Rows[0]["Userid"].ToString());
                    addtime = DataConverter.CDate(CartDT.Rows[0]["Addtime"].ToString());
                    AllMoney = DataConverter.CDouble(CartDT.Rows[0]["AllMoney"].ToString());
                    AllInteger = DataConverter.CDouble(CartDT.Rows[0]["AllIntegral"].ToString());
                    pronums = DataConverter.CLng(CartDT.Rows[0]["Pronum"].ToString());
                    farePrice = CartDT.Rows[0]["FarePrice"].ToString();
                    CartDT.Dispose();
                }
            }
            else
            {
                // For an existing cart, current totals are read so the new line's amounts can be
                // added to them.
                if (CartDT != null && CartDT.Rows.Count > 0)
                {
                    cartid = DataConverter.CLng(CartDT.Rows[0]["id"].ToString());
                    cartusername = CartDT.Rows[0]["Username"].ToString();
                    cartcartid = CartDT.Rows[0]["Cartid"].ToString();
                    userid = DataConverter.CLng(CartDT.Rows[0]["Userid"].ToString());
                    addtime = DataConverter.CDate(CartDT.Rows[0]["Addtime"].ToString());
                    AllMoney = DataConverter.CDouble(CartDT.Rows[0]["AllMoney"].ToString());
                    AllInteger = DataConverter.CDouble(CartDT.Rows[0]["AllIntegral"].ToString());
                    pronums = DataConverter.CLng(CartDT.Rows[0]["Pronum"].ToString());
                    farePrice = CartDT.Rows[0]["FarePrice"].ToString();
                }
            }

            double Wholesalespice = 0;
            double twoitem = 0;
            double threeitem = 0;
            double ShiPrice = 0;
            double prices = 0;
            double AllPrice = 0;
            // Quantity actually charged; it starts as the posted quantity and may be clamped
            // below.
            int usegpronum = pronum;
            int ComparisonID;
            ComparisonID = shopproinfo.ID;
            // Base unit price from the festival, booking and group rules in GetShiPrice; a points
            // product (ProClass 3) uses its PointVal instead.
            ShiPrice = GetShiPrice(ComparisonID.ToString());
            if (shopproinfo.ProClass == 3)
            {
                ShiPrice = shopproinfo.PointVal;
            }
            // Quota caps the quantity, DownQuota raises it, and -1 means no limit. With Quota 5
            // and 8 posted, 5 is charged and message1 becomes the message1p text followed by "5!
            // ". With DownQuota 2 and 1 posted, 2 is charged.
            if (prolist == "")
            {
                if (shopproinfo.Quota < pronum)
                {
                    if (shopproinfo.Quota != -1)
                    {
                        usegpronum = shopproinfo.Quota;
                        message1 = message1p + usegpronum + "! ";
                    }
                }
                else if (shopproinfo.DownQuota > pronum && shopproinfo.DownQuota != -1)
                {
                    usegpronum = shopproinfo.DownQuota;
                    message1 = message1l + usegpronum + "! ";
                }
                // Wholesalesinfo holds up to three comma-separated tiers, each "minimum|price". A
                // tier that is absent or has no '|' splits into one element, which the Length < 2
                // tests below pass over.
                int wholesales = shopproinfo.Wholesales;
                string wholesalesinfo = shopproinfo.Wholesalesinfo;
                string[] strsplit = wholesalesinfo.Split(',');
                string wholesalesinfoOne = "";
                string wholesalesinfoTwo = "";
                string wholesalesinfoThree = "";
                if (strsplit != null && strsplit.Length > 0)
                {
                    wholesalesinfoOne = strsplit[0];
                }
                if (strsplit != null && strsplit.Length > 1)
                {
                    wholesalesinfoTwo = strsplit[1];
                }
                if (strsplit != null && strsplit.Length > 2)
                {
                    wholesalesinfoThree = strsplit[2];
                }
                string[] wholesalesinfoOneSplit = wholesalesinfoOne.Split('|');
                string[] wholesalesinfoTwoSplit = wholesalesinfoTwo.Split('|');
                string[] wholesalesinfoThreeSplit = wholesalesinfoThree.Split('|');

                if (wholesalesinfoOneSplit != null && wholesalesinfoOneSplit.Length > 0)
                {
                    Wholesalespice = DataConverter.CDouble(wholesalesinfoOneSplit[0]);
                }
                if (wholesalesinfoTwoSplit != null && wholesalesinfoTwoSplit.Length > 0)
                {
                    twoitem = DataConverter.CDouble(wholesalesinfoTwoSplit[0]);
                }
                if (wholesalesinfoThreeSplit != null && wholesalesinfoThreeSplit.Length > 0)
                {
                    threeitem = DataConverter.CDouble(wholesalesinfoThreeSplit[0]);
                }
                // Tiers are tested from the highest down, and the first one met sets the price.
                // With tiers "10|8.5,50|7,100|6" and 60 charged, tier three fails (60 < 100) and
                // tier two holds (60 >= 50), so the unit price is 7. With 5 charged no tier
                // applies and the base price stays.
                if (wholesales == 1)
                {
                    if (usegpronum < threeitem || wholesalesinfoThreeSplit.Length < 2)
                    {
                        if (usegpronum < twoitem || wholesalesinfoTwoSplit.Length < 2)
                        {
                            if (usegpronum < Wholesalespice)
                            {
                                ShiPrice = DataConverter.CDouble(ShiPrice);
                            }
                            else
                            {
                                ShiPrice = DataConverter.CDouble(wholesalesinfoOneSplit[1]);
                            }
                        }
                        else
                        {
                            ShiPrice = DataConverter.CDouble(wholesalesinfoTwoSplit[1]);
                        }
                    }
                    else
                    {
                        ShiPrice = DataConverter.CDouble(wholesalesinfoThreeSplit[1]);
                    }
                }
            }
            else
            {
                // For a package, the price is the sum of the bound products' prices from
                // GetShiPrice; the main product's own price is not added. Bound ids priced 10 and
                // 20 give 30.
                ShiPrice = 0;
                if (prolist.IndexOf(",") > -1)
                {
                    string[] proc = prolist.Split(new string[] { "," }, StringSplitOptions.None);
                    for (int i = 0; i < proc.Length; i++)
                    {
                        ShiPrice += GetShiPrice(proc[i]);
                    }
                }
                else
                {
                    ShiPrice += GetShiPrice(prolist);
                }
            }
            //商品**折**

            ShiPrice -= ShiPrice * (shopproinfo.Recommend / 100d);
            // Recommend is taken as a percentage off the unit price before multiplying by
            // quantity: a unit price of 30 with Recommend 10 becomes 27, and 4 items give 108.
            prices = ShiPrice * usegpronum;
            //兼容商品后台设計的,,记录协议价格

            switch (shopproinfo.Rateset)
            {
                // Rateset 1 subtracts Rate percent and 3 adds it; 2 and 4 keep the plain amount,
                // and any other value leaves AllPrice at 0.
                case 1:
                    AllPrice = prices - prices * (shopproinfo.Rate / 100);
                    break;
                case 2:
                    AllPrice = prices;
                    break;
                case 3:
                    AllPrice = prices + prices * (shopproinfo.Rate / 100);
                    break;
                case 4:
                    AllPrice = prices;
                    break;
            }

            // Fetches any existing line for this product in this cart, then overwrites its
            // descriptive fields with current product data.
            m_CartPro = b_CartPro.GetSelect(shopproinfo.ID, cartid);
            m_CartPro.Addtime = System.DateTime.Now;
            m_CartPro.CartID = cartid;
            m_CartPro.ProID = shopproinfo.ID;
            m_CartPro.Shijia = ShiPrice;
            m_CartPro.Danwei = shopproinfo.ProUnit;
            m_CartPro.Proname = shopproinfo.Proname;
            m_CartPro.Username = username;
            m_CartPro.Bindpro = prolist;
            // The posted attribute text passes through CheckInjection before being stored.
            m_CartPro.Attribute = BaseClass.CheckInjection(Request.Form["Attribute"]);
            m_CartPro.FarePrice = shopproinfo.FarePrice;
            m_CartPro.Orderlistid = 0;
            m_CartPro.EndTime = System.DateTime.Now;


            bool isupdate = false;
            // An ID of 0 or less means the product is not yet in the cart, so the line takes this
            // request's quantity and amount. Otherwise they are added: a line of 2 items for 20
            // plus 3 items for 30 becomes 5 items for 50.
            if (m_CartPro == null || m_CartPro.ID <= 0)
            {
                m_CartPro.Pronum = usegpronum;
                m_CartPro.AllMoney = AllPrice;
            }
            else
            {
                m_CartPro.Pronum = m_CartPro.Pronum + usegpronum;
                m_CartPro.AllMoney = m_CartPro.AllMoney + AllPrice;
                isupdate = true;
            }
            // Stock as read. ProUpStock below writes this same value back, while CreateOrder later
            // subtracts ordered quantities for products with JisuanFs 1.
            int sumpronum = shopproinfo.Stock;
            // Sales must be 1 for the product to be added at all; otherwise message6 is returned.
            if (shopproinfo.Sales == 1)
            {
                // A sold-out product gets message4 and nothing is saved.
                if (shopproinfo.Stock <= 1 && sumpronum < 1)
                {
                    message = message4;
                }
                else
                {
                    // With Wholesaleone 1, any quantity of at least one is accepted. Otherwise the
                    // quantity must reach the first wholesale tier's minimum, and a smaller order
                    // gets message5g without saving.
                    if (shopproinfo.Wholesaleone == 1 && usegpronum >= 1)
                    {
                        if (isupdate)
                        {
                            b_CartPro.Update(m_CartPro);
                        }
                        else
                        {
                            // A new line's id is passed on so a referral can be linked to it;
                            // updates to an existing line do not re-link.
                            int newCartProId = b_CartPro.GetInsert(m_CartPro);
                            //促销活动关联
                            addPromotionShop(newCartProId);
                        }
                        bll.ProUpStock(shopproinfo.ID, sumpronum);
                        // Rebuilds the cart record from the values read earlier and adds this
                        // line's quantity and amount to its totals.
                        m_Cart.ID = cartid;
                        m_Cart.Username = cartusername;
                        m_Cart.Cartid = cartcartid;
                        m_Cart.userid = userid;
                        m_Cart.Addtime = addtime;
                        m_Cart.Getip = GetIP();
                        m_Cart.AllMoney = AllMoney + AllPrice;
                        m_Cart.AllIntegral = AllInteger + addjifen;
                        m_Cart.Pronum = pronums + usegpronum;
                        m_Cart.FarePrice = farePrice;
                        b_Cart.Update(m_Cart);
                        // The message joins the success text, any quantity-clamp note from
                        // message1, and a closing text.
                        message = message2 + message1 + message3;
                    }
                    else
                    {
                        if (shopproinfo.Wholesales == 1 && usegpronum >= Wholesalespice)
                        {
                            if (isupdate)
                            {
                                b_CartPro.Update(m_CartPro);
                            }
                            else
                            {
                                int newCartProId = b_CartPro.GetInsert(m_CartPro);
                                //促销活动关联
                                addPromotionShop(newCartProId);
                            }
                            bll.ProUpStock(shopproinfo.ID, sumpronum);
                            m_Cart.ID = cartid;
                            m_Cart.Username = cartusername;
                            m_Cart.Cartid = cartcartid;
                            m_Cart.userid = userid;
                            m_Cart.Addtime = addtime;
                            m_Cart.Getip = GetIP();
                            m_Cart.AllMoney = AllMoney + AllPrice;
                            m_Cart.AllIntegral = AllInteger + addjifen;
                            m_Cart.Pronum = pronums + usegpronum;
                            m_Cart.FarePrice = farePrice;
                            b_Cart.Update(m_Cart);
                            message = message2 + message1 + message5;
                        }
                        else
                        {
                            message = message2 + message5g;
                        }
                    }
                }
            }
            else
            {
                message = message6;
            }

            // Redirecting ends this response, so the listing below does not run for the add, and
            // the message is shown by Label1 on the next request.
            Response.Redirect("CloudCart.aspx?message=" + message + "&Proclass=" + hfproclass.Value);
        }


        // Listing needs the cart number from the cookie; without it only the menu actions below
        // run.
        if (Request.Cookies["Shopby"] != null && !String.IsNullOrEmpty(Request.Cookies["Shopby"]["OrderNo"]))
        {
            int CurrentPage = 0;
            //取得传过来的页数信息
            int mCurrentPage;
            // The posted page selector wins over the CurrentPage query value, and a missing value
            // converts to 0 and becomes page 1. The query lookup ignores case, so the Currentpage
            // links built below reach it.
            if (Request.Form["DropDownList1"] != null)
            {
                mCurrentPage = System.Convert.ToInt32(Request.Form["DropDownList1"]);
            }
            else
            {
                mCurrentPage = System.Convert.ToInt32(Request.QueryString["CurrentPage"]);
            }

            //对当前是第几页进行赋值更新
            if (mCurrentPage > 0)
            {
                CurrentPage = mCurrentPage;
            }
            //第一次加载页面时
            if (CurrentPage <= 0)
            {
                CurrentPage = 1;
            }
            //检查所有的购物车类型商品,订单金额 
            if (CartID > 0)
            {
                // CartID 0 means no cart row, and nothing is listed. Lines of the Cart product
                // class are read after ClearCart, and their AllMoney values are summed; the sum is
                // written back as the cart's AllMoney, with the cart number passed as a parameter.
                bpro.ClearCart(CartID, EvreTix.Model.M_Product.ClassType.Cart);
                DataTable mydt = bpro.GetCartProCartID(CartID, (int)EvreTix.Model.M_Product.ClassType.Cart);
                double zprice = 0;//总价格
                foreach (DataRow dr in mydt.Rows)
                {
                    zprice += Convert.ToDouble(dr["AllMoney"]);
                }
                SqlParameter[] paraArray = new SqlParameter[1];
                paraArray[0] = new SqlParameter("CartID", Request.Cookies["Shopby"]["OrderNo"]);
                b_Cart.Update("AllMoney=" + zprice, "CartID=@CartID", paraArray);
                PagedDataSource objPage = new PagedDataSource();
                objPage.DataSource = mydt.DefaultView;

                objPage.AllowPaging = true;
                objPage.PageSize = 10;

                objPage.CurrentPageIndex = CurrentPage - 1;
                cartinfo.DataSource = objPage;
                cartinfo.DataBind();
                //总记录数
                int RecordCount = mydt.DefaultView.Count;
                Allnum.Text = RecordCount.ToString();
                //总页数
                int PageCountall = objPage.PageCount;
                //上一页
                int Rise = CurrentPage - 1;
                //下一页
                int down = CurrentPage + 1;
                //设置上一页的可操作性
                if (Rise <= 0)
                {
                    // On page 1 the previous link points to 0, which the page parse turns back
                    // into page 1.
                    Rise = 0;
                    Nextpage.Enabled = false;
                }
                else
                {
                    Nextpage.Enabled = true;
                }
                //下一页可操作性
                if (PageCountall <= CurrentPage)
                {
                    // On the last page the next link points to the last page itself.
                    down = PageCountall;
                    Downpage.Enabled = false;
                }
                else
                {
                    Downpage.Enabled = true;
                }


                // The first-page link passes 0, which the page parse above turns into page 1.
                Toppage.Text = "<a href=?Currentpage=0>" + message8 + "</a>";
                Nextpage.Text = "<a href=?Currentpage=" + Rise + ">" + message9 + "</a>";
                Downpage.Text = "<a href=?Currentpage=" + down + ">" + message10 + "</a>";
                Endpage.Text = "<a href=?Currentpage=" + PageCountall + ">" + message11 + "</a>";


                Nowpage.Text = CurrentPage.ToString();
                PageSize.Text = PageCountall.ToString();
                pagess.Text = objPage.PageSize + "";

                // Page numbers are added only on the first load, so a postback does not add them a
                // second time.
                if (!this.Page.IsPostBack)
                {
                    for (int i = 1; i <= PageCountall; i++)
                    {
                        DropDownList1.Items.Add(i.ToString());
                    }
                }
                //判断绑定促销情况
                int ii = mydt.Rows.Count;
                double Cprice3 = 0;//三种价格
                double Cprice2 = 0;//二种价格
                double Cprice1 = 0;//一种价格
                double Cpriceall = 0;//总价格
                string zPreferential = "";
                string zPreferential2 = "";
                string zPro = "";
                string Giftpro = "";
                int jifentotal = 0;
                // Cprice2 and Cprice3 stay 0 in this method, so the total is the sum of AllMoney
                // over the lines, the same sum written to the cart above.
                for (int cj = 0; cj < ii; cj++)
                {
                    Cprice1 += Convert.ToDouble(mydt.Rows[cj]["AllMoney"]);
                }
                Cpriceall = (Cprice1 + Cprice2 + Cprice3);

                // Rounded to two places. A whole number gets ".00" appended, but one decimal is
                // left as is, so 12 shows "12.00" and 12.5 shows "12.5".
                Cpriceall = System.Math.Round(Cpriceall, 2);
                string jiage = Cpriceall.ToString();
                if (jiage.IndexOf(".") == -1)
                {
                    jiage += ".00";
                }
                alljiage.Text = jiage;

                // Builds offer text per line from the product's ProjectType: types 2 to 7 each add
                // one line of HTML, and type 1 or any other value adds none.
                for (int pj = 0; pj < mydt.Rows.Count; pj++)
                {
                    int cProid = DataConverter.CLng(mydt.Rows[pj]["ProID"].ToString());//商品ｉｄ
                    EvreTix.Model.M_Product m = bll.GetproductByid(cProid);
                    int projecttype = m.ProjectType; //判断是否存在特价组 买一送一
                    switch (projecttype)
                    {
                        case 1:
                            break;

                        case 2:
                            zPreferential = zPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + m.ProjectPronum + " 件" + m.Proname + " 可以送一件" + m.Proname + "</font></ul>";
                            break;

                        case 3:
                            zPreferential = zPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + m.ProjectPronum + " 件" + m.Proname + " 可以送一件" + m.PesentNames + "</font></ul>";
                            break;

                        case 4:
                            zPreferential = zPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + m.ProjectPronum + " 件同样商品:" + m.Proname + "</font></ul>";
                            break;

                        case 5:
                            zPreferential = zPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + m.ProjectPronum + " 件" + m.PesentNames + "</font></ul>";
                            break;
                        case 6:
                            zPreferential = zPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　加 " + m.ProjectMoney + " 元钱 送一件" + m.PesentNames + "</font></ul>";
                            break;
                        case 7:
                            zPreferential = zPreferential + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　满 " + m.ProjectMoney + " 元钱 送一件" + m.PesentNames + "</font></ul>";
                            break;
                    }
                    //判断特价促销

                    B_Promotions bpromotion = new B_Promotions();
                    // Preset lists the ids of promotions attached to the product. zPro collects
                    // the ids already handled, wrapped in commas so ids match whole: with zPro
                    // "3,12," a search for ",1," fails and one for ",12," succeeds, so a promotion
                    // shared by several lines is handled once. An empty Preset gives one empty id,
                    // which matches ",," every time and is skipped.
                    var array = m.Preset.Split(',');
                    string PresetPrice = "";
                    ///////////////////////////////判断订单促销
                    for (var k = 0; k < array.Length; k++)
                    {
                        /*-----判断是否循环促销过-----*////
                        string zpro = "," + zPro + ",";
                        if (zpro.IndexOf("," + array[k] + ",") == -1)
                        {
                            zPro += array[k] + ",";

                            /*----获取促销实体-----*/
                            M_Promotions modelpro = bpromotion.GetPromotionsByid(DataConverter.CLng(array[k]));
                            // Pricetop and Priceend bound the cart total for which the promotion
                            // applies.
                            double pricelow = modelpro.Pricetop;//获取订单最小价格
                            double pricehigh = modelpro.Priceend;//订单最高价格
                            int getPresent = modelpro.GetPresent;//是否赠送礼品
                            double Presentmoney = modelpro.Presentmoney;//换购金额
                            int IntegralTure = modelpro.IntegralTure;//启用积分
                            int Integral = modelpro.Integral;//积分数
                            string Prolist = modelpro.PromoProlist;//特价清单
                            DateTime getdateStart = modelpro.Promostart;//获取时间段1
                            DateTime getdateEnd = modelpro.Promoend;        ///时间段2
                            // Both the time window and the price range use strict comparisons, and
                            // the range is tested against the cart total Cprice1, so a total
                            // exactly equal to either bound does not qualify.
                            if (DateTime.Now > getdateStart && DateTime.Now < getdateEnd)//判断活动时间内
                            {
                                if (Cprice1 > pricelow && Cprice1 < pricehigh)//判断价格区间
                                {
                                    if (!string.IsNullOrEmpty(Prolist))
                                    {
                                        // Gift ids from PromoProlist go into Giftpro once each,
                                        // using the same comma-wrapping test as zPro.
                                        PresetPrice = "可以获得下礼品中任一款";
                                        if (!string.IsNullOrEmpty(Prolist))
                                        {
                                            if (Prolist.IndexOf(",") > -1)
                                            {
                                                var parray = Prolist.Split(',');
                                                for (int k1 = 0; k1 < parray.Length; k1++)
                                                {
                                                    //判断是否循环过的礼品

                                                    string po = "," + Giftpro + ",";
                                                    if (po.IndexOf("," + parray[k1] + ",") == -1)
                                                    {
                                                        Giftpro += parray[k1] + ",";
                                                    }
                                                }
                                            }
                                            else
                                            {//判断是否循环了
                                                string po = "," + Giftpro + ",";
                                                if (po.IndexOf("," + Prolist + ",") == -1)
                                                {
                                                    Giftpro += Prolist + ",";
                                                }
                                            }
                                        }
                                    }
                                    // A trade-in price replaces, rather than extends, the gift
                                    // text set above.
                                    if ((Presentmoney > 0) && (getPresent == 1))
                                    {
                                        PresetPrice = "可以" + string.Format("{0:C}", Presentmoney) + "元超值换购以下礼品中任一款";
                                    }

                                    // Points are appended to the text and added to jifentotal,
                                    // which reaches the order through the jifen field.
                                    if (IntegralTure == 1)//是否启用积分//积分总数
                                    {
                                        if (!String.IsNullOrEmpty(PresetPrice)) { PresetPrice += "并"; }
                                        PresetPrice += "获得 " + Integral + " 积分";
                                        jifentotal += Integral;
                                    }

                                    if (!string.IsNullOrEmpty(PresetPrice))
                                    {
                                        // Adds one line of HTML per qualifying promotion, showing
                                        // its price range, name and offer text.
                                        zPreferential2 += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　" + pricelow + "≤订单总价格＜" + pricehigh + " 可享受 [" + modelpro.Promoname + "]: " + PresetPrice + "</font></ul>";
                                    }
                                }
                            }
                        }
                    }
                }
                //存储价格，及赠品信息

                project.Value = zPro;
                // zPro goes into project for Getprojectjia, and the points total into jifen for
                // CreateOrder.
                jifen.Value = jifentotal.ToString();
                if (mydt != null && mydt.Rows.Count > 0)
                {
                    // The first line's product class replaces the value carried into redirects.
                    hfproclass.Value = mydt.Rows[0]["proclass"].ToString();
                }
                // Outer commas are trimmed before the id list goes to Souchprolist, which fills
                // the gift repeater.
                Giftpro = Giftpro.TrimStart(',');
                Giftpro = Giftpro.TrimEnd(',');
                if (!string.IsNullOrEmpty(Giftpro))
                {
                    DataTable dtpro = bll.Souchprolist(Giftpro);
                    cartinfo2.DataSource = dtpro.DefaultView;
                    cartinfo2.DataBind();
                    if (dtpro != null) { dtpro.Dispose(); }
                }
                //在这儿获取促销优惠信息
                Label2.InnerHtml = zPreferential + zPreferential2;
                if (mydt != null) { mydt.Dispose(); }
            }

        }
        // menu and cid come from the query string and are handled after the listing, whether or
        // not a cart was listed.
        string menu = Request.QueryString["menu"];
        int cid = DataConverter.CLng(Request.QueryString["cid"]);
        switch (menu)
        {
            case "del":
                // m_CartPro and m_Cart in this section are locals that hide the page fields of the
                // same names.
                EvreTix.Model.M_CartPro m_CartPro = b_CartPro.GetCartProByid(cid);
                int fcid = m_CartPro.CartID;
                // Stops unless the cookie exists and the line belongs to the cart cached for this
                // session.
                if (Request.Cookies["Shopby"] == null || fcid != CartID) { break; }//只删除本购物车的商品
                int fpronum = m_CartPro.Pronum;
                EvreTix.Model.M_Cart fcartinfo = b_Cart.GetCartByid(fcid);
                int fallpronum = fcartinfo.Pronum;
                // The cart's item count drops by the line's quantity, floored at 0: a cart of 5
                // losing a line of 7 goes to 0.
                int fpronums = fallpronum - fpronum;

                if (fpronums < 0)
                {
                    fpronums = 0;
                }
                EvreTix.Model.M_Cart m_Cart = new EvreTix.Model.M_Cart();
                m_Cart.ID = fcartinfo.ID;
                m_Cart.Username = fcartinfo.Username;
                m_Cart.Cartid = fcartinfo.Cartid;
                m_Cart.userid = fcartinfo.userid;
                m_Cart.Addtime = fcartinfo.Addtime;
                m_Cart.Getip = GetIP();
                // The line's amount is subtracted from the cart total before the line itself is
                // deleted.
                m_Cart.AllMoney = fcartinfo.AllMoney - m_CartPro.AllMoney;
                m_Cart.Pronum = fpronums;
                b_Cart.Update(m_Cart);
                b_CartPro.DeleteByID(cid);

                message = message12 + cid + message13j;
                // Redirects back with a message built from the message12 text, the line id and the
                // message19 text.
                Response.Redirect("CloudCart.aspx?message=" + message + "&Proclass=" + hfproclass.Value);
                break;
            // edit and update do nothing here; editok only redirects with a confirmation message.
            case "edit":
            case "update":
                break;
            case "editok":
                message = message13p + cid + message13j;
                Response.Redirect("CloudCart.aspx?message=" + message + "&Proclass=" + hfproclass.Value);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds a cart number from three hashed parts joined by '-': the current time to seven
    /// fractional digits prefixed "CT", the current time as a default string, and the login name.
    /// It appends to the Cartid field, which starts empty for each page instance and is written
    /// only by this method.
    /// </summary>
    private string GenerateCookie()
    {
        Cartid = Cartid + StringHelper.MD5A("CT" + System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff"), 10, 6) + "-";
        Cartid = Cartid + StringHelper.MD5A(System.DateTime.Now.ToString(), 5, 10) + "-";
        Cartid += StringHelper.MD5A(buser.GetLogin().UserName, 5, 10);
        return Cartid;
    }

    /// <summary>
    /// 获取客户端IP
    /// </summary>
    /// <returns></returns>
    public string GetIP()
    {
        string result = String.Empty;

        result = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
        if (result == null || result == String.Empty)
            result = Request.ServerVariables["REMOTE_ADDR"];

        if (result == null || result == String.Empty)
            result = Request.UserHostAddress;
        if (result == null || result == String.Empty)
            return "0.0.0.0";
        return result;
    }

    /// <summary>
    /// Links a new cart line to the user who referred the buyer. A line id of 0 or less links
    /// nothing. The referrer's user id and the referring URL come from the sus and refurl request
    /// values and are decrypted before use. A blank sus, or one that does not decrypt to a positive
    /// id, also links nothing.
    /// </summary>
    public void addPromotionShop(int id)
    {
        if (id <= 0) { return; }
        EvreTix.BLL.Security bsec = new EvreTix.BLL.Security();
        //检查是否有[推广]
        string sus = Request["sus"];
        string refurl = Request["refurl"];

        if (sus != null && sus.Trim() != "")
        {
            sus = bsec.DecryptQueryString(sus);   //加密的请求地址中含有常规的转义符号，因此应先解密

            refurl = bsec.DecryptQueryString(Request["refurl"] == null ? "" : Request["refurl"]);
            if (DataConverter.CLng(sus) <= 0) { return; }
            EvreTix.BLL.B_ArticlePromotion bapro = new B_ArticlePromotion();
            EvreTix.Model.M_ArticlePromotion mapro = new EvreTix.Model.M_ArticlePromotion();
            //是否有关联
            EvreTix.Model.M_UserInfo mipro = new EvreTix.BLL.B_User().GetUserByUserID(DataConverter.CLng(sus));
            mapro = bapro.GetSelectBySqlParams("select * from ZL_ArticlePromotion where cartproid=" + id, null);
            // An existing record for this line is removed through DeleteByGroupID, and a fresh
            // record is built either way.
            if (mapro.Id > 0)
            {
                bapro.DeleteByGroupID(mapro.Id); mapro = new EvreTix.Model.M_ArticlePromotion();
            }
            else
            {
                mapro = new EvreTix.Model.M_ArticlePromotion();
            }

            // A record is written only when the referrer id resolves to a user; it starts
            // unbalanced and disabled.
            if (mipro.UserID > 0)
            {
                mapro.CartProId = id;
                mapro.PromotionUserId = mipro.UserID;
                mapro.PromotionUrl = refurl;
                mapro.IsBalance = false;
                mapro.IsEnable = false;//这儿根据返利选项来定是否生效
                mapro.AddTime = DateTime.Now;
                mapro.BalanceTime = DateTime.Now;
                bapro.GetInsert(mapro);

            }
        }
    }

    

    /// <summary>
    /// Resolves a product id to its thumbnail image tag through getproimgs.
    /// </summary>
    public string getproimg(string proid)
    {
        int id = DataConverter.CLng(proid);
        EvreTix.Model.M_Product prodinfo = bll.GetproductByid(id);
        string thumbnails = prodinfo.Thumbnails;
        return getproimgs(thumbnails);
    }

    public string getproimgs(string thumbpath)
    {
        string proimg = "";
        if (!string.IsNullOrEmpty(thumbpath)) { thumbpath = thumbpath.ToLower(); }
        if (!string.IsNullOrEmpty(thumbpath))
        {
            //判断是否为图片
            if (thumbpath.IndexOf(".gif") > -1 || thumbpath.IndexOf(".jpg") > -1 || thumbpath.IndexOf(".png") > -1)
            {
                // Strips every slash from UploadDir and adds one at the end: "/UploadFiles/" gives
                // "UploadFiles/". The comparison ignores case, so a stored "uploadfiles/a.jpg" is
                // not prefixed again.
                string path = SiteConfig.SiteOption.UploadDir.Replace("/", "") + "/";//定义上传目录,判断是否已经加入本机目录了
                if (thumbpath.StartsWith("http://", true, CultureInfo.CurrentCulture) || thumbpath.StartsWith("/", true, CultureInfo.CurrentCulture)
                     || thumbpath.StartsWith(path, true, CultureInfo.CurrentCulture))
                {
                    proimg = "<img src=../../" + thumbpath + " width=60 height=45>";
                }
                else
                {
                    proimg = "<img src=../../" + SiteConfig.SiteOption.UploadDir + "/" + thumbpath + " width=60 height=45>";
                }
            }
            else { proimg = "<img src=../../UploadFiles/nopic.gif width=60 height=45>"; }
        }
        else { proimg = "<img src=../../UploadFiles/nopic.gif width=60 height=45>"; }
        return proimg;
    }

    /// <summary>
    /// 格式化购物车的绑定类型
    /// </summary>
    /// <param name="id">商品id</param>
    /// <returns></returns>
    public string GetProtype(string id)
    {
        // Returns the green package marker for products with Priority 1 and a positive Propeid,
        // the same test Page_Load uses to require bound products; the product is fetched twice.
        int ids = DataConverter.CLng(id);
        if (bll.GetproductByid(ids).Priority == 1 && bll.GetproductByid(ids).Propeid > 0)//只有为绑定套餐商品,并且影响的总价格时才启用下面代码
        {
            return "<font color=green>[绑]</font>";
        }
        return "";
    }

    /// <summary>
    /// 格式化显示优惠的信息 2011年6月3日更新
    /// </summary>
    /// <param name="proid">商品id</param>
    /// <returns>优惠列表信息</returns>
    public string Getprojectjia(string proid)
    {
        // Builds a select named projiectjiage followed by the product id, with one option for each
        // promotion from the project field whose PromoProlist contains that id. Each option's
        // value is the raw Presentmoney and its text that amount formatted as currency. No stored
        // promotions gives an empty string; stored promotions with no match give an empty select.
        EvreTix.BLL.B_Promotions bpromotion = new EvreTix.BLL.B_Promotions();
        //得到原来*促销信息
        string prjectstr = project.Value;
        prjectstr = prjectstr.TrimEnd(',');
        prjectstr = prjectstr.TrimStart(',');
        string listsstr = "";
        if (!string.IsNullOrEmpty(prjectstr))
        {
            listsstr = "<select name=\"projiectjiage" + proid + "\">";
            if (prjectstr.IndexOf(",") > -1)
            {
                var parray = prjectstr.Split(',');
                for (int k = 0; k < parray.Length; k++)
                {
                    M_Promotions modelpro = bpromotion.GetPromotionsByid(DataConverter.CLng(parray[k]));
                    // Wrapping both sides in commas keeps id 1 from matching a list that holds 12.
                    var giftlist = "," + modelpro.PromoProlist + ",";
                    if (giftlist.IndexOf("," + proid + ",") > -1)
                    {
                        listsstr += "<option value=" + modelpro.Presentmoney + ">" + string.Format("{0:C}", modelpro.Presentmoney) + "</option>";
                    }
                }
            }
            else
            {
                M_Promotions modelpro = bpromotion.GetPromotionsByid(DataConverter.CLng(prjectstr));
                var giftlist = "," + modelpro.PromoProlist + ",";
                if (giftlist.IndexOf("," + proid + ",") > -1)
                {
                    listsstr += "<option value=" + modelpro.Presentmoney + ">" + string.Format("{0:C}", modelpro.Presentmoney) + "</option>";
                }
            }
            listsstr += "</select>";
        }

        return listsstr;
    }

    /// <summary>
    /// 格式化显示商品单位
    /// </summary>
    /// <param name="proid">商品id</param>
    /// <returns></returns>
    public string getProUnit(string proid)
    {
        // Returns the unit text of the product with this id.
        int ids = DataConverter.CLng(proid);
        EvreTix.Model.M_Product prodinfo = bll.GetproductByid(ids);
        return prodinfo.ProUnit;
    }

    /// <summary>
    /// 格式化显示商品价格
    /// </summary>
    /// <param name="type">要查询的系列(市场价，本站价 ，量贩价)，类型为string</param>
    /// <param name="proid">商品id，类型为string</param>
    /// /// <param name="proclass">因为积分商城单独计算</param>
    /// <param name="pronum">用户添加数量</param>
    /// <returns>某系列的价格</returns>
    public string getjiage(string proclass, string type, string proid, string pronum)
    {
        //接收数据
        int ids = DataConverter.CLng(proid);
        // Returns a display price. Type "1" gives the market price ShiPrice, and type "2" gives
        // the GetShiPrice price, overridden by wholesale tiers for the given quantity. Proclass
        // "3" gives the points value whatever the type. Any other type leaves an empty string,
        // which becomes ".00".
        EvreTix.Model.M_Product prodinfo = bll.GetproductByid(ids);
        string pricestr = "";
        //此末位数为商品市价,该参数从数据库里获取
        if (type == "1")
        {
            double marketprice = Math.Round(prodinfo.ShiPrice, 2);
            pricestr = marketprice.ToString();
        }
        else if (type == "2")
        {
            //本站价
            pricestr = Math.Round(GetShiPrice(proid), 2).ToString();
            if (prodinfo.Wholesales == 1)
            {
                string wholesalesinfo = prodinfo.Wholesalesinfo; //批发属性
                // Appending two commas guarantees three tier strings even when fewer tiers are
                // stored. Tiers are checked in order, and each one met overwrites the price, so
                // with "10|8.5,50|7" and quantity 60 the result is "7", shown as "7.00".
                string[] strsplit = (wholesalesinfo + ",,").Split(',');//不足三级时，缺少的级别为空
                string[] wholesalesinfoOneSplit = strsplit[0].Split('|');//一级属性
                string[] wholesalesinfoTwoSplit = strsplit[1].Split('|');
                string[] wholesalesinfoThreeSplit = strsplit[2].Split('|');
                int usegpronum = DataConverter.CLng(pronum); //用户选择的购买数量
                if (usegpronum >= DataConverter.CLng(wholesalesinfoOneSplit[0]))
                {
                    pricestr = wholesalesinfoOneSplit[1]; //根据数量获取批发价格
                }
                if (wholesalesinfoTwoSplit.Length > 1 && usegpronum >= DataConverter.CLng(wholesalesinfoTwoSplit[0]))
                {
                    pricestr = wholesalesinfoTwoSplit[1];
                }
                if (wholesalesinfoThreeSplit.Length > 1 && usegpronum >= DataConverter.CLng(wholesalesinfoThreeSplit[0]))
                {
                    pricestr = wholesalesinfoThreeSplit[1];
                }
            }
        }
        if (proclass == "3")
        {
            //当前商品为积分商品
            pricestr = prodinfo.PointVal.ToString();
        }

        // Only a missing point is padded: "7" becomes "7.00" but "8.5" stays "8.5".
        if (pricestr.IndexOf(".") == -1)//补齐全部以两位小数显示
        {
            pricestr += ".00";
        }
        return pricestr;
    }

    /// <summary>
    /// 获取当前日付的本站价格
    /// </summary>
    /// <param name="pid"></param>
    /// <returns></returns>
    private double GetShiPrice(string pid)
    {
        //节日促销
        //协议价格
        EvreTix.Model.M_Product model = bll.GetproductByid(DataConverter.CLng(pid));
        // Picks one product's unit price. LinPrice is the default; FestlPrice applies while now
        // lies inside the FestPeriod "start|end" range, and BookPrice when the date bookDay days
        // ahead falls inside it. Otherwise logged-in users may get a user or group price. A
        // product that is not found gives 0.
        double takePrice = 0;//声明变量
        if (model != null && model.ID > 0)
        {
            string[] shijian = model.FestPeriod.Split('|');
            //节日特殊价格
            takePrice = model.LinPrice;//将市场价赋给要取的价格
            // User and group prices are considered only when FestPeriod has both parts; otherwise
            // LinPrice is returned.
            if (shijian != null && shijian.Length > 1)
            {
                if (DataConverter.CDate(shijian[0]) <= DateTime.Now && DataConverter.CDate(shijian[1]) >= DateTime.Now && model.FestlPrice > 0)
                {
                    takePrice = model.FestlPrice;
                }
                else
                {
                    DateTime dt = System.DateTime.Now;
                    // Booking price: with bookDay 3 and a period starting in two days, now plus
                    // three days is on or after the start. BookPrice is then returned, provided
                    // that date is not past the end and BookPrice is positive.
                    DateTime dt2 = dt.AddDays(model.bookDay);

                    if (dt2 >= DataConverter.CDate(shijian[0]))
                    {
                        if ((DateTime.Now.AddDays(model.bookDay) <= DataConverter.CDate(shijian[1])) && model.BookPrice > 0)
                        {
                            takePrice = model.BookPrice;
                            return takePrice;
                        }
                    }
                    //价格分为3个种类 分为user,UserType 

                    //替换用户价格
                    if (!string.IsNullOrEmpty(model.UserPrice) && buser.CheckLogin())
                    {
                        // With UserType 0, a positive UserPrice is one price for every logged-in
                        // user. Otherwise UserPrice is read as "groupId|price" pairs separated by
                        // commas, and the last pair matching the user's GroupID with a positive
                        // price wins. With "2|80,5|75", a user in group 5 pays 75 and one in group
                        // 3 pays LinPrice.
                        if (model.UserType == 0 && DataConverter.CDouble(model.UserPrice) > 0)
                        {
                            takePrice = DataConverter.CDouble(model.UserPrice);
                        }
                        else
                        {
                            var usergrounp = model.UserPrice.Split(',');
                            if (usergrounp != null && usergrounp.Length > 0)
                            {
                                for (int i = 0; i < usergrounp.Length; i++)
                                {
                                    string[] ugroup = usergrounp[i].Split('|');
                                    if (ugroup != null && ugroup.Length > 1 && DataConverter.CLng(ugroup[0]) == buser.GetLogin().GroupID && DataConverter.CDouble(ugroup[1]) > 0)
                                    {
                                        takePrice = DataConverter.CDouble(ugroup[1]);
                                    }
                                }
                            }
                            else
                            {
                                takePrice = model.LinPrice;
                            }


                        }
                    }
                    else
                    {
                        takePrice = model.LinPrice;
                    }
                }
            }
            else
            {
                takePrice = model.LinPrice;
            }

        }
        return takePrice;
    }

    /// <summary>
    /// 格式化购物车里面的商品类型
    /// </summary>
    /// <param name="proid">商品id</param>
    /// <returns></returns>
    public string formatnewstype(string proid)
    {
        // Returns a coloured label for the product's ProClass using infotable columns: class 2
        // shows message20 in red, class 1 message21 and class 3 message33 in blue, and any other
        // class an empty string.
        int id = DataConverter.CLng(proid);
        EvreTix.Model.M_Product prodinfo = bll.GetproductByid(id);

        //以下代码用于,显示当前商品所属类型
        //type的意思是，１为普通商品，２为秒杀商品　３为积分商城
        int type = prodinfo.ProClass;
        //申明
        string str = "";
        if (type == 2)
        {
            str = "<font color=red>" + infotable.Rows[0]["message20"].ToString() + "</font>";
        }
        else if (type == 1)
        {
            str = "<font color=blue>" + infotable.Rows[0]["message21"].ToString() + "</font>";
        }
        else if (type == 3)
        {
            str = "<font color=blue>" + infotable.Rows[0]["message33"].ToString() + "</font>";
        }
        return str;
    }

    /// <summary>
    /// 格式化商品价格
    /// </summary>
    /// <param name="cid">cartProid</param>
    /// <returns></returns>
    public string getproscheme(string cid)
    {
        // Finds a discount scheme for the cart line's product id, or failing that for the
        // product's ModelID. It then reads SIAgio from the first row SelectAgioList returns for
        // the line's quantity and divides it by 10. An SIAgio of 85 returns "8.5", and no scheme
        // returns "0", which getprojia treats as no discount.
        int id = DataConverter.CLng(cid);
        EvreTix.Model.M_CartPro cartProInfo = b_CartPro.GetCartProByid(id);
        EvreTix.Model.M_Product proInfo = bll.GetproductByid(cartProInfo.ProID);
        EvreTix.BLL.B_Scheme B_schme = new EvreTix.BLL.B_Scheme();
        EvreTix.BLL.B_SchemeInfo B_schmeInfo = new EvreTix.BLL.B_SchemeInfo();
        DataTable SchmeDT = new DataTable();
        //查内容方案中的相同方案
        int discount = 0;
        DataTable dt = B_schme.GetID(proInfo.ID.ToString());
        if (dt.Rows.Count > 0)
        {
            SchmeDT = B_schmeInfo.SelectAgioList(dt.Rows[0]["ID"].ToString(), cartProInfo.Pronum);
        }
        else
        {
            dt = B_schme.GetID(proInfo.ModelID.ToString());
            if (dt.Rows.Count > 0)
            {
                SchmeDT = B_schmeInfo.SelectAgioList(dt.Rows[0]["ID"].ToString(), cartProInfo.Pronum);
            }
        }

        if (SchmeDT.Rows.Count > 0)
        {
            discount = DataConverter.CLng(SchmeDT.Rows[0]["SIAgio"].ToString());
        }

        return (discount / 10d).ToString();
    }

    /// <summary>
    /// 格式化购物车内信息的价格
    /// </summary>
    /// <param name="cid">cartproid</param>
    /// <param name="pronum">数量</param>
    /// <returns></returns>
    public string getprojia(string cid, string pronum)
    {
        // Computes a line's displayed amount: unit price times quantity, adjusted by the rate and
        // then by any scheme discount.
        int id = DataConverter.CLng(cid);
        string jiage = "";
        EvreTix.Model.M_CartPro cartProInfo = b_CartPro.GetCartProByid(id);
        EvreTix.Model.M_Product proInfo = bll.GetproductByid(cartProInfo.ProID);
        double rate = DataConverter.CDouble(proInfo.Rate);
        // Matches the add-to-cart rule: Rateset 1 subtracts Rate percent, 3 adds it, and other
        // settings ignore it; sysrate turns the percentage into a fraction.
        if (proInfo.Rateset != 3) rate = proInfo.Rateset == 1 ? -rate : 0;//同加入购物车:1减去税率,3加上税率,其余不计
        double sysrate = 0.01;
        //检查商品批发属性是否存在
        if (proInfo.Wholesales == 1)
        {
            //购物车新增数据时，有批发属性的，则再次取得批发数量和相对于的批发价格，
            //并且替换掉cart中的数据
            //已经定义好了，根据批发价格排序
            string wholesalesinfo = proInfo.Wholesalesinfo; //批发属性
            string[] strsplit = (wholesalesinfo + ",,").Split(',');//不足三级时，缺少的级别为空
            string[] wholesalesinfoOneSplit = strsplit[0].Split('|');//一级属性
            string[] wholesalesinfoTwoSplit = strsplit[1].Split('|');
            string[] wholesalesinfoThreeSplit = strsplit[2].Split('|');
            // Tiers are chosen from the pronum argument, but the amount below multiplies by the
            // stored line quantity, and the tier price is changed only on this in-memory copy.
            int usegpronum = DataConverter.CLng(pronum); //用户选择的购买数量
            if (usegpronum >= DataConverter.CLng(wholesalesinfoOneSplit[0]))
            {
                cartProInfo.Shijia = Convert.ToDouble(wholesalesinfoOneSplit[1]);
            }
            if (wholesalesinfoTwoSplit.Length > 1 && usegpronum >= DataConverter.CLng(wholesalesinfoTwoSplit[0]))
            {
                cartProInfo.Shijia = Convert.ToDouble(wholesalesinfoTwoSplit[1]);
            }
            if (wholesalesinfoThreeSplit.Length > 1 && usegpronum >= DataConverter.CLng(wholesalesinfoThreeSplit[0]))
            {
                cartProInfo.Shijia = Convert.ToDouble(wholesalesinfoThreeSplit[1]);
            }
        }

        // With unit price 10, quantity 3, Rateset 1 and Rate 5, the amount is 30 - 1.5 = 28.5.
        // Points products skip both the rate and the rounding.
        double midjiage = Math.Round(cartProInfo.Shijia * cartProInfo.Pronum + cartProInfo.Shijia * cartProInfo.Pronum * rate * sysrate, 2);
        if (proInfo.ProClass == 3)
        {
            //当前商品为积分商品
            midjiage = cartProInfo.Shijia * cartProInfo.Pronum;
        }
        // A scheme value of 8.5 multiplies the amount by 0.85, so 28.5 becomes 28.5 times 0.85,
        // and the result is not rounded again.
        double agio = double.Parse(getproscheme(cid));
        if (agio > 0)
        {
            midjiage = midjiage * agio * 0.1;
            
        }

        jiage = midjiage.ToString();
        if (jiage.IndexOf(".") == -1)
        {
            jiage += ".00";//补齐全部以两位小数显示
        }
        return jiage;
    }

    public string shijia(string jiage)
    {
        // Formats a price text to at most two decimals: "7" becomes "7.00", "7.456" becomes "7.46"
        // and "7.5" stays "7.5".
        double jiages = DataConverter.CDouble(jiage);
        double jiagemid = Math.Round(jiages, 2);
        string jiagebk = jiagemid.ToString();
        if (jiagebk.IndexOf(".") == -1)
        {
            jiagebk += ".00";
        }

        return jiagebk;
    }

    /// <summary>
    /// 格式化购物车内的数据
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void cartinfo_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // For data rows only, skipping header and footer, fills the nested Repeater2 with the
        // products listed in the line's Bindpro ids; a line without bound products leaves it
        // unbound.
        if (e.Item.ItemType == ListItemType.Item
            || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            Repeater rp = (Repeater)e.Item.FindControl("Repeater2");
            DataRowView data = (DataRowView)e.Item.DataItem;

            string pros = data["Bindpro"].ToString();
            //如果商品绑定了id
            if (!string.IsNullOrEmpty(pros))
            {
                DataTable dt = bll.Souchprolist(pros);
                rp.DataSource = dt.DefaultView;
                rp.DataBind();
                if (dt != null) { dt.Dispose(); }
            }
        }
    }

    #region 页面对象与下单

    /// <summary>
    /// Business objects shared by all handlers of one page instance.
    /// </summary>
    protected EvreTix.BLL.B_Product bll = new EvreTix.BLL.B_Product();
    protected EvreTix.BLL.B_User buser = new EvreTix.BLL.B_User();
    protected EvreTix.BLL.B_CartPro b_CartPro = new EvreTix.BLL.B_CartPro();
    /// <summary>
    /// The add branch of Page_Load replaces m_CartPro and m_Cart before they are used.
    /// </summary>
    protected EvreTix.Model.M_CartPro m_CartPro = new EvreTix.Model.M_CartPro();
    protected EvreTix.BLL.B_Cart b_Cart = new EvreTix.BLL.B_Cart();
    protected EvreTix.Model.M_Cart m_Cart = new EvreTix.Model.M_Cart();
    protected EvreTix.BLL.B_CartPros bpro = new EvreTix.BLL.B_CartPros();
    protected EvreTix.BLL.B_Arrive b = new EvreTix.BLL.B_Arrive();
    /// <summary>
    /// Collects the generated cart number in GenerateCookie.
    /// </summary>
    private string Cartid = string.Empty;
    protected XmlDocument objXmlDoc = new XmlDocument();
    /// <summary>
    /// Page_Load fills this from the message XML, and its first table becomes infotable.
    /// </summary>
    protected DataSet fileset = new DataSet();
    protected DataTable dt = new DataTable();

    protected void Button1_Click(object sender, EventArgs e)
    {
        string Request_path;
        // A visitor who is not logged in is redirected to the login page with this page's address
        // as the return URL; the redirect ends the response.
        if (buser.CheckLogin() == false)//如果用户状态没有登录
        {
            Request_path = "/user/login.aspx?returnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.Url.AbsoluteUri);
            HttpContext.Current.Response.Redirect(Request_path);
        }
        // Page_Load set Allnum during this same postback, since it runs before the click handler,
        // so the text reflects the current cart.
        if (string.IsNullOrEmpty(Allnum.Text.Trim()) || Allnum.Text == "0")
        {
            Response.Write("<script>alert('购物车没有需要支付的商品！');location.href=window.location.href;</script>");
            return;
        }
        // The displayed total must reach the configured minimum OrderNum; a negative total is also
        // refused.
        decimal ordercount = System.Convert.ToDecimal(alljiage.Text);
        decimal ordercounted = EvreTix.Components.SiteConfig.ShopConfig.OrderNum;//最低订单金额
        if (ordercount < ordercounted || ordercount < 0)//如果订单总金额小于系统设置，则提示
        {
            Response.Write("<script>alert('抱歉，您的订单没有达到系统最小订单金额[" + ordercounted + "]元，点此返回首页继续购物。');location.href=window.location.href;</script>");
            return;
        }
        CreateOrder();
    }

    protected void CreateOrder()
    {
        // The local b_Cart and, further down, Cartid and dt hide the page fields of the same
        // names.
        EvreTix.BLL.B_Cart b_Cart = new EvreTix.BLL.B_Cart();
        EvreTix.BLL.B_OrderList b_Order = new EvreTix.BLL.B_OrderList();
        EvreTix.BLL.B_MoneyManage b_Money = new EvreTix.BLL.B_MoneyManage();
        EvreTix.BLL.B_OrderBaseField b_order = new EvreTix.BLL.B_OrderBaseField();
        string CartnoStr = HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"];

        // Without a cart id, the response ends after a notice.
        if (CartID < 1)
        {
            Response.Write("对不起！此购物车无记录！");
            Response.End();
        }

        // Cartid is the cart's database id as text. If GetPaypayIs returns rows for it, the order
        // with the first row's id is deleted before a new one is built.
        string Cartid = CartDT.Rows[0]["id"].ToString();
        //删除付款信息
        DataTable dt = b_Order.GetPaypayIs(Cartid);
        DataRow[] rows = dt.Select();

        if (rows.Length > 0)
        {
            int oid = DataConverter.CLng(dt.Rows[0]["id"]);
            b_Order.DeleteByID(oid);
        }


        string username = buser.GetLogin().UserName;
        int shortnum = 0;
        string strmsg = "";
        int p_userid = 0;

        // A logged-in user's id is recorded on the order; otherwise the name is left empty and the
        // id stays 0.
        if (buser.GetLogin().UserName != null)
        {
            EvreTix.Model.M_UserInfo userinfo = buser.GetUserByName(buser.GetLogin().UserName);
            p_userid = userinfo.UserID;
        }
        else
        {
            username = "";
        }


        if (CartID > 0)
        {
            DataTable CartProDT = b_CartPro.GetCartProCartID(CartID);
            
            // Every line's quantity is checked against current stock before anything is written;
            // the first shortfall shows an alert naming the product and its stock, and the method
            // returns.
            for (int i = 0; i < CartProDT.Rows.Count; i++)
            {
                int p_Pronum = System.Convert.ToInt32(CartProDT.Rows[i]["Pronum"]);
                int p_ProID = System.Convert.ToInt32(CartProDT.Rows[i]["ProID"]);
                EvreTix.Model.M_Product p_proinfo = bll.GetproductByid(p_ProID);
                if (p_proinfo.Stock < p_Pronum)
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "", "alert('购买失败!" + p_proinfo.Proname + "库存不足,现库存只有" + p_proinfo.Stock + "');", true);
                    return;
                }
               
            }

            if (shortnum == 0)
            {    
                // The order amount is the sum of AllMoney over Cart-class lines and is used for
                // both Ordersamount and Specifiedprice.
                DataTable mydt = bpro.GetCartProCartID(CartID, (int)EvreTix.Model.M_Product.ClassType.Cart);
                double zprice = 0;//总价格
                foreach (DataRow dr in mydt.Rows)
                {
                    zprice += Convert.ToDouble(dr["AllMoney"]);
                }
                int usercartid = DataConverter.CLng(CartDT.Rows[0]["id"].ToString());
                //-------
                EvreTix.Model.M_OrderList model = new M_OrderList();

                model.id = 0;
                model.Delivery = DataConverter.CLng(Request.Form["Delivery"]);

                // The order number comes from CreateOrderNo for the cart type; the other status
                // and amount fields start at zero or empty.
                model.OrderNo = EvreTix.BLL.B_OrderList.CreateOrderNo(M_OrderList.OrderEnum.Cart);
                model.Reuser = EvreTix.Common.DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                model.Rename = username;
                model.Guojia = "";
                // Takes the text of DropDownList1's selected item as the order's Shengfen.
                model.Shengfen = DropDownList1.SelectedItem.Text;
                model.Outstock = 0;
                model.Ordermessage = "";
                model.Merchandiser = "";
                model.Internalrecords = "";
                model.IsCount = false;
                model.Ordersamount = zprice;
                model.Receivablesamount = 0;
                model.Specifiedprice = zprice;
                model.Freight = 0;
                model.Developedvotes = 0;
                model.OrderStatus = 0;
                model.Paymentstatus = 0;
                model.StateLogistics = 0;
                model.Signed = 0;
                model.Settle = 0;
                model.Aside = 0;
                model.Suspended = 0;
                model.Ordertype = 8;
                model.AddTime = System.DateTime.Now;
                model.AddUser = username;
                model.Userid = p_userid;
                // Points total placed in the jifen field while listing.
                model.Integral = DataConverter.CLng(jifen.Value);
                model.Freight_remark = "";
                model.Balance_price = 0;
                model.Balance_remark = "";
                model.Mobile = 0;
                // After the insert, the order is read back by its number to learn its id.
                if (b_Order.Add(model))
                {
                    DataTable myDT = b_Order.GetOrderbyOrderNo(model.OrderNo);
                    //=====================订单表单==============
                    DataTable orderFormDT = b_order.Select_Type(0);
                    // Extra order fields of type 0 take their values from request values named
                    // txt_ plus each field name, and the update result is written into the
                    // response.
                    DataColumn dc = new DataColumn("FieldValue");
                    orderFormDT.Columns.Add(dc);
                    for (int j = 0; j < orderFormDT.Rows.Count; j++)
                    {
                        orderFormDT.Rows[j]["FieldValue"] = Request["txt_" + orderFormDT.Rows[j]["fieldName"].ToString()];
                    }
                    if (orderFormDT != null && orderFormDT.Rows.Count > 0) { Response.Write(b_order.UpdateModelByOId(orderFormDT, model.OrderNo)); }
                    //=====================订单表单==============

                    if (myDT.Rows.Count > 0)
                    {
                        int oid = DataConverter.CLng(myDT.Rows[0]["id"]);

                        DataTable mydt2 = b_CartPro.GetCartProCartID(CartID);
                        for (int k = 0; k < mydt2.Rows.Count; k++)
                        {
                            int cartpronum = DataConverter.CLng(mydt2.Rows[k]["Pronum"].ToString());
                            int cartproid = DataConverter.CLng(mydt2.Rows[k]["ProID"].ToString());
                            EvreTix.Model.M_Product pinfo = bll.GetproductByid(cartproid);
                            // Products with JisuanFs 1 have their stock reduced here: a stock of
                            // 10 with 3 ordered becomes 7.
                            if (pinfo.JisuanFs == 1)
                            {
                                int stockpronum = pinfo.Stock - cartpronum;

                                bll.ProUpStock(cartproid, stockpronum);
                            }
                        }
                       
 
                        //将数据变成订单产品列表
                        oid = DataConverter.CLng(myDT.Rows[0]["id"]);
                        // Cart lines are re-pointed to the new order id, then the cart row is
                        // deleted and the buyer is sent to the order summary.
                        b_CartPro.UpCartProorcode(oid, usercartid);
                        b_Cart.DeleteByID(usercartid);

                        Response.Redirect("~/OrderOver.aspx?OrderCode=" + model.OrderNo);
                    }
                    else
                    {
                        // message23 is shown when the new order cannot be read back by number,
                        // message24 when the insert fails.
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
                Label1.Text = infotable.Rows[0]["message25"].ToString() + strmsg + infotable.Rows[0]["message26"].ToString();
                Button1.Enabled = false;
            }
        }
        else
        {
            Label1.Text = infotable.Rows[0]["message27"].ToString();
            Button1.Enabled = false;
        }
    }
    
    //当前购物车的Cartid编号
    public int CartID
    {
        get
        {
            // Caches the cart id in Session. When it is absent, it is taken from the first cart
            // row, or set to 0 when there is no row. The cast expects the stored value to be an
            // Int32.
            if (Session["CartID"] == null)
            {
                if (CartDT != null && CartDT.Rows.Count > 0)
                    Session["CartID"] = CartDT.Rows[0]["id"];
                else
                    Session["CartID"] = 0;
            }
            return (Int32)Session["CartID"];
        }
        set
        {
            Session["CartID"] = value;
        }
    }
    //用于缓存购物车DT
    public DataTable CartDT
    {
        get
        {
            // Caches the cart table in Session, querying by the cookie's OrderNo when it is empty;
            // the getter reads the Shopby cookie, so that cookie must exist. Setting null makes
            // the next read query again.
            if (Session["Cart"] == null)
            {
                Session["Cart"] = b_Cart.FondCartno(HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"]);
            }
            return Session["Cart"] as DataTable;
        }
        set
        {
            Session["Cart"] = value;
        }
    }
    //需要用到此数据的页面，请使用CartDT对象
    public void ClearCache()
    {
        // Clears both Session caches; Page_Load calls this first, so the cart id and table are
        // re-read from the cookie on every request.
        Session.Remove("CartID");
        CartDT = null;
    }

    #endregion
 }
}
