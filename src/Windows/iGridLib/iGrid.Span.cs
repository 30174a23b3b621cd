using System;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid
    {
        // The span maps (see Span__SplitRows) hold, for every cell, the flat index of the root cell
        // of its merged block; a standalone cell holds its own index. A block is a rectangle in
        // display order whose root is its cell with the lowest row index and column order.

        private int Span__GetMapIndex(int rowIndex, int colOrder)
        {
            return rowIndex * fColCount + fColIdxFromOrd[colOrder];
        }

        internal bool Span__IsRoot(iGGridSection gridSection, int rowIndex, int colOrder)
        {
            int mapIndex = Span__GetMapIndex(rowIndex, colOrder);
            return Span__GetMapArray(gridSection)[mapIndex] == mapIndex;
        }

        private bool Span__IsStandalone(int[] map, int rowCount, int rowIndex, int colOrder)
        {
            int mapIndex = Span__GetMapIndex(rowIndex, colOrder);
            if (map[mapIndex] != mapIndex) return false;
            // A root of a bigger block has its right or lower neighbour pointing to it.
            if (colOrder + 1 < fColCount && map[Span__GetMapIndex(rowIndex, colOrder + 1)] == mapIndex) return false;
            if (rowIndex + 1 < rowCount && map[Span__GetMapIndex(rowIndex + 1, colOrder)] == mapIndex) return false;
            return true;
        }

        /// <summary>
        /// Whether every cell of the range belongs either to no merged block or to the block rooted
        /// at (rowIndex, colOrder) itself.
        /// </summary>
        private bool Span__AreCellsStandalone(iGGridSection gridSection, int rowIndex, int colOrder, int spanRows, int spanCols)
        {
            int[] map = Span__GetMapArray(gridSection);
            int rowCount = Span__GetSectionRowCount(gridSection);
            int rootIndex = Span__GetMapIndex(rowIndex, colOrder);
            for (int r = rowIndex; r < rowIndex + spanRows; r++)
            {
                for (int c = colOrder; c < colOrder + spanCols; c++)
                {
                    if (r == rowIndex && c == colOrder) continue;
                    int mapIndex = Span__GetMapIndex(r, c);
                    if (map[mapIndex] == rootIndex) continue;
                    if (!Span__IsStandalone(map, rowCount, r, c)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The number of columns of the merged cell from colOrder to its far edge, colOrder included.
        /// </summary>
        internal int Span__CalcSpanColsFarInternal(iGGridSection gridSection, int rowIndex, int colOrder)
        {
            int[] map = Span__GetMapArray(gridSection);
            int rootIndex = map[Span__GetMapIndex(rowIndex, colOrder)];
            int c = colOrder + 1;
            while (c < fColCount && map[Span__GetMapIndex(rowIndex, c)] == rootIndex) c++;
            return c - colOrder;
        }

        /// <summary>
        /// The number of columns of the merged cell from its near edge to colOrder, colOrder included.
        /// </summary>
        internal int Span__CalcSpanColsNearInternal(iGGridSection gridSection, int rowIndex, int colOrder)
        {
            int[] map = Span__GetMapArray(gridSection);
            int rootIndex = map[Span__GetMapIndex(rowIndex, colOrder)];
            int c = colOrder - 1;
            while (c >= 0 && map[Span__GetMapIndex(rowIndex, c)] == rootIndex) c--;
            return colOrder - c;
        }

        internal int Span__CalcSpanRowsFarInternal(iGGridSection gridSection, int rowIndex, int colOrder)
        {
            int[] map = Span__GetMapArray(gridSection);
            int rowCount = Span__GetSectionRowCount(gridSection);
            int rootIndex = map[Span__GetMapIndex(rowIndex, colOrder)];
            int r = rowIndex + 1;
            while (r < rowCount && map[Span__GetMapIndex(r, colOrder)] == rootIndex) r++;
            return r - rowIndex;
        }

        internal int Span__CalcSpanRowsNearInternal(iGGridSection gridSection, int rowIndex, int colOrder)
        {
            int[] map = Span__GetMapArray(gridSection);
            int rootIndex = map[Span__GetMapIndex(rowIndex, colOrder)];
            int r = rowIndex - 1;
            while (r >= 0 && map[Span__GetMapIndex(r, colOrder)] == rootIndex) r--;
            return rowIndex - r;
        }

        /// <summary>
        /// Joins the rows up to spanRows to the block; the column count stays oldSpanCols.
        /// </summary>
        private void Span__MergeRows(iGGridSection gridSection, int rowIndex, int colOrder, int spanRows, int oldSpanRows, int oldSpanCols)
        {
            int[] map = Span__GetMapArray(gridSection);
            int rootIndex = Span__GetMapIndex(rowIndex, colOrder);
            for (int r = rowIndex + oldSpanRows; r < rowIndex + spanRows; r++)
            {
                for (int c = colOrder; c < colOrder + oldSpanCols; c++)
                {
                    map[Span__GetMapIndex(r, c)] = rootIndex;
                }
            }
        }

        /// <summary>
        /// Detaches the columns from spanCols to oldSpanCols in all oldSpanRows rows of the block.
        /// </summary>
        private void Span__SplitCols(iGGridSection gridSection, int rowIndex, int colOrder, int spanCols, int oldSpanRows, int oldSpanCols)
        {
            int[] map = Span__GetMapArray(gridSection);
            for (int r = rowIndex; r < rowIndex + oldSpanRows; r++)
            {
                for (int c = colOrder + spanCols; c < colOrder + oldSpanCols; c++)
                {
                    int mapIndex = Span__GetMapIndex(r, c);
                    map[mapIndex] = mapIndex;
                }
            }
        }

        private void Span__MergeCols(iGGridSection gridSection, int rowIndex, int colOrder, int spanCols, int oldSpanRows, int oldSpanCols)
        {
            int[] map = Span__GetMapArray(gridSection);
            int rootIndex = Span__GetMapIndex(rowIndex, colOrder);
            for (int r = rowIndex; r < rowIndex + oldSpanRows; r++)
            {
                for (int c = colOrder + oldSpanCols; c < colOrder + spanCols; c++)
                {
                    map[Span__GetMapIndex(r, c)] = rootIndex;
                }
            }
        }

        /// <summary>
        /// Whether the cell is in the first visible column, the one that also holds the group level
        /// indents.
        /// </summary>
        private bool Span__IsCellInFirstVisibleCol(iGGridSection gridSection, int rowIndex, int colOrder)
        {
            return IsFirstVisibleCol(colOrder);
        }

        /// <summary>
        /// The width a column adds to the bounds of a merged cell: 0 when hidden, plus the group
        /// level indents in the first visible column.
        /// </summary>
        private int Span__GetColWidth(int colOrder)
        {
            int colIndex = fColIdxFromOrd[colOrder];
            iGColData colData = fColDatas[colIndex];
            if (!IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex)) return 0;
            int width = colData.Width;
            if (IsFirstVisibleCol(colOrder)) width += GetGroupLevelsExtraWidth();
            return width;
        }

        /// <summary>
        /// Widens the bounds of the single cell at colOrder (x, width) to the merged cell it belongs
        /// to. colOrder becomes the near column of the merged cell and colCount its column count.
        /// </summary>
        private void Span__GetMergedCellBoundsHorz(iGGridSection gridSection, int rowIndex, ref int colOrder, ref int colCount, ref int x, ref int width, bool rightToLeft)
        {
            int near = Span__CalcSpanColsNearInternal(gridSection, rowIndex, colOrder);
            int far = Span__CalcSpanColsFarInternal(gridSection, rowIndex, colOrder);
            // Columns before colOrder lie on the left in left-to-right layout, on the right otherwise.
            for (int c = colOrder - near + 1; c < colOrder; c++)
            {
                int w = Span__GetColWidth(c);
                if (!rightToLeft) x -= w;
                width += w;
            }
            for (int c = colOrder + 1; c < colOrder + far; c++)
            {
                int w = Span__GetColWidth(c);
                if (rightToLeft) x -= w;
                width += w;
            }
            colOrder = colOrder - near + 1;
            colCount = near + far - 1;
        }

        /// <summary>
        /// Heightens the bounds of the single cell at rowIndex (y, height) to the merged cell it
        /// belongs to. rowIndex becomes the first row (lowest index) of the merged cell and rowCount
        /// its row count.
        /// </summary>
        private void Span__GetMergedCellBoundsVert(iGGridSection gridSection, ref int rowIndex, ref int rowCount, int colOrder, ref int y, ref int height)
        {
            int near = Span__CalcSpanRowsNearInternal(gridSection, rowIndex, colOrder);
            int far = Span__CalcSpanRowsFarInternal(gridSection, rowIndex, colOrder);
            // Header row 0 is the bottom row (see HeaderRowToY), footer row 0 the top one.
            bool lowerIndicesAbove = gridSection != iGGridSection.Header;
            for (int r = rowIndex - near + 1; r < rowIndex + far; r++)
            {
                if (r == rowIndex) continue;
                Span__SectionRowInfo rowInfo = Span__GetSectionRowInfo(gridSection, r);
                if (!rowInfo.Visible) continue;
                if ((r < rowIndex) == lowerIndicesAbove) y -= rowInfo.Height;
                height += rowInfo.Height;
            }
            rowIndex = rowIndex - near + 1;
            rowCount = near + far - 1;
        }

        private void Span__GetMergedCellBounds(iGGridSection gridSection, ref int rowIndex, out int rowCount, ref int colOrder, out int colCount, ref int x, ref int y, ref int width, ref int height, bool rightToLeft)
        {
            rowCount = 1;
            colCount = 1;
            // The rows are measured in the cell's own column before colOrder moves to the near edge.
            Span__GetMergedCellBoundsVert(gridSection, ref rowIndex, ref rowCount, colOrder, ref y, ref height);
            Span__GetMergedCellBoundsHorz(gridSection, rowIndex, ref colOrder, ref colCount, ref x, ref width, rightToLeft);
        }
    }
}
