/*
 * Cart batch that also records its seller; it inherits every M_CartPro field.
 */
namespace EvreTix.Model
{
    /// <summary>站外商品的购物车批次(表ZL_CartPro):另有卖家</summary>
    public class M_CartPros : M_CartPro
    {
        public string ProSeller { get; set; }
    }
}
