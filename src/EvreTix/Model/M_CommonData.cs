/*
 * Data holder for a content item's bidding fields; IsBid takes 0, 1 or 2, and ComplianceUserList
 * is one comma-separated string that callers must split themselves.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>内容(表ZL_CommonModel)</summary>
    public class M_CommonData
    {
        public int GeneralID { get; set; }
        /// <summary>录入者的用户名</summary>
        public string Inputer { get; set; }
        /// <summary>竞标:0不竞标,1竞标中,2竞标结束</summary>
        public int IsBid { get; set; }
        /// <summary>合格投标会员的ID,逗号分隔</summary>
        public string ComplianceUserList { get; set; }
        /// <summary>中标会员的ID</summary>
        public int SuccessfulUserID { get; set; }
        /// <summary>竞标金额</summary>
        public double BidMoney { get; set; }
    }
}
