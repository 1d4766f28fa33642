/*
 * Handles admin bid actions on one content item chosen by the query string: ContentID picks the
 * item, UserID the user and menu the action. The item is loaded through B_Content, changed in
 * memory, written back with UpdateContent, and the result is reported to the browser as a script
 * alert. The actions add the user to or remove them from the comma-separated ComplianceUserList,
 * set or clear SuccessfulUserID, or set IsBid to 2. All actions but the last need IsBid above
 * zero. The user must also exist according to FoundUser.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Model;
using System.Web.Services;

public partial class SetBid : System.Web.UI.Page
{
    /// <summary>
    /// ull checks that UserID names an existing user; cll loads and saves the content record.
    /// </summary>
    EvreTix.BLL.B_User ull = new EvreTix.BLL.B_User();
    B_Content cll = new B_Content();
    protected void Page_Load(object sender, EventArgs e)
    {
        // The admin login check runs before any query value is read.
        new B_Admin().CheckIsLogin();
        function.SetPageNoCache();
        //功能判断
        int contentId = DataConverter.CLng(Request.QueryString["ContentID"]);
        string funType = Request.QueryString["menu"];
        int userId = DataConverter.CLng(Request.QueryString["UserID"]);
        // info only decides whether the content exists; a GeneralID of 0 or less falls through to
        // the final 'no data' alert.
        M_CommonData info = cll.GetCommonData(contentId);     //根据内容ID调用结果
        if (info.GeneralID > 0)
        {
            // A second load gives the copy that each action edits and passes to UpdateContent.
            M_CommonData bidcontent = cll.GetCommonData(contentId); //根据内容ID调用结果
            // With UserID missing or not positive, nothing is changed and no alert is written at
            // all.
            if (userId > 0)
            {
                if (ull.FoundUser(userId) == true)
                {
                    switch (funType)
                    {
                        //允许投票
                        case "Comp":
                            if (bidcontent.IsBid > 0)
                            {//判断是否允许投票
                                //判断是否有列表
                                if (bidcontent.ComplianceUserList != null && bidcontent.ComplianceUserList != "")
                                {
                                    // New ids are appended after a comma, e.g. list "3,7" and user
                                    // 9 give "3,7,9".
                                    bidcontent.ComplianceUserList = bidcontent.ComplianceUserList + "," + userId.ToString();
                                }
                                else
                                {
                                    bidcontent.ComplianceUserList = userId.ToString();
                                }
                                //添加用户ID
                                cll.UpdateContent(null, bidcontent);
                                Response.Write("<script>alert('设置成功!');</script>");
                            }
                            else
                            {
                                Response.Write("<script>alert('非竞标项目不允许提交！');</script>");
                            }
                            break;
                        //竞标中标用户
                        case "Succ":
                            if (bidcontent.IsBid > 0)
                            {
                                // Only one winner is stored; setting it replaces any earlier
                                // SuccessfulUserID.
                                bidcontent.SuccessfulUserID = userId;
                                cll.UpdateContent(null, bidcontent);
                            }
                            Response.Write("<script>alert('设置成功!');</script>");

                            break;
                        //取消投票
                        case "NoComp":
                            if (bidcontent.IsBid > 0)
                            {
                                string ComplianceUserList = "";
                                string strSplitStr = bidcontent.ComplianceUserList;
                                // A comma means several ids. Each id not equal to the user id is
                                // kept with a trailing comma, then the last comma is cut. For
                                // "3,7,9" and user 7 the loop builds "3,9,", which becomes "3,9".
                                if (strSplitStr.IndexOf(',') > -1)
                                {
                                    String[] strIds = strSplitStr.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string tmpId in strIds)
                                    {
                                        if (userId.ToString() != tmpId)
                                        {
                                            ComplianceUserList = ComplianceUserList + tmpId + ",";
                                        }
                                    }
                                    //判断最后一位是否为，
                                    if (BaseClass.Right(ComplianceUserList, 1) == ",")
                                    {
                                        ComplianceUserList = BaseClass.Left(ComplianceUserList, ComplianceUserList.Length - 1);

                                    }
                                    bidcontent.ComplianceUserList = ComplianceUserList;

                                }
                                else
                                {
                                    // A single-id list is cleared only when it is exactly this
                                    // user's id; otherwise it is saved back unchanged.
                                    if (strSplitStr == userId.ToString())
                                    {
                                        strSplitStr = "";
                                    }
                                    bidcontent.ComplianceUserList = strSplitStr;
                                }
                                cll.UpdateContent(null, bidcontent);
                            }
                            Response.Write("<script>alert('设置成功!');</script>");

                            break;
                        //取消竞标中标者
                        case "NoSucc":
                            if (bidcontent.IsBid > 0)
                            {
                                bidcontent.SuccessfulUserID = 0;
                                cll.UpdateContent(null, bidcontent);
                            }
                            Response.Write("<script>alert('设置成功!');</script>");

                            break;
                        //设置竞标结束
                        case "Sett":
                            // Closing the bid sets IsBid to 2 without checking its current value,
                            // so an item that is not a bid also becomes 2.
                            bidcontent.IsBid = 2;
                            cll.UpdateContent(null, bidcontent);
                            Response.Write("<script>alert('设置成功!');</script>");
                            break;
                        // Any other menu value, including a missing one, ends here.
                        default:
                            Response.Write("<script>alert('提交失败！此参数系统不接受！');</script>");
                            break;
                    }
                }
                else
                {
                    Response.Write("<script>alert('提交失败！此用户不存在！');</script>");
                }
            }
        }
        else
        {
            Response.Write("<script>alert('提交失败！没有找到数据！');</script>");
        }
    }
}
