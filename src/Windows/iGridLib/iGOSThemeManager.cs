/*
 * Caches native visual-style theme handles for the button, scroll bar and list view classes and
 * draws or measures themed parts through them. Handles are opened lazily in a static array indexed
 * by the ThemeClasses value. When the system visual style changes, each open handle is closed and
 * zeroed, the cached check box size is cleared and the two border pens are rebuilt from list view
 * theme colors. DrawBackground, GetCheckBoxSize and SetBorderPens all obtain handles through
 * GetThemeData, so callers never open or close them.
 */
using System;
using System.Drawing;
using Microsoft.Win32;

namespace EvteRio.Windows.iGridLib
{
    internal class iGOSThemeManager
    {
        public enum BUTTON_CHECK_STATE
        {
            UNCHECKEDNORMAL = 1,
            UNCHECKEDHOT = 2,
            UNCHECKEDPRESSED = 3,
            UNCHECKEDDISABLED = 4,
            CHECKEDNORMAL = 5,
            CHECKEDHOT = 6,
            CHECKEDPRESSED = 7,
            CHECKEDDISABLED = 8,
            MIXEDNORMAL = 9,
            MIXEDHOT = 10,
            MIXEDPRESSED = 11,
            MIXEDDISABLED = 12,
        }

        public enum BUTTON_PART
        {
            PUSHBUTTON = 1,
            RADIOBUTTON = 2,
            CHECKBOX = 3,
            GROUPBOX = 4,
        }

        /// <summary>
        /// Property identifiers passed to GetThemeColor in SetBorderPens to read the list view
        /// border and fill colors.
        /// </summary>
        private enum ColorProperty
        {
            BorderColor = 3801,
            FillColor = 3802,
        }

        public enum PUSHBUTTON_STATE
        {
            NORMAL = 1,
            HOT = 2,
            PRESSED = 3,
            DISABLED = 4,
            DEFAULTED = 5,
        }

        public enum SCROLLBAR_ARROWBTN_STATE
        {
            UPNORMAL = 1,
            UPHOT = 2,
            UPPRESSED = 3,
            UPDISABLED = 4,

            DOWNNORMAL = 5,
            DOWNHOT = 6,
            DOWNPRESSED = 7,
            DOWNDISABLED = 8,

            LEFTNORMAL = 9,
            LEFTHOT = 10,
            LEFTPRESSED = 11,
            LEFTDISABLED = 12,

            RIGHTNORMAL = 13,
            RIGHTHOT = 14,
            RIGHTPRESSED = 15,
            RIGHTDISABLED = 16,

            UPHOVER = 17,
            DOWNHOVER = 18,
            LEFTHOVER = 19,
            RIGHTHOVER = 20,
        }

        public enum SCROLLBAR_PART
        {
            ARROWBTN = 1,
            THUMBBTNHORZ = 2,
            THUMBBTNVERT = 3,
            LOWERTRACKHORZ = 4,
            UPPERTRACKHORZ = 5,
            LOWERTRACKVERT = 6,
            UPPERTRACKVERT = 7,
            GRIPPERHORZ = 8,
            GRIPPERVERT = 9,
            SIZEBOX = 10,
        }

        public enum SCROLLBAR_PART_STATE
        {
            NORMAL = 1,
            HOT = 2,
            PRESSED = 3,
            DISABLED = 4,
            HOVER = 5,
        }

        public enum SCROLLBAR_SIZEBOX_STATE
        {
            RIGHTALIGN = 1,
            LEFTALIGN = 2,
        }

        /// <summary>
        /// Each value does double duty: its number is the index into ThemeData and its ToString
        /// name is the class name handed to OpenThemeData, so renaming a member changes which theme
        /// class is opened.
        /// </summary>
        public enum ThemeClasses
        {
            button,
            scrollbar,
            listview,
        }

        /// <summary>
        /// Must match the number of ThemeClasses members; a class beyond the array length throws
        /// inside GetThemeData, which the catch turns into IntPtr.Zero.
        /// </summary>
        private const int cThemeClassesCount = 3;
        /// <summary>
        /// IntPtr.Zero marks a slot that is not yet opened or was closed after a style change; the
        /// array also serves as the lock object.
        /// </summary>
        private static readonly IntPtr[] ThemeData;

