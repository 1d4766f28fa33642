/*
 * Reads and adds products in ZL_Commodities through the M_Products model; AddCommodities returns
 * the ID that Insert yields for the new row.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>站外商品(表ZL_Commodities),其余操作同B_Product</summary>
    public class B_Products : B_Product
    {
        public new M_Products GetproductByid(int id)
        {
            return SqlHelper.GetModel<M_Products>("SELECT * FROM ZL_Commodities WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        /// <summary>添加商品,返回新商品ID</summary>
        public int AddCommodities(M_Products info)
        {
            return SqlHelper.Insert("ZL_Commodities", info, "ID");
        }
    }
}
