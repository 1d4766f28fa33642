/*
 * Looks up the group-buy unit price for the number of units already sold.
 */
using System;
using System.Data.SqlClient;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>团购价格阶梯(表ZL_GroupBuy:已售达到Num件时的单价Price)</summary>
    public class B_ZL_GroupBuy
    {
        /// <summary>按已售数量取当前阶梯价,商品没有相应阶梯时为空串</summary>
        public string GetCurrentPrice(int proId, int sold)
        {
            // With tiers at 0 and 10 sold, 7 sold picks the 0-tier price and 12 sold picks the
            // 10-tier price.
            return Convert.ToString(SqlHelper.ExecuteScalar("SELECT Price FROM ZL_GroupBuy WHERE ProID=@ProID AND Num<=@Sold ORDER BY Num DESC LIMIT 1",
                new SqlParameter("@ProID", proId), new SqlParameter("@Sold", sold)));
        }
    }
}
