/*
 * Product with the extra fields recorded for an item from outside the site, including its web
 * address and seller.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>站外商品(购物车页面按外部提交建立,表ZL_Commodities):M_Product之外的字段</summary>
    public class M_Products : M_Product
    {
        public int Class { get; set; }
        /// <summary>商品网址</summary>
        public string Procontent { get; set; }
        /// <summary>卖家</summary>
        public string ProSeller { get; set; }
        public string BarCode { get; set; }
        public int ServerType { get; set; }
        public int Properties { get; set; }
        public int StockDown { get; set; }
        public int Dengji { get; set; }
        /// <summary>站外商品的单价</summary>
        public new double Wholesaleone { get; set; }
        public int AllClickNum { get; set; }
        public DateTime UpdateTime { get; set; }
        public string AddUser { get; set; }
        public int DownCar { get; set; }
        public DateTime AddTime { get; set; }
        public int Istrue { get; set; }
        public int Isgood { get; set; }
        public int MakeHtml { get; set; }
        public int isnew { get; set; }
    }
}
