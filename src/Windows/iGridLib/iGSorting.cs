using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// How one column takes part in a sort object: its order, its sort type and its position in
    /// the list of sorted columns (SortIndex, -1 when it does not take part).
    /// </summary>
    internal class iGColSortParams
    {
        public iGSortOrder SortOrder = iGSortOrder.None;
        public iGSortType SortType = iGSortType.None;
        public int SortIndex = -1;

        public iGColSortParams Clone()
        {
            return (iGColSortParams)MemberwiseClone();
        }
    }

    /// <summary>
    /// One sorted (or grouped) column as the sort and group code reads it.
    /// </summary>
    internal class iGSortData
    {
        public int ColIndex;
        public iGSortOrder Order;
        public iGSortType Type;
        // Values of the CustomGroupValue event, indexed by the row index before sorting; null when
        // the column has no custom grouping.
        public object[] CustomGroupValues;

        public iGSortData(int colIndex, iGSortOrder order, iGSortType type)
        {
            ColIndex = colIndex;
            Order = order;
            Type = type;
        }
    }

    /// <summary>
    /// The list of columns the grid is sorted (SortObject) or grouped (GroupObject) by.
    /// </summary>
    public class iGSortObject
    {
        private iGrid fGrid;
        private int fCount;

        // One entry per column, by internal column index.
        internal iGColSortParams[] fParams;

        internal iGSortObject(int colCount, iGrid grid, bool isGroupObject)
        {
            fGrid = grid;
            fParams = NewParams(colCount);
        }

        private static iGColSortParams[] NewParams(int count)
        {
            iGColSortParams[] result = new iGColSortParams[count];
            for (int i = 0; i < count; i++)
                result[i] = new iGColSortParams();
            return result;
        }

        /// <summary>
        /// The number of columns in the list. Setting a smaller number drops the last columns.
        /// </summary>
        public int Count
        {
            get
            {
                return fCount;
            }
            set
            {
                while (fCount > value)
                    RemoveAt(fCount - 1);
            }
        }

        /// <summary>
        /// Adds the column (or changes its entry if it is in the list) to be sorted ascending by
        /// value.
        /// </summary>
        public void Add(int colIndex)
        {
            Add(colIndex, iGSortOrder.Ascending, iGSortType.ByValue);
        }

        /// <summary>
        /// Adds the column (or changes its entry if it is in the list).
        /// </summary>
        public void Add(int colIndex, iGSortOrder sortOrder, iGSortType sortType)
        {
            // Public column indices leave out the row text column, internal index 0.
            AddInternal(colIndex + 1, sortOrder, sortType);
        }

        public void Clear()
        {
            for (int i = 0; i < fParams.Length; i++)
                fParams[i] = new iGColSortParams();
            fCount = 0;
        }

        private void AddInternal(int colIndex, iGSortOrder sortOrder, iGSortType sortType)
        {
            iGColSortParams p = fParams[colIndex];
            if (p.SortIndex < 0)
                p.SortIndex = fCount++;
            p.SortOrder = sortOrder;
            p.SortType = sortType;
        }

        private void InsertInternal(int colIndex, int sortIndex, iGSortOrder sortOrder, iGSortType sortType)
        {
            if (fParams[colIndex].SortIndex >= 0)
                RemoveAt(fParams[colIndex].SortIndex);
            if (sortIndex > fCount)
                sortIndex = fCount;
            foreach (iGColSortParams other in fParams)
            {
                if (other.SortIndex >= sortIndex)
                    other.SortIndex++;
            }
            iGColSortParams p = fParams[colIndex];
            p.SortIndex = sortIndex;
            p.SortOrder = sortOrder;
            p.SortType = sortType;
            fCount++;
        }

        private void RemoveAt(int sortIndex)
        {
            foreach (iGColSortParams p in fParams)
            {
                if (p.SortIndex == sortIndex)
                {
                    p.SortIndex = -1;
                    p.SortOrder = iGSortOrder.None;
                    p.SortType = iGSortType.None;
                }
                else if (p.SortIndex > sortIndex)
                    p.SortIndex--;
            }
            fCount--;
        }

        internal int GetColIndexFromSortIndex(int sortIndex)
        {
            for (int i = 0; i < fParams.Length; i++)
            {
                if (fParams[i].SortIndex == sortIndex)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Sets the order of the column at sortIndex; None removes it from the list.
        /// </summary>
        internal void SetSortOrder(int sortIndex, iGSortOrder sortOrder)
        {
            if (sortOrder == iGSortOrder.None)
            {
                RemoveAt(sortIndex);
                return;
            }
            fParams[GetColIndexFromSortIndex(sortIndex)].SortOrder = sortOrder;
        }

        internal void CopyPropertiesTo(iGSortObject target)
        {
            target.fParams = new iGColSortParams[fParams.Length];
            for (int i = 0; i < fParams.Length; i++)
                target.fParams[i] = fParams[i].Clone();
            target.fCount = fCount;
        }

        // A column's own sort settings, ascending by value where it has none.
        private iGSortOrder GetColDefaultSortOrder(int colIndex)
        {
            iGSortOrder sortOrder = fGrid.GetColData(colIndex).SortOrder;
            return sortOrder == iGSortOrder.None ? iGSortOrder.Ascending : sortOrder;
        }

        private iGSortType GetColDefaultSortType(int colIndex)
        {
            iGSortType sortType = fGrid.GetColData(colIndex).SortType;
            return sortType == iGSortType.None ? iGSortType.ByValue : sortType;
        }

        /// <summary>
        /// Moves the column to the position groupIndex of the list (adding it if it is not there).
        /// </summary>
        internal void MoveGroupCol(int colIndex, int groupIndex)
        {
            iGColSortParams p = fParams[colIndex];
            if (p.SortIndex >= 0)
                InsertInternal(colIndex, groupIndex, p.SortOrder, p.SortType);
            else
                InsertInternal(colIndex, groupIndex, GetColDefaultSortOrder(colIndex), GetColDefaultSortType(colIndex));
        }

        /// <summary>
        /// Inserts the visible columns of the colCount columns from colOrder on at the position
        /// groupIndex of the list, in their display order.
        /// </summary>
        internal void InsertVisibleCols(int groupIndex, int colOrder, int colCount)
        {
            for (int order = colOrder; order < colOrder + colCount; order++)
            {
                int colIndex = fGrid.GetColIndex(order);
                if (fGrid.IsColVisible(colIndex))
                {
                    MoveGroupCol(colIndex, groupIndex);
                    groupIndex = fParams[colIndex].SortIndex + 1;
                }
            }
        }

        /// <summary>
        /// The sort of a click on the header of the colCount columns from colOrder on: with Shift
        /// the columns are added to the list (or get the new order), otherwise they replace it.
        /// Columns whose SortType is None are not sorted. Returns whether the list changed.
        /// </summary>
        internal bool DoDefaultSort(int colOrder, int colCount, Keys keyModifiers, iGSortOrder sortOrder)
        {
            List<int> colIndices = new List<int>();
            for (int order = colOrder; order < colOrder + colCount; order++)
            {
                int colIndex = fGrid.GetColIndex(order);
                if (fGrid.GetColData(colIndex).SortType != iGSortType.None)
                    colIndices.Add(colIndex);
            }
            if (colIndices.Count == 0)
                return false;

            if ((keyModifiers & Keys.Shift) != Keys.Shift)
                Clear();
            foreach (int colIndex in colIndices)
                AddInternal(colIndex, sortOrder, fGrid.GetColData(colIndex).SortType);
            return true;
        }

        internal void OnGridAddCol(int colBefore, int count)
        {
            iGColSortParams[] newParams = NewParams(fParams.Length + count);
            Array.Copy(fParams, 0, newParams, 0, colBefore);
            Array.Copy(fParams, colBefore, newParams, colBefore + count, fParams.Length - colBefore);
            fParams = newParams;
        }

        internal void OnGridRemoveCol(int colIndex, int count)
        {
            for (int i = colIndex; i < colIndex + count; i++)
            {
                if (fParams[i].SortIndex >= 0)
                    RemoveAt(fParams[i].SortIndex);
            }
            iGColSortParams[] newParams = new iGColSortParams[fParams.Length - count];
            Array.Copy(fParams, 0, newParams, 0, colIndex);
            Array.Copy(fParams, colIndex + count, newParams, colIndex, newParams.Length - colIndex);
            fParams = newParams;
        }

        /// <summary>
        /// The columns of the sort object in list order, or null when there are none.
        /// </summary>
        internal static iGSortData[] GetData(iGSortObject sortObject)
        {
            if (sortObject == null || sortObject.fCount == 0)
                return null;

            iGSortData[] result = new iGSortData[sortObject.fCount];
            for (int i = 0; i < sortObject.fParams.Length; i++)
            {
                iGColSortParams p = sortObject.fParams[i];
                if (p.SortIndex >= 0)
                    result[p.SortIndex] = new iGSortData(i, p.SortOrder, p.SortType);
            }
            return result;
        }

        /// <summary>
        /// sortData: the grouped columns (when includeGroupCols) followed by the sorted columns
        /// that are not grouped; null when there are none. groupData (when makeGroupData): the
        /// grouped columns, or null. With getCustomGroupValues the grouped columns with custom
        /// grouping carry the values of the CustomGroupValue event.
        /// </summary>
        internal static void GetData(iGSortObject groupObject, iGSortObject sortObject,
            bool includeGroupCols, bool getCustomGroupValues, bool makeGroupData,
            out iGSortData[] sortData, out iGSortData[] groupData)
        {
            List<iGSortData> list = new List<iGSortData>();

            iGSortData[] groupItems = GetData(groupObject);
            if (groupItems != null)
            {
                if (getCustomGroupValues)
                {
                    foreach (iGSortData item in groupItems)
                        item.CustomGroupValues = groupObject.fGrid.GetCustomGroupValuesIfExist(item.ColIndex);
                }
                if (includeGroupCols)
                    list.AddRange(groupItems);
            }

            iGSortData[] sortItems = GetData(sortObject);
            if (sortItems != null)
            {
                foreach (iGSortData item in sortItems)
                {
                    if (groupItems == null || groupObject.fParams[item.ColIndex].SortIndex < 0)
                        list.Add(item);
                }
            }

            sortData = list.Count > 0 ? list.ToArray() : null;
            groupData = makeGroupData ? groupItems : null;
        }
    }

    /// <summary>
    /// Compares two cells of a sorted or grouped column.
    /// </summary>
    internal static class iGCellsComparer
    {
        /// <summary>
        /// Compares the cells of the column sortData[sortDataIndex] in two rows by its sort type
        /// and, unless ignoreSortOrder, its sort order. rowIndex1/2 are the rows' indices in the
        /// grid (-1 for a row not stored yet); initialRowIndex1/2 their indices before the sort,
        /// which index the custom group values used when useCustomGroupValues.
        /// </summary>
        public static int CompareCells(iGrid grid, iGSortData[] sortData, int sortDataIndex,
            iGCellData cellData1, iGCellData cellData2,
            iGCellStyle rowStyle1, iGCellStyle rowStyle2,
            int rowIndex1, int rowIndex2, int initialRowIndex1, int initialRowIndex2,
            bool useCustomGroupValues, bool ignoreSortOrder)
        {
            iGSortData sd = sortData[sortDataIndex];
            int colIndex = sd.ColIndex;
            int result;

            if (useCustomGroupValues && sd.CustomGroupValues != null)
            {
                result = CompareValues(sd.CustomGroupValues[initialRowIndex1], sd.CustomGroupValues[initialRowIndex2]);
            }
            else
            {
                iGCellStyle colStyle = grid.fColDatas[colIndex].CellStyle;
                switch (sd.Type)
                {
                    case iGSortType.ByValue:
                        result = CompareValues(
                            GetSortValue(cellData1.Value, cellData1.Style, rowStyle1, colStyle),
                            GetSortValue(cellData2.Value, cellData2.Style, rowStyle2, colStyle));
                        break;
                    case iGSortType.ByAuxValue:
                        result = CompareValues(cellData1.AuxValue, cellData2.AuxValue);
                        break;
                    case iGSortType.ByText:
                    case iGSortType.ByTextNoCase:
                        result = string.Compare(
                            grid.GetUniCellTextInternal(iGGridSection.Cells, rowIndex1, colIndex, cellData1.Value, cellData1.AuxValue,
                                cellData1.ImageIndex, cellData1.Style, rowStyle1, colStyle),
                            grid.GetUniCellTextInternal(iGGridSection.Cells, rowIndex2, colIndex, cellData2.Value, cellData2.AuxValue,
                                cellData2.ImageIndex, cellData2.Style, rowStyle2, colStyle),
                            sd.Type == iGSortType.ByTextNoCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
                        break;
                    case iGSortType.ByImageIndex:
                        result = grid.GetUniCellImageIndexInternal(iGGridSection.Cells, rowIndex1, colIndex, cellData1.Value, cellData1.AuxValue,
                                cellData1.ImageIndex, cellData1.Style, rowStyle1, colStyle).CompareTo(
                            grid.GetUniCellImageIndexInternal(iGGridSection.Cells, rowIndex2, colIndex, cellData2.Value, cellData2.AuxValue,
                                cellData2.ImageIndex, cellData2.Style, rowStyle2, colStyle));
                        break;
                    case iGSortType.ByForeColor:
                        result = grid.GetUniCellForeColorNoSelected(iGGridSection.Cells, rowIndex1, colIndex, cellData1.Style, rowStyle1, colStyle,
                                iGControlState.Normal, false, false, false, false).ToArgb().CompareTo(
                            grid.GetUniCellForeColorNoSelected(iGGridSection.Cells, rowIndex2, colIndex, cellData2.Style, rowStyle2, colStyle,
                                iGControlState.Normal, false, false, false, false).ToArgb());
                        break;
                    case iGSortType.ByBackColor:
                        result = grid.GetUniCellBackColorNoSelected(iGGridSection.Cells, rowIndex1, colIndex, cellData1.Style, rowStyle1, colStyle,
                                iGControlState.Normal, false, false, false, false).ToArgb().CompareTo(
                            grid.GetUniCellBackColorNoSelected(iGGridSection.Cells, rowIndex2, colIndex, cellData2.Style, rowStyle2, colStyle,
                                iGControlState.Normal, false, false, false, false).ToArgb());
                        break;
                    case iGSortType.ByFont:
                        result = CompareFonts(
                            grid.GetUniCellFont(iGGridSection.Cells, rowIndex1, colIndex, cellData1.Style, rowStyle1, colStyle,
                                iGControlState.Normal, false, false, false, false),
                            grid.GetUniCellFont(iGGridSection.Cells, rowIndex2, colIndex, cellData2.Style, rowStyle2, colStyle,
                                iGControlState.Normal, false, false, false, false));
                        break;
                    case iGSortType.BySelected:
                        result = grid.GetItemSelectedInternal(rowIndex1, colIndex).CompareTo(grid.GetItemSelectedInternal(rowIndex2, colIndex));
                        break;
                    case iGSortType.Custom:
                        iGCustomSortEventArgs e = new iGCustomSortEventArgs(rowIndex1, rowIndex2);
                        grid.OnCustomSort(e);
                        result = e.Result;
                        break;
                    default:
                        result = 0;
                        break;
                }
            }

            if (!ignoreSortOrder && sd.Order == iGSortOrder.Descending)
                result = -result;
            return result;
        }

        /// <summary>
        /// An empty string sorts as the cell's EmptyStringAs setting (cell, row, then column
        /// style) makes it: as null (Null, DBNull and not set), as 0 (Zero) or as a string (String).
        /// </summary>
        private static object GetSortValue(object value, iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle)
        {
            string text = value as string;
            if (text == null || text.Length > 0)
                return value;

            iGEmptyStringAs emptyStringAs = iGEmptyStringAs.NotSet;
            if (cellStyle != null)
                emptyStringAs = cellStyle.EmptyStringAs;
            if (emptyStringAs == iGEmptyStringAs.NotSet && rowStyle != null)
                emptyStringAs = rowStyle.EmptyStringAs;
            if (emptyStringAs == iGEmptyStringAs.NotSet && colStyle != null)
                emptyStringAs = colStyle.EmptyStringAs;

            switch (emptyStringAs)
            {
                case iGEmptyStringAs.Zero:
                    return 0;
                case iGEmptyStringAs.String:
                    return value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// null and DBNull come first. Values of one comparable type are compared by it, numbers
        /// of different types by their value, anything else by its text.
        /// </summary>
        internal static int CompareValues(object value1, object value2)
        {
            bool empty1 = value1 == null || value1 is DBNull;
            bool empty2 = value2 == null || value2 is DBNull;
            if (empty1 || empty2)
                return empty1 == empty2 ? 0 : (empty1 ? -1 : 1);

            if (value1.GetType() == value2.GetType() && value1 is IComparable)
                return ((IComparable)value1).CompareTo(value2);

            if (IsNumber(value1) && IsNumber(value2))
                return Convert.ToDouble(value1).CompareTo(Convert.ToDouble(value2));

            return string.Compare(value1.ToString(), value2.ToString(), StringComparison.CurrentCulture);
        }

        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        private static int CompareFonts(Font font1, Font font2)
        {
            if (font1 == null || font2 == null)
                return font1 == font2 ? 0 : (font1 == null ? -1 : 1);
            int result = string.Compare(font1.Name, font2.Name, StringComparison.CurrentCulture);
            if (result == 0)
                result = font1.Size.CompareTo(font2.Size);
            if (result == 0)
                result = font1.Style.CompareTo(font2.Style);
            return result;
        }
    }

    /// <summary>
    /// Compares the rows of a sort map by the sort columns. The rows are still at their initial
    /// indices in the grid while the map is sorted. Equal rows keep their order.
    /// </summary>
    internal class iGRowNavigatorMapComparer : IComparer<iGRowNavigatorMapItem>
    {
        private iGrid fGrid;
        private iGSortData[] fSortData;
        private bool fIsGrouping;

        public iGRowNavigatorMapComparer(iGrid grid, iGSortData[] sortData, bool isGrouping)
        {
            fGrid = grid;
            fSortData = sortData;
            fIsGrouping = isGrouping;
        }

        public int Compare(iGRowNavigatorMapItem x, iGRowNavigatorMapItem y)
        {
            int rowIndex1 = x.InitialRowIndex;
            int rowIndex2 = y.InitialRowIndex;
            if (rowIndex1 == rowIndex2)
                return 0;

            iGCellStyle rowStyle1 = fGrid.GetRowDataInternal(rowIndex1).CellStyle;
            iGCellStyle rowStyle2 = fGrid.GetRowDataInternal(rowIndex2).CellStyle;
            for (int i = 0; i < fSortData.Length; i++)
            {
                int colIndex = fSortData[i].ColIndex;
                int result = iGCellsComparer.CompareCells(fGrid, fSortData, i,
                    fGrid.GetCellDataInternal(rowIndex1, colIndex), fGrid.GetCellDataInternal(rowIndex2, colIndex),
                    rowStyle1, rowStyle2, rowIndex1, rowIndex2, rowIndex1, rowIndex2, fIsGrouping, false);
                if (result != 0)
                    return result;
            }
            return rowIndex1.CompareTo(rowIndex2);
        }
    }

    /// <summary>
    /// Compares sibling nodes of a tree by their node rows, for sorting by levels.
    /// </summary>
    internal class iGHierarchicalRowNavigatorComparer : IComparer<iGHierarchicalRowNavigator>
    {
        private iGRowNavigatorMapComparer fComparer;

        public iGHierarchicalRowNavigatorComparer(iGRowNavigatorMapComparer comparer)
        {
            fComparer = comparer;
        }

        public int Compare(iGHierarchicalRowNavigator x, iGHierarchicalRowNavigator y)
        {
            return fComparer.Compare(x.MapItem, y.MapItem);
        }
    }

    /// <summary>
    /// Compares stored rows with a row not stored yet (iGRowNavigator.Empty), given by its row
    /// style and cells, to find where the new row goes in a sorted grid. The new row comes after
    /// the rows equal to it.
    /// </summary>
    internal class iGRowNavigatorComparer : IComparer<iGRowNavigator>
    {
        private iGrid fGrid;
        private iGSortData[] fSortData;
        private iGCellStyle fRowStyle;
        private iGCellData[] fCells;

        public iGRowNavigatorComparer(iGrid grid, iGSortData[] sortData, iGCellStyle rowStyle, iGCellData[] cells)
        {
            fGrid = grid;
            fSortData = sortData;
            fRowStyle = rowStyle;
            fCells = cells;
        }

        public int Compare(iGRowNavigator x, iGRowNavigator y)
        {
            bool xIsNew = IsNewRow(x);
            bool yIsNew = IsNewRow(y);
            if (xIsNew == yIsNew)
                return 0;
            if (xIsNew)
                return -CompareWithNewRow(y);
            return CompareWithNewRow(x);
        }

        private static bool IsNewRow(iGRowNavigator navigator)
        {
            return navigator.PageIndex == iGRowNavigator.Empty.PageIndex && navigator.RowIndex == iGRowNavigator.Empty.RowIndex;
        }

        private int CompareWithNewRow(iGRowNavigator navigator)
        {
            int rowIndex = -1;
            for (int i = 0; i < fGrid.fRowCount; i++)
            {
                if (fGrid.fRowsMap[i].PageIndex == navigator.PageIndex && fGrid.fRowsMap[i].RowIndex == navigator.RowIndex)
                {
                    rowIndex = i;
                    break;
                }
            }

            iGPage page = fGrid.fPages[navigator.PageIndex];
            iGCellStyle rowStyle = page.GetRowData(navigator.RowIndex).CellStyle;
            if (fSortData != null)
            {
                for (int i = 0; i < fSortData.Length; i++)
                {
                    int colIndex = fSortData[i].ColIndex;
                    int result = iGCellsComparer.CompareCells(fGrid, fSortData, i,
                        page.GetCellData(navigator.RowIndex, colIndex), fCells[colIndex],
                        rowStyle, fRowStyle, rowIndex, -1, rowIndex, -1, false, false);
                    if (result != 0)
                        return result;
                }
            }
            return -1;
        }
    }
}
