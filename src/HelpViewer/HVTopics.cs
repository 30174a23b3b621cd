using System.Collections.Generic;
using System.IO;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// A List with Assign, which replaces the items (null empties the list).
    /// </summary>
    public class HVList<T> : List<T>
    {
        public HVList()
        {
        }

        public HVList(IEnumerable<T> items) : base(items)
        {
        }

        public void Assign(IEnumerable<T> items)
        {
            Clear();
            if (items != null)
            {
                AddRange(items);
            }
        }
    }

    /// <summary>
    /// Where a topic's displayed title comes from: the title element, the first h1, or the element
    /// whose id is the TopicTitleElementId setting.
    /// </summary>
    public enum HVTopicTitleSource
    {
        Title,
        H1,
        TitleElement
    }

    /// <summary>
    /// Standard titles the index items by the TopicTitleSource setting; Extended by the
    /// IndexItemExtendedTemplate setting filled with the topic's fields.
    /// </summary>
    public enum HVIndexView
    {
        Standard,
        Extended
    }

    /// <summary>
    /// Keyword: the row is an index entry of its topic. None: a row without its own index entry,
    /// such as a keyword row that groups the topics carrying the keyword.
    /// </summary>
    public enum HVIndexTabKind
    {
        None,
        Keyword
    }

    public class HVIndexViewSettings
    {
        public HVIndexView View = HVIndexView.Standard;
        public HVTopicTitleSource TopicTitleSource = HVTopicTitleSource.Title;
        public string ItemExtendedTemplate;
    }

    public interface IHVArchive
    {
        string FileName { get; }
        List<IHVArchiveEntry> Entries { get; }
        bool LoadTopics();
        HVList<IHVTopic> GetAllTopics();
        HVList<IHVTopicRef> GetContentsRootTopicRefs();
        HVList<IHVTopicRef> GetIndexRootTopicRefs(HVIndexViewSettings settings);
        void Close();
    }

    public interface IHVArchiveEntry
    {
        string FullName { get; }
        string FullNameLower { get; }
        int? ImageWidth { get; set; }
        int? ImageHeight { get; set; }
        Stream Open();
        Stream OpenUnconverted();
    }

    public interface IHVTopic
    {
        string Title { get; set; }
        string FullName { get; set; }
        string MicrosoftHelpId { get; set; }
        HVList<string> MicrosoftHelpKeywords { get; }
        HVList<string> MicrosoftHelpF1 { get; }
        string MicrosoftHelpTocParent { get; set; }
        int MicrosoftHelpTocOrder { get; set; }
        string H1 { get; set; }
        string TitleFromElem { get; set; }
        string Description { get; set; }
        string PlainText { get; set; }
        string GetTitleFromSource(HVTopicTitleSource source);
    }

    public interface IHVTopicRef
    {
        string Title { get; }
        IHVTopic Topic { get; }
        HVList<IHVTopicRef> SubItems { get; }
        bool HasSubItems { get; }
        HVIndexTabKind IndexTabKind { get; }
    }

    /// <summary>
    /// A topic of a help file. HVTopicBuilder fills the F... fields directly while it parses a page.
    /// </summary>
    public class HVTopic : IHVTopic
    {
        public string FTitle;
        public string FFullName;
        public string FMicrosoftHelpId;
        public string FMicrosoftHelpTocParent;
        public int FMicrosoftHelpTocOrder;
        public string FH1;
        public string FTitleFromElem;

        public string Title { get => FTitle; set => FTitle = value; }
        public string FullName { get => FFullName; set => FFullName = value; }
        public string MicrosoftHelpId { get => FMicrosoftHelpId; set => FMicrosoftHelpId = value; }
        public HVList<string> MicrosoftHelpKeywords { get; } = new HVList<string>();
        public HVList<string> MicrosoftHelpF1 { get; } = new HVList<string>();
        public string MicrosoftHelpTocParent { get => FMicrosoftHelpTocParent; set => FMicrosoftHelpTocParent = value; }
        public int MicrosoftHelpTocOrder { get => FMicrosoftHelpTocOrder; set => FMicrosoftHelpTocOrder = value; }
        public string H1 { get => FH1; set => FH1 = value; }
        public string TitleFromElem { get => FTitleFromElem; set => FTitleFromElem = value; }
        public string Description { get; set; }
        public string PlainText { get; set; }

        /// <summary>
        /// The title from the chosen source, or Title when that source is empty.
        /// </summary>
        public string GetTitleFromSource(HVTopicTitleSource source)
        {
            string result = null;
            if (source == HVTopicTitleSource.H1)
            {
                result = H1;
            }
            else if (source == HVTopicTitleSource.TitleElement)
            {
                result = TitleFromElem;
            }
            return string.IsNullOrWhiteSpace(result) ? Title : result;
        }
    }

    /// <summary>
    /// A row of the contents or index tree: a title, the topic it opens (null for a row without a
    /// topic) and the rows under it.
    /// </summary>
    public class HVTopicRef : IHVTopicRef
    {
        public HVTopicRef(string title, IHVTopic topic, HVIndexTabKind indexTabKind = HVIndexTabKind.None)
        {
            Title = title;
            Topic = topic;
            IndexTabKind = indexTabKind;
        }

        public string Title { get; }
        public IHVTopic Topic { get; }
        public HVList<IHVTopicRef> SubItems { get; } = new HVList<IHVTopicRef>();
        public bool HasSubItems => SubItems.Count > 0;
        public HVIndexTabKind IndexTabKind { get; }
    }

    public enum HVHtmlNodeDimensionKind
    {
        Empty,
        Px,
        InvalidPx,
        Percent,
        IntValue,
        Other
    }

    /// <summary>
    /// A width or height attribute of an HTML element, as CommonUtils.ParseHtmlNodeDimension reads it.
    /// </summary>
    public class HVHtmlNodeDimension
    {
        public HVHtmlNodeDimensionKind Kind;
        public int IntValue;
        public string OriginalValue;

        public bool HasPixelValue => Kind == HVHtmlNodeDimensionKind.Px || Kind == HVHtmlNodeDimensionKind.IntValue;
        public bool IsPercent => Kind == HVHtmlNodeDimensionKind.Percent;
    }
}
