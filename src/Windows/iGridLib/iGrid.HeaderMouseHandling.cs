using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
	public partial class iGrid : ISupportInitialize
	{
		//Processes mouse move within column header area only.
		private void ProcessHeaderMouseMove(int x, int y, MouseButtons button)
		{
			//rowIndex and colOrder and position is of merged cell!
			int rowIndex = -1;
			int colOrder = -1;
			int cx = 0;
			int cy = 0;
			int cw = 0;
			int ch = 0;
			int resizeOffset = fColResizeAreaExtentToDivider;
			bool rightToLeft = (RightToLeft == RightToLeft.Yes);
			bool isLastVisibleCol = false;
			bool isOverColHdr = false;
			bool isOverGroupBoxColHdr = false;

			//
			//Below is the mess of code that handles adjustment so that col resizing can be
			//performed on border two neighbors, not just on one.
			//Adjust mouse position so that resizing can be perfromed on border of any two neighbors.
			//
			
			//Raiseleave for other areas
			if (!RaiseMouseLeaveEventForPreviousMouseArea(iGMouseArea.Header))
				return;

			Rectangle groupHeaderBounds = GetGroupBoxBounds(rightToLeft);
			bool isPointInGroupHeader = groupHeaderBounds.Contains(x, y);
			int groupBoxIndex = -1;

			if (isPointInGroupHeader)
			{
				isLastVisibleCol = false;

				using (Graphics g = CreateGraphics())
				{
					int groupColIndex;
					isOverGroupBoxColHdr = GetGroupBoxColHdrFromPointInternal(g, x, y, rightToLeft, out groupBoxIndex,
						out groupColIndex, out cx, out cy, out cw, out ch);
					if(isOverGroupBoxColHdr)
					{
						// Group box headers are treated as header row 0.
						rowIndex = 0;
						colOrder = GetColOrder(groupColIndex);
					}
				}
			}
			else
			{
				isOverColHdr = GetColHdrFromPointNoMerge(x, y, out rowIndex, out colOrder,
					out cx, out cy, out cw, out ch, resizeOffset, rightToLeft, out isLastVisibleCol);
			}
			
			if (isOverColHdr || isOverGroupBoxColHdr)
			{
				int columnSpan = 1;
				int rowSpan = 1;
				bool canResizeOnCurrentDragPosition = false;
				if (isOverColHdr)
				{
					//Get span.
					Span__GetMergedCellBoundsHorz(iGGridSection.Header, rowIndex, ref colOrder, ref columnSpan, ref cx, ref cw, rightToLeft);

					//Save untill drag pos adjusted, to restore if user tries to move instead of resize
					//when at least one of cols can not be resized.
					int savedColOrder4Move = colOrder;
					int savedColSpan4Move = columnSpan;
					int savedX4Move = cx;
					int savedW4Move = cw;
					
					//Col resize.
					ColHdrMouseMoveCheckFrozenColsAndColWidth(rightToLeft,
						x, ref resizeOffset, ref colOrder, ref cx, ref cw, ref isLastVisibleCol);
					if (ColHdrMouseMoveCheckAndAdjustForResizing(rightToLeft,
						resizeOffset, x, rowIndex, ref colOrder, ref columnSpan, ref cx, ref cw, isLastVisibleCol))
					{
						//Special drag pos when last col resized, must be within control bounds.
						if (button == MouseButtons.None)
							canResizeOnCurrentDragPosition =
								CanResizeAtLeastOneCol(colOrder, columnSpan) && !IsCellDropDownActive();

						// Moving a column must act on the cell under the mouse, not on the
						// neighbour chosen for resizing, so the saved bounds are restored. With
						// any button held, resizing is never offered here.
						if (!canResizeOnCurrentDragPosition)
						{
							colOrder = savedColOrder4Move;
							columnSpan = savedColSpan4Move;
							cx = savedX4Move;
							cw = savedW4Move;
						}
					}
					//Get span.
					Span__GetMergedCellBoundsVert(iGGridSection.Header, ref rowIndex, ref rowSpan, colOrder, ref cy, ref ch);
				}
				
				//Get draw params.
				int colIndex = fColIdxFromOrd[colOrder];
				iGIndent headerIndent;
				IiGControlPaint headerControlPaint; //unused
				IiGControlPaint comboControlPaint; //unused
				bool comboRenderWithXPStyles;  //unused
				bool headerHasBorder;
				GetHeaderDrawParams(true, out headerControlPaint, out comboControlPaint, out headerIndent,
					out headerHasBorder, out comboRenderWithXPStyles);
				
				//Find if mouse is over any of cell controls.
				int cellControlBoundsX = cx;
				int cellControlBoundsY = cy;
				int cellControlBoundsW = cw;
				int cellControlBoundsH = ch;
				if (isOverColHdr)
				{
					ExcludeGridLinesFromColHdrBounds(rowIndex, colOrder, headerHasBorder, rightToLeft, ref cellControlBoundsX, ref cellControlBoundsW, ref cellControlBoundsH);
				}
				else if (isOverGroupBoxColHdr && !headerHasBorder)
				{
					cellControlBoundsX++;
					cellControlBoundsY++;
					cellControlBoundsW -= 2;
					cellControlBoundsH -= 2;
				}
				cellControlBoundsX += headerIndent.fLeft;
				cellControlBoundsW -= headerIndent.fRight + headerIndent.fLeft;
				cellControlBoundsY += headerIndent.fTop;
				cellControlBoundsH -= headerIndent.fTop + headerIndent.fBottom;
				
				Rectangle elemBounds;
				iGElemControl control = GetElemControlUnderMouse(iGGridSection.Header, rowIndex, colIndex,
					x, y, cellControlBoundsX, cellControlBoundsY,
					cellControlBoundsW, cellControlBoundsH, rightToLeft, isOverGroupBoxColHdr, out elemBounds);

				//Move column caused automagical adjusting to uderlieing
				//grid line. In teory not critical but might complicate
				//Col dragn and drop algorithm.
				if(control != iGElemControl.None || IsAnyDropDownActive())
					canResizeOnCurrentDragPosition = false;

				Rectangle b = new Rectangle(cx, cy, cw, ch);
				iGMouseEventsData md = new iGMouseEventsData(x, y, button, iGMouseArea.Header, rowIndex,
					rowSpan, colOrder, columnSpan, iGControlState.Hot, b, isOverGroupBoxColHdr, groupBoxIndex,
					control, elemBounds, null);

				// Entering another header cell, switching between group box and header, or coming
				// from another area raises leave for the old cell and then enter for the new one.
				if (fMouseData.IsEmpty ||
					(isOverGroupBoxColHdr != fMouseData.HeaderGroupBox || fMouseData.Area != iGMouseArea.Header ||
					rowIndex != fMouseData.RowIndex || colOrder != fMouseData.ColOrder))
				{
					if(!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Header)
					{
						// Event handlers may empty the mouse data, for example by calling
						// EmptyMouse, and then processing must stop; the same check follows every
						// raised event.
						DoColHdrMouseLeaveWrapper();
						if (fMouseData.IsEmpty)
							return;
					}

					fMouseData = md;
					//Update draw Hot values
					if (IsCellDropDownActive())
						fColHdrDrawnHot = iGColHdrNavigator.Empty;
					else if (!fColHdrDropDownActive)
						fColHdrDrawnHot = new iGColHdrNavigator(rowIndex, colIndex, b);

					DoColHdrMouseEnter();
					if (fMouseData.IsEmpty)
						return;
					GridToolTipInitFromMouseData();
					if (control != iGElemControl.None)
					{
						GridToolTipAdjustForElemControl(rowIndex, colIndex, true, control);
						Invalidate(b);
					}
				}
				else
				{
					// Same cell, but the element control under the mouse changed, so the tooltip
					// and drawing follow it.
					if(control != fMouseData.ElemControl)
					{
						//Area not changed but elem control is different.
						//Update cell draw and ToolTip.
						if (control != iGElemControl.None)
							GridToolTipAdjustForElemControl(rowIndex, colIndex, true, control);
						else if (fToolTipForCellControlDiffers)
							GridToolTipSetTo(fToolTipTextForCell, fToolTipAutoPopDelay);

						Invalidate(b);
					}
					fMouseData = md;
				}
				
				if (canResizeOnCurrentDragPosition)
					SetCursor(fCursorColResize);
				else
					SetCursor(null);

				DoColHdrMouseMove(button);
				return;
			}

			//Extra Cell.
			Rectangle cellBounds = GetHeaderExtraCellBounds(rightToLeft);
            bool cellBoundsContains = cellBounds.Contains(x, y);
			if (cellBoundsContains)
			{
				//Raise MouseLeave for any previou mouse data, except for extra cell
				//as only its height can change.
				if(!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Header && !fMouseData.IsHeaderExtraCell)
				{
					DoColHdrMouseLeaveWrapper();
					if (fMouseData.IsEmpty)
						return;
				}

				//Raise only mouse move.
				bool locIsHeaderExtraCell = true;

				if(fMouseData.IsEmpty || !fMouseData.IsHeaderExtraCell)
				{
					fMouseData = iGMouseEventsData.CreateHeaderExtraCellData(fHeaderRowCount,
						iGControlState.Hot, cellBounds, new Point(x, y));
					locIsHeaderExtraCell = false;

					DoColHdrMouseEnter();
					if (fMouseData.IsEmpty)
						return;
				
					GridToolTipInitFromMouseData();
				}

				if (fMouseData.State != iGControlState.Hot)
					InvalidateMouseDataCellOnHotChangedIfRequired();

				// When the extra cell was already current, its data is rebuilt so that the bounds
				// and the mouse position follow the new point.
				if(locIsHeaderExtraCell)
					fMouseData = iGMouseEventsData.CreateHeaderExtraCellData(fHeaderRowCount,
						iGControlState.Hot, cellBounds, new Point(x, y));

				DoColHdrMouseMove(button);
				return;
			}

			//Row header.
			int rowHdrAreaLeft = GetRowHeaderAreaLeft(rightToLeft);
			int rowHdrAreaWidth = fRowHeader.EffectiveWidth();
			if (!isPointInGroupHeader &&  //can be not empty, so inspect.
				x >= rowHdrAreaLeft && x < rowHdrAreaLeft + rowHdrAreaWidth)
			{
				Rectangle b = new Rectangle(rowHdrAreaLeft, GetColumnHeaderAreaTopEdge(),
					rowHdrAreaWidth, HeaderVisibleRowsTotalHeight);
				
				if(!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Header && !fMouseData.IsHeaderRowHdr)
				{
					DoColHdrMouseLeaveWrapper();
					if (fMouseData.IsEmpty)
						return;
				}
                
				// Row header shows Normal instead of Hot while any dropdown is open.
				iGMouseEventsData md2 = iGMouseEventsData.CreateHeaderRowHdrData(fHeaderRowCount,
					IsAnyDropDownActive() ? iGControlState.Normal : iGControlState.Hot, b,
					new Point(x, y));

				//Raise mouse enter and mouse leave for moving grom one cell to another.
				//These codes look strange as we know that cells can be horizontaly merged only
				//if they are differnt by col index. That is, for example if current is row -1, merged col 3
				//col span 2 and we enter row -1, merged col -4 col span 2, the mouse enter and mouse leave
				//code will not be executed.
				//Just another test: if rows can't be horizontally merged but col index differs, mouse event
				//data will be empty and mouse will be already `entered` artificially.
				if(fMouseData.IsEmpty || !fMouseData.IsHeaderRowHdr)
				{
					fMouseData = md2;

					DoColHdrMouseEnter();
					if (fMouseData.IsEmpty)
						return;

					GridToolTipInitFromMouseData();
				}

				fMouseData = md2;
				DoColHdrMouseMove(button);
				return;
			}

			// Outside every header part: leave the old header cell and forget it.
			if(!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Header)
			{
				DoColHdrMouseLeaveWrapper();
			}

			fMouseData = iGMouseEventsData.Empty;
		}
		
		//Processes mouse down from column header.
		private void ProcessHeaderMouseDown(int x, int y, MouseButtons button)
		{
			fClosingColHdrDropDown = false;

			// The press position is stored before the event so handlers can read it.
			fMouseData.MousePos = new Point(x, y);
			fMouseData.MouseDownMousePos = fMouseData.MousePos;

			fCurColHeaderAllowPress = DoColHdrMouseDown(button);
			if (fMouseData.IsEmpty)
				return;

			fMouseData.State = iGControlState.Pressed;
			fMouseData.MouseButton = button;

			if (button == MouseButtons.Left)
			{
				//If col resizing, do not do anything
				//as we reset col width manually when
				//processing double click.
				if (Cursor == fCursorColResize)
					return;

				if (fCurColHeaderAllowPress)
				{
					fMouseData.MouseDownOnAColHdr = true;
					switch (fMouseData.ElemControl)
					{
						case iGElemControl.None:
							InvalidateMouseDataCellOnPressChangedIfRequired();
							break;

						case iGElemControl.XButton:
							Invalidate(fMouseData.CellBounds);
							break;

						case iGElemControl.ComboButton:
							// The header editor is requested only while a hot header cell is
							// drawn.
							if (!fColHdrDrawnHot.IsEmpty)
								RequestEditColHdrInternal();
							break;
					}
				}
			}
		}
		
		//Processes mouse move from column header during mouse pressed.
		private void ProcessHeaderMouseMovePressed(int x, int y, MouseButtons button)
		{
			//Continue col resizing.
			if (fMouseData.MouseButton == MouseButtons.Left)
			{
				//Continue col resizing
				if (Cursor == fCursorColResize)
				{
					ProcessHeaderMouseMoveColResize(x);
				}
				else
				{
					if (fMouseData.ElemControl == iGElemControl.XButton)
					{
						ProcessHeaderMouseMovePressedXButton(x, y, button);
					}
					else
					{
						if (!fMouseData.IsHeaderExtraCell && !fMouseData.IsHeaderRowHdr && //Can't move these two.
							!IsAnyDropDownActive() && //Check prevents nasty error.
							!fClosingColHdrDropDown &&  //RequestEditColHdr was cancelled by user code.
							fMouseData.ElemControl == iGElemControl.None) //Any cell control is not active.
						{
							ProcessHeaderMouseMoveColMove(x, y);
						}
						else
						{
							DoColHdrMouseMove(button);
						}
					}
				}
				return;
			}

			//Not the left button.
			DoColHdrMouseMove(button);
		}

		private void ProcessHeaderMouseMovePressedXButton(int x, int y, MouseButtons button)
		{
			fMouseData.MousePos = new Point(x, y);
			DoColHdrMouseMove(button);

			Invalidate(fMouseData.CellBounds);
		}

		//Processes mouse up from column header.
		private void ProcessHeaderMouseUp(int x, int y, MouseButtons button)
		{
			//If RequestEditColHdr was called and dropdown control was shown, then OnMouseUp are executed
			//in sequence: it's MouseUp of form (dropdown), the do of grid OnMouseUp and then to our grid.
			if (button == MouseButtons.Left && StopHeaderAction(/*apply=*/true))
				return;

			Keys modifierKeys = ModifierKeys;
			DoColHdrMouseUp( modifierKeys, button);

			if (fMouseData.IsEmpty)
				return;
				
			//Check for click.
			if (fMouseData.State == iGControlState.Pressed &&
				button == MouseButtons.Left && fMouseData.CellBounds.Contains(x, y) && Cursor != fCursorColResize &&
				fHeaderAllowPress && fCurColHeaderAllowPress && !IsAnyDropDownActive())
			{
				bool canClick = !fMouseData.IsHeaderRowHdr &&
					!fMouseData.IsHeaderExtraCell;
				bool isGroupHdrClick = fMouseData.HeaderGroupBox;
				bool isDefaultSortClick = canClick && fMouseData.ElemControl == iGElemControl.None;
				int colOrder = fMouseData.ColOrder;
				int colCount = fMouseData.ColCount;
				Rectangle elemBounds;
				iGElemControl controlUnderMouse = iGElemControl.None;
				if (canClick)
					controlUnderMouse = GetElemControlUnderMouse(iGGridSection.Header, fMouseData.RowIndex,
						fColIdxFromOrd[fMouseData.ColOrder], x, y, fMouseData.CellBounds.X,
						fMouseData.CellBounds.Y, fMouseData.CellBounds.Width, fMouseData.CellBounds.Height,
						RightToLeft == RightToLeft.Yes, fMouseData.HeaderGroupBox, out elemBounds);
				// A click counts only if the element under the mouse on release is the one
				// pressed. Row header and extra cells stay at None here.
				if (controlUnderMouse == fMouseData.ElemControl)
				{
					if (DoColHdrClick(modifierKeys, controlUnderMouse))
					{
						if (controlUnderMouse == iGElemControl.XButton)
						{
							if (fMouseData.ElemControlBounds.Contains(fMouseData.MousePos))
							{
								if (DoColHdrXButtonClick())
								{
									RemoveColFromGroupBox(fMouseData.ColOrder,
										fMouseData.ColOrder, fMouseData.ColOrder, 1); //change colorder
								}
							}
						}
							
						//Check for merged cells unmerge.
						else if ((isDefaultSortClick || isGroupHdrClick) && CheckUnmergeCellsSortGroup(iGUnmergeCellsRequiredReason.Sorting,
							fColIdxFromOrd[colOrder] - 1))
						{
							if (isGroupHdrClick)
							{
								DoDefaultGroupInternal(fColIdxFromOrd[colOrder]);
							}
							else if (isDefaultSortClick)
							{
								AdjustSortObject();

								//Subgrouped grid sort without group causes condition when sorting should be applied for each subgroup so it is not reset.
								//So use GroupObject to determine should the regular sorting routine be called for each subgroup.
								bool applySortForEachGroup = false;
								iGSortOrder sortOrder = iGSortOrder.None;
								bool sortOrderFound = false;
								
								//fLastGroupObject is used to determine if grid is sorted with GroupObject and should
								//the sorting routine be applied for each subgroup.
								for(int colOrder2 = colOrder; colOrder2 < colOrder + colCount; ++colOrder2)
								{
									int colIndex = GetColIndex(colOrder2);
									iGColData col = GetColData(colIndex);

									if (fLastGroupObject != null && fLastGroupObject.fParams[colIndex].SortType != iGSortType.None)
									{
										//In order to be able to group (sortby) by multiple csolumns, the SortoOrder xust be the same for all, or set to None for all.
										if(!sortOrderFound)
											sortOrder = fLastGroupObject.fParams[colIndex].SortOrder;
										else if(sortOrder != fLastGroupObject.fParams[colIndex].SortOrder)
											sortOrder = iGSortOrder.None;

										sortOrderFound = true;
										applySortForEachGroup = true;
									}
									else
									{
										//Group by multiple column.
										if(col.SortType != iGSortType.None)
										{
											if(!sortOrderFound)
												sortOrder = fSortObject.fParams[colIndex].SortOrder;
											else if(fSortObject.fParams[colIndex].SortOrder != sortOrder)
												sortOrder = iGSortOrder.None;

											sortOrderFound = true;
										}
									}
								}

								// Toggle rule: a shared Ascending becomes Descending; a shared
								// Descending, or no previous order, becomes Ascending; otherwise
								// the previous order of the first column is kept. Columns of a
								// merged cell that disagree count as None.
								iGSortOrder prevSortOrder = fColDatas[GetColIndex(colOrder)].SortOrder;
								//If repeated click set descending order.
								if (sortOrder == iGSortOrder.Ascending)
									sortOrder = iGSortOrder.Descending;
								else if (sortOrder == iGSortOrder.Descending ||
									prevSortOrder == iGSortOrder.None)
									sortOrder = iGSortOrder.Ascending;
								else
									sortOrder = prevSortOrder;
								
								// When sorting within groups, the group object takes the new order
								// and the grid is regrouped after the sort, instead of the plain
								// sort resetting the grouping.
								if(applySortForEachGroup)
								{
									SetGroupObjPropsFromLastGroupObj();

									for(int colOrder2 = colOrder; colOrder2 < colOrder + colCount; ++colOrder2)
									{
										int colIndex = GetColIndex(colOrder2);

										if (fLastGroupObject != null && fLastGroupObject.fParams[colIndex].SortType != iGSortType.None)
											fGroupObject.fParams[colIndex].SortOrder= sortOrder;
									}
								}

								DoDefaultSortInternal(colOrder, colCount, modifierKeys, sortOrder, !applySortForEachGroup);

								if(applySortForEachGroup)
									Group();
							}
						}
						
						GridToolTipInitFromMouseData();
					}
					else if (fMouseData.IsEmpty) //Callbanck removed mouse data.
						return;
				}
			}

			//Change state away from pressed.
			fMouseData.State = iGControlState.Hot;
			fMouseData.MouseButton = MouseButtons.None;
			UpdateColHdrDrawnHot();

			if (button == MouseButtons.Left)
				InvalidateMouseDataCellOnPressChangedIfRequired();
		}
		
		private void ProcessHeaderDoubleClick()
		{
			if (Cursor == fCursorColResize)
			{
				// Every sizable column of the merged cell under the divider is auto-sized over all
				// rows, unless its event declines. Mouse data is emptied afterwards.
				iGMouseEventsData md = fMouseData;
				for (int i = 0; i < md.ColCount; ++i)
				{
					int colIndex = fColIdxFromOrd[md.ColOrder + i];

					if (!fColDatas[colIndex].AllowSizing)
						continue;

					if (DoColDividerDoubleClick(md.RowIndex, md.ColOrder + i))
					{
						DoColWidthStartChange(fColDatas[colIndex].Width);
						AutoWidthCol(colIndex, /*ignoreIfFrozen=*/false, 0, fRowCount, /*ignoreMergedTo=*/true);
						DoColWidthEndChange(fColDatas[colIndex].Width);
					}
				}

				EmptyMouse();
			}
			else
			{
				DoColHdrDoubleClick();
			}
		}
		
		//Used from several places where mouse pos is needed.
		private iGColHdrKind GetColHdrKindFromMouseData()
		{
			if (fMouseData.IsHeaderExtraCell)
				return iGColHdrKind.Extra;

			if (fMouseData.IsHeaderRowHdr)
				return iGColHdrKind.RowHdr;
			
			// Column order 0 is the row text column.
			if (fMouseData.ColOrder == 0)
				return iGColHdrKind.RowText;
			
			return iGColHdrKind.Normal;
		}

		//Used from several places where mouse pos is needed.
		private int GetColIndexOfColHdr(bool isExtraCell, bool isRowHdr, int rowIndex, int colOrder)
		{
			// Row header and extra cells map to internal column index 0.
			if (isExtraCell || isRowHdr)
				return 0;
		
			//Grid area
			return GetColIndexOfMergedColHdrs(rowIndex, colOrder);
		}

		private int GetColIndexOfColHdrFromMouseData()
		{
			return GetColIndexOfColHdr(fMouseData.IsHeaderExtraCell, fMouseData.IsHeaderRowHdr, fMouseData.RowIndex, fMouseData.ColOrder);
		}

		private iGFooterCellKind GetFooterCellKindFromMouseData()
		{
			if (fMouseData.IsFooterExtraCell)
				return iGFooterCellKind.Extra;

			if (fMouseData.IsFooterRowHdr)
				return iGFooterCellKind.RowHdr;
            			
			return iGFooterCellKind.Normal;
		}

		private int GetColIndexOfFooterCell(bool isExtraBand, bool isRowHdrBand, int rowIndex, int colOrder)
		{
			if (isExtraBand || isRowHdrBand)
				return 0;
			else
				return GetColIndexOfMergedFooterCells(rowIndex, colOrder);
		}
		
		private int GetColIndexOfFooterCellFromMouseData()
		{
			return GetColIndexOfFooterCell(fMouseData.IsFooterExtraCell, fMouseData.IsFooterRowHdr, fMouseData.RowIndex, fMouseData.ColOrder);
		}

		public bool IsPointOverHeader(int x, int y)
		{
			return GetHeaderAreaBounds().Contains(x, y);
		}

		public bool IsPointOverFooter(int x, int y)
		{
			return GetFooterAreaBounds().Contains(x, y);
		}
		
		#region Private
		
		private void ColHdrMouseMoveCheckFrozenColsAndColWidth(bool rightToLeft, int mouseX, ref int resizeOffset, ref int colOrder, ref int x, ref int width, ref bool isLastVisibleCol)
		{
			int effectiveBorderWidth = GetEffectiveBorderWidth();
			int rowHeaderAreaWidth = fRowHeader.EffectiveWidth();

			int scrollAreaLeft; //Or right iff right to left.
			if (rightToLeft)
				scrollAreaLeft = this.Width - fFrozenColsWidth - effectiveBorderWidth - rowHeaderAreaWidth;
			else
				scrollAreaLeft = fFrozenColsWidth + effectiveBorderWidth + rowHeaderAreaWidth;
							
			int w = width;
			bool intersectsScrollArea = false;
			// Only a scrollable column can be partly hidden under the frozen part. w is its width
			// still visible past the frozen boundary. For example, in left-to-right with x = 100,
			// width = 80 and scrollAreaLeft = 130, w = 50.
			if (fFrozenVisibleColCount > 0 && colOrder >= fFrozenColCount)
			{
				if (rightToLeft)
				{
					if (x + width > scrollAreaLeft)
					{
						intersectsScrollArea = true;
						w = scrollAreaLeft - x;
					}
				}
				else
				{
					if (x < scrollAreaLeft)
					{
						intersectsScrollArea = true;
						w -= scrollAreaLeft - x;
					}
				}
			}

			#region If col too small reduce resize area
			
			//If col too small reduce resize area
			if (w < fColResizeAreaProtectedSpace + 2 * fColResizeAreaExtentToDivider)
			{
				resizeOffset = (w - fColResizeAreaProtectedSpace) / 2;
				if (resizeOffset < 0)
					resizeOffset = 0;
			}
			
			#endregion

			if (intersectsScrollArea)
			{
				bool mouseSnap;
				if (rightToLeft)
					mouseSnap = mouseX >= scrollAreaLeft - resizeOffset;
				else
					mouseSnap = mouseX < scrollAreaLeft + resizeOffset;
								
				// Near the frozen boundary, the hit is moved to the first visible scrollable
				// column with zero width at the boundary. The near-area test then picks the last
				// visible frozen column before it as the one to resize.
				if (mouseSnap)
				{
					int i;
					for (i = fFrozenColCount; i <= colOrder; ++i)
					{
						if (IsColVisible(fColIdxFromOrd[i]))
							break;
					}
					colOrder = i;
					x = scrollAreaLeft;
					width = 0;
					isLastVisibleCol = false;
				}
			}
		}

		private bool ColHdrMouseMoveCheckAndAdjustForResizing(bool rightToLeft, int resizeOffset,
			int mouseX, int rowIndex, ref int colOrder, ref int colCount, ref int x, ref int width,
			bool isLastVisibleCol)
		{
			bool colResizingCancelInvalid;
			// Past the far edge of the last visible column, the near grip must not be taken, or a
			// narrow last column would hand the resize to its left neighbour.
			if (rightToLeft)
				colResizingCancelInvalid = isLastVisibleCol && mouseX < x;
			else
				colResizingCancelInvalid = isLastVisibleCol && mouseX >= x + width;
			if (IsPointOverNearResizeArea(mouseX, x, width, resizeOffset, rightToLeft) && !colResizingCancelInvalid)
			{
				// On the near grip the divider belongs to the previous visible column, so the hit
				// moves to that column (or its merged cell). If no earlier column is visible, the
				// left edge of the first column is never a divider and false is returned.
				for (int i = colOrder - 1; i >= 0; --i)
				{
					int c = fColIdxFromOrd[i];
					iGColData col = fColDatas[c];
					if (IsColVisible(col.Visible, col.ShowWhenGrouped, c))
					{
						colOrder = i;
						int w = col.Width;
						// The first visible column also carries the group level indent, so its
						// divider lies that much further on.
						if (IsFirstVisibleCol(i))
							w += GetGroupLevelsExtraWidth();
						if (rightToLeft)
							x = x + width;
						else
							x = x - w;
						width = w;
						colCount = 1;

						Span__GetMergedCellBoundsHorz(iGGridSection.Header, rowIndex, ref colOrder, ref colCount, ref x, ref width, rightToLeft);

						return true;
					}
				}
			}
			else
			{
				// With auto-resized columns the far edge of the last column fills the grid and
				// cannot be dragged.
				if (isLastVisibleCol && fAutoResizeCols)
					return false;

				if (IsPointOverFarResizeArea(mouseX, x, width, resizeOffset, rightToLeft))
					return true;
			}
			return false;
		}

		//Not an efficient algorithm but can't expect many cols.
		private int GetFirstVisibleColOrder()
		{
			for (int i = 0; i < fColCount; ++i)
			{
				int order = DrawColOrderToColOrder(i);
				int c = fColIdxFromOrd[order];
				if(IsColVisible(c))
					return order;
			}
			// -1 when no column is visible. Columns are scanned in drawing order.
			return -1;
		}

		private bool IsFirstVisibleCol(int colOrder)
		{
			return GetFirstVisibleColOrder() == colOrder;
		}
		
		private bool IsPointOverNearResizeArea(int pointX, int x, int width, int resizeOffset, bool rightToLeft)
		{
			// Right-to-left mirrors the grips. In left-to-right with x = 100, width = 80 and
			// offset 3, the near grip is x < 103 and the far grip is x >= 177.
			if (rightToLeft)
				return pointX >= x + width - resizeOffset;
			else
				return pointX < x + resizeOffset;
		}
		
		private bool IsPointOverFarResizeArea(int pointX, int x, int width, int resizeOffset, bool rightToLeft)
		{
			if (rightToLeft)
				return pointX < x + resizeOffset;
			else
				return pointX >= x + width - resizeOffset;
		}

		#endregion

		/// <summary>
		/// Returns true when a column resize or move was in progress and has now been ended.
		/// </summary>
		private bool StopHeaderAction(bool apply)
		{
			if (fIsColResizing)
			{
				DoStopHeaderActionColResize(apply);
				if (!fMouseData.IsEmpty)
					GridToolTipInitFromMouseData();
				return true;
			}
			
			if (IsColMoving())
			{
				DoStopHeaderActionColMove(apply);
				return true;
			}
			
			return false;
		}
		
		#region Events
		
		#region FooterCellMouseMove
		
		protected virtual void OnFooterCellMouseMove(iGFooterCellMouseMoveEventArgs e)
      {
			if (this.FooterCellMouseMove != null) 
				this.FooterCellMouseMove(this, e);
		}
		
      #endregion

		#region FooterCellMouseDown
		
		protected virtual void OnFooterCellMouseDown(iGFooterCellMouseDownEventArgs e)
		{
			if (this.FooterCellMouseDown != null) 
				this.FooterCellMouseDown(this, e);
		}
		
		#endregion

		#region FooterCellMouseUp
		
		protected virtual void OnFooterCellMouseUp(iGFooterCellMouseUpEventArgs e)
		{
			if (this.FooterCellMouseUp != null) 
				this.FooterCellMouseUp(this, e);
		}
		
		#endregion

		#region FooterCellMouseEnter
		
		protected virtual void OnFooterCellMouseEnter(iGFooterCellMouseEnterLeaveEventArgs e)
		{
			if (this.FooterCellMouseEnter != null) 
				this.FooterCellMouseEnter(this, e);
		}
		
		#endregion

		#region FooterCellMouseLeave
		
		protected virtual void OnFooterCellMouseLeave(iGFooterCellMouseEnterLeaveEventArgs e)
		{
			if (this.FooterCellMouseLeave != null) 
				this.FooterCellMouseLeave(this, e);
		}
		
		#endregion

		#region FooterCellClick
		
		protected virtual void OnFooterCellClick(iGFooterCellClickEventArgs e)
		{
			if (this.FooterCellClick != null) 
				this.FooterCellClick(this, e);
		}
		
		#endregion
		
		#region FooterCellDoubleClick
		
		protected virtual void OnFooterCellDoubleClick(iGFooterCellDoubleClickEventArgs e)
		{
			if (this.FooterCellDoubleClick != null) 
				this.FooterCellDoubleClick(this, e);
		}
		
		#endregion
		
		#region Do
		
		#region FooterCellMouseMove

      private void DoFooterCellMouseMove(MouseButtons button)
		{
			iGFooterCellMouseMoveEventArgs ev = new iGFooterCellMouseMoveEventArgs(
				fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData() - 1,
                GetFooterCellKindFromMouseData(), button, fMouseData.CellBounds,
                fMouseData.MousePos, ModifierKeys);
			OnFooterCellMouseMove(ev);
      }
      #endregion

		#region FooterCellMouseDown
		
		private void DoFooterCellMouseDown()
		{
			iGFooterCellMouseDownEventArgs ev = new iGFooterCellMouseDownEventArgs(
				fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData() - 1,
                GetFooterCellKindFromMouseData(), fMouseData.MouseButton, 
                fMouseData.CellBounds, fMouseData.MousePos, ModifierKeys);
			OnFooterCellMouseDown(ev);
		}
		
		#endregion

		#region FooterCellMouseUp
		
		private void DoFooterCellMouseUp()
		{
			iGFooterCellMouseUpEventArgs ev = new iGFooterCellMouseUpEventArgs(
				fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData() - 1,
                GetFooterCellKindFromMouseData(), fMouseData.MouseButton, 
                fMouseData.CellBounds, fMouseData.MousePos, ModifierKeys);
			OnFooterCellMouseUp(ev);
		}
		
		#endregion

		#region FooterCellMouseLeave
		
		private void DoFooterCellMouseLeaveWrapper()
		{
			DoFooterCellMouseLeave();
			GridToolTipClear();
		}

		private void DoFooterCellMouseLeave()
		{
		    OnFooterCellMouseLeave(new iGFooterCellMouseEnterLeaveEventArgs(
                fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData() - 1,
                GetFooterCellKindFromMouseData(), fMouseData.CellBounds));
		}
		#endregion

		#region FooterCellMouseEnter
		
		private void DoFooterCellMouseEnter()
		{
            OnFooterCellMouseEnter(new iGFooterCellMouseEnterLeaveEventArgs(
				fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData() - 1,
                GetFooterCellKindFromMouseData(), fMouseData.CellBounds));
		}
		#endregion

        #region FooterCellClick
        
        private void DoFooterCellClick(Keys modifierKeys)
		{
			iGFooterCellClickEventArgs ev = new iGFooterCellClickEventArgs(
				fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData() - 1,
                GetFooterCellKindFromMouseData(), fMouseData.CellBounds, modifierKeys);
			OnFooterCellClick(ev);
		}
		#endregion
		
		#region FooterCellDoubleClick
		
		private void DoFooterCellDoubleClick()
		{
			iGFooterCellDoubleClickEventArgs ev = new iGFooterCellDoubleClickEventArgs(
				fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData() - 1,
                GetFooterCellKindFromMouseData(), fMouseData.CellBounds);
			OnFooterCellDoubleClick(ev);
		}
		
		#endregion
		
		#endregion
		
		#endregion

		#region Auto scroll

		private void AutoScrollMiddleButtonUp(int x, int y)
		{
			// Null fCursor means auto-scroll has not started. Otherwise this release stops it, and
			// the hover state is rebuilt from the current position.
			if (fCursor == null)
				StartAutoScrollOnMiddleButtonUp(x, y);
			else
			{
				StopAutoScroll();
				ProcessMouseMove(x, y, MouseButtons);
			}
		}

		//AutoScrollTimerMiddleButton_Tick Handles actual scrolling.
		private void StartAutoScrollOnMiddleButtonUp(int x, int y)
		{
			fAutoScrollSetCaptureTimer = new Timer();
			fAutoScrollSetCaptureTimer.Interval = 1;
			fAutoScrollSetCaptureTimer.Tick += new EventHandler(fTimerAutoScrollSetCapture_Tick);
			fAutoScrollSetCaptureTimer.Start();

			// Cleared so the tick keeps scrolling only inside the client area or while captured,
			// not because the middle button looked pressed.
			fMouseData.State = iGControlState.Normal;
			fMouseData.MouseButton = MouseButtons.None;
			StartAutoScrollAct(x, y);
		}

		//Sets the mouse down from left mouse button as the icon that can exist only for the middle mouse button is to be displayed.
		private void StartAutoScrollOnMouseDown(int x, int y, MouseButtons button)
		{
			iGAutoScrollDirections autoScrollState = GetAutoScrollDirections();

			//Can not scroll in any direction so do nothing.
			if (autoScrollState == iGAutoScrollDirections.None)
				return;

			fMouseData = new iGMouseEventsData(x, y, button, iGMouseArea.None, 0, 0, 0,
				0, iGControlState.Pressed, Rectangle.Empty, false, -1, iGElemControl.None,
				Rectangle.Empty, new iGAutoScrollData(autoScrollState, 0, 0));
		}
		
		private iGAutoScrollDirections GetAutoScrollDirections()
		{
			iGAutoScrollDirections autoScrollState = iGAutoScrollDirections.None;
			if (CanScrollVert())
				autoScrollState |= iGAutoScrollDirections.Vertical;
			if (CanScrollHorz())
				autoScrollState |= iGAutoScrollDirections.Horizontal;

			return autoScrollState;
		}
		
		private void AutoScroll_OnScrollBarMouseDown(Object sender, MouseEventArgs e)
		{
			EmptyMouse();

			//Focus grid so scroll helps if it scrolls to the new scroll position at the time if mouse down.
			if (!Focused && !fDoNotFocusOnMouseDown)
				Focus();
		}

		private void AutoScroll_OnScrollBarMouseMove(Object sender, MouseEventArgs e)
		{
			if (IsAutoScroll())
			{
				Point checkPoint = new Point(e.X, e.Y);
				// Scroll bar coordinates are moved into grid client coordinates.
				checkPoint = ((Control)sender).PointToScreen(checkPoint);
				checkPoint = PointToClient(checkPoint);

				ProcessMouseMove(checkPoint.X, checkPoint.Y, MouseButtons);
			}
		}

		private void AutoScrollMouseMove(int x, int y)
		{
			if (fCursor == null)
			{
				//Check mouse move threshold.
				if (Math.Abs(x - fMouseData.MousePos.X) < 2 && Math.Abs(y - fMouseData.MousePos.Y) < 2)
				    return;
					
				StartAutoScrollAct(x, y);
			}
					
			SetAutoScrollCursor(x, y);
		}

		private void StartAutoScrollAct(int x, int y)
		{
			using (Graphics g = CreateGraphics())
			{
				DrawAutoScrollBitmap(g);
			}

			SetAutoScrollCursor(x, y);
			StartAutoScrollTimer(AutoScrollTimerMiddleButton_Tick);
		}
		
		private void StopAutoScrollTimer()
		{
			if (fAutoScrollTimer != null)
			{
				fAutoScrollTimer.Stop();
				fAutoScrollTimer.Dispose();
				fAutoScrollTimer = null;
			}
		}

		private void StartAutoScrollTimer(EventHandler tick)
		{
			fAutoScrollTimer = new Timer();
			fAutoScrollTimer.Tick += tick;
			// 50 ms gives about 20 scroll steps per second.
			fAutoScrollTimer.Interval = 50;
			fAutoScrollTimer.Start();
		}

		private void AutoScrollTimerMiddleButton_Tick(Object sender, EventArgs e)
		{
			// The timer removes itself once auto-scroll has ended.
			if (!IsAutoScroll())
			{
				StopAutoScrollTimer();
				return;
			}

			//This is simpler then getting the data from messages...
			Point p = Control.MousePosition;
			p = PointToClient(p);

			// Scrolls while the pointer is inside the grid, while the middle button is held, or
			// while auto-scroll is captured.
			if (ClientRectangle.Contains(p) || (fMouseData.State == iGControlState.Pressed &&
				fMouseData.MouseButton == MouseButtons.Middle) || fIsAutoScrollCapture)
			{
				if (fIsAutoScrollCapture)
					AdjustAutoScrollData(p.X, p.Y);

				iGAutoScrollData oAutoScrollData = (iGAutoScrollData)fMouseData.Tag;
				AutoScrollScrollBars(oAutoScrollData.DX, oAutoScrollData.DY);
			}
		}

		private void AutoScrollScrollBars(int dX, int dY)
		{
			// Step per tick is 3 * (|d / 20| + 1) in the sign of d, with integer division. For
			// example, dX = 45 gives 3 * (2 + 1) = 9, dX = -19 gives -3, and dX = 0 gives no
			// movement because Math.Sign is 0.
			SetHScrollBarValue(fHScrollBar.Value + 3 * (Math.Abs(dX / 20) + 1) * Math.Sign(dX), true);

			SetVScrollBarValue(fVScrollBar.Value + 3 * (Math.Abs(dY / 20) + 1) * Math.Sign(dY), true);
		}

		#endregion

	}
}
