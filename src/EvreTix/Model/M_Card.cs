/*
 * Data holder for a member's VIP card; its state is an int matching EnumStatus.CardStatus, and its
 * type points into M_CardType.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>会员的VIP卡(表ZL_Card)</summary>
    public class M_Card
    {
        public int Card_ID { get; set; }
        /// <summary>EnumStatus.CardStatus</summary>
        public int CardState { get; set; }
        /// <summary>有效期至</summary>
        public DateTime CircumscribeTime { get; set; }
        /// <summary>卡类型(表ZL_CardType的ID)</summary>
        public int VIPType { get; set; }
    }
}
