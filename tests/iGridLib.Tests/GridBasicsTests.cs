using System.Drawing;
using EvteRio.Windows.iGridLib;
using Xunit;

namespace iGridLib.Tests
{
    public class GridBasicsTests
    {
        [Fact]
        public void GridWithColsAndRows_HoldsCellValues_AndPaintsItself()
        {
            using (iGrid grid = new iGrid())
            {
                grid.Size = new Size(300, 200);
                grid.Cols.Add("Name", "Name");
                grid.Cols.Add("Count", "Count");
                grid.Rows.AddRange(3);
                for (int i = 0; i < 3; i++)
                {
                    grid.Cells[i, 0].Value = "Item " + i;
                    grid.Cells[i, 1].Value = i * 10;
                }

                Assert.Equal(2, grid.Cols.Count);
                Assert.Equal(3, grid.Rows.Count);
                Assert.Equal("Item 1", grid.Cells[1, 0].Value);
                Assert.Equal(20, grid.Cells[2, 1].Value);
                Assert.Equal("Item 2", grid.Cells[2, "Name"].Value);

                using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
                {
                    grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
                }
            }
        }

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
