using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.InteropServices;      // DllImport
using System.Web;                          // HttpUtility.ParseQueryString(...)
using System.Collections.Specialized;      // NameValueCollection
using System.Resources;
using Microsoft.Win32;

namespace EvteRio.HelpViewer
{
    public static class CommonUtils
    {
        // ========================= Global Data =========================

        public const string DefaultUILanguage = "en";
        /// <summary>
        /// Holds either a language code, used as the Localization subfolder name, or "auto", which
        /// GetAppUILanguage replaces with the thread's UI culture. It starts as "en".
        /// </summary>
        public static string CfgUILanguage = DefaultUILanguage;

        /// <summary>
        /// GetHelpViewerExePathFromIgridVersion looks for a file of this name inside a help folder
        /// read from the registry, and returns null when the folder has none.
        /// </summary>
        public static string HelpViewerExeName = "EvteRio.HelpViewer.exe";
        /// <summary>
        /// GetMyResourceStream prepends this to a dotted relative path to form an embedded manifest
        /// resource name.
        /// </summary>
        public static string ResNamePrefix = "EvteRio.HelpViewer.";
        /// <summary>
        /// Null until CreateTempFolder sets it to a unique folder under the system temp path. The
        /// value ends in a separator, so file names can be appended by plain concatenation.
        /// </summary>
        public static string MyTempFolder = null;
        /// <summary>
        /// Points to a log file beside the executing assembly with the extension changed, so
        /// "C:\App\Viewer.exe" gives "C:\App\Viewer.log". Every log helper appends to this file.
        /// </summary>
        public static string MyLogFilePath = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, ".log");
        public const string LocalizationSubfolder = "Localization";

        //-----------------------------------------------------------------------
        // Command line parameters
        //-----------------------------------------------------------------------

        public static bool CmdLineLocalizationSample = false;
        public static bool CmdLineTest = false;
        /// <summary>
        /// Turns on LogString, LogStrings, LogVar and the section markers. ReadHCAFromFile also
        /// checks it before writing a pretty-printed copy of the file to the log.
        /// </summary>
        public static bool CmdLineLog = false;
        public static bool CmdLineWatchNoDel = false;
        public static string CmdLineWatchFolder = null;
        public static string CmdLineExecCommands = null;
        public static string CmdLineHelpFileName = null;
        public static string CmdLineLibFolder = null;

        public const string cmdStrWatchNoValue = "-WatchFolder";
        /// <summary>
        /// The value that follows this prefix is a quoted folder path.
        /// ProcessIgridHelpContextAttributes builds the argument for any viewer it starts from this
        /// prefix.
        /// </summary>
        public const string cmdStrWatchWithValue = "-WatchFolder=";
        public const string cmdStrWatchNoDel = "-WatchNoDel";
        public const string cmdStrLog = "-Log";
        public const string cmdStrExecCmd = "-ExecCmd=";
        public const string cmdStrLocalizationSample = "-LocalizationSample";
        public const string cmdStrLibFolder = "-LibFolder=";

        //-----------------------------------------------------------------------
        // When we start the Help Viewer with Help Context Attributes this variable stores
        // the process reference to this new instance of Help Viewer. It is subsequently used 
        // to check if we already have an instance of Help Viewer running - and can pass the 
        // data to the exisiting Help Viewer instead.
        //-----------------------------------------------------------------------

        public static Process HelpViewerProcess = null;

        //-----------------------------------------------------------------------
        // In the toolbar we have 3 buttons with clickable dropdown arrows: Back, Forward and Help File.
        // There we might want to show the dropdown arrow (with button background style) even if the dropdown
        // menu is empty. 
        //-----------------------------------------------------------------------
        public static bool ShowToolButtonDropDownArrow = false;


        // ========================= Destructor =========================

        // NOTE: The Destructor is the only way to get code executed when Visual Studio stops the
        // debugger. This is needed to have a chance to delete the temp folder.

        public sealed class Destructor
        {
            /// <summary>
            /// Runs when the runtime finalizes the single Finalise instance. DeleteTempFolder
            /// catches its own errors, so no exception escapes the finalizer.
            /// </summary>
            ~Destructor()
            {
                DeleteTempFolder();
            }
        }
        /// <summary>
        /// Kept in a static readonly field so the instance stays reachable while the class is
        /// loaded and is not finalized early.
        /// </summary>
        public static readonly Destructor Finalise = new Destructor();


        // ========================= Basic Functions =========================

        // Get the two letter language code based on the current user interface (UI) culture settings of the current thread.
        public static string CurrentUILanguage
        {
            get
            {
                // With a UI culture of de-DE this yields "de". ToLower normalizes the case of the
                // two-letter name.
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
            }
        }


        // ========================= Utility Functions =========================

        public static string GetLocalizationRootFolder()
        {
            // Appends "Localization" to the app folder. GetAppFolder already ends with a
            // separator, which Path.Combine accepts.
            return Path.Combine(GetAppFolder(), LocalizationSubfolder);
        }

        public static string GetLocalizationSpecificFolder()
        {
            // An app folder "C:\App\" with language "de" gives "C:\App\Localization\de".
            // GetMyResourceStream looks for localized files here by bare file name.
            return Path.Combine(GetLocalizationRootFolder(), GetAppUILanguage());
        }

        public static string GetAppUILanguage()
        {
            // Only the exact lowercase text "auto" selects the thread culture. Any other value is
            // used unchanged as the folder name.
            if (CfgUILanguage == "auto")
            {
                return CurrentUILanguage;
            }
            else
            {
                return CfgUILanguage;
            }
        }

        //-----------------------------------------------------------------------
        // String <=> Stream
        //-----------------------------------------------------------------------

        /// <summary>
        /// Convert a string to a memory stream. The stream should be closed by the caller.
        /// </summary>
        /// <param name="s">string to convert to stream</param>
        /// <returns>Memory stream, contains the specified string, null if there are errors.</returns>
        public static Stream StringToStream(string s)
        {
            // Null in gives null out, so callers can pass optional text straight through.
            if (s == null)
            {
                return null;
            }

            // Produces UTF-8 without a byte order mark, because GetBytes emits no preamble.
            byte[] b = Encoding.UTF8.GetBytes(s);
            MemoryStream stream = new MemoryStream();
            stream.Write(b, 0, b.Length);
            // Rewound so the caller reads from the first byte. The stream is not disposed here and
            // belongs to the caller.
            stream.Position = 0;              
            return stream;
        }

        /// <summary>
        /// Load a text file (for example a HTML file) into a string.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string StringFromFile(string filename)
        {
            // File.OpenRead throws when the file is missing or cannot be opened. The using block
            // releases the handle in every case.
            using (FileStream fs = File.OpenRead(filename))
            {
                return StringFromStream(fs);
            }
        }

