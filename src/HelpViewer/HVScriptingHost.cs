/*
 * Exposes the help viewer's main form to COM clients, such as script running in the form's
 * WebBrowser page, through one object holding the form reference passed to the constructor. Script
 * can build an HTML list of a topic's direct children from the contents grid, get a diagnostic
 * HTML report, read viewer settings and version data, enumerate and run viewer commands, and style
 * or copy from the loaded page. Links travel as base64 text: EncodeHref produces it and Navigate
 * decodes it back into a Uri for the form to process.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace EvteRio.HelpViewer
{
    // ========================================================================

    [ComVisible(true)]
    [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    public class HVScriptingHost
    {
        /// <summary>
        /// Every instance member that reaches the viewer state goes through this reference; the
        /// setting properties read static form members instead.
        /// </summary>
        private HVMainForm MainForm;

        // --------------------------------------------------------------------

        public HVScriptingHost(HVMainForm mainForm)
        {
            MainForm = mainForm;
        }

        // --------------------------------------------------------------------

        public string GetSubTopicList(string topicFullName)
        {
            // A negative index means no topic has that full name, and the method returns null
            // instead of HTML.
            int topicIndex = MainForm.FindTopicByFullName(topicFullName);
            if (topicIndex < 0)
            {
                return null;
            }
            // The grid stores the tree as flat rows, with descendants following their parent at
            // deeper levels. The scan collects only rows exactly one level deeper and stops at the
            // next row on the topic's own level. Example: topic at row 5, level 1; rows 6 (level
            // 2) and 8 (level 2) are added, row 7 (level 3) is skipped, and row 9 (level 1) ends
            // the loop.
            int topicLevel = MainForm.ContentsGrid.GetRowLevel(topicIndex);
            HVList<IHVTopic> items = new HVList<IHVTopic>();
            for (int i = topicIndex + 1; i < MainForm.ContentsGrid.RowCount; i++)
            {
                int level = MainForm.ContentsGrid.GetRowLevel(i);
                if (level == topicLevel)
                {
                    break;
                }
                else if (level == topicLevel + 1)
                {
                    items.Add(MainForm.GetRowTopic(MainForm.ContentsGrid, i));
                }
            }
            // A topic without direct children yields null rather than an empty div.
            if (items.Count == 0)
            {
                return null;
            }
            StringBuilder s = new StringBuilder();
            s.Append("<div>");
            var topic = MainForm.GetRowTopic(MainForm.ContentsGrid, topicIndex);
            // Titles are HTML-encoded and link targets attribute-encoded, so markup characters in
            // topic data appear as text instead of changing the generated HTML.
            s.Append("<h1>" + HttpUtility.HtmlEncode(topic.Title) + "</h1>");
            foreach (IHVTopic subTopic in items)
            {
                string tName = CommonUtils.AddHVArchiveProtocolPrefix(subTopic.FullName);
                s.Append("<p><a href=\"" + HttpUtility.HtmlAttributeEncode(tName) + "\">" + HttpUtility.HtmlEncode(subTopic.Title) + "</a></p>");
            }
            s.Append("</div>");
            return s.ToString();
        }

        // --------------------------------------------------------------------

        public string GetTestInfo()
        {
            // The result starts as null, and appending to null in C# gives just the appended text,
            // so the first separator yields "<br/>".
            string result = null;

            Action<string, string> outp = delegate (string name, string value) {
                result += name + ": " + value + "<br/>";
            };

            Action outSeparator = delegate ()
            {
                result += "<br/>";
            };

            outSeparator();

            outp("Current UI Language", CommonUtils.CurrentUILanguage);
            outp("App UI Language", CommonUtils.GetAppUILanguage());

            outSeparator();

            outp("App Folder", CommonUtils.GetAppFolder());
            outp("Lib Folder", MainForm.HelpLibraryPath);
            outp("Temp Folder", CommonUtils.MyTempFolder);

            outSeparator();

            // A null or empty version list is reported as "Not Found"; otherwise each version gets
            // its own help-folder and executable-path lines.
            string[] igridVersions = CommonUtils.GetIgridInstalledVersionsFromRegistry();
            outp("iGrid Registry Key WOW6432Node", "HKEY_LOCAL_MACHINE\\" + CommonUtils.RegKeyIgridWow6432Node);
            if (igridVersions == null || igridVersions.Length == 0)
            {
                outp("iGrid Installed Versions From Registry", "Not Found");
            }
            else
            {
                outp("iGrid Installed Versions From Registry", CommonUtils.EncodeToCommaText(igridVersions));
                outp("iGrid Latest Version", CommonUtils.GetIgridLatestVersion(igridVersions));

                foreach (string ver in igridVersions) {
                    outp("iGrid Help Folder From Registry " + ver, CommonUtils.GetIgridHelpFolderFromRegistry(ver));
                    outp("HelpViewer.exe Path From iGrid Version " + ver, CommonUtils.GetHelpViewerExePathFromIgridVersion(ver));
                }
            }

            outSeparator();

            return result;
        }

        // --------------------------------------------------------------------

        public bool TopicAllowJSFiles
        {
            get
            {
                return HVMainForm.CfgTopicAllowJSFiles;
            }
        }

        public bool TopicInjectCopyCode
        {
            get
            {
                return HVMainForm.CfgTopicInjectCopyCode;
            }
        }

        public bool TopicAllowMSHelpLinks
        {
            get
            {
                return HVMainForm.CfgTopicAllowMSHelpLinks;
            }
        }

        public string EncodeHref(string s)
        {
            return CommonUtils.Base64Encode(s);
        }

        /// <summary>
        /// This reverses EncodeHref; the decoded text must be an absolute URI, or the Uri
        /// constructor throws before ProcessUrl runs.
        /// </summary>
        public void Navigate(string url)
        {
            url = CommonUtils.Base64Decode(url);
            MainForm.ProcessUrl(new Uri(url));
        }

        public void InitWebPage()
        {
            var body = MainForm.WebBrowser.Document.Body;
            string fontName = MainForm.CfgAppMainFontName;
            // For example, a configured size of 10 becomes "10pt" in the inline style.
            string fontSize = MainForm.CfgAppMainFontSize.ToString() + "pt";
            body.Style = "font-family: " + fontName + ";" + "font-size: " + fontSize;
        }

        /// <summary>
        /// The argument is a page element reached through dynamic dispatch. The method climbs three
        /// parents, then checks every tr in the document and copies the text of each row whose
        /// parent is that ancestor. When several rows match, each copy replaces the previous one,
        /// so the clipboard ends with the last row.
        /// </summary>
        public void CopyCode(dynamic a)
        {
            dynamic parent = a.parentNode.parentNode.parentNode;
            dynamic rows = a.ownerDocument.getElementsByTagName("tr");
            int i = 0;
            while (i < rows.length)
            {
                if (parent == rows[i].parentNode)
                {
                    Clipboard.SetText(rows[i].innerText);
                }
                i++;
            }
        }

        public void Log(string s)
        {
            CommonUtils.LogString(s);
        }

        public bool IsTest
        {
            get
            {
                return CommonUtils.CmdLineTest;
            }
        }

        /// <summary>
        /// Script can loop from zero up to GetHVCommandCount to list command names, then pass a
        /// name to ExecHVCommand.
        /// </summary>
        public string GetHVCommandName(int index)
        {
            return HVCommands.Commands.GetCommandName(index);
        }

        public void ExecHVCommand(string name)
        {
            HVCommands.Commands.ExecCommand(name);
        }

        public int GetHVCommandCount
        {
            get
            {
                return HVCommands.Commands.Count;
            }
        }

        public string AppVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public string AppCopyright
        {
            get
            {
                string result = null;
                var arr = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
                if (arr.Length > 0)
                {
                    result = ((AssemblyCopyrightAttribute)arr[0]).Copyright;
                }
                return result;
            }
        }

        public string AppLicense
        {
            get
            {
                return "FREE VERSION - FOR PERSONAL USE ONLY";
            }
        }

        // --------------------------------------------------------------------
    }

    // ========================================================================
}
