/*
 * A member's subscriptions in ZL_MySubscription, identified by User_Name and by Reference_ID, the
 * subscribed item. Single rows are found by Id, so deletion takes a comma list of Ids, and an edit
 * by Id keeps the stored Order_Time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>会员的订阅(表ZL_MySubscription)</summary>
    public class B_MySubscription
    {
        public DataTable GetMySubscriptionName(string userName)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_MySubscription WHERE User_Name=@User_Name ORDER BY Id", new SqlParameter("@User_Name", userName));
        }

        /// <summary>会员对某一订阅内容的订阅</summary>
        public DataTable GetMySubscriptionNameReference_ID(string userName, int referenceId)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_MySubscription WHERE User_Name=@User_Name AND Reference_ID=@Reference_ID", new SqlParameter("@User_Name", userName), new SqlParameter("@Reference_ID", referenceId));
        }

        public bool AddSubscription(M_MySubscription info)
        {
            return SqlHelper.Insert("ZL_MySubscription", info, "Id") > 0;
        }

        /// <summary>删除逗号分隔的ID列表中的订阅</summary>
        public bool DeleteMySubByIDS(string ids)
        {
            // Wrapping both sides in commas matches whole Ids only: "3,15" becomes ",3,15," and
            // matches Id 15 but not 1 or 5.
            return SqlHelper.ExecuteSql("DELETE FROM ZL_MySubscription WHERE ','||@IDS||',' LIKE '%,'||Id||',%'", new SqlParameter("@IDS", ids)) > 0;
        }

        /// <summary>修改订阅,下单时间不变</summary>
        public bool UpdSubscriptionById(M_MySubscription info)
        {
            // The stored Order_Time is copied onto info before the update, so any time the caller
            // set is discarded.
            info.Order_Time = SqlHelper.GetModel<M_MySubscription>("SELECT * FROM ZL_MySubscription WHERE Id=@Id", new SqlParameter("@Id", info.Id)).Order_Time;
            return SqlHelper.Update("ZL_MySubscription", info, "Id");
        }

        /// <summary>按会员名与订阅内容修改订阅类型</summary>
        public bool UpdateOrderTyleName(M_MySubscription info)
        {
            // Changes Order_Type on every row of that member and item, however many there are.
            return SqlHelper.ExecuteSql("UPDATE ZL_MySubscription SET Order_Type=@Order_Type WHERE User_Name=@User_Name AND Reference_ID=@Reference_ID", new SqlParameter("@Order_Type", info.Order_Type), new SqlParameter("@User_Name", info.User_Name), new SqlParameter("@Reference_ID", info.Reference_ID)) > 0;
        }
    }
}
