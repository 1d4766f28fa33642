/*
 * Payment platforms from ZL_PayPlat, either listed in PayPlatID order or loaded one at a time by
 * that key.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>支付平台(表ZL_PayPlat)</summary>
    public class B_PayPlat
    {
        public DataTable GetPayPlatAll()
        {
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_PayPlat ORDER BY PayPlatID");
        }

        public M_PayPlat GetPayPlatByid(int id)
        {
            return SqlHelper.GetModel<M_PayPlat>("SELECT * FROM ZL_PayPlat WHERE PayPlatID=@ID", new SqlParameter("@ID", id));
        }
    }
}
