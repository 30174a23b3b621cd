/*
 * Starts the viewer. ParseCommandLine fills the CommonUtils.CmdLine* settings from the arguments.
 * Main then uses those settings to set up the temp folder, the optional localization sample and
 * the log, and runs HVMainForm until it closes. The temp folder is created before anything reads
 * MyTempFolder. It is deleted when the message loop ends, even if it ends with an exception.
 */
using System;
using System.Windows.Forms;

namespace EvteRio.HelpViewer
{
    static class Program
    {
        /// <summary>
        /// The program's start: reads the command line into the CommonUtils.CmdLine* fields and
        /// runs the main form.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ParseCommandLine(args);

            CommonUtils.CreateTempFolder();
            if (CommonUtils.CmdLineWatchFolder == "")
            {
                // A bare -WatchFolder watches this instance's own temp folder.
                CommonUtils.CmdLineWatchFolder = CommonUtils.MyTempFolder;
            }
            if (CommonUtils.CmdLineLocalizationSample)
            {
                HVUIStrings.WriteLocalizationSample();
            }
            if (CommonUtils.CmdLineLog)
            {
                CommonUtils.DeleteLog();
                // DeleteLog runs before the first entry is written, and that entry records the
                // whole command line as given.
                CommonUtils.LogStringAlways("Log started: " + string.Join(" ", args));
            }

            Application.EnableVisualStyles();
            // WinForms throws if this is called after the first window exists, so both settings
            // come before the form is constructed.
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Application.Run(new HVMainForm());
            }
            finally
            {
                CommonUtils.DeleteTempFolder();
            }
        }

        internal static void ParseCommandLine(string[] args)
        {
            // Each argument is tested against the options in this order and is taken by the first
            // test that matches. A repeated option lets its last occurrence win.
            foreach (string arg in args)
            {
                if (arg.StartsWith(CommonUtils.cmdStrWatchWithValue, StringComparison.OrdinalIgnoreCase))
                {
                    // The value is whatever follows the prefix, with surrounding double quotes
                    // removed, so a quoted path containing spaces works.
                    CommonUtils.CmdLineWatchFolder = arg.Substring(CommonUtils.cmdStrWatchWithValue.Length).Trim('"');
                }
                else if (string.Equals(arg, CommonUtils.cmdStrWatchNoValue, StringComparison.OrdinalIgnoreCase))
                {
                    // An empty string, rather than a path, marks the bare option. Main turns it
                    // into the temp folder.
                    CommonUtils.CmdLineWatchFolder = "";
                }
                else if (string.Equals(arg, CommonUtils.cmdStrWatchNoDel, StringComparison.OrdinalIgnoreCase))
                {
                    CommonUtils.CmdLineWatchNoDel = true;
                }
                else if (string.Equals(arg, CommonUtils.cmdStrLog, StringComparison.OrdinalIgnoreCase))
                {
                    CommonUtils.CmdLineLog = true;
                }
                else if (arg.StartsWith(CommonUtils.cmdStrExecCmd, StringComparison.OrdinalIgnoreCase))
                {
                    // Unlike the folder options, the command text keeps any quotes.
                    CommonUtils.CmdLineExecCommands = arg.Substring(CommonUtils.cmdStrExecCmd.Length);
                }
                else if (string.Equals(arg, CommonUtils.cmdStrLocalizationSample, StringComparison.OrdinalIgnoreCase))
                {
                    CommonUtils.CmdLineLocalizationSample = true;
                }
                else if (arg.StartsWith(CommonUtils.cmdStrLibFolder, StringComparison.OrdinalIgnoreCase))
                {
                    CommonUtils.CmdLineLibFolder = arg.Substring(CommonUtils.cmdStrLibFolder.Length).Trim('"');
                }
                else
                {
                    // Any argument that no option claims is taken as the help file. If there are
                    // several, the last one is used.
                    CommonUtils.CmdLineHelpFileName = arg;
                }
            }
        }
    }
}
