using System;

namespace EvreTix.Sns
{
    /// <summary>会员的个人空间(表ZL_Sns_BlogTable)</summary>
    public class blogTable
    {
        /// <summary>空间所用风格(表ZL_Sns_BlogStyleTable的ID)</summary>
        public int StyleID { get; set; }
    }
}
