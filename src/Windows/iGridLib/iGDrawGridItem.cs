/*
 * Static helpers that paint the grid's small graphics: ellipsis, X and drop-down glyphs, sort and
 * triangle arrows, check marks, tree expand buttons and the size box, plus DPI values measured
 * once when the class is first used. Glyph sizes, indents and pen widths are derived from the side
 * length passed in, so callers decide the cell size and these methods fit the drawing inside it.
 * Triangle arrows are drawn in two steps: GetTriangleArrowHeight moves the origin through its ref
 * parameters and returns the row count, which DrawTriangleArrow then consumes. Several methods
 * switch the Graphics SmoothingMode and put the previous mode back afterwards.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;

namespace EvteRio.Windows.iGridLib
{
	#region iGDrawGridItem

	/// <summary>
	/// Holds no instance state; every member is static and the DPI fields are shared by all
	/// callers.
	/// </summary>
	internal class iGDrawGridItem
	{
		#region Fields (5)

		/// <summary>
		/// Horizontal DPI of the display context; 96 is the default until the static constructor
		/// measures it.
		/// </summary>
		internal static float DpiX = 96f;
		/// <summary>
		/// DpiX divided by 96, so 144 dpi gives 1.5; read by DpiScaleX.
		/// </summary>
		internal static float DpiFactorX = 1f;
		internal static float DpiY = 96f;
		internal static float DpiFactorY = 1f;
		/// <summary>
		/// Chooses between themed drawing and ControlPaint in DrawSizeBox; nothing in this class
		/// assigns it, so it stays false unless set elsewhere.
		/// </summary>
		internal static bool IsAppRenderedWithVisualStyles;

		
        #endregion Fields 
		#region Constructors (1)

        /// <summary>
        /// Runs once before any static member is first used, after the field initializers, so the
        /// defaults above are overwritten with measured values.
        /// </summary>
        static iGDrawGridItem()
        {
            InitializeDpiVars();
        }

		#endregion Constructors 
		#region Methods (18)

        private static void InitializeDpiVars()
        {
            // A throwaway 16x16 bitmap gives a Graphics to read DPI from without needing a window
            // handle; both objects are disposed right after.
            using (Bitmap bitmap = new Bitmap(16, 16))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    DpiX = graphics.DpiX;
                    DpiY = graphics.DpiY;
                }
            }
            DpiFactorX = DpiX / 96f;
            DpiFactorY = DpiY / 96f;
        }

        /// <summary>
        /// Factors of 1 or less return the value unchanged, so scaling only enlarges; larger
        /// factors truncate, so 16 at 1.5 gives 24 and 16 at 1.75 gives 28.
        /// </summary>
        internal static int DpiScaleX(int value)
        {
            if (DpiFactorX <= 1f)
            {
                return value;
            }
            return (int)(value * DpiFactorX);
        }

        internal static int DpiScaleY(int value)
        {
            if (DpiFactorY <= 1f)
            {
                return value;
            }
            return (int)(value * DpiFactorY);
        }

        // This method does not draw last pixels right and bottom of the rectangle
        public static void DrawRectangleWithBrush(Graphics g, Brush brush, int x, int y, int width, int height)
        {
            // top line
            g.FillRectangle(brush, x, y, width, 1);
            // right line
            g.FillRectangle(brush, x + width - 1, y, 1, height);
            // left line
            g.FillRectangle(brush, x, y, 1, height);
            // bottom line
            g.FillRectangle(brush, x, y + height - 1, width, 1);
        }

        /// <summary>
        /// Leaves a 3 pixel margin each side; three squares with two equal gaps take five square
        /// widths, so the side is the inner width divided by 5. Example width 26: inner 20, side 4,
        /// squares start at x+3, x+11 and x+19.
        /// </summary>
        public static void DrawEllipsisGlyph(Graphics g, Color color, int x, int y, int width, int height)
        {
            width -= 6;
            x += 3;
            int square_side = width / 5;
            // Inner widths below 5 leave no room for a square, so nothing is drawn.
            if (square_side <= 0)
            {
                return;
            }
            y += 2 * height / 3;
            // Splits the leftover from the division by 5 so the row of dots is centered.
            x += (width % 5) / 2;
            Brush brush = new SolidBrush(color);
            for (int i = 0; i < 3; i++)
            {
                g.FillRectangle(brush, x, y, square_side, square_side);
                x += 2 * square_side;
            }
        }

        /// <summary>
        /// Both limits come from the indent for the width, so a short but wide cell can still be
        /// rejected by the height test.
        /// </summary>
        public static void DrawXButtonGlyph(Graphics g, Color color, int x, int y, int width, int height)
        {
            float indent = GetGlyphIndent(width);
            float indent_sum = 2 * indent;
            if (width <= indent_sum)
            {
                return;
            }
            if (height <= indent_sum)
            {
                return;
            }
            SmoothingMode smoothing_mode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;
            using (Pen pen = new Pen(color, GetGlyphPenWidth(width)))
            {
                // The two diagonals use width - 1 and height - 1 as the last pixel; at width and
                // height 17 the indent is 4.5 and the first line runs from x+4.5,y+4.5 to
                // x+11.5,y+11.5.
                g.DrawLine(pen, x + indent, y + indent, x + width - 1 - indent, y + height - 1 - indent);
                g.DrawLine(pen, x + width - 1 - indent, y + indent, x + indent, y + height - 1 - indent);
            }
            g.SmoothingMode = smoothing_mode;
        }

        public static void DrawDropDownGlyph(Graphics g, Color color, int x, int y, int width, int height)
        {
            float indent = GetGlyphIndent(width);
            float indent_sum = 2 * indent;
            if (width <= indent_sum)
            {
                return;
            }
            if (height <= indent_sum)
            {
                return;
            }
            // Each arm of the V is half of the inset width and is drawn at 45 degrees, so the
            // glyph is length pixels tall.
            float length = (width - indent_sum) / 2;
            int middlex = x + width / 2;
            int height_over2 = height / 2;
            // The apex sits half an arm below the vertical middle, which centers the V. Example
            // 17x17: indent 4.5, length 4, apex at x+8,y+10, arm ends at x+4,y+6 and x+12,y+6.
            int middley = y + height_over2 + (int)(length / 2);
            SmoothingMode smoothing_mode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;
            using (Pen pen = new Pen(color, GetGlyphPenWidth(width)))
            {
                g.DrawLine(pen, middlex, middley, middlex - length, middley - length);
                g.DrawLine(pen, middlex, middley, middlex + length, middley - length);
            }
            g.SmoothingMode = smoothing_mode;
        }

        private static float GetGlyphIndent(int sideLength)
        {
            // Keeps the glyph inset at 4.5/17 of the side, so a side of 34 gives an indent of 9.
            return sideLength * 4.5f / 17f;
        }

        /// <summary>
        /// The pen stays 1.5 wide until scaledLength reaches 14, which happens at a side of 21 or more.
        /// Example: side 26 gives scaledLength 18 and a width of 1.5 * 1.1 = 1.65.
        /// </summary>
        private static float GetGlyphPenWidth(int sideLength)
        {
            float result = 1.5f;
            // Integer division truncates before the comparison, so side 20 gives 13 and keeps the
            // base width.
            int scaledLength = sideLength * 9 / 13;
            if (scaledLength >= 14)
            {
                result *= 1f + (scaledLength - 9) / 90f;
            }
            return result;
        }

        public static Size GetSortArrowSize(Size suggestedSize)
        {
            // An odd width gives the shaft a middle pixel with equal arm room on both sides.
            int widthLines = suggestedSize.Width;
            if (widthLines % 2 == 0)
                widthLines -= 1;
            // The width is then narrowed by a margin of 3/13 of the height each side, and the
            // arrow height is 9/13 of it. Example 13x13: width 13, indent 3, result 7x9.
            int indent = suggestedSize.Height * 3 / 13;
            widthLines -= 2 * indent;
            int heightTotal = suggestedSize.Height * 9 / 13;
            return new Size(widthLines, heightTotal);
        }

        public static void DrawSortArrow(Graphics g, Color color,
									int x, int y, int width, int height,
									iGSortArrowDirection direction)
        {
            SmoothingMode smoothing_mode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Arm length for the arrowhead; arms run at 45 degrees, so width 7 gives arms of 3
            // reaching from x to x+6 around middle_x x+3.
            int width_over2 = (width - 1) / 2;
            int middle_x = x + width / 2;

            int start_y = 0;
            float penWidth = 1.5f;
            // Same pen growth as GetGlyphPenWidth, but applied to the arrow height directly;
            // height 18 gives 1.5 * 1.1 = 1.65.
            if (height >= 14)
            {
                penWidth *= 1f + (height - 9) / 90f;
            }
            Pen pen = new Pen(color, penWidth);
            try
            {
                switch (direction)
                {
                    // Apex at the top: the shaft runs down the full height and both arms leave the
                    // apex downward.
                    case iGSortArrowDirection.Up:
                        start_y = y;
                        g.DrawLine(pen, middle_x, start_y, middle_x, start_y + height - 1);
                        g.DrawLine(pen, middle_x, start_y, middle_x - width_over2, start_y + width_over2);
                        g.DrawLine(pen, middle_x, start_y, middle_x + width_over2, start_y + width_over2);
						break;
					
                    // Mirror of Up with the apex on the bottom row; direction values other than Up
                    // and Down draw nothing.
                    case iGSortArrowDirection.Down:
                        start_y = y + height - 1;
                        g.DrawLine(pen, middle_x, start_y, middle_x, y);
                        g.DrawLine(pen, middle_x, start_y, middle_x - width_over2, start_y - width_over2);
                        g.DrawLine(pen, middle_x, start_y, middle_x + width_over2, start_y - width_over2);
						break;
					
                }
            }
            finally
            {
                pen?.Dispose();
            }
            g.SmoothingMode = smoothing_mode;
        }

        /// <summary>
        /// size is the number of rows (or columns) in the triangle; the base is 2 * (size - 1) + 1
        /// pixels wide and that width is returned.
        /// </summary>
        public static int DrawTriangleArrow(Graphics g, Color color,
			int x, int y, int size, iGArrowDirection direction)
        {
            if (size <= 0)
            {
                return 0;
            }
            using (Brush brush = new SolidBrush(color))
            {
                // Each pass draws one line and shrinks it by a pixel on both ends, so the loop
                // runs size times. Example size 3: lines of 5, 3 and 1 pixels, returning 5.
                int width = 2 * (size - 1);
                switch (direction)
                {
                    case iGArrowDirection.Up:
                    case iGArrowDirection.Down:
                        int right = x + width;
                        int add;
                        if (direction == iGArrowDirection.Up)
                        {
                            add = -1;
                            // For Up the full-width base is drawn on the last row and the lines
                            // climb toward the apex; Down starts with the base at y and moves
                            // down.
                            y = y + size - 1;
                        }
                        else
                        {
                            add = 1;
                        }
                        while (x <= right)
                        {
                            g.FillRectangle(brush, x, y, right - x + 1, 1);
                            ++x;
                            --right;
                            y += add;
                        }
                        break;

                    default: // case iGArrowDirection.Left, case iGArrowDirection.Right
                        int bottom = y + width;
                        int add_;
                        if (direction == iGArrowDirection.Left)
                        {
                            add_ = -1;
                            // Left starts the base on the last column and steps left so the apex
                            // points left; Right steps right from x.
                            x = x + size - 1;
                        }
                        else
                        {
                            add_ = 1;
                        }
                        while (y <= bottom)
                        {
                            g.FillRectangle(brush, x, y, 1, bottom - y + 1);
                            ++y;
                            --bottom;
                            x += add_;
                        }
                        break;
                }
            }
            return 2 * (size - 1) + 1;
        }

        public static int GetTriangleArrowHeight(ref int x, ref int y, int width, int height,
									iGArrowDirection direction, bool doubleArrow)
        {
            int side;
            int size;
            // The arrow is fitted to the shorter side of the area.
            side = (width > height) ? height : width;
            if (doubleArrow)
                size = (side / 3) | 1; // this number must be odd to centrate the arrow correctly
            else
				size = (side / 2) | 1; // this number must be odd to centrate the arrow correctly
			// Rows needed for a triangle whose base is size pixels, which is the size argument
			// DrawTriangleArrow expects.
			int arrowHeight = ((size - 1) / 2) + 1;
			int totalHeight = doubleArrow ? arrowHeight + arrowHeight : arrowHeight;

            switch (direction)
            {
                case iGArrowDirection.Up:
                case iGArrowDirection.Down:
					if (direction == iGArrowDirection.Up)
						y = y + (height - totalHeight) / 2;
					else
						y = y + height - (height - totalHeight) / 2 - totalHeight;
					x = x + (width - size) / 2;
					break;

				case iGArrowDirection.Left:
				case iGArrowDirection.Right:
					if (direction == iGArrowDirection.Left)
						x = x + (width - totalHeight) / 2;
					else
						x = x + width - (width - totalHeight) / 2 - totalHeight;
					y = y + (height - size) / 2;
					break;
            }
            // Returns the height of one arrow, not totalHeight, because each arrow of a pair is
            // drawn separately.
            return arrowHeight;
        }

        public static void DrawTriangleArrowOnButton(Graphics g, Color color,
									int x, int y, int width, int height,
									iGArrowDirection direction, bool doubleArrow)
        {
            // Insets the button area by 2 pixels on every side before fitting the arrow.
            width -= 4;
            height -= 4;
            x += 2;
            y += 2;
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // Moves x and y to the top-left of the first arrow. Example 20x20 double Up: inner 16,
            // size 5, arrowHeight 3, offsets of 5 on both axes.
            int arrowHeight = GetTriangleArrowHeight(ref x, ref y, width, height, direction, doubleArrow);

            DrawTriangleArrow(g, color, x, y, arrowHeight, direction);
            if (doubleArrow)
            {
                // The second arrow starts exactly one arrow height further along the pointing
                // axis, so the two touch.
                if (direction == iGArrowDirection.Up || direction == iGArrowDirection.Down)
                    y += arrowHeight;
                else
                    x += arrowHeight;
                DrawTriangleArrow(g, color, x, y, arrowHeight, direction);
            }
        }

        public static void DrawCheckMark(Graphics g, Color color, int checkBoxX, int checkBoxY, int checkBoxSideLength, int borderWidth)
        {
            // Margin is 2/11 of the box inside its border; the glyph square is what remains,
            // centered in the box.
            int gmargin = (checkBoxSideLength - 2 * borderWidth) * 2 / 11;
            int gsideLength = checkBoxSideLength - 2 * (gmargin + borderWidth);
            int gx = checkBoxX + (checkBoxSideLength - gsideLength) / 2;
            int gy = checkBoxY + (checkBoxSideLength - gsideLength) / 2;

            Point[] points = {
					new Point(gx + gsideLength - 1, gy),
					new Point(0, 0),
					new Point(0, 0)
				};
            // The valley point lies 5/8 of the side left of and below the top-right corner, and
            // the left end rises by its horizontal distance, giving a 45 degree short stroke.
            // Example side 13, border 1: points x+9,y+3, x+5,y+7, x+3,y+5.
            points[1].X = points[0].X - gsideLength * 5 / 8;
            points[1].Y = gy + gsideLength * 5 / 8;
            points[2].X = gx;
            points[2].Y = points[1].Y - (points[1].X - gx);

            // The polyline is redrawn one pixel lower each pass to thicken it; side 7 gives 3
            // passes.
            int iters = 2 + gsideLength / 5;
            using (Pen p = new Pen(color))
                for (int i = 1; i <= iters; ++i)
                {
                    g.DrawLines(p, points);
                    ++points[0].Y;
                    ++points[1].Y;
                    ++points[2].Y;
                }
        }

        /// <summary>
        /// An odd side gives the tree button a true middle pixel; only the width's parity is tested
        /// and the height is decremented with it.
        /// </summary>
        public static void MakeTreeButtonSideLengthOdd(ref Size suggestedSize)
        {
            if (suggestedSize.Width % 2 == 0)
            {
                --suggestedSize.Width;
                --suggestedSize.Height;
            }
        }

		public static void DrawTreeButton(Graphics g, int x, int y, int width, int height,
									bool expanded, Color backColor, Color foreColor)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            using (Brush gridBackBrush = new SolidBrush(backColor))
                g.FillRectangle(gridBackBrush, x, y, width, height);
            // Border uses a dark variant of the back color derived by iGColorManager.
            using (Brush darkBrush = new SolidBrush(iGColorManager.GetColorControlDark(backColor)))
                DrawRectangleWithBrush(g, darkBrush, x, y, width, height);

            // draw sign
            SmoothingMode tmp_smoothing_mode = g.SmoothingMode;
            // Smoothing is turned off so the sign's bars stay on whole pixels.
            g.SmoothingMode = SmoothingMode.None;
            int middle_x = x + width / 2;
            int middle_y = y + height / 2;
            int border = 1;
            int indent = width / 5;
            int rect_side = width - 2 * (indent + border);
            int gap;
            // gap is half of the bar thickness beyond one pixel: bars are 1 pixel thick below
            // width 19, 3 below 29 and 5 otherwise.
            if (width < 19)
            {
                gap = 0;
            }
            else if (width < 29)
            {
                gap = 1;
            }
            else
            {
                gap = 2;
            }
            // Example width 11: middle at x+5, indent 2, rect_side 5, so the bar covers x+3 to
            // x+7.
            int xdelta = rect_side / 2;
            using (Brush brush = new SolidBrush(foreColor))
            {
                int hlineHeight = 1 + 2 * gap;
                g.FillRectangle(brush, middle_x - xdelta, middle_y - gap, rect_side, hlineHeight);
                // The vertical bar is added only when collapsed, so a collapsed node shows a plus
                // and an expanded one a minus.
                if (!expanded)
                {
                    g.FillRectangle(brush, middle_x - gap, middle_y - xdelta, hlineHeight, rect_side);
                }
            }
            g.SmoothingMode = tmp_smoothing_mode;
        }

        public static void DrawSizeBox(Graphics g, int x, int y, int width, int height,
							Color backColor, iGSizeBoxAlign align, bool sizeGripVisible)
        {
            using (Brush gridBackBrush = new SolidBrush(backColor))
                g.FillRectangle(gridBackBrush, x, y, width, height);
            // With the grip hidden only the background fill is kept.
            if (!sizeGripVisible)
            {
				return;
            }
           
            // The grip is at most 16 pixels scaled for DPI; at 96 dpi a 20x17 box gives a 16x16
            // grip at x+4,y+1 when right aligned.
            int w = Math.Min(width, DpiScaleX(16));
            int h = Math.Min(height, DpiScaleY(16));
            // The grip always sits at the bottom, but moves to the right edge only for Right
            // alignment.
            int newX = (w < width) && (align == iGSizeBoxAlign.Right) ? x + width - w : x;
            int newY = (h < height) ? y + height - h : y;
            if (IsAppRenderedWithVisualStyles)
            {
                // The themed sizebox part draws left or right alignment itself through its state
                // value.
                int sizeBoxState = (align == iGSizeBoxAlign.Left) ? (int)iGOSThemeManager.SCROLLBAR_SIZEBOX_STATE.LEFTALIGN : (int)iGOSThemeManager.SCROLLBAR_SIZEBOX_STATE.RIGHTALIGN;
                iGOSThemeManager.DrawBackground(g,
							iGOSThemeManager.ThemeClasses.scrollbar, (int)iGOSThemeManager.SCROLLBAR_PART.SIZEBOX, sizeBoxState, newX, newY, w, h);
            }
            else
            {
                // The container saves the current transform and EndContainer restores it, so the
                // horizontal mirror affects only the grip. ScaleTransform(-1, 1) with the
                // translate prepended maps a point px to 2 * newX + w - px.
                GraphicsContainer container = null;
                if (align == iGSizeBoxAlign.Left)
                {
                    container = g.BeginContainer();
                    g.ScaleTransform(-1, 1);
                    g.TranslateTransform(-(2 * newX + w), 0);
                }
                ControlPaint.DrawSizeGrip(g, backColor, newX, newY, w, h);
                if (align == iGSizeBoxAlign.Left)
                {
                    g.EndContainer(container);
                }
            }
        }

		#endregion Methods 
	}

	#endregion iGDrawGridItem
}
