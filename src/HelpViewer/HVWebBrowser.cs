using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.HelpViewer
{
    public delegate void HVPreProcessMessageEventHandler(object sender, ref Message msg, ref bool result);

    /// <summary>
    /// The topic browser. The members that need the browser engine do nothing while there is no
    /// document (as under Mono, whose WebBrowser has no engine here).
    /// </summary>
    public class HVWebBrowser : WebBrowser
    {
        const int WM_KEYDOWN = 0x100;
        const int WM_SYSKEYDOWN = 0x104;
        const int OLECMDID_ZOOM = 19;
        const int OLECMDID_FIND = 32;
        const int OLECMDEXECOPT_PROMPTUSER = 1;
        const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        // The scroll position of each page left, by its url.
        readonly Dictionary<string, Point> fScrollPositions = new Dictionary<string, Point>();

        /// <summary>
        /// The engine's own history keys (Alt+Left, Browser Back) raise this instead of navigating.
        /// </summary>
        public event EventHandler CustomNavigateBackward;

        /// <summary>
        /// The engine's own history keys (Alt+Right, Browser Forward) raise this instead of navigating.
        /// </summary>
        public event EventHandler CustomNavigateForward;

        /// <summary>
        /// Raised for every message the browser preprocesses; a handler that sets result to true
        /// marks the message as processed.
        /// </summary>
        public event HVPreProcessMessageEventHandler PreProcessMessageEvent;

        public bool GoBackEx()
        {
            SavePageInfo();
            return GoBack();
        }

        public bool GoForwardEx()
        {
            SavePageInfo();
            return GoForward();
        }

        /// <summary>
        /// Keeps the scroll position of the page shown, for RestoreScrollPos when it is shown again.
        /// </summary>
        public void SavePageInfo()
        {
            HtmlDocument doc = Document;
            if (doc?.Body == null || Url == null) return;
            fScrollPositions[Url.ToString()] = GetScrollPos(doc);
        }

        public void RestoreScrollPos()
        {
            HtmlDocument doc = Document;
            if (doc?.Window == null || Url == null) return;
            if (fScrollPositions.TryGetValue(Url.ToString(), out Point pos)) doc.Window.ScrollTo(pos);
        }

        /// <summary>
        /// The page scrolls on the root element in standards mode and on the body otherwise.
        /// </summary>
        static Point GetScrollPos(HtmlDocument doc)
        {
            HtmlElement body = doc.Body;
            Point result = new Point(body.ScrollLeft, body.ScrollTop);
            HtmlElementCollection roots = doc.GetElementsByTagName("html");
            if (roots.Count > 0)
            {
                result.X = Math.Max(result.X, roots[0].ScrollLeft);
                result.Y = Math.Max(result.Y, roots[0].ScrollTop);
            }
            return result;
        }

        /// <summary>
        /// Applies a text size (0 smallest .. 4 largest) to the page shown.
        /// </summary>
        public void SetTextSize(int size)
        {
            if (Document == null) return;
            ExecWB(OLECMDID_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, size);
        }

        public void ShowFindDialog()
        {
            if (Document == null) return;
            ExecWB(OLECMDID_FIND, OLECMDEXECOPT_PROMPTUSER, null);
        }

        /// <summary>
        /// Hides WebBrowser's, which Mono does not implement, so that it too does nothing without
        /// a document.
        /// </summary>
        public new void ShowPrintPreviewDialog()
        {
            if (Document == null) return;
            base.ShowPrintPreviewDialog();
        }

        void ExecWB(int cmdID, int cmdExecOpt, object arg)
        {
            dynamic browser = ActiveXInstance;
            if (browser == null) return;
            browser.ExecWB(cmdID, cmdExecOpt, arg, null);
        }

        public override bool PreProcessMessage(ref Message msg)
        {
            if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
            {
                Keys key = (Keys)msg.WParam.ToInt32() | ModifierKeys;
                if (key == (Keys.Alt | Keys.Left) || key == Keys.BrowserBack)
                {
                    CustomNavigateBackward?.Invoke(this, EventArgs.Empty);
                    return true;
                }
                if (key == (Keys.Alt | Keys.Right) || key == Keys.BrowserForward)
                {
                    CustomNavigateForward?.Invoke(this, EventArgs.Empty);
                    return true;
                }
            }
            bool result = false;
            PreProcessMessageEvent?.Invoke(this, ref msg, ref result);
            if (result) return true;
            return base.PreProcessMessage(ref msg);
        }
    }
}
