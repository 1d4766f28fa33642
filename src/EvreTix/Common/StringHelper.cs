/*
 * Two string utilities: a slice of an MD5 hex digest, and a Base64 decoder that returns an empty
 * string instead of throwing on bad input.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace EvreTix.Common
{
    public static class StringHelper
    {
        /// <summary>取字符串MD5值(32位小写十六进制)中从start起的length位</summary>
        public static string MD5A(string input, int start, int length)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
                // BitConverter gives uppercase pairs joined by dashes, and removing the dashes and
                // lowering the case leaves 32 hex characters, so start plus length must not exceed
                // 32; start 8 with length 16 returns the middle 16.
                return BitConverter.ToString(hash).Replace("-", "").ToLower().Substring(start, length);
            }
        }

        public static string Base64StringDecode(string input)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(input ?? ""));
            }
            catch (FormatException)
            {
                return "";
            }
        }
    }
}
