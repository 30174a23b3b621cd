/*
 * Sorts the grid's rows, builds auto group rows from the grouping settings, handles expanding and
 * collapsing rows, and computes the bounds of the cells area. Sorting copies a slice of fRowsMap
 * into a map and orders runs of normal, sortable rows, either flat or by tree level. It then
 * writes the map back and remaps merged cells, selection, row keys and the current cell. Group
 * makes the pending group object the applied one and updates the cached column visibility.
 * RecreateGroupRows then removes the old group rows, re-sorts and inserts new group rows wherever
 * a group value changes. Expand and collapse spread through the VisibleParentExpanded flag of
 * descendant rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Security.AccessControl;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;


namespace EvteRio.Windows.iGridLib
{
    //------------------------------------------------ C L A S S: iGrid -------------------------------------------------------------------

    /// <summary>
    /// Represents the iGrid grid control. Allows you to display and edit tabular data.
    /// </summary>
    public partial class iGrid : Control, ISupportInitialize
    {
        #region Implementation

        #region Sorting/Grouping

        /// <summary>
        /// Reports whether the column data has CustomGrouping set. When it does,
        /// GetCustomGroupValuesIfExist asks the CustomGroupValue event for each row's group value
        /// instead of using cell data.
        /// </summary>
        internal bool CustomGroupValuesExist(int colIndex)
        {
            return fColDatas[colIndex].CustomGrouping;
        }

        /// <summary>
        /// Builds an array with one slot per grid row, indexed by the current row index, holding
        /// the value the CustomGroupValue event returns for each normal row. Group and other
        /// special rows keep null. Returns null when the column has no custom grouping, so callers
        /// can test the result directly. Each call raises the event once per normal row.
        /// </summary>
        internal object[] GetCustomGroupValuesIfExist(int colIndex)
        {
            if (CustomGroupValuesExist(colIndex))
            {
                object[] aCustomGroupValues = new object[fRowCount];
                for (int i = fRowCount - 1; i >= 0; i--)
                {
                    if (GetRowDataInternal(i).Type == iGRowType.Normal)
                    {
                        aCustomGroupValues[i] = DoCustomGroupValue(i, colIndex);
                    }
                }
                return aCustomGroupValues;
            }
            return null;
        }

        /// <summary>
        /// The grid counts as sorted when either the sort object or the applied group object has at
        /// least one entry. A null object and a Count of zero both mean no order from that source.
        /// </summary>
        private bool IsGridSorted()
        {
            return (fSortObject != null && fSortObject.Count != 0) || (fLastGroupObject != null && fLastGroupObject.Count != 0);
        }

        // return value > 0 : just "return value"
        // retirn value <= 0 : bitwise complement gives the index of the first element which is larger than the searched value
        private int GetRowBeforeToInsert(iGRowType rowType, iGCellStyle rowStyle, iGCellData[] cells, int oldPos,
            int frozenRowCount, bool sortFrozenRows)
        {
            // Special rows and unsorted grids keep the caller's position. A new row is placed by
            // sort order only when it is a normal row and some sort or group order is active.
            if (rowType != iGRowType.Normal)
            {
                return oldPos;
            }
            if (!IsGridSorted())
            {
                return oldPos;
            }
            int indexBeg;
            // With sortFrozenRows the whole grid is searched. Otherwise frozen rows keep their
            // place and the search covers only the rows from frozenRowCount on.
            if (sortFrozenRows)
            {
                indexBeg = 0;
            }
            else
            {
                // When every row is frozen there is nothing sortable to search, so the new row
                // goes at the end; for example, 3 rows with 3 frozen gives position 3.
                if (fRowCount <= frozenRowCount)
                {
                    return fRowCount;
                }
                indexBeg = frozenRowCount;
            }
            // The comparer carries the new row's style and cells, and iGRowNavigator.Empty is the
            // search key standing for that row. Existing rows are therefore compared with the
            // pending row without inserting it first.
            IComparer<iGRowNavigator> comp = new iGRowNavigatorComparer(this, iGSortObject.GetData(fSortObject), rowStyle, cells);
            // Array.BinarySearch over a sub-range still returns indexes counted from the start of
            // fRowsMap. When no element compares equal, it returns the complement of the first
            // larger element's index, and ~ turns that back into a position. Example: 10 rows with
            // 3 frozen are searched over indexes 3..9, and a row that falls between rows 5 and 6
            // yields 6.
            return ~(Array.BinarySearch(fRowsMap, indexBeg, fRowCount - indexBeg, iGRowNavigator.Empty, comp));
        }

        /// <summary>
        /// Merged cells are checked before the sort settings change, so a rejected call leaves the
        /// settings untouched. Rows are reordered and the header repainted only when DoDefaultSort
        /// reports a change. With invokeSort false, only the settings and header change and the
        /// rows keep their order.
        /// </summary>
        internal void DoDefaultSortInternal(int colOrder, int colCount, Keys keyModifiers, iGSortOrder sortOrder, bool invokeSort)
        {
            CheckSortGroupBreakMergedCells();
            if (SortObject.DoDefaultSort(colOrder, colCount, keyModifiers, sortOrder))
            {
                if (invokeSort)
                {
                    SortInternal();
                }
                InvalidateHeaderIfRedraw();
            }
        }

        /// <summary>
        /// Vertically merged cells span consecutive rows, which reordering would pull apart. The
        /// public sort and group entry points call this check first, and it throws while any such
        /// merge exists.
        /// </summary>
        private void CheckSortGroupBreakMergedCells()
        {
            if (fMergedCellCountVert > 0)
            {
                throw new InvalidOperationException("Sorting/grouping cannot break cells merged vertically");
            }
        }

        /// <summary>
        /// Performs sorting in grid contents specified by the sorting column parameters.
        /// </summary>
        public void Sort()
        {
            CheckSortGroupBreakMergedCells();
            SortInternal();
        }

        /// <summary>
        /// Sorts the portion of grid contents specified by the actual sorting column parameters.
        /// </summary>
        /// <param name="rowIndex">The zero-based index of a row which is the first row to start sorting at.</param>
        /// <param name="rowCount">The number of displayable rows to be sorted including <paramref name="rowIndex"/> row.</param>
        public void Sort(int rowIndex, int rowCount)
        {
            // The range is validated before the merged-cell check, so a bad index or count throws
            // first.
            CheckRowIndexAndCount(rowIndex, rowCount, "rowCount");
            CheckSortGroupBreakMergedCells();
            SortInternal(rowIndex, rowCount);
        }

        /// <summary>
        /// Resolves the key to a row index and delegates, so the same range and merge checks apply
        /// as for the index overload.
        /// </summary>
        public void Sort(string rowKey, int rowCount)
        {
            Sort(RowKeyToIndex(rowKey, true), rowCount);
        }

        /// <summary>
        /// Performs sorting work.
        /// </summary>
        private void SortInternal()
        {
            // A whole-grid sort passes every row; SortInternalCore still leaves frozen rows out
            // unless fSortFrozenRows is set.
            SortInternal(0, fRowCount);
        }

        /// <summary>
        /// Performs sorting work for the specified row range.
        /// </summary>
        private void SortInternal(int rowIndex, int rowCount)
        {
            // BeforeContentsSorted and AfterContentsSorted are raised even when nothing moves,
            // since SortInternalCore decides that. The group data and map returned by the core are
            // discarded here.
            OnBeforeContentsSorted(EventArgs.Empty);
            iGSortData[] groupData = default(iGSortData[]);
            iGRowNavigatorMapItem[] map = default(iGRowNavigatorMapItem[]);
            SortInternalCore(rowIndex, rowCount, out groupData, false, out map);
            OnAfterContentsSorted(EventArgs.Empty);
            // Reordering may have changed which row is under the mouse pointer, so mouse-move
            // handling runs again for the current pointer position.
            ProcessMouseMove();
        }

        /// <summary>
        /// Performs sorting work.
        /// </summary>
        private void SortInternalCore(int rowIndex, int rowCount, out iGSortData[] groupData, bool isGrouping, out iGRowNavigatorMapItem[] map)
        {
            // An active search-as-you-type refers to row positions, which are about to change, so
            // it is cancelled first.
            CancelSearchAsType();
            // Both outputs stay null when nothing is sorted: zero rows, no sort or group order, or
            // a range wholly inside the frozen rows. CreateAutoGroupRows returns early on a null
            // map.
            groupData = null;
            map = null;
            if (rowCount > 0)
            {
                if (IsGridSorted())
                {
                    // the grid is sorted or grouped
                    iGSortData[] sortData;
                    // Produces the comparison keys from the applied group object and the sort
                    // object in sortData. It also produces groupData, which CreateAutoGroupRows
                    // reads as one entry per group level.
                    iGSortObject.GetData(fLastGroupObject, fSortObject, true, isGrouping, isGrouping, out sortData, out groupData);
                    iGRowNavigatorMapComparer compNormalRows = new iGRowNavigatorMapComparer(this, sortData, isGrouping);

                    if (!fSortFrozenRows && rowIndex < fFrozenRowCount)
                    {
                        // we do not want to sort the frozen rows
                        if (rowIndex + rowCount <= fFrozenRowCount)
                        {
                            // all the rows (rowIndex, ..., rowIndex + rowCount - 1) are inside the frozen rows region
                            // there are no more rows to sort with non-frozen rows
                            return;
                        }
                        // Trims the frozen part off the range. Example: with rowIndex 1, rowCount
                        // 5 and 3 frozen rows, rowCount becomes 5 - (3 - 1) = 3 and rowIndex
                        // becomes 3. Rows 3..5 are sorted, and rows 1..2 keep their place.
                        rowCount -= fFrozenRowCount - rowIndex;
                        rowIndex = fFrozenRowCount;
                        // there are more rows to sort with non-frozen rows
                    }

                    // make rowcount rows to be sorted
                    map = iGRowNavigatorMapItem.FromRowNavigatorArray(fRowsMap, rowIndex, rowCount);

                    // if sorting by tree levels keep a copy of the map
                    iGRowNavigatorMapItem[] lastMap = null;
                    iGHierarchicalRowNavigatorComparer hierarchicalRowNavigatorComparer = null;
                    // Hierarchical sorting moves whole subtrees by copying blocks from lastMap
                    // into the map. Reading and writing one array would overwrite rows not yet
                    // moved, so a second copy is kept.
                    if (fSortByLevels)
                    {
                        lastMap = new iGRowNavigatorMapItem[rowCount];
                        Array.Copy(map, lastMap, rowCount);
                        hierarchicalRowNavigatorComparer = new iGHierarchicalRowNavigatorComparer(compNormalRows);
                    }

                    // These counts cover the whole grid, so any group or non-sortable row switches
                    // to the segmented path. That path sorts each run of normal, sortable rows on
                    // its own and leaves the special rows fixed as separators.
                    if (fGroupRowCount > 0 || fNotSortableRowCount > 0)
                    {
                        // there are some special rows (group or notSortable) in sorted rows
                        // maximum number of rows to be sorted
                        int curBeg = 0;
                        int endIndex = rowCount - 1;
                        // Starts as a default row so the skip test below has a value even before
                        // the scan reads a row.
                        iGRowData rowData = new iGRowData();
                        while (curBeg <= endIndex)
                        {
                            int ind = curBeg;
                            for (; ind <= endIndex; ind++)
                            {
                                // The map has not been written back yet, so map slot ind still
                                // holds grid row rowIndex + ind, and its row data decides where
                                // the run ends.
                                rowData = GetRowDataInternal(rowIndex + ind);
                                if (rowData.Type != iGRowType.Normal || !rowData.Sortable)
                                {
                                    // group row => not sortable
                                    // explicity not sortable one
                                    break;
                                }
                            }
                            // [curBeg .. ind-1] to be sorted
                            // if more than one row to sort
                            if (ind - curBeg > 1)
                            {
                                // Example: seven rows with a group row at local slot 3 sort slots
                                // 0..2, skip slot 3, then sort slots 4..6. A run of a single row
                                // needs no sorting.
                                if (fSortByLevels)
                                {
                                    int sortedCount;
                                    // The hierarchical sort starts at the level of the run's first
                                    // row and orders the rows at that level as siblings.
                                    SortNormalRowsHierarchically(curBeg, ind - curBeg, GetRowDataInternal(rowIndex + curBeg).Level, out sortedCount, map, lastMap, hierarchicalRowNavigatorComparer, compNormalRows);
                                }
                                else
                                {
                                    Array.Sort(map, curBeg, ind - curBeg, compNormalRows);
                                }
                            }
                            // When the scan runs off the end, rowData is the last normal row, so
                            // nothing is skipped and curBeg passes endIndex, ending the loop. When
                            // the scan stopped at a special row, that row is stepped over.
                            curBeg = ind;
                            if (rowData.Type != iGRowType.Normal || !rowData.Sortable)
                            {
                                // skip the non sortable row
                                curBeg++;
                            }
                        }
                    }
                    else
                    {
                        if (fSortByLevels)
                        {
                            int sortedCount;
                            SortNormalRowsHierarchically(0, rowCount, GetRowDataInternal(rowIndex).Level, out sortedCount, map, lastMap, hierarchicalRowNavigatorComparer, compNormalRows);
                        }
                        else
                        {
                            Array.Sort(map, compNormalRows);
                        }
                    }
                    // put rows[rowIndex .. rowIndex + rowCount] back to fRowsMap
                    iGRowNavigatorMapItem.SetRowNavigatorArray(map, fRowsMap, rowIndex);

                    // The merged-cell, selected-cell and selected-row collections store row
                    // indexes. Each is remapped with the same map and rowIndex before anything
                    // reads it again.
                    fMergedCells.OnSort(map, rowIndex);
                    fSelectedCells.OnSort(map, rowIndex);
                    fSelectedRows.OnSort(map, rowIndex);
                    // The remembered cell-mode selection row index no longer points at the same
                    // row after reordering, so it is reset to -1.
                    fLastSelectedInCellModeRowIndex = -1;

                    // we need rebuilt the _rowKeys since the rows are more likely not ordered in "normal" way
                    if (fRowKeys.SomeKeysDefined())
                    {
                        // Keys are tied to row indexes, which reordering changes, so every row
                        // that has a key is registered again at its new index.
                        for (int i = 0; i < fRowCount; i++)
                        {
                            string rowKey = GetRowDataInternal(i).Key;
                            if (iGKeyManager.IsKeySpecified(rowKey))
                            {
                                fRowKeys.SetItemIndexForKey(i, rowKey);
                            }
                        }
                    }

                    if (fRedraw)
                    {
                        // Rows now sit at different positions, so the scroll bars and the cached
                        // first visible row of the viewport are recomputed before repainting.
                        AdjustScrollBars();
                        NullViewportFirstRowVars();
                        AdjustViewportFirstRowVars_Plus(0);
                        Invalidate();
                    }

                    // The current cell is moved last, after fRowsMap and the selection collections
                    // already reflect the new order.
                    CurCellOnSort(map, rowIndex);
                }
            }
        }

        /// <summary>
        /// Orders the rows of one tree level within curMap, keeping each row together with the rows
        /// below it. Walking forward from localRowIndex, deeper rows go to a recursive call that
        /// reports how many rows that subtree covers. A shallower row ends the level, and each row
        /// at the same level closes the previous sibling's block. sortedCount returns how many rows
        /// were covered from localRowIndex.
        /// </summary>
        private void SortNormalRowsHierarchically(int localRowIndex, int localRowCount, int rowLevel, out int sortedCount, iGRowNavigatorMapItem[] curMap, iGRowNavigatorMapItem[] lastMap, iGHierarchicalRowNavigatorComparer hierarchicalRowNavigatorComparer, iGRowNavigatorMapComparer rowNavigatorMapComparer)
        {
            List<iGHierarchicalRowNavigator> siblings = new List<iGHierarchicalRowNavigator>();
            // date from 'localRowIndex' are at one level
            // localRowCount is the number of such rows
            int curIndex;
            bool subNodesExist = false;
            int curBeg = localRowIndex;
            for (curIndex = localRowIndex + 1; curIndex < localRowIndex + localRowCount; curIndex++)
            {
                // check the level of next row
                int newLevel = GetRowDataInternal(curIndex).Level;
                // Example with levels 0,1,1,0,1 from slot 0: the call for slot 1 collects siblings
                // at slots 1 and 2, stops at slot 3 and reports 2 rows. curIndex becomes 1 + 2 - 1
                // = 2, and the loop step lands on slot 3, the next row at this level.
                if (newLevel > rowLevel)
                {
                    int newLocalRowCount;
                    // current node has subnode
                    SortNormalRowsHierarchically(curIndex, localRowCount - (curIndex - localRowIndex), newLevel, out newLocalRowCount, curMap, lastMap, hierarchicalRowNavigatorComparer, rowNavigatorMapComparer);
                    // in normalized view the subnodes are always sorted immediately after the parent node
                    // so the last row has index equal to curIndex - 1 + localRowCount
                    curIndex += newLocalRowCount - 1;
                    subNodesExist = true;
                }
                else if (newLevel < rowLevel)
                {
                    break;
                }
                else
                {
                    // The previous sibling's block runs from curBeg to curIndex - 1. The navigator
                    // stores the block's start slot and the count of rows under it, excluding the
                    // sibling itself; in the example, the level-0 row at slot 0 gets a count of 2.
                    siblings.Add(new iGHierarchicalRowNavigator(curMap[curBeg], curBeg, curIndex - curBeg - 1));
                    curBeg = curIndex;
                }
            }
            // Closes the last sibling, whose block ends where the scan stopped; a row with nothing
            // under it gets a count of 0.
            siblings.Add(new iGHierarchicalRowNavigator(curMap[curBeg], curBeg, curIndex - curBeg - 1));

            // A single row at this level needs no ordering. Without subtrees, the rows are sorted
            // in place and copied to lastMap, so an enclosing level reads the latest order. With
            // subtrees, whole blocks are reordered instead.
            if (curIndex - localRowIndex > 1)
            {
                // if sibling nodes exist have to sort them
                if (subNodesExist)
                {
                    SortNormalRowsHierarchically(siblings, curMap, lastMap, hierarchicalRowNavigatorComparer);
                }
                else
                {
                    Array.Sort(curMap, localRowIndex, curIndex - localRowIndex, rowNavigatorMapComparer);
                    Array.Copy(curMap, localRowIndex, lastMap, localRowIndex, curIndex - localRowIndex);
                }
            }

            sortedCount = curIndex - localRowIndex;
        }

        /// <summary>
        /// Sorts sibling blocks by their top rows with the hierarchical comparer, then rebuilds the
        /// range. Each block of Count + 1 rows is copied from lastMap, where its inner levels are
        /// already sorted, into curMap one after another from the first block's old start. Example:
        /// blocks at slot 0 (3 rows) and slot 3 (2 rows) that swap order put the second block at
        /// slots 0..1 and the first at slots 2..4.
        /// </summary>
        private void SortNormalRowsHierarchically(List<iGHierarchicalRowNavigator> nodes, iGRowNavigatorMapItem[] curMap, iGRowNavigatorMapItem[] lastMap, iGHierarchicalRowNavigatorComparer hierarchicalRowNavigatorComparer)
        {
            if (nodes.Count == 0)
            {
                return;
            }
            // Siblings were added in scan order, so before sorting the first node holds the lowest
            // start slot of the range.
            int startIndex = nodes[0].RowIndexBefore;
            int curIndex = startIndex;
            nodes.Sort(hierarchicalRowNavigatorComparer);
            for (int i = 0; i < nodes.Count; i++)
            {
                // copy sorted subnodes
                Array.Copy(lastMap, nodes[i].RowIndexBefore, curMap, curIndex, nodes[i].Count + 1);
                curIndex += (nodes[i].Count + 1);
            }
            // The rebuilt range is mirrored into lastMap so the next level up copies blocks in
            // their new inner order.
            Array.Copy(curMap, startIndex, lastMap, startIndex, curIndex - startIndex);
        }

        protected internal virtual void OnCustomSort(iGCustomSortEventArgs e)
        {
            if (CustomSort != null)
            {
                CustomSort(this, e);
            }
        }

        #endregion

        #region Grouping

        /// <summary>
        /// A column counts as grouped only when the applied group object gives it an order other
        /// than None. Pending changes in fGroupObject do not count until Group runs.
        /// </summary>
        private bool IsColGrouped(int colIndex)
        {
            return fLastGroupObject != null && (fLastGroupObject.fParams[colIndex].SortOrder != iGSortOrder.None);
        }

        /// <summary>
        /// Performs grouping in grid contents specified by the grouping column parameters.
        /// </summary>
        public void Group()
        {
            // Stay-sorted mode, a tree column other than the first, and vertical merges are all
            // rejected before BeforeContentsGrouped is raised, so a rejected call raises no
            // events.
            if (fStaySorted)
            {
                throw new InvalidOperationException("Cannot create group rows in stay sorted mode");
            }

            if (IsTreeColSpecified())
            {
                throw new InvalidOperationException("Cannot create group rows when the tree column is different from the first");
            }

            CheckSortGroupBreakMergedCells();

            OnBeforeContentsGrouped(EventArgs.Empty);

            // Mouse state and search-as-you-type refer to rows that are about to be removed and
            // inserted, so both are reset first.
            EmptyMouse();
            CancelSearchAsType();

            int colRemovedCount, colAddedCount;
            // The pending settings are applied before rows are rebuilt, because RecreateGroupRows
            // sorts and groups by fLastGroupObject.
            AdjustLastGroupObject(out colRemovedCount, out colAddedCount);
            ReAdjustGroupBoxColHdrWidthsWhenRequired();

            // With no rows, only the column layout changes and no group rows are built.
            if (fRowCount != 0)
            {
                RecreateGroupRows();

                if (!fCurCell.IsEmpty)
                {
                    EnsureVisibleRow(fCurCell.RowIndex);
                }
            }

            // OnResizeCol is always included. Columns added to grouping add OnShowCol, and columns
            // removed from grouping add OnHideCol. The header and footer flags given to
            // DoAutoResizeCols are the negation of whether the auto-height calls below react to
            // these events.
            iGAutoHeightEvents evnts = iGAutoHeightEvents.OnResizeCol;
            if (colAddedCount > 0)
            {
                evnts |= iGAutoHeightEvents.OnShowCol;
            }
            if (colRemovedCount > 0)
            {
                evnts |= iGAutoHeightEvents.OnHideCol;
            }
            if (fAutoResizeCols)
            {
                DoAutoResizeCols(0, 0, true, !ShallHeaderAutoHeightOnEvent(evnts), !ShallFooterAutoHeightOnEvent(evnts));
            }
            AutoHeightHeaderOnEvent(evnts, true);
            AutoHeightFooterOnEvent(evnts, true);

            OnAfterContentsGrouped(EventArgs.Empty);
        }

        /// <summary>
        /// Resets the pending group settings to the applied ones. With nothing applied yet, the
        /// pending object is emptied by setting Count to 0.
        /// </summary>
        private void SetGroupObjPropsFromLastGroupObj()
        {
            if (fLastGroupObject == null)
            {
                GroupObject.Count = 0;
                return;
            }
            fLastGroupObject.CopyPropertiesTo(GroupObject);
        }

        /// <summary>
        /// The sort object is created only on first need, with one entry per column.
        /// </summary>
        private void AdjustSortObject()
        {
            if (fSortObject == null)
            {
                fSortObject = new iGSortObject(fColCount, this, false);
            }
        }

        /// <summary>
        /// Compares the applied and pending group settings column by column and updates the cached
        /// visible-column count, last visible column and visible width step by step. It then copies
        /// the pending settings into fLastGroupObject. colRemovedCount counts columns leaving
        /// grouping, and colAddedCount counts columns joining it. When fGroupObject is null,
        /// nothing changes and both counts stay 0.
        /// </summary>
        private void AdjustLastGroupObject(out int colRemovedCount, out int colAddedCount)
        {
            colRemovedCount = colAddedCount = 0;

            if (fGroupObject != null)
            {
                AdjustSortObject();

                int changedColCount = 0;
                int curColIndex;
                bool lastVisibleColChanged = false;
                for (curColIndex = 0; curColIndex < fColCount; curColIndex++)
                {
                    // Without an applied group object, every column starts as ungrouped.
                    iGSortOrder oldSortOrder = (fLastGroupObject != null ? fLastGroupObject.fParams[curColIndex].SortOrder : iGSortOrder.None);
                    if ((oldSortOrder != iGSortOrder.None) && (fGroupObject.fParams[curColIndex].SortOrder == iGSortOrder.None))
                    {
                        // A column leaving grouping that passes IsColVisible without
                        // ShowWhenGrouped is added to the visible count and width. It becomes the
                        // last visible column if its display order comes after the current one's.
                        if (IsColVisible(fColDatas[curColIndex].Visible, fColDatas[curColIndex].ShowWhenGrouped, curColIndex, false)
                            && !fColDatas[curColIndex].ShowWhenGrouped)
                        {
                            // column not grouping any more - incrementing fVisibleColumns
                            if (fLastVisibleColIndex < 0 || GetColOrder(curColIndex) > GetColOrder(fLastVisibleColIndex))
                            {
                                fLastVisibleColIndex = curColIndex;
                            }
                            fVisibleColCount++;
                            fVisibleColsWidthPlusGroupObjectLevelArea += fColDatas[curColIndex].Width;
                        }
                        // Each grouped column adds one fLevelIndent to the width total, whatever
                        // its visibility; grouping by two columns adds 2 * fLevelIndent.
                        fVisibleColsWidthPlusGroupObjectLevelArea -= fLevelIndent;
                        colRemovedCount++;
                        changedColCount++;
                    }
                    else if ((oldSortOrder == iGSortOrder.None) && (fGroupObject.fParams[curColIndex].SortOrder != iGSortOrder.None))
                    {
                        // column started grouping - decrementing fVisibleColumns
                        if (IsColVisible(fColDatas[curColIndex].Visible, fColDatas[curColIndex].ShowWhenGrouped, curColIndex, false)
                            && !fColDatas[curColIndex].ShowWhenGrouped)
                        {
                            // Removing the last visible column cannot be handled step by step, so
                            // a flag defers a full GetLastVisibleColIndex scan until every column
                            // has been processed.
                            if (curColIndex == fLastVisibleColIndex)
                            {
                                lastVisibleColChanged = true;
                            }
                            fVisibleColCount--;
                            fVisibleColsWidthPlusGroupObjectLevelArea -= fColDatas[curColIndex].Width;
                        }
                        fVisibleColsWidthPlusGroupObjectLevelArea += fLevelIndent;
                        colAddedCount++;
                        changedColCount++;
                    }
                }

                if (fLastGroupObject == null)
                {
                    fLastGroupObject = new iGSortObject(fColCount, this, true);
                }
                // fLastGroupObject is created on first use and then overwritten with the pending
                // settings, which become the applied grouping.
                fGroupObject.CopyPropertiesTo(fLastGroupObject);

                if (lastVisibleColChanged)
                {
                    fLastVisibleColIndex = GetLastVisibleColIndex();
                }

                if (changedColCount > 0)
                {
                    if (fAutoResizeCols)
                    {
                        // With auto-resize on, the stored old column widths are cleared because
                        // the set of grouped columns changed.
                        NullOldColWidths();
                    }

                    InvalidateGridAndAdjustScrollBarsIfRedraw();
                }
            }
        }

        /// <summary>
        /// Removes every auto group row and puts the other rows back at level 0 with visible,
        /// expanded parents. After each removal the index is decremented, so the row that moved
        /// into the freed slot is examined too while fRowCount shrinks.
        /// </summary>
        private void ClearAutoGroupRows()
        {
            for (int curRowIndex = 0; curRowIndex < fRowCount; curRowIndex++)
            {
                if (GetRowDataInternal(curRowIndex).Type == iGRowType.AutoGroupRow)
                {
                    RemoveRowRange(curRowIndex, 1);
                    curRowIndex--;
                }
                else
                {
                    SetRowVisibleParentExpandedInternal(curRowIndex, true, true);
                    SetRowLevelAndExpandedInternal(curRowIndex, 0, true);
                }
            }
        }

        /// <summary>
        /// Walks the sorted rows after the frozen ones and inserts auto group rows wherever a group
        /// column's value differs from the previous displayable row. groupData holds one entry per
        /// level, and rowNavMap supplies each row's InitialRowIndex for comparisons and custom
        /// group values. Every data row is then set to level groupData.Length, below the deepest
        /// group row.
        /// </summary>
        private void CreateAutoGroupRows(iGSortData[] groupData, iGRowNavigatorMapItem[] rowNavMap)
        {
            if (groupData == null || groupData.Length == 0 || rowNavMap == null)
            {
                return;
            }

            // All inserted group rows copy this one pattern, whose visibility, type, expansion,
            // height and tree button come from the grid defaults.
            iGRowPattern autoGroupRowPattern = new iGRowPattern();

            autoGroupRowPattern.fRowData.Visible = true;
            autoGroupRowPattern.fRowData.Type = iGRowType.AutoGroupRow;
            autoGroupRowPattern.fRowData.Expanded = fDefaultAutoGroupRowExpanded;
            autoGroupRowPattern.fRowData.Height = fDefaultAutoGroupRowHeight;
            autoGroupRowPattern.fRowData.TreeButton = fDefaultAutoGroupRowTreeButton;

            int groupDataLength = groupData.Length;
            int rowMapIndex = 0;
            int oldRowIndex = rowNavMap[rowMapIndex].InitialRowIndex;

            // iterate for all non-frozen rows
            iGRowNavigator prevRowNav = default(iGRowNavigator);
            iGPage prevPage = null;
            iGCellStyle prevRowStyle = null;
            int prevRowIndex = 0;

            bool firstIt = true;
            int groupIndex = 0;
            int curRowIndex = fFrozenRowCount;
            // Frozen rows are never grouped, so the scan starts after them. curRowIndex
            // is a grid row index and grows by the group rows inserted.
            while (curRowIndex < fRowCount)
            {
                iGRowNavigator rowNav = fRowsMap[curRowIndex];
                iGPage page = fPages[rowNav.PageIndex];
                iGRowData rowData = page.GetRowData(rowNav.RowIndex);

                if (IsRowDisplayable(rowData.Visible, rowData.VisibleFiltered))
                {
                    // if displayable
                    iGCellStyle rowStyle = rowData.CellStyle;

                    bool groupsChanged = false;

                    // The first displayable row always opens a full set of groups, one per level,
                    // with groupIndex 0.
                    if (firstIt)
                    {
                        // index == 0 -> the first group must have been changed
                        groupsChanged = true;
                        firstIt = false;
                    }
                    else
                    {
                        // loop between all column gorups
                        for (int sortDataIndex = 0; sortDataIndex < groupDataLength; sortDataIndex++)
                        {
                            // get the column index
                            int curColIndex = groupData[sortDataIndex].ColIndex;
                            // get the data of the row navigator specified by the column index
                            iGCellData curRowColData = page.GetCellData(rowNav.RowIndex, curColIndex);
                            // get the data of the previous row navigator specified by the column index
                            iGCellData oldRowColData = prevPage.GetCellData(prevRowNav.RowIndex, curColIndex);

                            oldRowIndex = rowNavMap[rowMapIndex].InitialRowIndex;

                            // Group columns are compared from the outermost level inward; the
                            // first difference sets groupIndex, and only that level and deeper
                            // ones get new group rows. Example with groups on A then B: rows
                            // (a1,b1), (a1,b2) and (a2,b1) get two group rows before the first,
                            // one for B before the second, and two before the third.
                            if (iGCellsComparer.CompareCells(this, groupData, sortDataIndex,
                                curRowColData, oldRowColData, rowStyle, prevRowStyle, curRowIndex,
                                prevRowIndex, oldRowIndex, rowNavMap[rowMapIndex - 1].InitialRowIndex, true, true) != 0)
                            {
                                // cell text is different : create more group rows
                                groupIndex = sortDataIndex;
                                groupsChanged = true;
                                break;
                            }
                        }
                    }

                    // The inserted rows push the current data row down by groupDataLength -
                    // groupIndex, so curRowIndex is advanced to keep pointing at it.
                    if (groupsChanged)
                    {
                        // insert row count depends on groupIndex
                        InsertAutoGroupRows(curRowIndex, oldRowIndex, groupIndex, groupData, autoGroupRowPattern);
                        // add inserted rows
                        curRowIndex += (groupDataLength - groupIndex);
                    }

                    // Previous-row values are taken only from displayable rows, so hidden or
                    // filtered rows never start a group.
                    prevRowNav = rowNav;
                    prevPage = page;
                    prevRowStyle = rowStyle;
                    prevRowIndex = curRowIndex;
                }

                // Every row reaching this point, displayable or not, is placed at the deepest
                // level. With collapsed defaults, it is also hidden under its collapsed group row.
                if (!fDefaultAutoGroupRowExpanded)
                {
                    SetRowVisibleParentExpandedInternal(curRowIndex, false, true);
                }
                SetRowLevelAndExpandedInternal(curRowIndex, groupDataLength, fDefaultAutoGroupRowExpanded);
                // next cycle to be done
                curRowIndex++;
                // rowMapIndex counts only rows that existed before insertion. It stays on the map
                // entry of the row at curRowIndex while inserted group rows push the grid
                // index ahead.
                rowMapIndex++;
            }
        }

        /// <summary>
        /// Inserts groupData.Length - groupIndex group rows before rowBefore and fills them from
        /// the data row that now follows them at lastIndex. They are filled from the last one back
        /// to the first, each at level offset + groupIndex, with text or image in column 0.
        /// Example: three group columns, groupIndex 1 and rowBefore 10 insert rows 10 and 11 and
        /// move the data row to 12. Row 11 gets level 2 and row 10 level 1.
        /// </summary>
        private void InsertAutoGroupRows(int rowBefore, int oldRowIndex, int groupIndex, iGSortData[] groupData, iGRowPattern rowPattern)
        {
            AddRowRange(rowBefore, groupData.Length - groupIndex, rowPattern.fRowData, false);
            int lastIndex = rowBefore + groupData.Length - groupIndex;
            iGRowNavigator dataRowNav = fRowsMap[lastIndex];
            iGPage dataRowPage = fPages[dataRowNav.PageIndex];
            iGCellStyle origStyle = dataRowPage.GetRowData(dataRowNav.RowIndex).CellStyle;
            int colIndexToWrite = 0;

            // cycle from the end
            for (int curNewInsertIndex = lastIndex - 1; curNewInsertIndex >= rowBefore; curNewInsertIndex--)
            {
                int levelInData = curNewInsertIndex - rowBefore + groupIndex;
                iGRowNavigator autoGroupRowNav = fRowsMap[curNewInsertIndex];
                iGPage autoGroupRowPage = fPages[autoGroupRowNav.PageIndex];

                iGSortData sortData = groupData[levelInData];
                int groupColIndex = sortData.ColIndex;
                iGCellData groupedCellData = dataRowPage.GetCellData(dataRowNav.RowIndex, groupColIndex);
                iGColData colData = fColDatas[groupColIndex];

                autoGroupRowPage.SetRowLevel(autoGroupRowNav.RowIndex, levelInData);

                // With collapsed defaults, every inserted group row below level 0 is hidden under
                // its collapsed parent group row.
                if (!fDefaultAutoGroupRowExpanded && levelInData > 0)
                {
                    SetRowVisibleParentExpandedInternal(curNewInsertIndex, false, true);
                }

                iGCellStyle gstyle;
                // Levels beyond the configured styles reuse the last style in the array.
                if (levelInData < fAutoGroupRowLevelStyles.Length)
                {
                    gstyle = fAutoGroupRowLevelStyles[levelInData];
                }
                else
                {
                    gstyle = fAutoGroupRowLevelStyles[fAutoGroupRowLevelStyles.Length - 1];
                }
                // Add column caption in the group row 
                string prefixCap = string.Empty;
                // With fPrefixGroupValues, the group column's header text and ": " come before the
                // group value. An empty header text adds no separator.
                if (fPrefixGroupValues)
                {
                    iGColHdrData colCaption = fColHdrs[groupColIndex];
                    prefixCap = GetUniCellTextInternal(iGGridSection.Header, 0, groupColIndex, colCaption.Value, colCaption.AuxValue, colCaption.ImageIndex, colCaption.Style, null, colData.ColHdrStyle);
                    if (prefixCap != null && prefixCap.Length > 0)
                    {
                        prefixCap += ": ";
                    }
                }

                // Custom group values take precedence over the sort type, and the entry is
                // selected by oldRowIndex, the data row's InitialRowIndex. A null custom value
                // leaves only the prefix.
                if (sortData.CustomGroupValues != null)
                {
                    object orgValue = sortData.CustomGroupValues[oldRowIndex];
                    string value = prefixCap;
                    if (orgValue != null)
                    {
                        value += orgValue.ToString();
                    }
                    autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, value);
                }
                else
                {
                    switch (sortData.Type)
                    {
                        case iGSortType.ByAuxValue:
                            autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, prefixCap + groupedCellData.AuxValue);
                            break;
                        case iGSortType.ByValue:
                        case iGSortType.ByText:
                        case iGSortType.Custom:
                            autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, prefixCap + GetUniCellTextInternal(iGGridSection.Cells, lastIndex,
                                groupColIndex, groupedCellData.Value, groupedCellData.AuxValue, groupedCellData.ImageIndex, groupedCellData.Style, origStyle, colData.CellStyle));
                            break;
                        case iGSortType.ByImageIndex:
                            autoGroupRowPage.SetCellImageIndex(autoGroupRowNav.RowIndex, colIndexToWrite, GetUniCellImageIndexInternal(iGGridSection.Cells,
                                lastIndex, groupColIndex, groupedCellData.Value, groupedCellData.AuxValue, groupedCellData.ImageIndex, groupedCellData.Style, origStyle, colData.CellStyle));
                            break;
                        // Uppercasing gives one consistent group text for rows that group together
                        // while differing only by case.
                        case iGSortType.ByTextNoCase:
                            string strDataValue = GetUniCellTextInternal(iGGridSection.Cells, lastIndex,
                                groupColIndex, groupedCellData.Value, groupedCellData.AuxValue, groupedCellData.ImageIndex, groupedCellData.Style, origStyle, colData.CellStyle);
                            if (strDataValue != null)
                            {
                                strDataValue = strDataValue.ToUpper();
                            }
                            autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, prefixCap + strDataValue);
                            break;
                        case iGSortType.ByForeColor:
                            Color foreColorValue = GetUniCellForeColorNoSelected(iGGridSection.Cells, lastIndex, groupColIndex,
                                groupedCellData.Style, origStyle, colData.CellStyle, iGControlState.Normal, false, false, false, false);
                            // Color and font groups show their value through the group row's
                            // style. The default group row style is used when the level has none,
                            // and the style is cloned so the shared level style is not altered.
                            if (gstyle == null)
                            {
                                gstyle = iGInternalInfrastructure.GetDefaultGroupRowStyle();
                            }
                            gstyle = gstyle.Clone();
                            gstyle.ForeColor = foreColorValue;
                            autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, foreColorValue.ToString());
                            break;
                        case iGSortType.ByBackColor:
                            Color backColorValue = GetUniCellBackColorNoSelected(iGGridSection.Cells, lastIndex, groupColIndex,
                                groupedCellData.Style, origStyle, colData.CellStyle, iGControlState.Normal, false, false, false, false);
                            if (gstyle == null)
                            {
                                gstyle = iGInternalInfrastructure.GetDefaultGroupRowStyle();
                            }
                            gstyle = gstyle.Clone();
                            gstyle.BackColor = backColorValue;
                            break;
                        case iGSortType.ByFont:
                            Font fontValue = GetUniCellFont(iGGridSection.Cells, lastIndex, groupColIndex,
                                 groupedCellData.Style, origStyle, colData.CellStyle, iGControlState.Normal, false, false, false, false);
                            if (gstyle == null)
                            {
                                gstyle = iGInternalInfrastructure.GetDefaultGroupRowStyle();
                            }
                            gstyle = gstyle.Clone();
                            gstyle.Font = fontValue;
                            autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, fontValue.ToString());
                            break;
                        case iGSortType.BySelected:
                            // In row mode, selection is read from the whole data row; otherwise it
                            // is read from the grouped cell. It maps to the selected or
                            // not-selected text from fUIStrings.
                            if (fRowMode ? GetRowSelectedInternal(lastIndex) : GetCellSelectedInternal(lastIndex, groupColIndex))
                            {
                                autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, prefixCap + fUIStrings.fGroupRowTextSelected);
                            }
                            else
                            {
                                autoGroupRowPage.SetCellValue(autoGroupRowNav.RowIndex, colIndexToWrite, prefixCap + fUIStrings.fGroupRowTextNotSelected);
                            }
                            break;
                    }
                }
                // Always assign style to autogrouping rows to enable user text formatting for general ByValue type sorting
                autoGroupRowPage.SetCellStyle(autoGroupRowNav.RowIndex, colIndexToWrite, gstyle);
                // notify about the created auto group row
                DoAfterAutoGroupRowCreated(curNewInsertIndex, lastIndex, groupColIndex);
            }
        }

        /// <summary>
        /// Rebuilds the grouping: removes the old group rows, re-sorts all rows, inserts new group
        /// rows and fixes the current cell. BeginUpdate and EndUpdate in finally keep updates
        /// suspended through these steps and resume them even when a step throws.
        /// </summary>
        private void RecreateGroupRows()
        {
            BeginUpdate();

            try
            {
                // Old group rows are removed before sorting so they do not split the rows into
                // separately sorted runs.
                if (fLastGroupObject != null)
                {
                    // only when sorted
                    ClearAutoGroupRows();
                }

                iGSortData[] groupData = default(iGSortData[]);
                iGRowNavigatorMapItem[] map = default(iGRowNavigatorMapItem[]);
                // resort without auto group rows
                SortInternalCore(0, fRowCount, out groupData, true, out map);
                // The map returned by the sort ties each row to its InitialRowIndex for building
                // group rows.
                if (fLastGroupObject != null)
                {
                    // only when sorted
                    CreateAutoGroupRows(groupData, map);
                }

                bool selectionChanged = false;

                // fPrevCurCell keeps the current cell as it was before it may be cleared or moved
                // below.
                fPrevCurCell = fCurCell;
                // A current cell in a column that is now grouped is cleared. In row mode this
                // happens only when row mode has a current cell.
                if (fLastGroupObject != null && !fCurCell.IsEmpty && fLastGroupObject.fParams[fCurCell.ColIndex].SortOrder != iGSortOrder.None)
                {
                    // EditMode is stopped in SetCurCell
                    if (!fRowMode || fRowModeHasCurCell)
                    {
                        SetCurCellNoEvents(iGCellNavigator.Empty, true, true, true, ref selectionChanged);
                    }
                }
                // With collapsed defaults the current row would be hidden, so the current cell
                // moves to column 0 of the top-level group row above it.
                if (!fCurCell.IsEmpty && !fDefaultAutoGroupRowExpanded)
                {
                    int first = FindTopLevelAutoGroupRow(fCurCell.RowIndex);
                    if (first >= 0)
                    {
                        // relocate CurCell to TopLevel row and column 0
                        SetCurCellNoEvents(new iGCellNavigator(first, 0), true, true, true, ref selectionChanged);
                    }
                }

                // Selection changes from both moves are collected in one flag and reported once.
                if (selectionChanged)
                {
                    DoSelectionChanged();
                }

                CheckRaiseCurChangedEvents();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Scans upward from rowIndex, inclusive, for the nearest auto group row at level 0.
        /// Returns -1 when there is none, for example for a frozen row above the first group.
        /// </summary>
        private int FindTopLevelAutoGroupRow(int rowIndex)
        {
            for (int i = rowIndex; i >= 0; i--)
            {
                iGRowData rowData = GetRowDataInternal(i);
                if (rowData.Type == iGRowType.AutoGroupRow && rowData.Level == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Toggles the column's grouping direction: Ascending becomes Descending, and None or
        /// Descending becomes Ascending. Pending settings are first reset to the applied ones, so
        /// only this column changes before Group applies them.
        /// </summary>
        private void DoDefaultGroupInternal(int colIndex)
        {
            SetGroupObjPropsFromLastGroupObj();
            iGSortOrder sortOrder;
            if (fGroupObject.fParams[colIndex].SortOrder == iGSortOrder.Ascending)
            {
                sortOrder = iGSortOrder.Descending;
            }
            else
            {
                sortOrder = iGSortOrder.Ascending;
            }
            fGroupObject.fParams[colIndex].SortOrder = sortOrder;
            Group();
        }

        /// <summary>
        /// Gives the VisibleParentExpanded value for a row at this level from the displayable rows
        /// above it. A sibling at the same level shares its value, and the nearest shallower row
        /// supplies its own Expanded flag. Top-level rows, and rows with no such row above, count
        /// as expanded. Example: a collapsed level-1 row above a level-2 row gives false.
        /// </summary>
        private bool GetVisibleParentExpandedForPrevDisplayableRow(int rowIndex, int level)
        {
            if (level == 0)
            {
                // top level row should be always expanded
                return true;
            }
            rowIndex--;
            for (; rowIndex >= 0; rowIndex--)
            {
                iGRowData rowData = GetRowDataInternal(rowIndex);
                if (IsRowDisplayable(rowData.Visible, rowData.VisibleFiltered))
                {
                    if (rowData.Level == level)
                    {
                        return rowData.VisibleParentExpanded;
                    }
                    if (rowData.Level < level)
                    {
                        return rowData.Expanded;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing when the state already matches. A row hidden under a collapsed ancestor
        /// only records its new state, since its descendants stay hidden either way. Otherwise each
        /// descendant, meaning each following row with a greater level, has its
        /// VisibleParentExpanded updated.
        /// </summary>
        internal void ExpandCollapseRow(int rowIndex, iGRowData rowData, bool expand)
        {
            if (rowData.Expanded == expand)
            {
                return;
            }

            SetRowExpandedInternal(rowIndex, expand);

            if (!rowData.VisibleParentExpanded)
            {
                // row is not visible because of parent value
                return;
            }

            bool scrollBarsAdjusted = false;
            for (int j = rowIndex + 1; j < fRowCount; j++)
            {
                iGRowData curRowData = GetRowDataInternal(j);
                if (curRowData.Level <= rowData.Level)
                {
                    break;
                }
                if (SetRowVisibleParentExpandedInternal(j, expand, true))
                {
                    scrollBarsAdjusted = true;
                }
                // A collapsed descendant keeps its own children hidden, so its subtree is skipped.
                // The inner loop finds the next displayable row at its level or shallower, and j
                // steps back once because the outer loop increments it.
                if (!curRowData.Expanded)
                {
                    j++;
                    for (; j < fRowCount; j++)
                    {
                        iGRowData curRowData1 = GetRowDataInternal(j);
                        if (IsRowDisplayable(curRowData1.Visible, curRowData1.VisibleFiltered) && curRowData1.Level <= curRowData.Level)
                        {
                            break;
                        }
                    }
                    j--;
                }
            }

            // Whether any update above reported scroll bar adjustment is passed, negated, to
            // DoAutoResizeCols and as-is to the final invalidation.
            if (fAutoResizeCols)
            {
                DoAutoResizeCols(!scrollBarsAdjusted);
            }

            InvalidateGridAndAdjustScrollBarsIfRedraw(scrollBarsAdjusted);
        }

        /// <summary>
        /// Sets Expanded on every non-frozen row and updates VisibleParentExpanded on rows deeper
        /// than the smallest level seen so far. Example with levels 0,1,1,0: rows 1 and 2 are
        /// updated, rows 0 and 3 are not.
        /// </summary>
        internal void ExpandCollapseAll(bool expand)
        {
            int minLevel = int.MaxValue;
            for (int i = fFrozenRowCount; i < fRowCount; i++)
            {
                iGRowNavigator navigator = fRowsMap[i];
                iGRowData rowData = fPages[navigator.PageIndex].GetRowData(navigator.RowIndex);
                minLevel = Math.Min(rowData.Level, minLevel);
                rowData.Expanded = expand;

                fPages[navigator.PageIndex].SetRowData(navigator.RowIndex, rowData);
                if (rowData.Level != minLevel)
                {
                    SetRowVisibleParentExpandedInternal(i, expand, false);
                }
            }
            // The visible rows change all at once, so the cached viewport first row and vertical
            // scroll bar state are cleared for recomputation.
            NullViewportFirstRowVars();
            NullVScrollBar();

            if (fAutoResizeCols)
            {
                DoAutoResizeCols(false);
            }

            InvalidateGridAndAdjustScrollBarsIfRedraw();
        }

        /// <summary>
        /// A hint text change repaints only the header area.
        /// </summary>
        internal void OnGroupBoxHintTextChanged()
        {
            InvalidateHeaderIfRedraw();
        }

        /// <summary>
        /// Raises CustomGroupValue for one row and returns whatever the handler put into Value.
        /// </summary>
        private object DoCustomGroupValue(int rowIndex, int colIndex)
        {
            iGCustomGroupValueEventArgs e = new iGCustomGroupValueEventArgs(rowIndex, colIndex - 1);
            OnCustomGroupValue(e);
            return e.Value;
        }

        /// <summary>
        /// Returns DoDefault from the event args, so a BeforeRowStateChanged handler's choice
        /// reaches the caller.
        /// </summary>
        private bool DoBeforeRowStateChanged(int rowIndex, bool expanded)
        {
            iGBeforeRowStateChangedEventArgs e = new iGBeforeRowStateChangedEventArgs(rowIndex, expanded);
            OnBeforeRowStateChanged(e);
            return e.DoDefault;
        }

        private void DoAfterRowStateChanged(int rowIndex, bool expanded)
        {
            OnAfterRowStateChanged(new iGAfterRowStateChangedEventArgs(rowIndex, expanded));
        }

        private void DoAfterAutoGroupRowCreated(int autoGroupRowIndex, int groupedRowIndex, int groupedColIndex)
        {
            iGAfterAutoGroupRowCreatedEventArgs e = new iGAfterAutoGroupRowCreatedEventArgs(autoGroupRowIndex, groupedRowIndex, groupedColIndex - 1);
            OnAfterAutoGroupRowCreated(e);
        }

        protected virtual void OnCustomGroupValue(iGCustomGroupValueEventArgs e)
        {
            if (CustomGroupValue != null)
            {
                CustomGroupValue(this, e);
            }
        }
        protected virtual void OnBeforeContentsGrouped(EventArgs e)
        {
            if (BeforeContentsGrouped != null)
            {
                BeforeContentsGrouped(this, e);
            }
        }
        protected virtual void OnBeforeContentsSorted(EventArgs e)
        {
            if (BeforeContentsSorted != null)
            {
                BeforeContentsSorted(this, e);
            }
        }
        protected virtual void OnAfterContentsGrouped(EventArgs e)
        {
            if (AfterContentsGrouped != null)
            {
                AfterContentsGrouped(this, e);
            }
        }
        protected virtual void OnAfterContentsSorted(EventArgs e)
        {
            if (AfterContentsSorted != null)
            {
                AfterContentsSorted(this, e);
            }
        }
        protected virtual void OnBeforeRowStateChanged(iGBeforeRowStateChangedEventArgs e)
        {
            if (BeforeRowStateChanged != null)
            {
                BeforeRowStateChanged(this, e);
            }
        }
        protected virtual void OnAfterRowStateChanged(iGAfterRowStateChangedEventArgs e)
        {
            if (AfterRowStateChanged != null)
            {
                AfterRowStateChanged(this, e);
            }
        }

        protected virtual void OnAfterAutoGroupRowCreated(iGAfterAutoGroupRowCreatedEventArgs e)
        {
            if (AfterAutoGroupRowCreated != null)
            {
                AfterAutoGroupRowCreated(this, e);
            }
        }


        #endregion

        #region Bounds

        /// <summary>
        /// The cells area here excludes the row header; the overloads below choose whether to
        /// include it and whether to mirror for right-to-left layout.
        /// </summary>
        internal Rectangle GetCellsAreaBoundsNoRowHdr()
        {
            return GetCellsAndRowHeaderAreaBounds(false);
        }

        internal Rectangle GetCellsAreaBoundsNoRowHdr(bool rightToLeft)
        {
            return GetCellsAndRowHeaderAreaBounds(false, rightToLeft);
        }

        private Rectangle GetCellsAndRowHeaderAreaBounds(bool includeRowHdr)
        {
            return GetCellsAndRowHeaderAreaBounds(includeRowHdr, RightToLeft == RightToLeft.Yes);
        }

        /// <summary>
        /// Computes the bounds in left-to-right coordinates, then mirrors them when needed, with X
        /// becoming Width - X - r.Width. Example: in a control 500 wide, an area at X 40 with width
        /// 400 moves to X 60.
        /// </summary>
        private Rectangle GetCellsAndRowHeaderAreaBounds(bool includeRowHdr, bool rightToLeft)
        {
            Rectangle r = GetCellsAndRowHeaderAreaBounds_NoRightToLeft(includeRowHdr);
            if (rightToLeft)
            {
                r.X = Width - r.X - r.Width;
            }
            return r;
        }

        /// <summary>
        /// The left edge is either the row header's left or the cells area's left, and the top is
        /// just below the header area. Width subtracts the vertical scroll bar if shown and the
        /// border; height subtracts the horizontal scroll bar if shown, the border and the footer
        /// area.
        /// </summary>
        private Rectangle GetCellsAndRowHeaderAreaBounds_NoRightToLeft(bool includeRowHdr)
        {
            int bw = GetEffectiveBorderWidth();
            int canvasLeft;
            if (includeRowHdr)
            {
                canvasLeft = GetRowHeaderAreaLeft_NoRightToLeft();
            }
            else
            {
                canvasLeft = GetCellsAreaLeft_NoRightToLeft();
            }
            int canvasTop = GetCellsAndRowHeaderAreaTopEdge();
            bool hsb, vsb;
            GetScrollBarsVisible(out hsb, out vsb);
            int vsbwidth = GetVScrollBarWidth(vsb);
            int hsbheight = GetHScrollBarHeight(hsb);
            return new Rectangle(canvasLeft, canvasTop,
                Width - canvasLeft - vsbwidth - bw,
                Height - canvasTop - hsbheight - bw - GetFooterAreaHeight());
        }

        /// <summary>
        /// The top edge is the bottom of the header area.
        /// </summary>
        private int GetCellsAndRowHeaderAreaTopEdge()
        {
            return GetHeaderAreaTop() + GetHeaderAreaHeight();
        }

        /// <summary>
        /// The cells area starts after the border and the row header's effective width.
        /// </summary>
        private int GetCellsAreaLeft_NoRightToLeft()
        {
            return GetEffectiveBorderWidth() + fRowHeader.EffectiveWidth();
        }

        /// <summary>
        /// The control's RightToLeft setting decides whether the frozen-columns bounds are
        /// mirrored.
        /// </summary>
        private Rectangle GetFrozenColsAreaBounds()
        {
            return GetFrozenColsAreaBounds(RightToLeft == RightToLeft.Yes);
        }
        #endregion Bounds

        #endregion Implementation
    }
}
