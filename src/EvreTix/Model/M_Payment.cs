/*
 * Data holder for one payment record; the two amounts are decimal while the other models use
 * double, so mixing them needs an explicit cast.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>支付单(表ZL_Payment)</summary>
    public class M_Payment
    {
        public int UserID { get; set; }
        public int PayPlatID { get; set; }
        public string PaymentNum { get; set; }
        public decimal MoneyPay { get; set; }
        public decimal MoneyTrue { get; set; }
        public DateTime PayTime { get; set; }
        public DateTime SuccessTime { get; set; }
        public int Status { get; set; }
        public string PlatformInfo { get; set; }
        public string Remark { get; set; }
    }
}
