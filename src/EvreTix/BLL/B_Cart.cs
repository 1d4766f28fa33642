/*
 * Cart header rows in ZL_Cart carry two identifiers: the integer key ID, which ZL_CartPro.CartID
 * points to, and the string Cartid used as the cart number. Lookups by number go through Cartid,
 * while batch queries in B_CartPro key on ID, and GetCarProList bridges the two with a subquery.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>购物车(表ZL_Cart)</summary>
    public class B_Cart
    {
        public bool Add(M_Cart info)
        {
            // Insert returns the new ID, so any positive value counts as success.
            return SqlHelper.Insert("ZL_Cart", info, "ID") > 0;
        }

        public bool Update(M_Cart info)
        {
            return SqlHelper.Update("ZL_Cart", info, "ID");
        }

        /// <summary>以SET子句与WHERE条件更新购物车</summary>
        public bool Update(string setSql, string whereSql, SqlParameter[] sp)
        {
            return SqlHelper.ExecuteSql("UPDATE ZL_Cart SET " + setSql + " WHERE " + whereSql, sp) > 0;
        }

        /// <summary>按购物车编号查购物车</summary>
        public DataTable FondCartno(string cartNo)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_Cart WHERE Cartid=@Cartid", new SqlParameter("@Cartid", cartNo ?? ""));
        }

        /// <summary>会员最近的购物车;游客的购物车不属于任何会员,userId为0时返回空实体</summary>
        public M_Cart GetCartByUserId(int userId)
        {
            // The userid>0 condition makes a guest's userId of 0 match nothing, and the descending
            // ID order puts the newest cart first.
            return SqlHelper.GetModel<M_Cart>("SELECT * FROM ZL_Cart WHERE userid=@userid AND userid>0 ORDER BY ID DESC", new SqlParameter("@userid", userId));
        }

        public M_Cart GetCartByid(int id)
        {
            return SqlHelper.GetModel<M_Cart>("SELECT * FROM ZL_Cart WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        public bool DeleteByID(int id)
        {
            return SqlHelper.ExecuteSql("DELETE FROM ZL_Cart WHERE ID=@ID", new SqlParameter("@ID", id)) > 0;
        }

        /// <summary>购物车编号为cartNo的商品批次(含商品类别ProClass)</summary>
        public DataTable GetCarProList(string cartNo)
        {
            return SqlHelper.ExecuteTable(B_CartPro.ListSql + "WHERE p.CartID IN (SELECT ID FROM ZL_Cart WHERE Cartid=@Cartid)", new SqlParameter("@Cartid", cartNo ?? ""));
        }
    }
}
