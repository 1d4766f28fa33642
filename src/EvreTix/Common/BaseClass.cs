/*
 * Static helpers for web pages: stripping SQL punctuation, HTML encoding, fixed-length string
 * cuts, Base64, DES and RSA decoding, and sending a file as a download. The decoders take Base64
 * text and return UTF-8 strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace EvreTix.Common
{
    public static class BaseClass
    {
        /// <summary>去掉可拼入SQL的引号、语句分隔与注释符</summary>
        public static string CheckInjection(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "";
            // The order of the replacements matters: "a'-;-b" loses the quote, then the semicolon,
            // which leaves "a--b", and removing the dash pair then gives "ab".
            return s.Replace("'", "").Replace(";", "").Replace("--", "").Replace("/*", "").Replace("*/", "");
        }

        public static string Htmlencode(string s)
        {
            return HttpUtility.HtmlEncode(s ?? "");
        }

        public static string Left(string s, int length)
        {
            if (string.IsNullOrEmpty(s))
                return "";
            // length must not be negative, or Substring throws. Left("abcdef", 3) gives "abc" and
            // Right("abcdef", 2) gives "ef".
            return s.Length <= length ? s : s.Substring(0, length);
        }

        public static string Right(string s, int length)
        {
            if (string.IsNullOrEmpty(s))
                return "";
            return s.Length <= length ? s : s.Substring(s.Length - length);
        }

        public static string FromBase64String(string s)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(s ?? ""));
        }

        /// <summary>解开以密钥DES加密并Base64编码的字符串,密钥的MD5前8字节为Key,后8字节为IV</summary>
        public static string Decode(string s, string key)
        {
            // An MD5 hash is always 16 bytes, exactly enough for the 8-byte DES key plus the
            // 8-byte IV.
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
            byte[] key8 = new byte[8], iv = new byte[8];
            Array.Copy(hash, 0, key8, 0, 8);
            Array.Copy(hash, 8, iv, 0, 8);
            using (DES des = DES.Create())
            {
                byte[] data = Convert.FromBase64String(s ?? "");
                // DES.Create uses CBC mode with PKCS7 padding by default, and a wrong key usually
                // fails the padding check with a CryptographicException.
                return Encoding.UTF8.GetString(des.CreateDecryptor(key8, iv).TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>以XML格式的RSA私钥解开Base64编码的密文</summary>
        public static string RSADecrypt(string s, string key)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(key);
                // false selects PKCS#1 v1.5 padding, and the XML key must include the private
                // parameters for Decrypt to work.
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(s ?? ""), false));
            }
        }

        /// <summary>以附件形式发送文件,fileName为空时用文件本身的名称</summary>
        public static void DownloadFile(string physicalPath, string fileName)
        {
            HttpResponse response = HttpContext.Current.Response;
            if (!File.Exists(physicalPath))
            {
                function.WriteErrMsg("文件不存在！");
            }
            if (string.IsNullOrEmpty(fileName))
                fileName = Path.GetFileName(physicalPath);
            // The response is cleared before the headers so that buffered page output stays out of
            // the file. UrlEncode keeps non-ASCII names intact in the header.
            response.Clear();
            response.ContentType = "application/octet-stream";
            response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(fileName, Encoding.UTF8));
            response.WriteFile(physicalPath);
            response.End();
        }
    }
}
