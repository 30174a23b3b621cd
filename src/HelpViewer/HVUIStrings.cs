/*
 * Holds the user interface text as public fields with English defaults, which XmlSerializer maps
 * one element per field. The static Me is filled by Load when the class is first used. Load
 * deserializes the file from the localization folder when it exists and reads. Otherwise it
 * returns a fresh default instance. WriteLocalizationSample serializes a fresh default instance to
 * that same path, so a translator starts from a file listing every element.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// The strings the user interface shows. The defaults are English; a file named FileName in the
    /// localization folder of the UI language replaces them (missing elements keep their default).
    /// -LocalizationSample writes the defaults in the same format there, as a translator's start.
    /// </summary>
    public class HVUIStrings
    {
        /// <summary>
        /// Load and WriteLocalizationSample both build their path from this name through
        /// GetFilePath, so the sample lands exactly where Load looks.
        /// </summary>
        public const string FileName = "HVUIStrings.xml";

        /// <summary>
        /// Assigned once, at type initialization. An exception escaping Load here surfaces as a
        /// TypeInitializationException on the first use of the class.
        /// </summary>
        public static HVUIStrings Me = Load();

        public string CommandAbout = "About";
        public string CommandAddTopicToFavorites = "Add topic to Favorites";
        public string CommandBack = "Back";
        public string CommandCollapseAllChildTopics = "Collapse all child topics";
        public string CommandCollapseAllTopics = "Collapse all";
        public string CommandDeleteFavoritesItem = "Delete";
        public string CommandExpandAllChildTopics = "Expand all child topics";
        public string CommandExpandAllTopics = "Expand all";
        public string CommandFindInTopic = "Find in topic";
        public string CommandForward = "Forward";
        public string CommandOpenTopicInExternalBrowser = "Open topic in external browser";
        public string CommandPrintTopic = "Print topic";
        public string CommandRenameFavoritesItem = "Rename";
        public string CommandScrollTopicToBottom = "Scroll topic to bottom";
        public string CommandScrollTopicToTop = "Scroll topic to top";
        public string CommandSelectHelpFile = "Select help file";
        public string CommandSendFeedback = "Send feedback";
        public string CommandShowTopicInContents = "Show topic in Contents";
        public string CommandTopicTextSize = "Text size";
        public string DeleteItemRequest = "Delete the selected item?";
        public string DialogTitleConfirmation = "Confirmation";
        /// <summary>
        /// XmlSerializer writes the array as one element with a child element per line. The two
        /// empty strings stay lines of the default body. The {Name} placeholders have the form
        /// HVExtendedProperties.ReplaceParams replaces.
        /// </summary>
        public string[] FeedbackMessageBody = new string[] { "Help file: {HelpTitle}", "Topic: {TopicTitle}", "", "" };
        public string FeedbackMessageSubject = "{AppName} feedback: {TopicTitle}";
        public string IndexFilterClearButton = "Clear filter";
        public string IndexFilterKeywordBeginsWith = "Keyword begins with";
        public string IndexFilterKeywordContains = "Keyword contains";
        public string IndexFilterOptionsButton = "Filter options";
        public string IndexFilterTextBox = "Type a keyword to filter the index";
        public string SearchClearButton = "Clear search";
        public string SearchComboBox = "Type words or \"phrases\" to search for";
        public string SearchNoResultsMessage = "No topics found.";
        public string SearchWindowLabelNext = "Next";
        public string SearchWindowLabelPrevious = "Previous";
        public string StatusBarTextBuildingIndex = "Building index...";
        public string TabContentsTitle = "Contents";
        public string TabFavoritesTitle = "Favorites";
        public string TabIndexTitle = "Index";
        public string TabSearchTitle = "Search";
        public string TopicInjectCopyCodeText = "Copy Code";
        public string TopicTextSizeMenuItemLarger = "Larger";
        public string TopicTextSizeMenuItemLargest = "Largest";
        public string TopicTextSizeMenuItemMedium = "Medium";
        public string TopicTextSizeMenuItemSmaller = "Smaller";
        public string TopicTextSizeMenuItemSmallest = "Smallest";

        static string GetFilePath()
        {
            return Path.Combine(CommonUtils.GetLocalizationSpecificFolder(), FileName);
        }

        /// <summary>
        /// The localized strings when their file exists and reads, else the defaults.
        /// </summary>
        public static HVUIStrings Load()
        {
            string path = GetFilePath();
            // A missing file goes straight to the defaults without any attempt to read.
            if (File.Exists(path))
            {
                // Only InvalidOperationException is caught, which is what XmlSerializer throws for
                // a malformed document. Errors from opening the file, such as denied access,
                // propagate to the caller.
                try
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        // The deserializer builds the object through the parameterless
                        // constructor, so field initializers run first and any element absent from
                        // the file keeps its English default.
                        return (HVUIStrings)new XmlSerializer(typeof(HVUIStrings)).Deserialize(fs);
                    }
                }
                catch (InvalidOperationException)
                {
                    // An unreadable file leaves the defaults in place.
                }
            }
            return new HVUIStrings();
        }

        /// <summary>
        /// Writes the default strings into the localization folder (-LocalizationSample).
        /// </summary>
        public static void WriteLocalizationSample()
        {
            string path = GetFilePath();
            // File.Create does not create folders, so the localization folder is made first. This
            // does nothing when it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Create overwrites an existing file, so a translation already at this path is
            // replaced by the defaults.
            using (FileStream fs = File.Create(path))
            {
                // A fresh instance is written rather than Me, so the sample holds the English
                // defaults even when a localized file was loaded.
                new XmlSerializer(typeof(HVUIStrings)).Serialize(fs, new HVUIStrings());
            }
        }
    }
}
