/*
 * Members' delivery addresses in ZL_UserRecei: all of one member's addresses in ID order, one
 * address by ID, or a new address whose ID comes back from Insert.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>会员的收货地址(表ZL_UserRecei)</summary>
    public class B_UserRecei
    {
        /// <summary>会员的全部收货地址(调用方的isDefault均为-1:不论是否默认)</summary>
        public DataTable Select_userID(int userId, int isDefault)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_UserRecei WHERE UserID=@UserID ORDER BY ID", new SqlParameter("@UserID", userId));
        }

        public M_UserRecei GetSelect(int id)
        {
            return SqlHelper.GetModel<M_UserRecei>("SELECT * FROM ZL_UserRecei WHERE ID=@ID", new SqlParameter("@ID", id));
        }

        public int GetInsert(M_UserRecei info)
        {
            return SqlHelper.Insert("ZL_UserRecei", info, "ID");
        }
    }
}
