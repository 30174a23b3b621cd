/*
 * Measures column contents and applies the resulting widths, spreads spare control width over
 * sizable columns, raises the custom-draw size events, and keeps rows consistent when their
 * visibility changes, they are moved, they get keys or new rows are added. AutoWidthCols walks the
 * columns in draw order and calls AutoWidthCol for each. AutoWidthCol measures cells, footer cells
 * and headers with one Graphics, clamps the width to the column limits, writes it back and may
 * call DoAutoResizeCols. DoAutoResizeCols measures against a baseline of widths cached in
 * fOldColsWidths, and AutoWidthCol clears that cache after any change so the next resize captures
 * fresh widths. Rows are reached through fRowsMap, which maps each row index to a page and a slot
 * in fPages; adding, moving and key lookups all go through it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using IgUtils = EvteRio.Windows.iGridLib.Globalization.iGUtils;
namespace EvteRio.Windows.iGridLib
{
    #region iGrid

    public partial class iGrid : Control, ISupportInitialize
    {
        /// <summary>
        /// Adjusts the column width to fit its cells, footer cells and header, as set by fAutoWidthColMode.
        /// Requires the fRowsMap to be created beforehand.
        /// </summary>
        /// <param name="colIndex">Index of the col to auto width.</param>
        /// <param name="checkRowParms">
        /// If true, only the rows in range [<paramref name="rowIndex"/>,
        /// <paramref name="rowIndex"/> + <paramref name="rowCount"/>) are probed.
        /// </param>
        /// <param name="rowIndex">Index of the start row for probing.</param>
        /// <param name="rowCount">Number if rows for probing.</param>
        /// <param name="allowDecrease">
        /// Whether to allow decreasing the <paramref name="colIndex"/> column width
        /// i.e. whether or not to fit only over the required (maximum probed) width.
        /// </param>
        internal void AutoWidthCol(int colIndex, bool checkRowParms, int rowIndex, int rowCount, bool allowDecrease)
        {
            // When checkRowParms is false the row range is not validated here, yet the cell loop
            // below still runs from rowIndex to rowIndex + rowCount, so callers must pass a range
            // that fits fRowCount.
            CheckColIndex(colIndex);
            if (checkRowParms)
                CheckRowIndexAndCount(rowIndex, rowCount, "rowCount");

            // isRTL is used only to mirror the group-row area before the row-text and auxiliary
            // widths are clamped.
            bool isRTL = this.RightToLeft == RightToLeft.Yes;
            // These layout values are read once and reused by the cell, footer and header passes,
            // which all run before any width is changed.
            int groupObjectColCount = GetGroupObjectColCount();
            int rowTextEndCol = GetRowTextEndColOrder();
            int lastVisibleFrozenColOrder = GetLastVisibleFrozenColOrder();

            iGColData colData = fColDatas[colIndex];
            int colOrder = GetColOrder(colIndex);
            // The disposition decides where each measurement goes: cells of normal rows feed
            // normW, the width of this column itself, and group-row cells feed rowW, the width of
            // the whole group-row area.
            iGColDisposition dispo = GetColDisposition(colOrder);

            // An auxiliary column is never sized directly while auto-resize is on, so the method
            // returns before creating a Graphics or measuring anything.
            if (dispo == iGColDisposition.Auxiliary && fAutoResizeCols)
                return;

            bool isTree;
            int left;
            // An auxiliary column has no x position of its own, so it starts at 0 and is measured
            // as a tree column; other columns get both their x position and tree status from
            // ColToX.
            if (dispo == iGColDisposition.Auxiliary)
            {
                left = 0;
                isTree = true;
            }
            else
                left = ColToX(colOrder, false, out isTree);

            // normW collects the widest normal cell, footer cell or header, and rowW the widest
            // group-row cell; both start at 0, so with nothing visible the later min-max clamp
            // sets the result.
            int normW = 0;
            int rowW = 0;

            int rowTextEndVisibleColOrder;
            int firstRunStartColOrder;
            int oldWidthsSum;
            bool widthsChanged;

            using (Graphics graph = CreateGraphics())
            {
                #region Fit cells

                // Cell and header fitting are separate bits of fAutoWidthColMode, so either pass
                // can run alone.
                if ((fAutoWidthColMode & iGAutoWidthColMode.Cells) != 0)
                {
                    int lastVisibleFrozenRowIndex = GetLastVisibleFrozenRowIndex();
                    int btnWidth = GetTreeButtonAreaWidth();

                    iGCellStyle colCellStyle = fColDatas[colIndex].CellStyle;

                    // !CheckColIndex(colIndex) - the parameter is checked at the beginning of the method

                    for (int r = rowIndex; r < rowIndex + rowCount; r++)
                    {
                        iGCellData cellData = GetCellDataInternal(r, colIndex);
                        iGRowData rowData = GetRowDataInternal(r);
                        // A row is measured only if all three visibility flags are true, so rows
                        // that are hidden, filtered out or under a collapsed parent never widen
                        // the column.
                        if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                            rowData.VisibleFiltered))
                        {
                            bool isGroup = IsGroupRow(rowData);
                            // Group rows count only toward the auxiliary or row-text column, and
                            // normal rows never count toward the auxiliary column; every other
                            // combination is skipped.
                            if (isGroup)
                            {
                                if (!(dispo == iGColDisposition.Auxiliary || dispo == iGColDisposition.RowText))
                                    continue;
                            }
                            else if (dispo == iGColDisposition.Auxiliary)
                                continue;

                            // Only cells whose SpanCols and SpanRows are both at least 1 are
                            // measured; the rest are skipped here.
                            if (cellData.SpanCols >= 1 && cellData.SpanRows >= 1)
                            {
                                int availableHeight;
                                // availableHeight is the height available to the contents. For example, with
                                // Height 40 and NormalCellHeight 18, a row-text cell gets 22 and
                                // an above-row-text cell gets 18.
                                if (dispo == iGColDisposition.RowText)
                                    availableHeight = rowData.Height - rowData.NormalCellHeight;
                                else if (dispo == iGColDisposition.AboveRowText)
                                    availableHeight = rowData.NormalCellHeight;
                                else
                                    availableHeight = rowData.Height;
                                // A cell merged over several rows gets the extra height of the
                                // rows below, because wrapped or image content laid out in more
                                // height can need less width.
                                if (cellData.SpanRows > 1)
                                    availableHeight += MergedCellExpandHeightDelta(r, cellData.SpanRows);

                                // The horizontal grid line under the cell takes part of the
                                // height, so it is subtracted before measuring.
                                availableHeight -= GetCellHGridLineWidth(r, isGroup,
                                    dispo == iGColDisposition.AboveRowText,
                                    lastVisibleFrozenRowIndex, null);


                                // The font is resolved from the cell, row and column styles in the
                                // Normal state, so hover or selection fonts do not affect the
                                // measured width.
                                Font cellFont = GetUniCellFont(iGGridSection.Cells, r, colIndex,
                                    cellData.Style, rowData.CellStyle, colCellStyle,
                                    iGControlState.Normal, false, false, false, false);

                                // The measured width includes the cell's indents, and the last two
                                // flags are passed unchanged for every section this method
                                // measures.
                                int cellW = GetUniCellContentsWithIndentsWidth(iGGridSection.Cells, graph, cellFont,
                                    availableHeight, cellData.Value, cellData.AuxValue, cellData.ImageIndex,
                                    r, colIndex, cellData.Style, rowData.CellStyle, colCellStyle,
                                    null, -1, false, true);



                                // The tree button width is added only when the row's button is
                                // visible and either the row is a group row or the column is the
                                // tree column, as chosen explicitly if one is set and as reported
                                // by ColToX otherwise.
                                if ((IsTreeColSpecified() ? IsTreeCol(colIndex) : isTree) || isGroup)
                                    if ((rowData.TreeButton & iGTreeButtonState.Visible) > 0)
                                        cellW += btnWidth;

                                // GetCellWidthFromColWidth is called with a column width of 0 and
                                // its result is subtracted, turning the content width into the
                                // column width this row's level and grouping need.
                                cellW -= GetCellWidthFromColWidth(isTree || isGroup, colIndex, 0, r,
                                    rowData.Level, groupObjectColCount);

                                // Group-row widths and normal widths are kept apart because they
                                // are applied to different sets of columns further down.
                                if (isGroup) // (dispo)
                                {
                                    if (cellW > rowW)
                                        rowW = cellW;
                                }
                                else if (cellW > normW)
                                    normW = cellW;
                            } // Skip invisible span cells
                        } // Skip invisible rows
                    } // For each row

                    // Footer cells are measured only while the footer is shown, and each one goes
                    // into normW, even for the row-text column.
                    if (fFooterVisible)
                        for (int fr = 0; fr < fFooterRowCount; fr++)
                        {
                            iGFooterCellData cellData = GetFooterCellDataInternal(fr, colIndex);
                            iGFooterRowData footRow = fFooterRows[fr];
                            if (footRow.Visible)
                            {
                                // fFooterSpanMap is a row-major matrix holding, for each footer
                                // row and column, the cell that covers it; with fColCount 5,
                                // footer row 2 and column 3 read entry 13.
                                int frl = fr * fColCount; // frl = footer matrix line
                                int cellRow = fFooterSpanMap[frl + colIndex];
                                // Skip the footer cell if it also covers the previous column (by order):
                                if (colOrder != 0 && cellRow == fFooterSpanMap[frl + fColIdxFromOrd[colOrder - 1]])
                                    continue;
                                // Skip the footer cell if it also covers the next column (by order):
                                if (colOrder != fColCount - 1 && cellRow == fFooterSpanMap[frl + fColIdxFromOrd[colOrder + 1]])
                                    continue;

                                // The first footer row sits under the footer separating line and
                                // the others under horizontal grid lines, so each loses that
                                // line's width from its height.
                                int availableHeight = footRow.Height;
                                if (fr == 0)
                                    availableHeight -= fFooterSeparatingLine.Width;
                                else
                                    availableHeight -= fHGridLinesStyle.Width;

                                Font cellFont = GetUniCellFont(iGGridSection.Footer, fr, colIndex,
                                    cellData.Style, null, colCellStyle,
                                    iGControlState.Normal, false, false, false, false);

                                int cellW = GetUniCellContentsWithIndentsWidth(iGGridSection.Footer, graph, cellFont,
                                    availableHeight, cellData.Value, cellData.AuxValue, cellData.ImageIndex,
                                    fr, colIndex, cellData.Style, null, colCellStyle,
                                    null, -1, false, true);

                                if (cellW > normW)
                                    normW = cellW;
                            } // Skip invisible rows
                        } // For each footer row

                    // The vertical grid line is added after the maximum is taken, so it is counted
                    // once per total and not once per cell.
                    rowTextEndVisibleColOrder = GetRowTextEndVisibleColOrder();

                    // The fourth argument is true for the group-row total and false for the normal
                    // total, so each gets the grid line that applies to its kind of row.
                    rowW += GetColVGridLineWidth(colOrder, lastVisibleFrozenColOrder, dispo, true, rowTextEndVisibleColOrder);
                    normW += GetColVGridLineWidth(colOrder, lastVisibleFrozenColOrder, dispo, false, rowTextEndVisibleColOrder);
                }

                #endregion Fit cells

                #region Fit header

                // The header is measured only for normal and above-row-text columns; the row-text
                // column has no header of its own here.
                if ((fAutoWidthColMode & iGAutoWidthColMode.Header) != 0)
                {
                    if (dispo == iGColDisposition.Normal ||
                        dispo == iGColDisposition.AboveRowText)
                    {
                        if (fHeaderVisible)
                        {
                            int w = 0;
                            int lastHdr = -1;
                            int hdrIndex;
                            IiGControlPaint paint;
                            IiGControlPaint comboControlPaint;
                            iGIndent lblIndent;
                            bool comboRenderWithXPStyles;
                            bool headerHasBorder;
                            // One call yields the painters, label indent and border flag used for
                            // every header row of this column.
                            GetHeaderDrawParams(true, out paint, out comboControlPaint,
                                out lblIndent, out headerHasBorder, out comboRenderWithXPStyles);

                            // Used in GetColHdrSortIndexForDrawing
                            int sortedNotGroupedColCount = GetSortedNotGroupedColCount();

                            // Hidden header rows are skipped, while a header cell seen in the
                            // previous visible row stops the loop altogether.
                            for (int hdrRow = 0; hdrRow < fHeaderRowCount; hdrRow++)
                            {
                                if (!fHeaderRows[hdrRow].Visible)
                                    continue;

                                int row = hdrRow * fColCount;
                                // fHeaderSpanMap uses the same row-major layout as the footer map,
                                // so row * fColCount + colIndex gives the header cell covering
                                // this column in this header row.
                                hdrIndex = fHeaderSpanMap[row + colIndex];

                                // A repeated header index means the cell also spans down into this
                                // row; it has already been measured, and the break ends the pass
                                // over all header rows.
                                if (hdrIndex == lastHdr)
                                    break;
                                lastHdr = hdrIndex;

                                // Skip multicol colHdr drawing in non-end col
                                if (colOrder != 0 && hdrIndex == fHeaderSpanMap[row + fColIdxFromOrd[colOrder - 1]])
                                    continue;

                                if (colOrder != fColCount - 1 && hdrIndex == fHeaderSpanMap[row + fColIdxFromOrd[colOrder + 1]])
                                    continue;

                                iGColHdrData colHdr = fColHdrs[hdrIndex];

                                // The usable height is the header row's content height minus the
                                // label indent's top and bottom.
                                int availableHeight = GetColHdrContentsHeight(hdrRow, headerHasBorder);

                                availableHeight -= lblIndent.fTop + lblIndent.fBottom;



                                Font cellFont = GetUniCellFont(iGGridSection.Header, hdrRow, colIndex,
                                    colHdr.Style, null, fColDatas[colIndex].ColHdrStyle,
                                    iGControlState.Normal, false, false, false, false);

                                // The sort index is passed so that room for a sort indicator is
                                // part of the measured header width.
                                int sortIndex = GetColHdrSortIndexForDrawing(hdrRow, colIndex, false, sortedNotGroupedColCount);
                                int colHdrWidth = GetUniCellContentsWithIndentsWidth(iGGridSection.Header, graph, cellFont,
                                    availableHeight, colHdr.Value, null, colHdr.ImageIndex, hdrRow, colIndex,
                                    colHdr.Style, null, fColDatas[colIndex].ColHdrStyle,
                                    paint, sortIndex, false, true);

                                // In a tree column the level indent of each group-object column is
                                // taken off the header width, since header text does not move with
                                // the tree indents.
                                if (isTree)
                                    colHdrWidth -= fLevelIndent * groupObjectColCount;

                                if (colHdrWidth > w)
                                    w = colHdrWidth;
                            } // For each header line

                            // Add length of header cell
                            if (w > 0)
                            {
                                // The grid line and the left and right label indents are added
                                // once, after the widest header row is known, and only if some
                                // header produced a width.
                                w += GetHeaderVGridLineWidth(colOrder,
                                    IsGridLineVisible(fFrozenColsSeparatingLineStyle, iGOrientation.Vertical),
                                    lastVisibleFrozenColOrder, headerHasBorder);

                                w += lblIndent.fLeft + lblIndent.fRight;

                                if (w > normW)
                                    normW = w;
                            }

                        } // if (fHeaderVisible)
                    } // Cells or above row text
                } // AUTO WIDTH THE HEADER

                #endregion Fit header

            } // using graph

            #region Determine col width parms

            // This finds the first run of non-extra columns by order. firstRunStartColOrder is its first order
            // and colCount its length. If every column is extra, firstRunStartColOrder stays -1 and rowW is not
            // clamped.
            firstRunStartColOrder = -1;
            int colCount = 0;
            bool foundFirst = false;
            // Example: with six columns where orders 0 and 4 are extra, order 0 is skipped, orders
            // 1 to 3 are counted and order 4 ends the loop, giving firstRunStartColOrder 1 and
            // colCount 3.
            for (int c = 0; c < fColCount; c++)
            {
                if (IsExtraCol(c))
                {
                    if (foundFirst)
                        break;

                    continue;
                }
                if (!foundFirst)
                {
                    firstRunStartColOrder = c;
                    foundFirst = true;
                }
                colCount++;
            }

            // Normal widths are clamped to the limits GetColsMinMaxWidth gives for this column
            // over its current span on screen.
            if (dispo != iGColDisposition.Auxiliary) // set the min-max constraints on normal cell
            {
                int dw;
                // The row-text column spans the columns above the row text, so its current width
                // is their sum and not the single column's stored width.
                if (dispo == iGColDisposition.RowText)
                    dw = GetSumOfColWidthsAboveRowText();
                else
                    dw = colData.Width;

                int maxW, minW;
                GetColsMinMaxWidth(colOrder, 1, left, left + dw, false, false, out maxW, out minW);

                if (normW > maxW)
                    normW = maxW;
                else if (normW < minW)
                    normW = minW;
            }

            // Row-text and auxiliary columns also clamp rowW, using the limits of the first run of
            // non-extra columns over the whole group-row area.
            if (dispo == iGColDisposition.Auxiliary || dispo == iGColDisposition.RowText)
            {
                // The area is the visible columns' width including the group-object level area,
                // minus the extra width GetGroupLevelsExtraWidth reports.
                int w = fVisibleColsWidthPlusGroupObjectLevelArea - GetGroupLevelsExtraWidth();

                // get the area width for the row column appearance of the group object
                int left2 = GetCellsAreaLeft_NoRightToLeft();

                // Under right-to-left the area is mirrored; for example Width 500, left2 20 and w
                // 300 put it at 180.
                if (isRTL)
                    left2 = Width - left2 - w;

                if (firstRunStartColOrder != -1)
                {
                    int maxW2, minW2;
                    GetColsMinMaxWidth(firstRunStartColOrder, colCount, left2, left2 + w, false, false, out maxW2, out minW2);

                    if (rowW > maxW2)
                        rowW = maxW2;
                    else if (rowW < minW2)
                        rowW = minW2;
                }
            } // RowText or Auxiliary autocb
            #endregion Determine col width parms

            #region Fit columns

            widthsChanged = false;
            if (dispo == iGColDisposition.RowText || dispo == iGColDisposition.Auxiliary)
            {
                int[] oldWidths;
                int visibleAllowResizeCount;
                // The row-text width normW is spread over the columns from fRowTextStartColNear
                // through rowTextEndCol, using their current widths as the base.
                if (dispo == iGColDisposition.RowText)
                {
                    oldWidthsSum = GetDataForSetColsWidths(fRowTextStartColNear,
                        rowTextEndCol - fRowTextStartColNear + 1,
                        out visibleAllowResizeCount, out oldWidths);

                    // Without allowDecrease the row-text columns only grow. The difference normW -
                    // oldWidthsSum is spread over the sizable columns, and a non-zero result means
                    // widths changed.
                    if (allowDecrease || normW >= oldWidthsSum)
                        if (visibleAllowResizeCount >= 1)
                            if (SetColsWidths(fRowTextStartColNear, oldWidths, visibleAllowResizeCount, normW - oldWidthsSum) != 0)
                            {
                                widthsChanged = true;
                                // With auto-resize on, the columns of the first run up to the
                                // row-text end are held fixed while the remaining columns absorb
                                // the change.
                                if (fAutoResizeCols)
                                    DoAutoResizeCols(firstRunStartColOrder, rowTextEndCol - firstRunStartColOrder + 1, false, false, false);
                            } // if changed
                }

                // An auxiliary column reaches this point only with auto-resize off, because of the
                // early return at the start; rowW is then spread over the first run, with the
                // row-text columns passed separately to SetColsWidths.
                if (!fAutoResizeCols)
                {
                    int[] firstRunOldWidths;
                    int visibleAllowDecreaseCount;

                    oldWidthsSum = GetDataForSetColsWidths(firstRunStartColOrder, colCount, fRowTextStartColNear,
                        rowTextEndCol - fRowTextStartColNear + 1, out visibleAllowResizeCount,
                        out visibleAllowDecreaseCount, out firstRunOldWidths);

                    // As above, the group-row area only grows unless allowDecrease is set, and a
                    // non-zero result from SetColsWidths marks a change.
                    if ((allowDecrease || rowW >= oldWidthsSum))
                        if (visibleAllowResizeCount >= 1)
                            if (SetColsWidths(firstRunStartColOrder, firstRunOldWidths, fRowTextStartColNear,
                                rowTextEndCol - fRowTextStartColNear + 1, visibleAllowResizeCount, visibleAllowDecreaseCount,
                                rowW - oldWidthsSum) != 0)
                                widthsChanged = true;
                } // if changed
            }
            else
            {
                // A normal or above-row-text column only grows unless allowDecrease is set; this
                // return also skips the final actions, since nothing changed.
                int normWOld = colData.Width;

                if (!allowDecrease && normW < normWOld)
                    return;

                // Changing this column's width can shift everything up to its order, so
                // auto-resize holds orders 0 through colOrder fixed and resizes the rest.
                if (SetColWidthInternal(colIndex, normW)) // true = col width changed
                {
                    widthsChanged = true;

                    // A change in normW affects all the columns with lower orders than colOrder
                    if (fAutoResizeCols)
                        DoAutoResizeCols(0, colOrder + 1, false, false, false);
                }
            }

            #endregion Fit columns

            #region Final actions

            // After any change the cached baseline widths are dropped so the next DoAutoResizeCols
            // measures from the new widths, and header and footer heights are refitted because
            // wrapped text can change height with width.
            if (widthsChanged)
            {
                NullOldColWidths();

                AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnResizeCol, false);
                AutoHeightFooterOnEvent(iGAutoHeightEvents.OnResizeCol, false);

                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }

            #endregion Final actions
        }

        /// <summary>
        /// Calls AutoWidthCol for each column.
        /// </summary>
        /// <param name="checkRowParms">Whether to take into account the <paramref name="rowIndex"/>
        /// and the <paramref name="rowCount"/> parameters.</param>
        /// <param name="rowIndex">Index of the start row for probing.</param>
        /// <param name="rowCount">Number if rows for probing.</param>
        internal void AutoWidthCols(bool checkRowParms, int rowIndex, int rowCount)
        {
            // BeginUpdate and EndUpdate bracket the loop so the per-column changes are applied as
            // one batch.
            BeginUpdate();

            for (int drawOrder = 0; drawOrder < fColCount; drawOrder++)
            {
                // Columns are visited in draw order, each converted to a column order and then to
                // an index through fColIdxFromOrd.
                int colOrder = DrawColOrderToColOrder(drawOrder);
                int colIndex = fColIdxFromOrd[colOrder];
                iGColDisposition dispo = GetColDisposition(colOrder);

                // Auxiliary columns are never fitted from this loop, and the row-text column is
                // fitted without allowDecrease, so it can only grow here while the other columns
                // may also shrink.
                if (dispo != iGColDisposition.Auxiliary)
                    AutoWidthCol(colIndex, checkRowParms, rowIndex, rowCount, dispo != iGColDisposition.RowText);
            }

            EndUpdate();
        }

        #region DoAutoResizeCols

        /// <summary>
        /// Resizes the columns so that they fill the width of the grid.
        /// </summary>
        public void DoAutoResizeCols()
        {
            // No columns are held fixed, and scroll bars and header and footer heights are updated
            // if widths change.
            DoAutoResizeCols(0, 0, true, true, true);
        }

        private void DoAutoResizeCols(bool adjustScrollBars)
        {
            DoAutoResizeCols(0, 0, adjustScrollBars, true, true);
        }

        /// <summary>
        /// Clearing the cache makes the next DoAutoResizeCols take a fresh baseline from the
        /// current widths.
        /// </summary>
        private void NullOldColWidths()
        {
            fOldColsWidths = null;
        }

        /// <summary>
        /// Resizes columns so that they completly fit the grid.
        /// </summary>
        /// <param name="exceptColOrder">Index of the first column that may not be resized.</param>
        /// <param name="exceptColCount">Number of columns that may not be resized.</param>
        /// <param name="adjustScrollBars">
        /// Whether to call <see cref="AdjustScrollBars"/> after the resizing
        /// if <see cref="fRedraw"/> is true.
        /// </param>
        /// <param name="autoHeightHeaderIfNeed">
        /// Whether to call <see cref="AutoHeightHeaderOnEvent"/> when the column widths change.
        /// </param>
        /// <param name="autoHeightFooterIfNeed">
        /// Whether to call <see cref="AutoHeightFooterOnEvent"/> when the column widths change.
        /// </param>
        internal void DoAutoResizeCols(int exceptColOrder, int exceptColCount,
            bool adjustScrollBars, bool autoHeightHeaderIfNeed, bool autoHeightFooterIfNeed)
        {
            // The baseline is captured once: the width of each column by order, the count of
            // visible sizable columns and the total visible width. Later calls measure against it
            // until NullOldColWidths clears it.
            if (fOldColsWidths == null)
            {
                GetDataForSetColsWidths(0, fColCount,
                    out fVisibleAllowSizeCount, out fOldColsWidths);

                fOldColsWidth = fVisibleColsWidthPlusGroupObjectLevelArea;
            }

            // The width to fill is the control width minus both borders and the row header; for
            // example Width 600, border 2 and row header 20 leave 576.
            int b = GetEffectiveBorderWidth();
            int rh = fRowHeader.EffectiveWidth();
            int w = Width - 2 * b - rh;
            int h = Height - 2 * b - GetHeaderAreaHeight();

            // The vertical scroll bar's width is taken off only if GetScrollBarVisible reports it
            // shown for the current rows height and the available height h.
            if (GetScrollBarVisible(fVisibleRowsHeight, h, fVScrollBarVisibility))
                w -= fVScrollBar.Width;


            // count and restW start from the baseline and are corrected below for the columns held
            // fixed.
            int count = fVisibleAllowSizeCount;
            bool[] initAllowSizes = new bool[exceptColCount];
            // restW is the space still to give away relative to the baseline total; a baseline of
            // 500 against 559 available leaves 59.
            int restW = w - fOldColsWidth;
            int colOrder;
            // Each held column that is visible is removed from the sizable count and has its
            // growth since the baseline charged to restW; a held column that went from 80 to 100
            // turns 59 into 39.
            for (colOrder = exceptColOrder + exceptColCount - 1; colOrder >= exceptColOrder; colOrder--)
            {
                int colIndex = fColIdxFromOrd[colOrder];
                iGColData colData = fColDatas[colIndex];
                if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
                {
                    if (colData.AllowSizing)
                        count--;

                    restW -= colData.Width - fOldColsWidths[colOrder];
                }
                // The original AllowSizing flags are saved by position within the held range, and
                // AllowSizing is switched off so SetColsWidths leaves these columns alone.
                initAllowSizes[colOrder - exceptColOrder] = colData.AllowSizing;
                fColDatas[colIndex].AllowSizing = false;
            }

            // SetColsWidths spreads restW over the count sizable columns, starting from the
            // baseline widths; a non-zero result means some width changed.
            if (SetColsWidths(0, fOldColsWidths, count, restW) != 0)
            {
                if (autoHeightHeaderIfNeed)
                    AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnResizeCol, false);
                if (autoHeightFooterIfNeed)
                    AutoHeightFooterOnEvent(iGAutoHeightEvents.OnResizeCol, false);


                // Scroll bars and repaint are done only when drawing is enabled and the caller
                // asked for them.
                if (fRedraw && adjustScrollBars)
                {
                    AdjustScrollBars();
                    Invalidate();
                }
            }

            // The saved AllowSizing flags are restored whether or not any width changed.
            for (colOrder = exceptColOrder + exceptColCount - 1; colOrder >= exceptColOrder; colOrder--)
                fColDatas[fColIdxFromOrd[colOrder]].AllowSizing = initAllowSizes[colOrder - exceptColOrder];
        }
        #endregion DoAutoResizeCols


        #region OnEvents

        // ***** CUSTOM DRAW EVENTS *****

        /// <summary>
        /// Raises the <see cref="CustomDrawCellGetWidth">CustomDrawCellGetWidth</see> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawCellGetWidthEventArgs"/> that contains the
        /// event data.</param>
        protected virtual void OnCustomDrawCellGetWidth(iGCustomDrawCellGetWidthEventArgs e)
        {
            // With no handlers attached the event is null and nothing is raised; overriding
            // classes should call the base method to keep raising the event.
            if (CustomDrawCellGetWidth != null)
                CustomDrawCellGetWidth(this, e);
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawCellGetHeight"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawCellGetHeightEventArgs"/> that contains the
        /// event data.</param>
        protected virtual void OnCustomDrawCellGetHeight(iGCustomDrawCellGetHeightEventArgs e)
        {
            if (CustomDrawCellGetHeight != null)
                CustomDrawCellGetHeight(this, e);
        }

        /// <summary>
        /// Raises the CustomDrawColHdrGetWidth event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawColHdrGetWidthEventArgs"/>
        /// that contains the event data.</param>
        protected virtual void OnCustomDrawColHdrGetWidth(iGCustomDrawColHdrGetWidthEventArgs e)
        {
            if (CustomDrawColHdrGetWidth != null)
                CustomDrawColHdrGetWidth(this, e);
        }

        /// <summary>
        /// Raises the CustomDrawColHdrGetHeight event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawColHdrGetHeightEventArgs"/>
        /// that contains the event data.</param>
        protected virtual void OnCustomDrawColHdrGetHeight(iGCustomDrawColHdrGetHeightEventArgs e)
        {
            if (CustomDrawColHdrGetHeight != null)
                CustomDrawColHdrGetHeight(this, e);
        }


        #endregion OnEvents

        #region Not API

        #region Row

        /// <summary>
        /// Both index- and data-based overloads end in the type check below.
        /// </summary>
        private bool IsGroupRow(int rowIndex)
        {
            return IsGroupRow(GetRowDataInternal(rowIndex));
        }

        private bool IsGroupRow(iGRowData rowData)
        {
            return IsGroupRow(rowData.Type);
        }

        private bool IsGroupRow(iGRowType rowType)
        {
            // Automatic and manual group rows both count as group rows.
            return (rowType == iGRowType.AutoGroupRow
                    || rowType == iGRowType.ManualGroupRow);
        }

        // returns true if the row is even (starting from the first row 
        // which is odd)
        internal bool IsEvenRowInternal(int rowIndex)
        {
            // Parity is found by counting visible rows from a known starting point, flipping
            // evenCount for each visible row passed.
            int step;

            bool evenCount;
            int startIndex;

            // Frozen rows are counted from row 0 with evenCount starting false.
            if (rowIndex < fFrozenRowCount)
            {
                step = 1;
                evenCount = false;
                startIndex = 0;
            }
            else
            {
                // Scrollable rows count from the viewport's first row, forward or backward,
                // starting from the parity of the cached number of visible rows before it.
                step = (rowIndex >= fViewportFirstRowIndex) ? 1 : -1;
                evenCount = (fViewportFirstRowVisibleCountBefore % 2 == 1);
                startIndex = fViewportFirstRowIndex;
            }

            // Example: with fViewportFirstRowIndex 10, seven visible rows before it and rows 10
            // and 11 visible, evenCount starts true, flips twice and row 12 returns true.
            for (int i = startIndex; i != rowIndex; i += step)
            {
                // The range check stops the walk if it leaves the row array.
                if (i < 0 || i >= fRowCount)
                    break;

                if (IsRowVisibleInternal(i))
                    evenCount = !evenCount;
            }

            return evenCount;
        }

        internal void SetRowVisibleParentExpanded(int rowIndex, bool value)
        {
            // The index is validated here because the internal method reads fRowsMap directly.
            CheckRowIndex(rowIndex);

            // ************************************** SET PUBLIC MEMBERS ******
            bool heightChanged = SetRowVisibleParentExpandedInternal(
                rowIndex, value, true);

            // The grid is redrawn with scroll bar adjustment, passing whether the visible height
            // changed.
            InvalidateGridAndAdjustScrollBarsIfRedraw(
                heightChanged);
        }


        private bool SetRowVisibleParentExpandedInternal(int rowIndex, bool value,
            bool adjustViewportFirstRowVars)
        {
            // fRowsMap gives the page and slot holding the row's data.
            iGRowNavigator navigator = fRowsMap[rowIndex];
            iGRowData rowData = fPages[navigator.PageIndex].GetRowData(navigator.RowIndex);

            // An unchanged flag returns false, so callers skip redraw and the visible totals are
            // not touched.
            if (rowData.VisibleParentExpanded == value)
                return false;

            fPages[navigator.PageIndex].SetRowVisibleParentExpanded(navigator.RowIndex, value);

            // Visibility is worked out with the stored flag and with the new value, and both go to
            // RowHeightOrVisibleChanged with the height unchanged, so only a change in visibility
            // updates the visible totals.
            bool oldVisible = IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                rowData.VisibleFiltered);

            bool newVisible = IsRowVisibleInternal(rowData.Visible, value,
                rowData.VisibleFiltered);

            return this.RowHeightOrVisibleChanged(rowIndex,
                oldVisible, newVisible, rowData.Height, rowData.Height,
                adjustViewportFirstRowVars);
        }

        /// <summary>
        /// When the second parameter is true, IsRowVisibleInternal(int rowIndex) can be used.
        /// </summary>
        internal bool IsRowDisplayable(bool rowDataVisible, bool rowDataVisibleFiltered)
        {
            // The parent-expanded flag is left out, so a row under a collapsed parent can still be
            // displayable.
            return (rowDataVisible && rowDataVisibleFiltered);
        }

        // valid only when VisibleParentExpanded and VisibleFiltered
        // internal member
        internal bool IsRowVisibleInternal(int rowIndex)
        {
            iGRowData rowData = GetRowDataInternal(rowIndex);
            return IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                rowData.VisibleFiltered);
        }

        internal bool IsRowVisibleInternal(bool rowDataVisible,
                                           bool rowDataVisibleParentExpanded,
                                           bool rowDataVisibleFiltered)
        {
            // A row is visible only when all three flags are true.
            return rowDataVisible
                   && rowDataVisibleParentExpanded && rowDataVisibleFiltered;
        }

        // valid only when rowIndex is visible : 
        private bool IsRowFirstVisibleInternal(int rowIndex)
        {
            // The scan walks up to the first row, so its cost grows with rowIndex; it returns true
            // as soon as no visible row is found above.
            for (int i = rowIndex - 1; i >= 0; i--)
                if (IsRowVisibleInternal(i))
                    return false;

            return true;
        }

        internal void MoveRows(
            int srcIndex, int count, int rowBefore)
        {
            CheckRowIndexAndCount(srcIndex, count, "count");
            // rowBefore may equal fRowCount to move the rows to the end.
            if (rowBefore != fRowCount) CheckRowIndex(rowBefore); // insert at end is allowed

            // rowBefore strictly inside the moved block is rejected; with srcIndex 2 and count 3,
            // rowBefore 3 or 4 throws, while 2 and 5 both give destination 2 and the move does
            // nothing.
            if (rowBefore > srcIndex && rowBefore < srcIndex + count)
                throw new System.ArgumentException();

            if (fStaySorted)
                throw new System.InvalidOperationException("Cannot move rows in stay sorted mode");

            // The three places the move cuts, above the block, below it and at the destination,
            // must not split vertically merged cells.
            if (srcIndex > 0 && !CanSeparateRows(srcIndex))
                throw new System.ArgumentException("Cannot break merged cells");

            if (srcIndex + count < fRowCount && !CanSeparateRows(srcIndex + count))
                throw new System.ArgumentException("Cannot break merged cells");

            if (rowBefore > 0 && rowBefore < fRowCount && !CanSeparateRows(rowBefore))
                throw new System.ArgumentException("Cannot break merged cells");

            // The destination is converted from an insert-before position into the block's final
            // first index.
            MoveRowsInternal(srcIndex, count,
                            GetDstIndexFromRowBefore(srcIndex, count, rowBefore));

            // Only an invalidate is done here; the internal move already updated the viewport
            // variables.
            if (fRedraw)
                Invalidate();
        }

        // return true if the row can be the second row in a seprated row operation
        // (Move and Delete)
        private bool CanSeparateRows(int rowIndex2)
        {
            // The check runs only while vertical merges exist; a negative SpanRows in this row
            // marks a cell that continues a merge from above, so cutting before this row is
            // refused.
            if (fMergedCellCountVert > 0)
            {
                for (int colIndex = 1; colIndex < fColCount; colIndex++)
                    if (GetCellDataInternal(rowIndex2, colIndex).SpanRows < 0)
                        return false;
            }
            return true;
        }

        private int GetDstIndexFromRowBefore(int srcIndex, int count, int rowBefore)
        {
            // Moving down, the block's own removal shifts later rows up by count; moving 3 rows
            // from 2 to before 8 gives destination 5.
            if (srcIndex < rowBefore)
                return rowBefore - count;
            else
                return rowBefore;
        }

        // internal member
        private void MoveRowsInternal(
            int srcIndex, int count, int dstIndex)
        {
            // Any edit is cancelled first, because the edited cell's row index is about to change.
            CancelAnyEdit();

            if (srcIndex == dstIndex)
                return;

            // ***** MOVE MEMORY *****
            iGArrayManager.MoveElement(fRowsMap, srcIndex, dstIndex, count);

            // ***** UPDATE MERGED CELL LIST *****
            fMergedCells.OnRowRangeMoved(srcIndex, dstIndex, count);
            // Selection trackers move their row ranges along with the rows, and the remembered
            // last selected row in cell mode is reset.
            fSelectedCells.OnRowRangeMoved(srcIndex, dstIndex, count);
            fSelectedRows.OnRowRangeMoved(srcIndex, dstIndex, count);
            fLastSelectedInCellModeRowIndex = -1;

            // ***** UPDATE CURRENT CELL *****
            CurCellAfterRowsMove(srcIndex, count, dstIndex);

            // ***** UPDATE KEYS INDICES *****
            fRowKeys.AfterItemIndicesChanged(
                srcIndex, count, dstIndex);

            // ***** UPDATE VIEWPORT VARS *****
            if (fRedraw)
            {
                // The viewport's first row variables are cleared and rebuilt from the top only
                // when drawing is on and some row is visible.
                NullViewportFirstRowVars();

                if (fVisibleRowCount > 0)
                {
                    AdjustViewportFirstRowVars_Plus(0);
                }
            }

            // ***** UPDATE VISIBILITY VARS *****
            if (fLastVisibleRowIndex >= srcIndex
                && fLastVisibleRowIndex < srcIndex + count)
            {
                // The last visible row was inside the block: moved down it shifts by the move
                // distance, for example from 3 to 7 with srcIndex 2 and dstIndex 6; moved up it is
                // searched for again below the block's old end.
                if (dstIndex > srcIndex)
                {
                    fLastVisibleRowIndex +=
                       dstIndex - srcIndex;
                } else
                    fLastVisibleRowIndex =
                        GetLastVisibleRowIndex(srcIndex + count - 1);
            } else
            if (fLastVisibleRowIndex > srcIndex && fLastVisibleRowIndex < dstIndex + count)
            {
                // The last visible row lay between the block's old and new position: a visible row
                // found from dstIndex + count - 1 down to dstIndex becomes last, otherwise the old
                // last row shifts up by count.
                int newVal =
                    GetLastVisibleRowIndex(dstIndex + count - 1, dstIndex);
                if (newVal >= 0)
                    fLastVisibleRowIndex = newVal;
                else
                    fLastVisibleRowIndex -= count;
            }
            else if (fLastVisibleRowIndex < srcIndex
                     && fLastVisibleRowIndex >= dstIndex)
                fLastVisibleRowIndex += count;
        }
        #endregion Row

        #region Row keys

        internal int RowKeyToIndex(string key, bool throwException)
        {
            // An unspecified key throws ArgumentNullException or returns -1, depending on
            // throwException.
            if (!iGKeyManager.IsKeySpecified(key))
            {
                if (throwException)
                    throw new System.ArgumentNullException();
                else
                    return -1;
            }

            int rowIndex = GetRowIndexFromKey(key);
            // An unknown key returns -1 unless throwException is set, in which case it throws.
            if (rowIndex == -1 && throwException)
                throw new System.ArgumentException("Invalid key");

            return rowIndex;
        }

        /// <summary/>
        internal void SetRowKey(int rowIndex, string key)
        {
            CheckRowIndex(rowIndex);

            // The key manager is updated with the new and old key first, so its checks run before
            // the key is stored in the row's page.
            fRowKeys.SetItemKey(rowIndex, key,
                GetRowDataInternal(rowIndex).Key, fRowCount);

            SetRowKeyInternal(rowIndex, key);
        }

        // returns -1 if correct key is given and not belongs to any
        // row. Doesn't throw an exception.
        /// <summary/>
        private int GetRowIndexFromKey(string key)
        {
            return fRowKeys.GetItemIndexFromKey(key);
        }

        /// <summary/>
        internal bool RowKeyExists(string key)
        {
            // Unlike RowKeyToIndex, an unspecified key always throws here.
            if (!iGKeyManager.IsKeySpecified(key))
                throw new System.ArgumentNullException();

            return GetRowIndexFromKey(key) != -1;
        }

        // internal member      
        private void SetRowKeyInternal(int rowIndex, string value)
        {
            // ***** GET PAGE REFERENCE *****
            iGRowNavigator navigator = fRowsMap[rowIndex];

            // ************************************** SET PUBLIC MEMBERS ******
            fPages[navigator.PageIndex].SetRowKey(
                navigator.RowIndex, value);
        }

        // internal member
        /// <summary/>
        private void GetRowCells(int rowIndex, iGCellData[] cells)
        {
            // ***** GET PAGE REFERENCE *****
            iGRowNavigator navigator = fRowsMap[rowIndex];

            // Cell data of the row are copied from its page slot into the caller's array, which
            // must hold fColCount cells.
            fPages[navigator.PageIndex].GetRowCells(
                navigator.RowIndex, cells);
        }

        // internal member
        internal void SetRowCellsFromPatterns(int rowIndex,
                                        iGCellPattern[] cellPatterns, int startIndex)
        {
            // ***** GET PAGE REFERENCE *****
            iGRowNavigator navigator = fRowsMap[rowIndex];
            // Cell patterns are read from startIndex onward, one per column, and each is corrected
            // for this row and column before being stored in the page.
            iGPage page = fPages[navigator.PageIndex];

            for (int colIndex = 0; colIndex < fColCount; colIndex++)
            {
                iGCellData cellData = cellPatterns[startIndex + colIndex].fData;
                CorrectCellPatternDataToSet(rowIndex, colIndex, ref cellData);
                // ************************************** SET PUBLIC MEMBERS ******
                page.SetCellData(navigator.RowIndex, colIndex, cellData);
            }
        }




        #endregion Row keys

        // .AddRangeRange(3, 2): row indices 3 and 4 will be added with with indices 3 and 4 respectively.
        internal int AddRowRange(int rowBefore, int count)
        {
            // New rows take the default row data and are placed according to the grouping and
            // sorting settings.
            return AddRowRange(rowBefore, count, fDefaultRow.fRowData, true);
        }

        // .AddRangeRange(3, 2): row indices 3 and 4 will be added with with indices 3 and 4 respectively.
        internal int AddRowRange(int rowBefore, int count, iGRowPattern rowPattern)
        {
            // A null pattern is rejected before its row data is read.
            if (rowPattern == null)
                throw new System.ArgumentNullException();

            return AddRowRange(rowBefore, count, rowPattern.fRowData, true);
        }

        // .AddRangeRange(3, 2): row indices 3 and 4 will be added with with indices 3 and 4 respectively.
        internal int AddRowRange(int rowBefore, int count, iGRowData rowData,
                               bool checkGroupAndSortParams)
        {
            // rowBefore may equal fRowCount, which appends the rows.
            if (rowBefore < 0 || rowBefore > fRowCount)
                throw new System.ArgumentOutOfRangeException("rowBefore");

            if (count <= 0)
                throw new System.ArgumentOutOfRangeException("count",
                    "Value cannot be less than or equal to zero");

            // Height and level of the row data are validated before anything changes.
            CheckRowData(rowData.Height, rowData.Level);

            // A key can be given only when adding a single row, and it must not already belong to
            // another row.
            if (iGKeyManager.IsKeySpecified(rowData.Key))
            {
                if (count > 1 || fRowKeys.GetItemIndexFromKey(rowData.Key) != -1)
                    throw new System.ArgumentException("Key already exists");
            }

            // In stay-sorted mode the insertion point is recomputed from the sort order, and the
            // new rows take their parent-expanded state from the previous displayable row.
            if (checkGroupAndSortParams)
            {
                if (fStaySorted)
                    rowBefore = GetRowBeforeToInsert(
                        rowData.Type, rowData.CellStyle, fDefaultCells, rowBefore,
                        fFrozenRowCount, fSortFrozenRows);

                rowData.VisibleParentExpanded =
                    GetVisibleParentExpandedForPrevDisplayableRow(rowBefore,
                        rowData.Level);
            }


            // Inserting must not split a vertical merge at the insertion point or at the frozen
            // area's edge.
            if (rowBefore > 0 && rowBefore < fRowCount && !CanSeparateRows(rowBefore))
                throw new System.ArgumentException("Cannot break merged cells");

            if (fFrozenRowCount > 0 && rowBefore + count < FrozenRowCount && !CanSeparateRows(FrozenRowCount - count))
                throw new System.ArgumentException("Frozen area edge cannot break merged cells");


            // Group rows are refused in stay-sorted mode and when a tree column other than the
            // first is set.
            bool isGroup = IsGroupRow(rowData);
            if (isGroup)
            {
                if (fStaySorted)
                    throw new System.InvalidOperationException("Cannot create group rows in stay sorted mode");

                if (IsTreeColSpecified())
                    throw new System.InvalidOperationException
                        ("Cannot create group rows when the tree column is different from the first");
            }

            // Edits, search-as-type and mouse state are adjusted before indices shift.
            CancelAnyEdit();
            CancelSearchAsType();

            AdjustMouseDataBeforeRowAdded(rowBefore, count);

            // Group and non-sortable row counters grow by the whole count, since all new rows
            // share the same row data.
            if (isGroup)
                fGroupRowCount += count;

            if (!rowData.Sortable)
                fNotSortableRowCount += count;

            int border = 0;
            int headerHeight = 0;
            bool vScrBarVisible = false;
            // With auto-resize on, the scroll bar state is recorded before adding, so afterwards
            // the code can tell whether the vertical scroll bar appeared or disappeared.
            if (fAutoResizeCols)
            {
                border = GetEffectiveBorderWidth();
                headerHeight = GetHeaderAreaHeight();
                vScrBarVisible = GetVScrollBarVisible(headerHeight, border);
            }

            // Keys of rows at or after rowBefore are shifted before the row map is extended by
            // count entries at rowBefore.
            fRowKeys.BeforeAddItems(rowBefore, count);
            // ***** RESIZE MAP *****
            fRowsMap = (iGRowNavigator[])iGArrayManager.ExtendArray(fRowsMap,
                typeof(iGRowNavigator), rowBefore, count, fRowCount, false);

            // ***** USE STACK TO FIT NEW ROWS *****
            int restCount = count;
            // rowIndex walks through the new map entries as each new row gets a page slot.
            int rowIndex = rowBefore;

            // Slots freed by deleted rows are reused first, popped from the stack and reset to the
            // default cells and the given row data.
            while (fDeletedRows.Count > 0 && restCount > 0)
            {
                iGRowNavigator nav = (iGRowNavigator)fDeletedRows.Pop();
                fRowsMap[rowIndex] = nav;
                iGPage page = fPages[nav.PageIndex];
                page.SetRowCells(nav.RowIndex, fDefaultCells);
                page.SetRowData(nav.RowIndex, rowData);

                rowIndex++;
                restCount--;
            }

            // The rows left after slot reuse first fill the free space of the last page; for
            // example 250 rows with capacity 100 and 30 rows on the last page leave 180, which
            // need 2 new pages.
            int neededPageCount = restCount;

            // get free page space
            if (fPageCount > 0)
                neededPageCount -= fPageCapacity -
                                   fPages[fPageCount - 1].fRowCount;

            // needed count minus last page free space divided by page capacity
            if (neededPageCount < 0)
                neededPageCount = 0;
            else
                neededPageCount = (neededPageCount - 1)
                                    / fPageCapacity + 1;

            // extend the page container size
            if (neededPageCount + fPageCount > fPages.Length)
            {
                // The page array at least doubles, or grows to the exact need if doubling is not
                // enough.
                int newCount = 2 * fPages.Length;
                if (newCount < neededPageCount + fPageCount)
                    newCount = neededPageCount + fPageCount;

                iGPage[] newPages = new iGPage[newCount];

                if (fPageCount > 0)
                    System.Array.Copy(fPages, 0, newPages, 0, fPageCount);

                fPages = newPages;
            }

            // create new pages with required capacity
            for (int i = fPageCount + neededPageCount - 1; i >= fPageCount; i--)
                fPages[i] = new iGPage(fPageCapacity, fColCount);

            // New pages are created in empty slots past fPageCount before the count is raised.
            fPageCount += neededPageCount;

            // insert as much free rows as possible to existing page
            int startIndex = (fPageCount - neededPageCount > 0) ? fPageCount - neededPageCount - 1 : 0;

            // Filling starts at the last page that existed before, or at page 0 when there were
            // none, and continues into the new pages until every row has a slot.
            for (int pageIndex = startIndex; restCount > 0; pageIndex++)
            {
                iGPage page = fPages[pageIndex];

                int fillCount = fPageCapacity - page.fRowCount;
                if (fillCount > restCount)
                    fillCount = restCount;

                if (fillCount > 0)
                {
                    // AddRows returns the slot of the first added row, and the following rows take
                    // the next slots in order.
                    int rowIndex2 = page.AddRows(fillCount, fDefaultCells, rowData);

                    // set new rows in index map
                    for (int i = 0; i < fillCount; i++)
                        fRowsMap[rowIndex++]
                         = new iGRowNavigator(pageIndex, rowIndex2++);

                    restCount -= fillCount;
                }
            }

            // ***** UPDATE VARIABLES *****
            fRowCount += count;

            // The key is stored after fRowCount has grown; it can only be set when count is 1, so
            // it belongs to row rowBefore.
            if (iGKeyManager.IsKeySpecified(rowData.Key))
            {
                fRowKeys.SetItemKey(rowBefore, rowData.Key,
                    null, fRowCount);
            }

            // row height in private at this point is not set to 0
            // viewport variables for this row are not initialized
            bool rowVisible = IsRowVisibleInternal(rowData.Visible,
                rowData.VisibleParentExpanded, rowData.VisibleFiltered);

            // Visible totals grow only when the new rows are visible, by count times the row
            // height.
            if (rowVisible)
            {
                fVisibleRowsHeight += count * rowData.Height;
                fVisibleRowCount += count;
            }

            // update visibility vars
            if (rowBefore > fLastVisibleRowIndex)
            {
                if (rowVisible)
                    fLastVisibleRowIndex =
                        rowBefore + count - 1;
            }
            else
                fLastVisibleRowIndex += count;

            // update merged cells and selections
            fMergedCells.OnRowRangeAdded(
                rowBefore, count);
            // Merged cells and selections shift their row ranges, and the remembered last selected
            // row is reset.
            fSelectedCells.OnRowRangeAdded(
                rowBefore, count);
            fSelectedRows.OnRowRangeAdded(
                rowBefore, count);
            fLastSelectedInCellModeRowIndex = -1;

            // update current cell pos
            CurCellOnRowAdded(rowBefore, count);

            // auto resize cols
            if (fAutoResizeCols)
            {
                // If adding rows toggled the vertical scroll bar, the columns are resized to the
                // new width, with the scroll bar adjustment left to the final redraw.
                if (vScrBarVisible != GetVScrollBarVisible(headerHeight, border))
                    DoAutoResizeCols(0, 0, false, true, true);
            }

            // fire event
            iGRowSetChangeEventArgs e
                = new iGRowSetChangeEventArgs(rowBefore, count);
            // Handlers are notified before the totals are recalculated.
            OnRowsAdded(e);
            RecalcTotals();


            // SCROLL THE VIEWPORT IF THE NEW ROWS ARE SCROLLABLE AND THEY ARE (even partially)
            // ABOVE THE VIEWPORT.
            if (fRedraw && fViewportFirstRowIndex >= rowBefore && IsScrollableVert())
            {
                // frozenRowCount = 2
                int scrollableRowCount;
                int frozenRowCount;

                if (rowBefore < fFrozenRowCount) // rowBefore = 1
                {
                    scrollableRowCount = rowBefore + count - fFrozenRowCount; // = .AddRange(rowBefore = 1, count = 2) => = 1 + 2 - 2 = +1; could be 0;
                    if (scrollableRowCount < 0) scrollableRowCount = 0;
                    frozenRowCount = fFrozenRowCount - rowBefore; //  = 1
                    if (count < frozenRowCount) frozenRowCount = count; // = 1; count = 2
                } else
                {
                    scrollableRowCount = count; // = 2 
                    frozenRowCount = 0;
                }

                // Rows inserted at or above the viewport's first row push that index down by
                // count.
                fViewportFirstRowIndex += count; // += 2

                // go through the frozen rows below the new rows (above realted to header)
                int height = 0;
                // Visible new rows add to the visible count before the viewport, and only the
                // scrollable part of them adds height.
                if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
                {
                    fViewportFirstRowVisibleCountBefore += count;
                    height += scrollableRowCount * rowData.Height;
                }
                // Frozen rows pushed past the frozen area by the insert become scrollable, so
                // their visible height is added too; with two frozen rows, rowBefore 1 and count
                // 2, old row 1 ends up at index 3 and is counted.
                if (frozenRowCount > 0)
                {
                    int firstScrollableIndex = rowBefore + count; // >= fFrozenRowCount
                    if (firstScrollableIndex < fFrozenRowCount) firstScrollableIndex = fFrozenRowCount;

                    for (int r = firstScrollableIndex + frozenRowCount - 1; r >= firstScrollableIndex; r--)
                    {
                        iGRowData rData = GetRowDataInternal(r);
                        if (IsRowVisibleInternal(rData.Visible, rData.VisibleParentExpanded, rData.VisibleFiltered))
                            height += rData.Height;
                    }
                }

                // The scroll offset is recomputed from the current scroll bar value minus the
                // viewport's hidden part plus the added height, so the same rows stay on screen.
                if (height > 0)
                    AdjustViewportFirstRowVars_Minus(
                        fVScrollBar.Value - fViewportFirstRowHiddenHeight + height);

            }

            // The grid is redrawn and the scroll bars adjusted only if drawing is on.
            InvalidateGridAndAdjustScrollBarsIfRedraw();

            // The returned index is where the rows actually went, which in stay-sorted mode can
            // differ from the rowBefore passed in.
            return rowBefore;
        }





        #endregion Not API

    }

    #endregion iGrid
}
