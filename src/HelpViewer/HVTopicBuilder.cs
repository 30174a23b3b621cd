/*
 * Builds the list of help topics for one archive and links them into a table-of-contents tree.
 * LoadTopics first tries an XML index file cached next to the help file. It accepts that file only
 * when its version, the help file's length and write time, and the title settings recorded in it
 * all match the current ones. Otherwise it parses every HTML entry of the archive, sorts the
 * topics by TOC order and writes a new index, so the next load takes the fast path. Item
 * attributes are read back through a static table of setters indexed by the two digits in each
 * attribute name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

namespace EvteRio.HelpViewer
{
    // Help Viewer topic index builder class

    public class HVTopicBuilder
    {
        /// <summary>
        /// Supplies both the entries parsed on the slow path and the help file path used for the
        /// index file name and the length and time check.
        /// </summary>
        private readonly IHVArchive FArchive;


        /// <summary>
        /// An index file whose FileVersion differs from this value is rejected and rebuilt.
        /// </summary>
        const string HvidxSupportedVersion = "1.3";

        const string HvidxRootName = @"HVHelpTopics";
        const string HvidxRootAttrNameFileVersion = @"FileVersion";
        const string HvidxRootAttrNameHelpFileLength = @"HelpFileLength";
        const string HvidxRootAttrNameHelpFileTime = @"HelpFileTime";
        const string HvidxRootAttrNameIndexFileTime = @"IndexFileTime";
        const string HvidxRootAttrNameTitleElementId = @"TitleElementId";
        const string HvidxRootAttrNameBuiltWithSandcastle = @"BuiltWithSandcastle";

        const string HvidxItemName = @"Item";

        /// <summary>
        /// Characters 1 and 2 of each item attribute name are its index in HvidxItemAttrProcs:
        /// "F01Title" maps to 1 and "F16TocOrdr" to 16. A new attribute needs unused digits below
        /// the table's length and a registration in the static constructor.
        /// </summary>
        const string HvidxItemAttrNameTitle = @"F01Title";
        const string HvidxItemAttrNameFullName = @"F02Uri";
        const string HvidxItemAttrNameHelpId = @"F03Id";
        const string HvidxItemAttrNameHelpKeywords = @"F04Kwrd";
        const string HvidxItemAttrNameHelpF1 = @"F05F1";
        const string HvidxItemAttrNameH1 = @"F06H1";
        const string HvidxItemAttrNameTitleFromElem = @"F07Dtls";
        const string HvidxItemAttrNameDescription = @"F08Desc";
        const string HvidxItemAttrNameHelpTocParent = @"F09TocPrnt";
        const string HvidxItemAttrNameHelpTocOrder = @"F16TocOrdr";

        /// <summary>
        /// Flat list of all topics, in the order loaded or sorted.
        /// </summary>
        public HVList<IHVTopic> Topics = new HVList<IHVTopic>();
        /// <summary>
        /// Tree roots built by LoadTopics. Child topics are reached through SubItems.
        /// </summary>
        public HVList<IHVTopicRef> RootTopics = new HVList<IHVTopicRef>();

        /// <summary>
        /// Collapses runs of dots and colons into a single dot: "A..::..B" becomes "A.B".
        /// </summary>
        private Regex fRegexLangSpecTextDot = new Regex(@"\.+:+\.+");
        /// <summary>
        /// Rewrites generic text: "List&lt;(Of &lt;'T&gt;)&gt;" becomes "List(T)". The leading
        /// "&lt;", "(" and "'" are skipped, the shortest text is captured, and the trailing run of
        /// "&gt;" and ")" is consumed.
        /// </summary>
        private Regex fRegexLangSpecTextGen = new Regex(@"<\(Of\s(?:<|\(|')*(.*?)(?:>|\))+");

        #region HVHvidxAttrNamedProcedures

        #region Saving
        #endregion

        #region Loading

        /// <summary>
        /// Sets one topic property from an index attribute's string value.
        /// </summary>
        private delegate void HVSetHvidxAttrProc(IHVTopic topic, string value);

        private static void SetHvidxItemAttrNameTitle(IHVTopic topic, string value)
        {
            topic.Title = value;
        }
        private static void SetHvidxItemAttrNameFullName(IHVTopic topic, string value)
        {
            topic.FullName = value;
        }
        private static void SetHvidxItemAttrNameHelpId(IHVTopic topic, string value)
        {
            topic.MicrosoftHelpId = value;
        }
        private static void SetHvidxItemAttrNameHelpKeywords(IHVTopic topic, string value)
        {
            // Reverses EncodeToCommaText in GetAsXmlDocument, adding each decoded keyword to the
            // topic's existing list.
            topic.MicrosoftHelpKeywords.AddRange(CommonUtils.DecodeFromCommaText(value, true));
        }
        private static void SetHvidxItemAttrNameHelpF1(IHVTopic topic, string value)
        {
            topic.MicrosoftHelpF1.AddRange(CommonUtils.DecodeFromCommaText(value, true));
        }
        private static void SetHvidxItemAttrNameH1(IHVTopic topic, string value)
        {
            topic.H1 = value;
        }
        private static void SetHvidxItemAttrNameTitleFromElem(IHVTopic topic, string value)
        {
            topic.TitleFromElem = value;
        }
        private static void SetHvidxItemAttrNameDescription(IHVTopic topic, string value)
        {
            topic.Description = value;
        }
        private static void SetHvidxItemAttrNameHelpTocParent(IHVTopic topic, string value)
        {
            topic.MicrosoftHelpTocParent = value;
        }
        private static void SetHvidxItemAttrNameHelpTocOrder(IHVTopic topic, string value)
        {
            // int.Parse throws FormatException on a non-numeric value, which aborts the fast load.
            topic.MicrosoftHelpTocOrder = int.Parse(value);
        }

        // this table maps all Item attributes by the index in their name
        private static HVSetHvidxAttrProc[] HvidxItemAttrProcs = new HVSetHvidxAttrProc[10 + 7];

        /// <summary>
        /// Runs once before the type is first used, so the table is filled before any fast load. A
        /// name whose digits do not parse, or whose index is too large, is skipped.
        /// </summary>
        static HVTopicBuilder()
        {
            void regHvidxProc(string name, HVSetHvidxAttrProc proc)
            {
                var index = GetHvidxItemAttrIndex(name);
                if (index < 0) return;
                HvidxItemAttrProcs[index] = proc;
            }

            regHvidxProc(HvidxItemAttrNameTitle, SetHvidxItemAttrNameTitle);
            regHvidxProc(HvidxItemAttrNameFullName, SetHvidxItemAttrNameFullName);
            regHvidxProc(HvidxItemAttrNameHelpId, SetHvidxItemAttrNameHelpId);
            regHvidxProc(HvidxItemAttrNameHelpKeywords, SetHvidxItemAttrNameHelpKeywords);
            regHvidxProc(HvidxItemAttrNameHelpF1, SetHvidxItemAttrNameHelpF1);
            regHvidxProc(HvidxItemAttrNameH1, SetHvidxItemAttrNameH1);
            regHvidxProc(HvidxItemAttrNameTitleFromElem, SetHvidxItemAttrNameTitleFromElem);
            regHvidxProc(HvidxItemAttrNameDescription, SetHvidxItemAttrNameDescription);
            regHvidxProc(HvidxItemAttrNameHelpTocParent, SetHvidxItemAttrNameHelpTocParent);
            regHvidxProc(HvidxItemAttrNameHelpTocOrder, SetHvidxItemAttrNameHelpTocOrder);
        }

        #endregion

        #endregion

        public HVTopicBuilder(IHVArchive archive)
        {
            FArchive = archive;
        }

        /// <summary>
        /// The stream is left open, so the caller keeps ownership of it.
        /// </summary>
        public void SaveTopicsToStream(Stream stream)
        {
            var doc = GetAsXmlDocument();
            CommonUtils.SaveXmlDocument(doc, stream);
        }

        public void SaveTopicsToFile(string filename)
        {
            using var stream = File.Create(filename);
            SaveTopicsToStream(stream);
        }

        /// <summary>
        /// The position is reset to 0 so the caller can read the XML from the start.
        /// </summary>
        public Stream GetAsStream()
        {
            Stream s = new System.IO.MemoryStream();
            SaveTopicsToStream(s);
            s.Position = 0;
            return s;
        }

        /// <summary>
        /// Records the help file's length and UTC write time as a FILETIME, the same strings
        /// LoadTopicsFastFromXmlDocument compares, along with the current title settings. A change
        /// to any of them invalidates the index.
        /// </summary>
        public XmlDocument GetAsXmlDocument()
        {
            var fi = new FileInfo(FArchive.FileName);
            var fileHelpLength = fi.Length;
            var fileHelpTime = fi.LastWriteTimeUtc.ToFileTimeUtc();
            var fileIndexTime = DateTime.Now.ToFileTimeUtc();

            var doc = new XmlDocument();
            {
                var root = doc.CreateElement(HvidxRootName);

                root.SetAttribute(HvidxRootAttrNameFileVersion, HvidxSupportedVersion);
                root.SetAttribute(HvidxRootAttrNameHelpFileLength, fileHelpLength.ToString());
                root.SetAttribute(HvidxRootAttrNameHelpFileTime, fileHelpTime.ToString());
                root.SetAttribute(HvidxRootAttrNameIndexFileTime, fileIndexTime.ToString());
                root.SetAttribute(HvidxRootAttrNameTitleElementId, HVMainForm.CfgTopicTitleElementId);
                root.SetAttribute(HvidxRootAttrNameBuiltWithSandcastle, HVMainForm.CfgTopicBuiltWithSandcastle.ToString());

                // The declaration and doctype must be appended before the root element, or the
                // document order is wrong.
                var xmlDeclaration = doc.CreateXmlDeclaration(@"1.0", null, null);
                doc.AppendChild(xmlDeclaration);
                var docType = doc.CreateDocumentType(HvidxRootName, null, null, null);
                doc.AppendChild(docType);
                doc.AppendChild(root);

                foreach (var item in Topics)
                {
                    var newNode = doc.CreateElement(HvidxItemName);
                    // Null properties are left out rather than written as empty attributes, so on
                    // load they stay at the topic's defaults.
                    void setAttr(string name, string value)
                    {
                        if (value != null)
                            newNode.SetAttribute(name, value);
                    }

                    setAttr(HvidxItemAttrNameTitle, item.Title);
                    item.FullName.Replace('/', '\\');
                    setAttr(HvidxItemAttrNameFullName, item.FullName);
                    setAttr(HvidxItemAttrNameHelpId, item.MicrosoftHelpId);
                    setAttr(HvidxItemAttrNameHelpKeywords, CommonUtils.EncodeToCommaText(item.MicrosoftHelpKeywords));
                    setAttr(HvidxItemAttrNameHelpF1, CommonUtils.EncodeToCommaText(item.MicrosoftHelpF1));
                    setAttr(HvidxItemAttrNameH1, item.H1);
                    setAttr(HvidxItemAttrNameTitleFromElem, item.TitleFromElem);
                    setAttr(HvidxItemAttrNameDescription, item.Description);
                    setAttr(HvidxItemAttrNameHelpTocParent, item.MicrosoftHelpTocParent);
                    // TOC order is always written, as a decimal integer that int.Parse reads back.
                    setAttr(HvidxItemAttrNameHelpTocOrder, item.MicrosoftHelpTocOrder.ToString());

                    root.AppendChild(newNode);

                }

            }

            return doc;
        }

        /// <summary>
        /// Returns false only when neither load path succeeds. The tree is then built in two
        /// passes, so a child can name a parent that appears later in Topics.
        /// </summary>
        public bool LoadTopics()
        {
            if (!(LoadTopicsFast() || LoadTopicsSlow())) return false;

            var dict = new Dictionary<string, IHVTopicRef>();

            foreach (var item in Topics)
            {
                // Topics without a help id cannot be a parent or child and stay out of the tree.
                // With duplicate ids the last topic wins the dictionary entry.
                if (item.MicrosoftHelpId != null)
                {
                    var newItem = new HVTopicRef(item.Title, item);
                    dict[item.MicrosoftHelpId] = newItem;
                }
            }

            foreach (var item in Topics)
            {
                if (item.MicrosoftHelpId != null)
                {
                    var newItem = dict[item.MicrosoftHelpId];
                    // A TOC parent of "-1" marks a root. A parent id that is missing, or names no
                    // known topic, leaves the topic out of the tree.
                    if (item.MicrosoftHelpTocParent == "-1")
                    {
                        RootTopics.Add(newItem);
                    }
                    else
                    {
                        if (item.MicrosoftHelpTocParent != null && dict.TryGetValue(item.MicrosoftHelpTocParent, out var parentItem))
                        {
                            parentItem.SubItems.Add(newItem);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Always returns true: parse failures throw rather than return false.
        /// </summary>
        bool LoadTopicsSlow()
        {
            // Null topics sort before all others, and the rest sort by ascending TOC order.
            int CompareTopicsByTocOrder(IHVTopic x, IHVTopic y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                else if (x == null)
                {
                    return -1;
                }
                else if (y == null)
                {
                    return 1;
                }

                return x.MicrosoftHelpTocOrder.CompareTo(y.MicrosoftHelpTocOrder);
            }

            var mainForm = HVMainForm.MainForm;

            HVMainForm.HVProgressStatusProvider statusProvider = mainForm.ProgressStatusProvider;
            mainForm.Refresh();
            // The job size is the number of entries, so progress counts every entry, including
            // those that are not HTML.
            statusProvider.StartJob(HVUIStrings.Me.StatusBarTextBuildingIndex, FArchive.Entries.Count);
            try
            {
                // freeze all controls to prevent blinking
                mainForm.DisableControls();

                foreach (var entry in FArchive.Entries)
                {
                    if (CommonUtils.IsFileTypeHtml(Path.GetExtension(entry.FullName).ToLower()))
                    {
                        IHVTopic topic = CreateTopicSlow(entry);

                        if (topic != null)
                        {
                            Topics.Add(topic);
                        }
                    }

                    statusProvider.DoneCount++;
                    statusProvider.ReportProgress();
                }
            }
            finally
            {
                // In finally, so controls are re-enabled and the progress job is closed even when
                // parsing an entry throws.
                mainForm.EnableControls();
                statusProvider.EndJob();
            }

            Topics.Sort(CompareTopicsByTocOrder);

            var saveFile = CommonUtils.GetHelpFileIndexFileName(FArchive.FileName);
            // File.Delete does not throw when the file is absent. The fresh index is written so
            // the next LoadTopics takes the fast path.
            File.Delete(saveFile);
            SaveTopicsToFile(saveFile);

            return true;
        }

        /// <summary>
        /// Returns null only when the entry cannot be opened. The content is loaded as an
        /// XmlDocument, so it must be well-formed XML. The title element test runs before the tag
        /// switch, so a matching element is not searched further.
        /// </summary>
        private IHVTopic CreateTopicSlow(IHVArchiveEntry entry)
        {
            var s = entry.OpenUnconverted();
            if (s == null) return null;

            // looking for
            // full name
            // title - required
            // meta:microsoft.help.id
            // meta:microsoft.help.tocparent
            // meta:microsoft.help.tocorder

            var topic = new HVTopic
            {
                FFullName = entry.FullName
            };

            // With no configured id, the title element is never looked for and FTitleFromElem
            // stays null.
            var findTopicTitleElementId = !string.IsNullOrWhiteSpace(HVMainForm.CfgTopicTitleElementId);

            void processNode(XmlNode node)
            {

                // processes all subnodes, looking for meta tags

                if (findTopicTitleElementId && topic.FTitleFromElem == null
                    && CommonUtils.GetXmlNodeAttrValue(node, "id") == HVMainForm.CfgTopicTitleElementId)
                {
                    // Title as stored in the configured title element

                    var sValue = node.InnerText.Trim();
                    // The Sandcastle flag selects the two regex rewrites of the title element
                    // text, e.g. "List<(Of <'T>)>" becomes "List(T)".
                    if (HVMainForm.CfgTopicBuiltWithSandcastle)
                    {
                        sValue = fRegexLangSpecTextDot.Replace(sValue, ".");
                        sValue = fRegexLangSpecTextGen.Replace(sValue, "($1)");
                    }
                    topic.FTitleFromElem = sValue;
                    return;
                }

                // Tag names are compared in lower case. h1 keeps the first value found in document
                // order. A later title overwrites an earlier one. Neither an h1, a title nor a
                // meta element has its children searched.
                switch (node.Name.ToLower())
                {
                    case "h1":
                        if (topic.FH1 == null)
                        {
                            topic.FH1 = node.InnerText.Trim();
                        }
                        break;

                    case "title":
                        {
                            topic.FTitle = node.InnerText.Trim();
                            return;
                        }

                    case "meta":
                        {
                            void processMeta()
                            {
                                var name = ((XmlElement)node).GetAttribute("name").Trim();
                                var value = ((XmlElement)node).GetAttribute("content").Trim();

                                switch (name.ToLower())
                                {
                                    case "microsoft.help.id":
                                        topic.FMicrosoftHelpId = value;
                                        break;

                                    case "microsoft.help.tocorder":
                                        {
                                            // A non-numeric TOC order throws FormatException,
                                            // which aborts the whole slow load.
                                            topic.FMicrosoftHelpTocOrder = int.Parse(value);
                                        }
                                        break;

                                    case "microsoft.help.tocparent":
                                        topic.FMicrosoftHelpTocParent = value;
                                        break;

                                    // Keywords and F1 values add one entry per meta tag, so
                                    // repeated tags accumulate.
                                    case "microsoft.help.keywords":
                                        {
                                            topic.MicrosoftHelpKeywords.Add(value);
                                            break;
                                        }

                                    case "microsoft.help.f1":
                                        {
                                            topic.MicrosoftHelpF1.Add(value);
                                            break;
                                        }
                                }
                            }

                            processMeta();
                            return;
                        }

                    // Any other element is searched recursively, child by child.
                    default:
                        foreach (XmlNode item in node)
                        {
                            if (item != null)
                            {
                                processNode(item);

                            }
                        }

                        break;
                }
            }

            var doc = new XmlDocument();
            CommonUtils.XmlDocumentLoad(doc, s);

            foreach (XmlNode item in doc.DocumentElement)
            {
                if (item != null)
                    processNode(item);

            }

            return topic;
        }

        /// <summary>
        /// Returns false when no index file exists for this help file, so LoadTopics falls back to
        /// the slow path.
        /// </summary>
        bool LoadTopicsFast()
        {
            var fileName = CommonUtils.GetHelpFileIndexFileName(FArchive.FileName);
            if (!File.Exists(fileName)) return false;
            return LoadTopicsFastFromFile(fileName);
        }

        bool LoadTopicsFastFromFile(string filename)
        {
            using var stream = File.OpenRead(filename);
            var r = LoadTopicsFastFromStream(stream);
            stream.Close();
            return r;
        }
        bool LoadTopicsFastFromStream(Stream stream)
        {
            var doc = new XmlDocument();
            CommonUtils.XmlDocumentLoad(doc, stream);
            return LoadTopicsFastFromXmlDocument(doc);
        }

        /// <summary>
        /// Each attribute is passed to SetTopicPropertyByXmlName, and names whose two digits do not
        /// form an index are ignored.
        /// </summary>
        IHVTopic CreateTopicFast(XmlNode node)
        {
            HVTopic retVal = new HVTopic();
            foreach (XmlAttribute attr in node.Attributes)
            {
                SetTopicPropertyByXmlName(retVal, attr.Name, attr.Value);
            }
            return retVal;
        }

        bool LoadTopicsFastFromXmlDocument(XmlDocument doc)
        {

            var root = doc.DocumentElement;

            // Any failed check below returns false, leaving Topics empty, so the caller rebuilds
            // the index instead.
            if (root.Name != HvidxRootName)
                return false;

            if (root.GetAttribute(HvidxRootAttrNameFileVersion) != HvidxSupportedVersion)
                return false;

            // this is the version 1.3 extension
            var fi = new FileInfo(FArchive.FileName);
            var length = fi.Length.ToString();
            var filelength = root.GetAttribute(HvidxRootAttrNameHelpFileLength);
            // Length and time are compared as the decimal strings GetAsXmlDocument wrote, so any
            // change to the help file forces a rebuild.
            if (length != filelength)
                return false;

            var filetime = root.GetAttribute(HvidxRootAttrNameHelpFileTime);
            var time = fi.LastWriteTimeUtc.ToFileTimeUtc().ToString();
            if (filetime != time)
                return false;

            var ValueInFile = root.GetAttribute(HvidxRootAttrNameTitleElementId);
            // A blank stored id is read as null before the comparison with the configured id.
            if (String.IsNullOrWhiteSpace(ValueInFile)) ValueInFile = null;
            if (ValueInFile != HVMainForm.CfgTopicTitleElementId)
                return false;

            // A missing or unparsable flag reads as false.
            bool.TryParse(root.GetAttribute(HvidxRootAttrNameBuiltWithSandcastle), out var ValueInFileAsBool);
            if (ValueInFileAsBool != HVMainForm.CfgTopicBuiltWithSandcastle)
                return false;

            // Every child node of the root is taken as a topic, in file order.
            foreach (XmlNode item in root)
            {
                Topics.Add(CreateTopicFast(item));
            }

            return true;
        }
        private static int GetHvidxItemAttrIndex(string name)
        {
            // Parses characters 1 and 2 of the name: "F09TocPrnt" gives 9. Non-numeric digits, or
            // an index past the table's end, give -1.
            if (!int.TryParse(name.Substring(1, 2), out int Index)) return -1;
            if (Index >= HvidxItemAttrProcs.Length) return -1;
            return Index;
        }

        /// <summary>
        /// Looks up the setter by the index parsed from the attribute name. A negative index means
        /// the attribute is skipped.
        /// </summary>
        private static void SetTopicPropertyByXmlName(IHVTopic topic, string name, string value)
        {
            var index = GetHvidxItemAttrIndex(name);
            if (index < 0) return;

            HvidxItemAttrProcs[index](topic, value);
        }
    }
}
