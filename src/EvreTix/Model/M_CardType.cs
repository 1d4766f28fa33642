/*
 * Data holder for a card type; for example, iscount 0.1 turns an order of 100 into 90.
 */
namespace EvreTix.Model
{
    /// <summary>VIP卡类型(表ZL_CardType)</summary>
    public class M_CardType
    {
        public string typename { get; set; }
        /// <summary>优惠比例:订单金额乘以(1-iscount)</summary>
        public double iscount { get; set; }
    }
}
