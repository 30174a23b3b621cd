/*
 * Runs named user commands by reflection. Each public method whose name starts with
 * cCommandMethodPrefix is a command. ExecCommands splits a comma text into names, and ExecCommand
 * matches each name with the prefix added against those methods and invokes it on this instance.
 * The command methods act on the main form, the clipboard, file dialogs and the shell, and the
 * Throw* commands raise test exceptions on the UI thread, in a task or in a thread. The shared
 * static Commands instance and the reused static file dialog are the only state kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Web;
using System.Threading;
using System.Threading.Tasks;

namespace EvteRio.HelpViewer
{

    /// <summary>
    /// ComVisible exposes the public members, including every Cmd__ method, to COM callers, and
    /// PermissionSet demands full trust from callers under code access security.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class HVCommands
    {
        /// <summary>
        /// Marks a public method as a command: "Cmd__OpenLogFile" is listed and run as
        /// "OpenLogFile". Renaming a method without this prefix removes it from the command set.
        /// </summary>
        public const string cCommandMethodPrefix = "Cmd__";

        /// <summary>
        /// Shared instance, so callers need not create their own; the class keeps no instance
        /// state.
        /// </summary>
        public static HVCommands Commands = new HVCommands();

        /// <summary>
        /// Scans the public methods on every call, inherited ones included, and keeps those whose
        /// names start with the prefix, compared with StartsWith's default culture-sensitive,
        /// case-sensitive rules.
        /// </summary>
        public List<MethodInfo> GetCommandMethodInfos()
        {
            var methods = GetType().GetMethods();
            var res = new List<MethodInfo>();
            foreach (var met in methods)
            {
                if (met.Name.StartsWith(cCommandMethodPrefix))
                    res.Add(met);
            }

            return res;
        }

        /// <summary>
        /// Rescans the type on each read, the same as GetCommandName.
        /// </summary>
        public int Count => GetCommandMethodInfos().Count;

        /// <summary>
        /// A null input, or a null result from DecodeFromCommaText, does nothing. If one command
        /// throws, the exception leaves this loop and the commands after it are not run.
        /// </summary>
        public void ExecCommands(string names)
        {
            if (names == null)
                return;

            var commandNames = CommonUtils.DecodeFromCommaText(names, false);

            if (commandNames == null)
                return;

            CommonUtils.LogString("Execute commands");

            foreach (var commandName in commandNames)
            {
                // Pumps pending window messages before each command so the UI can repaint and
                // react between commands.
                Application.DoEvents();
                ExecCommand(commandName);
            }
        }


        /// <summary>
        /// Blank names are ignored, and names that match no command do nothing without raising an
        /// error. The first match found is invoked, and only once.
        /// </summary>
        public void ExecCommand(string name)
        {
            if (String.IsNullOrWhiteSpace(name))
                return;

            // Callers pass the bare name, e.g. "HelpUrlCopy", which becomes "Cmd__HelpUrlCopy"
            // before matching.
            name = cCommandMethodPrefix + name;

            var clist = GetCommandMethodInfos();

            foreach (var cur in clist)
            {
                if (CommonUtils.EqualsIC(name, cur.Name))
                {
                    // execute
                    try
                    {
                        cur.Invoke(this, null);
                        return;
                    }
                    catch (Exception e)
                    {
                        // MethodInfo.Invoke wraps an exception thrown by the command in a
                        // TargetInvocationException. GetBaseException yields the innermost
                        // exception, so callers see the command's own exception type and message,
                        // though with a new stack trace.
                        throw e.GetBaseException();
                    }
                }

            }
        }

        /// <summary>
        /// The index refers to the list from GetCommandMethodInfos, so valid values run from 0 to
        /// Count - 1. Removing the prefix's length yields the bare name that ExecCommand accepts.
        /// </summary>
        public string GetCommandName(int index)
        {
            return GetCommandMethodInfos()[index].Name.Remove(0, cCommandMethodPrefix.Length);
        }

        /// <summary>
        /// Created on first use and then kept, so the dialog reopens with its previous state across
        /// commands.
        /// </summary>
        private static OpenFileDialog FileDialog;

        /// <summary>
        /// Shared by the task and thread commands so the exception is raised on a worker thread
        /// rather than on the caller.
        /// </summary>
        private static Action ExceptionAction = () => { throw new Exception("Test exception from thread"); };

        /// <summary>
        /// Returns the chosen path, or null when the dialog is closed with any result other than
        /// OK.
        /// </summary>
        string AskFileNameWithDialog()
        {
            if (FileDialog == null)
            {
                FileDialog = new OpenFileDialog();
            }

            if (FileDialog.ShowDialog() != DialogResult.OK)
                return null;

            return FileDialog.FileName;
        }

        /// <summary>
        /// Requires the first open form to be an HVMainForm, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        HVMainForm GetMainForm()
        {
            return (HVMainForm)Application.OpenForms[0];

        }

        /// <summary>
        /// Does nothing when no document is shown or the shown document matches no topic.
        /// </summary>
        public void Cmd__HelpUrlCopy()
        {
            var mf = GetMainForm();
            var url = mf.WebBrowserDocumentFullName;

            if (url == null)
                return;

            // A negative index means no topic has this full name.
            var topicIndex = mf.FindTopicByFullName(url);
            if (topicIndex < 0)
                return;

            var ht = mf.GetRowTopic(mf.ContentsGrid, topicIndex);
            var id = ht.MicrosoftHelpId;

            // Builds a page URL from the topic's help id, in the form that Cmd__HelpUrlPaste
            // accepts.
            Clipboard.SetText("ms-xhelp:///?method=page&id=" + id);
        }

        /// <summary>
        /// Accepts only clipboard text that, once URL-decoded, parses as an absolute URI with the
        /// ms-xhelp scheme. Anything else is ignored without raising an error.
        /// </summary>
        public void Cmd__HelpUrlPaste()
        {
            if (!Clipboard.ContainsText())
                return;

            var textUrl = Clipboard.GetText();

            // Decoding first means percent-encoded text such as "ms-xhelp%3A..." is also accepted.
            textUrl = HttpUtility.UrlDecode(textUrl);

            if (String.IsNullOrWhiteSpace(textUrl))
                return;

            var mf = GetMainForm();

            if (!Uri.TryCreate(textUrl, UriKind.Absolute, out Uri url))
                return;

            // Uri.Scheme is lower-cased by System.Uri, so "MS-XHELP:" also passes this test.
            if (url.Scheme != "ms-xhelp")
                return;
            mf.ProcessUrl(url);
        }

        public void Cmd__OpenAppFolder()
        {
            System.Diagnostics.Process.Start(CommonUtils.GetAppFolder());
        }

        /// <summary>
        /// Cancelling the dialog does nothing, and the form is opened only when ReadHCAFromFile
        /// reports success after filling dictHCA.
        /// </summary>
        public void Cmd__OpenHCA()
        {
            var mf = GetMainForm();
            var fileName = AskFileNameWithDialog();

            if (fileName == null)
                return;

            var dictHCA = new Dictionary<string, List<string>>();
            if (CommonUtils.ReadHCAFromFile(fileName, dictHCA))
                mf.OpenHCA(dictHCA);
        }

        public void Cmd__OpenHelpFile()
        {
            var mf = GetMainForm();
            var fileName = AskFileNameWithDialog();

            if (fileName == null)
                return;

            mf.LoadHelpFile(fileName, true);
        }

        public void Cmd__OpenLogFile()
        {
            if (File.Exists(CommonUtils.MyLogFilePath))
                System.Diagnostics.Process.Start(CommonUtils.MyLogFilePath);
        }

        public void Cmd__OpenTempFolder()
        {
            if (Directory.Exists(CommonUtils.MyTempFolder))
                System.Diagnostics.Process.Start(CommonUtils.MyTempFolder);
        }

        /// <summary>
        /// Test commands that exercise exception handling: this one throws on the calling thread
        /// and reaches the caller through ExecCommand.
        /// </summary>
        public void Cmd__ThrowException()
        {
            throw new Exception("Test exception");
        }

        /// <summary>
        /// The parameterless ArgumentException takes its message from the framework's resources
        /// rather than from a literal string.
        /// </summary>
        public void Cmd__ThrowExceptionLocalized()
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// The exception is raised inside the task and stays stored on it. Nothing here waits on
        /// the task, so nothing is thrown back to the caller.
        /// </summary>
        public void Cmd__ThrowExceptionInTask()
        {
            var task = new Task(ExceptionAction);
            task.Start();
        }

        public void Cmd__ThrowExceptionInThread()
        {
            // The exception is raised on a new thread, outside any try block of the caller, so it
            // reaches the runtime's unhandled-exception path and not ExecCommand.
            var thread = new Thread(ExceptionAction.Invoke);
            thread.Start();
        }

    }

}
