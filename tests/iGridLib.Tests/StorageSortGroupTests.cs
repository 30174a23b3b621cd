/*
 * Tests the grid's sorting, level-aware sorting and grouping by reading cell values and row levels
 * afterwards. Each test builds a grid from literal row arrays and sets sort or group keys. It
 * calls Sort or Group and compares each column, read top to bottom, against the expected order.
 * The last test also checks that selected and merged cells move with their rows when a row is
 * inserted and when the rows are sorted.
 */
using System.Drawing;
using EvteRio.Windows.iGridLib;
using Xunit;

namespace iGridLib.Tests
{
    public class StorageSortGroupTests
    {
        /// <summary>
        /// Each array fills the first values.Length columns of one new row. A shorter array leaves
        /// the remaining cells unset; an array longer than colCount would address a column that was
        /// never added.
        /// </summary>
        private static iGrid CreateGrid(int colCount, params object[][] rows)
        {
            iGrid grid = new iGrid();
            grid.Size = new Size(400, 300);
            for (int c = 0; c < colCount; c++)
                grid.Cols.Add("c" + c);
            foreach (object[] values in rows)
            {
                iGRow row = grid.Rows.Add();
                for (int c = 0; c < values.Length; c++)
                    grid.Cells[row.Index, c].Value = values[c];
            }
            return grid;
        }

        /// <summary>
        /// Reads one column from top to bottom, so the result shows the row order after a sort or
        /// group.
        /// </summary>
        private static object[] ColValues(iGrid grid, int colIndex)
        {
            object[] values = new object[grid.Rows.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = grid.Cells[i, colIndex].Value;
            return values;
        }

        [Fact]
        public void Sort_OnOneColumn_AscendingDescending_AndEmptyStringAs()
        {
            using (iGrid grid = CreateGrid(1, new object[] { 5 }, new object[] { "" }, new object[] { -3 }, new object[] { 1 }))
            {
                // Sort keys accumulate, so each later sort clears the keys before adding new ones.
                grid.SortObject.Add(0, iGSortOrder.Ascending, iGSortType.ByValue);
                grid.Sort();
                // Not set: an empty string sorts as null, before every number.
                Assert.Equal(new object[] { "", -3, 1, 5 }, ColValues(grid, 0));

                grid.SortObject.Clear();
                grid.SortObject.Add(0, iGSortOrder.Descending, iGSortType.ByValue);
                grid.Sort();
                Assert.Equal(new object[] { 5, 1, -3, "" }, ColValues(grid, 0));

                // With empty strings counted as zero, "" sorts between -3 and 1 instead of first.
                grid.Cols[0].CellStyle.EmptyStringAs = iGEmptyStringAs.Zero;
                grid.SortObject.Clear();
                grid.SortObject.Add(0, iGSortOrder.Ascending, iGSortType.ByValue);
                grid.Sort();
                Assert.Equal(new object[] { -3, "", 1, 5 }, ColValues(grid, 0));
            }
        }

        [Fact]
        public void Sort_OnTwoColumns()
        {
            using (iGrid grid = CreateGrid(2,
                new object[] { 1, "d" }, new object[] { 2, "c" }, new object[] { 1, "b" }, new object[] { 2, "a" }))
            {
                // The second key only breaks ties in the first: the two rows with 1 are ordered
                // "b" before "d", and the two with 2 are ordered "a" before "c".
                grid.SortObject.Add(0, iGSortOrder.Ascending, iGSortType.ByValue);
                grid.SortObject.Add(1, iGSortOrder.Ascending, iGSortType.ByValue);
                grid.Sort();
                Assert.Equal(new object[] { 1, 1, 2, 2 }, ColValues(grid, 0));
                Assert.Equal(new object[] { "b", "d", "a", "c" }, ColValues(grid, 1));

                grid.SortObject.Clear();
                grid.SortObject.Add(0, iGSortOrder.Descending, iGSortType.ByValue);
                grid.SortObject.Add(1, iGSortOrder.Descending, iGSortType.ByValue);
                grid.Sort();
                Assert.Equal(new object[] { 2, 2, 1, 1 }, ColValues(grid, 0));
                Assert.Equal(new object[] { "c", "a", "d", "b" }, ColValues(grid, 1));
            }
        }

