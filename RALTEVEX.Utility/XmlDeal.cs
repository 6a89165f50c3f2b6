/*
 * Reads XML configuration with LINQ to XML. It loads a document, gets a named top-level element,
 * and turns an element's children into a name-to-text dictionary. The first two throw a plain
 * Exception with a fixed message when the file or the element is missing.
 */
using System.Xml.Linq;
using System.IO;
using System;
using System.Collections.Generic;

namespace RALTEVEX.Utility
{
    public static class XmlDeal
    {
        public static XDocument GetXDocument(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new Exception(string.Format("设备配置文件{0}不存在", fileName));
            }

            return XDocument.Load(fileName);
        }

        public static XElement GetXElement(XDocument xdoc, string elementName)
        {
            // On an XDocument, Element only finds the root element by name. The error text always
            // names IocFactory, whatever elementName is.
            XElement xelement = xdoc.Element(elementName);
            if (xelement == null)
            {
                throw new Exception("设备配置文件内容错误,找不到设备实现配置信息节点(IocFactory)");
            }

            return xelement;
        }

        /// <summary>
        /// 获取XML对应的sub-Key-Value值
        /// </summary>
        /// <param name="xelement">XML具体的Element</param>
        /// <returns>对应的sub-Key-Value值</returns>
        public static Dictionary<string, object> GetXmlChildToDic(XElement xelement)
        {
            if (xelement == null)
            {
                return null;
            }

            var xchilrends = xelement.Elements();
            if (xchilrends == null)
            {
                return null;
            }

            var dicChildKeyValue = new Dictionary<string, object>();
            foreach (var item in xchilrends)
            {
                // Keys are local names, so namespaces are dropped. Add throws on duplicate child
                // names, e.g. two <Port> children. Each value is the child's full concatenated
                // text.
                dicChildKeyValue.Add(item.Name.LocalName, item.Value);
            }

            return dicChildKeyValue;
        }
    }
}
