/*
 * Builds an XML-DSig transform that declares the XPath Filter 2.0 algorithm URI instead of the
 * plain XPath one. Create wraps a name in a "//" expression, loads it as the transform's inner
 * XML, and the GetInnerXml override then stamps the namespace and Filter attribute onto that
 * element.
 */
using System;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace LorveRo.Core.Common
{
    /// <summary>
    ///     http://www.ficora.fi/attachments/suomifi/5vlQwA5Je/FICORA_XAdES-T_suosit.pdf
    /// </summary>
    public class XmlDsigXPathTransformWithFilter : XmlDsigXPathTransform
    {
        public const string FilterAlgorithm = "http://www.w3.org/2002/06/xmldsig-filter2";
        private readonly string _filter;

        public XmlDsigXPathTransformWithFilter(string filter)
        {
            _filter = filter;
            // The base constructor sets its own Algorithm, so this overwrite is needed for the
            // filter2 URI to be reported.
            Algorithm = FilterAlgorithm;
        }

        public static XmlDsigXPathTransformWithFilter Create(string xPathString)
        {
            var doc = new XmlDocument();
            var xPathElement = doc.CreateElement("XPath", FilterAlgorithm);
            // For example, "Foo" becomes "//Foo", matching every element of that name anywhere in
            // the document.
            xPathElement.InnerText = string.Format("//{0}", xPathString);
            var transform = new XmlDsigXPathTransformWithFilter("intersect");
            // SelectNodes(".") wraps the single element in a one-item node list.
            transform.LoadInnerXml(xPathElement.SelectNodes("."));
            return transform;
        }

        protected override XmlNodeList GetInnerXml()
        {
            var innerXml = base.GetInnerXml();
            // GetInnerXml needs exactly one element to decorate.
            if (innerXml.Count != 1)
                throw new InvalidOperationException("NodeList must contain one item");

            var element = innerXml[0] as XmlElement;
            if (element == null)
                throw new InvalidOperationException("NodeList item must be an XmlElement");

            // SetAttribute replaces existing values, so repeated calls do not duplicate
            // attributes.
            element.SetAttribute("xmlns", FilterAlgorithm);
            element.SetAttribute("Filter", _filter);
            return innerXml;
        }
    }
}
