/*
 * Runs a points-shop cart page in several stages. Page_Load reads message texts from a config XML
 * and fills the delivery, payment and receiver fields. When a product id and quantity are posted,
 * it checks bound products, prices the line and merges it into the cart row named by the
 * PointShopby cookie, then redirects back. It also pages the cart lines, totals them, builds offer
 * text, and handles the del and editok commands. Button1_Click checks points, adds an exchange
 * gift, checks stock, writes the order and clears the cart, using infotable and the hidden fields
 * Page_Load filled earlier in the same request.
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
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using EvreTix.Components;
using EvreTix.Common;
using EvreTix.BLL;
using EvreTix.Model;

public partial class PointCartinfo : System.Web.UI.Page
{

    protected B_Product bll = new B_Product();
    protected B_User buser = new B_User();
    protected B_CartPro Cll = new B_CartPro();
    protected B_Cart ACl = new B_Cart();
    protected EvreTix.BLL.B_CartPros bpro = new EvreTix.BLL.B_CartPros();
    protected EvreTix.BLL.B_OrderList borderlist = new EvreTix.BLL.B_OrderList();
    /// <summary>
    /// Nothing in this class reads or writes this document.
    /// </summary>
    protected XmlDocument objXmlDoc = new XmlDocument();
    /// <summary>
    /// Page_Load fills this from the cart config XML; its first table supplies every message text
    /// the page shows.
    /// </summary>
    protected DataSet fileset = new DataSet();
    protected EvreTix.BLL.B_OrderBaseField borderBaseField = new EvreTix.BLL.B_OrderBaseField();
    protected EvreTix.BLL.B_Sensitivity sll = new EvreTix.BLL.B_Sensitivity();
    protected EvreTix.BLL.B_InvtoType binvtype = new EvreTix.BLL.B_InvtoType();
    protected string filename;
    /// <summary>
    /// Row 0 of the config table, with one column per message text. formatnewstype and
    /// Button1_Click read it too, so they only work after Page_Load has run in the same request.
    /// </summary>
    protected DataTable infotable;
    /// <summary>
    /// Runs in a fixed order: it loads the message texts, binds the lists and fills the receiver
    /// fields, then adds the posted product and redirects. When nothing is posted it shows the
    /// cart, applies any del or editok command, and reshapes the extra order fields.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Null for a visitor who is not logged in. It is replaced further down by the guest name
        // from the config, and that name is compared again when the cart's user id is chosen.
        string username = buser.GetLogin().UserName;

        //获取商品相关信息
        int Pronum = DataConverter.CLng(Request.Form["Pronum"]);
        string prolist = Request.Form["prolist"] == null ? "" : Request.Form["prolist"];

        // Echoes the posted comma-separated list of bound product ids into a hidden field before
        // the bind check can clear the local copy.
        prolists.Value = prolist;
        int pid = DataConverter.CLng(Request.Form["id"]);
        // Carries the result text that the add, del and editok branches put on the query string
        // when they redirect back here.
        string message = Request.QueryString["message"];
        hfproclass.Value = Request.QueryString["Proclass"];
        int integral = 0;
        string inf = ""; //取得提示信息
        string ErrMsg = ""; //取得错误信息
        // The config file must exist at this site-root path, or ReadXml throws and the page fails
        // before anything is bound.
        filename = Server.MapPath("/config/Cartinfo.xml");
        fileset.ReadXml(filename);
        // DefaultView.Table is the same table as Tables[0], so every message below comes from its
        // first row.
        infotable = fileset.Tables[0].DefaultView.Table;


        //取提示信息
        string msg1 = infotable.Rows[0]["message1"].ToString();
        string msg2 = infotable.Rows[0]["message2"].ToString();
        string msg3 = infotable.Rows[0]["message3"].ToString();
        string msg4 = infotable.Rows[0]["message4"].ToString();
        string msg5 = infotable.Rows[0]["message5"].ToString();
        string msg6 = infotable.Rows[0]["message6"].ToString();
        string msg7 = infotable.Rows[0]["message7"].ToString();
        string msg8 = infotable.Rows[0]["message8"].ToString();
        string msg9 = infotable.Rows[0]["message9"].ToString();
        string msg10 = infotable.Rows[0]["message10"].ToString();
        string msg11 = infotable.Rows[0]["message11"].ToString();
        string msg12 = infotable.Rows[0]["message12"].ToString();
        string msg13 = infotable.Rows[0]["message13"].ToString();
        string msg14 = infotable.Rows[0]["message14"].ToString();
        string msg15 = infotable.Rows[0]["message15"].ToString();
        string msg16 = infotable.Rows[0]["message16"].ToString();
        string msg17 = infotable.Rows[0]["message17"].ToString();
        string msg18 = infotable.Rows[0]["message18"].ToString();
        string msg19 = infotable.Rows[0]["message19"].ToString();
        string msg20 = infotable.Rows[0]["message20"].ToString();
        string msg21 = infotable.Rows[0]["message21"].ToString();

        string msg30 = infotable.Rows[0]["message30"].ToString();
        string msg31 = infotable.Rows[0]["message31"].ToString();
        // The column message32 holds the name shown for visitors who are not logged in, and it
        // doubles as the cart username for them.
        string guestName = infotable.Rows[0]["message32"].ToString();

        //取用户名的值
        if (username == null)
        {
            username = guestName;

        }
        //取系统信息
        if (!string.IsNullOrEmpty(message))
        {
            // The message arrives on the query string, so it is HTML-encoded before it reaches the
            // label.
            Label1.Text = Server.HtmlEncode(message);
        }

        // The delivery and payment repeaters are rebound on every request, postbacks included.
        EvreTix.BLL.B_Delivier bdelivier = new EvreTix.BLL.B_Delivier();
        DataTable dtDelivier = bdelivier.GetDelivierAll();
        Repeater2.DataSource = dtDelivier;
        Repeater2.DataBind();

        EvreTix.BLL.B_PayPlat bpayplat = new EvreTix.BLL.B_PayPlat();
        DataTable dtPayplat = bpayplat.GetPayPlatAll();
        Repeater3.DataSource = dtPayplat;
        Repeater3.DataBind();

        M_UserInfo mif = buser.GetLogin();
        liUserExp.Text = mif.UserExp.ToString();
        txtHuoName.Text = mif.UserName;
        B_UserRecei userrecebll = new B_UserRecei();
        // Only the first receiver record returned for the user is used; uid stays 0 when there is
        // none.
        DataTable dtUserrece = userrecebll.Select_userID(mif.UserID, -1);
        int uid = 0;
        if (dtUserrece != null && dtUserrece.Rows.Count > 0)
        {
            uid = DataConverter.CLng(dtUserrece.Rows[0]["id"].ToString());
        }
        // GetSelect is called even when uid is 0, so the ID > 0 check below decides whether a
        // saved address exists.
        M_UserRecei mrecei = userrecebll.GetSelect(uid);
        if (mrecei != null && mrecei.ID > 0)
        {
            txtHuoName.Text = mrecei.ReceivName;
            Receiver.Value = mrecei.ReceivName;
            // Provinces holds a province and a city separated by a space. For "A B" the street
            // line becomes "A省B市" followed by the street; with fewer than two parts only the
            // street is used.
            string[] ProvStr = mrecei.Provinces.Split(' ');
            string CSStr = "";
            if (ProvStr != null && ProvStr.Length > 1)
            {
                CSStr = ProvStr[0] + "省" + ProvStr[1] + "市";
            }
            txtJiedao.Text = CSStr + mrecei.Street;
            // Each text box has a matching hidden field. Button1_Click reads Jiedao, Email, Phone
            // and ZipCode from these hidden fields, not from the text boxes.
            Jiedao.Value = CSStr + mrecei.Street;
            txtEmail.Text = mrecei.Email;
            Email.Value = mrecei.Email;
            // A phone stored as a lone "-" counts as empty and leaves the phone fields untouched.
            if (!string.IsNullOrEmpty(mrecei.phone) && mrecei.phone.Trim() != "-")
            {
                txtPhone.Text = mrecei.phone;
                Phone.Value = mrecei.phone;
            }
            if (!string.IsNullOrEmpty(mrecei.MobileNum))
            {
                txtMobile.Text = mrecei.MobileNum;
                Mobile.Value = mrecei.MobileNum;
            }
            txtZipCode.Text = mrecei.Zipcode;
            ZipCode.Value = mrecei.Zipcode;
        }
        //处理商品
        if (Pronum > 0 && pid > 0 && bll.GetProductByUid(pid).Rows.Count > 0)
        {
            //记录将购物车放入Cookies中
            M_Product mpro = bll.GetproductByid(pid);
            M_Cart pcart = new M_Cart();
            M_CartPro mcart = new M_CartPro();
            if (!IsPostBack)
            {

                // Sets the product class only on the first request; on a postback hfproclass keeps
                // the value taken from the query string.
                hfproclass.Value = mpro.ProClass.ToString();
            }

            //进行绑定检查,判断商品是否需要绑定，如果需要绑定，绑定数量是否足够
            int mbind = mpro.Propeid;
            if (mpro.Priority == 1 && mpro.Propeid > 0)
            {
                if (mbind > 0)
                {
                    if (!string.IsNullOrEmpty(prolist))
                    {
                        if (prolist.IndexOf(",") > -1)
                        {
                            // For a comma list, the count must equal Propeid. For example, Propeid
                            // 3 with prolist "5,8" gives 2 ids and fails with msg30; the right
                            // count then goes to the database check.
                            string[] alist = prolist.Split(new string[] { "," }, StringSplitOptions.None);
                            if (alist.Length != mbind)
                            {
                                prolist = "";
                                EvreTix.Common.function.WriteErrMsg(msg30);
                            }
                            else
                            {
                                B_BindPro bbind = new B_BindPro();
                                // The database check must return exactly Propeid rows for this
                                // product and list, or msg31 is written.
                                DataTable dt = bbind.SelByProID(pid, prolist);
                                if (dt.Rows.Count != mbind)
                                {
                                    EvreTix.Common.function.WriteErrMsg(msg31);
                                }
                            }
                        }
                        else
                        {
                            // A list without a comma is a single id, which is only accepted when
                            // exactly one bound product is required.
                            if (mbind != 1)
                            {
                                prolist = "";

                                EvreTix.Common.function.WriteErrMsg(msg30);
                            }
                            else
                            {
                                B_BindPro bbind = new B_BindPro();
                                DataTable dt = bbind.SelByProID(pid, prolist);
                                if (dt.Rows.Count != mbind)
                                {
                                    EvreTix.Common.function.WriteErrMsg(msg31);
                                }
                            }
                        }
                    }
                    else
                    {

                        // A product that needs bound items but arrives with an empty list fails
                        // with msg30.
                        EvreTix.Common.function.WriteErrMsg(msg30);

                    }

                }
                else
                {
                    prolist = "";
                }
            }
            else
            {
                prolist = "";
            }
            //判断商品数量是否超过限购数量

            int CID = 0;
            string Username = "";
            string Cartid = "";
            int Userid = 0;
            DateTime Add_time = System.DateTime.Now;
            double AllMoney = 0;
            int Pronums = 0;
            int Puserid = 0;
            //获取用户ID
            if (username != guestName)
            {
                M_UserInfo ModelUser;
                ModelUser = buser.GetUserByName(username);
                Puserid = ModelUser.UserID;
            }

            //判断购物车是否存在
            string Cookieid = "";
            // A new cart number is made when the cookie, its PointOrderNo key or its value is
            // missing or empty.
            if (System.Web.HttpContext.Current.Request.Cookies["PointShopby"] == null || System.Web.HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"] == null || System.Web.HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"] == "")
            {
                string cartids = "";
                // The time parts are joined without padding, then hashed with MD5A. The result is
                // combined with hashes of the current time text and the username, separated by
                // hyphens.
                cartids = "CT" + System.Convert.ToString(System.DateTime.Now.Year) + System.Convert.ToString(System.DateTime.Now.Month) + System.Convert.ToString(System.DateTime.Now.Day) + System.Convert.ToString(System.DateTime.Now.Hour) + System.Convert.ToString(System.DateTime.Now.Minute) + System.Convert.ToString(System.DateTime.Now.Second) + System.Convert.ToString(System.DateTime.Now.Millisecond);
                string codeMd5 = StringHelper.MD5A(cartids, 10, 6);
                DateTime dt = DateTime.Now;
                string timeStr = dt.ToString();
                string timeMd5 = StringHelper.MD5A(timeStr, 5, 10);

                string nameMd5 = StringHelper.MD5A(username, 5, 10);
                Cookieid = codeMd5 + "-" + timeMd5 + "-" + nameMd5;
                Response.Cookies["PointShopby"]["PointOrderNo"] = Cookieid;
                // Copying the new cookie into Request.Cookies lets the read just below see the new
                // number in this same request.
                Request.Cookies.Set(Response.Cookies["PointShopby"]);
            }
            string CookieStr = Request.Cookies["PointShopby"]["PointOrderNo"];
            DataTable ptable;
            // A number with no cart row gets a new row. This also happens after checkout deletes
            // the cart while the cookie keeps the old number.
            ptable = ACl.FondCartno(CookieStr);
            if (ptable.Rows.Count < 1)
            {
                //若购物车中无此编号则添加

                pcart.ID = 0;
                pcart.Username = username;
                pcart.Cartid = CookieStr;
                pcart.userid = Puserid;
                pcart.Addtime = DateTime.Now;
                pcart.Getip = getIP();
                pcart.AllMoney = 0;
                pcart.Pronum = 0;
                // The new cart starts with zero money and quantity. It is read back at once
                // because only the stored row has the generated id.
                ACl.Add(pcart);
                DataTable newcartdt = ACl.FondCartno(CookieStr);

                if (newcartdt != null && newcartdt.Rows.Count > 0)
                {
                    CID = DataConverter.CLng(newcartdt.Rows[0]["id"].ToString());
                    Username = newcartdt.Rows[0]["Username"].ToString();
                    Cartid = newcartdt.Rows[0]["Cartid"].ToString();
                    Userid = DataConverter.CLng(newcartdt.Rows[0]["Userid"].ToString());
                    Add_time = DataConverter.CDate(newcartdt.Rows[0]["Addtime"].ToString());
                    AllMoney = DataConverter.CDouble(newcartdt.Rows[0]["AllMoney"].ToString());
                    Pronums = DataConverter.CLng(newcartdt.Rows[0]["Pronum"].ToString());
                }

            }
            else
            {
                //购物车中有此ID

                if (ptable != null && ptable.Rows.Count > 0)
                {
                    CID = DataConverter.CLng(ptable.Rows[0]["id"].ToString());
                    Username = ptable.Rows[0]["Username"].ToString();
                    Cartid = ptable.Rows[0]["Cartid"].ToString();
                    Userid = DataConverter.CLng(ptable.Rows[0]["Userid"].ToString());
                    Add_time = DataConverter.CDate(ptable.Rows[0]["Addtime"].ToString());
                    AllMoney = DataConverter.CDouble(ptable.Rows[0]["AllMoney"].ToString());
                    Pronums = DataConverter.CLng(ptable.Rows[0]["Pronum"].ToString());
                }
            }


            //判断是否按批发价格来处理批发价格必须多一种价格
            int Pronum1 = Pronum;
            //取商品的原价格
            double tiernum1 = 0;
            double tiernum2 = 0;
            double tiernum3 = 0;
            //本次加入商品的金额
            double ProMoney = 0;
            double Shijia = 0;
            // The unit price starts at LinPrice; for ProClass 3 the PointVal is used instead.
            Shijia = mpro.LinPrice;
            if (mpro.ProClass == 3)
            {
                Shijia = mpro.PointVal;
            }

            if (prolist == "")
            {
                // Quota -1 means no upper limit. Otherwise an excess is cut down: Quota 5 with
                // Pronum 8 adds 5 and sets ErrMsg to msg1 followed by "5! ".
                if (mpro.Quota < Pronum)
                {
                    if (mpro.Quota != -1)
                    {
                        Pronum1 = mpro.Quota;
                        ErrMsg = msg1 + Pronum1 + "! ";
                    }
                }
                else
                {
                    // The minimum, DownQuota, is only checked when the upper quota was not
                    // exceeded. A smaller amount is raised to it unless DownQuota is -1.
                    if (mpro.DownQuota > Pronum && mpro.DownQuota != -1)
                    {
                        Pronum1 = mpro.DownQuota;
                        ErrMsg = msg2 + Pronum1 + "! ";
                    }
                }
                int isWholesale = mpro.Wholesales;
                string wholesaleinfo = mpro.Wholesalesinfo;
                // Wholesalesinfo holds up to three comma-separated tiers, each written as
                // "threshold|price", such as "10|9.5,50|9,100|8". Missing tiers stay as empty
                // strings.
                string[] tiers = wholesaleinfo.Split(',');
                string tier1 = "";
                string tier2 = "";
                string tier3 = "";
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
                string[] tierinfo1 = tier1.Split('|');
                string[] tierinfo2 = tier2.Split('|');
                string[] tierinfo3 = tier3.Split('|');
                if (tierinfo1 != null && tierinfo1.Length > 0)
                {
                    // Each tiernum is the tier's minimum quantity. A tier without a "|" still gets
                    // a threshold, but the Length < 2 tests below keep it from being chosen.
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
                if (isWholesale == 1)
                {
                    // Tiers are tried from the highest down. With the example above and Pronum1
                    // 60, the check 60 < 100 passes over tier 3, 60 ≥ 50 picks tier 2, and the
                    // price becomes 9.
                    if (Pronum1 < tiernum3 || tierinfo3.Length < 2)//未设的批发档不会达到
                    {
                        if (Pronum1 < tiernum2 || tierinfo2.Length < 2)
                        {
                            if (Pronum1 < tiernum1 || tierinfo1.Length < 2)
                            {
                                // No tier reached, so the unit price keeps its base value.
                                Shijia = DataConverter.CDouble(Shijia);

                            }
                            else
                            {
                                Shijia = DataConverter.CDouble(tierinfo1[1]);
                            }
                        }
                        else
                        {
                            Shijia = DataConverter.CDouble(tierinfo2[1]);
                        }
                    }
                    else
                    {
                        Shijia = DataConverter.CDouble(tierinfo3[1]);
                    }

                }
            }
            else
            {

                // With bound products the unit price is the sum of the bound items' LinPrice
                // values, and the main product's own price is not added. Quota and wholesale tiers
                // are skipped in this branch.
                Shijia = 0;
                if (prolist.IndexOf(",") > -1)
                {
                    string[] bindids = prolist.Split(new string[] { "," }, StringSplitOptions.None);
                    for (int i = 0; i < bindids.Length; i++)
                    {
                        Shijia += bll.GetproductByid(DataConverter.CLng(bindids[i])).LinPrice;
                    }
                }
                else
                {
                    Shijia += bll.GetproductByid(DataConverter.CLng(prolist)).LinPrice;
                }
            }

            // Recommend is a percentage taken off the unit price: 200 with Recommend 10 gives 180.
            Shijia = Shijia - (Shijia * ((double)mpro.Recommend / 100));
            //计算金额:
            double cuAllmoney = Shijia * Pronum1;
            int rateset = mpro.Rateset;
            double prorate = mpro.Rate;
            // Rateset 1 subtracts Rate percent from the line total and 3 adds it, while 2 and 4
            // leave it as it is. Any other value leaves ProMoney at 0. For example, 180 × 2 = 360
            // with Rate 5 and Rateset 3 gives 378.
            switch (rateset)
            {
                case 1:
                    ProMoney = cuAllmoney - cuAllmoney * (prorate / 100);
                    break;
                case 2:
                    ProMoney = cuAllmoney;
                    break;
                case 3:
                    ProMoney = cuAllmoney + cuAllmoney * (prorate / 100);
                    break;
                case 4:
                    ProMoney = cuAllmoney;
                    break;

            }
            // Finds an existing line for this product in this cart. The fields set below overwrite
            // it, including Shijia, which becomes the newest unit price.
            mcart = Cll.GetSelect(mpro.ID, CID);
            mcart.Addtime = System.DateTime.Now;
            mcart.CartID = CID;
            mcart.ProID = mpro.ID;
            mcart.Shijia = Shijia;
            mcart.Danwei = mpro.ProUnit;
            mcart.Proname = mpro.Proname;
            mcart.Username = username;
            mcart.Bindpro = prolist;
            mcart.Attribute = Request.Form["Attribute"];
            bool preupdate = false;
            // A new line takes this addition as it is. An existing line (ID > 0) adds the new
            // quantity and money to what it held, and is later updated instead of inserted.
            if (mcart == null || mcart.ID <= 0)
            {
                mcart.Pronum = Pronum1;
                mcart.AllMoney = ProMoney;
            }
            else
            {
                mcart.Pronum = mcart.Pronum + Pronum1;
                mcart.AllMoney = mcart.AllMoney + ProMoney;

                preupdate = true;

            }

            int prostock = mpro.Stock;
            // Only products with Sales 1 can be added; any other value returns msg11 and saves
            // nothing.
            if (mpro.Sales == 1)
            {
                // The two tests together mean stock below 1. Such a product needs Allowed 1, or
                // msg4 is returned and nothing is saved.
                if (mpro.Stock <= 1 && prostock < 1)
                {
                    if (mpro.Allowed != 1)
                    {
                        inf = msg4;
                    }
                    else if (mpro.Wholesaleone == 1 && Pronum1 >= 1 && prolist == "")
                    {
                        if (preupdate)
                        {
                            Cll.Update(mcart);
                        }
                        else
                        {
                            Cll.Add(mcart);
                        }
                        // Receives the stock value read above. Stock is only reduced at checkout,
                        // in Button1_Click.
                        bll.ProUpStock(mpro.ID, prostock);
                        pcart.ID = CID;
                        pcart.Username = Username;
                        pcart.Cartid = Cartid;
                        pcart.userid = Userid;
                        pcart.Addtime = Add_time;
                        pcart.Getip = getIP();
                        // The header totals are the values read back earlier plus this addition.
                        // For example, AllMoney 100 plus ProMoney 378 stores 478.
                        pcart.AllMoney = AllMoney + ProMoney;
                        pcart.Pronum = Pronums + Pronum1;
                        ACl.Update(pcart);
                        inf = msg3 + ErrMsg + msg5;

                    }
                    else if (mpro.Wholesales == 1 && Pronum1 >= tiernum1)
                    {
                        if (preupdate)
                        {
                            Cll.Update(mcart);
                        }
                        else
                        {
                            Cll.Add(mcart);
                        }
                        bll.ProUpStock(mpro.ID, prostock);
                        pcart.ID = CID;
                        pcart.Username = Username;
                        pcart.Cartid = Cartid;
                        pcart.userid = Userid;
                        pcart.Addtime = Add_time;
                        pcart.Getip = getIP();
                        pcart.AllMoney = AllMoney + ProMoney;
                        pcart.Pronum = Pronums + Pronum1;
                        ACl.Update(pcart);
                        inf = msg3 + ErrMsg + msg6;

                    }
                    else
                    {
                        inf = msg7;
                    }

                }
                else if (mpro.Wholesaleone == 1 && Pronum1 >= 1)
                {
                    if (preupdate)
                    {
                        Cll.Update(mcart);
                    }
                    else
                    {
                        Cll.Add(mcart);
                    }

                    bll.ProUpStock(mpro.ID, prostock);

                    pcart.ID = CID;
                    pcart.Username = Username;
                    pcart.Cartid = Cartid;
                    pcart.userid = Userid;
                    pcart.Addtime = Add_time;
                    pcart.Getip = getIP();
                    pcart.AllMoney = AllMoney + ProMoney;
                    pcart.Pronum = Pronums + Pronum1;
                    ACl.Update(pcart);
                    inf = msg3 + ErrMsg + msg5;

                }
                else if (mpro.Wholesales == 1 && Pronum1 >= tiernum1)
                {
                    if (preupdate)
                    {
                        Cll.Update(mcart);
                    }
                    else
                    {
                        Cll.Add(mcart);
                    }
                    bll.ProUpStock(mpro.ID, prostock);
                    pcart.ID = CID;
                    pcart.Username = Username;
                    pcart.Cartid = Cartid;
                    pcart.userid = Userid;
                    pcart.Addtime = Add_time;
                    pcart.Getip = getIP();
                    pcart.AllMoney = AllMoney + ProMoney;
                    pcart.Pronum = Pronums + Pronum1;
                    ACl.Update(pcart);
                    inf = msg3 + ErrMsg + msg9;

                }
                else
                {
                    inf = msg3 + msg10;
                }


            }
            else
            {
                inf = msg11;
            }
            // Redirecting ends this request, so the cart display below is not reached. A refresh
            // then repeats only the GET, which carries no form fields and adds nothing.
            if (Request.QueryString["Attribute"] != null)
            {
                // An Attribute on the query string is passed through CheckInjection and
                // URL-encoded before it is carried over.
                Response.Redirect("PointCartinfo.aspx?message=" + inf + "&Proclass=" + hfproclass.Value + "&Attribute=" + Server.UrlEncode(BaseClass.CheckInjection(Request.QueryString["Attribute"])));
            }
            else
            {
                Response.Redirect("PointCartinfo.aspx?message=" + inf + "&Proclass=" + hfproclass.Value);

            }

        }


        //取购物车信息
        if (System.Web.HttpContext.Current.Request.Cookies["PointShopby"] != null && !String.IsNullOrEmpty(System.Web.HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"].ToString()))
        {
            // The page number comes from the posted page list, or else from the query string,
            // which ASP.NET matches without regard to case, so the pager's "Currentpage" links are
            // found. Zero, a negative value or a missing value becomes page 1.
            int CurrentPage = 0;
            int CurrentPage1;
            if (Request.Form["DropDownList1"] != null)
            {
                CurrentPage1 = Convert.ToInt32(Request.Form["DropDownList1"]);
            }
            else
            {
                CurrentPage1 = Convert.ToInt32(Request.QueryString["CurrentPage"]);
            }
            if (CurrentPage1 > 0)
            {
                CurrentPage = CurrentPage1;
            }
            if (CurrentPage <= 0)
            {
                CurrentPage = 1;
            }

            string CookieStr1 = System.Web.HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"].ToString();
            DataTable pttable = ACl.FondCartno(CookieStr1);
            if (pttable.Rows.Count > 0)
            {
                int cid = DataConverter.CLng(pttable.Rows[0]["id"]);
                DataTable cartprodt = bpro.GetCartProCartID(cid);
                PagedDataSource PageDataSource = new PagedDataSource();

                // Lines are shown ten to a page. CurrentPageIndex counts from zero, so page 1 maps
                // to index 0.
                PageDataSource.DataSource = cartprodt.DefaultView;
                PageDataSource.AllowPaging = true;
                PageDataSource.PageSize = 10;
                PageDataSource.CurrentPageIndex = CurrentPage - 1;
                cartinfo.DataSource = PageDataSource;
                cartinfo.DataBind();
                // Allnum counts every line in the cart, not just those on this page.
                Allnum.Text = cartprodt.DefaultView.Count.ToString();
                int num = PageDataSource.PageCount;
                int UpPage = CurrentPage - 1;
                int NextPage = CurrentPage + 1;
                int OverPage = num;
                // Downpage holds the forward link and Nextpage the back link. For example, with 23
                // lines (3 pages) on page 3, forward points to 3 and is disabled, while back
                // points to 2.
                if (num <= CurrentPage)
                {
                    NextPage = num;
                    Downpage.Enabled = false;
                }
                else
                {
                    Downpage.Enabled = true;
                }
                if (UpPage <= 0)
                {
                    UpPage = 0;
                    Nextpage.Enabled = false;
                }
                else
                {
                    Nextpage.Enabled = true;
                }
                // The first-page link asks for page 0, which the rules above turn into page 1.
                Toppage.Text = "<a href=?Currentpage=0>" + msg13 + "</a>";
                Nextpage.Text = "<a href=?Currentpage=" + UpPage.ToString() + ">" + msg14 + "</a>";
                Downpage.Text = "<a href=?Currentpage=" + NextPage.ToString() + ">" + msg15 + "</a>";
                Endpage.Text = "<a href=?Currentpage=" + OverPage.ToString() + ">" + msg16 + "</a>";
                Nowpage.Text = CurrentPage.ToString();
                PageSize.Text = num.ToString();
                pagess.Text = PageDataSource.PageSize + "";
                if (!Page.IsPostBack)
                {
                    // The page list is filled once per first request with 1 up to the page count.
                    for (int i = 1; i <= num; i++)
                    {
                        DropDownList1.Items.Add(i.ToString());
                    }
                }


                //获取总金额
                int n1 = cartprodt.Rows.Count;
                double AllMoneys = 0;
                for (int i = 0; i < n1; i++)
                {
                    //计算商品
                    AllMoneys += Convert.ToDouble(cartprodt.Rows[i]["AllMoney"]);
                }
                AllMoneys = Math.Round(AllMoneys, 2);
                string allMoneyStr = AllMoneys.ToString();
                if (allMoneyStr.IndexOf(".") == -1)
                {
                    allMoneyStr += ".00";
                }
                alljiage.Text = allMoneyStr;
                // alljiage also serves as the amount that Button1_Click checks against the buyer's
                // points.
                alljiage2.Text = allMoneyStr;


                string proPreferential = "";
                //订单优惠
                string orderPreferential = "";
                string promoids = "";
                string giftpros = "";
                for (int i = 0; i < cartprodt.Rows.Count; i++)
                {
                    int Proid2 = DataConverter.CLng(cartprodt.Rows[i]["ProID"].ToString());
                    M_Product mpx = bll.GetproductByid(Proid2);
                    int protype = mpx.ProjectType;
                    // ProjectType 2 to 7 each add one offer line built from the product's own
                    // settings. Any other type adds none.
                    switch (protype)
                    {

                        case (2)://指定商品送商品
                            proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + mpx.ProjectPronum + " 件" + mpx.Proname + " 可以送一件" + mpx.Proname + "</font></ul>";
                            break;

                        case (3)://指定商品送同一商品类
                            proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　买 " + mpx.ProjectPronum + " 件" + mpx.Proname + " 可以送一件" + mpx.PesentNames + "</font></ul>";
                            break;

                        case (4)://指定商品送指定商品
                            proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + mpx.ProjectPronum + " 件同样商品:" + mpx.Proname + "</font></ul>";
                            break;

                        case (5)://指定商品送指定商品类
                            proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　送 " + mpx.ProjectPronum + " 件" + mpx.PesentNames + "</font></ul>";
                            break;

                        case (6)://加价送商品

                            proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　加 " + mpx.ProjectMoney + " 元钱 送一件" + mpx.PesentNames + "</font></ul>";
                            break;

                        case (7)://满额送商品
                            proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　满 " + mpx.ProjectMoney + " 元钱 送一件" + mpx.PesentNames + "</font></ul>";
                            break;

                    }
                    //根据商品购买数量赠送对应数量的积分值start
                    if (mpx.IntegralNum > 0 && mpx.IntegralNum <= DataConverter.CLng(cartprodt.Rows[i]["Pronum"].ToString()))
                    {
                        proPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　购买" + mpx.IntegralNum + "件 " + mpx.Proname + " 可以得到 " + mpx.Integral + " 积分</font></ul>";
                        integral += DataConverter.CLng(cartprodt.Rows[i]["Pronum"]) / mpx.IntegralNum * mpx.Integral;
                    }
                    //根据商品购买数量赠送对应数量的积分值end

                    B_Promotions bpromot = new B_Promotions();
                    string presets = mpx.Preset;
                    // Preset lists the product's promotion ids, separated by commas. Each id is
                    // handled once per cart, even when several products name it.
                    string[] StrArr = presets.Split(new string[] { "," }, StringSplitOptions.None);
                    string promoword = "";
                    for (int j = 0; j < StrArr.Length; j++)
                    {
                        // Wrapping both sides in commas makes the search match whole ids:
                        // ",4,12,," does not contain ",1,", so id 1 is added. An empty id searches
                        // for ",,", which this wrapped string always contains, so empty ids are
                        // never added.
                        string promoidstr = "," + promoids + ",";
                        if (promoidstr.IndexOf("," + StrArr[j] + ",") == -1)
                        {
                            promoids = promoids + StrArr[j] + ",";
                            M_Promotions m = bpromot.GetPromotionsByid(DataConverter.CLng(StrArr[j]));
                            double Pricetop = m.Pricetop;
                            double Priceend = m.Priceend;
                            int presentflag = m.GetPresent;
                            double presentmoney = m.Presentmoney;
                            int integralture = m.IntegralTure;
                            int Integral = m.Integral;
                            string promoprolist = m.PromoProlist;

                            DateTime promostart = m.Promostart;
                            DateTime promoend = m.Promoend;
                            // A promotion applies only strictly inside its start and end times,
                            // and only when the cart total lies strictly between Pricetop and
                            // Priceend. With 100 and 500, a total of 478 qualifies but exactly 100
                            // does not.
                            if (DateTime.Now > promostart && DateTime.Now < promoend)
                            {
                                if (Pricetop < AllMoneys && Priceend > AllMoneys)
                                {
                                    if (!string.IsNullOrEmpty(promoprolist))
                                    {

                                        promoword = "可以获得下礼品中任一款";
                                        if (!string.IsNullOrEmpty(promoprolist))
                                        {
                                            if (promoprolist.IndexOf(",") > -1)
                                            {
                                                // Gift ids from all qualifying promotions are
                                                // collected once each into giftpros, with the same
                                                // comma-wrapped test.
                                                string[] giftids = promoprolist.Split(new string[] { "," }, StringSplitOptions.None);
                                                for (int c = 0; c < giftids.Length; c++)
                                                {

                                                    string giftprostr = "," + giftpros + ",";
                                                    if (giftprostr.IndexOf("," + giftids[c] + ",") == -1)
                                                    {
                                                        giftpros = giftpros + giftids[c] + ",";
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
                                    // An exchange price replaces the gift wording with the "swap
                                    // for this price" wording.
                                    if (presentmoney > 0 && presentflag == 1)
                                    {
                                        promoword = "可以" + string.Format("{0:C}", presentmoney) + "元超值换购以下礼品中任一款";

                                    }

                                    // Promotion points are added to the same running total as the
                                    // per-product points, and the wording is joined with "并" when
                                    // text already exists.
                                    if (integralture == 1)
                                    {
                                        if (!string.IsNullOrEmpty(promoword))
                                        {
                                            promoword = promoword + "并";
                                        }
                                        promoword = promoword + "获得 " + Integral + " 积分";
                                        integral += Integral;
                                    }

                                    // A promotion with no gifts, exchange price or points adds no
                                    // line to the order offers.
                                    if (!string.IsNullOrEmpty(promoword))
                                    {
                                        orderPreferential += "<ul style=\"width:100%;text-align:left; height:22px\"><font color=green>●　" + Pricetop + "≤订单总价格＜" + Priceend + " 可享受 [" + m.Promoname + "]: " + promoword + "</font></ul>";

                                    }


                                }
                            }
                        }
                    }


                }
                // Getprojectjia reads these promotion ids back, and Button1_Click stores the
                // points total in the order.
                project.Value = promoids;
                jifen.Value = integral.ToString();

                if (cartprodt != null && cartprodt.Rows.Count > 0)
                {
                    // The class shown is taken from the first cart line, which overrides the
                    // earlier query or product value.
                    hfproclass.Value = cartprodt.Rows[0]["proclass"].ToString();
                }

                // The collected ids end with a comma, which is trimmed before the gift list is
                // looked up. The gift repeater is only bound when at least one gift exists.
                giftpros = giftpros.TrimStart(',');
                giftpros = giftpros.TrimEnd(',');

                if (!string.IsNullOrEmpty(giftpros))
                {
                    DataTable dt2 = bll.Souchprolist(giftpros);
                    Repeater1.DataSource = dt2.DefaultView;
                    Repeater1.DataBind();
                }
                Label2.InnerHtml = proPreferential + orderPreferential;

            }


        }

        //删除购物车中商品并重流计算汇总
        string menu = Request.QueryString["menu"];
        int cids = DataConverter.CLng(Request.QueryString["cid"]);
        switch (menu)
        {
            case "del":
                // The cart line is read first, so its cart and quantity are known before it is
                // deleted.
                M_CartPro modelcpro = Cll.GetCartProByid(cids);
                int fcartid = modelcpro.CartID;
                int Pnum = modelcpro.Pronum;
                M_Cart modelcart = ACl.GetCartByid(fcartid);
                // Lines can only be deleted from the cart whose number matches the visitor's
                // cookie; any other cid is ignored.
                if (Request.Cookies["PointShopby"] == null || modelcart.Cartid != Request.Cookies["PointShopby"]["PointOrderNo"])
                {
                    break;//只删除本访客购物车(PointShopby)中的商品
                }
                int cartcount = modelcart.Pronum;
                // Header quantity goes down by the line's quantity but not below zero. For
                // example, 5 − 2 = 3. Money is reduced by the line's AllMoney without a floor.
                int currentpronum = cartcount - Pnum;
                if (currentpronum < 0)
                {
                    currentpronum = 0;
                }
                M_Cart cart2 = new M_Cart();
                cart2.ID = modelcart.ID;
                cart2.Username = modelcart.Username;
                cart2.Cartid = modelcart.Cartid;
                cart2.userid = modelcart.userid;
                cart2.Addtime = modelcart.Addtime;
                cart2.Getip = getIP();
                cart2.AllMoney = modelcart.AllMoney - modelcpro.AllMoney;
                cart2.Pronum = currentpronum;
                // The header is updated before the line is deleted, while the line's values are
                // still at hand. The redirect then shows the refreshed cart.
                ACl.Update(cart2);
                Cll.DeleteByID(cids);
                inf = msg17 + cids + msg19;
                Response.Redirect("PointCartinfo.aspx?message=" + inf + "&Proclass=" + hfproclass.Value);
                break;
            // editok only reports the edited line's id through a redirect, carrying Attribute over
            // as the add branch does.
            case "editok":
                inf = msg18 + cids + msg19;
                if (Request.QueryString["Attribute"] != null)
                {
                    Response.Redirect("PointCartinfo.aspx?message=" + inf + "&Proclass=" + hfproclass.Value + "&Attribute=" + Server.UrlEncode(BaseClass.CheckInjection(Request.QueryString["Attribute"])));
                }
                else
                {
                    Response.Redirect("PointCartinfo.aspx?message=" + inf + "&Proclass=" + hfproclass.Value);
                }
                break;

        }
        // Reshapes the extra order fields' table rows into ul/li rows. The order matters: the
        // label cell goes first, then "<td>", then the row end, and the bare "</td>" last. This
        // way each label ends in "：</b></li>" and each value in "</li></ul>". It depends on the
        // exact CRLF breaks in GetHtmlOrder's output.
        ModelHtml.Text = this.borderBaseField.GetHtmlOrder(0).Replace("<tr class=\"tdbg\">\r\n<td align=\"right\" class=\"tdbgleft\">", "<ul><li style='width:150px;text-align:right;'><b>").Replace("<td>", "<li style='width:75%'>").Replace("</td>\r\n</tr>\r\n", "</li></ul>").Replace("</td>", "：</b></li>");
        // The invoice type list is bound only on the first request, so a postback keeps the posted
        // selection.
        if (!IsPostBack) { BindInvType(); }
    }
    /// <summary>
    /// 获取发票类型
    /// </summary>
    private void BindInvType()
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


    #region 购物车显示格式化
    /// <summary>
    /// 返回商品的图片
    /// </summary>
    /// <param name="proid"></param>
    /// <returns></returns>
    public string getproimg(string proid)
    {
        int proId = DataConverter.CLng(proid);
        M_Product mp = bll.GetproductByid(proId);
        string imghtml = "";
        string proimg = mp.Thumbnails;
        string siteurl = EvreTix.Components.SiteConfig.SiteInfo.SiteUrl;
        // A trailing "/" is removed. If the URL contains a backslash anywhere, one more final
        // character is removed.
        if (siteurl.Substring(siteurl.Length - 1) == "/")
        {
            siteurl = siteurl.Substring(0, siteurl.Length - 1);
        }
        if (siteurl.LastIndexOf('\\') > -1)
        {
            siteurl = siteurl.Substring(0, siteurl.Length - 1);
        }

        siteurl = siteurl + "/Shop.aspx?ItemID=" + proid;
        if (!string.IsNullOrEmpty(proimg))
        {
            // Lowercasing first lets "A/B.JPG" match the ".jpg" test.
            proimg = proimg.ToLower();
        }
        if (!string.IsNullOrEmpty(proimg))
        {
            if (proimg.IndexOf(".gif") > -1 || proimg.IndexOf(".jpg") > -1 || proimg.IndexOf(".png") > -1)
            {
                imghtml = "<a href='" + siteurl + "'  target='_blank'><img src=../../" + proimg + " width=60 height=45></a>";
            }
            else
            {
                imghtml = "<a href='" + siteurl + "'  target='_blank'><img src=../../UploadFiles/nopic.gif width=60 height=45></a>";
            }
        }
        else
        {
            imghtml = "<a href='" + siteurl + "'  target='_blank'><img src=../../UploadFiles/nopic.gif width=60 height=45></a>";
        }
        return imghtml;

    }
    /// <summary>
    /// 返回商品的检查
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetProtype(string id)
    {
        int proId = DataConverter.CLng(id);

        if (bll.GetproductByid(proId).Priority == 1 && bll.GetproductByid(proId).Propeid > 0)
        {
            return "<font color=green>[绑]</font>";
        }
        return "";
    }
    /// <summary>
    /// Builds a select with one option for each collected promotion whose gift list names this
    /// product, valued at the promotion's exchange price. It returns "" when no promotion ids were
    /// collected, and an empty select when none match.
    /// </summary>
    public string Getprojectjia(string proid)
    {
        EvreTix.BLL.B_Promotions bpromot = new EvreTix.BLL.B_Promotions();
        // Depends on Page_Load having filled project earlier in the same request.
        string promolist = this.project.Value;
        promolist = promolist.TrimEnd(',').TrimStart(',');
        string selecthtml = "";
        if (!string.IsNullOrEmpty(promolist))
        {
            selecthtml = "<select name=\"projiectjiage" + proid + "\">";
            if (promolist.IndexOf(",") > -1)
            {
                string[] promoids = promolist.Split(new string[] { "," }, StringSplitOptions.None);
                for (int i = 0; i < promoids.Length; i++)
                {
                    EvreTix.Model.M_Promotions mpro = bpromot.GetPromotionsByid(DataConverter.CLng(promoids[i]));

                    // Comma-wrapping makes product 3 match ",3," but not ",13,".
                    string giftlist = "," + mpro.PromoProlist + ",";
                    if (giftlist.IndexOf("," + proid + ",") > -1)
                    {
                        selecthtml += "<option value=" + mpro.Presentmoney + ">" + string.Format("{0:C}", mpro.Presentmoney) + "</option>";
                    }
                }
            }
            else
            {
                EvreTix.Model.M_Promotions mpro = bpromot.GetPromotionsByid(DataConverter.CLng(promolist));
                string giftlist = "," + mpro.PromoProlist + ",";
                if (giftlist.IndexOf("," + proid + ",") > -1)
                {
                    selecthtml += "<option value=" + mpro.Presentmoney + ">" + string.Format("{0:C}", mpro.Presentmoney) + "</option>";
                }
            }
            selecthtml += "</select>";
        }
        return selecthtml;
    }


    public string getProUnit(string proid)
    {
        int proId = DataConverter.CLng(proid);
        M_Product mp = bll.GetproductByid(proId);
        return mp.ProUnit;
    }
    /// <summary>
    /// Type "1" gives ShiPrice and "2" gives LinPrice, rounded to two places with ".00" added when
    /// no decimal point is present. Any other type yields ".00". For class "3" the raw PointVal
    /// replaces all of that.
    /// </summary>
    public string getjiage(string proclass, string type, string proid)
    {
        int proId = DataConverter.CLng(proid);
        M_Product mp = bll.GetproductByid(proId);
        string jiage = "";
        if (type == "1")
        {
            double roundShiPrice = Math.Round(mp.ShiPrice, 2);
            jiage = roundShiPrice.ToString();

        }
        else if (type == "2")
        {
            jiage = Math.Round(mp.LinPrice, 2).ToString();
        }
        if (jiage.IndexOf(".") == -1)
        {
            jiage += ".00";


        }
        if (proclass == "3")
        {
            jiage = mp.PointVal.ToString();
        }
        return jiage;

    }
    /// <summary>
    /// 返回商品类型，并且创建连接
    /// </summary>
    /// <param name="proid"></param>
    /// <returns></returns>
    public string formatnewstype(string proid)
    {
        int proId = DataConverter.CLng(proid);
        M_Product mp = bll.GetproductByid(proId);
        int pclass = mp.ProClass;
        string classhtml = "";

        if (pclass == 2)
        {
            classhtml = "<font color=red>" + infotable.Rows[0]["message20"].ToString() + "</font>";

        }
        else if (pclass == 1)
        {
            classhtml = "<font color=blue>" + infotable.Rows[0]["message21"].ToString() + "</font>";
        }
        else if (pclass == 3)
        {
            classhtml = "<font color=blue>" + infotable.Rows[0]["message33"].ToString() + "</font>";
        }

        return classhtml;

    }


    /// <summary>
    /// Finds a scheme by product id, or else by the product's model id, then takes the first
    /// discount row for the line's quantity. SIAgio is returned divided by 10, so 85 becomes "8.5",
    /// and no scheme gives "0".
    /// </summary>
    public string getproscheme(string cid)
    {
        int cids = DataConverter.CLng(cid);
        M_CartPro mcartpro = Cll.GetCartProByid(cids);
        M_Product lineproduct = bll.GetproductByid(mcartpro.ProID);
        EvreTix.BLL.B_Scheme bscheme = new EvreTix.BLL.B_Scheme();
        EvreTix.BLL.B_SchemeInfo bschemeinfo = new EvreTix.BLL.B_SchemeInfo();
        DataTable agiotable = new DataTable();
        int agio = 0;
        DataTable dt = bscheme.GetID(lineproduct.ID.ToString());
        if (dt.Rows.Count > 0)
        {
            agiotable = bschemeinfo.SelectAgioList(dt.Rows[0]["ID"].ToString(), mcartpro.Pronum);
        }
        else
        {
            dt = bscheme.GetID(lineproduct.ModelID.ToString());
            if (dt.Rows.Count > 0)
            {
                agiotable = bschemeinfo.SelectAgioList(dt.Rows[0]["ID"].ToString(), mcartpro.Pronum);
            }
        }
        if (agiotable.Rows.Count > 0)
        {
            agio = DataConverter.CLng(agiotable.Rows[0]["SIAgio"].ToString());
        }
        return (agio / 10.0).ToString();

    }

    /// <summary>
    /// Recomputes a line's total from its stored unit price and quantity, then applies the scheme
    /// discount.
    /// </summary>
    public string getprojia(string cid)
    {
        int cids = DataConverter.CLng(cid);
        string projiastr = "";
        M_CartPro mcartpro = Cll.GetCartProByid(cids);
        M_Product lineproduct = bll.GetproductByid(mcartpro.ProID);
        double rate = DataConverter.CDouble(lineproduct.Rate);//取得该商品的销售税率
        // Matches the add-to-cart rule: Rateset 1 subtracts Rate percent, 3 adds it, and any other
        // setting ignores it.
        if (lineproduct.Rateset != 3) rate = lineproduct.Rateset == 1 ? -rate : 0;//同加入购物车:1减去税率,3加上税率,其余不计


        double shopruku = 0.01;//商城入库折扣 若不需入库折扣 则为1 （利润翻倍）
        // The 0.01 turns the percentage into a fraction. Shijia 180, Pronum 2 and rate 5 give 360
        // + 360 × 5 × 0.01 = 378, rounded to two places.
        double Allmoney = Math.Round(mcartpro.Shijia * mcartpro.Pronum + mcartpro.Shijia * mcartpro.Pronum * rate * shopruku, 2);//计算出商品总金额
        if (lineproduct.ProClass == 3)
        {
            // Points products take no rate and no rounding.
            Allmoney = mcartpro.Shijia * mcartpro.Pronum;

        }
        //会员的方案折扣取得

        double agio = double.Parse(getproscheme(cid));
        //根据会员的方案和购买商品的数量总和来取得折扣值
        if (agio > 0)
        {
            // A discount of 8.5 multiplies by 0.85, so 378 becomes 321.3. This step comes after
            // the rounding, so the result is not rounded again.
            Allmoney = Allmoney * agio * 0.1;
        }

        projiastr = Allmoney.ToString();
        if (projiastr.IndexOf(".") == -1)
        {
            projiastr += ".00";


        }

        return projiastr;
    }

    /// <summary>
    /// Rounds to two places and adds ".00" only when there is no decimal point, as the other price
    /// helpers do.
    /// </summary>
    public string shijia(string jiage)
    {
        double money = DataConverter.CDouble(jiage);
        double roundmoney = Math.Round(money, 2);
        string moneystr = roundmoney.ToString();
        if (moneystr.IndexOf(".") == -1)
        {
            moneystr += ".00";


        }
        return moneystr;


    }
    #endregion
    /// <summary>
    /// For each cart line with bound products, fills the Repeater2 found inside that item with
    /// those products. This is a separate control from the page-level delivery repeater of the same
    /// name.
    /// </summary>
    public void cartinfo_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            Repeater Repeater2 = (Repeater)e.Item.FindControl("Repeater2");
            System.Data.DataRowView rows = ((System.Data.DataRowView)e.Item.DataItem);
            string bind = rows["Bindpro"].ToString();
            if (!string.IsNullOrEmpty(bind))
            {
                DataTable dt = bll.Souchprolist(bind);
                Repeater2.DataSource = dt.DefaultView;
                Repeater2.DataBind();
            }
        }
    }
    /// <summary>
    /// Runs after Page_Load in the same postback, so alljiage, jifen, project and infotable already
    /// hold this request's values.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {

        ExpOrderMan expOrder = new ExpOrderMan();
        Dictionary<string, int> userExpDic = expOrder.GetUserPoint();
        int allScore = 0;
        // Available points are the sum of the three balances. For example, 300 + 100 + 50 = 450
        // against a total of 478 shows the alert and stops before anything is written.
        if (userExpDic != null) allScore = userExpDic["userpoint"] + userExpDic["blogpoint"] + userExpDic["dizpoint"];
        if (userExpDic == null || DataConverter.CDouble(alljiage.Text) > allScore)//实际金额大于所有账户可用积分总和提示积分不够
        {
            this.ClientScript.RegisterClientScriptBlock(this.GetType(), "scri", "<script>alert('对不起,您积分不够,赶快去充值吧！');</script>");
            return;
        }

        string username = buser.GetLogin().UserName;

        DataTable ztable = borderBaseField.Select_Type(0);
        // Every required extra field must have a posted txt_ value. Response.End stops the request
        // on the first empty one, before any order or cart data is written.
        foreach (DataRow dr in ztable.Rows)//必填的附加字段在写入任何数据之前检查
        {
            if (EvreTix.Common.DataConverter.CBool(dr["IsNotNull"].ToString()))
            {
                if (String.IsNullOrEmpty(this.Page.Request.Form["txt_" + dr["FieldName"].ToString()]) || this.Page.Request.Form["txt_" + dr["FieldName"].ToString()] == "")
                {

                    EvreTix.Common.function.WriteErrMsg(dr["FieldAlias"].ToString() + "不能为空!");
                    Response.End();
                }
            }
        }

        int prodectid = DataConverter.CLng(Request.Form["prodectid"]);
        double projectjiage = DataConverter.CDouble(Request.Form["projectjiage"]);
        // The gift line is added only when the posted price appears as an option that
        // Getprojectjia builds for this product. It is added with quantity 1 at that price, and
        // the cart header is left as it is.
        if (prodectid > 0 && Getprojectjia(prodectid.ToString()).IndexOf("<option value=" + projectjiage + ">") > -1)//换购价须为页面为该礼品所列的价格
        {
            string giftcartno = System.Web.HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"].ToString();
            M_Product giftinfo = bll.GetproductByid(prodectid);
            M_CartPro ifcartpro = new M_CartPro();
            ifcartpro.Addtime = System.DateTime.Now;
            ifcartpro.CartID = DataConverter.CLng(ACl.FondCartno(giftcartno).Rows[0]["ID"]);
            ifcartpro.ProID = prodectid;
            ifcartpro.Pronum = 1;
            ifcartpro.Shijia = projectjiage;
            ifcartpro.Danwei = giftinfo.ProUnit;

            ifcartpro.Proname = giftinfo.Proname;
            ifcartpro.AllMoney = projectjiage;
            ifcartpro.Username = username;
            ifcartpro.Bindpro = "";
            Cll.Add(ifcartpro);

        }


        int soldoutnum = 0;
        string proname = "";
        int userid = 0;
        if (buser.GetLogin().UserName != null)
        {
            M_UserInfo minf;
            minf = buser.GetUserByName(buser.GetLogin().UserName);
            userid = minf.UserID;
        }
        else
        {
            // Guests are saved on the order with an empty username and user id 0.
            username = "";
        }
        string cartno = System.Web.HttpContext.Current.Request.Cookies["PointShopby"]["PointOrderNo"];
        DataTable dt2 = ACl.FondCartno(cartno);
        if (dt2.Rows.Count > 0)
        {
            int cid = DataConverter.CLng(dt2.Rows[0]["id"]);
            DataTable dt3 = Cll.GetCartProCartID(cid);
            for (int i = 0; i < dt3.Rows.Count; i++)
            {
                int pronum = DataConverter.CLng(dt3.Rows[i]["Pronum"]);
                int proid = DataConverter.CLng(dt3.Rows[i]["ProID"]);
                M_Product stockpro = bll.GetproductByid(proid);
                int allowed = stockpro.Allowed;
                // Only products with JisuanFs 1 and Allowed 0 are checked. For example, stock 3
                // with 5 in the cart gives −2, and the product's name is added to the sold-out
                // list.
                if (stockpro.JisuanFs == 1 && allowed == 0)
                {
                    int Nprostock = stockpro.Stock - pronum;
                    if (Nprostock < 0)
                    {
                        soldoutnum++;
                        proname += dt3.Rows[i]["Proname"] + "、";
                    }
                }
            }
            if (soldoutnum == 0)
            {
                int cid1 = DataConverter.CLng(dt2.Rows[0]["id"].ToString());
                double AllMoney = DataConverter.CDouble(dt2.Rows[0]["AllMoney"].ToString());

                string strtime;
                // The order number is "DD" followed by unpadded time parts, made the same way as
                // the cart number, and it is used below to read the saved order back.
                strtime = "DD" + System.Convert.ToString(System.DateTime.Now.Year) + System.Convert.ToString(System.DateTime.Now.Month) + System.Convert.ToString(System.DateTime.Now.Day) + System.Convert.ToString(System.DateTime.Now.Hour) + System.Convert.ToString(System.DateTime.Now.Minute) + System.Convert.ToString(System.DateTime.Now.Second) + System.Convert.ToString(System.DateTime.Now.Millisecond);
                M_OrderList morder = new M_OrderList();
                morder.id = 0;
                morder.Receiver = EvreTix.Common.DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                morder.Jiedao = EvreTix.Common.DataSecurity.FilterBadChar(Jiedao.Value);
                morder.Email = EvreTix.Common.DataSecurity.FilterBadChar(Email.Value);
                string PayPlatid = Request.Form["PayPlatID"];
                morder.Payment = DataConverter.CLng(PayPlatid);
                morder.Invoice = EvreTix.Common.DataSecurity.FilterBadChar(txtInvinfo.Text + ddInv.Text);
                morder.city = EvreTix.Common.DataSecurity.FilterBadChar(DropDownList1.SelectedValue);
                if (cbInv.Checked) morder.Invoiceneeds = 1; else morder.Invoiceneeds = 0;
                morder.Deliverytime = 0;
                morder.Phone = EvreTix.Common.DataSecurity.FilterBadChar(Phone.Value);
                morder.ZipCode = EvreTix.Common.DataSecurity.FilterBadChar(ZipCode.Value);
                // The mobile field is stored both as a converted number and as the raw posted
                // text.
                morder.Mobile = DataConverter.CLng(Request.Form["Mobile"]);
                morder.MobileNum = Request.Form["Mobile"];
                string DeliverID = Request.Form["DeliverID"];
                morder.Delivery = DataConverter.CLng(DeliverID);
                morder.OrderNo = strtime;
                morder.Reuser = EvreTix.Common.DataSecurity.FilterBadChar(Request.Form["Receiver"]);
                morder.Rename = username;
                morder.Guojia = "";
                morder.Shengfen = "";
                morder.Chengshi = "";
                morder.Diqu = "";
                morder.Outstock = DataConverter.CLng(Request.Form["qh"]);
                morder.Ordermessage = txtremark.Text;
                morder.Merchandiser = "";
                morder.Internalrecords = "";
                morder.IsCount = false;
                // Both order amounts start from the cart header's stored total, not from the
                // alljiage label.
                morder.Ordersamount = AllMoney;
                morder.Receivablesamount = 0;
                morder.Specifiedprice = AllMoney;
                morder.InvoType = DataConverter.CLng(InvType.SelectedValue);
                if (cbInv.Checked)
                {
                    M_InvtoType invinfo = binvtype.GetSelect(morder.InvoType);
                    // Invto is a percentage added to both amounts when an invoice is requested:
                    // 478 with Invto 6 becomes about 506.68.
                    if (invinfo != null && invinfo.ID > 0)//若符合条件进行发票的计算
                    {
                        morder.Ordersamount += morder.Ordersamount * (invinfo.Invto / 100f);
                        morder.Specifiedprice += morder.Specifiedprice * (invinfo.Invto / 100f);
                    }
                }
                morder.Freight = 0;
                morder.Developedvotes = 0;
                morder.OrderStatus = 0;
                morder.Paymentstatus = 0;
                morder.StateLogistics = 0;
                morder.Signed = 0;
                morder.Settle = 0;
                morder.Aside = 0;
                morder.Suspended = 0;
                morder.Ordertype = 4;
                morder.AddTime = System.DateTime.Now;
                morder.AddUser = username;
                morder.Userid = userid;
                // The points come from the total that Page_Load put into the jifen hidden field.
                morder.Integral = DataConverter.CLng(jifen.Value);//Page_Load按购物车计算的积分
                morder.Freight_remark = " ";
                morder.Balance_remark = "";

                int Integral = 0;
                if (borderlist.Add(morder) == true)
                {
                    // Reads the order back by its number to get its generated id, which the cart
                    // lines and extra fields are then tied to.
                    DataTable dtOrder = borderlist.GetOrderbyOrderNo(strtime);
                    if (dtOrder.Rows.Count > 0)
                    {
                        int borderid = DataConverter.CLng(dtOrder.Rows[0]["id"]);
                        int mcartid = DataConverter.CLng(dt2.Rows[0]["id"]);
                        DataTable cartprodt = Cll.GetCartProCartID(mcartid);
                        for (int j = 0; j < cartprodt.Rows.Count; j++)
                        {
                            int Pronum2 = DataConverter.CLng(cartprodt.Rows[j]["Pronum"].ToString());
                            int Proid3 = DataConverter.CLng(cartprodt.Rows[j]["ProID"].ToString());
                            M_Product mspro = bll.GetproductByid(Proid3);
                            Integral += mspro.Integral;
                            // Stock is reduced here for JisuanFs 1 products, by the full quantity
                            // on each line.
                            if (mspro.JisuanFs == 1)
                            {
                                int Sprostock = mspro.Stock - Pronum2;
                                bll.ProUpStock(Proid3, Sprostock);
                            }
                        }
                        borderid = DataConverter.CLng(dtOrder.Rows[0]["id"]);
                        // The lines are tied to the order before the cart header is deleted. The
                        // cookie keeps the old number, so the next add creates a fresh cart under
                        // it.
                        Cll.UpCartProorcode(borderid, cid1);
                        ACl.DeleteByID(cid1);


                        DataTable dt1 = new DataTable();
                        dt1.Columns.Add(new DataColumn("FieldName", typeof(string)));
                        dt1.Columns.Add(new DataColumn("FieldType", typeof(string)));
                        dt1.Columns.Add(new DataColumn("FieldValue", typeof(string)));
                        if (ztable != null && ztable.Rows.Count > 0)
                        {
                            foreach (DataRow dr in ztable.Rows)
                            {

                                if (dr["FieldType"].ToString() == "FileType")
                                {
                                    // Content holds "key=value" pairs separated by commas; the
                                    // first is a flag and the second a field name. A set flag with
                                    // a name adds an extra row for that companion field.
                                    string[] attrs = dr["Content"].ToString().Split(',');
                                    bool isbig = EvreTix.Common.DataConverter.CBool(attrs[0].Split('=')[1]);
                                    string bigfieldName = attrs[1].Split('=')[1];

                                    if (isbig && bigfieldName != "")
                                    {
                                        DataRow dr2 = dt1.NewRow();
                                        dr2[0] = bigfieldName;
                                        dr2[1] = "FileSize";
                                        dr2[2] = this.Page.Request.Form["txt_" + bigfieldName];
                                        dt1.Rows.Add(dr2);
                                    }
                                }
                                if (dr["FieldType"].ToString() == "MultiPicType")
                                {
                                    string[] attrs = dr["Content"].ToString().Split(',');
                                    bool isthumb = EvreTix.Common.DataConverter.CBool(attrs[0].Split('=')[1]);
                                    string thumbfieldname = attrs[1].Split('=')[1];
                                    if (isthumb && thumbfieldname != "")
                                    {
                                        DataRow dr1 = dt1.NewRow();
                                        dr1[0] = thumbfieldname;
                                        dr1[1] = "ThumbField";
                                        dr1[2] = this.Page.Request.Form["txt_" + thumbfieldname];
                                        dt1.Rows.Add(dr1);
                                    }
                                }
                                DataRow dr4 = dt1.NewRow();
                                dr4[0] = dr["FieldName"].ToString();
                                string fdtype = dr["FieldType"].ToString();
                                dr4[1] = fdtype;
                                string texts = this.Page.Request.Form["txt_" + dr["FieldName"].ToString()];
                                // Only the text-like field types are passed through ProcessSen
                                // before being saved.
                                if (fdtype == "TextType" || fdtype == "MultipleTextType" || fdtype == "MultipleHtmlType")
                                {
                                    texts = sll.ProcessSen(texts);
                                }
                                dr4[2] = texts;
                                dt1.Rows.Add(dr4);
                            }
                        }

                        if (dt1 != null && dt1.Rows.Count > 0)
                        {
                            borderBaseField.UpdateOrderFile(borderid, 0, dt1);
                        }

                        Label1.Text = infotable.Rows[0]["message22"].ToString() + strtime + "!";
                        // DropDownList1's posted value is kept in Session and passed on to the
                        // order-complete page.
                        Session["city"] = Request.Form["DropDownList1"].ToString();
                        // Navigates to OrderOver.aspx with a script rather than Response.Redirect,
                        // so the label set above still goes out in this response.
                        Response.Write("<script language=javascript>location.href='OrderOver.aspx?OrderCode=" + strtime + "&city=" + Request.Form["DropDownList1"].ToString() + "';</script>");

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

                // Lists the sold-out product names and disables checkout. Nothing has been written
                // to the order or cart at this point.
                Label1.Text = infotable.Rows[0]["message25"].ToString() + proname + infotable.Rows[0]["message26"].ToString();
                Button1.Enabled = false;
            }
        }
        else
        {
            // No cart row matches the cookie's number, so checkout is disabled.
            Label1.Text = infotable.Rows[0]["message27"].ToString();
            Button1.Enabled = false;
        }
    }
    protected string getprono(string poid)
    {
        int proId = DataConverter.CLng(poid);
        M_Product mp = bll.GetproductByid(proId);
        return mp.ProCode;
    }
    protected string getproinfo(string poid)
    {
        int proId = DataConverter.CLng(poid);
        M_Product mp = bll.GetproductByid(proId);
        return mp.Proinfo;
    }
}
