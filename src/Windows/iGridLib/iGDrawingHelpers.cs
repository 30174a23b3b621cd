using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// Places images and controls in an area and mirrors alignments for right-to-left layout.
    /// </summary>
    internal static class iGAligner
    {
        /// <summary>
        /// Swaps the left and right sides.
        /// </summary>
        public static iGIndent RtlTranslateIndent(iGIndent indent)
        {
            int left = indent.fLeft;
            indent.fLeft = indent.fRight;
            indent.fRight = left;
            return indent;
        }

        /// <summary>
        /// Swaps left and right alignments; center alignments stay as they are.
        /// </summary>
        public static ContentAlignment RtlTranslateContentAlignment(ContentAlignment align)
        {
            switch (align)
            {
                case ContentAlignment.TopLeft:
                    return ContentAlignment.TopRight;
                case ContentAlignment.TopRight:
                    return ContentAlignment.TopLeft;
                case ContentAlignment.MiddleLeft:
                    return ContentAlignment.MiddleRight;
                case ContentAlignment.MiddleRight:
                    return ContentAlignment.MiddleLeft;
                case ContentAlignment.BottomLeft:
                    return ContentAlignment.BottomRight;
                case ContentAlignment.BottomRight:
                    return ContentAlignment.BottomLeft;
                default:
                    return align;
            }
        }

        /// <summary>
        /// Moves x and y (the area's top-left corner on entry) to where an image of the given size
        /// goes inside the area less the indent. In right-to-left layout the alignment is mirrored.
        /// </summary>
        public static void AdjustImageLocation(ref int x, ref int y, int areaWidth, int areaHeight,
            int imageWidth, int imageHeight, ContentAlignment align, iGIndent indent, bool rightToLeft)
        {
            if (rightToLeft)
            {
                align = RtlTranslateContentAlignment(align);
            }
            x += indent.fLeft;
            y += indent.fTop;
            int freeWidth = areaWidth - indent.fLeft - indent.fRight - imageWidth;
            int freeHeight = areaHeight - indent.fTop - indent.fBottom - imageHeight;
            switch (align)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    x += freeWidth / 2;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    x += freeWidth;
                    break;
            }
            switch (align)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y += freeHeight / 2;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y += freeHeight;
                    break;
            }
        }
    }

    internal static class iGColorManager
    {
        /// <summary>
        /// The shadow color for a control drawn on the given background.
        /// </summary>
        public static Color GetColorControlDark(Color backColor)
        {
            if (backColor.ToArgb() == SystemColors.Control.ToArgb())
            {
                return SystemColors.ControlDark;
            }
            return ControlPaint.Dark(backColor);
        }
    }

    /// <summary>
    /// A line style: color, width in pixels (0 hides the line) and dash style.
    /// </summary>
    public class iGPenStyle
    {
        private Color fColor;
        private int fWidth;
        private DashStyle fDashStyle;

        public iGPenStyle()
            : this(SystemColors.ControlDark, 1, DashStyle.Solid)
        {
        }

        public iGPenStyle(Color color, int width, DashStyle dashStyle)
        {
            fColor = color;
            fWidth = width;
            fDashStyle = dashStyle;
        }

        public Color Color
        {
            get { return fColor; }
            set { fColor = value; }
        }

        public int Width
        {
            get { return fWidth; }
            set { fWidth = value; }
        }

        public DashStyle DashStyle
        {
            get { return fDashStyle; }
            set { fDashStyle = value; }
        }

        public virtual iGPenStyle Clone()
        {
            return new iGPenStyle(fColor, fWidth, fDashStyle);
        }

        /// <summary>
        /// Two line styles are equal when they draw the same line (the grid skips assigning an
        /// equal style).
        /// </summary>
        public override bool Equals(object obj)
        {
            iGPenStyle other = obj as iGPenStyle;
            return other != null && other.GetType() == GetType()
                && other.fColor == fColor && other.fWidth == fWidth && other.fDashStyle == fDashStyle;
        }

        public override int GetHashCode()
        {
            return fColor.GetHashCode() ^ fWidth ^ ((int)fDashStyle << 8);
        }
    }

    /// <summary>
    /// The line that separates the header or the footer from the cells.
    /// </summary>
    public class iGSeparatingLine : iGPenStyle
    {
        public iGSeparatingLine()
        {
        }

        public iGSeparatingLine(Color color, int width, DashStyle dashStyle)
            : base(color, width, dashStyle)
        {
        }

        public override iGPenStyle Clone()
        {
            return new iGSeparatingLine(Color, Width, DashStyle);
        }
    }
}
