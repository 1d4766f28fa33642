/*
 * Lets the logged-in user add subscriptions and manage them in a grid. On the first load, each id
 * in the comma-separated ids query value is checked. If it exists in B_SubscriptionCount and the
 * user does not already hold it, it is saved as a new subscription with Order_Type 4 and Period 1.
 * The grid is then bound to the user's subscriptions. The grid's edit, update, delete and cancel
 * events change EditIndex or data and rebind. Button1 charges Period × Price per row from the
 * user's DummyPurse and sets Order_Type 1. Button2 sets Order_Type 0 for every row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Components;
using EvreTix.Model;

public partial class MySubscription : System.Web.UI.Page
{
    /// <summary>
    /// bsc looks up subscription items by id; bmy reads and writes the logged-in user's own
    /// subscription rows.
    /// </summary>
    private B_User buser = new B_User();
    private B_SubscriptionCount bsc = new B_SubscriptionCount();
    private B_MySubscription bmy = new B_MySubscription();
    protected void Page_Load(object sender, EventArgs e)
    {
        buser.CheckIsLogin();
        // Adding from ids happens only on the first request, so postbacks from the grid and
        // buttons do not add again.
        if (!Page.IsPostBack)
        {
            LblUserName.Text = buser.GetLogin().UserName;
            LblSiteName.Text = SiteConfig.SiteInfo.SiteName;
            if (!string.IsNullOrEmpty(Request.QueryString["ids"]))
            {
                string ids = Request.QueryString["ids"];
                DataTable dt;
                // Empty pieces from doubled or trailing commas are skipped; e.g. "5,,8," tries 5
                // and 8.
                foreach (string retVal in ids.Split(new char[] { ',' }))
                {
                    if (!string.IsNullOrEmpty(retVal))
                    {
                        dt = bsc.GetSubscriptionCountByIdAll(int.Parse(retVal));
                        // An id unknown to bsc writes one alert and an id the user already has
                        // writes another; the remaining ids are added. Each alert sends the
                        // browser back one page.
                        if (dt.Rows.Count > 0)
                        {
                            dt = bmy.GetMySubscriptionNameReference_ID(buser.GetLogin().UserName, int.Parse(retVal));
                            if (dt.Rows.Count <= 0)
                            {
                                AddGoMySubscription(int.Parse(retVal));
                            }
                            else
                            {
                                Response.Write("<script>alert('您已有订阅信息或关注订阅信息！');history.go(-1);</script>");
                            }
                        }
                        else
                        {
                            Response.Write("<script>alert('没有这个内容！');history.go(-1);</script>");
                        }
                    }
                }
            }
            else
            {
                Response.Write("<script>alert('请选择订阅内容！');history.go(-1);</script>");
            }
            // The grid is bound even after an alert, from the saved rows for the user name.
            GoMySubBind();
        }
    }
    private void GoMySubBind()
    {
        GridView1.DataSource = bmy.GetMySubscriptionName(buser.GetLogin().UserName);
        GridView1.DataBind();
    }

    /// <summary>
    /// Setting EditIndex alone does not show the edit row; the rebind that follows renders it.
    /// </summary>
    protected void GridView1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        GridView1.EditIndex = e.NewEditIndex;
        GoMySubBind();
    }
    /// <summary>
    /// New rows start with Period 1 and Order_Type 4, the same type RowUpdating writes. Email, user
    /// name and home phone are copied from the current user.
    /// </summary>
    private void AddGoMySubscription(int id)
    {
        M_MySubscription mms = new M_MySubscription();
        mms.Email = buser.GetLogin().Email;
        mms.Order_Time = DateTime.Now;
        mms.Order_Type = 4;
        mms.Period = 1;
        mms.Reference_ID = id;
        mms.Start_Date = DateTime.Now;
        mms.Tel = buser.GetUserBaseByuserid(buser.GetLogin().UserID).HomePhone;
        mms.User_Name = buser.GetLogin().UserName;
        bmy.AddSubscription(mms);
    }
    protected void GridView1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // The row's first data key is the subscription id passed to DeleteMySubByIDS.
        string ids = GridView1.DataKeys[e.RowIndex].Values[0].ToString();
        bmy.DeleteMySubByIDS(ids);
        GoMySubBind();
    }
    protected void GridView1_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        string ids = GridView1.DataKeys[e.RowIndex].Values[0].ToString();
        string PeriodTextBox = ((TextBox)GridView1.Rows[e.RowIndex].FindControl("txtPeriod")).Text;
        string ReferenceLbl = ((Label)GridView1.Rows[e.RowIndex].FindControl("lblReference_ID")).Text;
        string StartDateTextBox = ((TextBox)GridView1.Rows[e.RowIndex].FindControl("txtStart_Date")).Text;
        string TelTextBox = ((TextBox)GridView1.Rows[e.RowIndex].FindControl("txtTel")).Text;
        string EmailTextBox = ((TextBox)GridView1.Rows[e.RowIndex].FindControl("txtEmail")).Text;
        // Only the exact text "0" is rejected; the alert sends the browser back and the row stays
        // unsaved.
        if (PeriodTextBox == "0")
        {
            Response.Write("<script>alert('订阅期限不能为0！');history.go(-1);</script>");
            return;
        }
        M_MySubscription mms = new M_MySubscription();
        mms.Id = DataConverter.CLng(ids);
        mms.Period = DataConverter.CLng(PeriodTextBox);
        mms.Start_Date = DataConverter.CDate(StartDateTextBox);
        mms.Tel = TelTextBox;
        mms.Email = EmailTextBox;
        mms.Order_Type = 4;
        mms.Reference_ID = DataConverter.CLng(ReferenceLbl);
        mms.User_Name = buser.GetLogin().UserName;
        bmy.UpdSubscriptionById(mms);
        // Leaving edit mode before the rebind shows the updated row read-only.
        GridView1.EditIndex = -1;
        GoMySubBind();
    }
    protected void GridView1_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        GridView1.EditIndex = -1;
        GoMySubBind();
    }


    protected void Button1_Click(object sender, EventArgs e)
    {
        // Rows are charged one at a time, in order. The first row the balance cannot cover writes
        // an alert and stops the loop. Earlier rows stay charged and set to Order_Type 1.
        DataTable dt = bmy.GetMySubscriptionName(buser.GetLogin().UserName);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                int Reference_ID = DataConverter.CLng(dr["Reference_ID"]);
                int Period = DataConverter.CLng(dr["Period"]);
                M_MySubscription mms = new M_MySubscription();
                mms.User_Name = buser.GetLogin().UserName;
                mms.Reference_ID = Reference_ID;
                mms.Order_Type = 1;
                mms.Period = Period;
                B_User userBll = new B_User();
                M_UserInfo mui = userBll.GetUserByName(mms.User_Name);
                B_SubscriptionCount bsc = new B_SubscriptionCount();
                M_SubscriptionCount msc = bsc.GetSubscriptionCount(mms.Reference_ID);
                // For Period 3 and Price 2.5 the cost is 7.5, so a DummyPurse of 7 stops here.
                if (mui.DummyPurse < mms.Period * msc.Price)
                {
                    Response.Write("<script>alert('您的虚拟金钱不够！');location.href('user/MySubscription.aspx');</script>");
                    return;
                }
                else
                {
                    double iPrice = mms.Period * msc.Price;
                    // The balance is reduced before the order type is changed.
                    userBll.MinusDummyPurse(mui.UserID, iPrice);
                    bmy.UpdateOrderTyleName(mms);
                    Response.Write("<script>alert('订阅成功！');location.href('user/MySubscription.aspx');</script>");
                }
            }
        }
    }
    /// <summary>
    /// Charges one subscription's Period × Price to the named user's DummyPurse when the balance
    /// covers it; otherwise it writes the alert and leaves the balance as is.
    /// </summary>
    public void CountMoney(M_MySubscription ms)
    {
        B_User buser = new B_User();
        M_UserInfo mui = buser.GetUserByName(ms.User_Name);
        B_SubscriptionCount bsc = new B_SubscriptionCount();
        M_SubscriptionCount msc = bsc.GetSubscriptionCount(ms.Reference_ID);
        if (mui.DummyPurse < ms.Period * msc.Price)
        {
            Response.Write("<script>alert('您的虚拟金钱不够！');location.href('user/MySubscription.aspx');</script>");
            return;
        }
        else
        {
            double iPrice = ms.Period * msc.Price;
            buser.MinusDummyPurse(mui.UserID, iPrice);
        }
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        // Sets Order_Type 0 on every subscription of the user without charging; the alert appears
        // only if the user has at least one row.
        DataTable dt = bmy.GetMySubscriptionName(buser.GetLogin().UserName);
        if (dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                int Reference_ID = DataConverter.CLng(dr["Reference_ID"]);
                M_MySubscription mms = new M_MySubscription();
                mms.User_Name = buser.GetLogin().UserName;
                mms.Reference_ID = Reference_ID;
                mms.Order_Type = 0;
                bmy.UpdateOrderTyleName(mms);
            }
            Response.Write("<script>alert('关注成功！');location.href('user/MySubscription.aspx');</script>");
        }
    }

    /// <summary>
    /// Turns a Reference_ID value into the matching subscription item's Title.
    /// </summary>
    public string GetReference(object ReferenceId)
    {
        string OrderTitle = "";
        OrderTitle = bsc.GetSubscriptionCount(DataConverter.CLng(ReferenceId)).Title;
        return OrderTitle;
    }
}
