/*
 * Lenient conversions: null, DBNull and unparsable text return 0, false or DateTime.MinValue
 * instead of raising an error.
 */
using System;

namespace EvreTix.Common
{
    /// <summary>数据类型转换:空值或无法转换时返回0、false或DateTime.MinValue</summary>
    public static class DataConverter
    {
        public static int CLng(object value)
        {
            int result;
            if (value == null || value == DBNull.Value)
                return 0;
            if (int.TryParse(value.ToString(), out result))
                return result;
            // Text that is not a whole number goes through double and is truncated: "12.7" gives
            // 12 and "-3.9" gives -3, while "1e10" is out of range and gives 0.
            double number = CDouble(value);
            return number > int.MaxValue || number < int.MinValue ? 0 : (int)number;
        }

        public static double CDouble(object value)
        {
            double result;
            if (value == null || value == DBNull.Value || !double.TryParse(value.ToString(), out result))
                return 0;
            return result;
        }

        public static decimal CDecimal(object value)
        {
            decimal result;
            if (value == null || value == DBNull.Value || !decimal.TryParse(value.ToString(), out result))
                return 0;
            return result;
        }

        public static DateTime CDate(object value)
        {
            DateTime result;
            if (value == null || value == DBNull.Value || !DateTime.TryParse(value.ToString(), out result))
                return DateTime.MinValue;
            return result;
        }

        public static bool CBool(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            // Case and surrounding spaces are ignored, so " Yes " counts as true; any other word
            // is false.
            value = value.Trim().ToLower();
            return value == "true" || value == "1" || value == "yes" || value == "on";
        }
    }
}
