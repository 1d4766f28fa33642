/*
 * Data holder for one auction bid: the product, the bidding member, the offer PMoney and the time,
 * with ShopType marking the activity.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>竞拍出价记录(表ZL_ShopCompete)</summary>
    public class M_ShopCompete
    {
        public int ProID { get; set; }
        public int UserID { get; set; }
        /// <summary>活动类型,竞拍为3</summary>
        public int ShopType { get; set; }
        public int ShopNum { get; set; }
        /// <summary>出价</summary>
        public double PMoney { get; set; }
        public DateTime AddTime { get; set; }
    }
}
