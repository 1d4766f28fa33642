/*
 * Lists delivery methods from ZL_Delivier, or loads one by id as M_Delivier.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>送货方式(表ZL_Delivier)</summary>
    public class B_Delivier
    {
        public DataTable GetDelivierAll()
        {
            // Ordering by id keeps the list in the same order between calls.
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_Delivier ORDER BY id");
        }

        public M_Delivier GetDelivierByid(int id)
        {
            return SqlHelper.GetModel<M_Delivier>("SELECT * FROM ZL_Delivier WHERE id=@id", new SqlParameter("@id", id));
        }
    }
}
