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
public class WebShop_UserCartOne : System.Web.UI.Page
{
    protected Label Label1;
    protected Repeater cartinfo;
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
    protected Label alljiage;
    protected Button Button1;
    protected HiddenField project;
    protected HiddenField jifen;
    protected HiddenField hfproclass;
    protected HtmlGenericControl Div1;
    protected HtmlGenericControl Label2;
    protected HtmlGenericControl Label3;
    protected Repeater Repeater1;
    protected HtmlForm form1;

    protected B_Product bll = new B_Product();
    protected B_User buser = new B_User();
    protected B_CartPro Cll = new B_CartPro();
    protected B_Cart ACl = new B_Cart();
    protected B_CartPros bpro = new B_CartPros();
    protected B_OrderList borderlist = new B_OrderList();
    protected XmlDocument objXmlDoc = new XmlDocument();
    protected DataSet fileset = new DataSet();
    protected B_OrderBaseField borderBaseField = new B_OrderBaseField();
    protected B_Sensitivity sll = new B_Sensitivity();
    protected B_InvtoType binvtype = new B_InvtoType();
    private B_PayPlat bp = new B_PayPlat();
    protected string filename;
    protected DataTable infotable;
    protected void Page_Load(object sender, EventArgs e)
    {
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
        int ProCount = DataConverter.CLng(Request.Form["Pronum"]);
        string bindList = Request.Form["prolist"] == null ? "" : Request.Form["prolist"];
        prolists.Value = bindList;
        int ProId = DataConverter.CLng(Request.Form["id"]);
        string message = Request.QueryString["message"];

        hfproclass.Value = Request.QueryString["Proclass"];

        int jiangfenjisuan = 0;



        string messager = "";
        string messager2 = "";
        //读取配置文件
        filename = Server.MapPath("/config/Cartinfo.xml");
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
        if (UserName == null)
        {
            UserName = message32;
        }

        if (!string.IsNullOrEmpty(message))
        {
            Label1.Text = HttpUtility.HtmlEncode(message);
        }
        
        #region 配送方式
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
        M_UserRecei mUserRecei = bur.GetSelect(UserReceiID);
        if (mUserRecei != null && mUserRecei.ID > 0)
        {
            txtHuoName.Text = mUserRecei.ReceivName;
            Receiver.Value = mUserRecei.ReceivName;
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
        if ((ProCount > 0) && (ProId > 0) && (bll.GetProductByUid(ProId).Rows.Count > 0))
        {
            M_Product proid1 = bll.GetproductByid(ProId);
            M_Cart macrt2 = new M_Cart();
            M_CartPro mpro = new M_CartPro();
            if (!IsPostBack)
            {
                hfproclass.Value = proid1.ProClass.ToString();
            }
            #region 绑定商品验证
            int bindProNum = proid1.Propeid;
            if (proid1.Priority == 1 && proid1.Propeid > 0)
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
            int CartUserID = 0;
            string CartUser = "";
            string CartCno = "";
            int CartUserIDm = 0;
            DateTime CartDate;
            double CartAll = 0;
            int CartPronum = 0;
            CartDate = System.DateTime.Now;

            int uid = 0;
            if (UserName != message32)
            {
                M_UserInfo muser = buser.GetUserByName(UserName);
                uid = muser.UserID;
            }                
            //判断当前是否有购物网车号
            if ((System.Web.HttpContext.Current.Request.Cookies["Shopby"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == null) || (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"] == ""))
            {

                string code = "";
                code = "CT" + System.Convert.ToString(System.DateTime.Now.Year) + System.Convert.ToString(System.DateTime.Now.Month) + System.Convert.ToString(System.DateTime.Now.Day) + System.Convert.ToString(System.DateTime.Now.Hour) + System.Convert.ToString(System.DateTime.Now.Minute) + System.Convert.ToString(System.DateTime.Now.Second) + System.Convert.ToString(System.DateTime.Now.Millisecond);
                string Eshopby = StringHelper.MD5A(code, 10, 6);
                string numRandom = System.DateTime.Now.ToString();
                string strTemp2 = StringHelper.MD5A(numRandom, 5, 10);
                string dl = StringHelper.MD5A(UserName, 5, 10);
                string CardNumber = Eshopby + "-" + strTemp2 + "-" + dl;
                System.Web.HttpContext.Current.Response.Cookies["Shopby"]["OrderNo"] = CardNumber;
                Request.Cookies.Set(Response.Cookies["Shopby"]);
            }
            string Cartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"];
            DataTable Cartnodt = ACl.FondCartno(Cartno);
            if (Cartnodt.Rows.Count < 1)
            {
                macrt2.ID = 0;
                macrt2.Username = UserName;
                macrt2.Cartid = Cartno;
                macrt2.userid =uid;
                macrt2.Addtime = System.DateTime.Now;
                macrt2.Getip = getIP();
                macrt2.AllMoney = 0;
                macrt2.Pronum = 0;
                ACl.Add(macrt2);

                DataTable miy = ACl.FondCartno(Cartno);
                if (miy != null && miy.Rows.Count > 0)
                {
                    CartUserID = DataConverter.CLng(miy.Rows[0]["id"].ToString());
                    CartUser = miy.Rows[0]["Username"].ToString();
                    CartCno = miy.Rows[0]["Cartid"].ToString();
                    CartUserIDm = DataConverter.CLng(miy.Rows[0]["Userid"].ToString());
                    CartDate = DataConverter.CDate(miy.Rows[0]["Addtime"].ToString());
                    CartAll = DataConverter.CDouble(miy.Rows[0]["AllMoney"].ToString());
                    CartPronum = DataConverter.CLng(miy.Rows[0]["Pronum"].ToString());
                }
            }
            else
            {
                if (Cartnodt != null && Cartnodt.Rows.Count > 0)
                {
                    CartUserID = DataConverter.CLng(Cartnodt.Rows[0]["id"].ToString());
                    CartUser = Cartnodt.Rows[0]["Username"].ToString();
                    CartCno = Cartnodt.Rows[0]["Cartid"].ToString();
                    CartUserIDm = DataConverter.CLng(Cartnodt.Rows[0]["Userid"].ToString());
                    CartDate = DataConverter.CDate(Cartnodt.Rows[0]["Addtime"].ToString());
                    CartAll = DataConverter.CDouble(Cartnodt.Rows[0]["AllMoney"].ToString());
                    CartPronum = DataConverter.CLng(Cartnodt.Rows[0]["Pronum"].ToString());
                }
            }
            //表单读取商品信息          
            double pricemoey = 0;   //批发折扣商品价格
            double allmoney = 0;    //折扣后的总价
            double Wholesalesinfo1 = 0;  //第一批发价
            double Wholesalesinfo2 = 0;  //第二批发价
            double Wholesalesinfo3 = 0;  //第三批发价
            int ProIDnum = ProCount;
            int shopprice = proid1.ID;
            double shopp = GetShiPrice(shopprice.ToString());
            if (proid1.ProClass == 3)
            {
                shopp = proid1.PointVal;
            }
        if (bindList == "")
        {
            if (proid1.Quota < ProCount)
            {
                if (proid1.Quota != -1)
                {
                    ProIDnum = proid1.Quota;
                    messager = message1 + ProIDnum + "! ";
                }
            }
            else if (proid1.DownQuota > ProCount && proid1.DownQuota != -1)
            {
                ProIDnum = proid1.DownQuota;
                messager = message2 + ProIDnum + "! ";
            }
            #region 系统批发
            int Wholesales = proid1.Wholesales;
            string Wholesalesinfo = proid1.Wholesalesinfo;
            string[] str = Wholesalesinfo.Split(',');
            string str1 = "", str2 = "", str3 = "";
            if (str != null && str.Length > 0)
            {
                str1 = str[0];
            }
            if (str != null && str.Length > 1)
            {
                str2 = str[1];
            }
            if (str != null && str.Length > 2)
            {
                str3 = str[2];
            }
            string[] info1 = str1.Split('|');
            string[] info2 = str2.Split('|');
            string[] info3 = str3.Split('|');
            if (info1 != null && info1.Length > 0)
            {
                Wholesalesinfo1 = DataConverter.CDouble(info1[0]);
            }
            if (info2 != null && info2.Length > 0)
            {
                Wholesalesinfo2 = DataConverter.CDouble(info2[0]);
            }
            if (info3 != null && info3.Length > 0)
            {
                Wholesalesinfo3 = DataConverter.CDouble(info3[0]);
            }
            //判断做批发促销规则
            if (Wholesales == 1)
            {
                if (ProIDnum < Wholesalesinfo3 || info3.Length < 2)//未设的批发档不会达到
                {
                    if (ProIDnum < Wholesalesinfo2 || info2.Length < 2)
                    {
                        if (ProIDnum < Wholesalesinfo1 || info1.Length < 2)
                        {
                            shopp = DataConverter.CDouble(shopp);
                        }
                        else
                        {
                            shopp = DataConverter.CDouble(info1[1]);
                        }
                    }
                    else
                    {
                        shopp = DataConverter.CDouble(info2[1]);
                    }
                }
                else
                {
                    shopp = DataConverter.CDouble(info3[1]);
                }
            }
            #endregion
        }
        else
        {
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
            shopp = shopp - (shopp * (proid1.Recommend / 100d));

            //数量计算
            pricemoey = shopp * ProIDnum;
            int sf = proid1.Rateset;
            double baoliu = proid1.Rate;
            switch (sf)
            {
                case 1:
                    //按比例减
                    allmoney = pricemoey - ((pricemoey) * (baoliu / 100));
                    break;
                case 2:
                    allmoney = pricemoey;
                    break;
                case 3:
                    //按比例加
                    allmoney = pricemoey + ((pricemoey) * (baoliu / 100));
                    break;
                case 4:
                    //用做积分
                    allmoney = pricemoey;
                    break;
            }

            mpro = Cll.GetSelect(proid1.ID, CartUserID);
            mpro.Addtime = System.DateTime.Now;
            mpro.CartID = CartUserID;
            mpro.ProID = proid1.ID;    //这里要注意的，前台修改要注意修改cartproid的值
            mpro.Shijia = shopp;
            mpro.Danwei = proid1.ProUnit;
            mpro.Proname = proid1.Proname;
            mpro.Username = UserName;
            mpro.Bindpro = bindList;
            mpro.Attribute = Request.Form["Attribute"];
            bool flag = false;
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
            int currStock = proid1.Stock;
            if (proid1.Sales == 1)
            {
                if ((proid1.Stock <= 1) && (currStock < 1))
                {
                    if (proid1.Allowed != 1)
                    {
                        messager2 = message4;
                    }
                    else if (proid1.Wholesaleone == 1 && ProIDnum >= 1 && bindList == "")
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else 
                        {
                            Cll.Add(mpro);
                        }
                      
                        bll.ProUpStock(proid1.ID, currStock);
                        macrt2.ID = CartUserID;
                        macrt2.Username = CartUser;
                        macrt2.Cartid = CartCno;
                        macrt2.userid =CartUserIDm;
                        macrt2.Addtime = CartDate;
                        macrt2.Getip = getIP();
                        macrt2.AllMoney = CartAll + allmoney;
                        macrt2.Pronum = CartPronum + ProIDnum;
                        ACl.Update(macrt2);
                        messager2 = message3 + messager + message5;

                    }
                    else if (proid1.Wholesales == 1 && ProIDnum >= Wholesalesinfo1)
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else
                        {
                            Cll.Add(mpro);
                        }
                        bll.ProUpStock(proid1.ID, currStock);
                        macrt2.ID = CartUserID;
                        macrt2.Username = CartUser;
                        macrt2.Cartid = CartCno;
                        macrt2.userid =CartUserIDm;
                        macrt2.Addtime = CartDate;
                        macrt2.Getip = getIP();
                        macrt2.AllMoney = CartAll + allmoney;
                        macrt2.Pronum = CartPronum + ProIDnum;
                        ACl.Update(macrt2);
                        messager2 = message3 + messager + message6;
                    }
                    else
                    {
                        messager2 = message7;
                    }
                }
                else
                {
                    if (proid1.Wholesaleone == 1 && ProIDnum >= 1)
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else
                        {
                            addPromotionShop(Cll.GetInsert(mpro));
                        }
                        
                        bll.ProUpStock(proid1.ID, currStock);
                        macrt2.ID = CartUserID;
                        macrt2.Username = CartUser;
                        macrt2.Cartid = CartCno;
                        macrt2.userid =CartUserIDm;
                        macrt2.Addtime = CartDate;
                        macrt2.Getip = getIP();
                        macrt2.AllMoney = CartAll + allmoney;
                        macrt2.Pronum = CartPronum + ProIDnum;
                        ACl.Update(macrt2);
                        messager2 = message3 + messager + message5;
                    }
                    else if (proid1.Wholesales == 1 && ProIDnum >= Wholesalesinfo1)
                    {

                        if (flag)
                        {
                            Cll.Update(mpro);
                        }
                        else
                        {
                            Cll.Add(mpro);
                        }
                        bll.ProUpStock(proid1.ID, currStock);
                        macrt2.ID = CartUserID;
                        macrt2.Username = CartUser;
                        macrt2.Cartid = CartCno;
                        macrt2.userid =CartUserIDm;
                        macrt2.Addtime = CartDate;
                        macrt2.Getip = getIP();
                        macrt2.AllMoney = CartAll + allmoney;
                        macrt2.Pronum = CartPronum + ProIDnum;
                        ACl.Update(macrt2);
                        messager2 = message3 + messager + message9;
                    }
                    else
                    {
                        messager2 = message3 + message10;
                    }
                }
            }
            else
            {
                messager2 = message11;
            }
            Response.Redirect("UserCartOne.aspx?message=" + messager2 + "&Proclass=" + hfproclass.Value);
        }
        
        #endregion


        #region 购物网车号不为空显示出来
        if ((System.Web.HttpContext.Current.Request.Cookies["Shopby"] != null) && (System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString() != ""))
        {
            int CurrentPage = 0;
            int myCurrentPage;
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

            string a_Cartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString();
            DataTable cart = ACl.FondCartno(a_Cartno);
            if (cart.Rows.Count > 0)
            {
                int Cartid = DataConverter.CLng(cart.Rows[0]["id"]);
                DataTable cartdt = bpro.GetCartProCartID(Cartid);
                System.Web.UI.WebControls.PagedDataSource objPage1 = new System.Web.UI.WebControls.PagedDataSource();
                objPage1.DataSource = cartdt.DefaultView;
                objPage1.AllowPaging = true;
                objPage1.PageSize = 10;
                objPage1.CurrentPageIndex = (CurrentPage - 1);
                this.cartinfo.DataSource = objPage1;
                this.cartinfo.DataBind();
                this.Allnum.Text = cartdt.DefaultView.Count.ToString();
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
                if (ForwardPage <= 0)
                {
                    ForwardPage = 0;
                    Nextpage.Enabled = false;
                }
                else
                {
                    Nextpage.Enabled = true;
                }
                Toppage.Text = "<a href=?Currentpage=0>" + message13 + "</a>";
                Nextpage.Text = "<a href=?Currentpage=" + ForwardPage + ">" + message14 + "</a>";
                Downpage.Text = "<a href=?Currentpage=" + NextPage + ">" + message15 + "</a>";
                Endpage.Text = "<a href=?Currentpage=" + LastPage + ">" + message16 + "</a>";
                Nowpage.Text = CurrentPage.ToString();
                PageSize.Text = PageCount.ToString();
                pagess.Text = objPage1.PageSize.ToString();
                if (!this.IsPostBack)
                {
                    for (int i = 1; i <= PageCount; i++)
                    {
                        DropDownList1.Items.Add(i.ToString());
                    }
                }
                int pl = cartdt.Rows.Count;
                double pjia = 0;
                for (int i = 0; i < pl; i++)
                {
                    pjia += Convert.ToDouble(cartdt.Rows[i]["AllMoney"]);
                }
                pjia = Math.Round(pjia, 2);
                string pjiage = pjia.ToString();
                if (pjiage.IndexOf(".") == -1)
                {
                    pjiage += ".00";
                }
                alljiage.Text = pjiage;


                #region 活动优惠
                string xhms = "";
                string zkhd = "";
                string prolist = "";
                string proids = "";
                for (int i = 0; i < cartdt.Rows.Count; i++)
                {

                    int proid = DataConverter.CLng(cartdt.Rows[i]["ProID"].ToString());
                    M_Product mpro = bll.GetproductByid(proid);
                    int ProjectType = mpro.ProjectType;
                    switch (ProjectType)
                    {
                        case 2:
                            xhms = xhms+"<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + mpro.ProjectPronum + " 件" + mpro.Proname + " 可以送一件" + mpro.Proname + "</font></ul>";
                            break;
                        case 3:
                            xhms = xhms + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + mpro.ProjectPronum + " 件" + mpro.Proname + " 可以送一件" + mpro.PesentNames + "</font></ul>";
                            break;
                        case 4:
                            xhms = xhms + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + mpro.ProjectPronum + " 件同样商品:" + mpro.Proname + "</font></ul>";
                            break;
                        case 5:
                            xhms = xhms + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + mpro.ProjectPronum + " 件" + mpro.PesentNames + "</font></ul>";
                            break;
                        case 6:
                            xhms = xhms + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　加 " + mpro.ProjectMoney + " 元钱 送一件" + mpro.PesentNames + "</font></ul>";
                            break;
                        case 7:
                            xhms =xhms+ "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　满 " + mpro.ProjectMoney + " 元钱 送一件" + mpro.PesentNames + "</font></ul>";
                            break;
                        default:
                            break;
                    }
                    if (mpro.IntegralNum > 0 && mpro.IntegralNum <= DataConverter.CLng(cartdt.Rows[i]["Pronum"].ToString()))
                    {
                        xhms = xhms + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　购买" + mpro.IntegralNum + "件 " + mpro.Proname + " 可以得到 " + mpro.Integral + " 积分</font></ul>";
                        jiangfenjisuan = jiangfenjisuan + (DataConverter.CLng(cartdt.Rows[i]["Pronum"]) / mpro.IntegralNum) * mpro.Integral;

                    }
                    B_Promotions bll4 = new B_Promotions();
                    string[] pdrcdrandom2 = mpro.Preset.Split(new string[] { "," }, StringSplitOptions.None);
                    string promotionword = "";
                    for (int k = 0; k < pdrcdrandom2.Length; k++)
                    {

                        string ini = "," + proids + ",";
                        if (ini.IndexOf("," + pdrcdrandom2[k] + ",") == -1)
                        {
                            proids = proids + pdrcdrandom2[k] + ",";
                        }
                        else
                        {
                            continue;
                        }
                        M_Promotions MPromotions2 = bll4.GetPromotionsByid(DataConverter.CLng(pdrcdrandom2[k]));
                        double Promopricetop = MPromotions2.Pricetop;  //读取区间下限
                        double Promoprlow = MPromotions2.Priceend;  //读取区间上限
                        int GetPresent = MPromotions2.GetPresent;  //读取是否换购
                        double Presentmoney = MPromotions2.Presentmoney;   //读取赠金额
                        int integral = MPromotions2.IntegralTure;     //读取是否积分
                        int integrals = MPromotions2.Integral;       //读取积分值
                        string Promoprofit = MPromotions2.PromoProlist;  //读取礼品
                        DateTime Promostart = MPromotions2.Promostart;   //读取开始时间
                        DateTime Promoend = MPromotions2.Promoend;    //读取结束时间
                        if (System.DateTime.Now > Promostart && System.DateTime.Now < Promoend)
                        {
                            if (pjia > Promopricetop && pjia < Promoprlow)
                            {
                                if (!string.IsNullOrEmpty(Promoprofit))
                                {
                                    promotionword = "可以获得下礼品中任一款";
                                    if (!string.IsNullOrEmpty(Promoprofit))
                                    {
                                        if (Promoprofit.IndexOf(",") > -1)
                                        {
                                            string[] clope1 = Promoprofit.Split(new string[] { "," }, StringSplitOptions.None);
                                            for (int p = 0; p < clope1.Length; p++)
                                            {
                                                string ipro1 = "," + prolist + ",";
                                                if (ipro1.IndexOf("," + clope1[p] + ",") == -1)
                                                {
                                                    prolist = prolist + clope1[p] + ",";
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            string ipro1 = "," + prolist + ",";
                                            if (ipro1.IndexOf("," + Promoprofit + ",") == -1)
                                            {
                                                prolist = prolist + Promoprofit + ",";
                                            }
                                        }
                                    }
                                }
                                if (Presentmoney > 0 && GetPresent == 1)
                                {
                                    promotionword = "可以" + string.Format("{0:C}", Presentmoney) + "元超值换购以下礼品中任一款";
                                }
                                if (integral == 1)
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
                                    zkhd = zkhd + "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　" + (Promopricetop) + "≤订单总价格＜" + (Promoprlow) + " 可享受 [" + MPromotions2.Promoname + "]: " + promotionword + "</font></ul>";
                                }
                            }
                        }
                    }

                }
        
                project.Value = proids;

                jifen.Value = jiangfenjisuan.ToString();
                if (cartdt != null && cartdt.Rows.Count > 0)
                {
                    hfproclass.Value = cartdt.Rows[0]["proclass"].ToString();
                }
                prolist = prolist.TrimStart(',').TrimEnd(',');
                if (!string.IsNullOrEmpty(prolist))
                {
                    DataTable prodt = bll.Souchprolist(prolist);
                    Repeater1.DataSource = prodt.DefaultView;
                    Repeater1.DataBind();
                }
                Label2.InnerHtml = xhms + zkhd;
                #endregion
            }
        }



        #endregion
        string opype = Request.QueryString["menu"];
        int cid = DataConverter.CLng(Request.QueryString["cid"]);
        switch (opype)
        {
            case "del":
                M_CartPro mprodel = Cll.GetCartProByid(cid);
                int mprodelCartid = mprodel.CartID;
                int mprodelpronum = mprodel.Pronum;
                M_Cart mcartnumdel = ACl.GetCartByid(mprodelCartid);
                if (Request.Cookies["Shopby"] == null || mcartnumdel.Cartid != Request.Cookies["Shopby"]["OrderNo"]) { break; }//只删除本购物车的商品
                int mcartpronum = mcartnumdel.Pronum;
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
                Cll.DeleteByID(cid);
                messager = message17 + cid + message19;
                Response.Redirect("UserCartOne.aspx?message=" + messager + "&Proclass=" + hfproclass.Value);
                break;
            case "editok":
                messager = message18 + cid + message19;
                Response.Redirect("UserCartOne.aspx?message=" + messager + "&Proclass=" + hfproclass.Value);
                break;
        }


        ModelHtml.Text = borderBaseField.GetHtmlOrder(0).Replace("<tr class=\"tdbg\">\r\n<td align=\"right\" class=\"tdbgleft\">", "<ul><li style='width:150px;text-align:right;'><b>").Replace("<td>","<li style='width:75%'>").Replace("</td>\r\n</tr>\r\n","</li></ul>").Replace("</td>","：</b></li>");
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
        int a_proid = DataConverter.CLng(proid);
        M_Product deproid2 = bll.GetproductByid(a_proid);
        string a_imgn = "";
        string a_img = deproid2.Thumbnails;
        string a_imgurl = EvreTix.Components.SiteConfig.SiteInfo.SiteUrl;
        if (a_imgurl.Substring(a_imgurl.Length-1) == "/")
        {
            a_imgurl =a_imgurl.Substring(0, a_imgurl.Length - 1);
        }
        if (a_imgurl.LastIndexOf('\\') > -1)
        {
            a_imgurl = a_imgurl.Substring(0, a_imgurl.Length - 1);
        }
        a_imgurl =a_imgurl + "/Shop.aspx?ItemID=" + proid;
        if (!string.IsNullOrEmpty(a_img))
        {
            a_img = a_img.ToLower();
        }
        
        if (!string.IsNullOrEmpty(a_img))
        {
            if (a_img.IndexOf(".gif") > -1 || a_img.IndexOf(".jpg") > -1 || a_img.IndexOf(".png") > -1)
            {
                a_imgn = "<a href='" + a_imgurl + "'  target='_blank'><img src=../../" + a_img + " width=60 height=45></a>";
            }
            else
            {
                a_imgn = "<a href='" + a_imgurl + "'  target='_blank'><img src=../../UploadFiles/nopic.gif width=60 height=45></a>";
            }
        }
        else
        {
            a_imgn = "<a href='" + a_imgurl + "'  target='_blank'><img src=../../UploadFiles/nopic.gif width=60 height=45></a>";
        }

        return a_imgn;
    }
    public string GetProtype(string id)
    {
        int a_id = DataConverter.CLng(id);
        EvreTix.Model.M_Product mproid = bll.GetproductByid(a_id);
        if (mproid.Priority == 1 && mproid.Propeid > 0)
        {
            return "<font color=green>[绑]</font>";
        }
        
        return "";
    }
    public string Getprojectjia(string proid)
    {
        B_Promotions smp = new B_Promotions();
        string cl = project.Value;
        cl = cl.TrimEnd(',');
        cl = cl.TrimStart(',');
        string priceSelect = "";
        if (!string.IsNullOrEmpty(cl))
        {
            priceSelect = "<select name=\"projiectjiage" + proid + "\">";
            if (cl.IndexOf(",") > -1)
            {
                string[] cl1 = cl.Split(new string[] { "," }, StringSplitOptions.None);
                for (int i = 0; i < cl1.Length; i++)
                {
                    M_Promotions mprom = smp.GetPromotionsByid(DataConverter.CLng(cl1[i]));
                    string ip = "," + mprom.PromoProlist + ",";
                    if (ip.IndexOf("," + proid + ",") > -1)
                    {
                        priceSelect = priceSelect + "<option value=" + mprom.Presentmoney + ">" + string.Format("{0:C}", mprom.Presentmoney) + "</option>";
                    }

                }

            }
            else
            {
                M_Promotions mprom = smp.GetPromotionsByid(DataConverter.CLng(cl));
                string ip = "," + mprom.PromoProlist + ",";
                if (ip.IndexOf("," + proid + ",") > -1)
                {
                    priceSelect = priceSelect + "<option value=" + mprom.Presentmoney + ">" + string.Format("{0:C}", mprom.Presentmoney) + "</option>";
                }

            }
            priceSelect = priceSelect + "</select>";
        }
        return priceSelect;
    }
    public string getProUnit(string proid)
    {
        int a_proid = DataConverter.CLng(proid);
        M_Product deproid2 = bll.GetproductByid(a_proid);
        return deproid2.ProUnit;
    }
    public string getjiage(string proclass, string type, string proid)
    {
        int a_proid = DataConverter.CLng(proid);
        M_Product deproid = bll.GetproductByid(a_proid);
        string jiage = "";

        if (type == "1")
        {
            double jiage2 = Math.Round(deproid.ShiPrice, 2);
            jiage = jiage2.ToString();
        }
        else if (type == "2")
        {
            double jiage2 = Math.Round(GetShiPrice(deproid.ID.ToString()), 2);
            jiage = jiage2.ToString();
        }
        if (jiage.IndexOf(".") == -1)
        {
            jiage += ".00";
        }
        if (proclass == "3")
        {
            jiage = deproid.PointVal.ToString();
        }
        return jiage;
    }
    public string formatnewstype(string proid)
    {
        int a_proid = DataConverter.CLng(proid);
        M_Product deproid = bll.GetproductByid(a_proid);
        int newstype = deproid.ProClass;
        //判断商品类型,即普通还是推荐商品
        string strclass = "";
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
        M_Product mproid = bll.GetproductByid(mcartpro.ProID);
        B_Scheme b_Scheme = new B_Scheme();
        B_SchemeInfo b_Schemeinfo = new B_SchemeInfo();
        DataTable dt = new DataTable();
        int siagio = 0;
        DataTable dtscheme = b_Scheme.GetID(mproid.ID.ToString());
        if (dtscheme.Rows.Count > 0)
        {
            dt = b_Schemeinfo.SelectAgioList(dtscheme.Rows[0]["ID"].ToString(), mcartpro.Pronum);
        }
        else
        {
            dtscheme = b_Scheme.GetID(mproid.ModelID.ToString());
            if (dtscheme.Rows.Count > 0)
            {
                dt = b_Schemeinfo.SelectAgioList(dtscheme.Rows[0]["ID"].ToString(), mcartpro.Pronum);
            }
        }
        if (dt.Rows.Count > 0)
        {
            siagio = DataConverter.CLng(dt.Rows[0]["SIAgio"].ToString());
        }
        return (siagio / 10d).ToString();
    }
    /// <summary>
    /// 读取购物车里价格
    /// </summary>
    public string getprojia(string cid)
    {
        int a_cid = DataConverter.CLng(cid);
        string mjiage = "";
        M_CartPro mprojiage = Cll.GetCartProByid(a_cid);
        M_Product mprojiage2 = bll.GetproductByid(mprojiage.ProID);
        double xj = DataConverter.CDouble(mprojiage2.Rate);
        if (mprojiage2.Rateset != 3) xj = mprojiage2.Rateset == 1 ? -xj : 0;//同加入购物车:1减去税率,3加上税率,其余不计
        double cessa = 0.01;
        double jage = Math.Round(mprojiage.Shijia * mprojiage.Pronum + (((mprojiage.Shijia * mprojiage.Pronum) * xj) * cessa), 2);
        if (mprojiage2.ProClass == 3)        //说明为积分模式
        {
            jage = (mprojiage.Shijia * mprojiage.Pronum);
        }
        double taocan = double.Parse(getproscheme(cid));
        if (taocan > 0)
        {
            jage = jage * taocan * 0.1;
        }
        mjiage = jage.ToString();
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
        double jia = DataConverter.CDouble(jiage);
        double jiage2 = Math.Round(jia, 2);
        string shang = jiage2.ToString();
        if (shang.IndexOf(".") == -1)
        {
            shang += ".00";
        }
        return shang;
    }
    /// <summary>
    /// 显示购物车绑定商品
    /// </summary>
    public void cartinfo_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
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
    protected void Button1_Click(object sender, EventArgs e)
    {
        #region 我的金币购买

        if (DataConverter.CLng(hfproclass.Value) == 3)
        {
            ExpOrderMan exoman = new ExpOrderMan();
            Dictionary<string, int> allpoint = exoman.GetUserPoint();
            if (allpoint != null)
            {
                int allp = allpoint["userpoint"] + allpoint["blogpoint"] + allpoint["dizpoint"];
                if (DataConverter.CDouble(alljiage.Text) > (allp))
                {
                    ClientScript.RegisterClientScriptBlock(this.GetType(), "scri", "<script>alert('对不起,您积分不够,赶快去充值吧！');</script>");
                    return;
                }
                else
                {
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
                                string sta = yhqtext.Text.Trim();
                                string password = yhqpwd.Text.Trim();
                                B_Arrive Bll = new B_Arrive();
                                M_UserInfo Model = buser.GetLogin();
                                decimal AT = Bll.GetArriveByuaa(Model.UserID, sta, password);
                                if (AT == 0)
                                {
                                    Response.Write("<script>alert('优惠券编号或密码错误！')</script>");
                                    yhqtext.Text = null;
                                    yhqpwd.Text = null;
                                }
                                else
                                    if (Convert.ToDecimal(alljiage.Text) >= AT)
                                    {
                                        decimal ted = Convert.ToDecimal(alljiage.Text) - AT;
                                        string sdfds = "优惠券使用成功！您的优惠券面值为：" + AT + "。商品原价为：" + alljiage.Text + "。现价为：" + ted;
                                        Response.Write("<script>alert('" + sdfds + "'); location=' /User/Shopfee/UserOrderinfo.aspx?ProClass=';</script>");
                                        Bll.UpdateState(sta);
                                        Bll.UpdateUseTime(sta);
                                        ACl.Update("AllMoney=@AllMoney", "Cartid=@Cartid", new SqlParameter[] { new SqlParameter("@AllMoney", ted), new SqlParameter("@Cartid", Request.Cookies["Shopby"]["OrderNo"]) });   //优惠后的价格存为购物车总价,订单页按它下单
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
        string UserName = buser.GetLogin().UserName;
        //必填的订单扩展字段在写入任何数据之前检查
        DataTable dt22 = borderBaseField.Select_Type(0);
        foreach (DataRow dr in dt22.Rows)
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
        double giftjia = DataConverter.CDouble(Request.Form["projectjiage"]);
        if (id > 0 && Getprojectjia(id.ToString()).IndexOf("<option value=" + giftjia + ">") > -1)   //换购价须为页面为该礼品所列的价格
        {
            string Cartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"].ToString();
            M_Product Pro = bll.GetproductByid(id);
            M_CartPro cpromode = new M_CartPro();
            cpromode.Addtime = System.DateTime.Now;
            cpromode.CartID = DataConverter.CLng(ACl.FondCartno(Cartno).Rows[0]["ID"]);
            cpromode.ProID = id;
            cpromode.Pronum = 1;
            cpromode.Shijia = giftjia;
            cpromode.Danwei = Pro.ProUnit;
            cpromode.Proname = Pro.Proname;
            cpromode.AllMoney = giftjia;
            cpromode.Username = UserName;
            cpromode.Attribute = Request.Form["Attribute"];
            cpromode.Bindpro = "";
            Cll.Add(cpromode);
        }



        //提交表单前判断
        int snum = 0;
        string SoldOutinfo = "";  //下架商品列表
        int userid = 0;
        if (buser.GetLogin().UserName != null)
        {
            M_UserInfo mui = buser.GetUserByName(buser.GetLogin().UserName);
            userid = mui.UserID;
        }
        else
        {
            UserName = "";
        }




        string ssscartno = System.Web.HttpContext.Current.Request.Cookies["Shopby"]["OrderNo"];
        DataTable ssscart = ACl.FondCartno(ssscartno);
        if (ssscart.Rows.Count > 0)
        {
            int ssCartid = DataConverter.CLng(ssscart.Rows[0]["id"]);
            DataTable ssdt = Cll.GetCartProCartID(ssCartid);
            for (int a = 0; a < ssdt.Rows.Count; a++)
            {

                int Pronum1 = DataConverter.CLng(ssdt.Rows[a]["Pronum"]);
                int procartid = DataConverter.CLng(ssdt.Rows[a]["ProID"]);
                M_Product deproid4 = bll.GetproductByid(procartid);
                int soldout = deproid4.Allowed;

                if (deproid4.JisuanFs == 1 && soldout == 0)
                {
                    int shengyu2 = deproid4.Stock - Pronum1;
                    if (shengyu2 < 0)
                    {
                        snum++;
                        SoldOutinfo += ssdt.Rows[a]["Proname"] + "、";
                    }
                }
            }
            if (snum == 0)      //判断是否有下架产品
            {
                //写入订单
                int CartUserID = DataConverter.CLng(ssscart.Rows[0]["id"].ToString());
                double CartAll = DataConverter.CDouble(ssscart.Rows[0]["AllMoney"].ToString());
                string OrderCode = B_OrderList.CreateOrderNo(M_OrderList.OrderEnum.OrderList);     //创建唯一订单号


                //表单读取       
                M_OrderList mOrderList = new M_OrderList();

                mOrderList.id = 0;
                mOrderList.Receiver = DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                mOrderList.Jiedao = DataSecurity.FilterBadChar(Jiedao.Value);
                mOrderList.Email = DataSecurity.FilterBadChar(Email.Value);
                string PayPlatID = Request.Form["PayPlatID"];
                M_PayPlat PayPlatModel = bp.GetPayPlatByid(Convert.ToInt32(PayPlatID));
                double PayPlatRate = PayPlatModel.Rate;

                mOrderList.Payment = DataConverter.CLng(PayPlatID);
                mOrderList.Invoice = DataSecurity.FilterBadChar(txtInvinfo.Text + ddInv.Text);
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
                if (DataConverter.CLng(hfproclass.Value) == 3)    //判断是否为积分商品
                {
                    mOrderList.Ordertype = 4;
                }
                mOrderList.AddTime = System.DateTime.Now;
                mOrderList.AddUser = UserName;
                mOrderList.Userid = userid;
                mOrderList.Integral = DataConverter.CLng(jifen.Value);
                mOrderList.Freight_remark = " ";
                mOrderList.Balance_remark = "";  //结算人

                int Integralsum = 0;
                //主订单
                if (borderlist.Add(mOrderList))
                {

                    #region 回调增加订单ID号
                    DataTable dtOrder = borderlist.GetOrderbyOrderNo(OrderCode);
                    if (dtOrder.Rows.Count > 0)
                    {
                        int OrderID = DataConverter.CLng(dtOrder.Rows[0]["id"]);
                        //循环把订单中的产品加到产品表
                        int Cartsid = DataConverter.CLng(ssscart.Rows[0]["id"]);
                        DataTable Cartpro = Cll.GetCartProCartID(Cartsid);
                        for (int i = 1; i <= Cartpro.Rows.Count; i++)
                        {
                            int Nmun = DataConverter.CLng(Cartpro.Rows[i-1]["Pronum"].ToString());
                            int proid2 = DataConverter.CLng(Cartpro.Rows[i-1]["ProID"].ToString());
                            M_Product dtpro2 = bll.GetproductByid(proid2);
                            Integralsum = Integralsum + dtpro2.Integral; //获取积分值总和
                            //如果计算方式为下单减库存（JisuanFs为1），则减去库存
                            if (dtpro2.JisuanFs == 1)
                            {
                                int jsnum = dtpro2.Stock - Nmun;
                                bll.ProUpStock(proid2, jsnum);  //减去库存表

                            }
                        }

                        OrderID = DataConverter.CLng(dtOrder.Rows[0]["id"]);
                        Cll.UpCartProorcode(OrderID, CartUserID);
                        ACl.DeleteByID(CartUserID);

                        //读取订单扩展字段并写入(必填项已在生成订单前检查)
                        DataTable dtfile = new DataTable();
                        dtfile.Columns.Add(new DataColumn("FieldName", typeof(string)));
                        dtfile.Columns.Add(new DataColumn("FieldType", typeof(string)));
                        dtfile.Columns.Add(new DataColumn("FieldValue", typeof(string)));
                        if (dt22 != null && dt22.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt22.Rows)
                            {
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
                        Label1.Text = infotable.Rows[0]["message22"].ToString() + OrderCode + "!";
                        #endregion

                        Session["city"] = Request.Form["DropDownList1"].ToString();

                        Response.Write("<script language=javascript>location.href='OrderOver.aspx?OrderCode=" + OrderCode + "&city=" + Request.Form["DropDownList1"].ToString() + "';</script>");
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
                //剩下下架信息
                Label1.Text = infotable.Rows[0]["message25"].ToString() + SoldOutinfo + infotable.Rows[0]["message26"].ToString();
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
    //读一个产品编号
    protected string getprono(string poid)
    {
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
        if (id <= 0)
        {
            return;
        }
        Security se = new Security();
        string sus = Request["sus"];
        string returnUrl = Request["refurl"];
        if (sus != null && sus.Trim() != "")
        {
            sus = se.DecryptQueryString(sus);
            returnUrl = se.DecryptQueryString(Request["refurl"] == null ? "" : Request["refurl"]);
            if (DataConverter.CLng(sus) <= 0)
            {
                return;
            }
            B_ArticlePromotion artPromotion = new B_ArticlePromotion();
            M_ArticlePromotion artPromotionM = new M_ArticlePromotion();
            
            //添加时 查询是否自己的上级是否已经推广 
            M_UserInfo PMUser = new B_User().GetUserByUserID(DataConverter.CLng(sus));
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
        int proid = DataConverter.CLng(poid);
        return bll.GetproductByid(proid).Proinfo;
    }
    private double GetShiPrice(string pid)
    {
        EvreTix.Model.M_Product mproduct = bll.GetproductByid(DataConverter.CLng(pid));
        double sprice = 0;
        if (mproduct != null && mproduct.ID > 0)
        {
            //读取促销日期
            string[] festArray = mproduct.FestPeriod.Split('|');
            sprice = mproduct.LinPrice;
            if (festArray != null && festArray.Length > 1)
            {
                //判断读取的开始到结束日期是否与当前日期相等是则执行 显示促销明细价格
                if (DataConverter.CDate(festArray[0]) <= DateTime.Now && DataConverter.CDate(festArray[1]) >= DateTime.Now && mproduct.FestlPrice > 0)
                {
                    sprice = mproduct.FestlPrice;
                }
                else
                {
                    //判断预约周期验证
                    if (DateTime.Now.AddDays(mproduct.bookDay) >= DataConverter.CDate(festArray[0]))
                    {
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
                            sprice = DataConverter.CDouble(mproduct.UserPrice);
                        }
                        else
                        {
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
                        sprice = mproduct.LinPrice;
                    }
                }
            }
            else
            {
                sprice = mproduct.LinPrice;
            }
        }
        return sprice;
    }
}
