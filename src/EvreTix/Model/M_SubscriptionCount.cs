/*
 * Data holder for one subscribable item: its title and its per-period price.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>可订阅的内容(表ZL_SubscriptionCount)</summary>
    public class M_SubscriptionCount
    {
        public string Title { get; set; }
        /// <summary>每期价格(虚拟币)</summary>
        public double Price { get; set; }
    }
}
