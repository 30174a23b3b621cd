using System;
using System.Drawing;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// A row of the grid: a light handle on the grid and the row index.
    /// </summary>
    public class iGRow
    {
        internal iGrid fGrid;
        internal int fIndex;

        internal iGRow(iGrid grid, int rowIndex)
        {
            fGrid = grid;
            fIndex = rowIndex;
        }

        public int Index
        {
            get { return fIndex; }
        }

        public int Level
        {
            get { return fGrid.GetRowData(fIndex).Level; }
            set { fGrid.SetRowLevel(fIndex, value); }
        }

        public bool Expanded
        {
            get { return fGrid.GetRowData(fIndex).Expanded; }
            set { fGrid.ExpandCollapseRow(fIndex, fGrid.GetRowData(fIndex), value); }
        }

        public bool Visible
        {
            get { return fGrid.GetRowData(fIndex).Visible; }
            set { fGrid.SetRowVisible(fIndex, value); }
        }

        public bool Selected
        {
            get { return fGrid.GetRowSelected(fIndex); }
            set { fGrid.SetRowSelected(fIndex, value); }
        }

        public int Height
        {
            get { return fGrid.GetRowData(fIndex).Height; }
            set { fGrid.SetRowHeight(fIndex, value); }
        }

        /// <summary>
        /// The top of the row in the grid's client coordinates.
        /// </summary>
        public int Y
        {
            get { return fGrid.GetRowHdrBounds(fIndex).Y; }
        }

        public iGTreeButtonState TreeButton
        {
            get { return fGrid.GetRowData(fIndex).TreeButton; }
            set { fGrid.SetRowTreeButton(fIndex, value); }
        }

        /// <summary>
        /// The nearest row above with a level one less, or null.
        /// </summary>
        public iGRow Parent
        {
            get
            {
                fGrid.CheckRowIndex(fIndex);
                return fGrid.GetParentRow(fIndex);
            }
        }

        public iGRowCellCollection Cells
        {
            get { return new iGRowCellCollection(fGrid, fIndex); }
        }

        public void EnsureVisible()
        {
            fGrid.CheckRowIndex(fIndex);
            fGrid.EnsureVisibleRow(fIndex);
        }
    }

    /// <summary>
    /// A column of the grid. fIndex is the internal index: 0 is the row text column, so the
    /// public index is one less.
    /// </summary>
    public class iGCol
    {
        internal iGrid fGrid;
        internal int fIndex;

        internal iGCol(iGrid grid, int colIndex)
        {
            fGrid = grid;
            fIndex = colIndex;
        }

        public int Index
        {
            get { return fIndex - 1; }
        }

        public string Key
        {
            get { return fGrid.GetColData(fIndex).Key; }
            set { fGrid.SetColKey(fIndex, value); }
        }

        /// <summary>
        /// The text of the column header (header row 0).
        /// </summary>
        public string Text
        {
            get
            {
                object value = fGrid.GetColHdrData(0, fIndex).Value;
                return value == null ? null : value.ToString();
            }
            set { fGrid.SetColHdrValueAndInvalidateGrid(0, fIndex, value); }
        }

        public int Width
        {
            get { return fGrid.GetColData(fIndex).Width; }
            set { fGrid.SetColWidth(fIndex, value); }
        }

        public bool Visible
        {
            get { return fGrid.GetColData(fIndex).Visible; }
            set
            {
                iGColData colData = fGrid.GetColData(fIndex);
                if (colData.Visible == value)
                    return;
                colData.Visible = value;
                fGrid.SetColData(fIndex, colData);
            }
        }

        public iGCellStyle CellStyle
        {
            get { return fGrid.GetColData(fIndex).CellStyle; }
            set { fGrid.SetColCellStyle(fIndex, value); }
        }

        /// <summary>
        /// The value the cells of this column get in new rows.
        /// </summary>
        public object DefaultCellValue
        {
            get { return fGrid.GetDefaultCell(fIndex).Value; }
            set { fGrid.SetDefaultCellValue(fIndex, value); }
        }

        /// <summary>
        /// The parameters of the column as a pattern. Setting it replaces the column's data, default
        /// cell and header.
        /// </summary>
        public iGColPattern Pattern
        {
            get
            {
                iGColPattern pattern = new iGColPattern();
                pattern.fColData = fGrid.GetColData(fIndex);
                pattern.fDefaultCell = fGrid.GetDefaultCell(fIndex);
                pattern.fColHdr = fGrid.GetColHdrData(0, fIndex);
                return pattern;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                iGColData colData = value.ColData;
                if (colData.CellStyle == null)
                    colData.CellStyle = new iGCellStyle(true);
                if (colData.ColHdrStyle == null)
                    colData.ColHdrStyle = new iGColHdrStyle(true);
                fGrid.SetColData(fIndex, colData);
                fGrid.SetDefaultCell(fIndex, value.DefaultCell);
                fGrid.SetColHdrValueAndInvalidateGrid(0, fIndex, value.fColHdr.Value);
                fGrid.SetColHdrImageIndexAndInvalidateGrid(0, fIndex, value.fColHdr.ImageIndex);
            }
        }

        /// <summary>
        /// Fits the width of the column to its contents.
        /// </summary>
        public void AutoWidth()
        {
            fGrid.AutoWidthCol(fIndex, false, 0, 0, true);
        }
    }

    /// <summary>
    /// A cell of the grid. The column index given to the constructor is the internal one.
    /// </summary>
    public class iGCell
    {
        internal iGrid fGrid;
        internal int fRowIndex;
        internal int fColIndex;

        internal iGCell(iGrid grid, int rowIndex, int colIndex)
        {
            fGrid = grid;
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex - 1; }
        }

        // The setters keep the handle on its row when a sorted grid moves the row.
        public object Value
        {
            get { return fGrid.GetCellData(fRowIndex, fColIndex).Value; }
            set { fRowIndex = fGrid.SetCellValueAndInvalidateGrid(fRowIndex, fColIndex, value, false, false, true); }
        }

        public iGCellStyle Style
        {
            get { return fGrid.GetCellData(fRowIndex, fColIndex).Style; }
            set { fRowIndex = fGrid.SetCellStyleAndInvalidateGrid(fRowIndex, fColIndex, value, false); }
        }
    }

    /// <summary>
    /// A column header cell. The column index given to the constructor is the internal one.
    /// </summary>
    public class iGColHdr
    {
        internal iGrid fGrid;
        internal int fRowIndex;
        internal int fColIndex;

        internal iGColHdr(iGrid grid, int rowIndex, int colIndex)
        {
            fGrid = grid;
            fRowIndex = rowIndex;
            fColIndex = colIndex;
        }

        public int RowIndex
        {
            get { return fRowIndex; }
        }

        public int ColIndex
        {
            get { return fColIndex - 1; }
        }

        public object Value
        {
            get { return fGrid.GetColHdrData(fRowIndex, fColIndex).Value; }
            set { fGrid.SetColHdrValueAndInvalidateGrid(fRowIndex, fColIndex, value); }
        }

        public string Text
        {
            get
            {
                object value = Value;
                return value == null ? null : value.ToString();
            }
            set { Value = value; }
        }

        public int ImageIndex
        {
            get { return fGrid.GetColHdrData(fRowIndex, fColIndex).ImageIndex; }
            set { fGrid.SetColHdrImageIndexAndInvalidateGrid(fRowIndex, fColIndex, value); }
        }

        public iGColHdrStyle Style
        {
            get { return fGrid.GetColHdrData(fRowIndex, fColIndex).Style; }
            set
            {
                fGrid.SetColHdrStyle(fRowIndex, fColIndex, value);
                fGrid.InvalidateHeaderIfRedraw();
            }
        }
    }
}
