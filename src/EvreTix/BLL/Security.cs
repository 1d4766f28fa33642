/*
 * Turns a promotion link's query string back into text through StringHelper.Base64StringDecode.
 */
using EvreTix.Common;

namespace EvreTix.BLL
{
    /// <summary>推广链接的参数以Base64编码传递</summary>
    public class Security
    {
        public string DecryptQueryString(string s)
        {
            return StringHelper.Base64StringDecode(s);
        }
    }
}
