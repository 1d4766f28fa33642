/*
 * Data holder for one order row, with customer, address, invoice, money and status fields and no
 * behaviour. SqlHelper.GetModel, Insert and Update pair properties with columns by name, ignoring
 * case. Renaming a property therefore silently drops that column from those calls.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>订单(表ZL_OrderInfo);购物车与购物车商品只以ID/编号关联</summary>
    public class M_OrderList
    {
        /// <summary>订单号的类型(B_OrderList.CreateOrderNo)</summary>
        public enum OrderEnum
        {
            /// <summary>结算页生成的订单</summary>
            OrderList,
            /// <summary>购物车直接生成的订单</summary>
            Cart
        }

        public int id { get; set; }
        public string OrderNo { get; set; }
        public int Ordertype { get; set; }
        public int Userid { get; set; }
        public string AddUser { get; set; }
        /// <summary>
        /// If this is read through SqlHelper.GetModel, a NULL AddTime is skipped and
        /// DateTime.MinValue remains.
        /// </summary>
        public DateTime AddTime { get; set; }
        public string Receiver { get; set; }
        public string Reuser { get; set; }
        public string Rename { get; set; }
        public string Jiedao { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string ZipCode { get; set; }
        public int Mobile { get; set; }
        public string MobileNum { get; set; }
        public string Guojia { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string Shengfen { get; set; }
        public string Chengshi { get; set; }
        public string Diqu { get; set; }
        public int Payment { get; set; }
        public int Delivery { get; set; }
        public int Deliverytime { get; set; }
        public string Invoice { get; set; }
        public int Invoiceneeds { get; set; }
        public int InvoType { get; set; }
        public int Outstock { get; set; }
        public string Ordermessage { get; set; }
        public string Merchandiser { get; set; }
        public string Internalrecords { get; set; }
        /// <summary>
        /// This is a bool; when it is filled by SqlHelper.GetModel, Convert.ChangeType turns a
        /// nonzero integer column into true and 0 into false.
        /// </summary>
        public bool IsCount { get; set; }
        public double Ordersamount { get; set; }
        public double Receivablesamount { get; set; }
        public double Specifiedprice { get; set; }
        public double Freight { get; set; }
        public string Freight_remark { get; set; }
        public double Balance_price { get; set; }
        public string Balance_remark { get; set; }
        public int Developedvotes { get; set; }
        /// <summary>
        /// The status fields below are raw int codes, and this class defines no enum for them.
        /// </summary>
        public int OrderStatus { get; set; }
        public int Paymentstatus { get; set; }
        public int StateLogistics { get; set; }
        public int Signed { get; set; }
        public int Settle { get; set; }
        public int Aside { get; set; }
        public int Suspended { get; set; }
        public int Integral { get; set; }
        public int Promoter { get; set; }
    }
}
