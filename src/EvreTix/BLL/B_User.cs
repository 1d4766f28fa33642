/*
 * Looks up members in ZL_User and keeps member sign-in in the UserState cookie. Login compares the
 * MD5 of the password with UserPwd and stores the name with a ticket made by Seal. On each call
 * GetLogin reads the cookie back, unseals the ticket and accepts the member only while the hash
 * inside still equals UserPwd, so changing the password ends older sessions. CheckLogin and
 * CheckIsLogin build on GetLogin, and B_Admin reuses Seal and Unseal for managers.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>会员:登录状态存于Cookie UserState(用户名与加密签名的登录票据,票据内为密码MD5),每次请求与库中密码核对</summary>
    public class B_User
    {
        public M_UserInfo GetUserByName(string userName)
        {
            return SqlHelper.GetModel<M_UserInfo>("SELECT * FROM ZL_User WHERE UserName=@UserName", new SqlParameter("@UserName", userName ?? ""));
        }

        public M_UserInfo GetUserByUserID(int userId)
        {
            return SqlHelper.GetModel<M_UserInfo>("SELECT * FROM ZL_User WHERE UserID=@UserID", new SqlParameter("@UserID", userId));
        }

        public M_UserInfo GetUserIDByUserName(string userName)
        {
            return GetUserByName(userName);
        }

        public bool FoundUser(int userId)
        {
            return GetUserByUserID(userId).UserID > 0;
        }

        /// <summary>会员的基本资料(表ZL_UserBase)</summary>
        public M_Uinfo GetUserBaseByuserid(int userId)
        {
            return SqlHelper.GetModel<M_Uinfo>("SELECT * FROM ZL_UserBase WHERE UserID=@UserID", new SqlParameter("@UserID", userId));
        }

        /// <summary>从会员的虚拟币中扣除money</summary>
        public bool MinusDummyPurse(int userId, double money)
        {
            // The subtraction runs in the database, so concurrent deductions each apply to the
            // current balance; the result is true only when a row was updated.
            return SqlHelper.ExecuteSql("UPDATE ZL_User SET DummyPurse=DummyPurse-@Money WHERE UserID=@UserID", new SqlParameter("@Money", money), new SqlParameter("@UserID", userId)) > 0;
        }

        public bool UpDateUser(M_UserInfo info)
        {
            return SqlHelper.Update("ZL_User", info, "UserID");
        }

        /// <summary>核对用户名密码,正确时写入登录Cookie</summary>
        public bool Login(string userName, string password)
        {
            M_UserInfo info = GetUserByName(userName);
            string pwd = StringHelper.MD5A(password, 0, 32);
            // A name that is not found shows up as UserID 0 and gets the same answer as a wrong
            // password.
            if (info.UserID == 0 || info.UserPwd != pwd)
                return false;
            HttpCookie cookie = new HttpCookie("UserState");
            cookie["UserName"] = HttpUtility.UrlEncode(info.UserName);
            cookie["Password"] = Seal(info.UserName, pwd);
            HttpContext.Current.Response.Cookies.Add(cookie);
            return true;
        }

        /// <summary>当前登录会员,未登录时为空会员(UserID为0)</summary>
        public M_UserInfo GetLogin()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["UserState"];
            if (cookie != null && !string.IsNullOrEmpty(cookie["UserName"]))
            {
                M_UserInfo info = GetUserByName(HttpUtility.UrlDecode(cookie["UserName"]));
                if (info.UserID > 0 && info.UserPwd == Unseal(info.UserName, cookie["Password"]))
                    return info;
            }
            return new M_UserInfo();
        }

        /// <summary>用户名与密码MD5封为登录票据(以机器密钥加密并签名),Cookie中不再出现密码MD5</summary>
        internal static string Seal(string name, string pwd)
        {
            // The version 1 ticket expires at DateTime.MaxValue and is not persistent; the hash
            // travels in UserData, encrypted by FormsAuthentication.Encrypt.
            return HttpUtility.UrlEncode(FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, name, DateTime.Now, DateTime.MaxValue, false, pwd)));
        }

        /// <summary>票据中的密码MD5;票据无效或不属于name时为空串</summary>
        internal static string Unseal(string name, string ticket)
        {
            try
            {
                // Decrypt throws on malformed input; the catch turns that into an empty string,
                // the same result as a ticket issued for another name.
                FormsAuthenticationTicket t = FormsAuthentication.Decrypt(HttpUtility.UrlDecode(ticket));
                return t != null && t.Name == name ? t.UserData : "";
            }
            catch (Exception) { return ""; }
        }

        public bool CheckLogin()
        {
            return GetLogin().UserID > 0;
        }

        /// <summary>未登录时转到登录页</summary>
        public void CheckIsLogin()
        {
            if (!CheckLogin())
                HttpContext.Current.Response.Redirect("/User/Login.aspx?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl));
        }
    }
}
