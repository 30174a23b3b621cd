/*
 * Wraps iGrid with index-based helpers for rows, cells and columns, and one chosen main column
 * that AutoWidthMainCol stretches to fill the visible width. The constructor sets the grid's
 * search window labels from HVUIStrings and hooks a mouse handler that, while NoEditByMouse is
 * set, cancels the default action for clicks on the current cell.
 */
using System;
using System.ComponentModel;
using EvteRio.Windows.iGridLib;

namespace EvteRio.HelpViewer
{
	[DesignerCategory("")] //prevent IDE error: "designer instance cannot be created, open GUI in MainForm.cs instead (Open in designer)"
	public class HVGrid : iGrid
	{
		int MainColWidth;
		public int MainColIndex;
		public bool NoEditByMouse;

		public HVGrid()
		{
			UIStrings.SearchWindowLabelNext = HVUIStrings.Me.SearchWindowLabelNext;
			UIStrings.SearchWindowLabelPrev = HVUIStrings.Me.SearchWindowLabelPrevious;

			this.CellMouseDown += HVGrid_CellMouseDown;
		}

		void HVGrid_CellMouseDown(object sender, iGCellMouseDownEventArgs e)
		{
			if (!NoEditByMouse) return;

			iGCell curCell = this.CurCell;
			if (curCell != null)
				if (curCell.ColIndex == e.ColIndex && curCell.RowIndex == e.RowIndex)
					e.DoDefault = false;
		}

		/// <summary>
		/// Walks up the Parent links recursively and expands each ancestor so the given row can be
		/// seen; the row itself is not expanded.
		/// </summary>
		public void ExpandAllParentRows(iGRow row)
		{
			if (null == row) return;

			iGRow parentRow = row.Parent;

			if (null == parentRow) return;

			parentRow.Expanded = true;

			ExpandAllParentRows(parentRow);
		}


		public int CurRowIndex
		{
			get
			{
				iGRow curRow = CurRow;
				if (curRow == null) return -1;
				else return curRow.Index;
			}
		}

		public object this[int rowIndex, int colIndex]
		{
			get { return CellValues[rowIndex, colIndex]; }
			set { CellValues[rowIndex, colIndex] = value; }
		}


		public int AddRow()
		{
			return Rows.AddRange(1);
		}


		public int RowCount
		{
			get { return Rows.Count; }
		}

		public bool GetRowVisible(int rowIndex)
		{
			return GetRowData(rowIndex).Visible;
		}

		public int GetRowLevel(int rowIndex)
		{
			return GetRowData(rowIndex).Level;
		}


		public void AutoWidthMainCol(bool fast = false)
		{
			if (Cols.Count == 0) return;

			BeginUpdate();

			// Fast mode reuses the auto-fit width cached by an earlier call; the first call, or
			// any call while the cache is still 0, measures again.
			if (!fast || (MainColWidth == 0))
			{
				Cols[MainColIndex].AutoWidth();
				MainColWidth = Cols[MainColIndex].Width;
			}

			int maxAutoWidth = ClientSize.Width - VScrollBar.Width;
			if (RowHeader.Visible)
				maxAutoWidth -= RowHeader.Width;

			// Example: client width 500, scrollbar 17 and no row header give 483; a fitted width
			// of 300 becomes 483, while 600 is kept.
			if (MainColWidth < maxAutoWidth)
				Cols[MainColIndex].Width = maxAutoWidth;
			else
				Cols[MainColIndex].Width = MainColWidth;

			EndUpdate();
		}


		public void SelectFirstVisibleRow()
		{
			for (int j = 0, n = Rows.Count; j < n; ++j)
			{
				if (GetRowVisible(j))
				{
					SetCurRow(j);
					return;
				}
			}
		}

		public void SetColumn(int index, string title, bool visible)
		{
			// add column (if defined index does not exist)
			if (index >= Cols.Count)
				Cols.Count = index+1;

			iGCol column = Cols[index];
			column.Key = title;
			column.Text = title;
			column.Visible = visible;
		}
	}
}
