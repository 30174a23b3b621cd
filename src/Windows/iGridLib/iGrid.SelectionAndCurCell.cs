/*
 * Keeps the grid's selection and current cell in step with mouse, keyboard and code requests, and
 * with rows and columns being added, removed, moved or sorted. Selection lives in two ordered
 * lists: fSelectedCells in cell mode and fSelectedRows in row mode, with fRowMode picking which
 * one the Item methods use. Range methods walk these lists using the complemented insertion points
 * that IndexOf returns for missing items. Mouse-down handlers either change the selection at once
 * or set fChangeSelectionOnMouseUp, so the matching mouse-up handler applies the toggle later, and
 * fBeginSelectWithShiftCell anchors Shift ranges. Current-cell moves go through
 * SetCurCellWithEventsEnsureVisibleIfSpecified, which raises SelectionChanged before the
 * current-cell events.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace EvteRio.Windows.iGridLib
{
	public partial class iGrid : Control, ISupportInitialize
	{
		private bool SetCellSelectedToTrue(int rowIndex, int colIndex, bool multiSelect, bool invalidate)
		{
			// True only when the selection is exactly this one cell; in that case nothing is
			// deselected, added or repainted.
			bool cellIsTheOnlySelectedCell;
			if (fSelectedCells.Count == 1 && fSelectedCells.GetItem(0) == new iGCellNavigator(rowIndex, colIndex))
			{
				cellIsTheOnlySelectedCell = true;
			}
			else
			{
				cellIsTheOnlySelectedCell = false;
			}
			// Without multiSelect the cell replaces the whole selection, and the other cells are
			// repainted by DeselectAllCells under the same invalidate flag.
			if (!cellIsTheOnlySelectedCell && !multiSelect)
			{
				DeselectAllCells(invalidate, false);
			}
			bool becameSelected = false;
			if (!cellIsTheOnlySelectedCell && !GetCellSelectedInternal(rowIndex, colIndex))
			{
				fSelectedCells.Add(new iGCellNavigator(rowIndex, colIndex));
				becameSelected = true;
			}
			if (fRedraw & invalidate & becameSelected)
			{
				InvalidateCell(rowIndex, colIndex);
			}
			// The result is the negation of the sole-selection check, so callers treat every other
			// call as a selection change and raise SelectionChanged.
			return !cellIsTheOnlySelectedCell;
		}

		private bool SetItemSelectedToFalse(int rowIndex, int colIndex, bool invalidate)
		{
			if (fRowMode)
			{
				return SetRowSelectedToFalse(rowIndex, invalidate);
			}
			return SetCellSelectedToFalse(rowIndex, colIndex, invalidate);
		}

		private bool SetRowSelectedToFalse(int rowIndex, bool invalidate)
		{
			// Returns true only if the row was in the list and has been removed.
			int idx = fSelectedRows.IndexOf(rowIndex);
			if (idx >= 0)
			{
				fSelectedRows.RemoveAt(idx);
				if (fRedraw & invalidate)
				{
					InvalidateRow(rowIndex);
				}
				return true;
			}
			return false;
		}

		private bool SetCellSelectedToFalse(int rowIndex, int colIndex, bool invalidate)
		{
			int idx = fSelectedCells.IndexOf(new iGCellNavigator(rowIndex, colIndex));
			if (idx >= 0)
			{
				fSelectedCells.RemoveAt(idx);
				if (fRedraw & invalidate)
				{
					InvalidateCell(rowIndex, colIndex);
				}
				return true;
			}
			return false;
		}

		internal bool GetItemSelectedInternal(int rowIndex, int colIndex)
		{
			if (fRowMode)
			{
				return GetRowSelectedInternal(rowIndex);
			}
			return GetCellSelectedInternal(rowIndex, colIndex);
		}

		internal bool GetCellSelectedInternal(int rowIndex, int colIndex)
		{
			return fSelectedCells.Contains(new iGCellNavigator(rowIndex, colIndex));
		}

		internal bool GetRowSelectedInternal(int rowIndex)
		{
			// This is the only method in this file that allows fSelectedRows to be null; a null
			// list is read as no rows selected.
			if (fSelectedRows == null)
			{
				return false;
			}
			return fSelectedRows.Contains(rowIndex);
		}

		private void SelectRange(iGCellNavigator navigator1, iGCellNavigator navigator2, bool select)
		{
			// Row mode ignores both column indices, so the range covers whole rows between the two
			// navigators.
			if (fRowMode)
			{
				SelectRangeOfRows(navigator1.RowIndex, navigator2.RowIndex, select);
				return;
			}
			SelectRangeOfCells(navigator1, navigator2, select);
		}

		private void SelectRangeOfRows(int rowIndex1, int rowIndex2, bool select)
		{
			int fromRow, toRow;
			// The loop walks the ordered row list alongside the row range and reuses r as the
			// search start, so each row is looked up from the last position. For example, with
			// [1,4,7] selected and rows 3..5 selected, 3 is inserted at position 1, 4 is found at
			// 2, and 5 is inserted at 3, giving [1,3,4,5,7].
			GetMinMax(rowIndex1, rowIndex2, out fromRow, out toRow);
			int r = fSelectedRows.IndexOf(fromRow);
			for (int row = fromRow; row <= toRow; row++)
			{
				int idx;
				if (r >= 0)
				{
					idx = r;
				}
				else
				{
					// A negative r is the complement of the insertion point, so ~r turns it back
					// into a position to search from.
					idx = ~r;
				}
				if (idx < fSelectedRows.Count)
				{
					r = fSelectedRows.IndexOf(row, idx);
				}
				else
				{
					// When the search start is past the end, the complemented count is stored so a
					// later Insert appends.
					r = ~fSelectedRows.Count;
				}
				if (r >= 0)
				{
					if (!select)
					{
						fSelectedRows.RemoveAt(r);
					}
				}
				else if (select && CanSelectRow(row, true))
				{
					// Rows refused by CanSelectRow are skipped, so a selected range can have gaps.
					fSelectedRows.Insert(row, ~r);
				}
			}
		}

		private void SelectRangeOfCells(iGCellNavigator navigator1, iGCellNavigator navigator2, bool select)
		{
			int fromRow, toRow;
			GetMinMax(navigator1.RowIndex, navigator2.RowIndex, out fromRow, out toRow);
			int fromCol, toCol;
			// Column bounds are taken as display orders and turned back into indices through
			// fColIdxFromOrd. The range therefore follows the visual column layout, not the index
			// order.
			GetMinMax(GetColOrder(navigator1.ColIndex), GetColOrder(navigator2.ColIndex), out fromCol, out toCol);
			// This fast path applies only when the grid has no merged cells, so each range
			// position is its own cell.
			if (fMergedCellCountAll == 0)
			{
				// IndexOfRow gives the position of the row's first selected cell, or a
				// complemented insertion point, and r carries that position from row to row.
				int r = fSelectedCells.IndexOfRow(fromRow);
				for (int row = fromRow; row <= toRow; row++)
				{
					int rowSearchStart;
					if (r >= 0)
					{
						rowSearchStart = r;
					}
					else
					{
						rowSearchStart = ~r;
					}
					if (rowSearchStart < fSelectedCells.Count)
					{
						r = fSelectedCells.IndexOfRow(row, rowSearchStart);
					}
					else
					{
						r = ~fSelectedCells.Count;
					}
					for (int col = fromCol; col <= toCol; col++)
					{
						iGCellNavigator cell = new iGCellNavigator(row, fColIdxFromOrd[col]);
						int selCellPos;
						if (r >= 0)
						{
							selCellPos = fSelectedCells.IndexOf(cell, r);
						}
						else
						{
							// With no cells yet in this row, the complemented insertion point is
							// passed on, and ~selCellPos below turns it back into an index.
							selCellPos = r;
						}
						if (selCellPos >= 0)
						{
							if (!select)
							{
								fSelectedCells.RemoveAt(selCellPos);
							}
						}
						else if (select && CanSelectCell(row, col, true))
						{
							fSelectedCells.Insert(cell, ~selCellPos);
							if (r < 0)
							{
								// After the row's first insert, r becomes that position, so later
								// columns in the same row search from it instead of reusing the
								// stale negative value.
								r = ~r;
							}
						}
					}
				}
				return;
			}
			// With merged cells, every position in the range is mapped to its merged root, and
			// only roots are stored. A root reached again from another spanned position is already
			// present when selecting, or already gone when deselecting, so it is never added or
			// removed twice.
			for (int row = fromRow; row <= toRow; row++)
			{
				for (int col = fromCol; col <= toCol; col++)
				{
					// The merge kind is read for the visited position before it is mapped to the
					// root.
					iGCellKindAsMerged colMergedKind = GetCellKindAsMerged(row, fColIdxFromOrd[col]);
					int r = row;
					int c = col;
					IfMergedCellSetRowColToRoot(ref r, ref c);
					int colIndex = fColIdxFromOrd[c];
					iGCellNavigator rootCell = new iGCellNavigator(r, colIndex);
					int rootSelPos = fSelectedCells.IndexOf(rootCell);
					if (rootSelPos >= 0)
					{
						if (!select)
						{
							fSelectedCells.RemoveAt(rootSelPos);
						}
					}
					else if (select)
					{
						bool cellIsSelectable;
						if (colMergedKind == iGCellKindAsMerged.None)
						{
							cellIsSelectable = CanSelectCell(r, c, true);
						}
						else
						{
							bool atLeastOneRowVisible = false;
							bool atLeastOneColVisible = false;
							iGCellData cd = GetCellDataInternal(r, colIndex);
							int cellFrom, cellTo, roiFrom, roiTo;
							// GetMinMax keeps the larger start and the smaller end, so
							// roiFrom..roiTo is the overlap of the merged cell's rows with the
							// selected rows. For example, a cell at row 4 spanning 3 rows, with
							// the range running to row 5, gives rows 4..5.
							GetMinMax(r, fromRow, out cellFrom, out roiFrom);
							GetMinMax(r + cd.SpanRows - 1, toRow, out roiTo, out cellTo);
							for (int rr = roiFrom; rr <= roiTo; rr++)
							{
								if (IsRowVisibleInternal(rr))
								{
									atLeastOneRowVisible = true;
									break;
								}
							}
							GetMinMax(c, fromCol, out cellFrom, out roiFrom);
							GetMinMax(c + cd.SpanCols - 1, toCol, out roiTo, out cellTo);
							for (int cc = roiFrom; cc <= roiTo; cc++)
							{
								if (IsColVisible(fColIdxFromOrd[cc]))
								{
									atLeastOneColVisible = true;
									break;
								}
							}
							// A merged cell counts as selectable when the overlap has at least one
							// visible row and one visible column; otherwise fSelectInvisibleCells
							// decides.
							cellIsSelectable = atLeastOneRowVisible && atLeastOneColVisible ? CanSelectCell(r, c, false, false) : fSelectInvisibleCells;
						}
						if (cellIsSelectable)
						{
							fSelectedCells.Insert(rootCell, ~rootSelPos);
						}
					}
				}
			}
		}

		private void SelectAllCells()
		{
			// Select-all of cells is refused in row mode, in None and One selection modes, and
			// when there are no rows.
			if (fRowCount == 0 || fRowMode || fSelectionMode == iGSelectionMode.None || fSelectionMode == iGSelectionMode.One)
			{
				return;
			}
			fSelectedCells.Clear();
			fSelectedCells.SetCapacity(fRowCount * fColCount);
			for (int r = 0; r < fRowCount; r++)
			{
				// Internal column indices start at 1 here, the same offset the public SetCurCell
				// overloads add to a column index.
				for (int c = 1; c < fColCount; c++)
				{
					if (CanSelectCell(r, GetColOrder(c), true))
					{
						// Appending in row-then-column order keeps the list in the order that the
						// range methods' searches expect.
						fSelectedCells.Insert(new iGCellNavigator(r, c), fSelectedCells.Count);
					}
				}
			}
			// SelectionChanged is raised even if no cell passed CanSelectCell.
			DoSelectionChanged();
			if (fRedraw)
			{
				Invalidate();
			}
		}

		private void SelectAllRows()
		{
			if (fRowCount == 0)
			{
				return;
			}
			if (fRowMode)
			{
				// Row mode is gated by the selection mode, and cell mode by
				// fRowSelectionInCellMode; both refuse the single-item and no-selection settings.
				if (fSelectionMode == iGSelectionMode.None || fSelectionMode == iGSelectionMode.One)
				{
					return;
				}
			}
			else if (fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.None || fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.SingleRow)
			{
				return;
			}
			fSelectedRows.Clear();
			fSelectedRows.SetCapacity(fRowCount);
			for (int r = 0; r < fRowCount; r++)
			{
				if (CanSelectRow(r, true))
				{
					fSelectedRows.Insert(r, fSelectedRows.Count);
				}
			}
			DoSelectionChanged();
			if (fRedraw)
			{
				Invalidate();
			}
		}

		private bool DeselectAll(bool invalidate, bool generateEvent, bool checkSelectionMode)
		{
			// When checkSelectionMode is false, callers in One mode can still clear the selection,
			// as the current-cell handlers do when the current cell becomes empty.
			if (checkSelectionMode)
			{
				if (fSelectionMode == iGSelectionMode.None || fSelectionMode == iGSelectionMode.One)
				{
					return false;
				}
			}
			if (fRowMode)
			{
				return DeselectAllRows(invalidate, generateEvent);
			}
			return DeselectAllCells(invalidate, generateEvent);
		}

		private void DeselectAllCells()
		{
			DeselectAllCells(true, true);
		}

		private void DeselectAllRows()
		{
			DeselectAllRows(true, true);
		}

		private bool DeselectAllRows(bool invalidate, bool generateEvent)
		{
			if (fSelectedRows.Count == 0)
			{
				return false;
			}
			// The repaint comes before Clear because InvalidateSelectedRows reads the list to
			// choose what to repaint.
			if (fRedraw & invalidate)
			{
				InvalidateSelectedRows();
			}
			fSelectedRows.Clear();
			if (generateEvent)
			{
				DoSelectionChanged();
			}
			return true;
		}

		private bool DeselectAllCells(bool invalidate, bool generateEvent)
		{
			if (fSelectedCells.Count == 0)
			{
				return false;
			}
			// The repaint comes before Clear because InvalidateSelectedCells reads the list to
			// choose between one cell and the whole control.
			if (fRedraw & invalidate)
			{
				InvalidateSelectedCells();
			}
			fSelectedCells.Clear();
			if (generateEvent)
			{
				DoSelectionChanged();
			}
			return true;
		}

		private void InvalidateSelected()
		{
			if (fRowMode)
			{
				InvalidateSelectedRows();
				return;
			}
			// Cell mode repaints selected rows too, since rows can also be selected in cell mode
			// through fRowSelectionInCellMode.
			InvalidateSelectedRows();
			InvalidateSelectedCells();
		}

		private void InvalidateSelectedRows()
		{
			if (fSelectedRows.Count > 0)
			{
				// A single item repaints only its own area; two or more repaint the whole control
				// instead of each bounds.
				if (fSelectedRows.Count == 1)
				{
					InvalidateRow(fSelectedRows.GetItem(0));
				}
				else
				{
					Invalidate();
				}
			}
		}

		private void InvalidateSelectedCells()
		{
			if (fSelectedCells.Count > 0)
			{
				if (fSelectedCells.Count == 1)
				{
					iGCellNavigator c = fSelectedCells.GetItem(0);
					InvalidateCell(c.RowIndex, c.ColIndex);
				}
				else
				{
					Invalidate();
				}
			}
		}

		private void ChangeSelectionOnCurCellChanged(ref bool raiseSelChanged)
		{
			// Only One mode ties the selection to the current cell. The result is ORed into
			// raiseSelChanged so the caller raises a single event, and no repaint is requested
			// here.
			if (fSelectionMode == iGSelectionMode.One)
			{
				if (!fCurCell.IsEmpty)
				{
					raiseSelChanged = raiseSelChanged | SetItemSelectedToTrue(fCurCell.RowIndex, fCurCell.ColIndex, false, false);
				}
				else
				{
					raiseSelChanged = raiseSelChanged | DeselectAll(false, false, false);
				}
			}
		}

		private bool ChangeSelectionAndCurCellOnMouseDownInCell(Keys modifierKeys)
		{
			int colIndex = GetColIndex(fMouseData.ColOrder);
			// IncludeInSelect decides whether the clicked column is used as given or a substitute
			// column is picked for the row.
			return ChangeSelectionAndCurCellOnMouseDownCore(fMouseData.RowIndex, colIndex, GetColData(colIndex).IncludeInSelect, modifierKeys);
		}

		private void ChangeSelectionAndCurCellOnMouseDownInLevelArea(int rowIndex, Keys modifierKeys)
		{
			ChangeSelectionAndCurCellOnMouseDownCore(rowIndex, -1, false, modifierKeys);
		}

		private void ChangeSelectionAndCurCellOnMouseDownInRowHeader(Keys modifierKeys)
		{
			if (fRowMode)
			{
				ChangeSelectionAndCurCellOnMouseDownCore(fMouseData.RowIndex, -1, false, modifierKeys);
				return;
			}
			if (fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.None)
			{
				ChangeSelectionAndCurCellOnMouseDownCore(fMouseData.RowIndex, -1, false, modifierKeys);
				return;
			}
			if (!CanSelectRow(fMouseData.RowIndex, false))
			{
				return;
			}
			// In cell mode with row selection enabled, a header click only changes row selection
			// and leaves the current cell where it is.
			ChangeRowSelectionOnRowHdrMouseDownInCellMode(fMouseData.RowIndex, (modifierKeys & Keys.Control) == Keys.Control, (modifierKeys & Keys.Shift) == Keys.Shift);
		}

		private bool ChangeSelectionAndCurCellOnMouseDownCore(int rowIndex, int colIndex, bool isColIndexSpecified, Keys modifierKeys)
		{
			if (!isColIndexSpecified)
			{
				// With no usable column, a column for the row is picked and moved to its merged
				// root. A negative result means nothing in the row can be selected, so the click
				// is ignored.
				colIndex = GetColIndexOfCellToSelectWhenNotIncludedInSelectionColIsClicked(rowIndex);
				if (colIndex < 0)
				{
					return false;
				}
				int colOrder = GetColOrder(colIndex);
				IfMergedCellSetRowColToRoot(ref rowIndex, ref colOrder);
				colIndex = fColIdxFromOrd[colOrder];
			}
			else if (!CanSelectCell(rowIndex, GetColOrder(colIndex), false, false))
			{
				return false;
			}
			// The selection changes only if the move is accepted. The move is then made with
			// initiatedFromCode false, so SetCurCellNoEvents neither resets the Shift anchor nor
			// reselects, which keeps the selection just built by the mouse handler.
			if (CurCellRowColChangeRequestAccepted(rowIndex, colIndex, false))
			{
				ChangeSelectionOnCellMouseDown(rowIndex, colIndex, (modifierKeys & Keys.Control) == Keys.Control, (modifierKeys & Keys.Shift) == Keys.Shift, true);
				SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), false);
				return true;
			}
			return false;
		}

		internal void ChangeSelectionOnCurCellKeyboardChange(iGCellNavigator oldCurCell, bool control, bool shift)
		{
			bool changed = false;
			switch (fSelectionMode)
			{
				case iGSelectionMode.None:
					fBeginSelectWithShiftCell = iGCellNavigator.Empty;
					// Unlike the One case, no selection change happens in None mode; only the
					// Shift anchor is dropped.
					break;
				case iGSelectionMode.One:
					fBeginSelectWithShiftCell = iGCellNavigator.Empty;
					if (!fCurCell.IsEmpty)
					{
						changed = SetItemSelectedToTrue(fCurCell.RowIndex, fCurCell.ColIndex, false, true);
					}
					else
					{
						changed = DeselectAll(true, false, false);
					}
					break;
				case iGSelectionMode.MultiSimple:
				case iGSelectionMode.MultiExtended:
					if (fSelectionMode == iGSelectionMode.MultiExtended)
					{
						// In MultiExtended, a plain arrow move collapses the selection to the new
						// current cell, because multiSelect false deselects everything else.
						if (!shift && !control)
						{
							fBeginSelectWithShiftCell = iGCellNavigator.Empty;
							if (!fCurCell.IsEmpty)
							{
								changed = SetItemSelectedToTrue(fCurCell.RowIndex, fCurCell.ColIndex, false, true);
							}
							break;
						}
						if (!control)
						{
							// Shift without Control starts the range from a clean selection; Shift
							// with Control adds the range to what is already selected.
							changed |= DeselectAll(true, false, false);
						}
					}
					if (!shift)
					{
						fBeginSelectWithShiftCell = iGCellNavigator.Empty;
						// Without Shift, MultiSimple and Control-only moves return here without
						// altering the selection, so no event is raised.
						return;
					}
					if (fCurCell.IsEmpty)
					{
						return;
					}
					// With no previous cell, or with a previous cell in a non-data row and no
					// anchor set, only the new current cell is added, and no range is drawn.
					if (oldCurCell.IsEmpty || (GetRowDataInternal(oldCurCell.RowIndex).Type != iGRowType.DataRow && fBeginSelectWithShiftCell.IsEmpty))
					{
						changed = SetItemSelectedToTrue(fCurCell.RowIndex, fCurCell.ColIndex, true, true);
					}
					else
					{
						if (fBeginSelectWithShiftCell.IsEmpty)
						{
							// The first Shift move anchors at the cell left behind, and later
							// Shift moves reuse that anchor. For example, an anchor at row 2 and a
							// move to row 5 select rows 2 through 5.
							fBeginSelectWithShiftCell = oldCurCell;
						}
						SelectRange(fBeginSelectWithShiftCell, fCurCell, true);
						changed = true;
						Invalidate();
					}
					break;
			}
			if (changed)
			{
				DoSelectionChanged();
			}
		}

		private void ChangeRowSelectionOnRowHdrMouseDownInCellMode(int rowIndex, bool ctrlPressed, bool shiftPressed)
		{
			if (fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.None)
			{
				return;
			}
			bool changed = false;
			// Control adds to or toggles within the row selection only when MultipleRows is
			// allowed; otherwise a click replaces the selected row.
			bool multipleRows = ctrlPressed && fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.MultipleRows;
			if (shiftPressed && fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.MultipleRows && fLastSelectedInCellModeRowIndex >= 0 && GetRowDataInternal(rowIndex).Type == iGRowType.DataRow)
			{
				// Shift-click gives every row between the last clicked row and this one the
				// selection state of the last clicked row, so it can select or deselect a block.
				bool selValue = GetRowSelectedInternal(fLastSelectedInCellModeRowIndex);
				if (fLastSelectedInCellModeRowIndex != rowIndex)
				{
					if (!multipleRows)
					{
						DeselectAllRows(false, false);
					}
					SelectRangeOfRows(rowIndex, fLastSelectedInCellModeRowIndex, selValue);
					changed = true;
					Invalidate();
				}
			}
			else
			{
				bool isSelected = GetRowSelectedInternal(rowIndex);
				bool singleSelected = isSelected && fSelectedRows.Count == 1;
				// Clicking an already selected row in MultipleRows mode puts off the toggle until
				// mouse-up and stores the Control state for that handler.
				if (isSelected && fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.MultipleRows)
				{
					fChangeSelectionOnMouseUp = true;
					fCtrlWasPressedWhenMouseDown = ctrlPressed;
				}
				else
				{
					fLastSelectedInCellModeRowIndex = rowIndex;
					// A row is deselected when Control toggles it off or when it is the only
					// selected row; any other click selects it and, without Control, clears the
					// rest.
					if ((isSelected && multipleRows) || singleSelected)
					{
						changed |= SetRowSelectedToFalse(rowIndex, true);
					}
					else
					{
						changed |= SetRowSelectedToTrue(rowIndex, multipleRows, true);
					}
				}
			}
			if (changed)
			{
				DoSelectionChanged();
			}
		}

		private void ChangeRowSelectionOnRowHdrMouseUpInCellMode(int rowIndex)
		{
			if (!fChangeSelectionOnMouseUp)
			{
				return;
			}
			bool changed = false;
			// This mirrors the immediate branch of the mouse-down handler, using the Control state
			// stored then. fChangeSelectionOnMouseUp is cleared by ResetChangeSelectionOnMouseUp,
			// not here.
			bool multipleRows = fCtrlWasPressedWhenMouseDown && fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.MultipleRows;
			bool isSelected = GetRowSelectedInternal(rowIndex);
			bool singleSelected = isSelected && fSelectedRows.Count == 1;
			fLastSelectedInCellModeRowIndex = rowIndex;
			if ((isSelected && multipleRows) || singleSelected)
			{
				changed |= SetRowSelectedToFalse(rowIndex, true);
			}
			else
			{
				changed |= SetRowSelectedToTrue(rowIndex, multipleRows, true);
			}
			if (changed)
			{
				DoSelectionChanged();
			}
		}

		private void ChangeSelectionOnCellMouseDown(int rowIndex, int colIndex, bool ctrlPressed, bool shiftPressed, bool canDelayTillMouseUp)
		{
			if (fSelectionMode == iGSelectionMode.None)
			{
				return;
			}
			bool changed = false;
			// && binds tighter than ||, so this is (Control and MultiExtended) or MultiSimple;
			// MultiSimple always adds to the selection or toggles within it.
			bool multiSelect = ctrlPressed && (fSelectionMode == iGSelectionMode.MultiExtended) || fSelectionMode == iGSelectionMode.MultiSimple;
			iGCellNavigator cell = new iGCellNavigator(rowIndex, colIndex);
			bool selectedWithShift = false;
			if (shiftPressed && !fCurCell.IsEmpty)
			{
				if (fSelectionMode == iGSelectionMode.MultiExtended || fSelectionMode == iGSelectionMode.MultiSimple)
				{
					// A Shift range needs an existing anchor or a current cell in a data row;
					// otherwise the click falls through to the plain select path.
					if (!fBeginSelectWithShiftCell.IsEmpty || GetRowDataInternal(fCurCell.RowIndex).Type == iGRowType.DataRow)
					{
						if (fBeginSelectWithShiftCell.IsEmpty)
						{
							fBeginSelectWithShiftCell = fCurCell;
						}
						// The range copies the anchor's selection state: a selected anchor selects
						// the range, and an unselected anchor deselects it.
						bool selValue = GetItemSelectedInternal(fBeginSelectWithShiftCell.RowIndex, fBeginSelectWithShiftCell.ColIndex);
						if (fCurCell != cell)
						{
							if (!multiSelect)
							{
								DeselectAll(false, false, false);
							}
							SelectRange(cell, fBeginSelectWithShiftCell, selValue);
							changed = true;
							Invalidate();
						}
						// Even when the clicked cell is the current cell and no range is drawn,
						// the plain toggle below is skipped.
						selectedWithShift = true;
					}
				}
			}
			if (!selectedWithShift)
			{
				fBeginSelectWithShiftCell = iGCellNavigator.Empty;
				bool isSelected = GetItemSelectedInternal(cell.RowIndex, cell.ColIndex);
				// In multi modes, pressing on an already selected item puts off the change until
				// mouse-up, where fCtrlWasPressedWhenMouseDown decides between toggling and
				// replacing.
				if (canDelayTillMouseUp && isSelected && (fSelectionMode == iGSelectionMode.MultiSimple || fSelectionMode == iGSelectionMode.MultiExtended))
				{
					fChangeSelectionOnMouseUp = true;
					fCtrlWasPressedWhenMouseDown = ctrlPressed;
				}
				else
				{
					if (isSelected && multiSelect)
					{
						changed |= SetItemSelectedToFalse(rowIndex, colIndex, true);
					}
					else
					{
						changed |= SetItemSelectedToTrue(rowIndex, colIndex, multiSelect, true);
					}
				}
			}
			if (changed)
			{
				DoSelectionChanged();
			}
		}

		private void ChangeSelectionOnCellMouseUp()
		{
			int colIndex = GetColIndex(fMouseData.ColOrder);
			ChangeSelectionOnMouseUpInternal(fMouseData.RowIndex, colIndex, GetColData(colIndex).IncludeInSelect);
		}

		private void ChangeSelectionOnLevelAreaMouseUp(int rowIndex)
		{
			ChangeSelectionOnMouseUpInternal(rowIndex, -1, false);
		}

		private void ChangeSelectionOnRowHdrMouseUp()
		{
			if (fRowMode)
			{
				ChangeSelectionOnMouseUpInternal(fMouseData.RowIndex, -1, false);
				return;
			}
			if (fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.None)
			{
				ChangeSelectionOnMouseUpInternal(fMouseData.RowIndex, -1, false);
				return;
			}
			ChangeRowSelectionOnRowHdrMouseUpInCellMode(fMouseData.RowIndex);
		}

		private void ChangeSelectionOnMouseUpInternal(int rowIndex, int colIndex, bool isColIndexSpecified)
		{
			if (!fChangeSelectionOnMouseUp)
			{
				return;
			}
			if (!isColIndexSpecified)
			{
				colIndex = GetColIndexOfCellToSelectWhenNotIncludedInSelectionColIsClicked(rowIndex);
				if (colIndex < 0)
				{
					return;
				}
			}
			else if (!CanSelectCell(rowIndex, GetColOrder(colIndex), false))
			{
				return;
			}
			bool changed = false;
			// Same multiSelect rule as on mouse-down, but with the Control state captured at
			// mouse-down instead of the current keys.
			bool multiSelect = fCtrlWasPressedWhenMouseDown && fSelectionMode == iGSelectionMode.MultiExtended || fSelectionMode == iGSelectionMode.MultiSimple;
			if (GetItemSelectedInternal(rowIndex, colIndex) && multiSelect)
			{
				changed |= SetItemSelectedToFalse(rowIndex, colIndex, true);
			}
			else
			{
				changed |= SetItemSelectedToTrue(rowIndex, colIndex, multiSelect, true);
			}
			if (changed)
			{
				DoSelectionChanged();
			}
		}

		private void ResetChangeSelectionOnMouseUp()
		{
			fChangeSelectionOnMouseUp = false;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			InvalidateSelected();
			InvalidateCurrentCellOrRowIfNecessary();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			InvalidateSelected();
			InvalidateCurrentCellOrRowIfNecessary();
			// Dropping the anchor makes the next Shift action after refocus anchor at the current
			// cell.
			fBeginSelectWithShiftCell = iGCellNavigator.Empty;
			base.OnLostFocus(e);
		}

		public void SetCurCol(string colKey)
		{
			// A key resolves straight to an internal column index, so one is subtracted here
			// because SetCurCol(int) adds it back.
			SetCurCol(ColKeyToIndex(colKey, true) - 1);
		}

		public void SetCurCol(int colIndex)
		{
			CheckColIndex(colIndex);
			int internalColIndex = colIndex + 1;
			if (fCurCell.ColIndex == internalColIndex)
			{
				return;
			}
			int rowIndex;
			// The current row is kept if its cell in the new column can be selected; otherwise the
			// first navigable row of that column is used, falling back to row 0.
			if (!fCurCell.IsEmpty && CanSelectCell(fCurCell.RowIndex, GetColOrder(internalColIndex), false))
			{
				rowIndex = fCurCell.RowIndex;
			}
			else
			{
				rowIndex = GetRowIndexOfFirstCellToNavigateInCol(internalColIndex);
				if (rowIndex < 0)
				{
					rowIndex = 0;
				}
			}
			SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, internalColIndex), true);
		}

		public void SetCurRow(string rowKey)
		{
			SetCurRow(RowKeyToIndex(rowKey, true));
		}

		public void SetCurRow(int rowIndex)
		{
			CheckRowIndex(rowIndex);
			if (fCurCell.RowIndex == rowIndex)
			{
				return;
			}
			int colIndex;
			// The current column is kept if the new row's cell there can be selected; otherwise
			// the row's first navigable column is used, falling back to index 0.
			if (!fCurCell.IsEmpty && CanSelectCell(rowIndex, GetColOrder(fCurCell.ColIndex), false))
			{
				colIndex = fCurCell.ColIndex;
			}
			else
			{
				int colOrder = GetColOrderOfFirstCellToNavigateInRow(rowIndex);
				if (colOrder < 0)
				{
					colIndex = 0;
				}
				else
				{
					colIndex = fColIdxFromOrd[colOrder];
				}
			}
			SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), true);
		}

		public void SetCurCell(int rowIndex, int colIndex)
		{
			// Public column indices are shifted by one to reach the internal index used by
			// fCurCell.
			int internalColIndex = colIndex + 1;
			CheckCellIndices(rowIndex, internalColIndex);
			SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, internalColIndex), true);
		}

		public void SetCurCell(string rowKey, string colKey)
		{
			// Both keys resolve to internal indices, so no offset is added, unlike the int
			// overloads.
			int r = RowKeyToIndex(rowKey, true);
			int c = ColKeyToIndex(colKey, true);
			SetCurCellWithEventsEnsureVisible(new iGCellNavigator(r, c), true);
		}

		public void SetCurCell(string rowKey, int colIndex)
		{
			int r = RowKeyToIndex(rowKey, true);
			int c = colIndex + 1;
			CheckColIndex(c);
			SetCurCellWithEventsEnsureVisible(new iGCellNavigator(r, c), true);
		}

		public void SetCurCell(int rowIndex, string colKey)
		{
			int c = ColKeyToIndex(colKey, true);
			SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, c), true);
		}
		private void SetCurCellToNone()
		{
			SetCurCellWithEventsEnsureVisible(iGCellNavigator.Empty, true);
		}

		internal void SetCurCellWithEventsEnsureVisible(iGCellNavigator newCurCell, bool initiatedFromCode)
		{
			SetCurCellWithEventsEnsureVisibleIfSpecified(newCurCell, initiatedFromCode, true);
		}

		internal void SetCurCellWithEventsEnsureVisibleIfSpecified(iGCellNavigator newCurCell, bool initiatedFromCode, bool ensureVisibleIfRedraw)
		{
			// A non-root part of a merged cell is swapped for the merged root, so fCurCell never
			// points inside a merge.
			if (!newCurCell.IsEmpty && GetCellKindAsMerged(newCurCell) == iGCellKindAsMerged.MergedNonRoot)
			{
				int r = newCurCell.RowIndex;
				int c = GetColOrder(newCurCell.ColIndex);
				IfMergedCellSetRowColToRoot(ref r, ref c);
				newCurCell = new iGCellNavigator(r, fColIdxFromOrd[c]);
			}
			bool raiseSelChanged = false;
			// fPrevCurCell is saved before the change so CheckRaiseCurChangedEvents can compare
			// old and new; SelectionChanged is raised before those events.
			fPrevCurCell = fCurCell;
			SetCurCellNoEvents(newCurCell, initiatedFromCode, initiatedFromCode, ensureVisibleIfRedraw, ref raiseSelChanged);
			if (raiseSelChanged)
			{
				DoSelectionChanged();
			}
			CheckRaiseCurChangedEvents();
		}

		private void SetCurCellNoEvents(iGCellNavigator newCurCell, bool resetBeginWithShift, bool changeSelection,
			bool ensureVisibleIfRedraw, ref bool raiseSelChanged)
		{
			// Any edit is cancelled first. Search-as-type is cancelled on a row change unless
			// search filtering is active.
			CancelAnyEdit();
			if (!IsSearchAsTypeFilteringActive())
			{
				if (newCurCell.RowIndex != fCurCell.RowIndex)
				{
					CancelSearchAsType();
				}
			}
			if (!newCurCell.IsEmpty)
			{
				CheckRowIndex(newCurCell.RowIndex);
				CheckColIndex(newCurCell.ColIndex);
				// Scrolling happens before the equality check, so passing the current cell again
				// still scrolls it into view.
				if (fRedraw & ensureVisibleIfRedraw)
				{
					EnsureVisibleCell(newCurCell.RowIndex, newCurCell.ColIndex);
				}
			}
			if (newCurCell == fCurCell)
			{
				return;
			}
			// Repainting both before and after the change refreshes the old and the new current
			// cell or row.
			InvalidateCurrentCellOrRowIfNecessary();
			SetCurCellCore(newCurCell);
			InvalidateCurrentCellOrRowIfNecessary();
			if (resetBeginWithShift)
			{
				fBeginSelectWithShiftCell = iGCellNavigator.Empty;
			}
			if (changeSelection)
			{
				ChangeSelectionOnCurCellChanged(ref raiseSelChanged);
			}
		}

		private void SetCurCellCore(iGCellNavigator value)
		{
			if (!value.IsEmpty)
			{
				// Remembers the row and column order at which the current cell was entered, or -1
				// for both when there is no current cell.
				fEnterMergedCellRowIndex = value.RowIndex;
				fEnterMergedCellColOrder = GetColOrder(value.ColIndex);
			}
			else
			{
				fEnterMergedCellRowIndex = -1;
				fEnterMergedCellColOrder = -1;
			}
			fCurCell = value;
		}

		private void CurCellOnRowRemoved(int rowIndex, int count)
		{
			// For example, removing 2 rows at index 5 clears a current cell on row 6 and moves one
			// on row 8 to row 6. The Shift anchor is dropped in every case.
			if (fCurCell.RowIndex >= rowIndex)
			{
				if (fCurCell.RowIndex < rowIndex + count)
				{
					fPrevCurCell = fCurCell;
					SetCurCellCore(iGCellNavigator.Empty);
					CheckRaiseCurChangedEvents();
				}
				else
				{
					SetCurCellCore(new iGCellNavigator(fCurCell.RowIndex - count, fCurCell.ColIndex));
				}
			}
			fBeginSelectWithShiftCell = iGCellNavigator.Empty;
		}

		private void CurCellOnRowAdded(int rowIndex, int count)
		{
			if (fCurCell.RowIndex >= rowIndex)
			{
				// Rows inserted at or above the current row push it down by count.
				SetCurCellCore(new iGCellNavigator(fCurCell.RowIndex + count, fCurCell.ColIndex));
			}
			fBeginSelectWithShiftCell = iGCellNavigator.Empty;
		}

		private void CurCellOnColRemoved(int colIndex,int count)
		{
			if (fCurCell.ColIndex >= colIndex)
			{
				if (fCurCell.ColIndex < colIndex + count)
				{
					fPrevCurCell = fCurCell;
					SetCurCellCore(iGCellNavigator.Empty);
					CheckRaiseCurChangedEvents();
				}
				else
				{
					SetCurCellCore(new iGCellNavigator(fCurCell.RowIndex, fCurCell.ColIndex - count));
				}
			}
			fBeginSelectWithShiftCell = iGCellNavigator.Empty;
		}

		private void CurCellOnColAdded(int colIndex, int count)
		{
			if (fCurCell.ColIndex >= colIndex)
			{
				SetCurCellCore(new iGCellNavigator(fCurCell.RowIndex, fCurCell.ColIndex + count));
			}
			fBeginSelectWithShiftCell = iGCellNavigator.Empty;
		}

		private void CurCellOnRowsClear()
		{
			SetCurCellCore(iGCellNavigator.Empty);
			fBeginSelectWithShiftCell = iGCellNavigator.Empty;
		}

		private void CurCellAfterRowsMove(int srcIndex, int count, int dstIndex)
		{
			if (!fCurCell.IsEmpty)
			{
				// A current cell inside the moved block follows it: dstIndex is where the block's
				// first row ends up. With src 2, count 2 and dst 5, rows 2 and 3 become 5 and 6.
				if (fCurCell.RowIndex >= srcIndex && fCurCell.RowIndex < srcIndex + count)
				{
					SetCurCellCore(new iGCellNavigator(dstIndex + fCurCell.RowIndex - srcIndex,
						fCurCell.ColIndex));
				}
				else if (srcIndex < dstIndex)
				{
					// When moving down, rows between the block and its new end shift up by count;
					// in the example above, row 4 becomes 2 and row 6 becomes 4.
					if (fCurCell.RowIndex > srcIndex && fCurCell.RowIndex < dstIndex + count)
					{
						SetCurCellCore(new iGCellNavigator(fCurCell.RowIndex - count,
							fCurCell.ColIndex));
					}
				}
				else
				{
					// When moving up, for example with src 5, count 2 and dst 1, rows 1 to 4 shift
					// down to 3 to 6.
					if (fCurCell.RowIndex < srcIndex && fCurCell.RowIndex >= dstIndex)
					{
						SetCurCellCore(new iGCellNavigator(fCurCell.RowIndex + count,
							fCurCell.ColIndex));
					}
				}
			}
		}

		private unsafe void CurCellOnSort(iGRowNavigatorMapItem[] map, int rowStartSortIndex)
		{
			if (!fCurCell.IsEmpty)
			{
				// Taking the address of map[0] requires a non-empty map. Entry i holds the
				// original row that now sits at rowStartSortIndex + i, and if no entry matches,
				// the current cell is left unchanged.
				fixed (iGRowNavigatorMapItem* mi = &map[0])
				{
					for (int i = map.Length - 1; i >= 0; i--)
					{
						if (mi[i].InitialRowIndex == fCurCell.RowIndex)
						{
							SetCurCellCore(new iGCellNavigator(i + rowStartSortIndex, fCurCell.ColIndex));
						    if (fRedraw)
						    {
						        EnsureVisibleRow(i + rowStartSortIndex);
						    }
						    return;
						}
					}
				}
			}
		}

		private void InvalidateCurrentCellOrRowIfNecessary()
		{
			if (!fRedraw || fCurCell.IsEmpty)
			{
				return;
			}
			// The row header is repainted too when it is shown, alongside the cell, or the whole
			// row in row mode.
			if (fRowHeader.Visible)
			{
				Invalidate(GetRowHdrBounds(fCurCell.RowIndex));
			}
			if (fRowMode)
			{
				InvalidateRow(fCurCell.RowIndex);
			}
			else
			{
				InvalidateCell(fCurCell.RowIndex, fCurCell.ColIndex);
			}
		}

		/// <summary>
		/// Every selection change in this file raises SelectionChanged through this method.
		/// </summary>
		private void DoSelectionChanged()
		{
			OnSelectionChanged(EventArgs.Empty);
		}
	}
}
