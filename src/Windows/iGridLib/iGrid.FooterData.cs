/*
 * Keeps the grid's footer in three parallel stores: per-row height and visibility, a row-major
 * cell array with the cell for footer row r and column c at r * fColCount + c, and a span map
 * whose entry at each index holds the flat index of that cell's span origin. CreateFooterData,
 * SetFooterRowCount, RemoveFooterRowRange and the column add and remove hooks rebuild these stores
 * together so the indexing stays valid. RecalcTotals goes through each column that has an
 * aggregate function, lets IncludeRowInTotalsCalculation handlers drop rows, writes the results
 * into the footer cells and then raises FooterTotalsUpdated. It skips the aggregation when the
 * count from UpdateAggregateFunctionCount is zero.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace EvteRio.Windows.iGridLib
{
	public partial class iGrid: Control
	{
		#region Properties

		/// <summary>
		/// Gets an iGFooter object which represents the last optional part of the iGrid
		/// and allows you to customize the display area and appearance of its part at the bottom.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
		[Category("iGrid Areas"),
		Description("The set of properties which allow you to set up the footer.")]
		public iGFooter Footer
		{
			// Creates the footer object on first read, so this getter never returns null and later
			// reads share one instance.
			get
			{
				if(this.fFooter != null)
				{
					return this.fFooter;
				}
				else
				{
					this.fFooter = new iGFooter(this);

					return this.fFooter;
				}
			}
		}

		/// <summary>
		/// Designer hook under the ShouldSerialize naming convention; the serialize manager decides
		/// based on the footer object's state.
		/// </summary>
		private bool ShouldSerializeFooter()
		{
			return (iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(Footer));
		}

		private void ResetFooter()
		{
			// Only the separating line is reset, and it gets a clone rather than the default
			// object itself.
			Footer.SeparatingLine = (iGSeparatingLine)iGFooter.cDefaultSeparatingLine.Clone();
		}

		/// <summary>
		/// Gets or sets a flag indicating that totals are recalculated when row and cell data changes or rows sorting is changed.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior"),
		Description("Determines whether totals are recalculated on appropriate events")]
		public bool CalculateTotals
		{
			get
			{
				return fCalculateTotals;
			}
			set
			{
				// Only stored here; RecalcTotals returns before computing anything when it is
				// false.
				fCalculateTotals = value;
			}
		}

		#endregion
		#region Public

		/// <summary>
		/// Counts the footer cells in all columns and footer rows whose aggregate function isn't
		/// None. RecalcTotals skips all aggregation when this count is zero, so it has to match the
		/// current footer cells.
		/// </summary>
		private void UpdateAggregateFunctionCount()
		{
			fAggregateFunctionCount = 0;

			for(int i = 0; i < fColCount; i++)
			{
				for(int r = 0; r < fFooterRowCount; r++)
				{
					if(GetFooterCellDataInternal(r, i).AggregateFunction != iGAggregateFunction.None)
					{
						fAggregateFunctionCount++;
					}
				}
			}
		}

		private void RecalcTotals()
		{
			// Returns before raising any event while redraw is off or in design mode.
			if(!this.fRedraw || DesignMode)
			{
				return;
			}

			// Raised before the aggregate check, so handlers run even when there is nothing to
			// compute or CalculateTotals is false.
			OnRecalculateTotals(EventArgs.Empty);

			if((fAggregateFunctionCount == 0) || (!this.fCalculateTotals))
			{
				return;
			}

			// One event args object is reused for every row, column and footer row, and its fields
			// are overwritten before each raise.
			iGIncludeRowInTotalsCalculationEventArgs e = new iGIncludeRowInTotalsCalculationEventArgs(0, 0, 0);

			for(int c = 0; c < fColCount; c++)
			{
				// funcs holds this column's function for each footer row. A column with no
				// function in any footer row is skipped entirely.
				iGAggregateFunction[] funcs = new iGAggregateFunction[fFooterRowCount];
				bool foundFunc = false;
				for(int f = 0; f < fFooterRowCount; f++)
				{
					funcs[f] = GetFooterCellDataInternal(f, c).AggregateFunction;
					if(funcs[f] != iGAggregateFunction.None)
					{
						foundFunc = true;
					}
				}

				if(foundFunc)
				{
					int[] counts   = new int[fFooterRowCount];
					decimal[] values = new decimal[fFooterRowCount];
					int[] vCounts  = new int[fFooterRowCount];
					decimal tempVal;
					bool? isNum;

					// Only normal rows that are displayable under both visibility and filtering
					// take part.
					for(int r = 0; r < fRowCount; r++)
					{
						iGRowData rData = GetRowDataInternal(r);
						if(rData.Type == iGRowType.Normal && IsRowDisplayable(rData.Visible, rData.VisibleFiltered))
						{
							for(int f = 0; f < fFooterRowCount; f++)
							{
								// tempVal and isNum are reset for each footer row, so each
								// function converts the cell value on its own.
								tempVal = 0;
								isNum = null;
								switch(funcs[f])
								{
								case iGAggregateFunction.None:
									break;
								// Count adds every row the handler leaves included, whether or not
								// its value is numeric.
								case iGAggregateFunction.Count:
									#region Count
									e.fRowIndex = r;
									e.fColIndex = c-1;
									e.fFooterRowIndex = f;
									e.fDoDefault = true;
									OnIncludeRowInTotalsCalculation(e);
									if(e.fDoDefault)
									{
										counts[f]++;
									}
									#endregion
									break;
								default:
									#region Sum, Min, Max, Avg
									e.fRowIndex = r;
									e.fColIndex = c-1;
									e.fFooterRowIndex = f;
									e.fDoDefault = true;
									OnIncludeRowInTotalsCalculation(e);
									if(e.fDoDefault)
									{
										if(!isNum.HasValue)
										{
											// Conversion to decimal: null and DBNull aren't
											// numeric, strings go through decimal.TryParse with
											// the current culture, and other types go through
											// Convert.ToDecimal, where any exception means not
											// numeric. Example: the values 3, "x", null and 5 give
											// two numeric values.
											object o = GetCellDataInternal(r, c).Value;
											if(o == null || o == DBNull.Value)
											{
												isNum = false;
											}
											else if(o.GetType() == typeof(String))
											{
												isNum = decimal.TryParse((String)o, out tempVal);
											}
											else
											{
												try
												{
													tempVal = Convert.ToDecimal(o);
													isNum = true;
												}
												catch(Exception)
												{
													isNum = false;
												}
											}
										}

										// Only numeric values raise vCounts, which seeds Minimum
										// and Maximum with the first value and divides the Average
										// sum. With 3 and 5, Sum is 8, Average 4, Minimum 3 and
										// Maximum 5.
										if(isNum.Value)
										{
											vCounts[f]++;
											switch(funcs[f])
											{
											case iGAggregateFunction.Sum:
											case iGAggregateFunction.Average:
												values[f] = values[f] + tempVal;
												break;
											case iGAggregateFunction.Minimum:
												if(vCounts[f] == 1)
												{
													values[f] = tempVal;
												}
												else
												{
													if(tempVal < values[f])
													{
														values[f] = tempVal;
													}
												}
												break;
											case iGAggregateFunction.Maximum:
												if(vCounts[f] == 1)
												{
													values[f] = tempVal;
												}
												else
												{
													if(tempVal > values[f])
													{
														values[f] = tempVal;
													}
												}
												break;
											}
										}
									}
									#endregion
									break;
								}
							}
						}
					}

					// Writes this column's results. Sum, Minimum and Maximum write 0 when no value
					// was numeric, since values start at zero.
					for(int f = 0; f < fFooterRowCount; f++)
					{
						switch(funcs[f])
						{
						case iGAggregateFunction.None:
							break;
						case iGAggregateFunction.Count:
							SetFooterCellValueAndTotalInternal(f, c, counts[f]);
							break;
						case iGAggregateFunction.Sum:
						case iGAggregateFunction.Minimum:
						case iGAggregateFunction.Maximum:
							SetFooterCellValueAndTotalInternal(f, c, values[f]);
							break;
						case iGAggregateFunction.Average:
							// When no value was numeric, Average sets the cell value to null and
							// its total to 0 instead of dividing by zero.
							if(vCounts[f] > 0)
							{
								SetFooterCellValueAndTotalInternal(f, c, values[f] / vCounts[f]);
							}
							else
							{
								SetFooterCellValueAndTotalInternal(f, c, null , 0);
							}
							break;
						}
					}
				}
			}

			// Once all columns are done, handlers are notified, the footer height may adjust to
			// the new contents and the grid repaints.
			OnFooterTotalsUpdated(EventArgs.Empty);

			AutoHeightFooterOnEvent(iGAutoHeightEvents.OnContentsChange, true);

			InvalidateGridAndAdjustScrollBarsIfRedraw(false);
		}

		/// <summary>
		/// Gets or sets the total height of the visible footer rows.
		/// </summary>
		internal int FooterVisibleRowsTotalHeight
		{
			get
			{
				// Sums the heights of visible footer rows only; hidden rows add nothing.
				int v = 0;

				for (int i = 0; i < fFooterRowCount; i++)
				{
					if(fFooterRows[i].Visible) v += fFooterRows[i].Height;
				}
				return v;
			}
			set
			{
				if(value <= 0)
				{
					throw new ArgumentOutOfRangeException("value", "Value cannot be less than or equal to zero");
				}

				int currentTotal = FooterVisibleRowsTotalHeight;
				if (value == currentTotal) return;

				int visibleCount = 0;

				for (int i = 0; i < fFooterRowCount; i++)
				if(fFooterRows[i].Visible) visibleCount++;

				// When no row is visible, the height can't be distributed and the value is
				// ignored.
				if (visibleCount == 0) return;

				// The difference is spread evenly over the visible rows, and the remainder of the
				// integer division goes to the first visible row. Example: two visible rows of 17
				// set to 41 gives a difference of 7, so each row gets +3 and the first gets +1
				// more, for heights of 21 and 20. A negative difference gives a negative
				// remainder, so the total still matches.
				int perRowDelta = (value - currentTotal) / visibleCount;
				Boolean first = true;

				for (int i = 0; i < fFooterRowCount; i++)
				if(fFooterRows[i].Visible)
				{
					if (first)
					{
						fFooterRows[i].Height += (value - currentTotal) % visibleCount;
						first = false;
					}
					fFooterRows[i].Height += perRowDelta;
				}
				InvalidateGridAndAdjustScrollBarsIfRedraw();
			}
		}

		internal void CheckFooterCellIndices(int rowIndex, int colIndex)
		{
			CheckFooterRowIndex(rowIndex);
			CheckColIndex(colIndex);
		}

		/// <summary>
		/// Valid indices run from 0 to fFooterRowCount - 1.
		/// </summary>
		internal void CheckFooterRowIndex(int rowIndex)
		{
			if(rowIndex < 0 || rowIndex >= this.fFooterRowCount)
			{
				throw new ArgumentOutOfRangeException();
			}
		}

		#endregion
		#region Private

		/// <summary>
		/// Requires a non-empty range that starts at zero or later and ends within the current
		/// footer rows. With 3 rows, index 1 and count 2 pass, while index 2 and count 2 throw
		/// ArgumentException.
		/// </summary>
		private void CheckFooterRowIndexAndCount(int rowIndex, int rowCount)
		{
			if(rowIndex < 0 || rowCount <= 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			if(rowIndex + rowCount > this.fFooterRowCount)
			{
				throw new ArgumentException("Invalid row index or count");
			}
		}

		#endregion
	}

	partial class iGrid : Control
	{
		#region Public

		/// <summary>
		/// Builds the footer from scratch: one visible row of height 17, default cells for every
		/// column, and a span map in which each cell is its own origin, so no cells are merged.
		/// </summary>
		private void CreateFooterData()
		{
			fFooterRowCount = 1;
			fFooterRows = new iGFooterRowData[fFooterRowCount];

			for(int i = 0; i < fFooterRowCount; i++)
			{
				fFooterRows[i] = new iGFooterRowData(17, true);
			}

			int tempCellCount = fColCount * fFooterRowCount;

			fFooterCells = iGFooterCellData.DefaultArrayFactory(tempCellCount);

			fFooterSpanMap = new int[tempCellCount];
			for(int i = 0; i < tempCellCount; i++)
				fFooterSpanMap[i] = i;
        }
		
		internal void SetFooterRowCount(int newRowCount )
		{
			if(newRowCount < 0)
			{
				throw new ArgumentOutOfRangeException();
			}

			if(this.fFooterRowCount == newRowCount )
			{
				return;
			}

			// Any edit and any search-as-type are cancelled before the arrays change.
			CancelAnyEdit();
			CancelSearchAsType();

			if(newRowCount > this.fFooterRowCount )
			{
				Array.Resize<iGFooterRowData>(ref this.fFooterRows, newRowCount);
				for(int r = this.fFooterRowCount; r < newRowCount; r++)
				{
					this.fFooterRows[r] = new iGFooterRowData(17, true);
				}
				int n = newRowCount * this.fColCount;
				Array.Resize<iGFooterCellData>(ref this.fFooterCells, n);
				// One value from DefaultFactory is assigned to every added cell slot.
				iGFooterCellData d = iGFooterCellData.DefaultFactory();
				for(int c = this.fFooterRowCount * this.fColCount; c < n; c++)
				{
					this.fFooterCells[c] = d;
				}
				Array.Resize<Int32>(ref this.fFooterSpanMap, n);
				// Each added cell maps to itself, so new rows start without spans.
				for(int x = this.fFooterRowCount * this.fColCount; x < n; x++)
				{
					this.fFooterSpanMap[x] = x;
				}
				this.fFooterRowCount = newRowCount;
			}
			else
			{
				// Storage is row-major, so truncating the arrays removes exactly the cells of the
				// trailing rows.
				Array.Resize<iGFooterRowData>(ref this.fFooterRows, newRowCount);
				int n = newRowCount * this.fColCount;
				Array.Resize<iGFooterCellData>(ref this.fFooterCells, n);
				Array.Resize<Int32>(ref this.fFooterSpanMap, n);
				this.fFooterRowCount = newRowCount;
				AutoHeightFooterOnEvent(iGAutoHeightEvents.OnRemoveRow, false);
			}

			InvalidateGridAndAdjustScrollBarsIfRedraw();
		}

   		internal void RemoveFooterRowRange(int rowIndex, int count)
		{
			if(count < 0)
			{
				throw new ArgumentOutOfRangeException();
			}

			// rowIndex must be 1 or more, so this method can't remove the first footer row.
			if(rowIndex < 1)
			{
				throw new ArgumentOutOfRangeException();
			}

			CheckFooterRowIndexAndCount(rowIndex, count);

			if(count == 0)
			{
				return;
			}

			int newFooterRowCount;
			int newCellCount;
			int spanIndex;
			iGFooterRowData[] newFooterRowList;
			iGFooterCellData[] newCellList;
			Int32[]          newSpanMap;

			int i;

			newFooterRowCount = this.fFooterRowCount - count;
			newFooterRowList  = new iGFooterRowData[newFooterRowCount];
			// Rows and cells before rowIndex are copied unchanged, and those after the removed
			// block move up by count rows.
			Array.Copy(this.fFooterRows, newFooterRowList, rowIndex);

			for(i = 0; i < (this.fFooterRowCount - rowIndex - count); i++)
			{
				newFooterRowList[rowIndex + i] = this.fFooterRows[rowIndex + i + count];
			}
			this.fFooterRows = newFooterRowList;

			newCellCount = newFooterRowCount * this.fColCount;
			newCellList  = new iGFooterCellData[newCellCount];
			Array.Copy(this.fFooterCells, newCellList, rowIndex * this.fColCount);

			for(i = 0; i < (this.fFooterRowCount - rowIndex - count); i++)
			{
				for(int j = 0; j < this.fColCount; j++)
				{
					newCellList[(rowIndex + i) * this.fColCount + j] = this.fFooterCells[(rowIndex + i + count) * this.fColCount + j];
				}
			}
			this.fFooterCells = newCellList;

			newSpanMap = new int[newCellCount];
			Array.Copy(this.fFooterSpanMap, newSpanMap, rowIndex * this.fColCount);
			// spanIndex is the old flat index of the first cell after the removed block, and
			// origins at or beyond it move back by count * fColCount. Example: with 3 columns and
			// row 1 of 4 removed, spanIndex is 6 and an origin of 9 becomes 6.
			spanIndex = (rowIndex + count) * this.fColCount;
			for(int r = 0; r < (fFooterRowCount - rowIndex - count); r++)
			{
				for(int c = 0; c < fColCount; c++)
				{
					Int32 si = this.fFooterSpanMap[(rowIndex + r + count) * fColCount + c];
					if (si >= spanIndex) si = si - count * fColCount;
					newSpanMap[(rowIndex + r) * fColCount + c] = si;
				}
			}
			this.fFooterSpanMap = newSpanMap;

			this.fFooterRowCount = newFooterRowCount;

            AutoHeightFooterOnEvent(iGAutoHeightEvents.OnRemoveRow, false);
			InvalidateGridAndAdjustScrollBarsIfRedraw();
		}

		/// <summary>
		/// Drops all footer rows and cells and returns to the single default row.
		/// </summary>
		internal void FooterResetData()
		{
			CreateFooterData();
			InvalidateGridAndAdjustScrollBarsIfRedraw();
		}

		/// <summary>
		/// Expects fColCount to already include the count new columns, so oldColCount is the
		/// previous width. Inserted columns get a default cell and no span, and the other cells
		/// keep their data in order.
		/// </summary>
		private void FooterOnColAdded(int colBefore, int count)
		{
			iGFooterCellData defCell = iGFooterCellData.DefaultFactory();
			int newCount = fColCount * this.fFooterRowCount;
			Int32[] newSpanMap = new Int32[newCount];
			iGFooterCellData[] newCells = new iGFooterCellData[newCount];
			int oldColCount = fColCount - count;
			int index = 0;
			int spanIndex = 0;
			int incDiff = oldColCount - colBefore;

			for(int r = 0; r < fFooterRowCount; r++)
			{
				for(int c = 0; c < fColCount; c++)
				{
					if(fFooterSpanMap != null && (c < colBefore || c >= colBefore + count))
					{
						Int32 si = fFooterSpanMap[spanIndex];
						// (si + incDiff) / oldColCount equals the origin's row, plus 1 when its
						// column is at or after colBefore, which is the number of inserted blocks
						// of count cells before it. Example: 3 columns with 1 inserted before
						// column 1 turns origin 4 (row 1, column 1) into 4 + 2 = 6, which is row
						// 1, column 2 of 4, while origin 3 (row 1, column 0) becomes 4.
						si = si + ((si + incDiff) / oldColCount) * count;
						newSpanMap[index] = si;
						newCells[index] = fFooterCells[spanIndex];
						spanIndex++;
					}
					else
					{
						newSpanMap[index] = index;
						newCells[index] = defCell;
					}
					index++;
				}
			}

			fFooterSpanMap = newSpanMap;
			fFooterCells   = newCells;
		}

		/// <summary>
		/// Expects fColCount to already be reduced by count. spanIndex walks the old cells and
		/// index walks the new ones.
		/// </summary>
		private void FooterOnColRemoved(int colIndex, int count)
		{
			int newCount = fColCount * fFooterRowCount;
			Int32[] newSpanMap = new Int32[newCount];
			iGFooterCellData[] newCells = new iGFooterCellData[newCount];
			int colLastIndex = colIndex + count;
			int oldColCount = fColCount  + count;
			int index = 0;
			int spanIndex = 0;

			// With no columns left, both arrays end up empty.
			if(fColCount > 0)
			{

				for(int r = 0; r < fFooterRowCount; r++)
				{
					// c runs one past the last new column, so removing trailing columns (colIndex
					// equal to fColCount) still moves spanIndex past each row's removed cells.
					for(int c = 0; c <= fColCount; c++)
					{
						if(c == colIndex)
						{
							spanIndex += count;
						}

						if(c < fColCount )
						{
							Int32 spanOrigin = fFooterSpanMap[spanIndex];
							// originCol is the column of the span origin. An origin inside the removed
							// range is moved to colIndex, and that column takes over the origin's
							// cell data. The final step subtracts the removed cells of earlier
							// rows. For 4 columns with column 1 removed, origin 6 becomes 5 and
							// then 4, which is row 1, column 1 of 3.
							Int32 originCol = (spanOrigin % oldColCount);
							if(originCol >= colIndex && originCol < colLastIndex )
							{
								if(c == colIndex)
								{
									newCells[index] = fFooterCells[spanOrigin];
								}
								spanOrigin = spanOrigin - (originCol - colIndex);
							}
							else
							{
								newCells[index] = fFooterCells[spanIndex];
								if(originCol >= colLastIndex)
								{
									spanOrigin = spanOrigin - count;
								}
							}

							spanOrigin = spanOrigin - (spanOrigin / oldColCount) * count;
							newSpanMap[index] = spanOrigin;
							index++;
							spanIndex++;
						}
					}
				}
			}

			fFooterSpanMap = newSpanMap;
			fFooterCells = newCells;
		}

		#region RowData

		internal iGFooterRowData GetFooterRowData(int rowIndex)
		{
			CheckFooterRowIndex(rowIndex);
			return fFooterRows[rowIndex];
		}

		/// <summary>
		/// A negative height throws, and an unchanged height returns without repainting. The flag
		/// decides whether the scroll bars are adjusted as well.
		/// </summary>
		internal void SetFooterRowHeight(int rowIndex, int value, Boolean adjustScrollBarsIfRedraw)
		{
			CheckFooterRowIndex(rowIndex);
			if(value < 0)
			{
				throw new ArgumentOutOfRangeException("value", "Height cannot be negative");
			}

			if(this.fFooterRows[rowIndex].Height == value)
			{
				return;
			}

			fFooterRows[rowIndex].Height = value;
			InvalidateGridAndAdjustScrollBarsIfRedraw(adjustScrollBarsIfRedraw);
		}

		internal void SetFooterRowVisible(int rowIndex, bool value)
		{
			CheckFooterRowIndex(rowIndex);
			if(fFooterRows[rowIndex].Visible == value)
			{
				return;
			}

			this.fFooterRows[rowIndex].Visible = value;

			// When columns auto-resize, changing a footer row's visibility runs a resize pass
			// before the repaint.
			if(fAutoResizeCols)
			{
				DoAutoResizeCols(0, 0, false, false, false);
			}

			InvalidateGridAndAdjustScrollBarsIfRedraw();
		}

		#endregion
		#region CellData

		/// <summary>
		/// Does no range check; GetFooterCellData is the checked variant.
		/// </summary>
		internal iGFooterCellData GetFooterCellDataInternal(int rowIndex, int colIndex)
		{
			return fFooterCells[rowIndex * this.fColCount + colIndex];
		}

		internal iGFooterCellData GetFooterCellData(int rowIndex, int colIndex)
		{
			CheckFooterCellIndices(rowIndex, colIndex);

			return GetFooterCellDataInternal(rowIndex, colIndex);
		}

		private void SetFooterCellValueInternal(int rowIndex, int colIndex, Object value)
		{
			fFooterCells[rowIndex * fColCount + colIndex].Value = value;
		}

		/// <summary>
		/// Value and Total both get the same decimal, so Value holds a boxed decimal.
		/// </summary>
		private void SetFooterCellValueAndTotalInternal(int rowIndex, int colIndex, decimal total)
		{
			int index = rowIndex * fColCount + colIndex;
			fFooterCells[index].Value = total;
			fFooterCells[index].Total = total;
		}

		/// <summary>
		/// Lets Value differ from Total, as when Average stores a null value with a zero total.
		/// </summary>
		private void SetFooterCellValueAndTotalInternal(int rowIndex, int colIndex, Object value, decimal total)
		{
			int index = rowIndex * fColCount + colIndex;
			fFooterCells[index].Value = value;
			fFooterCells[index].Total = total;
		}

		#endregion

		#endregion
	}
}
