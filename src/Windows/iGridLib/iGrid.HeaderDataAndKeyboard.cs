/*
 * Manages the grid's column-header rows and header cells, keeps the header span maps consistent
 * when columns are inserted or removed, and decides whether a block of columns may be moved. It
 * also routes keyboard input. Header cells live in one flat row-major array, fColHdrs, with a
 * parallel array, fHeaderSpanMap, that records which cells are merged. Column moves are checked in
 * two steps: CanMoveCols works out the allowed destination range and which header rows are free,
 * then CanPlaceColsTo checks a chosen destination, using CanSeparateCols at each edge. Key presses
 * go first to the base handlers, then to the lazily created search-as-type object, and only then
 * to editing or navigation.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : Control, ISupportInitialize
    {
        /// <summary>
        /// Does nothing when the visibility is unchanged. Otherwise it redoes column auto-sizing if
        /// that is enabled, because the set of visible header rows has changed, and then repaints
        /// and adjusts the scroll bars.
        /// </summary>
        internal void SetHeaderRowVisible(int rowIndex, bool value)
        {
            CheckHeaderRowIndex(rowIndex);
            if (fHeaderRows[rowIndex].Visible != value)
            {
                fHeaderRows[rowIndex].Visible = value;
                if (fAutoResizeCols)
                {
                    DoAutoResizeCols(0, 0, false, false, false);
                }
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <summary>
        /// Checks the index and the new height before storing the row. The flag passed on is true
        /// only when the height or visibility differs from the replaced row, so a change that
        /// touches neither asks for no layout change.
        /// </summary>
        internal void SetHeaderRow(int rowIndex, iGHdrRowData value)
        {
            CheckHeaderRowIndex(rowIndex);
            CheckRowHeight(value.Height);
            iGHdrRowData oldRow = fHeaderRows[rowIndex];
            fHeaderRows[rowIndex] = value;
            InvalidateGridAndAdjustScrollBarsIfRedraw(oldRow.Height != value.Height || oldRow.Visible != value.Visible);
        }

        /// <summary>
        /// Stores the row with no index or height check and no repaint, so the caller must pass a
        /// valid index and refresh the grid itself.
        /// </summary>
        internal void SetHeaderRowDirect(int rowIndex, iGHdrRowData value)
        {
            fHeaderRows[rowIndex] = value;
        }

        internal iGHdrRowData GetHeaderRow(int rowIndex)
        {
            CheckHeaderRowIndex(rowIndex);
            return fHeaderRows[rowIndex];
        }

        /// <summary>
        /// Header cells are stored row by row, so with fColCount 5 the cell at row 1, column 2 sits
        /// at flat index 7. A new value can change the header's size in the group box, so those
        /// sizes are refreshed before the repaint.
        /// </summary>
        internal void SetColHdrValueAndInvalidateGrid(int rowIndex, int colIndex, object value)
        {
            CheckColHdrIndices(rowIndex, colIndex);
            fColHdrs[rowIndex * fColCount + colIndex].Value = value;
            UpdateGroupBoxColHdrSizes();
            if (fRedraw)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Unlike the value setter, this one does not refresh group-box header sizes.
        /// </summary>
        internal void SetColHdrAuxValueAndInvalidateGrid(int rowIndex, int colIndex, object value)
        {
            CheckColHdrIndices(rowIndex, colIndex);
            fColHdrs[rowIndex * fColCount + colIndex].AuxValue = value;
            if (fRedraw)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Stores the style only; nothing here repaints the grid.
        /// </summary>
        internal void SetColHdrStyle(int rowIndex, int colIndex, iGColHdrStyle value)
        {
            CheckColHdrIndices(rowIndex, colIndex);
            fColHdrs[rowIndex * fColCount + colIndex].Style = value;
        }

        internal void SetColHdrImageIndexAndInvalidateGrid(int rowIndex, int colIndex, int imageIndex)
        {
            CheckColHdrIndices(rowIndex, colIndex);
            fColHdrs[rowIndex * fColCount + colIndex].ImageIndex = imageIndex;
            UpdateGroupBoxColHdrSizes();
            if (fRedraw)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Replaces the whole cell record and then applies its SpanCols and SpanRows through the
        /// span setters, so the merge layout matches the new data.
        /// </summary>
        internal void SetColHdrDataAndInvalidateGrid(int rowIndex, int colIndex, iGColHdrData colHdrData)
        {
            CheckColHdrIndices(rowIndex, colIndex);
            fColHdrs[rowIndex * fColCount + colIndex] = colHdrData;
            Span__PropertySpanColsSet(iGGridSection.Header, rowIndex, colIndex, colHdrData.SpanCols);
            Span__PropertySpanRowsSet(iGGridSection.Header, rowIndex, colIndex, colHdrData.SpanRows);
            UpdateGroupBoxColHdrSizes();
            if (fRedraw)
            {
                Invalidate();
            }
        }

        internal iGColHdrData GetColHdrData(int rowIndex, int colIndex)
        {
            CheckColHdrIndices(rowIndex, colIndex);
            return GetColHdrDataInternal(rowIndex, colIndex);
        }

        /// <summary>
        /// Performs no index check; callers must already hold valid indices.
        /// </summary>
        internal iGColHdrData GetColHdrDataInternal(int rowIndex, int colIndex)
        {
            return fColHdrs[rowIndex * fColCount + colIndex];
        }

        /// <summary>
        /// Called after fColCount already includes the inserted columns, so the old width is
        /// fColCount minus count. Both arrays are rebuilt for the new width. Inserted cells start
        /// unmerged and take their data from cells, indexed from colBefore, or an empty header with
        /// no value and image index -1. Every surviving cell keeps its data, and its span index is
        /// moved to the new layout.
        /// </summary>
        private void HeaderOnColAdded(iGColHdrData[] cells, int colBefore, int count)
        {
            var emptyHdr = new iGColHdrData(null, -1);
            int cellCount = fColCount * fHeaderRowCount;
            var newSpanMap = new int[cellCount];
            var newColHdrs = new iGColHdrData[cellCount];
            int oldColCount = fColCount - count;
            int newIndex = 0;
            int oldIndex = 0;
            int colsAfter = oldColCount - colBefore;
            for (int i = 0; i < fHeaderRowCount; i++)
            {
                for (int j = 0; j < fColCount; j++)
                {
                    // A cell's span map entry is the flat index of a cell in its span; cells with
                    // equal entries are merged. A new cell that holds its own index is unmerged.
                    if (fHeaderSpanMap == null || (j >= colBefore && j < colBefore + count))
                    {
                        newSpanMap[newIndex] = newIndex;
                        if (cells != null)
                        {
                            newColHdrs[newIndex] = cells[j - colBefore];
                        }
                        else
                        {
                            newColHdrs[newIndex] = emptyHdr;
                        }
                    }
                    else
                    {
                        int spanIndex = fHeaderSpanMap[oldIndex];
                        // The old span index r*old+c must become r*new+c, plus count if c is at or
                        // after colBefore. The division gives r+1 in that case and r otherwise.
                        // Example: 4 old columns, count 2, colBefore 1 (colsAfter 3). Old index 6
                        // (row 1, column 2) gives (6+3)/4*2 = 4, so 10, which is row 1, column 4
                        // of the 6-column layout.
                        spanIndex += (spanIndex + colsAfter) / oldColCount * count;
                        newSpanMap[newIndex] = spanIndex;
                        newColHdrs[newIndex] = fColHdrs[oldIndex];
                        oldIndex++;
                    }
                    newIndex++;
                }
            }
            fHeaderSpanMap = newSpanMap;
            fColHdrs = newColHdrs;
        }

        /// <summary>
        /// Called after fColCount has already dropped by count, so the old width is fColCount plus
        /// count. The array size is the new width times the header row count. When no columns
        /// remain, both arrays end up empty.
        /// </summary>
        private void HeaderOnColRemoved(int colIndex, int count)
        {
            int cellCount = fColCount * fHeaderRowCount;
            var newSpanMap = new int[cellCount];
            var newColHdrs = new iGColHdrData[cellCount];
            int removedEnd = colIndex + count;
            int oldColCount = fColCount + count;
            int newIndex = 0;
            int oldIndex = 0;
            if (fColCount > 0)
            {
                for (int i = 0; i < fHeaderRowCount; i++)
                {
                    // The loop runs once more than the new width. At j == colIndex the removed old
                    // cells are skipped before anything else, so removing the last columns still
                    // moves oldIndex to the start of the next old row on that extra pass.
                    for (int j = 0; j <= fColCount; j++)
                    {
                        if (j == colIndex)
                        {
                            oldIndex += count;
                        }
                        if (j >= fColCount)
                        {
                            break;
                        }
                        int spanIndex = fHeaderSpanMap[oldIndex];
                        int spanCol = spanIndex % oldColCount;
                        // The span starts in a removed column, so it is re-anchored to column
                        // colIndex of the same row, the first surviving column after the gap. The
                        // cell that lands at colIndex takes the data of the removed span-start
                        // cell, read before the index is adjusted.
                        if (spanCol >= colIndex && spanCol < removedEnd)
                        {
                            if (j == colIndex)
                            {
                                newColHdrs[newIndex] = fColHdrs[spanIndex];
                            }
                            spanIndex -= spanCol - colIndex;
                        }
                        else
                        {
                            newColHdrs[newIndex] = fColHdrs[oldIndex];
                            if (spanCol >= removedEnd)
                            {
                                spanIndex -= count;
                            }
                        }
                        // Divides by the old width to get the row r and subtracts r*count to
                        // change the row stride. Example: 5 columns, remove 2 at column 1; old
                        // index 9 (row 1, column 4) becomes 7 after the shift and then 5, which is
                        // row 1, column 2 of 3 columns.
                        spanIndex -= spanIndex / oldColCount * count;
                        newSpanMap[newIndex] = spanIndex;
                        newIndex++;
                        oldIndex++;
                    }
                }
            }
            fHeaderSpanMap = newSpanMap;
            fColHdrs = newColHdrs;
        }

        /// <summary>
        /// Scans display orders from the last to the first and maps each to a column index through
        /// fColIdxFromOrd. A zero count returns false.
        /// </summary>
        private bool ColRangeContainsNonMoveableCols(int colOrder, int colCount)
        {
            for (int i = (colOrder + colCount - 1); i >= colOrder; i--)
            {
                if (!fColDatas[fColIdxFromOrd[i]].AllowMoving)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ColRangeContainsNonGroupableCols(int colOrder, int colCount)
        {
            for (int i = (colOrder + colCount - 1); i >= colOrder; i--)
            {
                if (!fColDatas[fColIdxFromOrd[i]].AllowGrouping)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Row text covers display orders from fRowTextStartColNear up to, but not including,
        /// fColCount minus fRowTextEndColFar. Example: 6 columns, near 2, far 1 gives orders 2 to
        /// 4. When near is 1 and far is 0, every column returns true, order 0 included.
        /// </summary>
        internal bool ColContainsRowText(int colIndex)
        {
            bool result = false;
            if (IsRowTextDisplayed())
            {
                int colOrder = GetColOrder(colIndex);
                bool startsAtFirst = fRowTextStartColNear == 1;
                bool endsAtLast = fRowTextEndColFar == 0;
                if (startsAtFirst & endsAtLast)
                {
                    result = true;
                }
                else if (startsAtFirst)
                {
                    result = (colOrder < fColCount - fRowTextEndColFar);
                }
                else if (endsAtLast)
                {
                    result = (fRowTextStartColNear <= colOrder);
                }
                else
                {
                    result = (fRowTextStartColNear <= colOrder && colOrder < fColCount - fRowTextEndColFar);
                }
            }
            return result;
        }

        /// <summary>
        /// Validates a move of srcCount columns starting at display order srcOrder. On success it
        /// returns the destination order range and rowsMap, where true marks header rows whose
        /// merged cells don't enclose the block, so that later edge checks skip the rows where the
        /// block stays inside a merge. reasonCantMove gives the text for each refusal.
        /// </summary>
        internal bool CanMoveCols(int srcOrder, int srcCount, out int dstStartOrder, out int dstEndOrder, out bool[] rowsMap, out string reasonCantMove)
        {
            CheckColIndexAndCount(srcOrder, srcCount, "srcOrder");
            dstStartOrder = -1;
            dstEndOrder = -1;
            rowsMap = null;
            reasonCantMove = null;
            if (IsExtraCol(srcOrder))
            {
                reasonCantMove = "Cannot move row text column";
                return false;
            }
            if (ColRangeContainsNonMoveableCols(srcOrder, srcCount))
            {
                reasonCantMove = "Cannot move non-moveable columns";
                return false;
            }
            int firstColIndex = fColIdxFromOrd[srcOrder];
            int? prevColIndex = null;
            if (srcOrder > 0)
            {
                prevColIndex = fColIdxFromOrd[srcOrder - 1];
            }
            int lastColIndex = fColIdxFromOrd[srcOrder + srcCount - 1];
            int? nextColIndex = null;
            if (srcOrder + srcCount < fColCount)
            {
                nextColIndex = fColIdxFromOrd[srcOrder + srcCount];
            }
            // Any negative SpanCols in the block's first column or in the column after the block
            // is treated as a cell merge crossing the block's edge.
            if (fMergedCellCountHorz > 0)
            {
                if (firstColIndex > 0)
                {
                    for (int i = 0; i < fRowCount; i++)
                    {
                        if (GetCellDataInternal(i, firstColIndex).SpanCols < 0)
                        {
                            reasonCantMove = "Cannot break merged cells";
                            return false;
                        }
                    }
                }
                if (nextColIndex != null)
                {
                    for (int j = 0; j < fRowCount; j++)
                    {
                        if (GetCellDataInternal(j, nextColIndex.Value).SpanCols < 0)
                        {
                            reasonCantMove = "Cannot break merged cells";
                            return false;
                        }
                    }
                }
            }
            // Footer spans must not cross either edge of the block. Each footer row adds fColCount
            // to the offset because footer spans are stored row by row.
            int footerOffset = 0;
            for (int k = 0; k < fFooterRowCount; k++)
            {
                if (prevColIndex != null && fFooterSpanMap[footerOffset + prevColIndex.Value] == fFooterSpanMap[footerOffset + firstColIndex])
                {
                    reasonCantMove = "Cannot break merged cells";
                    return false;
                }
                if (nextColIndex != null && fFooterSpanMap[footerOffset + lastColIndex] == fFooterSpanMap[footerOffset + nextColIndex.Value])
                {
                    reasonCantMove = "Cannot break merged cells";
                    return false;
                }
                footerOffset += fColCount;
            }
            int headerOffset = 0;
            int maxStepsBack = int.MaxValue;
            int maxStepsForward = int.MaxValue;
            dstStartOrder = 0;
            dstEndOrder = fColCount - 1;
            rowsMap = new bool[fHeaderRowCount];
            int step;
            int order;
            // In each header row the block may sit inside a merged header only if that header
            // covers the whole block. The block may then move only within that merge. maxStepsBack
            // and maxStepsForward keep the tightest limits seen over all such rows.
            for (int row = 0; row < fHeaderRowCount; row++, headerOffset += fColCount)
            {
                if (prevColIndex != null)
                {
                    int spanId = fHeaderSpanMap[headerOffset + firstColIndex];
                    if (spanId == fHeaderSpanMap[headerOffset + prevColIndex.Value])
                    {
                        if (fHeaderSpanMap[headerOffset + lastColIndex] != spanId)
                        {
                            rowsMap = null;
                            reasonCantMove = "Cannot break merged cells";
                            return false;
                        }
                        if (nextColIndex != null && nextColIndex.Value >= 0)
                        {
                            step = 1;
                            // Counts how many consecutive orders from srcOrder+1 stay in the same
                            // span, starting inside the block itself. The count is capped by the
                            // limit from earlier rows, and the scan stops at the last column.
                            order = srcOrder + step;
                            while (step <= maxStepsForward)
                            {
                                if (fHeaderSpanMap[headerOffset + fColIdxFromOrd[order]] != spanId)
                                {
                                    break;
                                }
                                step++;
                                order++;
                                if (order >= fColCount)
                                {
                                    break;
                                }
                            }
                            maxStepsForward = step - 1;
                        }
                        else
                        {
                            maxStepsForward = 0;
                        }
                        step = 1;
                        order = srcOrder - step;
                        while (step <= maxStepsBack)
                        {
                            if (fHeaderSpanMap[headerOffset + fColIdxFromOrd[order]] != spanId)
                            {
                                break;
                            }
                            step++;
                            order--;
                            if (order < 0)
                            {
                                break;
                            }
                        }
                        maxStepsBack = step - 1;
                        continue;
                    }
                }
                if (nextColIndex != null)
                {
                    int spanId = fHeaderSpanMap[headerOffset + lastColIndex];
                    if (spanId == fHeaderSpanMap[headerOffset + nextColIndex.Value])
                    {
                        if (fHeaderSpanMap[headerOffset + firstColIndex] != spanId)
                        {
                            rowsMap = null;
                            reasonCantMove = "Cannot break merged cells";
                            return false;
                        }
                        // Here the column before the block is outside the span, so the block
                        // already starts the merged header and can't move left within it.
                        maxStepsBack = 0;
                        step = 1;
                        order = srcOrder + step;
                        while (step <= maxStepsForward)
                        {
                            if (fHeaderSpanMap[headerOffset + fColIdxFromOrd[order]] != spanId)
                            {
                                break;
                            }
                            step++;
                            order++;
                            if (order >= fColCount)
                            {
                                break;
                            }
                        }
                        maxStepsForward = step - 1;
                        continue;
                    }
                }
                // The block is not enclosed by a merge in this row, so the row takes part in later
                // edge checks.
                rowsMap[row] = true;
            }
            // Example: srcOrder 3, srcCount 2, a merged header covering orders 2 to 5 gives back 1
            // and forward 2, so the range is 2 to 3+2+1-2 = 4, the last order at which a 2-column
            // block still fits in the merge.
            if (maxStepsBack != int.MaxValue)
            {
                dstStartOrder = srcOrder - maxStepsBack;
                dstEndOrder = srcOrder + maxStepsForward + 1 - srcCount;
            }
            // Order 0 is never used as a destination start.
            if (dstStartOrder < 1)
            {
                dstStartOrder = 1;
            }
            if (dstStartOrder >= dstEndOrder)
            {
                reasonCantMove = "Invalid source or destination order";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks one concrete destination for a block that CanMoveCols accepted, passing on that
        /// call's rowsMap. Moving right shifts the columns between the block's end and the
        /// destination end to the left. Moving left shifts the columns from dstOrder to srcOrder-1
        /// to the right. All shifted columns must be moveable.
        /// </summary>
        internal bool CanPlaceColsTo(int srcOrder, int dstOrder, int count, bool[] rowsMap, out string reasonCantPlace)
        {
            CheckColIndexAndCount(srcOrder, count, "srcOrder");
            CheckColIndexAndCount(dstOrder, count, "dstOrder");
            reasonCantPlace = null;
            if (srcOrder <= dstOrder)
            {
                if (ColRangeContainsNonMoveableCols(srcOrder + count, dstOrder - srcOrder))
                {
                    reasonCantPlace = "Cannot move non-moveable columns";
                    return false;
                }
            }
            else if (ColRangeContainsNonMoveableCols(dstOrder, srcOrder - dstOrder))
            {
                reasonCantPlace = "Cannot move non-moveable columns";
                return false;
            }
            // Once more than one column is frozen, boundaryOrder picks the pair of adjacent
            // columns, by current order, that the move would split at the frozen edge. It stays -1
            // when the move doesn't cross that edge, and then no check is made.
            if (fFrozenColCount > 1)
            {
                int boundaryOrder = -1;
                if (srcOrder >= fFrozenColCount)
                {
                    if (dstOrder < fFrozenColCount)
                    {
                        int dstEnd = dstOrder + count;
                        if (dstEnd < fFrozenColCount)
                        {
                            boundaryOrder = dstEnd;
                        }
                        else if (dstEnd > fFrozenColCount)
                        {
                            boundaryOrder = srcOrder + fFrozenColCount - dstOrder;
                        }
                    }
                }
                else if (dstOrder + count > fFrozenColCount)
                {
                    if (dstOrder >= fFrozenColCount)
                    {
                        boundaryOrder = fFrozenColCount + count;
                    }
                    else
                    {
                        boundaryOrder = srcOrder + fFrozenColCount - dstOrder;
                    }
                }
                if (boundaryOrder > 0 && !CanSeparateCols(fColIdxFromOrd[boundaryOrder - 1], fColIdxFromOrd[boundaryOrder], null))
                {
                    reasonCantPlace = "Cannot break merged cells";
                    return false;
                }
            }
            // Unless the block lands at either end, two current neighbours are split apart.
            // Example: moving 2 columns from order 5 to order 2 inserts them between orders 1 and
            // 2, so those two must not be merged in the header rows allowed by rowsMap.
            if (dstOrder != 0 && dstOrder + count != fColCount)
            {
                int leftColIndex;
                int rightColIndex;
                if (dstOrder <= srcOrder)
                {
                    leftColIndex = fColIdxFromOrd[dstOrder - 1];
                    rightColIndex = fColIdxFromOrd[dstOrder];
                }
                else
                {
                    leftColIndex = fColIdxFromOrd[dstOrder + count - 1];
                    rightColIndex = fColIdxFromOrd[dstOrder + count];
                }
                if (!CanSeparateCols(leftColIndex, rightColIndex, rowsMap))
                {
                    reasonCantPlace = "Cannot break merged cells";
                    return false;
                }
            }
            // The move is simulated on a copy of the order map so that the live mapping stays
            // unchanged while checking that merged cells and row text won't overlap.
            if (IsRowTextDisplayed() && fMergedCellCountAll > 0)
            {
                var newColIdxFromOrd = new int[fColIdxFromOrd.Length];
                Array.Copy(fColIdxFromOrd, newColIdxFromOrd, fColIdxFromOrd.Length);
                MoveColsInColIdxFromOrdArray(newColIdxFromOrd, srcOrder, dstOrder, count);
                if (WillMergedCellsIntersectRowTexts(fRowTextStartColNear, fRowTextEndColFar, newColIdxFromOrd, int.MaxValue, 0))
                {
                    reasonCantPlace = "Row text cells and merged cells cannot overlap";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when the two columns share a span in any header row chosen by rowsMap
        /// (null means every row) or in any footer row. It also returns false when horizontal cell
        /// merges exist and any row holds a negative SpanCols in the second column.
        /// </summary>
        private bool CanSeparateCols(int colIndex1, int colIndex2, bool[] rowsMap)
        {
            int rowOffset = 0;
            for (int i = 0; i < fHeaderRowCount; i++)
            {
                if (rowsMap == null || rowsMap[i])
                {
                    if (fHeaderSpanMap[rowOffset + colIndex1] == fHeaderSpanMap[rowOffset + colIndex2])
                    {
                        return false;
                    }
                }
                rowOffset += fColCount;
            }
            rowOffset = 0;
            for (int j = 0; j < fFooterRowCount; j++)
            {
                if (fFooterSpanMap[rowOffset + colIndex1] == fFooterSpanMap[rowOffset + colIndex2])
                {
                    return false;
                }
                rowOffset += fColCount;
            }
            if (fMergedCellCountHorz > 0)
            {
                for (int k = 0; k < fRowCount; k++)
                {
                    if (GetCellDataInternal(k, colIndex2).SpanCols < 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        internal void HeaderResetData()
        {
            CreateHeaderData();
            InvalidateGridAndAdjustScrollBarsIfRedraw();
        }

        /// <summary>
        /// Does nothing if the same list is set again. The handler is removed from the old list
        /// first, so a replaced list no longer triggers header height updates here. Auto-height is
        /// recomputed at once only if the new list's handle already exists; otherwise the
        /// RecreateHandle subscription covers it later.
        /// </summary>
        internal void SetHeaderImageList(ImageList value)
        {
            if (value != fHeaderImageList)
            {
                if (fHeaderImageList != null)
                {
                    fHeaderImageList.RecreateHandle -= HeaderImageList_RecreateHandle;
                }
                fHeaderImageList = value;
                if (value != null)
                {
                    if (value.HandleCreated)
                    {
                        AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnContentsChange, true);
                    }
                    value.RecreateHandle += HeaderImageList_RecreateHandle;
                }
                if (fRedraw)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// A recreated image list handle can change the header images, so auto header height is
        /// recomputed before the repaint.
        /// </summary>
        private void HeaderImageList_RecreateHandle(object sender, EventArgs e)
        {
            AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnContentsChange, true);
            if (fRedraw)
            {
                Invalidate();
            }
        }

        private void HeaderOnHandleCreated()
        {
            AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnContentsChange, true);
        }

        [Category("Column Header Appearance")]
        [Description("Occurs when the foreground of a custom draw column header is redrawn.")]
        public event iGCustomDrawColHdrEventHandler CustomDrawColHdrForeground;

        [Category("Column Header Appearance")]
        [Description("Occurs when the background of a custom draw column header is redrawn.")]
        public event iGCustomDrawColHdrEventHandler CustomDrawColHdrBackground;

        [Description("Occurs when the grid needs the width enough to display the contents of a custom draw column header without clipping.")]
        [Category("Column Header Appearance")]
        public event iGCustomDrawColHdrGetWidthEventHandler CustomDrawColHdrGetWidth;

        [Description("Occurs when the grid needs the height enough to display the contents of a custom draw column header without clipping.")]
        [Category("Column Header Appearance")]
        public event iGCustomDrawColHdrGetHeightEventHandler CustomDrawColHdrGetHeight;

        [Description("Occurs when iGrid determines the font, background and foreground colors of a column header while drawing. Allows you to adjust the colors and font dynamically.")]
        [Category("Column Header Appearance")]
        public event iGColHdrDynamicFormattingEventHandler ColHdrDynamicFormatting;

        /// <summary>
        /// Bounds are inclusive. Example: rows 0 to 2, columns 0 to 1 and rows 2 to 3, columns 1 to
        /// 4 intersect at cell (2, 1).
        /// </summary>
        private bool TwoCellRangesIntersect(int startRow1, int startCol1, int endRow1, int endCol1, int startRow2, int startCol2, int endRow2, int endCol2)
        {
            return startCol2 <= endCol1 && startCol1 <= endCol2 && startRow2 <= endRow1 && startRow1 <= endRow2;
        }

        /// <summary>
        /// When both values are equal, min and max both receive that value.
        /// </summary>
        private void GetMinMax(int value1, int value2, out int min, out int max)
        {
            if (value1 > value2)
            {
                max = value1;
                min = value2;
                return;
            }
            max = value2;
            min = value1;
        }

        /// <summary>
        /// Validates arguments for a CopyTo-style call. With count 0, index may equal the array
        /// length, since index + count - 1 is then the upper bound. The element type must accept
        /// type; for example, an object array accepts any type.
        /// </summary>
        internal static void CheckArrayForCopyTo(Array array, int index, int count, Type type)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (array.Rank != 1)
            {
                throw new ArgumentException("array is not 1-dimensional");
            }
            if (index < array.GetLowerBound(0) || index + count - 1 > array.GetUpperBound(0))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (!array.GetType().GetElementType().IsAssignableFrom(type))
            {
                throw new InvalidCastException();
            }
        }

        /// <summary>
        /// Shift and Control are masked out so that combinations such as Shift+Down still reach the
        /// grid. Alt is not masked, so Alt combinations go to the base check. Tab and Enter are
        /// taken only when the matching flags are on, and Escape only while search-as-type is
        /// active.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & ~(Keys.Shift | Keys.Control))
            {
                case Keys.ShiftKey:
                case Keys.ControlKey:
                case Keys.Space:
                case Keys.Prior:
                case Keys.Next:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                case Keys.Tab:
                    return fProcessTab;
                case Keys.Return:
                    return fProcessEnter;
                case Keys.Escape:
                    return fSearchAsTypeObject != null && fSearchAsTypeObject.IsActive;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        private bool IsInputSymbol(char c)
        {
            return char.IsLetterOrDigit(c) || char.IsWhiteSpace(c) || char.IsPunctuation(c) || char.IsSymbol(c);
        }

        /// <summary>
        /// The base handler runs first so KeyPress subscribers can mark the key handled.
        /// Search-as-type gets the next chance, and only then may a printable character start or
        /// feed cell editing.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!e.Handled)
            {
                SearchAsTypeProcessKeyPress(e);
                if (!e.Handled)
                {
                    if (IsEditingInputChar(e.KeyChar))
                    {
                        iGCellNavigator curCell = fCurCell;
                        bool canEdit = !curCell.IsEmpty;
                        // In MultiSimple selection mode, and in MultiExtended mode with a modifier
                        // held, Space toggles selection in ProcessKeyDown instead of starting an
                        // edit.
                        if (e.KeyChar == ' ')
                        {
                            if (fSelectionMode == iGSelectionMode.MultiSimple)
                            {
                                canEdit = false;
                            }
                            else if (fSelectionMode == iGSelectionMode.MultiExtended)
                            {
                                if (Control.ModifierKeys != Keys.None)
                                {
                                    canEdit = false;
                                }
                            }
                        }
                        if (canEdit)
                        {
                            iGRowData rowData = GetRowDataInternal(curCell.RowIndex);
                            iGCellStyle style = GetCellDataInternal(curCell.RowIndex, curCell.ColIndex).Style;
                            iGCellStyle colCellStyle = GetColData(curCell.ColIndex).CellStyle;
                            if (!IsGridInTextEdit())
                            {
                                e.Handled = StartEditCellOnKeyPress(e.KeyChar, Keys.None, style, rowData.CellStyle, colCellStyle, rowData.Type == iGRowType.Normal);
                            }
                            else
                            {
                                // The filter may change the character or set it to '\0' to drop
                                // it. A kept character is appended to the editor text and the
                                // caret moves to the end.
                                char keyChar = e.KeyChar;
                                e.Handled = DoTextBoxFilterChar(fEditCell.RowIndex, fEditCell.ColIndex, ref keyChar, false);
                                if (keyChar != '\0')
                                {
                                    fCellEditControl.Text += keyChar.ToString();
                                    fCellEditor.SelectionStart = ((fCellEditControl.Text == null) ? 0 : fCellEditControl.Text.Length);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override bool IsInputChar(char charCode)
        {
            return IsSearchAsTypeInputChar(charCode) || IsEditingInputChar(charCode);
        }

        /// <summary>
        /// Tab and Enter are left out because ProcessKeyDown handles them as navigation and edit
        /// keys.
        /// </summary>
        private bool IsEditingInputChar(char charCode)
        {
            return IsInputSymbol(charCode) && charCode != '\t' && charCode != '\r';
        }

        /// <summary>
        /// Keys pass in order through the base handlers, search-as-type and then grid navigation.
        /// If a handled key ends a mouse action in progress, the mouse state is rebuilt for the
        /// pointer's current position.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled)
            {
                SearchAsTypeProcessKeyDown(e);
            }
            if (!e.Handled)
            {
                e.Handled = ProcessKeyDown(e.KeyCode, e.Shift, e.Control, e.Alt);
            }
            if (e.Handled && StopAnyMouseAction(false))
            {
                ProcessMouseMove();
            }
        }

        /// <summary>
        /// Returns false for keys it does not handle, so KeyDown stays unhandled. In
        /// multi-selection modes, Shift makes row navigation skip group rows.
        /// </summary>
        private bool ProcessKeyDown(Keys keyCode, bool shift, bool control, bool alt)
        {
            bool rightToLeft = RightToLeft == RightToLeft.Yes;
            iGCellNavigator prevCurCell = fCurCell;
            bool navigated = false;
            bool skipGroupRows = ((fSelectionMode == iGSelectionMode.MultiExtended || fSelectionMode == iGSelectionMode.MultiSimple) && shift);
            switch (keyCode)
            {
                case Keys.Return:
                case Keys.F2:
                case Keys.F4:
                    {
                        bool isReturn = keyCode == Keys.Return;
                        // Any modifier leaves Enter, F2 and F4 unhandled. With no current cell
                        // they are still reported as handled.
                        if (alt || control || shift)
                        {
                            return false;
                        }
                        if (isReturn && !fProcessEnter)
                        {
                            return false;
                        }
                        if (!prevCurCell.IsEmpty)
                        {
                            iGCellStyle cellStyle = GetCellDataInternal(prevCurCell.RowIndex, prevCurCell.ColIndex).Style;
                            iGCellStyle colCellStyle = fColDatas[prevCurCell.ColIndex].CellStyle;
                            iGRowData rowData = GetRowDataInternal(prevCurCell.RowIndex);
                            // Enter on an expandable group row, or on a row-mode row without a
                            // current cell, toggles expansion instead of editing. If the
                            // before-change event refuses, the key is left unhandled.
                            if (isReturn && rowData.TreeButton == iGTreeButtonState.Visible && (IsGroupRow(rowData) || (fRowMode && !fRowModeHasCurCell)))
                            {
                                if (DoBeforeRowStateChanged(prevCurCell.RowIndex, rowData.Expanded))
                                {
                                    ExpandCollapseRow(prevCurCell.RowIndex, rowData, !rowData.Expanded);
                                    DoAfterRowStateChanged(prevCurCell.RowIndex, !rowData.Expanded);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (keyCode == Keys.F4 && !CanEditCellWithDropDown(cellStyle, rowData.CellStyle, colCellStyle))
                                {
                                    return false;
                                }
                                // Enter passes '\r' and F2 or F4 pass '\0' as the starting
                                // character. F4 first requires that the cell can be edited with a
                                // drop-down.
                                if (!StartEditCellOnKeyPress(isReturn ? '\r' : '\0', keyCode, cellStyle, rowData.CellStyle, colCellStyle, true))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    }
                case Keys.Escape:
                    {
                        if (alt || control || shift)
                        {
                            return false;
                        }
                        CancelSearchAsType();
                        break;
                    }
                case Keys.Tab:
                case Keys.Left:
                case Keys.Right:
                    {
                        // Direction follows RightToLeft: Left is backward in left-to-right layout,
                        // Right is backward in right-to-left layout, and Shift+Tab is always
                        // backward.
                        bool backward = (keyCode == Keys.Left && !rightToLeft) || (keyCode == Keys.Right && rightToLeft) || (keyCode == Keys.Tab && shift);
                        if (backward)
                        {
                            if (!prevCurCell.IsEmpty && keyCode != Keys.Tab)
                            {
                                iGRowData rowData = GetRowDataInternal(prevCurCell.RowIndex);
                                // A backward arrow on an expanded expandable row collapses it and
                                // stops there. If the event refuses, navigation goes on below.
                                if (rowData.TreeButton == iGTreeButtonState.Visible && rowData.Expanded && (IsGroupRow(rowData) || (fRowMode && !fRowModeHasCurCell)))
                                {
                                    if (DoBeforeRowStateChanged(prevCurCell.RowIndex, rowData.Expanded))
                                    {
                                        ExpandCollapseRow(prevCurCell.RowIndex, rowData, false);
                                        DoAfterRowStateChanged(prevCurCell.RowIndex, false);
                                        break;
                                    }
                                }
                            }
                            // With cell navigation the current column changes. In row mode without
                            // a current cell, Tab moves by row and arrows scroll horizontally by
                            // SmallChange.
                            if ((!fRowMode || fRowModeHasCurCell) && fSelectionMode != iGSelectionMode.None)
                            {
                                ActionPrevCol(false);
                                navigated = true;
                            }
                            else if (keyCode == Keys.Tab)
                            {
                                if (fSelectionMode != iGSelectionMode.None)
                                {
                                    ActionPrevRow(false, skipGroupRows);
                                    navigated = true;
                                }
                            }
                            else if (CanScrollHorz())
                            {
                                SetHScrollBarValue(fHScrollBar.Value - fHScrollBar.SmallChange, false);
                            }
                        }
                        else
                        {
                            if (!prevCurCell.IsEmpty && keyCode != Keys.Tab)
                            {
                                iGRowData rowData = GetRowDataInternal(prevCurCell.RowIndex);
                                // A forward arrow on a collapsed expandable row expands it first,
                                // the mirror of the backward case.
                                if (rowData.TreeButton == iGTreeButtonState.Visible && !rowData.Expanded && (IsGroupRow(rowData) || (fRowMode && !fRowModeHasCurCell)))
                                {
                                    if (DoBeforeRowStateChanged(prevCurCell.RowIndex, rowData.Expanded))
                                    {
                                        ExpandCollapseRow(prevCurCell.RowIndex, rowData, true);
                                        DoAfterRowStateChanged(prevCurCell.RowIndex, true);
                                        break;
                                    }
                                }
                            }
                            if ((!fRowMode || fRowModeHasCurCell) && fSelectionMode != iGSelectionMode.None)
                            {
                                ActionNextCol(false);
                                navigated = true;
                            }
                            else if (keyCode == Keys.Tab)
                            {
                                if (fSelectionMode != iGSelectionMode.None)
                                {
                                    ActionNextRow(false, skipGroupRows);
                                    navigated = true;
                                }
                            }
                            else if (CanScrollHorz())
                            {
                                SetHScrollBarValue(fHScrollBar.Value + fHScrollBar.SmallChange, false);
                            }
                        }
                        break;
                    }
                case Keys.Up:
                    // With no selection mode, arrow and page keys only scroll, by SmallChange or
                    // LargeChange.
                    if (fSelectionMode != iGSelectionMode.None)
                    {
                        ActionPrevRow(false, skipGroupRows);
                        navigated = true;
                    }
                    else if (CanScrollVert())
                    {
                        SetVScrollBarValue(fVScrollBar.Value - fVScrollBar.SmallChange, false);
                    }
                    break;
                case Keys.Down:
                    if (fSelectionMode != iGSelectionMode.None)
                    {
                        ActionNextRow(false, skipGroupRows);
                        navigated = true;
                    }
                    else if (CanScrollVert())
                    {
                        SetVScrollBarValue(fVScrollBar.Value + fVScrollBar.SmallChange, false);
                    }
                    break;
                case Keys.Prior:
                    if (fSelectionMode != iGSelectionMode.None)
                    {
                        ActionPrevPage(false, skipGroupRows);
                        navigated = true;
                    }
                    else if (CanScrollVert())
                    {
                        SetVScrollBarValue(fVScrollBar.Value - fVScrollBar.LargeChange, false);
                    }
                    break;
                case Keys.Next:
                    if (fSelectionMode != iGSelectionMode.None)
                    {
                        ActionNextPage(false, skipGroupRows);
                        navigated = true;
                    }
                    else if (CanScrollVert())
                    {
                        SetVScrollBarValue(fVScrollBar.Value + fVScrollBar.LargeChange, false);
                    }
                    break;
                case Keys.End:
                    // Ctrl, or row mode without a current cell, goes to the last row as well as
                    // the last column.
                    if (control || (fRowMode && !fRowModeHasCurCell))
                    {
                        ActionLastRowCol(false, skipGroupRows);
                    }
                    else
                    {
                        ActionLastCol(false);
                    }
                    navigated = true;
                    break;
                case Keys.Home:
                    if (control || (fRowMode && !fRowModeHasCurCell))
                    {
                        ActionFirstRowCol(false, skipGroupRows);
                    }
                    else
                    {
                        ActionFirstCol(false);
                    }
                    navigated = true;
                    break;
                case Keys.Space:
                    if (!prevCurCell.IsEmpty)
                    {
                        // In MultiExtended mode Ctrl decides whether Space toggles or replaces the
                        // selection. In MultiSimple mode it always toggles.
                        if (fSelectionMode == iGSelectionMode.MultiExtended)
                        {
                            ChangeSelectionOnCellMouseDown(prevCurCell.RowIndex, prevCurCell.ColIndex, control, false, false);
                        }
                        else if (fSelectionMode == iGSelectionMode.MultiSimple)
                        {
                            ChangeSelectionOnCellMouseDown(prevCurCell.RowIndex, prevCurCell.ColIndex, true, false, false);
                        }
                    }
                    break;
                default:
                    return false;
            }
            // As written, the selection updates after a navigation that changed the row, or
            // whenever the column changed outside row mode.
            if ((navigated && fCurCell.RowIndex != prevCurCell.RowIndex) || (!fRowMode && fCurCell.ColIndex != prevCurCell.ColIndex))
            {
                ChangeSelectionOnCurCellKeyboardChange(prevCurCell, control, shift);
            }
            return true;
        }

        /// <summary>
        /// Creates the search-as-type object if needed, then reports true only while its manager
        /// exists, is active and works in Filter mode.
        /// </summary>
        private bool IsSearchAsTypeFilteringActive()
        {
            AdjustSearchAsTypeObject();
            return fSearchAsTypeObject.fManager != null && fSearchAsTypeObject.fManager.IsActive && fSearchAsTypeObject.fManager.Mode == iGSearchAsTypeMode.Filter;
        }

        /// <summary>
        /// The search-as-type object is created lazily on first use and then kept.
        /// </summary>
        private void AdjustSearchAsTypeObject()
        {
            if (fSearchAsTypeObject == null)
            {
                fSearchAsTypeObject = new iGSearchAsType(this);
            }
        }

        private bool IsSearchAsTypeActive()
        {
            AdjustSearchAsTypeObject();
            return fSearchAsTypeObject.fManager != null && fSearchAsTypeObject.fManager.IsActive;
        }

        /// <summary>
        /// Does not create the object; before first use there is nothing to cancel.
        /// </summary>
        private void CancelSearchAsType()
        {
            if (fSearchAsTypeObject != null)
            {
                fSearchAsTypeObject.Cancel(false);
            }
        }

        /// <summary>
        /// Keys go to the manager only when a search mode is set. AdjustManager runs first so that
        /// fManager is ready before it is used.
        /// </summary>
        private void SearchAsTypeProcessKeyPress(KeyPressEventArgs e)
        {
            AdjustSearchAsTypeObject();
            if (fSearchAsTypeObject.Mode != iGSearchAsTypeMode.None)
            {
                fSearchAsTypeObject.AdjustManager();
                fSearchAsTypeObject.fManager.OnKeyPress(e);
            }
        }

        /// <summary>
        /// With no search mode set, no character is claimed for search-as-type.
        /// </summary>
        private bool IsSearchAsTypeInputChar(char charCode)
        {
            AdjustSearchAsTypeObject();
            if (fSearchAsTypeObject.Mode != iGSearchAsTypeMode.None)
            {
                fSearchAsTypeObject.AdjustManager();
                return fSearchAsTypeObject.fManager.IsInputChar(charCode);
            }
            return false;
        }

        private void SearchAsTypeProcessKeyDown(KeyEventArgs e)
        {
            AdjustSearchAsTypeObject();
            if (fSearchAsTypeObject.Mode != iGSearchAsTypeMode.None)
            {
                fSearchAsTypeObject.AdjustManager();
                fSearchAsTypeObject.fManager.OnKeyDown(e);
            }
        }
    }
}
