/*
 * Fills a Word XML template with query-string values and sends it as a .doc download. jsonData is
 * a comma-separated list of key:value pairs. Each pair replaces every "$key<" in the template text
 * with "value<", so a placeholder only matches where it ends right before a tag.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Common;
using System.Xml;
using System.IO;

public partial class test_OutToWord : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        string template = Request.QueryString["template"];
        string strjson = Request.QueryString["jsonData"];
        string[] jsonDatas = (strjson ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (string.IsNullOrEmpty(template) || jsonDatas.Length < 1)
        {
            return;
        }
        ReplyWord(template, jsonDatas);
    }
    public void ReplyWord(string templateName, string[] jsonData)
    {
        string folder = Path.GetFullPath(Server.MapPath("~/UploadFiles/Template/"));
        string filePath = Path.GetFullPath(Path.Combine(folder, templateName + ".xml"));
        // Both paths are made full before the prefix test, so a template name with ".." cannot
        // reach a file outside the template folder.
        if (!File.Exists(filePath) || !filePath.StartsWith(folder))
        {
            function.WriteErrMsg("模板:" + templateName + "不存在");
        }
        HttpResponse response = this.Page.Response;
        response.Clear();
        response.Buffer = true;
        response.ContentEncoding = System.Text.Encoding.GetEncoding("utf-8");
        response.AddHeader("Content-disposition", "attachment; filename=" + HttpUtility.UrlEncode(templateName+".doc", System.Text.Encoding.UTF8));

        response.ContentType = "application/msword";
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities named in the template are not fetched while
        // loading.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(filePath);
        string inner = xmlDoc.InnerXml;
        for (int i = 0; i < jsonData.Length; i++)
        {
            string item = jsonData[i];

            // For "name:Tom", "$name<" becomes "Tom<"; only the parts before and after the first
            // colon are used.
            string[] arr = item.Split(new char[] { ':' });
            inner = inner.Replace("$" + arr[0] + "<", arr[1] + "<");
        }
        response.Write(inner);
        response.End(); 
    }
}
