/*
 * Strips a fixed set of quote, markup, SQL and wildcard characters, then trims: "<b>50%" becomes
 * "b50".
 */
using System;

namespace EvreTix.Common
{
    public static class DataSecurity
    {
        /// <summary>去掉可用于注入或破坏页面的字符</summary>
        public static string FilterBadChar(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            foreach (string bad in new string[] { "'", "\"", "<", ">", ";", "--", "\\", "%" })
                value = value.Replace(bad, "");
            return value.Trim();
        }
    }
}
