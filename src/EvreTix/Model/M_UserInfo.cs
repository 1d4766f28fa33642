/*
 * Data holder for a member account.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>会员(表ZL_User)</summary>
    public class M_UserInfo
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>密码的MD5值</summary>
        public string UserPwd { get; set; }
        public int GroupID { get; set; }
        public string Email { get; set; }
        public int UserExp { get; set; }
        public int UserPoint { get; set; }
        /// <summary>虚拟币</summary>
        public double DummyPurse { get; set; }
        /// <summary>没有此会员</summary>
        public bool IsNull { get { return UserID == 0; } }
    }
}
