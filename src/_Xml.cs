using System.Xml;

namespace _m
{
    public class _Xml
    {
        /// <summary>
        /// Parses the XML text and returns the nodes that the XPath selects.
        /// </summary>
        public static XmlNodeList NodeList(string xml, string xpath)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectNodes(xpath);
        }
    }
}
