/*
 * Loads one subscribable item from ZL_SubscriptionCount by ID, either as a DataTable or as an
 * M_SubscriptionCount model; both forms run the same query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>可订阅的内容(表ZL_SubscriptionCount)</summary>
    public class B_SubscriptionCount
    {
        public DataTable GetSubscriptionCountByIdAll(int id)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_SubscriptionCount WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        public M_SubscriptionCount GetSubscriptionCount(int id)
        {
            return SqlHelper.GetModel<M_SubscriptionCount>("SELECT * FROM ZL_SubscriptionCount WHERE ID=@ID", new SqlParameter("@ID", id));
        }
    }
}
