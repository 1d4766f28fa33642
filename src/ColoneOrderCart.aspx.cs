/*
 * Runs a checkout page that turns a finished group buy into an order. Page_Load checks the
 * group-buy record and its product's time window, then creates a cart priced at the current group
 * price minus the deposit and fills the form. Button1_Click turns that cart into an order. The
 * cart number passes between the two through the "Shopby" cookie, or "PointShopby" when hfproclass
 * is 3, and the group-buy and product ids pass through the Gid and prodectid hidden fields.
 * Button1_Click relies on Page_Load having run earlier in the same postback, because infotable and
 * Gid are only filled there.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml;
using System.Web.SessionState;
using EvreTix.BLL;
using EvreTix.Model;
using EvreTix.Common;
using EvreTix.Components;

/// <summary>
/// Implements IRequiresSessionState so Button1_Click can write Session["city"]. The business
/// objects it calls are instance fields declared at the end of the class, so each page instance
/// gets its own.
/// </summary>
public class ColoneOrderCart : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.HiddenField hfproclass;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DivTips;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DivError;
    protected System.Web.UI.WebControls.TextBox Receiver;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
    protected System.Web.UI.WebControls.DropDownList dddizhi;
    protected System.Web.UI.WebControls.TextBox Jiedao;
    protected System.Web.UI.WebControls.CheckBox cbAdd;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected System.Web.UI.WebControls.TextBox Email;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
    protected System.Web.UI.WebControls.DropDownList Payment;
    protected System.Web.UI.HtmlControls.HtmlGenericControl payinfo;
    protected System.Web.UI.WebControls.TextBox Invoice;
    protected System.Web.UI.WebControls.CheckBox Invoiceneeds;
    protected System.Web.UI.WebControls.DropDownList Deliverytime;
    protected System.Web.UI.WebControls.TextBox Phone;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
    protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator3;
    protected System.Web.UI.WebControls.TextBox ZipCode;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
    protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator2;
    protected System.Web.UI.WebControls.TextBox Mobile;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
    protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
    protected System.Web.UI.WebControls.DropDownList DropDownList1;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator8;
    protected System.Web.UI.WebControls.DropDownList Delivery;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected System.Web.UI.WebControls.Label lblYunFei;
    protected System.Web.UI.WebControls.HiddenField projiect;
    protected System.Web.UI.WebControls.HiddenField prodectid;
    protected System.Web.UI.WebControls.HiddenField projectjiage;
    protected System.Web.UI.WebControls.HiddenField jifen;
    protected System.Web.UI.WebControls.Literal ModelHtml;
    protected System.Web.UI.WebControls.HiddenField Gid;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DivOrder;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Typed view of the context profile; the cast throws InvalidCastException if the runtime
    /// profile is another type.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>
    /// Typed view of the application instance, with the same cast rule as Profile.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    /// <summary>
    /// Everything outside the IsPostBack checks runs on every request, postbacks included. Each
    /// request therefore writes a fresh cart number to the response cookie and creates a new cart.
    /// Button1_Click reads the request cookie, which holds the number the browser received from an
    /// earlier response.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        buser.CheckIsLogin();
        // The date and time parts are appended without padding, so the length varies: hour 9,
        // minute 5, second 7 append "957".
        string sysNumber = "CT" + Convert.ToString(DateTime.Now.Year) + Convert.ToString(DateTime.Now.Month) + Convert.ToString(DateTime.Now.Day) +
                        Convert.ToString(DateTime.Now.Hour) + Convert.ToString(DateTime.Now.Minute) + Convert.ToString(DateTime.Now.Second) +
                        Convert.ToString(DateTime.Now.Millisecond);
        string codeMd5 = StringHelper.MD5A(sysNumber, 10, 6);
        string timeMd5 = StringHelper.MD5A(DateTime.Now.ToString(), 5, 10);
        string nameMd5 = StringHelper.MD5A(buser.GetLogin().UserName, 5, 10);
        // Joins three StringHelper.MD5A results with hyphens. The last part depends only on the
        // user name, so it repeats across that user's carts.
        string cartNo = codeMd5 + "-" + timeMd5 + "-" + nameMd5;

        // 将随机生成的订单号保存到cookie中和orderno中
        HttpContext.Current.Response.Cookies["Shopby"]["OrderNo"] = cartNo;
        // Reuser gets the same number; Button1_Click reads only OrderNo.
        HttpContext.Current.Response.Cookies["Shopby"]["Reuser"] = cartNo;


        M_Cart aCart = new M_Cart();
        aCart.userid = buser.GetLogin().UserID;
        aCart.Username = buser.GetLogin().UserName;

        
        int gid = DataConverter.CLng(Request.QueryString["id"]);
        
        
        // Every later step needs a group-buy record that exists and has a positive id; otherwise
        // the last else branch shows the "not found" tip.
        M_GroupBuyList model = bgl.GetSelect(gid);
        if (model != null && model.id > 0)
        {
            // Stored so Button1_Click can find the same group-buy record again and link the new
            // order to it.
            Gid.Value = model.id.ToString();
            M_Product productinfo = bll.GetproductByid(model.ProID);
            if (productinfo != null && productinfo.ID > 0)
            {
                if (!string.IsNullOrEmpty(productinfo.ColonelTime))
                {
                    // ColonelTime is expected as two '|'-separated parts, and only the part after
                    // the first '|' is parsed as the end time. A value without '|' falls to the
                    // "no time set" branch.
                    string[] colonel = productinfo.ColonelTime.Split('|');
                    if (colonel != null && colonel.Length > 1)
                    {
                        DateTime endtime = DataConverter.CDate(colonel[1]);

                        // The order form is only shown once the end time has passed; a later end
                        // time shows the "not finished" tip instead.
                        if (endtime <= DateTime.Now)
                        {
                            DivError.Visible = false;
                            DivOrder.Visible = true;

                            // Asks the group-buy component for the price at the product's current
                            // sold count. A zero or negative result falls back to LinPrice.
                            double Currentprice = DataConverter.CDouble(Groupbuy.GetCurrentPrice(productinfo.ID, productinfo.Sold));
                            if (Currentprice <= 0)
                            {
                                Currentprice = productinfo.LinPrice;
                            }

                            // The cart total is the remaining amount: a current price of 100 with
                            // a deposit of 20 gives 80. Button1_Click later copies this total onto
                            // the cart product and the order.
                            aCart.AllMoney = Currentprice - model.Deposit;
                            aCart.Pronum = 0;
                            aCart.Username = buser.GetLogin().UserName;
                            aCart.Cartid = cartNo;
                            aCart.userid = buser.GetLogin().UserID;
                            aCart.Getip = getIP();
                            aCart.Addtime = System.DateTime.Now;
                            // The new cart's id is only known after it is added, so the cart is
                            // read back by its number. Rows[0] assumes the add produced a row.
                            ACl.Add(aCart);

                            DataTable Carttable = ACl.FondCartno(cartNo);
                            int Cartid = DataConverter.CLng(Carttable.Rows[0]["ID"].ToString());

                            // Collects the cart-product rows returned for this group-buy id. Their
                            // count becomes the saved cart's Pronum, and the loop below copies
                            // them into the new cart.
                            DataTable CartProdt = Cll.GetCartProOrderID(gid);

                            M_Cart savedcart = ACl.GetCartByid(Cartid);
                            savedcart.Pronum = CartProdt.Rows.Count;
                            ACl.Update(savedcart);

                            aCart.AllMoney = Currentprice - model.Deposit;
                            aCart.Pronum = 0;
                            aCart.Username = buser.GetLogin().UserName;
                            aCart.Cartid = cartNo;
                            aCart.userid = buser.GetLogin().UserID;
                            aCart.Getip = getIP();
                            aCart.Addtime = System.DateTime.Now;
                            // Adds the cart only when no cart with this number exists yet, so a
                            // cart already created above is not stored twice.
                            if (ACl.FondCartno(cartNo).Rows.Count == 0) { ACl.Add(aCart); }//该单号的购物车已建立,不再重复添加

                            // 将购物车商品加入产品购物车中
                            for (int i = 0; i < CartProdt.Rows.Count; i++)
                            {
                                // Each row is loaded as a full record, pointed at the new cart id
                                // and added again, which copies it into this cart.
                                M_CartPros aCartPro = pll.GetCartProByid(DataConverter.CLng(CartProdt.Rows[i]["ID"]));
                                aCartPro.CartID = Cartid;
                                pll.Add(aCartPro);
                            }

                            if (!IsPostBack)
                            {
                                // Province names separated by the '、' enumeration comma.
                                // RemoveEmptyEntries and Trim keep stray separators and spaces out
                                // of the list.
                                string city = "辽宁、吉林、黑龙江、河北、山西、陕西、甘肃、青海、山东、安徽、江苏、浙江、河南、湖北、湖南、江西、台湾、福建、云南、海南、四川、贵州、广东、内蒙古、新疆、广西、西藏、宁夏、北京、上海、天津、重庆、香港、澳门";
                                string[] cities = city.Split(new char[] { '、' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < cities.Length; i++)
                                {
                                    DropDownList1.Items.Add(cities[i].Trim());
                                }
                                // DropDownList throws ArgumentOutOfRangeException when
                                // SelectedValue is set to a value missing from its items, so the
                                // configured city must match one of these names.
                                DropDownList1.SelectedValue = SiteConfig.DeliverConfig.City;
                            }

                            #region 读取订单附加属性
                            // Loads the page's message texts from an XML file into infotable.
                            // Button1_Click reads its first row by column names such as
                            // "message22", so this must run before any click handler.
                            filename = Server.MapPath("/config/Cartinfo.xml");
                            fileset.ReadXml(filename);
                            infotable = fileset.Tables[0].DefaultView.Table;
                            #endregion

                            prodectid.Value = model.ProID.ToString();
                            // The form key is built from another posted value: a "projuct" of "2"
                            // reads "projiectjiage2".
                            projectjiage.Value = Request.Form["projiectjiage" + Request.Form["projuct"]];
                            projiect.Value = Request.Form["project"];
                            jifen.Value = Request.Form["jifen"];


                            //绑定付款方式
                            DataTable PayPlatdt = Pll.GetPayPlatAll();
                            // Keeps only the name and id columns, in that order, so dr[0] below is
                            // the name and dr[1] is the id.
                            DataTable tempPayPlatdt = PayPlatdt.DefaultView.ToTable(false, new string[2] { "PayPlatName", "PayPlatID" });

                            // On a postback the posted hidden field wins; on first load the
                            // Proclass query value is used. A proclass of 3 hides the payment info
                            // block and switches the cookie name read in Button1_Click.
                            int proclass = DataConverter.CLng(string.IsNullOrEmpty(Request.Form["hfproclass"]) ? Request.QueryString["Proclass"] : Request.Form["hfproclass"]);
                            hfproclass.Value = proclass.ToString();
                            if (proclass == 3)
                            {
                                payinfo.Visible = false;
                            }
                            else
                            {
                                payinfo.Visible = true;
                            }

                            // Maps payment id to name. A duplicate id makes Hashtable.Add throw
                            // ArgumentException, and the dropdown order follows hash order rather
                            // than table order.
                            Hashtable payHs = new Hashtable();
                            foreach (DataRow dr in tempPayPlatdt.Rows)
                            {
                                payHs.Add(dr[1].ToString(), dr[0].ToString());
                            }

                            // Each bound item is a DictionaryEntry, whose Key and Value properties
                            // supply the item value and text.
                            Payment.DataSource = payHs;
                            Payment.DataValueField = "key";
                            Payment.DataTextField = "value";
                            Payment.DataBind();

                            //绑定送货方式
                            DataTable Deliverdt = Dll.GetDelivierAll();
                            DataTable tempdeliverdt = Deliverdt.DefaultView.ToTable(false, new string[2] { "deliname", "id" });
                            // Delivery is bound only on first load, so the user's choice survives
                            // postbacks and Button1_Click can read it.
                            if (!IsPostBack)
                            {
                                Delivery.DataSource = tempdeliverdt;
                                Delivery.DataValueField = "id";
                                Delivery.DataTextField = "deliname";
                                Delivery.DataBind();
                                Receiver.Text = buser.GetLogin().UserName;
                                // 获取订单附加属性
                                ModelHtml.Text = borderBaseField.GetHtmlOrder(0).Replace("<tr class=\"tdbg\">\r\n<td align=\"right\" class=\"tdbgleft\">",
                                                                                         "<ul><li style='width:150px;text-align:right;'><b>").Replace("<td>",
                                                                                         "<li style='width:75%'>").Replace("</td>\r\n</tr>\r\n", "</li></ul>").Replace("</td>", "：</b></li>");
                            }
                        }
                        else
                        {
                            // Each failure branch hides the order block, shows the error block and
                            // sets a tip. Payment, cart and infotable setup are skipped, so a
                            // click on this request would find infotable null.
                            DivError.Visible = true;
                            DivOrder.Visible = false;
                            DivTips.InnerHtml = "团购时间未结束";
                        }
                    }
                    else
                    {
                        DivError.Visible = true;
                        DivOrder.Visible = false;
                        DivTips.InnerHtml = "该商品没有设置团购时间";
                    }
                }
                else
                {
                    DivError.Visible = true;
                    DivOrder.Visible = false;
                    DivTips.InnerHtml = "该商品没有设置团购时间";
                }
            }
            else
            {
                DivError.Visible = true;
                DivOrder.Visible = false;
                DivTips.InnerHtml = "该商品不存在";
            }
        }
        else
        {
            DivError.Visible = true;
            DivOrder.Visible = false;
            DivTips.InnerHtml = "不存在本团订";
        }

        if (!IsPostBack)
        {
            // Shows the freight for the delivery option selected after binding. If binding was
            // skipped, the selected value is empty and GetYunFei gets the converted empty value.
            GetYunFei(DataConverter.CLng(Delivery.SelectedValue));

            // Runs after the default receiver name was set, so a saved address overwrites it.
            Binddddizhi();
        }
    }
    /// <summary>
    /// Fills the saved-address list and prefills the delivery fields from one address. With no
    /// logged-in user the list is hidden.
    /// </summary>
    private void Binddddizhi()
    {
        M_UserInfo userInfo = buser.GetLogin();
        if (userInfo != null && userInfo.UserID > 0)
        {
            int receimodelid = 0;
            dddizhi.Visible = true;
            // Reads every saved address for the user. The -1 argument is passed as given.
            DataTable reciDT = buserrecei.Select_userID(userInfo.UserID, -1);
            if (reciDT != null && reciDT.Rows.Count > 0)
            {
                // The first address is the default choice. The loop replaces it with the last row
                // whose isDefault trims to "0".
                receimodelid = DataConverter.CLng(reciDT.Rows[0]["id"].ToString());
                foreach (DataRow dr in reciDT.Rows)
                {
                    ListItem item = new ListItem();
                    item.Value = dr["id"].ToString();
                    item.Text = dr["Street"].ToString();
                    if (dr["isDefault"].ToString().Trim() == "0")
                    {
                        receimodelid = DataConverter.CLng(dr["id"].ToString());
                    }
                    dddizhi.Items.Add(item);
                }
            }

            // receimodelid stays 0 when the user has no saved addresses, so the lookup then runs
            // with id 0 and the checks below decide whether anything is filled.
            M_UserRecei tempaddressModel = buserrecei.GetSelect(receimodelid);
            if (tempaddressModel != null && tempaddressModel.ID > 0)
            {
                dddizhi.SelectedValue = receimodelid.ToString();
                Receiver.Text = tempaddressModel.ReceivName;
                // Provinces is stored as "province city". For "广东 深圳" the province list selects 广东
                // and Jiedao starts with "深圳市" before the street, which is the form Address()
                // splits apart again.
                string[] provinces = tempaddressModel.Provinces.Split(' ');
                string citystr = "";
                if (provinces != null && provinces.Length > 1)
                {
                    DropDownList1.SelectedValue = provinces[0];
                    citystr = provinces[1] + "市";
                }
                Jiedao.Text = citystr + tempaddressModel.Street;
                Email.Text = tempaddressModel.Email;
                // "-" and "--" are treated as an empty phone and leave the field as it was.
                if (!string.IsNullOrEmpty(tempaddressModel.phone) && tempaddressModel.phone.Trim() != "--" && tempaddressModel.phone.Trim() != "-")
                {
                    Phone.Text = tempaddressModel.phone;
                }
                if (!string.IsNullOrEmpty(tempaddressModel.MobileNum))
                {
                    Mobile.Text = tempaddressModel.MobileNum;
                }
                ZipCode.Text = tempaddressModel.Zipcode;
            }
        }
        else
        {
            dddizhi.Visible = false;
        }
    }
    /// <summary>
    /// Shows the freight of one delivery option as its delitype followed by "元". An unknown id
    /// leaves the label unchanged.
    /// </summary>
    private void GetYunFei(int id)
    {
        // Called on first load and again whenever the Delivery selection changes.
        M_Delivier dmodel = Dll.GetDelivierByid(id);
        if (dmodel != null && dmodel.id > 0)
        {
            lblYunFei.Text = dmodel.delitype.ToString() + "元";
        }
    }

    public string getIP()
    {
        string result = string.Empty;
        // 如果客户端使用了代理服务器, 则利用HTTP_X_FORWARDED_FOR找到客户端IP地址
        result = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
        // 否则直接读取REMOTE_ADDR获取客户端IP地址
        if (result == null || result == string.Empty)
        {
            result = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
        }
        if (result == null || result == string.Empty)
        {
            result = System.Web.HttpContext.Current.Request.UserHostAddress;
        }
        if (result == null || result == string.Empty)
        {
            return "0.0.0.0";
        }
        return result;
    }




    /// <summary>
    /// 提交订单函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Button1_Click(object sender, EventArgs e)
    {
        //附加属性项的必填项在写入购物车与订单之前检查
        DataTable bfDT = borderBaseField.Select_Type(0);
        // bfDT is reused after the order is saved to collect each field's posted value, so both
        // passes cover the same field set.
        foreach (DataRow dr in bfDT.Rows)
        {
            //如果是必填项,且值为空则返回|若支持会员输入
            if (DataConverter.CBool(dr["IsNotNull"].ToString()))
            {
                // Posted extra fields are named "txt_" plus FieldName, matching the inputs
                // rendered into ModelHtml.
                if (string.IsNullOrEmpty(Page.Request.Form["txt_" + dr["FieldName"].ToString()]) || Page.Request.Form["txt_" + dr["FieldName"].ToString()] == "")
                {
                    // Response.End stops the request after the message, so nothing later in this
                    // handler runs for a missing required field.
                    function.WriteErrMsg(dr["FieldAlias"].ToString() + "不能为空!");
                    Response.End();
                }
            }
        }
        string userName = buser.GetLogin().UserName;
        // prodectid was filled by Page_Load. A value of 0 or missing skips adding the cart product
        // but still goes on to checkout.
        int pid = DataConverter.CLng(Request.Form["prodectid"]);

        if (pid > 0)
        {
            #region 保存$product添加到购物车
            string orderNumber = "";
            // The cookie follows hfproclass: 3 reads "PointShopby", anything else reads "Shopby".
            // A missing cookie throws NullReferenceException.
            if (DataConverter.CLng(hfproclass.Value) == 3)
            {
                orderNumber = HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"].ToString();
            }
            else
            {
                orderNumber = HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString();
            }
            M_Product product = bll.GetproductByid(pid);

            M_CartPro aCartPro = new M_CartPro();
            aCartPro.Addtime = System.DateTime.Now;
            // Rows[0] assumes a cart with this number exists; an empty table throws before
            // anything is saved.
            DataRow cartRow = ACl.FondCartno(orderNumber).Rows[0];
            aCartPro.CartID = DataConverter.CLng(cartRow["ID"]);
            aCartPro.ProID = pid;
            aCartPro.Pronum = 1;
            aCartPro.Shijia = DataConverter.CDouble(cartRow["AllMoney"]); // 本团订的尾款,由服务端计算
            aCartPro.Danwei = product.ProUnit;
            aCartPro.Proname = product.Proname;
            aCartPro.AllMoney = aCartPro.Shijia;
            aCartPro.Username = userName;
            aCartPro.Bindpro = "";
            // The attribute text passes through the injection filter before it is stored.
            aCartPro.Attribute = BaseClass.CheckInjection(Request.Form["Attribute"]);

            Cll.Add(aCartPro);
            #endregion
        }
        #region 判断一些产品余量，并扣掉
        // countnum counts products that would go below zero stock, and productnames lists them for
        // the message.
        int countnum = 0;
        string productnames = "";
        //获取username
        int tempuserid = 0;
        // tempuserid remains 0 when the login has no user name, and userName is cleared so the
        // order records no user.
        if (buser.GetLogin().UserName != null)
        {
            M_UserInfo tempusermode = buser.GetUserByName(buser.GetLogin().UserName);
            tempuserid = tempusermode.UserID;
        }
        else
        {
            userName = "";
        }
        string orderNo = "";
        // Reads the same cookie as above, because the checkout works on the cart this page
        // created.
        if(DataConverter.CLng(hfproclass.Value)==3)
        {
            orderNo = HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"].ToString();
        }
        else
        {
            orderNo = HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString();
        }
        

        // All later steps key off this cart row, and an empty result shows message27 and disables
        // the button.
        DataTable tempDT1 = ACl.FondCartno(orderNo);

        if (tempDT1.Rows.Count > 0)
        {
            int Cartid = DataConverter.CLng(tempDT1.Rows[0]["id"]);
            DataTable tempDT = Cll.GetCartProCartID(Cartid);
            int jifen = 0;

            for (int i = 0; i < tempDT.Rows.Count; i++)
            {
                // Only products with JisuanFs 1 and Allowed 0 are checked. Stock 2 with quantity 3
                // leaves -1, which counts as a shortage.
                int Pronum = DataConverter.CLng(tempDT.Rows[i]["Pronum"]);
                int proid = DataConverter.CLng(tempDT.Rows[i]["ProID"]);
                M_Product proModel = bll.GetproductByid(proid);
                // Integral is added once per cart row regardless of Pronum: two rows worth 5 each
                // give 10.
                jifen += proModel.Integral; // 所有产品的积分之和
                int allowed = proModel.Allowed;
                if (proModel.JisuanFs == 1 && allowed == 0)
                {
                    int remainstock = proModel.Stock - Pronum;
                    if (remainstock < 0)
                    {
                        countnum++;
                        // Names are joined with a trailing '、' and placed between message25 and
                        // message26.
                        productnames += tempDT.Rows[i]["Proname"] + "、";
                    }
                }
            }

            //没有库存不允许结算
            if (countnum == 0)
            {
                // The order total comes from the cart row, not from its products, so it is the
                // group price minus the deposit computed in Page_Load.
                int cartID = DataConverter.CLng(tempDT1.Rows[0]["id"].ToString());
                double AllMoney = DataConverter.CDouble(tempDT1.Rows[0]["AllMoney"].ToString());
                // The order number uses the same unpadded time format as the cart number, with a
                // "DD" prefix. It is also used below to read the saved order back.
                string sysNumber = "DD" + Convert.ToString(System.DateTime.Now.Year) + Convert.ToString(System.DateTime.Now.Month) + Convert.ToString(System.DateTime.Now.Day) +
                                Convert.ToString(System.DateTime.Now.Hour) + Convert.ToString(System.DateTime.Now.Minute) + Convert.ToString(System.DateTime.Now.Second) +
                                Convert.ToString(System.DateTime.Now.Millisecond);
                M_OrderList aOrderList = new M_OrderList();
                aOrderList.id = 0;
                aOrderList.Receiver = DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                aOrderList.Jiedao = DataSecurity.FilterBadChar(Jiedao.Text);
                aOrderList.Email = DataSecurity.FilterBadChar(Email.Text);
                aOrderList.Payment = DataConverter.CLng(Payment.Text);
                aOrderList.Invoice = DataSecurity.FilterBadChar(Invoice.Text);
                aOrderList.city = DataSecurity.FilterBadChar(DropDownList1.SelectedValue);
                if (Invoiceneeds.Checked)
                {
                    aOrderList.Invoiceneeds = 1;
                }
                else
                {
                    aOrderList.Invoiceneeds = 0;
                }
                aOrderList.Deliverytime = DataConverter.CLng(Deliverytime.Text);
                aOrderList.Phone = DataSecurity.FilterBadChar(Phone.Text);
                aOrderList.ZipCode = DataSecurity.FilterBadChar(ZipCode.Text);
                // Mobile holds the numeric conversion of the posted number, and MobileNum keeps
                // the raw text.
                aOrderList.Mobile = DataConverter.CLng(Request.Form["Mobile"]);
                aOrderList.MobileNum = Request.Form["Mobile"];
                aOrderList.Delivery = DataConverter.CLng(Request.Form["Delivery"]);
                aOrderList.OrderNo = sysNumber;
                aOrderList.Reuser = DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                aOrderList.Rename = userName;
                aOrderList.Guojia = "";
                aOrderList.Shengfen = "";
                aOrderList.Chengshi = "";
                aOrderList.Diqu = "";
                aOrderList.Outstock = 0;
                aOrderList.Ordermessage = "";
                aOrderList.Merchandiser = "";
                aOrderList.Internalrecords = "";
                //计算折扣
                M_UserInfo tempUser = buser.GetLogin();
                M_Card userCard = bc.SelectUser(tempUser.UserID);
                // A discount applies only with a positive card id, Success state, an expiry not
                // yet passed and a logged-in user.
                if ((userCard.Card_ID > 0) && (userCard.CardState == (int)EnumStatus.CardStatus.Success) && (userCard.CircumscribeTime >= DateTime.Now) && (tempUser.UserID > 0))
                {
                    M_CardType cardtype = bcType.SelectType(userCard.VIPType);
                    // Response.Write puts this script ahead of the page's own output.
                    Response.Write("<script language=javascript>alert('你已激活VIP卡，享受优惠:" + cardtype.typename + tempUser.UserID + "'); </script>");
                    // iscount is a fraction taken off: a total of 80 with iscount 0.1 becomes 72.
                    AllMoney = AllMoney * (1 - DataConverter.CDouble(cardtype.iscount));
                    aOrderList.IsCount = true;
                }
                else
                {
                    aOrderList.IsCount = false;
                }


                // The order amount and the specified price both take the possibly discounted
                // total; the received amount and freight start at zero.
                aOrderList.Ordersamount = AllMoney;
                aOrderList.Receivablesamount = 0.00;
                aOrderList.Specifiedprice = AllMoney;
                aOrderList.Freight = 0.00;
                aOrderList.Developedvotes = 0;
                aOrderList.OrderStatus = 0;
                aOrderList.Paymentstatus = 0;
                aOrderList.StateLogistics = 0;
                aOrderList.Signed = 0;
                aOrderList.Settle = 0;
                aOrderList.Aside = 0;
                aOrderList.Suspended = 0;
                aOrderList.Ordertype = 0;
                if(DataConverter.CLng(hfproclass.Value)==3)
                {
                    aOrderList.Ordertype = 4; // 积分商城商品类型下的订单为积分订单
                }
                aOrderList.AddTime = DateTime.Now;
                aOrderList.AddUser = userName;
                aOrderList.Userid = tempuserid;
                aOrderList.Integral = jifen;
                aOrderList.Freight_remark = " ";
                aOrderList.Balance_remark = "";
                // Stock, cart and group-buy updates happen only when Add reports success, and they
                // need the order's database id, which is read back by its number.
                if (OCl.Add(aOrderList))
                {
                    #region
                    //减库存

                    DataTable tempTable = OCl.GetOrderbyOrderNo(sysNumber);
                    if (tempTable.Rows.Count > 0)
                    {
                        int orderid = DataConverter.CLng(tempTable.Rows[0]["id"]);
                        int ordercartid = DataConverter.CLng(tempDT1.Rows[0]["id"]);

                        DataTable CartProdt = Cll.GetCartProCartID(ordercartid);
                       

                        
                        // Every JisuanFs 1 product loses its quantity here, whether or not Allowed
                        // was 0 in the check above.
                        for (int i = 0; i < CartProdt.Rows.Count; i++)
                        {
                            int Pronums = DataConverter.CLng(CartProdt.Rows[i]["Pronum"].ToString());
                            int proid = DataConverter.CLng(CartProdt.Rows[i]["ProID"].ToString());

                            M_Product product = bll.GetproductByid(proid);

                            if (product.JisuanFs == 1)
                            {
                                int pronum = product.Stock - Pronums;
                                // The new stock is computed from the value just read and written
                                // as an absolute number: stock 10 with quantity 1 writes 9.
                                bll.ProUpStock(proid, pronum);
                            }
                        }
                        orderid = DataConverter.CLng(tempTable.Rows[0]["id"]);
                        // Cart products are moved onto the order before the cart is deleted, so
                        // they stay linked to the order.
                        Cll.UpCartProorcode(orderid, cartID);

                        ACl.DeleteByID(cartID);
                        //处理附件属性项
                        //根据订单类型取出对应附加项
                        DataTable Ptable = new DataTable();
                        Ptable.Columns.Add(new DataColumn("FieldName", typeof(string)));
                        Ptable.Columns.Add(new DataColumn("FieldType", typeof(string)));
                        Ptable.Columns.Add(new DataColumn("FieldValue", typeof(string)));
                        if (bfDT != null && bfDT.Rows.Count > 0)
                        {
                            foreach (DataRow dr in bfDT.Rows)
                            {
                                //处理大附件或单图或多副图
                                if (dr["FieldType"].ToString() == "FileType")
                                {
                                    // Content is read as comma-separated "key=value" pairs: the
                                    // first value is a flag and the second names a companion
                                    // field. "a=true,b=Size" adds a FileSize row for txt_Size. A
                                    // pair without '=' throws IndexOutOfRangeException.
                                    string[] attrs = dr["Content"].ToString().Split(',');
                                    bool isgenerate = DataConverter.CBool(attrs[0].Split('=')[1]);
                                    string FileField = attrs[1].Split('=')[1];
                                    if (isgenerate && FileField != "")
                                    {
                                        DataRow drr = Ptable.NewRow();
                                        drr[0] = FileField;//FileField
                                        drr[1] = "FileSize";
                                        drr[2] = Page.Request.Form["txt_" + FileField];
                                        Ptable.Rows.Add(drr);
                                    }
                                }
                                if (dr["FieldType"].ToString() == "MultiPicType")
                                {
                                    string[] attrs = dr["Content"].ToString().Split(',');
                                    bool isgenerate = DataConverter.CBool(attrs[0].Split('=')[1]);
                                    string FileField = attrs[1].Split('=')[1];
                                    if (isgenerate && FileField != "")
                                    {
                                        DataRow drr = Ptable.NewRow();
                                        drr[0] = FileField;//FileField
                                        drr[1] = "ThumbField";
                                        drr[2] = Page.Request.Form["txt_" + FileField];
                                        Ptable.Rows.Add(drr);
                                    }
                                }
 

                                // Every extra field gets its own row after any companion row,
                                // holding the posted "txt_" value.
                                DataRow dr1 = Ptable.NewRow();
                                dr1[0] = dr["FieldName"].ToString();//FieldName
                                string fieldType = dr["FieldType"].ToString();
                                dr1[1] = fieldType;//FieldType
                                //文本框加安全校验
                                string fieldValue = Page.Request.Form["txt_" + dr["FieldName"].ToString()];

                                // Only the three text types go through ProcessSen; other types
                                // keep the posted value as is.
                                if (fieldType == "TextType" || fieldType == "MultipleTextType" || fieldType == "MultipleHtmlType")
                                {
                                    fieldValue = sll.ProcessSen(fieldValue);
                                }
                                dr1[2] = fieldValue;//FieldValue
                                Ptable.Rows.Add(dr1);
                            }
                        }
                        if (Ptable != null && Ptable.Rows.Count > 0)
                        {
                            borderBaseField.UpdateOrderFile(orderid, 0, Ptable);
                        }




                        // Saves the entered address before the confirmation text is set, when the
                        // save checkbox is ticked.
                        Address();
                        Label1.Text = infotable.Rows[0]["message22"].ToString() + sysNumber + "!";

                        // Indexes the form directly, so a missing DropDownList1 value throws
                        // NullReferenceException.
                        Session["city"] =Request.Form["DropDownList1"].ToString();
                       
                        // Gid was set by Page_Load on this postback and is used to write the new
                        // order id back onto the group-buy record.
                        int fgid = DataConverter.CLng(Gid.Value);
                        M_GroupBuyList model1 = bgl.GetSelect(fgid);
                        model1.OrderID = orderid;
                        bgl.GetUpdate(model1);

                        // The browser is sent to the group-buy page by script instead of a server
                        // redirect, so the rest of the page still renders.
                        Response.Write("<script language=javascript>location.href='UserGroupBuy.aspx?id=" + model1.id + "';</script>");

                    }
                    else
                    {
                        // message23, message24 and the other messages come from the XML table
                        // loaded in Page_Load.
                        Label1.Text = infotable.Rows[0]["message23"].ToString();
                    }
                    #endregion

                }
                else
                {
                    Label1.Text = infotable.Rows[0]["message24"].ToString();
                }
            }
            else
            {
                // A shortage blocks checkout and disables the button for this response.
                Label1.Text = infotable.Rows[0]["message25"].ToString() + productnames + infotable.Rows[0]["message26"].ToString();
                Button1.Enabled = false;
            }
        }
        else
        {
            Label1.Text = infotable.Rows[0]["message27"].ToString();
            Button1.Enabled = false;
        }
        #endregion
    }

    /// <summary>
    /// Saves the entered delivery details as a new default address, split back into the "province
    /// city" plus street form that Binddddizhi reads.
    /// </summary>
    public void Address()
    {
        //如果需要保存才进入
        if (cbAdd.Checked)
        {
            M_UserInfo minfo = buser.GetLogin();
            if (minfo != null)
            {
                M_UserRecei umodel = new M_UserRecei();
                umodel.ReceivName = Receiver.Text;
                umodel.Email = Email.Text;
                umodel.isDefault = 1;
                umodel.MobileNum = Mobile.Text;
                umodel.phone = Phone.Text;
                if (!string.IsNullOrEmpty(Jiedao.Text))
                {
                    umodel.Provinces = DropDownList1.SelectedValue;
                    // Street becomes the text after the last '市': "深圳市南山路1号" gives "南山路1号", and
                    // "A市B市C" gives "C".
                    if (Jiedao.Text.Split('市') != null && Jiedao.Text.Split('市').Length > 1)
                    {
                        for (int i = 1; i < Jiedao.Text.Split('市').Length; i++)
                        {
                            umodel.Street = Jiedao.Text.Split('市')[i];
                        }

                        // The part before the first '市' adds the city to Provinces, keeping only
                        // the text after '省' when there is one: "广东省深圳市X" gives "广东 深圳".
                        if (Jiedao.Text.Split('市')[0].Split('省') != null && Jiedao.Text.Split('市')[0].Split('省').Length > 1)
                        {
                            umodel.Provinces += " " + Jiedao.Text.Split('市')[0].Split('省')[1];
                        }
                        else if (Jiedao.Text.Split('市') != null && Jiedao.Text.Split('市').Length > 1)
                        {
                            umodel.Provinces += " " + Jiedao.Text.Split('市')[0];
                        }
                    }
                    else
                    {
                        // Without '市' the whole text is the street and Provinces keeps only the
                        // selected province.
                        umodel.Street = Jiedao.Text;
                    }
                }
                umodel.UserID = minfo.UserID;
                umodel.Zipcode = ZipCode.Text;
                buserrecei.GetInsert(umodel);
            }
        }
    }




    /// <summary>
    /// Recomputes the freight label when the delivery option changes.
    /// </summary>
    protected void Delivery_SelectedIndexChanged1(object sender, EventArgs e)
    {
        GetYunFei(DataConverter.CLng(Delivery.SelectedValue));
    }
    /// <summary>
    /// Fills the form from the chosen saved address with the same "province city" split as
    /// Binddddizhi.
    /// </summary>
    protected void dddizhi_SelectedIndexChanged(object sender, EventArgs e)
    {
        int dzmodelid = DataConverter.CLng(dddizhi.SelectedValue);
        M_UserRecei dzmodel = buserrecei.GetSelect(dzmodelid);
        if (dzmodel != null && dzmodel.ID > 0)
        {
            dddizhi.SelectedValue = dzmodelid.ToString();
            Receiver.Text = dzmodel.ReceivName;
            string[] provinces = dzmodel.Provinces.Split(' ');
            string citystr = "";
            if (provinces != null && provinces.Length > 1)
            {
                DropDownList1.SelectedValue = provinces[0];
                citystr = provinces[1] + "市";
            }
            Jiedao.Text = citystr + dzmodel.Street;
            Email.Text = dzmodel.Email;
            // Unlike Binddddizhi, Mobile is only filled when the phone is empty or a dash
            // placeholder, because of the else-if.
            if (!string.IsNullOrEmpty(dzmodel.phone) && dzmodel.phone.Trim() != "-" && dzmodel.phone.Trim() != "--")
            {
                Phone.Text = dzmodel.phone;
            }
            else if (!string.IsNullOrEmpty(dzmodel.MobileNum))
            {
                Mobile.Text = dzmodel.MobileNum;
            }
            ZipCode.Text = dzmodel.Zipcode;
        }
    }





    /// <summary>
    /// Business objects this page calls; each is created with the page instance, so one request's
    /// calls share the same instances.
    /// </summary>
    private B_User buser = new B_User();
    B_GroupBuyList bgl = new B_GroupBuyList();
    B_ZL_GroupBuy Groupbuy =new B_ZL_GroupBuy ();


    protected B_Product bll = new B_Product();
    protected B_CartPro Cll = new B_CartPro();
    protected B_Cart ACl = new B_Cart(); 
    protected B_OrderList OCl = new B_OrderList();
    protected B_CartPros pll = new B_CartPros();
    protected B_PayPlat Pll = new B_PayPlat();
    protected B_Delivier Dll = new B_Delivier();

    protected XmlDocument objXmlDoc = new XmlDocument();
    /// <summary>
    /// Filled from the XML file in Page_Load; its first table becomes infotable.
    /// </summary>
    protected DataSet fileset = new DataSet();
    protected string UserName = "";
    protected string filename;
    private B_Card bc = new B_Card();
    private B_CardType bcType = new B_CardType();
    private B_UserRecei buserrecei = new B_UserRecei();
    private B_OrderBaseField borderBaseField = new B_OrderBaseField();
    protected B_Sensitivity sll = new B_Sensitivity();
    /// <summary>
    /// Null until Page_Load reaches the successful group-buy branch, so every message lookup in
    /// Button1_Click depends on that branch having run.
    /// </summary>
    protected DataTable infotable;
}
