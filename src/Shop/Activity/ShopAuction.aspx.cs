/*
 * Shows a product auction page and records bids against it. On first load it reads the product's
 * GuessXML settings, compares the bidding window with the current time, and then does one of two
 * things: it disables the bid controls, or it registers a client script that polls timer_main.aspx
 * every second. Values needed on the postback are kept in ViewState. Clicking the button checks
 * the login and runs getCompete. That method charges points, stores the bid through insert, and
 * hands off to GetXML, which may write a per-auction config file once a count or sum threshold is
 * reached, then shows a message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Text;
using EvreTix.BLL;
using EvreTix.Model;
using EvreTix.Common;
using System.Data.SqlClient;
using EvreTix.Components;

public partial class ShopAuction : System.Web.UI.Page
{
    /// <summary>
    /// Business-layer objects: bll supplies product rows, buser loads and saves users, and bsc
    /// stores and aggregates bid records.
    /// </summary>
    protected B_Product bll = new B_Product();
    protected B_User buser = new B_User();
    protected B_UserCartPro Cll = new B_UserCartPro();
    protected B_UserCart ACl = new B_UserCart();
    protected B_ShopCompete bsc = new B_ShopCompete();
    /// <summary>
    /// Holds the rounded start price text copied from lblProState; being protected, it is reachable
    /// from the page markup.
    /// </summary>
    protected string ColonelMoney = "";
    /// <summary>
    /// Kept in ViewState rather than a plain field so the id set on the first load is still there
    /// on the postback that Button1_Click runs in.
    /// </summary>
    private int pid
    {
        get { return DataConverter.CLng(ViewState["pid"]); }
        set { ViewState["pid"] = value; }
    }
    /// <summary>
    /// End of bidding, parsed from the EndBiddingDate node and compared with DateTime.Now when the
    /// page loads.
    /// </summary>
    private DateTime edate
    {
        get { return DataConverter.CDate(ViewState["edt"]); }
        set { ViewState["edt"] = value; }
    }
    /// <summary>
    /// Margin value from the product XML, stored for later requests on this page.
    /// </summary>
    private double cjmoney
    {
        get { return DataConverter.CDouble(ViewState["cm"]); }
        set { ViewState["cm"] = value; }
    }
    private int cometype
    {
        get { return DataConverter.CLng(ViewState["Cometype"]); }
        set { ViewState["Cometype"] = value; }
    }
    private double comenumber
    {
        get { return DataConverter.CDouble(ViewState["ComeNumber"]); }
        set { ViewState["ComeNumber"] = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without an ID in the query string nothing is rendered and the button keeps the state
        // given in markup.
        if (Request.QueryString["ID"] != null)
        {
            pid = DataConverter.CLng(Request.QueryString["ID"]);
            // The optional message is HTML-encoded so any markup in the query string shows as
            // text; status lines added later are prepended above it.
            string message = Request.QueryString["message"];
            if(!string.IsNullOrEmpty(message)){
                Label1.Text = HttpUtility.HtmlEncode(message);
            }
            // The row-count check on GetProductByUid guards the following GetproductByid call, and
            // pid > 0 skips the lookup for zero or negative ids.
            if (pid > 0 && bll.GetProductByUid(pid).Rows.Count > 0)
            {
                M_Product model = bll.GetproductByid(pid);
                this.lblimg.Text = getproimg(model.ID.ToString());
                this.lblProName.Text = model.Proname;
                DateTime startdate;
                // Only auction products (GuessType 3) with stored XML get timing, pricing and
                // script; other products show just image and name.
                if (model.GuessType == 3 && !string.IsNullOrEmpty(model.GuessXML))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the stored XML
                    // are not fetched while loading.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(model.GuessXML);
                    XmlNodeList nodeList = xmlDoc.SelectSingleNode("GuessXML").ChildNodes;
                    startdate = DataConverter.CDate(function.GetXmlNode(nodeList, "StartBiddingDate"));
                    edate = DataConverter.CDate(function.GetXmlNode(nodeList, "EndBiddingDate"));
                    // There are three states: before StartBiddingDate the controls are disabled,
                    // after edate they are disabled, and in between the polling script is
                    // registered. For example, with start 10:00, end 12:00 and now 11:00, the
                    // script is registered.
                    if (DateTime.Now > startdate)
                    {
                        if (edate < DateTime.Now)
                        {
                            // The return skips script registration and the price fields, so an
                            // ended auction shows no countdown.
                            Label1.Text = "该商品的竞拍时间已经结束<br/>" + Label1.Text;
                            Button1.Enabled = false;
                            this.txtMoney.Enabled = false;
                            return;
                        }
                        // The script calls timer_main once at once (function declarations are
                        // hoisted), posting for Countdown and Num and writing the replies into
                        // lblTimer and lblnum.
                        StringBuilder sbstr = new StringBuilder();
                        sbstr.Append("<script language=\"javascript\" type=\"text/javascript\">\r\n");
                        sbstr.Append("var ajax = new AJAXRequest();\r\n");
                        sbstr.Append("timer_main();\r\n");
                        sbstr.Append("function timer_main() {\r\n");
                        sbstr.Append("ajax.post(\r\n");
                        sbstr.Append("//请求的URL\r\n");
                        sbstr.Append("'timer_main.aspx?type=Countdown&ID=" + pid + "',\r\n");
                        sbstr.Append("//发送的内容\r\n");
                        sbstr.Append("\"\",\r\n");
                        sbstr.Append("//回调函数\r\n");
                        sbstr.Append("function(obj) {\r\n");
                        sbstr.Append(" str = obj.responseText;\r\n");
                        // These strings must match the Countdown reply exactly, or the button
                        // stays enabled on the client.
                        sbstr.Append(" if(str=='竞拍结束！'||str=='请等待！')\r\n");
                        sbstr.Append("    {\r\n");
                        sbstr.Append("       document.getElementById(\"Button1\").disabled=true; \r\n");
                        sbstr.Append("    }\r\n");
                        sbstr.Append("document.getElementById(\"lblTimer\").innerHTML = str;\r\n");
                        sbstr.Append("}\r\n");
                        sbstr.Append(");\r\n");
                        sbstr.Append("ajax.post(\r\n");
                        sbstr.Append("//请求的URL\r\n");
                        sbstr.Append("'timer_main.aspx?type=Num&ID=" + pid + "',\r\n");
                        sbstr.Append("//发送的内容\r\n");
                        sbstr.Append("\"\",\r\n");
                        sbstr.Append("//回调函数\r\n");
                        sbstr.Append("function(obj) {\r\n");
                        sbstr.Append(" str = obj.responseText;\r\n");
                        sbstr.Append("document.getElementById(\"lblnum\").innerHTML = str;\r\n");
                        sbstr.Append("}\r\n");
                        sbstr.Append(");\r\n");
                        // Pattern 1 prices bids automatically, so the amount field, its validators
                        // and the count row are hidden. An extra Money poll writes the current
                        // price into Label1, with a value from the client-side rand function
                        // appended to its URL.
                        if (function.GetXmlNode(nodeList, "GuessPattern") == "1")
                        {
                            liMoney.Visible = false;
                            RequiredFieldValidator1.Enabled = false;
                            CompareValidator1.Enabled = false;
                            this.linum.Visible = false;
                            sbstr.Append("ajax.post(\r\n");
                            sbstr.Append("//请求的URL\r\n");
                            sbstr.Append("'timer_main.aspx?type=Money&ID=" + pid + "&d='+rand(500),\r\n");
                            sbstr.Append("//发送的内容\r\n");
                            sbstr.Append("\"\",\r\n");
                            sbstr.Append("//回调函数\r\n");
                            sbstr.Append("function(obj) {\r\n");
                            sbstr.Append(" str = obj.responseText;\r\n");
                            sbstr.Append("document.getElementById(\"Label1\").innerHTML = str;\r\n");
                            sbstr.Append("}\r\n");
                            sbstr.Append(");\r\n");
                        }
                        // Each round re-arms a 1000 ms timer, so the three posts repeat every
                        // second while the page is open.
                        sbstr.Append(" t = setTimeout(\"timer_main()\", 1000)\r\n");
                        sbstr.Append(" }\r\n");
                        sbstr.Append(" </script>");
                        cometype = DataConverter.CLng(function.GetXmlNode(nodeList, "Cometype"));
                        comenumber = DataConverter.CLng(function.GetXmlNode(nodeList, "ComeNumber"));
                        cjmoney = DataConverter.CDouble(function.GetXmlNode(nodeList, "Margin"));
                        // The start price is shown rounded to two decimals; for example, 3.14159
                        // becomes 3.14.
                        this.lblProState.Text = (Math.Round(DataConverter.CDouble(function.GetXmlNode(nodeList, "StartPrice")), 2)).ToString();                       
                        ColonelMoney = lblProState.Text;
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "", sbstr.ToString());
                    }
                    else
                    {
                        Label1.Text = "该商品的竞拍活动未开始<br/>" + Label1.Text;
                        Button1.Enabled = false;
                        this.txtMoney.Enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks the product up again by the parsed id and lowercases the thumbnail path. It accepts
    /// the path only if it contains .gif, .jpg or .png anywhere; for example, Pic/A.JPG becomes
    /// pic/a.jpg and is used, while doc.pdf or an empty path gives the placeholder image.
    /// </summary>
    public string getproimg(string proid)
    {
        string imgstr = "";

        int proId = DataConverter.CLng(proid);

        M_Product model1 = bll.GetproductByid(proId);
        string thumbpath = model1.Thumbnails;
        if (!string.IsNullOrEmpty(thumbpath))
        {
            thumbpath = thumbpath.ToLower();
        }
        if (!string.IsNullOrEmpty(thumbpath))
        {
            if (thumbpath.IndexOf(".gif") > -1 || thumbpath.IndexOf(".jpg") > -1 || thumbpath.IndexOf(".png") > -1)
            {
                imgstr = "<img src=" + thumbpath + " width=180 height=170>";
            }
            else
            {
                imgstr = "<img src=../../UploadFiles/nopic.gif  width=180 height=170>";
            }
        }
        else
        {
            imgstr = "<img src=../../UploadFiles/nopic.gif  width=180 height=170>";
        }
        return imgstr;
    }

    /// <summary>
    /// int.Parse throws on a non-numeric uid instead of returning a default.
    /// </summary>
    public string getUserName(string uid)
    {
        return buser.GetUserByUserID(int.Parse(uid)).UserName;
    }

    /// <summary>
    /// Parses the amount and rounds it to two places; for example, "5.678" gives "5.68". A
    /// non-numeric input throws.
    /// </summary>
    public string GetM(string m)
    {
        return (Math.Round(double.Parse(m), 2)).ToString();
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        // The login check comes first because getCompete reads the current user through GetLogin
        // and charges that user's points.
        buser.CheckIsLogin();
        this.getCompete();

    }
    /// <summary>
    /// Fills the fields common to every bid. ShopType 3 is the same type value GetXML passes to
    /// SelectCompeteCount and SelectCompeteSum, so these rows are the ones counted there.
    /// </summary>
    protected void insert(M_ShopCompete ms)
    {
        ms.AddTime = DateTime.Now;
        ms.ProID = this.pid;
        ms.ShopType = 3;
        ms.ShopNum = 1;
        bsc.GetInsert(ms);
    }

    /// <summary>
    /// 核心方法
    /// </summary>
    private void getCompete()
    {
        // Product settings are re-read from storage here rather than taken from the ViewState
        // values saved on load.
        M_Product model = bll.GetproductByid(pid);
        if (model.GuessType == 3 && !string.IsNullOrEmpty(model.GuessXML))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(model.GuessXML);
            XmlNode nodeLists = xmlDoc.SelectSingleNode("GuessXML");

            M_ShopCompete ms = new M_ShopCompete();
            M_UserInfo userinfo = buser.GetLogin();
            bool pointflag = false;
            int point = 0;
            // Pattern 1 costs 1 point and bids 0.1 above the highest stored bid; for example, a
            // top bid of 5.0 gives 5.1, and no bids gives 0.1. Pattern 2 costs 2 points and uses
            // the typed amount rounded to two places. Any other pattern leaves pointflag false.
            switch (function.GetXmlNode(nodeLists.ChildNodes, "GuessPattern"))
            {
                case "1":
                    if (userinfo.UserPoint >= 1)
                    {
                        point = 1;
                        DataTable dt = bsc.SelectMaxMoney("" + pid + "");
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            ms.PMoney = DataConverter.CDouble(dt.Rows[0]["PMoney"]) + 0.1;
                        }
                        else
                        {
                            ms.PMoney = 0.1;
                        }
                        pointflag = true;
                    }
                    break;
                case "2":
                    if (userinfo.UserPoint >= 2)
                    {
                        point = 2;
                        ms.PMoney = (Math.Round(double.Parse(txtMoney.Text), 2));
                        pointflag = true;
                    }
                    break;
            }
            if (pointflag)
            {
                //低于起始价格的出价不扣积分、不记录
                bool priceflag = DataConverter.CDouble(function.GetXmlNode(nodeLists.ChildNodes, "StartPrice")) <= ms.PMoney;
                if (priceflag)
                {
                    // Points are deducted and the user saved before the bid row is inserted, using
                    // the user object loaded above.
                    userinfo.UserPoint = userinfo.UserPoint - point;
                    buser.UpDateUser(userinfo);
                    ms.UserID = userinfo.UserID;
                    insert(ms);
                }
                // Called for both outcomes so the user always gets a message, either success or
                // below the start price.
                GetXML(xmlDoc, nodeLists, priceflag);
            }
            else
            {
                // Reached both for too few points and for an unrecognised GuessPattern; showmsg
                // shows the text, and the second argument is a return URL to this auction.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "msg", "showmsg('对不起！你的" + SiteConfig.UserConfig.PointName + "不够支付这次竞拍！','ShopAuction.aspx?ID=" + this.pid + "');", true);
            }
        }   
    }

    /// <summary>
    /// For an accepted bid, this checks whether the auction's end threshold is met. Cometype 1
    /// never triggers. Cometype 2 compares ComeNumber with the number of type-3 bids, and Cometype
    /// 3 compares it with their summed amount; for example, ComeNumber 10 and ten stored bids
    /// trigger under type 2. The trigger writes /Config/{Number}.config once.
    /// </summary>
    private void GetXML(XmlDocument xmlDoc, XmlNode nodeList, bool priceflag)
    {
        if (priceflag)
        {
            bool flag = false;
            string urpath = Server.MapPath("/Config/" + function.GetXmlNode(nodeList.ChildNodes, "Number") + ".config");
            switch (function.GetXmlNode(nodeList.ChildNodes, "Cometype"))
            {
                case "1":
                    flag = false;
                    break;
                case "2":
                    if (DataConverter.CLng(function.GetXmlNode(nodeList.ChildNodes, "ComeNumber")) <= bsc.SelectCompeteCount("" + pid + "", "3") && !FileSystemObject.IsExist(urpath, FsoMethod.File))
                    {
                        flag = true;
                    }
                    break;
                case "3":
                    if (DataConverter.CDouble(function.GetXmlNode(nodeList.ChildNodes, "ComeNumber")) <= Convert.ToDouble(bsc.SelectCompeteSum("" + pid + "", "3")) && !FileSystemObject.IsExist(urpath, FsoMethod.File))
                    {
                        flag = true;
                    }
                    break;
            }
            // The existence check lets only the first triggering bid create and fill the file;
            // later bids skip this block.
            if (flag && !FileSystemObject.IsExist(urpath, FsoMethod.File))
            {
                FileSystemObject.Create(urpath, FsoMethod.File);
                // An empty UpdateTime child is added to the in-memory Comet node, and that node's
                // XML is appended to the new file; the product's stored GuessXML is not saved
                // here.
                XmlNode cometnode =nodeList.SelectSingleNode("Comet");
                XmlElement updatenode = xmlDoc.CreateElement("UpdateTime");
                cometnode.AppendChild(updatenode);
                string str =cometnode.OuterXml;
                FileSystemObject.WriteAppend(urpath,str);
                
            }
            // This success message is shown whether or not a threshold file was written.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "msg", "showmsg('你已经成功提交了价格！','ShopAuction.aspx?id=" + this.pid + "');", true);
        }
        else
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "msg", "showmsg('你的价格低于起始价格！请重新输入！','ShopAuction.aspx?id=" + this.pid + "');", true);
        }
    }
}
