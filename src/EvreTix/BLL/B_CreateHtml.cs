/*
 * Fills the two site tags of a template from SiteConfig.SiteInfo; every other tag is left as
 * written.
 */
using System;
using EvreTix.Components;

namespace EvreTix.BLL
{
    public class B_CreateHtml
    {
        /// <summary>把模板中的站点标签({$SiteName/}、{$SiteUrl/})换成站点设置</summary>
        public string CreateHtml(string template, int nodeId, int itemId, string pageIndex)
        {
            SiteInfo site = SiteConfig.SiteInfo;
            return template.Replace("{$SiteName/}", site.SiteName).Replace("{$SiteUrl/}", site.SiteUrl);
        }
    }
}
