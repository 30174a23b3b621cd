/*
 * Drives the grid's mouse-pressed behaviour and raises its mouse and column events. It covers
 * moving the pointer over cells with a button down (mouse selection or drag start), cell double
 * clicks, column resizing by dragging a header divider, and column header moving with horizontal
 * auto scroll. The protected On* methods raise the public events, and the private Do* wrappers
 * build their event args from the shared fMouseData (row index, column order and count, bounds,
 * pointer position, and a Tag holding resize or move state). A resize runs as
 * ProcessHeaderMouseMoveColResize, which calls BeginColResize on the first move, then repeats per
 * move and ends in DoStopHeaderActionColResize. Because event handlers can empty fMouseData, most
 * steps re-check IsEmpty after raising an event.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Permissions;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : Control, ISupportInitialize // BeginInit and EndInit
    {
        #region ==== METHODS PROCESSING MOUSE MOVE ===

        /// <summary>
        /// First tries to turn the press into a mouse selection; if that does not take over, raises
        /// StartDragCell once the pointer has moved far enough and then reports the move to cell
        /// mouse-move subscribers.
        /// </summary>
        private void ProcessCellsMouseMovePressed(int x, int y, MouseButtons button)
        {
            // Only the two multi-selection modes can extend a selection by dragging.
            bool isMultiSelectMode = (fSelectionMode == iGSelectionMode.MultiExtended || fSelectionMode == iGSelectionMode.MultiSimple);
            bool canSelectPressedItem;
            // Row mode checks whether the whole pressed row can be selected; cell mode checks the
            // single pressed cell.
            if (fRowMode)
                canSelectPressedItem = CanSelectRow(fMouseData.RowIndex, false);
            else
                canSelectPressedItem = CanSelectCell(fMouseData.RowIndex, fMouseData.ColOrder, false);

            if (fMouseData.MouseButton == MouseButtons.Left && fPressedMouseMoveMode == iGPressedMouseMoveMode.Selection)
            {	//{ It's mouse selection } 
                if (isMultiSelectMode && canSelectPressedItem) //then
                {
                    int rowIndex, colOrder;
                    Rectangle cellBounds;
                    // Selection starts when no cell is found under the pointer, the pointer
                    // reached another row, or, in cell mode only, another column. In row mode a
                    // move from row 3 column 1 to row 3 column 4 does not start a selection.
                    if (!GetCellAtPointForMousePressedSelection(x, y, fMouseData.RowIndex, fMouseData.ColOrder,
                        out rowIndex, out colOrder, out cellBounds) ||
                        rowIndex != fMouseData.RowIndex || !fRowMode && colOrder != fMouseData.ColOrder)
                    {
                        // The pressed cell's bounds are adjusted for a row text cell before being
                        // passed; a true result means selection now owns the move and nothing else
                        // is reported.
                        if (StartMousePressedSelection(x, y, fMouseData.RowIndex, fMouseData.ColOrder,
                            MousePressedSelection_AdjustBoundsForRowTextCell(fMouseData.CellBounds),
                            rowIndex, colOrder, cellBounds, button))
                        {
                            return;
                        }
                    }
                }
            }

            // Without pressed-cell data there is nothing to drag or report.
            if (fMouseData.IsEmpty)
                return;

            if (!fStartDragCellWasRaised)
            {
                // Either axis reaching the threshold is enough. With a delta of 4 and a press at
                // (100,50), a move to (103,54) raises the event through the Y difference alone.
                if (Math.Abs(fMouseData.MouseDownMousePos.X - x) >= fStartDragCellDelta ||
                    Math.Abs(fMouseData.MouseDownMousePos.Y - y) >= fStartDragCellDelta)
                {
                    // Set before raising, so the event fires only once while the flag stays set.
                    fStartDragCellWasRaised = true;
                    DoStartDragCell(ModifierKeys);
                }
            }

            // A StartDragCell handler may have cleared the mouse data.
            if (fMouseData.IsEmpty)
                return;

            // Stored before DoCellMouseMove so the raised event sees the current position.
            fMouseData.MousePos = new Point(x, y);

            DoCellMouseMove(button);
        }

        /// <summary>
        /// Raises CellDoubleClick; when the default action is allowed, toggles expansion of a row
        /// that shows a tree button, provided the double click did not land on the button itself.
        /// </summary>
        private void ProcessCellsDoubleClick()
        {
            //if this is double click. ToolTip is cleared with mouse down
            if (DoCellDoubleClick())
            {//{ Default action for CellDoubleClick }
                // A CellDoubleClick handler may have cleared the mouse data.
                if (fMouseData.IsEmpty) return;

                //if double click is on treebutton then don't toggle expansion
                iGRowData rowData = GetRowDataInternal(fMouseData.RowIndex);
                Rectangle treeButtonBounds;
                // The conditions short-circuit in order: the hit test on the tree button runs only
                // when the button is visible, and BeforeRowStateChanged is raised last, so it
                // fires only when a toggle would really happen and can still veto it.
                if (rowData.TreeButton == iGTreeButtonState.Visible && 
                    !IsPointOverTreeButton(fMouseData.MousePos.X, fMouseData.MousePos.Y,
                     fMouseData.RowIndex, fMouseData.ColOrder, rowData.Type, rowData.Level,
                     fMouseData.CellBounds.X, fMouseData.CellBounds.Y, fMouseData.CellBounds.Width, fMouseData.CellBounds.Height,
                     out treeButtonBounds)
                   && DoBeforeRowStateChanged(fMouseData.RowIndex, rowData.Expanded))
                {
                    // A BeforeRowStateChanged handler may have cleared the mouse data.
                    if (fMouseData.IsEmpty) return;
                    // The row index is kept in a local so the after-event names the same row that
                    // was toggled.
                    int rowIndex = fMouseData.RowIndex;
                    ExpandCollapseRow(rowIndex, rowData, !rowData.Expanded);
                    DoAfterRowStateChanged(rowIndex, !rowData.Expanded);
                }
            }
        }

        #endregion

        #region ==== EVENTS ====

        #region Selection Events

        /// <summary>
        /// Each On* method raises its event only when it has subscribers, passing the grid as
        /// sender; derived classes can override the virtual ones to intercept the event.
        /// </summary>
        protected virtual void OnSelectionStartChange(iGSelectionStartEndChangeEventArgs e)
        {
            if (SelectionStartChange != null)
            {
                SelectionStartChange(this, e);
            }
        }

        /// <summary>
        /// Raised while a selection is being changed.
        /// </summary>
        protected virtual void OnSelectionChanging(iGSelectionChangingEventArgs e)
        {
            if (SelectionChanging != null)
            {
                SelectionChanging(this, e);
            }
        }

        protected virtual void OnSelectionEndChange(iGSelectionStartEndChangeEventArgs e)
        {
            if (SelectionEndChange != null)
            {
                SelectionEndChange(this, e);
            }
        }

        #endregion

        #region Cell Events

        protected virtual void OnCellDoubleClick(iGCellDoubleClickEventArgs e)
        {
            if (CellDoubleClick != null)
            {
                CellDoubleClick(this, e);
            }
        }

        protected virtual void OnCellMouseDown(iGCellMouseDownEventArgs e)
        {
            if (CellMouseDown != null)
            {
                CellMouseDown(this, e);
            }
        }

        protected virtual void OnCellMouseUp(iGCellMouseUpEventArgs e)
        {
            if (CellMouseUp != null)
            {
                CellMouseUp(this, e);
            }
        }

        protected virtual void OnCellMouseEnter(iGCellMouseEnterLeaveEventArgs e)
        {
            if (CellMouseEnter != null)
            {
                CellMouseEnter(this, e);
            }
        }

        protected virtual void OnCellMouseLeave(iGCellMouseEnterLeaveEventArgs e)
        {
            if (CellMouseLeave != null)
            {
                CellMouseLeave(this, e);
            }
        }

        protected virtual void OnCellMouseMove(iGCellMouseMoveEventArgs e)
        {
            if (CellMouseMove != null)
            {
                CellMouseMove(this, e);
            }
        }

        protected virtual void OnCellClick(iGCellClickEventArgs e)
        {
            if (CellClick != null)
            {
                CellClick(this, e);
            }
        }

        protected virtual void OnCellEllipsisButtonClick(iGEllipsisButtonClickEventArgs e)
        {
            if (CellEllipsisButtonClick != null)
            {
                CellEllipsisButtonClick(this, e);
            }
        }

        /// <summary>
        /// Raised by the pressed cell mouse-move path once the drag threshold is crossed.
        /// </summary>
        protected virtual void OnStartDragCell(iGStartDragCellEventArgs e)
        {
            if (StartDragCell != null)
            {
                StartDragCell(this, e);
            }
        }

        #endregion

        #region Col Hdr Events

        /// <summary>
        /// Header enter, leave and move events are raised from the Do* wrappers further down, which
        /// fill the args from fMouseData.
        /// </summary>
        protected virtual void OnColHdrMouseEnter(iGColHdrMouseEnterLeaveEventArgs e)
        {
            if (ColHdrMouseEnter != null)
            {
                ColHdrMouseEnter(this, e);
            }
        }

        protected virtual void OnColHdrMouseLeave(iGColHdrMouseEnterLeaveEventArgs e)
        {
            if (ColHdrMouseLeave != null)
            {
                ColHdrMouseLeave(this, e);
            }
        }

        protected virtual void OnColHdrMouseMove(iGColHdrMouseMoveEventArgs e)
        {
            if (ColHdrMouseMove != null)
            {
                ColHdrMouseMove(this, e);
            }
        }

        protected virtual void OnColHdrClick(iGColHdrClickEventArgs e)
        {
            if (ColHdrClick != null)
            {
                ColHdrClick(this, e);
            }
        }

        protected virtual void OnColHdrDoubleClick(iGColHdrDoubleClickEventArgs e)
        {
            if (ColHdrDoubleClick != null)
            {
                ColHdrDoubleClick(this, e);
            }
        }

        protected virtual void OnColDividerDoubleClick(iGColDividerDoubleClickEventArgs e)
        {
            if (ColDividerDoubleClick != null)
            {
                ColDividerDoubleClick(this, e);
            }
        }

        protected virtual void OnColHdrMouseDown(iGColHdrMouseDownEventArgs e)
        {
            if (ColHdrMouseDown != null)
            {
                ColHdrMouseDown(this, e);
            }
        }

        protected virtual void OnColHdrMouseUp(iGColHdrMouseUpEventArgs e)
        {
            if (ColHdrMouseUp != null)
            {
                ColHdrMouseUp(this, e);
            }
        }

        /// <summary>
        /// The three width events are raised in order: start from BeginColResize, changing from
        /// each resizing move, and end from DoStopHeaderActionColResize.
        /// </summary>
        protected virtual void OnColWidthStartChange(iGColWidthEventArgs e)
        {
            if (ColWidthStartChange != null)
            {
                ColWidthStartChange(this, e);
            }
        }

        protected virtual void OnColWidthChanging(iGColWidthEventArgs e)
        {
            if (ColWidthChanging != null)
            {
                ColWidthChanging(this, e);
            }
        }

        protected virtual void OnColWidthEndChange(iGColWidthEventArgs e)
        {
            if (ColWidthEndChange != null)
            {
                ColWidthEndChange(this, e);
            }
        }

        protected virtual void OnColHdrEndDrag(iGColHdrEndDragEventArgs e)
        {
            if (ColHdrEndDrag != null)
            {
                ColHdrEndDrag(this, e);
            }
        }

        /// <summary>
        /// Unlike the neighbouring raisers this one is not virtual, so derived classes cannot
        /// override it.
        /// </summary>
        protected void OnColHdrStartDrag(iGColHdrStartDragEventArgs e)
        {
            if (ColHdrStartDrag != null)
            {
                ColHdrStartDrag(this, e);
            }
        }

        /// <summary>
        /// The dragging event reuses the end-drag argument type, so handlers see the same
        /// target-order and group-box fields while the header is still moving.
        /// </summary>
        protected virtual void OnColHdrDragging(iGColHdrEndDragEventArgs e)
        {
            if (ColHdrDragging != null)
            {
                ColHdrDragging(this, e);
            }
        }

        protected virtual void OnColHdrXButtonClick(iGColHdrXButtonClickEventArgs e)
        {
            if (ColHdrXButtonClick != null)
            {
                ColHdrXButtonClick(this, e);
            }
        }

        #endregion

        #region  --- EVENT WRAPPERS ---

        #region Col Hdr wrappers

        /// <summary>
        /// Leaves the hot header unchanged while its drop-down is shown, then raises the leave
        /// event and clears the tooltip.
        /// </summary>
        private void DoColHdrMouseLeaveWrapper()
        {
            if (!fColHdrDropDownActive) //hide drop down window. if it's shown then don't change hot state
                fColHdrDrawnHot = iGColHdrNavigator.Empty;

            DoColHdrMouseLeave();
            GridToolTipClear();
        }

        private void DoColHdrMouseLeave()
        {
            // The wrappers here subtract one from the internal column index when filling event
            // args; the header kind and bounds come from the current mouse data.
            OnColHdrMouseLeave(new iGColHdrMouseEnterLeaveEventArgs(fMouseData.RowIndex,
                GetColIndexOfColHdrFromMouseData() - 1, GetColHdrKindFromMouseData(), fMouseData.CellBounds));
            // Passing null resets the cursor that the header may have changed.
            SetCursor(null);
            // Repaints the header cell if its hot look depends on the pointer.
            InvalidateMouseDataCellOnHotChangedIfRequired();
        }

        private void DoColHdrMouseEnter()
        {
            OnColHdrMouseEnter(new iGColHdrMouseEnterLeaveEventArgs(fMouseData.RowIndex,
                GetColIndexOfColHdrFromMouseData() - 1, GetColHdrKindFromMouseData(), fMouseData.CellBounds));
            InvalidateMouseDataCellOnHotChangedIfRequired();
        }

        private void DoColHdrMouseMove(MouseButtons button)
        {
            // Modifier keys are read live from ModifierKeys at the moment of the move.
            iGColHdrMouseMoveEventArgs e = new iGColHdrMouseMoveEventArgs(fMouseData.RowIndex,
                GetColIndexOfColHdrFromMouseData() - 1, GetColHdrKindFromMouseData(), button,
                fMouseData.CellBounds, fMouseData.MousePos, ModifierKeys, fMouseData.ElemControl);

            OnColHdrMouseMove(e);
        }

        /// <summary>
        /// Width events name the column through the merged-header lookup at the pressed row and
        /// order, so a resize of a header spanning several columns reports one index; the width
        /// passed in is the total visible width of the spanned columns.
        /// </summary>
        private void DoColWidthStartChange(int width)
        {
            iGColWidthEventArgs e = new iGColWidthEventArgs(fMouseData.RowIndex,
                GetColIndexOfMergedColHdrs(fMouseData.RowIndex, fMouseData.ColOrder) - 1, width);

            OnColWidthStartChange(e);
        }

        private void DoColWidthEndChange(int width)
        {
            iGColWidthEventArgs e = new iGColWidthEventArgs(fMouseData.RowIndex,
                GetColIndexOfMergedColHdrs(fMouseData.RowIndex, fMouseData.ColOrder) - 1, width);

            OnColWidthEndChange(e);
        }

        private void DoColWidthChanging(int newWidth)
        {
            iGColWidthEventArgs e = new iGColWidthEventArgs(fMouseData.RowIndex,
                GetColIndexOfMergedColHdrs(fMouseData.RowIndex, fMouseData.ColOrder) - 1, newWidth);

            OnColWidthChanging(e);
        }

        /// <summary>
        /// Returns DoDefault so the caller can skip the grid's own mouse-down processing when a
        /// handler cleared it.
        /// </summary>
        private bool DoColHdrMouseDown(MouseButtons button)
        {
            iGColHdrMouseDownEventArgs e = new iGColHdrMouseDownEventArgs(fMouseData.RowIndex,
               GetColIndexOfColHdrFromMouseData() - 1, GetColHdrKindFromMouseData(), button,
               fMouseData.CellBounds, fMouseData.MousePos, ModifierKeys, fMouseData.ElemControl);
            OnColHdrMouseDown(e);
            return e.DoDefault;
        }

        /// <summary>
        /// Modifier keys come from the caller here rather than being read live.
        /// </summary>
        private void DoColHdrMouseUp(Keys modifierKeys, MouseButtons button)
        {
            iGColHdrMouseUpEventArgs e = new iGColHdrMouseUpEventArgs(fMouseData.RowIndex,
               GetColIndexOfColHdrFromMouseData() - 1, GetColHdrKindFromMouseData(), button,
               fMouseData.CellBounds, fMouseData.MousePos, modifierKeys, fMouseData.ElemControl);
            OnColHdrMouseUp(e);
        }

        //toGroupBox in the arg tells us whether ColHdr is dragged to groupbox area or not
        //in any case it is ordinal index in the current cols set arrangements
        private bool DoColHdrDragging(int newOrder, bool toGroupBox)
        {
            // A group-box target passes newOrder unchanged; any other target is shifted down by
            // one, so a newOrder of 5 in the header row is reported as 4.
            iGColHdrEndDragEventArgs e = new iGColHdrEndDragEventArgs(fMouseData.RowIndex,
                GetColIndexOfMergedColHdrs(fMouseData.RowIndex, fMouseData.ColOrder) - 1,
                toGroupBox ? newOrder : newOrder - 1, toGroupBox);
            OnColHdrDragging(e);
            return e.DoDefault;
        }

        private bool DoColHdrStartDrag()
        {
            iGColHdrStartDragEventArgs e = new iGColHdrStartDragEventArgs(fMouseData.RowIndex,
                GetColIndexOfMergedColHdrs(fMouseData.RowIndex, fMouseData.ColOrder) - 1);
            // Returns DoDefault; the caller decides whether to begin the drag.
            OnColHdrStartDrag(e);

            // if event doesn't do default then column at mouse down position could've been changed
            return e.DoDefault;
        }

        //toGroupBox in the arg tells us whether ColHdr is dragged to groupbox area or not
        //in any case it is ordinal index in the current cols set arrangements
        private bool DoColHdrEndDrag(int newOrder, bool toGroupBox)
        {
            iGColHdrEndDragEventArgs e = new iGColHdrEndDragEventArgs(fMouseData.RowIndex,
                GetColIndexOfMergedColHdrs(fMouseData.RowIndex, fMouseData.ColOrder) - 1,
              toGroupBox ? newOrder : newOrder - 1, toGroupBox);
            OnColHdrEndDrag(e);
            return e.DoDefault;
        }

        //accepts ordinal col index
        private bool DoColDividerDoubleClick(int rowIndex, int colOrder)
        {
            // Maps the ordinal position to the column index through fColIdxFromOrd, so colOrder
            // must be a valid position in that array.
            iGColDividerDoubleClickEventArgs e = new iGColDividerDoubleClickEventArgs(rowIndex, fColIdxFromOrd[colOrder] - 1);
            OnColDividerDoubleClick(e);
            return e.DoDefault;
        }

        private void DoColHdrDoubleClick()
        {
            iGColHdrDoubleClickEventArgs e = new iGColHdrDoubleClickEventArgs(fMouseData.RowIndex,
                GetColIndexOfColHdrFromMouseData() - 1, GetColHdrKindFromMouseData(),
                fMouseData.CellBounds);

            OnColHdrDoubleClick(e);
        }

        /// <summary>
        /// The clicked element control is passed in by the caller rather than taken from
        /// fMouseData.
        /// </summary>
        private bool DoColHdrClick(Keys modifierKeys, iGElemControl elemControl)
        {
            iGColHdrClickEventArgs e = new iGColHdrClickEventArgs(fMouseData.RowIndex,
                GetColIndexOfColHdrFromMouseData() - 1, GetColHdrKindFromMouseData(),
                fMouseData.CellBounds, modifierKeys, elemControl);
            OnColHdrClick(e);
            return e.DoDefault;
        }

        private bool DoColHdrXButtonClick()
        {
            // Unlike the other header wrappers, the column comes straight from fColIdxFromOrd at
            // the pressed order, not from the merged-header lookup.
            iGColHdrXButtonClickEventArgs e = new iGColHdrXButtonClickEventArgs(fMouseData.RowIndex, fColIdxFromOrd[fMouseData.ColOrder] - 1);
            OnColHdrXButtonClick(e);
            return e.DoDefault;
        }

        #endregion

        #endregion

        #endregion

        #region  --- MOUSE METHODS ---

        #region Col Hdr MouseMove mouse pressed resize

        /// <summary>
        /// Resizes on each mouse move during a divider drag. The first move begins the resize.
        /// Later moves turn the pointer offset from the press position into a width change, clamp
        /// it to the limits stored in Tag, and then either apply it at once (immediate mode) or
        /// just move the preview line.
        /// </summary>
        private void ProcessHeaderMouseMoveColResize(int x)
        {
            if (!fIsColResizing)
            {
                // Raises ColWidthStartChange and stores the resize state in Tag.
                BeginColResize();
                if (fMouseData.IsEmpty) return;//{ User called UnselectAll in ColWidthStartChange }
                // Set only after a successful start; if the start handler cleared the mouse data,
                // the next move tries to begin again.
                fIsColResizing = true;
            }

            bool rightToLeft = (RightToLeft == RightToLeft.Yes);

            // Tag holds the resize state created by BeginColResize; any change is written back
            // into Tag before returning.
            iGColResizeData resizeData = (iGColResizeData)fMouseData.Tag;
            // The offset is measured from MousePos.X, which is not updated on ordinary moves, so
            // delta is the total drag since the press and is applied to the widths saved at the
            // start. A press at x=200 and a pointer at x=230 give 30.
            int delta = x - fMouseData.MousePos.X;
            int adjustedDelta = 0;

            // When a hscroll is needed for resizing, scroll until pointer is under resized divider
            if (resizeData.DeltaScrollPos > 0)
            {
                // While DeltaScrollPos is positive, moves in the scrolling direction only let the
                // pointer catch up with the divider. MousePos.X shifts by the same amount and the
                // debt shrinks, but no width changes. With a debt of 20, OldX 300 and x 308,
                // MousePos.X grows by 8, the debt drops to 12, and the method returns.
                if (((x - resizeData.OldX) > 0 && !rightToLeft) || // scrolling left
                     ((x - resizeData.OldX) < 0 && rightToLeft))   // scrolling right
                {
                    delta = x - resizeData.OldX;
                    fMouseData.MousePos.X += delta;
                    delta = Math.Abs(delta);

                    resizeData.DeltaScrollPos -= delta;
                    //{ Don't resize, only update OldX }
                    resizeData.OldX = x;
                    fMouseData.Tag = resizeData;
                    return;
                }
            }

            // In right-to-left layout the divider is on the cell's left edge, so moving left
            // widens the column.
            if (rightToLeft)
                delta = -delta;

            // Keeps the total width within the MinWidth and MaxWidth stored when the resize began.
            adjustedDelta = AdjustDelta(delta, resizeData);

            int newWidth;
            if (fImmediateColResizing)
            {
                // Saved so a scroll-bar value the width change adjusts by itself can be detected
                // afterwards.
                int oldHScrollVal = fHScrollBar.Value;
                // Widths are recomputed from the saved original widths plus the full offset; the
                // result is the change against the current widths, so it is 0 when this move
                // changed nothing.
                adjustedDelta = SetColsWidths(fMouseData.ColOrder, resizeData.OldWidths,
                     resizeData.VisibleAllowedCount, adjustedDelta);

                if (fAutoResizeCols)
                {
                    DoAutoResizeCols(0, fMouseData.ColOrder + fMouseData.ColCount, false, false, false);
                }

                // Header and footer heights may depend on column widths, so they are recomputed on
                // each applied change.
                AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnResizeCol, false);
                AutoHeightFooterOnEvent(iGAutoHeightEvents.OnResizeCol, false);

                if (adjustedDelta != 0)
                {
                    InvalidateGridAndAdjustScrollBarsIfRedraw();
                }

                // Reads the spanned columns' actual visible width after clamping by each column's
                // own limits.
                newWidth = GetWidthFromWidths(fMouseData.ColOrder, fMouseData.ColCount);

                // HScrollbar value might have been auto-adjusted while resizing columns, 
                // so we must update the delta scrolling needed to reach cols under mouse.
                // This code is only if scrolling to the right. See above if scrolling to the left
                int oldNewHScrollDelta = (oldHScrollVal - fHScrollBar.Value);// Because we scroll 
                // A drop in the scroll value while resizing a scrollable (non-frozen) column adds
                // to the distance the pointer must travel before widths change again.
                if (oldNewHScrollDelta > 0 && fMouseData.ColOrder >= fFrozenColCount)
                {
                    resizeData.DeltaScrollPos += oldNewHScrollDelta;
                }
            }
            else
            {
                // The preview line is drawn once at its previous position and once at its new one,
                // keeping these paired calls balanced with those in BeginColResize and
                // DoStopHeaderActionColResize.
                DrawVResizeLine(resizeData.LastRight);
                // In left-to-right layout, bounds at X 100 with width 80 give Right 180; with an
                // adjusted delta of 15 the line moves to x 194.
                if (rightToLeft)
                    resizeData.LastRight = fMouseData.CellBounds.Left - adjustedDelta;
                else
                    resizeData.LastRight = fMouseData.CellBounds.Right + adjustedDelta - 1;
                DrawVResizeLine(resizeData.LastRight);

                // The pressed bounds are from the press, so this is the width the spanned columns
                // would get if the preview is applied.
                newWidth = fMouseData.CellBounds.Width + adjustedDelta;
            }

            // No ColWidthChanging is raised for a move that changed nothing.
            if (adjustedDelta != 0) //{ from ImmediateColResizing it can be 0 }
            {
                DoColWidthChanging(newWidth);
                if (fMouseData.IsEmpty) return;//{ User called UnselectAll in ColWidthChanging }
            }

            // OldX records the latest pointer x; DoStopHeaderActionColResize uses it to rebuild
            // the final offset.
            resizeData.OldX = x;
            fMouseData.Tag = resizeData;
        }

        /// <summary>
        /// Saves the current widths and sizable-column count, raises ColWidthStartChange, and works
        /// out where the preview line starts. It also finds the area the columns may occupy,
        /// excluding the group-level indent on the first visible column, and stores everything in
        /// Tag along with the width limits.
        /// </summary>
        private void BeginColResize()
        {
            int[] oldWidths;
            int visibleAllowedCount;
            GetDataForSetColsWidths(fMouseData.ColOrder, fMouseData.ColCount, out visibleAllowedCount, out oldWidths);

            DoColWidthStartChange(GetWidthFromWidths(fMouseData.ColOrder, fMouseData.ColCount));
            if (fMouseData.IsEmpty) return;//{ User called UnselectAll in ColWidthStartChange }

            int lastRight;
            bool rightToLeft = (RightToLeft == RightToLeft.Yes);
            if (rightToLeft)
                lastRight = fMouseData.CellBounds.Left;
            else
                lastRight = fMouseData.CellBounds.Right - 1;

            int viewportLeft, viewportWidthNG;
            // The first visible column also holds the group-level indent, which cannot be resized
            // away. In left-to-right layout the indent sits on the left, so bounds at X 0, width
            // 120 and an indent of 40 give a viewport left of 40 and a width of 80; in
            // right-to-left layout only the width shrinks.
            if (IsFirstVisibleCol(fMouseData.ColOrder))
            {  //the first visible Col in the list
                int groupLevelsExtraWidth = GetGroupLevelsExtraWidth();
                viewportLeft = fMouseData.CellBounds.X;
                viewportWidthNG = fMouseData.CellBounds.Width - groupLevelsExtraWidth; //not groupable
                if (!rightToLeft)
                    viewportLeft += groupLevelsExtraWidth;
            }
            else
            {
                viewportLeft = fMouseData.CellBounds.X;
                viewportWidthNG = fMouseData.CellBounds.Width; //not groupable
            }

            int minWidth, maxWidth;
            // The out arguments come in max, min order.
            GetColsMinMaxWidth(fMouseData.ColOrder, fMouseData.ColCount,
                viewportLeft, viewportLeft + viewportWidthNG, true, true, out maxWidth, out minWidth);

            // OldX starts at the press position, so the first move compares against it.
            fMouseData.Tag = new iGColResizeData(oldWidths, 0, fMouseData.MousePos.X, lastRight,
            visibleAllowedCount, minWidth, maxWidth, viewportLeft, viewportWidthNG);

            // Immediate mode redraws real widths instead of showing a preview line.
            if (!fImmediateColResizing)
                DrawVResizeLine(lastRight);
        }

        //sets visibleAllowedResizeCount and oldWidths, returns the total width of the visible cols
        private int GetDataForSetColsWidths(int colOrder, int colCount, out int visibleAllowResizeCount, out int[] oldWidths)
        {
            // The prohibited range 0,0 excludes no column, so the discarded decrease count equals
            // the resize count.
            int visibleAllowDecreaseCount;
            return GetDataForSetColsWidths(colOrder, colCount, 0, 0, out visibleAllowResizeCount, out visibleAllowDecreaseCount, out oldWidths);
        }

        //sets visibleAllowedResizeCount, visibleAllowedDecreaseCount and oldWidths
        // returns the total width of the visible cols
        private int GetDataForSetColsWidths(int colOrder, int colCount,
            int prohibitDecreaseColOrder, int prohibitDecreaseColCount,
            out int visibleAllowResizeCount, out int visibleAllowDecreaseCount, out int[] oldWidths)
        {
            // oldWidths is indexed relative to colOrder, and hidden columns keep 0 in their slot.
            // Only visible columns add to the total, and only sizable ones are counted. A sizable
            // column counts toward decreases unless its order lies inside the prohibited range.
            oldWidths = new int[colCount];
            int n = 0;
            visibleAllowResizeCount = 0;
            visibleAllowDecreaseCount = 0;

            int totalWidth = 0;
            while (n < colCount)
            {
                int colIdx = fColIdxFromOrd[colOrder];
                iGColData cData = fColDatas[colIdx];

                if (IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIdx))
                {
                    oldWidths[n] = cData.Width;
                    totalWidth += cData.Width;
                    if (cData.AllowSizing)
                    {
                        visibleAllowResizeCount++;
                        if (colOrder < prohibitDecreaseColOrder || colOrder >= prohibitDecreaseColOrder + prohibitDecreaseColCount)
                            visibleAllowDecreaseCount++;
                    }
                }
                n++;
                colOrder++;
            }

            return totalWidth;
        }

        //gives non-sizing columns the same preferences in sizing as the other normal columns
        private void GetSimpleNormalColMinMaxWidth(int colOrder, bool checkVisible, bool checkAllowSizing,
            ref int max, ref int min)
        {
            // Adds one column's contribution to running min and max totals. A non-sizable column
            // (when checked) adds its current width to both, so it acts as fixed. A negative
            // MinWidth adds nothing to min. A negative MaxWidth lifts max to exactly int.MaxValue,
            // after which no later column adds to max.
            int loss, gain; //amount of damage this column will have at most if resized
            int colIdx = fColIdxFromOrd[colOrder];
            iGColData cData = fColDatas[colIdx];
            // With checkVisible false, hidden columns still contribute their limits.
            if (checkVisible && !IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIdx))
                return;

            if (checkAllowSizing && !cData.AllowSizing)
                loss = cData.Width;
            else if (cData.MinWidth < 0)
                loss = 0;
            else
                loss = cData.MinWidth;
            min += loss;

            if (max < int.MaxValue)
            {
                if (checkAllowSizing && !cData.AllowSizing)
                    gain = cData.Width;
                else if (cData.MaxWidth < 0)
                    gain = int.MaxValue - max;
                else
                    gain = cData.MaxWidth;
                max += gain;
            }
        }

        //gives non-sizing columns the same preferences in sizing as the other normal columns
        private void GetSimpleNormalColsMinMaxWidth(int colOrder, int colCount, bool checkVisible, bool checkAllowSizing,
           ref int max, ref int min)
        {
            // j is the inclusive last order of the span.
            int j = colOrder + colCount - 1;
            for (; colOrder <= j; colOrder++)
                GetSimpleNormalColMinMaxWidth(colOrder, checkVisible, checkAllowSizing, ref max, ref min);
        }

        /// <summary>
        /// Computes the allowed total width range for a span of columns. Auxiliary columns get 0
        /// and 0. A row-text column widens the span to the whole row-text range and always checks
        /// visibility. With auto-resize on, the range is also narrowed so the visible columns to
        /// the right of the span can still fill the viewport within their own limits. If min ends
        /// above max, max is raised to min.
        /// </summary>
        private void GetColsMinMaxWidth(int colOrder, int colCount, int colLeft, int colRight,
           bool checkVisible, bool checkAllowSizing, out int max, out int min)
        {    //NOT ALLOW SIZING COLUMN CONSISTS OF PREFERENCES OF ALL NORMAL COLUMNS IN COLSET           
            max = 0;
            min = 0;

            iGColDisposition colDisposition = GetColDisposition(colOrder);
            if (colDisposition == iGColDisposition.Auxiliary)
                return;

            if (colDisposition == iGColDisposition.RowText)
            {//resized all columns of row text
                // colOrder and colCount are overwritten, so the auto-resize loop below starts
                // after the whole row-text range.
                colOrder = fRowTextStartColNear;
                colCount = GetRowTextEndColOrder() - fRowTextStartColNear + 1;
                GetSimpleNormalColsMinMaxWidth(colOrder, colCount, true, checkAllowSizing, ref max, ref min);
            }
            else
            {//resize will be done only for the given columns
                GetSimpleNormalColsMinMaxWidth(colOrder, colCount, checkVisible, checkAllowSizing, ref max, ref min);
            }

            if (fAutoResizeCols)
            {
                int totalMinAutoW = 0;
                int totalMaxAutoW = 0;
                // Non-sizable columns to the right are fixed at their current width; sizable ones
                // contribute their positive MinWidth and MaxWidth.
                for (int i = colOrder + colCount; i < fColCount; i++)
                {
                    int colIdx = fColIdxFromOrd[i];
                    iGColData cData = fColDatas[colIdx];
                    if (IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIdx))
                    {
                        if (cData.AllowSizing)
                        {
                            if (cData.MinWidth > 0)
                                totalMinAutoW += cData.MinWidth;
                            // Once any right-hand column has no maximum, the total stays at
                            // int.MaxValue, and minFromViewport then clamps to 0.
                            if (cData.MaxWidth > 0 && totalMaxAutoW < int.MaxValue)
                                totalMaxAutoW += cData.MaxWidth;
                            else
                                totalMaxAutoW = int.MaxValue;
                        }
                        else
                        {
                            totalMinAutoW += cData.Width;
                            if (totalMaxAutoW < int.MaxValue)
                                totalMaxAutoW += cData.Width;
                        }
                    }
                }

                int actualViewportRight;
                // Space to the right of the span's left edge, minus border and vertical scroll
                // bar. In left-to-right layout, a width of 600, border 1, scroll bar 17 and
                // colLeft 100 give 482.
                if (RightToLeft == RightToLeft.Yes)
                    actualViewportRight = colRight - GetEffectiveBorderWidth() - GetVScrollBarWidth();
                else
                    actualViewportRight = Width - GetEffectiveBorderWidth() - GetVScrollBarWidth() - colLeft;

                //auto resizing the last column could take all space even for that column
                int minFromViewport = actualViewportRight - totalMaxAutoW; //max allowed decrease
                // Continuing that example, right-hand columns with minimums totalling 150 and
                // maximums totalling 300 limit the span to between 182 and 332.
                int maxFromViewport = actualViewportRight - totalMinAutoW; //min allowed

                // Both bounds are floored at 0, so crowded right-hand columns never produce a
                // negative limit.
                if (maxFromViewport < 0) maxFromViewport = 0;
                if (minFromViewport < 0) minFromViewport = 0;

                // The viewport bounds can only tighten the limits from the columns' own settings.
                if (minFromViewport > min) min = minFromViewport;
                if (maxFromViewport < max) max = maxFromViewport;
            }

            if (min > max)
                max = min;
        }

        // Changes colCount from colOrder, actualOrder
        // Used when mouse resizing a col
        // return actually changed width, because some cols couldn't change their widths to the desired
        // width
        private int SetColsWidths(int colOrder, int[] oldWidths, int visibleAllowResizeCount, int delta)
        {
            // With no prohibited range, growing and shrinking use the same count of columns.
            return SetColsWidths(colOrder, oldWidths, 0, 0, visibleAllowResizeCount, visibleAllowResizeCount, delta);
        }

        // Changes colCount from colOrder, actualOrder
        // Used when mouse resizing a col
        // return actually changed width, because some cols couldn't change their widths to the desired
        // width
        private int SetColsWidths(int colOrder, int[] oldWidths,
           int prohibitDecreaseColOrder, int prohibitDecreaseColCount,
           int visibleAllowResizeCount, int visibleAllowDecreaseCount, int delta)
        {
            // Shrinking uses only the columns allowed to decrease.
            int visibleAllowedCount;
            if (delta < 0)
                visibleAllowedCount = visibleAllowDecreaseCount;
            else
                visibleAllowedCount = visibleAllowResizeCount;

            if (visibleAllowedCount == 0)
            { //{ All visible hdrs do not allow to change width, } 
                return 0;
            }

            // delta is split evenly with floor division, and r is a non-negative remainder. For
            // delta 7 over 3 columns, d is 2 and r is 1. For delta -7, d is -3 and r is 2, so the
            // first column gets -1 and the others -3, totalling -7.
            int d = (int)Math.Floor((double)delta / (double)visibleAllowedCount);
            int r;
            if (delta > 0)
                r = delta % visibleAllowedCount;
            else
                r = -d * visibleAllowedCount + delta; //delta is always negative then

            int actualTotalDAmount = 0;
            bool firstSet = true;
            // The first pass sets each width from its saved width plus d, with the remainder or
            // carry going into the first column. When a column hits its min or max, the excess
            // moves on in r to the next column. Later passes add only the leftover r to current
            // widths.
            while ((r != 0) | firstSet)
            {
                int i = visibleAllowedCount;
                // Stops after visibleAllowedCount sizable visible columns or at the last column.
                for (int colOrd = colOrder, j = 0; j < visibleAllowedCount && colOrd < fColCount; colOrd++)
                {
                    int colIdx = fColIdxFromOrd[colOrd];
                    iGColData cData = fColDatas[colIdx];

                    bool allowSizing = cData.AllowSizing;
                    if (delta < 0)
                    {
                        // When shrinking, columns inside the prohibited range keep their width.
                        allowSizing &= (colOrd < prohibitDecreaseColOrder ||
                                        colOrd >= prohibitDecreaseColOrder + prohibitDecreaseColCount);
                    }

                    if (allowSizing && IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIdx))
                    {
                        //{ If column visible }
                        int currentW = cData.Width;
                        int newW;
                        if (firstSet)
                            newW = oldWidths[colOrd - colOrder] + d + r;
                        else
                            newW = currentW + r;

                        int min = cData.MinWidth;
                        int max = cData.MaxWidth;
                        
                        // A negative MinWidth means no minimum beyond 0; a MaxWidth of 0 or less
                        // means no maximum.
                        if (min < 0) min = 0;
                        // Reaching the limit exactly also counts as clamped. For a saved width of
                        // 50 with min 50 and d+r of -1, the column stays at 50 and r becomes -1,
                        // which the next column takes.
                        if (newW <= min)
                        {
                            r = newW - min;
                            newW = min;
                        }
                        else if ((max > 0) && (newW >= max))
                        {
                            r = newW - max;
                            newW = max;
                        }
                        else
                        {
                            r = 0;
                            i--;//{ This is correct because SetColsWidths is being used ONLY with allow resizing columns. }
                        }
                        // The total is measured against the width before this pass, so the result
                        // is the change from the current layout, not from the saved widths.
                        actualTotalDAmount += newW - currentW;
                        fColDatas[colIdx].Width = newW;
                        j++;//{ only visible, these are the only ones that are useful for drawing }
                    }
                }

                firstSet = false;
                // i is still visibleAllowedCount only when every column was clamped, so no column
                // can absorb the leftover and the loop stops.
                if (i == visibleAllowedCount)
                    break;
            }

            // Keeps the cached total visible width in step with the changed column widths.
            if (actualTotalDAmount != 0)
                fVisibleColsWidthPlusGroupObjectLevelArea += actualTotalDAmount;

            return actualTotalDAmount;
        }

        // Gets the the sum of widths of visible cols
        // colOrder, colCount is an ordinal col index in the current cols set arrangements
        private int GetWidthFromWidths(int colOrder, int colCount)
        {
            // Hidden columns add nothing; the backward order does not affect the sum.
            int res = 0;
            for (int i = colOrder + colCount - 1; i >= colOrder; i--)
            {
                int colIdx = fColIdxFromOrd[i];
                iGColData cData = fColDatas[colIdx];
                if (IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIdx))
                    res += cData.Width;
            }
            return res;
        }

        /// <summary>
        /// Ends a divider drag. It resets the mouse state and, in preview mode, erases the line
        /// and, if apply is set, applies the final offset once. It then recomputes the header
        /// bounds, raises ColWidthEndChange with the resulting width, and clears the resize state.
        /// </summary>
        private void DoStopHeaderActionColResize(bool apply)
        {
            fMouseData.State = iGControlState.Normal;
            fMouseData.MouseButton = MouseButtons.None;

            if (!fImmediateColResizing)
            {
                iGColResizeData resizeData = (iGColResizeData)fMouseData.Tag;
                DrawVResizeLine(resizeData.LastRight);

                if (apply)
                {
                    // OldX holds the last pointer x, so this repeats the offset the last move used
                    // for the preview, measured from the press reference.
                    int delta = resizeData.OldX - fMouseData.MousePos.X;
                    if (RightToLeft == RightToLeft.Yes)
                        delta = -delta;
                    delta = AdjustDelta(delta, resizeData);

                    // Applied against the widths saved at the start, as in immediate mode.
                    delta = SetColsWidths(fMouseData.ColOrder, resizeData.OldWidths,
                        resizeData.VisibleAllowedCount, delta);
                    if (delta != 0)
                    {
                        if (fAutoResizeCols)
                        {
                            DoAutoResizeCols(0, fMouseData.ColOrder + fMouseData.ColCount, false, false, false);
                        }

                        AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnResizeCol, false);
                        AutoHeightFooterOnEvent(iGAutoHeightEvents.OnResizeCol, false);

                        InvalidateGridAndAdjustScrollBarsIfRedraw();
                    }
                }
            }

            // Prepare col hdr cell for notifying after redraw
            fMouseData.CellBounds = GetColHdrBounds(fMouseData.RowIndex, fMouseData.ColOrder);
            fColHdrDrawnHot.Bounds = fMouseData.CellBounds;

            // In immediate mode the widths were already set during the drag, so this reports them
            // whether or not apply is set.
            int newWidth = GetWidthFromWidths(fMouseData.ColOrder, fMouseData.ColCount);
            DoColWidthEndChange(newWidth);

            fIsColResizing = false;
            NullOldColWidths();
        }

        /// <summary>
        /// Clamps delta so ColsWidth plus delta stays within MinWidth and a non-negative MaxWidth.
        /// With ColsWidth 100, min 40 and max 150, a delta of -80 becomes -60 and +70 becomes +50.
        /// </summary>
        private int AdjustDelta(int delta, iGColResizeData resizeData)
        {
            if (resizeData.ColsWidth + delta < resizeData.MinWidth)
                return resizeData.MinWidth - resizeData.ColsWidth;
            else if (resizeData.MaxWidth >= 0 &&
                     resizeData.ColsWidth + delta > resizeData.MaxWidth)
                return resizeData.MaxWidth - resizeData.ColsWidth;
            return delta;
        }

        /// <summary>
        /// True when the span has a visible sizable column and, with auto-resize on,
        /// GetColsMinMaxWidth leaves a range where min is below max.
        /// </summary>
        private bool CanResizeAtLeastOneCol(int colOrder, int colCount)
        {
            bool canResize = false;
            int desiredVisibleWidth = 0;

            for (int i = colOrder + colCount - 1; i >= colOrder; i--)
            {
                int colIdx = fColIdxFromOrd[i];
                iGColData cData = fColDatas[colIdx];
                if (IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIdx))
                {
                    if (cData.AllowSizing)
                        canResize = true;
                    desiredVisibleWidth += cData.Width;
                }
            }

            // Without auto-resize, one visible sizable column is enough.
            if (fAutoResizeCols & canResize)
            {
                canResize = false;

                int maxW;
                int minW;
                bool isFirstVisibleCol;

                int leftmostColOrder = colOrder;
                // In right-to-left layout the last order in the span is the leftmost on screen.
                if (RightToLeft == RightToLeft.Yes)
                    leftmostColOrder += colCount - 1;

                int viewportLeft = ColToX(leftmostColOrder, false, out isFirstVisibleCol);
                // The span's right edge is its left edge plus the current visible width.
                GetColsMinMaxWidth(colOrder, colCount, viewportLeft, viewportLeft + desiredVisibleWidth, true, true,
                    out maxW, out minW);

                if (minW < maxW)
                    canResize = true;
            }
            return canResize;
        }

        #endregion

        #region Col Hdr MouseMove mouse pressed move

        /// <summary>
        /// While a header is being dragged, draws it at the pointer and manages horizontal auto
        /// scroll. Outside the cells area, and unless the dragged header is over the group box, the
        /// scroll step is set from the pointer and the timer is started if it is not already
        /// running.
        /// </summary>
        private void ProcessHeaderMouseMoveColMove(int x, int y)
        {
            if (StartColMove(x, y))
            {
                int colHdrDrawX, colHdrDrawY;
                DrawColMoveHdr(x, y, out colHdrDrawX, out colHdrDrawY);

                iGColMoveData moveData = fMouseData.Tag as iGColMoveData;

                Rectangle viewport = GetCellsAreaBoundsNoRowHdr();
                Rectangle groupBox = GetGroupBoxBounds(RightToLeft == RightToLeft.Yes);

                // The dragged header counts as over the group box when its drawn bottom is above
                // the group box's bottom.
                bool aboveGroupBoxArea = fGroupBoxVisible && colHdrDrawY + moveData.ColHdrBitmap.Height < groupBox.Bottom;

                if (!viewport.Contains(fMouseData.MousePos) && !aboveGroupBoxArea)
                {
                    int notUsed;
                    // Only the horizontal part of the direction is used; the vertical step is
                    // discarded.
                    if ((GetAutoScrollMoveDirection(x, y, viewport, GetAutoScrollDirections(),
                        out moveData.AutoScrollDX, out notUsed) &
                        (iGAutoScrollMoveDirection.Left | iGAutoScrollMoveDirection.Right)) != 0)
                    {

                        // If the mouse is in the auto scroll area and the auto scroll timer
                        // isn't running yet, then start it
                        if (fAutoScrollTimer == null)
                        {
                            StartColMoveAutoScroll();
                        }
                    }
                }
                else
                {
                    // A zero step leaves any running timer in place but makes its ticks scroll
                    // nothing.
                    moveData.AutoScrollDX = 0;
                }
            }
        }

        private void StartColMoveAutoScroll()
        {
            StartAutoScrollTimer(new EventHandler(AutoScrollTimerColMove_Tick));
        }

        // Do the AutoScrolling when moving cols
        private void AutoScrollTimerColMove_Tick(object sender, System.EventArgs e)
        {
            // The timer stops itself once column moving has ended.
            if (!IsColMoving())
            {
                StopAutoScrollTimer();
                return;
            }

            iGColMoveData moveData = fMouseData.Tag as iGColMoveData;
            // Scrolls horizontally by the step stored on the last pointer move.
            AutoScrollScrollBars(moveData.AutoScrollDX, 0);
        }

        // It is called after MouseColMove has scrolled the view. It should fix the hdr bitmap
        // down arrows positions after scrolling.
        private void MouseColMoveOnScroll()
        {
            // Rebuilds the header and dragged-header bitmaps after a scroll and stores them in the
            // move state.
            Bitmap headerBitmap, colHdrBitmap;
            int colHdrBitmapYDelta;
            GetColMoveDataHeaderBitmaps(out headerBitmap, out colHdrBitmap, out colHdrBitmapYDelta);

            iGColMoveData moveData = (iGColMoveData)fMouseData.Tag;
            moveData.ColHdrBitmap = colHdrBitmap;
            moveData.HeaderBitmap = headerBitmap;
            moveData.ColHdrBitmapYDelta = colHdrBitmapYDelta;
        }

        #endregion

        #endregion
    }
}
