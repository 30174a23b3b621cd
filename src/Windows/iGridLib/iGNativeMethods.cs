/*
 * Declares the Windows functions and structures the grid calls for GDI clipping and memory
 * drawing, window scrolling, visual-style drawing and image list drawing. The structures keep
 * Win32 field order through sequential layout, so they marshal directly. Handles from
 * CreateRectRgn, CreateCompatibleDC, CreateCompatibleBitmap and OpenThemeData belong to the caller
 * and must be freed with DeleteObject, DeleteDC or CloseThemeData.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The Windows API functions the grid calls, declared as Windows declares them.
    /// </summary>
    internal static class iGNativeMethods
    {
        // ScrollWindowEx flag: invalidates the area uncovered by the scroll.
        internal const uint SW_INVALIDATE = 0x0002;

        /// <summary>
        /// The Win32 RECT structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct iGRECT
        {
            /// <summary>
            /// Field order must match Win32 RECT; right and bottom are exclusive edges, not sizes.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Turns a size into edges, e.g. (10, 20, 30, 5) gives left 10, top 20, right 40,
            /// bottom 25.
            /// </summary>
            public iGRECT(int x, int y, int width, int height)
            {
                left = x;
                top = y;
                right = x + width;
                bottom = y + height;
            }

            /// <summary>
            /// Rectangle.Right equals X + Width, so the edges match the Rectangle's own.
            /// </summary>
            public iGRECT(Rectangle rect)
                : this(rect.X, rect.Y, rect.Width, rect.Height)
            {
            }
        }

        /// <summary>
        /// The comctl32 IMAGELISTDRAWPARAMS structure (version 6 layout).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct IMAGELISTDRAWPARAMS
        {
            /// <summary>
            /// Set cbSize to Marshal.SizeOf of this struct before drawing; comctl32 reads it to
            /// know which layout it gets.
            /// </summary>
            public int cbSize;
            public IntPtr himl;
            public int i;
            public IntPtr hdcDst;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int xBitmap;
            public int yBitmap;
            public int rgbBk;
            public int rgbFg;
            public int fStyle;
            public int dwRop;
            public int fState;
            public int Frame;
            public int crEffect;
        }

        /// <summary>
        /// The uxtheme THEMESIZE enumeration.
        /// </summary>
        internal enum iGTHEME_SIZE
        {
            /// <summary>
            /// TS_MIN asks for the smallest size, TS_TRUE for the unstretched size and TS_DRAW for
            /// the size the theme draws at.
            /// </summary>
            TS_MIN = 0,
            TS_TRUE = 1,
            TS_DRAW = 2
        }

        #region gdi32

        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        /// <summary>
        /// Returns 1 and copies the clip into hrgn, 0 when the DC has no clip, -1 on error; hrgn
        /// must already be a region.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);

        /// <summary>
        /// A zero hrgn removes the clip; the region is copied, so the caller still deletes its own
        /// handle.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);

        /// <summary>
        /// Narrows the clip in place; save it first with GetClipRgn to restore it afterwards.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern int IntersectClipRect(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Returns the object that was selected before; select it back before deleting the DC or
        /// the new object.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteDC(IntPtr hdc);

        /// <summary>
        /// Pass a screen-compatible DC; a fresh memory DC would give a monochrome bitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        #endregion

        #region user32

        /// <summary>
        /// Both rectangles go by reference, so neither can be null here; with SW_INVALIDATE the
        /// uncovered strip gets repainted.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref iGRECT prcScroll, ref iGRECT prcClip,
                                                  IntPtr hrgnUpdate, IntPtr prcUpdate, uint flags);

        /// <summary>
        /// With a zero lpRect it only reports whether the window has an update region.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetUpdateRect(IntPtr hWnd, IntPtr lpRect, [MarshalAs(UnmanagedType.Bool)] bool bErase);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        #endregion

        #region uxtheme

        /// <summary>
        /// Returns zero when visual styles are off or the class is unknown.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr OpenThemeData(IntPtr hwnd, string pszClassList);

        [DllImport("uxtheme.dll")]
        internal static extern int CloseThemeData(IntPtr hTheme);

        /// <summary>
        /// Returns an HRESULT; zero means success.
        /// </summary>
        [DllImport("uxtheme.dll")]
        internal static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId,
                                                       ref iGRECT pRect, ref iGRECT pClipRect);

        [DllImport("uxtheme.dll")]
        internal static extern int GetThemeColor(IntPtr hTheme, int iPartId, int iStateId, int iPropId, out int pColor);

        [DllImport("uxtheme.dll")]
        internal static extern int GetThemePartSize(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, ref iGRECT prc,
                                                    iGTHEME_SIZE eSize, out Size psz);

        #endregion

        #region comctl32

        [DllImport("comctl32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ImageList_DrawIndirect(ref IMAGELISTDRAWPARAMS pimldp);

        #endregion
    }
}
