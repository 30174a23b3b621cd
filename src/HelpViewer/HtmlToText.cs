using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// Turns a topic's XHTML into the plain text that the full-text search looks in. Scripts, styles
    /// and the elements whose class or id is in IgnoreClasses / IgnoreIds are left out. An instance
    /// is not thread-safe: each thread uses its own.
    /// </summary>
    public class HtmlToText
    {
        public static readonly HashSet<string> IgnoreClasses = new HashSet<string>();
        public static readonly HashSet<string> IgnoreIds = new HashSet<string>();

        static readonly HashSet<string> BlockElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "p", "div", "br", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "td", "th", "table", "pre", "dt", "dd", "title"
        };
        static readonly Regex WhiteSpace = new Regex(@"\s+");

        readonly StringBuilder fText = new StringBuilder();

        public string Convert(string html)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(html);
            fText.Clear();
            AddNode(doc.DocumentElement);
            return WhiteSpace.Replace(fText.ToString(), " ").Trim();
        }

        void AddNode(XmlNode node)
        {
            if (node is XmlText || node is XmlCDataSection || node is XmlWhitespace || node is XmlSignificantWhitespace)
            {
                fText.Append(node.Value);
                return;
            }
            if (!(node is XmlElement element)) return;
            string name = element.LocalName.ToLower();
            if (name == "script" || name == "style" || IgnoreIds.Contains(element.GetAttribute("id"))) return;
            foreach (string className in element.GetAttribute("class").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (IgnoreClasses.Contains(className)) return;
            }
            foreach (XmlNode child in element.ChildNodes)
            {
                AddNode(child);
            }
            if (BlockElements.Contains(name)) fText.Append('\n');
        }
    }
}
