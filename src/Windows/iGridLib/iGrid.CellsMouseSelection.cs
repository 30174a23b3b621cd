/*
 * Handles the mouse over the grid's cells area: hover tracking with cell enter, leave and move
 * events, mouse down and up with clicks, tree-button toggling and starting edits, and a
 * drag-to-select range that can autoscroll. A pressed selection starts in
 * StartMousePressedSelection, which stores the anchor cell in fMouseData and the moving end cell,
 * autoscroll steps and scroll positions in an iGSelectCellsData tag. Mouse moves, autoscroll ticks
 * and scrolling all feed ProcessSelectionMouseMovePressed, and StopMousePressedSelection either
 * applies or drops the range and then clears fMouseData. Because event handlers may reset
 * fMouseData, nearly every step that raises an event then checks IsEmpty and returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
#region iGrid Class

    /// <summary>
    /// Represents the iGrid grid control. Allows you to display and edit tabular data.
    /// </summary>
    public partial class iGrid : Control, ISupportInitialize
    {
#pragma warning disable

#region Processing Scrolling

        /// <summary>
        /// Stops any current mouse action (wheel scrolling, resizing, dragging, selection, etc...).
        /// </summary>
        /// <param name="apply">If true, the action is applied (for wheel action nothing happens);
        /// otherwise it is cancelled.</param>
        /// <param name="checkHeaderAction">If true, and there is an action in the header area based
        /// on the iGMouseEventsData.Area property, then this action only is stopped.</param>
        /// <returns>True if the mouse was doing something, false otherwise.</returns>
        private bool StopAnyMouseAction(bool apply, bool checkHeaderAction)
        {
            // With no mouse data nothing is in progress, so false tells the caller no action was
            // stopped.
            if (fMouseData.IsEmpty)
            {
                return false;
            }

            // The header check comes first so that, when requested, a header action is stopped on
            // its own before autoscroll, row resizing or pressed selection are looked at.
            if (checkHeaderAction && fMouseData.Area == iGMouseArea.Header)
            {
                return StopHeaderAction(apply);
            }

            // The checks run in priority order and only the first match is handled, so a running
            // autoscroll is ended here and returns true without reaching the pressed-selection
            // branch in the same call.
            if (IsAutoScroll())
            {
                StopAutoScroll();
                return true;
            }

            if (fIsRowResizing)
            {
                return StopResizingRow(apply);
            }

            // A pressed selection is applied or discarded depending on apply; in both cases
            // fMouseData ends up cleared unless a handler cleared it earlier.
            if (IsMousePressedSelection())
            {
                StopMousePressedSelection(apply);
                return true;
            }

            // Mouse data exists but holds no stoppable action, for example plain hovering over a
            // cell.
            return false;
        }

        /// <summary>
        /// Processes the horizontal scrool by wheel.
        /// </summary>
        private void HScrollBarWheel(int delta)
        {
            // Integer arithmetic with 120 as one wheel notch: a forward notch (delta 120) with 3
            // scroll lines and SmallChange 20 gives 120*3/120 = 3, so Value drops by 60; a
            // backward notch gives -3 and Value rises by 60. A partial delta whose product with
            // the line count is below 120 rounds to zero and does not scroll.
            SetHScrollBarValue(fHScrollBar.Value - fHScrollBar.SmallChange * (delta * SystemInformation.MouseWheelScrollLines / 120), false);
        }

        /// <summary>Processes the vertical scrool by wheel.</summary>
        private void VScrollBarWheel(int delta)
        {
            // Same computation as the horizontal case, applied to the vertical scroll bar.
            SetVScrollBarValue(fVScrollBar.Value - fVScrollBar.SmallChange * (delta * SystemInformation.MouseWheelScrollLines / 120), false);
        }

#endregion

#region Selection

        /// <summary>
        /// Starts the selection using mouse from a cell to end cell.
        /// Here the end cell is the same as start cell.
        /// The mouse position is used if not in the end cell but inside the grid.
        /// When the selection is a range of cells/rows, the selection is relative to
        /// the cell/row which has been clicked by mouse.
        /// </summary>
        /// <returns>True if a mouse-pressed-selection process is running, false otherwise.</returns>
        private bool StartMousePressedSelection(int x, int y,
            int startRowIndex, int startColOrder, Rectangle startBounds,
            int endRowIndex, int endColOrder, Rectangle endBounds,
            MouseButtons button)
        {
            // Only normal rows can anchor a drag selection; returning false here leaves fMouseData
            // unchanged and starts nothing.
            if (GetRowDataInternal(startRowIndex).Type != iGRowType.Normal)
            {
                return false;
            }

            // In row mode the column dimension is collapsed: both ends use column order 0 and the
            // full control width, so the stored bounds and later repaints cover whole rows.
            if (fRowMode)
            {
                startColOrder = 0;
                startBounds.X = 0;
                startBounds.Width = this.Width;
                endColOrder = 0;
                endBounds.X = 0;
                endBounds.Width = this.Width;
            }

            // Handlers of the start-change event can veto through DoDefault, in which case no
            // pressed selection is set up.
            if (!DoSelectionStartChange(startRowIndex, startColOrder, endRowIndex, endColOrder))
            {
                return false;
            }

            // The previous mouse area gets its leave notification first; if that call returns
            // false the selection is abandoned.
            if (!RaiseMouseLeaveEventForPreviousMouseArea(iGMouseArea.PressedSelection))
            {
                return false;
            }

            // The tag starts with the end cell supplied by the caller and its clipped bounds. It
            // also holds the cells area clipped to the anchor's frozen or scrollable region, which
            // later decides when autoscroll starts, zero autoscroll steps, and the current scroll
            // values used to shift the anchor when the grid scrolls.
            iGSelectCellsData tag = new iGSelectCellsData(endRowIndex, endColOrder,
                ClipFrozenArea(endBounds, endRowIndex, endColOrder), // endBounds
                ClipFrozenArea(GetCellsAreaBoundsNoRowHdr(), startRowIndex, startColOrder), 0, 0, this.fHScrollBar.Value, this.fVScrollBar.Value);

            // fMouseData now describes the anchor: a 1x1 span at the start cell in the Pressed
            // state with frozen-clipped bounds. It replaces any hover data, and the tag travels
            // with it.
            fMouseData = new iGMouseEventsData(x, y, button, iGMouseArea.PressedSelection, startRowIndex, 1, startColOrder, 1,
                iGControlState.Pressed, ClipFrozenArea(startBounds, startRowIndex, startColOrder), false, -1, iGElemControl.None, Rectangle.Empty, tag);

            // if selection of a single cell occurs then it might be necessary to make a single-cell invalidate on selection change.
            if (fMergedCellCountAll == 0)
            {
                // Without merged cells only the union of anchor and end rectangles needs
                // repainting; with merged cells a cell can reach past that union, so the whole
                // control is invalidated.
                MousePressed_InvalidateSelection();
            }
            else
            {
                Invalidate();
            }

            return true;
        }

        private bool IsMousePressedSelection()
        {
            // Only mouse data in the PressedSelection area carries an iGSelectCellsData tag, so
            // callers cast Tag only after this check.
            return (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.PressedSelection);
        }

        private void ProcessSelectionMouseMovePressed(int x, int y)
        {
            Rectangle endBounds;
            int endRowIndex;
            int endColOrder;
            // The lookup always yields a cell, clamping to a visible one when the pointer is
            // outside the cells. The anchor row and column passed in decide whether frozen rows
            // and columns can be reached.
            GetCellAtPointForMousePressedSelection(x, y, fMouseData.RowIndex, fMouseData.ColOrder, out endRowIndex, out endColOrder, out endBounds);
            endBounds = ClipFrozenArea(endBounds, endRowIndex, endColOrder);
            fMouseData.MousePos = new Point(x, y);
            iGSelectCellsData tag = (iGSelectCellsData)fMouseData.Tag;

            // Check if autoscrolling should be processed
            if (!tag.CellsAreaBounds.Contains(fMouseData.MousePos))
            {
                // Outside the cells area the direction and per-tick steps are written into the
                // tag. The timer is started only once; later ticks pick up whatever steps the
                // latest move wrote.
                if (GetAutoScrollMoveDirection(x, y, tag.CellsAreaBounds, GetAutoScrollDirections(), out tag.AutoScrollDX, out tag.AutoScrollDY) != iGAutoScrollMoveDirection.None)
                {
                    if (fAutoScrollTimer == null)
                    {
                        StartPressedSelectionAutoScroll();
                    }
                }
            }
            else
            {
                // Back inside the area the steps are zeroed, so ticks of a still-running timer
                // pass zero steps to the scroll routine.
                tag.AutoScrollDX = 0;
                tag.AutoScrollDY = 0;
            }

            // Repaint and the changing event happen only when the end cell actually changes;
            // moving within the same cell just refreshes EndBounds below.
            if (tag.EndRowIndex != endRowIndex || tag.EndColOrder != endColOrder)
            {
                // end row changed
                tag.EndRowIndex = endRowIndex;
                tag.EndColOrder = endColOrder;

                // if selection of a single cell occurs then it might be necessary to make a single-cell
                // invalidate on selection change
                if (fMergedCellCountAll == 0)
                {
                    // tag.EndBounds still holds the previous end rectangle here because it is
                    // replaced only at the end of the method, so the old-versus-new repaint strip
                    // can be computed first.
                    MousePressed_InvalidateSelectionDelta(tag.EndBounds, endBounds);
                }
                else
                {
                    Invalidate();
                }

                // SelectionChanging is raised after the new end is stored and the repaint is
                // queued, so handlers see the updated range.
                DoSelectionChanging();

                // the event handler may have reset the mouse data
                if (fMouseData.IsEmpty)
                {
                    return;
                }
            }

            // Also reached when the end cell is unchanged, which keeps its bounds current after
            // scrolling has shifted the cell on screen.
            tag.EndBounds = endBounds;
        }

        private void StopMousePressedSelection(bool apply)
        {
            // The Shift anchor cell is cleared whether the drag is applied or cancelled.
            fBeginSelectWithShiftCell = iGCellNavigator.Empty;

            iGSelectCellsData tag = (iGSelectCellsData)fMouseData.Tag;

            // The end-change event is raised even when cancelling; a handler can turn a pending
            // apply into a cancel through DoDefault but cannot turn a cancel into an apply.
            apply &= DoSelectionEndChange();
            if (fMouseData.IsEmpty)
            {
                return;
            }

            if (apply)
            {
                // In MultiExtended mode a drag without Ctrl replaces the existing selection, while
                // Ctrl adds the range to it; other modes go straight to SelectRange.
                if (SelectionMode == iGSelectionMode.MultiExtended && (ModifierKeys & Keys.Control) != Keys.Control)
                {
                    DeselectAll(true, false, false);
                }

                // The anchor comes from fMouseData and the end from the tag; both column orders
                // are mapped to column indexes because the navigators work with indexes.
                SelectRange(new iGCellNavigator(fMouseData.RowIndex, fColIdxFromOrd[fMouseData.ColOrder]),
                    new iGCellNavigator(tag.EndRowIndex, fColIdxFromOrd[tag.EndColOrder]), true);

                DoSelectionChanged();
                // the event handler may have reset the mouse data
                if (fMouseData.IsEmpty)
                {
                    return;
                }
            }

            // Repaints the dragged area so it no longer shows pressed-selection feedback.
            if (fMergedCellCountAll == 0)
            {
                MousePressed_InvalidateSelection();
            }
            else
            {
                Invalidate();
            }

            // Clearing the data ends the pressed selection, so the next autoscroll tick sees
            // IsMousePressedSelection false and stops the timer.
            fMouseData = iGMouseEventsData.Empty;
        }

#endregion

#region Mouse Pressed Selection

        /// <summary>
        /// Clamps a pointer that is off the rows to one of the two visible scrollable rows. The
        /// helper returns the first and last; if y lies above the last row's top, the first row is
        /// used, otherwise the last. So a pointer above the cells maps to the first visible
        /// scrollable row and one below them to the last.
        /// </summary>
        private void GetStartOrEndVisibleScrollableRow(int y, out int rowIndex, out int rowY, out int rowHeight)
        {
            int firstVisibleRowIndex;
            int firstVisibleRowY;
            int firstVisibleRowHeight;
            GetStartEndVisibleScrollableRow(out firstVisibleRowIndex, out firstVisibleRowY, out firstVisibleRowHeight,
                out rowIndex, out rowY, out rowHeight);
            if (y < rowY)
            {
                rowIndex = firstVisibleRowIndex;
                rowY = firstVisibleRowY;
                rowHeight = firstVisibleRowHeight;
            }
        }

        /// <summary>
        /// Column counterpart of the row clamp, mirrored for right-to-left: there the later columns
        /// lie further left, so a pointer to the right of the last column's X selects the first
        /// visible scrollable column.
        /// </summary>
        private void GetStartOrEndVisibleScrollableCol(int x, out int colOrder, out int colX, out int colWidth)
        {
            int firstVisibleColOrder;
            int firstVisibleColX;
            int firstVisibleColWidth;
            GetStartEndVisibleScrollableCol(out firstVisibleColOrder, out firstVisibleColX, out firstVisibleColWidth,
                out colOrder, out colX, out colWidth);
            if ((x < colX && RightToLeft == RightToLeft.No) || (x > colX && RightToLeft == RightToLeft.Yes))
            {
                colOrder = firstVisibleColOrder;
                colX = firstVisibleColX;
                colWidth = firstVisibleColWidth;
            }
        }

        /// <summary>
        /// Scans rows by index and takes the first visible one, frozen rows included, placing it at
        /// the top of the cells area just below the border and header. If no row is visible, all
        /// outputs stay zero.
        /// </summary>
        private void GetFirstVisibleRowIncludingFrozen(int borderSize, int headerSize, out int rowIndex, out int rowY, out int rowHeight)
        {
            rowIndex = 0;
            rowY = 0;
            rowHeight = 0;
            for (int row = 0; row < fRowCount; row++)
            {
                iGRowData rowData = GetRowDataInternal(row);
                if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
                {
                    rowIndex = row;
                    rowHeight = rowData.Height;
                    rowY = borderSize + headerSize;
                    return;
                }
            }
        }

        /// <summary>
        /// Walks columns in display order through fColIdxFromOrd and takes the first visible one.
        /// Its width includes the group-levels extra width, and its X sits next to the row header
        /// on the left, or at the right edge in right-to-left. If no column is visible, all outputs
        /// stay zero.
        /// </summary>
        private void GetFirstVisibleColIncludingFrozen(bool rightToLeft, int borderSize, int rowHdrWidth, out int colOrder, out int colX, out int colWidth)
        {
            colOrder = 0;
            colX = 0;
            colWidth = 0;
            for (int order = 0; order < fColCount; order++)
            {
                int col = fColIdxFromOrd[order];
                iGColData colData = fColDatas[col];
                if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, col))
                {
                    colOrder = order;
                    colWidth = colData.Width + GetGroupLevelsExtraWidth();
                    if (rightToLeft)
                    {
                        colX = Width - borderSize - rowHdrWidth - colWidth;
                    }
                    else
                    {
                        colX = borderSize + rowHdrWidth;
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only when the pointer lies on a real cell in both directions; otherwise the
        /// missing part is clamped, so bounds are always filled in. Rows are resolved first, then
        /// columns, each in three cases depending on whether the anchor is frozen and whether the
        /// pointer is over the frozen band.
        /// </summary>
        private bool GetCellAtPointForMousePressedSelection(int x, int y,
            int startSelRowIndex, int startSelColOrder,
            out int rowIndex, out int colOrder, out Rectangle bounds)
        {
            bool cellFoundAtPoint = true;
            int rowY;
            int colX;
            int rowHeight;
            int colWidth;

            int borderSize = GetEffectiveBorderWidth();
            int headerSize = GetHeaderAreaHeight();
            // True for any y above the bottom edge of the frozen rows, including the header and
            // points above the control.
            bool verticalOverFrozen = (y < borderSize + headerSize + fFrozenRowsHeight);
            // estimate the vertical position
            if (startSelRowIndex < fFrozenRowCount)
            {
                if (!GetRowFromY(y, out rowIndex, out rowY, out rowHeight))
                {
                    if (verticalOverFrozen)
                    {
                        GetFirstVisibleRowIncludingFrozen(borderSize, headerSize,
                            out rowIndex, out rowY, out rowHeight);
                    }
                    else
                    {
                        GetStartOrEndVisibleScrollableRow(y, out rowIndex, out rowY, out rowHeight);
                    }

                    cellFoundAtPoint = false;
                }
            }
            else if (fFrozenRowCount > 0 && startSelRowIndex >= fFrozenRowCount && verticalOverFrozen)
            {
                if (fVScrollBar.Value == 0)
                {
                    if (!GetRowFromY(y, out rowIndex, out rowY, out rowHeight))
                    {
                        GetFirstVisibleRowIncludingFrozen(borderSize, headerSize,
                            out rowIndex, out rowY, out rowHeight);
                        cellFoundAtPoint = false;
                    }
                }
                else
                {
                    GetStartOrEndVisibleScrollableRow(y, out rowIndex, out rowY, out rowHeight);
                    cellFoundAtPoint = false;
                }
            }
            else if (!GetRowFromY(y, out rowIndex, out rowY, out rowHeight))
            {
                GetStartOrEndVisibleScrollableRow(y, out rowIndex, out rowY, out rowHeight);
                cellFoundAtPoint = false;
            }

            // estimate the horizontal position
            int rowHdrWidth = fRowHeader.EffectiveWidth();
            // Row mode ignores x and spans the full control width at column order 0.
            if (fRowMode)
            {
                colOrder = 0;
                colX = 0;
                colWidth = this.Width;
            }
            else
            {
                bool rightToLeft = (RightToLeft == RightToLeft.Yes);
                // The frozen column band is measured from the left in left-to-right and from the
                // right edge in right-to-left. Example: border 1, row header 20, frozen width 100,
                // left-to-right gives x < 121.
                bool horizontalOverFrozen = (!rightToLeft && x < borderSize + rowHdrWidth + fFrozenColsWidth)
                    || (rightToLeft && x >= Width - borderSize - rowHdrWidth - fFrozenColsWidth);
                if (startSelColOrder < fFrozenColCount)
                {
                    if (!GetColFromXInternal(x, 0, true, out colOrder, out colX, out colWidth))
                    {
                        if (horizontalOverFrozen)
                        {
                            GetFirstVisibleColIncludingFrozen(rightToLeft, borderSize, rowHdrWidth,
                                out colOrder, out colX, out colWidth);
                        }
                        else
                        {
                            GetStartOrEndVisibleScrollableCol(x , out colOrder, out colX, out colWidth);
                        }

                        cellFoundAtPoint = false;
                    }
                }
                else if (fFrozenColCount > 1 && horizontalOverFrozen)
                {
                    if (fHScrollBar.Value == 0)
                    {
                        if (!GetColFromXInternal(x, 0, true, out colOrder, out colX, out colWidth))
                        {
                            GetFirstVisibleColIncludingFrozen(rightToLeft, borderSize, rowHdrWidth,
                                out colOrder, out colX, out colWidth);
                            cellFoundAtPoint = false;
                        }
                    }
                    else
                    {
                        GetStartOrEndVisibleScrollableCol(x, out colOrder, out colX, out colWidth);
                        cellFoundAtPoint = false;
                    }
                }
                else
                {
                    if (!GetColFromXInternal(x, 0, true, out colOrder, out colX, out colWidth))
                    {
                        GetStartOrEndVisibleScrollableCol(x, out colOrder, out colX, out colWidth);
                        cellFoundAtPoint = false;
                    }
                }
            }

            // Row and column are resolved separately, so the rectangle may pair a clamped row with
            // an exact column or the other way round.
            bounds = new Rectangle(colX, rowY, colWidth, rowHeight);

            return cellFoundAtPoint;
        }

        /// <summary>
        /// Gets the column disposition of the cell over which the mouse is pressed and
        /// if there is1 or 2 text rows, adjusts the bounds rectangle for the whole height of the cell.
        /// </summary>
        /// <param name="bounds">The original bounds.</param>
        /// <returns>The adjusted or the original bounds if there is no disposition on the cell or
        /// if there is only one text row.</returns>
        private Rectangle MousePressedSelection_AdjustBoundsForRowTextCell(Rectangle bounds)
        {
            // The disposition is read for the anchor column, not for the column passed in bounds.
            iGColDisposition disposition = GetColDisposition(fMouseData.ColOrder);
            iGRowData rowData;
            Rectangle adjustedBounds = bounds;
            // For RowText the rectangle is stretched to the full row height and moved up by the
            // normal cell height. Example: bounds Y 118, row height 40, NormalCellHeight 18 give Y
            // 100 and height 40. AboveRowText keeps Y and takes the full height, and other
            // dispositions return the bounds unchanged.
            if (disposition == iGColDisposition.RowText)
            {
                rowData = GetRowDataInternal(fMouseData.RowIndex);
                adjustedBounds.Height = rowData.Height;
                adjustedBounds.Y -= rowData.NormalCellHeight;
            }
            else if (disposition == iGColDisposition.AboveRowText)
            {
                rowData = GetRowDataInternal(fMouseData.RowIndex);
                adjustedBounds.Height = rowData.Height;
            }

            return adjustedBounds;
        }

        private Rectangle MousePressed_GetStartBounds()
        {
            // Row-mode bounds already span the whole row, so no indent widening applies.
            if (fRowMode)
            {
                return fMouseData.CellBounds;
            }

            Rectangle startBounds = fMouseData.CellBounds;
            iGRowData rowData = GetRowDataInternal(fMouseData.RowIndex);
            bool firstVisibleColOrTreeCol;
            if (IsTreeColSpecified())
            {
                firstVisibleColOrTreeCol = IsTreeCol(GetColIndex(fMouseData.ColOrder));
            }
            else
            {
                firstVisibleColOrTreeCol = IsFirstVisibleCol(fMouseData.ColOrder);
            }

            // For a child row (Level > 0) in the scrollable rows while frozen rows exist, in the
            // tree column or first visible column, the start rectangle is widened by the level
            // indent. Example: level 2 with fLevelIndent 16 adds 32. Left-to-right also moves it
            // left by the group-levels extra width.
            if (rowData.Level > 0
                && fMouseData.RowIndex >= fFrozenRowCount
                && fFrozenRowCount > 0
                && firstVisibleColOrTreeCol)
            {
                if (this.RightToLeft == RightToLeft.Yes)
                {
                    startBounds.Width += fLevelIndent * rowData.Level;
                }
                else
                {
                    startBounds.X -= GetGroupLevelsExtraWidth();
                    startBounds.Width += fLevelIndent * rowData.Level;
                }
            }

            return startBounds;
        }

        private void MousePressed_InvalidateSelection()
        {
            // The union of anchor and current end covers the whole rectangular block between them.
            Rectangle unitedBounds = Rectangle.Union(MousePressed_GetStartBounds(),
                ((iGSelectCellsData)fMouseData.Tag).EndBounds);
            Invalidate(unitedBounds);
        }

        /// <summary>
        /// Only the strip gained or lost between the old and new unions is repainted. Example:
        /// start (0,0,50,20), old end (100,0,50,20), new end (150,0,50,20) give unions (0,0,150,20)
        /// and (0,0,200,20) and a difference of (150,0,50,20).
        /// </summary>
        private void MousePressed_InvalidateSelectionDelta(Rectangle oldEndSelectionBounds, Rectangle newEndSelectionBounds)
        {
            Rectangle startBounds = MousePressed_GetStartBounds();
            Rectangle prevUnionBounds = Rectangle.Union(startBounds, oldEndSelectionBounds);
            Rectangle unionBounds = Rectangle.Union(startBounds, newEndSelectionBounds);
            Rectangle diffBounds = RectanglesDifference(prevUnionBounds, unionBounds);
            if (!diffBounds.IsEmpty)
            {
                Invalidate(diffBounds);
            }
        }

        /// <summary>
        /// A row or column counts as scrollable when it lies past the frozen count; in row mode
        /// columns are always treated as frozen, so horizontal clipping does not apply.
        /// </summary>
        private Rectangle ClipFrozenArea(Rectangle cellBounds, int rowIndex, int colOrder)
        {
            return ClipFrozenArea(cellBounds, (rowIndex >= fFrozenRowCount),
                (colOrder >= fFrozenColCount && !fRowMode));
        }

        /// <summary>
        /// Finds the one-dimensional stretch where ranges [near1,far1] and [near2,far2] differ.
        /// With equal near edges it is the gap between the far edges, for example [10,50] and
        /// [10,80] give coord 50, size 30. With different near edges it starts at the smaller near
        /// and, if the far edges also differ, runs to the larger far. Example: [10,50] and [20,60]
        /// give coord 10, size 50. It returns false only when both edges match.
        /// </summary>
        private bool CoordinatesDifference(int nearCoord1, int nearCoord2, int farCoord1, int farCoord2, out int coord, out int size)
        {
            int diff;
            diff = nearCoord1 - nearCoord2;
            if (diff == 0) // equal near coordinates
            {
                diff = farCoord1 - farCoord2;
                if (diff == 0) // equal near and far coordinates
                {
                    coord = 0;
                    size = 0;
                    return false; // no difference
                }

                if (diff < 0)
                {
                    coord = farCoord1;
                    size = -diff;
                }
                else
                {
                    coord = farCoord2;
                    size = diff;
                }
            }
            else // different near coordinates
            {
                if (diff < 0)
                {
                    coord = nearCoord1;
                    size = -diff;
                }
                else
                {
                    coord = nearCoord2;
                    size = diff;
                }

                diff = farCoord1 - farCoord2;
                if (diff != 0)
                {
                    if (diff < 0)
                    {
                        size = farCoord2 - coord; // actually a rectangle union
                    }
                    else
                    {
                        size = farCoord1 - coord; // actually a rectangle union
                    }
                }
            }

            return true;
        }

        private Rectangle RectanglesDifference(Rectangle rect1, Rectangle rect2)
        {
            int diffLeft;
            int diffWidth;
            int diffTop;
            int diffHeight;
            bool diffX;
            // With equal X ranges the horizontal extent falls back to rect1's, so a vertical-only
            // change gives a full-width strip.
            if (!CoordinatesDifference(rect1.X, rect2.X, rect1.Right, rect2.Right, out diffLeft, out diffWidth))
            {
                diffX = false;
                diffLeft = rect1.X;
                diffWidth = rect1.Width;
            }
            else
            {
                diffX = true;
            }

            // Equal on both axes means nothing to repaint. A change on exactly one axis gives one
            // strip spanning rect1 on the other axis. A change on both axes cannot be one strip,
            // so the full union is returned.
            if (!CoordinatesDifference(rect1.Y, rect2.Y, rect1.Bottom, rect2.Bottom, out diffTop, out diffHeight))
            {
                if (!diffX)
                {
                    return Rectangle.Empty; // rectangles are equal
                }

                diffTop = rect1.Y;
                diffHeight = rect1.Height;
            }
            else if (diffX)
            {
                // more than one piece of difference
                return Rectangle.Union(rect1, rect2);
            }

            return new Rectangle(diffLeft, diffTop, diffWidth, diffHeight);
        }

        private void StartPressedSelectionAutoScroll()
        {
            // Autoscroll during a drag uses its own tick handler, which reads the steps stored in
            // the selection tag.
            StartAutoScrollTimer(new EventHandler(AutoScrollTimerSelection_Tick));
        }

        private void AutoScrollTimerSelection_Tick(Object sender, EventArgs e)
        {
            // The timer can outlive the drag, so each tick first checks that a pressed selection
            // is still running and otherwise stops itself.
            if (!IsMousePressedSelection())
            {
                StopAutoScrollTimer();
                return;
            }

            iGSelectCellsData tag = (iGSelectCellsData)fMouseData.Tag;
            // Scrolls by the steps last written by ProcessSelectionMouseMovePressed; they are zero
            // while the pointer is back inside the cells area.
            AutoScrollScrollBars(tag.AutoScrollDX, tag.AutoScrollDY);
        }

        /// <summary>
        /// Re-aligns the drag after the scroll bars moved. The anchor's bounds are shifted by the
        /// scroll change, but only along axes where the anchor is scrollable. The current values
        /// become the baseline for the next shift, and the move handler is re-run with the last
        /// pointer position so the end cell follows the content.
        /// </summary>
        private void MousePressedSelectionOnScroll()
        {
            // Adjust the cell bounds
            iGSelectCellsData tag = (iGSelectCellsData)fMouseData.Tag;
            Rectangle bounds = fMouseData.CellBounds;
            if (this.RightToLeft == RightToLeft.Yes)
            {
                // Right-to-left reverses the horizontal sign: raising the horizontal value by 30
                // moves the anchor 30 to the right, whereas left-to-right moves it 30 to the left.
                // Vertically, raising the value always moves the anchor up.
                bounds.Offset(fMouseData.ColOrder >= fFrozenColCount && !fRowMode ?
                    fHScrollBar.Value - tag.OldHScrollValue : 0,
                    fMouseData.RowIndex >= fFrozenRowCount ?
                    tag.OldVScrollValue - fVScrollBar.Value : 0);
            }
            else
            {
                bounds.Offset(fMouseData.ColOrder >= fFrozenColCount && !fRowMode ?
                    tag.OldHScrollValue - fHScrollBar.Value : 0,
                    fMouseData.RowIndex >= fFrozenRowCount ?
                    tag.OldVScrollValue - fVScrollBar.Value : 0);
            }

            fMouseData.CellBounds = bounds;

            tag.OldHScrollValue = fHScrollBar.Value;
            tag.OldVScrollValue = fVScrollBar.Value;

            ProcessSelectionMouseMovePressed(fMouseData.MousePos.X, fMouseData.MousePos.Y);
        }

#endregion

#region Selection Events

        private bool DoSelectionStartChange(int startRowIndex, int startColOrder,
            int endRowIndex, int endColOrder)
        {
            // Column orders are mapped to column indexes and reduced by one, the same convention
            // every event helper here uses. DoDefault false vetoes the start.
            iGSelectionStartEndChangeEventArgs e = new iGSelectionStartEndChangeEventArgs(
                startRowIndex, fColIdxFromOrd[startColOrder] - 1,
                endRowIndex, fColIdxFromOrd[endColOrder] - 1);
            OnSelectionStartChange(e);
            return e.DoDefault;
        }

        private void DoSelectionChanging()
        {
            // Raised while dragging each time the end cell changes; it has no result and cannot
            // cancel.
            iGSelectCellsData tag = fMouseData.Tag as iGSelectCellsData;
            iGSelectionChangingEventArgs e = new iGSelectionChangingEventArgs(fMouseData.RowIndex, fColIdxFromOrd[fMouseData.ColOrder] - 1, tag.EndRowIndex, fColIdxFromOrd[tag.EndColOrder] - 1);
            OnSelectionChanging(e);
        }

        private bool DoSelectionEndChange()
        {
            iGSelectCellsData tag = fMouseData.Tag as iGSelectCellsData;
            // DoDefault false turns a pending apply into a cancel in StopMousePressedSelection.
            iGSelectionStartEndChangeEventArgs e = new iGSelectionStartEndChangeEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1, tag.EndRowIndex, fColIdxFromOrd[tag.EndColOrder] - 1);
            OnSelectionEndChange(e);
            return e.DoDefault;
        }

#endregion

#region Cell Events

        /// <summary>
        /// Raises a iGCellMouseLeave event and clears any ToolTip for this cell.
        /// </summary>
        /// <remarks>
        /// Avoid using this method because it clears any ToolTip for this cell, better use DoCellMouseLeave.
        /// </remarks>
        /// <seealso cref="DoCellMouseLeave"/>
        private void DoCellMouseLeaveWrapper()
        {
            // The leave event is raised before the tooltip is cleared.
            DoCellMouseLeave();
            GridToolTipClear();
        }

        /// <summary>
        /// Raises a iGCellMouseLeave event.
        /// </summary>
        private void DoCellMouseLeave()
        {
            // Every cell event helper builds its arguments from fMouseData, so fMouseData must
            // already describe the cell concerned when one is called.
            iGCellMouseEnterLeaveEventArgs e = new iGCellMouseEnterLeaveEventArgs(
                fMouseData.RowIndex, fColIdxFromOrd[fMouseData.ColOrder] - 1, fMouseData.CellBounds);
            OnCellMouseLeave(e);
            InvalidateMouseDataCellOnHotChangedIfRequired();
        }

        /// <summary>
        /// Raises a iGCellMouseEnter event.
        /// </summary>
        private void DoCellMouseEnter()
        {
            iGCellMouseEnterLeaveEventArgs e = new iGCellMouseEnterLeaveEventArgs(
                fMouseData.RowIndex, fColIdxFromOrd[fMouseData.ColOrder] - 1, fMouseData.CellBounds);
            OnCellMouseEnter(e);
            InvalidateMouseDataCellOnHotChangedIfRequired();
        }

        /// <summary>
        /// Raises a iGCellMouseMove event.
        /// </summary>
        private void DoCellMouseMove(MouseButtons button)
        {
            iGCellMouseMoveEventArgs e = new iGCellMouseMoveEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1, button, fMouseData.CellBounds, fMouseData.MousePos,
                fMouseData.ElemControl);
            OnCellMouseMove(e);
        }

        /// <summary>
        /// Raises a iGCellMouseDown event.
        /// </summary>
        private bool DoCellMouseDown(MouseButtons buttons, Keys modifierKeys)
        {
            iGCellMouseDownEventArgs e = new iGCellMouseDownEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1, buttons, fMouseData.CellBounds, fMouseData.MousePos, modifierKeys,
                fMouseData.ElemControl);
            OnCellMouseDown(e);
            return e.DoDefault;
        }

        /// <summary>
        /// Raises a iGCellMouseUp event.
        /// </summary>
        private bool DoCellMouseUp(MouseButtons button, Keys modifierKeys)
        {
            iGCellMouseUpEventArgs e = new iGCellMouseUpEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1, button, fMouseData.CellBounds, fMouseData.MousePos, modifierKeys,
                fMouseData.ElemControl);
            OnCellMouseUp(e);
            return e.DoDefault;
        }

        /// <summary>
        /// Raises a iGCellClick event.
        /// </summary>
        private bool DoCellClick(Keys modifierKeys, iGElemControl elemControl)
        {
            iGCellClickEventArgs e = new iGCellClickEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1, fMouseData.CellBounds, modifierKeys, elemControl);
            OnCellClick(e);
            return e.DoDefault;
        }

        /// <summary>
        /// Raises a iGCellDoubleClick event.
        /// </summary>
        private bool DoCellDoubleClick()
        {
            iGCellDoubleClickEventArgs e = new iGCellDoubleClickEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1, fMouseData.CellBounds, fMouseData.ElemControl);
            OnCellDoubleClick(e);
            return e.DoDefault;
        }

        /// <summary>
        /// Raises a iGEllipsisButtonClick event.
        /// </summary>
        private void DoCellEllipsisButtonClick()
        {
            OnCellEllipsisButtonClick(new iGEllipsisButtonClickEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1));
        }

        /// <summary>
        /// Raises a iGStartDragCell event.
        /// </summary>
        private void DoStartDragCell(Keys modifierKeys)
        {
            iGStartDragCellEventArgs e = new iGStartDragCellEventArgs(fMouseData.RowIndex,
                fColIdxFromOrd[fMouseData.ColOrder] - 1, fMouseData.MouseButton, fMouseData.MousePos, modifierKeys);
            OnStartDragCell(e);
        }

#endregion

#region Mouse Processing

        /// <summary>
        /// Returns true if a point is in the bounds of the cells area.
        /// </summary>
        public bool IsPointOverCellsArea(int x, int y)
        {
            // Uses the cells area without the row header, so points over the row header are not
            // counted.
            return this.GetCellsAreaBoundsNoRowHdr().Contains(x, y);
        }

        private void ProcessCellsMouseMove(int x, int y, MouseButtons button)
        {
            // If leaving the previous area returns false, hover processing for the cells stops
            // here.
            if (!RaiseMouseLeaveEventForPreviousMouseArea(iGMouseArea.Cells))
            {
                return;
            }

            int rowIndex;
            int colOrder;
            Rectangle cellBounds;
            bool isPointOnCell = GetCellFromPointInternal(x, y, false, out rowIndex, out colOrder, out cellBounds);
            if (isPointOnCell)
            {
                int colIndex = this.GetColIndex(colOrder);
                int contentsX = cellBounds.X;
                int contentsY = cellBounds.Y;
                int contentsWidth = cellBounds.Width;
                int contentsHeight = cellBounds.Height;
                bool rightToLeft = (RightToLeft == RightToLeft.Yes);
                // Grid lines are removed from the content rectangle before the element hit test,
                // so that test uses only the cell's content area.
                ExcludeGridLinesFromCellBounds(rowIndex, colOrder, rightToLeft, ref contentsX, ref contentsWidth, ref contentsHeight);
                Rectangle realElemRect;
                iGElemControl elemControl = GetElemControlUnderMouse(iGGridSection.Cells, rowIndex, colIndex, x, y,
                    contentsX, contentsY, contentsWidth, contentsHeight, rightToLeft, false, out realElemRect);
                // The new data is Hot unless a drop-down is active, in which case it stays Normal.
                iGMouseEventsData mouseData = new iGMouseEventsData(x, y, button, iGMouseArea.Cells,
                    rowIndex, 1, colOrder, 1, IsAnyDropDownActive() ? iGControlState.Normal : iGControlState.Hot,
                    cellBounds, false, -1, elemControl, realElemRect, null);
                // Entering a different cell, or coming from no cell, raises leave for the old cell
                // (if any) and enter for the new one.
                if (fMouseData.IsEmpty
                    || fMouseData.Area != iGMouseArea.Cells
                    || fMouseData.RowIndex != rowIndex
                    || fMouseData.ColOrder != colOrder)
                {
                    if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Cells)
                    {
                        DoCellMouseLeaveWrapper();
                        if (fMouseData.IsEmpty) // nothing should be done after this
                        {
                            return;
                        }
                    }

                    // fMouseData must be replaced before DoCellMouseEnter, because the event
                    // arguments are read from it.
                    fMouseData = mouseData;
                    DoCellMouseEnter();
                    if (fMouseData.IsEmpty) // nothing should be done after this
                    {
                        return;
                    }

                    GridToolTipInitFromMouseData();
                    // Entering directly over an element control adjusts the tooltip for it and
                    // repaints the cell.
                    if (elemControl != iGElemControl.None)
                    {
                        GridToolTipAdjustForElemControl(rowIndex, colIndex, false, elemControl);
                        Invalidate(cellBounds);
                    }
                }
                else
                {
                    // In the same cell a repaint happens only when the pointer moves between
                    // element controls; moving back onto plain cell content restores the cell's
                    // own tooltip if it had been changed.
                    if (elemControl != fMouseData.ElemControl)
                    {
                        // invalidate when we move between elem controls in the same cell
                        if (elemControl != iGElemControl.None)
                        {
                            GridToolTipAdjustForElemControl(rowIndex, colIndex, false, elemControl);
                        }
                        else // none
                        {
                            if (fToolTipForCellControlDiffers)
                            {
                                // restore initial cell tooltip
                                GridToolTipSetTo(fToolTipTextForCell, fToolTipAutoPopDelay);
                            }
                        }

                        Invalidate(cellBounds);
                    }

                    // update fMouseData based on changed button and/or elem control
                    fMouseData = mouseData;
                }

                // raise cell mouse move even for the current position of the mouse
                DoCellMouseMove(button);
                if (fMouseData.IsEmpty) // nothing should be done after this
                {
                    return;
                }
            }
            else
            {
                // Off the cells the last cell gets its leave event and the data is cleared.
                if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Cells)
                {
                    DoCellMouseLeaveWrapper();
                    if (fMouseData.IsEmpty) // nothing should be done after this
                    {
                        return;
                    }
                }

                fMouseData = iGMouseEventsData.Empty;
            }
        }

        private void ProcessCellsMouseDown(int x, int y, MouseButtons button)
        {
            // The press relies on fMouseData already describing the cell under the pointer from
            // earlier hover tracking.
            fMouseData.MousePos = new Point(x, y);
            fMouseData.MouseDownMousePos = fMouseData.MousePos;
            // Remembered for mouse up: a click that was pressed on the current cell can start
            // editing or fire the ellipsis button without single-click editing.
            fMouseData.MouseDownOnTheCurCell = fCurCell.RowIndex == fMouseData.RowIndex
                && fCurCell.ColIndex == fColIdxFromOrd[fMouseData.ColOrder];
            fMouseData.State = iGControlState.Pressed;
            fMouseData.MouseButton = button;
            fStartDragCellWasRaised = false;
            InvalidateMouseDataCellOnPressChangedIfRequired();
            Keys modifierKeys = ModifierKeys;
            // DoDefault false from the mouse-down handlers skips tree toggling, selection changes
            // and edit start.
            if (DoCellMouseDown(button, modifierKeys))
            {
                if (fMouseData.IsEmpty) // nothing should be done after this
                {
                    return;
                }

                if (button == MouseButtons.Left)
                {
                    iGRowData rowData = GetRowDataInternal(fMouseData.RowIndex);
                    bool treeButtonPressed = false;
                    // The tree-button hit test runs only when that button is visible in the row.
                    if (rowData.TreeButton == iGTreeButtonState.Visible)
                    {
                        Rectangle dummyTreeButtonBounds;
                        treeButtonPressed = IsPointOverTreeButton(x, y, fMouseData.RowIndex, fMouseData.ColOrder,
                            rowData.Type, rowData.Level, fMouseData.CellBounds.X,
                            fMouseData.CellBounds.Y, fMouseData.CellBounds.Width,
                            fMouseData.CellBounds.Height, out dummyTreeButtonBounds);
                    }

                    if (treeButtonPressed)
                    {
                        int startRow = fMouseData.RowIndex;
                        // Before-change handlers can cancel the toggle. startRow is checked
                        // against fRowCount because a handler can delete rows.
                        if (DoBeforeRowStateChanged(fMouseData.RowIndex, rowData.Expanded))
                        {
                            if (startRow < fRowCount) // row can be deleted on before row collapsed from the event
                            {
                                ExpandCollapseRow(startRow, rowData,
                                    !rowData.Expanded);
                                DoAfterRowStateChanged(startRow, !rowData.Expanded);
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the press moves the selection and current cell; if that
                        // returns true and the press landed on a combo button, editing may begin
                        // at once.
                        if (ChangeSelectionAndCurCellOnMouseDownInCell(modifierKeys))
                        {
                            if (fMouseData.IsEmpty) // nothing should be done after this
                            {
                                return;
                            }

                            if (fMouseData.ElemControl == iGElemControl.ComboButton)
                            {
                                // always check that and BeginEdit if appropriate on pressing the button
                                StartEditCellOnMouseDown(ModifierKeys,
                                    rowData.Type == iGRowType.Normal);
                                if (fMouseData.IsEmpty) // nothing should be done after this
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ProcessCellsMouseUp(int x, int y, MouseButtons button)
        {
            // Releasing the left button ends any running action (a drag selection is applied) and
            // then skips all click processing.
            if (button == MouseButtons.Left && StopAnyMouseAction(true)) // stop an action on mouse up
            {
                return;
            }

            Keys modifierKeys = ModifierKeys;
            int colIndex = GetColIndex(fMouseData.ColOrder);
            bool doDefaultMouseClick = DoCellMouseUp(button, modifierKeys);
            if (fMouseData.IsEmpty) // nothing should be done after this
            {
                return;
            }

            // wasSelected is true only when the cell was selected and was the only selected cell
            // (or only selected row in row mode) before mouse-up changes the selection. Example:
            // releasing over the current cell while three cells are selected gives false, so
            // MultiExtended does not request an edit.
            bool wasSelected = true;
            if (!GetItemSelectedInternal(fMouseData.RowIndex, colIndex))
            {
                wasSelected = false;
            }
            else
            {
                if (fRowMode)
                {
                    if (fSelectedRows.Count != 1)
                    {
                        wasSelected = false;
                    }
                }
                else
                {
                    if (fSelectedCells.Count != 1)
                    {
                        wasSelected = false;
                    }
                }
            }

            // The mouse-up handlers' DoDefault only gates the selection change; click handling
            // below still runs.
            if (doDefaultMouseClick)
            {
                ChangeSelectionOnCellMouseUp();
            }

            if (fMouseData.IsEmpty) // nothing should be done after this
            {
                return;
            }

            // A click counts only when the left button was pressed and released inside the same
            // cell's bounds.
            if (fMouseData.State == iGControlState.Pressed
                && button == MouseButtons.Left
                && fMouseData.MouseButton == MouseButtons.Left
                && fMouseData.CellBounds.Contains(x, y))
            {
                Rectangle realElemRect;
                iGElemControl elemControl = GetElemControlUnderMouse(iGGridSection.Cells, fMouseData.RowIndex,
                        fColIdxFromOrd[fMouseData.ColOrder], x, y, fMouseData.CellBounds.X, fMouseData.CellBounds.Y,
                        fMouseData.CellBounds.Width, fMouseData.CellBounds.Height,
                        RightToLeft == RightToLeft.Yes, false, out realElemRect);
                // The element under the release must match the one under the press. Example:
                // pressing on the ellipsis button and releasing on the text reports the click with
                // no element.
                if (elemControl != fMouseData.ElemControl)
                {
                    elemControl = iGElemControl.None;
                }

                if (DoCellClick(modifierKeys, elemControl))
                {
                    if (fMouseData.IsEmpty) // nothing should be done after this
                    {
                        return;
                    }

                    iGCellStyle cellStyle = GetCellDataInternal(fMouseData.RowIndex, colIndex).Style;
                    iGCellStyle rowCellStyle = GetRowDataInternal(fMouseData.RowIndex).CellStyle;
                    iGCellStyle colCellStyle = this.fColDatas[colIndex].CellStyle;
                    // Both properties are resolved from the cell, row and column styles together.
                    bool singleClickEdit = GetPropFromStyles_SingleClickEdit(cellStyle, rowCellStyle, colCellStyle);
                    bool notEnabledOrReadOnly = IsCellReadOnlyOrDisabled(cellStyle, rowCellStyle, colCellStyle);

                    if (!notEnabledOrReadOnly)
                    {
                        // The ellipsis event fires only with single-click editing, a press that
                        // began on the current cell, or controls shown in all cells.
                        if (elemControl == iGElemControl.EllipsisButton)
                        {
                            if (singleClickEdit
                                || fMouseData.MouseDownOnTheCurCell
                                || fShowControlsInAllCells)
                            {
                                DoCellEllipsisButtonClick();
                            }
                        }
                        else if (!fCurCell.IsEmpty && // request start editing the current cell
                            fCurCell.RowIndex == fMouseData.RowIndex && fCurCell.ColIndex == colIndex && // if mouse up occurs over a cell which is the cur cell and
                            fSelectionMode != iGSelectionMode.MultiSimple &&
                            (fSelectionMode != iGSelectionMode.MultiExtended || (modifierKeys == Keys.None && wasSelected))) // if selection is "simple" then mouse up (release) is relevant unless the selection is extended
                        {
                            // Editing needs single-click editing or a press that began on the
                            // current cell. The pressed element must also be none, or a check box
                            // in a check-drawn cell.
                            iGCellDrawType drawType = GetPropFromStyles_DrawType(cellStyle, rowCellStyle, colCellStyle);

                            if ((singleClickEdit || fMouseData.MouseDownOnTheCurCell)
                                && ((drawType == iGCellDrawType.Check
                                && fMouseData.ElemControl == iGElemControl.CheckBox)
                                || fMouseData.ElemControl == iGElemControl.None))
                            {
                                RequestEditCellInternal(fMouseData.RowIndex, colIndex, '\0',
                                    fMouseData.ElemControl == iGElemControl.ComboButton,
                                    GetRowDataInternal(fMouseData.RowIndex).Type == iGRowType.Normal);
                            }
                        }
                    }
                }

                if (fMouseData.IsEmpty) // nothing should be done after this
                {
                    return;
                }
            }

            // Every path reaching here resets the pressed state, repaints if needed and re-runs
            // mouse-move processing so hover state matches the pointer.
            fMouseData.State = iGControlState.Normal;
            fMouseData.MouseButton = MouseButtons.None;
            InvalidateMouseDataCellOnPressChangedIfRequired();

            ProcessMouseMove();
        }
#endregion
#pragma warning restore
    }
#endregion
}
