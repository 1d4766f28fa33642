/*
 * Appends one bid-amount change record to ZL_BigLog, with ID as the key column.
 */
using System;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>竞标金额变动记录(表ZL_BigLog)</summary>
    public class B_BigLog
    {
        /// <summary>写入一条记录,返回其ID</summary>
        public int GetInsert(M_BigLog info)
        {
            return SqlHelper.Insert("ZL_BigLog", info, "ID");
        }
    }
}
