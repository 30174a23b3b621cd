using System;
using System.Collections.Generic;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// Inserts, removes and moves blocks of elements in the arrays the grid keeps for its rows and
    /// columns.
    /// </summary>
    internal static class iGArrayManager
    {
        /// <summary>
        /// Returns an array that holds count new (default) elements at index, followed by the
        /// elements index .. usedCount - 1 of array. With exactSize the result has exactly
        /// usedCount + count elements; otherwise array itself is reused when it is large enough,
        /// and a new one is at least twice as large.
        /// </summary>
        public static Array ExtendArray(Array array, Type elementType, int index, int count, int usedCount, bool exactSize)
        {
            int newCount = usedCount + count;
            if (!exactSize && array.Length >= newCount)
            {
                Array.Copy(array, index, array, index + count, usedCount - index);
                Array.Clear(array, index, count);
                return array;
            }

            int newLength = newCount;
            if (!exactSize && newLength < 2 * array.Length)
                newLength = 2 * array.Length;

            Array newArray = Array.CreateInstance(elementType, newLength);
            Array.Copy(array, 0, newArray, 0, index);
            Array.Copy(array, index, newArray, index + count, usedCount - index);
            return newArray;
        }

        /// <summary>
        /// Returns an array without the count elements at index; of array only the first usedCount
        /// elements count. With exactSize the result has exactly usedCount - count elements;
        /// otherwise array itself is shifted and returned.
        /// </summary>
        public static Array ShortenArray(Array array, Type elementType, int index, int count, int usedCount, bool exactSize)
        {
            int newCount = usedCount - count;
            if (!exactSize)
            {
                Array.Copy(array, index + count, array, index, usedCount - index - count);
                Array.Clear(array, newCount, count);
                return array;
            }

            Array newArray = Array.CreateInstance(elementType, newCount);
            Array.Copy(array, 0, newArray, 0, index);
            Array.Copy(array, index + count, newArray, index, newCount - index);
            return newArray;
        }

        /// <summary>
        /// Moves the block of count elements at srcIndex so that it starts at dstIndex; the
        /// elements in between shift to fill the gap. [a,b,c,d,e] with src 1, dst 3 and count 1
        /// gives [a,c,d,b,e].
        /// </summary>
        public static void MoveElement(Array array, int srcIndex, int dstIndex, int count)
        {
            if (srcIndex == dstIndex)
                return;

            Array block = Array.CreateInstance(array.GetType().GetElementType(), count);
            Array.Copy(array, srcIndex, block, 0, count);
            if (srcIndex > dstIndex)
                Array.Copy(array, dstIndex, array, dstIndex + count, srcIndex - dstIndex);
            else
                Array.Copy(array, srcIndex + count, array, srcIndex, dstIndex - srcIndex);
            Array.Copy(block, 0, array, dstIndex, count);
        }
    }

    /// <summary>
    /// Row and column keys.
    /// </summary>
    internal static class iGKeyManager
    {
        /// <summary>
        /// A key is specified when it is neither null nor empty.
        /// </summary>
        public static bool IsKeySpecified(string key)
        {
            return !string.IsNullOrEmpty(key);
        }
    }

    /// <summary>
    /// Maps the keys of rows or columns to their indices. The indices follow the items when
    /// items are inserted, removed or moved.
    /// </summary>
    internal class iGItemKeys
    {
        private Dictionary<string, int> fIndexFromKey = new Dictionary<string, int>();

        public bool SomeKeysDefined()
        {
            return fIndexFromKey.Count > 0;
        }

        public void Clear()
        {
            fIndexFromKey.Clear();
        }

        /// <summary>
        /// Returns the index of the item with the key, or -1.
        /// </summary>
        public int GetItemIndexFromKey(string key)
        {
            int index;
            if (fIndexFromKey.TryGetValue(key, out index))
                return index;
            return -1;
        }

        /// <summary>
        /// Replaces the key oldKey of the item at index with key. Throws, changing nothing, when
        /// another item has the key already.
        /// </summary>
        public void SetItemKey(int index, string key, string oldKey, int itemCount)
        {
            if (iGKeyManager.IsKeySpecified(key))
            {
                int keyIndex = GetItemIndexFromKey(key);
                if (keyIndex == index)
                    return;
                if (keyIndex != -1)
                    throw new ArgumentException("Key already exists");
            }

            if (iGKeyManager.IsKeySpecified(oldKey))
                fIndexFromKey.Remove(oldKey);

            if (iGKeyManager.IsKeySpecified(key))
                fIndexFromKey[key] = index;
        }

        public void SetItemIndexForKey(int index, string key)
        {
            fIndexFromKey[key] = index;
        }

        /// <summary>
        /// Called before count items are inserted at index.
        /// </summary>
        public void BeforeAddItems(int index, int count)
        {
            if (fIndexFromKey.Count == 0)
                return;

            foreach (string key in new List<string>(fIndexFromKey.Keys))
            {
                int keyIndex = fIndexFromKey[key];
                if (keyIndex >= index)
                    fIndexFromKey[key] = keyIndex + count;
            }
        }

        /// <summary>
        /// Called before the count items at index are removed; their keys are dropped.
        /// </summary>
        public void BeforeRemoveItems(int index, int count)
        {
            if (fIndexFromKey.Count == 0)
                return;

            foreach (string key in new List<string>(fIndexFromKey.Keys))
            {
                int keyIndex = fIndexFromKey[key];
                if (keyIndex >= index + count)
                    fIndexFromKey[key] = keyIndex - count;
                else if (keyIndex >= index)
                    fIndexFromKey.Remove(key);
            }
        }

        /// <summary>
        /// Called after the block of count items at srcIndex was moved to start at dstIndex
        /// (see iGArrayManager.MoveElement).
        /// </summary>
        public void AfterItemIndicesChanged(int srcIndex, int count, int dstIndex)
        {
            if (fIndexFromKey.Count == 0)
                return;

            foreach (string key in new List<string>(fIndexFromKey.Keys))
                fIndexFromKey[key] = iGIndexShift.AfterMove(fIndexFromKey[key], srcIndex, dstIndex, count);
        }
    }

    /// <summary>
    /// How an item index changes when items are inserted, removed or moved.
    /// </summary>
    internal static class iGIndexShift
    {
        /// <summary>
        /// The new index of the item at index after the block of count items at srcIndex was
        /// moved to start at dstIndex.
        /// </summary>
        public static int AfterMove(int index, int srcIndex, int dstIndex, int count)
        {
            if (index >= srcIndex && index < srcIndex + count)
                return index - srcIndex + dstIndex;
            if (srcIndex < dstIndex)
            {
                // The block moved down: the items after it up to its new end move up.
                if (index >= srcIndex + count && index < dstIndex + count)
                    return index - count;
            }
            else
            {
                // The block moved up: the items from its new start up to it move down.
                if (index >= dstIndex && index < srcIndex)
                    return index + count;
            }
            return index;
        }
    }

    /// <summary>
    /// A sorted list of items that stand in rows (cells or row indices). The items follow their
    /// rows when rows are inserted, removed, moved or sorted.
    /// </summary>
    internal abstract class iGRowItemList<T>
    {
        protected readonly List<T> fItems = new List<T>();

        private readonly IComparer<T> fComparer;

        protected iGRowItemList(IComparer<T> comparer)
        {
            fComparer = comparer;
        }

        protected abstract int GetRow(T item);

        protected abstract T WithRow(T item, int rowIndex);

        public int Count
        {
            get
            {
                return fItems.Count;
            }
        }

        public T GetItem(int index)
        {
            return fItems[index];
        }

        public void Clear()
        {
            fItems.Clear();
        }

        public void SetCapacity(int capacity)
        {
            if (fItems.Capacity < capacity)
                fItems.Capacity = capacity;
        }

        /// <summary>
        /// Adds the item at its sorted position unless it is in the list already.
        /// </summary>
        public void Add(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
                fItems.Insert(~index, item);
        }

        /// <summary>
        /// Inserts the item at index, which must be its sorted position (see IndexOf).
        /// </summary>
        public void Insert(T item, int index)
        {
            fItems.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            fItems.RemoveAt(index);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Returns the index of the item, or the bitwise complement of the index it would be
        /// inserted at.
        /// </summary>
        public int IndexOf(T item)
        {
            return IndexOf(item, 0);
        }

        /// <summary>
        /// Like IndexOf(item), searching from startIndex on.
        /// </summary>
        public int IndexOf(T item, int startIndex)
        {
            return fItems.BinarySearch(startIndex, fItems.Count - startIndex, item, fComparer);
        }

        public void OnRowRangeAdded(int rowIndex, int count)
        {
            for (int i = 0; i < fItems.Count; i++)
            {
                int row = GetRow(fItems[i]);
                if (row >= rowIndex)
                    fItems[i] = WithRow(fItems[i], row + count);
            }
        }

        public void OnRowRangeRemoved(int rowIndex, int count)
        {
            for (int i = fItems.Count - 1; i >= 0; i--)
            {
                int row = GetRow(fItems[i]);
                if (row >= rowIndex + count)
                    fItems[i] = WithRow(fItems[i], row - count);
                else if (row >= rowIndex)
                    fItems.RemoveAt(i);
            }
        }

        public void OnRowRangeMoved(int srcIndex, int dstIndex, int count)
        {
            for (int i = 0; i < fItems.Count; i++)
                fItems[i] = WithRow(fItems[i], iGIndexShift.AfterMove(GetRow(fItems[i]), srcIndex, dstIndex, count));
            fItems.Sort(fComparer);
        }

        /// <summary>
        /// Called after the rows rowIndex .. rowIndex + map.Length - 1 were sorted; map[i] holds
        /// the index that the row now at rowIndex + i had before.
        /// </summary>
        public void OnSort(iGRowNavigatorMapItem[] map, int rowIndex)
        {
            if (fItems.Count == 0)
                return;

            // Inverts the map: element old - rowIndex holds the new index of the row that had
            // the index old.
            int[] newIndexFromOld = new int[map.Length];
            for (int i = 0; i < map.Length; i++)
                newIndexFromOld[map[i].InitialRowIndex - rowIndex] = rowIndex + i;
            for (int i = 0; i < fItems.Count; i++)
            {
                int offset = GetRow(fItems[i]) - rowIndex;
                if (offset >= 0 && offset < map.Length)
                    fItems[i] = WithRow(fItems[i], newIndexFromOld[offset]);
            }
            fItems.Sort(fComparer);
        }
    }

    /// <summary>
    /// The selected or merged cells, kept sorted by row index and then column index. The cells
    /// also follow their columns when these are inserted or removed.
    /// </summary>
    internal class iGCellList : iGRowItemList<iGCellNavigator>
    {
        private static readonly IComparer<iGCellNavigator> fComparer = new CellComparer();

        private class CellComparer : IComparer<iGCellNavigator>
        {
            public int Compare(iGCellNavigator x, iGCellNavigator y)
            {
                if (x.RowIndex != y.RowIndex)
                    return x.RowIndex < y.RowIndex ? -1 : 1;
                if (x.ColIndex != y.ColIndex)
                    return x.ColIndex < y.ColIndex ? -1 : 1;
                return 0;
            }
        }

        public iGCellList() : base(fComparer)
        {
        }

        protected override int GetRow(iGCellNavigator item)
        {
            return item.RowIndex;
        }

        protected override iGCellNavigator WithRow(iGCellNavigator item, int rowIndex)
        {
            return new iGCellNavigator(rowIndex, item.ColIndex);
        }

        public void Remove(iGCellNavigator cell)
        {
            int index = IndexOf(cell);
            if (index >= 0)
                fItems.RemoveAt(index);
        }

        /// <summary>
        /// Returns the index of the first cell of the row, or the bitwise complement of the
        /// index the row's cells would be inserted at.
        /// </summary>
        public int IndexOfRow(int rowIndex)
        {
            return IndexOfRow(rowIndex, 0);
        }

        public int IndexOfRow(int rowIndex, int startIndex)
        {
            // The first cell at or after (rowIndex, lowest column).
            int index = ~IndexOf(new iGCellNavigator(rowIndex, int.MinValue), startIndex);
            if (index < fItems.Count && fItems[index].RowIndex == rowIndex)
                return index;
            return ~index;
        }

        public void OnColRangeAdded(int colIndex, int count)
        {
            for (int i = 0; i < fItems.Count; i++)
            {
                iGCellNavigator cell = fItems[i];
                if (cell.ColIndex >= colIndex)
                    fItems[i] = new iGCellNavigator(cell.RowIndex, cell.ColIndex + count);
            }
        }

        public void OnColRangeRemoved(int colIndex, int count)
        {
            for (int i = fItems.Count - 1; i >= 0; i--)
            {
                iGCellNavigator cell = fItems[i];
                if (cell.ColIndex >= colIndex + count)
                    fItems[i] = new iGCellNavigator(cell.RowIndex, cell.ColIndex - count);
                else if (cell.ColIndex >= colIndex)
                    fItems.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The selected rows, kept sorted by row index.
    /// </summary>
    internal class iGRowList : iGRowItemList<int>
    {
        public iGRowList() : base(Comparer<int>.Default)
        {
        }

        protected override int GetRow(int item)
        {
            return item;
        }

        protected override int WithRow(int item, int rowIndex)
        {
            return rowIndex;
        }
    }
}
