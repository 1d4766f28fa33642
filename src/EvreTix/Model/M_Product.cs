/*
 * Data holder for one product row: naming, pricing, stock and sale-mode fields, plus a nested
 * ClassType enum. Several fields are free-form strings whose format is set by the code that writes
 * them. M_Products derives from this class and hides Wholesaleone with a double.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>商品(表ZL_Commodities)</summary>
    public class M_Product
    {
        public int ID { get; set; }
        public string Proname { get; set; }
        public string ProCode { get; set; }
        public string Proinfo { get; set; }
        public string ProUnit { get; set; }
        public string Thumbnails { get; set; }
        public int ModelID { get; set; }
        public int ProClass { get; set; }
        public int Propeid { get; set; }
        public int Priority { get; set; }
        public int Stock { get; set; }
        public int Sales { get; set; }
        public int Allowed { get; set; }
        public int JisuanFs { get; set; }
        public int Quota { get; set; }
        public int DownQuota { get; set; }
        public int Wholesales { get; set; }
        public string Wholesalesinfo { get; set; }
        /// <summary>
        /// M_Products hides this with a double of the same name. Code that holds an M_Products
        /// through an M_Product reference reads this int. SqlHelper's mapping leaves it 0 for such
        /// objects, because it finds the derived property first.
        /// </summary>
        public int Wholesaleone { get; set; }
        public int Recommend { get; set; }
        public int Rateset { get; set; }
        public double Rate { get; set; }
        public double ShiPrice { get; set; }
        public double LinPrice { get; set; }
        public int PointVal { get; set; }
        public string FarePrice { get; set; }
        public int ProjectType { get; set; }
        public int ProjectPronum { get; set; }
        public double ProjectMoney { get; set; }
        public string PesentNames { get; set; }
        public string Preset { get; set; }
        public int Integral { get; set; }
        public int IntegralNum { get; set; }
        public string FestPeriod { get; set; }
        public double FestlPrice { get; set; }
        public int bookDay { get; set; }
        public double BookPrice { get; set; }
        public string UserPrice { get; set; }
        public int UserType { get; set; }
        public string ColonelTime { get; set; }
        public double ColoneDeposit { get; set; }
        public int Sold { get; set; }
        public int GuessType { get; set; }
        public string GuessXML { get; set; }

        /// <summary>商品类别(ProClass)</summary>
        public enum ClassType
        {
            /// <summary>云购物车商品</summary>
            Cart = 5
        }
    }
}
