/*
 * Paints the grid's body for one paint request: every visible frozen and scrolled data row, group
 * row, merged cell, row-text strip, tree indent, grid line and focus rectangle, plus the row
 * header beside each row. It also paints the extended grid lines and empty row headers that fill
 * the space below the last row. One pass walks the rows top to bottom; for each row a nested pass
 * walks the columns in draw order. Running state (current Y, alternate-row parity, level brushes,
 * tree branch state, merged roots already drawn, the row-mode focus span) is carried from cell to
 * cell and row to row. Both GDI+ and native GDI clip regions are narrowed on entry, switched for
 * frozen and scrolled parts, and restored before the cleanup at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib {
    public partial class iGrid : Control, ISupportInitialize {
        #region Drawing Grid

        /// <summary>
        /// Draws the block at (x, y, width, height); the row header occupies one side of it and the
        /// cells take the rest. clipRectangle is the invalidated area, so rows and cells outside it
        /// are skipped. All pens, brushes and regions created here are released at the end of this
        /// method.
        /// </summary>
        private void DrawCellsAndRowHdrs(Graphics g, int x, int y, int width, int height, Rectangle clipRectangle) {
            // Nothing to do when the block is empty or lies fully outside the invalidated area.
            if (width <= 0 || height <= 0 ||
                !clipRectangle.IntersectsWith(new Rectangle(x, y, width, height))) {
                return;
            }
            // With no rows the only possible output is the extended grid lines and empty row
            // headers, so the method exits unless extended lines are turned on.
            if (fRowCount == 0 && fExtendGridLinesMode == iGExtendGridLinesMode.None) return;
            bool isR2L = RightToLeft == RightToLeft.Yes;
            IiGControlPaint cp = fCellControlPaintStyle.ControlPaint;
            bool existMergedCells = fMergedCellCountAll > 0;
            // selPos tracks where the last search in fSelectedRows stopped. int.MaxValue means no
            // search has run yet in this paint pass.
            int selPos = int.MaxValue;
            bool rowIsSelected = false;
            int selectableColFirst;
            int selectableColLast;
            // In row mode only columns from selectableColFirst to selectableColLast count as part
            // of a selected or focused row; these bounds limit highlighting, level-area selection
            // and the focus rectangle below.
            GetSelectableColsInRowMode(out selectableColFirst, out selectableColLast);
            bool mousePressedSelection = IsMousePressedSelection();
            int mousePressedRow1 = 0;
            int mousePressedRow2 = 0;
            int mousePressedCol1 = 0;
            int mousePressedCol2 = 0;
            Brush brush = null;
            // While the mouse is dragging a selection, the range between the anchor stored in
            // fMouseData.Tag and the cell under the mouse is normalised so that row1 <= row2 and
            // col1 <= col2. Cells in that range later get a translucent overlay.
            if (mousePressedSelection) {
                iGSelectCellsData data = (iGSelectCellsData)fMouseData.Tag;
                GetMinMax(data.EndRowIndex, fMouseData.RowIndex, out mousePressedRow1, out mousePressedRow2);
                GetMinMax(data.EndColOrder, fMouseData.ColOrder, out mousePressedCol1, out mousePressedCol2);
                // Row mode prefers the row selection colour and falls back to the cell selection
                // colour when the row colour is Color.Empty.
                Color backColor = fRowMode ?
                    (fSelRowsBackColor.IsEmpty ? SelCellsBackColor : fSelRowsBackColor) :
                    SelCellsBackColor;
                // Alpha 50 out of 255 keeps the overlay translucent, so the cell contents under it
                // stay readable while the drag is in progress.
                backColor = Color.FromArgb(50, backColor.R, backColor.G, backColor.B);
                brush = new SolidBrush(backColor);
            }
            bool mousePressedHighlight = false;
            // fExtendGridLinesMode is tested as bit flags, so horizontal and vertical extension
            // can be on at the same time.
            bool extendGridLineHorz = (fExtendGridLinesMode & iGExtendGridLinesMode.Horizontal) > 0;
            bool extendGridLineVert = (fExtendGridLinesMode & iGExtendGridLinesMode.Vertical) > 0;
            // Pens and widths for every kind of grid line are resolved once per paint, not once
            // per cell. Each GridLineParams.Pen is disposed at the end of this method, so these
            // objects must not outlive the call.
            GridLineParams vGridLineParams         = GetGridLineStyleParams(fVGridLinesStyle, iGOrientation.Vertical);
            GridLineParams vLastColGridLineParams  = GetGridLineStyleParams(fVLastColGridLineStyle, iGOrientation.Vertical);
            GridLineParams hGridLineParams         = GetGridLineStyleParams(fHGridLinesStyle, iGOrientation.Horizontal);
            GridLineParams hLastRowGridLineParams  = GetGridLineStyleParams(fHLastRowGridLineStyle, iGOrientation.Horizontal);
            GridLineParams hSubRowGridLineParams   = GetGridLineStyleParams(fGroupRowsGridLinesStyle, iGOrientation.Horizontal);
            GridLineParams lastFrozenColGridLineParams  = GetGridLineStyleParams(fFrozenColsSeparatingLineStyle, iGOrientation.Vertical);
            GridLineParams lastFrozenRowGridLineParams  = GetGridLineStyleParams(fFrozenRowsSeparatingLineStyle, iGOrientation.Horizontal);
            GridLineParams hExtendedGridLineParams = GetGridLineStyleParams(fHExtendedGridLineStyle, iGOrientation.Horizontal);
            GridLineParams vExtendedGridLineParams = GetGridLineStyleParams(fVExtendedGridLineStyle, iGOrientation.Vertical);
            // The row header width is taken once and then subtracted from the block width to get
            // the width of the cells area.
            int rowHdrEffectiveWidth = fRowHeader.EffectiveWidth();

            // rowHdrAreaEnd is the left edge of the cells area in both directions. Example with x
            // = 0, width = 500 and a 40-pixel header: left-to-right gives header 0..39 and cells
            // 40..499; right-to-left gives header starting at 460 with rowHdrAreaEnd = 0 and
            // cellsAreaRight = 459.
            int rowHdrAreaStart = isR2L ? x + width - rowHdrEffectiveWidth : x;
            int rowHdrAreaEnd = isR2L ? x : x + rowHdrEffectiveWidth;
            int cellsAreaStart = y;
            int cellsAreaWidth = width - rowHdrEffectiveWidth;
            int cellsAreaHeight = height;
            // cellsAreaEnd and cellsAreaRight are inclusive last-pixel coordinates, hence the
            // minus one; later code adds one back where an exclusive edge is needed.
            int cellsAreaEnd = cellsAreaStart + cellsAreaHeight - 1;
            int cellsAreaRight = rowHdrAreaEnd + cellsAreaWidth - 1;
            
            // Both native regions are created empty so that GetClipRgn has a valid handle to copy
            // into. They are deleted with DeleteObject at the end of this method.
            IntPtr gdiFullGridAreaClipRegion = iGNativeMethods.CreateRectRgn(
                0, 0, 0, 0); // full grid area clipping
            Region gdiPlusPartGridAreaClipRegion = null;
            IntPtr gdiPartGridAreaClipRegion = iGNativeMethods.CreateRectRgn(
                0, 0, 0, 0); // scrollable rows area clipping
            bool partGridAreaClipGDIOK = false;
            bool nonFrozenColsClipSet = false;
            bool fullGridAreaClipGDIOK = false;
            // The caller's GDI+ clip is saved before it is narrowed. The native clip is read from
            // the device context and saved as well, then both are narrowed to the grid block.
            // GetClipRgn returning 1 means a clip region existed, and that result decides how it
            // is restored later. The HDC must be released before any further GDI+ drawing on g.
            Region gdiPlusFullGridAreaClipRegion = g.Clip;
            SetClipRectGdiPlus(g, x, y, width, height);
            IntPtr gdi_hdc = g.GetHdc();
            fullGridAreaClipGDIOK = iGNativeMethods.GetClipRgn(
                gdi_hdc, gdiFullGridAreaClipRegion) == 1;
            SetClipRectGdi(gdi_hdc, x, y, width, height);
            g.ReleaseHdc(gdi_hdc);

            // The focus rectangle for row mode is built up across the columns of the current row.
            // focusRectStartsScrolled records whether its first part lies in scrolled columns,
            // which decides whether it is drawn inside or outside the scrolled-column clip.
            int focusRectX = int.MinValue;
            int focusRectWidth = 0;
            bool focusRectStartsScrolled = false;

            // isFirstVisibleRow turns false at the first scrolled row that is reached. The setup
            // for the scrolled area (clip, level brushes, tree state, partial-row offset,
            // alternation parity) runs once at that point.
            bool isFirstVisibleRow = true;
            int lastVisFrozenColOrder = GetLastVisibleFrozenColOrder();
            int lastVisFrozenRowIndex = GetLastVisibleFrozenRowIndex();
            int levelColCount = GetGroupObjectColCount();
            // levelArea is the total indent reserved for every level. Example: 3 level columns and
            // fLevelIndent = 16 give levelArea = 48.
            int levelArea = levelColCount * fLevelIndent;
            int levelIndex = 0;

            // One brush slot per level column. Slots are cleared and refilled as rows move between
            // levels, and any brush left in a slot is disposed in the final cleanup loop.
            SolidBrush[] levelAreaBrushes = new SolidBrush[levelColCount];
            bool levelAreaScrollableNoTreeCol = IsLevelAreaScrollableNoTreeCol();
            Size btnSize = GetTreeButtonFullSize(cp);
            int btnAreaWidth = GetTreeButtonAreaWidth(btnSize);
            bool groupRowContentScrollable = IsGroupRowContentScrollable();
            int lastLevelColOrderWithDifferentBrush = -1;
            int rowTextEndVisibleColOrder = GetRowTextEndVisibleColOrder();
            bool rowTextIsDisplayed = IsRowTextDisplayed();
            // Holds the root of every merged cell drawn so far in this pass, so that the other
            // cells of the same merged block do not draw it again. The list only exists when the
            // grid has merged cells.
            List<iGCellNavigator> mergedCellList = existMergedCells ? new List<iGCellNavigator>() : null;
            bool gridEnabled = Enabled;
            bool drawAsFocused = GetDrawAsFocusedState();
            int vScrollBarWidth = GetVScrollBarWidth();
            // The clipRectSwitch rectangle is the visible viewport for cells that ask to fit their
            // contents in it. When fScrollBarOpacity is 1.0, the scroll bars are treated as
            // covering cells, so the vertical bar's width (on the left in right-to-left mode) and
            // the horizontal bar's height are cut from it. Example: rowHdrAreaEnd = 40,
            // cellsAreaWidth = 460 and a 17-pixel bar give X from 40 to 483 in left-to-right mode.
            int clipRectSwitchX = rowHdrAreaEnd;
            if (fScrollBarOpacity == 1.0 && isR2L) {
                clipRectSwitchX += vScrollBarWidth;
            }
            int clipRectSwitchWidth = cellsAreaWidth;
            if (fScrollBarOpacity == 1.0) {
                clipRectSwitchWidth -= vScrollBarWidth;
            }
            int clipRectSwitchRight = clipRectSwitchX + clipRectSwitchWidth;
            int clipRectSwitchTop = cellsAreaStart;
            int clipRectSwitchBottom = clipRectSwitchTop + cellsAreaHeight;
            if (fScrollBarOpacity == 1.0) {
                clipRectSwitchBottom -= GetHScrollBarHeight();
            }
            List<iGTreeBranchState> treeBranchState = null;

            // rowY is the top of the row being painted and moves down by each row's height.
            // fillScrolledRowAlt selects between the two alternating row colours and flips after
            // every painted row.
            int rowY = cellsAreaStart;
            int rowH = 0;
            bool fillScrolledRowAlt = false;
            // rowIdx starts at -1 so the first pass only runs the look-ahead below, which finds
            // the first visible row. After that, each pass paints rowIdx and then moves to rowH,
            // the next visible row that the look-ahead found.
            for (int rowIdx = -1; rowIdx < fRowCount; rowIdx = rowH) {
                // levelIndex still holds the level found by the previous look-ahead, which is the
                // level of the row about to be painted. After the look-ahead it holds the level of
                // the next row.
                int previousLevelIndex = levelIndex;
                int previousLevelArea = previousLevelIndex * fLevelIndent;
                iGRowData rowData;
                bool rowIsAutoGroup;
                bool rowIsGroup;
                if (rowIdx > -1) {
                    rowData = GetRowDataInternal(rowIdx);
                    rowIsAutoGroup = rowData.Type == iGRowType.AutoGroupRow;
                    rowIsGroup = rowIsAutoGroup || rowData.Type == iGRowType.ManualGroupRow;
                } else {
                    rowData = default(iGRowData);
                    rowIsAutoGroup = false;
                    rowIsGroup = false;
                }
                // Look-ahead for the next visible row. When it reaches the first scrolled row
                // index, it jumps to fViewportFirstRowIndex, so rows scrolled out of view are
                // never visited. Frozen rows always report level 0. Past the end, levelIndex is
                // also reset to 0.
                for (rowH = rowIdx + 1; rowH < fRowCount; rowH++) {
                    if (rowH == fFrozenRowCount) {
                        rowH = fViewportFirstRowIndex;
                    }
                    iGRowData tmpRow = GetRowDataInternal(rowH);
                    if (!IsRowVisibleInternal(tmpRow.Visible,
                            tmpRow.VisibleParentExpanded, tmpRow.VisibleFiltered)) {
                        continue;
                    }
                    if (rowH < fFrozenRowCount) {
                        levelIndex = 0;
                    } else {
                        levelIndex = tmpRow.Level;
                    }
                    break;
                }
                if (rowH >= fRowCount) {
                    levelIndex = 0;
                }
                // Brushes for levels at or deeper than the current row are dropped. An auto group
                // row then sets its own level brushes. Any other row only moves
                // lastLevelColOrderWithDifferentBrush back to the nearest level below its own that
                // still has a brush, or to -1 when there is none.
                if (rowIdx != -1) {
                    for (int i = previousLevelIndex; i < levelAreaBrushes.Length; i++) {
                        levelAreaBrushes[i] = null;
                    }
                    if (rowIsAutoGroup) {
                        SetLevelBrush(rowIdx, 0, previousLevelIndex, ref levelAreaBrushes);
                        lastLevelColOrderWithDifferentBrush = previousLevelIndex;
                    } else {
                        if (lastLevelColOrderWithDifferentBrush >= previousLevelIndex) {
                            lastLevelColOrderWithDifferentBrush = previousLevelIndex - 1;
                            // find the closest non-null level brush
                            for (; lastLevelColOrderWithDifferentBrush >= 0;
                                   lastLevelColOrderWithDifferentBrush--) {
                                if (levelAreaBrushes[lastLevelColOrderWithDifferentBrush] != null) {
                                    break;
                                }
                            }
                        }
                    }
                    // Runs once, at the first scrolled row. If frozen rows sit above it and the
                    // grid scrolls vertically, both clips are narrowed to the area below them, so
                    // scrolled rows cannot paint over frozen ones. That narrowed state is saved as
                    // the part-area clip for later restores.
                    if (isFirstVisibleRow && rowIdx >= fFrozenRowCount) {
                        if (rowY > cellsAreaStart && IsScrollableVert()) {
                            int clipHeight = height - (rowY - y);
                            SetClipRectGdiPlus(g, x, rowY, width, clipHeight);
                            gdiPlusPartGridAreaClipRegion = g.Clip;
                            gdi_hdc = g.GetHdc();
                            SetClipRectGdi(gdi_hdc, x, rowY, width, clipHeight);
                            partGridAreaClipGDIOK = iGNativeMethods.GetClipRgn(
                                gdi_hdc, gdiPartGridAreaClipRegion) == 1;
                            g.ReleaseHdc(gdi_hdc);
                        }
                        // Rows before the viewport were skipped, so level brushes and tree branch
                        // state are rebuilt here from this row's ancestry. After this, later rows
                        // only update them step by step.
                        FillLevelAreaBrushes(rowIdx, rowIsAutoGroup, previousLevelIndex,
                            ref levelAreaBrushes, ref lastLevelColOrderWithDifferentBrush);
                        if (fTreeLinesVisible) {
                            treeBranchState = new List<iGTreeBranchState>();
                            FillTreeBranchData(treeBranchState, rowIdx, true, null);
                        }
                        // The first scrolled row may be partly scrolled off, so it starts above
                        // the visible top by its hidden height.
                        rowY -= fViewportFirstRowHiddenHeight;
                        // Parity comes from the number of visible rows before the viewport, so a
                        // row keeps its alternate colour while scrolling. Example: 5 rows before
                        // gives odd, so this row uses the alternate colour.
                        fillScrolledRowAlt = fViewportFirstRowVisibleCountBefore % 2 == 1;
                        isFirstVisibleRow = false;
                    } else {
                        if (treeBranchState != null) {
                            FillTreeBranchData(treeBranchState, rowIdx, false, null);
                        }
                    }
                    // colX walks across the row in draw order. In right-to-left mode it marks a
                    // column's right edge and moves left; otherwise it marks the left edge and
                    // moves right.
                    int firstColX = GetFirstColX(isR2L, rowHdrAreaEnd, cellsAreaWidth);
                    int colX = firstColX;
                    int rowBottom = rowY + rowData.Height;
                    bool isPossibleNextDataRow = rowH < fRowCount;
                    bool nextRowIsGroup = isPossibleNextDataRow &&
                        GetRowDataInternal(rowH).Type != iGRowType.Default;
                    // afterSubTotalsOrGroups is true when this row is a group row, the next row is
                    // a group row, or this is the last row. In those cases the bottom line is
                    // drawn once across the row after the column loop, not cell by cell.
                    bool afterSubTotalsOrGroups = rowIsGroup || nextRowIsGroup || !isPossibleNextDataRow;
                    // The mode ranks the row's horizontal line: 1 for ordinary and group-row
                    // lines, 2 for the frozen-rows separator, 3 for the last-row line. It is
                    // compared with the rank of each cell's vertical line to decide which one wins
                    // at their crossing.
                    int rowGridLineMode;
                    GridLineParams rowGridLineParams;
                    if (rowIdx == lastVisFrozenRowIndex) {
                        rowGridLineMode = 2;
                        rowGridLineParams = lastFrozenRowGridLineParams;
                    } else if (rowIsGroup || nextRowIsGroup) {
                        rowGridLineMode = 1;
                        rowGridLineParams = hSubRowGridLineParams;
                    } else if (rowIdx == fLastVisibleRowIndex) {
                        rowGridLineMode = 3;
                        rowGridLineParams = hLastRowGridLineParams;
                    } else {
                        rowGridLineMode = 1; // hGridLines
                        rowGridLineParams = hGridLineParams;
                    }
                    bool rowGridLineHorz = rowGridLineParams.Visible;
                    // Only rows that overlap the invalidated area vertically are painted. Rows
                    // outside it still advance rowY and the alternation parity below.
                    if (clipRectangle.Bottom >= rowY && clipRectangle.Top < rowBottom) {
                        // The search for rowIdx in fSelectedRows resumes from the previous hit. A
                        // miss (-1) is turned into 0 by the bitwise complement, so the next search
                        // starts again at the head of the list.
                        if (fSelectedRows.Count > 0) {
                            if (selPos < 0) {
                                selPos = ~selPos;
                            }
                            if (selPos == int.MaxValue) {
                                selPos = fSelectedRows.IndexOf(rowIdx);
                            } else if (selPos == fSelectedRows.Count) {
                                selPos = ~selPos;
                            } else {
                                selPos = fSelectedRows.IndexOf(rowIdx, selPos);
                            }
                            rowIsSelected = selPos >= 0;
                        }
                        // rowTextStartX stays int.MinValue until the first column above the
                        // row-text strip is reached. Then it records where the strip starts, while
                        // rowTextWidth adds up the widths of the columns above it.
                        int rowTextStartX = int.MinValue;
                        int rowTextWidth = 0;
                        int rowTextY = 0;
                        bool treeButtonIsDrawn = false;
                        bool treeBranchIsDrawn = false;
                        int widthOfPreviousColsOverForced0TreeButtonWidth = 0;
                        bool isFirstVisibleCol = true;
                        bool isFirstDrawnCol = true;
                        // colOrder counts draw positions. Group rows set drawColOrder to 0 and
                        // leave the loop after one pass, because they are painted as a single wide
                        // cell.
                        for (int colOrder = 0; colOrder < fColCount; colOrder++) {
                            int drawColOrder;
                            if (rowIsGroup) {
                                drawColOrder = 0;
                            } else {
                                drawColOrder = DrawColOrderToColOrder(colOrder);
                            }
                            int colIndex = fColIdxFromOrd[drawColOrder];
                            iGColData colData = fColDatas[colIndex];
                            bool colHoldsTree;
                            // With an explicit tree column, only that column carries the tree
                            // button and indent. Otherwise the first visible column drawn in this
                            // row carries them, and treeBranchIsDrawn turns this off for all
                            // later columns.
                            if (IsTreeColSpecified()) {
                                colHoldsTree = IsTreeCol(colIndex);
                            } else {
                                colHoldsTree = !treeBranchIsDrawn;
                            }
                            // Only the column that holds the tree, or a group row's single cell,
                            // shows the row's tree button; other cells get Absent.
                            iGTreeButtonState treeButtonState;
                            if (colHoldsTree || rowIsGroup) {
                                treeButtonState = rowData.TreeButton;
                            } else {
                                treeButtonState = iGTreeButtonState.Absent;
                            }
                            iGColDisposition colDisposition;
                            if (!rowIsGroup) {
                                colDisposition = GetColDisposition(drawColOrder, rowTextIsDisplayed);
                            } else {
                                colDisposition = iGColDisposition.Normal;
                            }
                            iGCellData cell = GetCellDataInternal(rowIdx, colIndex);
                            iGCellStyle colStyle = colData.CellStyle;
                            iGCellStyle rowStyle = rowData.CellStyle;
                            bool horzGridLine;
                            GridLineParams horzGridLineParams = null;
                            int horzWidthGridLines = 0;
                            int horzGridLineMode = 0;
                            // Cells sitting above a row-text strip get the ordinary horizontal
                            // line between them and the strip, and only when vertical lines are
                            // also shown. Other cells use the line chosen for the whole row.
                            if (colDisposition == iGColDisposition.AboveRowText &&
                                    rowData.NormalCellHeight < rowData.Height) {
                                horzGridLine = hGridLineParams.Visible && vGridLineParams.Visible;
                                horzGridLineParams = hGridLineParams;
                                horzWidthGridLines = hGridLineParams.Width;
                                horzGridLineMode = 1;
                            } else {
                                horzGridLine = rowGridLineHorz;
                                if (rowGridLineHorz) {
                                    horzGridLineParams = rowGridLineParams;
                                    horzWidthGridLines = rowGridLineParams.Width;
                                    horzGridLineMode = rowGridLineMode;
                                }
                            }
                            int cellX;
                            int cellY;
                            int cellWidth;
                            int cellHeight;
                            bool actualCellIsDisplayed = true;
                            int mergedCellDeltaWidth = 0;
                            int mergedCellDeltaHeight = 0;
                            int actualCell_mergedCellDeltaHeight = 0;
                            int actualCell_cellSpanRows = 0;
                            int actualCell_cellSpanCols = 0;
                            int colsToSkip = 0;
                            bool rowTextStartsHere;
                            bool fillScrolledAlt = fillScrolledRowAlt;
                            // The row-text cell has no column of its own. Its X, Y and width come
                            // from the columns above it that were already walked, and its height
                            // is whatever the row has beyond the normal cell height.
                            if (colDisposition == iGColDisposition.RowText) {
                                rowTextStartsHere = false;
                                cellX = rowTextStartX;
                                if (isR2L) {
                                    // In right-to-left mode rowTextStartX is the strip's right
                                    // edge, so the width is subtracted to get the left edge.
                                    cellX -= rowTextWidth;
                                }
                                cellY = rowTextY;
                                cellWidth = rowTextWidth;
                                cellHeight = rowData.Height - rowData.NormalCellHeight;
                            } else {
                                // A cell with both spans at least 1 is the root of a merged block,
                                // or a plain cell when both are 1. Its width and height grow by
                                // the hidden neighbours it covers, and colsToSkip makes the column
                                // loop jump over the columns it spans.
                                if (!rowIsGroup && existMergedCells) {
                                    if (cell.SpanCols >= 1 && cell.SpanRows >= 1) {
                                        if (cell.SpanCols > 1) {
                                            mergedCellDeltaWidth = MergedCellExpandWidthDelta(
                                                drawColOrder, cell.SpanCols);
                                            colsToSkip = cell.SpanCols - 1;
                                        }
                                        if (cell.SpanRows > 1) {
                                            mergedCellDeltaHeight = MergedCellExpandHeightDelta(
                                                rowIdx, cell.SpanRows);
                                        }
                                    } else {
                                        // we are inside of merged cells
                                        iGCellNavigator navUnscrolled = new iGCellNavigator(
                                                                       rowIdx + cell.SpanRows,
                                                                       fColIdxFromOrd[drawColOrder + cell.SpanCols]);
                                        if (mergedCellList.Contains(navUnscrolled)) {
                                            actualCellIsDisplayed = false;
                                        } else {
                                            // The heights of visible rows between the root and
                                            // this row are collected. Subtracting them from cellY
                                            // moves the block's top up to the root row, and adding
                                            // them to the height keeps the bottom in the same
                                            // place.
                                            for (int rowNr = rowIdx + cell.SpanRows; rowNr < rowIdx; rowNr++) {
                                                if (IsRowVisibleInternal(rowNr)) {
                                                    iGRowData tmpRow = GetRowDataInternal(rowNr);
                                                    if (IsRowVisibleInternal(tmpRow.Visible,
                                                            tmpRow.VisibleParentExpanded, tmpRow.VisibleFiltered)) {
                                                        actualCell_mergedCellDeltaHeight -= tmpRow.Height;
                                                        mergedCellDeltaHeight += tmpRow.Height;
                                                    }
                                                }
                                            }
                                            // From here on the root's data and styles are used,
                                            // and the width and height are measured from this
                                            // cell's position to the far end of the root's span,
                                            // so the whole block is painted in one call.
                                            actualCell_cellSpanCols = cell.SpanCols;
                                            actualCell_cellSpanRows = cell.SpanRows;
                                            int actualCol = drawColOrder + cell.SpanCols;
                                            int actualRow = rowIdx + cell.SpanRows;
                                            cell = GetCellDataInternal(actualRow, fColIdxFromOrd[actualCol]);
                                            colStyle = fColDatas[fColIdxFromOrd[actualCol]].CellStyle;
                                            rowStyle = GetRowDataInternal(actualRow).CellStyle;
                                            int colSpan = actualCol + cell.SpanCols - drawColOrder;
                                            int rowSpan = actualRow + cell.SpanRows - rowIdx;
                                            mergedCellDeltaWidth += MergedCellExpandWidthDelta(
                                                drawColOrder, colSpan);
                                            mergedCellDeltaHeight += MergedCellExpandHeightDelta(
                                                rowIdx, rowSpan);
                                            colsToSkip = colSpan - 1;
                                            // Each visible row between the root and here flips the
                                            // parity, so the block gets the alternate colour of
                                            // the root's row rather than of this row.
                                            for (int rowNr = rowIdx - 1; rowNr >= actualRow; rowNr--) {
                                                if (IsRowVisibleInternal(rowNr)) {
                                                    fillScrolledAlt = !fillScrolledAlt;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The row text starts at the first column above the strip at or
                                // after fRowTextStartColNear; the int.MinValue check keeps later
                                // columns from moving the start.
                                rowTextStartsHere = colDisposition == iGColDisposition.AboveRowText &&
                                    drawColOrder >= fRowTextStartColNear && rowTextStartX == int.MinValue;
                                bool selectedCell = rowIsSelected && rowData.Selectable && fHighlightSelCells &&
                                    drawColOrder >= selectableColFirst && drawColOrder <= selectableColLast;
                                if (!rowIsGroup) {
                                    // At the first non-frozen column, both clips are narrowed to
                                    // the scrolled columns when the grid scrolls horizontally, and
                                    // colX jumps by the scroll offset. nonFrozenColsClipSet makes
                                    // sure the clip is restored after the row.
                                    if (drawColOrder == fFrozenColCount) {
                                        if (IsScrollableHorz()) {
                                            SetNonFrozenColsClipRect(g, colX, rowHdrAreaEnd, cellsAreaStart,
                                                cellsAreaWidth, cellsAreaHeight, isR2L);
                                            nonFrozenColsClipSet = true;
                                        }
                                        colX = GetScrolledX(colX, isR2L);
                                    }
                                    // Hidden and auxiliary columns are skipped before colX moves,
                                    // so they take no space.
                                    if (colDisposition == iGColDisposition.Auxiliary || !IsColVisible(
                                            colData.Visible, colData.ShowWhenGrouped, colIndex)) {
                                        continue;
                                    }
                                    // In scrolled rows below the top level, the indent to the left
                                    // of the tree column (right in right-to-left mode) is painted
                                    // once per row. For a non-root merged cell, the root cell's
                                    // styles decide how the indent looks.
                                    if (!treeButtonIsDrawn && colHoldsTree) {
                                        if (rowIdx >= fFrozenRowCount && previousLevelIndex > 0) { // scrolled rows
                                            int previousLevelColWidth = colData.Width + levelArea;
                                            int previousLevelColX = colX;
                                            if (isR2L) {
                                                previousLevelColX -= previousLevelColWidth;
                                            }
                                            iGCellStyle levelColCellStyle = cell.Style;
                                            iGCellStyle levelRowStyle = rowStyle;
                                            iGCellStyle levelColStyle = colStyle;
                                            if (existMergedCells) {
                                                if (cell.SpanCols < 1 || cell.SpanRows < 1) {
                                                    int actualCol = drawColOrder + cell.SpanCols;
                                                    int actualRow = rowIdx + cell.SpanRows;
                                                    levelColCellStyle = GetCellDataInternal(
                                                        actualRow, fColIdxFromOrd[actualCol]).Style;
                                                    levelRowStyle = GetRowDataInternal(actualRow).CellStyle;
                                                    levelColStyle = fColDatas[fColIdxFromOrd[actualCol]].CellStyle;
                                                }
                                            }
                                            DrawLevelArea(g, rowIdx, previousLevelIndex, levelIndex, false,
                                                isFirstVisibleCol,
                                                isFirstDrawnCol && drawColOrder >= selectableColFirst,
                                                colDisposition == iGColDisposition.AboveRowText,
                                                rowTextStartsHere,
                                                previousLevelColX, previousLevelColWidth,
                                                rowY, rowData.Height, rowData.NormalCellHeight,
                                                levelColCellStyle, levelRowStyle, levelColStyle,
                                                selectedCell, drawAsFocused, levelAreaBrushes, horzGridLine,
                                                horzWidthGridLines, hSubRowGridLineParams, isR2L,
                                                treeBranchState, fillScrolledRowAlt, !fillScrolledRowAlt);
                                        }
                                        treeButtonIsDrawn = true;
                                    }
                                    // The tree column gets the whole level area in its width minus
                                    // the row's own indent, and starts after that indent. Example:
                                    // levelArea = 48 and a row at level 2 with indent 16 move colX
                                    // by 32 and make the cell 16 pixels wider than the column. In
                                    // frozen rows the level is 0, so the full 48 is added.
                                    cellWidth = colData.Width;
                                    if (colHoldsTree) {
                                        if (rowIdx >= fFrozenRowCount) { // scrolled rows
                                            if (previousLevelIndex > 0) {
                                                if (isR2L) {
                                                    colX -= previousLevelArea;
                                                } else {
                                                    colX += previousLevelArea;
                                                }
                                            }
                                            cellWidth += levelArea - previousLevelArea;
                                            // When the level is deeper than the number of level
                                            // columns, the cell can end up with negative width.
                                            // That negative total is kept and later pulls in the
                                            // row's bottom-line indent.
                                            if (previousLevelIndex > levelColCount) {
                                                int fixRowHeaderGridLines;
                                                if (previousLevelIndex <= lastLevelColOrderWithDifferentBrush) {
                                                    fixRowHeaderGridLines = lastLevelColOrderWithDifferentBrush - previousLevelIndex;
                                                } else {
                                                    fixRowHeaderGridLines = previousLevelIndex - (lastLevelColOrderWithDifferentBrush + 1);
                                                }
                                                if (cellWidth + fixRowHeaderGridLines * fLevelIndent < 0) {
                                                    widthOfPreviousColsOverForced0TreeButtonWidth =
                                                        cellWidth + fixRowHeaderGridLines * fLevelIndent;
                                                }
                                            }
                                        } else {
                                            cellWidth += levelArea;
                                        }
                                        treeBranchIsDrawn = true;
                                    }
                                } else {
                                    // A group row below the top level paints its level strip
                                    // across the row. If the level area scrolls, the strip is
                                    // shifted by the scroll offset; otherwise its width is fitted
                                    // to the frozen layout.
                                    if (previousLevelIndex > 0) {
                                        int groupObjectLevelAreaX = colX;
                                        int groupObjectLevelAreaWidth = fVisibleColsWidthPlusGroupObjectLevelArea;
                                        if (levelAreaScrollableNoTreeCol) {
                                            groupObjectLevelAreaX = GetScrolledX(groupObjectLevelAreaX, isR2L);
                                            if (isR2L) {
                                                groupObjectLevelAreaX -= groupObjectLevelAreaWidth;
                                            }
                                        } else {
                                            groupObjectLevelAreaWidth = GetGroupRowWidthWhenLevelAreaIsFrozen(
                                                                             groupObjectLevelAreaX, groupObjectLevelAreaWidth, isR2L);
                                            if (isR2L) {
                                                groupObjectLevelAreaX -= groupObjectLevelAreaWidth;
                                            }
                                            // When group-row content does not scroll, the strip is
                                            // cut so it stops at the vertical scroll bar. Example,
                                            // left-to-right: edge 40 + 460 - 17 = 483; a strip at
                                            // 300 with width 250 overshoots by 67 and shrinks to
                                            // 183.
                                            if (!groupRowContentScrollable) {
                                                int delta;
                                                if (isR2L) {
                                                    delta = rowHdrAreaEnd + vScrollBarWidth - groupObjectLevelAreaX;
                                                    if (delta > 0) {
                                                        groupObjectLevelAreaX = rowHdrAreaEnd + vScrollBarWidth;
                                                        groupObjectLevelAreaWidth -= delta;
                                                    }
                                                } else {
                                                    delta = groupObjectLevelAreaX + groupObjectLevelAreaWidth -
                                                             (rowHdrAreaEnd + cellsAreaWidth - vScrollBarWidth);
                                                    if (delta > 0) {
                                                        groupObjectLevelAreaWidth -= delta;
                                                    }
                                                }
                                            }
                                        }
                                        DrawLevelArea(g, rowIdx, previousLevelIndex, levelIndex, true,
                                            true, true, false, false,
                                            groupObjectLevelAreaX, groupObjectLevelAreaWidth,
                                            rowY, rowData.Height, rowData.NormalCellHeight,
                                            null, rowStyle, null,
                                            selectedCell, drawAsFocused, levelAreaBrushes, horzGridLine,
                                            horzWidthGridLines, hSubRowGridLineParams, isR2L,
                                            treeBranchState, false, false);
                                    }
                                    // The group row's single cell covers all visible columns plus
                                    // the level area, minus its own indent. firstColX is also
                                    // shifted because it is used below to place the group cell.
                                    cellWidth = fVisibleColsWidthPlusGroupObjectLevelArea;
                                    if (previousLevelIndex > 0) {
                                        if (isR2L) {
                                            firstColX -= previousLevelArea;
                                            colX -= previousLevelArea;
                                        } else {
                                            firstColX += previousLevelArea;
                                            colX += previousLevelArea;
                                        }
                                        cellWidth -= previousLevelArea;
                                    }
                                    if (levelAreaScrollableNoTreeCol) {
                                        if (isR2L) {
                                            colX += fHScrollBar.Value;
                                        } else  {
                                            colX -= fHScrollBar.Value;
                                        }
                                    } else {
                                        cellWidth = GetGroupRowWidthWhenLevelAreaIsFrozen(
                                                         colX, cellWidth, isR2L);
                                    }
                                }
                                // A merged block's extra width is added only after the tree and
                                // group adjustments, so it sits on top of them.
                                cellWidth += mergedCellDeltaWidth;
                                // In row mode, the focus rectangle is built up from all selectable
                                // columns of the current row. focusRectX holds its
                                // starting X, not a column order. int.MinValue there means no
                                // column has contributed yet.
                                if (fRowMode == true) {
                                    if (fCurCell.RowIndex == rowIdx &&
                                        drawColOrder >= selectableColFirst &&
                                        drawColOrder <= selectableColLast) {
                                        // width_of_previous_cols is the width of the level columns
                                        // between the last one with its own brush and this row's
                                        // level. When level indents are coloured, the focus
                                        // rectangle is stretched over them.
                                        int width_of_previous_cols =
                                            (previousLevelIndex - lastLevelColOrderWithDifferentBrush - 1) * fLevelIndent;
                                        if (focusRectX == int.MinValue) {
                                            focusRectX = colX;
                                            focusRectStartsScrolled = drawColOrder >= fFrozenColCount;
                                            if (rowIsAutoGroup == false && width_of_previous_cols > 0) {
                                                if (colHoldsTree == true && fColorizeRowLevelIndent == true) {
                                                    if (isR2L) {
                                                        focusRectX += width_of_previous_cols;
                                                    } else {
                                                        focusRectX -= width_of_previous_cols;
                                                    }
                                                }
                                            }
                                        }
                                        if (colHoldsTree == true) {
                                            if (fColorizeRowLevelIndent == true || isFirstDrawnCol == false) {
                                                if (rowIsAutoGroup == false && width_of_previous_cols > 0) {
                                                    focusRectWidth += width_of_previous_cols;
                                                }
                                            }
                                        }
                                        focusRectWidth += cellWidth;
                                    }
                                }

                                // Cells above the row text use the normal cell height, never more
                                // than the row height; the rest of the row belongs to the strip
                                // below.
                                if (colDisposition == iGColDisposition.AboveRowText) {
                                    if (rowData.NormalCellHeight <= rowData.Height) {
                                        cellHeight = rowData.NormalCellHeight;
                                    } else {
                                        cellHeight = rowData.Height;
                                    }
                                    // The tree column adds only its own width to the strip, not
                                    // the level indent, unless the strip starts at that column.
                                    // Columns with zero or negative width add nothing.
                                    if (colHoldsTree && !rowTextStartsHere) {
                                        rowTextWidth += colData.Width;
                                    } else if (cellWidth > 0) {
                                        rowTextWidth += cellWidth;
                                    }
                                    if (rowTextStartsHere) {
                                        rowTextStartX = colX;
                                        // A negative cellWidth means the indent pushed the cell
                                        // past its column. The strip start is moved by that amount
                                        // so it does not begin inside the indent.
                                        if (cellWidth < 0) {
                                            if (isR2L) {
                                                rowTextStartX -= cellWidth;
                                            } else {
                                                rowTextStartX += cellWidth;
                                            }
                                        }
                                        rowTextY = rowY + cellHeight;
                                    }
                                } else {
                                    cellHeight = rowData.Height;
                                }
                                cellHeight += mergedCellDeltaHeight;
                                // In right-to-left mode colX is the right edge, so the cell's left
                                // edge comes from subtracting its width; colX is left there for
                                // the next column.
                                if (isR2L) {
                                    colX -= cellWidth;
                                }
                                cellX = colX;
                                cellY = rowY + actualCell_mergedCellDeltaHeight;
                                isFirstVisibleCol = false;
                                if (drawColOrder >= selectableColFirst) {
                                    isFirstDrawnCol = false;
                                }
                            }
                            // Cells left or right of the invalidated area, empty cells and
                            // non-root cells of an already-drawn merged block skip all drawing,
                            // but colX still advances below.
                            bool drawThisCell = clipRectangle.Right > cellX &&
                                clipRectangle.X < cellX + cellWidth;
                            bool cellHeightAndWidthGreaterThenZero = cellHeight > 0 && cellWidth > 0;
                            if (drawThisCell && cellHeightAndWidthGreaterThenZero &&
                                    actualCellIsDisplayed == true) {
                                // For a non-root merged cell drawn from here, these identify the
                                // root. For any other cell the offsets are 0 and they are the cell
                                // itself.
                                int firstMergedRowIdx = rowIdx + actualCell_cellSpanRows;
                                int firstMergedColOrd = drawColOrder + actualCell_cellSpanCols;
                                int firstMergedColIdx = fColIdxFromOrd[firstMergedColOrd];
                                iGCellKindAsMerged actualCellIs = GetCellKindAsMerged(firstMergedRowIdx,
                                    firstMergedColIdx);
                                // The root is recorded so that cells later in this pass that
                                // belong to the same block find it and skip.
                                if (actualCellIs == iGCellKindAsMerged.MergedRoot) {
                                    mergedCellList.Add(new iGCellNavigator(firstMergedRowIdx,
                                                                               firstMergedColIdx));
                                }
                                // The cell counts as last visible when it or its span reaches the
                                // last visible column, when it is a group row, or when it is a
                                // row-text strip ending there. This picks the last-column line
                                // style for its right edge.
                                bool cellIsLastVisible;
                                if (firstMergedColIdx == fLastVisibleColIndex || rowIsGroup) {
                                    cellIsLastVisible = true;
                                } else if (colDisposition == iGColDisposition.RowText &&
                                        fColIdxFromOrd[rowTextEndVisibleColOrder] == fLastVisibleColIndex) {
                                    cellIsLastVisible = true;
                                } else if (cell.SpanCols > 1) {
                                    cellIsLastVisible = fColIdxFromOrd[firstMergedColOrd + cell.SpanCols - 1] >=
                                                       fLastVisibleColIndex;
                                } else {
                                    cellIsLastVisible = false;
                                }
                                bool nextColIsVertLineVisible =
                                    (firstMergedColOrd == lastVisFrozenColOrder ||
                                     (cell.SpanCols > 1 && (firstMergedColOrd + cell.SpanCols - 1) ==
                                      lastVisFrozenColOrder));
                                bool vGridLine;
                                int vGridLineWidth; // != contentWidth
                                // Decides whether this cell's right edge has a vertical line and
                                // how much width that line takes from the cell. The width can be
                                // reserved even when no line is drawn.
                                GetColVGridLineWidthAndVisible(cellIsLastVisible,
                                    nextColIsVertLineVisible,
                                    vLastColGridLineParams.Visible, lastFrozenColGridLineParams.Visible,
                                    vGridLineParams.Visible, out vGridLine, out vGridLineWidth);
                                // Content size is the cell size minus the reserved grid-line
                                // width, so lines are painted outside the content.
                                int contentHeight = cellHeight - horzWidthGridLines; // !=horzWidthGridLines
                                int contentWidth = cellWidth - vGridLineWidth;
                                int actualCellX = cellX;
                                // In right-to-left mode the vertical line is on the cell's left
                                // side, so the content starts after it.
                                if (isR2L) {
                                    actualCellX += vGridLineWidth;
                                }
                                bool controlIsEnabled = gridEnabled &&
                                    GetPropFromStyles_Enabled(cell.Style, rowStyle, colStyle);
                                bool theCellIsReadOnly = fReadOnly ||
                                    GetPropFromStyles_ReadOnly(cell.Style, rowStyle, colStyle);
                                // The cell shows the mouse state only when the mouse record points
                                // at this cell in the cells area. A press with any button other
                                // than the left one is shown as hot, and hot becomes normal when
                                // hot tracking is off or a cell drop-down is open.
                                iGControlState cellState;
                                if (!controlIsEnabled) {
                                    cellState = iGControlState.Disabled;
                                } else if (!fMouseData.IsEmpty &&
                                        fMouseData.Area == iGMouseArea.Cells &&
                                        fMouseData.RowIndex == firstMergedRowIdx &&
                                        fMouseData.ColOrder == firstMergedColOrd) {
                                    cellState = fMouseData.State;
                                    if (fMouseData.State == iGControlState.Pressed &&
                                            fMouseData.MouseButton != MouseButtons.Left) {
                                        cellState = iGControlState.Hot;
                                    }
                                    if ((!fHotTracking || IsCellDropDownActive()) &&
                                            cellState == iGControlState.Hot) {
                                        cellState = iGControlState.Normal;
                                    }
                                } else {
                                    cellState = iGControlState.Normal;
                                }
                                bool actualRowIsCurrentRow = firstMergedRowIdx == fCurCell.RowIndex;
                                bool actualCellIsCurrentCell =
                                    actualRowIsCurrentRow &&
                                    firstMergedColIdx == fCurCell.ColIndex;
                                bool actualCellIsInTextEdit = IsCellInTextEdit(firstMergedRowIdx,
                                    firstMergedColIdx);
                                // In row mode the current-cell look is shown only for group rows
                                // or when row mode has a current cell; a cell in text editing
                                // never gets it.
                                bool actualCellIsCurrentCellNotInEdit = actualCellIsCurrentCell &&
                                    !actualCellIsInTextEdit && (!fRowMode || IsGroupRow(rowData) ||
                                    fRowModeHasCurCell);
                                bool actualCellIsSelected = false;
                                mousePressedHighlight = false;
                                // In cell mode a normal cell is highlighted by the drag when it
                                // lies in the dragged range. A merged root counts when any part of
                                // its span touches the range. A non-root cell stays false, since
                                // it is drawn through its root.
                                if (fRowMode == false) {
                                    actualCellIsSelected = GetCellSelectedInternal(firstMergedRowIdx,
                                        firstMergedColIdx);
                                    if (mousePressedSelection) {
                                        switch (actualCellIs) {
                                        case (iGCellKindAsMerged.MergedNonRoot): {
                                            break;
                                        }
                                        case (iGCellKindAsMerged.Normal): {
                                            mousePressedHighlight = TwoCellRangesIntersect(
                                                mousePressedRow1, mousePressedCol1,
                                                mousePressedRow2, mousePressedCol2,
                                                firstMergedRowIdx, firstMergedColOrd,
                                                firstMergedRowIdx, firstMergedColOrd);
                                            break;
                                        }
                                        case (iGCellKindAsMerged.MergedRoot): {
                                            iGCellData firstMergedCell =
                                                GetCellDataInternal(firstMergedRowIdx,
                                                        firstMergedColIdx);
                                            mousePressedHighlight = TwoCellRangesIntersect(
                                                mousePressedRow1, mousePressedCol1,
                                                mousePressedRow2, mousePressedCol2,
                                                firstMergedRowIdx, firstMergedColOrd,
                                                firstMergedRowIdx + firstMergedCell.SpanRows - 1,
                                                firstMergedColOrd + firstMergedCell.SpanCols - 1);
                                            break;
                                        }
                                        default: {
                                            System.Diagnostics.Debug.Fail("Bad actualCellIs value.");
                                            break;
                                        }
                                        }
                                    }
                                } else {
                                    // In row mode the drag highlight is a row-range test: the
                                    // cell's rows from firstMergedRowIdx through its span must
                                    // overlap rows mousePressedRow1..mousePressedRow2.
                                    if (mousePressedSelection && !rowIsGroup) {
                                        mousePressedHighlight = mousePressedRow1 <= firstMergedRowIdx +
                                            cell.SpanRows - 1 && !(firstMergedRowIdx > mousePressedRow2);
                                    }
                                }
                                bool cellSelectingAllowed;
                                if (fRowMode == false) {
                                    cellSelectingAllowed =
                                        GetPropFromStyles_Selectable(cell.Style, rowStyle, colStyle) &&
                                        colData.IncludeInSelect;
                                } else {
                                    cellSelectingAllowed = false;
                                }
                                // Row highlighting applies to selectable rows within the
                                // selectable column range, and always to row-text strips and group
                                // rows.
                                bool rowSelectingAllowed = (rowData.Selectable &&
                                    (firstMergedColOrd >= selectableColFirst &&
                                     firstMergedColOrd <= selectableColLast)) ||
                                    colDisposition == iGColDisposition.RowText || rowIsGroup;
                                bool cellHighlighted = actualCellIsSelected && cellSelectingAllowed &&
                                    fHighlightSelCells && !actualCellIsInTextEdit;
                                bool verticalCellsSelected = false;
                                // In row mode a vertically merged block is highlighted when any
                                // row it spans is selected, not only the root row.
                                if (fRowMode == true) {
                                    if (fMergedCellCountVert > 0 && fSelectedRows.Count > 0 &&
                                        actualCellIs == iGCellKindAsMerged.MergedRoot) {
                                        for (int rowNr = firstMergedRowIdx; rowNr <
                                                firstMergedRowIdx + cell.SpanRows; rowNr++) {
                                            if (fSelectedRows.Contains(rowNr) == true) {
                                                verticalCellsSelected = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                bool cellRowSelHighlighted =
                                    (rowIsSelected || verticalCellsSelected) &&
                                    rowSelectingAllowed && fHighlightSelCells && !actualCellIsInTextEdit;
                                bool cellMousePressedHighlighted;
                                if (fRowMode == true) {
                                    cellMousePressedHighlighted = rowSelectingAllowed && mousePressedHighlight;
                                } else {
                                    cellMousePressedHighlighted = cellSelectingAllowed && mousePressedHighlight;
                                }
                                // Group-row content is placed from firstColX when the level area
                                // scrolls while group rows and tree lines do not, and it is kept
                                // clear of the vertical scroll bar when the content is not
                                // scrollable. All other cells use the content rectangle computed
                                // above.
                                int adjust_cellX;
                                int adjust_cellWidth;
                                if (rowIsGroup) {
                                    if (isR2L) {
                                        if (levelAreaScrollableNoTreeCol && !fScrollGroupRows && !fTreeLinesVisible) {
                                            adjust_cellWidth = GetGroupRowWidthWhenLevelAreaIsFrozen(firstColX,
                                                cellWidth, isR2L) - vGridLineWidth;
                                            adjust_cellX = firstColX - adjust_cellWidth;
                                        } else {
                                            adjust_cellX = actualCellX;
                                            adjust_cellWidth = contentWidth;
                                        }
                                        if (!groupRowContentScrollable) {
                                            int delta = rowHdrAreaEnd + vScrollBarWidth - adjust_cellX;
                                            if (delta > 0) {
                                                adjust_cellX = rowHdrAreaEnd + vScrollBarWidth;
                                                adjust_cellWidth -= delta;
                                            }
                                        }
                                    } else {
                                        if (levelAreaScrollableNoTreeCol && !fScrollGroupRows && !fTreeLinesVisible) {
                                            adjust_cellX = firstColX;
                                            adjust_cellWidth = GetGroupRowWidthWhenLevelAreaIsFrozen(firstColX,
                                                cellWidth, isR2L) - vGridLineWidth;
                                        } else {
                                            adjust_cellX = actualCellX;
                                            adjust_cellWidth = contentWidth;
                                        }
                                        if (!groupRowContentScrollable) {
                                            int delta = adjust_cellX + adjust_cellWidth -
                                                (rowHdrAreaEnd + cellsAreaWidth - vScrollBarWidth);
                                            if (delta > 0) {
                                                adjust_cellWidth -= delta;
                                            }
                                        }
                                    }
                                } else {
                                    adjust_cellX = actualCellX;
                                    adjust_cellWidth = contentWidth;
                                }
                                int cell_cellX;
                                int cell_cellWidth;
                                // When line width is reserved but no vertical line is drawn, the
                                // cell background covers the reserved strip too, so no gap is
                                // left; the same rule is applied to height below.
                                if (vGridLineWidth > 0 && !vGridLine)
                                {
                                    cell_cellX = cellX;
                                    cell_cellWidth = cellWidth;
                                }
                                else {
                                    cell_cellX = actualCellX;
                                    cell_cellWidth = contentWidth;
                                }
                                int cell_cellY = cellY;
                                int cell_cellHeight;
                                if (horzWidthGridLines > 0 && !horzGridLine) {
                                    cell_cellHeight = cellHeight;
                                } else {
                                    cell_cellHeight = contentHeight;
                                }
                                Color cellBackColor;
                                Color cellForeColor;
                                Font cellFont;
                                // Colours and font come from cell, row and column styles together
                                // with state, alternation and highlight. Group rows never take the
                                // alternate-row colours.
                                GetUniCellFormattingNoSelected(iGGridSection.Cells, firstMergedRowIdx,
                                    firstMergedColIdx, cell.Style, rowStyle, colStyle, cellState,
                                    fillScrolledAlt && !rowIsGroup, !fillScrolledAlt && !rowIsGroup,
                                    cellHighlighted, cellRowSelHighlighted,
                                    out cellBackColor, out cellForeColor, out cellFont);
                                AdjustCellForeColorWithSelColors(ref cellForeColor,
                                    actualCellIsCurrentCellNotInEdit, cellHighlighted, cellRowSelHighlighted,
                                    controlIsEnabled, drawAsFocused);
                                iGTreeBranchState cellTreeBranchState;
                                // Tree branch state is indexed by the row's level. A group row
                                // gets no branches when an explicit tree column is set.
                                if (!rowIsGroup || !IsTreeColSpecified()) {
                                    cellTreeBranchState = (treeBranchState == null) ?
                                        iGTreeBranchState.None : treeBranchState[previousLevelIndex];
                                } else {
                                    cellTreeBranchState = iGTreeBranchState.None;
                                }
                                int finalCellX = adjust_cellX;
                                int finalCellY = cellY;
                                int finalCellW = adjust_cellWidth;
                                int finalCellH = contentHeight;
                                // Cells that fit their contents in the viewport have their content
                                // rectangle clipped to clipRectSwitch. Example: content at X 20
                                // with width 100 and a viewport from 40 becomes X 40 with width
                                // 80.
                                iGCellFitContentsInViewport cellFitContents =
                                    GetPropFromStyles_FitContentsInViewport(cell.Style,
                                        rowStyle, colStyle);
                                if ((cellFitContents & iGCellFitContentsInViewport.Horizontally) != 0) {
                                    if (finalCellX < clipRectSwitchX) {
                                        finalCellW -= clipRectSwitchX - finalCellX;
                                        finalCellX = clipRectSwitchX;
                                    }
                                    if (finalCellX + finalCellW > clipRectSwitchRight) {
                                        finalCellW = clipRectSwitchRight - finalCellX;
                                    }
                                }
                                if ((cellFitContents & iGCellFitContentsInViewport.Vertically) != 0) {
                                    if (finalCellY < clipRectSwitchTop) {
                                        finalCellH -= clipRectSwitchTop - finalCellY;
                                        finalCellY = clipRectSwitchTop;
                                    }
                                    if (finalCellY + finalCellH > clipRectSwitchBottom) {
                                        finalCellH = clipRectSwitchBottom - finalCellY;
                                    }
                                }
                                bool singleClickEdit = GetPropFromStyles_SingleClickEdit(cell.Style,
                                    rowStyle, colStyle);
                                DrawUniCellContents(iGGridSection.Cells, g, cp, firstMergedRowIdx,
                                    firstMergedColIdx, finalCellX, finalCellY, finalCellW, finalCellH, true,
                                    cell_cellX, cell_cellY, cell_cellWidth, cell_cellHeight, cell.Value,
                                    cell.AuxValue, cell.ImageIndex, cell.Style, rowStyle, colStyle,
                                    actualCellIsCurrentCell, actualRowIsCurrentRow, actualCellIsCurrentCellNotInEdit,
                                    cellHighlighted, cellRowSelHighlighted, cellState, theCellIsReadOnly,
                                    singleClickEdit, drawAsFocused,
                                    rowData.Type, treeButtonState, rowData.Expanded,
                                    btnSize, btnAreaWidth, cellTreeBranchState, null, true,
                                    true, false, cellBackColor, cellForeColor,
                                    cellFont, null, iGSortOrder.None, -1,
                                    false, false, false);
                                // extended level background
                                if (rowIsAutoGroup && levelIndex > previousLevelIndex &&
                                        (GetPropFromStyles_CustomDrawFlags(cell.Style, rowStyle, colStyle) &
                                        (iGCustomDrawFlags.Background)) == 0) {
                                    int extendedArea = fLevelIndent - horzWidthGridLines;
                                    if (extendedArea > cellWidth - vGridLineWidth) {
                                        extendedArea = cellWidth - vGridLineWidth;
                                    }
                                    if (extendedArea > 0) {
                                        if (isR2L) {
                                            if (levelAreaBrushes.Length > previousLevelIndex &&
                                                levelAreaBrushes[previousLevelIndex] != null) {
                                                g.FillRectangle(levelAreaBrushes[previousLevelIndex],
                                                    cellX + cellWidth - extendedArea, cellY + cell_cellHeight,
                                                    extendedArea, cellHeight - cell_cellHeight);
                                            }
                                        } else if (levelAreaBrushes.Length > previousLevelIndex &&
                                                levelAreaBrushes[previousLevelIndex] != null) {
                                            g.FillRectangle(levelAreaBrushes[previousLevelIndex],
                                                cellX, cellY + cell_cellHeight, extendedArea,
                                                cellHeight - cell_cellHeight);
                                        }
                                    }
                                }
                                // The translucent drag overlay goes over the drawn contents; brush
                                // is not null here because mousePressedHighlight is only set while
                                // a drag is in progress.
                                if (contentHeight > 0 && contentWidth > 0 &&
                                        cellMousePressedHighlighted) {
                                    // draw semitransparent brush over cell
                                    g.FillRectangle(brush, cell_cellX, cell_cellY, cell_cellWidth,
                                        cell_cellHeight);
                                }
                                // rightGridLineB_p ranks the right-edge line: 3 for the last
                                // column, 2 for the frozen separator, 1 for an ordinary line, 0
                                // for none.
                                int rightGridLineB_p = 0;
                                if (vGridLine) {
                                    GridLineParams rightGridLineB = null;
                                    if (cellIsLastVisible) {
                                        rightGridLineB_p = 3; // rightLineIsLastCol
                                        if (vLastColGridLineParams.Visible) {
                                            rightGridLineB = vLastColGridLineParams;
                                        }
                                    } else if (nextColIsVertLineVisible) {
                                        rightGridLineB_p = 2; // rightLineIsFrozenCol
                                        if (lastFrozenColGridLineParams.Visible) {
                                            rightGridLineB = lastFrozenColGridLineParams;
                                        }
                                    } else if (vGridLineParams.Visible) {
                                        rightGridLineB_p = 1; // rightLineIsStdVert
                                        rightGridLineB = vGridLineParams;
                                    }
                                    if (rightGridLineB != null) {
                                        // The vertical line is drawn at the cell's outer edge, on
                                        // the left in right-to-left mode; PenOffset and PenExtra
                                        // adjust for pen width so lines of different thickness
                                        // meet.
                                        int grLin_x = isR2L ? actualCellX : cellX + cellWidth; // x1 and x2 are the same
                                        grLin_x -= rightGridLineB.PenOffset;
                                        int grLin_y2 = cellY + cellHeight;
                                        g.DrawLine(rightGridLineB.Pen, grLin_x, cellY, grLin_x,
                                            grLin_y2 + rightGridLineB.PenExtra);
                                    }
                                }
                                // Per-cell horizontal lines are drawn only for rows whose bottom
                                // line is not drawn row-wide, and always under cells above a
                                // row-text strip.
                                if (horzGridLine) {
                                    if ((afterSubTotalsOrGroups == false ||
                                         colDisposition == iGColDisposition.AboveRowText)) {
                                        if (horzGridLineParams != null) {
                                            bool drawLastVisibleRowHorzGridLine;
                                            // At the bottom corner the line with the higher rank
                                            // wins. If the vertical line ranks higher, the
                                            // horizontal line stops at the content edge. If the
                                            // horizontal ranks higher, it runs over the full cell.
                                            // On a tie, fGridLinesZOrder decides.
                                            if (horzGridLineMode < rightGridLineB_p) {
                                                drawLastVisibleRowHorzGridLine = true;
                                            } else if (horzGridLineMode == rightGridLineB_p) {
                                                drawLastVisibleRowHorzGridLine =
                                                   fGridLinesZOrder == iGGridLinesZOrder.VerticalOverHorizontal;
                                            } else {
                                                drawLastVisibleRowHorzGridLine = false;
                                            }
                                            int pointX1;
                                            int pointX2;
                                            if (!isR2L) {
                                                pointX1 = cellX;
                                                pointX2 = pointX1 + (drawLastVisibleRowHorzGridLine ?
                                                                     contentWidth : cellWidth);
                                            } else {
                                                pointX1 = drawLastVisibleRowHorzGridLine ?
                                                                     actualCellX : cellX;
                                                pointX2 = cellX + cellWidth;
                                            }
                                            pointX2 += horzGridLineParams.PenExtra;
                                            // With no level columns, the tree column's line is
                                            // lengthened over the row's indent so it reaches back
                                            // to the column's start.
                                            if (colHoldsTree && levelColCount == 0) {
                                                if (isR2L) {
                                                    pointX2 += previousLevelArea;
                                                } else {
                                                    pointX1 -= previousLevelArea;
                                                }
                                            }
                                            int grLin_y = cellY + cellHeight - horzGridLineParams.PenOffset;
                                            g.DrawLine(horzGridLineParams.Pen, pointX1, grLin_y,
                                                pointX2, grLin_y);
                                        }
                                    }
                                }
                            }
                            // Only cells that take horizontal space move colX. A merged root also
                            // makes the loop skip the columns it spans.
                            if (colDisposition == iGColDisposition.Normal ||
                                    colDisposition == iGColDisposition.AboveRowText) {
                                if (colsToSkip > 0) {
                                    colOrder += colsToSkip;
                                }
                                // Columns past the visible edge are not walked, except when the
                                // row has a row-text strip, which needs the widths of all its
                                // columns.
                                if (isR2L) {
                                    if (colX <= rowHdrAreaEnd && !rowTextIsDisplayed) {
                                        break;
                                    }
                                } else {
                                    colX += cellWidth;
                                    if (colX > cellsAreaRight && !rowTextIsDisplayed) {
                                        break;
                                    }
                                }
                            }
                            if (rowIsGroup) {
                                break;
                            }
                        }

                        // extended level area
                        int bottomLineIndent = 0; // no indent
                        // bottomLineIndent is how far the row-wide bottom line is pulled in past the indent
                        // columns that keep their level colour. The line then does not cut through
                        // level areas that continue downward. It never exceeds the next row's
                        // indent.
                        if (rowIdx >= fFrozenRowCount) { // scrolled rows
                            int extendedLevelCount;
                            if (rowIsAutoGroup == true) {
                                extendedLevelCount = previousLevelIndex + 1;
                            } else if (previousLevelIndex <= lastLevelColOrderWithDifferentBrush) {
                                extendedLevelCount = previousLevelIndex;
                            } else {
                                extendedLevelCount = lastLevelColOrderWithDifferentBrush + 1;
                            }
                            bottomLineIndent = extendedLevelCount * fLevelIndent;
                            if (rowIsAutoGroup == true) {
                                bottomLineIndent -= fGroupRowsGridLinesStyle.Width;
                            }
                            bottomLineIndent += widthOfPreviousColsOverForced0TreeButtonWidth;
                            if (levelIndex * fLevelIndent <= bottomLineIndent) {
                                bottomLineIndent = levelIndex * fLevelIndent;
                            }
                        }
                        // After the column loop colX is the far edge of the last cell walked, so
                        // it is where row-wide lines end.
                        int rowHorzLinesBottomRight = colX;
                        int rowHorzLinesBottomLeft;
                        if (isR2L) {
                            rowHorzLinesBottomLeft = rowHdrAreaEnd;
                        } else {
                            rowHorzLinesBottomLeft = cellsAreaRight + 1;
                        }
                        bool existGroupRowsSeparator = hGridLineParams.Visible ||
                            lastFrozenRowGridLineParams.Visible || hLastRowGridLineParams.Visible ||
                            hSubRowGridLineParams.Visible;
                        // Row-wide bottom line over the scrolled columns, from the end of the
                        // frozen columns (shifted by the scroll offset) to the last cell. With no
                        // frozen columns it begins after bottomLineIndent, and it stops short of
                        // the last-column line when that line is shown.
                        if ((rowIsGroup == false || levelAreaScrollableNoTreeCol == true) &&
                            existGroupRowsSeparator == true && afterSubTotalsOrGroups && rowGridLineHorz) {
                            int pointX1;
                            int pointX2;
                            if (isR2L) {
                                pointX2 = cellsAreaRight + 1 - fFrozenColsWidth + fHScrollBar.Value;
                                if (fFrozenColsWidth == 0) {
                                    pointX2 -= bottomLineIndent;
                                }
                                pointX1 = rowHorzLinesBottomRight;
                                if (isPossibleNextDataRow && vLastColGridLineParams.Visible) {
                                    pointX1 += fVLastColGridLineStyle.Width;
                                }
                            } else {
                                pointX1 = rowHdrAreaEnd + fFrozenColsWidth - fHScrollBar.Value;
                                if (fFrozenColsWidth == 0) {
                                    pointX1 += bottomLineIndent;
                                }
                                pointX2 = rowHorzLinesBottomRight;
                                if (isPossibleNextDataRow && vLastColGridLineParams.Visible) {
                                    pointX2 -= fVLastColGridLineStyle.Width;
                                }
                            }
                            if (pointX1 < pointX2) {
                                g.DrawLine(rowGridLineParams.Pen, pointX1, rowBottom -
                                    rowGridLineParams.PenOffset, pointX2 + rowGridLineParams.PenExtra,
                                    rowBottom - rowGridLineParams.PenOffset);
                            }
                        }
                        // The focus rectangle for the current row is drawn only when at least one
                        // selectable column set focusRectX and the grid is drawn as focused.
                        bool drawFocusRect = fRowMode && focusRectX > int.MinValue &&
                            fFocusRect && fCurCell.RowIndex == rowIdx && drawAsFocused;
                        int focusRectY = 0;
                        int focusRectH = 0;
                        if (drawFocusRect) {
                            focusRectY = rowY;
                            focusRectH = rowData.Height;
                            if (rowGridLineHorz) {
                                focusRectH -= rowGridLineParams.Width;
                            }
                            // Columns that started in the frozen part are counted at full width,
                            // but the scrolled part has moved by the scroll offset, so the width
                            // is reduced by it.
                            if (fAreCellsScrollableHorz && focusRectStartsScrolled == false) {
                                focusRectWidth -= fHScrollBar.Value;
                            }
                            // The last selectable visible column decides whether its right grid
                            // line takes width from the rectangle, so the rectangle does not cover
                            // that line.
                            int tmp_lastVisibleColOrder = Math.Min(selectableColLast,
                                GetLastVisibleColOrder());
                            bool mergedCellIsLastVisible = fColIdxFromOrd[tmp_lastVisibleColOrder] ==
                                fLastVisibleColIndex || rowIsGroup;
                            bool mergedCellNextColIsVertLineVisible = tmp_lastVisibleColOrder == lastVisFrozenColOrder;
                            bool mergedCellVGridLine;
                            int mergedCellDeltaVGridLineWidth;
                            GetColVGridLineWidthAndVisible(mergedCellIsLastVisible,
                                 mergedCellNextColIsVertLineVisible, vLastColGridLineParams.Visible, lastFrozenColGridLineParams.Visible,
                                 vGridLineParams.Visible, out mergedCellVGridLine, out mergedCellDeltaVGridLineWidth);
                            if (mergedCellVGridLine) {
                                focusRectWidth -= mergedCellDeltaVGridLineWidth;
                            }
                            if (isR2L) {
                                focusRectX -= focusRectWidth;
                            }
                            if (focusRectWidth <= 0 || focusRectH <= 0) {
                                drawFocusRect = false;
                            }
                        }
                        // A rectangle that starts in scrolled columns is drawn before the
                        // scrolled-column clip is removed, so it is clipped to them. One that
                        // starts in frozen columns is drawn after, so it can cross the boundary.
                        if (drawFocusRect && focusRectStartsScrolled) {
                            DrawFocusRect(g, focusRectX,
                                focusRectY, focusRectWidth, focusRectH);
                        }
                        // The clip is set back to the scrolled-rows region if one was saved, or
                        // else to the full block, so the next row begins with the scrolled-column
                        // clip removed.
                        if (nonFrozenColsClipSet) {
                            if (gdiPlusPartGridAreaClipRegion != null) {
                                RestoreGdiPlusAndGdiClipRegions(g, gdiPlusPartGridAreaClipRegion,
                                    gdiPartGridAreaClipRegion, partGridAreaClipGDIOK);
                            } else {
                                RestoreGdiPlusAndGdiClipRegions(g, gdiPlusFullGridAreaClipRegion,
                                    gdiFullGridAreaClipRegion, fullGridAreaClipGDIOK);
                            }
                            nonFrozenColsClipSet = false;
                        }
                        if (drawFocusRect && !focusRectStartsScrolled) {
                            DrawFocusRect(g, focusRectX,
                                focusRectY, focusRectWidth, focusRectH);
                        }
                        // Row-wide bottom line under the frozen columns, indented by
                        // bottomLineIndent. For group rows it runs from the indent to the last
                        // cell; the last-column line's width is kept clear when that line is
                        // shown.
                        bool existRowHorzLinesBottom = (
                            rowIsGroup == false || levelAreaScrollableNoTreeCol == false) &&
                            existGroupRowsSeparator == true;
                        // row line under the frozen columns
                        if (existRowHorzLinesBottom == true && afterSubTotalsOrGroups && rowGridLineHorz) {
                            int pointX1;
                            int pointX2;
                            int groupX1;
                            int groupX2;
                            if (isR2L) {
                                pointX2 = cellsAreaRight + 1;
                                pointX2 -= bottomLineIndent;
                                pointX1 = cellsAreaRight + 1 - fFrozenColsWidth;
                                if (vLastColGridLineParams.Visible && lastVisFrozenColOrder >= 0 &&
                                    fColIdxFromOrd[lastVisFrozenColOrder] == fLastVisibleColIndex) {
                                    pointX1 += fVLastColGridLineStyle.Width;
                                }
                                groupX1 = rowHorzLinesBottomRight;
                                groupX2 = pointX2;
                                if (vLastColGridLineParams.Visible) {
                                    groupX1 += fVLastColGridLineStyle.Width;
                                }
                            } else {
                                pointX1 = rowHdrAreaEnd;
                                pointX1 += bottomLineIndent;
                                pointX2 = rowHdrAreaEnd + fFrozenColsWidth;
                                if (vLastColGridLineParams.Visible && lastVisFrozenColOrder >= 0 &&
                                    fColIdxFromOrd[lastVisFrozenColOrder] == fLastVisibleColIndex) {
                                    pointX2 -= fVLastColGridLineStyle.Width;
                                }
                                groupX2 = rowHorzLinesBottomRight;
                                groupX1 = pointX1;
                                if (vLastColGridLineParams.Visible) {
                                    groupX2 -= fVLastColGridLineStyle.Width;
                                }
                            }
                            int pointX1b;
                            int pointX2b;
                            if (rowIsGroup) {
                                pointX1b = groupX1;
                                pointX2b = groupX2;
                            } else {
                                pointX1b = pointX1;
                                pointX2b = pointX2;
                            }
                            if (pointX1b < pointX2b) {
                                g.DrawLine(rowGridLineParams.Pen, pointX1b, rowBottom -
                                    rowGridLineParams.PenOffset, pointX2b + rowGridLineParams.PenExtra,
                                    rowBottom - rowGridLineParams.PenOffset);
                            }
                        }
                        // The horizontal extended line continues this row's bottom line from the
                        // last cell to the far edge of the cells area; it is skipped when the row
                        // bottom is below the visible area.
                        if (existRowHorzLinesBottom == true) {
                            if (extendGridLineHorz == true && hExtendedGridLineParams.Visible &&
                                rowGridLineHorz && rowBottom <= cellsAreaEnd) {
                                int pointX1;
                                int pointX2;
                                if (isR2L) {
                                    pointX1 = rowHorzLinesBottomLeft;
                                    pointX2 = rowHorzLinesBottomRight;
                                } else {
                                    pointX1 = rowHorzLinesBottomRight;
                                    pointX2 = rowHorzLinesBottomLeft;
                                }
                                if (pointX1 < pointX2) {
                                    g.DrawLine(hExtendedGridLineParams.Pen, pointX1, rowBottom -
                                        hExtendedGridLineParams.PenOffset, pointX2 + hExtendedGridLineParams.PenExtra,
                                        rowBottom - hExtendedGridLineParams.PenOffset);
                                }
                            }
                        }
                        // The row header shows hot while the mouse is over it in a resize, or with
                        // the mouse state when it is pressed or hovered. A pressed header is shown
                        // as HotPressed. Hot falls back to normal when hot tracking is off for the
                        // grid or for the header.
                        if (fRowHeader.Visible) {
                            iGControlState rowHdrState = iGControlState.Normal;
                            if (!fMouseData.IsEmpty) {
                                if (fMouseData.Area == iGMouseArea.RowResize &&
                                    fMouseData.RowIndex == rowIdx) {
                                    if (((iGResizeRowData)fMouseData.Tag).IsOverRowHdr && !IsAnyDropDownActive()) {
                                        rowHdrState = iGControlState.Hot;
                                    } else {
                                        rowHdrState = iGControlState.Normal;
                                    }
                                } else if (fMouseData.Area == iGMouseArea.RowHdr &&
                                    fMouseData.RowIndex == rowIdx) {
                                    if (fMouseData.State == iGControlState.Pressed) {
                                        rowHdrState = iGControlState.HotPressed;
                                    } else {
                                        rowHdrState = fMouseData.State;
                                    }
                                }
                            }
                            if (rowHdrState == iGControlState.Hot) {
                                if (!fHotTracking || !fRowHeader.HotTracking) {
                                    rowHdrState = iGControlState.Normal;
                                }
                            }
                            fRowHeader.DrawRowHdrWithGridLines(g, rowHdrAreaStart, rowY,
                                rowData.Height, rowIdx, rowHdrState, rowIsSelected,
                                rowIdx == lastVisFrozenRowIndex, isR2L);
                        }
                    }
                    // Parity and rowY advance for every visible row visited, painted or not, so
                    // the colours stay the same when only part of the grid is repainted.
                    fillScrolledRowAlt = !fillScrolledRowAlt;
                    rowY = rowBottom;
                    if (rowY > cellsAreaEnd) {
                        break;
                    }
                }
            }

            // Clipping is restored to the full grid block before the extended area is drawn, so
            // the extended lines are not clipped to the scrolled rows.
            RestoreGdiPlusAndGdiClipRegions(g, gdiPlusFullGridAreaClipRegion,
                gdiFullGridAreaClipRegion, fullGridAreaClipGDIOK);

            // (end of painting rows)
            // make extended border (vertical and horizontal lines)
            if (vExtendedGridLineParams.Visible && extendGridLineVert && rowY < cellsAreaEnd) {
                int colAreaDisplayingStart;
                int colNumb;
                if (isR2L) {
                    colAreaDisplayingStart = cellsAreaRight + 1 - levelArea;
                    colNumb = cellsAreaRight + 1;
                } else {
                    colAreaDisplayingStart = rowHdrAreaEnd + levelArea;
                    colNumb = rowHdrAreaEnd;
                }
                // cellsAreaEnd is made exclusive here, and the extended lines and empty headers
                // below end at it.
                cellsAreaEnd++;
                int col1;
                // Walks the columns again to find each visible column's right edge for the
                // vertical extended lines. At the first non-frozen column, horizontal lines are
                // drawn across the frozen part first, and the position then jumps by the scroll
                // offset.
                for (int colX1 = 0; colX1 < fColCount; colX1++) {
                    if (colX1 == fFrozenColCount) {
                        if (isR2L) {
                            col1 = colNumb;
                            colNumb = colAreaDisplayingStart;
                        } else {
                            col1 = colAreaDisplayingStart;
                        }
                        if (hExtendedGridLineParams.Visible && col1 > colNumb) {
                            int height2 = rowY + fDefaultRow.Height;
                            for (;height2 - fHExtendedGridLineStyle.Width <= cellsAreaEnd; height2 += fDefaultRow.Height) {
                                g.DrawLine(hExtendedGridLineParams.Pen, colNumb, height2 -
                                    hExtendedGridLineParams.PenOffset, col1 + hExtendedGridLineParams.PenExtra,
                                    height2 - hExtendedGridLineParams.PenOffset);
                            }
                        }
                        colAreaDisplayingStart = GetScrolledX(colAreaDisplayingStart, isR2L);
                        colNumb = colAreaDisplayingStart;
                    }
                    int col = fColIdxFromOrd[colX1];
                    iGColData colData = fColDatas[col];
                    if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, col)) {
                        if (isR2L) {
                            colAreaDisplayingStart -= colData.Width;

                        } else {
                            colAreaDisplayingStart += colData.Width;
                        }
                        // A line is drawn only where the matching ordinary grid line would be: the
                        // last-column style for the last column, the frozen-separator style for
                        // the last frozen column, otherwise the ordinary vertical style.
                        if (fColIdxFromOrd[colX1] == fLastVisibleColIndex) {
                            if (!vLastColGridLineParams.Visible) {
                                continue;
                            }
                        } else if ((colX1 != lastVisFrozenColOrder ||
                                    !lastFrozenColGridLineParams.Visible) &&
                                   !vGridLineParams.Visible) {
                            continue;
                        }
                        int _x = colAreaDisplayingStart;
                        if (isR2L) {
                            _x += fVExtendedGridLineStyle.Width;
                        }
                        g.DrawLine(vExtendedGridLineParams.Pen, _x - vExtendedGridLineParams.PenOffset,
                            rowY, _x - vExtendedGridLineParams.PenOffset, cellsAreaEnd);
                    }
                }
                // Horizontal extended lines across the scrolled part. With horizontal extension
                // on, they reach the far edge of the cells area rather than stopping at the last
                // column.
                if (hExtendedGridLineParams.Visible) {
                    if (extendGridLineHorz) {
                        if (isR2L) {
                            if (rowHdrAreaEnd < colAreaDisplayingStart) {
                                colAreaDisplayingStart = rowHdrAreaEnd;
                            }
                        } else {
                            colAreaDisplayingStart = cellsAreaRight + 1;
                        }
                    }
                    if (isR2L) {
                        col1 = colNumb;
                        colNumb = colAreaDisplayingStart;
                    } else {
                        col1 = colAreaDisplayingStart;
                    }
                    if (col1 > colNumb) {
                        int height2 = rowY + fDefaultRow.Height;
                        while (height2 - fHExtendedGridLineStyle.Width <= cellsAreaEnd) {
                            g.DrawLine(hExtendedGridLineParams.Pen, colNumb, height2 -
                                hExtendedGridLineParams.PenOffset, col1 + hExtendedGridLineParams.PenExtra,
                                height2 - hExtendedGridLineParams.PenOffset);
                            height2 += fDefaultRow.Height;
                        }
                    }
                }
                // empty row headers in the extended area
                for (int emptyRowY = rowY; emptyRowY <= cellsAreaEnd; emptyRowY += fDefaultRow.Height) {
                    fRowHeader.DrawRowHdrWithGridLines(g, rowHdrAreaStart, emptyRowY, fDefaultRow.Height, -1,
                        iGControlState.Normal, false, false, isR2L);
                }
            }

            // Both saved GDI+ regions and both native regions are released here, after every
            // restore that uses them has run.
            if (gdiPlusFullGridAreaClipRegion != null) {
                gdiPlusFullGridAreaClipRegion.Dispose();
            }
            if (gdiPlusPartGridAreaClipRegion != null) {
                gdiPlusPartGridAreaClipRegion.Dispose();
            }
            iGNativeMethods.DeleteObject(gdiFullGridAreaClipRegion);
            iGNativeMethods.DeleteObject(gdiPartGridAreaClipRegion);
            // Each pen from the grid-line parameters is released, as is the drag overlay brush.
            if (vGridLineParams.Pen != null) {
                vGridLineParams.Pen.Dispose();
            }
            if (hGridLineParams.Pen != null) {
                hGridLineParams.Pen.Dispose();
            }
            if (hSubRowGridLineParams.Pen != null) {
                hSubRowGridLineParams.Pen.Dispose();
            }
            if (vLastColGridLineParams.Pen != null) {
                vLastColGridLineParams.Pen.Dispose();
            }
            if (hLastRowGridLineParams.Pen != null) {
                hLastRowGridLineParams.Pen.Dispose();
            }
            if (hExtendedGridLineParams.Pen != null) {
                hExtendedGridLineParams.Pen.Dispose();
            }
            if (vExtendedGridLineParams.Pen != null) {
                vExtendedGridLineParams.Pen.Dispose();
            }
            if (lastFrozenColGridLineParams.Pen != null) {
                lastFrozenColGridLineParams.Pen.Dispose();
            }
            if (lastFrozenRowGridLineParams.Pen != null) {
                lastFrozenRowGridLineParams.Pen.Dispose();
            }
            if (brush != null) {
                brush.Dispose();
            }
            // Any level brushes still held in a slot are disposed; slots cleared during the row
            // pass hold null and are skipped.
            for (int i = levelAreaBrushes.Length - 1; i >= 0; i--) {
                if (levelAreaBrushes[i] != null) {
                    levelAreaBrushes[i].Dispose();
                }
            }
            // Emptying the list of drawn merged roots finishes this paint pass.
            if (existMergedCells) {
                mergedCellList.Clear();
            }
        }

        #endregion Drawing Grid

    }
}
