/*
 * Orders in ZL_OrderInfo, plus the unique-number generator that B_Payment also uses. Order numbers
 * start with CT for cart orders and DD for all others. GetPaypayIs finds unpaid orders through the
 * Orderlistid that B_CartPro.UpCartProorcode writes onto cart batches.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>订单(表ZL_OrderInfo)</summary>
    public class B_OrderList
    {
        /// <summary>生成唯一订单号:前缀(购物车订单CT,其他DD)+时间+随机数</summary>
        public static string CreateOrderNo(M_OrderList.OrderEnum type)
        {
            return UniqueNo(type == M_OrderList.OrderEnum.Cart ? "CT" : "DD", "ZL_OrderInfo", "OrderNo");
        }

        /// <summary>前缀+时间+随机数,直到表中没有此编号</summary>
        internal static string UniqueNo(string prefix, string table, string column)
        {
            // Seeding from a fresh Guid's hash gives separate instances created at the same moment
            // different sequences.
            Random rd = new Random(Guid.NewGuid().GetHashCode());
            string no;
            // A number is the prefix, a 17-digit timestamp down to the millisecond, and a random
            // value from 100 to 999, so prefix "ZF" yields 22 characters. A clash simply draws
            // again.
            do
                no = prefix + DateTime.Now.ToString("yyyyMMddHHmmssfff") + rd.Next(100, 1000);
            while (DataConverter.CLng(SqlHelper.ExecuteScalar("SELECT COUNT(*) FROM " + table + " WHERE " + column + "=@No", new SqlParameter("@No", no))) > 0);
            return no;
        }

        public bool Add(M_OrderList info)
        {
            return SqlHelper.Insert("ZL_OrderInfo", info, "id") > 0;
        }

        public DataTable GetOrderbyOrderNo(string orderNo)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_OrderInfo WHERE OrderNo=@OrderNo", new SqlParameter("@OrderNo", orderNo ?? ""));
        }

        /// <summary>购物车(ID)的商品已关联、尚未付款的订单</summary>
        public DataTable GetPaypayIs(string cartId)
        {
            // The string cart ID goes through CLng, so non-numeric text becomes 0.
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_OrderInfo WHERE Paymentstatus=0 AND id IN (SELECT Orderlistid FROM ZL_CartPro WHERE CartID=@CartID)", new SqlParameter("@CartID", DataConverter.CLng(cartId)));
        }

        public bool DeleteByID(int id)
        {
            return SqlHelper.ExecuteSql("DELETE FROM ZL_OrderInfo WHERE id=@id", new SqlParameter("@id", id)) > 0;
        }
    }
}
