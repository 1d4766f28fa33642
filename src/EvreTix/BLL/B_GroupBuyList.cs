/*
 * Reads, inserts and updates group-buy sign-ups in ZL_GroupBuyList, all keyed on its lowercase id
 * column.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>团购报名(表ZL_GroupBuyList)</summary>
    public class B_GroupBuyList
    {
        public M_GroupBuyList GetSelect(int id)
        {
            return SqlHelper.GetModel<M_GroupBuyList>("SELECT * FROM ZL_GroupBuyList WHERE id=@id", new SqlParameter("@id", id));
        }

        public int GetInsert(M_GroupBuyList info)
        {
            // Returns the result of Insert directly, not converted to a bool as Add does in the
            // other classes.
            return SqlHelper.Insert("ZL_GroupBuyList", info, "id");
        }

        public bool GetUpdate(M_GroupBuyList info)
        {
            return SqlHelper.Update("ZL_GroupBuyList", info, "id");
        }
    }
}
