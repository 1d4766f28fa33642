/*
 * Invoice types from ZL_InvtoType: either the full list in ID order, or one row by ID as
 * M_InvtoType.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>发票类型(表ZL_InvtoType)</summary>
    public class B_InvtoType
    {
        public DataTable Select_All()
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_InvtoType ORDER BY ID");
        }

        public M_InvtoType GetSelect(int id)
        {
            return SqlHelper.GetModel<M_InvtoType>("SELECT * FROM ZL_InvtoType WHERE ID=@ID", new SqlParameter("@ID", id));
        }
    }
}
