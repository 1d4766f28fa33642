/*
 * Data holder for one member subscription to an M_SubscriptionCount item; Order_Type is a plain
 * int code, and no values besides 4, 1 and 0 are defined here.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>会员的订阅(表ZL_MySubscription)</summary>
    public class M_MySubscription
    {
        public int Id { get; set; }
        public string User_Name { get; set; }
        public string Email { get; set; }
        public string Tel { get; set; }
        /// <summary>订阅内容ID(表ZL_SubscriptionCount)</summary>
        public int Reference_ID { get; set; }
        /// <summary>4:未付款 1:已订阅 0:关注</summary>
        public int Order_Type { get; set; }
        /// <summary>订阅期限(期数)</summary>
        public int Period { get; set; }
        public DateTime Order_Time { get; set; }
        public DateTime Start_Date { get; set; }
    }
}
