/*
 * Handles mouse input for the grid: the autoscroll marker and cursor, hover, press and click on
 * row headers, dragging row dividers to resize rows, and presses in the row level area. All of
 * these share fMouseData, which records the current mouse area, row, bounds, state, button and a
 * Tag whose runtime type selects the mode: iGAutoScrollData means autoscroll and iGResizeRowData
 * means row resizing. Each area follows the same order of calls: a plain move sets up fMouseData
 * for the area, mouse down marks it Pressed, pressed moves update it, and mouse up resets it and
 * replays a move. The Do* helpers raise public events through virtual On* methods, and callers
 * check fMouseData.IsEmpty after each one because a handler can end the mouse operation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib {
	public partial class iGrid : Control, System.ComponentModel.ISupportInitialize {
		// autoscroll
		private void DrawAutoScrollBitmap(Graphics g) {
			// Centres the marker on fMouseData.MousePos, the anchor point that
			// AdjustAutoScrollData also measures from, and draws it with the shared image
			// attributes.
			Bitmap centerBitmap = GetAutoScrollCenterBitmap(((iGAutoScrollData)fMouseData.Tag).Direction);
			g.DrawImage(centerBitmap, new Rectangle(fMouseData.MousePos.X - centerBitmap.Width / 2, fMouseData.MousePos.Y - centerBitmap.Height / 2, centerBitmap.Width, centerBitmap.Height), 0, 0, centerBitmap.Width, centerBitmap.Height, GraphicsUnit.Pixel, fAutoScrollBitmapImageAttributes);
		}

		/// <summary>
		/// Computes the marker rectangle the same way as DrawAutoScrollBitmap so that the
		/// invalidated area is exactly where the marker was drawn. This has to happen before
		/// fMouseData is reset, because the reset discards the Tag and the anchor position.
		/// </summary>
		private void StopAutoScroll() {
			Size centerSize = GetAutoScrollCenterBitmap(((iGAutoScrollData)fMouseData.Tag).Direction).Size;
			Invalidate(new Rectangle(fMouseData.MousePos.X - centerSize.Width / 2, fMouseData.MousePos.Y - centerSize.Height / 2, centerSize.Width, centerSize.Height));
			fMouseData = iGMouseEventsData.Empty;
			SetCursor(null);
			fIsAutoScrollCapture = false;
		}

		/// <summary>
		/// The dead zone is the centre bitmap's rectangle around the anchor. For example, an anchor
		/// at (100,50) with a 32x32 bitmap gives the rectangle (84,34,32,32).
		/// </summary>
		private iGAutoScrollMoveDirection AdjustAutoScrollData(int x, int y) {
			iGAutoScrollData data = (iGAutoScrollData)fMouseData.Tag;
			Size centerSize = GetAutoScrollCenterBitmap(data.Direction).Size;
			Point pos = fMouseData.MousePos;
			pos.Offset(-centerSize.Width / 2, -centerSize.Height / 2);
			iGAutoScrollMoveDirection res = GetAutoScrollMoveDirection(x, y, new Rectangle(pos, centerSize), data.Direction, out data.DX, out data.DY);
			// Stores the data, with its new DX and DY, back in Tag so that later reads see the
			// current scroll offsets.
			fMouseData.Tag = data;
			return res;
		}

		/// <summary>
		/// Inside the dead zone, shows a no-move cursor that matches the allowed directions.
		/// Outside it, shows the pan cursor for the combined direction.
		/// </summary>
		private void SetAutoScrollCursor(int x, int y) {
			iGAutoScrollMoveDirection direction = AdjustAutoScrollData(x, y);
			iGAutoScrollData data = (iGAutoScrollData)fMouseData.Tag;
			if (direction == iGAutoScrollMoveDirection.None) {
				if ((data.Direction & iGAutoScrollDirections.Horizontal) != 0) {
					// Any direction set without the Horizontal flag falls through to the vertical
					// cursor, which matches how GetAutoScrollCenterBitmap picks its bitmap.
					if ((data.Direction & iGAutoScrollDirections.Vertical) != 0)
						SetCursor(Cursors.NoMove2D); // hv
					else
						SetCursor(Cursors.NoMoveHoriz); // h
				} else
					SetCursor(Cursors.NoMoveVert); // v
			} else {
				// Left and Right never occur together, because GetAutoScrollMoveDirection sets at
				// most one of them. The same holds for Up and Down.
				if ((direction & iGAutoScrollMoveDirection.Left) != 0) {
					if ((direction & iGAutoScrollMoveDirection.Up) != 0)
						SetCursor(Cursors.PanNW);
					else if ((direction & iGAutoScrollMoveDirection.Down) != 0)
						SetCursor(Cursors.PanSW);
					else
						SetCursor(Cursors.PanWest);
				} else if ((direction & iGAutoScrollMoveDirection.Right) != 0) {
					if ((direction & iGAutoScrollMoveDirection.Up) != 0)
						SetCursor(Cursors.PanNE);
					else if ((direction & iGAutoScrollMoveDirection.Down) != 0)
						SetCursor(Cursors.PanSE);
					else
						SetCursor(Cursors.PanEast);
				} else if ((direction & iGAutoScrollMoveDirection.Up) != 0)
					SetCursor(Cursors.PanNorth);
				else
					SetCursor(Cursors.PanSouth);
			}
		}

		/// <summary>
		/// Only the axes allowed by directions are tested. Each offset is measured from the nearest
		/// edge of the dead zone, not from its centre. With the centre (84,34,32,32), x=70 gives
		/// Left with dx=-14 and x=120 gives Right with dx=4. A point exactly on an edge counts as
		/// inside.
		/// </summary>
		private iGAutoScrollMoveDirection GetAutoScrollMoveDirection(int x, int y, Rectangle center, iGAutoScrollDirections directions, out int dx, out int dy) {
			iGAutoScrollMoveDirection res = iGAutoScrollMoveDirection.None;
			dx = 0;
			dy = 0;
			if ((directions & iGAutoScrollDirections.Horizontal) != 0) {
				if (x < center.X) {
					res |= iGAutoScrollMoveDirection.Left;
					dx = x - center.X;
				} else if (x > center.Right) {
					res |= iGAutoScrollMoveDirection.Right;
					dx = x - center.Right;
				}
			}
			if ((directions & iGAutoScrollDirections.Vertical) != 0) {
				if (y < center.Y) {
					res |= iGAutoScrollMoveDirection.Up;
					dy = y - center.Y;
				} else if (y > center.Bottom) {
					res |= iGAutoScrollMoveDirection.Down;
					dy = y - center.Bottom;
				}
			}
			// In right-to-left layout only the horizontal offset is mirrored. The returned Left or
			// Right flag still describes the screen position, so the cursor arrow follows the
			// pointer.
			if (RightToLeft == RightToLeft.Yes)
				dx = -dx;
			return res;
		}

		/// <summary>
		/// Loads each bitmap on first use and caches it in a static field, so all grids share the
		/// three images. White pixels are made transparent so the marker blends with the cells
		/// under it.
		/// </summary>
		private static Bitmap GetAutoScrollCenterBitmap(iGAutoScrollDirections directions) {
			if ((directions & iGAutoScrollDirections.Horizontal) != 0) {
				if ((directions & iGAutoScrollDirections.Vertical) != 0) {
					if (fAutoScrollCenterBitmap == null) {
						fAutoScrollCenterBitmap = new Bitmap(GetResourceStream("Runtime.AutoScrollCenter.bmp"));
						fAutoScrollCenterBitmap.MakeTransparent(Color.White);
					}
					return fAutoScrollCenterBitmap;
				} else {
					// Horizontal
					if (fAutoScrollCenterBitmapHorz == null) {
						fAutoScrollCenterBitmapHorz = new Bitmap(GetResourceStream("Runtime.AutoScrollCenterHorz.bmp"));
						fAutoScrollCenterBitmapHorz.MakeTransparent(Color.White);
					}
					return fAutoScrollCenterBitmapHorz;
				}
			} else {
				// Vertical
				if (fAutoScrollCenterBitmapVert == null) {
					fAutoScrollCenterBitmapVert = new Bitmap(GetResourceStream("Runtime.AutoScrollCenterVert.bmp"));
					fAutoScrollCenterBitmapVert.MakeTransparent(Color.White);
				}
				return fAutoScrollCenterBitmapVert;
			}
		}

		/// <summary>
		/// Autoscroll mode is recognised only by the runtime type of Tag.
		/// </summary>
		private bool IsAutoScroll() {
			return fMouseData.Tag is iGAutoScrollData;
		}

		/// <summary>
		/// The Enabled check ignores a tick that was already queued when the timer stopped.
		/// Stopping and disposing the timer means capture is requested only once. The flag records
		/// whether capture was actually obtained.
		/// </summary>
		private void fTimerAutoScrollSetCapture_Tick(object sender, EventArgs e) {
			if (fAutoScrollSetCaptureTimer.Enabled) {
				fAutoScrollSetCaptureTimer.Stop();
				fAutoScrollSetCaptureTimer.Dispose();
				Capture = true;
				fIsAutoScrollCapture = Capture;
			}
		}

		/// <summary>
		/// Acts only while autoscroll holds the capture. If stopping the current action succeeds, a
		/// move is replayed so that hover state matches where the pointer really is.
		/// </summary>
		private void AutoScrollOnCaptureChanged() {
			if (fIsAutoScrollCapture) {
				if (StopAnyMouseAction(false)) {
					// mimic the mouse move to Cursor's pos
					ProcessMouseMove();
				}
			}
		}

		public bool IsPointOverRowHeader(int x, int y) {
			return GetRowHeaderAreaBounds().Contains(x, y);
		}

		/// <summary>
		/// In right-to-left layout, x is mirrored so that the test can use left-to-right geometry.
		/// For example, with Width 500, x=10 becomes 489.
		/// </summary>
		public bool IsPointOverRowLevelArea(int x, int y, out int rowIndex) {
			rowIndex = -1;
			if (RightToLeft == RightToLeft.Yes)
				x = Width - x - 1;
			int borderWidth = GetEffectiveBorderWidth();
			int rowHeaderWidth = fRowHeader.EffectiveWidth();
			// The level area starts just after the border and the row header, so points on or
			// before that edge are rejected.
			if (x <= borderWidth + rowHeaderWidth)
				return false;
			if (!GetRowFromY(y, out int rowIndex1, out _, out _))
				return false;
			iGRowData row = GetRowDataInternal(rowIndex1);
			// The level area spans Level * fLevelIndent pixels. With a border of 1, a header of
			// 20, level 2 and an indent of 16, x must lie between 22 and 52. Rows at level 0 have
			// no level area.
			if (x < row.Level * fLevelIndent + borderWidth + rowHeaderWidth) {
				rowIndex = rowIndex1;
				return true;
			}
			return false;
		}

		// mouse move
		private void ProcessRowHdrMouseMove(int x, int y, MouseButtons button) {
			// Raises the leave event for a different area the mouse was in before, and stops here
			// when that call reports false.
			if (!RaiseMouseLeaveEventForPreviousMouseArea(iGMouseArea.RowHdr))
				return;
			// The column index is -1 because the whole row header counts as one cell. The state
			// stays Normal while a drop-down is open, so the header is not highlighted as hot.
			if (GetRowFromY(y, out int rowIndex, out int top, out int height)) {
				iGMouseEventsData newMouseData = new iGMouseEventsData(x, y, button, iGMouseArea.RowHdr, rowIndex, 1, -1, 0, IsAnyDropDownActive() ? iGControlState.Normal : iGControlState.Hot, new Rectangle(GetRowHeaderAreaLeft(), top, fRowHeader.EffectiveWidth(), height), false, -1, iGElemControl.None, Rectangle.Empty, null);
				// Enter and leave events fire only when the mouse enters this area or moves to
				// another row. Leave is raised before fMouseData is replaced so that its arguments
				// carry the old row.
				if (fMouseData.IsEmpty || fMouseData.Area != iGMouseArea.RowHdr || fMouseData.RowIndex != rowIndex) {
					if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.RowHdr) {
						DoRowHdrMouseLeave();
						if (fMouseData.IsEmpty)
							return; // user can break the operation in MouseLeave
					}
					fMouseData = newMouseData;
					DoRowHdrMouseEnter();
					if (fMouseData.IsEmpty)
						return; // user can break the operation in MouseEnter
				} else
					fMouseData = newMouseData;
				DoRowHdrMouseMove(button);
			} else if (!fMouseData.IsEmpty) {
				if (fMouseData.Area == iGMouseArea.RowHdr)
					DoRowHdrMouseLeave();
				fMouseData = iGMouseEventsData.Empty;
			}
		}

		// mouse down
		private void ProcessRowHdrMouseDown(int x, int y, MouseButtons button) {
			// Keeps the row and bounds set by the preceding move. The press position becomes the
			// drag origin that pressed moves and resizing measure from.
			fMouseData.MousePos = new Point(x, y);
			fMouseData.MouseDownMousePos = fMouseData.MousePos;
			fMouseData.State = iGControlState.Pressed;
			fMouseData.MouseButton = button;
			InvalidateMouseDataCellOnPressChangedIfRequired();
			Keys modifierKeys = ModifierKeys;
			bool doDefault = DoRowHdrMouseDown(button, modifierKeys);
			if (fMouseData.IsEmpty)
				return;
			// Selection and current-cell changes happen only for the left button, and only when no
			// handler cleared DoDefault.
			if (doDefault && button == MouseButtons.Left)
				ChangeSelectionAndCurCellOnMouseDownInRowHeader(modifierKeys);
		}

		// mouse move pressed
		private void ProcessRowHdrMouseMovePressed(int x, int y, MouseButtons button) {
			fMouseData.MousePos = new Point(x, y);
			if (fRowMode) {
				// Dragging from a row header starts a drag selection only in row mode, with a
				// multi-select mode, the Selection drag mode, and a row that can be selected.
				bool multiSel = fSelectionMode == iGSelectionMode.MultiExtended || fSelectionMode == iGSelectionMode.MultiSimple;
				bool canSelectRow = CanSelectRow(fMouseData.RowIndex, false);
				if (fMouseData.MouseButton == MouseButtons.Left && fPressedMouseMoveMode == iGPressedMouseMoveMode.Selection && multiSel && canSelectRow) {
					// A drag selection starts only once the pointer has left the pressed row or is
					// over no cell. The starting rectangle spans the control's full width at the
					// pressed row.
					if (!GetCellAtPointForMousePressedSelection(x, y, fMouseData.RowIndex, 0, out int rowIndex, out int colIndex, out Rectangle cellBounds) || rowIndex != fMouseData.RowIndex) {
						Rectangle cellRect = new Rectangle(0, fMouseData.CellBounds.Y, Width, fMouseData.CellBounds.Height);
						// When the drag selection takes over, no row-header move event is raised
						// for this move.
						if (StartMousePressedSelection(x, y, fMouseData.RowIndex, 0, cellRect, rowIndex, colIndex, cellBounds, button))
							return;
					}
				}
			}
			if (fMouseData.IsEmpty)
				return;
			DoRowHdrMouseMove(button);
		}

		// mouse up
		private void ProcessRowHdrMouseUp(int x, int y, MouseButtons button) {
			// A left release that ends a mouse action, such as a resize or a drag selection, skips
			// the header's up and click handling and only refreshes hover.
			if (button == MouseButtons.Left && StopAnyMouseAction(true)) {
				ProcessMouseMove(x, y, MouseButtons);
				return;
			}
			Keys modifierKeys = ModifierKeys;
			bool doDefault = DoRowHdrMouseUp(button, modifierKeys);
			if (fMouseData.IsEmpty)
				return;
			if (doDefault)
				ChangeSelectionOnRowHdrMouseUp();
			if (fMouseData.IsEmpty)
				return;
			// A click needs a left press and a left release with the pointer still inside the
			// pressed row's header, so dragging off the header cancels the click.
			if (fMouseData.State == iGControlState.Pressed && button == MouseButtons.Left && fMouseData.MouseButton == MouseButtons.Left) {
				if (GetRowHdrBounds(fMouseData.RowIndex).Contains(x, y)) {
					DoRowHdrClick(modifierKeys);
					if (fMouseData.IsEmpty)
						return;
				}
			}
			// Returns to the hot look, then replays a move so the state matches the area now under
			// the pointer.
			fMouseData.State = iGControlState.Hot;
			fMouseData.MouseButton = MouseButtons.None;
			InvalidateMouseDataCellOnPressChangedIfRequired();
			ProcessMouseMove();
		}

		// double click
		private void ProcessRowHdrDoubleClick() {
			DoRowHdrDoubleClick();
		}

		// row hdr events
		private void DoRowHdrMouseLeave() {
			// The arguments are taken from fMouseData, so this must run before fMouseData moves to
			// another row.
			iGRowHdrMouseEnterLeaveEventArgs e = new iGRowHdrMouseEnterLeaveEventArgs(fMouseData.RowIndex, fMouseData.CellBounds);
			OnRowHdrMouseLeave(e);
			InvalidateMouseDataCellOnHotChangedIfRequired();
		}

		private void DoRowHdrMouseEnter() {
			iGRowHdrMouseEnterLeaveEventArgs e = new iGRowHdrMouseEnterLeaveEventArgs(fMouseData.RowIndex, fMouseData.CellBounds);
			OnRowHdrMouseEnter(e);
			InvalidateMouseDataCellOnHotChangedIfRequired();
		}

		private void DoRowHdrMouseMove(MouseButtons button) {
			iGRowHdrMouseMoveEventArgs e = new iGRowHdrMouseMoveEventArgs(fMouseData.RowIndex, button, fMouseData.CellBounds, fMouseData.MousePos);
			OnRowHdrMouseMove(e);
		}

		/// <summary>
		/// Returns the handler's DoDefault so the caller can skip the built-in selection change.
		/// </summary>
		private bool DoRowHdrMouseDown(MouseButtons buttons, Keys modifierKeys) {
			iGRowHdrMouseDownEventArgs e = new iGRowHdrMouseDownEventArgs(fMouseData.RowIndex, buttons, fMouseData.CellBounds, fMouseData.MousePos, modifierKeys);
			OnRowHdrMouseDown(e);
			return e.DoDefault;
		}

		private bool DoRowHdrMouseUp(MouseButtons button, Keys modifierKeys) {
			iGRowHdrMouseUpEventArgs e = new iGRowHdrMouseUpEventArgs(fMouseData.RowIndex, button, fMouseData.CellBounds, fMouseData.MousePos, modifierKeys);
			OnRowHdrMouseUp(e);
			return e.DoDefault;
		}

		private void DoRowHdrClick(Keys modifierKeys) {
			iGRowHdrClickEventArgs e = new iGRowHdrClickEventArgs(fMouseData.RowIndex, fMouseData.CellBounds, modifierKeys);
			OnRowHdrClick(e);
		}

		private void DoRowHdrDoubleClick() {
			iGRowHdrDoubleClickEventArgs e = new iGRowHdrDoubleClickEventArgs(fMouseData.RowIndex, fMouseData.CellBounds);
			OnRowHdrDoubleClick(e);
		}

		/// <summary>
		/// Each On* method raises its event only when it has subscribers. An override should call
		/// the base method so the event still fires.
		/// </summary>
		protected virtual void OnRowHdrDoubleClick(iGRowHdrDoubleClickEventArgs e) {
			if (RowHdrDoubleClick != null)
				RowHdrDoubleClick(this, e);
		}

		protected virtual void OnRowHdrMouseDown(iGRowHdrMouseDownEventArgs e) {
			if (RowHdrMouseDown != null)
				RowHdrMouseDown(this, e);
		}

		protected virtual void OnRowHdrMouseUp(iGRowHdrMouseUpEventArgs e) {
			if (RowHdrMouseUp != null)
				RowHdrMouseUp(this, e);
		}

		protected virtual void OnRowHdrMouseEnter(iGRowHdrMouseEnterLeaveEventArgs e) {
			if (RowHdrMouseEnter != null)
				RowHdrMouseEnter(this, e);
		}

		protected virtual void OnRowHdrMouseLeave(iGRowHdrMouseEnterLeaveEventArgs e) {
			if (RowHdrMouseLeave != null)
				RowHdrMouseLeave(this, e);
		}

		protected virtual void OnRowHdrMouseMove(iGRowHdrMouseMoveEventArgs e) {
			if (RowHdrMouseMove != null)
				RowHdrMouseMove(this, e);
		}

		protected virtual void OnRowHdrClick(iGRowHdrClickEventArgs e) {
			if (RowHdrClick != null)
				RowHdrClick(this, e);
		}

		// row resize
		private void ProcessRowResizeAreaMouseMove(int x, int y, MouseButtons button, RowToResizeInfo rowToResizeInfo) {
			// The Tag holds the resize limits supplied by RequestRowResize and whether the pointer
			// is over the row header. A change in the second value invalidates the cell so its hot
			// look can update.
			if (!RaiseMouseLeaveEventForPreviousMouseArea(iGMouseArea.RowResize))
				return;
			bool isOverRowHeader = GetRowHeaderAreaBounds().Contains(x, y);
			if (fMouseData.IsEmpty || fMouseData.Area != iGMouseArea.RowResize || fMouseData.RowIndex != rowToResizeInfo.Index) {
				if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.RowResize)
					DoRowResizeAreaMouseLeave();
				// The rectangle covers the row header beside the row being resized. The zero base
				// values in the data are filled in at mouse down.
				fMouseData = new iGMouseEventsData(x, y, button, iGMouseArea.RowResize, rowToResizeInfo.Index, 1, -1, 0, IsAnyDropDownActive() ? iGControlState.Normal : iGControlState.Hot, new Rectangle(GetRowHeaderAreaLeft(), rowToResizeInfo.Y, fRowHeader.EffectiveWidth(), rowToResizeInfo.Height), false, -1, iGElemControl.None, Rectangle.Empty, new iGResizeRowData(0, 0, 0, rowToResizeInfo.MinHeight, rowToResizeInfo.MaxHeight, isOverRowHeader));
				DoRowResizeMouseEnter();
			} else {
				iGResizeRowData data = (iGResizeRowData)fMouseData.Tag;
				if (data.IsOverRowHdr != isOverRowHeader) {
					data.IsOverRowHdr = isOverRowHeader;
					fMouseData.Tag = data;
					InvalidateMouseDataCellOnHotChangedIfRequired();
				}
				fMouseData.MousePos = new Point(x, y);
			}
			// set cursor
			if (!IsAnyDropDownActive())
				SetCursor(fCursorRowResize);
		}

		/// <summary>
		/// Decides whether the point lies on a resizable row divider. It first checks the area
		/// allowed by fRowResizeMode, then finds which row edge is within reach, and finally lets
		/// RequestRowResize handlers allow or refuse the resize and set its limits.
		/// </summary>
		private bool GetRowToResize(int x, int y, out RowToResizeInfo rowToResizeInfo) {
			rowToResizeInfo = new RowToResizeInfo();
			if (fRowResizeMode == iGRowResizeMode.None)
				return false;
			if (fRowResizeMode == iGRowResizeMode.RowHdr) {
				if (!GetRowHeaderAreaBounds().Contains(x, y))
					return false;
			} else if (fRowResizeMode == iGRowResizeMode.RowHdrAndFrozenCols) {
				if (!GetRowHeaderAreaBounds().Contains(x, y) && !GetFrozenColsAreaBounds().Contains(x, y))
					return false;
			} else if (fRowResizeMode == iGRowResizeMode.RowHdrAndAllCols) {
				if (!GetRowHeaderAreaBounds().Contains(x, y)) {
					// The cells strip is computed in left-to-right coordinates and then mirrored.
					// With Width 500, left 30 and width 200, the strip starts at 270.
					int left = GetCellsAreaLeft_NoRightToLeft();
					int width = fVisibleColsWidthPlusGroupObjectLevelArea;
					if (RightToLeft == RightToLeft.Yes)
						left = Width - left - width;
					if (x < left || x >= left + width)
						return false;
				}
			}
			if (!GetCellsAndRowHeaderAreaBounds(true).Contains(x, y))
				return false;
			int rowIndex;
			int rowY;
			int rowHeight;
			// Below the last row, the bottom edge of the last visible row can still be grabbed
			// within the extent distance.
			if (!GetRowFromY(y, out rowIndex, out rowY, out rowHeight)) {
				if (fLastVisibleRowIndex < 0)
					return false;
				int lastVisibleRowTop = RowToY(fLastVisibleRowIndex);
				int lastVisibleRowH = GetRowDataInternal(fLastVisibleRowIndex).Height;
				if (y >= lastVisibleRowTop + lastVisibleRowH + fRowResizeAreaExtentToDivider)
					return false;
				rowIndex = fLastVisibleRowIndex;
				rowY = lastVisibleRowTop;
				rowHeight = lastVisibleRowH;
			} else {
				// only the part of the row below the frozen rows is visible
				int rowVisibleHeight = rowHeight;
				int rowVisibleY = rowY;
				// A scrolled row that is partly hidden under frozen rows counts only its visible
				// part. With a boundary at 61 and a row top at 50, the visible top becomes 61 and
				// the height shrinks by 11.
				if (fFrozenRowCount > 0 && rowIndex >= fFrozenRowCount) {
					int minVisibleRowsY = GetEffectiveBorderWidth() + GetHeaderAreaHeight() + fFrozenRowsHeight;
					if (rowVisibleY < minVisibleRowsY) {
						int top = minVisibleRowsY - rowVisibleY;
						rowVisibleY += top;
						rowVisibleHeight -= top;
					}
				}
				int resizeAreaExtentToDivider = fRowResizeAreaExtentToDivider;
				// Small rows get a narrower resize band so the protected space in the middle stays
				// clickable. With a protected space of 8, an extent of 4 and a visible height of
				// 12, the band becomes 2. A height below 8 gives 0, which means no band.
				if (rowVisibleHeight < fRowResizeAreaProtectedSpace + 2 * fRowResizeAreaExtentToDivider) {
					resizeAreaExtentToDivider = (rowVisibleHeight - fRowResizeAreaProtectedSpace) / 2;
					if (resizeAreaExtentToDivider < 0)
						resizeAreaExtentToDivider = 0;
				}
				// A point near a row's top edge resizes the previous visible row, whose top is
				// found by subtracting that row's height. The first visible row's top edge is not
				// a divider.
				if (!IsRowFirstVisibleInternal(rowIndex) && y >= rowVisibleY - resizeAreaExtentToDivider && y < rowVisibleY + resizeAreaExtentToDivider) {
					rowIndex = GetPrevVisibleRow(rowIndex);
					rowHeight = GetRowDataInternal(rowIndex).Height;
					rowY = rowY - rowHeight;
				} else if (y < rowVisibleY + rowVisibleHeight - resizeAreaExtentToDivider || y >= rowVisibleY + rowVisibleHeight + resizeAreaExtentToDivider)
					return false;
			}
			rowToResizeInfo.Index = rowIndex;
			rowToResizeInfo.Y = rowY;
			rowToResizeInfo.Height = rowHeight;
			return DoRequestRowResize(rowIndex, out rowToResizeInfo.MinHeight, out rowToResizeInfo.MaxHeight);
		}

		/// <summary>
		/// Scans upward from the row before rowIndex and returns the first visible row, or -1 if
		/// there is none.
		/// </summary>
		private int GetPrevVisibleRow(int rowIndex) {
			CheckRowIndex(rowIndex);
			for (rowIndex = rowIndex - 1; rowIndex >= 0; rowIndex--) {
				iGRowData row = GetRowDataInternal(rowIndex);
				if (IsRowVisibleInternal(row.Visible, row.VisibleParentExpanded, row.VisibleFiltered))
					return rowIndex;
			}
			return -1;
		}

		// mouse down
		private void ProcessRowResizeAreaMouseDown(int x, int y, MouseButtons button) {
			// Records the starting height and scroll position that pressed moves measure from.
			if (button != MouseButtons.Left)
				return;
			fMouseData.State = iGControlState.Pressed;
			fMouseData.MouseButton = button;
			fMouseData.MousePos = new Point(x, y);
			fMouseData.MouseDownMousePos = fMouseData.MousePos;
			iGResizeRowData data = (iGResizeRowData)fMouseData.Tag;
			data.BaseRowHeight = data.NewRowHeight = GetRowDataInternal(fMouseData.RowIndex).Height;
			data.BaseVScrollBarValue = fVScrollBar.Value;
			fMouseData.Tag = data;
			// draw line
			if (!fImmediateRowResizing)
				DrawHResizeLine(fMouseData.CellBounds.Y + data.BaseRowHeight - 1);
		}

		// mouse move pressed
		private void ProcessRowResizeAreaMouseMovePressed(int y) {
			iGResizeRowData data = (iGResizeRowData)fMouseData.Tag;
			// RowHeightStartChange is raised on the first pressed move, not at mouse down, so a
			// click without a drag raises no height events.
			if (!fIsRowResizing) {
				DoRowHeightStartChange(data.BaseRowHeight);
				fIsRowResizing = true;
			}
			// The new height is the start height plus the vertical drag. With a start height of
			// 20, a press at y=100 and the pointer at y=113, it is 33. The maximum is applied
			// before the minimum, so the minimum wins when the limits conflict. A negative limit
			// means no limit.
			int newRowHeight = data.BaseRowHeight + (y - fMouseData.MouseDownMousePos.Y);
			if (newRowHeight < 0)
				newRowHeight = 0;
			if (data.MaxHeight >= 0 && newRowHeight > data.MaxHeight)
				newRowHeight = data.MaxHeight;
			if (data.MinHeight >= 0 && newRowHeight < data.MinHeight)
				newRowHeight = data.MinHeight;
			if (fImmediateRowResizing) {
				// if the grid has scrolled back since the resizing started,
				// reduce the base values so that scrollbar values are relative to the same value
				int change = data.BaseVScrollBarValue - fVScrollBar.Value;
				// For example, with a base scroll of 50, a current scroll of 45, a new height of
				// 33 and a current height of 30, the shift is min(3,5)=3. The base scroll becomes
				// 47, the press y moves down 3, and the height stays at 30.
				if (change > 0) {
					int allowedChange = newRowHeight - GetRowDataInternal(fMouseData.RowIndex).Height;
					if (allowedChange > 0) {
						int actualChange = allowedChange <= change ? allowedChange : change;
						data.BaseVScrollBarValue -= actualChange;
						fMouseData.MouseDownMousePos = new Point(fMouseData.MouseDownMousePos.X, fMouseData.MouseDownMousePos.Y + actualChange);
						newRowHeight -= actualChange;
					}
				}
				SetRowHeight(fMouseData.RowIndex, newRowHeight);
				data.NewRowHeight = newRowHeight;
			} else if (newRowHeight != data.NewRowHeight) {
				DrawHResizeLine(fMouseData.CellBounds.Y + data.NewRowHeight - 1);
				data.NewRowHeight = newRowHeight;
				DrawHResizeLine(fMouseData.CellBounds.Y + data.NewRowHeight - 1);
			}
			fMouseData.Tag = data;
			// RowHeightChanging is raised on every pressed move, even when the height did not
			// change.
			DoRowHeightChanging(newRowHeight);
		}

		// mouse up
		private bool StopResizingRow(bool apply) {
			// Returns true only when a drag resize was in progress. In preview mode, apply decides
			// whether the height is committed. In immediate mode the height was already set during
			// the drag. CellBounds is refreshed because the row height may have changed.
			if (fIsRowResizing) {
				iGResizeRowData data = (iGResizeRowData)fMouseData.Tag;
				if (!fImmediateRowResizing) {
					DrawHResizeLine(fMouseData.CellBounds.Y + data.NewRowHeight - 1);
					if (apply)
						SetRowHeight(fMouseData.RowIndex, data.NewRowHeight);
				}
				fMouseData.State = iGControlState.Normal;
				fMouseData.MouseButton = MouseButtons.None;
				fMouseData.CellBounds = GetRowHdrBounds(fMouseData.RowIndex);
				DoRowHeightEndChange(data.NewRowHeight);
				fIsRowResizing = false;
				return true;
			} else if (!fImmediateRowResizing && fMouseData.State == iGControlState.Pressed && fMouseData.Area == iGMouseArea.RowResize) {
				// Erases the line drawn on mouse down when no drag followed.
				DrawHResizeLine(fMouseData.CellBounds.Y + ((iGResizeRowData)fMouseData.Tag).NewRowHeight - 1);
				// A press without a drag still drew a line at mouse down, so it is removed here.
				fMouseData.State = iGControlState.Normal;
			}
			return false;
		}

		private void ProcessRowResizeAreaMouseUp(MouseButtons button) {
			if (button != MouseButtons.Left)
				return;
			// After a real resize, the state was already reset by StopResizingRow.
			if (StopResizingRow(true))
				return;
			fMouseData.State = iGControlState.Normal;
			fMouseData.MouseButton = MouseButtons.None;
		}

		/// <summary>
		/// Unless a handler clears DoDefault, a double-click on a divider auto-sizes the row. The
		/// row index and the height recorded at the preceding press are read before EmptyMouse
		/// runs, and the start and end events wrap the AutoHeightRow call.
		/// </summary>
		private void ProcessRowResizeAreaDoubleClick() {
			if (DoRowDividerDoubleClick()) {
				if (fMouseData.IsEmpty)
					return;
				int rowIndex = fMouseData.RowIndex;
				int rowHeight = ((iGResizeRowData)fMouseData.Tag).BaseRowHeight;
				EmptyMouse();
				OnRowHeightStartChange(new iGRowHeightEventArgs(rowIndex, rowHeight));
				rowHeight = AutoHeightRow(rowIndex);
				OnRowHeightEndChange(new iGRowHeightEventArgs(rowIndex, rowHeight));
			}
		}

		private void DoRowResizeAreaMouseLeave() {
			InvalidateMouseDataCellOnHotChangedIfRequired();
			SetCursor(null);
		}

		private void DoRowResizeMouseEnter() {
			InvalidateMouseDataCellOnHotChangedIfRequired();
		}

		/// <summary>
		/// Handlers can refuse the resize and can set height limits. These limits are later used
		/// only when they are zero or more.
		/// </summary>
		private bool DoRequestRowResize(int rowIndex, out int minHeight, out int maxHeight) {
			iGRequestRowResizeEventArgs e = new iGRequestRowResizeEventArgs(rowIndex);
			OnRequestRowResize(e);
			minHeight = e.MinHeight;
			maxHeight = e.MaxHeight;
			return e.AllowResizing;
		}

		private void DoRowHeightStartChange(int height) {
			iGRowHeightEventArgs e = new iGRowHeightEventArgs(fMouseData.RowIndex, height);
			OnRowHeightStartChange(e);
		}

		private void DoRowHeightEndChange(int height) {
			iGRowHeightEventArgs e = new iGRowHeightEventArgs(fMouseData.RowIndex, height);
			OnRowHeightEndChange(e);
		}

		private void DoRowHeightChanging(int height) {
			iGRowHeightEventArgs e = new iGRowHeightEventArgs(fMouseData.RowIndex, height);
			OnRowHeightChanging(e);
		}

		private bool DoRowDividerDoubleClick() {
			iGRowDividerDoubleClickEventArgs e = new iGRowDividerDoubleClickEventArgs(fMouseData.RowIndex);
			OnRowDividerDoubleClick(e);
			return e.DoDefault;
		}

		protected virtual void OnRequestRowResize(iGRequestRowResizeEventArgs e) {
			if (RequestRowResize != null)
				RequestRowResize(this, e);
		}

		protected virtual void OnRowHeightStartChange(iGRowHeightEventArgs e) {
			if (RowHeightStartChange != null)
				RowHeightStartChange(this, e);
		}

		protected virtual void OnRowHeightChanging(iGRowHeightEventArgs e) {
			if (RowHeightChanging != null)
				RowHeightChanging(this, e);
		}

		protected virtual void OnRowHeightEndChange(iGRowHeightEventArgs e) {
			if (RowHeightEndChange != null)
				RowHeightEndChange(this, e);
		}

		protected virtual void OnRowDividerDoubleClick(iGRowDividerDoubleClickEventArgs e) {
			if (RowDividerDoubleClick != null)
				RowDividerDoubleClick(this, e);
		}

		// empty area
		private void ProcessEmptyAreaMouseDown(int x, int y, MouseButtons button) {
			// Only a left press in a row's level area changes the selection.
			if (button != MouseButtons.Left)
				return;
			if (IsPointOverRowLevelArea(x, y, out int rowIndex))
				ChangeSelectionAndCurCellOnMouseDownInLevelArea(rowIndex, ModifierKeys);
		}

		private void ProcessEmptyAreaMouseUp(int x, int y, MouseButtons button) {
			if (button != MouseButtons.Left)
				return;
			if (IsPointOverRowLevelArea(x, y, out int rowIndex))
				ChangeSelectionOnLevelAreaMouseUp(rowIndex);
		}

		// mouse behavior - columns

		[
		Category("Behavior"),
		Description("The area around column dividers in which the user can resize columns with the mouse."),
		DefaultValue(8),
		]
		public int ColResizeAreaExtentToDivider {
			get {
				return fColResizeAreaExtentToDivider;
			}
			// Negative values are rejected. Zero leaves no resize band around column dividers.
			set {
				if (value < 0)
					throw new ArgumentOutOfRangeException();
				fColResizeAreaExtentToDivider = value;
			}
		}

		[
		Category("Behavior"),
		Description("The area inside every column in which the user can never resize columns with the mouse (left for clicks and drag operations)."),
		DefaultValue(12),
		]
		public int ColResizeAreaProtectedSpace {
			get {
				return fColResizeAreaProtectedSpace;
			}
			// Negative values are rejected.
			set {
				if (value < 0)
					throw new ArgumentOutOfRangeException();
				fColResizeAreaProtectedSpace = value;
			}
		}

		[
		Category("Behavior"),
		Description("Determines whether a column should be resized immediately as " +
			"the user is dragging the edge of the column's header."),
		DefaultValue(true),
		]
		public bool ImmediateColResizing {
			get {
				return fImmediateColResizing;
			}
			set {
				fImmediateColResizing = value;
			}
		}

		// mouse behavior - rows

		[
		Category("Behavior"),
		Description("The area around row dividers in which the user can resize rows with the mouse."),
		DefaultValue(4),
		]
		public int RowResizeAreaExtentToDivider {
			get {
				return fRowResizeAreaExtentToDivider;
			}
			// Negative values are rejected. Zero leaves no row resize band, because the band tests
			// in GetRowToResize then match nothing.
			set {
				if (value < 0)
					throw new ArgumentOutOfRangeException();
				fRowResizeAreaExtentToDivider = value;
			}
		}

		[
		Category("Behavior"),
		Description("The area inside every row in which the user can never resize rows with the mouse (left for clicks and drag operations)."),
		DefaultValue(8),
		]
		public int RowResizeAreaProtectedSpace {
			get {
				return fRowResizeAreaProtectedSpace;
			}
			// Negative values are rejected. GetRowToResize narrows the resize band on rows shorter
			// than this value plus twice the extent.
			set {
				if (value < 0)
					throw new ArgumentOutOfRangeException();
				fRowResizeAreaProtectedSpace = value;
			}
		}
	}
}
