/*
 * Works out where header, footer and group-box items lie on the control, which item a point falls
 * on, how wide the grid lines around them are, and which sort mark a column header should draw.
 * Header rows are stacked from the bottom edge of the group box, and footer rows from the bottom
 * inner edge of the control, above a visible horizontal scroll bar. A point lookup first finds the
 * row from Y, then the column from X through GetColFromXInternal, then widens the hit to a merged
 * cell with Span__GetMergedCellBounds, and only then turns the column order into a column index.
 * Text-area methods start from the cell bounds and cut away grid lines, indents, buttons, the sort
 * mark and the image, in that order. The sort helpers combine the grouping object and the sort
 * object so that header numbering counts only columns that are actually displayed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.ComponentModel.Design.Serialization;
using EvteRio.Windows.iGridLib;
using Debug = System.Diagnostics.Debug;

namespace EvteRio.Windows.iGridLib
{
	public partial class iGrid : Control, ISupportInitialize
	{
	#region Internal

		/// <summary>
		/// Hit-tests the column headers shown in the group box, which sit left to right with a gap
		/// of fGroupBoxDrawColHdrDX after each one. Example: border 1, padding 4, widths [50, 60],
		/// gap 6, ptX 80 gives 75 after the offset; 75 is not below 50 or 56, but is below 116, so
		/// the second header matches with x = 116 - 60 + 5 = 61. A point in the padding, in a gap,
		/// past the last header or outside the header's vertical band returns false.
		/// </summary>
		internal bool GetGroupBoxColHdrFromPointInternal(Graphics g, int ptX, int ptY, bool rightToLeft, out int groupIndex, out int colIndex, out int x, out int y, out int width, out int height)
		{
			// Defaults for the early false returns; a false return after the horizontal match
			// still carries the colIndex, x and width already found.
			groupIndex = -1;
			colIndex = -1;
			x = 0;
			y = 0;
			width = 0;
			height = 0;

			// Runs before the visibility check and before fGroupBoxColHdrWidths is read below.
			AdjustGroupBoxColHdrWidths(g, true);

			if (!fGroupBoxVisible || fLastGroupObject == null)
			{
				return false;
			}

			int borderWidth = GetEffectiveBorderWidth();

			if (rightToLeft)
			{
				// Mirrors the point so the walk below can always go left to right, e.g. Width 200
				// and ptX 10 give 189.
				ptX = this.Width - ptX - 1;
			}
			// Makes ptX relative to the left edge of the first header.
			ptX -= borderWidth + fGroupBoxDrawPadding;
			if (ptX < 0)
			{
				return false;
			}

			int curX = 0;
			int groupColIndex = 0;
			for (; groupColIndex < fLastGroupObject.Count; groupColIndex++)
			{
				int colHdrWidth = fGroupBoxColHdrWidths[groupColIndex];
				curX += colHdrWidth;
				if (ptX < curX)
				{
					// groupColIndex is the header's position in the group box; the group object
					// maps that position back to a grid column index.
					colIndex = fLastGroupObject.GetColIndexFromSortIndex(groupColIndex);
					x = curX - colHdrWidth + borderWidth + fGroupBoxDrawPadding;
					if (rightToLeft)
					{
						// Mirrors the found header back, so x is its left edge in control
						// coordinates.
						x = this.Width - x - colHdrWidth;
					}
					width = colHdrWidth;
					break;
				}
				else
				{
					// Steps over the gap after this header; a point inside the gap hits no header.
					curX += fGroupBoxDrawColHdrDX;
					if (ptX < curX)
					{
						return false;
					}
				}
			}
			// The point lies past the last header.
			if (colIndex < 0)
			{
				return false;
			}

			int groupBoxColHdrHeight = GetGroupBoxColHdrHeight();
			// The vertical band is fetched per position, so each header in the group box may sit
			// at its own height.
			int groupBoxColHdrY = GetGroupBoxColHdrY(groupColIndex, borderWidth);
			if (ptY >= groupBoxColHdrY && ptY < groupBoxColHdrY + groupBoxColHdrHeight)
			{
				groupIndex = groupColIndex;
				y = groupBoxColHdrY;
				height = groupBoxColHdrHeight;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Finds the group-box position before which an item placed at x would go, and in boundX
		/// the x of the middle of the gap there. A point goes before header i when it is left of
		/// that header's midpoint. Example: widths [50, 60], gap 6, relative x 30: 30 is not below
		/// 25, curX becomes 56, 30 is below 86, so the result is 1 and boundX is 53 plus border and
		/// padding.
		/// </summary>
		private int GetGroupIndexToInsert(Graphics g, int x, bool rightToLeft, out int boundX)
		{
			if (rightToLeft)
			{
				x = this.Width - x - 1;
			}

			int borderW = GetEffectiveBorderWidth();
			x -= borderW + fGroupBoxDrawPadding;

			AdjustGroupBoxColHdrWidths(g, true);

			if (GetGroupObjectColCount() == 0)
			{
				// With no grouped columns the position is 0 and the marker sits half a gap before
				// the padded start.
				boundX = borderW + fGroupBoxDrawPadding - fGroupBoxDrawColHdrDX / 2;
				if (rightToLeft)
				{
					boundX = this.Width - boundX - 1;
				}
				return 0;
			}

			int curX = 0;
			int i = 0;
			// When no midpoint is passed the loop ends with i equal to the header count, so boundX
			// falls in the gap after the last header.
			for (; i < fLastGroupObject.Count; i++)
			{
				int w = fGroupBoxColHdrWidths[i];
				if (x < curX + w / 2)
				{
					break;
				}
				curX += fGroupBoxDrawColHdrDX + w;
			}
			boundX = curX - fGroupBoxDrawColHdrDX / 2 + borderW + fGroupBoxDrawPadding;
			if (rightToLeft)
			{
				boundX = this.Width - boundX - 1;
			}
			return i;
		}

		/// <summary>
		/// Text area of a header cell with the image area removed as well.
		/// </summary>
		internal Rectangle GetColHdrTextAreaBounds(int rowIndex, int colIndex, bool colHdrInGroupBox)
		{
			return GetColHdrImageAndTextAreaBounds(rowIndex, colIndex, true, colHdrInGroupBox);
		}

		/// <summary>
		/// Builds the inner area of a header cell by shrinking its bounds step by step: grid lines,
		/// header cell indent from the header draw parameters, content indent, in-cell buttons, the
		/// sort mark, and, when excludeImageArea is set, the image. Style values come from the
		/// cell's own header style and the column's header style.
		/// </summary>
		private Rectangle GetColHdrImageAndTextAreaBounds(int rowIndex, int colIndex, bool excludeImageArea, bool colHdrInGroupBox)
		{
			CheckColHdrIndices(rowIndex, colIndex);

			bool rightToLeft = (this.RightToLeft == RightToLeft.Yes);

			int colOrder = GetColOrder(colIndex);
			iGColHdrData colHdr = GetColHdrDataInternal(rowIndex, colIndex);

			iGColHdrStyle colHdrStyle = colHdr.Style;
			iGColHdrStyle colColHdrStyle = GetColData(colIndex).ColHdrStyle;

			iGCellDrawType drawType = GetPropFromStyles_DrawType(colHdrStyle, null, colColHdrStyle);
			iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(colHdrStyle, null, colColHdrStyle);
			iGCellDrawFlags drawFlags = GetPropFromStyles_DrawFlags(colHdrStyle, null, colColHdrStyle);
			var dropDownControl = GetPropFromStyles_DropDownControl(colHdrStyle, null, colColHdrStyle);
			iGIndent contentIndent = GetPropFromStyles_ContentIndent(colHdrStyle, null, colColHdrStyle);

			// In right-to-left mode the content indent is translated so its left and right values
			// fit the mirrored layout.
			if (rightToLeft)
			{
				contentIndent = iGAligner.RtlTranslateIndent(contentIndent);
			}

			Rectangle colHdrBounds = GetColHdrBounds(rowIndex, colOrder);
			int x = colHdrBounds.X, y = colHdrBounds.Y, width = colHdrBounds.Width, height = colHdrBounds.Height;

			IiGControlPaint colHdrControlPaint;
			IiGControlPaint comboControlPaint;
			iGIndent colHdrCellIndent;
			bool headerHasBorder, comboRenderWithXPStyles;
			// Only the header cell indent and the header-border flag are used here; the border
			// flag makes the header grid line widths zero.
			GetHeaderDrawParams(true, out colHdrControlPaint, out comboControlPaint, out colHdrCellIndent, out headerHasBorder, out comboRenderWithXPStyles);
			ExcludeGridLinesFromColHdrBounds(rowIndex, colOrder, headerHasBorder, rightToLeft, ref x, ref width, ref height);

			// Each indent subtracts both of its sides from the size but moves the origin only by
			// its left and top sides.
			x += colHdrCellIndent.fLeft;
			width -= colHdrCellIndent.fLeft + colHdrCellIndent.fRight;
			y += colHdrCellIndent.fTop;
			height -= colHdrCellIndent.fTop + colHdrCellIndent.fBottom;

			x += contentIndent.fLeft;
			y += contentIndent.fTop;
			width -= contentIndent.fLeft + contentIndent.fRight;
			height -= contentIndent.fTop + contentIndent.fBottom;

			// Each in-cell button that will be drawn takes one button-sized cut from the area.
			if (ShowButtonsInCell(iGGridSection.Header, false, false, false))
			{
				if (ShouldDrawXButton(iGGridSection.Header, colHdrInGroupBox))
				{
					ExcludeCellButtonFromCellBounds(rightToLeft, ref x, ref width, ref height);
				}
				if (ShouldDrawComboButton(drawType, drawTypeFlags, dropDownControl))
				{
					ExcludeCellButtonFromCellBounds(rightToLeft, ref x, ref width, ref height);
				}
			}

			// A temporary Graphics, disposed by the using block, is needed to measure the sort
			// mark for the cell's font.
			using (Graphics g = CreateGraphics())
			{
				int sortIndex = GetColHdrSortIndexForDrawing(rowIndex, colIndex, false);
				Font cellFont = GetUniCellFont(iGGridSection.Header, rowIndex, colIndex, colHdrStyle, null, colColHdrStyle, iGControlState.Normal, false, false, false, false);
				SortInfoParams si = GetSortInfoParams(g, sortIndex, colHdrControlPaint, cellFont, colHdrStyle, colColHdrStyle, false, false);
				// In right-to-left mode the text area starts after the sort mark, so x moves by
				// its width; in both directions the width shrinks by it.
				if (rightToLeft)
				{
					x += si.WholeSize.Width;
				}
				width -= si.WholeSize.Width;
			}

			Rectangle textRect = new Rectangle(x, y, width, height);

			// A check-type cell skips the image lookup, and an image counts only when its index is
			// valid in the image list; otherwise an empty size is passed on.
			if (excludeImageArea)
			{
				Size imageSize = Size.Empty;
				if (drawType != iGCellDrawType.Check)
				{
					bool hasImage;
					ImageList imageList;
					int imageIndex;
					GetUniCellImageParamsInternal(iGGridSection.Header, rowIndex, colIndex, colHdr.Value, null, colHdr.ImageIndex, colHdrStyle, null, colColHdrStyle, drawType, drawTypeFlags,
						drawFlags, dropDownControl, out hasImage, out imageIndex, out imageList);
					if (hasImage && imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count)
					{
						imageSize = imageList.ImageSize;
					}
				}
				ContentAlignment imageAlign = GetPropFromStyles_ImageAlign(colHdrStyle, null, colColHdrStyle);
				textRect = GetCellTextRect(textRect, imageSize, imageAlign, colHdrStyle, null, colColHdrStyle, rightToLeft);
			}

			return textRect;
		}

		/// <summary>
		/// Removes the header grid lines from a cell: the vertical line comes off the width, and in
		/// right-to-left mode also moves x, while the horizontal line only reduces the height and
		/// leaves y unchanged.
		/// </summary>
		internal void ExcludeGridLinesFromColHdrBounds(int rowIndex, int colOrder, bool headerHasBorder, bool rightToLeft, ref int x, ref int width, ref int height)
		{
			int vGridLinesW = GetHeaderVGridLineWidth(colOrder, headerHasBorder);
			int hGridLinesW = GetHeaderHGridLineWidth(rowIndex, headerHasBorder);
			if (rightToLeft)
			{
				x = x + vGridLinesW;
			}
			width = width - vGridLinesW;
			height = height - hGridLinesW;
		}

		/// <summary>
		/// Returns the top of a header row. It starts at the bottom of the header area and
		/// subtracts the heights of visible rows 0 through rowIndex, so higher indices lie above
		/// lower ones. Example: border 1, header area height 40, two rows of 20: row 0 starts at 21
		/// and row 1 at 1.
		/// </summary>
		internal int HeaderRowToY(int rowIndex)
		{
			int y = GetEffectiveBorderWidth() + GetHeaderAreaHeight();
			{
				iGHdrRowData headerRow;
				// Row rowIndex itself is included so the result is its top edge; hidden rows take
				// no space.
				for (int i = 0; i <= rowIndex; i++)
				{
					headerRow = fHeaderRows[i];
					if (headerRow.Visible)
					{
						y -= headerRow.Height;
					}
				}
			}
			return y;
		}

		/// <summary>
		/// Finds the header row under y, walking from the top row (highest index) downward below
		/// the group box. Example: border 1, group box height 0, rows [20, 20], y 25: row 1 ends at
		/// 21, row 0 ends at 41, so row 0 matches with rowY 21, as HeaderRowToY gives. Hidden rows
		/// are skipped, and a point above the start or below the last row returns false.
		/// </summary>
		internal bool GetHeaderRowFromY(int y, out int rowIndex, out int rowY, out int rowHeight)
		{
			int lastY = GetEffectiveBorderWidth() + GetGroupBoxHeight();
			if (y >= lastY)
			{
				for (int headerRowIdx = fHeaderRowCount - 1; headerRowIdx >= 0; headerRowIdx--)
				{
					iGHdrRowData headerRow = fHeaderRows[headerRowIdx];
					if (headerRow.Visible)
					{
						lastY += headerRow.Height;
						if (lastY > y)
						{
							rowIndex = headerRowIdx;
							rowHeight = headerRow.Height;
							rowY = lastY - rowHeight;
							return true;
						}
					}
				}
			}
			// All outputs are zero on a miss.
			rowIndex = rowY = rowHeight = 0;
			return false;
		}

		/// <summary>
		/// Hit-tests a single header cell without regard to merging; lastOffset and the
		/// last-visible-column flag come from GetColFromXInternal.
		/// </summary>
		private bool GetColHdrFromPointNoMerge(int ptX, int ptY, out int rowIndex, out int colOrder, out int x, out int y, out int width, out int height,
			int lastOffset, bool rightToLeft, out bool isLastVisibleCol)
		{
			isLastVisibleCol = false;
			if (!GetHeaderRowFromY(ptY, out rowIndex, out y, out height))
			{
				// GetHeaderRowFromY has already zeroed the row outputs on a miss.
				colOrder = width = x = 0;
				return false;
			}
			return GetColFromXInternal(ptX, 0, true, out colOrder, out x, out width, lastOffset, rightToLeft, out isLastVisibleCol);
		}

		/// <summary>
		/// Public form of the header hit test that reports a column index; on a miss colIndex holds
		/// the column order value produced by the failed lookup.
		/// </summary>
		internal bool GetColHdrFromPoint(int ptX, int ptY, out int rowIndex, out int rowCount, out int colIndex, out int colCount, out Rectangle bounds)
		{
			int colOrder;
			bool res = GetColHdrFromPointInternal(ptX, ptY, out rowIndex, out rowCount, out colOrder, out colCount, out bounds);
			if (res)
			{
				// Converts the column order, as left by the span lookup, into the column index of
				// the header cell.
				colIndex = GetColIndexOfColHdr(false, false, rowIndex, colOrder);
				return res;
			}
			else
			{
				colIndex = colOrder;
				return res;
			}
		}

		private bool GetColHdrFromPointInternal(int ptX, int ptY, out int rowIndex, out int rowCount, out int colOrder, out int colCount, out Rectangle bounds)
		{
			int x, y, width, height;
			bool rightToLeft = (this.RightToLeft == RightToLeft.Yes);
			bool isLastVisibleCol;
			if (!GetColHdrFromPointNoMerge(ptX, ptY, out rowIndex, out colOrder, out x, out y, out width, out height, 0, rightToLeft, out isLastVisibleCol))
			{
				rowCount = colCount = 0;
				bounds = Rectangle.Empty;
				return false;
			}
			// Widens the single-cell hit to the full merged cell and reports its row and column
			// span.
			Span__GetMergedCellBounds(iGGridSection.Header, ref rowIndex, out rowCount, ref colOrder, out colCount, ref x, ref y, ref width, ref height, rightToLeft);
			bounds = new Rectangle(x, y, width, height);
			return true;
		}

		/// <summary>
		/// Computes the bounds of a header cell from its column order: x from ColToX, width from
		/// the column when visible, y from HeaderRowToY, height from the row when visible, and
		/// finally the merged-cell extent. A hidden column or row keeps its position but gets zero
		/// width or height.
		/// </summary>
		internal Rectangle GetColHdrBounds(int rowIndex, int colOrder)
		{
			CheckColHdrIndices(rowIndex, colOrder);

			bool rightToLeft = (this.RightToLeft == RightToLeft.Yes);
			bool isFirstVisibleCol;
			int x = ColToX(colOrder, rightToLeft, true, out isFirstVisibleCol);

			// fColIdxFromOrd maps a display order to the column index used by fColDatas.
			int colIndex = fColIdxFromOrd[colOrder];

			iGColData colData = fColDatas[colIndex];
			int width;
			if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
			{
				width = colData.Width;
			}
			else
			{
				width = 0;
			}

			// The first visible column also holds the indentation for group levels, so it widens;
			// in right-to-left mode x also moves left by that width unless ColToX reported the
			// column as the first visible one.
			if (Span__IsCellInFirstVisibleCol(iGGridSection.Header, rowIndex, colOrder))
			{
				int extraWidth = GetGroupLevelsExtraWidth();
				width += extraWidth;
				if (rightToLeft && !isFirstVisibleCol)
				{
					x -= extraWidth;
				}
			}

			// The top comes from the same bottom-up stacking used for hit tests.
			int y = HeaderRowToY(rowIndex);
			iGHdrRowData headerRow = fHeaderRows[rowIndex];
			int height;
			if (headerRow.Visible)
			{
				height = headerRow.Height;
			}
			else
			{
				height = 0;
			}

			int rowCount, colCount;
			Span__GetMergedCellBounds(iGGridSection.Header, ref rowIndex, out rowCount, ref colOrder, out colCount, ref x, ref y, ref width, ref height, rightToLeft);
			return new Rectangle(x, y, width, height);
		}

		/// <summary>
		/// Row header bounds for a row: its left edge comes from the row header area and its width
		/// from the row header; a row that is not visible keeps the y from RowToY but gets zero
		/// height.
		/// </summary>
		internal Rectangle GetRowHdrBounds(int rowIndex)
		{
			CheckRowIndex(rowIndex);

			int height;
			iGRowData rowData = GetRowDataInternal(rowIndex);
			// A row counts as visible only by combining its own flag, its parent's expanded state
			// and its filter state.
			if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
			{
				height = rowData.Height;
			}
			else
			{
				height = 0;
			}

			return new Rectangle(GetRowHeaderAreaLeft(), RowToY(rowIndex), fRowHeader.EffectiveWidth(), height);
		}
	#endregion

	#region Footer row methods

		internal Rectangle GetFooterCellTextAreaBounds(int rowIndex, int colIndex)
		{
			return GetFooterCellImageAndTextAreaBounds(rowIndex, colIndex, true);
		}

		/// <summary>
		/// Like the header version but for footer cells: styles come from the footer cell and the
		/// column's cell style, and no header cell indent, in-cell buttons or sort mark are
		/// removed.
		/// </summary>
		private Rectangle GetFooterCellImageAndTextAreaBounds(int rowIndex, int colIndex, bool excludeImageArea)
		{
			bool rightToLeft = (this.RightToLeft == RightToLeft.Yes);
			int colOrder = GetColOrder(colIndex);
			iGFooterCellData cell = GetFooterCellDataInternal(rowIndex, colIndex);
			iGCellStyle colCellStyle = GetColData(colIndex).CellStyle;
			iGCellDrawType drawType = GetPropFromStyles_DrawType(cell.Style, null, colCellStyle);
			iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cell.Style, null, colCellStyle);
			iGCellDrawFlags drawFlags = GetPropFromStyles_DrawFlags(cell.Style, null, colCellStyle);
			var dropDownControl = GetPropFromStyles_DropDownControl(cell.Style, null, colCellStyle);
			iGIndent contentIndent = GetPropFromStyles_ContentIndent(cell.Style, null, colCellStyle);

			if (rightToLeft)
			{
				contentIndent = iGAligner.RtlTranslateIndent(contentIndent);
			}

			Rectangle cellBounds = GetFooterCellBounds(rowIndex, colOrder);
			int x = cellBounds.X, y = cellBounds.Y, width = cellBounds.Width, height = cellBounds.Height;
			// Footer grid lines are taken off the top and the far side before the content indent
			// is applied.
			ExcludeGridLinesFromFooterCellBounds(rowIndex, colOrder, rightToLeft, ref x, ref y, ref width, ref height);

			x += contentIndent.fLeft;
			y += contentIndent.fTop;
			width -= contentIndent.fLeft + contentIndent.fRight;
			height -= contentIndent.fTop + contentIndent.fBottom;

			Rectangle textRect = new Rectangle(x, y, width, height);

			if (excludeImageArea)
			{
				Size imageSize = Size.Empty;
				if (drawType != iGCellDrawType.Check)
				{
					bool hasImage;
					int imageIndex;
					ImageList imageList;
					GetUniCellImageParamsInternal(iGGridSection.Footer, rowIndex, colIndex, cell.Value, cell.AuxValue, cell.ImageIndex, cell.Style, null, colCellStyle, drawType, drawTypeFlags,
						drawFlags, dropDownControl, out hasImage, out imageIndex, out imageList);
					if (hasImage && imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count)
					{
						imageSize = imageList.ImageSize;
					}
				}
				ContentAlignment imageAlign = GetPropFromStyles_ImageAlign(cell.Style, null, colCellStyle);
				textRect = GetCellTextRect(textRect, imageSize, imageAlign, cell.Style, null, colCellStyle, rightToLeft);
			}

			return textRect;
		}

		/// <summary>
		/// Removes grid lines from a footer cell: row 0 uses the footer separating line width and
		/// other rows the horizontal grid line width, taken here without a visibility check. Unlike
		/// header cells, the horizontal line lies on top, so y moves down by it as well.
		/// </summary>
		internal void ExcludeGridLinesFromFooterCellBounds(int rowIndex, int colOrder, bool rightToLeft, ref int x, ref int y, ref int width, ref int height)
		{
			int vGridLinesW = GetColVGridLineWidth(colOrder, iGColDisposition.Normal, false);
			int hGridLinesW = rowIndex == 0 ? fFooterSeparatingLine.Width : fHGridLinesStyle.Width;
			if (rightToLeft)
			{
				x = x + vGridLinesW;
			}
			width = width - vGridLinesW;
			y = y + hGridLinesW;
			height = height - hGridLinesW;
		}

		/// <summary>
		/// Returns the top of a footer row. It starts at the bottom inner edge, above the
		/// horizontal scroll bar when shown, and subtracts visible rows from the last one down to
		/// rowIndex, so row 0 is the topmost footer row. Example: Height 300, border 1, scroll bar
		/// 17: start 282, rows [20, 20] put row 1 at 262 and row 0 at 242.
		/// </summary>
		internal int FooterRowToY(int rowIndex)
		{
			int y = Height - GetEffectiveBorderWidth();
			if (fHScrollBar.Visible)
			{
				y -= fHScrollBar.Height;
			}
			{
				iGFooterRowData footerRow;
				for (int i = fFooterRowCount - 1; rowIndex <= i; i--)
				{
					footerRow = fFooterRows[i];
					if (footerRow.Visible)
					{
						y -= footerRow.Height;
					}
				}
			}
			return y;
		}

		/// <summary>
		/// Footer counterpart of GetColHdrBounds: the same width, group-level widening and merge
		/// handling, with y from FooterRowToY.
		/// </summary>
		internal Rectangle GetFooterCellBounds(int rowIndex, int colOrder)
		{
			CheckFooterCellIndices(rowIndex, colOrder);

			bool rightToLeft = (this.RightToLeft == RightToLeft.Yes);
			bool isFirstVisibleCol;
			int x = ColToX(colOrder, rightToLeft, true, out isFirstVisibleCol);

			int colIndex = fColIdxFromOrd[colOrder];
			iGColData colData = fColDatas[colIndex];
			int width;
			if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
			{
				width = colData.Width;
			}
			else
			{
				width = 0;
			}

			// The first visible column also holds the group-level indentation here, as for header
			// cells.
			if (Span__IsCellInFirstVisibleCol(iGGridSection.Footer, rowIndex, colOrder))
			{
				int extraWidth = GetGroupLevelsExtraWidth();
				width += extraWidth;
				if (rightToLeft && !isFirstVisibleCol)
				{
					x -= extraWidth;
				}
			}

			int y = FooterRowToY(rowIndex);
			iGFooterRowData footerRow = fFooterRows[rowIndex];
			int height;
			if (footerRow.Visible)
			{
				height = footerRow.Height;
			}
			else
			{
				height = 0;
			}

			int rowCount, colCount;
			Span__GetMergedCellBounds(iGGridSection.Footer, ref rowIndex, out rowCount, ref colOrder, out colCount, ref x, ref y, ref width, ref height, rightToLeft);
			return new Rectangle(x, y, width, height);
		}

		/// <summary>
		/// Finds the footer row under y, walking upward from the bottom inner edge. Example: start
		/// 282, rows [20, 20], y 250: row 1 begins at 262, still below y; row 0 begins at 242, at
		/// or above y, so row 0 matches with rowY 242. A point in the border or scroll bar area, or
		/// above all footer rows, returns false with zero outputs.
		/// </summary>
		internal bool GetFooterRowFromY(int y, out int rowIndex, out int rowY, out int rowHeight)
		{
			int footerRowStartY = Height - GetEffectiveBorderWidth();
			if (fHScrollBar.Visible)
			{
				footerRowStartY -= fHScrollBar.Height;
			}
			if (y < footerRowStartY)
			{
				int lastY = footerRowStartY;
				for (int footerRowIdx = fFooterRowCount - 1; footerRowIdx >= 0; footerRowIdx--)
				{
					iGFooterRowData footerRow = fFooterRows[footerRowIdx];
					if (footerRow.Visible)
					{
						lastY -= footerRow.Height;
						if (lastY <= y)
						{
							rowIndex = footerRowIdx;
							rowHeight = footerRow.Height;
							rowY = lastY;
							return true;
						}
					}
				}
			}
			rowIndex = rowY = rowHeight = 0;
			return false;
		}

		/// <summary>
		/// Hit-tests a single footer cell without regard to merging, in the same row-then-column
		/// order as the header version.
		/// </summary>
		private bool GetFooterCellFromPointNoMerge(int ptX, int ptY, out int rowIndex, out int colOrder, out int x, out int y, out int width, out int height,
			int lastOffset, bool rightToLeft, out bool isLastVisibleCol)
		{
			isLastVisibleCol = false;
			if (!GetFooterRowFromY(ptY, out rowIndex, out y, out height))
			{
				colOrder = width = x = 0;
				return false;
			}
			return GetColFromXInternal(ptX, 0, true, out colOrder, out x, out width, lastOffset, rightToLeft, out isLastVisibleCol);
		}

		/// <summary>
		/// Widens the footer hit to the full merged cell, as for headers.
		/// </summary>
		private bool GetFooterCellFromPointInternal(int ptX, int ptY, out int rowIndex, out int rowCount, out int colOrder, out int colCount, out Rectangle bounds)
		{
			int x, y, width, height;
			bool rightToLeft = (this.RightToLeft == RightToLeft.Yes);
			bool isLastVisibleCol;
			if (!GetFooterCellFromPointNoMerge(ptX, ptY, out rowIndex, out colOrder, out x, out y, out width, out height, 0, rightToLeft, out isLastVisibleCol))
			{
				rowCount = colCount = 0;
				bounds = Rectangle.Empty;
				return false;
			}
			Span__GetMergedCellBounds(iGGridSection.Footer, ref rowIndex, out rowCount, ref colOrder, out colCount, ref x, ref y, ref width, ref height, rightToLeft);
			bounds = new Rectangle(x, y, width, height);
			return true;
		}

		/// <summary>
		/// Public footer hit test; on a miss colIndex holds the column order value from the failed
		/// lookup.
		/// </summary>
		internal bool GetFooterCellFromPoint(int ptX, int ptY, out int rowIndex, out int rowCount, out int colIndex, out int colCount, out Rectangle bounds)
		{
			int colOrder;
			bool res = GetFooterCellFromPointInternal(ptX, ptY, out rowIndex, out rowCount, out colOrder, out colCount, out bounds);
			if (res)
			{
				colIndex = GetColIndexOfFooterCell(false, false, rowIndex, colOrder);
				return res;
			}
			else
			{
				colIndex = colOrder;
				return res;
			}
		}
	#endregion

	#region Grid lines methods

		/// <summary>
		/// Builds drawing data for a grid line style. When the line is not visible the default
		/// values are returned and no Pen is made. PenOffset is half the width rounded up: width 1
		/// gives 1, 2 gives 1, 3 gives 2. Only a solid line one pixel wide gets PenExtra -1.
		/// </summary>
		internal GridLineParams GetGridLineStyleParams(iGPenStyle gridLineStyle, iGOrientation? orientationToCheck)
		{
			GridLineParams p = new GridLineParams();
			p.Visible = IsGridLineVisible(gridLineStyle, orientationToCheck);
			if (p.Visible)
			{
				p.Width = gridLineStyle.Width;
				p.Pen = new Pen(gridLineStyle.Color, gridLineStyle.Width);
				p.Pen.DashStyle = gridLineStyle.DashStyle;
				p.PenOffset = (gridLineStyle.Width + 1) / 2;
				if (gridLineStyle.Width == 1 && gridLineStyle.DashStyle == DashStyle.Solid)
				{
					p.PenExtra = -1;
				}
			}
			return p;
		}

		/// <summary>
		/// A line with zero or negative width is never visible; with an orientation it also needs
		/// the matching flag in fGridLinesMode, and without one the width alone decides.
		/// </summary>
		internal bool IsGridLineVisible(iGPenStyle gridLineStyle, iGOrientation? orientationToCheck)
		{
			if (gridLineStyle.Width <= 0)
			{
				return false;
			}
			if (orientationToCheck.HasValue)
			{
				switch (orientationToCheck.Value)
				{
					case iGOrientation.Vertical:
						return (fGridLinesMode & iGGridLinesMode.Vertical) != 0;
					case iGOrientation.Horizontal:
						return (fGridLinesMode & iGGridLinesMode.Horizontal) != 0;
				}
			}
			return true;
		}

		/// <summary>
		/// Width of the horizontal line below a cell row, chosen in priority order: frozen-rows
		/// separator, group-row line, last-row line, ordinary line. The frozen and last-row cases
		/// do not apply when aboveRowText is set. Callers looping over rows can pass the frozen row
		/// and next-group values to avoid computing them per call.
		/// </summary>
		private int GetCellHGridLineWidth(int rowIndex, bool isGroupRow, bool aboveRowText, int? lastVisibleFrozenRowIndex = null, bool? isNextVisibleRowGroup = null)
		{
			if (!lastVisibleFrozenRowIndex.HasValue)
			{
				lastVisibleFrozenRowIndex = GetLastVisibleFrozenRowIndex();
			}
			if (!isNextVisibleRowGroup.HasValue)
			{
				isNextVisibleRowGroup = IsNextVisibleRowGroup(rowIndex);
			}
			if (!aboveRowText && (rowIndex == lastVisibleFrozenRowIndex))
			{
				return fFrozenRowsSeparatingLineStyle.Width;
			}
			if (isGroupRow || isNextVisibleRowGroup.Value)
			{
				return fGroupRowsGridLinesStyle.Width;
			}
			if (!aboveRowText && rowIndex == fLastVisibleRowIndex)
			{
				return fHLastRowGridLineStyle.Width;
			}
			return fHGridLinesStyle.Width;
		}

		/// <summary>
		/// Convenience overload that computes the last visible frozen column and the row-text end
		/// column itself.
		/// </summary>
		private int GetColVGridLineWidth(int colOrder, iGColDisposition disposition, bool isGroupRow)
		{
			return GetColVGridLineWidth(colOrder, GetLastVisibleFrozenColOrder(), disposition, isGroupRow, GetRowTextEndVisibleColOrder());
		}

		/// <summary>
		/// The last-column line wins for the last visible column, for group rows, and for row-text
		/// cells whose span ends at the last visible column; next comes the frozen-columns
		/// separator, then the ordinary vertical line.
		/// </summary>
		private int GetColVGridLineWidth(int colOrder, int lastVisibleFrozenColOrder, iGColDisposition disposition, bool isGroupRow, int rowTextVisibleEndColOrder)
		{
			if (fColIdxFromOrd[colOrder] == fLastVisibleColIndex || isGroupRow || (disposition == iGColDisposition.RowText && fColIdxFromOrd[rowTextVisibleEndColOrder] == fLastVisibleColIndex))
			{
				return fVLastColGridLineStyle.Width;
			}
			if (colOrder == lastVisibleFrozenColOrder)
			{
				return fFrozenColsSeparatingLineStyle.Width;
			}
			return fVGridLinesStyle.Width;
		}

		/// <summary>
		/// Picks visibility and width of a vertical line with the same priority as above: last
		/// visible column, then last frozen column, then ordinary; the caller supplies the
		/// visibility flags.
		/// </summary>
		private void GetColVGridLineWidthAndVisible(bool lastVisibleCol, bool lastVisibleFrozenCol, bool drawVerticalLastCol, bool drawVerticalFrozenSeparating, bool drawVerticalLines,
			// out params:
			out bool visible, out int width)
		{
			if (lastVisibleCol)
			{
				visible = drawVerticalLastCol;
				width = fVLastColGridLineStyle.Width;
			}
			else if (lastVisibleFrozenCol)
			{
				visible = drawVerticalFrozenSeparating;
				width = fFrozenColsSeparatingLineStyle.Width;
			}
			else
			{
				visible = drawVerticalLines;
				width = fVGridLinesStyle.Width;
			}
		}

		/// <summary>
		/// Width of the horizontal line under a header row: zero when the header draws its own
		/// border; row 0 uses the header separating line when it is visible; other rows use the
		/// header horizontal grid line width.
		/// </summary>
		private int GetHeaderHGridLineWidth(int rowIndex, bool? headerHasBorder)
		{
			// When the caller does not know the border flag, it is read from the header draw
			// parameters.
			if (!headerHasBorder.HasValue)
			{
				IiGControlPaint colHdrControlPaint, comboControlPaint;
				iGIndent colHdrCellIndent;
				bool hasBorder, comboRenderWithXPStyles;
				GetHeaderDrawParams(true, out colHdrControlPaint, out comboControlPaint, out colHdrCellIndent, out hasBorder, out comboRenderWithXPStyles);
				headerHasBorder = hasBorder;
			}
			if (headerHasBorder.Value)
			{
				return 0;
			}
			if (rowIndex == 0)
			{
				if (IsGridLineVisible(fHeaderSeparatingLine, null))
				{
					return fHeaderSeparatingLine.Width;
				}
			}
			return fHeaderHGridLinesStyle.Width;
		}

		/// <summary>
		/// Convenience overload that resolves the frozen separator visibility and last frozen
		/// column itself.
		/// </summary>
		private int GetHeaderVGridLineWidth(int colOrder, bool? headerHasBorder)
		{
			bool drawFrozenCol = IsGridLineVisible(fFrozenColsSeparatingLineStyle, iGOrientation.Vertical);
			int lastVisibleFrozenColOrder = GetLastVisibleFrozenColOrder();
			return GetHeaderVGridLineWidth(colOrder, drawFrozenCol, lastVisibleFrozenColOrder, headerHasBorder);
		}

		/// <summary>
		/// Width of the vertical line right of a header cell: zero with a header border, the frozen
		/// separator width for the last frozen column when that separator is drawn, otherwise the
		/// header vertical grid line width.
		/// </summary>
		private int GetHeaderVGridLineWidth(int colOrder, bool drawFrozenColsSeparatingLine, int lastVisibleFrozenColOrder, bool? headerHasBorder)
		{
			if (!headerHasBorder.HasValue)
			{
				IiGControlPaint colHdrControlPaint, comboControlPaint;
				iGIndent colHdrCellIndent;
				bool hasBorder, comboRenderWithXPStyles;
				GetHeaderDrawParams(true, out colHdrControlPaint, out comboControlPaint, out colHdrCellIndent, out hasBorder, out comboRenderWithXPStyles);
				headerHasBorder = hasBorder;
			}
			if (headerHasBorder.Value)
			{
				return 0;
			}
			if (drawFrozenColsSeparatingLine && colOrder == lastVisibleFrozenColOrder)
			{
				return fFrozenColsSeparatingLineStyle.Width;
			}
			return fHeaderVGridLinesStyle.Width;
		}

		/// <summary>
		/// Row 0 uses the footer separating line when it is visible; all other cases use the body's
		/// horizontal grid line width.
		/// </summary>
		private int GetFooterHGridLinesWidth(int rowIndex)
		{
			if (rowIndex == 0)
			{
				if (IsGridLineVisible(fFooterSeparatingLine, null))
				{
					return fFooterSeparatingLine.Width;
				}
			}
			return fHGridLinesStyle.Width;
		}
	#endregion

	#region Sorting methods

		/// <summary>
		/// Grouping takes precedence: a column's group order is used when set, and only then its
		/// order in the sort object.
		/// </summary>
		private iGSortOrder GetColSortOrder(int colIndex)
		{
			if (fLastGroupObject != null)
			{
				iGSortOrder order = fLastGroupObject.fParams[colIndex].SortOrder;
				if (order != iGSortOrder.None)
				{
					return order;
				}
			}
			if (fSortObject != null)
			{
				return fSortObject.fParams[colIndex].SortOrder;
			}
			return iGSortOrder.None;
		}

		/// <summary>
		/// Same precedence as GetColSortOrder, applied to the sort type.
		/// </summary>
		private iGSortType GetColSortType(int colIndex)
		{
			if (fLastGroupObject != null)
			{
				iGSortType sortType = fLastGroupObject.fParams[colIndex].SortType;
				if (sortType != iGSortType.None)
				{
					return sortType;
				}
			}
			if (fSortObject != null)
			{
				return fSortObject.fParams[colIndex].SortType;
			}
			return iGSortType.None;
		}

		/// <summary>
		/// Counts columns that are sorted but not grouped; without grouping that is the whole sort
		/// object count.
		/// </summary>
		private int GetSortedNotGroupedColCount()
		{
			if (fSortObject == null)
			{
				return 0;
			}
			if (fLastGroupObject == null)
			{
				return fSortObject.Count;
			}
			int sortedNotGroupedColCount = 0;
			for (int i = 0; i < fColCount; i++)
			{
				if (fSortObject.fParams[i].SortOrder != iGSortOrder.None && fLastGroupObject.fParams[i].SortOrder == iGSortOrder.None)
				{
					sortedNotGroupedColCount += 1;
				}
			}
			return sortedNotGroupedColCount;
		}

		/// <summary>
		/// Sort index only, with the sorted-but-not-grouped count computed here.
		/// </summary>
		private int GetColHdrSortIndexForDrawing(int rowIndex, int colIndex, bool isGroupBox)
		{
			return GetColHdrSortIndexForDrawing(rowIndex, colIndex, isGroupBox, GetSortedNotGroupedColCount());
		}

		private int GetColHdrSortIndexForDrawing(int rowIndex, int colIndex, bool isGroupBox, int sortedNotGroupedColCount)
		{
			iGSortOrder sortOrder_;
			int sortIndex;
			GetColHdrSortInfoForDrawing(rowIndex, colIndex, isGroupBox, sortedNotGroupedColCount, out sortOrder_, out sortIndex);
			return sortIndex;
		}

		private void GetColHdrSortInfoForDrawing(int rowIndex, int colIndex, bool isGroupBox, out iGSortOrder sortOrder, out int sortIndex)
		{
			GetColHdrSortInfoForDrawing(rowIndex, colIndex, isGroupBox, GetSortedNotGroupedColCount(), out sortOrder, out sortIndex);
		}

		/// <summary>
		/// For a merged header the span counts include the cell itself, so 1 and 1 mean no merge. A
		/// merged header shows a sort mark only when every visible column in its span has the same
		/// sort order, and then the index is 0; otherwise the order is None and the index -1.
		/// Example: a span over two ascending columns gives Ascending and 0; ascending with
		/// descending gives None and -1.
		/// </summary>
		private void GetColHdrSortInfoForDrawing(int rowIndex, int colIndex, bool isGroupBox, int sortedNotGroupedColCount, out iGSortOrder sortOrder, out int sortIndex)
		{
			if (isGroupBox)
			{
				// Spanning cells does not apply to col headers as they are displayed
				// in the group box
				GetColSortInfoNoMerge(colIndex, isGroupBox, sortedNotGroupedColCount, out sortOrder, out sortIndex);
			}
			else
			{
				// Take spanning cells into account
				int cellSpanNear = Span__GetSpanColsNear(iGGridSection.Header, rowIndex, colIndex);
				int cellSpanFar = Span__GetSpanColsFar(iGGridSection.Header, rowIndex, colIndex);
				if (cellSpanNear == 1 && cellSpanFar == 1)
				{
					GetColSortInfoNoMerge(colIndex, isGroupBox, sortedNotGroupedColCount, out sortOrder, out sortIndex);
				}
				else
				{
					sortOrder = iGSortOrder.None;
					int colOrder = GetColOrder(colIndex);
					for (int orderIndex = colOrder - cellSpanNear + 1; orderIndex <= colOrder + cellSpanFar - 1; orderIndex++)
					{
						int idx = GetColIndex(orderIndex);
						if (IsColVisible(idx))
						{
							if (sortOrder == iGSortOrder.None)
							{
								sortOrder = GetColSortOrder(idx);
								if (sortOrder == iGSortOrder.None)
								{
									break;
								}
							}
							else
							{
								if (GetColSortOrder(idx) != sortOrder)
								{
									sortOrder = iGSortOrder.None;
									break;
								}
							}
						}
					}
					sortIndex = sortOrder == iGSortOrder.None ? -1 : 0;
				}
			}
		}

		/// <summary>
		/// Sort mark number for one column. A grouped column in the group box gets 0; in the header
		/// its group index is lowered for each lower-indexed grouped column that is not shown.
		/// Example: grouped A(0, shown), B(1, hidden), C(2, shown) and nothing else sorted: C gives
		/// 2 - 1 = 1, then 2 because two sorted columns show; A becomes 1. Numbers are shifted up
		/// by one only when more than one sorted column is displayed, so a single sorted column
		/// shows 0.
		/// </summary>
		private void GetColSortInfoNoMerge(int colIndex, bool isGroupBox, int sortedNotGroupedColCount, out iGSortOrder sortOrder, out int sortIndex)
		{
			sortIndex = -1;
			sortOrder = iGSortOrder.None;
			if (fLastGroupObject != null)
			{
				iGColSortParams groupParams = fLastGroupObject.fParams[colIndex];
				if (groupParams.SortOrder != iGSortOrder.None)
				{
					if (isGroupBox)
					{
						sortIndex = 0;
						sortOrder = groupParams.SortOrder;
						return;
					}

					// take hidden and non-displayed in group box into account
					int gSortIndex = groupParams.SortIndex;
					sortIndex = gSortIndex;
					sortOrder = groupParams.SortOrder;

					int count = 0;
					for (int i = 0; i < fColCount; i++)
					{
						if (fLastGroupObject.fParams[i].SortOrder != iGSortOrder.None)
						{
							if (fColDatas[i].ShowWhenGrouped)
							{
								count += 1;
							}
							else if (fLastGroupObject.fParams[i].SortIndex < gSortIndex)
							{
								sortIndex -= 1;
							}
						}
					}
					if (count + sortedNotGroupedColCount > 1)
					{
						sortIndex += 1;
					}
					return;
				}
			}

			if (fSortObject != null)
			{
				iGColSortParams sortParams = fSortObject.fParams[colIndex];

				sortIndex = sortParams.SortIndex;
				sortOrder = sortParams.SortOrder;
				if (fLastGroupObject != null && sortIndex > 0)
				{
					// Keeps the original index for comparisons while sortIndex is being lowered.
					int sortIndex2 = sortIndex;
					// decrement sort index if the sort index of preceding columns
					// that were grouped by has a lower than this column, to regain
					// original sort indexes
					for (int i = 0; i < fColCount; i++)
					{
						if (fSortObject.fParams[i].SortOrder != iGSortOrder.None && fLastGroupObject.fParams[i].SortOrder != iGSortOrder.None && fSortObject.fParams[i].SortIndex < sortIndex2)
						{
							sortIndex -= 1;
						}
					}
				}
				// A negative sortIndex means the column is not sorted, so no offsets are added.
				if (sortIndex >= 0)
				{
					// Shown grouped columns are numbered first, so each one pushes this column's
					// number up by one. Example: sort A(0, grouped and shown), D(1): D drops to 0,
					// rises to 1 for A, then to 2 since two columns are marked.
					long groupCount = 0;
					if (fLastGroupObject != null)
					{
						for (int i = 0; i < fColCount; i++)
						{
							if (fLastGroupObject.fParams[i].SortOrder != iGSortOrder.None && fColDatas[i].ShowWhenGrouped)
							{
								groupCount += 1;
								sortIndex += 1;
							}
						}
					}

					if (groupCount + sortedNotGroupedColCount > 1)
					{
						sortIndex += 1;
					}
				}
			}
		}

		//	determine if sorting should happen
		internal bool NeedIndexAdjustAfterValueChange(int rowIndex, int colIndex, iGSortType valueType)
		{
			// No re-sorting while grouped rows exist or when the grid does not stay sorted; frozen
			// rows and rows marked unsortable are also left in place.
			if (!fStaySorted || fGroupRowCount > 0)
			{
				return false;
			}
			if (rowIndex < fFrozenRowCount && !fSortFrozenRows)
			{
				return false;
			}
			if (!GetRowDataInternal(rowIndex).Sortable)
			{
				return false;
			}
			bool wildcardIndexCheck;
			// A column index of -1 checks every column in turn and stops at the first whose sort
			// type matches.
			if (colIndex == -1)
			{
				colIndex = 0;
				wildcardIndexCheck = true;
			}
			else
			{
				wildcardIndexCheck = false;
			}
			do
			{
				iGSortType sortType = GetColSortType(colIndex);
				// Matches when every flag of the column's sort type is present in valueType.
				if ((valueType & sortType) == sortType)
				{
					return true;
				}
				if (!wildcardIndexCheck)
				{
					break;
				}
				colIndex += 1;
			}
			while (colIndex < fColCount);
			return false;
		}
	#endregion
	}
}
