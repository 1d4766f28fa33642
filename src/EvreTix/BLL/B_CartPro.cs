/*
 * Product batches held in carts (ZL_CartPro), and how they move into orders. Each batch row points
 * at a cart through CartID and, once UpCartProorcode runs, at an order through Orderlistid. The
 * list queries read batches back by either key, joined to ZL_Commodities for ProClass, and B_Cart
 * and B_CartPros reuse ListSql.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>购物车商品批次(表ZL_CartPro)</summary>
    public class B_CartPro
    {
        /// <summary>批次连同其商品类别ProClass</summary>
        internal const string ListSql = "SELECT p.*, c.ProClass FROM ZL_CartPro p INNER JOIN ZL_Commodities c ON p.ProID=c.ID ";

        /// <summary>购物车中该商品的批次,没有时为空实体</summary>
        public M_CartPro GetSelect(int proId, int cartId)
        {
            return SqlHelper.GetModel<M_CartPro>("SELECT * FROM ZL_CartPro WHERE ProID=@ProID AND CartID=@CartID", new SqlParameter("@ProID", proId), new SqlParameter("@CartID", cartId));
        }

        public bool Add(M_CartPro info)
        {
            // Delegates to GetInsert, so a positive new ID means success.
            return GetInsert(info) > 0;
        }

        /// <summary>添加批次,返回新批次ID</summary>
        public int GetInsert(M_CartPro info)
        {
            return SqlHelper.Insert("ZL_CartPro", info, "ID");
        }

        public bool Update(M_CartPro info)
        {
            return SqlHelper.Update("ZL_CartPro", info, "ID");
        }

        public M_CartPro GetCartProByid(int id)
        {
            return SqlHelper.GetModel<M_CartPro>("SELECT * FROM ZL_CartPro WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        public bool DeleteByID(int id)
        {
            return SqlHelper.ExecuteSql("DELETE FROM ZL_CartPro WHERE ID=@ID", new SqlParameter("@ID", id)) > 0;
        }

        /// <summary>购物车的全部批次</summary>
        public DataTable GetCartProCartID(int cartId)
        {
            // ListSql ends in a space so that the appended WHERE stays a separate token. The inner
            // join leaves out batches whose product row is no longer in ZL_Commodities.
            return SqlHelper.ExecuteTable(ListSql + "WHERE p.CartID=@CartID", new SqlParameter("@CartID", cartId));
        }

        /// <summary>订单的批次</summary>
        public DataTable GetCartProOrderID(int orderId)
        {
            return SqlHelper.ExecuteTable(ListSql + "WHERE p.Orderlistid=@Orderlistid", new SqlParameter("@Orderlistid", orderId));
        }

        /// <summary>把购物车的批次归入订单</summary>
        public bool UpCartProorcode(int orderId, int cartId)
        {
            // Tags every batch of the cart with the order ID, not just one, and returns true when
            // at least one batch changed.
            return SqlHelper.ExecuteSql("UPDATE ZL_CartPro SET Orderlistid=@Orderlistid WHERE CartID=@CartID", new SqlParameter("@Orderlistid", orderId), new SqlParameter("@CartID", cartId)) > 0;
        }
    }
}
