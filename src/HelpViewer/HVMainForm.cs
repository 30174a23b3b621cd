/*
 * Runs the main window of a help viewer: .mshc archives from a library folder are listed in a
 * help-file menu, and the open one is shown as a contents tree, keyword index, favorites list and
 * full-text search, with topics in an embedded browser. The constructor reads settings, scans the
 * library, builds the controls and restores saved state. The Shown handler then loads contents and
 * index, or in watch-folder mode runs .hvcmd command files as they appear. Topic HTML is rewritten
 * by ConvertHelpHtml before display. LoadHelpFile switches files by first cancelling background
 * text extraction and clearing the shared static archive and entry cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Concurrent;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using mshtml;
using EvteRio.Windows.iGridLib;

namespace EvteRio.HelpViewer {
    public partial class HVMainForm: Form, IMessageFilter {
        // Config settings
        public static bool CfgContentsHideSingleRoot = true;
        /// <summary>
        /// Filled from configuration in ReadConfigSettings and passed to the archive when LoadIndex
        /// builds the index tree.
        /// </summary>
        public static HVIndexViewSettings CfgIndexViewSettings = new HVIndexViewSettings();
        /// <summary>
        /// Controls only whether the feedback toolbar button is visible; ReadConfigSettings does
        /// not change it.
        /// </summary>
        public static bool CfgFeedbackAllowed = true;
        /// <summary>
        /// Recipient of the mailto link that FeedbackButton_Click builds.
        /// </summary>
        public static string CfgFeedbackEmail = "contact@helpviewer.example";
        /// <summary>
        /// OpenHCA can override this for a single command; when a command gives no value, OpenHCA
        /// resets it to the stored setting.
        /// </summary>
        public static bool CfgTopicAllowJSFiles = false;
        /// <summary>
        /// When false, ConvertHelpHtml replaces each mshelp:link element with a bold element that
        /// holds the same inner markup.
        /// </summary>
        public static bool CfgTopicAllowMSHelpLinks = true;
        /// <summary>
        /// When true, ConvertHelpHtml replaces spans with class copyCode by a clickable anchor that
        /// calls the scripting host.
        /// </summary>
        public static bool CfgTopicInjectCopyCode = true;
        /// <summary>
        /// Null when the stored setting is blank or whitespace, so callers only need to test for
        /// null.
        /// </summary>
        public static string CfgTopicTitleElementId = null;
        public static bool CfgTopicBuiltWithSandcastle = false;
        /// <summary>
        /// Raw comma-separated setting text. The parsed lists below hold the values that are
        /// actually looked up. OpenHCA falls back to these strings when a command gives no
        /// override.
        /// </summary>
        public static string CfgTopicFoldersToIgnore = null;
        public static string CfgTopicHiddenClasses = null;
        public static string CfgTopicHiddenIds = null;
        /// <summary>
        /// Archive folders whose topics may not be opened in an external browser.
        /// IsIgnoredTopicFolder matches against this list, ignoring case.
        /// </summary>
        public static readonly HVList<string> TopicFoldersToIgnore = new HVList<string>();
        /// <summary>
        /// Class and id values whose elements get an inline hiding style during topic conversion.
        /// OpenHCA reassigns both lists for each command.
        /// </summary>
        public static readonly HVList<string> TopicHiddenClasses = new HVList<string>();
        public static readonly HVList<string> TopicHiddenIds = new HVList<string>();

        /// <summary>
        /// Composite format string for help file names. OpenHCA fills it with the major and minor
        /// parts of a version number.
        /// </summary>
        public static string CfgHelpFileNameTemplate = null;
        // 96 DPI base image sizes
        public static int[] ValidImageSizes = new int[] {16, 24, 32, 48};
        /// <summary>
        /// Help file name read from the last-viewed XML file. FindHelpFileToOpen prefers it when no
        /// file is given on the command line.
        /// </summary>
        public static string LastViewedHelpFileName = null;

        // Constants
        const int ColIdTitle = 0, ColIdTopic = 1, ColIdParentRow = 2;
        /// <summary>
        /// Windows message and key-state flags that PreFilterMessage uses to map the mouse side
        /// buttons to history Back and Forward.
        /// </summary>
        const int WM_XBUTTONDOWN = 0x20b;
        const int MK_XBUTTON1 = 0x20;
        const int MK_XBUTTON2 = 0x40;
        /// <summary>
        /// Sizes at 96 DPI. ToDpiInt scales them when the device DPI is higher.
        /// </summary>
        const int cMinSplitterPosition96dpi = 100;
        const int cStatusBarProgressBarWidth96dpi = 200;
        const int cCommonControlMargin96dpi = 5;

        // Global variables
        public static HVMainForm MainForm = null;
        /// <summary>
        /// Computed once, when the type loads, from the system control color with a brightness
        /// factor of 0.7. The grids, the side panels and the bottom strip share it.
        /// </summary>
        public static Color GridBackColor = HVHelperTools.ChangeColorBrightness(SystemColors.Control, 0.7f);
        /// <summary>
        /// These renderers are shared by every menu and toolbar that SetCommonMenuProps and
        /// SetCommonToolbarProps configure.
        /// </summary>
        static readonly CommonToolbarRenderer fCommonToolbarRenderer = new CommonToolbarRenderer();
        static readonly DropDownMenuRenderer fDropDownMenuRenderer = new DropDownMenuRenderer();
        /// <summary>
        /// Not readonly because InitNonVisualStuff scales it when the device DPI is above 96.
        /// </summary>
        static Padding fCommonToolbarPadding = new Padding(5);
        /// <summary>
        /// File name of the running executable. GetHelpLibServicingFilePath derives the favorites
        /// and last-viewed file names from it.
        /// </summary>
        string HVExeName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
        Font fDefaultFont;
        Font fBoldFont;
        int MinSplitterPosition = cMinSplitterPosition96dpi;
        int CommonControlMargin = cCommonControlMargin96dpi;
        /// <summary>
        /// Lower-case extensions, compared with the lower-cased extension in SupportedHelpFileName.
        /// </summary>
        readonly HVList<string> SupportedHelpFileExtensions = new HVList<string> { ".mshc" };
        internal string HelpLibraryPath;
        /// <summary>
        /// Full paths of the supported help files found directly in HelpLibraryPath. The list is
        /// filled only once, by InitHelpLibrary in the constructor.
        /// </summary>
        String[] HelpFilesInHelpLibrary;
        /// <summary>
        /// Cache of file path to display title, filled by GetHelpFileTitle. Lookups scan the list
        /// and compare keys with CommonUtils.EqualsIC.
        /// </summary>
        private List<KeyValuePair<string, string>> HelpFileTitles;
        internal string HelpFilePath;
        /// <summary>
        /// Static so the static conversion and lookup methods can reach the open archive. It is
        /// null until a help file is opened, and null again for a moment while LoadHelpFile
        /// switches files.
        /// </summary>
        internal static IHVArchive HelpArchive;
        /// <summary>
        /// CheckNoHelpFiles clears this when the library holds no help files, so the Shown handler
        /// does not try to load contents.
        /// </summary>
        private bool LoadContentsAndIndexOnShown = true;
        /// <summary>
        /// Configured image sizes for each DPI bucket. ReadConfigSettings checks each one against
        /// ValidImageSizes and falls back to a default when it is invalid.
        /// </summary>
        public static int CfgMenuImageSize96dpi;
        public static int CfgMenuImageSize144dpi;
        public static int CfgMenuImageSize192dpi;
        public static int CfgMenuImageSize288dpi;
        public static int CfgToolbarImageSize96dpi;
        public static int CfgToolbarImageSize144dpi;
        public static int CfgToolbarImageSize192dpi;
        public static int CfgToolbarImageSize288dpi;
        string CfgAppWindowTitleTemplate = "{HelpTitle} - {AppName}";
        public HVTopicTitleSource CfgTopicTitleSource = HVTopicTitleSource.Title;
        public string CfgAppMainFontName;
        public float CfgAppMainFontSize;
        public string CfgSearchHighlightBackColor;
        public string CfgSearchHighlightForeColor;
        /// <summary>
        /// Device DPI divided by 96, for example 1.5 at 144 DPI. All ToDpiInt scaling multiplies by
        /// this ratio.
        /// </summary>
        internal decimal DeviceDpiRatio;
        int MenuImageSize;
        int ToolbarImageSize;
        Bitmap MenuImageCheck;
        /// <summary>
        /// Whole-number image magnification. It is static because the static GetZoomedImageSize and
        /// ConvertHelpHtml_CheckImgNode read it.
        /// </summary>
        static int TopicImageZoomValue;
        /// <summary>
        /// Bold, read-only and non-selectable style for the help-file group rows in the favorites
        /// grid.
        /// </summary>
        iGCellStyle FavoritesGroupItemStyle;

        public HVScriptingHost ScriptingHost;

        HtmlToText HtmlToTextConverter = new HtmlToText();
        /// <summary>
        /// Background job that fills IHVTopic.PlainText for every topic. PerformSearch waits for
        /// it, and LoadHelpFile cancels it and waits for it to end.
        /// </summary>
        Task HtmlToTextTask;
        /// <summary>
        /// Null whenever no extraction is running, because the task's finally block resets it.
        /// </summary>
        CancellationTokenSource HtmlToTextTaskCTS;
        /// <summary>
        /// The single root topic whose children LoadContents promoted to top level. PerformSearch
        /// leaves it out of the results.
        /// </summary>
        IHVTopic HiddenOnlyRootTopic;

        // UI controls
        private System.ComponentModel.IContainer components;
        HVTabControl MainTabControl;
        public HVGrid ContentsGrid;
        public Panel IndexTabPage;
        public Panel IndexTopPanel;
        public HVGrid IndexGrid;
        public HVGrid FavoritesGrid;
        public Panel SearchTabPage;
        public Panel SearchTopPanel;
        public HVGrid SearchGrid;
        public HVWebBrowser WebBrowser;
        FileSystemWatcher fileSystemWatcher1;
        Panel MainPanel;
        ToolTip ToolTipProvider;
        Panel BrowserPanel;
        Splitter TheSplitter;
        Panel NavigationPanel;
        public HVProgressStatusProvider ProgressStatusProvider;
        
        /// <summary>
        /// Tabs and the separators between them. CreateTabControl adds them to MainTabControl in
        /// the order declared here.
        /// </summary>
        HVTabControlItem ContentsTab = new HVTabControlItem();

        HVTabControlItem IndexTabSeparator = new HVTabControlItem();
        HVTabControlItem IndexTab = new HVTabControlItem();
        
        HVTabControlItem FavoritesTabSeparator = new HVTabControlItem();
        HVTabControlItem FavoritesTab = new HVTabControlItem();
        
        HVTabControlItem SearchTabSeparator = new HVTabControlItem();
        HVTabControlItem SearchTab = new HVTabControlItem();
        /// <summary>
        /// Set to false once SelectSearchTab has laid out the search panel, which it does on the
        /// first open, when the control sizes are known.
        /// </summary>
        bool SearchTabFirstOpen = true;

        bool SearchGridContainsResults = false;            // iff the user has already performed at least one search query
        readonly StringFormat SearchGridNoResultsStringFormat = new StringFormat() { Alignment = StringAlignment.Center };
        /// <summary>
        /// Set when a topic is opened from search results. WebBrowserOpenTopic then reopens even
        /// the topic already shown, and DocumentCompleted highlights the phrases and clears the
        /// flag.
        /// </summary>
        bool WebBrowserNavigateFromSearch = false;
        /// <summary>
        /// Phrases of the last query, as split by GetSearchPhrasesFromSearchQuery. They are reused
        /// to highlight matches in the opened topic.
        /// </summary>
        List<string> SearchPhrases;
        /// <summary>
        /// Query picked from the drop-down list. It is kept until the list closes, so the search
        /// runs only after the drop-down is gone.
        /// </summary>
        string SearchQueryOnDropDownClosed;

        // Constants //
        #region Shortcut definitions
        const string cShowTopicInContentsShortcut = "Ctrl+S";
        /// <summary>
        /// These strings are only shown next to context menu items; the keys themselves are handled
        /// in ProcessKeyDefinition.
        /// </summary>
        const string cAddTopicToFavoritesShortcut = "Ctrl+D";
        const string cFindInTopicShortcut = "Ctrl+F";
        const string cPrintTopicShortcut = "Ctrl+P";
        const string cOpenTopicInExternalBrowserShortcut = "Ctrl+E";
        #endregion Shortcut definitions

        /// <summary>
        /// Maps each help file name to the hvarc URL last shown from that file. It is saved to and
        /// loaded from the last-viewed XML file.
        /// </summary>
        Dictionary<string, string> LastViewedTopicUrls = new Dictionary<string, string>();
        
        ToolStrip MainToolStrip;
        ToolStripButton BackButton;
        ToolStripButton ForwardButton;
        ToolStripButton ShowTopicInContentsButton;
        ToolStripButton AddTopicToFavoritesButton;
        ToolStripButton FindInTopicButton;
        ToolStripButton PrintTopicButton;
        ToolStripButton OpenTopicInExternalBrowserButton;
        ToolStripButton ScrollTopicToTopButton;
        ToolStripButton ScrollTopicToBottomButton;
        ToolStripDropDownButton TopicTextSizeButton;
        ToolStripDropDownButton HelpFilesButton;
        ToolStripDropDownButton TestButton;
        ToolStripButton FeedbackButton;
        ToolStripButton AboutButton;
        ContextMenuStrip TextSizeMenu;
        ContextMenuStrip HelpFileMenu;
        ContextMenuStrip TestMenu;

        PictureBox IndexTopPanelPicture;
        TextBox IndexFilterTextBox;
        ToolStrip IndexToolStrip;
        ToolStripButton IndexFilterClearButton;
        ToolStripDropDownButton IndexFilterOptionsButton;
        ToolStripMenuItem IndexFilterRuleStartsWith;
        ToolStripMenuItem IndexFilterRuleContains;
        ContextMenuStrip IndexOptionsMenu;
        /// <summary>
        /// Active index filter rule. It starts as StartsWith, the first enum member, which matches
        /// the menu item checked in CreateIndexTopPanel.
        /// </summary>
        HVIndexFilterRule FIndexGridMatchRule;

        PictureBox SearchTopPanelPicture;
        ComboBox SearchComboBox;
        ToolStrip SearchToolStrip;
        ToolStripButton SearchClearButton;
        ToolStrip BottomToolStrip;
        /// <summary>
        /// Tooltip text of the drop-down button whose menu is open. It is removed while the menu
        /// shows, and DropDownButton_DropDownClosed puts it back.
        /// </summary>
        string SaveDropDownButtonToolTipText;

        ContextMenuStrip TopicContextMenu;

        ToolStripMenuItem TCMShowTopicInContentsItem;
        ToolStripMenuItem TCMAddTopicToFavoritesItem;
        ToolStripMenuItem TCMFindInTopicItem;
        ToolStripMenuItem TCMPrintTopicItem;
        ToolStripMenuItem TCMOpenTopicInExternalBrowser;
        ToolStripSeparator TCMExpandCollapseChildTopicsSeparator;
        ToolStripMenuItem TCMExpandAllChildTopicsItem;
        ToolStripMenuItem TCMCollapseAllChildTopicsItem;
        ToolStripSeparator TCMFavoritesCommandsSeparator;
        ToolStripMenuItem TCMFavoritesRenameItem;
        ToolStripMenuItem TCMFavoritesDeleteItem;

        /// <summary>
        /// Topic last passed to WebBrowserOpenTopic. AddTopicToFavoritesButton_Click takes the
        /// favorite's title from it. LoadHelpFile clears it.
        /// </summary>
        IHVTopic WebBrowserLastOpenedTopic;

        #region Class definitions

        /// <summary>
        /// Image-only toolbar button with no margin or padding. Most main toolbar buttons are built
        /// from it.
        /// </summary>
        class HVToolStripButton: ToolStripButton {
            public HVToolStripButton() {
                Margin = Padding.Empty;
                Padding = Padding.Empty;
                DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
        }

        /// <summary>
        /// Options for ExtractFileToTempFolder: a file name suffix, a subfolder, an optional stream
        /// transform that receives UserData, another base folder, and whether to read the
        /// unconverted stream.
        /// </summary>
        class HVExtractFileParams {
            public string ResultFileNameSuffix;
            public string SubFolder;
            public HVFromStreamToStream Proc;
            public object UserData;
            public string ArchiveDataFolderOverride;
            public bool UseUnconvertedStream;
        }

        /// <summary>
        /// Drop-down renderer that draws item text itself, centred vertically over the whole item
        /// height, and greys out disabled items.
        /// </summary>
        class DropDownMenuRenderer: ToolStripProfessionalRenderer {
            static StringFormat fStringFormatLeft = new StringFormat() {
                Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show
            };
            static StringFormat fStringFormatRight = new StringFormat() {
                Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center, HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show
            };

            /// <summary>
            /// Text flagged as right-aligned, such as shortcut key strings, gets the far-aligned
            /// format; all other text is left-aligned. The rectangle keeps the text's horizontal
            /// span but takes its top and height from the item's content area.
            /// </summary>
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
                StringFormat sf = (e.TextFormat & TextFormatFlags.Right) == 0 ? fStringFormatLeft : fStringFormatRight;
                Rectangle adjustedTextRect = new Rectangle(e.TextRectangle.X, e.Item.ContentRectangle.Top,
                    e.TextRectangle.Width, e.Item.ContentRectangle.Height);
                using (SolidBrush foreBrush = new SolidBrush(e.Item.Enabled ?
                    e.Item.ForeColor : SystemColors.GrayText))
                {
                    e.Graphics.DrawString(e.Text, e.TextFont, foreBrush, adjustedTextRect, sf);
                }
            }

            // disable drawing of an item background imaged margin to let us take full width of a drop-down menu
            protected override void OnRenderImageMargin(ToolStripRenderEventArgs e) {
            }
        }

        /// <summary>
        /// Toolbar renderer with square edges and no border.
        /// </summary>
        class CommonToolbarRenderer : ToolStripProfessionalRenderer {
            public CommonToolbarRenderer() {
                RoundedEdges = false;
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
            }
        }

        /// <summary>
        /// Shows a label, a progress bar and a done/total counter on a tool strip while a job runs.
        /// Callers raise DoneCount themselves and then call ReportProgress.
        /// </summary>
        public class HVProgressStatusProvider {
            public int DoneCount, TotalCount;
            ToolStrip _parent;
            Stopwatch _stopwatch = new Stopwatch();

            ToolStripStatusLabel Label1, Label2;
            ToolStripProgressBar ProgressBar;

            /// <summary>
            /// The three items are added to the parent strip once, in the order label, bar,
            /// counter.
            /// </summary>
            public HVProgressStatusProvider(ToolStrip parent, int progressBarWidth) {
                _parent = parent;
                Label1 = new ToolStripStatusLabel();
                Label2 = new ToolStripStatusLabel();
                ProgressBar = new ToolStripProgressBar();
                ProgressBar.Control.Width = progressBarWidth;
                _parent.Items.AddRange(new ToolStripItem[] { Label1, ProgressBar, Label2 });
            }

            /// <summary>
            /// Resets the counter, sets the bar maximum, shows the parent strip and redraws at
            /// once, so the starting state is visible.
            /// </summary>
            public void StartJob(string text, int totalCount) {
                DoneCount = 0;
                TotalCount = totalCount;
                Label1.Text = text;
                ProgressBar.Maximum = TotalCount;
                _stopwatch.Restart();
                _parent.Visible = true;
                RefreshControls();
            }

            /// <summary>
            /// Writes the counter as (done/total), for example (40/200), moves the bar, and forces
            /// the strip to repaint.
            /// </summary>
            void RefreshControls() {
                Label2.Text = string.Format("({0}/{1})", DoneCount, TotalCount);
                ProgressBar.Value = DoneCount;
                _parent.Refresh();
            }

            /// <summary>
            /// Limits repainting: a call within 200 ms of the last refresh does nothing, so a long
            /// loop repaints about five times a second however often it reports.
            /// </summary>
            public void ReportProgress() {
                if (_stopwatch.ElapsedMilliseconds < 200) return;
                _stopwatch.Restart();
                RefreshControls();
            }

            /// <summary>
            /// Stops timing and hides the strip. DoneCount and TotalCount keep their last values.
            /// </summary>
            public void EndJob() {
                _stopwatch.Stop();
                _parent.Visible = false;
            }
        }

        enum HVIndexFilterRule { StartsWith, Contains };

        /// <summary>
        /// Element and attribute names of the last-viewed XML file, shared by LoadLastViewed and
        /// SaveLastViewed.
        /// </summary>
        internal static class HVLastViewedConsts {
            public const string ItemsNode = "HelpFiles";
            public const string ItemNode = "HelpFile";
            public const string LastViewedAttribute = "LastViewed";
            public const string NameAttribute = "Name";
            public const string UrlAttribute = "Url";
        }

        #endregion Class definitions

        /// <summary>
        /// The order of these calls matters. Settings come first because fonts and image sizes
        /// depend on them. The library scan comes before control creation because the help-file
        /// menu is built from its titles. Favorites and recent queries need their controls, and the
        /// preload needs the help-file menu to mark the opened file. Contents and index are loaded
        /// later, in the Shown handler.
        /// </summary>
        public HVMainForm() {
            CommonUtils.LogSectionBegin("MAIN FORM INIT");
            // Set before anything else, so the static MainForm reference is valid in every step
            // below.
            MainForm = this;

            ReadConfigSettings();

            InitHelpLibrary();
            InitNonVisualStuff();
            InitializeComponent2();
            LoadFavorites();
            LoadLastViewed();
            LoadRecentSearchQueries();
            PreloadHelpFileIfNotWatchFolder();

            CommonUtils.LogString("Other interface settings");
            UpdateFormTitle();
            CheckNoHelpFiles();

            CommonUtils.LogSectionEnd();
        }

        /// <summary>
        /// Copies stored settings into the Cfg fields. An image size outside ValidImageSizes falls
        /// back to the size for its DPI bucket; for example, an invalid 144-DPI menu size becomes
        /// 24. Enum settings are parsed ignoring case. The hidden and ignored lists are parsed from
        /// comma text here.
        /// </summary>
        void ReadConfigSettings() {
            CommonUtils.LogString("Read config settings");
            CfgHelpFileNameTemplate = Properties.Settings.Default.HelpFileNameTemplate;
            CfgMenuImageSize96dpi = Properties.Settings.Default.MenuImageSize96dpi;
            if (!ValidImageSizes.Contains(CfgMenuImageSize96dpi)) CfgMenuImageSize96dpi = 16;
            CfgMenuImageSize144dpi = Properties.Settings.Default.MenuImageSize144dpi;
            if (!ValidImageSizes.Contains(CfgMenuImageSize144dpi)) CfgMenuImageSize144dpi = 24;
            CfgMenuImageSize192dpi = Properties.Settings.Default.MenuImageSize192dpi;
            if (!ValidImageSizes.Contains(CfgMenuImageSize192dpi)) CfgMenuImageSize192dpi = 32;
            CfgMenuImageSize288dpi = Properties.Settings.Default.MenuImageSize288dpi;
            if (!ValidImageSizes.Contains(CfgMenuImageSize288dpi)) CfgMenuImageSize288dpi = 48;
            CfgToolbarImageSize96dpi = Properties.Settings.Default.ToolbarImageSize96dpi;
            if (!ValidImageSizes.Contains(CfgToolbarImageSize96dpi)) CfgToolbarImageSize96dpi = 16;
            CfgToolbarImageSize144dpi = Properties.Settings.Default.ToolbarImageSize144dpi;
            if (!ValidImageSizes.Contains(CfgToolbarImageSize144dpi)) CfgToolbarImageSize144dpi = 24;
            CfgToolbarImageSize192dpi = Properties.Settings.Default.ToolbarImageSize192dpi;
            if (!ValidImageSizes.Contains(CfgToolbarImageSize192dpi)) CfgToolbarImageSize192dpi = 32;
            CfgToolbarImageSize288dpi = Properties.Settings.Default.ToolbarImageSize288dpi;
            if (!ValidImageSizes.Contains(CfgToolbarImageSize288dpi)) CfgToolbarImageSize288dpi = 48;
            CfgContentsHideSingleRoot = Properties.Settings.Default.ContentsHideSingleRoot;
            CfgTopicAllowJSFiles = Properties.Settings.Default.TopicAllowJSFiles;
            CfgTopicInjectCopyCode = Properties.Settings.Default.TopicInjectCopyCode;
            CfgTopicAllowMSHelpLinks = Properties.Settings.Default.TopicAllowMSHelpLinks;
            CfgTopicTitleSource = (HVTopicTitleSource)Enum.Parse(typeof(HVTopicTitleSource), Properties.Settings.Default.TopicTitleSource, true);
            CfgTopicTitleElementId = Properties.Settings.Default.TopicTitleElementId;
            if (string.IsNullOrWhiteSpace(CfgTopicTitleElementId)) CfgTopicTitleElementId = null;
            CfgTopicBuiltWithSandcastle = Properties.Settings.Default.TopicBuiltWithSandcastle;
            CfgTopicHiddenClasses = Properties.Settings.Default.TopicHiddenClasses;
            CfgTopicHiddenIds = Properties.Settings.Default.TopicHiddenIds;
            CfgTopicFoldersToIgnore = Properties.Settings.Default.TopicFoldersToIgnore;
            TopicFoldersToIgnore.Assign(CommonUtils.DecodeFromCommaText(CfgTopicFoldersToIgnore, false));
            TopicHiddenClasses.Assign(CommonUtils.DecodeFromCommaText(CfgTopicHiddenClasses, false));
            TopicHiddenIds.Assign(CommonUtils.DecodeFromCommaText(CfgTopicHiddenIds, false));
            CfgIndexViewSettings.View = (HVIndexView)Enum.Parse(typeof(HVIndexView), Properties.Settings.Default.IndexView, true);
            // The index uses the same title source as the rest of the viewer.
            CfgIndexViewSettings.TopicTitleSource = CfgTopicTitleSource;
            CfgIndexViewSettings.ItemExtendedTemplate = Properties.Settings.Default.IndexItemExtendedTemplate;
            CfgAppMainFontName = Properties.Settings.Default.AppMainFontName;
            CfgAppMainFontSize = Properties.Settings.Default.AppMainFontSize;
            CfgSearchHighlightBackColor = Properties.Settings.Default.SearchHighlightBackColor;
            CfgSearchHighlightForeColor = Properties.Settings.Default.SearchHighlightForeColor;
            string[] searchIgnoreClasses = CommonUtils.DecodeFromCommaText(Properties.Settings.Default.SearchIgnoreClasses, false);
            // Values are added, not assigned, so entries already in the static HtmlToText sets are
            // kept.
            if (searchIgnoreClasses != null) foreach (string s in searchIgnoreClasses) HtmlToText.IgnoreClasses.Add(s);
            string[] searchIgnoreIds = CommonUtils.DecodeFromCommaText(Properties.Settings.Default.SearchIgnoreIds, false);
            if (searchIgnoreIds != null) foreach (string s in searchIgnoreIds) HtmlToText.IgnoreIds.Add(s);
        }

        /// <summary>
        /// The library folder is the command-line folder when that folder exists, and the
        /// application folder otherwise. Only files directly in the folder with a supported
        /// extension are kept. Their titles are cached at once, because the help-file menu is built
        /// from them.
        /// </summary>
        void InitHelpLibrary() {
            CommonUtils.LogString("Initialize help library");
            if (Directory.Exists(CommonUtils.CmdLineLibFolder)) HelpLibraryPath = CommonUtils.CmdLineLibFolder;
            else HelpLibraryPath = CommonUtils.GetAppFolder();
            HelpFilesInHelpLibrary = Directory.EnumerateFiles(HelpLibraryPath, "*.*")
                .Where(s => SupportedHelpFileName(s)).ToArray();
            LoadHelpFileTitles();
        }

        /// <summary>
        /// Derives the DPI-dependent sizes, creates the fonts and the scripting host, registers the
        /// two custom URL protocols, and installs the message filter served by PreFilterMessage. At
        /// 96 DPI the 96-DPI constants keep their initial values.
        /// </summary>
        void InitNonVisualStuff() {
            CommonUtils.LogString("Initialize non-visual stuff");
            DeviceDpiRatio = (decimal)DeviceDpi / (decimal)96;
            if(DeviceDpi > 96) {
                MinSplitterPosition = ToDpiInt(cMinSplitterPosition96dpi);
                fCommonToolbarPadding = HVHelperTools.MultiplyPadding(fCommonToolbarPadding, DeviceDpiRatio);
                CommonControlMargin = ToDpiInt(cCommonControlMargin96dpi);
                WebBrowserMinGestureDistance = ToDpiInt(cWebBrowserMinGestureDistance96dpi);
            }
            MenuImageSize = GetMenuImageSize();
            ToolbarImageSize = GetToolbarImageSize();
            // Rounded away from zero, with a floor of 1. At 144 DPI the ratio is 1.5 and the zoom
            // is 2; at 120 DPI the ratio is 1.25 and the zoom is 1. So images are enlarged only
            // from 144 DPI upward.
            TopicImageZoomValue = Math.Max(1, (int)Math.Round(DeviceDpiRatio, MidpointRounding.AwayFromZero));
            ScriptingHost = new HVScriptingHost(this);
            fDefaultFont = new Font(CfgAppMainFontName, CfgAppMainFontSize);
            fBoldFont = new Font(fDefaultFont, FontStyle.Bold);
            // Both protocols are unregistered again in HVMainForm_FormClosing.
            HVAppResProtocol.Register();
            HVArchiveProtocol.Register();
            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// In watch-folder mode the file to open comes from command files, so nothing is preloaded.
        /// Otherwise the archive is opened here, but its contents and index are loaded later by the
        /// Shown handler. The matching help-file menu item gets the check image.
        /// </summary>
        void PreloadHelpFileIfNotWatchFolder() {
            CommonUtils.LogString("Load help file if not WatchFolder mode");
            if (CommonUtils.CmdLineWatchFolder != null) return;
            HelpFilePath = FindHelpFileToOpen();
            if (HelpFilePath == null) return;
            OpenHelpFile(HelpFilePath);
            ToolStripMenuItem MenuItem = FindHelpFileMenuItem(HelpFilePath);
            if (MenuItem != null) SetMenuItemChecked(MenuItem, true);
        }

        /// <summary>
        /// A file named on the command line takes precedence. If that name is unsupported or not in
        /// the library, the result is null, with no fallback. Without a command-line name, the last
        /// viewed file is tried, then the first file found in the library. The result is a full
        /// path under HelpLibraryPath, or null.
        /// </summary>
        string FindHelpFileToOpen() {
            if (!string.IsNullOrWhiteSpace(CommonUtils.CmdLineHelpFileName)) {
                if (SupportedHelpFileName(CommonUtils.CmdLineHelpFileName)) {
                    string filename = Path.Combine(HelpLibraryPath, CommonUtils.CmdLineHelpFileName);
                    if (File.Exists(filename)) return filename;
                }
            } else {
                if (!string.IsNullOrWhiteSpace(LastViewedHelpFileName)) {
                    string filename = Path.Combine(HelpLibraryPath, LastViewedHelpFileName);
                    if (File.Exists(filename)) return filename;
                }
                if (HelpFilePath == null && HelpFilesInHelpLibrary.Length > 0) return HelpFilesInHelpLibrary[0];
            }
            return null;
        }

        /// <summary>
        /// With no help files, the help-file, show-in-contents and print buttons are disabled, an
        /// error page is shown, and the Shown handler is told not to load contents. The count comes
        /// from the help-file menu.
        /// </summary>
        void CheckNoHelpFiles() {
            bool hasHelpFiles = (GetHelpFilesCount() > 0);
            HelpFilesButton.Enabled = hasHelpFiles;
            ShowTopicInContentsButton.Enabled = hasHelpFiles;
            PrintTopicButton.Enabled = hasHelpFiles;
            if (!hasHelpFiles) {
                ReportErrorNoHelpFiles();
                LoadContentsAndIndexOnShown = false;
            }
        }

        /// <summary>
        /// Runs once the window is visible. Normally it loads contents and index and selects the
        /// last viewed topic. In watch-folder mode it first runs any command file already waiting,
        /// selects the first contents row if that fails, and then starts watching for new *.hvcmd
        /// files.
        /// </summary>
        void HVMainForm_Shown(object sender, EventArgs e) {
            CommonUtils.LogSectionBegin("MAIN FORM SHOW");

            if (CommonUtils.CmdLineWatchFolder == null) {
                if (LoadContentsAndIndexOnShown) {
                    CommonUtils.LogString("Load Contents and Index");
                    LoadContentsAndIndex();
                    SelectLastViewedOrFirstTopic();
                }
            } else {
                if (!OpenFirstHCAFileInWatchFolder())
                    SelectFirstRowInContentsGrid(selectNode: true);
                CommonUtils.LogString("Launch File System Watcher");
                fileSystemWatcher1 = new FileSystemWatcher() {
                    // create a file system watcher
                    Filter = "*.hvcmd", Path = CommonUtils.CmdLineWatchFolder,
                    SynchronizingObject = this // so that events are processed on the UI thread
                };
                // Both creating and renaming a file trigger processing, so a file written under
                // another name and then renamed to .hvcmd is also picked up.
                fileSystemWatcher1.Created += FileSystemWatcher_Created;
                fileSystemWatcher1.Renamed += FileSystemWatcher_Renamed;
                fileSystemWatcher1.EnableRaisingEvents = true;
            }
            ContentsGrid.Focus();
            // Commands given on the command line run last, after the first help file and topic are
            // in place.
            HVCommands.Commands.ExecCommands(CommonUtils.CmdLineExecCommands);

            CommonUtils.LogSectionEnd();
        }

        /// <summary>
        /// Sees every message of the application thread, because InitNonVisualStuff installs the
        /// form as a message filter. The low 16 bits of wParam must equal one side-button flag
        /// exactly, so nothing happens while another key or button is held. The message is never
        /// consumed, since the method returns false.
        /// </summary>
        public bool PreFilterMessage(ref Message m) {
            #region process side buttons on the mouse for back/forward navigations
            if (m.Msg == WM_XBUTTONDOWN) {
                switch (m.WParam.ToInt32() << 16 >> 16) {
                    case MK_XBUTTON1: BackButton_Click(null, null); break;
                    case MK_XBUTTON2: ForwardButton_Click(null, null); break;
                }
            }
            #endregion
            return false;
        }

        /// <summary>
        /// Turns the key data into a key definition and lets the viewer's shortcuts run before the
        /// focused control. Keys not handled go to the base implementation.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            Keys KeyCode = HVHelperTools.GetKeyCode(keyData);
            bool IsShiftPressed = HVHelperTools.IsShiftPressed(keyData);
            bool IsAltPressed = HVHelperTools.IsAltPressed(keyData);
            bool IsControlPressed = HVHelperTools.IsControlPressed(keyData);
            HVKeyDefinition kd = new HVKeyDefinition(KeyCode, IsAltPressed, IsControlPressed, IsShiftPressed);
            bool Handled = ProcessKeyDefinition(kd);
            if (Handled) return Handled;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Central shortcut table, also used by WebBrowser_PreProcessMessage while the browser has
        /// focus. Ctrl+F, Ctrl+P, Ctrl+E, Ctrl+S and Ctrl+D are topic commands; Alt+C, Alt+I, Alt+F
        /// and Alt+S select tabs. Every match returns true, so the key goes no further.
        /// </summary>
        bool ProcessKeyDefinition(HVKeyDefinition kd) {
            // Ctrl+F - find in topic
            if (kd.Key == Keys.F && kd.IsControlOnly) {
                FindInTopicButton_Click(null, null);
                return true;
            }
            // Ctrl+[ and Ctrl+] shortcuts for History Back/Forward
            if (kd.Key == Keys.OemOpenBrackets && kd.IsControlOnly) {
                BackButton_Click(null, null);
                return true;
            }
            if (kd.Key == Keys.OemCloseBrackets && kd.IsControlOnly) {
                ForwardButton_Click(null, null);
                return true;
            }
            // Ctrl+K, F7, F8 - index filter rule
            if (kd.Key == Keys.K && kd.IsControlOnly) {
                ToggleIndexFilterRule();
                return true;
            }
            // F7 and F8 match the shortcut keys shown on the index filter menu items.
            if (kd.Key == Keys.F7 && kd.IsNoModifiers) {
                IndexFilterRuleStartsWith_Click(null, null);
                return true;
            }
            if (kd.Key == Keys.F8 && kd.IsNoModifiers) {
                IndexFilterRuleContains_Click(null, null);
                return true;
            }
            // Alt+Left Arrow and Alt+Right Arrow shortcuts for History Back/Forward
            if (kd.Key == Keys.Left && kd.IsAltOnly) {
                BackButton_Click(null, null);
                return true;
            }
            if (kd.Key == Keys.Right && kd.IsAltOnly) {
                ForwardButton_Click(null, null);
                return true;
            }
            // Alt+C, Alt+I, Alt+F, Alt+S - select tab
            if (kd.Key == Keys.C && kd.IsAltOnly) {
                SelectContentsTab();
                return true;
            }
            if (kd.Key == Keys.I && kd.IsAltOnly) {
                SelectIndexTab();
                return true;
            }
            if (kd.Key == Keys.F && kd.IsAltOnly) {
                SelectFavoritesTab();
                return true;
            }
            if (kd.Key == Keys.S && kd.IsAltOnly) {
                SelectSearchTab();
                return true;
            }
            // common shortcuts
            if (kd.Key == Keys.P && kd.IsControlOnly) { PrintTopicButton_Click(null, null); return true; }
            if (kd.Key == Keys.E && kd.IsControlOnly) { OpenTopicInExternalBrowserButton_Click(null, null); return true; }
            if (kd.Key == Keys.S && kd.IsControlOnly) { ShowTopicInContentsButton_Click(null, null); return true; }
            if (kd.Key == Keys.D && kd.IsControlOnly) { AddTopicToFavoritesButton_Click(null, null); return true; }
            return false;
        }

        /// <summary>
        /// Removes the message filter and the protocols, then saves the window and pane sizes. When
        /// the window is maximized or minimized, RestoreBounds is stored, so the next start gets
        /// the normal-size rectangle. Recent queries are copied into settings before the single
        /// Save call.
        /// </summary>
        void HVMainForm_FormClosing(object sender, FormClosingEventArgs e) {
            Application.RemoveMessageFilter(this);
            HVArchiveProtocol.Unregister();
            HVAppResProtocol.Unregister();
            #region Persist Settings
            Properties.Settings.Default.AppWindowState = WindowState;
            Properties.Settings.Default.NavigationPaneWidth = NavigationPanel.Width;
            if (WindowState == FormWindowState.Normal) {
                Properties.Settings.Default.AppWindowLocation = Location;
                Properties.Settings.Default.AppWindowSize = Size;
            }
            else {
                Properties.Settings.Default.AppWindowLocation = RestoreBounds.Location;
                Properties.Settings.Default.AppWindowSize = RestoreBounds.Size;
            }
            SaveRecentSearchQueries();
            Properties.Settings.Default.Save();
            #endregion
        }

        /// <summary>
        /// Does nothing without an open archive, or when the archive fails to load its topics. The
        /// plain-text task starts only after both grids are filled.
        /// </summary>
        void LoadContentsAndIndex() {
            if (HelpArchive == null) return;
            if (!HelpArchive.LoadTopics()) return;
            LoadContents();
            LoadIndex();

            LaunchHtmlToTextTask();
        }

        /// <summary>
        /// Starts converting every topic's HTML to plain text in the background, for full-text
        /// search. The help file is opened again as a zip, every HTML entry is read into a
        /// dictionary keyed by full name, and the topics are converted in parallel ranges.
        /// Cancellation is checked for each zip entry and by Parallel.ForEach through its options.
        /// A cancelled run ends quietly; other errors are logged.
        /// </summary>
        void LaunchHtmlToTextTask() {
            HVList<IHVTopic> htmlTopics = HelpArchive.GetAllTopics();
            if (htmlTopics == null) return;
            HtmlToTextTaskCTS = new CancellationTokenSource();
            CancellationToken ct = HtmlToTextTaskCTS.Token;

            HtmlToTextTask = Task.Run(() => {
                try {
                    Dictionary<string, string> topicHtmls = new Dictionary<string, string>();
                    // Reads the zip file at HelpFilePath directly, not through HelpArchive, so the
                    // text comes from the HTML as stored in the file.
                    using (ZipArchive Archive = ZipFile.OpenRead(HelpFilePath)) {
                        foreach (ZipArchiveEntry entry in Archive.Entries) {
                            ct.ThrowIfCancellationRequested();
                            if (CommonUtils.IsFileTypeHtml(Path.GetExtension(entry.Name).ToLower())) {
                                using (StreamReader sr = new StreamReader(entry.Open())) {
                                    topicHtmls.Add(entry.FullName, sr.ReadToEnd());
                                }
                            }
                        }
                    }
                    ParallelOptions o = new ParallelOptions() { CancellationToken = ct };
                    // Partitioner.Create(0, n) splits the index range into chunks. Each chunk gets
                    // its own converter instance instead of sharing one across worker threads.
                    Parallel.ForEach(Partitioner.Create(0, htmlTopics.Count), o, range => {
                        HtmlToText convertor = new HtmlToText();
                        for (int i = range.Item1; i < range.Item2; i++)
                            htmlTopics[i].PlainText = convertor.Convert(topicHtmls[htmlTopics[i].FullName]);
                    });
                } catch(OperationCanceledException) {
                } catch(Exception ex) {
                    CommonUtils.LogException(ex);
                } finally {
                    // Cleared however the task ends, so a later cancel through the
                    // null-conditional operator does nothing.
                    HtmlToTextTaskCTS = null;
                }
            }, ct);
        }

        /// <summary>
        /// Rebuilds the contents tree. With a single root topic and CfgContentsHideSingleRoot, the
        /// root's children become the top-level rows and the root is kept in HiddenOnlyRootTopic.
        /// Otherwise every root is added, and a single visible root is expanded. An archive with no
        /// root topics shows a blank page. Errors are logged, and the grid always leaves update
        /// mode.
        /// </summary>
        void LoadContents() {
            ContentsGrid.BeginUpdate();
            try {
                ContentsGrid.Rows.Clear();
                HiddenOnlyRootTopic = null;
                HVList<IHVTopicRef> RootTopicRefs = HelpArchive.GetContentsRootTopicRefs();
                if (RootTopicRefs == null || RootTopicRefs.Count == 0) WebBrowser.Navigate("about:blank");
                else {
                    HVList<IHVTopicRef> topicRefsToAdd;
                    if(RootTopicRefs.Count == 1 && CfgContentsHideSingleRoot) {
                        topicRefsToAdd = RootTopicRefs[0].SubItems;
                        HiddenOnlyRootTopic = RootTopicRefs[0].Topic;
                    }
                    else topicRefsToAdd = RootTopicRefs;
                    foreach(IHVTopicRef TopicRef in topicRefsToAdd) AddTopicToContentsGrid(-1, TopicRef);
                    ContentsGrid.Rows.CollapseAll();
                    if (RootTopicRefs.Count == 1 && !CfgContentsHideSingleRoot) ContentsGrid.Rows[0].Expanded = true;
                    ContentsGrid.AutoWidthMainCol(false);
                }
            } catch (Exception ex) { CommonUtils.LogException(ex); }
            ContentsGrid.EndUpdate();
        }

        /// <summary>
        /// Adds one row, then its subtree depth-first, so each parent row comes before its children
        /// and the children follow it contiguously. The parent row index goes into the hidden
        /// ParentRow column for Left-arrow navigation. A topic with no title or no full name is
        /// skipped together with all its children.
        /// </summary>
        void AddTopicToContentsGrid(int parentRowIndex, IHVTopicRef topicRef) {
            IHVTopic topic = topicRef.Topic;
            if (string.IsNullOrEmpty(topic.Title) || string.IsNullOrEmpty(topic.FullName)) return;
            int RowIndex = ContentsGrid.AddRow();
            ContentsGrid[RowIndex, ColIdTitle] = topic.Title;
            ContentsGrid[RowIndex, ColIdTopic] = topic;
            ContentsGrid[RowIndex, ColIdParentRow] = parentRowIndex;
            // Top-level rows keep the default level 0; each child is one level deeper than its
            // parent.
            if (parentRowIndex >= 0) ContentsGrid.SetRowLevel(RowIndex, ContentsGrid.GetRowLevel(parentRowIndex) + 1);
            if (!topicRef.HasSubItems) {
                ContentsGrid.SetRowTreeButton(RowIndex, iGTreeButtonState.Hidden);
                return;
            }
            ContentsGrid.SetRowTreeButton(RowIndex, iGTreeButtonState.Visible);
            foreach (IHVTopicRef SubItem in topicRef.SubItems)
                AddTopicToContentsGrid(RowIndex, SubItem);
        }

        /// <summary>
        /// Rebuilds the index tree from the archive using the index view settings, then sorts it by
        /// title and fits the title column. Errors are logged, and the grid always leaves update
        /// mode.
        /// </summary>
        void LoadIndex() {
            IndexGrid.BeginUpdate();
            try {
                IndexGrid.Rows.Clear();
                HVList<IHVTopicRef> RootTopicRefs = HelpArchive.GetIndexRootTopicRefs(CfgIndexViewSettings);
                if (RootTopicRefs != null)
                    foreach (IHVTopicRef TopicRef in RootTopicRefs) AddTopicToIndexGrid(-1, TopicRef);
                IndexGrid.SortObject.Clear();
                IndexGrid.SortByLevels = true;
                IndexGrid.SortObject.Add(ColIdTitle);
                IndexGrid.Sort();
                IndexGrid.AutoWidthMainCol(false);
            } catch (Exception ex) { CommonUtils.LogException(ex); }
            IndexGrid.EndUpdate();
        }

        /// <summary>
        /// Adds one index row and then its sub-items recursively. Titles have the percent codes for
        /// &lt;, &gt; and comma decoded, so Item%3CT%3E shows as Item&lt;T&gt;. A sub-item whose
        /// IndexTabKind is None is dropped when a sibling with another kind points to the same
        /// topic full name.
        /// </summary>
        void AddTopicToIndexGrid(int parentRowIndex, IHVTopicRef topicRef) {
            // Siblings whose kind is None, or that have no topic, are not compared, so the item
            // under test never matches itself.
            bool isDuplicate(IHVTopicRef tr) {
                foreach(IHVTopicRef topicRefToCheck in topicRef.SubItems) {
                    if (topicRefToCheck.IndexTabKind == HVIndexTabKind.None) continue;
                    if (topicRefToCheck.Topic == null) continue;
                    if (topicRefToCheck.Topic.FullName == tr.Topic.FullName) return true;
                }
                return false;
            }
            int RowIndex = IndexGrid.AddRow();
            IndexGrid[RowIndex, ColIdTitle] = (topicRef.Title?.Replace("%3C", "<").Replace("%3E", ">").Replace("%2C", ","));
            IndexGrid[RowIndex, ColIdTopic] = topicRef.Topic;
            if(parentRowIndex >= 0) IndexGrid.SetRowLevel(RowIndex, IndexGrid.GetRowLevel(parentRowIndex) + 1);
            if (!topicRef.HasSubItems) return;
            foreach (IHVTopicRef SubItem in topicRef.SubItems) {
                if (SubItem.IndexTabKind == HVIndexTabKind.None && isDuplicate(SubItem)) continue;
                AddTopicToIndexGrid(RowIndex, SubItem);
            }
        }

        /// <summary>
        /// Decides for WebBrowser_Navigating whether a navigation goes ahead: true lets it proceed,
        /// false cancels it. Archive and app-resource URLs, javascript:, about:blank and jumps
        /// within the current page pass. http, https and mailto links are handed to the system and
        /// cancelled. File URLs and unknown schemes are cancelled. An ms-xhelp link with method
        /// page, or no method, opens the contents topic with that id, or an error page if none has
        /// it.
        /// </summary>
        public bool ProcessUrl(Uri url) {
            if (url.Scheme == HVArchiveProtocol.cName || url.Scheme == HVAppResProtocol.cName) return true;
            if (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps || url.Scheme == Uri.UriSchemeMailto) {
                CommonUtils.NewOpenUrl(url.ToString());
                return false;
            }
            if (url.Scheme == "javascript") return true;
            if (url.ToString() == "about:blank") return true;
            // The same document with only the part after the # sign differing, such as a jump to
            // an anchor in the page.
            if (CommonUtils.SameUriWithoutNumberSignPart(WebBrowser.Url, url)) return true;
            if (url.Scheme == Uri.UriSchemeFile) return false;
            if (url.Scheme == "ms-xhelp") {     // process ms-xhelp:
                NameValueCollection args = CommonUtils.ParseQueryString(url.OriginalString);
                string id = args["id"], method = args["method"];
                if(method == "page" || method == null) { // ignore all other methods, e.g.  keyword
                    int topicRowIndex = FindTopicByMicrosoftHelpId(id);
                    if(topicRowIndex >= 0) WebBrowserOpenTopic(GetRowTopic(ContentsGrid, topicRowIndex));
                    else ReportErrorNoTopic(id);
                }
                return false;
            }
            return false;
        }

        delegate int FindTopicDelegate(string value);

        /// <summary>
        /// Looks the value up among the contents rows with findFunc. With select, the row's parents
        /// are expanded and the row becomes current, and the current-row handler then opens the
        /// topic. Without select, the topic opens directly and the grid selection stays as it was.
        /// Returns false when no row matches.
        /// </summary>
        bool FindTopicAndShow(string value, bool select, FindTopicDelegate findFunc) {
            int TopicRowIndex = findFunc(value);
            if (TopicRowIndex < 0) return false;
            if (select) {
                iGRow TopicRow = ContentsGrid.Rows[TopicRowIndex];
                ContentsGrid.BeginUpdate();
                ContentsGrid.ExpandAllParentRows(TopicRow);
                ContentsGrid.AutoWidthMainCol(false);
                ContentsGrid.EndUpdate();
                ContentsGrid.CurRow = TopicRow;
            }
            else WebBrowserOpenTopic(GetRowTopic(ContentsGrid, TopicRowIndex));
            return true;
        }

        /// <summary>
        /// Returns the first contents row whose F1 keyword list contains the value exactly, case
        /// included, or -1. Only topics present in the contents grid can be found.
        /// </summary>
        int FindTopicByMicrosoftHelpF1(string value) {
            for (int i = 0; i < ContentsGrid.Rows.Count; i++) {
                HVList<string> TopicF1s = GetRowTopic(ContentsGrid, i).MicrosoftHelpF1;
                if (TopicF1s == null) continue;
                foreach (string TopicF1 in TopicF1s) {
                    if (value == TopicF1) return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first contents row whose help id equals the value under
        /// CommonUtils.EqualsIC, or -1.
        /// </summary>
        int FindTopicByMicrosoftHelpId(string value) {
            for (int i = 0; i < ContentsGrid.Rows.Count; i++) {
                string TopicId = GetRowTopic(ContentsGrid, i).MicrosoftHelpId;
                if (CommonUtils.EqualsIC(value, TopicId)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Case-insensitive ordinal match on the archive path of the topic, or -1. Used for
        /// last-viewed topics, favorites and show-in-contents.
        /// </summary>
        public int FindTopicByFullName(string value) {
            for (int i = 0; i < ContentsGrid.Rows.Count; i++) {
                string TopicFullName = GetRowTopic(ContentsGrid, i).FullName;
                if (value.Equals(TopicFullName, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Runs on the UI thread because the watcher's SynchronizingObject is the form. The window
        /// comes to the front only when the command was carried out.
        /// </summary>
        void FileSystemWatcher_Created(object sender, FileSystemEventArgs e) {
            if (!e.Name.EndsWith(".hvcmd", StringComparison.OrdinalIgnoreCase)) return;
            CommonUtils.LogString("File System Watcher found a command file to process (create operation):");
            CommonUtils.LogString(e.FullPath);
            if (OpenHCAFile(e.FullPath)) BringAppWindowToFront();
        }

        void FileSystemWatcher_Renamed(object sender, RenamedEventArgs e) {
            if (!e.Name.EndsWith(".hvcmd", StringComparison.OrdinalIgnoreCase)) return;
            CommonUtils.LogString("File System Watcher found a command file to process (rename operation):");
            CommonUtils.LogString(e.FullPath);
            if (OpenHCAFile(e.FullPath)) BringAppWindowToFront();
        }

        /// <summary>
        /// Reads help context attributes from the command file. If reading fails, the file stays
        /// where it is and the method returns false. Otherwise the file is deleted, unless the
        /// no-delete switch is set, before the command runs.
        /// </summary>
        bool OpenHCAFile(string filename) {
            Dictionary<string, List<string>> attributes = new Dictionary<string, List<string>>();
            if (!CommonUtils.ReadHCAFromFile(filename, attributes)) return false;
            if (!CommonUtils.CmdLineWatchNoDel) File.Delete(filename);
            return OpenHCA(attributes);
        }

        /// <summary>
        /// Handles a command file that was already in the watch folder at start-up; only the first
        /// file Directory.GetFiles lists is used. The file is deleted only when reading succeeded,
        /// but whatever attributes were gathered are processed either way.
        /// </summary>
        bool OpenFirstHCAFileInWatchFolder() {
            string[] files = Directory.GetFiles(CommonUtils.CmdLineWatchFolder, "*.hvcmd");
            if (files.Length == 0) return false;
            string filename = files[0];
            Dictionary<string, List<string>> attributes = new Dictionary<string, List<string>>();
            if(CommonUtils.ReadHCAFromFile(filename, attributes) && !CommonUtils.CmdLineWatchNoDel)
                File.Delete(filename);
            return OpenHCA(attributes);
        }

        /// <summary>
        /// Carries out one help context request: picks the help file, loads it through its menu
        /// item, then shows a topic. Run parameters override the JS-file, hidden class and hidden
        /// id settings, each falling back to the stored setting, so overrides never carry into the
        /// next request. The topic is sought by id, then URI, then each F1 keyword; with none
        /// found, the first contents row is selected. Returns false without a file name, for a file
        /// not in the menu, or when no keywords exist.
        /// </summary>
        public bool OpenHCA(Dictionary<string, List<string>> attributes) {
            string helpFileName = null;
            bool selectContentsNode = true;
            HVRunParams hrp = HVRunParams.DecodeFromHCA(attributes);
            if (hrp != null) {
                if (hrp.SelectContentsNode != null) selectContentsNode = hrp.SelectContentsNode.Value;
                if (hrp.TopicAllowJSFiles != null) CfgTopicAllowJSFiles = hrp.TopicAllowJSFiles.Value;
                else CfgTopicAllowJSFiles = Properties.Settings.Default.TopicAllowJSFiles;
                if (hrp.TopicHiddenClasses != null) TopicHiddenClasses.Assign(CommonUtils.DecodeFromCommaText(hrp.TopicHiddenClasses, false));
                else TopicHiddenClasses.Assign(CommonUtils.DecodeFromCommaText(CfgTopicHiddenClasses, false));
                if (hrp.TopicHiddenIds != null) TopicHiddenIds.Assign(CommonUtils.DecodeFromCommaText(hrp.TopicHiddenIds, false));
                else TopicHiddenIds.Assign(CommonUtils.DecodeFromCommaText(CfgTopicHiddenIds, false));
                helpFileName = hrp.HelpFileName;
            }

            #region Calculate the name of the help file to show
            // Without an explicit name, the name is built by formatting CfgHelpFileNameTemplate
            // with the major and minor parts of a version. With a template of Help{0}{1}.mshc and
            // version 10.0.5, the name is Help100.mshc. The version comes from the request, or
            // else is the highest one returned by
            // CommonUtils.GetIgridInstalledVersionsFromRegistry.
            if (helpFileName == null) {
                string usedIgridVersion = CommonUtils.GetUsedIgridVersionFromHCA(attributes);
                if (usedIgridVersion != null) {
                    Version IGridVersion = new Version(usedIgridVersion);
                    helpFileName = string.Format(CfgHelpFileNameTemplate, IGridVersion.Major, IGridVersion.Minor);
                }
                else {
                    string[] igridVersions = CommonUtils.GetIgridInstalledVersionsFromRegistry();
                    if (igridVersions != null) {
                        string highestVersion = CommonUtils.GetIgridLatestVersion(igridVersions);
                        if (highestVersion != null) {
                            Version IGridVersion = new Version(highestVersion);
                            helpFileName = string.Format(CfgHelpFileNameTemplate, IGridVersion.Major, IGridVersion.Minor);
                        }
                    }
                }
            }
            if (helpFileName == null) return false;
            #endregion Calculate the name of the help file to show

            string helpFilePath = Path.Combine(HelpLibraryPath, helpFileName);
            CommonUtils.LogString("Open Help Context Attributes: HelpFile = " + helpFilePath);

            // Matched by path prefix against the help-file menu, so only files listed there can be
            // opened.
            if (!FindHelpFileMenuItemAndLoad(helpFilePath, selectContentsNode)) {
                ReportErrorNoSuchMshc(helpFileName);
                return false;
            }

            bool found = false;
            if(hrp != null) {
                if (hrp.OpenTopicId != null) found = FindTopicAndShow(hrp.OpenTopicId, selectContentsNode, FindTopicByMicrosoftHelpId);
                else if (hrp.OpenTopicUri != null) found = FindTopicAndShow(hrp.OpenTopicUri, selectContentsNode, FindTopicByFullName);
                if (found) return true;
            }

            List<string> anyKeywords = CommonUtils.GetHCAAnyKeywords(attributes);
            if (anyKeywords == null) return false;
            CommonUtils.RemoveSpecialVisualStudioKeywordsInHCA(anyKeywords);

            foreach (string anyKeyword in anyKeywords) {
                found = FindTopicAndShow(anyKeyword, selectContentsNode, FindTopicByMicrosoftHelpF1);
                CommonUtils.LogString(string.Format("Open Help Context Attributes: keyword = {0}, found = {1}", anyKeyword, found));
                if (found) return true;
            }

            // found is false whenever the keyword loop ends without returning, so the first
            // contents row is selected.
            if (!found) SelectFirstRowInContentsGrid(selectContentsNode);
            return true;
        }

        void BringAppWindowToFront() {
            this.RestoreIfMinimized();
            this.Activate();
        }

        /// <summary>
        /// Maps lower-case, forward-slash entry names to entries. It is built on first use from the
        /// archive passed to that lookup, and LoadHelpFile clears it when the archive changes.
        /// </summary>
        static readonly Dictionary<string, IHVArchiveEntry> HelpArchiveEntries = new Dictionary<string, IHVArchiveEntry>();

        /// <summary>
        /// Normalizes the name to forward slashes and lower case, so a\B.htm finds a/b.htm. Once
        /// the cache is filled, the archive argument is not read again until the cache is cleared.
        /// Returns null for an unknown name.
        /// </summary>
        public static IHVArchiveEntry GetHelpArchiveEntry(IHVArchive archive, string entryName) {
            if (HelpArchiveEntries.Count == 0) foreach (IHVArchiveEntry entry in archive.Entries) HelpArchiveEntries[entry.FullNameLower] = entry;
            entryName = entryName.Replace("\\", "/").ToLower();
            if (HelpArchiveEntries.TryGetValue(entryName, out IHVArchiveEntry Result)) return Result;
            return null;
        }

        /// <summary>
        /// Removes the hvarc prefix, then tries the path and shorter and shorter suffixes of it:
        /// for x/y/img.png it tries x/y/img.png, y/img.png and img.png. It stops, returning null,
        /// when no slash remains or the path begins with a slash.
        /// </summary>
        public static IHVArchiveEntry GetArchiveEntryForImage(IHVArchive archive, string url) {
            url = CommonUtils.RemoveHVArchiveProtocolPrefix(url);
            string topicUri = url;
            while (true) {
                IHVArchiveEntry Result = GetHelpArchiveEntry(archive, topicUri);
                if (Result != null) return Result;
                int SlashPos = topicUri.IndexOf('/');
                if (SlashPos < 1) break;        // also quits when nothing found
                topicUri = topicUri.Substring(SlashPos + 1);
            }
            return null;
        }

        /// <summary>
        /// Compares the folder path with the ignore list, ignoring case under the current culture.
        /// </summary>
        public static bool IsIgnoredTopicFolder(string path) {
            return TopicFoldersToIgnore.Contains(path, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Folder for the current help file under the application temp folder, named after the help
        /// file and ending with a backslash. Extracted files go here, and LoadHelpFile clears it.
        /// </summary>
        string GetArchiveDataFolder() {
            return CommonUtils.PathAddBackslash(Path.Combine(CommonUtils.MyTempFolder, HelpFileName));
        }

        /// <summary>
        /// Returns null when the archive has no such entry, otherwise the entry's Open stream. The
        /// Unconverted variants below use OpenUnconverted instead.
        /// </summary>
        public static Stream GetTopicAsStream(string topicUri) {
            IHVArchiveEntry entry = GetHelpArchiveEntry(HelpArchive, topicUri);
            if (entry == null) return null;
            return entry.Open();
        }

        public static string GetTopicAsString(string topicUri) {
            Stream TopicStream = GetTopicAsStream(topicUri);
            if (TopicStream == null) return null;
            return CommonUtils.StringFromStream(TopicStream);
        }

        public static Stream GetTopicAsStreamUnconverted(string topicUri) {
            IHVArchiveEntry entry = GetHelpArchiveEntry(HelpArchive, topicUri);
            if (entry == null) return null;
            return entry.OpenUnconverted();
        }

        public static string GetTopicAsStringUnconverted(string topicUri) {
            Stream TopicStream = GetTopicAsStreamUnconverted(topicUri);
            if (TopicStream == null) return null;
            return CommonUtils.StringFromStream(TopicStream);
        }

        /// <summary>
        /// Scales a 96-DPI value and truncates the result: 5 at 120 DPI is 6.25 and becomes 6, and
        /// 20 at 144 DPI becomes 30.
        /// </summary>
        internal int ToDpiInt(int v) {
            return (int)(v * DeviceDpiRatio);
        }

        /// <summary>
        /// Keyboard invocation has no mouse position, so the menu appears inside the grid, a
        /// DPI-scaled 40 pixels from the left edge and two thirds of the way down the current row.
        /// </summary>
        void DisplayContextMenuForGridOnMenuKey(HVGrid grid, ContextMenuStrip menu) {
            if (grid.CurRow != null) {
                Point CurRowMenuPoint = new Point(ToDpiInt(40), grid.CurRow.Y + grid.CurRow.Height * 2 / 3);
                menu.Show(grid, CurRowMenuPoint);
            }
        }

        public void DisableControls() {
            SetControlsEnabledProperty(false);
        }

        public void EnableControls() {
            SetControlsEnabledProperty(true);
        }

        /// <summary>
        /// Switches the main panel and the top toolbar together; the bottom progress strip is not
        /// affected.
        /// </summary>
        void SetControlsEnabledProperty(bool value) {
            MainPanel.Enabled = value;
            MainToolStrip.Enabled = value;
        }

        /// <summary>
        /// Counts the items in the help-file drop-down, which has one item per titled library file.
        /// </summary>
        public int GetHelpFilesCount() {
            return HelpFilesButton.DropDownItems.Count;
        }

        /// <summary>
        /// Does nothing when selectNode is false or the grid is empty.
        /// </summary>
        public void SelectFirstRowInContentsGrid(bool selectNode) {
            if (selectNode && ContentsGrid.Rows.Count > 0)
                ContentsGrid.Rows[0].Selected = true;
        }

        /// <summary>
        /// Uses the title template when the current file has a title, otherwise the fixed caption.
        /// GetHelpFileTitle returns null only for a null or empty path, so the fixed caption
        /// appears only while no file is open.
        /// </summary>
        void UpdateFormTitle() {
            if(GetHelpFileTitle(HelpFilePath) != null) {
                HVCommonTemplateFields fields = new HVCommonTemplateFields(this);
                Text = fields.ReplaceParams(CfgAppWindowTitleTemplate);
            }
            else Text = "Example Help Viewer";
        }

        /// <summary>
        /// Back and Forward follow the browser history. The topic commands need an hvarc page, and
        /// opening in an external browser is also refused for topics in an ignored folder.
        /// </summary>
        void UpdateToolbarButtons() {
            BackButton.Enabled = WebBrowser.CanGoBack;
            ForwardButton.Enabled = WebBrowser.CanGoForward;
            bool HelpFileTopicLoaded = WebBrowserIsHelpFileTopic();
            ShowTopicInContentsButton.Enabled = HelpFileTopicLoaded;
            AddTopicToFavoritesButton.Enabled = HelpFileTopicLoaded;
            OpenTopicInExternalBrowserButton.Enabled = HelpFileTopicLoaded &&
                !IsIgnoredTopicFolder(Path.GetDirectoryName(WebBrowserDocumentFullName));
        }

        /// <summary>
        /// The hidden Topic column holds the IHVTopic, or null for index rows without a topic.
        /// </summary>
        public IHVTopic GetRowTopic(HVGrid grid, int rowIndex) {
            return (IHVTopic)grid[rowIndex, ColIdTopic];
        }

        /// <summary>
        /// The search flag is set before the topic opens, so DocumentCompleted knows whether to
        /// highlight phrases.
        /// </summary>
        void NavigateToTopicGridRow(HVGrid grid, int rowIndex, bool navigateFromSearch = false) {
            WebBrowserNavigateFromSearch = navigateFromSearch;
            WebBrowserOpenTopic(GetRowTopic(grid, rowIndex));
        }

        /// <summary>
        /// Only .mshc is recognized. The archive object is created here, but its topics are not
        /// loaded until LoadContentsAndIndex. A blank name or another extension leaves HelpArchive
        /// as it was.
        /// </summary>
        void OpenHelpFile(string filename) {
            if (string.IsNullOrWhiteSpace(filename)) return;
            if (Path.GetExtension(filename).ToLower() == ".mshc") {
                HelpArchive = new MshcHelpArchive(filename);
                return;
            }
        }

        /// <summary>
        /// Switches to another help file; passing the current path does nothing. The text task is
        /// cancelled and awaited before the archive closes, the entry cache is cleared, search and
        /// index filter are reset, and the browser is rebuilt. HelpFilePath is set before the temp
        /// folder is computed, so the folder deleted is the one for the new file. The new file is
        /// saved as last viewed at the end.
        /// </summary>
        public void LoadHelpFile(string helpFilePath, bool showContentsTab) {
            if (HelpFilePath == helpFilePath) return;

            HtmlToTextTaskCTS?.Cancel();
            // Waits so the task no longer reads the old file or writes PlainText on the old
            // topics.
            HtmlToTextTask?.Wait();

            WebBrowserLastOpenedTopic = null;
            HelpArchiveEntries.Clear();
            if (HelpArchive != null) {
                HelpArchive.Close();
                HelpArchive = null;
            }
            ClearSearch();
            ClearIndexFilter();
            WebBrowserCreate(); // necessary to clear the data cache

            HelpFilePath = helpFilePath;
            // The trailing separator is trimmed before the existence check and the recursive
            // delete.
            string ArchiveDataFolder = GetArchiveDataFolder().TrimEnd(Path.DirectorySeparatorChar);
            if (Directory.Exists(ArchiveDataFolder)) Directory.Delete(ArchiveDataFolder, true);
            UpdateFormTitle();
            OpenHelpFile(HelpFilePath);
            LoadContentsAndIndex();
            if (showContentsTab) SelectContentsTab();
            SaveLastViewed();
        }

        /// <summary>
        /// Returns the CSS size of an image scaled by TopicImageZoomValue; 0 in a dimension means
        /// that dimension is left alone. Percentages give 0, pixel values are multiplied, and a
        /// missing value comes from the bitmap. With zoom 2, width="40" and no height, a
        /// 30-pixel-high image gives 80 by 60. The bitmap is decoded only when a value is missing,
        /// and its size is cached on the archive entry.
        /// </summary>
        public static Size GetZoomedImageSize(string doc, string src, string width, string height) {
            Size getZoomedImageSize() {
                int getZoomedDimension(HVHtmlNodeDimension p, int bitmapDimension) {
                    if (p.IsPercent) return 0;      // return empty dimension
                    if (p.HasPixelValue) return p.IntValue * TopicImageZoomValue;
                    return bitmapDimension * TopicImageZoomValue;
                }
                Size getFromBitmap() {
                    Size result = Size.Empty;
                    string imageUrl = CommonUtils.CombineUrl(doc, src);
                    IHVArchiveEntry entry = GetArchiveEntryForImage(HelpArchive, imageUrl);
                    if (entry == null) return result;
                    if (!entry.ImageWidth.HasValue) {
                        using (Stream S = entry.Open()) {
                            Bitmap tempBitmap = new Bitmap(S);
                            S.Close();
                            entry.ImageWidth = tempBitmap.Width;
                            entry.ImageHeight = tempBitmap.Height;
                        }
                    }
                    if (entry.ImageWidth.HasValue) result = new Size(entry.ImageWidth.Value, entry.ImageHeight.Value);
                    return result;
                }
                Size Result = Size.Empty;
                HVHtmlNodeDimension ParsedWidth = CommonUtils.ParseHtmlNodeDimension(width);
                HVHtmlNodeDimension ParsedHeight = CommonUtils.ParseHtmlNodeDimension(height);
                bool CatchWidth = ParsedWidth.HasPixelValue || ParsedWidth.IsPercent;
                bool CatchHeight = ParsedHeight.HasPixelValue || ParsedHeight.IsPercent;
                bool CatchAll = CatchWidth && CatchHeight;
                Size FromBitmap = Size.Empty;
                if (!CatchAll) {
                    FromBitmap = getFromBitmap();        // slow operation
                }
                Result.Width = getZoomedDimension(ParsedWidth, FromBitmap.Width);
                Result.Height = getZoomedDimension(ParsedHeight, FromBitmap.Height);
                if (CommonUtils.CmdLineLog) {
                    CommonUtils.LogSectionBegin("GetZoomedImageSize func");
                    CommonUtils.LogVar("doc", doc);
                    CommonUtils.LogVar("src", src);
                    CommonUtils.LogVar("width", width);
                    CommonUtils.LogVar("height", height);
                    CommonUtils.LogVar("parsedWidth", ParsedWidth);
                    CommonUtils.LogVar("parsedHeight", ParsedHeight);
                    CommonUtils.LogVar("fromBitmap", FromBitmap);
                    CommonUtils.LogVar("result", Result);
                    CommonUtils.LogSectionEnd();
                }
                return Result;
            }
            return getZoomedImageSize();
        }

        /// <summary>
        /// State passed by reference through the recursive topic conversion: the XML document, the
        /// conversion parameters, and the document URI used to resolve image paths.
        /// </summary>
        struct HtmlConvertContext { public XmlDocument xDoc; public HVConvertHelpHtmlParams prm; public string doc; }

        /// <summary>
        /// Parses the topic as XML and rewrites it node by node, starting from the children of the
        /// root element. It then writes the result with the given writer settings into a memory
        /// stream rewound to position 0, ready to read.
        /// </summary>
        public static MemoryStream ConvertHelpHtml(Stream fromStream, HVConvertHelpHtmlParams prm) {
            HtmlConvertContext context;
            context.prm = prm;
            context.doc = context.prm.DocUri;
            context.xDoc = new XmlDocument();
            CommonUtils.XmlDocumentLoad(context.xDoc, fromStream);
            foreach(object o in context.xDoc.DocumentElement) ConvertHelpHtml_CheckNode((XmlNode)o, ref context);
            MemoryStream Result = new MemoryStream();
            CommonUtils.SaveXmlDocument(context.xDoc, Result, context.prm.TopicWriterSettings);
            Result.Position = 0;
            return Result;
        }

        struct HtmlNodeContext { public XmlNode xnode; }

        /// <summary>
        /// Works on the lower-case element name and returns whether this node or one below it was
        /// treated. mshelp:link, a, script, link and img are handled without visiting their
        /// children and without the class and id checks; script and link are left unchanged. Other
        /// elements recurse into a snapshot of their children, then a copyCode span is swapped for
        /// an anchor. An element whose whole class or id value is listed gets an inline hiding
        /// style, which replaces any style it had.
        /// </summary>
        static bool ConvertHelpHtml_CheckNode(XmlNode xnode, ref HtmlConvertContext context) {
            HtmlNodeContext nodeContext;
            nodeContext.xnode = xnode;
            bool Result = false;
            switch (nodeContext.xnode.Name.ToLower()) {
                case "mshelp:link":
                    if (!CfgTopicAllowMSHelpLinks) ConvertHelpHtml_CheckMsHelpLinkNode(ref context, ref nodeContext);
                    return true;
                case "a":
                    return ConvertHelpHtml_CheckAnchorNode(ref nodeContext);
                case "script":
                case "link":
                    return Result;
                case "img":
                    return ConvertHelpHtml_CheckImgNode(ref context, ref nodeContext);
                default:
                    // A copy of the child list, as replacing a child ends the live enumeration.
                    foreach (object child in nodeContext.xnode.ChildNodes.Cast<XmlNode>().ToArray()) {
                        if (ConvertHelpHtml_CheckNode((XmlNode)child, ref context)) Result = true;
                    }
                    break;
            }
            string ClassValue = CommonUtils.GetXmlNodeAttrValue(nodeContext.xnode, "class");
            // Here the element name is compared case-sensitively, unlike in the switch above.
            if(CfgTopicInjectCopyCode && nodeContext.xnode.Name == "span" && ClassValue == "copyCode") {
                ConvertHelpHtml_CheckCopyCodeSpanNode(ref context, ref nodeContext);
                return true;
            }
            string IdValue = CommonUtils.GetXmlNodeAttrValue(nodeContext.xnode, "id");
            if (TopicHiddenClasses.Contains(ClassValue) || TopicHiddenIds.Contains(IdValue)) {
                if (nodeContext.xnode is XmlElement xe) {
                    xe.SetAttribute("style", "display: none!important; visibility: hidden!important");
                    Result = true;
                }
            }
            return Result;
        }

        /// <summary>
        /// Replaces the link node with a b element holding the same inner markup, so the text stays
        /// visible in bold while the link and its attributes are removed.
        /// </summary>
        static void ConvertHelpHtml_RemoveHyperlinkNodes(ref HtmlConvertContext context, ref HtmlNodeContext nodeContext) {
            XmlNode ParentNode = nodeContext.xnode.ParentNode;
            XmlNode boldNode = context.xDoc.CreateElement("b");
            boldNode.InnerXml = nodeContext.xnode.InnerXml;
            ParentNode.ReplaceChild(boldNode, nodeContext.xnode);
        }

        /// <summary>
        /// Builds the copy anchor. The label text Copy Code is localized, the href does nothing,
        /// and onclick calls CopyCode on window.external, which is the ScriptingHost that
        /// WebBrowserCreate sets as ObjectForScripting.
        /// </summary>
        static void ConvertHelpHtml_CheckCopyCodeSpanNode(ref HtmlConvertContext context, ref HtmlNodeContext nodeContext) {
            XmlNode parentNode = nodeContext.xnode.ParentNode;
            XmlElement anchorNode = context.xDoc.CreateElement("a");
            string innerXml = nodeContext.xnode.InnerXml;
            innerXml = innerXml.Replace("Copy Code", HVUIStrings.Me.TopicInjectCopyCodeText);
            anchorNode.InnerXml = innerXml;
            anchorNode.SetAttribute("href", "javascript:");
            anchorNode.SetAttribute("class", "CopyCodeAnchor");
            anchorNode.SetAttribute("onclick", "window.external.CopyCode(this);");
            anchorNode.SetAttribute("style", "font-weight:normal;float: right");
            parentNode.ReplaceChild(anchorNode, nodeContext.xnode);
        }

        static void ConvertHelpHtml_CheckMsHelpLinkNode(ref HtmlConvertContext context, ref HtmlNodeContext nodeContext) {
            ConvertHelpHtml_RemoveHyperlinkNodes(ref context, ref nodeContext);
        }

        /// <summary>
        /// For an img with a src, adds a style that enlarges it by TopicImageZoomValue when the
        /// parameters ask for zooming and the zoom is above 1; it returns true for any img with a
        /// src. Nearest-neighbor interpolation is put in front of the existing style, and
        /// !important sizes are appended. With zoom 2 and width="50", the style gains
        /// width:100px!important;.
        /// </summary>
        static bool ConvertHelpHtml_CheckImgNode(ref HtmlConvertContext context, ref HtmlNodeContext nodeContext) {
            XmlNode xn = nodeContext.xnode.Attributes?.GetNamedItem("src");
            if (xn != null) {
                string src = xn.Value;
                string width = nodeContext.xnode.Attributes["width"]?.Value;
                string height = nodeContext.xnode.Attributes["height"]?.Value;
                if (context.prm.ZoomImagesIfDpi && TopicImageZoomValue > 1) {
                    Size zoomedSize = GetZoomedImageSize(context.doc, src, width, height);
                    // A result of 0 by 0 means neither dimension changes, so the style is left
                    // untouched.
                    if (zoomedSize != Size.Empty) {
                        string OldStyle = ((XmlElement)nodeContext.xnode).GetAttribute("style");
                        string NewStyle = "-ms-interpolation-mode: nearest-neighbor; " + OldStyle;
                        if (zoomedSize.Width != 0) {
                            // change width if it is not set to 0/0px
                            NewStyle = NewStyle.Replace(" width:0;", "");
                            NewStyle += string.Format("width:{0}px!important;", zoomedSize.Width);
                        }
                        if (zoomedSize.Height != 0) {
                            // change height if it is not set to 0/0px
                            NewStyle = NewStyle.Replace(" height:0;", "");
                            NewStyle += string.Format("height:{0}px!important", zoomedSize.Height);
                        }
                        ((XmlElement)nodeContext.xnode).SetAttribute("style", NewStyle);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes onclick and target, so anchors neither run inline script nor ask for another
        /// window. Returns true if either attribute was present.
        /// </summary>
        static bool ConvertHelpHtml_CheckAnchorNode(ref HtmlNodeContext nodeContext) {
            bool removedOnclick = CommonUtils.RemoveXmlNodeAttr(nodeContext.xnode, "onclick");
            bool removedTarget = CommonUtils.RemoveXmlNodeAttr(nodeContext.xnode, "target");
            return removedOnclick || removedTarget;
        }

        string ExtractFileToTempFolder(string entryName, HVExtractFileParams prm = null) {
            IHVArchiveEntry Entry = GetHelpArchiveEntry(HelpArchive, entryName);
            return ExtractFileToTempFolder(Entry, prm);
        }

        delegate void HVFromStreamToStream(Stream fromStream, Stream toStream, object userData);

        /// <summary>
        /// Writes the entry into the help file's temp folder, or into a subfolder or another base
        /// folder given in prm, and returns the full path. A path that resolves outside the base
        /// folder, such as one climbing with .. segments, gives null. A file already extracted is
        /// reused as it is, and an entry that cannot be opened gives null. With a Proc, the stream
        /// passes through it into the file; otherwise it is copied unchanged.
        /// </summary>
        string ExtractFileToTempFolder(IHVArchiveEntry entry, HVExtractFileParams prm = null) {
            if (entry == null) return null;
            string ArchiveDataFolder = prm?.ArchiveDataFolderOverride;
            if (ArchiveDataFolder == null) ArchiveDataFolder = GetArchiveDataFolder();
            if (prm != null && prm.SubFolder != null) ArchiveDataFolder = Path.Combine(ArchiveDataFolder, prm.SubFolder);
            string baseFolder = CommonUtils.PathAddBackslash(Path.GetFullPath(ArchiveDataFolder));
            string result = Path.GetFullPath(Path.Combine(ArchiveDataFolder, entry.FullName));
            if (!result.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase)) return null;
            if (!File.Exists(result)) {
                Directory.CreateDirectory(Path.GetDirectoryName(result));
                Stream s;
                if (prm.UseUnconvertedStream) s = entry.OpenUnconverted();
                else s = entry.Open();
                if (s == null) return null;
                if (prm != null && prm.ResultFileNameSuffix != null)
                    result = CommonUtils.GetFileNameWithSuffix(result, prm.ResultFileNameSuffix);
                using (FileStream stream = File.Create(result)) {
                    if (prm == null || prm.Proc == null) s.CopyTo(stream);
                    else prm.Proc(s, stream, prm?.UserData);
                }
            }
            return result;
        }

        /// <summary>
        /// Compares the extension in lower case, so .MSHC also matches; null gives false.
        /// </summary>
        bool SupportedHelpFileName(string s) {
            if (s == null) return false;
            return SupportedHelpFileExtensions.Contains(Path.GetExtension(s).ToLower());
        }

        void LoadHelpFileTitles() {
            if (HelpFilesInHelpLibrary == null) return;
            foreach (string HelpPath in HelpFilesInHelpLibrary)
                GetHelpFileTitle(HelpPath);
        }

        /// <summary>
        /// Returns the cached title, or reads it from the .msha file next to the help file, or else
        /// uses the file name with underscores turned into spaces, so My_Help.mshc becomes My Help.
        /// Every new path is cached, with keys compared ignoring case. Returns null only for a null
        /// or empty name.
        /// </summary>
        internal string GetHelpFileTitle(string filename) {
            if (filename == null || filename == "") return null;
            if (HelpFileTitles == null) HelpFileTitles = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> kvp in HelpFileTitles) {
                if (CommonUtils.EqualsIC(kvp.Key, filename)) return kvp.Value;
            }
            string title = GetMshcTitleFromMsha(filename);
            if (title == null) title = Path.GetFileNameWithoutExtension(filename).Replace('_', ' ');
            HelpFileTitles.Add(new KeyValuePair<string, string>(filename, title));
            return title;
        }

        /// <summary>
        /// Loads the .msha file with external resolution turned off and returns the text of the
        /// first span with class name whose parent is a div with class details. Returns null when
        /// the file or such a span is missing.
        /// </summary>
        string GetMshcTitleFromMsha(string filename) {
            string mshaFilename = Path.ChangeExtension(filename, ".msha");
            if (!File.Exists(mshaFilename)) return null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(mshaFilename);
            XmlNodeList spanNodes = doc.DocumentElement.GetElementsByTagName("span");
            foreach (XmlNode spanNode in spanNodes) {
                XmlNode classAttr = spanNode.Attributes?.GetNamedItem("class");
                if (classAttr?.Value != "name") continue;
                XmlNode parentNode = spanNode.ParentNode;
                if (parentNode.Name != "div") continue;
                XmlNode divClassAttr = parentNode.Attributes?.GetNamedItem("class");
                if (divClassAttr?.Value != "details") continue;
                return spanNode.InnerText;
            }
            return null;
        }

        /// <summary>
        /// Sorts titles naturally by padding each run of digits to 50 characters before comparing,
        /// so Help 9 comes before Help 10. Returns null when the library is empty.
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> GetHelpFileMenuTitles() {
            if (HelpFilesInHelpLibrary == null || HelpFilesInHelpLibrary.Length == 0 || HelpFileTitles.Count == 0) return null;
            return HelpFileTitles
                .OrderBy(x => Regex.Replace(x.Value, @"\d+", m => m.Value.PadLeft(50, '0')));
        }

        /// <summary>
        /// Creates one menu item per title, with the file path in Tag; DoHelpFileMenuItemClick
        /// reads it back from there.
        /// </summary>
        void LoadHelpFilesMenuItems() {
            IEnumerable<KeyValuePair<string, string>> HelpFileMenuTitles = GetHelpFileMenuTitles();
            if (HelpFileMenuTitles == null) return;
            foreach (KeyValuePair<string, string> kvp in HelpFileMenuTitles) {
                ToolStripMenuItem tsmi = new ToolStripMenuItem() { Text = kvp.Value, Tag = kvp.Key };
                HelpFileMenu.Items.Add(tsmi);
                tsmi.Click += HelpFileMenuItem_Click;
            }
        }

        /// <summary>
        /// Returns the first item in menu order whose path starts with the given text, ignoring
        /// case, so a full path finds its own item.
        /// </summary>
        ToolStripMenuItem FindHelpFileMenuItem(string helpFilePathStart) {
            foreach (ToolStripMenuItem tsmi in HelpFilesButton.DropDownItems) {
                if (((string)tsmi.Tag).StartsWith(helpFilePathStart, StringComparison.InvariantCultureIgnoreCase))
                    return tsmi;
            }
            return null;
        }

        bool FindHelpFileMenuItemAndLoad(string helpFilePathStart, bool showContentsTab) {
            ToolStripMenuItem tsmi = FindHelpFileMenuItem(helpFilePathStart);
            if (tsmi == null) return false;
            DoHelpFileMenuItemClick(tsmi, showContentsTab);
            return true;
        }

        /// <summary>
        /// Gives the check image to the chosen item only, then loads its file.
        /// </summary>
        void DoHelpFileMenuItemClick(object sender, bool showContentsTab) {
            foreach (ToolStripMenuItem tsmi in HelpFilesButton.DropDownItems) {
                SetMenuItemChecked(tsmi, tsmi == sender);
            }
            string helpFilePath = (string)((ToolStripMenuItem)sender).Tag;
            LoadHelpFile(helpFilePath, showContentsTab);
        }

        /// <summary>
        /// Error pages come from app resources, with template fields passed through
        /// WebBrowserOpenResource.
        /// </summary>
        void ReportErrorNoHelpFiles() {
            HVHtmlPageTemplateFields fields = new HVHtmlPageTemplateFields(this);
            WebBrowserOpenResource("rsrc://Html/error-nomshc.html", true, fields);
        }

        void ReportErrorNoTopic(string topicID) {
            HVHtmlPageTemplateFields fields = new HVHtmlPageTemplateFields(this);
            fields["TopicId"] = topicID;
            WebBrowserOpenResource("rsrc://Html/error-notopic.html", true, fields);
        }

        void ReportErrorNoSuchMshc(string filename) {
            HVHtmlPageTemplateFields fields = new HVHtmlPageTemplateFields(this);
            fields["HelpFileName"] = filename;
            WebBrowserOpenResource("rsrc://Html/error-nosuchmshc.html", true, fields);
        }

        /// <summary>
        /// File name part of HelpFilePath; null while no file is open.
        /// </summary>
        internal string HelpFileName {
            get { return Path.GetFileName(HelpFilePath); }
        }

        string GetHelpLibFavoritesFilePath() {
            return GetHelpLibServicingFilePath("Favorites.xml");
        }

        string GetHelpLibLastViewedFilePath() {
            return GetHelpLibServicingFilePath("LastViewed.xml");
        }

        /// <summary>
        /// Replaces the executable's extension, so Viewer.exe with Favorites.xml gives
        /// Viewer.Favorites.xml. The file is kept in the help library folder.
        /// </summary>
        string GetHelpLibServicingFilePath(string filenameEndPart) {
            string filename = Path.ChangeExtension(HVExeName, filenameEndPart);
            return Path.Combine(HelpLibraryPath, filename);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HVMainForm));
            this.MainPanel = new System.Windows.Forms.Panel();
            this.BrowserPanel = new System.Windows.Forms.Panel();
            this.TheSplitter = new System.Windows.Forms.Splitter();
            this.NavigationPanel = new System.Windows.Forms.Panel();
            this.ToolTipProvider = new System.Windows.Forms.ToolTip(this.components);
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.BrowserPanel);
            this.MainPanel.Controls.Add(this.TheSplitter);
            this.MainPanel.Controls.Add(this.NavigationPanel);
            this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPanel.Location = new System.Drawing.Point(0, 0);
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Padding = new System.Windows.Forms.Padding(8);
            this.MainPanel.Size = new System.Drawing.Size(816, 490);
            this.MainPanel.TabIndex = 11;
            // 
            // BrowserPanel
            // 
            this.BrowserPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BrowserPanel.Location = new System.Drawing.Point(227, 8);
            this.BrowserPanel.Name = "BrowserPanel";
            this.BrowserPanel.Size = new System.Drawing.Size(581, 474);
            this.BrowserPanel.TabIndex = 2;
            // 
            // TheSplitter
            // 
            this.TheSplitter.Location = new System.Drawing.Point(223, 8);
            this.TheSplitter.Name = "TheSplitter";
            this.TheSplitter.Size = new System.Drawing.Size(4, 474);
            this.TheSplitter.TabIndex = 1;
            this.TheSplitter.TabStop = false;
            // 
            // NavigationPanel
            // 
            this.NavigationPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.NavigationPanel.Location = new System.Drawing.Point(8, 8);
            this.NavigationPanel.Name = "NavigationPanel";
            this.NavigationPanel.Size = new System.Drawing.Size(215, 474);
            this.NavigationPanel.TabIndex = 0;
            // 
            // HVMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(816, 490);
            this.Controls.Add(this.MainPanel);
            this.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "HVMainForm";
            this.Text = "Example Help Viewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HVMainForm_FormClosing);
            this.Shown += new System.EventHandler(this.HVMainForm_Shown);
            this.MainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        #region user-written methods and event handlers

        /// <summary>
        /// Builds the navigation tab strip: four tabs with separator items between them, each tab
        /// with its child control. The Contents tab is then selected.
        /// </summary>
        void CreateTabControl() {
            // The tooltip is the title without the ampersand, followed by its Alt shortcut, so
            // &Index gives Index (Alt+I). A title without & is used as its own tooltip.
            void SetTabTexts(HVTabControlItem tab, string title) {
                tab.Text = title;
                int pos = title.IndexOf("&");
                if(pos == -1) tab.ToolTip = title;
                else tab.ToolTip = title.Replace("&", "") + " (Alt+" + title[pos + 1] + ")";
            }
            MainTabControl = new HVTabControl(this);
            MainTabControl.ToolTipProvider = ToolTipProvider;
            NavigationPanel.Controls.Add(MainTabControl.TableLayoutPanel);
            IndexTabSeparator.IsSeparator = true;
            FavoritesTabSeparator.IsSeparator = true;
            SearchTabSeparator.IsSeparator = true;
            MainTabControl.BeginLayout();
            SetTabTexts(ContentsTab, HVUIStrings.Me.TabContentsTitle);
            ContentsTab.Click += ContentsTab_Click;
            ContentsTab.ChildControl = ContentsGrid;
            SetTabTexts(IndexTab, HVUIStrings.Me.TabIndexTitle);
            IndexTab.Click += IndexTab_Click;
            IndexTab.ChildControl = IndexTabPage;
            SetTabTexts(FavoritesTab, HVUIStrings.Me.TabFavoritesTitle);
            FavoritesTab.Click += FavoritesTab_Click;
            FavoritesTab.ChildControl = FavoritesGrid;
            SetTabTexts(SearchTab, HVUIStrings.Me.TabSearchTitle);
            SearchTab.Click += SearchTab_Click;
            SearchTab.ChildControl = SearchTabPage;
            MainTabControl.Add(ContentsTab);
            MainTabControl.Add(IndexTabSeparator);
            MainTabControl.Add(IndexTab);
            MainTabControl.Add(FavoritesTabSeparator);
            MainTabControl.Add(FavoritesTab);
            MainTabControl.Add(SearchTabSeparator);
            MainTabControl.Add(SearchTab);
            MainTabControl.EndLayout();
            SelectContentsTab();
        }

        void ContentsTab_Click(object sender, EventArgs e) {
            SelectContentsTab();
        }

        void IndexTab_Click(object sender, EventArgs e) {
            SelectIndexTab();
        }

        void FavoritesTab_Click(object sender, EventArgs e) {
            SelectFavoritesTab();
        }

        void SearchTab_Click(object sender, EventArgs e) {
            SelectSearchTab();
        }

        void SelectContentsTab() {
            MainTabControl.TabLabelClick(ContentsTab);
            ContentsGrid.Focus();
        }

        /// <summary>
        /// Focus goes to the filter box with its text selected, so typing replaces the previous
        /// filter.
        /// </summary>
        void SelectIndexTab() {
            MainTabControl.TabLabelClick(IndexTab);
            IndexFilterTextBox.Focus();
            IndexFilterTextBox.SelectAll();
        }

        void SelectFavoritesTab() {
            MainTabControl.TabLabelClick(FavoritesTab);
            FavoritesGrid.Focus();
        }

        /// <summary>
        /// The search panel is sized only on the first open, when its controls have real sizes. Its
        /// height is the larger of the combo box height plus margins and the toolbar height, and
        /// the combo box fills the space between the picture and the toolbar.
        /// </summary>
        void SelectSearchTab() {
            MainTabControl.TabLabelClick(SearchTab);
            if (SearchTabFirstOpen) {
                SearchTopPanel.Height = Math.Max(SearchComboBox.Height + 2 * CommonControlMargin, GetToolbarHeight());
                SearchComboBox.SetBounds(SearchTopPanelPicture.Width, (SearchTopPanel.Height - SearchComboBox.Height) / 2,
                    SearchTopPanel.Width - SearchTopPanelPicture.Width - SearchToolStrip.Width, SearchComboBox.Height);
                SearchTabFirstOpen = false;
            }
            SearchComboBox.Focus();
        }

        /// <summary>
        /// Reads the last viewed file name and the topic URL for each file. A missing file leaves
        /// the defaults, and any read or parse error is ignored.
        /// </summary>
        void LoadLastViewed() {
            string fn = GetHelpLibLastViewedFilePath();
            if (!File.Exists(fn)) return;
            try {
                XElement root = XElement.Load(fn);
                LastViewedHelpFileName = root.Attribute(HVLastViewedConsts.LastViewedAttribute).Value;
                LastViewedTopicUrls = root.Descendants(HVLastViewedConsts.ItemNode)
                    .ToDictionary(x => (string)x.Attribute(HVLastViewedConsts.NameAttribute),
                                  x => (string)x.Attribute(HVLastViewedConsts.UrlAttribute));
            }
            catch {
            }
        }

        /// <summary>
        /// Records the current hvarc URL for the open help file and rewrites the whole XML file;
        /// does nothing while no file is open. It is called after every navigation and after a file
        /// switch.
        /// </summary>
        void SaveLastViewed() {
            if (string.IsNullOrWhiteSpace(HelpFileName)) return;
            string LastViewedHvarcUrl = WebBrowserDocumentFullName;
            if (LastViewedHvarcUrl != null) LastViewedTopicUrls[HelpFileName] = LastViewedHvarcUrl;
            XElement root = new XElement(HVLastViewedConsts.ItemsNode,
                new XAttribute(HVLastViewedConsts.LastViewedAttribute, HelpFileName),
                LastViewedTopicUrls.Select(x => new XElement(HVLastViewedConsts.ItemNode,
                    new XAttribute(HVLastViewedConsts.NameAttribute, x.Key), new XAttribute(HVLastViewedConsts.UrlAttribute, x.Value))));
            root.Save(GetHelpLibLastViewedFilePath());
        }

        /// <summary>
        /// Shows the remembered topic for the open file and selects it in the contents tree.
        /// Selects the first row instead when nothing is remembered or the topic is not found.
        /// </summary>
        void SelectLastViewedOrFirstTopic() {
            bool found = false;
            if(HelpFileName != null && LastViewedTopicUrls.TryGetValue(HelpFileName, out string lastViewedTopicUrl)) {
                found = FindTopicAndShow(lastViewedTopicUrl, true, FindTopicByFullName);
            }
            if (!found) SelectFirstRowInContentsGrid(true);
        }

        /// <summary>
        /// Marks Return, Escape and Tab as input keys, so the combo box's KeyDown handler receives
        /// them instead of form navigation.
        /// </summary>
        void SearchComboBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            e.IsInputKey = e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab;
        }

        /// <summary>
        /// Return runs the query. Tab moves into the results, keeping a visible current row or
        /// picking the first visible one. Escape clears the search.
        /// </summary>
        void SearchComboBox_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Return:
                    ProcessSearchQuery(SearchComboBox.Text);
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Tab:
                    SearchGrid.Focus();
                    if (SearchGrid.CurRow == null || !SearchGrid.CurRow.Visible)
                        SearchGrid.SelectFirstVisibleRow();
                    else SearchGrid.CurRow.EnsureVisible();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    ClearSearch();
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        void SearchComboBox_TextChanged(object sender, EventArgs e) {
            EnableDisableSearchClearButton();
        }

        /// <summary>
        /// A choice from the list is only stored here; the search runs in DropDownClosed, after the
        /// list has closed.
        /// </summary>
        void SearchComboBox_SelectionChangeCommitted(object sender, EventArgs e) {
            if(SearchComboBox.SelectedIndex >= 0)
                SearchQueryOnDropDownClosed = (string)SearchComboBox.Items[SearchComboBox.SelectedIndex];
        }

        void SearchComboBox_DropDownClosed(object sender, EventArgs e) {
            if(SearchQueryOnDropDownClosed != null) {
                ProcessSearchQuery(SearchQueryOnDropDownClosed);
                SearchQueryOnDropDownClosed = null;
            }
        }

        /// <summary>
        /// Trims the query and ignores it when it is empty or no archive is open. The query moves
        /// to the top of the history, so index 0 is selected, and the first result row becomes
        /// current.
        /// </summary>
        void ProcessSearchQuery(string searchQuery) {
            if (HelpArchive == null) return;
            searchQuery = searchQuery.Trim();
            if (searchQuery.Length == 0) return;
            AddSearchQueryToDropDownList(searchQuery);
            SearchComboBox.SelectedIndex = 0;
            PerformSearch(searchQuery);
            ActivateFirstRowInSearchGrid();
        }

        /// <summary>
        /// Keeps a newest-first history of at most nine queries. An existing entry that differs
        /// only in case is removed before the new one is put at the top.
        /// </summary>
        void AddSearchQueryToDropDownList(string searchQuery) {
            int existingQueryIndex = Array.FindIndex(SearchComboBox.Items.Cast<string>().ToArray(), 
                delegate (string item) { return item.Equals(searchQuery, StringComparison.OrdinalIgnoreCase); });
            if (existingQueryIndex >= 0) SearchComboBox.Items.RemoveAt(existingQueryIndex);
            SearchComboBox.Items.Insert(0, searchQuery);
            if (SearchComboBox.Items.Count > 9) SearchComboBox.Items.RemoveAt(9);
        }

        /// <summary>
        /// Focuses the results and makes row 0 current when there is at least one row.
        /// </summary>
        void ActivateFirstRowInSearchGrid() {
            if (SearchGrid.RowCount > 0) {
                SearchGrid.Focus();
                SearchGrid.SetCurRow(0);
            }
        }

        void SearchClearButton_Click(object sender, EventArgs e) {
            ClearSearch();
        }

        /// <summary>
        /// Enabled while there is query text, or while a finished search can be cleared.
        /// </summary>
        void EnableDisableSearchClearButton() {
            SearchClearButton.Enabled = SearchComboBox.Text.Length > 0 || SearchGridContainsResults;
        }

        void SearchGrid_CurRowChanged(object sender, EventArgs e) {
            if (SearchGrid.CurRow != null)
                NavigateToTopicGridRow(SearchGrid, SearchGrid.CurRow.Index, true);
        }

        void SearchGrid_Resize(object sender, EventArgs e) {
            SearchGrid.AutoWidthMainCol(true);
        }

        /// <summary>
        /// Clicking a row that is already selected opens its topic again, with highlighting. For
        /// other rows a left click is left to the grid, and a right click makes the row current
        /// first, so the context menu applies to it.
        /// </summary>
        void SearchGrid_CellMouseDown(object sender, iGCellMouseDownEventArgs e) {
            iGRow clickedRow = SearchGrid.Rows[e.RowIndex];
            if (e.Button == MouseButtons.Left) {
                if (clickedRow.Selected) NavigateToTopicGridRow(SearchGrid, e.RowIndex, true);
            } else if (e.Button == MouseButtons.Right) {
                if (clickedRow.Selected) NavigateToTopicGridRow(SearchGrid, e.RowIndex, true);
                else SearchGrid.SetCurRow(e.RowIndex);
            }
        }

        void SearchGrid_CellMouseUp(object sender, iGCellMouseUpEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                TopicContextMenu.Show(System.Windows.Forms.Control.MousePosition, ToolStripDropDownDirection.BelowRight);
            }
        }

        /// <summary>
        /// Tab returns to the query box. Shift+F10 or the Apps key opens the topic menu at the
        /// current row.
        /// </summary>
        void SearchGrid_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Tab:
                    SearchComboBox.Focus();
                    SearchComboBox.SelectAll();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.F10:
                case Keys.Apps:
                    if (e.Shift || e.KeyCode == Keys.Apps) {
                        if (SearchGrid.CurRow != null)
                            DisplayContextMenuForGridOnMenuKey(SearchGrid, TopicContextMenu);
                        e.SuppressKeyPress = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Paints the background itself. After a search with no hits it also draws a centred
        /// no-results message 10 pixels from the top, leaving room for the vertical scroll bar.
        /// </summary>
        void SearchGrid_CustomDrawBackground(object sender, iGCustomDrawControlEventArgs e) {
            using (SolidBrush backBrush = new SolidBrush(SearchGrid.BackColor)) {
                e.Graphics.FillRectangle(backBrush, e.Bounds);
            }
            // If there are no search results, draw 'No results' message
            if (SearchGridContainsResults && SearchGrid.RowCount == 0) {
                Rectangle messageRect = new Rectangle(e.Bounds.Left, e.Bounds.Top + 10,
                    e.Bounds.Width - SearchGrid.VScrollBar.Width, e.Bounds.Height - 10);
                using (SolidBrush fontBrush = new SolidBrush(SearchGrid.ForeColor)) {
                    e.Graphics.DrawString(HVUIStrings.Me.SearchNoResultsMessage, SearchGrid.Font,
                        fontBrush, messageRect, SearchGridNoResultsStringFormat);
                }
            }
        }

        /// <summary>
        /// Fills the query history from settings, in stored order.
        /// </summary>
        void LoadRecentSearchQueries() {
            if (Properties.Settings.Default.RecentSearchQueries != null) {
                foreach (string item in Properties.Settings.Default.RecentSearchQueries)
                    SearchComboBox.Items.Add(item);
            }
        }

        /// <summary>
        /// Overwrites the stored history only when there is something to store; an empty list
        /// leaves the saved one as it was.
        /// </summary>
        void SaveRecentSearchQueries() {
            if (SearchComboBox.Items.Count > 0) {
                Properties.Settings.Default.RecentSearchQueries = new StringCollection();
                foreach (string item in SearchComboBox.Items)
                    Properties.Settings.Default.RecentSearchQueries.Add(item);
            }
        }

        /// <summary>
        /// Also marks the grid as having no search, which hides the no-results message and lets the
        /// clear button be disabled.
        /// </summary>
        void ClearSearch() {
            SearchComboBox.Text = string.Empty;
            SearchGrid.SearchAsType.Cancel();
            SearchGrid.Rows.Clear();
            SearchGridContainsResults = false;
            EnableDisableSearchClearButton();
        }

        /// <summary>
        /// Splits a query into phrases: quoted text is one phrase, and other text splits at spaces.
        /// For foo "bar baz" qux the phrases are foo, bar baz and qux. An unmatched quote ends the
        /// quoted parsing, so its quote character stays on the word after it. An empty pair of
        /// quotes adds an empty phrase.
        /// </summary>
        void GetSearchPhrasesFromSearchQuery(string searchQuery) {
            SearchPhrases = new List<string>();
            char[] spaceCharArray = new char[] { ' ' };
            while(true) {
                int startPos = searchQuery.IndexOf('"');
                if (startPos == -1) break;
                int endPos = searchQuery.IndexOf('"', startPos + 1);
                if (endPos == -1) break;
                if (startPos > 0) {
                    string[] prePhrases = searchQuery.Substring(0, startPos).Split(spaceCharArray, StringSplitOptions.RemoveEmptyEntries);
                    SearchPhrases.AddRange(prePhrases);
                }
                string phrase = searchQuery.Substring(startPos + 1, endPos - startPos - 1);
                SearchPhrases.Add(phrase);
                searchQuery = searchQuery.Substring(endPos + 1);
            }
            string[] commonPhrases = searchQuery.Split(spaceCharArray, StringSplitOptions.RemoveEmptyEntries);
            SearchPhrases.AddRange(commonPhrases);
        }

        /// <summary>
        /// A topic matches when every phrase occurs in its plain text, ignoring case under the
        /// current culture. If the background extraction is still queued or running, the UI thread
        /// waits for it under a wait cursor. Topics without plain text and the hidden single root
        /// are skipped. Results are sorted by the title from the configured source.
        /// </summary>
        void PerformSearch(string searchQuery) {
            GetSearchPhrasesFromSearchQuery(searchQuery);
            SearchGrid.BeginUpdate();
            SearchGrid.Rows.Clear();
            HVList<IHVTopic> htmlTopics = HelpArchive.GetAllTopics();
            if(htmlTopics != null && htmlTopics.Count > 0) {
                if (HtmlToTextTask != null) {
                    if (HtmlToTextTask.Status == TaskStatus.Running || HtmlToTextTask.Status == TaskStatus.WaitingToRun) {
                        Cursor.Current = Cursors.WaitCursor;
                        HtmlToTextTask.Wait();
                        Cursor.Current = Cursors.Default;
                    }
                }
                foreach(IHVTopic topic in htmlTopics) {
                    if (topic == HiddenOnlyRootTopic) continue;
                    string plainText = topic.PlainText;
                    if(!string.IsNullOrEmpty(plainText)) {
                        bool matchTopic = true;
                        foreach(string phrase in SearchPhrases) {
                            if(plainText.IndexOf(phrase, StringComparison.CurrentCultureIgnoreCase) < 0) {
                                matchTopic = false;
                                break;
                            }
                        }
                        if(matchTopic) {
                            int RowIndex = SearchGrid.Rows.Add().Index;
                            SearchGrid[RowIndex, ColIdTitle] = topic.GetTitleFromSource(CfgTopicTitleSource);
                            SearchGrid[RowIndex, ColIdTopic] = topic;
                        }
                    }
                }
            }
            SearchGrid.SortObject.Clear();
            SearchGrid.SortObject.Add(ColIdTitle);
            SearchGrid.Sort();
            SearchGrid.AutoWidthMainCol(false);
            SearchGrid.EndUpdate();
            // Set even when there are no hits, so the no-results message can be drawn.
            SearchGridContainsResults = true;
        }

        /// <summary>
        /// Picks the configured size for the DPI bucket: a ratio below 1.5 uses the 96-DPI size,
        /// below 2 the 144-DPI size, below 3 the 192-DPI size, and anything higher the 288-DPI
        /// size. At 168 DPI the ratio is 1.75, so the 144-DPI size is used.
        /// </summary>
        int GetMenuImageSize() {
            if(DeviceDpi <= 96 || DeviceDpiRatio < 1.5M) return CfgMenuImageSize96dpi;
            if(DeviceDpiRatio < 2M) return CfgMenuImageSize144dpi;
            if (DeviceDpiRatio < 3M) return CfgMenuImageSize192dpi;
            return CfgMenuImageSize288dpi;
        }

        /// <summary>
        /// Uses the same DPI buckets as GetMenuImageSize, for toolbar images.
        /// </summary>
        int GetToolbarImageSize() {
            if (DeviceDpi <= 96 || DeviceDpiRatio < 1.5M) return CfgToolbarImageSize96dpi;
            if (DeviceDpiRatio < 2M) return CfgToolbarImageSize144dpi;
            if (DeviceDpiRatio < 3M) return CfgToolbarImageSize192dpi;
            return CfgToolbarImageSize288dpi;
        }

        Bitmap CreateMenuResBitmap(string resName) {
            return CreateResBitmap(resName, MenuImageSize);
        }

        Bitmap CreateToolbarResBitmap(string resName) {
            return CreateResBitmap(resName, ToolbarImageSize);
        }

        /// <summary>
        /// Loads an embedded PNG named by image size and image name, for example the resource
        /// prefix followed by Images.Size16.check.png.
        /// </summary>
        Bitmap CreateResBitmap(string resName, int imageSize) {
            string sizedResName = CommonUtils.ResNamePrefix + "Images.Size" + imageSize + "." + resName + ".png";
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(sizedResName));
        }

        void SetCommonMenuProps(ContextMenuStrip cms) {
            cms.Font = fDefaultFont;
            cms.Renderer = fDropDownMenuRenderer;
            cms.ImageScalingSize = new Size(MenuImageSize, MenuImageSize);
        }

        /// <summary>
        /// The strip has a fixed height: AutoSize is off, and the height comes from
        /// GetToolbarHeight.
        /// </summary>
        void SetCommonToolbarProps(ToolStrip ts) {
            ts.Font = fDefaultFont;
            ts.Renderer = fCommonToolbarRenderer;
            ts.GripStyle = ToolStripGripStyle.Hidden;
            ts.ImageScalingSize = new Size(ToolbarImageSize, ToolbarImageSize);
            ts.Padding = fCommonToolbarPadding;
            ts.AutoSize = false;
            ts.Height = GetToolbarHeight();
        }

        void SetCommonToolbarButtonProps(ToolStripItem btn) {
            btn.AutoSize = false;
            btn.Size = GetToolbarButtonSize();
            btn.DisplayStyle = ToolStripItemDisplayStyle.Image;
        }

        /// <summary>
        /// The button side is the image size plus 8 DPI-scaled pixels, at least 24, and the button
        /// is one pixel taller than it is wide. A 16-pixel image at 96 DPI gives 24 by 25; a
        /// 24-pixel image at 144 DPI gives 36 by 37.
        /// </summary>
        Size GetToolbarButtonSize() {
            int d = ToolbarImageSize + ToDpiInt(8);
            if (d < 24) d = 24;
            return new Size(d, d + 1);
        }

        /// <summary>
        /// Button height plus the strip's vertical padding; at 96 DPI that is 25 plus 10, or 35.
        /// </summary>
        int GetToolbarHeight() {
            return GetToolbarButtonSize().Height + fCommonToolbarPadding.Vertical;
        }

        /// <summary>
        /// The checked state is shown by the check image, not the Checked property.
        /// ToggleIndexFilterRule reads it back through Image.
        /// </summary>
        void SetMenuItemChecked(ToolStripMenuItem item, bool check) {
            if (check) item.Image = MenuImageCheck;
            else item.Image = null;
        }


        /// <summary>
        /// Refreshes the buttons at once, in addition to when the history events fire.
        /// </summary>
        void BackButton_Click(object sender, EventArgs e) {
            if (WebBrowser.CanGoBack) {
                WebBrowser.GoBackEx();
                UpdateToolbarButtons();
            }
        }

        void ForwardButton_Click(object sender, EventArgs e) {
            if (WebBrowser.CanGoForward) {
                WebBrowser.GoForwardEx();
                UpdateToolbarButtons();
            }
        }

        void PrintTopicButton_Click(object sender, EventArgs e) {
            WebBrowser.ShowPrintPreviewDialog();
        }
        
        /// <summary>
        /// Works only for archive topics. It switches to Contents and expands the tree down to the
        /// topic being shown.
        /// </summary>
        void ShowTopicInContentsButton_Click(object sender, EventArgs e) {
            if (!WebBrowserIsHelpFileTopic()) return;
            SelectContentsTab();
            FindTopicAndShow(WebBrowserDocumentFullName, true, FindTopicByFullName);
        }
        
        void FindInTopicButton_Click(object sender, EventArgs e) {
            WebBrowser.ShowFindDialog();
        }

        /// <summary>
        /// Builds a favorite from the shown topic, titled from the last opened topic. If an equal
        /// favorite already exists, it is selected instead of added. A new item is saved, made
        /// current, and grouping and sorting are redone. Update mode always ends, even on the early
        /// return.
        /// </summary>
        void AddTopicToFavoritesButton_Click(object sender, EventArgs e) {
            if (!WebBrowserIsHelpFileTopic()) return;
            HVFavoritesItem newItem = new HVFavoritesItem() {
                HelpFileName = HelpFileName,
                Url = WebBrowserDocumentFullName,
                Title = WebBrowserLastOpenedTopic.GetTitleFromSource(CfgTopicTitleSource)
            };
            SelectFavoritesTab();
            for (int i = 0; i < FavoritesGrid.Rows.Count; i++) {
                HVFavoritesItem item = (HVFavoritesItem)FavoritesGrid.CellValues[i, ColIndexFavoritesItem];
                if (newItem.Equals(item)) {
                    FavoritesGrid.SetCurRow(i);
                    return;
                }
            }
            FavoritesBeginUpdate();
            try {
                int newRowIndex = FavoritesAdd(newItem);
                if (newRowIndex < 0) return;
                SaveFavorites();
                FavoritesGrid.SetCurRow(newRowIndex);
                UpdateFavoritesGrouping();
            } finally {
                FavoritesEndUpdate();
            }
        }

        /// <summary>
        /// Extracts the shown topic to the temp folder and opens the copy with the system handler.
        /// The files the page uses are extracted twice, once at their archive paths and once under
        /// the topic's own folder, so relative references from the copy can resolve from either
        /// place. Nothing opens if the topic itself cannot be extracted.
        /// </summary>
        void OpenTopicInExternalBrowserButton_Click(object sender, EventArgs e) {
            if (!WebBrowserIsHelpFileTopic()) return;

            string topicUrl = WebBrowser.Url.ToString();
            string topicFullName = WebBrowserDocumentFullName;
            string topicArchiveFolder = Path.GetDirectoryName(topicFullName);
            HVExtractFileParams prm = new HVExtractFileParams();
            string extractedFilename = ExtractFileToTempFolder(topicFullName, prm);
            if (extractedFilename == null) return;

            void doExtractUsedFiles() {
                foreach (string usedFile in HVInternetProtocol.GetTopicUsedFiles(topicUrl)) {
                    string archiveUri = CommonUtils.RemoveHVArchiveProtocolPrefix(usedFile);
                    IHVArchiveEntry Entry = GetArchiveEntryForImage(HelpArchive, archiveUri);
                    ExtractFileToTempFolder(Entry, prm);
                }
            }

            doExtractUsedFiles();
            prm.SubFolder = topicArchiveFolder;
            doExtractUsedFiles();

            CommonUtils.NewOpenUrl(extractedFilename);
        }

        void ScrollTopicToTopButton_Click(object sender, EventArgs e) {
            WebBrowserDocumentScrollToTop();
        }

        void ScrollTopicToBottomButton_Click(object sender, EventArgs e) {
            WebBrowserDocumentScrollToBottom();
        }

        /// <summary>
        /// Builds a mailto link from localized subject and body templates filled with topic fields.
        /// Each body line ends with the encoded newline %0A, and after HTML encoding, spaces become
        /// %20.
        /// </summary>
        void FeedbackButton_Click(object sender, EventArgs e) {
            string encodeStr(string s) {
                return System.Web.HttpUtility.HtmlEncode(s).Replace(" ", "%20");
            }
            
            HVCommonTopicTemplateFields fields = new HVCommonTopicTemplateFields(this);
            
            string subject = fields.ReplaceParams(HVUIStrings.Me.FeedbackMessageSubject);
            subject = encodeStr(subject);

            StringBuilder bodyLines = new StringBuilder();
            foreach (string line in HVUIStrings.Me.FeedbackMessageBody) {
                bodyLines.Append(line);
                bodyLines.Append("%0A");
            }
            string body = fields.ReplaceParams(bodyLines.ToString());
            body = encodeStr(body);

            System.Diagnostics.Process.Start(new Uri("mailto:" + CfgFeedbackEmail + "?subject=" + subject + "&body=" + body).ToString());
        }

        void AboutButton_Click(object sender, EventArgs e) {
            WebBrowser.Navigate("rsrc://Html/about.html");
        }

        /// <summary>
        /// The item's Tag holds the size. After setting it, the size is read back, and the check
        /// image goes to the item matching the size actually in effect before the browser is
        /// updated.
        /// </summary>
        void TextSizeMenuItem_Click(object sender, EventArgs e) {
            HVTopicTextSize textSize = (HVTopicTextSize)((ToolStripMenuItem)sender).Tag;
            if (!HVHelperTools.SetIETextSize(textSize)) return;
            textSize = HVHelperTools.GetIETextSize();
            foreach (ToolStripMenuItem tsmi in TopicTextSizeButton.DropDownItems) {
                HVTopicTextSize item = (HVTopicTextSize)tsmi.Tag;
                SetMenuItemChecked(tsmi, item == textSize);
            }
            WebBrowser.SetTextSize((int)textSize);
        }

        /// <summary>
        /// After the file loads, the topic remembered for it is shown.
        /// </summary>
        void HelpFileMenuItem_Click(object sender, EventArgs e) {
            DoHelpFileMenuItemClick(sender, true);
            SelectLastViewedOrFirstTopic();
        }

        /// <summary>
        /// Removes the button's tooltip while its menu is open and hides any tooltip already
        /// showing. The strip's tooltip object comes from its non-public ToolTip property, found by
        /// reflection; it is null when that property is absent.
        /// </summary>
        void DropDownButton_DropDownOpening(object sender, EventArgs e) {
            if(sender is ToolStripDropDownButton tsdb) {
                SaveDropDownButtonToolTipText = tsdb.ToolTipText;
                tsdb.ToolTipText = null;
                ToolStrip tsParent = tsdb.GetCurrentParent();
                if (tsParent != null) {
                    ToolTip tip = GetToolStripToolTipObject(tsParent);
                    tip?.Hide(MainToolStrip);
                }
            }
        }

        void DropDownButton_DropDownClosed(object sender, EventArgs e) {
            if (sender is ToolStripDropDownButton tsdb) tsdb.ToolTipText = SaveDropDownButtonToolTipText;
        }

        ToolTip GetToolStripToolTipObject(ToolStrip toolStrip) {
            return (ToolTip)(toolStrip.GetType()
                        .GetProperty("ToolTip", BindingFlags.NonPublic | BindingFlags.Instance)?
                        .GetValue(toolStrip));
        }

        /// <summary>
        /// Builds all controls in code, with layout suspended throughout. The grids and other
        /// controls are set up before they are added, and the saved window and splitter positions
        /// are restored before layout resumes.
        /// </summary>
        void InitializeComponent2() {
            CommonUtils.LogString("Initialize components");
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HVMainForm));
            #region Create "visible controls"
            this.MainPanel = new System.Windows.Forms.Panel();
            this.BrowserPanel = new System.Windows.Forms.Panel();
            this.TheSplitter = new System.Windows.Forms.Splitter();
            this.NavigationPanel = new System.Windows.Forms.Panel();
            this.ToolTipProvider = new System.Windows.Forms.ToolTip(this.components);
            this.ContentsGrid = new HVGrid();
            this.IndexGrid = new HVGrid();
            this.FavoritesGrid = new HVGrid();
            this.SearchGrid = new HVGrid();
            #endregion Create visible controls
            this.NavigationPanel.SuspendLayout();
            this.BrowserPanel.SuspendLayout();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            InitializeMainLayoutControls();
            InitializeGrids();
            InitializeOtherControls();
            #region Set some last-minute properties
            this.ContentsGrid.Select();
            // Automatic scaling is off; DPI scaling is done by hand through ToDpiInt and
            // DeviceDpiRatio.
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Font = fDefaultFont;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HVMainForm_FormClosing);
            this.Shown += new System.EventHandler(this.HVMainForm_Shown);
            #endregion Set some last-minute properties
            #region Add controls to the form
            this.MainPanel.Controls.Add(this.BrowserPanel);
            this.MainPanel.Controls.Add(this.TheSplitter);
            this.MainPanel.Controls.Add(this.NavigationPanel);
            this.Controls.Add(this.MainPanel);
            this.Controls.Add(MainToolStrip);
            this.Controls.Add(BottomToolStrip);
            #endregion Add controls to the form
            RestoreFormPosition();
            RestoreSplitterPosition();
            this.NavigationPanel.ResumeLayout(false);
            this.BrowserPanel.ResumeLayout(false);
            this.MainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Restores the saved bounds only when their overlap with the screen's working area is more
        /// than a tenth of its width and of its height. Otherwise, or when no size was saved, the
        /// window takes 80 percent of the working area with 10 percent margins; a 1920 by 1040 area
        /// gives 1536 by 832 at offset 192, 104. A saved minimized state opens as normal, and
        /// errors are ignored.
        /// </summary>
        void RestoreFormPosition() {
            try {
                StartPosition = FormStartPosition.Manual;
                Screen myScreen = Screen.FromControl(this);
                Rectangle myWorkArea = myScreen.WorkingArea;
                void SetDefaultFormPos() {
                    Size = new Size(myWorkArea.Width * 8 / 10, myWorkArea.Height * 8 / 10);
                    Location = new Point(myWorkArea.Left + myWorkArea.Width / 10, myWorkArea.Top + myWorkArea.Height / 10);
                }
                if (Properties.Settings.Default.AppWindowSize.Width == 0 || Properties.Settings.Default.AppWindowSize.Height == 0) {
                    SetDefaultFormPos();
                    return;
                }
                Rectangle SavedRect = new Rectangle(Properties.Settings.Default.AppWindowLocation,
                    Properties.Settings.Default.AppWindowSize);
                Rectangle FinalRect = Rectangle.Intersect(myWorkArea, SavedRect);
                if (!FinalRect.IsEmpty && (float)FinalRect.Width / (float)myWorkArea.Width > 0.1 &&
                    (float)FinalRect.Height / (float)myWorkArea.Height > 0.1)
                {
                    FormWindowState SavedState = Properties.Settings.Default.AppWindowState;
                    if (SavedState == FormWindowState.Minimized) SavedState = FormWindowState.Normal;
                    WindowState = SavedState;
                    Bounds = SavedRect;
                }
                else SetDefaultFormPos();
            }
            catch {
            }
        }

        /// <summary>
        /// Zero means no width was ever saved, so the width that just shows all tab labels is used.
        /// Any width below the minimum is raised to it.
        /// </summary>
        void RestoreSplitterPosition() {
            int SavedWidth = Properties.Settings.Default.NavigationPaneWidth;
            if (SavedWidth == 0) SavedWidth = GetOptimalSplitterPosition();
            if (SavedWidth < MinSplitterPosition) SavedWidth = MinSplitterPosition;
            NavigationPanel.Width = SavedWidth;
        }

        /// <summary>
        /// Sets up the three-part layout: the navigation pane on the left, the splitter, and the
        /// browser filling the rest. Padding and splitter width are scaled above 96 DPI, and both
        /// panes and the splitter get the minimum width.
        /// </summary>
        void InitializeMainLayoutControls() {
            MainPanel.Dock = DockStyle.Fill;
            MainPanel.Location = new Point(0, 0);
            MainPanel.Padding = new Padding(8);
            MainPanel.Size = new Size(816, 490);
            MainPanel.TabIndex = 11;
            BrowserPanel.Dock = DockStyle.Fill;
            BrowserPanel.Location = new Point(227, 8);
            BrowserPanel.Size = new Size(581, 474);
            BrowserPanel.TabIndex = 2;
            TheSplitter.Location = new Point(223, 8);
            TheSplitter.Size = new Size(4, 474);
            TheSplitter.TabIndex = 1;
            TheSplitter.TabStop = false;
            TheSplitter.DoubleClick += TheSplitter_DoubleClick;
            NavigationPanel.Dock = DockStyle.Left;
            NavigationPanel.Location = new Point(8, 8);
            NavigationPanel.Size = new Size(215, 474);
            NavigationPanel.TabIndex = 0;
            if (DeviceDpi > 96) {
                TheSplitter.Size = new Size(ToDpiInt(TheSplitter.Size.Width), TheSplitter.Size.Height);
                MainPanel.Padding = HVHelperTools.MultiplyPadding(MainPanel.Padding, DeviceDpiRatio);
                NavigationPanel.Padding = HVHelperTools.MultiplyPadding(NavigationPanel.Padding, DeviceDpiRatio);
                BrowserPanel.Padding = HVHelperTools.MultiplyPadding(BrowserPanel.Padding, DeviceDpiRatio);
            }
            try {
                NavigationPanel.MinimumSize = new Size(MinSplitterPosition, 0);
                BrowserPanel.MinimumSize = NavigationPanel.MinimumSize;
                TheSplitter.MinSize = MinSplitterPosition;
                TheSplitter.MinExtra = MinSplitterPosition;
            }
            catch {
            }
        }

        #region Stuff for InitializeGrids()
        /// <summary>
        /// Favorites grid columns: the editable title, the hidden HVFavoritesItem (null on
        /// help-file group rows), and the hidden help file name used for grouping and sorting.
        /// </summary>
        const int ColIndexFavoritesTitle = 0;
        const int ColIndexFavoritesItem = 1;
        const int ColIndexFavoritesHelpFile = 2;
        /// <summary>
        /// Last set of items loaded or saved; SaveFavorites refreshes it from the grid.
        /// </summary>
        static HVFavoritesItem[] favoritesItems;
        #endregion Stuff for InitializeGrids()

        /// <summary>
        /// Gives all four grids the same read-only, single-selection look, then sets up each grid's
        /// columns, row heights and event handlers. The favorites grid alone is made editable, with
        /// single-click editing and mouse editing turned off.
        /// </summary>
        void InitializeGrids() {
            void SetCommonGridDefaults(HVGrid grid) {
                grid.Font = fDefaultFont;
                grid.BackColor = GridBackColor;
                grid.SelRowsBackColorNoFocus = HVHelperTools.ChangeColorBrightness(SystemColors.Control, -0.2f);
                grid.BorderStyle = iGBorderStyle.None;
                grid.RowMode = true;
                grid.RowHeader.Visible = false;
                grid.FocusRect = false;
                grid.ReadOnly = true;
                grid.SelectionMode = EvteRio.Windows.iGridLib.iGSelectionMode.One;
                grid.GridLines.Mode = iGGridLinesMode.None;
                grid.Header.Visible = false;
                grid.SearchAsType.Mode = iGSearchAsTypeMode.Seek;
                grid.SearchAsType.MatchRule = iGMatchRule.Contains;
                grid.VScrollBar.Visibility = iGScrollBarVisibility.Always;
            }
            ContentsGrid.BeginUpdate();
            IndexGrid.BeginUpdate();
            FavoritesGrid.BeginUpdate();
            SearchGrid.BeginUpdate();
            this.ContentsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IndexGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FavoritesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SearchGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            #region Set ContentsGrid, IndexGrid and SearchGrid common properties
            SetCommonGridDefaults(ContentsGrid);
            SetCommonGridDefaults(IndexGrid);
            SetCommonGridDefaults(FavoritesGrid);
            SetCommonGridDefaults(SearchGrid);
            ContentsGrid.TreeButtonIndent = ToDpiInt(ContentsGrid.TreeButtonIndent);
            ContentsGrid.VScrollBar.CustomButtons.Add(iGScrollBarCustomButtonAlign.Far, iGActions.ExpandAll, HVUIStrings.Me.CommandExpandAllTopics);
            ContentsGrid.VScrollBar.CustomButtons.Add(iGScrollBarCustomButtonAlign.Far, iGActions.CollapseAll, HVUIStrings.Me.CommandCollapseAllTopics);
            #endregion Set ContentsGrid, IndexGrid and SearchGrid common properties
            #region Set FavoritesGrid properties
            FavoritesGrid.ReadOnly = false;
            FavoritesGrid.SingleClickEdit = false;
            FavoritesGrid.NoEditByMouse = true;
            FavoritesGroupItemStyle = new iGCellStyle() {
                Font = fBoldFont, ReadOnly = iGBool.True, Selectable = iGBool.False
            };
            #endregion Set FavoritesGrid properties
            InitContentsGridCols();
            InitIndexGridCols();
            InitFavoritesGridCols();
            InitSearchGridCols();

            #region Extract the preferred row height for grids
            // Row heights are measured after the fonts and columns are set.
            this.ContentsGrid.DefaultRow.Height = ContentsGrid.GetPreferredRowHeight(true, false);
            this.IndexGrid.DefaultRow.Height = IndexGrid.GetPreferredRowHeight(true, false);
            this.FavoritesGrid.DefaultRow.Height = FavoritesGrid.GetPreferredRowHeight(true, false);
            this.SearchGrid.DefaultRow.Height = SearchGrid.GetPreferredRowHeight(true, false);
            #endregion Extract the preferred row height for grids
            #region Subscribe to Grid events
            ContentsGrid.CurRowChanged += ContentsGrid_CurRowChanged;
            ContentsGrid.VScrollBarCustomButtonClick += ContentsGrid_VScrollBarCustomButtonClick;
            ContentsGrid.Resize += ContentsGrid_Resize;
            ContentsGrid.AfterRowStateChanged += ContentsGrid_AfterRowStateChanged;
            ContentsGrid.CellMouseDown += ContentsGrid_CellMouseDown;
            ContentsGrid.CellMouseUp += ContentsGrid_CellMouseUp;
            ContentsGrid.KeyDown += ContentsGrid_KeyDown;
            IndexGrid.KeyDown += IndexGrid_KeyDown;
            IndexGrid.Resize += IndexGrid_Resize;
            IndexGrid.CurRowChanged += IndexGrid_CurRowChanged;
            IndexGrid.CellMouseDown += IndexGrid_CellMouseDown;
            IndexGrid.CellMouseUp += IndexGrid_CellMouseUp;
            FavoritesGrid.KeyDown += FavoritesGrid_KeyDown;
            FavoritesGrid.CellMouseDown += FavoritesGrid_CellMouseDown;
            FavoritesGrid.CellMouseUp += FavoritesGrid_CellMouseUp;
            FavoritesGrid.CustomSort += FavoritesGrid_CustomSort;
            FavoritesGrid.CurRowChanged += FavoritesGrid_CurRowChanged;
            FavoritesGrid.Resize += FavoritesGrid_Resize;
            FavoritesGrid.AfterCommitEdit += FavoritesGrid_AfterCommitEdit;
            FavoritesGrid.BeforeCommitEdit += FavoritesGrid_BeforeCommitEdit;
            SearchGrid.CurRowChanged += SearchGrid_CurRowChanged;
            SearchGrid.Resize += SearchGrid_Resize;
            SearchGrid.CellMouseDown += SearchGrid_CellMouseDown;
            SearchGrid.CellMouseUp += SearchGrid_CellMouseUp;
            SearchGrid.KeyDown += SearchGrid_KeyDown;
            SearchGrid.DrawCustomBackground = true;
            SearchGrid.CustomDrawBackground += SearchGrid_CustomDrawBackground;
            #endregion Subscribe to Grid events
            ContentsGrid.EndUpdate();
            IndexGrid.EndUpdate();
            FavoritesGrid.EndUpdate();
            SearchGrid.EndUpdate();
        }

        void InitContentsGridCols() {
            AddColumnsToGrid(ContentsGrid, true);
            ContentsGrid.MainColIndex = ColIdTitle;
        }

        void InitIndexGridCols() {
            AddColumnsToGrid(IndexGrid, false);
            IndexGrid.MainColIndex = ColIdTitle;
        }

        /// <summary>
        /// Column order must match ColIndexFavoritesTitle, ColIndexFavoritesItem and
        /// ColIndexFavoritesHelpFile.
        /// </summary>
        void InitFavoritesGridCols() {
            iGCol title = FavoritesGrid.Cols.Add("Title");
            iGCol item = FavoritesGrid.Cols.Add("Item");
            iGCol helpFile = FavoritesGrid.Cols.Add("HelpFile");
            title.CellStyle.ReadOnly = iGBool.False;
            title.CellStyle.ValueType = typeof(string);
            title.CellStyle.CustomEditor = new HVCellEditorWithBorder();
            item.Visible = false;
            helpFile.Visible = false;
            FavoritesGrid.MainColIndex = ColIndexFavoritesTitle;
        }

        void InitSearchGridCols() {
            AddColumnsToGrid(SearchGrid, false);
            SearchGrid.MainColIndex = ColIdTitle;
        }

        /// <summary>
        /// Column indexes follow ColIdTitle, ColIdTopic and ColIdParentRow; only the contents grid
        /// gets the ParentRow column.
        /// </summary>
        void AddColumnsToGrid(HVGrid grid, bool addParentRowCol = false) {
            grid.SetColumn(ColIdTitle, "Title", true);
            grid.SetColumn(ColIdTopic, "Topic", false);
            if(addParentRowCol) grid.SetColumn(ColIdParentRow, "ParentRow", false);
        }


        /// <summary>
        /// Builds the Index and Search tab pages, the toolbars and the topic context menu, then the
        /// help-file menu items, the browser and the tabs. Putting each grid at child index 0 makes
        /// its Fill docking take the space left below the docked top panel.
        /// </summary>
        void InitializeOtherControls() {
            MenuImageCheck = CreateMenuResBitmap("check");

            IndexTabPage = new Panel();
            CreateIndexTopPanel();
            IndexTabPage.Controls.Add(IndexTopPanel);
            IndexTabPage.Controls.Add(IndexGrid);
            IndexTabPage.Controls.SetChildIndex(IndexGrid, 0);
            IndexTabPage.Dock = DockStyle.Fill;

            SearchTabPage = new Panel();
            CreateSearchTopPanel();
            SearchTabPage.Controls.Add(SearchTopPanel);
            SearchTabPage.Controls.Add(SearchGrid);
            SearchTabPage.Controls.SetChildIndex(SearchGrid, 0);
            SearchTabPage.Dock = DockStyle.Fill;

            CreateMainToolStrip();
            CreateBottomToolStrip();
            CreateTopicContextMenu();

            LoadHelpFilesMenuItems();
            WebBrowserCreate();
            CreateTabControl();
            ProgressStatusProvider = new HVProgressStatusProvider(BottomToolStrip, ToDpiInt(cStatusBarProgressBarWidth96dpi));
        }

        /// <summary>
        /// Creates the main toolbar, the text-size and help-file menus, and their buttons.
        /// </summary>
        void CreateMainToolStrip() {

            void addTextSizeMenuItem(string text, HVTopicTextSize value, HVTopicTextSize selValue) {
                ToolStripMenuItem tsmi = new ToolStripMenuItem();
                tsmi.Text = text;
                tsmi.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                tsmi.Tag = value;
                TextSizeMenu.Items.Add(tsmi);
                SetMenuItemChecked(tsmi, value == selValue);
                tsmi.Click += TextSizeMenuItem_Click;
            }

            #region Create all controls
            this.TextSizeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            SetCommonMenuProps(TextSizeMenu);
            this.HelpFileMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            SetCommonMenuProps(HelpFileMenu);
            this.MainToolStrip = new System.Windows.Forms.ToolStrip();
            this.BackButton = new HVToolStripButton();
            this.ForwardButton = new HVToolStripButton();
            this.ShowTopicInContentsButton = new HVToolStripButton();
            this.AddTopicToFavoritesButton = new HVToolStripButton();
            this.FindInTopicButton = new HVToolStripButton();
            this.PrintTopicButton = new HVToolStripButton();
            this.HelpFilesButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.AboutButton = new HVToolStripButton();
            this.FeedbackButton = new HVToolStripButton();
            this.OpenTopicInExternalBrowserButton = new HVToolStripButton();
            this.TopicTextSizeButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.ScrollTopicToTopButton = new HVToolStripButton();
            this.ScrollTopicToBottomButton = new HVToolStripButton();
            #endregion Create all controls
            #region Set all controls' properties
            this.BackButton.Enabled = false;
            this.BackButton.Image = CreateToolbarResBitmap("arrow-left");
            this.BackButton.ToolTipText = HVUIStrings.Me.CommandBack + " (Alt+Left)";
            this.BackButton.Click += new System.EventHandler(this.BackButton_Click);
            this.ForwardButton.Enabled = false;
            this.ForwardButton.Image = CreateToolbarResBitmap("arrow-right");
            this.ForwardButton.ToolTipText = HVUIStrings.Me.CommandForward + " (Alt+Right)";
            this.ForwardButton.Click += new System.EventHandler(this.ForwardButton_Click);
            this.ShowTopicInContentsButton.Image = CreateToolbarResBitmap("exchange");
            this.ShowTopicInContentsButton.ToolTipText = HVUIStrings.Me.CommandShowTopicInContents + " (Ctrl+S)";
            this.ShowTopicInContentsButton.Click += new System.EventHandler(this.ShowTopicInContentsButton_Click);
            this.AddTopicToFavoritesButton.Image = CreateToolbarResBitmap("star-plus");
            this.AddTopicToFavoritesButton.ToolTipText = HVUIStrings.Me.CommandAddTopicToFavorites + " (Ctrl+D)";
            this.AddTopicToFavoritesButton.Click += new System.EventHandler(this.AddTopicToFavoritesButton_Click);
            this.FindInTopicButton.Image = CreateToolbarResBitmap("search");
            this.FindInTopicButton.ToolTipText = HVUIStrings.Me.CommandFindInTopic + " (Ctrl+F)";
            this.FindInTopicButton.Click += new System.EventHandler(this.FindInTopicButton_Click);
            this.PrintTopicButton.Image = CreateToolbarResBitmap("print");
            this.PrintTopicButton.ToolTipText = HVUIStrings.Me.CommandPrintTopic + " (Ctrl+P)";
            this.PrintTopicButton.Click += new System.EventHandler(this.PrintTopicButton_Click);
            this.OpenTopicInExternalBrowserButton.Image = CreateToolbarResBitmap("external-link");
            this.OpenTopicInExternalBrowserButton.ToolTipText = HVUIStrings.Me.CommandOpenTopicInExternalBrowser + " (Ctrl+E)";
            this.OpenTopicInExternalBrowserButton.Click += OpenTopicInExternalBrowserButton_Click;
            this.OpenTopicInExternalBrowserButton.Enabled = true;
            this.ScrollTopicToTopButton.Image = CreateToolbarResBitmap("scroll-to-top");
            this.ScrollTopicToTopButton.ToolTipText = HVUIStrings.Me.CommandScrollTopicToTop;
            this.ScrollTopicToTopButton.Click += new System.EventHandler(this.ScrollTopicToTopButton_Click);
            this.ScrollTopicToBottomButton.Image = CreateToolbarResBitmap("scroll-to-bottom");
            this.ScrollTopicToBottomButton.ToolTipText = HVUIStrings.Me.CommandScrollTopicToBottom;
            this.ScrollTopicToBottomButton.Click += new System.EventHandler(this.ScrollTopicToBottomButton_Click);
            #region Set HelpFilesButton
            this.HelpFilesButton.Image = CreateToolbarResBitmap("book");
            this.HelpFilesButton.ShowDropDownArrow = CommonUtils.ShowToolButtonDropDownArrow;
            this.HelpFilesButton.ToolTipText = HVUIStrings.Me.CommandSelectHelpFile;
            this.HelpFilesButton.DropDown = HelpFileMenu;
            this.HelpFilesButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.HelpFilesButton.DropDownOpening += DropDownButton_DropDownOpening;
            this.HelpFilesButton.DropDownClosed += DropDownButton_DropDownClosed;
            #endregion Set HelpFilesButton
            #region Set TopicTextSizeButton
            HVTopicTextSize TextSize = HVHelperTools.GetIETextSize();
            // An unknown stored text size is replaced by Medium through HVHelperTools, so one menu
            // item is always checked.
            if (TextSize == HVTopicTextSize.Unknown) {
                TextSize = HVTopicTextSize.Medium;
                HVHelperTools.SetIETextSize(TextSize);
            }
            this.TopicTextSizeButton.Image = CreateToolbarResBitmap("text-height");
            this.TopicTextSizeButton.ShowDropDownArrow = CommonUtils.ShowToolButtonDropDownArrow;
            this.TopicTextSizeButton.ToolTipText = HVUIStrings.Me.CommandTopicTextSize;
            this.TopicTextSizeButton.DropDown = TextSizeMenu;
            this.TopicTextSizeButton.DropDownOpening += DropDownButton_DropDownOpening;
            this.TopicTextSizeButton.DropDownClosed += DropDownButton_DropDownClosed;
            addTextSizeMenuItem(HVUIStrings.Me.TopicTextSizeMenuItemLargest, HVTopicTextSize.Largest, TextSize);
            addTextSizeMenuItem(HVUIStrings.Me.TopicTextSizeMenuItemLarger, HVTopicTextSize.Larger, TextSize);
            addTextSizeMenuItem(HVUIStrings.Me.TopicTextSizeMenuItemMedium, HVTopicTextSize.Medium, TextSize);
            addTextSizeMenuItem(HVUIStrings.Me.TopicTextSizeMenuItemSmaller, HVTopicTextSize.Smaller, TextSize);
            addTextSizeMenuItem(HVUIStrings.Me.TopicTextSizeMenuItemSmallest, HVTopicTextSize.Smallest, TextSize);
            #endregion Set TopicTextSizeButton
            this.FeedbackButton.Image = CreateToolbarResBitmap("smile-o");
            this.FeedbackButton.ToolTipText = HVUIStrings.Me.CommandSendFeedback;
            this.FeedbackButton.Click += new System.EventHandler(this.FeedbackButton_Click);
            this.FeedbackButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.FeedbackButton.Visible = CfgFeedbackAllowed;
            this.AboutButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.AboutButton.Image = CreateToolbarResBitmap("info");
            this.AboutButton.ToolTipText = HVUIStrings.Me.CommandAbout;
            this.AboutButton.Click += new System.EventHandler(this.AboutButton_Click);
            #endregion Set all controls' properties
            #region Toolbar tuning & adding controls to its Item collection
            SetCommonToolbarProps(MainToolStrip);
            MainToolStrip.BackColor = SystemColors.Window;
            MainToolStrip.Items.AddRange(new ToolStripItem[]{this.BackButton,
                    this.ForwardButton, this.ShowTopicInContentsButton,
                    this.AddTopicToFavoritesButton, this.FindInTopicButton, this.PrintTopicButton,
                    this.OpenTopicInExternalBrowserButton, this.TopicTextSizeButton,
                    this.ScrollTopicToTopButton, this.ScrollTopicToBottomButton, this.AboutButton,
                    this.FeedbackButton, new ToolStripSeparator() { Alignment = ToolStripItemAlignment.Right },
                    this.HelpFilesButton});
            SetCommonToolbarButtonProps(BackButton);
            SetCommonToolbarButtonProps(ForwardButton);
            SetCommonToolbarButtonProps(ShowTopicInContentsButton);
            SetCommonToolbarButtonProps(FindInTopicButton);
            SetCommonToolbarButtonProps(PrintTopicButton);
            SetCommonToolbarButtonProps(AboutButton);
            SetCommonToolbarButtonProps(HelpFilesButton);
            SetCommonToolbarButtonProps(TopicTextSizeButton);
            SetCommonToolbarButtonProps(FeedbackButton);
            SetCommonToolbarButtonProps(OpenTopicInExternalBrowserButton);
            #endregion Toolbar tuning & adding controls to its Item collection
        }

        /// <summary>
        /// Hidden until HVProgressStatusProvider.StartJob shows it. Unlike the other strips, it
        /// sizes itself.
        /// </summary>
        void CreateBottomToolStrip() {
            BottomToolStrip = new ToolStrip();
            BottomToolStrip.Visible = false;
            SetCommonToolbarProps(BottomToolStrip);
            BottomToolStrip.AutoSize = true;
            BottomToolStrip.Dock = DockStyle.Bottom;
            BottomToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            BottomToolStrip.BackColor = GridBackColor;
        }

        /// <summary>
        /// Builds the index filter bar: the filter icon, the text box centred vertically in a
        /// three-row table, and a strip with the rule options and a clear button. The panel is at
        /// least as tall as the toolbar, or as the text box plus margins.
        /// </summary>
        void CreateIndexTopPanel() {
            IndexOptionsMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            SetCommonMenuProps(IndexOptionsMenu);
            IndexTopPanel = new System.Windows.Forms.Panel();
            IndexTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            IndexTopPanel.BackColor = GridBackColor;
            IndexTopPanel.AutoSize = true;
            IndexToolStrip = new ToolStrip();
            IndexTopPanelPicture = new PictureBox();
            IndexFilterOptionsButton = new ToolStripDropDownButton();
            IndexFilterRuleStartsWith = new ToolStripMenuItem();
            IndexFilterRuleContains = new ToolStripMenuItem();
            IndexFilterClearButton = new ToolStripButton();
            IndexFilterTextBox = new TextBox();
            #region IndexFilterOptionsButton
            SetCommonToolbarButtonProps(IndexFilterOptionsButton);
            IndexFilterOptionsButton.DropDown = this.IndexOptionsMenu;
            IndexFilterOptionsButton.Alignment = ToolStripItemAlignment.Right;
            IndexOptionsMenu.Items.AddRange(new ToolStripItem[] { IndexFilterRuleStartsWith, IndexFilterRuleContains });
            IndexFilterOptionsButton.Image = CreateToolbarResBitmap("cog");
            IndexFilterOptionsButton.ShowDropDownArrow = false;
            IndexFilterOptionsButton.ToolTipText = HVUIStrings.Me.IndexFilterOptionsButton;
            IndexFilterOptionsButton.DropDownOpening += DropDownButton_DropDownOpening;
            IndexFilterOptionsButton.DropDownClosed += DropDownButton_DropDownClosed;
            // StartsWith is checked to match the initial FIndexGridMatchRule.
            SetMenuItemChecked(IndexFilterRuleStartsWith, true);
            IndexFilterRuleStartsWith.ShortcutKeys = Keys.F7;
            IndexFilterRuleStartsWith.Text = HVUIStrings.Me.IndexFilterKeywordBeginsWith;
            IndexFilterRuleStartsWith.Click += IndexFilterRuleStartsWith_Click;
            IndexFilterRuleContains.ShortcutKeys = Keys.F8;
            IndexFilterRuleContains.Text = HVUIStrings.Me.IndexFilterKeywordContains;
            IndexFilterRuleContains.Click += IndexFilterRuleContains_Click;
            #endregion IndexFilterOptionsButton
            #region IndexFilterClearButton
            SetCommonToolbarButtonProps(IndexFilterClearButton);
            IndexFilterClearButton.Alignment = ToolStripItemAlignment.Right;
            IndexFilterClearButton.Enabled = false;
            IndexFilterClearButton.Image = CreateToolbarResBitmap("close");
            IndexFilterClearButton.ToolTipText = HVUIStrings.Me.IndexFilterClearButton + " (Esc)";
            IndexFilterClearButton.Click += IndexClearFilterButton_Click;
            #endregion IndexFilterClearButton
            // 
            // IndexFilterTextBox
            // 
            IndexFilterTextBox.Margin = Padding.Empty;
            IndexFilterTextBox.Dock = DockStyle.Fill;
            IndexFilterTextBox.TextChanged += IndexFilterTextBox_TextChanged;
            IndexFilterTextBox.KeyDown += IndexFilterTextBox_KeyDown;
            IndexFilterTextBox.PreviewKeyDown += IndexFilterTextBox_PreviewKeyDown;
            ToolTipProvider.SetToolTip(IndexFilterTextBox, HVUIStrings.Me.IndexFilterTextBox);
            //
            //  IndexToolStrip
            //
            SetCommonToolbarProps(IndexToolStrip);
            IndexToolStrip.Dock = System.Windows.Forms.DockStyle.Right;
            IndexToolStrip.CanOverflow = false;
            IndexToolStrip.Items.AddRange(new ToolStripItem[] {
                this.IndexFilterOptionsButton, this.IndexFilterClearButton });
            IndexToolStrip.BackColor = GridBackColor;
            IndexToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            IndexToolStrip.AutoSize = true;
            TableLayoutPanel PanelWithTextBox = new TableLayoutPanel();
            PanelWithTextBox.ColumnCount = 1;
            PanelWithTextBox.RowCount = 3;
            PanelWithTextBox.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            PanelWithTextBox.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            PanelWithTextBox.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            PanelWithTextBox.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            PanelWithTextBox.Controls.Add(IndexFilterTextBox, 0, 1);
            PanelWithTextBox.AutoSize = true;
            PanelWithTextBox.Dock = DockStyle.Fill;
            //
            //  IndexTopPanelPicture
            //
            IndexTopPanelPicture.Image = CreateToolbarResBitmap("filter");
            IndexTopPanelPicture.SizeMode = PictureBoxSizeMode.CenterImage;
            IndexTopPanelPicture.Dock = DockStyle.Left;
            IndexTopPanelPicture.Width = IndexFilterClearButton.Width + CommonControlMargin;
            IndexTopPanel.Controls.AddRange(new Control[] { PanelWithTextBox, IndexTopPanelPicture, IndexToolStrip });
            int pnlHeight = Math.Max(IndexFilterTextBox.Height + 2 * CommonControlMargin, GetToolbarHeight());
            IndexTopPanel.MinimumSize = new Size(0, pnlHeight);
        }

        /// <summary>
        /// Builds the search bar; SelectSearchTab positions the combo box later, on the first open.
        /// </summary>
        void CreateSearchTopPanel() {
            SearchTopPanel = new System.Windows.Forms.Panel();
            SearchToolStrip = new ToolStrip();
            SearchTopPanelPicture = new PictureBox();
            SearchClearButton = new ToolStripButton();
            SearchComboBox = new ComboBox();
            // 
            //  SearchClearButton
            // 
            SetCommonToolbarButtonProps(SearchClearButton);
            SearchClearButton.Alignment = ToolStripItemAlignment.Right;
            SearchClearButton.Enabled = false;
            SearchClearButton.Image = CreateToolbarResBitmap("close");
            SearchClearButton.ToolTipText = HVUIStrings.Me.SearchClearButton + " (Esc)";
            SearchClearButton.Click += SearchClearButton_Click;
            // 
            // SearchComboBox
            // 
            SearchComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            SearchComboBox.TextChanged += SearchComboBox_TextChanged;
            SearchComboBox.KeyDown += SearchComboBox_KeyDown;
            SearchComboBox.PreviewKeyDown += SearchComboBox_PreviewKeyDown;
            SearchComboBox.SelectionChangeCommitted += SearchComboBox_SelectionChangeCommitted;
            SearchComboBox.DropDownClosed += SearchComboBox_DropDownClosed;
            ToolTipProvider.SetToolTip(SearchComboBox, HVUIStrings.Me.SearchComboBox);
            // 
            //  SearchToolStrip
            // 
            SetCommonToolbarProps(SearchToolStrip);
            SearchToolStrip.Dock = DockStyle.Right;
            SearchToolStrip.CanOverflow = false;
            SearchToolStrip.BackColor = GridBackColor;
            SearchToolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            SearchToolStrip.AutoSize = true;
            SearchToolStrip.Items.AddRange(new ToolStripItem[] { SearchClearButton });
            //
            // SearchTopPanelPicture
            //
            SearchTopPanelPicture.Image = CreateToolbarResBitmap("search");
            SearchTopPanelPicture.SizeMode = PictureBoxSizeMode.CenterImage;
            SearchTopPanelPicture.Dock = DockStyle.Left;
            SearchTopPanelPicture.Width = SearchClearButton.Width + CommonControlMargin;
            //
            // SearchTopPanel
            //
            SearchTopPanel.Dock = DockStyle.Top;
            SearchTopPanel.BackColor = GridBackColor;
            SearchTopPanel.Controls.AddRange(new Control[] { SearchTopPanelPicture, SearchComboBox, SearchToolStrip});
        }

        /// <summary>
        /// Right edge of the last tab label, the width at which every tab label fits.
        /// </summary>
        int GetOptimalSplitterPosition() {
            return SearchTab.TabLabel.Right;
        }

        /// <summary>
        /// Double-clicking the splitter resizes the pane to that width.
        /// </summary>
        void TheSplitter_DoubleClick(object sender, EventArgs e) {
            NavigationPanel.Width = GetOptimalSplitterPosition();
        }

        /// <summary>
        /// One context menu serves the contents, index, search and favorites grids.
        /// TopicContextMenu_Opening shows only the items that fit the active tab.
        /// </summary>
        void CreateTopicContextMenu() {
            TopicContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            SetCommonMenuProps(TopicContextMenu);

            // event handler
            TopicContextMenu.Opening += TopicContextMenu_Opening;

            TCMShowTopicInContentsItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandShowTopicInContents,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                Image = CreateMenuResBitmap("exchange"),
                ShortcutKeyDisplayString = cShowTopicInContentsShortcut
            };
            TCMShowTopicInContentsItem.Click += ShowTopicInContentsButton_Click;
            TopicContextMenu.Items.Add(TCMShowTopicInContentsItem);

            TCMAddTopicToFavoritesItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandAddTopicToFavorites,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                Image = CreateMenuResBitmap("star-plus"),
                ShortcutKeyDisplayString = cAddTopicToFavoritesShortcut
            };
            TCMAddTopicToFavoritesItem.Click += AddTopicToFavoritesButton_Click;
            TopicContextMenu.Items.Add(TCMAddTopicToFavoritesItem);

            TCMFindInTopicItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandFindInTopic,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                Image = CreateMenuResBitmap("search"),
                ShortcutKeyDisplayString = cFindInTopicShortcut
            };            
            TCMFindInTopicItem.Click += FindInTopicButton_Click;
            TopicContextMenu.Items.Add(TCMFindInTopicItem);

            TCMPrintTopicItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandPrintTopic,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                Image = CreateMenuResBitmap("print"),
                ShortcutKeyDisplayString = cPrintTopicShortcut
            };
            TCMPrintTopicItem.Click += PrintTopicButton_Click;
            TopicContextMenu.Items.Add(TCMPrintTopicItem);
            
            TCMOpenTopicInExternalBrowser = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandOpenTopicInExternalBrowser,
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                Image = CreateMenuResBitmap("external-link"),
                ShortcutKeyDisplayString = cOpenTopicInExternalBrowserShortcut
            };
            TCMOpenTopicInExternalBrowser.Click += OpenTopicInExternalBrowserButton_Click;
            TopicContextMenu.Items.Add(TCMOpenTopicInExternalBrowser);

            TCMExpandCollapseChildTopicsSeparator = new ToolStripSeparator();
            TopicContextMenu.Items.Add(TCMExpandCollapseChildTopicsSeparator);
            
            TCMExpandAllChildTopicsItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandExpandAllChildTopics,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                ShortcutKeyDisplayString = "NumPad*"
            };
            TCMExpandAllChildTopicsItem.Click += TCMExpandAllChildTopicsItem_Click;
            TopicContextMenu.Items.Add(TCMExpandAllChildTopicsItem);

            TCMCollapseAllChildTopicsItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandCollapseAllChildTopics,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                ShortcutKeyDisplayString = "Shift+NumPad*"
            };
            TCMCollapseAllChildTopicsItem.Click += TCMCollapseAllChildTopicsItem_Click;
            TopicContextMenu.Items.Add(TCMCollapseAllChildTopicsItem);

            TCMFavoritesCommandsSeparator = new ToolStripSeparator();
            TopicContextMenu.Items.Add(TCMFavoritesCommandsSeparator);

            TCMFavoritesRenameItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandRenameFavoritesItem,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                ShortcutKeyDisplayString = "F2"
            };
            TCMFavoritesRenameItem.Click += TCMFavoritesRenameItem_Click;
            TopicContextMenu.Items.Add(TCMFavoritesRenameItem);

            TCMFavoritesDeleteItem = new ToolStripMenuItem() {
                Text = HVUIStrings.Me.CommandDeleteFavoritesItem,
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                ShortcutKeyDisplayString = "Del"
            };
            TCMFavoritesDeleteItem.Click += TCMFavoritesDeleteItem_Click;
            TopicContextMenu.Items.Add(TCMFavoritesDeleteItem);
        }

        /// <summary>
        /// Show in contents is hidden on the Contents tab. Expand and collapse appear only there
        /// and are enabled only for rows with children. On the Favorites tab, rename and delete
        /// replace add to favorites.
        /// </summary>
        private void TopicContextMenu_Opening(object sender, CancelEventArgs e) {
            bool onContentsTab = MainTabControl.ActiveTab == ContentsTab;
            TCMShowTopicInContentsItem.Visible = !onContentsTab;
            //
            TCMExpandCollapseChildTopicsSeparator.Visible = onContentsTab;
            TCMExpandAllChildTopicsItem.Visible = onContentsTab;
            TCMCollapseAllChildTopicsItem.Visible = onContentsTab;
            iGRow CurRow = ContentsGrid.CurRow;     // null when contents grid is empty
            bool CurRowHasChildItems = CurRow != null && CurRow.TreeButton == iGTreeButtonState.Visible;
            TCMExpandAllChildTopicsItem.Enabled = CurRowHasChildItems;
            TCMCollapseAllChildTopicsItem.Enabled = CurRowHasChildItems;
            //
            bool onFavoritesTab = MainTabControl.ActiveTab == FavoritesTab;
            TCMFavoritesCommandsSeparator.Visible = onFavoritesTab;
            TCMFavoritesRenameItem.Visible = onFavoritesTab;
            TCMFavoritesDeleteItem.Visible = onFavoritesTab;
            TCMAddTopicToFavoritesItem.Visible = !onFavoritesTab;
        }

        private void TCMExpandAllChildTopicsItem_Click(object sender, EventArgs e) {
            ContentsCurRowExpandCollapseAll(true);
        }

        private void TCMCollapseAllChildTopicsItem_Click(object sender, EventArgs e) {
            ContentsCurRowExpandCollapseAll(false);
        }

        /// <summary>
        /// Replaces the browser control. The old one has every handler detached and its scripting
        /// object cleared before it is disposed; the new one gets the scripting host and the same
        /// handlers.
        /// </summary>
        void WebBrowserCreate() {
            if (WebBrowser != null) {
                WebBrowser.CustomNavigateBackward -= WebBrowser_CustomNavigateBackward;
                WebBrowser.CustomNavigateForward -= WebBrowser_CustomNavigateForward;
                WebBrowser.NewWindow -= WebBrowser_NewWindow;
                WebBrowser.Navigated -= WebBrowser_Navigated;
                WebBrowser.Navigating -= WebBrowser_Navigating;
                WebBrowser.CanGoBackChanged -= WebBrowser_HistoryChanged;
                WebBrowser.CanGoForwardChanged -= WebBrowser_HistoryChanged;
                WebBrowser.DocumentCompleted -= WebBrowser_DocumentCompleted;
                WebBrowser.PreProcessMessageEvent -= WebBrowser_PreProcessMessage;
                WebBrowser.PreviewKeyDown -= WebBrowser_PreviewKeyDown;
                WebBrowser.ObjectForScripting = null;
                BrowserPanel.Controls.Remove(WebBrowser);
                WebBrowser.Dispose();
                WebBrowser = null;
            }
            WebBrowser = new HVWebBrowser();
            this.WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebBrowser.ObjectForScripting = ScriptingHost;
            this.BrowserPanel.Controls.Add(this.WebBrowser);
            WebBrowser.CustomNavigateBackward += WebBrowser_CustomNavigateBackward;
            WebBrowser.CustomNavigateForward += WebBrowser_CustomNavigateForward;
            WebBrowser.CanGoBackChanged += WebBrowser_HistoryChanged;
            WebBrowser.CanGoForwardChanged += WebBrowser_HistoryChanged;
            WebBrowser.NewWindow += WebBrowser_NewWindow;
            WebBrowser.Navigated += WebBrowser_Navigated;
            WebBrowser.Navigating += WebBrowser_Navigating;
            WebBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;
            WebBrowser.PreProcessMessageEvent += WebBrowser_PreProcessMessage;
            WebBrowser.PreviewKeyDown += WebBrowser_PreviewKeyDown;
        }

        /// <summary>
        /// Current browser URL without the hvarc prefix. This is the topic's archive path, used as
        /// the key in the contents grid, favorites and last-viewed data.
        /// </summary>
        public string WebBrowserDocumentFullName {
            get { return CommonUtils.RemoveHVArchiveProtocolPrefix(WebBrowser?.Url?.ToString()); }
        }

        bool WebBrowserIsHelpFileTopic() {
            return IsHelpFileTopicUrl(WebBrowser?.Url?.ToString());
        }

        bool IsHelpFileTopicUrl(string url) {
            return url != null && url.StartsWith("hvarc://");
        }

        /// <summary>
        /// Goes to the topic's hvarc URL unless that topic is already shown, compared ignoring
        /// case. From search results it navigates anyway, so the phrases get highlighted.
        /// </summary>
        void WebBrowserOpenTopic(IHVTopic topic) {
            if (topic == null) return;
            string TopicFullName = topic.FullName;
            if (TopicFullName == null) return;
            if (!WebBrowserNavigateFromSearch && CommonUtils.EqualsIC(TopicFullName, WebBrowserDocumentFullName)) return;
            string TopicUri = CommonUtils.AddHVArchiveProtocolPrefix(TopicFullName);
            WebBrowser.Navigate(TopicUri);
            WebBrowserLastOpenedTopic = topic;
        }

        /// <summary>
        /// Appends localized=True or localized=False. When fields are given, it also appends a
        /// fresh GUID key under which HVAppResProtocol keeps them for the page request.
        /// </summary>
        void WebBrowserOpenResource(string resName, bool canUseLocalized, HVCommonTemplateFields prm = null) {
            resName += $"?localized={canUseLocalized}";
            if(prm != null) {
                string guid = Guid.NewGuid().ToString();
                HVAppResProtocol.SetParams(guid, prm);
                resName += "&prm=" + guid;
            }
            WebBrowser.Navigate(resName);
        }

        void WebBrowserDocumentScrollToTop() {
            WebBrowser?.Document?.Window?.ScrollTo(0, 0);
        }

        void WebBrowserDocumentScrollToBottom() {
            // Scrolls to the full scroll height of the document body.
            WebBrowser?.Document?.Window?.ScrollTo(0, WebBrowser.Document.Body.ScrollRectangle.Height);
        }

        /// <summary>
        /// Wraps every occurrence of each search phrase in a span styled with the configured
        /// colours, then scrolls to the first occurrence of the first phrase. For each phrase the
        /// loop repeats while findText finds another occurrence. With both colours blank, the span
        /// has an empty style.
        /// </summary>
        void WebBrowserHighlightSearchPhrases() {
            if (SearchPhrases == null || SearchPhrases.Count == 0) return;
            if (WebBrowser.Document == null) return;
            if (!(WebBrowser.Document.DomDocument is IHTMLDocument2 htmlDoc)) return;

            IHTMLSelectionObject selection = htmlDoc.selection;
            if (selection == null) return;

            string style = string.IsNullOrWhiteSpace(CfgSearchHighlightBackColor) ? null :
                "background-color: " + CfgSearchHighlightBackColor + ";";
            style += string.IsNullOrWhiteSpace(CfgSearchHighlightForeColor) ? null :
                "color: " + CfgSearchHighlightForeColor + ";";
            string replaceWith = "<span style='" + style + "'>";
            foreach (string phrase in SearchPhrases) {
                IHTMLTxtRange range = selection.createRange() as IHTMLTxtRange;
                if (range != null) {
                    while (range.findText(phrase, 0x3fffffff, 0)) {
                        range.pasteHTML(replaceWith + range.text + "</span>");
                    }
                }
            }

            // scroll to the first found phrase only
            IHTMLTxtRange textRange = selection.createRange() as IHTMLTxtRange;
            if(textRange != null && textRange.findText(SearchPhrases[0], 0x3fffffff, 0)) {
                textRange.scrollIntoView(true);
            }
        }

        /// <summary>
        /// The handlers are removed before being added, so repeated completions never attach them
        /// twice.
        /// </summary>
        void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            HtmlDocument htmlDoc = WebBrowser.Document;
            if (htmlDoc != null) {
                htmlDoc.MouseDown -= WebBrowserDocument_MouseDown;
                htmlDoc.MouseUp -= WebBrowserDocument_MouseUp;
                htmlDoc.MouseDown += WebBrowserDocument_MouseDown;
                htmlDoc.MouseUp += WebBrowserDocument_MouseUp;
            }
            HtmlWindow htmlWindow = WebBrowser.Document?.Window;
            if (htmlWindow != null) {
                htmlWindow.Error -= WebBrowserDocumentWindow_Error;
                htmlWindow.Error += WebBrowserDocumentWindow_Error;
            }

            // A page opened from search gets its phrases highlighted instead of its saved scroll
            // position restored.
            if (WebBrowserNavigateFromSearch) {
                WebBrowserHighlightSearchPhrases();
                WebBrowserNavigateFromSearch = false;
                return;
            }
            WebBrowser.RestoreScrollPos();
        }

        // used for navigation using gestures
        Point WebBrowserDocumentMouseDownPos;
        /// <summary>
        /// Vertical distance a right-button drag must cover to count as a gesture: 20 pixels at 96
        /// DPI, scaled in InitNonVisualStuff to 30 at 144 DPI.
        /// </summary>
        int WebBrowserMinGestureDistance = cWebBrowserMinGestureDistance96dpi;
        const int cWebBrowserMinGestureDistance96dpi = 20;

        void WebBrowserDocument_MouseDown(object sender, HtmlElementEventArgs e) {
            if (e.MouseButtonsPressed == MouseButtons.Right)
                WebBrowserDocumentMouseDownPos = e.ClientMousePosition;
        }

        /// <summary>
        /// Right-button drag gestures: releasing more than the minimum distance above the press
        /// point scrolls to the top, and more than it below scrolls to the bottom. A smaller
        /// movement does nothing.
        /// </summary>
        void WebBrowserDocument_MouseUp(object sender, HtmlElementEventArgs e) {
            if (e.MouseButtonsPressed == MouseButtons.Right) {
                if (e.ClientMousePosition.Y < WebBrowserDocumentMouseDownPos.Y - WebBrowserMinGestureDistance) {
                    WebBrowserDocumentScrollToTop();
                    return;
                }
                if (e.ClientMousePosition.Y > WebBrowserDocumentMouseDownPos.Y + WebBrowserMinGestureDistance)
                    WebBrowserDocumentScrollToBottom();
            }
        }

        /// <summary>
        /// Marks script errors as handled, so the browser does not report them itself, and always
        /// logs them.
        /// </summary>
        void WebBrowserDocumentWindow_Error(object sender, HtmlElementErrorEventArgs e) {
            e.Handled = true;
            CommonUtils.LogStringAlways("===== TOPIC BROWSER SCRIPT ERROR =====");
            string FullErrorUrlString = e.Url == null ? string.Empty : e.Url.ToString();
            CommonUtils.LogStringAlways("Url: " + FullErrorUrlString);
            CommonUtils.LogStringAlways("Line: " + e.LineNumber.ToString());
            CommonUtils.LogStringAlways("Description: " + e.Description);
            CommonUtils.LogStringAlways("======================================");
        }

        /// <summary>
        /// Filters keys while the browser has focus. Alt+F4 closes the form for any message type.
        /// Other keys act only on key-down: the form's shortcut table runs first, then Ctrl+C
        /// copies the selection and Backspace goes back. Setting result tells the browser the key
        /// was used.
        /// </summary>
        void WebBrowser_PreProcessMessage(object sender, ref Message msg, ref bool result) {
            const int WM_KEYDOWN = 0x100;

            bool isKeyDown = msg.Msg == WM_KEYDOWN;
            // For key-down messages wParam holds the virtual key code; the modifiers come from the
            // current keyboard state.
            Keys KeyCode = (Keys)msg.WParam.ToInt32();
            bool IsAltPressed = (ModifierKeys & Keys.Alt) == Keys.Alt;
            bool IsControlPressed = (ModifierKeys & Keys.Control) == Keys.Control;
            bool IsShiftPressed = (ModifierKeys & Keys.Shift) == Keys.Shift;
            HVKeyDefinition kd = new HVKeyDefinition(KeyCode, IsAltPressed, IsControlPressed, IsShiftPressed);

            // Allow Alt+F4 closing the form while web browser has the focus
            if (kd.Key == Keys.F4 && kd.IsAltOnly) {
                Close();
                result = true;
                return;
            }

            if (!isKeyDown) {  // process only keydown events
                result = false;
                return;
            }

            // Provide handling for main form's local shortcuts with WebBrowser in focus
            result = ProcessKeyDefinition(kd);
            if (result) return;

            // Copy
            if (KeyCode == Keys.C && kd.IsControlOnly) {
                WebBrowser.Document?.ExecCommand("Copy", false, null);
                result = true;
            }
            // Backspace - Back
            if (kd.Key == Keys.Back && kd.IsNoModifiers) {
                BackButton_Click(null, null);
                result = true;
            }
        }

        void WebBrowser_CustomNavigateBackward(object sender, EventArgs e) {
            BackButton_Click(null, null);
        }

        void WebBrowser_CustomNavigateForward(object sender, EventArgs e) {
            ForwardButton_Click(null, null);
        }

        /// <summary>
        /// Marks Alt+F4 as an input key, so it reaches the browser's message handling above.
        /// </summary>
        void WebBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if (e.Alt && e.KeyCode == Keys.F4) e.IsInputKey = true;
        }

        /// <summary>
        /// Requests for a new window are always refused.
        /// </summary>
        void WebBrowser_NewWindow(object sender, CancelEventArgs e) {
            e.Cancel = true;
        }

         void WebBrowser_HistoryChanged(object sender, EventArgs e) {
            UpdateToolbarButtons();
        }

        /// <summary>
        /// Saves the current page's state before leaving it, then lets ProcessUrl allow or cancel
        /// the new URL.
        /// </summary>
        void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
            WebBrowser.SavePageInfo();
            if (!ProcessUrl(e.Url)) e.Cancel = true;
        }

        void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e) {
            UpdateToolbarButtons();
            SaveLastViewed();
        }

        void IndexFilterTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            e.IsInputKey = e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab;
        }

        /// <summary>
        /// Return jumps to the first visible index row. Tab keeps a visible current row or picks
        /// the first visible one. Escape clears the filter.
        /// </summary>
        void IndexFilterTextBox_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Return:
                    IndexGrid.Focus();
                    IndexGrid.SelectFirstVisibleRow();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Tab:
                    IndexGrid.Focus();
                    if (IndexGrid.CurRow == null || !IndexGrid.CurRow.Visible)
                        IndexGrid.SelectFirstVisibleRow();
                    else IndexGrid.CurRow.EnsureVisible();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Escape:
                    ClearIndexFilter();
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        /// <summary>
        /// Filters again on every change of text; the clear button is enabled while there is text.
        /// </summary>
        void IndexFilterTextBox_TextChanged(object sender, EventArgs e) {
            string text = IndexFilterTextBox.Text;
            IndexFilterClearButton.Enabled = text.Length > 0;
            UpdateIndexGridVisibleRows();
            IndexGrid.AutoWidthMainCol(false);
        }

        void IndexGrid_CurRowChanged(object sender, EventArgs e) {
            if (IndexGrid.CurRow != null)
                NavigateToTopicGridRow(IndexGrid, IndexGrid.CurRow.Index);
        }

        /// <summary>
        /// Same click rules as the search grid, but without highlighting.
        /// </summary>
        void IndexGrid_CellMouseDown(object sender, iGCellMouseDownEventArgs e) {
            iGRow TreeRow = IndexGrid.Rows[e.RowIndex];
            if (e.Button == MouseButtons.Left) {
                if (TreeRow.Selected) NavigateToTopicGridRow(IndexGrid, e.RowIndex);
            } else if (e.Button == MouseButtons.Right) {
                if (TreeRow.Selected) NavigateToTopicGridRow(IndexGrid, e.RowIndex);
                else IndexGrid.SetCurRow(e.RowIndex);
            }
        }

        /// <summary>
        /// Only rows that carry a topic path get the context menu.
        /// </summary>
        void IndexGrid_CellMouseUp(object sender, iGCellMouseUpEventArgs e) {
            if (e.Button == MouseButtons.Right && IsIndexGridRowATopic(e.RowIndex)) {
                TopicContextMenu.Show(System.Windows.Forms.Control.MousePosition, ToolStripDropDownDirection.BelowRight);
            }
        }

        void IndexGrid_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Tab:
                    IndexFilterTextBox.Focus();
                    IndexFilterTextBox.SelectAll();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.F10:
                case Keys.Apps:
                    if (e.Shift || e.KeyCode == Keys.Apps) {
                        if (IndexGrid.CurRow != null && IsIndexGridRowATopic(IndexGrid.CurRow.Index))
                            DisplayContextMenuForGridOnMenuKey(IndexGrid, TopicContextMenu);
                        e.SuppressKeyPress = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// An index row with no topic, or with a topic that has no full name, does not count as a
        /// topic.
        /// </summary>
        bool IsIndexGridRowATopic(int rowIndex) {
            return GetRowTopic(IndexGrid, rowIndex)?.FullName != null;
        }

        void IndexGrid_Resize(object sender, EventArgs e) {
            IndexGrid.AutoWidthMainCol(true);
        }

        /// <summary>
        /// Filters on top-level keywords only: each level-0 row is matched, and the rows below it
        /// take its visibility. With StartsWith, the filter list keeps List and its sub-entries but
        /// hides ArrayList; with Contains, both stay. Empty text matches every row, so clearing the
        /// filter shows everything.
        /// </summary>
        void UpdateIndexGridVisibleRows() {
            string searchText = IndexFilterTextBox.Text;

            bool doMatch(int rowIndex) {
                string fullText = (string)IndexGrid[rowIndex, ColIdTitle];
                if (fullText == null) return false;
                switch (FIndexGridMatchRule) {
                    case HVIndexFilterRule.StartsWith:
                        return fullText.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase);
                    case HVIndexFilterRule.Contains:
                        return fullText.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
                }
                return false;
            }

            IndexGrid.BeginUpdate();
            if (searchText == null)     // forced show all rows, no filtering
                for (int i = 0; i < IndexGrid.RowCount; i++) IndexGrid.SetRowVisible(i, true);
            else {
                bool visibleFlag = true;
                for (int i = 0; i < IndexGrid.RowCount; i++) {
                    if (IndexGrid.GetRowLevel(i) == 0)
                        visibleFlag = doMatch(i);
                    IndexGrid.SetRowVisible(i, visibleFlag);
                }
            }
            IndexGrid.EndUpdate();
        }

        void IndexClearFilterButton_Click(object sender, EventArgs e) {
            ClearIndexFilter();
        }

        void ClearIndexFilter() {
            IndexFilterTextBox.Text = "";
            IndexGrid.SearchAsType.Cancel();
        }

        /// <summary>
        /// The check image marks the active rule, so when StartsWith has it, Contains is selected
        /// next.
        /// </summary>
        void ToggleIndexFilterRule() {
            if(IndexFilterRuleStartsWith.Image != null) {
                IndexFilterRuleContains_Click(null, null);
                return;
            }
            IndexFilterRuleStartsWith_Click(null, null);
        }

        void IndexFilterRuleStartsWith_Click(object sender, EventArgs e) {
            SetIndexFilterRule(HVIndexFilterRule.StartsWith);
        }

        void IndexFilterRuleContains_Click(object sender, EventArgs e) {
            SetIndexFilterRule(HVIndexFilterRule.Contains);
        }

        /// <summary>
        /// Changing the rule cancels type-ahead search, filters again, moves the check image and
        /// refits the title column. Choosing the rule already active does nothing.
        /// </summary>
        void SetIndexFilterRule(HVIndexFilterRule rule) {
            if (FIndexGridMatchRule != rule) {
                FIndexGridMatchRule = rule;
                IndexGrid.SearchAsType.Cancel();
                UpdateIndexGridVisibleRows();
                SetMenuItemChecked(IndexFilterRuleStartsWith, rule == HVIndexFilterRule.StartsWith);
                SetMenuItemChecked(IndexFilterRuleContains, rule == HVIndexFilterRule.Contains);
                IndexGrid.AutoWidthMainCol(false);
            }
        }

        /// <summary>
        /// Each change of current row in the contents tree opens that row's topic.
        /// </summary>
        void ContentsGrid_CurRowChanged(object sender, EventArgs e) {
            if (ContentsGrid.CurRow != null)
                NavigateToTopicGridRow(ContentsGrid, ContentsGrid.CurRow.Index);
        }

        void ContentsGrid_CellMouseDown(object sender, iGCellMouseDownEventArgs e) {
            iGRow TreeRow = ContentsGrid.Rows[e.RowIndex];
            if (e.Button == MouseButtons.Left) {
                if (TreeRow.Selected) NavigateToTopicGridRow(ContentsGrid, e.RowIndex);
            } else if(e.Button == MouseButtons.Right) {
                if (TreeRow.Selected) NavigateToTopicGridRow(ContentsGrid, e.RowIndex);
                else ContentsGrid.SetCurRow(e.RowIndex);
            }
        }

        void ContentsGrid_CellMouseUp(object sender, iGCellMouseUpEventArgs e) {
            if(e.Button == MouseButtons.Right) {
                TopicContextMenu.Show(System.Windows.Forms.Control.MousePosition, ToolStripDropDownDirection.BelowRight);
            }
        }

        /// <summary>
        /// Left collapses an expanded row, or else moves to its parent through the stored parent
        /// row index. Right expands a collapsed row, or else moves into its first child, which is
        /// the next row. Numpad * expands and Shift+numpad * collapses the whole subtree. Left and
        /// Right are marked handled even when nothing moved.
        /// </summary>
        void ContentsGrid_KeyDown(object sender, KeyEventArgs e) {
            iGRow CurRow;
            switch (e.KeyCode) {
                case Keys.Left:
                    CurRow = ContentsGrid.CurRow;
                    if (CurRow == null) return;
                    if (CurRow.TreeButton == iGTreeButtonState.Visible && CurRow.Expanded) CurRow.Expanded = false;
                    else if (CurRow.Level > 0) ContentsGrid.SetCurRow((int)CurRow.Cells[ColIdParentRow].Value);
                    e.Handled = true;
                    break;
                case Keys.Right:
                    CurRow = ContentsGrid.CurRow;
                    if (CurRow == null) return;
                    if (CurRow.TreeButton == iGTreeButtonState.Visible) {
                        if (!CurRow.Expanded) CurRow.Expanded = true;
                        else ContentsGrid.SetCurRow(CurRow.Index + 1);
                    }
                    e.Handled = true;
                    break;
                case Keys.Multiply:
                    if (e.Modifiers == 0) ContentsCurRowExpandCollapseAll(true);
                    else if (e.Modifiers == Keys.Shift) ContentsCurRowExpandCollapseAll(false);
                    e.SuppressKeyPress = true;
                    break;
                case Keys.F10:
                case Keys.Apps:
                    if (e.Shift || e.KeyCode == Keys.Apps) {
                        DisplayContextMenuForGridOnMenuKey(ContentsGrid, TopicContextMenu);
                        e.SuppressKeyPress = true;
                    }
                    break;
            }
        }

        void ContentsGrid_Resize(object sender, EventArgs e) {
            ContentsGrid.AutoWidthMainCol(true);
        }

        void ContentsGrid_VScrollBarCustomButtonClick(object sender, iGScrollBarCustomButtonClickEventArgs e) {
            ContentsGrid.AutoWidthMainCol(false);
        }

        void ContentsGrid_AfterRowStateChanged(object sender, iGAfterRowStateChangedEventArgs e) {
            ContentsGrid.AutoWidthMainCol(false);
        }

        /// <summary>
        /// Sets the current row, and each following row with a deeper level, to expanded or
        /// collapsed. Because rows are stored depth-first, those rows are exactly the current row's
        /// subtree.
        /// </summary>
        void ContentsCurRowExpandCollapseAll(bool expand) {
            iGRow curRow = ContentsGrid.CurRow;
            if (curRow == null) return;     // ContentsGrid is empty
            ContentsGrid.BeginUpdate();
            int InitialRowLevel = curRow.Level;
            curRow.Expanded = expand;
            for (int i = curRow.Index + 1, i_max = ContentsGrid.RowCount; i < i_max; i++) {
                iGRow row = ContentsGrid.Rows[i];
                if (row.Level <= InitialRowLevel) break;
                row.Expanded = expand;
            }
            ContentsGrid.EndUpdate();
        }

        /// <summary>
        /// Adds any missing group rows, sorts groups and items with the custom comparer, then sets
        /// visibility and indent. When favorites come from one help file and the library has at
        /// most one file, group rows are hidden and items stay at level 0. Otherwise items are
        /// indented one level, and a group row shows only when the next row is an item, so a group
        /// left empty hides.
        /// </summary>
        void UpdateFavoritesGrouping() {
            AddFavoritesGroups();
            FavoritesGrid.SortObject.Clear();
            FavoritesGrid.SortObject.Add(ColIndexFavoritesTitle, iGSortOrder.Ascending, iGSortType.Custom);
            FavoritesGrid.Sort();
            bool singleHelpFileInFavorites = GetSingleHelpFileInFavorites() && GetHelpFilesCount() <= 1;
            for (int i = 0; i < FavoritesGrid.RowCount; i++) {
                HVFavoritesItem CurrentItem = (HVFavoritesItem)FavoritesGrid[i, ColIndexFavoritesItem];
                if (CurrentItem == null) {      // group item; hide group items that hiding makes sense for
                    bool itemShouldBeVisible = !singleHelpFileInFavorites && i < FavoritesGrid.RowCount - 1;
                    if (itemShouldBeVisible) itemShouldBeVisible = FavoritesGrid[i + 1, ColIndexFavoritesItem] != null;
                    FavoritesGrid.SetRowVisible(i, itemShouldBeVisible);
                }
                else {
                    int rowLevel = 0;
                    if (!singleHelpFileInFavorites) rowLevel += 1;
                    FavoritesGrid.SetRowLevel(i, rowLevel);
                }
            }
        }

        /// <summary>
        /// Fewer than two rows counts as a single file; otherwise the distinct help file names
        /// among the item rows decide.
        /// </summary>
        bool GetSingleHelpFileInFavorites() {
            if (FavoritesGrid.Rows.Count < 2) return true;
            if (GetHelpFileNamesInFavorites().Count == 1) return true;
            return false;
        }

        /// <summary>
        /// Fills the three columns of a new row and returns its index, or returns -1 for a null
        /// item.
        /// </summary>
        int FavoritesAdd(HVFavoritesItem item) {
            if (item == null) return -1;
            int Result = FavoritesGrid.AddRow();
            FavoritesGrid[Result, ColIndexFavoritesTitle] = item.Title;
            FavoritesGrid[Result, ColIndexFavoritesItem] = item;
            FavoritesGrid[Result, ColIndexFavoritesHelpFile] = item.HelpFileName;
            return Result;
        }

        /// <summary>
        /// Distinct help file names of the item rows, compared ignoring case; group rows are
        /// skipped.
        /// </summary>
        List<string> GetHelpFileNamesInFavorites() {
            HVList<string> hfs = new HVList<string>();
            for(int i = 0; i < FavoritesGrid.RowCount; i++) {
                HVFavoritesItem item = (HVFavoritesItem)FavoritesGrid[i, ColIndexFavoritesItem];
                if (item != null) hfs.Add(item.HelpFileName);
            }
            return hfs.Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();
        }

        /// <summary>
        /// A group row is one with no item and the given help file name.
        /// </summary>
        bool IsFavoritesGroupAdded(string filename) {
            for (int i = 0; i < FavoritesGrid.RowCount; i++) {
                if ((HVFavoritesItem)FavoritesGrid[i, ColIndexFavoritesItem] == null &&
                    CommonUtils.EqualsIC(filename, (string)FavoritesGrid[i, ColIndexFavoritesHelpFile]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one bold group row for each help file that has favorites but no group row yet,
        /// titled with that file's display title.
        /// </summary>
        void AddFavoritesGroups() {
            foreach(string FileName in GetHelpFileNamesInFavorites()) {
                if (!IsFavoritesGroupAdded(FileName)) {
                    string HelpPath = Path.Combine(HelpLibraryPath, FileName);
                    string HelpTitle = GetHelpFileTitle(HelpPath);
                    int newRowIndex = FavoritesGrid.AddRow();
                    FavoritesGrid[newRowIndex, ColIndexFavoritesTitle] = HelpTitle;
                    FavoritesGrid[newRowIndex, ColIndexFavoritesHelpFile] = FileName;
                    FavoritesGrid.Cells[newRowIndex, ColIndexFavoritesTitle].Style = FavoritesGroupItemStyle;
                }
            }
        }
        
        void FavoritesBeginUpdate() {
            FavoritesGrid.BeginUpdate();
        }

        /// <summary>
        /// Row heights and the title column are refitted before the grid redraws.
        /// </summary>
        void FavoritesEndUpdate() {
            FavoritesGrid.Rows.AutoHeight();
            FavoritesGrid.AutoWidthMainCol(false);
            FavoritesGrid.EndUpdate();
        }

        /// <summary>
        /// Asks for confirmation, removes the row, selects the row now at that position or the last
        /// row, saves, and rebuilds the grouping. An index out of range, including -1 when there is
        /// no current row, does nothing.
        /// </summary>
        void RemoveFavoritesItem(int rowIndex) {
            if (rowIndex < 0 || rowIndex >= FavoritesGrid.RowCount) return;
            if (MessageBox.Show(HVUIStrings.Me.DeleteItemRequest, HVUIStrings.Me.DialogTitleConfirmation, MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.OK) return;
            FavoritesBeginUpdate();
            try {
                FavoritesGrid.Rows.RemoveAt(rowIndex);
                // Selects the row that moved into the removed row's place, or the new last row
                // when the last row was removed; -1 means the grid is now empty.
                rowIndex = Math.Min(rowIndex, FavoritesGrid.Rows.Count - 1);
                if (rowIndex >= 0) FavoritesGrid.Rows[rowIndex].Selected = true;
                SaveFavorites();
                UpdateFavoritesGrouping();
            } finally {
                FavoritesEndUpdate();
            }
        }

        /// <summary>
        /// Reads the favorites from their XML file in the help library, fills the grid and groups
        /// it. With no stored items the grid stays empty.
        /// </summary>
        void LoadFavorites() {
            CommonUtils.LogString("Load Favorites");
            favoritesItems = HVFavoritesSerializer.Deserialize(GetHelpLibFavoritesFilePath());
            FavoritesBeginUpdate();
            try {
                FavoritesGrid.Rows.Clear();
                if (favoritesItems == null || favoritesItems.Length == 0) return;
                foreach (HVFavoritesItem fi in favoritesItems)  FavoritesAdd(fi);
                AddFavoritesGroups();
                UpdateFavoritesGrouping();
                FavoritesGrid.AutoWidthMainCol(false);
            } finally {
                FavoritesEndUpdate();
            }
        }

        /// <summary>
        /// Saves only item rows, in grid order, and ignores write errors.
        /// </summary>
        void SaveFavorites() {
            List<HVFavoritesItem> lst = new List<HVFavoritesItem>();
            for (int i = 0; i < FavoritesGrid.Rows.Count; i++) {
                HVFavoritesItem fav = (HVFavoritesItem)FavoritesGrid.CellValues[i, ColIndexFavoritesItem];
                if (fav != null) lst.Add(fav);
            }
            try {
                favoritesItems = lst.ToArray();
                HVFavoritesSerializer.Serialize(GetHelpLibFavoritesFilePath(), favoritesItems);
            }
            catch {
            }
        }

        /// <summary>
        /// Opens a favorite through OpenHCA, so a favorite from another help file switches files
        /// first. SelectContentsNode false opens the topic without moving the contents selection.
        /// Group rows do nothing.
        /// </summary>
        void NavigateToTopicFavoritesGridRow(int rowIndex) {
            HVFavoritesItem favoritesItem = (HVFavoritesItem)FavoritesGrid.CellValues[rowIndex, ColIndexFavoritesItem];
            if (favoritesItem == null) return;      //  case of "Row representing the help file name"

            Dictionary<string, List<string>> attributes = new HVRunParams() {
                HelpFileName = favoritesItem.HelpFileName, OpenTopicUri = favoritesItem.Url, SelectContentsNode = false
            }.GetAsHCA();
            OpenHCA(attributes);
        }

        void FavoritesGrid_CurRowChanged(object sender, EventArgs e) {
            iGRow CurRow = FavoritesGrid.CurRow;
            if (CurRow != null) NavigateToTopicFavoritesGridRow(CurRow.Index);
        }

        /// <summary>
        /// Clicks on group rows are ignored; otherwise the same click rules as the other grids
        /// apply.
        /// </summary>
        void FavoritesGrid_CellMouseDown(object sender, iGCellMouseDownEventArgs e) {
            if (!IsFavoritesGridRowATopic(e.RowIndex)) return;
            iGRow TreeRow = FavoritesGrid.Rows[e.RowIndex];
            if (e.Button == MouseButtons.Left) {
                if (TreeRow.Selected) NavigateToTopicFavoritesGridRow(e.RowIndex);
            }
            else if (e.Button == MouseButtons.Right) {
                if (TreeRow.Selected) NavigateToTopicFavoritesGridRow(e.RowIndex);
                else FavoritesGrid.SetCurRow(e.RowIndex);
            }
        }

        void FavoritesGrid_CellMouseUp(object sender, iGCellMouseUpEventArgs e) {
            if (e.Button == MouseButtons.Right && IsFavoritesGridRowATopic(e.RowIndex)) {
                TopicContextMenu.Show(System.Windows.Forms.Control.MousePosition, ToolStripDropDownDirection.BelowRight);
            }
        }

        void FavoritesGrid_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.Delete:
                    RemoveFavoritesItem(FavoritesGrid.CurRowIndex);
                    e.SuppressKeyPress = true;
                    break;
                case Keys.F10:
                case Keys.Apps:
                    if (e.Shift || e.KeyCode == Keys.Apps) {
                        DisplayContextMenuForGridOnMenuKey(FavoritesGrid, TopicContextMenu);
                        e.SuppressKeyPress = true;
                    }
                    break;
            }
        }

        bool IsFavoritesGridRowATopic(int rowIndex) {
            return FavoritesGrid[rowIndex, ColIndexFavoritesItem] != null;
        }

        void FavoritesGrid_Resize(object sender, EventArgs e) {
            FavoritesGrid.AutoWidthMainCol(true);
        }

        /// <summary>
        /// A blank title is rejected, and the old title is kept.
        /// </summary>
        void FavoritesGrid_BeforeCommitEdit(object sender, iGBeforeCommitEditEventArgs e) {
            if (string.IsNullOrWhiteSpace(e.NewText)) e.Result = iGEditResult.Cancel;
        }

        /// <summary>
        /// Copies the edited text into the favorite item and saves only when the title changed.
        /// </summary>
        void FavoritesGrid_AfterCommitEdit(object sender, iGAfterCommitEditEventArgs e) {
            string NewText = (string)FavoritesGrid[e.RowIndex, e.ColIndex];
            HVFavoritesItem FavoritesItem = (HVFavoritesItem)FavoritesGrid[e.RowIndex, ColIndexFavoritesItem];
            if (FavoritesItem.Title == NewText) return;
            FavoritesItem.Title = NewText;
            FavoritesGrid.AutoWidthMainCol(false);
            SaveFavorites();
        }

        /// <summary>
        /// Orders rows by help file name, then by title, with a group row ahead of its own file's
        /// items. Two items with equal titles compare as 0.
        /// </summary>
        void FavoritesGrid_CustomSort(object sender, iGCustomSortEventArgs e) {
            string RowHelpName1 = (string)FavoritesGrid[e.RowIndex1, ColIndexFavoritesHelpFile];
            string RowHelpName2 = (string)FavoritesGrid[e.RowIndex2, ColIndexFavoritesHelpFile];
            e.Result = RowHelpName1.CompareTo(RowHelpName2);
            if (e.Result != 0) return;
            // RowHelpName1 == RowHelpName2
            HVFavoritesItem FavoritesItem1 = (HVFavoritesItem)FavoritesGrid[e.RowIndex1, ColIndexFavoritesItem];
            HVFavoritesItem FavoritesItem2 = (HVFavoritesItem)FavoritesGrid[e.RowIndex2, ColIndexFavoritesItem];
            string RowTitle1 = (string)FavoritesGrid[e.RowIndex1, ColIndexFavoritesTitle];
            string RowTitle2 = (string)FavoritesGrid[e.RowIndex2, ColIndexFavoritesTitle];
            e.Result = RowTitle1.CompareTo(RowTitle2);
            // Two group rows of the same file keep the title comparison.
            if (FavoritesItem1 == null && FavoritesItem2 == null) return;
            // Favorites item displays always after group item
            if (FavoritesItem1 == null) {
                e.Result = -1;
                return;
            }
            if (FavoritesItem2 == null) {
                e.Result = 1;
                return;
            }
        }

        /// <summary>
        /// Starts editing the current row's title; with no current row there is nothing to rename.
        /// </summary>
        void TCMFavoritesRenameItem_Click(object sender, EventArgs e) {
            if (FavoritesGrid.CurRowIndex < 0) return;
            FavoritesGrid.RequestEditCurCell();
        }

        void TCMFavoritesDeleteItem_Click(object sender, EventArgs e) {
            RemoveFavoritesItem(FavoritesGrid.CurRowIndex);
        }

        #endregion user-written methods and event handlers
    }
}
