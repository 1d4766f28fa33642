/*
 * Adds product-class filters over the same ZL_CartPro rows, reusing the inherited ListSql join for
 * ProClass.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>购物车商品批次(表ZL_CartPro)按商品类别的操作,其余同B_CartPro</summary>
    public class B_CartPros : B_CartPro
    {
        /// <summary>
        /// Declared with new, so this hides the base method rather than overriding it: a call
        /// through a B_CartPro-typed reference still returns M_CartPro.
        /// </summary>
        public new M_CartPros GetCartProByid(int id)
        {
            return SqlHelper.GetModel<M_CartPros>("SELECT * FROM ZL_CartPro WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        /// <summary>购物车中某类商品(ProClass)的批次</summary>
        public DataTable GetCartProCartID(int cartId, int proClass)
        {
            return SqlHelper.ExecuteTable(ListSql + "WHERE p.CartID=@CartID AND c.ProClass=@ProClass", new SqlParameter("@CartID", cartId), new SqlParameter("@ProClass", proClass));
        }

        /// <summary>从购物车中清除不属于该类商品的批次</summary>
        public void ClearCart(int cartId, M_Product.ClassType type)
        {
            // The enum is cast to its integer value. Batches whose ProID is missing from
            // ZL_Commodities are deleted too, because NOT IN finds no match for them.
            SqlHelper.ExecuteSql("DELETE FROM ZL_CartPro WHERE CartID=@CartID AND ProID NOT IN (SELECT ID FROM ZL_Commodities WHERE ProClass=@ProClass)", new SqlParameter("@CartID", cartId), new SqlParameter("@ProClass", (int)type));
        }
    }
}
