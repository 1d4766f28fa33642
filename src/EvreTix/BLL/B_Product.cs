/*
 * Reads and updates ZL_Commodities rows by ID: lookups as a table or an M_Product, stock set to a
 * given value, the sold count raised in place, and a list query built from comma-separated IDs.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>商品(表ZL_Commodities)</summary>
    public class B_Product
    {
        public DataTable GetProductByUid(int id)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_Commodities WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        public M_Product GetproductByid(int id)
        {
            return SqlHelper.GetModel<M_Product>("SELECT * FROM ZL_Commodities WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        /// <summary>把商品库存设为stock</summary>
        public bool ProUpStock(int proId, int stock)
        {
            return SqlHelper.ExecuteSql("UPDATE ZL_Commodities SET Stock=@Stock WHERE ID=@ID", new SqlParameter("@Stock", stock), new SqlParameter("@ID", proId)) > 0;
        }

        /// <summary>逗号分隔的商品ID列表中的商品</summary>
        public DataTable Souchprolist(string idList)
        {
            string ids = "";
            // Each piece goes through DataConverter.CLng, so the IN list is built from those
            // numeric results, not the raw text; for "3,7" ids becomes ",3,7" and Substring(1)
            // drops the leading comma.
            foreach (string id in (idList ?? "").Split(','))
                ids += "," + DataConverter.CLng(id);
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_Commodities WHERE ID IN (" + ids.Substring(1) + ")");
        }

        /// <summary>商品已售数加上num(由数据库相加,同时报名不丢数)</summary>
        public bool GetUpdateSold(int proId, int num)
        {
            return SqlHelper.ExecuteSql("UPDATE ZL_Commodities SET Sold=Sold+@Num WHERE ID=@ID", new SqlParameter("@Num", num), new SqlParameter("@ID", proId)) > 0;
        }
    }
}
