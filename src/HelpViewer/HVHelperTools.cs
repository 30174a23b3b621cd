/*
 * Static helpers for the embedded browser and UI. They read and write the per-user registry values
 * for text size and zoom, and the zoom-reset flags, and the rest are pure helpers that split key
 * data, scale padding and lighten or darken colors. The registry methods open their keys on each
 * call and keep no state. The text-size methods go through CommonUtils, while the zoom methods use
 * Registry.CurrentUser directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EvteRio.HelpViewer
{
    class HVHelperTools
    {
        /// <summary>
        /// The text size is stored as a binary value whose first byte holds the size.
        /// </summary>
        const string RegKeyIEFontSize = @"Software\Microsoft\Internet Explorer\International\Scripts\3";
        const string RegValueIEFontSize = @"IEFontSize";

        const string RegValueIEFontSizePrivate = @"IEFontSizePrivate";

        /// <summary>
        /// ZoomFactor is stored in thousandths of a percent: 100000 means 100%.
        /// </summary>
        const string RegKeyIEZoomFactor = @"Software\Microsoft\Internet Explorer\Zoom";
        const string RegValueIEZoomFactor = @"ZoomFactor";

        const string RegValueIEFontSizeReset = @"ResetZoomOnStartup";
        const string RegValueIEZoomFactorReset = @"ResetZoomOnStartup2";

        /// <summary>
        /// Returns Unknown when the value is missing or empty. Otherwise the first byte is cast to
        /// the enum without a range check.
        /// </summary>
        public static HVTopicTextSize GetIETextSize()
        {
            var val = (byte[])CommonUtils.ReadRegistryValue(RegKeyIEFontSize, RegValueIEFontSize, RegistryHive.CurrentUser);
            if (val == null || val.Length < 1)
                return HVTopicTextSize.Unknown;
            return (HVTopicTextSize)(val[0]);
        }

        /// <summary>
        /// Keeps the other bytes of the stored value and replaces only the first, or starts from a
        /// 4-byte zero array when no value exists. The same bytes go to both value names. Because
        /// of &amp;&amp;, the private copy is written only after the first write succeeds.
        /// </summary>
        public static bool SetIETextSize(HVTopicTextSize size)
        {
            var val = (byte[])CommonUtils.ReadRegistryValue(RegKeyIEFontSize, RegValueIEFontSize, RegistryHive.CurrentUser);

            bool writeReg(string valueName) => CommonUtils.WriteRegistryValue(RegKeyIEFontSize, valueName, val,
                    RegistryValueKind.Binary, RegistryHive.CurrentUser);

            if (val == null || val.Length < 1)
                val = new byte[4];
            val[0] = (byte)size;

            return writeReg(RegValueIEFontSize) && writeReg(RegValueIEFontSizePrivate);
        }

        /// <summary>
        /// A missing ZoomFactor defaults to 100000, which gives 100. The cast unboxes before the
        /// division, e.g. 125000 becomes 125, and integer division drops any remainder.
        /// </summary>
        public static int GetIEZoomValue()
        {
            int value;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyIEZoomFactor, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.ExecuteKey))
            {
                value = (int)key.GetValue(RegValueIEZoomFactor, 100 * 1000) / 1000;
            }

            return value;
        }

        /// <summary>
        /// Reverses the scaling in GetIEZoomValue: 125 is stored as the DWORD 125000.
        /// </summary>
        public static void SetIEZoomValue(int zoom)
        {
            int value = zoom * 1000;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyIEZoomFactor, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.WriteKey))
            {
                key.SetValue(RegValueIEZoomFactor, value, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Each flag is stored as the DWORD 1 when true and 0 when false, both under the zoom key.
        /// </summary>
        public static void ResetIEZoomAndTextSize(bool resetZoom, bool resetFontSize)
        {
            int valueZoom = resetZoom ? 1 : 0;
            int valueSize = resetFontSize ? 1 : 0;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKeyIEZoomFactor, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.WriteKey))
            {
                key.SetValue(RegValueIEZoomFactorReset, valueZoom, RegistryValueKind.DWord);
                key.SetValue(RegValueIEFontSizeReset, valueSize, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Masking with KeyCode strips modifier bits, e.g. Control|A gives A. Values that name no
        /// Keys member give None.
        /// </summary>
        public static Keys GetKeyCode(Keys keyData)
        {
            var key = keyData & Keys.KeyCode;
            if (!Enum.IsDefined(typeof(Keys), (int)key))
                return Keys.None;
            return key;
        }

        public static bool IsShiftPressed(Keys keys) => (keys & Keys.Shift) == Keys.Shift;

        public static bool IsAltPressed(Keys keys) => (keys & Keys.Alt) == Keys.Alt;

        public static bool IsControlPressed(Keys keys) => (keys & Keys.Control) == Keys.Control;

        /// <summary>
        /// Each side is truncated toward zero after scaling: a left of 5 with multiplier 1.5 gives
        /// 7.
        /// </summary>
        public static Padding MultiplyPadding(Padding value, decimal multiplier)
        {
            var left = (int)(value.Left * multiplier);
            var top = (int)(value.Top * multiplier);
            var right = (int)(value.Right * multiplier);
            var bottom = (int)(value.Bottom * multiplier);
            return new Padding(left, top, right, bottom);
        }

        /// <summary>
        /// A negative factor scales each channel toward black: -0.25 turns 200 into 150. A zero or
        /// positive factor moves each channel toward 255: 0.5 turns 100 into 177. Factors from -1
        /// to 1 keep the channels within 0..255, which Color.FromArgb requires. Alpha is kept
        /// unchanged.
        /// </summary>
        public static Color ChangeColorBrightness(Color color, float correctionFactor)
        {
            float red = (float)color.R;
            float green = (float)color.G;
            float blue = (float)color.B;

            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {

                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            return Color.FromArgb(color.A, (int)red, (int)green, (int)blue);
        }

    }
}
