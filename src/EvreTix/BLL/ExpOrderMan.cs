/*
 * Reports the logged-in member's points as a three-key dictionary in which only userpoint comes
 * from the member record.
 */
using System.Collections.Generic;
using EvreTix.Model;

namespace EvreTix.BLL
{
    /// <summary>会员积分</summary>
    public class ExpOrderMan
    {
        /// <summary>登录会员的积分:userpoint站内积分,blogpoint博客积分,dizpoint论坛积分(本程序无博客、论坛积分,为0);游客为null</summary>
        public Dictionary<string, int> GetUserPoint()
        {
            M_UserInfo info = new B_User().GetLogin();
            if (info.UserID == 0)
                return null;
            return new Dictionary<string, int> { { "userpoint", info.UserPoint }, { "blogpoint", 0 }, { "dizpoint", 0 } };
        }
    }
}
