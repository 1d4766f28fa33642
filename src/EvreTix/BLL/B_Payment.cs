/*
 * Creates payment records in ZL_Payment. Numbers come from B_OrderList.UniqueNo with prefix ZF and
 * are checked for uniqueness against PaymentNum; Add returns the new PaymentID.
 */
using System;
using EvreTix.Model;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>支付单(表ZL_Payment)</summary>
    public class B_Payment
    {
        /// <summary>生成唯一支付单号</summary>
        public string GetPaymentNum()
        {
            return B_OrderList.UniqueNo("ZF", "ZL_Payment", "PaymentNum");
        }

        /// <summary>写入支付单,返回其ID</summary>
        public int Add(M_Payment info)
        {
            return SqlHelper.Insert("ZL_Payment", info, "PaymentID");
        }
    }
}
