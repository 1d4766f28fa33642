/*
 * Keeps one visit record per visitor and visited space in ZL_Sns_LookLog.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>空间访问记录(表ZL_Sns_LookLog)</summary>
    public class B_Sns_LookLog
    {
        /// <summary>记下会员userid访问了lookid的空间:已有记录时更新其IP与时间,否则新增</summary>
        public static bool GetInsertOrUpdate(M_Sns_LookLog info)
        {
            // The update runs first. A positive count means a record existed and was refreshed, so
            // the insert runs only when nothing matched.
            if (SqlHelper.ExecuteSql("UPDATE ZL_Sns_LookLog SET lookip=@lookip,looktime=@looktime WHERE userid=@userid AND lookid=@lookid",
                new SqlParameter("@lookip", info.lookip), new SqlParameter("@looktime", info.looktime),
                new SqlParameter("@userid", info.userid), new SqlParameter("@lookid", info.lookid)) > 0)
                return true;
            return SqlHelper.Insert("ZL_Sns_LookLog", info, "ID") > 0;
        }
    }
}
