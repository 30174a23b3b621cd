using System;
using System.Collections.Generic;
using System.Xml;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// Params and results for ConvertHelpXmlToHtml()
    /// </summary>
    public class HVConvertHelpHtmlParams
    {
        /// <summary>
        /// Image files referenced by the document (loaded by Any method).
        /// Image files will have already been copied to output folder.
        /// </summary>
        public List<string> Images = new List<string>();

        /// <summary>
        /// Optimization (usually true): convert zoomed images &lt;img&gt; to &lt;map&gt; and cut images (faster, less memory).
        /// Must be false for real HiDpi monitors: keep initial images intact.
        /// </summary>
        public Boolean ZoomImagesIfDpi = true;

        public XmlWriterSettings TopicWriterSettings;

        public string DocUri;
    }
}
