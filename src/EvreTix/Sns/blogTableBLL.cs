/*
 * Loads the space row owned by a member through SqlHelper.GetModel, matching on UserID rather than
 * on the row ID.
 */
using System;
using System.Data.SqlClient;
using EvreTix.SQLDAL;

namespace EvreTix.Sns
{
    public class blogTableBLL
    {
        /// <summary>会员的个人空间,没有时为空实体(StyleID为0)</summary>
        public blogTable GetUserBlog(int userId)
        {
            return SqlHelper.GetModel<blogTable>("SELECT * FROM ZL_Sns_BlogTable WHERE UserID=@UserID", new SqlParameter("@UserID", userId));
        }
    }
}
