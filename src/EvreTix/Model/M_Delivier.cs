/*
 * Data holder for one delivery method: its row id and its fee.
 */
namespace EvreTix.Model
{
    /// <summary>送货方式(表ZL_Delivier,名称在列deliname)</summary>
    public class M_Delivier
    {
        public int id { get; set; }
        /// <summary>运费(元)</summary>
        public double delitype { get; set; }
    }
}
