/*
 * Data holder for one promotion scheme that runs from Promostart to Promoend; GetPresent and
 * IntegralTure are int flags compared with 1 rather than bools, and PromoProlist is a string of
 * product IDs that callers parse.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>促销方案(表ZL_Promotions):活动期内订单总价在(Pricetop,Priceend)之间时可得礼品、换购或积分</summary>
    public class M_Promotions
    {
        public string Promoname { get; set; }
        public double Pricetop { get; set; }
        public double Priceend { get; set; }
        /// <summary>1:可按Presentmoney换购礼品</summary>
        public int GetPresent { get; set; }
        public double Presentmoney { get; set; }
        /// <summary>1:赠送Integral积分</summary>
        public int IntegralTure { get; set; }
        public int Integral { get; set; }
        /// <summary>礼品商品ID列表</summary>
        public string PromoProlist { get; set; }
        public DateTime Promostart { get; set; }
        public DateTime Promoend { get; set; }
    }
}
