/*
 * Turns the extra order fields defined for an order type into HTML form rows, and stores posted
 * values for each order. GetHtmlOrder names each input txt_ plus the field name, so a page can
 * read it back by that key. UpdateModelByOId finds the order by its number and hands the rows to
 * UpdateOrderFile, which keeps one value row per field name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using EvreTix.Common;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    /// <summary>订单附加字段:定义在表ZL_OrderBaseField(按订单类型Type),每个订单的值在表ZL_OrderFieldValue</summary>
    public class B_OrderBaseField
    {
        /// <summary>订单类型的附加字段,按OrderID排序</summary>
        public DataTable Select_Type(int type)
        {
            // FieldID breaks ties between fields that share an OrderID, so the row order stays
            // stable.
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_OrderBaseField WHERE Type=@Type ORDER BY OrderID, FieldID", new SqlParameter("@Type", type));
        }

        /// <summary>附加字段的表单行,每字段一行(CRLF换行),输入框名为txt_字段名</summary>
        public string GetHtmlOrder(int type)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in Select_Type(type).Rows)
            {
                string name = "txt_" + dr["FieldName"];
                string fieldType = dr["FieldType"].ToString();
                sb.Append("<tr class=\"tdbg\">\r\n<td align=\"right\" class=\"tdbgleft\">" + HttpUtility.HtmlEncode(dr["FieldAlias"].ToString()) + "</td><td>");
                // Only the two multi-line types get a textarea; every other type, including
                // unknown ones, falls back to a one-line input.
                if (fieldType == "MultipleTextType" || fieldType == "MultipleHtmlType")
                    sb.Append("<textarea name=\"" + name + "\" rows=\"4\" cols=\"50\"></textarea>");
                else
                    sb.Append("<input type=\"text\" name=\"" + name + "\" />");
                if (DataConverter.CBool(dr["IsNotNull"].ToString()))
                    sb.Append(" <font color=\"red\">*</font>");
                sb.Append("</td>\r\n</tr>\r\n");
            }
            return sb.ToString();
        }

        /// <summary>保存订单的附加字段值;fields有列FieldName、FieldValue,同名的旧值被替换</summary>
        public bool UpdateOrderFile(int orderId, int type, DataTable fields)
        {
            foreach (DataRow dr in fields.Rows)
            {
                SqlParameter[] sp = new SqlParameter[] {
                    new SqlParameter("@OrderID", orderId), new SqlParameter("@Type", type),
                    new SqlParameter("@FieldName", dr["FieldName"].ToString()), new SqlParameter("@FieldValue", dr["FieldValue"]) };
                // The delete and the insert run in one batch, so saving a field twice leaves one
                // row for that name, not two.
                SqlHelper.ExecuteSql("DELETE FROM ZL_OrderFieldValue WHERE OrderID=@OrderID AND Type=@Type AND FieldName=@FieldName; INSERT INTO ZL_OrderFieldValue (OrderID, Type, FieldName, FieldValue) VALUES (@OrderID, @Type, @FieldName, @FieldValue)", sp);
            }
            return true;
        }

        /// <summary>按订单号保存附加字段值(fields为Select_Type的结果加列FieldValue),成功时返回空串</summary>
        public string UpdateModelByOId(DataTable fields, string orderNo)
        {
            DataTable order = new B_OrderList().GetOrderbyOrderNo(orderNo);
            if (order.Rows.Count == 0)
                return "订单" + orderNo + "不存在";
            // The type comes from the first row's Type column; with no rows it is 0 and
            // UpdateOrderFile has nothing to loop over.
            UpdateOrderFile(DataConverter.CLng(order.Rows[0]["id"]), fields.Rows.Count == 0 ? 0 : DataConverter.CLng(fields.Rows[0]["Type"]), fields);
            return "";
        }
    }
}
