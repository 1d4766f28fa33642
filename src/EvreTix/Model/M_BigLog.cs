/*
 * Data holder for one bid-amount change on a content item, keyed by Cid and timed by Ctime; type
 * is the plain text add or minus, not an enum.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>竞标金额变动记录(表ZL_BigLog)</summary>
    public class M_BigLog
    {
        /// <summary>内容ID</summary>
        public int Cid { get; set; }
        public DateTime Ctime { get; set; }
        public int num { get; set; }
        public string title { get; set; }
        /// <summary>add或minus</summary>
        public string type { get; set; }
        /// <summary>内容录入者的会员ID</summary>
        public int userID { get; set; }
    }
}
