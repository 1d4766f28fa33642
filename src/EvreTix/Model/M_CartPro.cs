/*
 * Data holder for one product batch in a cart; Orderlistid stays at the int default of 0 until the
 * batch is tied to an order.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>购物车商品批次(表ZL_CartPro),下单后Orderlistid为订单ID</summary>
    public class M_CartPro
    {
        public int ID { get; set; }
        public int CartID { get; set; }
        public int ProID { get; set; }
        public int Pronum { get; set; }
        /// <summary>单价</summary>
        public double Shijia { get; set; }
        /// <summary>该批次总价</summary>
        public double AllMoney { get; set; }
        /// <summary>单位</summary>
        public string Danwei { get; set; }
        public string Proname { get; set; }
        public string Username { get; set; }
        /// <summary>捆绑的商品ID列表</summary>
        public string Bindpro { get; set; }
        public string Attribute { get; set; }
        public string FarePrice { get; set; }
        public int Orderlistid { get; set; }
        public DateTime Addtime { get; set; }
        /// <summary>
        /// If this is filled by SqlHelper.GetModel, a NULL column leaves DateTime.MinValue here, so
        /// test for that value rather than for null.
        /// </summary>
        public DateTime EndTime { get; set; }
    }
}
