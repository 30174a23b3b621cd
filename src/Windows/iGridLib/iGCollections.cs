/*
 * Gives an iGrid collection views of its rows, columns, cells, cell values and selections. None of
 * these views stores items. Each holds the grid, plus a grid list for the selection views, and
 * builds a new iGRow, iGCol or iGCell from an index on every access, so the grid's counts and data
 * are the only source. Row indices pass through unchanged. Every public column index is shifted by
 * one before it reaches the grid, because the grid keeps an extra column at internal index 0.
 */
using System;
using System.Collections;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The rows of the grid (iGrid.Rows).
    /// </summary>
    public class iGRowCollection : IiGEnumerableCollection, ICollection
    {
        private iGrid fGrid;

        internal iGRowCollection(iGrid grid)
        {
            fGrid = grid;
        }

        public int Count
        {
            // Rows have no hidden entry, so the grid's row count is used as is.
            get { return fGrid.fRowCount; }
        }

        public iGRow this[int index]
        {
            get
            {
                // The index is checked before the row object is made. Each call returns a new
                // iGRow, so two reads of the same index give different objects for the same
                // position.
                fGrid.CheckRowIndex(index);
                return new iGRow(fGrid, index);
            }
        }

        public iGRow this[string key]
        {
            // The key lookup yields the index directly, and no separate range check follows here.
            get { return new iGRow(fGrid, fGrid.RowKeyToIndex(key, true)); }
        }

        object IiGEnumerableCollection.this[int index]
        {
            get { return this[index]; }
        }

        public iGRow Add()
        {
            // Appending means inserting at fRowCount, one past the last row. The returned index of
            // the new row is what the iGRow is built on.
            return new iGRow(fGrid, fGrid.AddRowRange(fGrid.fRowCount, 1));
        }

        public iGRow Add(string key)
        {
            // The row is built from the default row's data with Key set to the given key, and that
            // data is handed to AddRowRange.
            iGRowData rowData = fGrid.fDefaultRow.fRowData;
            rowData.Key = key;
            return new iGRow(fGrid, fGrid.AddRowRange(fGrid.fRowCount, 1, rowData, true));
        }

        public iGRow Add(iGRowPattern pattern)
        {
            return new iGRow(fGrid, fGrid.AddRowRange(fGrid.fRowCount, 1, pattern));
        }

        /// <summary>
        /// Adds count rows at the end and returns the index of the first one.
        /// </summary>
        public int AddRange(int count)
        {
            // Example: with 5 rows and a count of 3, the rows go in at 5, 6 and 7, and 5 is
            // returned.
            return fGrid.AddRowRange(fGrid.fRowCount, count);
        }

        public void RemoveAt(int index)
        {
            // No index check is made here before the call to the grid.
            fGrid.RemoveRowRange(index, 1);
        }

        public void Clear()
        {
            fGrid.ClearRows();
        }

        public void CollapseAll()
        {
            fGrid.ExpandCollapseAll(false);
        }

        /// <summary>
        /// Fits the height of every row to its contents.
        /// </summary>
        public void AutoHeight()
        {
            fGrid.AutoHeightRows();
        }

        public void CopyTo(Array array, int index)
        {
            int count = Count;
            // The array is checked for the whole count before anything is written. Each slot then
            // gets a new iGRow for index i.
            iGrid.CheckArrayForCopyTo(array, index, count, typeof(iGRow));
            for (int i = 0; i < count; i++)
                array.SetValue(new iGRow(fGrid, i), index + i);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            // Returns this collection as the lock object; the collection itself takes no lock.
            get { return this; }
        }

        public IEnumerator GetEnumerator()
        {
            // Count is read again on every step and there is no version check. Rows added or
            // removed during enumeration therefore change where the loop stops.
            for (int i = 0; i < Count; i++)
                yield return new iGRow(fGrid, i);
        }
    }

    /// <summary>
    /// The columns of the grid (iGrid.Cols). The internal row text column (index 0) is not part of
    /// it, so public index i is internal index i + 1.
    /// </summary>
    public class iGColCollection : IiGEnumerableCollection, ICollection
    {
        private iGrid fGrid;

        internal iGColCollection(iGrid grid)
        {
            fGrid = grid;
        }

        /// <summary>
        /// Setting a larger count adds columns at the end, a smaller one removes the last columns.
        /// </summary>
        public int Count
        {
            // Subtracting one hides internal column 0, so a grid with fColCount 4 reports 3
            // columns.
            get { return fGrid.fColCount - 1; }
            set
            {
                // Negative counts are rejected. A count of 0 removes every public column but keeps
                // internal column 0.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                int count = Count;
                // Example: with 3 public columns (fColCount 4), setting 5 adds 2 columns at
                // internal index 4. Setting 1 removes 2 columns from internal index 2, which are
                // public columns 1 and 2.
                if (value > count)
                    fGrid.AddColRange(fGrid.fColCount, null, value - count);
                else if (value < count)
                    fGrid.RemoveColRange(value + 1, count - value);
            }
        }

        public iGCol this[int index]
        {
            get
            {
                // Both the check and the new iGCol use the internal index; public 0 is internal 1.
                fGrid.CheckColIndex(index + 1);
                return new iGCol(fGrid, index + 1);
            }
        }

        public iGCol this[string key]
        {
            // ColKeyToIndex already yields an internal index, so no shift is added here.
            get { return new iGCol(fGrid, fGrid.ColKeyToIndex(key, true)); }
        }

        object IiGEnumerableCollection.this[int index]
        {
            get { return this[index]; }
        }

        public iGCol Add()
        {
            // Appending at fColCount puts the column after the last one. The null argument passes
            // no pattern array.
            return new iGCol(fGrid, fGrid.AddColRange(fGrid.fColCount, null, 1));
        }

        public iGCol Add(string key)
        {
            return Add(key, null);
        }

        /// <summary>
        /// Adds a column made from DefaultCol with the given key and header text.
        /// </summary>
        public iGCol Add(string key, string text)
        {
            // The duplicate check runs before the column is added, so a rejected key leaves the
            // columns unchanged. An unspecified key skips both the check and the assignment.
            if (iGKeyManager.IsKeySpecified(key) && fGrid.ColKeyExists(key))
                throw new ArgumentException("Key already exists");
            iGCol col = new iGCol(fGrid, fGrid.AddColRange(fGrid.fColCount, null, 1));
            if (iGKeyManager.IsKeySpecified(key))
                col.Key = key;
            // A null text keeps whatever header text the new column was created with.
            if (text != null)
                col.Text = text;
            return col;
        }

        public iGCol Add(iGColPattern pattern)
        {
            // A null pattern is rejected before anything is added. Otherwise it goes in as a
            // one-element pattern array.
            if (pattern == null)
                throw new ArgumentNullException("pattern");
            return new iGCol(fGrid, fGrid.AddColRange(fGrid.fColCount, new iGColPattern[] { pattern }, 1));
        }

        /// <summary>
        /// Adds count columns at the end and returns the index of the first one.
        /// </summary>
        public int AddRange(int count)
        {
            // AddColRange returns an internal index, and subtracting one gives the public index.
            // Example: with 3 public columns, the first new column is internal 4 and 3 is
            // returned.
            return fGrid.AddColRange(fGrid.fColCount, null, count) - 1;
        }

        public void Clear()
        {
            fGrid.ClearCols();
        }

        public void CopyTo(Array array, int index)
        {
            int count = Count;
            iGrid.CheckArrayForCopyTo(array, index, count, typeof(iGCol));
            // Array slot index + i gets public column i, built on internal index i + 1.
            for (int i = 0; i < count; i++)
                array.SetValue(new iGCol(fGrid, i + 1), index + i);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        public IEnumerator GetEnumerator()
        {
            // As for rows, Count is read again on each step; each yielded column carries internal
            // index i + 1.
            for (int i = 0; i < Count; i++)
                yield return new iGCol(fGrid, i + 1);
        }
    }

    /// <summary>
    /// The cells of the grid (iGrid.Cells[rowIndex, colIndex]).
    /// </summary>
    public class iGCellCollection
    {
        private iGrid fGrid;

        internal iGCellCollection(iGrid grid)
        {
            fGrid = grid;
        }

        public iGCell this[int rowIndex, int colIndex]
        {
            get
            {
                // Only the column index is shifted; the row index is used as given.
                fGrid.CheckCellIndices(rowIndex, colIndex + 1);
                return new iGCell(fGrid, rowIndex, colIndex + 1);
            }
        }

        public iGCell this[int rowIndex, string colKey]
        {
            get
            {
                // The key is looked up first, then the row is checked. The key already gives an
                // internal column index, so there is no shift.
                int colIndex = fGrid.ColKeyToIndex(colKey, true);
                fGrid.CheckRowIndex(rowIndex);
                return new iGCell(fGrid, rowIndex, colIndex);
            }
        }

        public iGCell this[string rowKey, string colKey]
        {
            // Both keys are resolved to indices by the grid, and no further range check follows
            // here.
            get { return new iGCell(fGrid, fGrid.RowKeyToIndex(rowKey, true), fGrid.ColKeyToIndex(colKey, true)); }
        }
    }

    /// <summary>
    /// The cells of one row (iGRow.Cells[colIndex]).
    /// </summary>
    public class iGRowCellCollection
    {
        private iGrid fGrid;
        private int fRowIndex;

        internal iGRowCellCollection(iGrid grid, int rowIndex)
        {
            fGrid = grid;
            // The row index is fixed when the collection is made and is checked on each access,
            // not at construction.
            fRowIndex = rowIndex;
        }

        public int Count
        {
            // This is the grid's public column count, the same for every row, not a count stored
            // per row.
            get { return fGrid.fColCount - 1; }
        }

        public iGCell this[int colIndex]
        {
            get
            {
                fGrid.CheckCellIndices(fRowIndex, colIndex + 1);
                return new iGCell(fGrid, fRowIndex, colIndex + 1);
            }
        }

        public iGCell this[string colKey]
        {
            get
            {
                int colIndex = fGrid.ColKeyToIndex(colKey, true);
                fGrid.CheckRowIndex(fRowIndex);
                return new iGCell(fGrid, fRowIndex, colIndex);
            }
        }
    }

    /// <summary>
    /// The cell values of the grid (iGrid.CellValues[rowIndex, colIndex]).
    /// </summary>
    public class iGCellValues
    {
        private iGrid fGrid;

        internal iGCellValues(iGrid grid)
        {
            fGrid = grid;
        }

        public object this[int rowIndex, int colIndex]
        {
            // No range check is made here before GetCellData. The public column is shifted to
            // internal as elsewhere.
            get { return fGrid.GetCellData(rowIndex, colIndex + 1).Value; }
            set { fGrid.SetCellValueAndInvalidateGrid(rowIndex, colIndex + 1, value, false, false, true); }
        }

        public object this[int rowIndex, string colKey]
        {
            get { return fGrid.GetCellData(rowIndex, fGrid.ColKeyToIndex(colKey, true)).Value; }
            // Both the getter and the setter look the key up again on each access.
            set { fGrid.SetCellValueAndInvalidateGrid(rowIndex, fGrid.ColKeyToIndex(colKey, true), value, false, false, true); }
        }
    }

    /// <summary>
    /// A read-only view of a cell list of the grid (the selected cells or the merged cells).
    /// </summary>
    public class iGSelectedCellsCollection : IiGEnumerableCollection, ICollection
    {
        private iGrid fGrid;
        private iGCellList fList;

        internal iGSelectedCellsCollection(iGrid grid, iGCellList list)
        {
            fGrid = grid;
            // Items are read from fList on each access, not from a copy, so the view follows the
            // list it was given.
            fList = list;
        }

        public int Count
        {
            get { return fList.Count; }
        }

        public iGCell this[int index]
        {
            get
            {
                // The index is checked here against the list count, because the list is read
                // directly.
                if (index < 0 || index >= fList.Count)
                    throw new ArgumentOutOfRangeException("index");
                iGCellNavigator cell = fList.GetItem(index);
                // The navigator's RowIndex and ColIndex go to iGCell without a shift, so they are
                // taken as internal indices.
                return new iGCell(fGrid, cell.RowIndex, cell.ColIndex);
            }
        }

        object IiGEnumerableCollection.this[int index]
        {
            get { return this[index]; }
        }

        public void CopyTo(Array array, int index)
        {
            int count = Count;
            iGrid.CheckArrayForCopyTo(array, index, count, typeof(iGCell));
            // Unlike the row and column collections, items come through the indexer, so each one
            // is bounds-checked again.
            for (int i = 0; i < count; i++)
                array.SetValue(this[i], index + i);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }
    }

    /// <summary>
    /// A read-only view of the selected rows of the grid.
    /// </summary>
    public class iGSelectedRowsCollection : IiGEnumerableCollection, ICollection
    {
        private iGrid fGrid;
        private iGRowList fList;

        internal iGSelectedRowsCollection(iGrid grid, iGRowList list)
        {
            fGrid = grid;
            fList = list;
        }

        public int Count
        {
            get { return fList.Count; }
        }

        public iGRow this[int index]
        {
            get
            {
                if (index < 0 || index >= fList.Count)
                    throw new ArgumentOutOfRangeException("index");
                // The list item is used as the row index of the new iGRow.
                return new iGRow(fGrid, fList.GetItem(index));
            }
        }

        object IiGEnumerableCollection.this[int index]
        {
            get { return this[index]; }
        }

        public void CopyTo(Array array, int index)
        {
            int count = Count;
            iGrid.CheckArrayForCopyTo(array, index, count, typeof(iGRow));
            for (int i = 0; i < count; i++)
                array.SetValue(this[i], index + i);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }
    }
}
