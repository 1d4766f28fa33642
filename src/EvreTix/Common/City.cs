/*
 * Builds province, city and county lists from an XML file, loading the file again on every call.
 * Each query is an XPath under /SystemData; a code with no matching element gives an empty list,
 * and a missing attribute reads as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace EvreTix.Common
{
    /// <summary>省、市、县(区)列表,读自SystemData.xml(Province/City/County元素,属性code、name)</summary>
    public class City
    {
        private static XmlNodeList Nodes(string xmlPath, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);
            return doc.SelectNodes(xpath);
        }

        public List<province> readProvince(string xmlPath)
        {
            List<province> list = new List<province>();
            foreach (XmlElement e in Nodes(xmlPath, "/SystemData/Province"))
                list.Add(new province { name = e.GetAttribute("name"), code = e.GetAttribute("code") });
            return list;
        }

        /// <summary>省的城市,城市代码为"省代码:市代码"</summary>
        public List<Pcity> ReadCity(string xmlPath, string provinceCode)
        {
            List<Pcity> list = new List<Pcity>();
            foreach (XmlElement e in Nodes(xmlPath, "/SystemData/Province[@code='" + provinceCode + "']/City"))
                list.Add(new Pcity { name = e.GetAttribute("name"), code = provinceCode + ":" + e.GetAttribute("code") });
            return list;
        }

        public List<County> ReadCountyByCity(string xmlPath, string provinceCode, string cityCode)
        {
            List<County> list = new List<County>();
            foreach (XmlElement e in Nodes(xmlPath, "/SystemData/Province[@code='" + provinceCode + "']/City[@code='" + cityCode + "']/County"))
                list.Add(new County { name = e.GetAttribute("name"), code = e.GetAttribute("code") });
            return list;
        }
    }
}