        /// <summary>
        /// Convert a stream to string (from the current position, to the end of the stream).
        /// </summary>
        /// <param name="stream">Stream with text</param>
        /// <returns></returns>
        public static string StringFromStream(Stream stream)
        {
            // Disposing the StreamReader also disposes the stream passed in, so callers cannot
            // reuse that stream afterwards. The reader detects a byte order mark and otherwise
            // decodes as UTF-8.
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        //-----------------------------------------------------------------------
        // Save stream contents to the application folder (or temp folder).
        //-----------------------------------------------------------------------

        /// <summary>
        /// Saves one file to the application folder.
        /// </summary>
        /// <param name="stream">Stream to save.</param>
        /// <param name="filename">Name of the file to be saved. It can be relative or absolute path.</param>
        /// <returns>It returns the filename used (expanded to full path with optional app folder subpath).</returns>
        public static string SaveStreamToAppFolder(Stream stream, string filename)
        {
            // A relative name lands under GetAppFolder, so "Docs\a.html" becomes "<app
            // folder>\Docs\a.html". The subfolder must already exist, because File.Create does not
            // create directories.
            if (!Path.IsPathRooted(filename))
            {
                filename = Path.Combine(GetAppFolder(), filename);
            }

            // File.Create overwrites an existing file of that name. Copying starts at the source
            // stream's current position, and the source stays open.
            using (var fileStream = File.Create(filename))
            {
                stream.CopyTo(fileStream);
                fileStream.Close();
            }
            return filename;
        }

        public static string SaveStreamToTempFolder(Stream stream, string filename)
        {
            // Requires CreateTempFolder to have run first: while MyTempFolder is null,
            // Path.Combine throws ArgumentNullException for a relative name. A rooted name
            // bypasses the temp folder.
            if (!Path.IsPathRooted(filename))
            {
                filename = Path.Combine(MyTempFolder, filename);
            }

            using (var fileStream = File.Create(filename))
            {
                stream.CopyTo(fileStream);
                fileStream.Close();
            }
            return filename;
        }

        //-----------------------------------------------------------------------
        // Get URL parts from URL.
        //-----------------------------------------------------------------------

        public static bool SameUriWithoutNumberSignPart(Uri uri1, Uri uri2)
        {
            // Both sides are compared as strings after the fragment is cut, so ".../a.html#intro"
            // and ".../a.html#end" match.
            string s1 = GetUriWithoutNumberSignPart(uri1);
            string s2 = GetUriWithoutNumberSignPart(uri2);
            // Because of the s1 null check, two null URIs compare unequal.
            if (s1 != null && s2 == s1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the whole URL without the number sign (#) suffix part.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetUriWithoutNumberSignPart(Uri url)
        {
            if (url == null)
            {
                return null;
            }
            string s = url.ToString();
            string[] a = s.Split('#');
            if (a.Length == 2)
            {
                return a[0];
            }
            return s;
        }

        //-----------------------------------------------------------------------
        // Convert to/from URL special chars.
        //-----------------------------------------------------------------------

        public static string ConvertFromUrlSpecialChars(string s)
        {
            // Undoes only the %20 escape; every other percent escape passes through unchanged.
            s = s.Replace("%20", " ");
            return s;
        }

        /// <summary>
        /// Mirrors ConvertFromUrlSpecialChars by escaping only spaces.
        /// </summary>
        public static string ConvertToUrlSpecialChars(string s)
        {
            s = s.Replace(" ", "%20");
            return s;
        }

        /// <summary>
        /// Used to resolve relative URL paths for pictures in HTML context.
        /// </summary>
        /// <param name="pwzBaseUrl">Base URL, must be an absolute path.</param>
        /// <param name="pwzRelativeUrl">Relative URL path, can also be an absolute path.</param>
        /// <returns></returns>
        public static string CombineUrl(string pwzBaseUrl, string pwzRelativeUrl)
        {
            // For both urls convert backslash to slash.
            pwzBaseUrl = pwzBaseUrl.Replace('\\', '/').Trim();
            // Both inputs are converted to forward slashes and trimmed, so the checks below see a
            // URL-style path.
            pwzRelativeUrl = pwzRelativeUrl.Replace('\\', '/').Trim();

            string pwzUrl = pwzRelativeUrl;
            // A relative value that carries a scheme separator is already complete and is returned
            // as it stands, without using the base.
            if (pwzUrl.Contains("://"))         // absolute path: has protocol part
            {
                return pwzUrl;
            }

            if (pwzUrl.IndexOf('#') == 0)       // starts with a number sign
            {
                pwzUrl = pwzBaseUrl.Trim('/') + pwzRelativeUrl;
                return pwzUrl;
            }

            // Split out the protocol part, ex "rsrc:///Docs/Help File for Tests/Docs2.html"
            int i = pwzBaseUrl.IndexOf(':');
            // A base without ':' has no scheme, so no absolute URI can be built and the method
            // returns null.
            if (i < 0)
            {
                return null;
            }
            string protocol = pwzBaseUrl.Substring(0, i);
            string separator = pwzBaseUrl.Substring(i + 1).StartsWith("///") ? ":///" : "://";
            pwzBaseUrl = pwzBaseUrl.Substring(i + 1).Trim('/');

            // Remove the last file part of the URL - hopefully you never have directory in the 
            // URL with a period char in it for extension, Example:
            // "rsrc:///Docs/Help File for Tests/Docs2.1.2.13.html"
            pwzBaseUrl = Path.GetDirectoryName(pwzBaseUrl);

            // Combine two path parts.
            pwzBaseUrl = pwzBaseUrl.Replace('\\', '/');
            pwzBaseUrl = protocol + separator + pwzBaseUrl + (pwzBaseUrl.Length > 0 ? "/" : "");
            // System.Uri resolves the relative part against that base, including "." and ".."
            // segments.
            pwzUrl = GetFullUriPath(pwzUrl, pwzBaseUrl);

            return pwzUrl;
        }

        /// <summary>
        /// Throws UriFormatException when basePath is not an absolute URI.
        /// </summary>
        public static string GetFullUriPath(string path, string basePath)
        {
            return new Uri(new Uri(basePath), path).ToString();
        }

        //-----------------------------------------------------------------------
        // XmlNode and XmlAttribute helpers
        //-----------------------------------------------------------------------

        public static string GetXmlNodeAttrValue(XmlNode node, string name)
        {
            // Returns null when the node has no attribute collection, as with text nodes, or lacks
            // the named attribute.
            return node.Attributes?.GetNamedItem(name)?.Value;
        }

        public static bool RemoveXmlNodeAttr(XmlNode node, string name)
        {
            XmlNode attr = node.Attributes?.GetNamedItem(name);
            if (attr == null)
            {
                return false;
            }

            // Reached only when the attribute exists, so true means something was actually
            // removed.
            node.Attributes.Remove((XmlAttribute) attr);
            return true;
        }

        //-----------------------------------------------------------------------
        // XmlDocument to xml text.
        //-----------------------------------------------------------------------

        public static void SaveXmlDocument(XmlDocument xDoc, Stream stream, XmlWriterSettings settings)
        {
            // The XML is first rendered to text so it can be written as UTF-8 bytes, without a
            // byte order mark, at the stream's current position. The stream is left open.
            StringBuilder strBuilder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(strBuilder, settings))
            {
                xDoc.Save(writer);
            }
            string xs = strBuilder.ToString();
            byte[] b = Encoding.UTF8.GetBytes(xs);
            stream.Write(b, 0, b.Length);
        }

        // Used when debugging the help file opening process.
        public static void SaveXmlDocumentPretty(XmlDocument xDoc, Stream stream)
        {
            // Uses indenting, one attribute per line and no declaration, which gives readable
            // dumps rather than input meant to be read back.
            var settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;
            settings.NewLineOnAttributes = true;
            SaveXmlDocument(xDoc, stream, settings);
       }

        /// <summary>
        /// Works like the overload that takes settings, but uses the XmlWriter defaults.
        /// </summary>
        public static void SaveXmlDocument(XmlDocument xDoc, Stream stream)
        {
            StringBuilder strBuilder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(strBuilder))
            {
                xDoc.Save(writer);
            }
            string xs = strBuilder.ToString();
            byte[] b = Encoding.UTF8.GetBytes(xs);
            stream.Write(b, 0, b.Length);
        }


        //-----------------------------------------------------------------------
        // XML string pretty print
        //-----------------------------------------------------------------------

        public static string PrettyXml(string xml)
        {
            StringBuilder strBuilder = new StringBuilder();
            // XElement.Parse drops any XML declaration and throws XmlException on malformed input.
            // ReadHCAFromFile and HCAToFilePretty pass that exception on.
            XElement element = XElement.Parse(xml);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(strBuilder, settings))
            {
                element.Save(writer);
            }

            return strBuilder.ToString();
        }


        //-----------------------------------------------------------------------
        // XmlDocument Load from stream.
        //-----------------------------------------------------------------------

        public static void XmlDocumentLoad(XmlDocument doc, Stream stream)
        {
            // Reading through a StreamReader lets a byte order mark in the data pick the encoding.
            // Disposing the reader also closes the caller's stream.
            using (var reader = new StreamReader(stream))
            {
                doc.Load(reader);
            }
        }

        //-----------------------------------------------------------------------
        // Read/write to Registry.
        //-----------------------------------------------------------------------

        public static bool WriteRegistryValue(string keyPath, string valueName, object value, 
            RegistryValueKind valueKind, RegistryHive hive = RegistryHive.LocalMachine)
        {
            // On a 64-bit system the 64-bit view is opened explicitly, so a 32-bit process sees
            // the same keys a 64-bit one would. Paths that contain WOW6432Node are then addressed
            // literally.
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            RegistryKey rk1 = RegistryKey.OpenBaseKey(hive, view);
            if (rk1 == null)
            {
                return false;
            }
            // CreateSubKey opens the key if it exists and otherwise creates the missing path, with
            // write access. The base key is closed on this failure path as well.
            RegistryKey rk2 = rk1.CreateSubKey(keyPath, true);
            if (rk2 == null)
            {
                rk1.Close();
                return false;
            }

            // SetValue replaces any existing value of the same name.
            rk2.SetValue(valueName, value, valueKind);
            rk2.Close();
            rk1.Close();
            return true;
        }

        public static string[] GetRegistrySubKeyNames(string keyPath, RegistryHive hive = RegistryHive.LocalMachine)
        {
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            RegistryKey rk1 = RegistryKey.OpenBaseKey(hive, view);
            if (rk1 == null)
            {
                return null;
            }
            // OpenSubKey opens the key read-only and yields null for a missing path, so the method
            // returns null rather than an empty array.
            RegistryKey rk2 = rk1.OpenSubKey(keyPath);
            if (rk2 == null)
            {
                rk1.Close();
                return null;
            }

            string[] names = rk2.GetSubKeyNames();
            rk2.Close();
            rk1.Close();
            return names;
        }

        public static string ReadRegistryString(string keyPath, string valueName, RegistryHive hive = RegistryHive.LocalMachine)
        {
            // The cast throws InvalidCastException when the value exists but is not a string, such
            // as a DWORD. A missing key or value gives null.
            return (string) ReadRegistryValue(keyPath, valueName, hive);
        }

        public static object ReadRegistryValue(string keyPath, string valueName, RegistryHive hive = RegistryHive.LocalMachine)
        {
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            RegistryKey rk1 = RegistryKey.OpenBaseKey(hive, view);
            if (rk1 == null)
            {
                return null;
            }
            RegistryKey rk2 = rk1.OpenSubKey(keyPath);
            if (rk2 == null)
            {
                rk1.Close();
                return null;
            }

            // GetValue returns null when the value name is absent.
            object o = rk2.GetValue(valueName);

            rk2.Close();
            rk1.Close();
            return o;
        }


        //-----------------------------------------------------------------------
        // Temp file folder.
        //-----------------------------------------------------------------------

        public static void CreateTempFolder()
        {
            // Repeated calls do nothing, so the folder chosen by the first call holds for the
            // whole run.
            if (MyTempFolder != null)
            {
                return;
            }

            MyTempFolder = Path.GetTempPath();

            Guid guid = Guid.NewGuid();
            // Path.GetTempPath already ends in a separator, so the result looks like
            // "<temp>\HV-<guid>\". The guid keeps simultaneous viewers from sharing a folder.
            MyTempFolder = PathAddBackslash(MyTempFolder + "HV-" + guid.ToString());
            LogString("Create temp folder: " + MyTempFolder);
            Directory.CreateDirectory(MyTempFolder);
        }

        /// <summary>
        /// Delete help file contents temp folder.
        /// </summary>
        public static void DeleteTempFolder()
        {
            // Every failure, such as a file still open in another process, is swallowed, because
            // this method also runs from the finalizer.
            try
            {
                if (MyTempFolder != null)
                {
                    // The recursive flag removes every file and subfolder along with the folder
                    // itself.
                    Directory.Delete(MyTempFolder, true);
                }
            }
            catch
            { }
        }

        //-----------------------------------------------------------------------
        // Help Context Attributes
        //-----------------------------------------------------------------------

        internal static string RegKeyIgrid = @"SOFTWARE\pelvoRia\iGrid.NET\";
        /// <summary>
        /// Both the read path and the write path try this key before RegKeyIgrid. Installed
        /// versions are the subkey names under these keys.
        /// </summary>
        internal static string RegKeyIgridWow6432Node = @"SOFTWARE\WOW6432Node\pelvoRia\iGrid.NET\";

        /// <summary>
        /// This Win32 call lets the given process take the foreground, so its window can come to
        /// the front once it receives a request.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "AllowSetForegroundWindow")]
        private static extern bool AllowSetForegroundWindow(int dwProcessId);

        /// <summary>
        /// Processes the help context attribute data. The iGrid version from attributes is checked against the 
        /// Help Viewer exe in the registry to find the correct help viewer for the currently used 
        /// iGrid assembly (only one necessary).
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public static bool ProcessIgridHelpContextAttributes(Dictionary<string, List<string>> attributes)
        {
            // Returns false when no keyword value starts with the namespace prefix, and nothing is
            // written or started in that case.
            if (!IsIgridHelpContextAttributes(attributes))
            {
                return false;
            }

            // Keeps only versions whose registered help folder contains HelpViewerExeName, so
            // every candidate here points at an existing executable.
            string[] gridVersions = GetIgridInstalledVersionsFromRegistry();
            if (gridVersions == null || gridVersions.Length == 0)
            {
                return false;
            }

            // SelectIgridVersion prefers the version named in the attributes and otherwise picks
            // the newest installed one. The resulting path is checked for existence again.
            string exePath = GetHelpViewerExePathFromIgridVersion(SelectIgridVersion(gridVersions, attributes));
            if (exePath == null)
            {
                return false;
            }

            // Write attributes data into temp file and copy to the HelpViewer folder.

            CreateTempFolder();
            // A fresh guid names each request, so consecutive requests never overwrite one
            // another.
            string baseFilename = Guid.NewGuid().ToString();
            string tempPath = MyTempFolder + baseFilename + ".hvcmdtmp";
            string destPath = MyTempFolder + baseFilename + ".hvcmd";
            // The file is written under a .hvcmdtmp name and renamed afterwards, so a file
            // carrying the .hvcmd name is always complete. The rename stays inside the temp
            // folder.
            HCAToFile(attributes, tempPath);
            File.Move(tempPath, destPath);

            // Start the HelpViewer with other folder watch

            if (HelpViewerProcess == null || HelpViewerProcess.HasExited || HelpViewerProcess.StartInfo.FileName != exePath)
            {
                // A new process starts when none was started before, the last one has exited, or
                // the last one came from a different executable. Otherwise the running process is
                // reused and only the new file is written.
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.UseShellExecute = false;
                // The trailing separator is trimmed because a backslash right before the closing
                // quote would escape that quote in Windows command-line parsing. The argument
                // looks like -WatchFolder="<temp>\HV-<guid>".
                psi.Arguments = cmdStrWatchWithValue + "\"" + MyTempFolder.TrimEnd(Path.DirectorySeparatorChar) + "\"";
                psi.FileName = exePath;
                // With UseShellExecute false, FileName is launched directly as an executable, and
                // StartInfo.FileName keeps exePath for the comparison above on the next request.
                HelpViewerProcess = Process.Start(psi);
            }

            // Put the target window on top.
            AllowSetForegroundWindow(HelpViewerProcess.Id);

            // By this point the viewer's process id has gone to AllowSetForegroundWindow, so that
            // process may raise its window.
            return true;
        }

        /// <summary>
        /// Keys are lowercased through LowerKeysInHCA first, so "Keyword" and "keyword" both match.
        /// Values keep their case and must start with the prefix exactly.
        /// </summary>
        public static bool IsIgridHelpContextAttributes(Dictionary<string, List<string>> attributes)
        {
            Dictionary<string, List<string>> lowerKeyAttributes = LowerKeysInHCA(attributes);

            // Returns false for a missing key and true as soon as one value starts with the
            // prefix.
            bool findKeywords(string keyValue, string prefix)
            {
                if (!lowerKeyAttributes.ContainsKey(keyValue))
                {
                    return false;
                }

                foreach (string v in lowerKeyAttributes[keyValue])
                {
                    if (v.StartsWith(prefix))
                    {
                        return true;
                    }
                }
                return false;
            }

            if (findKeywords("keyword", cIgridNamespacePrefix))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compared case-sensitively against keyword and assemblyreferences values.
        /// </summary>
        const string cIgridNamespacePrefix = "EvteRio.Windows.iGridLib.";

        public static string SelectIgridVersion(string[] gridVersions, Dictionary<string, List<string>> attributes)
        {
            // When only one version is installed, the attributes are not inspected at all.
            if (gridVersions.Length == 1)
            {
                return gridVersions[0];
            }

            // Null when the attributes carry no matching assembly reference, in which case the
            // newest installed version is used.
            string gridVersionStr = GetUsedIgridVersionFromHCA(attributes);

            string findGridVersion()
            {
                // The Version constructor throws for text that is not two to four numeric parts,
                // both for the requested version and for each installed subkey name.
                Version gridVersion = new Version(gridVersionStr);
                for (int i = 0; i < gridVersions.Length; i++)
                {
                    Version v = new Version(gridVersions[i]);
                    if (gridVersion.CompareTo(v) == 0)
                    {
                        // Returns the installed subkey text because the registry subkey is looked up by
                        // name. For example "10.0.0" and "10.0" compare equal as Version objects,
                        // but only one of them is the real key.
                        return gridVersions[i];      // must return string, not Version.ToString
                    }
                }
                return null;
            }

            // The fallback order is the requested version if it is installed, otherwise the latest
            // installed one.
            if (gridVersionStr == null)
            {
                return GetIgridLatestVersion(gridVersions);
            }
            string s = findGridVersion();
            if (s != null)
            {
                return s;
            }

            return GetIgridLatestVersion(gridVersions);
        }

        public static string GetIgridLatestVersion(string[] gridVersions)
        {
            // Null or empty input gives string.Empty rather than null.
            if (gridVersions == null || gridVersions.Length == 0)
            {
                return string.Empty;
            }

            int latestIndex = 0;
            Version latestVersion = new Version(gridVersions[0]);
            // Given "9.5", "10.0" and "10.0.1": "10.0" beats "9.5" numerically rather than as
            // text, and "10.0.1" beats "10.0" because a missing build number ranks lower, so index
            // 2 wins. On a tie only a strictly greater version replaces the current one, so the
            // earlier index is kept.
            for (int i = 1; i < gridVersions.Length; i++)
            {
                Version v = new Version(gridVersions[i]);
                if (latestVersion.CompareTo(v) < 0)
                {
                    latestVersion = v;
                    latestIndex = i;
                }
            }
            // The installed subkey text is returned, not Version.ToString, which would turn a
            // subkey like "10.00" into "10.0" that the help folder lookup cannot find.
            return gridVersions[latestIndex];
        }

        public static string GetHelpViewerExePathFromIgridVersion(string gridVersion)
        {
            // Null when neither registry key has a Help value for this version.
            string helpFolder = GetIgridHelpFolderFromRegistry(gridVersion);
            if (helpFolder == null)
            {
                return null;
            }

            string pathName = Path.Combine(helpFolder, HelpViewerExeName);
            // A folder that exists without the executable counts the same as a missing folder.
            if (!File.Exists(pathName))
            {
                return null;
            }
            return pathName;
        }

        //-----------------------------------------------------------------------
        // Analyze the help context attributes
        //-----------------------------------------------------------------------

        public static List<string> GetHCAIgridKeywords(Dictionary<string, List<string>> attributes)
        {
            // Returns only keyword values that begin with the namespace prefix, with duplicates
            // removed.
            List<string> list = GetHCAValues(attributes, "keyword", cIgridNamespacePrefix);
            if (list == null)
            {
                return null;
            }

            return list.Distinct().ToList();
        }

        /// <summary>
        /// Works like GetHCAIgridKeywords, but reads the assemblyreferences key.
        /// </summary>
        public static List<string> GetHCAIgridAssemblyReferences(Dictionary<string, List<string>> attributes)
        {
            List<string> list = GetHCAValues(attributes, "assemblyreferences", cIgridNamespacePrefix);
            if (list == null)
            {
                return null;
            }

            return list.Distinct().ToList();
        }

        public static string GetUsedIgridVersionFromHCA(Dictionary<string, List<string>> attributes)
        {
            // The first distinct matching reference decides. The list is never empty here, because
            // GetHCAValues returns null rather than an empty list.
            List<string> list = GetHCAIgridAssemblyReferences(attributes);
            if (list == null)
            {
                return null;
            }
            LogString("Get used iGrid version from Help Context Attributes: " + list[0]);
            string[] ss = list[0].Split('=');
            if (ss.Length < 2)
            {
                return null;
            }
            return ss[1].Trim();
        }

        public static string[] GetIgridInstalledVersionsFromRegistry()
        {
            // Drops subkeys without a usable viewer, so the result can be empty even when the key
            // exists.
            string[] check(string[] versions)
            {
                List<string> goodVersions = new List<string>();
                foreach (string s in versions)
                {
                    if (GetHelpViewerExePathFromIgridVersion(s) != null)
                    {
                        goodVersions.Add(s);
                    }
                }
                return goodVersions.ToArray();
            }

            // When the WOW6432Node key opens, its filtered list is returned even if empty and
            // RegKeyIgrid is not consulted. The plain key is read only when that key is missing.
            string[] names = GetRegistrySubKeyNames(RegKeyIgridWow6432Node);
            if (names != null)
                return check(names);

            names = GetRegistrySubKeyNames(RegKeyIgrid);
            if (names == null)
            {
                return null;
            }
            return check(names);
        }

        /// <summary>
        /// With no path given, the app folder is used, which registers this viewer's own folder.
        /// gridVersion is appended to the key path, as in RegKeyIgrid + "10.0".
        /// </summary>
        public static void SetIgridHelpFolderInRegistry(string path = null, string gridVersion = "10.0")
        {
            bool writeReg(string keyPath)
            {
                return WriteRegistryValue(keyPath + gridVersion, "Help", path, RegistryValueKind.String, RegistryHive.LocalMachine);
            }

            if (path == null)
            {
                path = GetAppFolder();
            }

            // WriteRegistryValue returns false only when a key cannot be opened or created, and
            // then the plain key is tried. Exceptions from the registry calls propagate to the
            // caller.
            if (writeReg(RegKeyIgridWow6432Node))
            {
                return;
            }
            writeReg(RegKeyIgrid);
        }

        public static string GetIgridHelpFolderFromRegistry(string gridVersion = "10.0")
        {
            // Reading mirrors writing: the WOW6432Node key comes first, and the plain key is read
            // when no string is found there.
            string s = ReadRegistryString(RegKeyIgridWow6432Node + gridVersion, "Help");
            if (s != null)
            {
                return s;
            }
            s = ReadRegistryString(RegKeyIgrid + gridVersion, "Help");
            return s;
        }

        public static void RemoveSpecialVisualStudioKeywordsInHCA(List<string> keywords)
        {
            // Each Remove does nothing when the entry is absent.
            keywords.Remove("Designer_System.Windows.Forms.Design.FormDocumentDesigner");
            keywords.Remove("VS.Ambient");
            keywords.Remove("VisualSelection");
        }

        public static List<string> GetHCAAnyKeywords(Dictionary<string, List<string>> attributes)
        {
            // A null prefix accepts every value, so this returns all keywords with duplicates
            // removed.
            List<string> list = GetHCAValues(attributes, "keyword", null);
            if (list == null)
            {
                return null;
            }

            return list.Distinct().ToList();
        }

        /// <summary>
        /// Get all the values of the keyword in the HelpContextAttributes data.
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="key">Ex: keyword</param>
        /// <param name="prefix">Ex: "EvteRio.Windows.iGridLib." (iGrid values)</param>
        /// <returns></returns>
        public static List<string> GetHCAValues(Dictionary<string, List<string>> attributes, string key, string prefix = null)
        {
            // The dictionary is rebuilt with lowercase keys on every call, so key must be passed
            // in lowercase. The caller's dictionary is not modified.
            Dictionary<string, List<string>> lowerKeyAttributes = LowerKeysInHCA(attributes);

            if (!lowerKeyAttributes.ContainsKey(key))
            {
                return null;
            }
            // The list stays null until a value matches, so callers test for null instead of an
            // empty list.
            List<string> list = null;
            foreach (string v in lowerKeyAttributes[key])
            {
                if (prefix == null || v.StartsWith(prefix))
                {
                    if (list == null)
                    {
                        list = new List<string>();
                    }
                    list.Add(v);
                }
            }
            return list;
        }

        //-----------------------------------------------------------------------
        // Help Context Attributes serialization to and from XmlDocument, String and 
        //-----------------------------------------------------------------------

        public static string HelpContextAttributesToString(Dictionary<string, List<string>> attributes)
        {
            // OuterXml includes the declaration that HCAToXmlDocument inserts.
            XmlDocument xDoc = HCAToXmlDocument(attributes);
            string xml = xDoc.OuterXml;
            return xml;
        }

        public static XmlDocument HCAToXmlDocument(Dictionary<string, List<string>> attributes)
        {
            // Builds <HelpContextAttributes version="1.0"> holding <Key name="..."> elements, each
            // holding <Item>value</Item> elements. HCAFromXmlDocument reads exactly this shape
            // back.
            XmlDocument xDoc = new XmlDocument();

            // Create header information

            XmlDeclaration dec = xDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            // DocumentElement is still null in a new document, so InsertBefore with a null
            // reference appends the declaration as the first child.
            XmlElement root = xDoc.DocumentElement;
            xDoc.InsertBefore(dec, root);

            // <HelpContextAttributes version="1.0">

            XmlElement rootNode = xDoc.CreateElement(string.Empty, "HelpContextAttributes", string.Empty);
            rootNode.SetAttribute("version", "1.0");
            xDoc.AppendChild(rootNode);

            foreach (string k in attributes.Keys)
            {
                // <Key name="attr"> ... </Key>

                XmlElement keyNode = xDoc.CreateElement(string.Empty, "Key", string.Empty);
                // Keys are lowercased on the way out, so two keys that differ only in case produce
                // two Key elements with the same name.
                keyNode.SetAttribute("name", k.ToLower());
                rootNode.AppendChild(keyNode);

                foreach (string v in attributes[k])
                {
                    // <Item>value</Item>

                    XmlElement itemNode = xDoc.CreateElement(string.Empty, "Item", string.Empty);
                    XmlText textNode = xDoc.CreateTextNode(v);
                    itemNode.AppendChild(textNode);
                    keyNode.AppendChild(itemNode);
                }
            }
            return xDoc;
        }

        /// <summary>
        /// Existing entries in the target dictionary are kept unless a Key with the same name
        /// replaces them.
        /// </summary>
        public static void HCAFromXmlDocument(XmlDocument xDoc, Dictionary<string, List<string>> attributes)
        {
            // Iterates the child nodes of one Item element. For <Item>text</Item> that is the
            // single text node, so an Item with no content adds no value.
            void addItems(List<string> list, XmlNode node)
            {
                foreach (var n in node)
                {
                    string s = ((XmlNode) n).InnerText;
                    list.Add(s);
                }
            }

            void addKeys(XmlNode node)
            {
                // A Key element without a name attribute is skipped together with its items.
                XmlNode atrNode = node.Attributes.GetNamedItem("name");
                if (atrNode == null)
                {
                    return;
                }
                List<string> list = new List<string>();
                string s = atrNode.Value.ToLower().Trim();
                // Uses assignment rather than Add, so a later Key with the same lowercased,
                // trimmed name replaces an earlier one instead of throwing.
                attributes[s] = list;
                foreach (XmlNode n in node)
                {
                    addItems(list, n);
                }
            }

            XmlElement root = xDoc.DocumentElement;
            foreach (var n in root)
            {
                addKeys((XmlNode) n);
            }
        }

        //-----------------------------------------------------------------------
        // Lower case keys in HCA data.
        //-----------------------------------------------------------------------

        public static Dictionary<string, List<string>> LowerKeysInHCA(Dictionary<string, List<string>> attributes)
        {
            // The round trip through XML and base64 produces a new dictionary with lowercased,
            // trimmed keys and copied value lists. The input dictionary is left unchanged.
            string s = SerializeHCA(attributes);
            return DeSerializeHCA(s);
        }

        //-----------------------------------------------------------------------
        // Serialize HCA
        //-----------------------------------------------------------------------

        public static string SerializeHCA(Dictionary<string, List<string>> attributes)
        {
            XmlDocument xDoc = HCAToXmlDocument(attributes);
            MemoryStream ms = new MemoryStream();
            xDoc.Save(ms);
            // Saving to a MemoryStream yields encoded bytes, and base64 turns them into a plain
            // string that DeSerializeHCA decodes back to the same bytes.
            string s = Convert.ToBase64String(ms.ToArray());
            return s;
        }

        public static Dictionary<string, List<string>> DeSerializeHCA(string s)
        {
            Dictionary<string, List<string>> attributes = new Dictionary<string, List<string>>();
            XmlDocument xDoc = new XmlDocument();
            // Throws FormatException when s is not valid base64.
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(s));
            xDoc.Load(ms);
            HCAFromXmlDocument(xDoc, attributes);
            return attributes;
        }

        //-----------------------------------------------------------------------
        // To and from String and XmlDocument
        //-----------------------------------------------------------------------

        public static void HCAFromString(string s, Dictionary<string, List<string>> attributes)
        {
            // LoadXml throws XmlException for malformed text. Otherwise attributes is filled in
            // place as HCAFromXmlDocument describes.
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(s);
            HCAFromXmlDocument(xDoc, attributes);
        }

        //-----------------------------------------------------------------------
        // To and from File
        //-----------------------------------------------------------------------

        /// <summary>
        /// Save Help Context Attributes into file.
        /// </summary>
        /// <param name="attributes"></param>
        /// <param name="filename"></param>
        public static void HCAToFile(Dictionary<string, List<string>> attributes, string filename)
        {
            // File.WriteAllText writes UTF-8 without a byte order mark and replaces any existing
            // file.
            string s = HelpContextAttributesToString(attributes);
            File.WriteAllText(filename, s);
        }

        public static void HCAToFilePretty(Dictionary<string, List<string>> attributes, string filename)
        {
            string s = HelpContextAttributesToString(attributes);
            // Pretty printing drops the XML declaration, because PrettyXml parses through
            // XElement.
            s = PrettyXml(s);
            File.WriteAllText(filename, s);
        }

        /// <summary>
        /// Load Help Context Attributes from a file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public static bool ReadHCAFromFile(string filePath, Dictionary<string, List<string>> attributes)
        {
            // A file still held open elsewhere makes this return false without reading anything.
            if (!IsFileReady(filePath))
            {
                return false;
            }

            string s = File.ReadAllText(filePath);

            // The pretty-printed copy goes only to the log. The original text is what gets parsed.
            if (CmdLineLog)
            {
                LogSectionBegin("Read Help Context Attributes from file");
                LogVar("Filename", filePath);
                LogString(PrettyXml(s));
                LogSectionEnd();
            }

            HCAFromString(s, attributes);
            return true;
        }

        //-----------------------------------------------------------------------
        // Logging for troubleshooting purposes.
        //-----------------------------------------------------------------------

        private static string[] StringSplitNewLineArray = new string[] { Environment.NewLine };

        public static void LogStringAlways(string t)
        {
            // One timestamp is taken per call, so every line of a multi-line message shares it.
            string ts = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}", DateTime.Now);
            // Splits on Environment.NewLine so each line gets its own prefix, such as
            // "[<timestamp>] first" and "[<timestamp>] second".
            foreach (string v in t.Split(StringSplitNewLineArray, StringSplitOptions.None))
            {
                string s = $"[{ts}] {v}{Environment.NewLine}";
                // The file is opened and closed once per line. A write failure throws to the
                // caller.
                File.AppendAllText(MyLogFilePath, s);
            }
        }

