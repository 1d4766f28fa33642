/*
 * Data holder for one shopping cart row. ID is the table key, Cartid is the cart number, and the
 * totals are stored values that this class does not compute.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>购物车(表ZL_Cart),Cartid为Cookie中的购物车编号</summary>
    public class M_Cart
    {
        public int ID { get; set; }
        public string Cartid { get; set; }
        public int userid { get; set; }
        public string Username { get; set; }
        public DateTime Addtime { get; set; }
        public string Getip { get; set; }
        /// <summary>商品总数量</summary>
        public int Pronum { get; set; }
        /// <summary>总金额</summary>
        public double AllMoney { get; set; }
        public double AllIntegral { get; set; }
        public string FarePrice { get; set; }
    }
}
