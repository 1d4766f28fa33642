/*
 * Data holder for one promotion record: it links a cart batch (CartProId) to the promoting member
 * and tracks whether the record has been balanced (IsBalance) and when (BalanceTime).
 */
using System;

namespace EvreTix.Model
{
    /// <summary>推广记录(表ZL_ArticlePromotion):经会员推广链接放入购物车的商品批次</summary>
    public class M_ArticlePromotion
    {
        public int Id { get; set; }
        public int CartProId { get; set; }
        public int PromotionUserId { get; set; }
        public string PromotionUrl { get; set; }
        public bool IsBalance { get; set; }
        public bool IsEnable { get; set; }
        public DateTime AddTime { get; set; }
        public DateTime BalanceTime { get; set; }
    }
}
