/*
 * Renders one user's SNS zone page as raw HTML. On the first request, Page_Load copies the query
 * values into ViewState, and the private properties read them back from there. GetInit loads the
 * user's blog and its style, then picks a template path from the action value. It reads that file,
 * expands it with B_CreateHtml.CreateHtml, and if $Zone_ tokens remain, passes it through
 * ZoneFun.MessageReplace. A logged-in visitor viewing someone else's page is recorded in the look
 * log, and any missing blog, style or enabled state writes a fixed message instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Sns;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.BLL;
using EvreTix.Components;


    public partial class Zone_ShowList :System.Web.UI.Page
    {
        blogTableBLL btbll = new blogTableBLL();
        BlogStyleTableBLL bstbll = new BlogStyleTableBLL();
        protected B_CreateHtml bll = new B_CreateHtml();
        B_User buser = new B_User();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Query values are captured only on the first request; on postbacks the properties
            // keep returning these stored values.
            if (!IsPostBack)
            {
                this.ViewState["action"] = Request.QueryString["action"];
                this.ViewState["id"] = Request.QueryString["id"];
                this.ViewState["cid"] = Request.QueryString["cid"];
                this.ViewState["sid"] = Request.QueryString["sid"];
                // GetInit must run after the ViewState assignments, because every property it
                // reads comes from ViewState.
                GetInit();
            }
        }
        private string action
        {
            get
            {
                return (this.ViewState["action"] == null) ? string.Empty : this.ViewState["action"].ToString();
            }
            set
            {
                this.ViewState["action"] = value;
            }
        }
        private int id
        {
            get
            {
                // A missing id yields 0, while a present but non-numeric id makes int.Parse throw
                // FormatException.
                return (this.ViewState["id"] == null) ? 0 : int.Parse(this.ViewState["id"].ToString());
            }
            set
            {
                this.id= value;
            }
        }
        private Guid cid
        {
            get
            {
                // A missing cid yields Guid.Empty, while a malformed string makes the Guid
                // constructor throw FormatException.
                return (this.ViewState["cid"] == null) ? Guid.Empty : new Guid(this.ViewState["cid"].ToString());
            }
            set
            {
                this.cid = value;
            }
        }
        private Guid sid
        {
            get
            {
                // Follows the same rule as cid: Guid.Empty when absent, FormatException when
                // malformed.
                return (this.ViewState["sid"] == null) ? Guid.Empty : new Guid(this.ViewState["sid"].ToString());
            }
            set
            {
                this.cid = value;
            }
        }

        private void GetInit()
        {

            string html = string.Empty;
            // The blog lookup uses the id property, so a request without an id asks for user 0.
            blogTable _bt = this.btbll.GetUserBlog(this.id);
            html = "";
            string errormsg = "未开启SNS个人空间，<a href='/User/UserZone/Default.aspx'>点此进入社区娱乐中心</a>";
            if (buser.CheckLogin())
            {
                // This reads the raw query id through DataConverter.CLng rather than the id
                // property, so a user viewing their own page is not logged.
                if (buser.GetLogin().UserID != DataConverter.CLng(Request.QueryString["id"]))
                {
                    M_Sns_LookLog mlog = new M_Sns_LookLog();
                    mlog.userid = buser.GetLogin().UserID;
                    // The entry records the viewer's id, their IP address, the viewed user id and
                    // the current local time.
                    mlog.lookip = System.Web.HttpContext.Current.Request.UserHostAddress;
                    mlog.lookid = DataConverter.CLng(Request.QueryString["id"]);
                    mlog.looktime = DateTime.Now;
                    EvreTix.BLL.B_Sns_LookLog.GetInsertOrUpdate(mlog);
                }
            }
            string filePath = "";
            if (_bt != new blogTable())
            {
                BlogStyleTable _blogstyle = this.bstbll.GetBlogStyleByID(_bt.StyleID);
                if (_blogstyle != new BlogStyleTable())
                {
                    // Only StyleState 1 renders a template; any other value falls through to the
                    // error message.
                    if (_blogstyle.StyleState == 1)
                    {
                        // An absent action reads as string.Empty and lands in default, which uses
                        // UserIndexStyle. ManageStyle and GroupShow both resolve to
                        // GroupShowStyle.
                        switch (this.action)
                        {
                            case "LogStyle":
                                filePath = _blogstyle.LogStyle;
                                break;
                            case "LogShow":
                                filePath = _blogstyle.LogShowStyle;
                                break;
                            case "PhotoStyle":
                                filePath = _blogstyle.PhotoStyle;
                                break;
                            case "PhotoShow":
                                filePath = _blogstyle.PhotoShowStyle;
                                break;
                            case "PicShow":
                                filePath = _blogstyle.PicShowStyle;
                                break;
                            case "GroupStyle":
                                filePath = _blogstyle.GroupStyle;
                                break;
                            case "GroupShow":
                                filePath = _blogstyle.GroupShowStyle;
                                break;
                            case "GroupTopicShow":
                                filePath = _blogstyle.GroupTopicShow;
                                break;
                            case "ManageStyle":
                                filePath = _blogstyle.GroupShowStyle;
                                break;
                            default:
                                filePath = _blogstyle.UserIndexStyle;
                                break;
                        }
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            // For example, TemplateDir "T/" and style path "a/b.html" under
                            // physical path "C:\site\" become "C:\site\T\a\b.html" after the slash
                            // replacement below.
                            filePath = SiteConfig.SiteOption.TemplateDir + filePath;
                            filePath = Request.PhysicalApplicationPath + filePath;
                            filePath = filePath.Replace("/", "\\");
                            if (string.IsNullOrEmpty(filePath))
                            {
                                Response.Write("[产生错误的可能原因：未指定模板！]");
                            }
                            else
                            {
                                // A missing ItemID becomes 0, while a non-numeric ItemID throws
                                // FormatException from int.Parse.
                                int postID = Request.QueryString["ItemID"] == null ? 0 : int.Parse(Request.QueryString["ItemID"]);
                                string strcontent = EvreTix.Common.FileSystemObject.ReadFile(filePath);
                                html = bll.CreateHtml(strcontent, 0, postID, "1");
                                // MessageReplace runs only when the expanded HTML still contains
                                // "$Zone_", and it receives the page's id, cid and sid.
                                if (html.IndexOf("$Zone_") > -1)
                                {
                                    html = EvreTix.Sns.ZoneFun.MessageReplace(html, this.id,this.cid,this.sid);
                                }
                            }
                        }
                        else
                        {
                            // This covers a style whose field for the chosen action is null or
                            // empty.
                            html = "未找到模板页!";
                        }
                    }
                    else
                    {
                        html = errormsg;
                    }
                }
                else
                {
                    html = errormsg;
                }
            }
            else
            {
                html = errormsg;
            }
            // Every branch ends up here, so exactly one of the template HTML, a not-found message
            // or errormsg is written to the response.
            Response.Write(html);
        }
    }
