/*
 * Fetches a member's VIP card from ZL_Card; GetModel keeps the first row, so the descending
 * Card_ID order makes the highest ID win.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>VIP卡(表ZL_Card)</summary>
    public class B_Card
    {
        /// <summary>会员的VIP卡(最近发的一张)</summary>
        public M_Card SelectUser(int userId)
        {
            return SqlHelper.GetModel<M_Card>("SELECT * FROM ZL_Card WHERE UserID=@UserID ORDER BY Card_ID DESC", new SqlParameter("@UserID", userId));
        }
    }
}
