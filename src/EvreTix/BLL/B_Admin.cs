/*
 * Keeps manager sign-in in the ManageState cookie. Login checks the MD5 of the password against
 * ZL_Manager and stores the name with a ticket from B_User.Seal. CheckLogin unseals that ticket
 * and repeats the same table lookup on every call, and CheckIsLogin redirects when that lookup
 * fails.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using EvreTix.Common;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>管理员:登录状态存于Cookie ManageState(管理员名与加密签名的登录票据,见B_User.Seal),每次请求与表ZL_Manager核对</summary>
    public class B_Admin
    {
        private DataTable GetAdmin(string adminName, string password)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_Manager WHERE AdminName=@AdminName AND AdminPassword=@AdminPassword", new SqlParameter("@AdminName", adminName ?? ""), new SqlParameter("@AdminPassword", password ?? ""));
        }

        public bool Login(string adminName, string password)
        {
            string pwd = StringHelper.MD5A(password, 0, 32);
            // Name and hash must match one row; the hash, not the plain password, is what Seal
            // stores.
            if (GetAdmin(adminName, pwd).Rows.Count == 0)
                return false;
            // No Expires is set, so the browser keeps this cookie only for its session.
            HttpCookie cookie = new HttpCookie("ManageState");
            cookie["AdminName"] = HttpUtility.UrlEncode(adminName);
            cookie["Password"] = B_User.Seal(adminName, pwd);
            HttpContext.Current.Response.Cookies.Add(cookie);
            return true;
        }

        public bool CheckLogin()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["ManageState"];
            string adminName = cookie == null ? "" : HttpUtility.UrlDecode(cookie["AdminName"]);
            // Unseal yields the hash only for a ticket issued to this same name, so a name edited
            // in the cookie no longer pairs with a stored hash.
            return cookie != null && GetAdmin(adminName, B_User.Unseal(adminName, cookie["Password"])).Rows.Count > 0;
        }

        /// <summary>未登录时转到管理员登录页</summary>
        public void CheckIsLogin()
        {
            if (!CheckLogin())
                HttpContext.Current.Response.Redirect("/zaldaRa/____/Login.aspx?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl));
        }
    }
}
