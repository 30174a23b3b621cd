using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The four inner margins of a content area, in pixels.
    /// </summary>
    public struct iGIndent
    {
        internal int fLeft;
        internal int fTop;
        internal int fRight;
        internal int fBottom;

        public static readonly iGIndent Zero = new iGIndent(0, 0, 0, 0);

        /// <summary>
        /// A side that holds -1 is not set; a style takes it from the next level.
        /// </summary>
        internal static readonly iGIndent fNotSetIndent = new iGIndent(-1, -1, -1, -1);

        public iGIndent(int left, int top, int right, int bottom)
        {
            fLeft = left;
            fTop = top;
            fRight = right;
            fBottom = bottom;
        }

        public static iGIndent NotSet
        {
            get
            {
                return fNotSetIndent;
            }
        }
    }

    /// <summary>
    /// A cell by its row and column index.
    /// </summary>
    internal struct iGCellNavigator
    {
        public readonly int RowIndex;
        public readonly int ColIndex;

        public static readonly iGCellNavigator Empty = new iGCellNavigator(-1, -1);

        public iGCellNavigator(int rowIndex, int colIndex)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
        }

        public bool IsEmpty
        {
            get
            {
                return RowIndex == -1 && ColIndex == -1;
            }
        }

        public static bool operator ==(iGCellNavigator a, iGCellNavigator b)
        {
            return a.RowIndex == b.RowIndex && a.ColIndex == b.ColIndex;
        }

        public static bool operator !=(iGCellNavigator a, iGCellNavigator b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is iGCellNavigator && this == (iGCellNavigator)obj;
        }

        public override int GetHashCode()
        {
            return (RowIndex << 16) ^ ColIndex;
        }
    }

    /// <summary>
    /// A column header cell with the bounds it was drawn in.
    /// </summary>
    internal struct iGColHdrNavigator
    {
        public readonly int RowIndex;
        public readonly int ColIndex;
        public Rectangle Bounds;

        public static readonly iGColHdrNavigator Empty = new iGColHdrNavigator(-1, -1, Rectangle.Empty);

        public iGColHdrNavigator(int rowIndex, int colIndex, Rectangle bounds)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Bounds = bounds;
        }

        public bool IsEmpty
        {
            get
            {
                return RowIndex == -1 && ColIndex == -1;
            }
        }
    }

    /// <summary>
    /// Where a row is stored: the page and the row's index in that page.
    /// </summary>
    internal struct iGRowNavigator
    {
        public readonly int PageIndex;
        public readonly int RowIndex;

        /// <summary>
        /// Stands for a row that is not stored yet (the search key of a row to be inserted).
        /// </summary>
        public static readonly iGRowNavigator Empty = new iGRowNavigator(-1, -1);

        public iGRowNavigator(int pageIndex, int rowIndex)
        {
            PageIndex = pageIndex;
            RowIndex = rowIndex;
        }
    }

    /// <summary>
    /// A row navigator with the grid row index it had before a sort.
    /// </summary>
    internal struct iGRowNavigatorMapItem
    {
        public iGRowNavigator Navigator;
        public int InitialRowIndex;

        public iGRowNavigatorMapItem(iGRowNavigator navigator, int initialRowIndex)
        {
            Navigator = navigator;
            InitialRowIndex = initialRowIndex;
        }

        /// <summary>
        /// Makes a map of the rows rowIndex to rowIndex + rowCount - 1 of rowsMap.
        /// </summary>
        public static iGRowNavigatorMapItem[] FromRowNavigatorArray(iGRowNavigator[] rowsMap, int rowIndex, int rowCount)
        {
            iGRowNavigatorMapItem[] map = new iGRowNavigatorMapItem[rowCount];
            for (int i = 0; i < rowCount; i++)
            {
                map[i] = new iGRowNavigatorMapItem(rowsMap[rowIndex + i], rowIndex + i);
            }
            return map;
        }

        /// <summary>
        /// Writes the navigators of map back to rowsMap from rowIndex on.
        /// </summary>
        public static void SetRowNavigatorArray(iGRowNavigatorMapItem[] map, iGRowNavigator[] rowsMap, int rowIndex)
        {
            for (int i = 0; i < map.Length; i++)
            {
                rowsMap[rowIndex + i] = map[i].Navigator;
            }
        }
    }

    /// <summary>
    /// A node row of a hierarchical sort: its map item, its position in the map and the number
    /// of descendant rows that follow it.
    /// </summary>
    internal class iGHierarchicalRowNavigator
    {
        public readonly iGRowNavigatorMapItem MapItem;
        public readonly int RowIndexBefore;
        public readonly int Count;

        public iGHierarchicalRowNavigator(iGRowNavigatorMapItem mapItem, int rowIndexBefore, int count)
        {
            MapItem = mapItem;
            RowIndexBefore = rowIndexBefore;
            Count = count;
        }
    }

    /// <summary>
    /// A list of items shown in a drop-down to edit a cell or a column header.
    /// </summary>
    public interface IiGDropDownControl
    {
        /// <summary>
        /// Returns the control to drop down; interfaceType is the interface it is used through.
        /// </summary>
        Control GetDropDownControl(iGrid grid, Font font, Type interfaceType);
        bool AutoSubstitution { get; }
        /// <summary>
        /// The item the list shows as chosen; set before the list drops down, read on commit.
        /// </summary>
        object SelectedItem { get; set; }
        ImageList ImageList { get; }
        object GetItemByText(string text);
        object GetItemByValue(object value, bool editing);
        object GetItemValue(object item);
        int GetItemImageIndex(object item);
    }
}
