/*
 * Reads, deletes and inserts rows of ZL_ArticlePromotion through SqlHelper, with the read running
 * whatever SQL the caller supplies.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>推广记录(表ZL_ArticlePromotion)</summary>
    public class B_ArticlePromotion
    {
        /// <summary>执行调用方的查询,取第一条</summary>
        public M_ArticlePromotion GetSelectBySqlParams(string sql, SqlParameter[] sp)
        {
            return SqlHelper.GetModel<M_ArticlePromotion>(sql, sp);
        }

        public bool DeleteByGroupID(int id)
        {
            // Removes the row whose Id equals id, and returns true only when a row was affected.
            return SqlHelper.ExecuteSql("DELETE FROM ZL_ArticlePromotion WHERE Id=@Id", new SqlParameter("@Id", id)) > 0;
        }

        public int GetInsert(M_ArticlePromotion info)
        {
            return SqlHelper.Insert("ZL_ArticlePromotion", info, "Id");
        }
    }
}
