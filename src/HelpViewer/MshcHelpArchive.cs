using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// An .mshc help file: a zip archive of XHTML topics and the files they use.
    /// </summary>
    public class MshcHelpArchive : IHVArchive
    {
        readonly ZipArchive fZip;
        HVTopicBuilder fBuilder;

        public MshcHelpArchive(string fileName)
        {
            FileName = fileName;
            fZip = ZipFile.OpenRead(fileName);
            foreach (ZipArchiveEntry entry in fZip.Entries)
            {
                Entries.Add(new MshcHelpArchiveEntry(entry));
            }
        }

        public string FileName { get; }
        public List<IHVArchiveEntry> Entries { get; } = new List<IHVArchiveEntry>();

        public bool LoadTopics()
        {
            fBuilder = new HVTopicBuilder(this);
            return fBuilder.LoadTopics();
        }

        public HVList<IHVTopic> GetAllTopics()
        {
            return fBuilder?.Topics;
        }

        public HVList<IHVTopicRef> GetContentsRootTopicRefs()
        {
            return fBuilder?.RootTopics;
        }

        /// <summary>
        /// The keyword tree of the index: a row per keyword (Microsoft.Help.Keywords), with a row
        /// under it for each topic that carries the keyword.
        /// </summary>
        public HVList<IHVTopicRef> GetIndexRootTopicRefs(HVIndexViewSettings settings)
        {
            if (fBuilder == null) return null;
            HVList<IHVTopicRef> result = new HVList<IHVTopicRef>();
            Dictionary<string, HVTopicRef> keywordRefs = new Dictionary<string, HVTopicRef>(StringComparer.OrdinalIgnoreCase);
            foreach (IHVTopic topic in fBuilder.Topics)
            {
                foreach (string keyword in topic.MicrosoftHelpKeywords)
                {
                    if (string.IsNullOrWhiteSpace(keyword)) continue;
                    if (!keywordRefs.TryGetValue(keyword, out HVTopicRef keywordRef))
                    {
                        keywordRef = new HVTopicRef(keyword, null);
                        keywordRefs.Add(keyword, keywordRef);
                        result.Add(keywordRef);
                    }
                    keywordRef.SubItems.Add(new HVTopicRef(GetIndexItemTitle(topic, settings), topic, HVIndexTabKind.Keyword));
                }
            }
            return result;
        }

        static string GetIndexItemTitle(IHVTopic topic, HVIndexViewSettings settings)
        {
            if (settings.View != HVIndexView.Extended) return topic.GetTitleFromSource(settings.TopicTitleSource);
            HVExtendedProperties fields = new HVExtendedProperties
            {
                ["Title"] = topic.GetTitleFromSource(settings.TopicTitleSource),
                ["H1"] = topic.H1,
                ["TitleFromElem"] = topic.TitleFromElem,
                ["Description"] = topic.Description,
                ["FullName"] = topic.FullName,
                ["Id"] = topic.MicrosoftHelpId
            };
            return fields.ReplaceParams(settings.ItemExtendedTemplate);
        }

        public void Close()
        {
            fZip.Dispose();
        }
    }

    /// <summary>
    /// An entry of an .mshc archive. Open gives an HTML topic converted for display
    /// (HVMainForm.ConvertHelpHtml) and any other file as it is; OpenUnconverted gives the raw bytes.
    /// </summary>
    public class MshcHelpArchiveEntry : IHVArchiveEntry
    {
        readonly ZipArchiveEntry fEntry;

        public MshcHelpArchiveEntry(ZipArchiveEntry entry)
        {
            fEntry = entry;
            FullNameLower = entry.FullName.Replace('\\', '/').ToLower();
        }

        public string FullName => fEntry.FullName;
        public string FullNameLower { get; }
        public int? ImageWidth { get; set; }
        public int? ImageHeight { get; set; }

        /// <summary>
        /// The bytes are copied out, so the stream can seek and outlives concurrent reads of the zip.
        /// </summary>
        public Stream OpenUnconverted()
        {
            lock (fEntry.Archive)
            {
                using (Stream s = fEntry.Open())
                {
                    return new MemoryStream(CommonUtils.ReadStreamToByteArray(s));
                }
            }
        }

        public Stream Open()
        {
            if (!CommonUtils.IsFileTypeHtml(Path.GetExtension(FullName).ToLower())) return OpenUnconverted();
            return HVMainForm.ConvertHelpHtml(OpenUnconverted(), new HVConvertHelpHtmlParams() { DocUri = FullName,
                TopicWriterSettings = new System.Xml.XmlWriterSettings() { OmitXmlDeclaration = true } });
        }
    }
}
