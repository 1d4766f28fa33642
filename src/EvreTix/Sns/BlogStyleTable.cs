/*
 * Data holder for one space style: an on/off state plus a template file path for each page type,
 * all null when no style row is found through SqlHelper.GetModel.
 */
using System;

namespace EvreTix.Sns
{
    /// <summary>空间风格(表ZL_Sns_BlogStyleTable):各页面的模板文件,路径相对于模板目录</summary>
    public class BlogStyleTable
    {
        /// <summary>1为开启</summary>
        public int StyleState { get; set; }
        public string UserIndexStyle { get; set; }
        public string LogStyle { get; set; }
        public string LogShowStyle { get; set; }
        public string PhotoStyle { get; set; }
        public string PhotoShowStyle { get; set; }
        public string PicShowStyle { get; set; }
        public string GroupStyle { get; set; }
        public string GroupShowStyle { get; set; }
        public string GroupTopicShow { get; set; }
    }
}
