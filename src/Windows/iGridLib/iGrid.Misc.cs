/*
 * Lets touch panning scroll the grid, looks up embedded resources, keeps the hot column header in
 * step with the mouse and frees the group box hint format. EnableGestures registers single-finger
 * pan with inertia. DecodeGesture stores the touch point of a begin message in the two
 * fGesturePanLast fields. On each pan message it scrolls both bars by the movement since that
 * point, then replaces the point.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid
    {
        #region Gestures

        /// <summary>
        /// Win32 gesture IDs: a begin message carries the first touch point, and each pan message
        /// carries a later one.
        /// </summary>
        private const int cGID_BEGIN = 1;
        private const int cGID_PAN = 4;
        private const int cGC_PAN = 1;
        private const int cGC_PAN_WITH_SINGLE_FINGER_VERTICALLY = 2;
        private const int cGC_PAN_WITH_SINGLE_FINGER_HORIZONTALLY = 4;
        private const int cGC_PAN_WITH_INERTIA = 16;

        /// <summary>
        /// Matches the Win32 GESTURECONFIG layout: dwWant holds the options to turn on, dwBlock
        /// those to turn off.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct GESTURECONFIG
        {
            public int dwID;
            public int dwWant;
            public int dwBlock;
        }

        /// <summary>
        /// Matches the Win32 GESTUREINFO layout; the POINTS location is two shorts, X then Y, in
        /// screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct GESTUREINFO
        {
            public int cbSize;
            public int dwFlags;
            public int dwID;
            public IntPtr hwndTarget;
            public short ptsLocationX;
            public short ptsLocationY;
            public int dwInstanceID;
            public int dwSequenceID;
            public long ullArguments;
            public int cbExtraArgs;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetGestureConfig(IntPtr hWnd, int dwReserved, int cIDs, [In] GESTURECONFIG[] pGestureConfig, int cbSize);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool CloseGestureInfoHandle(IntPtr hGestureInfo);

        // The screen point of the last pan message.
        private int fGesturePanLastX;
        private int fGesturePanLastY;

        /// <summary>
        /// WM_GESTURENOTIFY: asks for pan gestures in both directions with one finger.
        /// </summary>
        private bool EnableGestures(ref Message m)
        {
            GESTURECONFIG[] config = new GESTURECONFIG[1];
            config[0].dwID = cGID_PAN;
            // 1 | 2 | 4 | 16 = 23: pan, single-finger vertical and horizontal pan, and inertia,
            // which keeps pan messages coming after the finger lifts.
            config[0].dwWant = cGC_PAN | cGC_PAN_WITH_SINGLE_FINGER_VERTICALLY | cGC_PAN_WITH_SINGLE_FINGER_HORIZONTALLY | cGC_PAN_WITH_INERTIA;
            config[0].dwBlock = 0;
            return SetGestureConfig(Handle, 0, 1, config, Marshal.SizeOf(typeof(GESTURECONFIG)));
        }

        /// <summary>
        /// WM_GESTURE: a pan scrolls the grid by the distance the finger moved.
        /// </summary>
        private bool DecodeGesture(ref Message m)
        {
            GESTUREINFO info = new GESTUREINFO();
            info.cbSize = Marshal.SizeOf(typeof(GESTUREINFO));
            // On failure the message is left unhandled and the handle is not closed here.
            if (!GetGestureInfo(m.LParam, ref info))
                return false;
            bool handled = false;
            switch (info.dwID)
            {
                case cGID_BEGIN:
                    fGesturePanLastX = info.ptsLocationX;
                    fGesturePanLastY = info.ptsLocationY;
                    break;
                case cGID_PAN:
                    // Both points are screen points, so their difference needs no conversion to
                    // client coordinates.
                    int dx = info.ptsLocationX - fGesturePanLastX;
                    int dy = info.ptsLocationY - fGesturePanLastY;
                    fGesturePanLastX = info.ptsLocationX;
                    fGesturePanLastY = info.ptsLocationY;
                    // The bar moves against the finger and is clamped to 0..Maximum - LargeChange
                    // + 1. Example: Value 100, dy 20, Maximum 1000, LargeChange 200 gives 80; dy
                    // 150 gives 0.
                    if (dy != 0 && fVScrollBar.Visible)
                        SetVScrollBarValue(Math.Max(0, Math.Min(fVScrollBar.Value - dy, fVScrollBar.Maximum - fVScrollBar.LargeChange + 1)), false);
                    if (dx != 0 && fHScrollBar.Visible)
                    {
                        // The content follows the finger, mirrored in right-to-left layout.
                        int hDelta = RightToLeft == RightToLeft.Yes ? -dx : dx;
                        // In right-to-left layout a finger moving right by 10 raises the value by
                        // 10 instead of lowering it.
                        SetHScrollBarValue(Math.Max(0, Math.Min(fHScrollBar.Value - hDelta, fHScrollBar.Maximum - fHScrollBar.LargeChange + 1)), false);
                    }
                    handled = true;
                    break;
            }
            // A gesture not handled here goes on to the default window procedure, which closes it.
            if (handled)
                CloseGestureInfoHandle(m.LParam);
            return handled;
        }

        #endregion

        #region Resources

        /// <summary>
        /// A resource embedded in this assembly; the name is relative to the library namespace, for
        /// example "Runtime.Arrows.ico".
        /// </summary>
        private static Stream GetResourceStream(string name)
        {
            // Example: "Runtime.Arrows.ico" becomes "EvteRio.Windows.iGridLib.Runtime.Arrows.ico";
            // the result is null when no such resource exists, and the caller owns the stream.
            return typeof(iGrid).Assembly.GetManifestResourceStream("EvteRio.Windows.iGridLib." + name);
        }

        #endregion

        #region Header hot state

        /// <summary>
        /// Makes the header cell under the mouse the one drawn hot, as on entering it.
        /// </summary>
        private void UpdateColHdrDrawnHot()
        {
            // Off the header the hot cell is cleared, unless a column header drop-down is open,
            // which keeps the current hot header.
            if (fMouseData.IsEmpty || fMouseData.Area != iGMouseArea.Header)
            {
                if (!fColHdrDropDownActive)
                    fColHdrDrawnHot = iGColHdrNavigator.Empty;
                return;
            }
            // An open cell drop-down clears the hot header, and an open header drop-down leaves it
            // unchanged. The hit test gives a column order, which is turned into a column index
            // through fColIdxFromOrd.
            if (IsCellDropDownActive())
                fColHdrDrawnHot = iGColHdrNavigator.Empty;
            else if (!fColHdrDropDownActive)
                fColHdrDrawnHot = new iGColHdrNavigator(fMouseData.RowIndex, fColIdxFromOrd[fMouseData.ColOrder], fMouseData.CellBounds);
        }

        #endregion

        #region Group box

        /// <summary>
        /// Sets the field to null after disposing it, so a second call does nothing.
        /// </summary>
        private void DisposeGroupBoxHintStringFormat()
        {
            if (fGroupBoxHintStringFormat != null)
            {
                fGroupBoxHintStringFormat.Dispose();
                fGroupBoxHintStringFormat = null;
            }
        }

        #endregion
    }
}

namespace EvteRio.Windows.iGridLib.Globalization
{
    // Named by the alias in iGrid.AutoWidthAndRows.cs; nothing uses it.
    internal static class iGUtils
    {
    }
}
