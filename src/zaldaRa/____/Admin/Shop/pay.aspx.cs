/*
 * Changes a content item's BidMoney by a query-string amount and logs the change. After the admin
 * login check, the live, id, num and name query values pick the direction. The content is updated
 * through B_Content, and the content inputer's user ID is found through B_User. A B_BigLog row is
 * then inserted and an alert is shown.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.BLL;

public partial class pay : System.Web.UI.Page
{
    protected B_Content cll = new B_Content();
    protected B_BigLog bll = new B_BigLog();
    protected B_User ull = new B_User();
    protected B_Admin all = new B_Admin();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Called first, before any query value is read or any update is made.
        all.CheckIsLogin();
        if (Request.QueryString["live"] != null)
        {
            string live = Request.QueryString["live"];
            int id = DataConverter.CLng(Request.QueryString["id"]);
            int num = 0;
            string title = "";
            int mid = 0;
            // An id of zero or below skips every update and the log, and only shows the failure
            // alert.
            if (id > 0)
            {
                if (live == "minus")
                {
                    num = DataConverter.CLng(Request.QueryString["num"]);
                    string name = Request.QueryString["name"];
                    M_CommonData contentinfo = cll.GetCommonData(id);
                    mid = ull.GetUserIDByUserName(contentinfo.Inputer).UserID;
                    // With live=minus and num=5, a BidMoney of 100 becomes 105.
                    contentinfo.BidMoney = contentinfo.BidMoney + num;
                    cll.UpdateContent(null, contentinfo);
                    title = name + "加" + num + "元";
                }
                if (live == "add")
                {
                    num = DataConverter.CLng(Request.QueryString["num"]);
                    string name = Request.QueryString["name"];
                    M_CommonData contentinfo = cll.GetCommonData(id);
                    mid = ull.GetUserIDByUserName(contentinfo.Inputer).UserID;
                    contentinfo.BidMoney = contentinfo.BidMoney - num;
                    cll.UpdateContent(null, contentinfo);
                    title = name + "扣除" + num + "元";
                }
                // Runs for any live value once id is positive; a value other than minus or add
                // logs num 0, an empty title and userID 0.
                M_BigLog blog = new M_BigLog();
                blog.Cid = id;
                blog.Ctime = DateTime.Now;
                blog.num = num;
                blog.title = title;
                blog.type = live;
                blog.userID = mid;
                bll.GetInsert(blog);
                // JavaScriptStringEncode keeps quotes and backslashes in the title from ending the
                // script string.
                Response.Write("<script>alert('操作成功！" + HttpUtility.JavaScriptStringEncode(title) + "！');</script>");
            }
            else
            {
                Response.Write("<script>alert('操作失败！非法提交！');</script>");
            }
        }
    }
}
