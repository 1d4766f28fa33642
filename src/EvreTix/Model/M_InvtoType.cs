/*
 * Data holder for one invoice type; for example, Invto 5 means 5 percent extra.
 */
namespace EvreTix.Model
{
    /// <summary>发票类型(表ZL_InvtoType,名称在列InvtoType)</summary>
    public class M_InvtoType
    {
        public int ID { get; set; }
        /// <summary>开发票加收的百分比</summary>
        public double Invto { get; set; }
    }
}
