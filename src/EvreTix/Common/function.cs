/*
 * Web helpers bound to the current HttpContext: one writes an error page and ends the response,
 * one turns off client and proxy caching, and one reads a named node's text from an XML node list.
 */
using System;
using System.Web;
using System.Xml;

namespace EvreTix.Common
{
    public static class function
    {
        /// <summary>输出错误提示并结束响应</summary>
        public static void WriteErrMsg(string msg)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "text/html";
            response.Write("<html><head><meta charset=\"utf-8\" /><title>错误信息</title></head><body><div class=\"errmsg\">" + msg + "</div><a href=\"javascript:history.back();\">返回上一页</a></body></html>");
            // End stops processing of the request, so nothing the caller writes after this call
            // reaches the client.
            response.End();
        }

        public static void SetPageNoCache()
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Cache.SetNoStore();
            response.Expires = 0;
        }

        /// <summary>节点列表中指定名称节点的文本,没有时为空串</summary>
        public static string GetXmlNode(XmlNodeList nodes, string name)
        {
            foreach (XmlNode node in nodes)
            {
                // The match is exact and case-sensitive on Name and only checks the list's own
                // nodes; the first match wins.
                if (node.Name == name)
                    return node.InnerText;
            }
            return "";
        }
    }
}
