/*
 * Maintains cell merging and the column structure of the grid. Span setters check a request
 * against the grid size, the frozen edge, existing merges, group rows and the row-text band. They
 * then write the root cell's span and mark each covered cell with negative offsets back to the
 * root, keeping the merge counters and fMergedCells in step. Each column has a fixed index and a
 * separate display order, held in fColIdxFromOrd. Moving columns permutes that array after
 * remapping merged header spans, and adding columns widens every per-column array, renumbers
 * indices and notifies dependent objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
	#region Grid

	public partial class iGrid : Control, ISupportInitialize
	{
		#region Multi-Level Structures

		#region Cell Spans

		/// <summary>
		/// Validates a new column span for the root cell at (rowIndex, colIndex) before
		/// SetCellSpanColsCore writes it. Spans run across display orders, not indices, so every
		/// neighbour is looked up through fColIdxFromOrd. A cell whose SpanCols or SpanRows is
		/// below 1 is covered by another merge and cannot become a root.
		/// </summary>
		void CheckCellSpanColsValueCanSet(int rowIndex, int colIndex, int value)
		{
			int colOrder = this.GetColOrder(colIndex);
			iGCellData cell = this.GetCellDataInternal(rowIndex, colIndex);

			// The last covered order must exist: with 6 columns, order 4 and value 3 would end at
			// order 6 and fail. A span also may not start inside the frozen columns and end
			// outside them.
			if(colOrder + value - 1 >= fColCount)
				throw new ArgumentException("Invalid column index or count");
			else if(cell.SpanCols < 1 || cell.SpanRows < 1)
				throw new ArgumentException("Merged cells cannot overlap");
			else if(fFrozenColCount > 1 && value > 1 && colOrder < fFrozenColCount && colOrder + value - 1 >= fFrozenColCount)
				throw new ArgumentException("Frozen area edge cannot break merged cells");

			// Only the newly covered orders, SpanCols..value-1 after the root, are checked, across
			// every row the merge already covers; shrinking skips this because cells only leave
			// the merge.
			if(value > 1 && value > cell.SpanCols)
			{
				for(int j = cell.SpanCols; j < value; j++)
					for(int i = 0; i < cell.SpanRows; i++)
					{
						iGCellData other = this.GetCellDataInternal(rowIndex + i, this.fColIdxFromOrd[colOrder + j]);
						if(other.SpanCols != 1 || other.SpanRows != 1)
							throw new ArgumentException("Merged cells cannot overlap");
					}
			}

			// A multi-column span must not cross either edge of the row-text band. It may lie
			// wholly inside or wholly outside the band. It may not start before the first band
			// order while reaching it, nor start at or before the last band order while reaching
			// past it.
			if(value > 1 && this.IsRowTextDisplayed())
			{
				int spanEndCol = colOrder + value - 1;
				if(colOrder < this.fRowTextStartColNear && this.fRowTextStartColNear <= spanEndCol)
					throw new ArgumentException("Row text cells and merged cells cannot overlap");

				int rowTextEndCol = this.GetRowTextEndColOrder();
				if(colOrder <= rowTextEndCol && rowTextEndCol < spanEndCol)
					throw new ArgumentException("Row text cells and merged cells cannot overlap");
			}
		}

		/// <summary>
		/// Writes a new column span, assuming the check passed and value differs from the current
		/// span (SetCellSpanRows has the matching early return). Dropped cells are reset to 1x1,
		/// and newly covered cells get (-j, -i), their distance back to the root. Example: widening
		/// a root with SpanCols 1 and SpanRows 2 to 3 columns marks (row, order+1) as (-1, 0),
		/// (row+1, order+1) as (-1, -1), and (row, order+2) as (-2, 0).
		/// </summary>
		void SetCellSpanColsCore(int rowIndex, int colIndex, int value)
		{
			int colOrder = this.GetColOrder(colIndex);
			iGCellData cell = this.GetCellDataInternal(rowIndex, colIndex);

			if(value < cell.SpanCols)
			{
				for(int j = value; j < cell.SpanCols; j++)
				{
					int col = this.fColIdxFromOrd[colOrder + j];
					for(int i = 0; i < cell.SpanRows; i++) this.SetCellSpanColsRowsInternalNoRedraw(rowIndex + i, col, 1, 1);
				}
			}
			else
			{
				for(int j = cell.SpanCols; j < value; j++)
				{
					int col = this.fColIdxFromOrd[colOrder + j];
					for(int i = 0; i < cell.SpanRows; i++) this.SetCellSpanColsRowsInternalNoRedraw(rowIndex + i, col, -j, -i);
				}
			}
			// The root is written last; the counters below treat cell.SpanCols as the span before
			// this call and value as the new one.
			this.SetCellSpanColsInternalNoRedraw(rowIndex, colIndex, value);

			// fMergedCellCountAll and fMergedCells change only when the cell is not merged
			// vertically: going from 1 to more columns registers the root, and going back to 1
			// unregisters it.
			if(cell.SpanRows == 1)
			{
				if(cell.SpanCols == 1)
				{
					this.fMergedCellCountAll++;
					this.fMergedCells.Add(new iGCellNavigator(rowIndex, colIndex));
				}
				else if(value == 1)
				{
					this.fMergedCellCountAll--;
					this.fMergedCells.Remove(new iGCellNavigator(rowIndex, colIndex));
				}
			}

			// fMergedCellCountHorz counts roots spanning more than one column, whatever their row
			// span.
			if(cell.SpanCols == 1) this.fMergedCellCountHorz++;
			else if(value == 1) this.fMergedCellCountHorz--;
		}

		/// <summary>
		/// Entry point for changing a row span: validates the indices and the value, returns
		/// without changes when the span already equals value, then checks and applies it.
		/// </summary>
		internal void SetCellSpanRows(int rowIndex, int colIndex, int value)
		{
			this.CheckCellIndices(rowIndex, colIndex);

			CheckSpanRowsValue(value);
			if(this.GetCellDataInternal(rowIndex, colIndex).SpanRows == value) return;
			this.CheckCellSpanRowsValueCanSet(rowIndex, colIndex, value);

			this.SetCellSpanRowsCore(rowIndex, colIndex, value);
		}

		/// <summary>
		/// Row counterpart of CheckCellSpanColsValueCanSet. Rows are addressed by grid row index
		/// directly, while the merge's columns still go through display order.
		/// </summary>
		void CheckCellSpanRowsValueCanSet(int rowIndex, int colIndex, int value)
		{
			int colOrder = this.GetColOrder(colIndex);
			iGCellData cell = this.GetCellDataInternal(rowIndex, colIndex);

			// With 10 rows, rowIndex 8 and value 3 the span would end at row 10 and is rejected. A
			// span also may not cross the frozen-row edge.
			if(rowIndex + value - 1 >= this.fRowCount)
				throw new ArgumentException("Invalid row index or count");
			else if(cell.SpanCols < 1 || cell.SpanRows < 1)
				throw new ArgumentException("Merged cells cannot overlap");
			else if(this.fFrozenRowCount > 0 && value > 1 && rowIndex < this.fFrozenRowCount && rowIndex + value - 1 >= this.fFrozenRowCount)
				throw new ArgumentException("Frozen area edge cannot break merged cells");

			// Each newly covered row must not be a group row, and every cell in it across the
			// current column span must be unmerged.
			if(value > 1 && value > cell.SpanRows)
			{
				for(int i = cell.SpanRows; i < value; i++)
				{
					int rowIdx = rowIndex + i;
					if(this.IsGroupRow(rowIdx))
						throw new ArgumentException("Group rows cannot break merged cells");

					for(int j = 0; j < cell.SpanCols; j++)
					{
						iGCellData other = this.GetCellDataInternal(rowIdx, this.fColIdxFromOrd[colOrder + j]);
						if(other.SpanCols != 1 || other.SpanRows != 1)
							throw new ArgumentException("Merged cells cannot overlap");
					}
				}
			}

			// Unlike column spans, a vertical span rooted in any column inside the row-text band
			// is rejected, not just one crossing its edges.
			if(value > 1 && this.IsRowTextDisplayed() && colOrder >= this.fRowTextStartColNear && colOrder <= this.GetRowTextEndColOrder())
				throw new ArgumentException("Row text cells and merged cells cannot overlap");
		}

		/// <summary>
		/// Mirror of SetCellSpanColsCore for rows. Released rows value..SpanRows-1 are reset to 1x1
		/// across all spanned columns, and new rows get (-j, -i) offsets. The root is then written,
		/// and fMergedCellCountAll, fMergedCells and fMergedCellCountVert are updated the same way.
		/// Same precondition: value must differ from the current row span.
		/// </summary>
		void SetCellSpanRowsCore(int rowIndex, int colIndex, int value)
		{
			int colOrder = this.GetColOrder(colIndex);
			iGCellData cell = this.GetCellDataInternal(rowIndex, colIndex);

			if(value < cell.SpanRows)
			{
				for(int j = 0; j < cell.SpanCols; j++)
				{
					int col = this.fColIdxFromOrd[colOrder + j];
					for(int i = value; i < cell.SpanRows; i++) this.SetCellSpanColsRowsInternalNoRedraw(rowIndex + i, col, 1, 1);
				}
			}
			else
			{
				for(int j = 0; j < cell.SpanCols; j++)
				{
					int col = this.fColIdxFromOrd[colOrder + j];
					for(int i = cell.SpanRows; i < value; i++) this.SetCellSpanColsRowsInternalNoRedraw(rowIndex + i, col, -j, -i);
				}
			}
			this.SetCellSpanRowsInternalNoRedraw(rowIndex, colIndex, value);

			if(cell.SpanCols == 1)
			{
				if(cell.SpanRows == 1)
				{
					this.fMergedCellCountAll++;
					this.fMergedCells.Add(new iGCellNavigator(rowIndex, colIndex));
				}
				else if(value == 1)
				{
					this.fMergedCellCountAll--;
					this.fMergedCells.Remove(new iGCellNavigator(rowIndex, colIndex));
				}
			}

			if(cell.SpanRows == 1) this.fMergedCellCountVert++;
			else if(value == 1) this.fMergedCellCountVert--;
		}

		/// <summary>
		/// fRowsMap turns a grid row index into a page and a row within that page; the write goes
		/// to that page's storage.
		/// </summary>
		void SetCellSpanColsInternalNoRedraw(int rowIndex, int colIndex, int value)
		{
			iGRowNavigator nav = this.fRowsMap[rowIndex];
			this.fPages[nav.PageIndex].SetCellSpanCols(nav.RowIndex, colIndex, value);
		}

		void SetCellSpanRowsInternalNoRedraw(int rowIndex, int colIndex, int value)
		{
			iGRowNavigator nav = this.fRowsMap[rowIndex];
			this.fPages[nav.PageIndex].SetCellSpanRows(nav.RowIndex, colIndex, value);
		}

		/// <summary>
		/// Sets both spans of one cell in a single page call; used to mark covered cells and to
		/// reset released cells to 1x1.
		/// </summary>
		void SetCellSpanColsRowsInternalNoRedraw(int rowIndex, int colIndex, int valueCols, int valueRows)
		{
			iGRowNavigator nav = this.fRowsMap[rowIndex];
			this.fPages[nav.PageIndex].SetCellSpanColsRows(nav.RowIndex, colIndex, valueCols, valueRows);
		}
		#endregion Cell Spans

		#region Columns
		/// <summary>
		/// When automatic column resizing is on, any change of a column's AllowSizing discards
		/// stored widths through NullOldColWidths; an unchanged flag does nothing.
		/// </summary>
		void OnColAllowSizingChanged(bool allowSizingNew, bool allowSizingOld)
		{
			if(this.fAutoResizeCols && allowSizingNew != allowSizingOld) this.NullOldColWidths();
		}

		/// <summary>
		/// Validates a whole column data value: the width against its own min and max, and both
		/// styles present.
		/// </summary>
		void CheckColData(iGColData value)
		{
			CheckColWidth(value.Width, value.MinWidth, value.MaxWidth);
			if(value.CellStyle == null || value.ColHdrStyle == null)
				throw new ArgumentNullException("Style cannot be null");
		}

		/// <summary>
		/// Validates a block of count columns starting at colIndex; colIndexParamName names the
		/// failing argument. Example: with 5 columns, colIndex 3 and count 3 pass the first two
		/// tests, but 3 + 3 &gt; 5 throws.
		/// </summary>
		void CheckColIndexAndCount(int colIndex, int count, string colIndexParamName)
		{
			if(count <= 0)
				throw new ArgumentOutOfRangeException("count", "Value cannot be less than or equal to zero");
			else if(colIndex < 0 || colIndex >= this.fColCount)
				throw new ArgumentOutOfRangeException(colIndexParamName);
			else if(colIndex + count > this.fColCount)
				throw new ArgumentException("Invalid column index or count", colIndexParamName);
		}

		/// <summary>
		/// Moves a block of count entries from srcOrder so it starts at dstOrder, shifting the
		/// entries in between the other way. The block is saved first because the shift overwrites
		/// it; Array.Copy handles overlapping ranges of one array. Example: [a,b,c,d,e] with src 3,
		/// dst 1, count 2 saves [d,e], shifts b,c right to [a,b,c,b,c], then gives [a,d,e,b,c].
		/// </summary>
		void MoveColsInColIdxFromOrdArray(int[] colIdxFromOrd, int srcOrder, int dstOrder, int count)
		{
			int[] colIdxFromOrdTmp = new int[count];
			Array.Copy(colIdxFromOrd, srcOrder, colIdxFromOrdTmp, 0, count);
			// Moving right, src 1, dst 3, count 2 on [a,b,c,d,e] shifts d,e left to [a,d,e,d,e],
			// then places the block at 3, giving [a,d,e,b,c].
			if(srcOrder > dstOrder)
				Array.Copy(colIdxFromOrd, dstOrder, colIdxFromOrd, dstOrder + count, srcOrder - dstOrder);
			else
				Array.Copy(colIdxFromOrd, srcOrder + count, colIdxFromOrd, srcOrder, dstOrder - srcOrder);
			Array.Copy(colIdxFromOrdTmp, 0, colIdxFromOrd, dstOrder, count);
		}

		/// <summary>
		/// Keeps merged column headers pointing at the right root when columns move. fHeaderSpanMap
		/// entries are compared against, and replaced by, flat positions row * fColCount + column
		/// index. Only merges rooted at minColOrder, the lowest order the move touches, are
		/// remapped. Header row 0 is never remapped, and a single header row needs nothing. This
		/// must run before fColIdxFromOrd is permuted, since it reads the old order.
		/// </summary>
		void AdjustSpanColsInMergedColHdrs(int srcOrder, int dstOrder, int count)
		{
			if(this.fHeaderRowCount <= 1) return;

			int firstRemapRow = 1;
			// If some header row has a merge rooted at srcOrder exactly count columns wide, the
			// block carries that merge whole, and remapping starts on the row below it.
			if(count > 1)
			{
				for(int row = 1; row < this.fHeaderRowCount; row++)
					if(this.Span__IsRoot(iGGridSection.Header, row, srcOrder) && this.Span__CalcSpanColsFarInternal(iGGridSection.Header, row, srcOrder) == count)
					{
						firstRemapRow = row + 1;
						break;
					}
			}

			// Caching and updating spans in the cached map, to update it later in one efficient loop.
			Dictionary<int, int> newMergedCellHeadersMap = new Dictionary<int, int>();
			int minColOrder, newColIndex;
			// newColIndex is the column that will sit at minColOrder after the move. Moving left,
			// the block's first column lands at dstOrder; moving right, the column just after the
			// block slides into srcOrder.
			if(dstOrder < srcOrder)
			{
				minColOrder = dstOrder;
				newColIndex = this.fColIdxFromOrd[srcOrder];
			}
			else
			{
				minColOrder = srcOrder;
				newColIndex = this.fColIdxFromOrd[srcOrder + count];
			}
			// Records an old-to-new root value for each multi-column merge rooted at minColOrder,
			// then skips the rows that merge covers so it is recorded once.
			for(int row = firstRemapRow; row < this.fHeaderRowCount; row++)
			{
				if(this.Span__IsRoot(iGGridSection.Header, row, minColOrder) && this.Span__CalcSpanColsFarInternal(iGGridSection.Header, row, minColOrder) > 1)
				{
					int oldRootMapIndex = this.fHeaderSpanMap[row * this.fColCount + this.fColIdxFromOrd[minColOrder]];

					int newRootMapIndex = row * this.fColCount + newColIndex;

					newMergedCellHeadersMap.Add(oldRootMapIndex, newRootMapIndex);

					row += this.Span__CalcSpanRowsFarInternal(iGGridSection.Header, row, minColOrder) - 1;
				}
			}

			// Updating the map (efficiently !).
			// Run thru the map
			for(int row = firstRemapRow; row < this.fHeaderRowCount; row++)
				for(int col = 0; col < this.fColCount; col++)
				{
					// Every header cell in the remapped rows whose value matches a recorded old
					// root is redirected to the new one; all other cells keep their values.
					int currMapValue = this.fHeaderSpanMap[row * this.fColCount + col];

					int newMapValue;
					if(newMergedCellHeadersMap.TryGetValue(currMapValue, out newMapValue))
						this.fHeaderSpanMap[row * this.fColCount + col] = newMapValue;
				}
		}

		/// <summary>
		/// Applies a validated move. Editing is cancelled first, and header spans are remapped
		/// before the order array changes, because that step reads the old order. The last visible
		/// column is recomputed afterwards, as it depends on order, and ColOrderChanged is raised
		/// after repaint is requested.
		/// </summary>
		void MoveColsInternal(int srcOrder, int dstOrder, int count)
		{
			this.CancelAnyEdit();
			this.AdjustSpanColsInMergedColHdrs(srcOrder, dstOrder, count);
			this.MoveColsInColIdxFromOrdArray(this.fColIdxFromOrd, srcOrder, dstOrder, count);
			this.NullOldColWidths();

			this.fLastVisibleColIndex = this.GetLastVisibleColIndex();

			this.InvalidateGridAndAdjustScrollBarsIfRedraw();
			this.DoColOrderChanged(srcOrder, dstOrder, count);
		}

		/// <summary>
		/// Moves count columns so the block starts at order dstOrder; both the source and
		/// destination blocks must fit in the grid, and equal orders are a no-op. When CanMoveCols
		/// reports a row-text bound other than -1, dstOrder must lie within the range it gives. Any
		/// refusal throws ArgumentException with the returned reason.
		/// </summary>
		internal void MoveCols(int srcOrder, int dstOrder, int count)
		{
			this.CheckColIndexAndCount(srcOrder, count, "srcOrder");
			this.CheckColIndexAndCount(dstOrder, count, "dstOrder");

			if(srcOrder == dstOrder) return;

			int biggestOrigColOrderInRowText, smallestNewColOrderInRowText;
			bool[] dispositionsBeforeScrollable;
			string reason;
			if(!this.CanMoveCols(srcOrder, count, out biggestOrigColOrderInRowText, out smallestNewColOrderInRowText, out dispositionsBeforeScrollable, out reason))
				throw new ArgumentException(reason);
			else if(biggestOrigColOrderInRowText != -1)
				if(dstOrder < biggestOrigColOrderInRowText || dstOrder > smallestNewColOrderInRowText)
					throw new ArgumentException("Invalid source or destination order");

			string reason2;
			if(!this.CanPlaceColsTo(srcOrder, dstOrder, count, dispositionsBeforeScrollable, out reason2))
				throw new ArgumentException(reason2);

			this.MoveColsInternal(srcOrder, dstOrder, count);
		}

		/// <summary>
		/// Throws without a parameter name; also used to range-check orders, which share the
		/// 0..fColCount-1 range with indices.
		/// </summary>
		internal void CheckColIndex(int colIndex)
		{
			if(colIndex < 0 || colIndex >= this.fColCount)
				throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Packs the move parameters, with dstOrder as the new start of the block, into event args
		/// for the virtual OnColOrderChanged.
		/// </summary>
		void DoColOrderChanged(int srcOrder, int dstOrder, int count)
		{
			iGColOrderChangedEventArgs e = new iGColOrderChangedEventArgs(srcOrder, dstOrder, count);
			this.OnColOrderChanged(e);
		}

		/// <summary>Raises the <see cref="ColOrderChanged"/> event.</summary>
		/// <param name="e">An <see cref="iGColOrderChangedEventArgs"/>
		/// that contains the event data.</param>
		protected virtual void OnColOrderChanged(iGColOrderChangedEventArgs e)
		{
			if(ColOrderChanged != null) ColOrderChanged(this, e);
		}
		#endregion Columns
		#endregion Multi-Level Structures

		#region Col Disposition

		/// <summary>
		/// Draw order puts order 0 last and shifts every other order down by one; negative values
		/// pass through unchanged. Example with 5 columns: order 0 draws at 4, and order 3 at 2.
		/// </summary>
		int ColOrderToDrawColOrder(int colOrder)
		{
			if(colOrder < 0) return colOrder;
			else if(colOrder == 0) return this.fColCount - 1;
			else return colOrder - 1;
		}

		/// <summary>
		/// Inverse of ColOrderToDrawColOrder: with 5 columns, draw order 4 gives order 0, and draw
		/// order 2 gives order 3.
		/// </summary>
		internal int DrawColOrderToColOrder(int colDrawOrder)
		{
			if(colDrawOrder < 0) return colDrawOrder;
			else if(colDrawOrder == this.fColCount - 1) return 0;
			else return colDrawOrder + 1;
		}

		/// <summary>
		/// Position 0, or below, counts as the extra column, whether given as an order or an index.
		/// </summary>
		bool IsExtraCol(int colOrderOrIndex)
		{
			return colOrderOrIndex < 1;
		}

		/// <summary>
		/// Order 0 and below is the row-text column when row text is drawn, and an auxiliary column
		/// otherwise. Orders inside the row-text band lie above row text; all others are normal.
		/// </summary>
		iGColDisposition GetColDisposition(int colOrder, bool isRowTextDrawn)
		{
			if(colOrder < 1)
			{
				if(isRowTextDrawn) return iGColDisposition.RowText;
				else return iGColDisposition.Auxiliary;
			}
			else if(isRowTextDrawn && colOrder >= this.fRowTextStartColNear && colOrder <= this.GetRowTextEndColOrder())
				return iGColDisposition.AboveRowText;
			else
				return iGColDisposition.Normal;
		}

		iGColDisposition GetColDisposition(int colOrder)
		{
			return this.GetColDisposition(colOrder, this.IsRowTextDisplayed());
		}
		#endregion Col Disposition

		#region Row Text Col

		/// <summary>
		/// Row text needs both row mode and the row-text flag.
		/// </summary>
		bool IsRowTextEnabled(bool rowMode, bool rowTextVisible)
		{
			return rowMode && rowTextVisible;
		}

		bool IsRowTextEnabled()
		{
			return this.IsRowTextEnabled(this.fRowMode, this.fRowTextVisible);
		}

		/// <summary>
		/// The parameterized form lets AddColRange test the state a pending column count would
		/// give. Row text is displayed only when enabled and its band is non-empty: the start order
		/// must exist and not exceed the end order.
		/// </summary>
		bool IsRowTextDisplayed(bool rowMode, bool rowTextVisible, int rowTextStartColNear, int rowTextEndColFar, int colCount)
		{
			return this.IsRowTextEnabled(rowMode, rowTextVisible) && rowTextStartColNear < colCount &&
				rowTextStartColNear <= this.GetRowTextEndColOrder(rowTextEndColFar, colCount);
		}

		bool IsRowTextDisplayed()
		{
			return this.IsRowTextEnabled() && this.fRowTextStartColNear < this.fColCount &&
				this.fRowTextStartColNear <= this.GetRowTextEndColOrder();
		}

		/// <summary>
		/// The far value counts columns left outside the band at the far end: 10 columns with a far
		/// value of 2 end the band at order 7.
		/// </summary>
		int GetRowTextEndColOrder(int rowTextEndColFar, int colCount)
		{
			return colCount - rowTextEndColFar - 1;
		}

		int GetRowTextEndColOrder()
		{
			return this.fColCount - this.fRowTextEndColFar - 1;
		}

		/// <summary>Do not include hidden and 'show when grouped=false' columns
		/// in the result.</summary>
		int GetRowTextEndVisibleColOrder()
		{
			// A last visible index of 0 or below yields 0; otherwise the band end is clipped to
			// the order of the last visible column.
			if(this.fLastVisibleColIndex <= 0) return 0;

			int rowTextEndColOrder = this.GetRowTextEndColOrder();
			int lastVisibleColOrder = this.GetColOrder(this.fLastVisibleColIndex);
			if(rowTextEndColOrder > lastVisibleColOrder) return lastVisibleColOrder;
			else return rowTextEndColOrder;
		}

		/// <summary>Returns the first visible column of a row that has row texts.
		/// Do not include hidden and 'show when grouped=false' columns in the result.</summary>
		int GetRowTextStartVisibleColOrder()
		{
			// Scans the band from its start order to its end order, returning int.MinValue when no
			// column in it is visible.
			int rowTextEndColOrder = this.GetRowTextEndColOrder();
			for(int i = this.fRowTextStartColNear; i <= rowTextEndColOrder; i++)
			{
				int colIndex = this.GetColIndex(i);
				if(this.IsColVisible(colIndex))
					return i;
			}
			return int.MinValue;
		}
		#endregion Row Text Col

		#region Col Data

		/// <summary>
		/// Uses the stored Visible and ShowWhenGrouped flags, with grouping taken into account.
		/// </summary>
		internal bool IsColVisible(int colIndex)
		{
			return this.IsColVisible(this.fColDatas[colIndex].Visible, this.fColDatas[colIndex].ShowWhenGrouped, colIndex, true);
		}

		internal bool IsColVisible(bool colDataVisible, bool colDataShowWhenGrouped, int colIndex)
		{
			return this.IsColVisible(colDataVisible, colDataShowWhenGrouped, colIndex, true);
		}

		/// <summary>
		/// ShowWhenGrouped matters only for a grouped column when grouping is taken into account;
		/// index 0 is never visible.
		/// </summary>
		internal bool IsColVisible(bool colDataVisible, bool colDataShowWhenGrouped, int colIndex, bool takeIntoAccountGrouping)
		{
			bool showWhenGrouped = colDataShowWhenGrouped || !takeIntoAccountGrouping || !this.IsColGrouped(colIndex);
			return colDataVisible && showWhenGrouped && !this.IsExtraCol(colIndex);
		}

		/// <summary>
		/// The key manager receives the old key along with the new one before the column data
		/// stores it.
		/// </summary>
		internal void SetColKey(int colIndex, string key)
		{
			this.CheckColIndex(colIndex);
			this.fColKeys.SetItemKey(colIndex, key, this.fColDatas[colIndex].Key, this.fColCount);
			this.fColDatas[colIndex].Key = key;
		}

		/// <summary>
		/// SetColWidthInternal reports whether the width changed; only then do auto-resize, header
		/// and footer auto-height and repaint run.
		/// </summary>
		internal void SetColWidth(int colIndex, int value)
		{
			this.CheckColIndex(colIndex);
			iGColData colData = this.fColDatas[colIndex];
			CheckColWidth(value, colData.MinWidth, colData.MaxWidth);
			if(this.SetColWidthInternal(colIndex, value))
			{
				if(this.fAutoResizeCols)
				{
					this.NullOldColWidths();
					this.DoAutoResizeCols(0, this.GetColOrder(colIndex), false, false, false);
				}

				this.AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnResizeCol, false);
				this.AutoHeightFooterOnEvent(iGAutoHeightEvents.OnResizeCol, false);

				this.InvalidateGridAndAdjustScrollBarsIfRedraw();
			}
		}

		/// <summary>
		/// The previous flag is kept so OnColAllowSizingChanged can ignore sets that change
		/// nothing.
		/// </summary>
		internal void SetColAllowSizing(int colIndex, bool value)
		{
			this.CheckColIndex(colIndex);
			bool oldAllowSizing = this.fColDatas[colIndex].AllowSizing;
			this.fColDatas[colIndex].AllowSizing = value;
			this.OnColAllowSizingChanged(value, oldAllowSizing);
		}

		/// <summary>
		/// Replaces column data without an index check and without the key, visibility, width-total
		/// or AllowSizing bookkeeping that SetColData does, so the new data must leave those
		/// unchanged.
		/// </summary>
		internal void SetColDataNoWidthNoIsRowTextNoAllowSizingChange(int colIndex, iGColData value)
		{
			this.CheckColData(value);
			this.fColDatas[colIndex] = value;

			if(this.fRedraw) this.Invalidate();
		}

		internal void SetColCellStyle(int colIndex, iGCellStyle value)
		{
			this.CheckColIndex(colIndex);
			if(value == null) throw new ArgumentNullException();
			if(this.fRedraw) this.Invalidate();
			this.fColDatas[colIndex].CellStyle = value;
		}

		/// <summary>
		/// A null style is rejected; a new header style also reruns header auto-height as a
		/// contents change.
		/// </summary>
		internal void SetColColHdrStyle(int colIndex, iGColHdrStyle value)
		{
			this.CheckColIndex(colIndex);
			if(value == null) throw new ArgumentNullException();
			this.fColDatas[colIndex].ColHdrStyle = value;
			if(this.fRedraw) this.Invalidate();

			this.AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnContentsChange, true);
		}

		/// <summary>
		/// Replaces a column's data and updates keys, AllowSizing handling, the visible count,
		/// fVisibleColsWidthPlusGroupObjectLevelArea, the last visible column, auto-resize,
		/// auto-height and repaint. Visibility before and after is judged with grouping taken into
		/// account.
		/// </summary>
		internal void SetColData(int colIndex, iGColData value)
		{
			this.CheckColIndex(colIndex);
			this.CheckColData(value);
			iGColData oldColData = this.fColDatas[colIndex];
			this.fColDatas[colIndex] = value;
			this.fColKeys.SetItemKey(colIndex, value.Key, oldColData.Key, this.fColCount);
			this.OnColAllowSizingChanged(value.AllowSizing, oldColData.AllowSizing);

			bool isVisibilityChanged = false;
			bool isWidthChanged = false;

			// Visible before and after adds only the width delta; visible to hidden removes the
			// old width; hidden to visible adds the new width; hidden both times changes nothing.
			if(this.IsColVisible(oldColData.Visible, oldColData.ShowWhenGrouped, colIndex))
			{
				if(this.IsColVisible(value.Visible, value.ShowWhenGrouped, colIndex))
				{
					int delta = value.Width - oldColData.Width;
					if(delta != 0) // optimization
					{
						this.fVisibleColsWidthPlusGroupObjectLevelArea += delta;
						isWidthChanged = true;
					}
				}
				else
				{
					// fColDatas already holds the new hidden data, so the recomputed last visible
					// column skips this one.
					if(colIndex == this.fLastVisibleColIndex)
						this.fLastVisibleColIndex = this.GetLastVisibleColIndex();
					this.fVisibleColsWidthPlusGroupObjectLevelArea -= oldColData.Width;
					this.fVisibleColCount--;
					isVisibilityChanged = true;
				}
			}
			else if(this.IsColVisible(value.Visible, value.ShowWhenGrouped, colIndex))
			{
				// The column becomes the last visible one when none existed, or when its order
				// lies past the current last.
				if(this.fLastVisibleColIndex < 0 || this.GetColOrder(colIndex) > this.GetColOrder(this.fLastVisibleColIndex))
					this.fLastVisibleColIndex = colIndex;
				this.fVisibleColsWidthPlusGroupObjectLevelArea += value.Width;
				this.fVisibleColCount++;
				isVisibilityChanged = true;
			}

			// Layout counts as changed when visibility or width changed; show or hide in the
			// auto-height event follows value.Visible.
			bool layoutChanged = isVisibilityChanged || isWidthChanged;
			iGAutoHeightEvents autoHeightEvent = iGAutoHeightEvents.None;
			if(isVisibilityChanged)
			{
				if(value.Visible) autoHeightEvent |= iGAutoHeightEvents.OnShowCol;
				else autoHeightEvent |= iGAutoHeightEvents.OnHideCol;
			}
			if(isWidthChanged)
				autoHeightEvent |= iGAutoHeightEvents.OnResizeCol;
			if(this.fAutoResizeCols && (isVisibilityChanged || isWidthChanged))
			{
				this.NullOldColWidths();
				this.DoAutoResizeCols(this.GetColOrder(colIndex), 1,
									  !layoutChanged, !this.ShallHeaderAutoHeightOnEvent(autoHeightEvent), !this.ShallFooterAutoHeightOnEvent(autoHeightEvent));
			}

			this.AutoHeightHeaderOnEvent(autoHeightEvent, !layoutChanged);
			this.AutoHeightFooterOnEvent(autoHeightEvent, !layoutChanged);

			this.InvalidateGridAndAdjustScrollBarsIfRedraw(layoutChanged);
		}

		internal iGColData GetColData(int colIndex)
		{
			this.CheckColIndex(colIndex);
			return this.fColDatas[colIndex];
		}
		#endregion Col Data

		#region Col Order

		/// <summary>
		/// Finds the order by a linear scan of fColIdxFromOrd, costing up to fColCount steps per
		/// call; the exception is reached only if the array is not a permutation of the indices.
		/// </summary>
		internal int GetColOrder(int colIndex)
		{
			this.CheckColIndex(colIndex);
			for(int i = 0; i < this.fColCount; i++)
				if(this.fColIdxFromOrd[i] == colIndex) return i;
			throw new Exception();
		}

		/// <summary>
		/// Same scan over a caller-supplied order array, without the range check.
		/// </summary>
		int GetColOrder(int colIndex, int[] colIdxFromOrd)
		{
			for(int i = 0; i < this.fColCount; i++)
				if(colIdxFromOrd[i] == colIndex) return i;
			throw new Exception();
		}

		/// <summary>Returns the corresponding column index for the specified column order.</summary>
		internal int GetColIndex(int colOrder)
		{
			// The order is range-checked with the index check, since both run from 0 to
			// fColCount-1.
			this.CheckColIndex(colOrder);
			return this.fColIdxFromOrd[colOrder];
		}
		#endregion Col Order

		#region Col Collection

		internal int AddColRange(int colBeforeIndex, iGColPattern[] colPatterns, int count)
		{
			return this.AddColRange(colBeforeIndex, colPatterns, count, false);
		}

		/// <summary>
		/// Inserts count columns with indices colBeforeIndex..colBeforeIndex+count-1, placed in
		/// display order where colBeforeIndex was; colBeforeIndex equal to fColCount appends. init
		/// allows inserting before index 0 and skips the header and footer auto-height pass.
		/// Returns colBeforeIndex, the first new index.
		/// </summary>
		internal int AddColRange(int colBeforeIndex, iGColPattern[] colPatterns, int count, bool init)
		{
			this.CancelAnyEdit();
			this.EmptyMouse();
			this.CancelSearchAsType();
			this.NullOldColWidths();

			if(count <= 0)
				throw new ArgumentOutOfRangeException("count", "Value cannot be less than or equal to zero");
			if(colBeforeIndex != this.fColCount)
				this.CheckColIndex(colBeforeIndex);
			if(!init && colBeforeIndex < 1)
				throw new ArgumentOutOfRangeException("Cannnot insert columns before the row text column");

			int colOrder;
			if(colBeforeIndex == this.fColCount)
				colOrder = this.fColCount;
			else
			{
				colOrder = this.GetColOrder(colBeforeIndex);
				// Inserting between orders colOrder-1 and colOrder must not split a merge;
				// insertion at order 1 is not checked.
				if(1 < colOrder && colOrder < this.fColCount &&
					!this.CanSeparateCols(this.fColIdxFromOrd[colOrder - 1], colBeforeIndex, null))
					throw new ArgumentException("Cannot break merged cells");
				// Inserting inside the frozen area shifts existing orders fFrozenColCount-count-1
				// and fFrozenColCount-count by count to either side of the frozen edge, so they
				// must be separable. Example: with 5 frozen, count 2 and colOrder 1, orders 2 and
				// 3 become 4 and 5.
				if(this.fFrozenColCount > 1 &&
					colOrder + count < this.fFrozenColCount &&
					!this.CanSeparateCols(this.fColIdxFromOrd[this.fFrozenColCount - count - 1],
										  this.fColIdxFromOrd[this.fFrozenColCount - count], null))
					throw new ArgumentException("Frozen area edge cannot break merged cells");
			}

			// Patterns must match count in number, be non-null, and carry keys unique among
			// themselves and against existing columns, all checked before any array changes.
			if(colPatterns != null)
			{
				if(colPatterns.Length != count)
					throw new ArgumentException();

				for(int ci = 0; ci < count; ci++)
				{
					iGColPattern pattern = colPatterns[ci];
					if(pattern == null) throw new ArgumentException("Array element cannot be null");

					string key = pattern.Key;
					if(iGKeyManager.IsKeySpecified(key))
					{
						for(int arrIdx = 0; arrIdx < ci; arrIdx++)
							if(iGKeyManager.IsKeySpecified(colPatterns[arrIdx].Key) && colPatterns[arrIdx].Key == key)
								throw new ArgumentException("Key already exists");
						if(this.fColKeys.GetItemIndexFromKey(key) != -1)
							throw new ArgumentException("Key already exists");
					}
				}
			}

			// Row text is tested with the column count the grid will have after the insert.
			if(this.IsRowTextDisplayed(this.fRowMode, this.fRowTextVisible, this.fRowTextStartColNear, this.fRowTextEndColFar, this.fColCount + count) &&
				this.WillMergedCellsIntersectRowTexts(this.fRowTextStartColNear, this.fRowTextEndColFar, this.fColIdxFromOrd, colOrder, count))
				throw new ArgumentException("Row text cells and merged cells cannot overlap");
			this.fColKeys.BeforeAddItems(colBeforeIndex, count);

			int biggestOrigColOrderInRowText;
			// Holds the order the current last visible column will have after the insert, or -1
			// when there is none; a new visible column past it becomes the last visible one.
			if(this.fLastVisibleColIndex < 0)
				biggestOrigColOrderInRowText = -1;
			else
			{
				biggestOrigColOrderInRowText = this.GetColOrder(this.fLastVisibleColIndex);
				if(biggestOrigColOrderInRowText >= colOrder) biggestOrigColOrderInRowText += count;
			}

			// Per-index arrays grow at colBeforeIndex, existing fColIdxFromOrd entries at or past
			// it are renumbered by count, and fColIdxFromOrd grows at colOrder. Example: order
			// [0,2,1,3], inserting one column before index 2 (order 1), gives [0,3,1,4], then
			// [0,2,3,1,4].
			this.fDefaultCells = (iGCellData[])iGArrayManager.ExtendArray(this.fDefaultCells, typeof(iGCellData), colBeforeIndex, count, this.fColCount, true);
			if(colBeforeIndex < this.fColCount)
			{
				for(int i = 0; i < this.fColCount; i++)
					if(this.fColIdxFromOrd[i] >= colBeforeIndex)
						this.fColIdxFromOrd[i] += count;
			}
			this.fColDatas = (iGColData[])iGArrayManager.ExtendArray(this.fColDatas, typeof(iGColData), colBeforeIndex, count, this.fColCount, false);
			this.fColIdxFromOrd = (int[])iGArrayManager.ExtendArray(this.fColIdxFromOrd, typeof(int), colOrder, count, this.fColCount, false);
			this.fColCount += count;
			// Index 0 is left out of the visible count, width total and last-visible tracking.
			// When a new column does not become the last visible one, a last visible index at or
			// past the insert point is bumped, because the insert shifts it.
			for(int i = 0; i < count; i++)
			{
				this.fColIdxFromOrd[colOrder + i] = colBeforeIndex + i;
				if(colPatterns == null)
				{
					if(!this.IsExtraCol(colOrder + i))
					{
						if(this.fDefaultCol.fColData.Visible && colOrder + i > biggestOrigColOrderInRowText)
							this.fLastVisibleColIndex = colBeforeIndex + i;
						else if(colBeforeIndex <= this.fLastVisibleColIndex)
							this.fLastVisibleColIndex++;
						if(this.fDefaultCol.fColData.Visible)
						{
							this.fVisibleColCount++;
							this.fVisibleColsWidthPlusGroupObjectLevelArea += this.fDefaultCol.ColData.Width;
						}
					}

					this.fColDatas[colBeforeIndex + i] = this.fDefaultCol.ColData;
					this.fDefaultCells[colBeforeIndex + i] = this.fDefaultCol.DefaultCell;

					// Style helpers fill in the column's cell and header styles after the default
					// data is stored.
					this.SetNewColumnsCellStyle(colBeforeIndex + i);
					this.SetNewColumnsHeaderStyle(colBeforeIndex + i);
				}
				else
				{
					iGColPattern pattern = colPatterns[i];

					if(!this.IsExtraCol(colOrder + i))
					{
						if(pattern.fColData.Visible && colOrder + i > biggestOrigColOrderInRowText)
							this.fLastVisibleColIndex = colBeforeIndex + i;
						else if(colBeforeIndex + i <= this.fLastVisibleColIndex)
							this.fLastVisibleColIndex++;
						if(pattern.fColData.Visible)
						{
							this.fVisibleColCount++;
							this.fVisibleColsWidthPlusGroupObjectLevelArea += pattern.Width;
						}
					}

					string key = pattern.Key;
					if(iGKeyManager.IsKeySpecified(key))
						this.fColKeys.SetItemKey(colBeforeIndex + i, key, null, this.fColCount);

					this.fColDatas[colBeforeIndex + i] = pattern.ColData;
					this.fDefaultCells[colBeforeIndex + i] = pattern.DefaultCell;

					// Pattern styles are kept when set; a null style falls back to the new-column
					// style helpers.
					if(colPatterns[i].fColData.CellStyle == null) this.SetNewColumnsCellStyle(colBeforeIndex + i);
					if(colPatterns[i].ColHdrStyle == null) this.SetNewColumnsHeaderStyle(colBeforeIndex + i);
				}
			}

			// Every page of cell storage gets the new columns, filled from the extended default
			// cells.
			if(this.fPageCount > 0)
				for(int pi = 0; pi < this.fPageCount; pi++)
					this.fPages[pi].AddCol(colBeforeIndex, count, this.fDefaultCells);

			// Header data for each new column comes from its pattern or, without patterns, from
			// the default column.
			iGColHdrData[] colHdrsData = new iGColHdrData[count];
			if(colPatterns != null)
			{
				for(int i = 0; i < count; i++)
					colHdrsData[i] = colPatterns[i].ColHdr;
			}
			else
			{
				for(int i = 0; i < count; i++)
					colHdrsData[i] = this.fDefaultCol.ColHdr;
			}
			this.HeaderOnColAdded(colHdrsData, colBeforeIndex, count);
			this.FooterOnColAdded(colBeforeIndex, count);

			// Grouping, sorting, the merged and selected cell lists, the current cell and
			// search-as-type all hold column indices, and each is told about the inserted range.
			if(this.fGroupObject != null)
			{
				this.fGroupObject.OnGridAddCol(colBeforeIndex, count);
				if(this.fLastGroupObject != null) this.fLastGroupObject.OnGridAddCol(colBeforeIndex, count);
			}

			if(this.fSortObject != null)
			this.fSortObject.OnGridAddCol(colBeforeIndex, count);

			this.fMergedCells.OnColRangeAdded(colBeforeIndex, count);
			this.fSelectedCells.OnColRangeAdded(colBeforeIndex, count);

			this.CurCellOnColAdded(colBeforeIndex, count);

			this.AdjustSearchAsTypeObject();
			if(this.fSearchAsTypeObject.fManager != null)
				this.fSearchAsTypeObject.fManager.OnColAdded(colBeforeIndex, count);

			// Auto-resize and auto-height run after every dependent structure knows the new
			// columns; auto-height is skipped during init.
			if(this.fAutoResizeCols)
				this.DoAutoResizeCols(0, 0, false, !this.ShallHeaderAutoHeightOnEvent(iGAutoHeightEvents.OnAddCol), !this.ShallFooterAutoHeightOnEvent(iGAutoHeightEvents.OnAddCol));

			if(!init)
			{
				this.AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnAddCol, false);
				this.AutoHeightFooterOnEvent(iGAutoHeightEvents.OnAddCol, false);
			}

			// A tree column at or past the insertion index moves up by count.
			if(this.IsTreeColSpecified() && colBeforeIndex <= this.fTreeColIndex)
				this.fTreeColIndex += count;

			// The event args carry colBeforeIndex - 1 and count; the repaint request follows the
			// event.
			iGColSetChangeEventArgs e = new iGColSetChangeEventArgs(colBeforeIndex - 1, count);
			this.OnColsAdded(e);

			this.InvalidateGridAndAdjustScrollBarsIfRedraw();
			return colBeforeIndex;
		}
		#endregion Col Collection
	}
	#endregion Grid
}
