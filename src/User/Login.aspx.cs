/*
 * Signs a member in through B_User.Login and sends them back to ReturnUrl when it resolves to this
 * site's host.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvreTix.BLL;

/// <summary>会员登录:成功后回到ReturnUrl</summary>
public partial class User_Login : System.Web.UI.Page
{
    protected TextBox TxtUserName;
    protected TextBox TxtPassword;
    protected Label LblMessage;

    protected virtual bool Login(string userName, string password)
    {
        return new B_User().Login(userName, password);
    }

    protected void BtnLogin_Click(object sender, EventArgs e)
    {
        // Only the user name is trimmed; the password is passed exactly as typed.
        if (!Login(TxtUserName.Text.Trim(), TxtPassword.Text))
        {
            LblMessage.Text = "用户名或密码错误！";
            return;
        }
        string returnUrl = Request.QueryString["ReturnUrl"];
        Uri target;
        //只回到本站的地址(相对地址或本站主机),其余回首页
        if (string.IsNullOrEmpty(returnUrl) || !Uri.TryCreate(Request.Url, returnUrl, out target) || target.Host != Request.Url.Host)
        {
            // A protocol-relative value that names another host resolves to that host, so it ends
            // up here as "/".
            returnUrl = "/";
        }
        else
        {
            // A relative value such as /User/CallCounter.aspx resolves against the current URL and
            // is sent on as an absolute URI.
            returnUrl = target.AbsoluteUri;
        }
        Response.Redirect(returnUrl);
    }
}
