/*
 * Holds status enums; CardState is stored as an int, so compare it with (int)CardStatus.Success,
 * which is 2.
 */
namespace EvreTix.Model
{
    public static class EnumStatus
    {
        /// <summary>VIP卡状态(M_Card.CardState)</summary>
        public enum CardStatus
        {
            /// <summary>已激活</summary>
            Success = 2
        }
    }
}
