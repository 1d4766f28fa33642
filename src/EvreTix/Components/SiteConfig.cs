/*
 * Turns appSettings entries into small typed settings objects. Every property read builds a new
 * object and reads the configuration again, so a changed web.config value shows up on the next
 * access. Callers that need several fields should keep one instance.
 */
using System;
using System.Configuration;
using EvreTix.Common;

namespace EvreTix.Components
{
    /// <summary>站点设置,读自web.config的appSettings</summary>
    public static class SiteConfig
    {
        private static string Get(string key)
        {
            // A missing key gives null, which is mapped to an empty string, so none of the string
            // settings is ever null.
            return ConfigurationManager.AppSettings[key] ?? "";
        }

        public static SiteInfo SiteInfo
        {
            get { return new SiteInfo { SiteName = Get("SiteName"), SiteUrl = Get("SiteUrl") }; }
        }

        public static SiteOption SiteOption
        {
            get { return new SiteOption { UploadDir = Get("UploadDir"), TemplateDir = Get("TemplateDir") }; }
        }

        public static ShopConfig ShopConfig
        {
            get { return new ShopConfig { OrderNum = DataConverter.CDecimal(Get("OrderNum")) }; }
        }

        public static DeliverConfig DeliverConfig
        {
            get { return new DeliverConfig { City = Get("DeliverCity") }; }
        }

        public static UserConfig UserConfig
        {
            get { return new UserConfig { PointName = Get("PointName") }; }
        }
    }

    public class SiteInfo
    {
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }
    }

    public class SiteOption
    {
        public string UploadDir { get; set; }
        public string TemplateDir { get; set; }
    }

    public class ShopConfig
    {
        /// <summary>最低订单金额</summary>
        public decimal OrderNum { get; set; }
    }

    public class DeliverConfig
    {
        public string City { get; set; }
    }

    public class UserConfig
    {
        public string PointName { get; set; }
    }
}
