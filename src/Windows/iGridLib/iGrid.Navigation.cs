/*
 * Decides which rows, columns and cells may be selected or made current, and moves the current
 * cell for navigation actions: first or last row, column or corner, previous or next column or
 * row, and page up or down. Each move walks rows by index and columns by draw order, snaps a
 * candidate to its merged root through IfMergedCellSetRowColToRoot, and checks it with
 * CanSelectCell. It then asks CurCellRowColChangeRequestAccepted and finally sets the current
 * cell. fEnterMergedCellRowIndex and fEnterMergedCellColOrder hold the position a move landed on
 * before snapping, and later moves read them back so leaving a merged cell resumes from where it
 * was entered. The public range methods check their indices and the selection mode, change the
 * selection, raise DoSelectionChanged and invalidate when fRedraw is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.ComponentModel.Design;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : System.Windows.Forms.Control, ISupportInitialize
    {
        /// <summary>
        /// Trims the existing selection to fit the current fRowMode, fSelectionMode and
        /// fRowSelectionInCellMode. It only removes or collapses selections and never adds new
        /// ones.
        /// </summary>
        private void AdjustSelectionOnModeChanged()
        {
            // In row mode, cell selection has no meaning, so it is cleared before the row
            // selection is adjusted.
            if (fRowMode)
            {
                DeselectAllCells(false, true);
                switch (fSelectionMode)
                {
                    case iGSelectionMode.None:
                        DeselectAllRows(false, true);
                        break;
                    // With two or more selected rows the first one is not the sole selection.
                    // SetRowSelectedToTrue with multiSelect false therefore deselects the others
                    // and returns true, which raises the change event.
                    case iGSelectionMode.One:
                        if (fSelectedRows.Count > 1)
                        {
                            if (SetRowSelectedToTrue(fSelectedRows.GetItem(0), false, true)) DoSelectionChanged();
                        }
                        break;
                    default://multi
                        break;
                }
            }
            else
            {
                // In cell mode, the cell selection follows fSelectionMode. This switch has no
                // Multi branch, so a multi-selection is left as it is.
                switch (fSelectionMode)
                {
                    case iGSelectionMode.None:
                        DeselectAllCells(false, true);
                        break;
                    case iGSelectionMode.One:
                        if (fSelectedCells.Count > 1)
                        {
                            iGCellNavigator firstCell = fSelectedCells.GetItem(0);
                            if (SetCellSelectedToTrue(firstCell.RowIndex, firstCell.ColIndex, false, true)) DoSelectionChanged();
                        }
                        break;
                }

                // Row selection in cell mode is governed separately by fRowSelectionInCellMode, so
                // both kinds of selection can be trimmed in one call.
                switch (fRowSelectionInCellMode)
                {
                    case iGRowSelectionInCellModeTypes.None:
                        DeselectAllRows(false, true);
                        break;
                    case iGRowSelectionInCellModeTypes.SingleRow:
                        if (fSelectedRows.Count > 1)
                        {
                            if (SetRowSelectedToTrue(fSelectedRows.GetItem(0), false, true)) DoSelectionChanged();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a column index, not an order. It keeps the current cell's column when a current
        /// cell exists and that column is selectable in rowIndex. Otherwise it takes the column of
        /// the row's first navigable cell. It returns -1 when the row has no such cell.
        /// </summary>
        private int GetColIndexOfCellToSelectWhenNotIncludedInSelectionColIsClicked(int rowIndex)
        {
            int result;
            if (fCurCell.IsEmpty || !CanSelectCell(rowIndex, GetColOrder(fCurCell.ColIndex), false))
            {
                int colOrder = GetColOrderOfFirstCellToNavigateInRow(rowIndex);
                if (colOrder < 0) return -1;
                result = fColIdxFromOrd[colOrder];
            }
            else result = fCurCell.ColIndex;
            return result;
        }

        /// <summary>
        /// For a range selection, visibility is checked unless fSelectInvisibleCells is set, and
        /// group rows are refused. For a single row, the row must be visible and group rows are
        /// allowed. The row's own Selectable flag is checked in both cases.
        /// </summary>
        private bool CanSelectRow(int rowIndex, bool isRangeSelection)
        {
            bool checkVisible, allowGroupRows;
            if (isRangeSelection)
            {
                checkVisible = !fSelectInvisibleCells;
                allowGroupRows = false;
            }
            else
            {
                checkVisible = allowGroupRows = true;
            }
            return CanSelectRowCore(rowIndex, checkVisible, allowGroupRows, true);
        }

        /// <summary>
        /// Differs from CanSelectRow in two ways: the caller decides the visibility check outside
        /// range selection, and the row's Selectable flag is checked only in row mode (fRowMode is
        /// passed as checkRowSelectable).
        /// </summary>
        internal bool CanSelectCellsInRow(int rowIndex, bool isRangeSelection, bool checkVisible)
        {
            bool realCheckVisible, allowGroupRows;
            if (isRangeSelection)
            {
                realCheckVisible = !fSelectInvisibleCells;
                allowGroupRows = false;
            }
            else
            {
                realCheckVisible = checkVisible;
                allowGroupRows = true;
            }
            return CanSelectRowCore(rowIndex, realCheckVisible, allowGroupRows, fRowMode);
        }

        /// <summary>
        /// Applies the enabled checks in order: visibility, then group row, then the Selectable
        /// flag. It returns true only if every enabled check passes.
        /// </summary>
        private bool CanSelectRowCore(int rowIndex, bool checkVisible, bool allowGroupRows, bool checkRowSelectable)
        {
            // A negative index is rejected here because the row data lookup below only guards the
            // upper bound.
            if (rowIndex < 0) throw new ArgumentOutOfRangeException("rowIndex");
            //this will throw an exception if rowIndex is out of range
            iGRowData rowData = GetRowDataInternal(rowIndex);
            if (checkVisible &&
                !IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered)) return false;
            if (!allowGroupRows && IsGroupRow(rowData)) return false;
            if (checkRowSelectable && !rowData.Selectable) return false;
            return true;
        }

        /// <summary>
        /// Takes a column order and maps it to the column index through fColIdxFromOrd. A column
        /// with IncludeInSelect false is refused before any visibility rule. For a range selection,
        /// visibility is checked unless fSelectInvisibleCells is set; otherwise the checkVisible
        /// argument decides.
        /// </summary>
        private bool CanSelectCellsInCol(int colOrder, bool isRangeSelection, bool checkVisible)
        {
            int colIndex = fColIdxFromOrd[colOrder];
            iGColData colData = fColDatas[colIndex];
            if (!colData.IncludeInSelect) return false;
            if ((isRangeSelection ? !fSelectInvisibleCells : checkVisible) &&
                !IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex)) return false;
            return true;
        }

        /// <summary>
        /// Same as the four-argument overload with row and column visibility checks turned on.
        /// </summary>
        internal bool CanSelectCell(int rowIndex, int colOrder, bool isRangeSelection)
        {
            return CanSelectCell(rowIndex, colOrder, isRangeSelection, true);
        }

        /// <summary>
        /// Runs the checks from broad to narrow: row, then column, then range-only rules, then
        /// style Selectable, then the client-area position. The first failing check returns false.
        /// </summary>
        internal bool CanSelectCell(int rowIndex, int colOrder, bool isRangeSelection, bool checkRowColVisible)
        {
            if (!CanSelectCellsInRow(rowIndex, isRangeSelection, checkRowColVisible)) return false;
            // Column order 0 is the position that group rows use. It skips the column checks and
            // is accepted only on a group row or when row text is displayed.
            if (colOrder == 0)
            {
                if (!IsGroupRow(rowIndex) && !IsRowTextDisplayed()) return false;
            }
            else if (!CanSelectCellsInCol(colOrder, isRangeSelection, checkRowColVisible)) return false;
            int colIndex = fColIdxFromOrd[colOrder];
            iGColData colData = fColDatas[colIndex];

            // Range selections that exclude invisible cells repeat the row visibility test. On
            // group rows only order 0 is accepted. On normal rows, Auxiliary columns are refused,
            // and RowText or AboveRowText columns must be visible even though order 0 skipped the
            // column checks above.
            if (isRangeSelection && !fSelectInvisibleCells)
            {
                //this will throw an exception if rowIndex is out of range
                iGRowData rowData = GetRowDataInternal(rowIndex);
                //check the row visibility
                if (!IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered)) return false;
                if (IsGroupRow(rowData))
                {
                    if (colOrder != 0) return false;
                }
                else
                {
                    iGColDisposition disposition = GetColDisposition(colOrder);
                    if (disposition == iGColDisposition.Auxiliary) return false;
                    else if (disposition == iGColDisposition.RowText ||
                        disposition == iGColDisposition.AboveRowText)
                    {
                        if (!IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex)) return false;
                    }
                }
            }

            // Selectability can be set at cell, row and column style level, and
            // GetPropFromStyles_Selectable combines the three styles into one answer.
            iGCellStyle cellStyle = GetCellDataInternal(rowIndex, colIndex).Style;
            iGCellStyle rowCellStyle = GetRowDataInternal(rowIndex).CellStyle;
            iGCellStyle colCellStyle = colData.CellStyle;

            if (!GetPropFromStyles_Selectable(cellStyle, rowCellStyle, colCellStyle)) return false;

            //checking for the cell visibility in client area
            if (!IsCellInClientScrollableArea(rowIndex, colOrder,
                !CanScrollVert() && fAreCellsScrollableVert, !CanScrollHorz() && fAreCellsScrollableHorz)) return false;

            // Each flag passed here is true only when the grid cannot scroll in that direction
            // while its cells are scrollable in that direction. In that case the cell's position
            // in the client area decides whether it can be selected.
            return true;
        }

        /// <summary>
        /// Moves to the topmost row that has a selectable candidate. The column comes from
        /// GetColOrderOfCellToSelectInRowNoMerged, so the current column, or the column the current
        /// merged cell was entered from, is kept where possible.
        /// </summary>
        private void ActionFirstRow(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fRowCount == 0 || fColCount == 0) return;
            for (int i = 0; i < fRowCount; ++i)
            {
                bool isGroupRow = IsGroupRow(i);
                if (!skipGroupRows || !isGroupRow)
                {
                    int colOrder = GetColOrderOfCellToSelectInRowNoMerged(i);
                    if (colOrder >= 0)
                    {
                        // The candidate position is saved before snapping to the merged root so it
                        // can be stored as the entry point once the move succeeds.
                        int initialRowIdx = i,
                            initialColOrder = colOrder;
                        // Group rows expose a single cell at order 0, so the candidate column is
                        // replaced with 0 rather than snapped.
                        if (isGroupRow) colOrder = 0;
                        else IfMergedCellSetRowColToRoot(ref i, ref colOrder);
                        if (CanSelectCell(i, colOrder, false))
                        {
                            int colIndex = fColIdxFromOrd[colOrder];
                            // A rejected change request ends the search; the move is cancelled
                            // rather than retried on the next row.
                            if (!CurCellRowColChangeRequestAccepted(i, colIndex, initiatedFromCode)) break;
                            SetCurCellWithEventsEnsureVisibleIfSpecified(new iGCellNavigator(i, colIndex), initiatedFromCode, true);
                            // The entry point is the pre-snap position, so a later vertical or
                            // horizontal step leaves the merged cell from where it was entered and
                            // not from its root.
                            fEnterMergedCellRowIndex = initialRowIdx;
                            fEnterMergedCellColOrder = initialColOrder;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ActionFirstRow that scans upward from the last row and stops at the first row
        /// with a selectable candidate.
        /// </summary>
        private void ActionLastRow(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fRowCount == 0 || fColCount == 0) return;
            for (int i = fRowCount - 1; i >= 0; --i)
            {
                bool isGroupRow = IsGroupRow(i);
                if (!skipGroupRows || !isGroupRow)
                {
                    int colOrder = GetColOrderOfCellToSelectInRowNoMerged(i);
                    if (colOrder >= 0)
                    {
                        int initialRowIdx = i,
                            initialColOrder = colOrder;
                        // Group rows use their single order 0 cell; other rows are snapped to the
                        // root of any merged cell covering the candidate.
                        if (isGroupRow) colOrder = 0;
                        else IfMergedCellSetRowColToRoot(ref i, ref colOrder);
                        if (CanSelectCell(i, colOrder, false))
                        {
                            int colIndex = fColIdxFromOrd[colOrder];
                            // As in ActionFirstRow, a rejected request stops the move instead of
                            // trying earlier rows.
                            if (!CurCellRowColChangeRequestAccepted(i, colIndex, initiatedFromCode)) break;
                            SetCurCellWithEventsEnsureVisibleIfSpecified(new iGCellNavigator(i, colIndex), initiatedFromCode, true);
                            fEnterMergedCellRowIndex = initialRowIdx;
                            fEnterMergedCellColOrder = initialColOrder;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves to the first navigable cell of the current row, or of the first usable row when
        /// there is no current cell. FindFirstCol returns a column order, which is snapped to its
        /// merged root before the change request.
        /// </summary>
        private void ActionFirstCol(bool initiatedFromCode)
        {
            int rowIndex = 0, colOrder = 0;
            if (FindFirstCol(ref rowIndex, ref colOrder))
            {
                IfMergedCellSetRowColToRoot(ref rowIndex, ref colOrder);
                int colIndex = fColIdxFromOrd[colOrder];
                if (CurCellRowColChangeRequestAccepted(rowIndex, colIndex, initiatedFromCode))
                {
                    SetCurCellWithEventsEnsureVisibleIfSpecified(new iGCellNavigator(rowIndex, colIndex), initiatedFromCode, true);
                }
            }
        }

        /// <summary>
        /// Returns true and fills the two ref values only on success. On false they keep the
        /// caller's values.
        /// </summary>
        private bool FindFirstCol(ref int newCurCellRowIndex, ref int newCurCellColOrder)
        {
            if (fCurCell.IsEmpty)
            {
            // Tries each row in turn; a row is skipped when it has no cell to navigate to or its first such cell cannot be selected.
                for (int rowIdx = 0; rowIdx < fRowCount; ++rowIdx)
                {
                    // Group rows are tested only at order 0; other rows use their first navigable
                    // cell in draw order.
                    int colOrder = IsGroupRow(rowIdx) ? 0 : GetColOrderOfFirstCellToNavigateInRow(rowIdx);
                    if (colOrder >= 0 && CanSelectCell(rowIdx, colOrder, false))
                    {
                        newCurCellColOrder = colOrder;
                        newCurCellRowIndex = rowIdx;
                        return true;
                    }
                }
            }
            else
            {
                // With a current cell, only the current row is considered. There is no fallback to
                // other rows.
                int colOrder = IsGroupRow(fCurCell.RowIndex) ? 0 : GetColOrderOfFirstCellToNavigateInRow(fCurCell.RowIndex);
                if (colOrder < 0) return false;
                if (CanSelectCell(fCurCell.RowIndex, colOrder, false))
                {
                    newCurCellColOrder = colOrder;
                    newCurCellRowIndex = fCurCell.RowIndex;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// FindLastCol returns a column index rather than an order, so it is converted back with
        /// GetColOrder before snapping to the merged root.
        /// </summary>
        private void ActionLastCol(bool initiatedFromCode)
        {
            int rowIndex = 0, lastColIndex = 0;
            if (FindLastCol(ref rowIndex, ref lastColIndex))
            {
                int colOrder = GetColOrder(lastColIndex);
                IfMergedCellSetRowColToRoot(ref rowIndex, ref colOrder);
                int colIndex = fColIdxFromOrd[colOrder];
                if (CurCellRowColChangeRequestAccepted(rowIndex, colIndex, initiatedFromCode))
                {
                    SetCurCellWithEventsEnsureVisibleIfSpecified(new iGCellNavigator(rowIndex, colIndex), initiatedFromCode, true);
                }
            }
        }

        /// <summary>
        /// Same search as FindFirstCol but from the right end of the row. Its second output is a
        /// column index, unlike FindFirstCol, which outputs an order.
        /// </summary>
        private bool FindLastCol(ref int newCurCellRowIndex, ref int newCurCellColIndex)
        {
            if (fCurCell.IsEmpty)
            {
                for (int rowIdx = 0; rowIdx < fRowCount; ++rowIdx)
                {
                    int colOrder = IsGroupRow(rowIdx) ? 0 : GetColOrderOfLastCellToNavigateInRow(rowIdx);
                    if (colOrder >= 0 && CanSelectCell(rowIdx, colOrder, false))
                    {
                        newCurCellColIndex = GetColIndex(colOrder);
                        newCurCellRowIndex = rowIdx;
                        return true;
                    }
                }
            }
            else
            {
                int colOrder = IsGroupRow(fCurCell.RowIndex) ? 0 : GetColOrderOfLastCellToNavigateInRow(fCurCell.RowIndex);
                if (colOrder < 0) return false;
                if (CanSelectCell(fCurCell.RowIndex, colOrder, false))
                {
                    newCurCellColIndex = GetColIndex(colOrder);
                    newCurCellRowIndex = fCurCell.RowIndex;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Goes to the first navigable cell of the topmost usable row, ignoring the current column.
        /// The entry point fields are not updated here.
        /// </summary>
        private void ActionFirstRowCol(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fRowCount == 0 || fColCount == 0) return;
            for (int i = 0; i < fRowCount; ++i)
            {
                bool isGroupRow = IsGroupRow(i);
                if (!skipGroupRows || !isGroupRow)
                {
                    int colOrder = isGroupRow ? 0 : GetColOrderOfFirstCellToNavigateInRow(i);
                    if (colOrder >= 0)
                    {
                        // Only non-group rows are snapped, because a group row's order 0 cell is
                        // never part of a merged cell in this flow.
                        if (!isGroupRow) IfMergedCellSetRowColToRoot(ref i, ref colOrder);
                        if (CanSelectCell(i, colOrder, false))
                        {
                            int colIndex = fColIdxFromOrd[colOrder];
                            if (CurCellRowColChangeRequestAccepted(i, colIndex, initiatedFromCode))
                            {
                                SetCurCellWithEventsEnsureVisibleIfSpecified(new iGCellNavigator(i, colIndex), initiatedFromCode, true);
                            }
                            // The loop ends at the first selectable candidate whether or not the
                            // change request was accepted, so a rejected request leaves the
                            // current cell unchanged.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ActionFirstRowCol that goes to the last navigable cell of the bottommost
        /// usable row.
        /// </summary>
        private void ActionLastRowCol(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fRowCount == 0 || fColCount == 0) return;
            for (int i = fRowCount - 1; i >= 0; --i)
            {
                bool isGroupRow = IsGroupRow(i);
                if (!skipGroupRows || !isGroupRow)
                {
                    int colOrder = isGroupRow ? 0 : GetColOrderOfLastCellToNavigateInRow(i);
                    if (colOrder >= 0)
                    {
                        if (!isGroupRow) IfMergedCellSetRowColToRoot(ref i, ref colOrder);
                        if (CanSelectCell(i, colOrder, false))
                        {
                            int colIndex = fColIdxFromOrd[colOrder];
                            if (CurCellRowColChangeRequestAccepted(i, colIndex, initiatedFromCode))
                            {
                                SetCurCellWithEventsEnsureVisibleIfSpecified(new iGCellNavigator(i, colIndex), initiatedFromCode, true);
                            }
                            // As above, the first selectable candidate ends the search even when
                            // the request is rejected.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steps left in draw order and wraps to the end of the previous navigable row when the row
        /// has no earlier navigable column. Without a current cell it falls back to ActionNextCol,
        /// which picks the first cell.
        /// </summary>
        private void ActionPrevCol(bool initiatedFromCode)
        {
            if (fColCount == 0 || fRowCount == 0) return;
            if (fCurCell.IsEmpty)
            {
                ActionNextCol(initiatedFromCode);
                return;
            }
            int rowIndex = fCurCell.RowIndex;
            int colOrder = GetColOrder(fCurCell.ColIndex);
            // Inside a cell spanning several rows, the step starts from the row the cell was
            // entered on, so leaving it to the left keeps that row.
            if (fMergedCellCountAll > 0 && (GetCellDataInternal(fCurCell.RowIndex, fCurCell.ColIndex).SpanRows > 1))
            {
                rowIndex = fEnterMergedCellRowIndex;
            }
            while (true)
            {
                if (IsGroupRow(rowIndex)) colOrder = GetColOrder(1);//in order to skip the fake cells in group rows
                // GetPrevRowToNavigate runs only when no earlier column exists, and by then
                // GetPrevColToNavigate has set colOrder to the last drawn column. For example, at
                // the first navigable column of row 5, the next candidate is the last column of
                // row 4 or of the nearest earlier navigable row. The method stops when there is no
                // previous row.
                if (!GetPrevColToNavigate(ref colOrder) && !GetPrevRowToNavigate(ref rowIndex)) return;
                int initialRowIdx = rowIndex,
                    initialColOrder = colOrder;
                if (IsGroupRow(rowIndex)) colOrder = 0;
                else IfMergedCellSetRowColToRoot(ref rowIndex, ref colOrder);
                // Visibility is not rechecked because the step helpers already checked row and
                // column visibility.
                if (CanSelectCell(rowIndex, colOrder, false, false))
                {
                    int colIndex = fColIdxFromOrd[colOrder];
                    if (CurCellRowColChangeRequestAccepted(rowIndex, colIndex, initiatedFromCode))
                    {
                        SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), initiatedFromCode);
                        fEnterMergedCellRowIndex = initialRowIdx;
                        fEnterMergedCellColOrder = initialColOrder;
                    }
                    break;
                }
                else rowIndex = initialRowIdx;
            }
        }

        /// <summary>
        /// Steps right in draw order and wraps to the first navigable column of the next navigable
        /// row. A merged current cell is stepped over in full.
        /// </summary>
        internal void ActionNextCol(bool initiatedFromCode)
        {
            if (fColCount == 0 || fRowCount == 0) return;
            bool curCellIsEmpty = fCurCell.IsEmpty;
            int rowIndex = fCurCell.RowIndex;
            // With no current cell, colOrder starts at -1 and the search begins from rowIndex as
            // the current cell reports it.
            int colOrder = curCellIsEmpty ? -1 : GetColOrder(fCurCell.ColIndex);
            if (fMergedCellCountAll > 0 && !curCellIsEmpty)
            {
                iGCellData cellData = GetCellDataInternal(fCurCell.RowIndex, fCurCell.ColIndex);
                // Moves colOrder to the last column the merged cell covers, so the next step
                // leaves it. For example, order 2 with SpanCols 3 becomes 4, and the next
                // candidate is order 5 or a later navigable column.
                if (cellData.SpanCols > 1) colOrder += cellData.SpanCols - 1;
                if (cellData.SpanRows > 1) rowIndex = fEnterMergedCellRowIndex;
            }
            while (true)
            {
                // The non-short-circuit | makes GetNextColToNavigate run and update colOrder even
                // when there is no current cell. In that case the row is also advanced, so the
                // search starts from the next navigable row. The method returns when no next
                // column and no next row exist.
                if ((!GetNextColToNavigate(ref colOrder) | curCellIsEmpty) && !GetNextRowToNavigate(ref rowIndex)) return;
                int initialRowIdx = rowIndex,
                    initialColOrder = colOrder;
                if (IsGroupRow(rowIndex)) colOrder = 0;
                else IfMergedCellSetRowColToRoot(ref rowIndex, ref colOrder);
                // As in ActionPrevCol, visibility was already checked by the step helpers.
                if (CanSelectCell(rowIndex, colOrder, false, false))
                {
                    int colIndex = fColIdxFromOrd[colOrder];
                    if (CurCellRowColChangeRequestAccepted(rowIndex, colIndex, initiatedFromCode))
                    {
                        SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), initiatedFromCode);
                        fEnterMergedCellRowIndex = initialRowIdx;
                        fEnterMergedCellColOrder = initialColOrder;
                    }
                    return;
                }
                // When a refused candidate is a merged root, colOrder jumps to the root's last
                // covered column and the row returns to the stepped row. This keeps the next step
                // from landing inside the same merged cell again.
                iGCellKindAsMerged rootCellKind = GetCellKindAsMerged(rowIndex, fColIdxFromOrd[colOrder]);
                if (rootCellKind == iGCellKindAsMerged.MergedRoot)
                {
                    iGCellData cellData = GetCellDataInternal(rowIndex, fColIdxFromOrd[colOrder]);
                    colOrder += cellData.SpanCols - 1;
                    rowIndex = initialRowIdx;
                }
            }
        }

        /// <summary>
        /// Steps up one navigable row at a time, keeping the column chosen by
        /// GetColOrderOfCellToSelectInRowNoMerged. Without a current cell it falls back to
        /// ActionNextCol.
        /// </summary>
        private void ActionPrevRow(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fColCount == 0 || fRowCount == 0) return;
            if (fCurCell.IsEmpty)
            {
                ActionNextCol(initiatedFromCode);
                return;
            }
            int rowIndex = fCurCell.RowIndex;
            while (true)
            {
                // Returns without a move when no earlier navigable row exists. Snapping to a root
                // row above the candidate makes the next step continue above that merged cell.
                if (!GetPrevRowToNavigate(ref rowIndex)) return;
                bool isGroupRow = IsGroupRow(rowIndex);
                if (!skipGroupRows || !isGroupRow)
                {
                    int colOrder = GetColOrderOfCellToSelectInRowNoMerged(rowIndex);
                    if (colOrder >= 0)
                    {
                        int initialRowIdx = rowIndex,
                            initialColOrder = colOrder;
                        if (isGroupRow) colOrder = 0;
                        else IfMergedCellSetRowColToRoot(ref rowIndex, ref colOrder);
                        if (CanSelectCell(rowIndex, colOrder, false, false))
                        {
                            int colIndex = fColIdxFromOrd[colOrder];
                            if (CurCellRowColChangeRequestAccepted(rowIndex, colIndex, initiatedFromCode))
                            {
                                SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), initiatedFromCode);
                                fEnterMergedCellRowIndex = initialRowIdx;
                                fEnterMergedCellColOrder = initialColOrder;
                            }
                            // Any selectable candidate ends the move, even when the change request
                            // is rejected.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steps down one navigable row at a time, skipping every row covered by a merged current
        /// cell or by a refused merged candidate.
        /// </summary>
        private void ActionNextRow(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fColCount == 0 || fRowCount == 0) return;
            if (fCurCell.IsEmpty)
            {
                ActionNextCol(initiatedFromCode);
                return;
            }
            int rowIndex = fCurCell.RowIndex;
            if (fMergedCellCountAll > 0)
            {
                iGCellData cellData = GetCellDataInternal(fCurCell.RowIndex, fCurCell.ColIndex);
                // Starts from the bottom row of a merged current cell. For example, a cell at row
                // 3 with SpanRows 2 starts the step from row 4, so the first candidate is row 5 or
                // later.
                if (cellData.SpanRows > 1) rowIndex += cellData.SpanRows - 1;
            }
            while (true)
            {
                if (!GetNextRowToNavigate(ref rowIndex)) return;
                bool isGroupRow = IsGroupRow(rowIndex);
                if (!skipGroupRows || !isGroupRow)
                {
                    int colOrder = GetColOrderOfCellToSelectInRowNoMerged(rowIndex);
                    if (colOrder >= 0)
                    {
                        int initialRowIdx = rowIndex,
                            initialColOrder = colOrder;
                        if (isGroupRow) colOrder = 0;
                        else IfMergedCellSetRowColToRoot(ref rowIndex, ref colOrder);
                        if (CanSelectCell(rowIndex, colOrder, false, false))
                        {
                            int colIndex = fColIdxFromOrd[colOrder];
                            if (CurCellRowColChangeRequestAccepted(rowIndex, colIndex, initiatedFromCode))
                            {
                                SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), initiatedFromCode);
                                fEnterMergedCellRowIndex = initialRowIdx;
                                fEnterMergedCellColOrder = initialColOrder;
                            }
                            return;
                        }
                        // A refused merged root has its remaining rows skipped. For example, a
                        // root at row 7 with SpanRows 3 moves rowIndex to 9, and the next step
                        // tries row 10.
                        iGCellKindAsMerged rootCellKind = GetCellKindAsMerged(rowIndex, fColIdxFromOrd[colOrder]);
                        if (rootCellKind == iGCellKindAsMerged.MergedRoot)
                        {
                            iGCellData cellData = GetCellDataInternal(rowIndex, fColIdxFromOrd[colOrder]);
                            rowIndex += cellData.SpanRows - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves up about one page of visible row height, measured with the vertical scroll bar's
        /// large change. When the grid cannot scroll vertically it behaves like ActionFirstRow, and
        /// without a current cell it falls back to ActionNextCol.
        /// </summary>
        private void ActionPrevPage(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fRowCount == 0 || fColCount == 0) return;
            if (fCurCell.IsEmpty)
            {
                ActionNextCol(initiatedFromCode);
                return;
            }
            if (!IsScrollableVert())
            {
                ActionFirstRow(initiatedFromCode, skipGroupRows);
                return;
            }
            int heightSum = 0,
                pageHeight = fVScrollBar.fLargeChange,
                newCurCellRowIndex = fCurCell.RowIndex,
                newCurCellColOrder = GetColOrder(fCurCell.ColIndex);
            bool canSelect = false;
            int rowWithEnterMergedCellRowIndex = -1, rowWithEnterMergedCellColOrder = -1;
            // Keeps going while the page height is not yet filled or no selectable candidate has
            // been found. With a page height of 100 and rows of 20, rows cur down to cur-4 fill
            // exactly 100 and the loop stops, with cur-4 as the candidate if it is selectable. If
            // nothing is selectable yet, the scan continues past one page.
            for (int i = fCurCell.RowIndex; i >= 0 && (heightSum < pageHeight || !canSelect); --i)
            {
                iGRowData rowData = GetRowDataInternal(i);
                if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
                {
                    heightSum += rowData.Height;
                    bool isGroupRow = IsGroupRow(i);
                    if (!skipGroupRows || !isGroupRow)
                    {
                        int colOrder = GetColOrderOfCellToSelectInRowNoMerged(i);
                        if (colOrder >= 0)
                        {
                            // The entry point is recorded for every examined row that yields a
                            // column, whether or not that row turns out to be selectable.
                            rowWithEnterMergedCellRowIndex = i;
                            rowWithEnterMergedCellColOrder = colOrder;
                            if (isGroupRow) colOrder = 0;
                            else IfMergedCellSetRowColToRoot(ref i, ref colOrder);
                            // Each selectable row overwrites the candidate, so the result is the
                            // last selectable row reached when the loop ends.
                            if (CanSelectCell(i, colOrder, false))
                            {
                                canSelect = true;
                                newCurCellRowIndex = i;
                                newCurCellColOrder = colOrder;
                            }
                        }
                    }
                }
            }
            if (canSelect)
            {
                int colIndex = fColIdxFromOrd[newCurCellColOrder];
                if (CurCellRowColChangeRequestAccepted(newCurCellRowIndex, colIndex, initiatedFromCode))
                {
                    // When the target lies among the frozen rows, the scrollable area is reset to
                    // its top before the cell is made current.
                    if (newCurCellRowIndex < fFrozenRowCount && CanScrollVert()) SetVScrollBarValue(0, true);
                    SetCurCellWithEventsEnsureVisible(new iGCellNavigator(newCurCellRowIndex, colIndex), initiatedFromCode);
                    fEnterMergedCellRowIndex = rowWithEnterMergedCellRowIndex;
                    fEnterMergedCellColOrder = rowWithEnterMergedCellColOrder;
                }
            }
        }

        /// <summary>
        /// Moves down about one page of visible row height. When the grid cannot scroll vertically
        /// it behaves like ActionLastRow, and without a current cell it falls back to
        /// ActionNextCol.
        /// </summary>
        private void ActionNextPage(bool initiatedFromCode, bool skipGroupRows)
        {
            if (fRowCount == 0 || fColCount == 0) return;
            if (fCurCell.IsEmpty)
            {
                ActionNextCol(initiatedFromCode);
                return;
            }
            if (!IsScrollableVert())
            {
                ActionLastRow(initiatedFromCode, skipGroupRows);
                return;
            }
            int heightSum = 0,
                pageHeight = fVScrollBar.fLargeChange,
                newCurCellRowIndex = fCurCell.RowIndex,
                newCurCellColOrder = GetColOrder(fCurCell.ColIndex);
            bool canSelect = false;
            int rowWithEnterMergedCellRowIndex = -1, rowWithEnterMergedCellColOrder = -1;
            // Same stopping rule as ActionPrevPage: at least one page of height and at least one
            // selectable candidate, unless the rows run out first.
            for (int i = fCurCell.RowIndex; i < fRowCount && (heightSum < pageHeight || !canSelect); ++i)
            {
                iGRowData rowData = GetRowDataInternal(i);
                if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
                {
                    heightSum += rowData.Height;
                    bool isGroupRow = IsGroupRow(i);
                    if (!skipGroupRows || !isGroupRow)
                    {
                        int colOrder = GetColOrderOfCellToSelectInRowNoMerged(i);
                        if (colOrder >= 0)
                        {
                            rowWithEnterMergedCellRowIndex = i;
                            rowWithEnterMergedCellColOrder = colOrder;
                            if (isGroupRow) colOrder = 0;
                            else IfMergedCellSetRowColToRoot(ref i, ref colOrder);
                            if (CanSelectCell(i, colOrder, false))
                            {
                                canSelect = true;
                                newCurCellRowIndex = i;
                                newCurCellColOrder = colOrder;
                            }
                            // Restores i to the pre-snap row, because snapping to a merged root
                            // above would otherwise send the downward scan back to rows it has
                            // already passed.
                            i = rowWithEnterMergedCellRowIndex;
                        }
                    }
                }
            }
            if (canSelect)
            {
                int colIndex = fColIdxFromOrd[newCurCellColOrder];
                if (CurCellRowColChangeRequestAccepted(newCurCellRowIndex, colIndex, initiatedFromCode))
                {
                    SetCurCellWithEventsEnsureVisible(new iGCellNavigator(newCurCellRowIndex, colIndex), initiatedFromCode);
                    fEnterMergedCellRowIndex = rowWithEnterMergedCellRowIndex;
                    fEnterMergedCellColOrder = rowWithEnterMergedCellColOrder;
                }
            }
        }

        /// <summary>
        /// Moves started from code are always accepted. Otherwise up to three request events are
        /// raised in order: row, then column, then cell. Each is raised only if its part would
        /// change or there is no current cell, and the first handler that clears DoDefault cancels
        /// the move and skips the remaining events.
        /// </summary>
        private bool CurCellRowColChangeRequestAccepted(int rowIndex, int colIndex, bool initiatedFromCode)
        {
            if (initiatedFromCode) return true;
            if (fCurCell.IsEmpty || fCurCell.RowIndex != rowIndex)
            {
                iGCurRowChangeRequestEventArgs ea = new iGCurRowChangeRequestEventArgs(rowIndex, true);
                OnCurRowChangeRequest(ea);
                if (!ea.DoDefault) return false;
            }
            if (fCurCell.IsEmpty || fCurCell.ColIndex != colIndex)
            {
                // The column events receive colIndex - 1, so internal column index 3 is reported
                // as 2.
                iGCurColChangeRequestEventArgs ea = new iGCurColChangeRequestEventArgs(colIndex - 1, true);
                OnCurColChangeRequest(ea);
                if (!ea.DoDefault) return false;
            }
            if (fCurCell.IsEmpty || fCurCell.RowIndex != rowIndex || fCurCell.ColIndex != colIndex)
            {
                iGCurCellChangeRequestEventArgs ea = new iGCurCellChangeRequestEventArgs(rowIndex, colIndex - 1, true);
                OnCurCellChangeRequest(ea);
                if (!ea.DoDefault) return false;
            }
            return true;
        }

        /// <summary>
        /// Chooses a target column order for a vertical move without snapping it to a merged root.
        /// With no current cell it takes the row's first navigable cell. Otherwise it keeps the
        /// current column's order.
        /// </summary>
        private int GetColOrderOfCellToSelectInRowNoMerged(int rowIndex)
        {
            int result;
            if (fCurCell.IsEmpty) result = GetColOrderOfFirstCellToNavigateInRow(rowIndex);
            else
            {
                result = GetColOrder(fCurCell.ColIndex);
                // When the current cell is the order 0 cell or a merged root, the remembered entry
                // column is used if one is set (-1 means none). For example, a cell entered at
                // order 4 that sits on a group row hands order 4 to the next row. An unselectable
                // choice falls back to a wrapping search.
                if (result == 0 || GetCellKindAsMerged(fCurCell) == iGCellKindAsMerged.MergedRoot)
                {
                    if (fEnterMergedCellColOrder != -1) result = fEnterMergedCellColOrder;
                    if (!CanSelectCell(rowIndex, result, false)) result = FindFirstSelectableCellColOrderInRowNoMerged(rowIndex, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Scans once around the row in draw order from startColOrder, wrapping to 0 after the last
        /// column. With fColCount 5 and a start at draw position 3, it tests 3, 4, 0, 1, 2. It
        /// returns -1 when none of them is a selectable cell with nonzero width.
        /// </summary>
        private int FindFirstSelectableCellColOrderInRowNoMerged(int rowIndex, int startColOrder)
        {
            int startDrawColOrder = ColOrderToDrawColOrder(startColOrder),
                drawColOrder = startDrawColOrder;
            do
            {
                int colOrder = DrawColOrderToColOrder(drawColOrder);
                if (CanNavigateToCellCheckColWidth(rowIndex, colOrder)) return colOrder;
                ++drawColOrder;
                if (drawColOrder == fColCount) drawColOrder = 0;
            } while (drawColOrder != startDrawColOrder);
            return -1;
        }

        /// <summary>
        /// On success, colOrder holds the nearest earlier navigable column. On failure, it is set
        /// to the last drawn column so the caller can continue from the right end of the previous
        /// row.
        /// </summary>
        private bool GetPrevColToNavigate(ref int colOrder)
        {
            for (int i = ColOrderToDrawColOrder(colOrder) - 1; i >= 0; --i)
            {
                colOrder = DrawColOrderToColOrder(i);
                if (CanNavigateToCellsInCol(colOrder)) return true;
            }
            colOrder = DrawColOrderToColOrder(fColCount - 1);
            return false;
        }

        /// <summary>
        /// On success, colOrder holds the nearest later navigable column. On failure, it is set to
        /// the first drawn column so the caller can continue from the left end of the next row.
        /// </summary>
        private bool GetNextColToNavigate(ref int colOrder)
        {
            for (int i = ColOrderToDrawColOrder(colOrder) + 1; i < fColCount; ++i)
            {
                colOrder = DrawColOrderToColOrder(i);
                if (CanNavigateToCellsInCol(colOrder)) return true;
            }
            colOrder = DrawColOrderToColOrder(0);
            return false;
        }

        /// <summary>
        /// A column is navigable when it passes the column selection checks with visibility
        /// required and has a width above zero, so zero-width columns are stepped over.
        /// </summary>
        private bool CanNavigateToCellsInCol(int colOrder)
        {
            int colIndex = fColIdxFromOrd[colOrder];
            return CanSelectCellsInCol(colOrder, false, true) && fColDatas[colIndex].Width > 0;
        }

        /// <summary>
        /// Cell-level version of CanNavigateToCellsInCol: the full CanSelectCell check plus a width
        /// above zero.
        /// </summary>
        private bool CanNavigateToCellCheckColWidth(int rowIndex, int colOrder)
        {
            int colIndex = fColIdxFromOrd[colOrder];
            return CanSelectCell(rowIndex, colOrder, false) && fColDatas[colIndex].Width > 0;
        }

        /// <summary>
        /// Moves at least one row up, stopping at the first navigable row. If none is found,
        /// rowIndex is left at 0 and false is returned. A start at row 0 returns false unchanged.
        /// </summary>
        private bool GetPrevRowToNavigate(ref int rowIndex)
        {
            while (rowIndex > 0)
            {
                --rowIndex;
                if (CanNavigateToCellsInRow(rowIndex)) return true;
            }
            return false;
        }

        /// <summary>
        /// Moves at least one row down, stopping at the first navigable row. If none is found,
        /// rowIndex is left at the last row and false is returned.
        /// </summary>
        private bool GetNextRowToNavigate(ref int rowIndex)
        {
            while (rowIndex < fRowCount - 1)
            {
                ++rowIndex;
                if (CanNavigateToCellsInRow(rowIndex)) return true;
            }
            return false;
        }

        /// <summary>
        /// A row is navigable when it passes the row checks with visibility required and has a
        /// height above zero.
        /// </summary>
        private bool CanNavigateToCellsInRow(int rowIndex)
        {
            return CanSelectCellsInRow(rowIndex, false, true) && GetRowDataInternal(rowIndex).Height > 0;
        }

        /// <summary>
        /// Cell-level check plus a row height above zero. GetRowIndexOfFirstCellToNavigateInCol
        /// uses it.
        /// </summary>
        private bool CanNavigateToCellCheckRowHeight(int rowIndex, int colOrder)
        {
            return CanSelectCell(rowIndex, colOrder, false) && GetRowDataInternal(rowIndex).Height > 0;
        }

        /// <summary>
        /// Walks draw positions from the left and snaps each to its merged root. It returns the
        /// root's column order, not its row, or -1 when no cell in the row is navigable.
        /// </summary>
        private int GetColOrderOfFirstCellToNavigateInRow(int rowIndex)
        {
            for (int i = 0; i < fColCount; ++i)
            {
                int colOrder = DrawColOrderToColOrder(i);
                // A copy of the row is snapped so that rowIndex stays unchanged for the next
                // column.
                int rowI = rowIndex;
                IfMergedCellSetRowColToRoot(ref rowI, ref colOrder);
                if (CanNavigateToCellCheckColWidth(rowI, colOrder)) return colOrder;
            }
            return -1;
        }

        /// <summary>
        /// Mirror of GetColOrderOfFirstCellToNavigateInRow that walks draw positions from the
        /// right.
        /// </summary>
        private int GetColOrderOfLastCellToNavigateInRow(int rowIndex)
        {
            for (int i = fColCount - 1; i >= 0; --i)
            {
                int colOrder = DrawColOrderToColOrder(i);
                int rowI = rowIndex;
                IfMergedCellSetRowColToRoot(ref rowI, ref colOrder);
                if (CanNavigateToCellCheckColWidth(rowI, colOrder)) return colOrder;
            }
            return -1;
        }

        /// <summary>
        /// Takes a column index and returns the row index of the first navigable cell's merged
        /// root, or -1 when there is none.
        /// </summary>
        private int GetRowIndexOfFirstCellToNavigateInCol(int colIndex)
        {
            for (int i = 0; i < fRowCount; ++i)
            {
                // The order is recomputed on each pass because snapping in an earlier pass may
                // have changed colOrder.
                int colOrder = GetColOrder(colIndex);
                int rowI = i;
                IfMergedCellSetRowColToRoot(ref rowI, ref colOrder);
                if (CanNavigateToCellCheckRowHeight(rowI, colOrder)) return rowI;
            }
            return -1;
        }

        /// <summary>
        /// Selects a range that includes the two given cells
        /// </summary>
        /// <param name="startRowIndex">The index of one row</param>
        /// <param name="startColIndex">The index of one column</param>
        /// <param name="endRowIndex">The index of another row</param>
        /// <param name="endColIndex">The index of another column</param>
        /// <exception cref="System.InvalidOperationException">If SelectionMode is iGSelectionMode.One and startRowIndex != endRowIndex || startColIndex != endColIndex</exception>
        /// <exception cref="System.InvalidOperationException">If SelectionMode is iGSelectionMode.None</exception>
        /// <exception cref="System.InvalidOperationException">If RowMode is set to true</exception>
        public void SelectCellRange(int startRowIndex, int startColIndex, int endRowIndex, int endColIndex)
        {
            // Indices are validated before any mode check, so a bad index is reported first.
            CheckCellIndices(startRowIndex, startColIndex);
            CheckCellIndices(endRowIndex, endColIndex);
            if (fRowMode) throw new InvalidOperationException();
            if (fSelectionMode == iGSelectionMode.None)
                throw new InvalidOperationException("Ranges can be selected only in multiselect mode");
            if (fSelectionMode == iGSelectionMode.One)
            {
                if (startRowIndex != endRowIndex || startColIndex != endColIndex)
                    throw new InvalidOperationException("Ranges can be selected only in multiselect mode");
            }
            // The final true selects the range. DeselectCellRange passes false to the same
            // routine.
            SelectRangeOfCells(new iGCellNavigator(startRowIndex, startColIndex), new iGCellNavigator(endRowIndex, endColIndex), true);
            DoSelectionChanged();
            // The change event is raised without checking whether the selection actually changed;
            // the repaint happens only when fRedraw is set.
            if (fRedraw) Invalidate();
        }

        /// <summary>
        /// Selects a range that includes the two given rows
        /// </summary>
        /// <param name="startRowIndex">The index of one row</param>
        /// <param name="endRowIndex">The index of another row</param>
        /// <exception cref="System.InvalidOperationException">If RowMode is true, SelectionMode is iGSelectionMode.One and startRowIndex != endRowIndex</exception>
        /// <exception cref="System.InvalidOperationException">If RowMode is true and SelectionMode is iGSelectionMode.None</exception>
        /// <exception cref="System.InvalidOperationException">If RowMode is false, RowSelectionInCellMode is iGRowSelectionInCellModeTypes.SingleRow and startRowIndex != endRowIndex</exception>
        /// <exception cref="System.InvalidOperationException">If RowMode is false and RowSelectionInCellMode is iGRowSelectionInCellModeTypes.None</exception>
        public void SelectRowRange(int startRowIndex, int endRowIndex)
        {
            CheckRowIndex(startRowIndex);
            CheckRowIndex(endRowIndex);
            // Row mode limits ranges through fSelectionMode, while cell mode limits them through
            // fRowSelectionInCellMode. In both, a single-item mode still allows a range whose two
            // ends are equal.
            if (fRowMode)
            {
                if (fSelectionMode == iGSelectionMode.None)
                    throw new InvalidOperationException(
                        "Ranges can be selected only in multiselect mode");
                if (fSelectionMode == iGSelectionMode.One)
                {
                    if (startRowIndex != endRowIndex)
                        throw new InvalidOperationException(
                            "Ranges can be selected only in multiselect mode");
                }
            }
            else
            {
                if (fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.None)
                    throw new InvalidOperationException(
                        "Ranges can be selected only in multiselect mode");
                if (fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.SingleRow)
                {
                    if (startRowIndex != endRowIndex)
                        throw new InvalidOperationException(
                            "Ranges can be selected only in multiselect mode");
                }
            }
            // The final true selects the rows. DeselectRowRange passes false to the same routine.
            SelectRangeOfRows(startRowIndex, endRowIndex, true);
            DoSelectionChanged();
            if (fRedraw) Invalidate();
        }

        /// <summary>
        /// Deselects the range of the given cells
        /// </summary>
        /// <param name="startRowIndex">The index of one row</param>
        /// <param name="startColIndex">The index of one column</param>
        /// <param name="endRowIndex">The index of another row</param>
        /// <param name="endColIndex">The index of another column</param>
        public void DeselectCellRange(int startRowIndex, int startColIndex, int endRowIndex, int endColIndex)
        {
            // Deselecting has no mode checks, so it is allowed in every selection mode, including
            // row mode.
            CheckCellIndices(startRowIndex, startColIndex);
            CheckCellIndices(endRowIndex, endColIndex);
            SelectRangeOfCells(new iGCellNavigator(startRowIndex, startColIndex), new iGCellNavigator(endRowIndex, endColIndex), false);
            DoSelectionChanged();
            if (fRedraw) Invalidate();
        }

        /// <summary>
        /// Deselects the range of the given rows
        /// </summary>
        /// <param name="startRowIndex">The index of one row</param>
        /// <param name="endRowIndex">The index of another row</param>
        public void DeselectRowRange(int startRowIndex, int endRowIndex)
        {
            CheckRowIndex(startRowIndex);
            CheckRowIndex(endRowIndex);
            // Same path as SelectRowRange with false, so the rows are removed from the selection.
            SelectRangeOfRows(startRowIndex, endRowIndex, false);
            DoSelectionChanged();
            if (fRedraw) Invalidate();
        }

        /// <summary>
        /// Sends the request to row or cell selection by fRowMode. colIndex is ignored in row mode.
        /// </summary>
        private bool SetItemSelectedToTrue(int rowIndex, int colIndex, bool multiSelect, bool invalidate)
        {
            if (fRowMode) return SetRowSelectedToTrue(rowIndex, multiSelect, invalidate);
            return SetCellSelectedToTrue(rowIndex, colIndex, multiSelect, invalidate);
        }

        /// <summary>
        /// Returns true whenever the row was not already the sole selected row. That includes
        /// multi-select when the row was already one of several and nothing is added. Callers use
        /// the result to decide whether to raise DoSelectionChanged.
        /// </summary>
        internal bool SetRowSelectedToTrue(int rowIndex, bool multiSelect, bool invalidate)
        {
            bool rowIsTheOnlySelectedRow = fSelectedRows.Count == 1 && fSelectedRows.GetItem(0) == rowIndex;
            // Single selection first clears every other row, unless this row is already the only
            // one selected.
            if (!rowIsTheOnlySelectedRow && !multiSelect) DeselectAllRows(invalidate, false);
            bool eventRequired = false;
            // The Contains check keeps the same row from being added twice.
            if (!rowIsTheOnlySelectedRow && !fSelectedRows.Contains(rowIndex))
            {
                fSelectedRows.Add(rowIndex);
                eventRequired = true;
            }

            // The row is repainted only when it was newly added, redraw is enabled and the caller
            // asked for invalidation.
            if (fRedraw && invalidate && eventRequired) InvalidateRow(rowIndex);
            return !rowIsTheOnlySelectedRow;
        }
    }
}
