/*
 * Data holder for one member's group-buy signup, linking the product, the deposit's payment record
 * and the final order; DepositPayID and OrderID stay 0, the int default, until those records are
 * assigned.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>会员的团购报名(表ZL_GroupBuyList):订金、订金支付单、尾款订单</summary>
    public class M_GroupBuyList
    {
        public int id { get; set; }
        public int ProID { get; set; }
        public int UserID { get; set; }
        /// <summary>购买数量</summary>
        public int Snum { get; set; }
        public double Deposit { get; set; }
        /// <summary>订金的支付单(表ZL_Payment)</summary>
        public int DepositPayID { get; set; }
        public DateTime DepositTime { get; set; }
        public DateTime Btime { get; set; }
        public DateTime buytime { get; set; }
        /// <summary>尾款订单(表ZL_OrderInfo)</summary>
        public int OrderID { get; set; }
    }
}