        public static void DeleteLog()
        {
            if (File.Exists(MyLogFilePath))
            {
                File.Delete(MyLogFilePath);
            }
        }

        public static void LogString(string t)
        {
            if (CmdLineLog)
            {
                LogStringAlways(t);
            }
        }

        /// <summary>
        /// Lines are numbered from 0, as in "0: a" and "1: b".
        /// </summary>
        public static void LogStrings(IEnumerable<string> t)
        {
            if (!CmdLineLog)
            {
                return;
            }

            int i = 0;
            foreach (string x in t)
            {
                LogString($"{i++}: {x}");
            }
        }

        public static void LogVar(string name, object value)
        {
            LogString(name + " = " + value);
        }


        /// <summary>
        /// For string arguments the compiler picks this overload over the object one. The quotes
        /// make empty and whitespace values visible.
        /// </summary>
        public static void LogVar(string name, string value)
        {
            LogString(name + " = \"" + value + "\"");
        }

        /// <summary>
        /// LogSectionBegin pushes titles and LogSectionEnd pops them, so each END line repeats the
        /// matching title. Pushing happens even with logging off, so every Begin needs its End.
        /// </summary>
        private static readonly Stack<string> LogSectionTitleStack = new Stack<string>();

        public static void LogSectionBegin(string title)
        {
            LogString("===== " + title + ": BEGIN =====");
            LogSectionTitleStack.Push(title);
        }

