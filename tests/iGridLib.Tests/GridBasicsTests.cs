using System.Drawing;
using EvteRio.Windows.iGridLib;
using Xunit;

// Windows Forms under Mono is not safe for controls made on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iGridLib.Tests
{
    public class GridBasicsTests
    {
        [Fact]
        public void MergeCellsInCols_MergesEqualNeighbours_AndUnmergeAllCellsSplitsThem()
        {
            using (iGrid grid = new iGrid())
            {
                grid.Size = new Size(300, 200);
                grid.Cols.Add("A");
                grid.Rows.AddRange(5);
                object[] values = { "x", "x", "x", "y", "z" };
                for (int i = 0; i < values.Length; i++)
                    grid.Cells[i, 0].Value = values[i];

                grid.MergeCellsInCols(0);

                // Rows 0-2 ("x") form one merged cell; "y" and "z" have no equal neighbour.
                Assert.Equal(1, grid.MergedCells.Count);
                Assert.Equal(0, grid.MergedCells[0].RowIndex);
                Assert.Equal(0, grid.MergedCells[0].ColIndex);

                grid.UnmergeAllCells();

                Assert.Equal(0, grid.MergedCells.Count);
                Assert.Equal("x", grid.Cells[1, 0].Value);
            }
        }
    }
}
