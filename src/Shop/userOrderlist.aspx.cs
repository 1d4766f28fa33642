/*
 * Runs the logged-in checkout page. The page reads the cart's order number from a cookie and
 * totals the cart lines to set the free-shipping flag Mbool against the threshold in FreePost.xml.
 * It fills the cascading province, city and county lists, the delivery list and the saved-address
 * list. On submit, Button1_Click checks required custom fields, may add a gift line, checks stock,
 * saves the order with any VIP discount, lowers stock, moves cart lines to the order, deletes the
 * cart, stores custom field values and redirects. Mbool is set on first load before GetYunFei
 * reads it, and infotable is reloaded on every request so the submit handler can read its message
 * columns.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Common;
using EvreTix.BLL;
using EvreTix.BLL.Helper;
using EvreTix.Model;
using System.Data.OleDb;
using EvreTix.BLL.Payment;
using EvreTix.BLL.User;
using EvreTix.BLL.Shop;
using System.Data.SqlClient;
public partial class WebShop_UserOrderlist : System.Web.UI.Page
{
    /// <summary>
    /// Reads province, city and county lists from the SystemData.xml file under User/Command.
    /// </summary>
    City ct = new City();
    /// <summary>
    /// Used only by the county lookup; GetPage and the province handler write the same path as a
    /// literal.
    /// </summary>
    private string path = "~/User/Command/SystemData.xml";
    B_GradeOption bgrade = new B_GradeOption();
    protected B_Product bll = new B_Product();
    protected B_User buser = new B_User();
    protected B_CartPro Cll = new B_CartPro();
    protected B_Cart ACl = new B_Cart();
    protected B_OrderList OCl = new B_OrderList();
    protected B_PayPlat Pll = new B_PayPlat();
    protected B_Delivier Dll = new B_Delivier();
    B_Cart bcart = new B_Cart();
    /// <summary>
    /// fileset is filled from Cartinfo.xml on every request, and infotable is its first table,
    /// whose message columns supply the label texts.
    /// </summary>
    protected XmlDocument objXmlDoc = new XmlDocument();
    protected DataSet fileset = new DataSet();
    protected string filename;
    protected DataTable infotable;
    protected string UserName = "";
    B_Card bc = new B_Card();
    B_CardType bcType = new B_CardType();
    B_UserRecei buserrecei = new B_UserRecei();
    B_OrderBaseField borderBaseField = new B_OrderBaseField();
    protected B_Sensitivity sll = new B_Sensitivity();

    /// <summary>
    /// Fields that must survive postbacks (Mbool, XfMoney, AllMoney, hfproclass) are set here, and
    /// the submit and dropdown handlers read them back.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The current absolute URL is passed, encoded, as returnUrl. Response.Redirect(string)
        // ends the response, so nothing below runs for an anonymous user.
        if (!buser.CheckLogin())
        {
            string returnUrl = "/user/login.aspx?returnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.Url.AbsoluteUri);
            HttpContext.Current.Response.Redirect(returnUrl);
        }
        if (!IsPostBack)
        {
            // Provinces are bound first so the city and county lists already have items when the
            // address fields are prefilled.
            GetPage();
            string OrderCode = "";
            // If the Shopby cookie is absent, indexing it throws and the catch reads PointOrderNo
            // from PointShopby instead. If that cookie is also absent, the ?. yields a null order
            // code.
            try
            {
                OrderCode = HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"]; //订单号
            }
            catch { OrderCode = HttpContext.Current.Request.Cookies["PointShopby"]?["PointOrderNo"]; }
            // AllMoney sums every cart line. XfMoney sums only the lines whose ProClass counts
            // toward free shipping.
            double AllMoney = 0; //购物车总额
            double XfMoney = 0;
            XmlDocument doc = new XmlDocument();
            doc.Load(Server.MapPath("/config/FreePost.xml"));
            XmlNode FreePostConfig = doc.SelectSingleNode("FreePostConfig/config");
            // The two branches differ only in which classes count: with Tj "1", ProClass 1 and 2
            // count; otherwise only ProClass 1 counts.
            if (FreePostConfig.Attributes["Tj"].Value == "1")
            {
                DataTable dt = bcart.GetCarProList(OrderCode); //购物车订单
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["ProClass"].ToString() == "1" || dt.Rows[i]["ProClass"].ToString() == "2")
                    {
                        XfMoney = XfMoney + DataConverter.CDouble(dt.Rows[i]["AllMoney"]);
                    }
                    AllMoney = AllMoney + DataConverter.CDouble(dt.Rows[i]["AllMoney"]);
                }
                this.XfMoney.Value = XfMoney.ToString();
                this.AllMoney.Value = AllMoney.ToString();
                // A GHowJ of "0" turns free shipping off. Otherwise Mbool is "true" once XfMoney
                // reaches GHowJ: with GHowJ 200, an XfMoney of 150 gives false and 200 gives true,
                // because the test is strictly less-than.
                if (FreePostConfig.Attributes["GHowJ"].Value == "0")
                {
                    this.Mbool.Value = "false"; //设置为false
                }
                else
                {
                    if (XfMoney < DataConverter.CDouble(FreePostConfig.Attributes["GHowJ"].Value))
                    {
                        this.Mbool.Value = "false"; //设置为false
                    }
                    else
                    {
                        this.Mbool.Value = "true"; //设置为true
                    }
                }
            }
            else
            {
                DataTable dt = bcart.GetCarProList(OrderCode); //购物车订单
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["ProClass"].ToString() == "1")
                    {
                        XfMoney = XfMoney + DataConverter.CDouble(dt.Rows[i]["AllMoney"]);
                    }
                    AllMoney = AllMoney + DataConverter.CDouble(dt.Rows[i]["AllMoney"]);
                }
                this.XfMoney.Value = XfMoney.ToString();
                this.AllMoney.Value = AllMoney.ToString();
                if (FreePostConfig.Attributes["GHowJ"].Value == "0")
                {
                    this.Mbool.Value = "false"; //设置为false
                }
                else
                {
                    if (XfMoney < DataConverter.CDouble(FreePostConfig.Attributes["GHowJ"].Value))
                    {
                        this.Mbool.Value = "false"; //设置为false
                    }
                    else
                    {
                        this.Mbool.Value = "true"; //设置为true
                    }
                }
            }
        }
        // Loaded outside the IsPostBack check because Button1_Click, which runs on a postback,
        // reads message columns from infotable.
        filename = Server.MapPath("/config/Cartinfo.xml");
        fileset.ReadXml(filename);
        infotable = fileset.Tables[0].DefaultView.Table;
        // The price field name is built from the posted product id: projuct "15" reads
        // "projiectjiage15". Button1_Click later reads the posted prodectid value.
        this.prodectid.Value = Request.Form["projuct"];
        this.projectjiage.Value = Request.Form["projiectjiage" + Request.Form["projuct"]];
        this.projiect.Value = Request.Form["project"];
        this.jifen.Value = Request.Form["jifen"];
        //支付平台
        DataTable dtPayType = Pll.GetPayPlatAll();
        DataView dv = dtPayType.DefaultView;
        bool Distinct = false;
        // Passing false for distinct keeps every row and projects only the two columns.
        DataTable dtGz = dv.ToTable(Distinct, new string[] { "PayPlatName", "PayPlatID" });
        // On a postback the hidden hfproclass value wins; on first load the Proclass query value
        // is used. Storing it back lets Button1_Click see it, where 3 selects the point cart
        // cookie.
        int proclass = DataConverter.CLng(string.IsNullOrEmpty(Request.Form["hfproclass"]) ? Request.QueryString["Proclass"] : Request.Form["hfproclass"]);
        hfproclass.Value = proclass.ToString();
        //将之前建的数据行加入数据集合
        Hashtable htPayType = new Hashtable();
        // Maps PayPlatID to PayPlatName. Hashtable.Add throws ArgumentException if two platforms
        // share an ID.
        foreach (DataRow dr in dtGz.Rows)
        {
            htPayType.Add(dr[1].ToString(), dr[0].ToString());
        }
        //快递公司
        DataTable kdsdt = Dll.GetDelivierAll();
        DataView kdsdv = kdsdt.DefaultView;
        bool kdsDistinct = false;
        DataTable kdsdtGz = kdsdv.ToTable(kdsDistinct, new string[] { "deliname", "id" });
        //绑定下拉框
        if (!IsPostBack)
        {
            this.Delivery.DataSource = kdsdtGz;
            this.Delivery.DataValueField = "id";
            this.Delivery.DataTextField = "deliname";
            this.Delivery.DataBind();

            // Must follow the Mbool assignment above. It uses whichever delivery entry is selected
            // right after binding, which is the first one.
            GetYunFei(DataConverter.CLng(Delivery.SelectedValue));
            Binddddizhi();


            // Rewrites the table-row HTML for custom order fields into ul/li markup. The matches
            // depend on the exact "\r\n" sequences, so rows generated with other whitespace stay
            // unchanged.
            ModelHtml.Text =borderBaseField.GetHtmlOrder(0).Replace("<tr class=\"tdbg\">\r\n<td align=\"right\" class=\"tdbgleft\">","<ul><li style='width:150px;text-align:right;'><b>").
                           Replace("<td>", "<li style='width:75%'>").Replace("</td>\r\n</tr>\r\n", "</li></ul>").Replace("</td>", "：</b></li>");
        }
    }
    #region  送货地址

    /// <summary>
    /// Fills dddizhi with the user's saved addresses, picks one to prefill the form, and otherwise
    /// falls back to the user's profile data.
    /// </summary>
    private void Binddddizhi()
    {
        M_UserInfo mif = buser.GetLogin();
        if (mif != null && mif.UserID > 0)
        {
            int id = 0;
            dddizhi.Visible = true;
            DataTable dt = buserrecei.Select_userID(mif.UserID, -1);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The first row's id is the starting choice. Any row whose isDefault is "0"
                // replaces it, and the last such row wins.
                id = DataConverter.CLng(dt.Rows[0]["id"].ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    ListItem li = new ListItem();
                    li.Value = dr["id"].ToString();
                    li.Text = dr["Street"].ToString();
                    //默认收货人信息
                    if (dr["isDefault"].ToString().Trim() == "0")
                    {
                        id = DataConverter.CLng(dr["id"].ToString());
                    }
                    dddizhi.Items.Add(li);
                }
            }
            //加载收货地址
            M_UserRecei mur = buserrecei.GetSelect(id);
            if (mur != null && mur.ID > 0)
            {
                dddizhi.SelectedValue = id.ToString();
                Receiver.Text = mur.ReceivName;
                string Provinces = mur.Provinces;
                string[] strArr = Provinces.Split(' ');
                Jiedao.Text = mur.Street;
                Email.Text = mur.Email;
                // Phone values of "-" or "--" are treated as empty and leave the Phone box unset.
                if (!string.IsNullOrEmpty(mur.phone) && mur.phone.Trim() != "--" && mur.phone.Trim() != "-")
                {
                    Phone.Text = mur.phone;
                }
                if (!string.IsNullOrEmpty(mur.MobileNum))
                {
                    Mobile.Text = mur.MobileNum;
                }
                ZipCode.Text = mur.Zipcode;
            }
            else//默认用户收货信息
            {
                // This item has no separate value, so its value equals its text.
                ListItem li = new ListItem("默认信息");
                dddizhi.Items.Add(li);
                EvreTix.Model.M_Uinfo mup = this.buser.GetUserBaseByuserid(mif.UserID);
                Receiver.Text = mup.TrueName;
                Email.Text = mif.Email;
                Jiedao.Text = mup.Address;
                Phone.Text = mup.HomePhone;
                Mobile.Text = mup.Mobile;
                ZipCode.Text = mup.ZipCode;
            }
        }
        else
        {
            dddizhi.Visible = false;
        }
    }
    #endregion

    #region  获取运费
    /// <summary>
    /// Shows the shipping cost for the delivery id. Session MyouBool records whether free shipping
    /// applied. An unknown id leaves both the label and the session unchanged.
    /// </summary>
    private void GetYunFei(int id)
    {
        //邮递方式
        M_Delivier dl = Dll.GetDelivierByid(id);
        if (dl != null && dl.id > 0)
        {
            // Reads the Mbool hidden field, so on postbacks it reflects the value rendered on
            // first load.
            if (this.Mbool.Value == "true")
            {
                //读取配置文件
                XmlDocument doc = new XmlDocument();
                doc.Load(Server.MapPath("/config/FreePost.xml"));
                XmlNode FreePostConfig = doc.SelectSingleNode("FreePostConfig/config");
                lblYunFei.Text = "<font color='red'>恭喜您已经达到系统[买" + FreePostConfig.Attributes["GHowJ"].Value + "免邮]条件</font>";
                Session["MyouBool"] = "true";
            }
            else
            {
                Session["MyouBool"] = "false";
                // delitype is shown as the fee, followed by the yuan unit.
                lblYunFei.Text = dl.delitype.ToString() + "元";
            }
        }
    }
    #endregion

    #region  提交表单添加订单

    /// <summary>
    /// Each step needs the earlier ones: the gift line must be in the cart before stock is checked
    /// and the lines are moved, and the order must be saved before its id can be read back.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        string userName = this.buser.GetLogin().UserName;
        // Custom fields of type 0 are posted as "txt_" plus FieldName. The first required field
        // that is empty writes an error and ends the response.
        DataTable dt_fields = borderBaseField.Select_Type(0);
        foreach (DataRow dr in dt_fields.Rows)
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
        int ProID = DataConverter.CLng(Request.Form["prodectid"]);
        double giftjia = new B_Promotions().GetPresentmoney(ProID);
        if (ProID > 0 && giftjia >= 0)//换购价取自活动期内的换购方案,没有方案列出该礼品时不加入
        {
            string OrderCode = "";
            // Only proclass 3 with a PointShopby cookie uses the point cart. Every other case
            // reads Shopby, which must then be present.
            if (DataConverter.CLng(hfproclass.Value) == 3 && HttpContext.Current.Request.Cookies["PointShopby"] != null)
            {
                OrderCode = HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"].ToString();
            }
            else
            {
                OrderCode = HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString();
            }
            M_Product prodata = bll.GetproductByid(ProID);
            M_CartPro cpinfo = new M_CartPro();
            cpinfo.Addtime = DateTime.Now;
            // Requires a cart row for the order code, since it reads Rows[0] without a count
            // check.
            cpinfo.CartID = DataConverter.CLng(ACl.FondCartno(OrderCode).Rows[0]["ID"]);
            cpinfo.ProID = ProID;
            cpinfo.Pronum = 1;
            cpinfo.Shijia = giftjia;
            cpinfo.Danwei = prodata.ProUnit;
            cpinfo.Proname = prodata.Proname;
            cpinfo.AllMoney = giftjia;
            cpinfo.Username = userName;
            cpinfo.Bindpro = "";
            cpinfo.Attribute = Request.Form["Attribute"];
            Cll.Add(cpinfo);
        }
        // shortnum counts the lines that exceed stock, and bpronames collects their names for the
        // message.
        int shortnum = 0;
        string bpronames = "";
        int UserID = 0;
        if (buser.GetLogin().UserName != null)
        {
            M_UserInfo nameuser = buser.GetUserByName(buser.GetLogin().UserName);
            UserID = nameuser.UserID;
        }
        else
        {
            userName = "";
        }
        string OrderCode1 = "";
        if (DataConverter.CLng(hfproclass.Value) == 3 && HttpContext.Current.Request.Cookies["PointShopby"] != null)
        {
            OrderCode1 = HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"].ToString(); //订单号
        }
        else
        {
            OrderCode1 = HttpContext.Current.Request.Cookies["Shopby"]?["OrderNo"]; //订单号
        }
        DataTable dt = ACl.FondCartno(OrderCode1);
        if (dt.Rows.Count > 0)
        {
            int CartID = DataConverter.CLng(dt.Rows[0]["id"]);
            DataTable cartdt = Cll.GetCartProCartID(CartID);
            // pintegral adds the product's Integral once per line and does not multiply by Pronum:
            // three units of an item worth 10 add 10.
            int pintegral = 0;
            for (int i = 0; i < cartdt.Rows.Count; i++)
            {
                int pronum = DataConverter.CLng(cartdt.Rows[i]["Pronum"]);
                int proid = DataConverter.CLng(cartdt.Rows[i]["ProID"]);
                M_Product prinfo = bll.GetproductByid(proid);
                pintegral = pintegral + prinfo.Integral;
                int allowflag = prinfo.Allowed;//缺货时是否允许购买 0：不允许 1，允许
                // A line is checked only when its product deducts stock and disallows out-of-stock
                // sales. For example, Stock 2 and Pronum 3 give kcsl -1, so the line is counted as
                // short.
                if (prinfo.JisuanFs == 1 && allowflag == 0)//判断商品是否减库存 1，减 0 不减
                {
                    int kcsl = prinfo.Stock - pronum;
                    if (kcsl < 0)
                    {
                        shortnum++;
                        bpronames = bpronames + cartdt.Rows[i]["Proname"] + "、";
                    }
                }
            }
            // The order is created only when no line is short.
            if (shortnum == 0)
            {
                //得到购物车订单信息
                int Carts = DataConverter.CLng(dt.Rows[0]["id"].ToString());
                // The total comes from the cart row itself and is not summed again from the lines.
                double AllMoney = DataConverter.CDouble(dt.Rows[0]["AllMoney"].ToString());
                // The date and time parts are not zero-padded, so month 1 day 11 and month 11 day
                // 1 both give the digits "111". This number is later used to find the saved order.
                string userlistNum = "DD" + Convert.ToString(DateTime.Now.Year) + Convert.ToString(DateTime.Now.Month)
                    + Convert.ToString(DateTime.Now.Day) + Convert.ToString(DateTime.Now.Hour)
                    + Convert.ToString(DateTime.Now.Minute) + Convert.ToString(DateTime.Now.Second) + Convert.ToString(DateTime.Now.Millisecond);
                M_OrderList orderlistInfo = new M_OrderList();
                orderlistInfo.id = 0;
                // Free-text inputs pass through FilterBadChar. province and city store the list
                // codes, while Shengfen, Chengshi and Diqu store the displayed names.
                orderlistInfo.Receiver = DataSecurity.FilterBadChar(Request.Form["Receiver"]);//收货人
                orderlistInfo.Jiedao = DataSecurity.FilterBadChar(Jiedao.Text);//街道地址
                orderlistInfo.Email = DataSecurity.FilterBadChar(Email.Text);
                orderlistInfo.Invoice = DataSecurity.FilterBadChar(Invoice.Text);
                orderlistInfo.province = this.DropDownList1.SelectedValue;
                orderlistInfo.city = this.DropDownList2.SelectedValue;
                if (Invoiceneeds.Checked)
                {
                    orderlistInfo.Invoiceneeds = 1;
                }
                else
                {
                    orderlistInfo.Invoiceneeds = 0;
                }
                orderlistInfo.Deliverytime = DataConverter.CLng(Deliverytime.Text);
                orderlistInfo.Phone = DataSecurity.FilterBadChar(Phone.Text);
                orderlistInfo.ZipCode = DataSecurity.FilterBadChar(ZipCode.Text);
                // Mobile holds the number converted by CLng, and MobileNum keeps the raw posted
                // text.
                orderlistInfo.Mobile = DataConverter.CLng(Request.Form["Mobile"]);
                orderlistInfo.MobileNum = Request.Form["Mobile"];
                orderlistInfo.Delivery = DataConverter.CLng(Request.Form["Delivery"]);
                orderlistInfo.OrderNo = userlistNum;
                orderlistInfo.Reuser = DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                orderlistInfo.Rename = userName;
                orderlistInfo.Guojia = "";
                orderlistInfo.Shengfen = this.DropDownList1.SelectedItem.Text;
                orderlistInfo.Chengshi = this.DropDownList2.SelectedItem.Text;
                orderlistInfo.Diqu = this.DropDownList3.SelectedItem.Text;
                orderlistInfo.Outstock = 0;
                orderlistInfo.Ordermessage = "";
                orderlistInfo.Merchandiser = "";
                orderlistInfo.Internalrecords = "";
                M_UserInfo uinfo = this.buser.GetLogin();
                M_Card mcard = bc.SelectUser(uinfo.UserID);
                // The discount applies only for a card with Card_ID above 0, Success state,
                // CircumscribeTime not yet past and a positive user id. With iscount 0.1, a total
                // of 200 becomes 200 × 0.9 = 180.
                if (mcard.Card_ID > 0 && mcard.CardState == (int)EnumStatus.CardStatus.Success && mcard.CircumscribeTime >= DateTime.Now && uinfo.UserID > 0)
                {
                    M_CardType mct = bcType.SelectType(mcard.VIPType);
                    Response.Write("<script language=javascript>alert('你已激活VIP卡，享受优惠:" + mct.typename + uinfo.UserID + "'); </script>");
                    AllMoney = AllMoney * (1 - DataConverter.CDouble(mct.iscount));
                    orderlistInfo.IsCount = true;
                }
                else
                    orderlistInfo.IsCount = false;
                // Ordersamount and Specifiedprice both hold the possibly discounted total. Freight
                // is 0 whatever delivery is chosen.
                orderlistInfo.Ordersamount = AllMoney;
                orderlistInfo.Receivablesamount = 0;
                orderlistInfo.Specifiedprice = AllMoney;
                orderlistInfo.Freight = 0;
                orderlistInfo.Developedvotes = 0;
                orderlistInfo.OrderStatus = 0;
                orderlistInfo.Paymentstatus = 0;
                orderlistInfo.StateLogistics = 0;
                orderlistInfo.Signed = 0;
                orderlistInfo.Settle = 0;
                orderlistInfo.Aside = 0;
                orderlistInfo.Suspended = 0;
                orderlistInfo.Ordertype = 0;
                //免费洽谈中订单类型为洽谈订
                if (DataConverter.CLng(hfproclass.Value) == 3) { orderlistInfo.Ordertype = 4; }
                orderlistInfo.AddTime = DateTime.Now;
                orderlistInfo.AddUser = userName;
                orderlistInfo.Userid = UserID;
                orderlistInfo.Integral = pintegral;
                orderlistInfo.Freight_remark = " ";
                orderlistInfo.Balance_remark = "";
                // A missing Promotion cookie throws inside the try and gives 0. A non-numeric
                // UserID also gives 0 through TryParse.
                try
                {
                    int PromoterID = 0;
                    int.TryParse(Request.Cookies["Promotion"]["UserID"], out PromoterID);
                    orderlistInfo.Promoter = PromoterID;
                }
                catch
                {
                    orderlistInfo.Promoter = 0;
                }
                // After the save, the order is read back by its generated number to get the id it
                // was assigned.
                if (OCl.Add(orderlistInfo))
                {
                    DataTable ddt = OCl.GetOrderbyOrderNo(userlistNum);
                    if (ddt.Rows.Count > 0)
                    {

                        int Orderid = DataConverter.CLng(ddt.Rows[0]["id"]);
                        int Cartid1 = DataConverter.CLng(dt.Rows[0]["id"]);
                        DataTable cartdt1 = Cll.GetCartProCartID(Cartid1);
                        // Stock is lowered for every line whose product deducts stock, regardless
                        // of Allowed. The new value is the current Stock minus the quantity,
                        // written as an absolute value by ProUpStock.
                        for (int j = 0; j < cartdt1.Rows.Count; j++)
                        {

                            int cpronum = DataConverter.CLng(cartdt1.Rows[j]["Pronum"].ToString());
                            int cproid = DataConverter.CLng(cartdt1.Rows[j]["ProID"].ToString());
                            M_Product cprinfo = bll.GetproductByid(cproid);
                            if (cprinfo.JisuanFs == 1)
                            {
                                int kc = cprinfo.Stock - cpronum;
                                bll.ProUpStock(cproid, kc);
                            }
                        }
                        Orderid = DataConverter.CLng(ddt.Rows[0]["id"]);
                        // The cart lines are moved to the order before the cart row is deleted, so
                        // they stay linked to the order.
                        Cll.UpCartProorcode(Orderid, Carts);
                        ACl.DeleteByID(Carts);

                        //保存自定义表单的值
                        DataTable sqldt = new DataTable();
                        sqldt.Columns.Add(new DataColumn("FieldName", typeof(string)));
                        sqldt.Columns.Add(new DataColumn("FieldType", typeof(string)));
                        sqldt.Columns.Add(new DataColumn("FieldValue", typeof(string)));
                        if (dt_fields != null && dt_fields.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt_fields.Rows)
                            {
                                // Content is read as comma-separated key=value pairs. The first
                                // value is a flag and the second names an extra field. When the
                                // flag is true and the name is non-empty, that field's posted
                                // value is stored under type FileSize. Content with fewer than two
                                // pairs throws.
                                if (dr["FieldType"].ToString() == "FileType")
                                {
                                    string[] attrs = dr["Content"].ToString().Split(',');
                                    bool isgenerate = DataConverter.CBool(attrs[0].Split('=')[1]);
                                    string field = attrs[1].Split('=')[1];
                                    if (isgenerate && field != "")
                                    {
                                        DataRow ndr = sqldt.NewRow();
                                        ndr[0] = field;
                                        ndr[1] = "FileSize";
                                        ndr[2] = this.Page.Request.Form["txt_" + field];
                                        sqldt.Rows.Add(ndr);
                                    }
                                }
                                // Same parsing as FileType, but the extra row is stored under type
                                // ThumbField.
                                if (dr["FieldType"].ToString() == "MultiPicType")
                                {
                                    string[] attrs = dr["Content"].ToString().Split(',');
                                    bool isgenerate = DataConverter.CBool(attrs[0].Split('=')[1]);
                                    string field = attrs[1].Split('=')[1];
                                    if (isgenerate && field != "")
                                    {
                                        DataRow ndr = sqldt.NewRow();
                                        ndr[0] = field;
                                        ndr[1] = "ThumbField";
                                        ndr[2] = this.Page.Request.Form["txt_" + field];
                                        sqldt.Rows.Add(ndr);
                                    }
                                }
                                // Every field also gets its own row. Text-like types pass through
                                // ProcessSen before they are stored.
                                DataRow nndr = sqldt.NewRow();
                                nndr[0] = dr["FieldName"].ToString();
                                string fieldtype = dr["FieldType"].ToString();
                                nndr[1] = fieldtype;
                                string value = this.Page.Request.Form["txt_" + dr["FieldName"].ToString()];
                                if (fieldtype == "TextType" || fieldtype == "MultipleTextType" || fieldtype == "MultipleHtmlType")
                                {
                                    value = sll.ProcessSen(value);
                                }
                                nndr[2] = value;
                                sqldt.Rows.Add(nndr);

                            }
                        }
                        if (sqldt != null && sqldt.Rows.Count > 0)
                        {
                            borderBaseField.UpdateOrderFile(Orderid, 0, sqldt);
                        }



                        // The address is saved before the redirect. The posted province code goes
                        // into Session city and also into the redirect query with the order
                        // number.
                        Address();
                        Label1.Text = infotable.Rows[0]["message22"].ToString() + userlistNum + "!";
                        Session["city"] = Request.Form["DropDownList1"].ToString();

                        Response.Redirect("OrderOver.aspx?OrderCode=" + userlistNum + "&city=" + Request.Form["DropDownList1"]);
                    }
                    else
                    {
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
                // Each short product name is followed by "、" and sits between two message texts.
                // The button is disabled so the order cannot be submitted again on this page.
                Label1.Text = infotable.Rows[0]["message25"].ToString() + bpronames + infotable.Rows[0]["message26"].ToString();
                Button1.Enabled = false;
            }
        }
        else
        {
            // Shown when no cart row matches the order code from the cookie.
            Label1.Text = infotable.Rows[0]["message27"].ToString();
            Button1.Enabled = false;
        }
    }
    #endregion

    #region  联动地区
    /// <summary>
    /// 送货地区
    /// </summary>
    public void Address()
    {
        // Runs only when cbAdd is checked and saves the form as a new address with isDefault 1.
        // Provinces is stored as "province city" with one space, the format
        // dddizhi_SelectedIndexChanged splits. Provinces and Street are set only when Jiedao has
        // text.
        if (this.cbAdd.Checked) //收货地址
        {
            M_UserInfo mif = buser.GetLogin();
            if (mif != null)
            {
                M_UserRecei mur = new M_UserRecei();
                mur.ReceivName = this.Receiver.Text;
                mur.Email = this.Email.Text;
                mur.isDefault = 1;
                mur.MobileNum = this.Mobile.Text;
                mur.phone = this.Phone.Text;
                if (!string.IsNullOrEmpty(this.Jiedao.Text))
                {
                    mur.Provinces = this.DropDownList1.SelectedItem.Text + " " + this.DropDownList2.SelectedItem.Text;
                    mur.Street = this.Jiedao.Text;
                }
                mur.UserID = mif.UserID;
                mur.Zipcode = this.ZipCode.Text;
                buserrecei.GetInsert(mur);
            }
        }
    }
    #endregion

    /// <summary>
    /// Recomputes the fee for the new choice, using the Mbool value posted back from the first
    /// load.
    /// </summary>
    protected void Delivery_SelectedIndexChanged1(object sender, EventArgs e)
    {
        GetYunFei(DataConverter.CLng(Delivery.SelectedValue));
    }
    /// <summary>
    /// Loads the chosen saved address into the form and restores the province and city selections
    /// by their displayed names.
    /// </summary>
    protected void dddizhi_SelectedIndexChanged(object sender, EventArgs e)
    {
        otherUser.Text = ""; //已选择其他收货人信息
        int id = DataConverter.CLng(dddizhi.SelectedValue);
        M_UserRecei mur = buserrecei.GetSelect(id);
        if (mur != null && mur.ID > 0)
        {
            dddizhi.SelectedValue = id.ToString();
            Receiver.Text = mur.ReceivName;
            string Provinces = mur.Provinces;
            string[] strArr = Provinces.Split(' ');
            // The first part is matched to a province by its text, and the province handler
            // rebinds the cities. The second part is matched to a city, whose handler rebinds the
            // counties, leaving the first county selected.
            if (strArr != null && strArr.Length > 1)
            {
                ListItem proItem = DropDownList1.Items.FindByText(strArr[0]);
                if (proItem != null) { DropDownList1.SelectedValue = proItem.Value; }
                DropDownList1_SelectedIndexChanged(null, null);
                ListItem cityItem = DropDownList2.Items.FindByText(strArr[1]);
                if (cityItem != null)
                {
                    DropDownList2.SelectedValue = cityItem.Value;
                    DropDownList2_SelectedIndexChanged(null, null);
                }
            }
            Jiedao.Text = mur.Street;
            Email.Text = mur.Email;
            // Mobile is filled only when the phone value is empty, "-" or "--". Otherwise the
            // Mobile box keeps its current text.
            if (!string.IsNullOrEmpty(mur.phone) && mur.phone.Trim() != "-" && mur.phone.Trim() != "--")
            {
                Phone.Text = mur.phone;
            }
            else if (!string.IsNullOrEmpty(mur.MobileNum))
            {
                Mobile.Text = mur.MobileNum;
            }
            ZipCode.Text = mur.Zipcode;
        }
    }

    #region 加载省市县
    /// <summary>
    /// Calling the province handler directly cascades the binding down to the city and county
    /// lists.
    /// </summary>
    private void GetPage()
    {
        string sfpath = Server.MapPath("~/User/Command/SystemData.xml");
        List<province> prolist = ct.readProvince(sfpath);
        DropDownList1.DataSource = prolist;
        DropDownList1.DataTextField = "name";
        DropDownList1.DataValueField = "code";
        DropDownList1.DataBind();
        DropDownList1_SelectedIndexChanged(null, null);
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        string ddlvalue = DropDownList1.SelectedValue;
        // With no province selected, the city and county lists keep their current items.
        if (ddlvalue != "")
        {
            string sfpath = Server.MapPath("~/User/Command/SystemData.xml");
            List<Pcity> ctist = ct.ReadCity(sfpath, ddlvalue);
            DropDownList2.DataSource = ctist;
            DropDownList2.DataTextField = "name";
            DropDownList2.DataValueField = "code";
            DropDownList2.DataBind();

            DropDownList2_SelectedIndexChanged(null, null);
            // DataBind has already copied the items into the dropdown, so clearing the list does
            // not empty it.
            if (ctist != null)
                ctist.Clear();
        }
    }
    protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
    {
        string dropvalue = DropDownList2.SelectedValue;
        if (!string.IsNullOrEmpty(dropvalue))
        {

            // City values must contain a colon. The parts before and after it are passed
            // separately, and a value without a colon throws.
            List<County> countylist = ct.ReadCountyByCity(Server.MapPath(path), dropvalue.Split(':')[0], dropvalue.Split(':')[1]);
            DropDownList3.DataSource = countylist;
            DropDownList3.DataTextField = "name";
            DropDownList3.DataValueField = "code";
            DropDownList3.DataBind();
            if (countylist != null)
                countylist.Clear();
        }
    }
    #endregion

    /// <summary>
    /// Prefills the receiver fields from another user's profile looked up by name, with spaces
    /// removed from the name. On first load the handler returns without doing anything.
    /// </summary>
    protected void otherUserButton_Click(object sender, EventArgs e)
    {
        if (!IsPostBack) { return; }
        string userName = otherUser.Text.Replace(" ", "");
        if (string.IsNullOrEmpty(userName)) { Remind.InnerText = "请输入用户名,按回车确认"; return; }
        otherUserLi.Style.Add("display", "");
        M_UserInfo mui = buser.GetUserByName(userName);
        // A lookup that finds no user is flagged by IsNull and leaves the fields unchanged.
        if (mui.IsNull) { Remind.InnerText = "无此用户，请核对后再输"; return; }
        // Every field is blanked before the profile values are copied in.
        Receiver.Text = "";
        Email.Text = "";
        Jiedao.Text = "";
        Phone.Text = "";
        Mobile.Text = "";
        ZipCode.Text = "";
        M_Uinfo mup = this.buser.GetUserBaseByuserid(mui.UserID);
        Receiver.Text = mup.TrueName;
        Email.Text = mup.Email;
        Jiedao.Text = mup.Address;
        Phone.Text = mup.HomePhone;
        Mobile.Text = mup.Mobile;
        ZipCode.Text = mup.ZipCode;
        Remind.InnerText = userName + "用户信息加载完成";
    }
}