        public static void LogSectionEnd()
        {
            // Stack.Pop throws InvalidOperationException if there was no preceding
            // LogSectionBegin.
            LogString("===== " + LogSectionTitleStack.Pop() + ":  END  =====");
        }

        /// <summary>
        /// Written regardless of CmdLineLog. ToString includes inner exceptions and the stack
        /// trace.
        /// </summary>
        public static void LogException(Exception e)
        {
            LogStringAlways("========= EXCEPTION =========");
            LogStringAlways(e.ToString());
            LogStringAlways("=============================");
        }

        //-----------------------------------------------------------------------

        public static string Base64Decode(string base64EncodedData)
        {
            // Null or empty input returns null rather than an empty string, and invalid base64
            // throws FormatException.
            if (base64EncodedData == null || base64EncodedData == "")
            {
                return null;
            }
            byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Symmetric with Base64Decode: the text is UTF-8 encoded before conversion.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            if (plainText == null || plainText == "")
            {
                return null;
            }
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        //-----------------------------------------------------------------------
        // Serialize/deserialize XML
        //-----------------------------------------------------------------------

        public static string[] DeserializeStrings(Stream stream)
        {
            // Expects the XmlSerializer form of a string array, which is the format Serialize
            // writes.
            XmlSerializer serializer = new XmlSerializer(typeof(string[]));
            return(string[]) serializer.Deserialize(stream);
        }
        
        public static void Serialize(string[] strings, TextWriter writer)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(string[]));
            serializer.Serialize(writer, strings);
        }

        public static void Serialize(string[] strings, string filename)
        {
            // StreamWriter writes UTF-8 and overwrites the file. The finally block closes it even
            // if serialization throws.
            TextWriter writer = new StreamWriter(filename);
            try
            {
                Serialize(strings, writer);
            }
            finally
            {
                writer.Close();
            }
        }

        //-----------------------------------------------------------------------

        public static Stream GetMyResourceStream(string resName, bool canUseLocalized)
        {

            // Handles one URL scheme prefix: it strips the prefix, tries a localized file, then
            // maps the remaining path to an embedded resource. It assigns to the captured resName,
            // so the outer code sees the changed name only when the prefix matched.
            Stream ProcessResPrefix (string resPrefix)
            {
                if (resName.StartsWith(resPrefix))
                {
                    resName = resName.Remove(0, resPrefix.Length);
                    if (canUseLocalized)
                    {
                        Stream s = loadLocalized(resName);
                        if (s != null)
                        {
                            return s;
                        }
                    }
                    // Continuing the example, "Docs.a.html" is appended to ResNamePrefix.
                    // GetManifestResourceStream returns null when no such resource is embedded.
                    resName = resName.Replace('/', '.');
                    string resourceName = ResNamePrefix + resName;
                    return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                }
                return null;
            }    

            Stream loadLocalized(string fname)
            {
                // Only the file name counts, so "Docs/a.html" and "Other/a.html" both map to
                // <localization folder>\a.html.
                string fn = Path.GetFileName(fname);
                fn = Path.Combine(GetLocalizationSpecificFolder(), fn);
                if (!File.Exists(fn))
                {
                    return null;
                }
                return File.OpenRead(fn);
            }

            // A non-null result is returned at once. Null means either a different scheme or a
            // missing embedded resource, and both fall through to the file lookup.
            Stream mStream = ProcessResPrefix("rsrc://");
            if (mStream != null)
            {
                return mStream;
            }

            // After the prefix is removed, the name is handled like any other file path.
            if (resName.StartsWith("file://"))
            {
                resName = resName.Remove(0, "file://".Length);
            }

            if (canUseLocalized)
            {
                Stream s = loadLocalized(resName);
                if (s != null)
                {
                    return s;
                }
            }

            // Path.Combine keeps a rooted resName unchanged. File.OpenRead throws
            // FileNotFoundException when no file exists, unlike the resource branch, which returns
            // null.
            resName = Path.Combine(GetAppFolder(), resName);
            return File.OpenRead(resName);
        }


        // ========================= VS Package Persistence =========================

        private const string cCommaXmlEscape = "&#44;";

        /// <summary>
        /// Null input gives null. An empty string gives null unless allowEmptyString is set, in
        /// which case Split yields one empty item.
        /// </summary>
        public static string[] DecodeFromCommaText(string s, bool allowEmptyString)
        {
            if (s == null)
            {
                return null;
            }
            if (!allowEmptyString && s.Length == 0)
            {
                return null;
            }
            // Splitting on raw commas works because EncodeToCommaText escapes every comma inside
            // an item.
            string[] ss = s.Split(',');
            for (int i = 0; i < ss.Length; i++)
            {
                // Only commas are escaped, and the escape text is left as it is. An item that
                // already contains the literal "&#44;" therefore comes back with a real comma.
                ss[i] = ss[i].Replace(cCommaXmlEscape, ",");
            }
            return ss;
        }

        public static string EncodeToCommaText(IEnumerable<string> items)
        {
            List<string> ss = new List<string>();
            foreach (string x in items)
            {
                // "a,b" and "c" encode as "a&#44;b,c", which DecodeFromCommaText turns back into
                // the two items.
                string s = x.Replace(",", cCommaXmlEscape);
                ss.Add(s);
            }
            return String.Join(",", ss);
        }


        // ========================= String Helpers =========================

        public static bool EqualsIC(this string s1, string s2)
        {
            // Extension method: two nulls are equal and null never equals a non-null string.
            // Otherwise the comparison is ordinal and ignores case.
            if (s1 == null)
            {
                return s2 == null;
            }
            return s1.Equals(s2, StringComparison.OrdinalIgnoreCase);
        }

        public static string TrimStart(string s, string trim)
        {
            if (s == null || trim == null)
            {
                return s;
            }
            if (s.IndexOf(trim) == 0)
            {
                s = s.Remove(0, trim.Length);
            }
            return s;
        }


        // ========================= File & Path Helpers =========================

        public static string GetAppFolder()
        {
            // Returns the executing assembly's directory with a separator appended, so names can
            // be concatenated directly.
            return PathAddBackslash(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        }

        /// <summary>
        /// Note: If the passed path is null this method raises an ArgumentNullException rather than returns the 
        /// path "\".
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string PathAddBackslash(string path)
        {
            // Either separator kind counts as already terminated, so "C:/Docs/" is returned
            // unchanged.
            bool PathEndsWithDirectorySeparator()
            {
                if (path.Length == 0)
                {
                    return false;
                }
                char ch = path[path.Length - 1];
                return ch == Path.DirectorySeparatorChar || ch == Path.AltDirectorySeparatorChar;
            }

            char GetDirectorySeparatorUsedInPath()
            {
                // A path that already uses '/' gets '/' appended: "C:/Docs" gives "C:/Docs/",
                // while "C:\Docs" gives "C:\Docs\".
                if (path.Contains(Path.AltDirectorySeparatorChar))
                {
                    return Path.AltDirectorySeparatorChar;
                }
                return Path.DirectorySeparatorChar;
            }

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // Trailing whitespace is removed first, so "C:\Docs " is tested on its last real
            // character.
            path = path.TrimEnd();

            if (PathEndsWithDirectorySeparator())
            {
                return path;
            }
            // An empty path yields just the separator.
            return path + GetDirectorySeparatorUsedInPath();
        }

        public static string GetFileNameWithSuffix(string fileName, string suffix)
        {
            string dir = Path.GetDirectoryName(fileName);
            // "C:\d\help.txt" with "-old" gives "C:\d\help-old.txt". A bare name has an empty
            // directory, which Path.Combine ignores.
            string fn = Path.GetFileNameWithoutExtension(fileName) + suffix + Path.GetExtension(fileName);
            return Path.Combine(dir, fn);
        }

        public static string GetHelpFileIndexFileName(string helpFileName)
        {
            // "C:\d\manual.zip" gives "C:\d\manual.hvidx".
            return Path.ChangeExtension(helpFileName, ".hvidx");
        }

        /// <summary>
        /// Expects a lowercase extension that includes the dot.
        /// </summary>
        public static bool IsFileTypeHtml(string fileExtLower)
        {
            return fileExtLower == ".html" || fileExtLower == ".htm";
        }

        public static bool IsFileTypeJS(string fileExtLower)
        {
            return fileExtLower == ".js";
        }

        public static bool IsFileReady(string filename)
        {
            // If the file can be opted for exclusive access it means that the file is no longer locked by another process.
            try
            {
                // File.Open with FileAccess.Read and no FileShare argument requests no sharing, so
                // it fails while any other handle is open. A missing file or denied access also
                // yields false.
                using (FileStream inputStream = File.Open(filename, FileMode.Open, FileAccess.Read))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        //-----------------------------------------------------------------------
        // Converting Uri to a URL for download/view.
        //-----------------------------------------------------------------------

        public static string AddHVArchiveProtocolPrefix(string fullName)
        {
            // Inverse of RemoveHVArchiveProtocolPrefix.
            return "hvarc://" + fullName;
        }

        public static string RemoveHVArchiveProtocolPrefix(string url)
        {
            if (url == null)
            {
                return null;
            }
            return CommonUtils.TrimStart(url, "hvarc://").Trim('/');
        }

        // ========================= Misc Helpers =========================

        public static NameValueCollection ParseQueryString(string url)
        {
            // Without '?', IndexOf gives -1 and the whole string is parsed as the query.
            // "a.html?id=5&x=1" yields id=5 and x=1, with the values URL-decoded.
            int i = url.IndexOf('?');
            return HttpUtility.ParseQueryString(url.Substring(i + 1));
        }

        /// <summary>
        /// Copies from the stream's current position to its end and leaves the input stream open.
        /// </summary>
        public static byte[] ReadStreamToByteArray(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        //-----------------------------------------------------------------------
        // Hyperlinks.
        //-----------------------------------------------------------------------

        /// <summary>
        /// Launch the system default Web browser.
        /// </summary>
        /// <param name="url"></param>
        public static void GoToLink(string url)
        {
            var pi = new Process();
            pi.StartInfo.Verb = "open";
            pi.StartInfo.FileName = url;
            pi.StartInfo.CreateNoWindow = true;
            // Shell execution hands the URL to whatever program is registered for its scheme. Any
            // failure to start is ignored.
            pi.StartInfo.UseShellExecute = true;
            try
            {
                pi.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tries the shell first and falls back to the command registered for HTTP. Every exception
        /// is swallowed, so a link that fails to open raises nothing.
        /// </summary>
        public static void NewOpenUrl(string s)
        {
            void openWithRegisteredBrowser()
            {
                string path = string.Empty;
                RegistryKey key = null;
                try
                {
                    key = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command");
                    if (key != null)
                    {
                        // The default value holds a command line, which is lowercased and has its
                        // outer quotes trimmed. "\"c:\p\b.exe\" -- \"%1\"" becomes c:\p\b.exe" --
                        // "%1.
                        path = key.GetValue(null).ToString().ToLower().Trim('"');
                    }
                    // Continuing the example, that text does not end in "exe", so it is cut just
                    // after the last ".exe", leaving c:\p\b.exe, which is then started with the
                    // URL as its argument.
                    if (!path.EndsWith("exe"))
                    {
                        path = path.Substring(0, path.LastIndexOf(".exe", StringComparison.InvariantCultureIgnoreCase) + 4);
                    }
                }
                finally
                {
                    if (key != null)
                    {
                        key.Close();
                    }
                }
                Process.Start(path, s);
            }

            try
            {
                // On .NET Framework, Process.Start(string) goes through the shell, so a URL opens
                // in its default handler there.
                Process.Start(s);
            }
            catch (Exception)
            {
                try
                {
                    openWithRegisteredBrowser();
                }
                catch (Exception)
                { }
            }
        }

        //-----------------------------------------------------------------------
        // HTML node ("viewport" meta) width/height attributes.
        //-----------------------------------------------------------------------

        /// <summary>
        /// Parses a dimension value of an HTML node, such as the viewport width - see:
        /// https://developer.mozilla.org/en-US/docs/Mozilla/Mobile/Viewport_meta_tag
        /// https://javascript.info/size-and-scroll-window (example)
        /// </summary>
        public static HVHtmlNodeDimension ParseHtmlNodeDimension(string s)
        {
            // The result carries Kind and, for any non-empty input, the trimmed OriginalValue.
            // IntValue is filled only for pixel values and plain numbers.
            HVHtmlNodeDimension d = new HVHtmlNodeDimension();

            s = s?.Trim();
            // Null, empty or whitespace-only input is Empty and leaves OriginalValue unset.
            if (string.IsNullOrEmpty(s))
            {
                d.Kind = HVHtmlNodeDimensionKind.Empty;
                return d;
            }

            d.OriginalValue = s;

            string lower = s.ToLower();
            // Suffix checks use the lowercased copy, so "PX" also counts, while the number is
            // parsed from the original text. "640px" gives Px with 640, and "wide px" gives
            // InvalidPx.
            if (lower.EndsWith("px"))
            {
                d.Kind = HVHtmlNodeDimensionKind.Px;
                if (int.TryParse(s.Remove(s.Length - 2), out d.IntValue))
                {
                    return d;
                }
                d.Kind = HVHtmlNodeDimensionKind.InvalidPx;
                return d;
            }

            // Percent values are classified without parsing the number, so "50%" does not set
            // IntValue.
            if (lower.EndsWith("%"))
            {
                d.Kind = HVHtmlNodeDimensionKind.Percent;
                return  d;
            }

            // A bare integer such as "320" becomes IntValue. int.TryParse accepts a leading sign,
            // so "-5" also lands here.
            if (int.TryParse(s, out d.IntValue))
            {
                d.Kind = HVHtmlNodeDimensionKind.IntValue;
                return d;
            }

            // Anything else, such as "device-width" or "1.5", is Other and keeps only
            // OriginalValue.
            d.Kind = HVHtmlNodeDimensionKind.Other;
            return d;
        }
    }
}
