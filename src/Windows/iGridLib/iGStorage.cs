using System;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The stored state of a row. A value type: the grid reads a copy, changes it and writes it back.
    /// </summary>
    internal struct iGRowData
    {
        public int Level;
        public int Height;
        public int NormalCellHeight;
        public bool Visible;
        public bool VisibleParentExpanded;
        public bool VisibleFiltered;
        public bool Expanded;
        public bool Sortable;
        public bool Selectable;
        public iGRowType Type;
        public iGTreeButtonState TreeButton;
        public iGCellStyle CellStyle;
        public string Key;
    }

    /// <summary>
    /// The stored state of a cell. A spanned-over cell holds the negative offset back to the
    /// root of its merge in SpanCols and SpanRows.
    /// </summary>
    internal struct iGCellData
    {
        public object Value;
        public object AuxValue;
        public int ImageIndex;
        public iGCellStyle Style;
        public int SpanCols;
        public int SpanRows;
    }

    /// <summary>
    /// The stored state of a column.
    /// </summary>
    internal struct iGColData
    {
        public int Width;
        public int MinWidth;
        public int MaxWidth;
        public bool Visible;
        public bool ShowWhenGrouped;
        public bool AllowSizing;
        public bool AllowMoving;
        public bool AllowGrouping;
        public bool IncludeInSelect;
        public bool CustomGrouping;
        public iGSortOrder SortOrder;
        public iGSortType SortType;
        public iGCellStyle CellStyle;
        public iGColHdrStyle ColHdrStyle;
        public string Key;
    }

    /// <summary>
    /// The stored state of a column header cell.
    /// </summary>
    internal struct iGColHdrData
    {
        public object Value;
        public object AuxValue;
        public int ImageIndex;
        public iGColHdrStyle Style;
        public int SpanCols;
        public int SpanRows;

        public iGColHdrData(object value, int imageIndex)
        {
            Value = value;
            AuxValue = null;
            ImageIndex = imageIndex;
            Style = null;
            SpanCols = 1;
            SpanRows = 1;
        }
    }

    /// <summary>
    /// The stored state of a header row.
    /// </summary>
    internal struct iGHdrRowData
    {
        public int Height;
        public bool Visible;

        public iGHdrRowData(int height, bool visible)
        {
            Height = height;
            Visible = visible;
        }
    }

    /// <summary>
    /// The stored state of a footer cell.
    /// </summary>
    internal struct iGFooterCellData
    {
        public object Value;
        public object AuxValue;
        public int ImageIndex;
        public iGFooterCellStyle Style;
        public decimal Total;
        public iGAggregateFunction AggregateFunction;

        /// <summary>
        /// An empty footer cell: no value, no image (ImageIndex -1) and no aggregate function.
        /// </summary>
        public static iGFooterCellData DefaultFactory()
        {
            iGFooterCellData data = new iGFooterCellData();
            data.ImageIndex = -1;
            data.AggregateFunction = iGAggregateFunction.None;
            return data;
        }

        public static iGFooterCellData[] DefaultArrayFactory(int count)
        {
            iGFooterCellData[] array = new iGFooterCellData[count];
            iGFooterCellData data = DefaultFactory();
            for (int i = 0; i < count; i++)
                array[i] = data;
            return array;
        }
    }

    /// <summary>
    /// The stored state of a footer row.
    /// </summary>
    internal struct iGFooterRowData
    {
        public int Height;
        public bool Visible;

        public iGFooterRowData(int height, bool visible)
        {
            Height = height;
            Visible = visible;
        }
    }

    /// <summary>
    /// A page of row slots with their cells. The grid decides which page and slot a row uses
    /// (iGRowNavigator); a slot once added stays in the page, and the grid reuses the slots of
    /// removed rows.
    /// </summary>
    internal class iGPage
    {
        // Number of slots in use; slots 0 .. fRowCount - 1 hold rows.
        internal int fRowCount;

        private int fColCount;
        private iGRowData[] fRows;
        private iGCellData[][] fCells;

        public iGPage(int capacity, int colCount)
        {
            fColCount = colCount;
            fRows = new iGRowData[capacity];
            fCells = new iGCellData[capacity][];
        }

        /// <summary>
        /// Fills count free slots with rowData and copies of defaultCells, and returns the
        /// index of the first of them; the others follow it.
        /// </summary>
        public int AddRows(int count, iGCellData[] defaultCells, iGRowData rowData)
        {
            int first = fRowCount;
            for (int i = first; i < first + count; i++)
            {
                fRows[i] = rowData;
                fCells[i] = new iGCellData[fColCount];
                Array.Copy(defaultCells, fCells[i], fColCount);
            }
            fRowCount += count;
            return first;
        }

        /// <summary>
        /// Inserts count columns before colBefore in every row; the new cells are taken from
        /// defaultCells, which already holds the new columns at the same indices.
        /// </summary>
        public void AddCol(int colBefore, int count, iGCellData[] defaultCells)
        {
            int newColCount = fColCount + count;
            for (int i = 0; i < fRowCount; i++)
            {
                iGCellData[] oldCells = fCells[i];
                iGCellData[] newCells = new iGCellData[newColCount];
                Array.Copy(oldCells, 0, newCells, 0, colBefore);
                Array.Copy(defaultCells, colBefore, newCells, colBefore, count);
                Array.Copy(oldCells, colBefore, newCells, colBefore + count, fColCount - colBefore);
                fCells[i] = newCells;
            }
            fColCount = newColCount;
        }

        public void RemoveCol(int colIndex, int count)
        {
            int newColCount = fColCount - count;
            for (int i = 0; i < fRowCount; i++)
            {
                iGCellData[] oldCells = fCells[i];
                iGCellData[] newCells = new iGCellData[newColCount];
                Array.Copy(oldCells, 0, newCells, 0, colIndex);
                Array.Copy(oldCells, colIndex + count, newCells, colIndex, newColCount - colIndex);
                fCells[i] = newCells;
            }
            fColCount = newColCount;
        }

        public iGRowData GetRowData(int rowIndex)
        {
            return fRows[rowIndex];
        }

        public void SetRowData(int rowIndex, iGRowData value)
        {
            fRows[rowIndex] = value;
        }

        public void SetRowKey(int rowIndex, string value)
        {
            fRows[rowIndex].Key = value;
        }

        public void SetRowLevel(int rowIndex, int value)
        {
            fRows[rowIndex].Level = value;
        }

        public void SetRowType(int rowIndex, iGRowType value)
        {
            fRows[rowIndex].Type = value;
        }

        public void SetRowVisibleParentExpanded(int rowIndex, bool value)
        {
            fRows[rowIndex].VisibleParentExpanded = value;
        }

        public void SetRowSortable(int rowIndex, bool value)
        {
            fRows[rowIndex].Sortable = value;
        }

        public void SetRowSelectable(int rowIndex, bool value)
        {
            fRows[rowIndex].Selectable = value;
        }

        public void SetRowTreeButton(int rowIndex, iGTreeButtonState value)
        {
            fRows[rowIndex].TreeButton = value;
        }

        public void SetRowLevelAndExpanded(int rowIndex, int level, bool expanded)
        {
            fRows[rowIndex].Level = level;
            fRows[rowIndex].Expanded = expanded;
        }

        public void SetRowExpanded(int rowIndex, bool value)
        {
            fRows[rowIndex].Expanded = value;
        }

        public void SetRowCellStyle(int rowIndex, iGCellStyle value)
        {
            fRows[rowIndex].CellStyle = value;
        }

        /// <summary>
        /// Overwrites all the cells of a row with copies of cells (one per column).
        /// </summary>
        public void SetRowCells(int rowIndex, iGCellData[] cells)
        {
            Array.Copy(cells, fCells[rowIndex], fColCount);
        }

        /// <summary>
        /// Copies all the cells of a row into cells (one per column).
        /// </summary>
        public void GetRowCells(int rowIndex, iGCellData[] cells)
        {
            Array.Copy(fCells[rowIndex], cells, fColCount);
        }

        public iGCellData GetCellData(int rowIndex, int colIndex)
        {
            return fCells[rowIndex][colIndex];
        }

        public void SetCellData(int rowIndex, int colIndex, iGCellData value)
        {
            fCells[rowIndex][colIndex] = value;
        }

        public void SetCellValue(int rowIndex, int colIndex, object value)
        {
            fCells[rowIndex][colIndex].Value = value;
        }

        public void SetCellAuxValue(int rowIndex, int colIndex, object value)
        {
            fCells[rowIndex][colIndex].AuxValue = value;
        }

        public void SetCellImageIndex(int rowIndex, int colIndex, int value)
        {
            fCells[rowIndex][colIndex].ImageIndex = value;
        }

        public void SetCellStyle(int rowIndex, int colIndex, iGCellStyle value)
        {
            fCells[rowIndex][colIndex].Style = value;
        }

        public void SetCellSpanCols(int rowIndex, int colIndex, int value)
        {
            fCells[rowIndex][colIndex].SpanCols = value;
        }

        public void SetCellSpanRows(int rowIndex, int colIndex, int value)
        {
            fCells[rowIndex][colIndex].SpanRows = value;
        }

        public void SetCellSpanColsRows(int rowIndex, int colIndex, int valueCols, int valueRows)
        {
            fCells[rowIndex][colIndex].SpanCols = valueCols;
            fCells[rowIndex][colIndex].SpanRows = valueRows;
        }
    }
}
