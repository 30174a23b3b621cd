/*
 * Holds the help viewer's configuration as typed properties over one shared
 * ApplicationSettingsBase instance. Each property reads, and for user settings also writes, the
 * base class's string-keyed store under a key equal to its own name, casting the stored object to
 * the property type. Application-scoped properties have only getters; their values come from the
 * application configuration file or, when absent there, from the DefaultSettingValue string
 * converted to the property type. User-scoped properties also have setters, and values assigned
 * through them live on the shared instance until it is saved.
 */
namespace EvteRio.HelpViewer.Properties
{
    /// <summary>
    /// The program's settings, in the usual generated form. Application settings are read at the
    /// start; user settings (window bounds and state, pane width, recent search queries) are written
    /// by the main form on close and saved with Save().
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Created once, when the class is first used. Synchronized wraps the new instance so that
        /// its accessors are thread-safe, and every caller shares this single object.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller gets the same instance, so a user value assigned through it by one form is
        /// seen by all other code that reads it afterwards.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// A composite format string with two numbered placeholders. Formatting it with, for
        /// example, "a" and "b" would give "EvteRio.Windows.iGridLib.a.b.mshc".
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("EvteRio.Windows.iGridLib.{0}.{1}.mshc")]
        public string HelpFileNameTemplate
        {
            get
            {
                // The base indexer loads the property values on first access and returns the
                // stored object; the cast throws if the object is not a string.
                return ((string)(this["HelpFileNameTemplate"]));
            }
        }

        /// <summary>
        /// The four menu image size defaults grow with the dpi in their names: 16 at 96 dpi times
        /// 144/96 = 1.5 gives 24, times 2 gives 32 at 192 dpi, and times 3 gives 48 at 288 dpi.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16")]
        public int MenuImageSize96dpi
        {
            get
            {
                return ((int)(this["MenuImageSize96dpi"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("24")]
        public int MenuImageSize144dpi
        {
            get
            {
                return ((int)(this["MenuImageSize144dpi"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("32")]
        public int MenuImageSize192dpi
        {
            get
            {
                return ((int)(this["MenuImageSize192dpi"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("48")]
        public int MenuImageSize288dpi
        {
            get
            {
                return ((int)(this["MenuImageSize288dpi"]));
            }
        }

        /// <summary>
        /// The toolbar sizes have the same defaults as the menu sizes, one per dpi step, but are
        /// separate settings, so either set can be changed in the configuration file without the
        /// other.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16")]
        public int ToolbarImageSize96dpi
        {
            get
            {
                return ((int)(this["ToolbarImageSize96dpi"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("24")]
        public int ToolbarImageSize144dpi
        {
            get
            {
                return ((int)(this["ToolbarImageSize144dpi"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("32")]
        public int ToolbarImageSize192dpi
        {
            get
            {
                return ((int)(this["ToolbarImageSize192dpi"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("48")]
        public int ToolbarImageSize288dpi
        {
            get
            {
                return ((int)(this["ToolbarImageSize288dpi"]));
            }
        }

        /// <summary>
        /// Boolean defaults are written as the strings "True" and "False" and are converted to bool
        /// when the setting is first read.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ContentsHideSingleRoot
        {
            get
            {
                return ((bool)(this["ContentsHideSingleRoot"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TopicAllowJSFiles
        {
            get
            {
                return ((bool)(this["TopicAllowJSFiles"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TopicInjectCopyCode
        {
            get
            {
                return ((bool)(this["TopicInjectCopyCode"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool TopicAllowMSHelpLinks
        {
            get
            {
                return ((bool)(this["TopicAllowMSHelpLinks"]));
            }
        }

        /// <summary>
        /// Kept as plain text rather than an enum, so no value is checked against a fixed list when
        /// the settings are loaded; the default is "Title".
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Title")]
        public string TopicTitleSource
        {
            get
            {
                return ((string)(this["TopicTitleSource"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TopicTitleElementId
        {
            get
            {
                return ((string)(this["TopicTitleElementId"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TopicBuiltWithSandcastle
        {
            get
            {
                return ((bool)(this["TopicBuiltWithSandcastle"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TopicHiddenClasses
        {
            get
            {
                return ((string)(this["TopicHiddenClasses"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TopicHiddenIds
        {
            get
            {
                return ((string)(this["TopicHiddenIds"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TopicFoldersToIgnore
        {
            get
            {
                return ((string)(this["TopicFoldersToIgnore"]));
            }
        }

        /// <summary>
        /// Also plain text with the default "Standard", so any value in the configuration file is
        /// accepted at load time.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Standard")]
        public string IndexView
        {
            get
            {
                return ((string)(this["IndexView"]));
            }
        }

        /// <summary>
        /// The braces are part of the stored default text "{Title}" and are returned unchanged by
        /// this getter.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{Title}")]
        public string IndexItemExtendedTemplate
        {
            get
            {
                return ((string)(this["IndexItemExtendedTemplate"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DejaVu Sans")]
        public string AppMainFontName
        {
            get
            {
                return ((string)(this["AppMainFontName"]));
            }
        }

        /// <summary>
        /// Typed as float, so the default "9" is read as 9.0 and a fractional size such as 8.25 can
        /// be configured alongside the font name above.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9")]
        public float AppMainFontSize
        {
            get
            {
                return ((float)(this["AppMainFontSize"]));
            }
        }

        /// <summary>
        /// The highlight colors are stored as color names in strings, not as Color values, so this
        /// getter does no conversion to a color.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Yellow")]
        public string SearchHighlightBackColor
        {
            get
            {
                return ((string)(this["SearchHighlightBackColor"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public string SearchHighlightForeColor
        {
            get
            {
                return ((string)(this["SearchHighlightForeColor"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SearchIgnoreClasses
        {
            get
            {
                return ((string)(this["SearchIgnoreClasses"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SearchIgnoreIds
        {
            get
            {
                return ((string)(this["SearchIgnoreIds"]));
            }
        }

        /// <summary>
        /// User-scoped defaults apply until a value is stored for the user. The Point type
        /// converter turns "0, 0" into the origin; for AppWindowSize the same text becomes a zero
        /// width and height.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point AppWindowLocation
        {
            get
            {
                return ((global::System.Drawing.Point)(this["AppWindowLocation"]));
            }
            // Assigning goes through the base indexer, which raises SettingChanging, which a
            // handler can cancel, and then PropertyChanged; the value is not written to disk by
            // this setter.
            set
            {
                this["AppWindowLocation"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size AppWindowSize
        {
            get
            {
                return ((global::System.Drawing.Size)(this["AppWindowSize"]));
            }
            set
            {
                this["AppWindowSize"] = value;
            }
        }

        /// <summary>
        /// The default "Normal" is parsed as the FormWindowState member of that name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState AppWindowState
        {
            get
            {
                return ((global::System.Windows.Forms.FormWindowState)(this["AppWindowState"]));
            }
            set
            {
                this["AppWindowState"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0 until a width has been stored for the user.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int NavigationPaneWidth
        {
            get
            {
                return ((int)(this["NavigationPaneWidth"]));
            }
            set
            {
                this["NavigationPaneWidth"] = value;
            }
        }

        /// <summary>
        /// Unlike every other setting here it has no DefaultSettingValue, so the getter can return
        /// null until a collection has been assigned or loaded from the user's configuration.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection RecentSearchQueries
        {
            get
            {
                return ((global::System.Collections.Specialized.StringCollection)(this["RecentSearchQueries"]));
            }
            // Assigning replaces the stored collection as a whole and raises the same change
            // events as the other user-scoped setters.
            set
            {
                this["RecentSearchQueries"] = value;
            }
        }
    }
}
