/*
 * Loads one VIP card type from ZL_CardType by matching the vipType argument against the table's ID
 * column.
 */
using System;
using System.Data.SqlClient;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>VIP卡类型(表ZL_CardType)</summary>
    public class B_CardType
    {
        public M_CardType SelectType(int vipType)
        {
            return SqlHelper.GetModel<M_CardType>("SELECT * FROM ZL_CardType WHERE ID=@ID", new SqlParameter("@ID", vipType));
        }
    }
}
