/*
 * Data holder for a download server's URL protection settings; UrlEncrypt decides how EncryptKey
 * is used, and UpTimeuti matters only when TimeEncrypt is 1.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>下载服务器(表ZL_DownServer)</summary>
    public class M_DownServer
    {
        /// <summary>下载地址的加密方式:1 Base64,2 以密钥DES加密,3 RSA(EncryptKey为XML私钥)</summary>
        public int UrlEncrypt { get; set; }
        public string EncryptKey { get; set; }
        /// <summary>密钥设定时间</summary>
        public DateTime Encryptime { get; set; }
        /// <summary>1:地址为"路径|时间",超过UpTimeuti分钟失效</summary>
        public int TimeEncrypt { get; set; }
        public int UpTimeuti { get; set; }
        /// <summary>可下载的会员组ID,逗号分隔,空为不限</summary>
        public string ReadRoot { get; set; }
    }
}
