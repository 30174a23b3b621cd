/*
 * Keeps the grid's per-row and per-cell storage consistent while rows are removed or cleared and
 * while row or cell properties change. Each logical row index is resolved through fRowsMap to a
 * navigator holding a page index and a slot, and the data itself lives in the iGPage objects in
 * fPages. Every mutator also maintains the running counters that depend on that data: group rows,
 * unsortable rows, visible row count and height, last visible row, merged-cell counts, and the
 * cached viewport first-row values. It then invalidates the control when fRedraw is set. Methods
 * without the Internal suffix validate indices first, and the Internal ones assume the caller
 * already did. The cell setters may move a sorted row when the new value breaks the sort order, so
 * they return the row's possibly changed index, and callers must continue with that returned
 * index.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Diagnostics;

using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Design;


namespace EvteRio.Windows.iGridLib
{
    // ****************************************************************
    #region iGrid — rows and cells
    // ****************************************************************
    public partial class iGrid : Control, ISupportInitialize
    {
        // RemoveRowRange — not for Virtual Mode
        internal void RemoveRowRange(int rowIndex, int count)
        {
            // checks
            CheckRowIndexAndCount(rowIndex, count, "count");
            // The top edge of the removed range is tested only when a row lies above it. At index
            // 0 there is no neighbour to stay merged with.
            if (rowIndex > 0)
            {
                // CanSeparateRows is asked at the first removed index. Removal is refused with an
                // ArgumentException before any state or event is touched, so a refused call leaves
                // the grid unchanged.
                if (! CanSeparateRows(rowIndex))
                {
                    throw new ArgumentException("Cannot break merged cells");
                }
            }
            // The bottom edge is tested only when rows remain below the range. For example, with
            // 10 rows, rowIndex 2 and count 3, the edges at 2 and at 5 are both checked, but
            // removing rows 7..9 checks only the edge at 7.
            if (rowIndex + count < fRowCount)
            {
                if (!CanSeparateRows(rowIndex + count))
                {
                    throw new ArgumentException("Cannot break merged cells");
                }
            }

            // When removal starts inside the frozen area, rows from below move up across the
            // frozen boundary. For example, with 3 frozen rows and rows 1..2 removed, current row
            // 5 becomes row 3, the first scrolling row, so the edge at FrozenRowCount + count must
            // also be separable.
            if ((fFrozenRowCount > 0) && (rowIndex < FrozenRowCount) && (FrozenRowCount + count < fRowCount))
            {
                if (!CanSeparateRows(FrozenRowCount + count))
                {
                    throw new ArgumentException("Frozen area edge cannot break merged cells");
                }
            }

            // OnRowsRemoving
            iGRowSetChangeEventArgs args = new iGRowSetChangeEventArgs(rowIndex, count);
            // The removing event fires after validation but before edits, searches and any
            // counters are touched, so handlers still see the rows in place.
            OnRowsRemoving(args);

            // cancel edit
            CancelAnyEdit();

            // cancel search
            CancelSearchAsType();

            // scroll bar visible before
            bool prevScrollBarVisible = false;
            // These three values are filled only when columns auto-resize. They record whether the
            // vertical scrollbar was visible before removal, so the same header height and border
            // width can be reused for the comparison after removal.
            int borderWidth = 0;
            int headerHeight = 0;
            if (fAutoResizeCols)
            {
                borderWidth  = GetEffectiveBorderWidth();
                headerHeight = GetHeaderAreaHeight();
                prevScrollBarVisible = GetVScrollBarVisible(headerHeight, borderWidth);
            }

            // adjust mouse data *before* RemoveRowRangeCore!!!
            AdjustMouseDataBeforeRowRemoved(rowIndex, count);

            // adjust merged cells and spanned cells vars
            if (fMergedCellCountAll > 0)
            {
                // Every cell of each removed row is scanned once. A cell spanning more than one
                // column and more than one row lowers the horizontal, vertical and overall merged
                // counters by one each, so the overall counter is never decremented twice for the
                // same cell.
                for (int i = rowIndex; i < rowIndex + count; i++)
                {
                    for (int j = 1; j < fColCount; j++) //exclude first col
                    {
                        iGCellData cellData = GetCellDataInternal(i, j);

                        if (cellData.SpanCols > 1)
                        {
                            fMergedCellCountHorz--;
                        }
                        if (cellData.SpanRows > 1)
                        {
                            fMergedCellCountVert--;
                        }

                        if ((cellData.SpanCols > 1) || (cellData.SpanRows > 1))
                        {
                            fMergedCellCountAll--;
                        }
                    }
                }
                // The merged-cell collection is told about the removal only when merged cells
                // exist, matching the guard around the counting loop.
                fMergedCells.OnRowRangeRemoved(rowIndex, count); //notification
            }
            // Row keys are notified while fRowsMap still holds the removed rows at their old
            // positions, before the Array.Copy below shifts them.
            fRowKeys.BeforeRemoveItems(rowIndex, count);

            // Viewport Performance Fix
            // Adjust also viewport first row vars: 
            //      fViewportFirstRowHiddenHeight, and/or
            //      fViewportFirstRowVisibleCountBefore, and/or
            //      fViewportFirstRowIndex

            int viewportFirstRowHiddenHeightDelta
                = fVScrollBar.Value - fViewportFirstRowHiddenHeight;
            // visibleHeightRemoved sums the heights of removed visible rows, and
            // visibleRowCountRemoved counts them. The offset declared above starts as scroll value
            // minus hidden height and is later passed to AdjustViewportFirstRowVars_Plus.
            int visibleHeightRemoved = 0;
            // The index delta counts every removed row at or above the viewport first row. The
            // visible-count delta counts only the visible ones strictly above it.
            int visibleRowCountRemoved = 0;
            int viewportFirstRowVisibleCountBeforeDelta = 0;
            int viewportFirstRowIndexDelta = 0;
            // dstRowIndex walks the rows after the range that will slide into the frozen area when
            // frozen rows are removed. It never starts below fFrozenRowCount, because rows already
            // inside the frozen area do not cross it.
            int dstRowIndex = rowIndex + count;
            // For example, with 5 frozen rows and rows 1..2 removed, dstRowIndex becomes 5.
            // Removing rows 4..6 starts it at 7, since 7 is already past the frozen edge.
            if (dstRowIndex < fFrozenRowCount)
            {
                dstRowIndex = fFrozenRowCount;
            }

            // Remove rows with last-to-first enumerator, 
            //     because removal from the end is more performant 
            for (int i = (rowIndex + count) - 1; i >= rowIndex; i--)
            {
                // Rows are visited from the last removed index down to rowIndex. Each navigator is
                // pushed onto fDeletedRows before its row data is read, so the page slot of every
                // removed row is recorded even though fRowsMap is shifted over it later.
                iGRowNavigator rowNavigator = fRowsMap[i];
                fDeletedRows.Push(rowNavigator);

                iGRowData rowData
                    = fPages[rowNavigator.PageIndex].GetRowData(rowNavigator.RowIndex);
                
                // change GroupRowCount var
                if (IsGroupRow(rowData))
                {
                    // The group and unsortable counters are lowered per removed row, so after the
                    // loop they count only the surviving rows.
                    fGroupRowCount--;
                }
                if (!rowData.Sortable)
                {
                    fNotSortableRowCount--;
                }

                // Only rows visible by all three flags contribute to the visible totals and to the
                // viewport deltas. Frozen visible rows above the first viewport row still lower
                // the index and the count before it, but not the hidden-height offset.
                if (IsRowVisibleInternal(rowData.Visible,
                                   rowData.VisibleParentExpanded,
                                   rowData.VisibleFiltered))
                {
                    visibleHeightRemoved += rowData.Height;

                    visibleRowCountRemoved++;

                    if (i < fViewportFirstRowIndex)
                    {
                        viewportFirstRowVisibleCountBeforeDelta++;
                        viewportFirstRowIndexDelta++;

                        if (i >= fFrozenRowCount)
                        {
                            // For example, with scroll value 500 and hidden height 480, the offset
                            // starts at 20. Removing a visible, non-frozen 25-pixel row above the
                            // first viewport row leaves -5, which is later handed to
                            // AdjustViewportFirstRowVars_Plus.
                            viewportFirstRowHiddenHeightDelta -= rowData.Height;
                        }
                    }
                }
                else
                {
                    // the row is not visible
                    if (i <= fViewportFirstRowIndex)
                    {
                        viewportFirstRowIndexDelta++;
                    }
                }

                // When a removed row is frozen and the grid scrolls vertically, the next row after
                // the range moves into the frozen area. Its height, if visible, leaves the
                // scrolled part, so it is subtracted from the offset, and dstRowIndex advances so
                // each such row is used once.
                if (IsScrollableVert()
                    && (i < fFrozenRowCount)
                    && (dstRowIndex < fRowCount))
                {
                    iGRowData nextRowData = GetRowDataInternal(dstRowIndex);
                    dstRowIndex++;

                    if (IsRowVisibleInternal(nextRowData.Visible,
                                           nextRowData.VisibleParentExpanded,
                                           nextRowData.VisibleFiltered))
                    {
                        viewportFirstRowHiddenHeightDelta -= nextRowData.Height;
                    }
                }
            }

            // The visible totals are updated once after the loop, using the sums gathered over all
            // removed rows.
            fVisibleRowsHeight -= visibleHeightRemoved;
            fVisibleRowCount   -= visibleRowCountRemoved;

            // remove the rows
            int rowsCountAfter = fRowCount - count - rowIndex; //number of rows located after the deleted ones
            // For example, with fRowCount 10, rowIndex 2 and count 3, there are 5 rows after the
            // range. Navigators 5..9 are copied down to 2..6. Array.Copy handles the overlapping
            // ranges within the same array, and the old tail entries past the new count are left
            // as they are.
            if (rowsCountAfter > 0)
            {
                // shift all that are located after forward
                Array.Copy(fRowsMap, rowIndex + count, fRowsMap, rowIndex, rowsCountAfter);
            }
            
            // update row count
            fRowCount -= count;

            // adjust LastVisRowIndex
            if ((fLastVisibleRowIndex >= rowIndex) && (fLastVisibleRowIndex < rowIndex + count))
            {
                // it's in the removed range
                fLastVisibleRowIndex = GetLastVisibleRowIndex(rowIndex - 1);
            }
            else if (fLastVisibleRowIndex > rowIndex) // removed range is below
            {
                // If the last visible row was removed, the search restarts from the row just above
                // the range; GetLastVisibleRowIndex receives -1 when rowIndex is 0. If it lay
                // below the range it shifts up by count, for example from 10 to 7 when rows 3..5
                // go. If it lay above, it is unchanged.
                fLastVisibleRowIndex -= count;
            }

            // adjust ranges
            fSelectedCells.OnRowRangeRemoved(rowIndex, count);
            fSelectedRows.OnRowRangeRemoved(rowIndex, count);
            // Selections shift with the removed range, and the remembered cell-mode selection row
            // is discarded, because it may have pointed into the range.
            fLastSelectedInCellModeRowIndex = -1;

            // adjust curCell
            CurCellOnRowRemoved(rowIndex, count);

            // padding of widths
            if (fAutoResizeCols && (prevScrollBarVisible != GetVScrollBarVisible(headerHeight, borderWidth)))
            {
                // Columns are re-laid out only when removal toggled the vertical scrollbar, which
                // changes the width available to them.
                DoAutoResizeCols(0, 0, false, true, true);
            }

            // OnRowsRemoved
            OnRowsRemoved(args);

            // recalc totals
            RecalcTotals();

            // Viewport Performance Fix
            if ((fRedraw)
                && (rowIndex <= fViewportFirstRowIndex)
                && (IsScrollableVert()))
            {
                // adjust
                fViewportFirstRowIndex -= viewportFirstRowIndexDelta;
                // The viewport caches are corrected only while redrawing, for a scrollable grid,
                // and when removal began at or above the first viewport row. Rows removed entirely
                // below it do not affect these values. This runs after OnRowsRemoved and
                // RecalcTotals.
                fViewportFirstRowVisibleCountBefore -= viewportFirstRowVisibleCountBeforeDelta;

                // When only frozen rows remain, the viewport first-row values are left untouched.
                // Otherwise, a first index that fell into the frozen area is reset before the
                // offset adjustment is applied.
                if (fRowCount > fFrozenRowCount)
                {
                    if (fViewportFirstRowIndex < fFrozenRowCount)
                    {
                        NullViewportFirstRowVars();
                    }

                    AdjustViewportFirstRowVars_Plus(viewportFirstRowHiddenHeightDelta);
                }
            }

            // Invalidation and scrollbar adjustment come last, so they see the final row count and
            // viewport values.
            InvalidateGridAndAdjustScrollBarsIfRedraw();
        }

        // ClearRows — includes functionality both for Virtual and Non Virtual
        internal void ClearRows()
        {
            // cancel any edit
            CancelAnyEdit();
            // Pending edits, mouse state and search-as-type are dropped before any storage is
            // released, so none of them refers to a row that no longer exists.
            EmptyMouse();

            // cancel search
            CancelSearchAsType();

            // clear keyMap
            fRowKeys.Clear();

            ////// clear data
            // row count
            fGroupRowCount       = 0;
            // Group and unsortable counters go straight to zero rather than being decremented row
            // by row as RemoveRowRange does.
            fNotSortableRowCount = 0;

            // padding of widths
            bool prevScrollBarVisible = false;
            if (fAutoResizeCols)
            {
                // The scrollbar state is sampled while rows still exist, because it must be taken
                // before fRowCount is zeroed.
                prevScrollBarVisible = GetVScrollBarVisible(
                    GetHeaderAreaHeight(), GetEffectiveBorderWidth());
            }

            // row map
            fRowCount   = 0;
            
            // pages
            for (int i = 0; i < fPageCount; i++)
            {
                // Only the first fPageCount entries are nulled; the fPages array itself is kept.
                // fDeletedRows is emptied too, because its navigators refer to pages that no
                // longer exist.
                fPages[i] = null;
            }
            fPageCount  = 0;
            fDeletedRows.Clear();

            // visible height vars
            fVisibleRowsHeight = 0;
            fVisibleRowCount   = 0;
            // -1 marks that no visible row exists.
            fLastVisibleRowIndex = -1;

            // merged cells
            fMergedCells.Clear();
            // The merged-cell collection and all three merged counters are reset together, because
            // RemoveRowRange relies on the counters matching the collection.
            fMergedCellCountAll  = 0;
            fMergedCellCountHorz = 0;
            fMergedCellCountVert = 0;

            // selections
            fSelectedCells.Clear();
            // Selections are emptied before the current cell is reset, the same order
            // RemoveRowRange follows.
            fSelectedRows.Clear();

            // curCell
            CurCellOnRowsClear();

            // padding of widths
            if (prevScrollBarVisible)
            {
                // Here columns are re-laid out only when the scrollbar was visible before the
                // clear, instead of comparing visibility before and after as the other methods do.
                DoAutoResizeCols(false);
            }

            // Invalidation and scrollbar adjustment follow once all counters are zero.
            InvalidateGridAndAdjustScrollBarsIfRedraw();
        }

        // GetRowData — checked copy of GetRowDataInternal
        internal iGRowData GetRowData(int rowIndex)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0..fRowCount-1 before any
            // lookup.
            CheckRowIndex(rowIndex);
            return GetRowDataInternal(rowIndex);
        }

        // GetRowDataInternal
        internal iGRowData GetRowDataInternal(int rowIndex)
        {
            // The index is not checked here. The logical row is resolved through fRowsMap to a
            // page and a slot within that page, and the page's row record is returned.
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            return fPages[rowNavigator.PageIndex].GetRowData(rowNavigator.RowIndex);
        }

        // GetParentRow
        internal iGRow GetParentRow(int rowIndex)
        {
            // A top-level row (level 0) gives level -1 and so has no parent.
            int level = GetRowDataInternal(rowIndex).Level - 1;
            if (level < 0)
            {
                return null;
            }

            // The parent is taken to be the nearest row above whose level is exactly one less. For
            // example, for a level-2 row at index 7 with levels 1, 2 and 1 at indices 4, 5 and 6,
            // row 6 is returned. If the scan reaches index 0 without a match, the result is null.
            for (int i = rowIndex - 1; i >= 0; i--)
            {
                if (GetRowDataInternal(i).Level == level)
                {
                    return new iGRow(this, i);
                }
            }
            return null;
        }
        // SetRowHeight
        internal void SetRowHeight(int rowIndex, int value)
        {
            // Height 0 is accepted; only negative heights throw.
            CheckRowIndex(rowIndex);
            CheckRowHeight(value);

            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            iGPage page = fPages[rowNavigator.PageIndex];

            iGRowData rowData = page.GetRowData(rowNavigator.RowIndex);
            // Setting the current height returns before any scrollbar sampling or invalidation.
            if (rowData.Height == value)
            {
                return;
            }

            // padding width vars
            int borderWidth = 0;
            int headerHeight = 0;
            bool scrollBarVisible = false;
            if (fAutoResizeCols)
            {
                borderWidth  = GetEffectiveBorderWidth();
                headerHeight = GetHeaderAreaHeight();
                scrollBarVisible = GetVScrollBarVisible(headerHeight, borderWidth);
            }

            // The old height is kept because RowHeightChanged needs the signed difference. Growing
            // a row from 20 to 35 passes +15.
            int oldHeight = rowData.Height;

            // update data
            rowData.Height = value;
            // The page keeps its own copy of the record, so the modified rowData is written back
            // explicitly.
            page.SetRowData(rowNavigator.RowIndex, rowData);

            // update visible vars
            if (IsRowVisibleInternal(rowData.Visible,
                                   rowData.VisibleParentExpanded,
                                   rowData.VisibleFiltered))
            {
                // Visible totals and the viewport are touched only for visible rows. Resizing a
                // hidden row stores the new height without invalidating anything, because it does
                // not take part in layout.
                bool adjustScrollBars
                    = RowHeightChanged(rowIndex, value - oldHeight);

                // padding widths
                if (fAutoResizeCols
                    && (scrollBarVisible
                        != GetVScrollBarVisible(headerHeight, borderWidth)))
                {
                    DoAutoResizeCols(0, 0, false, true, true);
                }

                InvalidateGridAndAdjustScrollBarsIfRedraw(adjustScrollBars);
            }
        }

        // SetRowType
        internal void SetRowType(int rowIndex, iGRowType value)
        {
            // Setting the current type returns before any validation of group rules.
            CheckRowIndex(rowIndex);

            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            iGRowType oldType = fPages[rowNavigator.PageIndex].GetRowData(rowNavigator.RowIndex).Type;
            if (oldType == value)
            {
                return;
            }

            // GroupRowCount
            if (!IsGroupRow(oldType))
            {
                // A row may become a group row only while stay-sorted mode is off and the tree
                // column is not specified. Both checks throw before the counter or the page
                // changes, so a refused change leaves everything intact.
                if (IsGroupRow(value))
                {
                    if (fStaySorted)
                    {
                        throw new InvalidOperationException(
                            "Cannot create group rows in stay sorted mode");
                    }
                    if (IsTreeColSpecified())
                    {
                        throw new InvalidOperationException(
                            "Cannot create group rows when the tree column "
                            + "is different from the first");
                    }
                    // The group counter changes only on a transition into or out of the group
                    // state, never when both types are group types or both are not.
                    fGroupRowCount++;
                }
            }
            else // if (IsGroupRow(oldType))
            {
                if (!IsGroupRow(value))
                {
                    fGroupRowCount--;
                }
            }

            // update data
            fPages[rowNavigator.PageIndex].SetRowType(rowNavigator.RowIndex, value);

            // A type change only alters drawing, so no visible totals are touched.
            if (fRedraw) // redraw all
            {
                Invalidate();
            }
        }


        // SetRowDataNoVisibleHeightTypeSortableChange — for use when (height new == height old) and (type new == type old) and (sortable new == sortable old)
        internal void SetRowDataNoVisibleHeightTypeSortableChange(int rowIndex, iGRowData value)
        {
            // The page record is replaced without updating height, visibility, type, sortability
            // or key counters. Callers must only pass values whose height, type and sortable flag
            // match the stored record, and whose visibility matches as well, as the method name
            // indicates.
            CheckRowIndex(rowIndex);

            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            fPages[rowNavigator.PageIndex].SetRowData(rowNavigator.RowIndex, value);

            if (fRedraw) // redraw all
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Adds the signed delta to the visible total height and, while redrawing, realigns the
        /// viewport caches. It returns true only when fRedraw is set, which tells callers that the
        /// scrollbars need adjusting. The caller must already have established that the row is
        /// visible.
        /// </summary>
        private bool RowHeightChanged(int rowIndex, int deltaHeight)
        {
            // update VisibleRowsHeight var
            fVisibleRowsHeight += deltaHeight;

            // Without redraw, only fVisibleRowsHeight is kept current, and the viewport caches are
            // left as they are.
            if (fRedraw) // redraw all
            {
                // Viewport Performance Fix
                if ((rowIndex <= fViewportFirstRowIndex) // row is above or equal to viewport first row
                    && (rowIndex >= fFrozenRowCount))    // row not in the frozen area
                {
                    // update viewport first row hidden height
                    if (rowIndex < fViewportFirstRowIndex)
                    {
                        // Hidden height changes only for rows strictly above the first viewport
                        // row. Resizing the first viewport row itself leaves it alone but still
                        // runs the adjustment below. For example, with scroll 500 and hidden 480,
                        // growing row 5 by 30 makes hidden 450, and Minus then receives 500 - 450
                        // = 50.
                        fViewportFirstRowHiddenHeight -= deltaHeight;
                    }

                    // adjust viewport vars
                    if (deltaHeight > 0)
                    {
                        // Growth and shrinkage call the two adjustment routines with the same
                        // expression, the scroll value minus the hidden height.
                        AdjustViewportFirstRowVars_Minus(
                            fVScrollBar.Value - fViewportFirstRowHiddenHeight);
                    }
                    else
                    {
                        AdjustViewportFirstRowVars_Plus(
                            fVScrollBar.Value - fViewportFirstRowHiddenHeight);
                    }
                }

                // True is returned whenever redraw is on, even when the row lay outside the
                // adjusted region, so the caller always adjusts the scrollbars in that case.
                return true;
            }

            // False tells the caller to skip scrollbar adjustment.
            return false;
        }

        /// <summary>
        /// Updates visible totals, the last visible row and, optionally, the viewport caches for
        /// one row, given its visibility and height before and after a change. It covers four
        /// cases: still visible, shown, hidden, and still hidden (no work). The return value is
        /// true only when redraw is on and something changed, and it is passed on to
        /// InvalidateGridAndAdjustScrollBarsIfRedraw.
        /// </summary>
        internal bool RowHeightOrVisibleChanged(
            int rowIndex,
            bool oldVisible, bool newVisible,
            int oldHeight, int newHeight,
            bool adjustViewportFirstRowVars)
        {
            if (newVisible)
            {
                if (oldVisible)
                {
                    // If visibility is unchanged and the height is unchanged, nothing is done and
                    // false is returned.
                    int deltaHeight = newHeight - oldHeight;
                    // visible both before and after the data was changed
                    if (deltaHeight != 0)
                    {
                        // height was changed
                        if (RowHeightChanged(rowIndex, deltaHeight))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // was invisible, became visible

                    // update {VisibleRowsHeight;VisibleRowCount} vars
                    fVisibleRowsHeight += newHeight;
                    // A newly shown row adds its new height and one to the count. It becomes the
                    // last visible row if it lies below the current one.
                    fVisibleRowCount++;

                    // update fLastVisibleRowIndex var
                    if (rowIndex > fLastVisibleRowIndex)
                    {
                        // For example, a row shown at index 12 while the last visible row is 9
                        // moves it to 12. A row shown at index 4 leaves 9 in place.
                        fLastVisibleRowIndex = rowIndex;
                    }

                    if (fRedraw) // redraw all
                    {
                        // update {fViewportFirstRowHiddenHeight; fViewportFirstRowVisibleCountBefore; 
                        // fViewportFirstRowIndex} vars
                        if (adjustViewportFirstRowVars)
                        {
                            // Only rows strictly above the first viewport row affect it when
                            // shown. A non-frozen one also widens the offset by its new height
                            // before Minus runs, while frozen ones change only the count before.
                            if (rowIndex < fViewportFirstRowIndex)
                            {
                                // adjust viewport vars
                                if (rowIndex >= fFrozenRowCount)
                                {
                                    AdjustViewportFirstRowVars_Minus(
                                        fVScrollBar.Value - fViewportFirstRowHiddenHeight
                                        + newHeight);
                                }

                                // Any newly visible row above the first viewport row, frozen or
                                // not, raises the cached count of visible rows before it.
                                fViewportFirstRowVisibleCountBefore++;
                            }
                        }

                        // Redraw being on is enough to return true here, even when
                        // adjustViewportFirstRowVars is false.
                        return true;
                    }
                } // else // was invisible, became visible
            }
            else
            {
                if (oldVisible)
                {
                    // was visible, became invisible

                    // update {VisibleRowsHeight; VisibleRowCount} vars
                    fVisibleRowsHeight -= oldHeight;
                    // A hidden row removes its old height, not its new one, because the old height
                    // was what the totals held.
                    fVisibleRowCount--;

                    // adjust fLastVisibleRowIndex var
                    if (rowIndex == fLastVisibleRowIndex)
                    {
                        // When the last visible row is hidden, the search restarts from the row
                        // above. This assumes the page already reports rowIndex as invisible or
                        // that the search starts below it, which rowIndex - 1 guarantees.
                        fLastVisibleRowIndex = GetLastVisibleRowIndex(rowIndex - 1);
                    }

                    if (fRedraw) // redraw all
                    {
                        // update {fViewportFirstRowHiddenHeight; fViewportFirstRowVisibleCountBefore; 
                        // fViewportFirstRowIndex} vars
                        if (adjustViewportFirstRowVars)
                        {
                            // Hiding uses <=, so hiding the first viewport row itself also adjusts
                            // the caches. A non-frozen row first shrinks the offset by its old
                            // height and then calls Plus.
                            if (rowIndex <= fViewportFirstRowIndex)
                            {
                                // adjust viewport vars
                                if (rowIndex >= fFrozenRowCount)
                                {
                                    AdjustViewportFirstRowVars_Plus(
                                        fVScrollBar.Value - fViewportFirstRowHiddenHeight
                                        - oldHeight);
                                }

                                // The cached count before the first row drops even when the hidden
                                // row is the first viewport row itself.
                                fViewportFirstRowVisibleCountBefore--;
                            }
                        }

                        return true;
                    }
                } // else // was visible, became invisible
            } // else


            // Reached when the row stayed invisible, when a visible row kept its height, or when
            // redraw is off.
            return false;
        }

        // SetRowData
        internal void SetRowData(int rowIndex, iGRowData value)
        {
            // ensure values are right and prepare to set value


            CheckRowIndex(rowIndex);
            // Height and level are validated before any state changes, so invalid data throws with
            // the grid untouched.
            CheckRowData(value.Height, value.Level);

            // remember old values
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            iGPage page = fPages[rowNavigator.PageIndex];
            // The previous record is read from the page because every counter update below
            // compares old and new fields.
            iGRowData oldValue = page.GetRowData(rowNavigator.RowIndex);
           

            
            // change GroupRowCount var
            if (!IsGroupRow(oldValue))
            {
                // Entering the group state is refused in stay-sorted mode or when the tree column
                // is specified. These throws happen before keys, counters or the page change.
                if (IsGroupRow(value))
                {
                    if (fStaySorted)
                    {
                        throw new InvalidOperationException(
                            "Cannot create group rows in stay sorted mode");
                    }
                    if (IsTreeColSpecified())
                    {
                        throw new InvalidOperationException(
                            "Cannot create group rows when the tree column is different from the first");
                    }

                    fGroupRowCount++;
                }
            }
            else // if (IsGroupRow(oldValue))
            {
                if (!IsGroupRow(value))
                {
                    fGroupRowCount--;
                }
            }

            // The row key map receives both the old and the new key with the current row count, so
            // it can re-index the row under its new key.
            fRowKeys.SetItemKey(rowIndex, value.Key, oldValue.Key, fRowCount);

            // The unsortable counter moves only when the sortable flag actually flips. Clearing it
            // adds one, and setting it removes one.
            if (oldValue.Sortable != value.Sortable)
            {
                if (value.Sortable)
                {
                    fNotSortableRowCount--;
                }
                else
                {
                    fNotSortableRowCount++;
                }
            }
            
            // padding width vars
            int borderWidth = 0;
            int headerHeight = 0;
            bool scrollBarVisible = false;
            // Scrollbar visibility is sampled before the data changes, so it can be compared after
            // the write.
            if (fAutoResizeCols)
            {
                borderWidth  = GetEffectiveBorderWidth();
                headerHeight = GetHeaderAreaHeight();
                scrollBarVisible = GetVScrollBarVisible(headerHeight, borderWidth);
            }

            // set value
            bool oldVisible
                = IsRowVisibleInternal(oldValue.Visible,
                                     oldValue.VisibleParentExpanded,
                                     oldValue.VisibleFiltered);
            // Visibility before and after is computed from all three flags of the old and new
            // records.
            bool newVisible
                = IsRowVisibleInternal(value.Visible,
                                     value.VisibleParentExpanded,
                                     value.VisibleFiltered);

            if (newVisible)
            {
                // When the row ends up visible, the new record is stored before the totals and
                // viewport are recomputed. When it ends up hidden, it is stored after. Either way,
                // the page shows the row as visible during the recomputation whenever it is
                // visible before or after, and RowHeightOrVisibleChanged runs with that state.
                page.SetRowData(rowNavigator.RowIndex, value);
            }

            // Height and visibility are handed over as old/new pairs, and viewport caches are
            // always adjusted here.
            bool adjustScrollBars
                = RowHeightOrVisibleChanged(
                    rowIndex,
                    oldVisible, newVisible,
                    oldValue.Height, value.Height,
                    true);

            if (!newVisible)
            {
                // The second half of the ordering described above: hidden results are written only
                // after the viewport adjustment.
                page.SetRowData(rowNavigator.RowIndex, value);
            }
            
            // padding widths
            if (fAutoResizeCols
                && (scrollBarVisible != GetVScrollBarVisible(headerHeight, borderWidth)))
            {
                DoAutoResizeCols(0, 0, false, true, true);
            }
            
            // The scrollbars are adjusted only when RowHeightOrVisibleChanged reported true.
            InvalidateGridAndAdjustScrollBarsIfRedraw(adjustScrollBars);
        }

        // SetRowVisible
        internal void SetRowVisible(int rowIndex, bool value)
        {
            // The index is validated here because SetRowVisiblePropInternal does no range check of
            // its own.
            CheckRowIndex(rowIndex);

            SetRowVisiblePropInternal(rowIndex, value, iGRowVisibleProp.Visible);
        }

        // SetRowVisibleFiltered
        internal void SetRowVisibleFiltered(int rowIndex, bool value)
        {
            CheckRowIndex(rowIndex);

            // Filter visibility uses the same routine as the user visibility flag and differs only
            // in which field is changed.
            SetRowVisiblePropInternal(rowIndex, value, iGRowVisibleProp.VisibleFiltered);
        }

        // SetRowVisibleProp
        internal void SetRowVisiblePropInternal(
            int rowIndex, bool value,
            iGRowVisibleProp rowVisibleProp )
        {
            // Changes one of the two visibility flags of a row and keeps the visible totals,
            // viewport caches and columns consistent. It then raises OnRowVisibleChanged when the
            // row's overall visibility actually flipped, and recalculates totals. The index is not
            // checked.
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            iGPage page = fPages[rowNavigator.PageIndex];

            iGRowData rowData = page.GetRowData(rowNavigator.RowIndex);
            switch (rowVisibleProp)
            {
                case iGRowVisibleProp.Visible:
                    // Setting a flag to its current value returns early. The code below relies on
                    // this, because it treats the old flag as !value.
                    if (rowData.Visible == value)
                    {
                        return;
                    }
                    break;
                case iGRowVisibleProp.VisibleFiltered:
                    if (rowData.VisibleFiltered == value)
                    {
                        return;
                    }
                    break;
                default:
                    Debug.Assert(false, "Invalid rowVisibleProp value");
                    break;
            }

            // padding width vars
            int borderWidth = 0;
            int headerHeight = 0;
            bool scrollBarVisible = false;
            // Scrollbar visibility is captured before the flag is written, so a toggle caused by
            // this change can be detected.
            if (fAutoResizeCols)
            {
                borderWidth  = GetEffectiveBorderWidth();
                headerHeight = GetHeaderAreaHeight();
                scrollBarVisible = GetVScrollBarVisible(headerHeight, borderWidth);
            }

            // order of first two operation is important!
            // set first value if value is true

            if (value)
            {
                // A flag turned on is written to the page before the totals update, so the row
                // already reads as visible when RowHeightOrVisibleChanged runs.
                switch (rowVisibleProp)
                {
                    case iGRowVisibleProp.Visible:
                        rowData.Visible = value;
                        break;
                    case iGRowVisibleProp.VisibleFiltered:
                        rowData.VisibleFiltered = value;
                        break;
                    default:
                        Debug.Assert(false, "Invalid rowVisibleProp value");
                        break;
                }
                page.SetRowData(rowNavigator.RowIndex, rowData);
            }

            // update visible vars
            bool rowVisibleBefore = false;
            bool rowVisibleAfter  = false;
            switch (rowVisibleProp)
            {
                case iGRowVisibleProp.Visible:
                    // The before state is rebuilt by flipping only the changed flag, which is
                    // valid because the early return guarantees the old value was !value. For
                    // example, a filtered-out row stays invisible on both sides when its Visible
                    // flag changes, so no totals move.
                    rowVisibleBefore = IsRowVisibleInternal(
                        !value, rowData.VisibleParentExpanded, rowData.VisibleFiltered);
                    rowVisibleAfter = IsRowVisibleInternal(
                        value, rowData.VisibleParentExpanded, rowData.VisibleFiltered);
                    break;
                case iGRowVisibleProp.VisibleFiltered:
                    rowVisibleBefore = IsRowVisibleInternal(
                        rowData.Visible, rowData.VisibleParentExpanded, !value);
                    rowVisibleAfter = IsRowVisibleInternal(
                        rowData.Visible, rowData.VisibleParentExpanded, value);
                    break;
                default:
                    Debug.Assert(false, "Invalid rowVisibleProp value");
                    break;
            }

            // The height is passed unchanged on both sides, so only the visibility transition
            // matters to RowHeightOrVisibleChanged.
            bool adjustScrollBars = RowHeightOrVisibleChanged(
                rowIndex, rowVisibleBefore, rowVisibleAfter,
                rowData.Height, rowData.Height,
                true);

            // set final value only if value is false
            if (!value)
            {
                // A flag turned off is written only after the totals update, so during that update
                // the row still reads as visible, matching the order used in SetRowData.
                switch (rowVisibleProp)
                {
                    case iGRowVisibleProp.Visible:
                        rowData.Visible = value;
                        break;
                    case iGRowVisibleProp.VisibleFiltered:
                        rowData.VisibleFiltered = value;
                        break;
                    default:
                        Debug.Assert(false, "Invalid rowVisibleProp value");
                        break;
                }
                page.SetRowData(rowNavigator.RowIndex, rowData);
            }

            // padding widths
            if (fAutoResizeCols
                && (scrollBarVisible != GetVScrollBarVisible(headerHeight, borderWidth)))
            {
                DoAutoResizeCols(0, 0, false, true, true);
            }

            // notify about row visible/invisible changing
            if (rowVisibleBefore != rowVisibleAfter)
            {
                // OnRowVisibleChanged: rowIndex
                iGRowVisibleChangedEventArgs args
                    = new iGRowVisibleChangedEventArgs(rowIndex, rowVisibleAfter);
                
                // The event fires only when the combined visibility changed, not whenever a single
                // flag changed. Its arguments carry the final visibility.
                OnRowVisibleChanged(args);
            }

            // recalc totals
            RecalcTotals();

            // Totals are recalculated before the final invalidation, so the redraw shows the new
            // totals.
            InvalidateGridAndAdjustScrollBarsIfRedraw(adjustScrollBars);
        }

        // **************************
        //        internal
        // **************************
        // CheckRowIndex
        internal void CheckRowIndex(int rowIndex)
        {
            // Valid indices are 0..fRowCount-1. With no rows, every index throws.
            if (rowIndex < 0 || rowIndex >= fRowCount)
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        // CheckRowIndexAndCount
        private void CheckRowIndexAndCount(int rowIndex, int count, string countParamName)
        {
            // A count of zero or less is rejected first and reported under the parameter name the
            // caller supplies.
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException(countParamName, "Value cannot be less than or equal to zero");
            }
            if (rowIndex < 0 || rowIndex >= fRowCount)
            {
                throw new ArgumentOutOfRangeException("rowIndex");
            }
            // The range must end within the rows. For example, with 10 rows, rowIndex 8 and count
            // 2 pass, but count 3 throws ArgumentException.
            if (rowIndex + count > fRowCount)
            {
                throw new ArgumentException("Invalid row index or count");
            }
        }

        // CheckRowHeight
        internal static void CheckRowHeight(int height)
        {
            // Zero is a valid height; only negative values throw. The parameter name reported is
            // "value", matching the property setters that call this.
            if (height < 0)
            {
                throw new ArgumentOutOfRangeException("value", "Height cannot be negative");
            }
        }

        // CheckRowData
        internal static void CheckRowData(int height, int level)
        {
            CheckRowHeight(height);
            CheckRowLevel(level);
        }

        internal static void CheckRowLevel(int level)
        {
            // Level 0 is the top level; GetParentRow returns null for it.
            if (level < 0)
            {
                throw new ArgumentOutOfRangeException("value", "Level cannot be negative");
            }
        }

        // SetRowLevel
        internal void SetRowLevel(int rowIndex, int value)
        {
            // The level is written straight to the page. Counters and viewport caches do not
            // depend on level, so only a redraw follows.
            CheckRowIndex(rowIndex);
            CheckRowLevel(value);

            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            fPages[rowNavigator.PageIndex].SetRowLevel(rowNavigator.RowIndex, value);

            if (fRedraw) // redraw all
            {
                Invalidate();
            }
        }

        // SetRowSortable
        internal void SetRowSortable(int rowIndex, bool value)
        {
            CheckRowIndex(rowIndex);

            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            // Setting the current sortable flag returns early, so fNotSortableRowCount stays in
            // step with the stored flags.
            if (fPages[rowNavigator.PageIndex].GetRowData(rowNavigator.RowIndex).Sortable
                == value)
            {
                return;
            }

            if (value)
            {
                fNotSortableRowCount--;
            }
            else
            {
                fNotSortableRowCount++;
            }

            // No invalidation follows, because sortability does not change what is drawn.
            fPages[rowNavigator.PageIndex].SetRowSortable(rowNavigator.RowIndex, value);
        }

        // SetRowSelectable
        internal void SetRowSelectable(int rowIndex, bool value)
        {
            CheckRowIndex(rowIndex);

            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            // The selectable flag is written only when it differs, and neither a redraw nor a
            // counter change follows.
            if (fPages[rowNavigator.PageIndex].GetRowData(rowNavigator.RowIndex).Selectable
                == value)
            {
                return;
            }
            fPages[rowNavigator.PageIndex].SetRowSelectable(rowNavigator.RowIndex, value);
        }

        // SetRowTreeButton
        internal void SetRowTreeButton(int rowIndex, iGTreeButtonState value)
        {
            CheckRowIndex(rowIndex);
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            // The tree button state is written without comparing it to the old one, and the whole
            // grid is invalidated when redrawing.
            fPages[rowNavigator.PageIndex].SetRowTreeButton(rowNavigator.RowIndex, value);

            if (fRedraw) // redraw all
            {
                Invalidate();
            }
        }

        // SetRowLevelAndExpanded
        internal void SetRowLevelAndExpandedInternal(int rowIndex, int level, bool expanded)
        {
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            // Neither index validation nor redraw is done here. Callers must supply a valid row
            // and redraw themselves.
            fPages[rowNavigator.PageIndex].SetRowLevelAndExpanded(rowNavigator.RowIndex, level, expanded);
        }

        // SetRowExpanded
        internal void SetRowExpandedInternal(int rowIndex, bool value)
        {
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            // Like SetRowLevelAndExpandedInternal, this writes only the expanded flag, with no
            // checks or invalidation.
            fPages[rowNavigator.PageIndex].SetRowExpanded(rowNavigator.RowIndex, value);
        }

        // SetRowCellStyle
        internal void SetRowCellStyle(int rowIndex, iGCellStyle value)
        {
            CheckRowIndex(rowIndex);
            // SetRowCellStyle validates the row and delegates, while the Internal form is for
            // callers that already checked the index.
            SetRowCellStyleInternal(rowIndex, value);
        }

        internal void SetRowCellStyleInternal(int rowIndex, iGCellStyle value)
        {
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            // The row's style is stored on its page record and the whole grid is invalidated when
            // redrawing.
            fPages[rowNavigator.PageIndex].SetRowCellStyle(rowNavigator.RowIndex, value);

            if (fRedraw) // redraw all
            {
                Invalidate();
            }
        }

        //****************************
        //          internal 
        //****************************
        // CheckCellIndices
        internal void CheckCellIndices(int rowIndex, int colIndex)
        {
            // The row is checked before the column, so an invalid row index is reported first.
            CheckRowIndex(rowIndex);
            CheckColIndex(colIndex);
        }

        // **************************
        //      GetCell data methods
        // **************************
        // GetCellDataInternal
        internal iGCellData GetCellDataInternal(int rowIndex, int colIndex)
        {
            // The index is not checked. The row is resolved through fRowsMap, and the page returns
            // the cell data for that slot and column.
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            return fPages[rowNavigator.PageIndex].GetCellData(rowNavigator.RowIndex, colIndex);
        }

        // GetCellData
        internal iGCellData GetCellData(int rowIndex, int colIndex)
        {
            // Checked counterpart of GetCellDataInternal.
            CheckCellIndices(rowIndex, colIndex);
            return GetCellDataInternal(rowIndex, colIndex);
        }

        // GetCellDataPublicSpanProps
        internal iGCellData GetCellDataPublicSpanProps(int rowIndex, int colIndex)
        {
            CheckCellIndices(rowIndex, colIndex);
            //
            iGCellData retVal = GetCellDataInternal(rowIndex, colIndex);
            // Stored spans below 1 are reported as 1, so callers never see values under 1. A cell
            // with a stored span of 0 therefore appears as a plain 1x1 cell here.
            if (retVal.SpanCols < 1) { retVal.SpanCols = 1; }
            if (retVal.SpanRows < 1) { retVal.SpanRows = 1; }
            return retVal;
        }

        // SetCellDataInternalAndInvalidateGrid
        internal void SetCellDataInternalAndInvalidateGrid(int rowIndex, int colIndex, iGCellData value)
        {
            // No index checks happen here; callers such as SetCellPatternAndInvalidateGrid
            // validate first.
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            fPages[rowNavigator.PageIndex].SetCellData(rowNavigator.RowIndex, colIndex, value);

            if (fRedraw) // redraw all
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Reconciles the span fields of cell data about to be written with what is stored. A cell
        /// whose stored spans are both at least 1 has any changed span validated and applied
        /// through the span routines. A cell with a stored span below 1 may only be written with
        /// 1x1 spans, which are replaced by the stored ones. Any other spans throw with the message
        /// that merged cells cannot overlap.
        /// </summary>
        private void CorrectCellPatternDataToSet(
            int rowIndex, int colIndex, ref iGCellData newCellData)
        {
            iGCellData oldCellData = GetCellDataInternal(rowIndex, colIndex);
            // Each span is applied only when it differs from the stored one. The Check call throws
            // before the Core call updates anything, so a rejected span leaves the cell as it was.
            if ((oldCellData.SpanCols >= 1) && (oldCellData.SpanRows >= 1))
            {
                if (newCellData.SpanCols != oldCellData.SpanCols)
                {
                    // correct newCellData data var
                    CheckCellSpanColsValueCanSet(
                        rowIndex, colIndex, newCellData.SpanCols);

                    // update data
                    SetCellSpanColsCore(rowIndex, colIndex, newCellData.SpanCols);
                }
                if (newCellData.SpanRows != oldCellData.SpanRows)
                {
                    // correct newCellData data var
                    CheckCellSpanRowsValueCanSet(
                        rowIndex, colIndex, newCellData.SpanRows);

                    // update data
                    SetCellSpanRowsCore(rowIndex, colIndex, newCellData.SpanRows);
                }
            }
            else
            {
                // For example, writing 1x1 data to a cell stored with spans 0 keeps the 0 values,
                // so the cell stays as it is. Writing 2x1 to such a cell throws.
                if ((newCellData.SpanCols == 1) && (newCellData.SpanRows == 1))
                {
                    // just preserve span props from old data
                    newCellData.SpanCols = oldCellData.SpanCols;
                    newCellData.SpanRows = oldCellData.SpanRows;
                }
                else
                {
                    // The exception is thrown before SetCellDataInternalAndInvalidateGrid runs, so
                    // nothing of the new cell data is stored.
                    throw new ArgumentException("Merged cells cannot overlap");
                }
            }
        }

        /// <summary>
        /// Replaces a cell's whole data. The index is checked first. If the cell takes part in the
        /// active sort by value, image index, style or draw type, the row may first be moved to
        /// keep the order. The spans are then reconciled at the row's new index, and the data is
        /// stored.
        /// </summary>
        internal void SetCellPatternAndInvalidateGrid(
            int rowIndex, int colIndex, iGCellData cellData)
        {
            // ensure values are right and prepare to set value
            CheckCellIndices(rowIndex, colIndex);

            // sort
            if (NeedIndexAdjustAfterValueChange(rowIndex, colIndex,
                iGSortType.Value
                | iGSortType.ImageIndex
                | iGSortType.Style
                | iGSortType.DrawType))
            {
                // rowIndex is passed by reference and comes back as the row's position after any
                // move, so the span checks and the write below target the moved row.
                OnCellSortParamChanged(ref rowIndex, colIndex, cellData);
            }

            // store known colSpan and rowSpan when they are changed
            CorrectCellPatternDataToSet(rowIndex, colIndex, ref cellData);

            // set value, notify and return new row index
            SetCellDataInternalAndInvalidateGrid(rowIndex, colIndex, cellData);
        }

        // OnCellSortParamChanged
        internal void OnCellSortParamChanged(
            ref int rowIndex, int colIndex, iGCellData newCellData)
        {
            // With no sort defined, nothing is compared and the row stays where it is.
            iGSortData[] sortData = iGSortObject.GetData(fSortObject);
            if (sortData == null)
            {
                return; // cell data so far is not used for sorting
            }

            // prepare cell data with the old one for a row
            iGCellData[] cellsDataOfRow = new iGCellData[fColCount];
            // The row's current cells are copied into a scratch array with the changed cell
            // substituted, so the neighbour comparison uses the future values before anything is
            // stored.
            GetRowCells(rowIndex, cellsDataOfRow);

            // replace old cell with the one containing the new value
            cellsDataOfRow[colIndex] = newCellData;

            // find if the order of rows must be adjusted
            bool needAdjustRowOrder = false;
            // The row is compared with the row above it, using the scratch cells as the second row
            // (2), and then with the row below it, using them as the first row (1). The second
            // comparison runs only if the first found no conflict.
            if (rowIndex > 0)
            {
                needAdjustRowOrder
                    = ! IsOrderOfTwoRowsRight(rowIndex - 1, rowIndex,
                                              sortData, cellsDataOfRow, 2);
            }
            // The first and last rows skip the comparison on the missing side. A single-row grid
            // never moves.
            if ((needAdjustRowOrder == false) && (rowIndex < fRowCount - 1))
            {
                needAdjustRowOrder
                    = ! IsOrderOfTwoRowsRight(rowIndex, rowIndex + 1,
                                              sortData, cellsDataOfRow, 1);
            }
            if (needAdjustRowOrder)
            {
                // move the row: get the kind of inserting first
                iGRowData rowData = GetRowDataInternal(rowIndex);
                // The insertion point is chosen from the row's type, its row style and the scratch
                // cells, taking the frozen row count and the frozen-row sorting setting into
                // account.
                int rowBefore = GetRowBeforeToInsert(rowData.Type, rowData.CellStyle,
                    cellsDataOfRow, rowIndex, fFrozenRowCount, fSortFrozenRows);

                // Now we are ready to move rows
                int dstRowIndex = GetDstIndexFromRowBefore(rowIndex, 1, rowBefore);
                MoveRowsInternal(rowIndex, 1, dstRowIndex);
                // The caller's index is updated to the destination, so later writes address the
                // moved row.
                rowIndex = dstRowIndex;
            }
        }

        /// <summary>
        /// Tells whether two rows compare as not descending, where cellsDataRowNo chooses which
        /// row's cells are taken from cellsData. 1 means row 1 uses the array and row 2 is read
        /// from its page; any other value means the reverse. Row styles always come from the pages.
        /// </summary>
        private bool IsOrderOfTwoRowsRight(
            int rowIndex1, int rowIndex2,
            iGSortData[] sortData, iGCellData[] cellsData, int cellsDataRowNo)
        {
            // rowStyle (cell style per row)
            iGRowNavigator rowNavigator1 = fRowsMap[rowIndex1];
            iGPage page1 = fPages[rowNavigator1.PageIndex];
            iGCellStyle rowStyle1 = page1.GetRowData(rowNavigator1.RowIndex).CellStyle;
            //
            iGRowNavigator rowNavigator2 = fRowsMap[rowIndex2];
            iGPage page2 = fPages[rowNavigator2.PageIndex];
            iGCellStyle rowStyle2 = page2.GetRowData(rowNavigator2.RowIndex).CellStyle;

            // The sort columns are compared in sortData order. A result above zero for any column
            // returns false. If no column compares above zero, true is returned.
            for (int i = 0; i < sortData.Length; i++)
            {
                int colIndex = sortData[i].ColIndex;
                iGCellData cellData1;
                iGCellData cellData2;
                if (cellsDataRowNo == 1)
                {
                    cellData1 = cellsData[colIndex];
                    cellData2 = page2.GetCellData(rowNavigator2.RowIndex, colIndex);
                }
                else
                {
                    cellData1 = page1.GetCellData(rowNavigator1.RowIndex, colIndex);
                    cellData2 = cellsData[colIndex];
                }

                // The row indices are passed twice and both trailing flags are false; the
                // comparer's result sign decides the order.
                if (iGCellsComparer.CompareCells(
                    this, sortData, i,
                    cellData1, cellData2,
                    rowStyle1, rowStyle2,
                    rowIndex1, rowIndex2, rowIndex1, rowIndex2,
                    false, false) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores a cell value and returns the row's index afterwards, which differs from the
        /// argument when sorting moved the row. When the value changes through a drop-down cell,
        /// the matching aux value and image index are also stored, and those writes may move the
        /// row again. Totals recalculation and scrolling into view are optional.
        /// </summary>
        internal int SetCellValueAndInvalidateGrid(
            int rowIndex, int colIndex, object value,
            bool ensureVisible, bool modifyAuxValueAndImageIndex,
            bool recalcTotals)
        {
            // ensure values are right and prepare to set value
            CheckCellIndices(rowIndex, colIndex);


            // sort
            if (NeedIndexAdjustAfterValueChange(rowIndex, colIndex, iGSortType.Value))
            {
                // clone the cell data for some changes in it
                iGCellData cellData = GetCellDataInternal(
                    rowIndex, colIndex);

                // change cloned cell data
                cellData.Value = value;

                // The sort check works on a modified copy of the stored cell data, so the row can
                // be repositioned before the value is actually written.
                OnCellSortParamChanged(ref rowIndex, colIndex, cellData);
            }


            // set main value

            // rowNavigator is not changed until row is moved
            // but if row is moved because of sorting then rowNavigator must 
            // be explicitly got here after row was moved
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            // The navigator is taken after any move, so the value lands in the moved row's slot.
            iGPage page = fPages[rowNavigator.PageIndex];

            // value
            page.SetCellValue(rowNavigator.RowIndex, colIndex, value);


            // modify aux value and image index if value changed by user
            if (modifyAuxValueAndImageIndex)
            {
                // The drop-down control and draw type are resolved from cell, row and column
                // styles together, using the row's current record.
                iGCellStyle cellStyle
                    = page.GetCellData(rowNavigator.RowIndex, colIndex).Style;
                iGCellStyle rowStyle
                    = page.GetRowData(rowNavigator.RowIndex).CellStyle;
                iGCellStyle colStyle
                    = fColDatas[colIndex].CellStyle;

                IiGDropDownControl dropDownControl
                    = GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle);
                iGCellDrawType drawType
                    = GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle);

                // For drop-down cells, the aux value is the drop-down item matching the value. The
                // image index is set only when an item was found, so a value with no item leaves
                // the image index unchanged.
                if (CanEditCellWithDropDown(drawType, dropDownControl))
                {
                    // The aux value returned by the drop-down is written through the checked
                    // setter, so it gets its own sort adjustment.
                    object auxValue = dropDownControl.GetItemByValue(value, false);

                    // auxValue
                    rowIndex = SetCellAuxValueAndInvalidateGrid(
                        rowIndex, colIndex, auxValue,
                        ensureVisible);

                    // imageIndex
                    if (auxValue != null)
                    {
                        // Each nested setter returns the possibly new row index, and rowIndex is
                        // reassigned each time, so totals, scrolling and the return value use the
                        // final position.
                        rowIndex = SetCellImageIndexAndInvalidateGrid(
                            rowIndex, colIndex,
                            dropDownControl.GetItemImageIndex(auxValue),
                            ensureVisible);
                    }
                }
            }


            // recalc totals

            if (recalcTotals) // recalc totals
            {
                RecalcTotals();
            }


            // EnsureVisibleRow

            if (ensureVisible)
            {
                // Scrolling into view uses the index after all moves.
                EnsureVisibleRow(rowIndex);
            }


            // redraw all
            if (fRedraw)
            {
                Invalidate();
            }

            // Callers must continue with this index rather than the one they passed.
            return rowIndex;
        }

        // SetCellAuxValue
        internal void SetCellAuxValueInternal(int rowIndex, int colIndex, object value)
        {
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            fPages[rowNavigator.PageIndex].SetCellAuxValue(
                rowNavigator.RowIndex, colIndex, value);
        }

        /// <summary>
        /// Stores a cell's aux value, moving the row first if that value affects the active sort.
        /// Sorting counts as affected when the sort uses aux values, or when it uses the draw type
        /// and the cell can be edited with a drop-down. Returns the row's final index.
        /// </summary>
        internal int SetCellAuxValueAndInvalidateGrid(int rowIndex, int colIndex, object value, bool ensureVisible)
        {
            // ensure values are right and prepare to set value
            CheckCellIndices(rowIndex, colIndex);


            // sort
            bool needSortAdjustment
                = NeedIndexAdjustAfterValueChange(
                    rowIndex, colIndex, iGSortType.AuxValue);
            // The drop-down test runs only when the aux-value sort check did not already ask for
            // adjustment.
            if (! needSortAdjustment)
            {
                // check if is editable cell by drop down control
                if (NeedIndexAdjustAfterValueChange(
                        rowIndex, colIndex, iGSortType.DrawType)
                    && CanEditCellWithDropDown(rowIndex, colIndex))
                {
                    needSortAdjustment = true;
                }
            }

            if (needSortAdjustment)
            {
                // clone the cell data for some changes in it
                iGCellData cellData
                    = GetCellDataInternal(rowIndex, colIndex);

                // change cloned cell data
                cellData.AuxValue = value;

                // rowIndex comes back as the row's final position, and SetCellAuxValueInternal
                // then resolves the navigator at that index.
                OnCellSortParamChanged(ref rowIndex, colIndex, cellData);
            }


            // set main value

            // rowNavigator is not changed until row is moved
            // but if row is moved because of sorting then rowNavigator must 
            // be explicitly got here after row was moved
            SetCellAuxValueInternal(rowIndex, colIndex, value);


            // redraw all
            if (fRedraw)
            {
                Invalidate();
            }

            // EnsureVisibleRow
            if (ensureVisible)
            {
                EnsureVisibleRow(rowIndex);
            }

            // This returned index is what SetCellValueAndInvalidateGrid continues with.
            return rowIndex;
        }

        // SetCellImageIndex
        internal void SetCellImageIndexInternal(int rowIndex, int colIndex, int value)
        {
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            fPages[rowNavigator.PageIndex].SetCellImageIndex(
                rowNavigator.RowIndex, colIndex, value);
        }

        /// <summary>
        /// Same pattern as the aux value setter: an optional row move when image indices take part
        /// in sorting, then the write at the new index, redraw, optional scrolling, and the final
        /// index returned.
        /// </summary>
        internal int SetCellImageIndexAndInvalidateGrid(int rowIndex, int colIndex, int value, bool ensureVisible)
        {
            // ensure values are right and prepare to set value
            CheckCellIndices(rowIndex, colIndex);

            
            // sort
            if (NeedIndexAdjustAfterValueChange(rowIndex, colIndex, iGSortType.ImageIndex))
            {
                // clone the cell data for some changes in it
                iGCellData cellData = GetCellDataInternal(
                    rowIndex, colIndex);

                // change cloned cell data
                cellData.ImageIndex = value;
                
                // The copied cell carries the new image index, so the neighbour comparison sees
                // the future value.
                OnCellSortParamChanged(ref rowIndex, colIndex, cellData);
            }


            // set main value

            // rowNavigator is not changed until row is moved
            // but if row is moved because of sorting then rowNavigator must 
            // be explicitly got here after row was moved
            SetCellImageIndexInternal(rowIndex, colIndex, value);


            // redraw all
            if (fRedraw)
            {
                Invalidate();
            }

            // EnsureVisibleRow
            if (ensureVisible)
            {
                EnsureVisibleRow(rowIndex);
            }

            // The returned index reflects any move caused by sorting.
            return rowIndex;
        }
        
        // SetCellStyle
        internal void SetCellStyleInternal(int rowIndex, int colIndex, iGCellStyle value)
        {
            iGRowNavigator rowNavigator = fRowsMap[rowIndex];
            fPages[rowNavigator.PageIndex].SetCellStyle(
                rowNavigator.RowIndex, colIndex, value);
        }

        /// <summary>
        /// Stores a cell style, repositioning the row first when styles take part in the active
        /// sort. Returns the row's final index.
        /// </summary>
        internal int SetCellStyleAndInvalidateGrid(int rowIndex, int colIndex, iGCellStyle value, bool ensureVisible)
        {
            // ensure values are right and prepare to set value
            CheckCellIndices(rowIndex, colIndex);


            // sort
            if (NeedIndexAdjustAfterValueChange(rowIndex, colIndex,
                iGSortType.Style))
            {
                // clone the cell data for some changes in it
                iGCellData cellData = GetCellDataInternal(
                    rowIndex, colIndex);

                // change cloned cell data
                cellData.Style = value;

                // rowIndex comes back updated, so the style is stored in the moved row.
                OnCellSortParamChanged(ref rowIndex, colIndex, cellData);
            }


            // set main value

            // rowNavigator is not changed until row is moved
            // but if row is moved because of sorting then rowNavigator must 
            // be explicitly got here after row was moved
            SetCellStyleInternal(rowIndex, colIndex, value);


            // redraw all
            if (fRedraw)
            {
                Invalidate();
            }

            // EnsureVisibleRow
            if (ensureVisible)
            {
                EnsureVisibleRow(rowIndex);
            }

            // Callers must use this index, since the row may now sit elsewhere.
            return rowIndex;
        }

        // SetCellSpanCols
        internal void SetCellSpanCols(int rowIndex, int colIndex, int value)
        {
            // Both the indices and the span value are validated before anything is read.
            CheckCellIndices(rowIndex, colIndex);
            CheckSpanColsValue(value);
            // Setting the current span returns without running the overlap check. A new value must
            // pass CheckCellSpanColsValueCanSet, which may throw, before SetCellSpanColsCore
            // changes any data.
            if (GetCellDataInternal(rowIndex, colIndex).SpanCols == value)
            {
                return;
            }

            // check if new spanCols value can be set
            CheckCellSpanColsValueCanSet(rowIndex, colIndex, value);

            // update data
            SetCellSpanColsCore(rowIndex, colIndex, value);
        }
    }
    #endregion
}
