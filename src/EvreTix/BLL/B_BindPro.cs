/*
 * Looks up the bundle partners of one product in ZL_BindPro.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>捆绑商品(表ZL_BindPro):商品ProID可与BindProID一同购买</summary>
    public class B_BindPro
    {
        /// <summary>逗号分隔的bindList中与该商品捆绑的商品</summary>
        public DataTable SelByProID(int proId, string bindList)
        {
            // Both sides are wrapped in commas so that only whole IDs match: the list "2,12"
            // becomes ",2,12," and matches BindProID 12 but not 1.
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_BindPro WHERE ProID=@ProID AND ','||@List||',' LIKE '%,'||BindProID||',%'", new SqlParameter("@ProID", proId), new SqlParameter("@List", bindList ?? ""));
        }
    }
}
