using System;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The parameters a new row gets (iGrid.DefaultRow, Rows.Add(pattern)).
    /// </summary>
    public class iGRowPattern
    {
        internal iGRowData fRowData;

        public iGRowPattern()
        {
            fRowData = new iGRowData();
            fRowData.Height = 17;
            fRowData.NormalCellHeight = 17;
            fRowData.Level = 0;
            fRowData.Visible = true;
            fRowData.VisibleFiltered = true;
            fRowData.VisibleParentExpanded = true;
            fRowData.Expanded = true;
            fRowData.Sortable = true;
            fRowData.Selectable = true;
            fRowData.Type = iGRowType.Normal;
            fRowData.TreeButton = iGTreeButtonState.Hidden;
        }

        public int Height
        {
            get { return fRowData.Height; }
            set
            {
                iGrid.CheckRowHeight(value);
                fRowData.Height = value;
            }
        }

        /// <summary>
        /// The height of the normal cells of a row that also shows a row text cell.
        /// </summary>
        public int NormalCellHeight
        {
            get { return fRowData.NormalCellHeight; }
            set
            {
                iGrid.CheckRowHeight(value);
                fRowData.NormalCellHeight = value;
            }
        }

        public iGCellStyle CellStyle
        {
            get { return fRowData.CellStyle; }
            set { fRowData.CellStyle = value; }
        }
    }

    /// <summary>
    /// The default row pattern used in the designer.
    /// </summary>
    public class iGDesignTimeDefaultRowPattern : iGRowPattern
    {
        internal iGrid fGrid;

        internal iGDesignTimeDefaultRowPattern(iGrid grid)
        {
            fGrid = grid;
        }
    }

    /// <summary>
    /// The parameters a new column gets (iGrid.DefaultCol, Cols.Add(pattern), iGCol.Pattern).
    /// </summary>
    public class iGColPattern
    {
        internal const int cDefaultWidth = 60;

        internal iGColData fColData;
        internal iGCellData fDefaultCell;
        internal iGColHdrData fColHdr;

        public iGColPattern()
        {
            fColData = new iGColData();
            fColData.Width = cDefaultWidth;
            fColData.MinWidth = -1;
            fColData.MaxWidth = -1;
            fColData.Visible = true;
            fColData.AllowSizing = true;
            fColData.AllowMoving = true;
            fColData.AllowGrouping = true;
            fColData.ShowWhenGrouped = false;
            fColData.IncludeInSelect = true;
            fColData.SortOrder = iGSortOrder.Ascending;
            // A header click sorts a column only when its SortType is not None.
            fColData.SortType = iGSortType.ByValue;
            fDefaultCell = new iGCellData();
            fDefaultCell.ImageIndex = -1;
            fDefaultCell.SpanCols = 1;
            fDefaultCell.SpanRows = 1;
            fColHdr = new iGColHdrData(null, -1);
        }

        /// <summary>
        /// The grid's own default column: it has its styles, which every new column clones.
        /// </summary>
        internal iGColPattern(iGrid grid) : this()
        {
            fColData.CellStyle = new iGCellStyle(true);
            fColData.ColHdrStyle = new iGColHdrStyle(true);
        }

        internal iGColData ColData
        {
            get { return fColData; }
        }

        internal iGCellData DefaultCell
        {
            get { return fDefaultCell; }
        }

        internal iGColHdrData ColHdr
        {
            get { return fColHdr; }
        }

        public string Key
        {
            get { return fColData.Key; }
            set { fColData.Key = value; }
        }

        public int Width
        {
            get { return fColData.Width; }
            set
            {
                iGrid.CheckColWidth(value, fColData.MinWidth, fColData.MaxWidth);
                fColData.Width = value;
            }
        }

        public iGCellStyle CellStyle
        {
            get { return fColData.CellStyle; }
            set { fColData.CellStyle = value; }
        }

        public iGColHdrStyle ColHdrStyle
        {
            get { return fColData.ColHdrStyle; }
            set { fColData.ColHdrStyle = value; }
        }
    }

    /// <summary>
    /// The default column pattern used in the designer.
    /// </summary>
    public class iGDesignTimeDefaultColPattern : iGColPattern
    {
        internal iGrid fGrid;

        internal iGDesignTimeDefaultColPattern(iGrid grid) : base(grid)
        {
            fGrid = grid;
        }
    }

    /// <summary>
    /// The data of a new cell (one per column, used by SetRowCellsFromPatterns).
    /// </summary>
    public class iGCellPattern
    {
        internal iGCellData fData;
    }

    /// <summary>
    /// The data of a new header row (AddHeaderRows).
    /// </summary>
    public class iGHdrRowPattern
    {
        internal iGHdrRowData fData;

        public iGHdrRowPattern()
        {
            fData = new iGHdrRowData(19, true);
        }
    }
}
