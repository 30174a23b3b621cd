/*
 * Paints the grid's column header band and its footer band, and exposes public helpers that paint
 * a single column header cell or the row-header corners into any Graphics, for example when
 * printing. DrawHeader and DrawFooter work the same way. They walk the columns in display order
 * through fColIdxFromOrd and resolve spanned cells through a flat span map indexed by row order
 * times fColCount plus column index. They size each cell from visible columns and rows, draw the
 * grid lines and hand the cell to DoDrawColHdr or DrawUniCellContents. Both save the GDI and GDI+
 * clip regions first, because non-frozen columns are clipped while being drawn. Both restore the
 * clip before painting the row-header part, then dispose the pens they obtained and the saved
 * regions. Header cell state (hot, pressed, disabled) comes from the shared mouse-tracking fields,
 * so the visuals follow the current mouse data at paint time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : Control, ISupportInitialize
    {
        /// <summary>
        /// Works out the visual state of the header cell at rowIndex/colIndex. A disabled control
        /// wins over everything. Only the cell recorded in fColHdrDrawnHot can be anything other
        /// than Normal; every other cell is drawn Normal.
        /// </summary>
        private iGControlState GetColHdrState(int rowIndex, int colIndex)
        {
            if (!Enabled)
                return iGControlState.Disabled;

            var state = iGControlState.Normal;

            if (!fColHdrDrawnHot.IsEmpty && fColHdrDrawnHot.RowIndex == rowIndex && fColHdrDrawnHot.ColIndex == colIndex)
            {
                // While the column-resize cursor is shown and the button is down, the cell is
                // shown Hot rather than Pressed, so resizing does not look like a click on the
                // header.
                if (Cursor == fCursorColResize && fMouseData.State == iGControlState.Pressed)
                    state = iGControlState.Hot;
                // Check whether the drop-down list is active.
                else if (fColHdrDropDownActive)
                    state = iGControlState.Hot;
                else
                    switch (fMouseData.State)
                    {
                        case (iGControlState.Hot):
                            state = iGControlState.Hot;
                            break;
                        case (iGControlState.Pressed):
                            // Pressed is shown only when header pressing is allowed both globally
                            // and for the current column, the left button is down and the press is
                            // on the cell body. A press on the combo or X button leaves the cell
                            // Hot; any other element control leaves it Normal.
                            if (fHeaderAllowPress && fCurColHeaderAllowPress && fMouseData.MouseButton == MouseButtons.Left)
                                switch (fMouseData.ElemControl)
                                {
                                    case (iGElemControl.None):
                                        state = iGControlState.Pressed;
                                        break;
                                    case (iGElemControl.ComboButton):
                                    case (iGElemControl.XButton):
                                        state = iGControlState.Hot;
                                        break;
                                }
                            break;
                    }

                // Hot is downgraded to Normal unless hot tracking is on for the grid and for the
                // header and the current paint style's flags include Background. A Pressed state
                // is never downgraded here.
                if (state == iGControlState.Hot)
                    if (!fHotTracking || !fHeaderHotTracking || !IsHeaderHotTrackFlagSet(iGHdrHotTrackFlags.Background))
                        state = iGControlState.Normal;
            }

            return state;
        }

        /// <summary>
        /// Paints the group box strip, then the header rows below it, then the empty area after the
        /// last column, then the row-header corner cell and the bottom separating line, all within
        /// the band starting at x, y and width wide. Rows are stacked upward: row order 0 sits at
        /// the bottom next to the separating line, and each later visible row sits above the
        /// previous one.
        /// </summary>
        private void DrawHeader(Graphics g, int x, int y, int width, Rectangle clipRectangle)
        {
            if (!fHeaderVisible)
                return;

            // If RightToLeft then 'X axis' grows up and the right side is the beginning. Left side is the end.
            bool rightToLeft = RightToLeft == RightToLeft.Yes;

            // The group box occupies the top of the header area and is drawn only if it touches
            // the clip rectangle; the header rows then start right below it.
            int groupBoxHeight = GetGroupBoxHeight();
            Rectangle rect = new Rectangle(x, y, width, groupBoxHeight);
            if (clipRectangle.IntersectsWith(rect))
                DrawGroupBoxInternal(g, x, y, width, groupBoxHeight, fGroupBoxColHdrBorderColor, true, true, true,
                    false, true, true, false, true, rightToLeft);

            int rowHdrWidth = fRowHeader.EffectiveWidth();
            y += groupBoxHeight;

            // separatingLineBottom is the bottom edge of all visible header rows and the starting
            // point from which each column's cells are stacked upward.
            int height = HeaderVisibleRowsTotalHeight;
            int separatingLineBottom = y + height;

            rect.Y = y;
            rect.Height = height;
            // Nothing of the header rows needs painting when their band is outside the invalidated
            // area, so the method returns before any pen or region is created.
            if (!clipRectangle.IntersectsWith(rect))
                return;

            IiGControlPaint headerControlPaint;
            IiGControlPaint cellCtrlsControlPaint;
            iGIndent headerIndent;
            bool headerHasBorder;
            bool comboRenderWithXPStyles;
            // Only headerControlPaint, cellCtrlsControlPaint and headerHasBorder are used below;
            // the other out values are ignored.
            GetHeaderDrawParams(true, out headerControlPaint, out cellCtrlsControlPaint,
                out headerIndent, out headerHasBorder, out comboRenderWithXPStyles);

            GridLineParams vGridLineParams = GetGridLineStyleParams(fHeaderVGridLinesStyle, null);
            GridLineParams hGridLineParams = GetGridLineStyleParams(fHeaderHGridLinesStyle, null);
            GridLineParams separatingLineParams = GetGridLineStyleParams(fHeaderSeparatingLine, null);
            GridLineParams frozenSeparatingLineParams = GetGridLineStyleParams(fFrozenColsSeparatingLineStyle, null);

            // When the header paint draws its own borders, all explicit header lines are
            // turned off to avoid doubling them.
            if (headerHasBorder)
            {
                // With these flags cleared, no line widths are reserved either, because every
                // width below is taken only when its params are Visible.
                vGridLineParams.Visible = hGridLineParams.Visible = separatingLineParams.Visible
                     = frozenSeparatingLineParams.Visible = false;
            }

            // Obtaining the GDI+ clipping region (which can also be inifinite in which case nothing gets clipped)
            IntPtr originalGdiHrgn = iGNativeMethods.CreateRectRgn(0, 0, 0, 0);
            // The device context is taken only long enough to copy the current GDI clip region. It
            // is released at once so GDI+ drawing on g can continue. The saved region is treated
            // as usable only when the call returns 1.
            IntPtr hdc = g.GetHdc();
            bool originalGdiHrgnValid = (iGNativeMethods.GetClipRgn(hdc, originalGdiHrgn) == 1);
            g.ReleaseHdc(hdc);
            // The GDI+ clip is saved too, because SetNonFrozenColsClipRect changes it. Both saved
            // clips are put back by RestoreGdiPlusAndGdiClipRegions and disposed at the end of the
            // method.
            Region originalGdiPlusClipRegion = g.Clip;

            // Computing the position of the first column next to the row header
            int curColX;
            // The row header is excluded from the column area. In left-to-right layout it sits at
            // the left, so columns start after rowHdrWidth; in right-to-left it sits at the right,
            // so the available width shrinks but x stays.
            if (rightToLeft)
                curColX = GetFirstColX(rightToLeft, x, width - rowHdrWidth);
            else
                curColX = GetFirstColX(rightToLeft, x + rowHdrWidth, width - rowHdrWidth);

            int curColBottomY;
            iGColData colData;
            iGHdrRowData hdrRowData;
            int colIndex;
            int headerMapOrd;
            int curColWidth;
            int headerMapValue;

            bool frozenSeparatorDrawn = false;
            int sortedNotGroupedColCount = GetSortedNotGroupedColCount();
            int firstVisibleRowIndex = GetHeaderFirstVisibleRowIndex();
            // For each header row, lastCellEndCols holds the column order just past the last cell
            // drawn in that row. Any column order below it is still covered by a horizontally
            // spanned cell and must be skipped for that row.
            int[] lastCellEndCols = new int[fHeaderRowCount];
            bool isFirstVisibleCol = true;
            // isFirstVisibleCol makes sure the extra group-level width is added only to the first
            // visible column. lastVisibleFrozenColOrder marks where the frozen separator goes.
            int lastVisibleFrozenColOrder = GetLastVisibleFrozenColOrder();

            // Drawing the headers for visible columns
            for (int colOrder = 0; colOrder < fColCount; colOrder++)
            {
                // Initializing the non-frozen columns regions
                if (colOrder == fFrozenColCount)
                {
                    // Frozen columns are drawn before this point without clipping. From the first
                    // non-frozen column on, drawing is clipped to the scrollable area so scrolled
                    // cells cannot paint over the frozen ones.
                    if (IsScrollableHorz())
                        SetNonFrozenColsClipRect(g, curColX, x, y, width, height, rightToLeft);
                    // From here on, curColX follows the scrolled position returned by GetScrolledX
                    // instead of the unscrolled layout.
                    curColX = GetScrolledX(curColX, rightToLeft);
                }

                // Drawing the spanned header cells for the column.
                curColBottomY = separatingLineBottom;
                // Columns are visited in display order; colIndex is the data index used for
                // fColDatas and for the span map.
                colIndex = fColIdxFromOrd[colOrder]; // getting the actual column index from the column order
                colData = fColDatas[colIndex];

                // Don't draw invisible columns
                if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
                {
                    // The inner loop advances rowOrder itself, either by one for skipped rows or
                    // by the whole vertical span of a drawn cell, so it is a while loop rather
                    // than a for loop.
                    int rowOrder = 0;
                    while (rowOrder < fHeaderRowCount)
                    {
                        hdrRowData = fHeaderRows[rowOrder];
                        // Hidden header rows take no height and draw nothing.
                        if (!hdrRowData.Visible)
                        {
                            rowOrder++;
                            continue;
                        }

                        // Ignoring the currently covered cells
                        if (lastCellEndCols[rowOrder] > colOrder)
                        {
                            rowOrder++;
                            // A covered row still occupies its height, so the bottom edge moves up
                            // by it. This keeps the rows above it at the right y.
                            curColBottomY -= hdrRowData.Height;
                            continue;
                        }

                        // The span map stores one value per (row, column) cell, and every cell
                        // belonging to the same spanned header shares that value. The value modulo
                        // fColCount gives the column where the span starts; for example, with
                        // fColCount 5 a value of 7 gives origin column 2.
                        int rowMapOrd = rowOrder * fColCount;
                        headerMapOrd = rowMapOrd + colIndex;
                        headerMapValue = fHeaderSpanMap[headerMapOrd];
                        int spanOriginColIndex = headerMapValue % fColCount;
                        curColWidth = 0;

                        iGSortOrder sortOrder; int sortIndex;
                        // Sort order and sort index are read for the current row and column and
                        // passed on so that the sort icon and number can be drawn in the cell.
                        GetColHdrSortInfoForDrawing(rowOrder, colIndex, false,
                            sortedNotGroupedColCount,
                            out sortOrder, out sortIndex);

                        // Calculating the combined width (if the header cell spans on multiple columns)
                        int iColOrder = colOrder;
                        // Walks right in display order while the neighbouring cell in this row
                        // still holds the same span value, summing the widths of visible columns
                        // only. When it ends, iColOrder is one past the last spanned column, or
                        // fColCount.
                        while (fHeaderSpanMap[headerMapOrd] == headerMapValue)
                        {
                            int colOrderColIndex = fColIdxFromOrd[iColOrder];
                            iGColData c = fColDatas[colOrderColIndex];
                            if (IsColVisible(c.Visible, c.ShowWhenGrouped, colOrderColIndex))
                            {
                                // The extra group-level width belongs to the first visible column,
                                // so it is counted only when the span starts at that column. The
                                // same amount is added later when curColX advances, which keeps
                                // the two in step.
                                if (isFirstVisibleCol && iColOrder == colOrder)
                                    curColWidth += GetGroupLevelsExtraWidth();
                                curColWidth += c.Width;
                            }
                            // The check stops before fColIdxFromOrd is read past its end when the
                            // span reaches the last column.
                            if (++iColOrder == fColCount)
                                break;

                            headerMapOrd = rowMapOrd + fColIdxFromOrd[iColOrder];
                        }

                        // Calculating the combined height (if the header cell spans on multiple rows)
                        headerMapOrd = rowMapOrd + colIndex;
                        // curRowTopY starts at the cell's bottom and moves up by each visible row
                        // the cell covers vertically. cellRowOrder keeps the row where the span
                        // begins, which is used for state and data lookup.
                        int curRowTopY = curColBottomY;
                        int cellRowOrder = rowOrder;
                        while (fHeaderSpanMap[headerMapOrd] == headerMapValue)
                        {
                            // Moving the map index by fColCount steps to the same column one row
                            // further up.
                            headerMapOrd += fColCount;

                            hdrRowData = fHeaderRows[rowOrder];
                            // Every row covered by this cell is marked as occupied up to
                            // iColOrder, so the later columns inside the span skip these rows.
                            lastCellEndCols[rowOrder] = iColOrder;
                            if (hdrRowData.Visible)
                                curRowTopY -= hdrRowData.Height;

                            // The loop leaves rowOrder at the first row above the span, which is
                            // where the outer loop continues.
                            if (++rowOrder == fHeaderRowCount)
                                break;
                        }

                        // Calcutating the horizontal location for drawing
                        int headerX;
                        // In right-to-left layout curColX is the cell's right edge, so the cell's
                        // left x is found by subtracting its width.
                        if (rightToLeft)
                            headerX = curColX - curColWidth;
                        else
                            headerX = curColX;

                        // Only draw visible parts
                        if (clipRectangle.IntersectsWith(new Rectangle(headerX, curRowTopY, curColWidth,
                                curColBottomY - curRowTopY)))
                        {
                            // columnVLinesWidth and columnHLinesWidth are the space that the
                            // cell's right (or left in right-to-left) and bottom lines take. They
                            // are subtracted from the area handed to DoDrawColHdr.
                            int columnVLinesWidth = 0;
                            int columnHLinesWidth = 0;
                            bool hasFrozenColumnSeparatingLine = false;
                            // A cell whose span ends at the last visible frozen column gets the
                            // frozen separator instead of an ordinary vertical grid line.
                            if (frozenSeparatingLineParams.Visible && (iColOrder == lastVisibleFrozenColOrder + 1))
                            {
                                hasFrozenColumnSeparatingLine = true;
                                columnVLinesWidth = fFrozenColsSeparatingLineStyle.Width;

                                // The frozen separator runs through the whole header height in one
                                // stroke, so it is drawn only for the first such cell. Further
                                // cells in other rows still reserve its width.
                                if (!frozenSeparatorDrawn)
                                {
                                    // PenOffset moves the pen so the line falls inside the
                                    // reserved width. The line lies on the cell's right edge in
                                    // left-to-right layout and on its left edge in right-to-left
                                    // layout.
                                    int lineX = headerX - frozenSeparatingLineParams.PenOffset;
                                    if (rightToLeft)
                                        lineX += columnVLinesWidth;
                                    else
                                        lineX += curColWidth;

                                    g.DrawLine(frozenSeparatingLineParams.Pen, lineX, y, lineX, y + height + frozenSeparatingLineParams.PenExtra);
                                    frozenSeparatorDrawn = true;
                                }
                            }
                            else if (vGridLineParams.Visible)
                            {
                                // An ordinary vertical line covers only this cell's height, from
                                // its top to its bottom plus PenExtra.
                                columnVLinesWidth = fHeaderVGridLinesStyle.Width;
                                int lineX = headerX - vGridLineParams.PenOffset;
                                if (rightToLeft)
                                    lineX += columnVLinesWidth;
                                else
                                    lineX += curColWidth;

                                g.DrawLine(vGridLineParams.Pen, lineX, curRowTopY, lineX, curColBottomY + vGridLineParams.PenExtra);
                            }

                            // For the row next to the separating line, only the separator's width
                            // is reserved; the separator itself is drawn once across the full
                            // width near the end of the method.
                            if (cellRowOrder == firstVisibleRowIndex && separatingLineParams.Visible)
                                columnHLinesWidth = fHeaderSeparatingLine.Width;
                            else if (hGridLineParams.Visible)
                            {
                                columnHLinesWidth = fHeaderHGridLinesStyle.Width;
                                // The horizontal grid line is drawn along the cell's bottom edge.
                                // It is shortened by the frozen separator's width on the side
                                // where that separator lies, so the two do not overlap.
                                int lineY = curColBottomY - hGridLineParams.PenOffset;
                                int lineXBegin = headerX;
                                int lineXEnd = headerX + curColWidth + hGridLineParams.PenExtra;
                                if (hasFrozenColumnSeparatingLine)
                                {
                                    if (rightToLeft)
                                        lineXBegin += fFrozenColsSeparatingLineStyle.Width;
                                    else
                                        lineXEnd -= fFrozenColsSeparatingLineStyle.Width;
                                }
                                g.DrawLine(hGridLineParams.Pen, lineXBegin, lineY, lineXEnd, lineY);
                            }

                            // In right-to-left layout the vertical line is on the left, so the
                            // painted area starts after it.
                            int drawHeaderX = headerX;
                            if (rightToLeft)
                                drawHeaderX += columnVLinesWidth;
                            // The cell is drawn with the state of its origin cell, so a hot or
                            // pressed spanned header looks the same across all its columns.
                            DoDrawColHdr(g, headerControlPaint, cellCtrlsControlPaint, GetColHdrState(cellRowOrder, spanOriginColIndex),
                                headerMapValue, cellRowOrder, spanOriginColIndex, drawHeaderX, curRowTopY,
                                curColWidth - columnVLinesWidth, curColBottomY - curRowTopY - columnHLinesWidth,
                                sortOrder, sortIndex,
                                false, false, true, true, true, false, false);
                        }

                        // The next cell in this column starts right above the one just handled.
                        curColBottomY = curRowTopY;
                    }

                    // Advance to the next column's edge using only this column's own width, not
                    // the span width, since spans are handled through lastCellEndCols. The loop
                    // stops once the edge leaves the band because later columns cannot be seen.
                    if (rightToLeft)
                    {
                        curColX -= colData.Width;
                        if (isFirstVisibleCol)
                            curColX -= GetGroupLevelsExtraWidth();

                        if (curColX <= x)
                            break;
                    }
                    else
                    {
                        curColX += colData.Width;
                        if (isFirstVisibleCol)
                            curColX += GetGroupLevelsExtraWidth();

                        // For example, with x 0, width 500 and curColX reaching 510, the loop ends
                        // here and the empty-area fill below is skipped.
                        if (curColX >= x + width)
                            break;
                    }

                    // Only reached for visible columns, so hidden leading columns do not consume
                    // the first-column flag.
                    isFirstVisibleCol = false;
                }
            }

            // Draw the remaining headers if any
            if ((curColX < x + width && !rightToLeft) || (curColX > x && rightToLeft))
            {
                // When the columns end before the far edge, the leftover strip is painted as an
                // empty header part. In right-to-left layout it runs from x to the last column's
                // left edge.
                if (rightToLeft)
                {
                    curColWidth = curColX - x;
                    curColX = x;
                }
                else
                    curColWidth = x + width - curColX;

                // The empty part stops above the bottom line so the separator or horizontal grid
                // line stays visible.
                int h = height;
                if (separatingLineParams.Visible)
                    h -= fHeaderSeparatingLine.Width;
                else if (hGridLineParams.Visible)
                    h -= fHeaderHGridLinesStyle.Width;
                // ItemRight with Normal state and empty colours lets the header paint fill the
                // strip after the last column.
                headerControlPaint.DrawHeader(g, curColX, y, curColWidth, h,
                    iGHeaderPart.ItemRight, iGControlState.Normal, Color.Empty, Color.Empty, Color.Empty,
                    true, true, rightToLeft);

                if (hGridLineParams.Visible && !separatingLineParams.Visible)
                {
                    // With a horizontal grid line but no separator, a line is drawn under the
                    // empty strip as well, so the bottom border runs without a gap.
                    int lineY = separatingLineBottom - hGridLineParams.PenOffset - fHeaderSeparatingLine.Width;
                    g.DrawLine(hGridLineParams.Pen, curColX, lineY, curColX + curColWidth - hGridLineParams.PenExtra, lineY);
                }
            }

            // The saved clip is restored before the row-header corner is drawn, since that cell
            // lies outside the non-frozen clip area.
            RestoreGdiPlusAndGdiClipRegions(g, originalGdiPlusClipRegion, originalGdiHrgn, originalGdiHrgnValid);

            // Draw the row header column header
            if (rightToLeft)
                curColX = x + width - rowHdrWidth;
            else
                curColX = x;
            // The corner above the row header spans the full header height.
            curColWidth = rowHdrWidth;
            curColBottomY = y;
            int colHeight = height;

            int separatorLineWidth;
            // The corner reserves the same bottom line width as the column cells: the separator
            // when visible, otherwise the horizontal grid line.
            if (separatingLineParams.Visible)
                separatorLineWidth = fHeaderSeparatingLine.Width;
            else if (hGridLineParams.Visible)
                separatorLineWidth = fHeaderHGridLinesStyle.Width;
            else
                separatorLineWidth = 0;

            int vGridLineWidth = 0;
            // The vertical row header line
            if (vGridLineParams.Visible)
            {
                vGridLineWidth = fHeaderVGridLinesStyle.Width;
                int lineX;
                // The corner's vertical line sits on the side facing the columns: its right edge
                // in left-to-right layout and its left edge in right-to-left layout.
                if (rightToLeft)
                    lineX = curColX + fHeaderVGridLinesStyle.Width - vGridLineParams.PenOffset;
                else
                    lineX = curColX + curColWidth - vGridLineParams.PenOffset;
                g.DrawLine(vGridLineParams.Pen, lineX, curColBottomY, lineX, curColBottomY + colHeight + vGridLineParams.PenExtra);
            }

            int headerHdrX = curColX;
            // The corner contents exclude the vertical line's width, and in right-to-left layout
            // also start after it.
            int headerHdrWidth = curColWidth - vGridLineWidth;
            if (rightToLeft)
                headerHdrX += vGridLineWidth;
            int headerHdrY = curColBottomY;
            int headerHdrHeight = colHeight - separatorLineWidth;
            iGControlState rowHdrState;
            // The corner is shown in the mouse's state only when the mouse data refers to the
            // header's row-header cell. Hot is downgraded to Normal under the same hot-tracking
            // rules as the column headers.
            if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Header && fMouseData.IsHeaderRowHdr)
            {
                rowHdrState = fMouseData.State;
                if (rowHdrState == iGControlState.Hot && (!fHotTracking || !fHeaderHotTracking || !IsHeaderHotTrackFlagSet(iGHdrHotTrackFlags.Background)))
                    rowHdrState = iGControlState.Normal;
            }
            else
                rowHdrState = iGControlState.Normal;
            DoDrawRowHeaderColHdr(g, headerHdrX, headerHdrY, headerHdrWidth, headerHdrHeight,
                rowHdrState, true, true, rightToLeft);

            // Draw the row header part of the horizontal line
            if (hGridLineParams.Visible && !separatingLineParams.Visible)
            {
                // With no separating line, the horizontal grid line is extended under the corner
                // cell to close the bottom border.
                int lineY = separatingLineBottom - hGridLineParams.PenOffset;
                g.DrawLine(hGridLineParams.Pen, curColX, lineY, curColX + rowHdrWidth - hGridLineParams.PenExtra, lineY);
            }

            // Draw the bottom separating line
            if (separatingLineParams.Visible)
            {
                // The separator is drawn once across the whole header width, over the space
                // reserved for it in the first visible row.
                int lineY = separatingLineBottom - separatingLineParams.PenOffset;
                g.DrawLine(separatingLineParams.Pen, x, lineY, x + width - separatingLineParams.PenExtra, lineY);
            }

            // These pens come from GetGridLineStyleParams in this method and are disposed here. A
            // null Pen is skipped.
            if (separatingLineParams.Pen != null)
                separatingLineParams.Pen.Dispose();
            if (frozenSeparatingLineParams.Pen != null)
                frozenSeparatingLineParams.Pen.Dispose();
            if (vGridLineParams.Pen != null)
                vGridLineParams.Pen.Dispose();
            if (hGridLineParams.Pen != null)
                hGridLineParams.Pen.Dispose();

            // The saved GDI+ region and the GDI region handle are released last, after they were
            // restored into g.
            if (originalGdiPlusClipRegion != null)
                originalGdiPlusClipRegion.Dispose();
            iGNativeMethods.DeleteObject(originalGdiHrgn);

        }

        /// <summary>
        /// Draws the row-header corner cell with the header paint's Item part. Returns without
        /// drawing when the area is empty or negative in either direction.
        /// </summary>
        private void DoDrawRowHeaderColHdr(Graphics g, int contentsAndFillX, int contentsAndFillY,
            int contentsAndFillWidth, int contentsAndFillHeight, iGControlState state,
            bool drawBackground, bool drawSystemBackground, bool rightToLeft)
        {
            if (g == null)
                throw new ArgumentNullException("g");
            if (contentsAndFillWidth <= 0 || contentsAndFillHeight <= 0)
                return;

            IiGControlPaint headerControlPaint;
            IiGControlPaint cellCtrlsControlPaint;
            iGIndent headerIndent;
            bool headerHasBorder;
            bool comboRenderWithXPStyles;
            GetHeaderDrawParams(true, out headerControlPaint, out cellCtrlsControlPaint, out headerIndent,
                out headerHasBorder, out comboRenderWithXPStyles);

            // The hot and pressed back colours come from the grid settings; the normal back colour
            // is left empty for the paint to choose.
            headerControlPaint.DrawHeader(g, contentsAndFillX, contentsAndFillY, contentsAndFillWidth, contentsAndFillHeight,
                iGHeaderPart.Item, state, Color.Empty, fHeaderHotTrackBackColor, fHeaderPressedItemBackColor,
                drawBackground, drawSystemBackground, rightToLeft);
        }

        /// <summary>
        /// Chooses which hot-tracking flag set applies. XP-style rendering overrides the
        /// appearance; otherwise Style3D has its own set and every other appearance uses the flat
        /// set.
        /// </summary>
        private iGHdrHotTrackFlags GetHeaderHotTrackFlags()
        {
            if (fHeaderControlPaintStyle.RenderWithXPStyles)
                return fHeaderHotTrackFlagsXPStyles;

            switch (fHeaderControlPaintStyle.Appearance)
            {
                case iGControlPaintAppearance.Style3D:
                    return fHeaderHotTrackFlagsStyle3D;
                default:// iGControlPaintAppearance.StyleFlat:
                    return fHeaderHotTrackFlagsStyleFlat;
            }
        }

        /// <summary>
        /// True when any bit of flag is present in the flag set that applies now.
        /// </summary>
        private bool IsHeaderHotTrackFlagSet(iGHdrHotTrackFlags flag)
        {
            return (GetHeaderHotTrackFlags() & flag) != 0;
        }

        /// <summary>
        /// Measures the sort indicator for a column header. It returns an empty SortInfoParams when
        /// sortIndex is negative, or when the indicator is hidden by the styles and not forced.
        /// </summary>
        private SortInfoParams GetSortInfoParams(Graphics g, int sortIndex, IiGControlPaint controlPaint, Font font,
            iGColHdrStyle cellStyle, iGColHdrStyle colStyle,
            bool forceDrawSortInfo, bool plainSortInfo)
        {
            var r = new SortInfoParams();

            // Plain sort info always uses cControlPaintPlain, whatever paint the header uses.
            if (sortIndex >= 0 && (forceDrawSortInfo || GetColHdrSortInfoVisible(cellStyle, colStyle)))
            {
                var ctrlPaint = !plainSortInfo ? controlPaint : cControlPaintPlain;
                // The icon is sized from a square whose side is the font height rounded up; for a
                // 13.3-pixel font the paint is asked for a 14 × 14 icon.
                int iconRowSizeSide = (int)Math.Ceiling(font.GetHeight(g));
                r.IconSize = ctrlPaint.GetHeaderSortIconSize(new Size(iconRowSizeSide, iconRowSizeSide));
                // A sort index of 0 shows the icon only; the number is added only from 1 upward.
                if (sortIndex > 0)
                {
                    r.Text = sortIndex.ToString();
                    // The text rendering hint is set before measuring so the measured size matches
                    // how the text is later rendered. This changes the hint on g as a side effect.
                    g.TextRenderingHint = fTextRenderingHint;
                    r.TextSize = g.MeasureString(r.Text, font).ToSize();
                }

                // Two pixels of padding go on each side. For example, an 8-pixel icon and 7-pixel
                // text give 2 + 8 + 7 + 2 = 19; the height is the larger of the two.
                r.WholeSize.Width = 2 + r.IconSize.Width + r.TextSize.Width + 2;
                r.WholeSize.Height = Math.Max(r.TextSize.Height, r.IconSize.Height);
            }

            return r;
        }

        /// <summary>
        /// Resolves sort-indicator visibility: a cell style value other than NotSet decides.
        /// Otherwise the column style decides, and if that is NotSet too the indicator is shown.
        /// </summary>
        private bool GetColHdrSortInfoVisible(iGColHdrStyle cellStyle, iGColHdrStyle colStyle)
        {
            if (cellStyle == null || cellStyle.SortInfoVisible == iGBool.NotSet)
            {
                if (colStyle.SortInfoVisible == iGBool.NotSet)
                    return true;
                return colStyle.SortInfoVisible == iGBool.True;
            }
            return cellStyle.SortInfoVisible == iGBool.True;
        }

        /// <summary>
        /// Public entry for drawing the row-header corner cell into any Graphics, always in the
        /// Normal state.
        /// </summary>
        public void DrawRowHeaderColHdrContents(Graphics g, int x, int y, int width, int height,
            bool drawBackground, bool drawSystemBackground, bool adjustForPrinter)
        {
            // The printer flag is a field read during drawing; it is cleared in finally so an
            // exception cannot leave later screen painting in printer mode.
            fAdjustDrawingForPrinter = adjustForPrinter;
            try
            {
                DoDrawRowHeaderColHdr(g, x, y, width, height, iGControlState.Normal,
                    drawBackground, drawSystemBackground, RightToLeft == RightToLeft.Yes);
            }
            finally
            {
                fAdjustDrawingForPrinter = false;
            }
        }

        /// <summary>
        /// Public entry for drawing a single column header cell into any Graphics. It validates its
        /// arguments and switches the printer flag on only for the call.
        /// </summary>
        public void DrawColHdrContents(Graphics g, int rowIndex, int colIndex, int x, int y, int width, int height,
            bool drawBackground, bool drawSystemBackground, bool plainSortInfo,
            bool drawComboButton, bool drawXButton, bool plainElemControls, bool adjustForPrinter)
        {
            colIndex++;
            if (g == null)
                throw new ArgumentNullException("g");

            CheckColHdrIndices(rowIndex, colIndex);

            if (width < 0)
                throw new ArgumentOutOfRangeException("width", "Width cannot be negative");
            if (height < 0)
                throw new ArgumentOutOfRangeException("height", "Height cannot be negative");

            IiGControlPaint headerControlPaint;
            IiGControlPaint cellCtrlsControlPaint;
            iGIndent headerIndent;
            bool headerHasBorder;
            bool comboRenderWithXPStyles;
            GetHeaderDrawParams(drawSystemBackground, out headerControlPaint, out cellCtrlsControlPaint, out headerIndent,
                out headerHasBorder, out comboRenderWithXPStyles);

            // When printing, cell controls drawn with XP styles are swapped for the plain paint.
            if (adjustForPrinter && comboRenderWithXPStyles)
                cellCtrlsControlPaint = cControlPaintPlain;

            iGSortOrder sortOrder; int sortIndex;
            GetColHdrSortInfoForDrawing(rowIndex, colIndex, false, out sortOrder, out sortIndex);

            // The flag is set after validation and cleared in finally, so it is on only while
            // DoDrawColHdr runs.
            fAdjustDrawingForPrinter = adjustForPrinter;
            try
            {
                DoDrawColHdr(g, headerControlPaint, cellCtrlsControlPaint, iGControlState.Normal,
                    fHeaderSpanMap[rowIndex * fColCount + colIndex], rowIndex, colIndex, x, y, width, height,
                    sortOrder, sortIndex,
                    false, plainSortInfo, drawBackground, drawSystemBackground, drawComboButton,
                    drawXButton, plainElemControls);
            }
            finally
            {
                fAdjustDrawingForPrinter = false;
            }
        }

        /// <summary>
        /// Draws one column header cell. headerMapValue selects the header cell data in fColHdrs,
        /// so every cell of a span uses the data of that span. The background is drawn first, then
        /// the contents inside the header paint's indent.
        /// </summary>
        private void DoDrawColHdr(Graphics g,
            IiGControlPaint headerControlPaint,
            IiGControlPaint cellCtrlsControlPaint,
            iGControlState cellState,
            int headerMapValue,
            int rowIndex, int colIndex,
            int contentsAndFillX, int contentsAndFillY, int contentsAndFillWidth, int contentsAndFillHeight,
            iGSortOrder sortOrder, int sortIndex,
            bool forceDrawSortInfo, bool plainSortInfo,
            bool drawBackground, bool drawSystemBackground,
            bool drawComboButton, bool drawXButton, bool plainElemControls)
        {
            // If RightToLeft then 'X axis' grows up and the right side is the beginning. Left side is the end.
            bool rightToLeft = RightToLeft == RightToLeft.Yes;

            // The cell's own style and the column's header style are both passed on; the
            // formatting code resolves the colours and font from them and from cellState.
            var data = fColHdrs[headerMapValue];
            var colStyle = fColDatas[colIndex].ColHdrStyle;

            Color backColor, foreColor;
            Font font;
            GetUniCellFormattingNoSelected(iGGridSection.Header, rowIndex, colIndex,
                data.Style, null, colStyle,
                cellState, false, false, false, false, out backColor, out foreColor, out font);

            // The resolved back colour is passed to DrawHeader here; the contents call below gets
            // Color.Empty as its back colour.
            headerControlPaint.DrawHeader(g, contentsAndFillX, contentsAndFillY, contentsAndFillWidth,
                contentsAndFillHeight, iGHeaderPart.Item, cellState, backColor,
                fHeaderHotTrackBackColor, fHeaderPressedItemBackColor,
                drawBackground, drawSystemBackground, rightToLeft);

            // The indent shrinks the area on all four sides. For example, left 2 and right 3 on a
            // 100-pixel cell move x by 2 and leave a width of 95.
            iGIndent headerIndent = headerControlPaint.GetHeaderIndent(rightToLeft);
            contentsAndFillX += headerIndent.fLeft;
            contentsAndFillWidth -= headerIndent.fRight + headerIndent.fLeft;
            contentsAndFillY += headerIndent.fTop;
            contentsAndFillHeight -= headerIndent.fTop + headerIndent.fBottom;

            // The last six arguments carry the header paint and sort data that only column headers
            // use; DrawFooter passes empty values there.
            DrawUniCellContents(iGGridSection.Header, g, cellCtrlsControlPaint,
                rowIndex, colIndex,
                contentsAndFillX, contentsAndFillY, contentsAndFillWidth, contentsAndFillHeight,
                drawBackground,
                contentsAndFillX, contentsAndFillY, contentsAndFillWidth, contentsAndFillHeight,
                data.Value, null, data.ImageIndex, data.Style, null, colStyle,
                false, false, false, false, false, cellState, false, false, false,
                iGRowType.Normal, iGTreeButtonState.Absent, false, Size.Empty, 0, iGTreeBranchState.None, null,
                drawComboButton, false, plainElemControls,
                Color.Empty, foreColor, font,

                // Those parameters are applicable only to column headers
                headerControlPaint, sortOrder, sortIndex, forceDrawSortInfo, plainSortInfo, drawXButton
            );
        }

        /// <summary>
        /// Raises CustomDrawColHdrForeground when it has subscribers; derived classes can override
        /// this to change that.
        /// </summary>
        protected virtual void OnCustomDrawColHdrForeground(iGCustomDrawColHdrEventArgs e)
        {
            if (CustomDrawColHdrForeground != null)
                CustomDrawColHdrForeground(this, e);
        }

        /// <summary>
        /// Raises CustomDrawColHdrBackground when it has subscribers, in the same way as the
        /// foreground event.
        /// </summary>
        protected virtual void OnCustomDrawColHdrBackground(iGCustomDrawColHdrEventArgs e)
        {
            if (CustomDrawColHdrBackground != null)
                CustomDrawColHdrBackground(this, e);
        }

        /// <summary>
        /// Paints the footer band: it fills the whole area with the footer back colour, then draws
        /// the footer cells column by column, then the separating line, then the row-header part.
        /// Unlike the header, footer rows stack downward from y, and each cell's horizontal line
        /// and separator lie at its top edge.
        /// </summary>
        private void DrawFooter(Graphics g, int x, int y, int width, int height, Rectangle clipRectangle)
        {
            if (!fFooterVisible)
                return;
            // A visible footer with no rows draws nothing, not even its background.
            if (fFooterRowCount <= 0)
                return;

            Rectangle rect = new Rectangle(x, y, width, height);
            // A zero or negative size or an area outside the clip rectangle exits before the clip
            // regions and pens are created.
            if (width <= 0 || height <= 0 || !clipRectangle.IntersectsWith(rect))
                return;

            // If RightToLeft then 'X axis' grows up and the right side is the beginning. Left side is the end.
            bool rightToLeft = RightToLeft == RightToLeft.Yes;

            int rowHdrWidth = fRowHeader.EffectiveWidth();

            // Footer cells use the cell grid-line styles and the cell control paint rather than
            // the header ones, and they add a separate style for the last column's vertical line.
            IiGControlPaint cellControlPaint = fCellControlPaintStyle.ControlPaint;
            GridLineParams vGridLineParams = GetGridLineStyleParams(fVGridLinesStyle, iGOrientation.Vertical);
            GridLineParams hGridLineParams = GetGridLineStyleParams(fHGridLinesStyle, iGOrientation.Horizontal);
            GridLineParams frozenSeparatingLineParams = GetGridLineStyleParams(fFrozenColsSeparatingLineStyle, iGOrientation.Vertical);
            GridLineParams separatingLineParams = GetGridLineStyleParams(fFooterSeparatingLine, null);
            GridLineParams lastColVGridLineParams = GetGridLineStyleParams(fVLastColGridLineStyle, iGOrientation.Vertical);

            // Obtaining the GDI+ clipping region (which can also be inifinite in which case nothing gets clipped)
            IntPtr originalGdiHrgn = iGNativeMethods.CreateRectRgn(0, 0, 0, 0);
            IntPtr hdc = g.GetHdc();
            bool originalGdiHrgnValid = (iGNativeMethods.GetClipRgn(hdc, originalGdiHrgn) == 1);
            g.ReleaseHdc(hdc);
            // The GDI and GDI+ clips are saved as in DrawHeader, because SetNonFrozenColsClipRect
            // changes them for the scrollable columns.
            Region originalGdiPlusClipRegion = g.Clip;

            // Background drawing
            using (SolidBrush backColorBrush = new SolidBrush(GetFooterBackColor()))
                g.FillRectangle(backColorBrush, x, y, width, height);

            int curColX;
            int curColY;
            int curColBottomY;
            int curColWidth;
            int curColHeight;
            int colIndex;
            int footerMapOrd;
            int footerMapValue;
            iGColData data;
            iGFooterRowData footerData;
            // Plays the same role as in DrawHeader: per footer row, the column order up to which a
            // horizontally spanned cell still covers that row.
            int[] lastCellEndCols = new int[fFooterRowCount];
            bool isFirstVisibleCol = true;
            int lastVisibleFrozenColOrder = GetLastVisibleFrozenColOrder();

            // In left-to-right layout the columns start after the row header; in right-to-left
            // layout they start at x and end before the row header.
            curColX = GetFirstColX(rightToLeft, rightToLeft ? x : x + rowHdrWidth, width - rowHdrWidth);
            // Stays -1 when no footer row is visible, so no row is treated as first and no
            // separator width is reserved in any cell.
            int firstFooterRowIndex = -1;
            for (int i = 0; i < fFooterRowCount; i++)
                if (fFooterRows[i].Visible)
                {
                    firstFooterRowIndex = i;
                    break;
                }

            for (int colOrder2 = 0; colOrder2 < fColCount; colOrder2++)
            {
                // Initializing the non-frozen columns regions
                if (colOrder2 == fFrozenColCount)
                {
                    // The scrollable columns are clipped and shifted to their scrolled position
                    // here as well, the same way as in the header.
                    if (IsScrollableHorz())
                        SetNonFrozenColsClipRect(g, curColX, x, y, width, height, rightToLeft);
                    curColX = GetScrolledX(curColX, rightToLeft);
                }

                // Drawing the spanned footer cells for the column from top to bottom.
                colIndex = fColIdxFromOrd[colOrder2]; // getting the actual column index from the column order
                data = fColDatas[colIndex];
                if (IsColVisible(data.Visible, data.ShowWhenGrouped, colIndex))
                {
                    // Each visible column starts its cells at the top of the footer.
                    curColY = y;
                    var rowOrder = 0;
                    while (rowOrder < fFooterRowCount)
                    {
                        // curColBottomY begins at the cell's top and grows by each covered row
                        // below, giving the bottom edge of a possibly multi-row cell.
                        curColBottomY = curColY;
                        footerData = fFooterRows[rowOrder];
                        if (!footerData.Visible)
                        {
                            rowOrder++;
                            continue;
                        }

                        // Ignoring the currently covered cells
                        if (lastCellEndCols[rowOrder] > colOrder2)
                        {
                            // A covered row still adds its height so the next row starts lower.
                            rowOrder++;
                            if (footerData.Visible)
                                curColY += footerData.Height;
                            continue;
                        }

                        // colOrderToSkip ends up as the display order of the last visible column
                        // inside the span. It stays 0 if no column in the span is visible.
                        int rowMapOrd = rowOrder * fColCount;
                        footerMapOrd = rowMapOrd + colIndex;
                        footerMapValue = fFooterSpanMap[footerMapOrd];
                        curColWidth = 0;
                        int colOrderToSkip = 0;
                        // Calculating the combined width (if the footer cell spans on multiple columns)
                        int iColOrder = colOrder2;
                        // This walks the columns the same way as the header's width loop:
                        // neighbours in this row with the same span value are summed, and only
                        // visible ones count.
                        while (fFooterSpanMap[footerMapOrd] == footerMapValue)
                        {
                            int colOrderColIndex = fColIdxFromOrd[iColOrder];
                            iGColData c = fColDatas[colOrderColIndex];
                            if (IsColVisible(c.Visible, c.ShowWhenGrouped, colOrderColIndex))
                            {
                                if (isFirstVisibleCol && iColOrder == colOrder2)
                                    curColWidth += GetGroupLevelsExtraWidth();
                                colOrderToSkip = iColOrder;
                                curColWidth += c.Width;
                            }
                            if (++iColOrder == fColCount)
                                break;

                            footerMapOrd = rowMapOrd + fColIdxFromOrd[iColOrder];
                        }

                        // A span counts as the last visible column, or the last frozen one, when
                        // its last visible column is that column; this selects which vertical line
                        // style closes it.
                        bool isLastVisibleCol = fColIdxFromOrd[colOrderToSkip] == fLastVisibleColIndex;
                        bool isLastFrozenCol = (colOrderToSkip == lastVisibleFrozenColOrder);
                        int cellX;
                        if (rightToLeft)
                            cellX = curColX - curColWidth;
                        else
                            cellX = curColX;

                        // Calculating the combined height (if the footer cell spans on multiple rows)
                        footerMapOrd = rowMapOrd + colIndex;
                        // curRowOrder keeps the row where the span begins, because rowOrder is
                        // advanced by the height loop below.
                        int curRowOrder = rowOrder;

                        // This walks down the span map one row at a time (plus fColCount per row)
                        // while the value matches, marking each covered row and adding the visible
                        // row heights.
                        while (fFooterSpanMap[footerMapOrd] == footerMapValue)
                        {
                            footerMapOrd += fColCount;

                            footerData = fFooterRows[rowOrder];
                            lastCellEndCols[rowOrder] = iColOrder;

                            if (footerData.Visible)
                                curColBottomY += footerData.Height;
                            if (++rowOrder == fFooterRowCount)
                                break;
                        }

                        // For example, a cell starting at y 200 and covering two visible rows of
                        // 18 and 20 gets a bottom of 238 and a height of 38.
                        curColHeight = curColBottomY - curColY;

                        // Only draw visible parts
                        if (clipRectangle.IntersectsWith(new Rectangle(cellX, curColY, curColWidth, curColHeight)))
                            // Drawing the cell
                        {
                            // The cell data comes from the span's top row and the current column.
                            var footer = GetFooterCellData(curRowOrder, colIndex);
                            var footerCellStyle = footer.Style;
                            iGFooterCellStyle footerRowStyle = null; // Not needed - footer rows have no row style
                            // Footer cells are never hot or pressed; they are Normal, or Disabled
                            // when the control is disabled.
                            var controlState = Enabled ? iGControlState.Normal : iGControlState.Disabled;

                            Color backColor, foreColor;
                            Font font;
                            GetUniCellFormattingNoSelected(iGGridSection.Footer, curRowOrder, colIndex,
                                footerCellStyle, footerRowStyle, data.CellStyle,
                                controlState, // No footer hot tracking
                                false, false, false, false,
                                out backColor, out foreColor, out font);

                            bool drawSeparatingLine;
                            int separatingLineWidth;
                            // The first visible footer row sits below the separating line and
                            // reserves that line's width. Every other row reserves the horizontal
                            // grid line's width at its top.
                            if (curRowOrder == firstFooterRowIndex)
                            {
                                drawSeparatingLine = separatingLineParams.Visible;
                                separatingLineWidth = fFooterSeparatingLine.Width;
                            }
                            else
                            {
                                drawSeparatingLine = hGridLineParams.Visible;
                                separatingLineWidth = fHGridLinesStyle.Width;
                            }

                            bool drawVGridLinesForAColumn;
                            int drawnVGridLineWidth;
                            // GetColVGridLineWidthAndVisible decides whether a vertical line
                            // closes this cell and how wide it is, from the column's last-visible
                            // and last-frozen status and from which line styles are visible.
                            GetColVGridLineWidthAndVisible(isLastVisibleCol, isLastFrozenCol, lastColVGridLineParams.Visible,
                                frozenSeparatingLineParams.Visible, vGridLineParams.Visible,
                                out drawVGridLinesForAColumn, out drawnVGridLineWidth);

                            // The contents lie inside the lines: below the top line and away from
                            // the vertical line. In right-to-left layout the vertical line is at
                            // the cell's left, so x moves right by its width.
                            int contentsX = cellX;
                            if (rightToLeft)
                                contentsX += drawnVGridLineWidth;
                            int contentsY = curColY + separatingLineWidth;
                            int contentsWidth = curColWidth - drawnVGridLineWidth;
                            int contentsHeight = curColHeight - separatingLineWidth;

                            int fillX;
                            int fillY;
                            int fillWidth;
                            int fillHeight;
                            // The fill excludes a line's area only when that line is actually
                            // drawn with a non-zero width; otherwise the background covers the
                            // full cell so no unpainted gap remains.
                            if (drawVGridLinesForAColumn && drawnVGridLineWidth > 0)
                            {
                                fillX = contentsX;
                                fillWidth = contentsWidth;
                            }
                            else
                            {
                                fillX = cellX;
                                fillWidth = curColWidth;
                            }

                            if (drawSeparatingLine && separatingLineWidth > 0)
                            {
                                fillY = contentsY;
                                fillHeight = contentsHeight;
                            }
                            else
                            {
                                fillY = curColY;
                                fillHeight = curColHeight;
                            }

                            // The footer passes a null header paint and empty sort values because
                            // those parameters apply only to column headers.
                            DrawUniCellContents(iGGridSection.Footer,
                                g, cellControlPaint,
                                curRowOrder, colIndex,
                                contentsX, contentsY, contentsWidth, contentsHeight,
                                true, // Footer always draws background
                                fillX, fillY, fillWidth, fillHeight,
                                footer.Value, footer.AuxValue, footer.ImageIndex,
                                footerCellStyle, footerRowStyle, data.CellStyle,
                                false, false, false, false, false, controlState, false, false, false,
                                iGRowType.Normal, iGTreeButtonState.Absent, true, Size.Empty,
                                0, iGTreeBranchState.None, null,
                                false, false, false,
                                backColor, foreColor, font,

                                // Those parameters are applicable only to column headers
                                null, iGSortOrder.None, -1, false, false, false
                            );

                            bool lastColVerticalGridLine = lastColVGridLineParams.Visible && isLastVisibleCol;
                            bool lastFrozenColVerticalGridLine = frozenSeparatingLineParams.Visible && isLastFrozenCol;

                            if (drawVGridLinesForAColumn)
                            {
                                // The line style is picked in order of precedence: the last-column
                                // style first, then the frozen separator, then the ordinary
                                // vertical line.
                                GridLineParams gridLineParams = null;
                                if (lastColVerticalGridLine)
                                    gridLineParams = lastColVGridLineParams;
                                else if (lastFrozenColVerticalGridLine)
                                    gridLineParams = frozenSeparatingLineParams;
                                else if (vGridLineParams.Visible)
                                    gridLineParams = vGridLineParams;
                                if (gridLineParams != null)
                                {
                                    // The line is placed at the cell's far edge in left-to-right
                                    // layout and at its near edge in right-to-left layout, moved
                                    // by PenOffset into the reserved width.
                                    int lineX = cellX - gridLineParams.PenOffset;
                                    if (rightToLeft)
                                        lineX += drawnVGridLineWidth;
                                    else
                                        lineX += curColWidth;
                                    g.DrawLine(gridLineParams.Pen, lineX, curColY, lineX, curColBottomY + gridLineParams.PenExtra);
                                }
                            }

                            if (drawSeparatingLine)
                            {
                                // For the first row with a visible separator, nothing is drawn
                                // here; the separator is drawn once across the full width after
                                // the columns. The horizontal line is drawn only when grid lines
                                // are visible.
                                if (curRowOrder != firstFooterRowIndex || !separatingLineParams.Visible)
                                    if (hGridLineParams.Visible)
                                    {
                                        // The horizontal line lies at the cell's top edge, inside
                                        // the width reserved above the contents.
                                        int lineY = curColY + hGridLineParams.PenOffset - 1;
                                        int lineXBegin = cellX;
                                        int lineXEnd = cellX + curColWidth + hGridLineParams.PenExtra;
                                        // When vertical lines are drawn over horizontal ones, or
                                        // the vertical line is a last-column or frozen separator,
                                        // the horizontal line is shortened by the vertical line's
                                        // width so it does not cross it.
                                        if (drawVGridLinesForAColumn && ((fGridLinesZOrder == iGGridLinesZOrder.VerticalOverHorizontal)
                                                                          || lastColVerticalGridLine
                                                                          || lastFrozenColVerticalGridLine))
                                        {
                                            if (rightToLeft)
                                                lineXBegin += drawnVGridLineWidth;
                                            else
                                                lineXEnd -= drawnVGridLineWidth;
                                        }
                                        g.DrawLine(hGridLineParams.Pen, lineXBegin, lineY, lineXEnd, lineY);
                                    }
                            }
                        }

                        // The next footer cell in this column starts at this cell's bottom.
                        curColY = curColBottomY;
                    }

                    // This advances and stops the same way as in the header: the edge moves by the
                    // column's own width plus the group-level extra width for the first visible
                    // column. The loop stops once the edge leaves the band.
                    if (rightToLeft)
                    {
                        curColX -= data.Width;
                        if (isFirstVisibleCol)
                            curColX -= GetGroupLevelsExtraWidth();

                        if (curColX <= x)
                            break;
                    }
                    else
                    {
                        curColX += data.Width;
                        if (isFirstVisibleCol)
                            curColX += GetGroupLevelsExtraWidth();

                        if (curColX >= x + width)
                            break;
                    }

                    isFirstVisibleCol = false;
                }
            }

            // The clip is restored so the separator and row header below are not limited to the
            // scrollable area.
            RestoreGdiPlusAndGdiClipRegions(g, originalGdiPlusClipRegion, originalGdiHrgn, originalGdiHrgnValid);

            // Drawing the footer separating line across the whole width before drawing the row header.
            if (separatingLineParams.Visible)
            {
                // The separator runs across the full footer width at its top edge, over the space
                // the first row reserved for it.
                int lineY = y + separatingLineParams.PenOffset - 1;
                g.DrawLine(separatingLineParams.Pen, x, lineY, x + width + separatingLineParams.PenExtra, lineY);
            }

            // Draw row header
            if (fRowHeader.Visible)
            {
                // The footer's row-header part sits at the left, or at the right in right-to-left
                // layout, and starts below the separator when the separator is visible.
                int rowHdrX = rightToLeft ? x + width - rowHdrWidth : x;
                int rowHdrContentWidth = rowHdrWidth;
                int rowHdrY = y;
                int colHeight = height;
                if (separatingLineParams.Visible)
                {
                    rowHdrY += fFooterSeparatingLine.Width;
                    colHeight -= fFooterSeparatingLine.Width;
                }

                // A separate vertical-line params is built for the row header's inner edge; its
                // pen is disposed right after use.
                GridLineParams gridLineParams = GetGridLineStyleParams(fVGridLinesStyle, null);
                int lineX = rowHdrX + (rightToLeft ? gridLineParams.Width : rowHdrWidth) - gridLineParams.PenOffset;
                if (gridLineParams.Visible)
                    g.DrawLine(gridLineParams.Pen, lineX, rowHdrY, lineX, rowHdrY + colHeight + gridLineParams.PenExtra);
                if (gridLineParams.Pen != null)
                    gridLineParams.Pen.Dispose();
                // The row-header content area is narrowed by the vertical line's width, and in
                // right-to-left layout moved past it, when the footer's vertical grid lines are
                // visible.
                if (vGridLineParams.Visible)
                {
                    if (rightToLeft)
                        rowHdrX += fVGridLinesStyle.Width;
                    rowHdrContentWidth -= fVGridLinesStyle.Width;
                }
                // The footer row-header contents are drawn only through the custom-draw event, not
                // by the grid itself.
                DrawFooterRowHdrContents(g, rowHdrX, rowHdrY, rowHdrContentWidth, colHeight, false);
            }

            // Each pen obtained at the start of the method is disposed here; a null Pen is
            // skipped.
            if (separatingLineParams.Pen != null)
                separatingLineParams.Pen.Dispose();
            if (frozenSeparatingLineParams.Pen != null)
                frozenSeparatingLineParams.Pen.Dispose();
            if (lastColVGridLineParams.Pen != null)
                lastColVGridLineParams.Pen.Dispose();
            if (vGridLineParams.Pen != null)
                vGridLineParams.Pen.Dispose();
            if (hGridLineParams.Pen != null)
                hGridLineParams.Pen.Dispose();

            // The saved GDI+ region and the GDI region handle are released after being restored
            // into g.
            if (originalGdiPlusClipRegion != null)
                originalGdiPlusClipRegion.Dispose();
            iGNativeMethods.DeleteObject(originalGdiHrgn);
        }

        /// <summary>
        /// Public entry that paints the footer row-header area by raising the custom-draw event
        /// with the given rectangle and printer flag. Nothing appears unless a handler draws it.
        /// </summary>
        public void DrawFooterRowHdrContents(Graphics g, int x, int y, int width, int height, bool adjustForPrinter)
        {
            var rect = new Rectangle(x, y, width, height);
            var ea = new iGCustomDrawFooterRowHdrEventArgs(g, rect, adjustForPrinter);
            OnCustomDrawFooterRowHdr(ea);
        }
    }

}