        /// <summary>
        /// Size.Empty means not yet measured.
        /// </summary>
        private static Size fCheckBoxSize = Size.Empty;
        public static Pen BorderPenOuter;
        public static Pen BorderPenInner;

        static iGOSThemeManager()
        {
            // The array must exist before SetBorderPens runs, because that method opens the list
            // view handle through GetThemeData.
            ThemeData = new IntPtr[cThemeClassesCount];
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
            SetBorderPens();
        }

        private static void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Other preference categories leave handles, size and pens untouched.
            if (e.Category != UserPreferenceCategory.VisualStyle)
                return;
            lock (ThemeData)
            {
                for (int i = 0; i < ThemeData.GetLength(0); i++)
                {
                    // Handles are closed and zeroed so the next GetThemeData call reopens them
                    // under the new style.
                    if (ThemeData[i] == IntPtr.Zero)
                        continue;

                    iGNativeMethods.CloseThemeData(ThemeData[i]);
                    ThemeData[i] = IntPtr.Zero;
                }
            }
            // Forces GetCheckBoxSize to measure again under the new style.
            fCheckBoxSize = Size.Empty;
            SetBorderPens();
        }

        private static IntPtr GetThemeData(ThemeClasses themeClass)
        {
            try
            {
                // Opened with a null window handle, so the theme data is not bound to any window.
                if (ThemeData[(int) themeClass] == IntPtr.Zero)
                    ThemeData[(int) themeClass] = iGNativeMethods.OpenThemeData(IntPtr.Zero, themeClass.ToString());

                return ThemeData[(int) themeClass];
            }
            catch
            {
                // Any exception becomes IntPtr.Zero, which the native drawing and measuring calls
                // then receive.
                return IntPtr.Zero;
            }
        }

        public static bool DrawBackground(Graphics graphics, ThemeClasses themeClass, int themePart, int themeState,
                                          int x, int y, int width, int height)
        {
            bool result;
            // The Graphics is locked for GDI use until ReleaseHdc, which the finally block
            // guarantees even when drawing throws.
            IntPtr hDC = graphics.GetHdc();
            try
            {
                var rc = new iGNativeMethods.iGRECT(x, y, width, height);
                // The result is an HRESULT, so any value of 0 or above counts as success; the same
                // rectangle serves as target and clip, keeping the drawing inside the part.
                result = iGNativeMethods.DrawThemeBackground(GetThemeData(themeClass), hDC,
                                                             themePart, themeState, ref rc, ref rc) >= 0;
            }
            catch
            {
                result = false;
            }
            finally
            {
                graphics.ReleaseHdc(hDC);
            }
            return result;
        }

        public static Size GetCheckBoxSize()
        {
            // Empty doubles as the not-cached marker, so a 0 by 0 result is not kept and the size
            // is queried again on every call.
            if (fCheckBoxSize.IsEmpty)
            {
                iGNativeMethods.iGRECT rc = new iGNativeMethods.iGRECT(Rectangle.Empty);

                // TS_TRUE asks for the true size of a checked, normal check box; no device context
                // is supplied and the result goes straight into the cache field.
                iGNativeMethods.GetThemePartSize(GetThemeData(ThemeClasses.button), IntPtr.Zero, 
                    (int)BUTTON_PART.CHECKBOX, (int)BUTTON_CHECK_STATE.CHECKEDNORMAL, ref rc, 
                    iGNativeMethods.iGTHEME_SIZE.TS_TRUE, out fCheckBoxSize);
            }
            return fCheckBoxSize;
        }

        private static void SetBorderPens()
        {
            // This runs again on every style change, so the previous pens are disposed before
            // being replaced.
            if (BorderPenOuter != null)
                BorderPenOuter.Dispose();
            if (BorderPenInner != null)
                BorderPenInner.Dispose();

            int color;
            // Part and state 0 read the class-level color, which arrives in Win32 format and is
            // converted with FromWin32.
            iGNativeMethods.GetThemeColor(GetThemeData(ThemeClasses.listview), 0, 0, (int) ColorProperty.BorderColor, out color);
            BorderPenOuter = new Pen(ColorTranslator.FromWin32(color));
            iGNativeMethods.GetThemeColor(GetThemeData(ThemeClasses.listview), 0, 0, (int)ColorProperty.FillColor, out color);
            BorderPenInner = new Pen(ColorTranslator.FromWin32(color));
        }
    }
}
