/*
 * Bid records in ZL_ShopCompete. The class inserts a bid, and per product returns the highest bid
 * row, plus the bid count and bid total for one activity type. String IDs and types go through
 * CLng, so non-numeric text becomes 0.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>竞拍出价(表ZL_ShopCompete)</summary>
    public class B_ShopCompete
    {
        /// <summary>记录一次出价,返回新记录的ID</summary>
        public int GetInsert(M_ShopCompete info)
        {
            return SqlHelper.Insert("ZL_ShopCompete", info, "ID");
        }

        /// <summary>商品的最高出价记录,没有出价时为空表</summary>
        public DataTable SelectMaxMoney(string proId)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_ShopCompete WHERE ProID=@ProID ORDER BY PMoney DESC LIMIT 1", new SqlParameter("@ProID", DataConverter.CLng(proId)));
        }

        /// <summary>商品某类活动的出价次数</summary>
        public int SelectCompeteCount(string proId, string shopType)
        {
            return DataConverter.CLng(SqlHelper.ExecuteScalar("SELECT COUNT(*) FROM ZL_ShopCompete WHERE ProID=@ProID AND ShopType=@ShopType", Params(proId, shopType)));
        }

        /// <summary>商品某类活动的出价总额</summary>
        public decimal SelectCompeteSum(string proId, string shopType)
        {
            // No matching bids still gives 0, since CDecimal maps a null or DBNull scalar to 0.
            return DataConverter.CDecimal(SqlHelper.ExecuteScalar("SELECT TOTAL(PMoney) FROM ZL_ShopCompete WHERE ProID=@ProID AND ShopType=@ShopType", Params(proId, shopType)));
        }

        private static SqlParameter[] Params(string proId, string shopType)
        {
            // Each call builds a fresh array because one SqlParameter cannot sit in two commands'
            // parameter collections at once.
            return new SqlParameter[] { new SqlParameter("@ProID", DataConverter.CLng(proId)), new SqlParameter("@ShopType", DataConverter.CLng(shopType)) };
        }
    }
}
