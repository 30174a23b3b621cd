/*
 * Groups related iGrid settings into small objects that each keep a reference to the owning grid
 * and forward property reads and writes to the grid's fields or properties. Many setters then ask
 * the grid to repaint, and often to readjust scroll bars. The private ShouldSerialize/Reset pairs
 * follow the Windows Forms designer convention and compare current values with shared static
 * defaults. iGFooterCell is a lightweight handle that addresses footer data in the grid by row and
 * internal column index. iGRowHeader keeps its own width, visibility and painter state, and draws
 * row headers, their grid lines and glyphs for the grid. iGFillWithDataOptions is a plain options
 * holder with its defaults set in the constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The column header area (iGrid.Header).
    /// </summary>
    public class iGHeader
    {
        private iGrid fGrid;

        internal iGHeader(iGrid grid)
        {
            fGrid = grid;
        }

        [DefaultValue(true)]
        public bool Visible
        {
            // Visible and the two grid line styles below are forwarded to grid properties, so any
            // validation or repaint is left to the grid.
            get { return fGrid.HeaderVisible; }
            set { fGrid.HeaderVisible = value; }
        }

        public iGPenStyle HGridLinesStyle
        {
            get { return fGrid.HeaderHGridLinesStyle; }
            set { fGrid.HeaderHGridLinesStyle = value; }
        }

        public iGPenStyle VGridLinesStyle
        {
            get { return fGrid.HeaderVGridLinesStyle; }
            set { fGrid.HeaderVGridLinesStyle = value; }
        }

        public iGPenStyle SeparatingLine
        {
            get { return fGrid.fHeaderSeparatingLine; }
            set
            {
                // A null line throws ArgumentNullException before anything is stored. Otherwise
                // the style goes straight into the grid field, and the grid is asked to invalidate
                // and readjust its scroll bars.
                if (value == null)
                    throw new ArgumentNullException();
                fGrid.fHeaderSeparatingLine = value;
                fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }


        /// <summary>
        /// One default shared by all three header lines. The Reset methods assign a Clone of it
        /// rather than this static instance.
        /// </summary>
        internal static readonly iGPenStyle cDefaultLineStyle = new iGPenStyle(SystemColors.ControlDark, 1, DashStyle.Solid);

        /// <summary>
        /// The designer finds these methods by name: ShouldSerializeX decides whether X is written
        /// to the form code, and ResetX restores X when the user chooses Reset.
        /// </summary>
        private bool ShouldSerializeHGridLinesStyle() { return !cDefaultLineStyle.Equals(HGridLinesStyle); }
        private void ResetHGridLinesStyle() { HGridLinesStyle = cDefaultLineStyle.Clone(); }
        private bool ShouldSerializeVGridLinesStyle() { return !cDefaultLineStyle.Equals(VGridLinesStyle); }
        private void ResetVGridLinesStyle() { VGridLinesStyle = cDefaultLineStyle.Clone(); }
        private bool ShouldSerializeSeparatingLine() { return !cDefaultLineStyle.Equals(SeparatingLine); }
        private void ResetSeparatingLine() { SeparatingLine = cDefaultLineStyle.Clone(); }
    }

    /// <summary>
    /// The footer area (iGrid.Footer).
    /// </summary>
    public class iGFooter
    {
        /// <summary>
        /// The default footer separator is a solid ControlDark line of width 2.
        /// ShouldSerializeSeparatingLine and ResetSeparatingLine compare with it and clone it.
        /// </summary>
        public static readonly iGSeparatingLine cDefaultSeparatingLine = new iGSeparatingLine(SystemColors.ControlDark, 2, DashStyle.Solid);

        private iGrid fGrid;
        private iGFooterCellCollection fCells;

        internal iGFooter(iGrid grid)
        {
            fGrid = grid;
            // The cell collection is created once here, and every read of Cells returns this same
            // object.
            fCells = new iGFooterCellCollection(grid);
        }

        [DefaultValue(false)]
        public bool Visible
        {
            get { return fGrid.FooterVisible; }
            set { fGrid.FooterVisible = value; }
        }

        /// <summary>
        /// Hidden keeps the designer from serializing the footer cells; they are reached only
        /// through code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public iGFooterCellCollection Cells
        {
            get { return fCells; }
        }

        public iGSeparatingLine SeparatingLine
        {
            // The grid field is read through "as", so an object stored there that is not an
            // iGSeparatingLine comes back as null.
            get { return fGrid.fFooterSeparatingLine as iGSeparatingLine; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                fGrid.fFooterSeparatingLine = value;
                fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        private bool ShouldSerializeSeparatingLine() { return !cDefaultSeparatingLine.Equals(SeparatingLine); }
        /// <summary>
        /// The result of Clone is cast back to iGSeparatingLine before it is assigned.
        /// </summary>
        private void ResetSeparatingLine() { SeparatingLine = (iGSeparatingLine)cDefaultSeparatingLine.Clone(); }
    }

    /// <summary>
    /// The footer cells (iGrid.Footer.Cells[rowIndex, colIndex]).
    /// </summary>
    public class iGFooterCellCollection
    {
        private iGrid fGrid;

        internal iGFooterCellCollection(iGrid grid)
        {
            fGrid = grid;
        }

        public iGFooterCell this[int rowIndex, int colIndex]
        {
            get
            {
                // Public column indices are zero-based, but the handle and the grid calls use them
                // shifted up by one. colIndex 0 becomes internal column 1, and
                // iGFooterCell.ColIndex subtracts the one again.
                fGrid.CheckFooterCellIndices(rowIndex, colIndex + 1);
                // Each read builds a new handle that holds only coordinates. Two handles for the
                // same cell therefore read and write the same grid data.
                return new iGFooterCell(fGrid, rowIndex, colIndex + 1);
            }
        }

        public iGFooterCell this[int rowIndex, string colKey]
        {
            get
            {
                // The key is turned into an index by ColKeyToIndex, and that index is passed on as
                // is, without the +1 the integer indexer adds.
                int colIndex = fGrid.ColKeyToIndex(colKey, true);
                fGrid.CheckFooterCellIndices(rowIndex, colIndex);
                return new iGFooterCell(fGrid, rowIndex, colIndex);
            }
        }
    }

    /// <summary>
    /// A footer cell. The column index given to the constructor is the internal one.
    /// </summary>
    public class iGFooterCell
    {
        private iGrid fGrid;
        private int fRowIndex;
        private int fColIndex;

        /// <summary>
        /// Only the grid and the coordinates are stored. Every property goes back to the grid on
        /// each access, so a handle always shows current data for the indices it was made with.
        /// </summary>
        internal iGFooterCell(iGrid grid, int rowIndex, int colIndex)
        {
            fGrid = grid;
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            // Converts the internal index back to the public one: internal 3 is reported as 2.
            get { return fColIndex - 1; }
        }

        public object Value
        {
            // Each getter fetches the cell's data record from the grid and reads one member of it.
            // Each setter goes through its own grid method rather than writing into that record.
            get { return fGrid.GetFooterCellData(fRowIndex, fColIndex).Value; }
            set { fGrid.SetFooterCellValue(fRowIndex, fColIndex, value); }
        }

        public object AuxValue
        {
            get { return fGrid.GetFooterCellData(fRowIndex, fColIndex).AuxValue; }
            set { fGrid.SetFooterCellAuxValue(fRowIndex, fColIndex, value); }
        }

        public int ImageIndex
        {
            get { return fGrid.GetFooterCellData(fRowIndex, fColIndex).ImageIndex; }
            set { fGrid.SetFooterCellImageIndex(fRowIndex, fColIndex, value); }
        }

        public iGFooterCellStyle Style
        {
            get { return fGrid.GetFooterCellData(fRowIndex, fColIndex).Style; }
            set { fGrid.SetFooterCellStyle(fRowIndex, fColIndex, value); }
        }

        /// <summary>
        /// The total the grid calculates for the column (see iGrid.CalculateTotals).
        /// </summary>
        public iGAggregateFunction AggregateFunction
        {
            get { return fGrid.GetFooterCellData(fRowIndex, fColIndex).AggregateFunction; }
            set { fGrid.SetFooterCellAggregateFunction(fRowIndex, fColIndex, value); }
        }

        public string Text
        {
            // Text has no setter: the displayed string comes from the grid's GetFooterCellText.
            get { return fGrid.GetFooterCellText(fRowIndex, fColIndex); }
        }
    }

    /// <summary>
    /// The row header (iGrid.RowHeader): the column left of the cells that shows the current row
    /// glyph. It also draws itself for the grid.
    /// </summary>
    public class iGRowHeader
    {
        /// <summary>
        /// The default width is also the DefaultValue of Width, so the designer writes Width only
        /// when it differs from 20.
        /// </summary>
        private const int cDefaultWidth = 20;
        /// <summary>
        /// 9 is both the starting height of the glyph area in GetPreferredHeight and the largest
        /// side a glyph is drawn at.
        /// </summary>
        private const int cGlyphSize = 9;

        private iGrid fGrid;
        private bool fVisible = true;
        private int fWidth = cDefaultWidth;
        private bool fHotTracking = true;
        private Color fBackColor = Color.Empty;
        /// <summary>
        /// Provides the painter used when no custom painter handles headers. OnThemeChange and
        /// OnSettingChange are passed on to it.
        /// </summary>
        private iGControlPaintStyle fControlPaintStyle = new iGControlPaintStyle();

        internal iGRowHeader(iGrid grid)
        {
            fGrid = grid;
        }

        [DefaultValue(true)]
        public bool Visible
        {
            get { return fVisible; }
            set
            {
                // Only a real change calls OnWidthChanged, because hiding switches EffectiveWidth
                // between fWidth and 0.
                if (fVisible == value)
                    return;
                fVisible = value;
                OnWidthChanged();
            }
        }

        [DefaultValue(cDefaultWidth)]
        public int Width
        {
            get { return fWidth; }
            set
            {
                // Negative widths throw, and an unchanged width returns early. Zero is accepted,
                // and DrawRowHdrWithGridLines then draws nothing because it returns on a width of
                // 0 or less.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "Width cannot be negative");
                if (fWidth == value)
                    return;
                fWidth = value;
                OnWidthChanged();
            }
        }

        [DefaultValue(true)]
        public bool HotTracking
        {
            get { return fHotTracking; }
            set { fHotTracking = value; }
        }

        public Color BackColor
        {
            get { return fBackColor; }
            set
            {
                // Empty is the "no own color" value, and ShouldSerializeBackColor writes the color
                // only when it is not Empty. The repaint happens only while the grid's fRedraw is
                // true.
                fBackColor = value;
                if (fGrid.fRedraw)
                    fGrid.Invalidate();
            }
        }

        private bool ShouldSerializeBackColor() { return !fBackColor.IsEmpty; }
        private void ResetBackColor() { BackColor = Color.Empty; }

        internal int EffectiveWidth()
        {
            // The width the layout and drawing use. A hidden header with Width 20 takes 0 pixels,
            // while Width keeps 20 for when it is shown again.
            return fVisible ? fWidth : 0;
        }

        internal void OnThemeChange()
        {
            fControlPaintStyle.OnThemeChange();
        }

        internal void OnSettingChange()
        {
            fControlPaintStyle.OnSettingChange();
        }

        private void OnWidthChanged()
        {
            // Columns are auto-resized first, when the grid has that on. The invalidate and scroll
            // bar adjustment then see the new column widths.
            if (fGrid.fAutoResizeCols)
                fGrid.DoAutoResizeCols(0, 0, false, false, false);
            fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
        }

        private IiGControlPaint GetControlPaint(bool drawSystemBackground)
        {
            // Picks a painter in three steps. Without a system background the grid's plain painter
            // is used. With one, a custom painter that supports Header functions is used.
            // Otherwise the painter held by fControlPaintStyle is used.
            if (!drawSystemBackground)
                return fGrid.cControlPaintPlain;
            // A custom painter draws the row headers when it draws the column headers.
            if (fGrid.fCustomControlPaint != null && (fGrid.fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.Header) != iGControlPaintFunctions.None)
                return fGrid.fCustomControlPaint;
            return fControlPaintStyle.ControlPaint;
        }

        /// <summary>
        /// The height the row header of a row needs: the glyph or what the
        /// CustomDrawRowHdrGetHeight handlers ask for.
        /// </summary>
        internal int GetPreferredHeight(Graphics g, int rowIndex, bool rightToLeft)
        {
            // Indents always come from the system-background painter, whichever painter later
            // draws.
            iGIndent indent = GetControlPaint(true).GetRowHdrIndent(rightToLeft);
            int glyphAreaHeight = cGlyphSize;
            int customAreaHeight;
            bool includeIndents;
            // The handlers may change glyphAreaHeight (ref) and must supply customAreaHeight and
            // includeIndents (out).
            fGrid.DoCustomDrawRowHdrGetHeight(rowIndex, g, ref glyphAreaHeight, out customAreaHeight, out includeIndents);
            // The result is the larger area, plus the top and bottom indents when asked. Example:
            // glyph 9, custom 14 and indents 2 and 2 with includeIndents give 14 + 4 = 18.
            int height = Math.Max(glyphAreaHeight, customAreaHeight);
            if (includeIndents)
                height += indent.fTop + indent.fBottom;
            return height;
        }

        /// <summary>
        /// Draws a row header with its right (left with right-to-left) vertical line and its bottom
        /// line. rowIndex -1 draws an empty row header below the last row.
        /// </summary>
        internal void DrawRowHdrWithGridLines(Graphics g, int x, int y, int height, int rowIndex,
            iGControlState state, bool selected, bool isLastVisibleFrozenRow, bool rightToLeft)
        {
            int width = EffectiveWidth();
            if (width <= 0 || height <= 0)
                return;

            // The vertical line always uses the cells' vertical grid line style. The horizontal
            // line uses the frozen-rows separator for the last visible frozen row and the normal
            // horizontal style otherwise.
            iGrid.GridLineParams vLine = fGrid.GetGridLineStyleParams(fGrid.fVGridLinesStyle, null);
            iGrid.GridLineParams hLine = isLastVisibleFrozenRow
                ? fGrid.GetGridLineStyleParams(fGrid.fFrozenRowsSeparatingLineStyle, null)
                : fGrid.GetGridLineStyleParams(fGrid.fHGridLinesStyle, iGOrientation.Horizontal);
            // The finally block disposes the pens the line parameters carry, even if drawing or a
            // handler throws.
            try
            {
                int contentX = x;
                int contentWidth = width;
                int contentHeight = height;
                if (hLine.Visible)
                {
                    // The horizontal line runs along the bottom edge and extends PenExtra past the
                    // right side. The content then loses the line's width at the bottom. Example:
                    // height 20 with a 1-pixel line leaves 19.
                    int lineY = y + height - hLine.PenOffset;
                    g.DrawLine(hLine.Pen, x, lineY, x + width + hLine.PenExtra, lineY);
                    contentHeight -= hLine.Width;
                }
                if (vLine.Visible)
                {
                    // The vertical line sits at the right edge, or at the left edge for
                    // right-to-left layouts, where the content then starts after it. It runs only
                    // down to the content height plus PenExtra. Example: width 20 and a 1-pixel
                    // line in right-to-left give content from x + 1, 19 wide.
                    int lineX = rightToLeft ? x + vLine.Width - vLine.PenOffset : x + width - vLine.PenOffset;
                    g.DrawLine(vLine.Pen, lineX, y, lineX, y + contentHeight + vLine.PenExtra);
                    if (rightToLeft)
                        contentX += vLine.Width;
                    contentWidth -= vLine.Width;
                }
                // The content rectangle excludes both lines. The background is always requested
                // here, with the system background.
                DrawRowHdrWithoutGridLines(g, contentX, y, contentWidth, contentHeight, rowIndex, state, selected,
                    true, true, rightToLeft);
            }
            finally
            {
                if (vLine.Pen != null)
                    vLine.Pen.Dispose();
                if (hLine.Pen != null)
                    hLine.Pen.Dispose();
            }
        }

        /// <summary>
        /// Draws the background and the glyph of a row header, raising the row header drawing
        /// events of the grid for a real row (rowIndex >= 0).
        /// </summary>
        internal void DrawRowHdrWithoutGridLines(Graphics g, int x, int y, int width, int height, int rowIndex,
            iGControlState state, bool selected, bool drawBackground, bool drawSystemBackground, bool rightToLeft)
        {
            // An empty area returns before any event is raised.
            if (width <= 0 || height <= 0)
                return;

            IiGControlPaint controlPaint = GetControlPaint(drawSystemBackground);
            Rectangle bounds = new Rectangle(x, y, width, height);

            Color backColor = fBackColor;
            // Only real rows go through the dynamic back color event; the empty row below the last
            // row uses fBackColor as it is.
            if (rowIndex >= 0)
                backColor = fGrid.DoRowHdrDynamicBackColor(rowIndex, state, selected, backColor);

            // For a real row, the custom background handler's return value decides whether the
            // standard background is drawn, and the -1 row always gets it. In both cases
            // drawBackground false still skips drawing.
            if (rowIndex < 0 || fGrid.DoCustomDrawRowHdrBackground(rowIndex, g, bounds, state, selected))
            {
                if (drawBackground)
                    controlPaint.DrawRowHdr(g, x, y, width, height, state, backColor, Color.Empty, Color.Empty,
                        drawBackground, drawSystemBackground, rightToLeft);
            }

            // The empty row stops after its background: it gets no glyph and raises no foreground
            // event.
            if (rowIndex < 0)
                return;

            // The glyph area is at the near side inside the indents; the custom area is the rest.
            iGIndent indent = controlPaint.GetRowHdrIndent(rightToLeft);
            int innerX = x + indent.fLeft;
            int innerY = y + indent.fTop;
            // Inner sizes are clamped at 0 when the indents exceed the area.
            int innerWidth = Math.Max(0, width - indent.fLeft - indent.fRight);
            int innerHeight = Math.Max(0, height - indent.fTop - indent.fBottom);
            // The glyph gets at most 9 pixels of the inner width, and the custom area gets the
            // rest. Example: width 20 with left and right indents of 2 leaves 16 inner pixels. The
            // glyph takes 9 at the left (at the right in right-to-left) and the custom area takes
            // 7.
            int glyphWidth = Math.Min(cGlyphSize, innerWidth);
            Rectangle glyphBounds = rightToLeft
                ? new Rectangle(innerX + innerWidth - glyphWidth, innerY, glyphWidth, innerHeight)
                : new Rectangle(innerX, innerY, glyphWidth, innerHeight);
            Rectangle customBounds = rightToLeft
                ? new Rectangle(innerX, innerY, innerWidth - glyphWidth, innerHeight)
                : new Rectangle(innerX + glyphWidth, innerY, innerWidth - glyphWidth, innerHeight);

            // A true return from the foreground handler lets the standard glyph, chosen by
            // GetRowHdrGlyph, be drawn in the glyph area.
            if (fGrid.DoCustomDrawRowHdrForeground(rowIndex, g, glyphBounds, customBounds, state, selected))
                DrawRowHdrGlyph(g, fGrid.GetRowHdrGlyph(rowIndex), glyphBounds.X, glyphBounds.Y,
                    glyphBounds.Width, glyphBounds.Height, rightToLeft);
        }

        /// <summary>
        /// Draws the current row glyph (a triangle pointing to the cells) or the editing glyph
        /// (an I-beam) centred in the given area.
        /// </summary>
        internal void DrawRowHdrGlyph(Graphics g, iGRowHdrGlyph glyph, int glyphAreaX, int glyphAreaY,
            int glyphAreaWidth, int glyphAreaHeight, bool rightToLeft)
        {
            if (glyph == iGRowHdrGlyph.None || glyphAreaWidth <= 0 || glyphAreaHeight <= 0)
                return;

            // The side is limited to 9 and to the smaller side of the area, then centred with
            // integer division. Example: a 9 x 17 area gives size 9, left offset 0 and top offset
            // 4.
            int size = Math.Min(cGlyphSize, Math.Min(glyphAreaWidth, glyphAreaHeight));
            int left = glyphAreaX + (glyphAreaWidth - size) / 2;
            int top = glyphAreaY + (glyphAreaHeight - size) / 2;
            // The glyph color always comes from the system-background painter.
            Color color = GetControlPaint(true).ControlsForeColor;

            switch (glyph)
            {
                case iGRowHdrGlyph.CurRow:
                    // The triangle's base is 2 * half tall and its tip is half away, so an odd
                    // size loses a pixel. Size 9 gives half 4: 8 pixels tall and 4 wide. The tip
                    // points toward the cells: right normally, left in right-to-left.
                    int half = size / 2;
                    Point[] points = rightToLeft
                        ? new Point[] { new Point(left + half, top), new Point(left + half, top + 2 * half), new Point(left, top + half) }
                        : new Point[] { new Point(left, top), new Point(left, top + 2 * half), new Point(left + half, top + half) };
                    using (Brush brush = new SolidBrush(color))
                    {
                        g.FillPolygon(brush, points);
                    }
                    break;
                case iGRowHdrGlyph.Editing:
                    // The I-beam is a vertical stroke down the middle column with serifs from
                    // middle - 2 to middle + 2 on its top and bottom rows.
                    int middle = left + size / 2;
                    using (Pen pen = new Pen(color))
                    {
                        g.DrawLine(pen, middle, top, middle, top + size - 1);
                        g.DrawLine(pen, middle - 2, top, middle + 2, top);
                        g.DrawLine(pen, middle - 2, top + size - 1, middle + 2, top + size - 1);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The group box above the column headers (iGrid.GroupBox).
    /// </summary>
    public class iGGroupBox
    {
        /// <summary>
        /// These defaults are what the ShouldSerialize/Reset pairs below compare with and restore.
        /// </summary>
        public static readonly Color cDefaultHintBackColor = SystemColors.ControlDark;
        public static readonly Color cDefaultHintForeColor = SystemColors.ControlLightLight;
        public static readonly Color cDefaultBackColor = SystemColors.ControlDark;
        public static readonly Color cDefaultColHdrBorderColor = SystemColors.ControlDarkDark;

        private iGrid fGrid;

        internal iGGroupBox(iGrid grid)
        {
            fGrid = grid;
        }

        [DefaultValue(false)]
        public bool Visible
        {
            get { return fGrid.fGroupBoxVisible; }
            set
            {
                // An unchanged value returns early. Otherwise the group box's visibility changes
                // the layout, so the grid invalidates and readjusts its scroll bars.
                if (fGrid.fGroupBoxVisible == value)
                    return;
                fGrid.fGroupBoxVisible = value;
                fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        public Color HintBackColor
        {
            get { return fGrid.fGroupBoxHintBackColor; }
            set
            {
                fGrid.fGroupBoxHintBackColor = value;
                // Color changes only invalidate the header area; they do not readjust scroll bars.
                fGrid.InvalidateHeaderIfRedraw();
            }
        }

        public Color HintForeColor
        {
            get { return fGrid.fGroupBoxHintForeColor; }
            set
            {
                fGrid.fGroupBoxHintForeColor = value;
                fGrid.InvalidateHeaderIfRedraw();
            }
        }

        public Color BackColor
        {
            get { return fGrid.fGroupBoxBackColor; }
            set
            {
                fGrid.fGroupBoxBackColor = value;
                fGrid.InvalidateHeaderIfRedraw();
            }
        }

        public Color ColHdrBorderColor
        {
            get { return fGrid.fGroupBoxColHdrBorderColor; }
            set
            {
                fGrid.fGroupBoxColHdrBorderColor = value;
                fGrid.InvalidateHeaderIfRedraw();
            }
        }

        /// <summary>
        /// Color's == also compares known-color identity. A color with the same ARGB value as the
        /// system default but made another way still counts as different and is serialized.
        /// </summary>
        private bool ShouldSerializeHintBackColor() { return HintBackColor != cDefaultHintBackColor; }
        private void ResetHintBackColor() { HintBackColor = cDefaultHintBackColor; }
        private bool ShouldSerializeHintForeColor() { return HintForeColor != cDefaultHintForeColor; }
        private void ResetHintForeColor() { HintForeColor = cDefaultHintForeColor; }
        private bool ShouldSerializeBackColor() { return BackColor != cDefaultBackColor; }
        private void ResetBackColor() { BackColor = cDefaultBackColor; }
        private bool ShouldSerializeColHdrBorderColor() { return ColHdrBorderColor != cDefaultColHdrBorderColor; }
        private void ResetColHdrBorderColor() { ColHdrBorderColor = cDefaultColHdrBorderColor; }

        /// <summary>
        /// Whether the column headers in the group box show a button that ungroups the column.
        /// </summary>
        [DefaultValue(true)]
        public bool ColHdrXButtons
        {
            get { return fGrid.fGroupBoxColHdrXButtons; }
            set
            {
                // There is no early return: the group box header sizes are always recalculated
                // before the layout is redone, so the repaint uses sizes that match the new button
                // setting.
                fGrid.fGroupBoxColHdrXButtons = value;
                fGrid.UpdateGroupBoxColHdrSizes();
                fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        [DefaultValue(iGGroupBoxLayout.Row)]
        public iGGroupBoxLayout Layout
        {
            get { return fGrid.fGroupBoxLayout; }
            set
            {
                // An unchanged layout returns early; any change invalidates and readjusts scroll
                // bars.
                if (fGrid.fGroupBoxLayout == value)
                    return;
                fGrid.fGroupBoxLayout = value;
                fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }
    }

    /// <summary>
    /// The frozen rows and columns (iGrid.FrozenArea).
    /// </summary>
    public class iGFrozenArea
    {
        private iGrid fGrid;

        internal iGFrozenArea(iGrid grid)
        {
            fGrid = grid;
        }

        [DefaultValue(0)]
        public int ColCount
        {
            // Both counts and both edges are forwarded to grid properties, so their checks and
            // repaint are left to the grid.
            get { return fGrid.FrozenColCount; }
            set { fGrid.FrozenColCount = value; }
        }

        [DefaultValue(0)]
        public int RowCount
        {
            get { return fGrid.FrozenRowCount; }
            set { fGrid.FrozenRowCount = value; }
        }

        /// <summary>
        /// The line between the frozen and the scrolled columns.
        /// </summary>
        public iGPenStyle ColsEdge
        {
            get { return fGrid.FrozenColsSeparatingLine; }
            set { fGrid.FrozenColsSeparatingLine = value; }
        }

        /// <summary>
        /// The line between the frozen and the scrolled rows.
        /// </summary>
        public iGPenStyle RowsEdge
        {
            get { return fGrid.FrozenRowsSeparatingLine; }
            set { fGrid.FrozenRowsSeparatingLine = value; }
        }

        [DefaultValue(false)]
        public bool SortFrozenRows
        {
            get { return fGrid.SortFrozenRows; }
            set { fGrid.SortFrozenRows = value; }
        }

        /// <summary>
        /// The edge defaults are shared with iGGridLines, and Reset assigns a Clone of them.
        /// </summary>
        private bool ShouldSerializeColsEdge() { return !iGGridLines.cDefaultFrozenAreaGridLineStyle.Equals(ColsEdge); }
        private void ResetColsEdge() { ColsEdge = iGGridLines.cDefaultFrozenAreaGridLineStyle.Clone(); }
        private bool ShouldSerializeRowsEdge() { return !iGGridLines.cDefaultFrozenAreaGridLineStyle.Equals(RowsEdge); }
        private void ResetRowsEdge() { RowsEdge = iGGridLines.cDefaultFrozenAreaGridLineStyle.Clone(); }
    }

    /// <summary>
    /// The grid lines of the cells area (iGrid.GridLines).
    /// </summary>
    public class iGGridLines
    {
        /// <summary>
        /// The default frozen-area edge style, darker than the normal cell grid lines. iGFrozenArea
        /// uses it as well.
        /// </summary>
        public static readonly iGPenStyle cDefaultFrozenAreaGridLineStyle = new iGPenStyle(SystemColors.ControlDarkDark, 1, DashStyle.Solid);

        private iGrid fGrid;

        internal iGGridLines(iGrid grid)
        {
            fGrid = grid;
        }

        [DefaultValue(iGGridLinesMode.Horizontal | iGGridLinesMode.Vertical)]
        public iGGridLinesMode Mode
        {
            get { return fGrid.fGridLinesMode; }
            set
            {
                // An unchanged mode returns early; any change invalidates and readjusts scroll
                // bars.
                if (fGrid.fGridLinesMode == value)
                    return;
                fGrid.fGridLinesMode = value;
                fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        public iGPenStyle Horizontal
        {
            get { return fGrid.fHGridLinesStyle; }
            set { fGrid.fHGridLinesStyle = CheckStyle(value); fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw(); }
        }

        public iGPenStyle Vertical
        {
            get { return fGrid.fVGridLinesStyle; }
            set { fGrid.fVGridLinesStyle = CheckStyle(value); fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw(); }
        }

        public iGPenStyle HorizontalLastRow
        {
            get { return fGrid.fHLastRowGridLineStyle; }
            set { fGrid.fHLastRowGridLineStyle = CheckStyle(value); fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw(); }
        }

        public iGPenStyle VerticalLastCol
        {
            get { return fGrid.fVLastColGridLineStyle; }
            set { fGrid.fVLastColGridLineStyle = CheckStyle(value); fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw(); }
        }

        public iGPenStyle GroupRows
        {
            get { return fGrid.fGroupRowsGridLinesStyle; }
            set { fGrid.fGroupRowsGridLinesStyle = CheckStyle(value); fGrid.InvalidateGridAndAdjustScrollBarsIfRedraw(); }
        }

        public iGPenStyle HorizontalExtended
        {
            get { return fGrid.fHExtendedGridLineStyle; }
            // The two extended-line styles only invalidate, and only while fRedraw is true; scroll
            // bars are left alone.
            set { fGrid.fHExtendedGridLineStyle = CheckStyle(value); if (fGrid.fRedraw) fGrid.Invalidate(); }
        }

        public iGPenStyle VerticalExtended
        {
            get { return fGrid.fVExtendedGridLineStyle; }
            set { fGrid.fVExtendedGridLineStyle = CheckStyle(value); if (fGrid.fRedraw) fGrid.Invalidate(); }
        }

        // The style the grid starts with for all its cell grid lines.
        internal static readonly iGPenStyle cDefaultGridLineStyle = new iGPenStyle(SystemColors.Control, 1, DashStyle.Solid);

        /// <summary>
        /// Each line property has its own ShouldSerialize/Reset pair against cDefaultGridLineStyle,
        /// and each Reset assigns a Clone of it.
        /// </summary>
        private bool ShouldSerializeHorizontal() { return !cDefaultGridLineStyle.Equals(Horizontal); }
        private void ResetHorizontal() { Horizontal = cDefaultGridLineStyle.Clone(); }
        private bool ShouldSerializeVertical() { return !cDefaultGridLineStyle.Equals(Vertical); }
        private void ResetVertical() { Vertical = cDefaultGridLineStyle.Clone(); }
        private bool ShouldSerializeHorizontalLastRow() { return !cDefaultGridLineStyle.Equals(HorizontalLastRow); }
        private void ResetHorizontalLastRow() { HorizontalLastRow = cDefaultGridLineStyle.Clone(); }
        private bool ShouldSerializeVerticalLastCol() { return !cDefaultGridLineStyle.Equals(VerticalLastCol); }
        private void ResetVerticalLastCol() { VerticalLastCol = cDefaultGridLineStyle.Clone(); }
        private bool ShouldSerializeGroupRows() { return !cDefaultGridLineStyle.Equals(GroupRows); }
        private void ResetGroupRows() { GroupRows = cDefaultGridLineStyle.Clone(); }
        private bool ShouldSerializeHorizontalExtended() { return !cDefaultGridLineStyle.Equals(HorizontalExtended); }
        private void ResetHorizontalExtended() { HorizontalExtended = cDefaultGridLineStyle.Clone(); }
        private bool ShouldSerializeVerticalExtended() { return !cDefaultGridLineStyle.Equals(VerticalExtended); }
        private void ResetVerticalExtended() { VerticalExtended = cDefaultGridLineStyle.Clone(); }

        private static iGPenStyle CheckStyle(iGPenStyle value)
        {
            // A null style or a negative Width throws before anything is stored. Width 0 passes.
            // The value is returned so each setter can validate and assign in one expression.
            if (value == null)
                throw new ArgumentNullException();
            if (value.Width < 0)
                throw new ArgumentOutOfRangeException();
            return value;
        }
    }

    /// <summary>
    /// The tree lines drawn in the level indent of tree rows (iGrid.TreeLines).
    /// </summary>
    public class iGTreeLines
    {
        public static readonly Color cDefaultColor = SystemColors.ControlDark;

        private iGrid fGrid;

        internal iGTreeLines(iGrid grid)
        {
            fGrid = grid;
        }

        public Color Color
        {
            get { return fGrid.TreeLineColor; }
            set { fGrid.TreeLineColor = value; }
        }

        /// <summary>
        /// The color is compared with Color's ==, with the same known-color behaviour as in
        /// iGGroupBox.
        /// </summary>
        private bool ShouldSerializeColor() { return Color != cDefaultColor; }
        private void ResetColor() { Color = cDefaultColor; }
    }

    /// <summary>
    /// The parameters of the group rows that grouping creates (iGrid.DefaultAutoGroupRow).
    /// </summary>
    public class iGDefaultAutoGroupRow
    {
        private iGrid fGrid;

        internal iGDefaultAutoGroupRow(iGrid grid)
        {
            fGrid = grid;
        }

        [DefaultValue(17)]
        public int Height
        {
            get { return fGrid.DefaultAutoGroupRowHeight; }
            set
            {
                // The height is checked before it is stored, so a rejected value leaves the old
                // height in place.
                iGrid.CheckRowHeight(value);
                fGrid.DefaultAutoGroupRowHeight = value;
            }
        }

        [DefaultValue(true)]
        public bool Expanded
        {
            get { return fGrid.DefaultAutoGroupRowExpanded; }
            set { fGrid.DefaultAutoGroupRowExpanded = value; }
        }

        [DefaultValue(iGTreeButtonState.Visible)]
        public iGTreeButtonState TreeButton
        {
            get { return fGrid.DefaultAutoGroupRowTreeButton; }
            set { fGrid.DefaultAutoGroupRowTreeButton = value; }
        }
    }

    /// <summary>
    /// The layout object of the grid (iGrid.LayoutObject).
    /// </summary>
    public class iGLayout
    {
        private iGrid fGrid;

        internal iGLayout(iGrid grid)
        {
            fGrid = grid;
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the back-reference to
        /// the grid is never written to form code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public iGrid Grid
        {
            get { return fGrid; }
        }
    }

    /// <summary>
    /// The strings the grid shows in its user interface (iGrid.UIStrings).
    /// </summary>
    public class iGUIStrings
    {
        /// <summary>
        /// Each constant serves as both the field's starting value and its property's DefaultValue,
        /// so the designer writes only labels that were changed.
        /// </summary>
        internal const string cDefaultGroupBoxHintText = "Drag a column header here to group by that column.";
        internal const string cDefaultGroupRowTextSelected = "Selected";
        internal const string cDefaultGroupRowTextNotSelected = "Not selected";
        internal const string cDefaultSearchWindowLabelNext = "Next";
        internal const string cDefaultSearchWindowLabelPrev = "Previous";

        private iGrid fGrid;
        internal string fGroupBoxHintText = cDefaultGroupBoxHintText;
        internal string fGroupRowTextSelected = cDefaultGroupRowTextSelected;
        internal string fGroupRowTextNotSelected = cDefaultGroupRowTextNotSelected;
        internal string fSearchWindowLabelNext = cDefaultSearchWindowLabelNext;
        internal string fSearchWindowLabelPrev = cDefaultSearchWindowLabelPrev;

        internal iGUIStrings(iGrid grid)
        {
            fGrid = grid;
        }

        /// <summary>
        /// The label of the key that finds the next match in the search-as-type window.
        /// </summary>
        [DefaultValue(cDefaultSearchWindowLabelNext)]
        public string SearchWindowLabelNext
        {
            get { return fSearchWindowLabelNext; }
            // The setters store any string, null included, without a check.
            set { fSearchWindowLabelNext = value; }
        }

        /// <summary>
        /// The label of the key that finds the previous match in the search-as-type window.
        /// </summary>
        [DefaultValue(cDefaultSearchWindowLabelPrev)]
        public string SearchWindowLabelPrev
        {
            get { return fSearchWindowLabelPrev; }
            set { fSearchWindowLabelPrev = value; }
        }
    }

    /// <summary>
    /// The options of iGrid.FillWithData.
    /// </summary>
    public class iGFillWithDataOptions
    {
        public iGFillWithDataOptions()
        {
            // Only the settings that are not false, zero or null by default are set here. Any
            // option not named, such as UseCurColSet, AppendRows, AddRowKeyCol and the column
            // names, stays false or null.
            DataStartRow = 0;
            // int.MaxValue as the record count means the count does not limit any source with
            // fewer records.
            DataRowCount = int.MaxValue;
            // Data readers are closed after loading unless a caller turns this off.
            CloseDataReader = true;
            AddTreeButtons = true;
        }

        /// <summary>
        /// Fill the existing columns (matched by key) instead of creating new ones.
        /// </summary>
        public bool UseCurColSet { get; set; }

        /// <summary>
        /// Add the rows after the existing ones instead of replacing them.
        /// </summary>
        public bool AppendRows { get; set; }

        /// <summary>
        /// The first record to load.
        /// </summary>
        public int DataStartRow { get; set; }

        /// <summary>
        /// The most records to load.
        /// </summary>
        public int DataRowCount { get; set; }

        /// <summary>
        /// The field whose value becomes the row key.
        /// </summary>
        public string RowKeyCol { get; set; }

        /// <summary>
        /// Whether the key field also becomes a column.
        /// </summary>
        public bool AddRowKeyCol { get; set; }

        /// <summary>
        /// The field whose (Int32) value becomes the row level.
        /// </summary>
        public string RowLevelCol { get; set; }

        /// <summary>
        /// Whether the level field also becomes a column.
        /// </summary>
        public bool AddRowLevelCol { get; set; }

        /// <summary>
        /// Whether rows with children get a visible tree button.
        /// </summary>
        public bool AddTreeButtons { get; set; }

        /// <summary>
        /// Whether a data reader passed to FillWithData is closed afterwards.
        /// </summary>
        public bool CloseDataReader { get; set; }
    }
}