        [Fact]
        public void SortByLevels_KeepsChildrenUnderTheirParent()
        {
            using (iGrid grid = CreateGrid(1,
                new object[] { "b" }, new object[] { "z" }, new object[] { "y" }, new object[] { "a" }, new object[] { "x" }))
            {
                // Row "b" owns children "z" and "y", and row "a" owns child "x". Sorting by levels
                // orders the parents as a, b and each parent's children on their own: a{x}, b{y,
                // z}.
                grid.Rows[1].Level = 1;
                grid.Rows[2].Level = 1;
                grid.Rows[4].Level = 1;

                grid.SortByLevels = true;
                grid.SortObject.Add(0, iGSortOrder.Ascending, iGSortType.ByValue);
                grid.Sort();

                Assert.Equal(new object[] { "a", "x", "b", "y", "z" }, ColValues(grid, 0));
                // The levels move with their rows, so each parent is still directly followed by
                // its children.
                Assert.Equal(new[] { 0, 1, 0, 1, 1 },
                    new[] { grid.Rows[0].Level, grid.Rows[1].Level, grid.Rows[2].Level, grid.Rows[3].Level, grid.Rows[4].Level });
            }

            // Below a frozen row, a row that is not sortable parts the runs; the children after it
            // are sorted at their own level.
            using (iGrid grid = CreateGrid(1,
                new object[] { "f" }, new object[] { "b" }, new object[] { "a" }, new object[] { "p" }, new object[] { "z" }, new object[] { "y" }))
            {
                // Row "f" is frozen and stays first. Row "p" at index 3 is marked not sortable and
                // stays in place, so only "b" and "a" above it swap. Its children "z" and "y" are
                // sorted among themselves to y, z.
                grid.FrozenArea.RowCount = 1;
                // The row data is read, changed and then written back with SetRowData.
                iGRowData data = grid.GetRowData(3);
                data.Sortable = false;
                grid.SetRowData(3, data);
                grid.Rows[4].Level = 1;
                grid.Rows[5].Level = 1;

                grid.SortByLevels = true;
                grid.SortObject.Add(0, iGSortOrder.Ascending, iGSortType.ByValue);
                grid.Sort();

                Assert.Equal(new object[] { "f", "a", "b", "p", "y", "z" }, ColValues(grid, 0));
            }
        }

        [Fact]
        public void Group_CreatesOneGroupRowPerValue_WithItsRowsUnderIt()
        {
            using (iGrid grid = CreateGrid(2,
                new object[] { "B", 1 }, new object[] { "A", 2 }, new object[] { "B", 3 }, new object[] { "C", 4 }, new object[] { "A", 5 }))
            {
                // Three distinct values (A, B, C) give three group rows above the five data rows,
                // eight rows in all.
                grid.GroupObject.Add(0);
                grid.Group();

                Assert.Equal(8, grid.Rows.Count);
                iGRowType[] types = new iGRowType[8];
                int[] levels = new int[8];
                for (int i = 0; i < 8; i++)
                {
                    types[i] = grid.GetRowData(i).Type;
                    levels[i] = grid.Rows[i].Level;
                }
                iGRowType g = iGRowType.AutoGroupRow;
                iGRowType n = iGRowType.Normal;
                // Each group row is at level 0, directly followed by its data rows at level 1.
                Assert.Equal(new[] { g, n, n, g, n, n, g, n }, types);
                Assert.Equal(new[] { 0, 1, 1, 0, 1, 1, 0, 1 }, levels);
                Assert.Equal(new object[] { "A", "A", "B", "B", "C" },
                    new[] { grid.Cells[1, 0].Value, grid.Cells[2, 0].Value, grid.Cells[4, 0].Value, grid.Cells[5, 0].Value, grid.Cells[7, 0].Value });
                // Within a group, rows keep their first order: group A holds 2 then 5, and group B
                // holds 1 then 3.
                Assert.Equal(new object[] { 2, 5, 1, 3, 4 },
                    new[] { grid.Cells[1, 1].Value, grid.Cells[2, 1].Value, grid.Cells[4, 1].Value, grid.Cells[5, 1].Value, grid.Cells[7, 1].Value });
            }
        }

        [Fact]
        public void SelectedAndMergedCells_FollowTheirRows_ThroughInsertAndSort()
        {
            using (iGrid grid = CreateGrid(3, new object[] { "c", 1, 1 }, new object[] { "a", 2, 2 }, new object[] { "b", 3, 3 }))
            {
                // Multi-extended selection allows both cells to be selected at once.
                grid.SelectionMode = iGSelectionMode.MultiExtended;
                // Internal column indices are one more than the public ones.
                grid.SetCellSelectedAndInvalidateGrid(0, 1, true);
                grid.SetCellSelectedAndInvalidateGrid(2, 2, true);
                // Row 1, which holds "a", gets a cell spanning two columns.
                grid.SetCellSpanCols(1, 2, 2);

                // Inserting one row at index 1 moves every row from index 1 down by one. Row 0
                // keeps its selection, the selected cell in row 2 moves to row 3, and the merged
                // cell moves from row 1 to row 2.
                grid.AddRowRange(1, 1);
                Assert.True(grid.GetCellSelected(0, 1));
                Assert.True(grid.GetCellSelected(3, 2));
                Assert.Equal(2, grid.SelectedCells.Count);
                Assert.Equal(1, grid.MergedCells.Count);
                Assert.Equal(2, grid.MergedCells[0].RowIndex);

                // The new row gets "d", so sorting orders the rows as a (merged cell), b (selected
                // second column), c (selected first column), d.
                grid.Cells[1, 0].Value = "d";
                grid.SortObject.Add(0, iGSortOrder.Ascending, iGSortType.ByValue);
                grid.Sort();

                // Rows are now a, b, c, d.
                Assert.Equal(new object[] { "a", "b", "c", "d" }, ColValues(grid, 0));
                // "c" now sits at row 2 and "b" at row 1, and each keeps its selected cell. Row 0
                // now holds "a", which had no selection.
                Assert.True(grid.GetCellSelected(2, 1));
                Assert.True(grid.GetCellSelected(1, 2));
                Assert.False(grid.GetCellSelected(0, 1));
                Assert.Equal(2, grid.SelectedCells.Count);
                Assert.Equal(0, grid.MergedCells[0].RowIndex);
                Assert.Equal(1, grid.MergedCells[0].ColIndex);
            }
        }
    }
}
