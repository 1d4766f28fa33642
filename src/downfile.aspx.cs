/*
 * Sends an upload-folder file named by an encoded link. The download server chosen by sid supplies
 * the decoding mode, key, allowed groups and time-limit settings. rooturl is decoded as Base64
 * (1), by keyed Decode (2) or by RSA (3). With time control on, the decoded text is "address|time"
 * and is refused once time plus UpTimeuti minutes has passed. The site's own scheme and host are
 * stripped from the address, and MapUploadPath limits it to the upload directory before
 * DownloadFile.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.Components;
using System.IO;

public partial class downfile : System.Web.UI.Page
{
    B_Content conll = new B_Content();
    B_Model mll = new B_Model();
    B_ModelField mfll = new B_ModelField();
    private B_User ull = new B_User();
    protected void Page_Load(object sender, EventArgs e)
    {
        string strrooturl = "";
        if (Request.QueryString["rooturl"] != null)
        {

            strrooturl = BaseClass.Htmlencode(Request.QueryString["rooturl"]);
        }
        string strsid = "";
        if (Request.QueryString["sid"] != null)
        {
            strsid = Request.QueryString["sid"];
        }
        string strmodid = "";
        if (Request.QueryString["mod"] != null)
        {
            strmodid = Request.QueryString["mod"];

        }
        string strItemId = "";
        if (Request.QueryString["itemid"] != null)
        {
            strItemId = Request.QueryString["itemid"];

        }
        string strFid = "";
        if (Request.QueryString["fid"] != null)
        {
            strFid = Request.QueryString["fid"];

        }
        int serverid = DataConverter.CLng(strsid);
        B_DownServer b_D = new B_DownServer();
        EvreTix.Model.M_DownServer newinfo = b_D.GetDownServerByid(serverid);
        int UrlCode = newinfo.UrlEncrypt;
        string UrlKey = newinfo.EncryptKey;
        DateTime UrlTime = newinfo.Encryptime;
        int TimeControl = newinfo.TimeEncrypt;
        int TimeCode = newinfo.UpTimeuti;
        string readroot = newinfo.ReadRoot;
        if (!string.IsNullOrEmpty(readroot))
        {
            // Wrapping both sides in commas makes the match whole-id: ReadRoot "1,3" becomes
            // ",1,3,", which contains ",3," for group 3 but not ",13," for group 13.
            string flag = "," + ull.GetLogin().GroupID + ",";
            readroot = "," + readroot + ",";
            if (readroot.IndexOf(flag) == -1)
            {

                function.WriteErrMsg("<li>您的权限不够,无法下载此文件！");
                Response.End();
            }
        }
        string url = "";
        string[] thiscode;
        string decode;
        DateTime thistime;
        string rooturl, url1, url2;
        // Any other UrlEncrypt value leaves url empty.
        switch (UrlCode)
        {
            case 1:
                url = BaseClass.FromBase64String(strrooturl);
                break;
            case 2:
                url = BaseClass.Decode(strrooturl, UrlKey);
                break;
            case 3:
                url = BaseClass.RSADecrypt(strrooturl, UrlKey);
                break;
        }
        if (TimeControl == 1)
        {
            // Without a '|' in the decoded text, nothing is sent and no error is written.
            if (url.IndexOf("|") > -1)
            {
                thiscode = url.Split(new char[] { '|' });
                decode = thiscode[0];
                thistime = DataConverter.CDate(thiscode[1]);
                if (thistime.AddMinutes(TimeCode) < System.DateTime.Now)
                {
                    function.WriteErrMsg("文件读取错误！");
                    Response.End();
                }
                rooturl = Request.Url.AbsoluteUri.Replace(Request.Url.PathAndQuery, "");
                decode = decode.Replace(rooturl, "");
                BaseClass.DownloadFile(MapUploadPath(decode), "");

            }
        }
        else
        {
            url1 = url;
            url2 = Request.Url.AbsoluteUri.Replace(Request.Url.PathAndQuery, "");
            url1 = url1.Replace(url2, "");
            BaseClass.DownloadFile(MapUploadPath(url1), "");
        }
    }

    /// <summary>站内地址的物理路径,只限上传目录内的文件;其外的返回空(文件不存在)</summary>
    private string MapUploadPath(string url)
    {
        string folder = Path.GetFullPath(Server.MapPath("~/" + SiteConfig.SiteOption.UploadDir.Trim('/') + "/"));
        // Both paths are made full, so ".." segments are resolved before the prefix comparison.
        string path = Path.GetFullPath(Server.MapPath(url));
        return path.StartsWith(folder) ? path : "";
    }
}
