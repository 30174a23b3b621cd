/*
 * Checks the vertical scroll bar of a grid whose layout is pinned down: rows of equal height, no
 * border, no header, no trailing margin and no horizontal bar. The first test reads the bar's
 * range and moves its value, then checks which row sits at the top. The second test adds a
 * collapse-all custom button and clicks it with mouse events raised through reflection. It then
 * checks the tree rows and the click event.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvteRio.Windows.iGridLib;
using Xunit;

namespace iGridLib.Tests
{
    public class ScrollBarTests
    {
        /// <summary>
        /// Every row gets this height, so scroll positions are whole multiples of it; 50 rows give
        /// 1000 pixels of content.
        /// </summary>
        private const int cRowHeight = 20;

        /// <summary>
        /// Turning off the border, header, margin and horizontal bar leaves the vertical range to
        /// depend only on row heights and the 200-pixel height, as the first test's asserts rely
        /// on.
        /// </summary>
        private static iGrid CreateGrid(int rowCount, out iGCol col)
        {
            iGrid grid = new iGrid();
            grid.Size = new Size(300, 200);
            grid.BorderStyle = iGBorderStyle.None;
            grid.Header.Visible = false;
            grid.MarginAfterLastRow = 0;
            grid.HScrollBar.Visibility = iGScrollBarVisibility.Hide;
            col = grid.Cols.Add("A");
            grid.Rows.AddRange(rowCount);
            for (int i = 0; i < rowCount; i++)
                grid.Rows[i].Height = cRowHeight;
            return grid;
        }

        /// <summary>
        /// Invokes a protected Control handler by name with a single left-button event at (x, y).
        /// If no matching non-public instance method exists, GetMethod returns null and the Invoke
        /// call throws.
        /// </summary>
        private static void RaiseMouse(Control control, string method, int x, int y)
        {
            MethodInfo m = typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            m.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void VScrollBar_FollowsRowsAndClientHeight_AndValueMovesFirstVisibleRow()
        {
            iGCol col;
            using (iGrid grid = CreateGrid(50, out col))
            {
                // 50 rows of 20 pixels in a 200-pixel client area.
                Assert.Equal(50 * cRowHeight - 1, grid.fVScrollBar.Maximum);
                // The range runs from 0 to 999 for 1000 pixels of rows, and one page is the full
                // client height.
                Assert.Equal(200, grid.fVScrollBar.LargeChange);

                // The top of row 0 is taken before scrolling; a value of 60 (3 × 20) must bring
                // row 3 to that spot, with row 4 one row height lower.
                int firstRowTop = grid.Rows[0].Y;
                grid.fVScrollBar.Value = 3 * cRowHeight;

                Assert.Equal(3 * cRowHeight, grid.fVScrollBar.Value);
                Assert.Equal(firstRowTop, grid.Rows[3].Y);
                Assert.Equal(firstRowTop + cRowHeight, grid.Rows[4].Y);
            }
        }

        [Fact]
        public void CollapseAllCustomButton_CollapsesTreeRows_AndRaisesClick()
        {
            iGCol treeCol;
            using (iGrid grid = CreateGrid(5, out treeCol))
            {
                grid.TreeCol = treeCol;
                // Two parents (rows 0 and 3), each with children.
                int[] levels = { 0, 1, 1, 0, 1 };
                for (int i = 0; i < levels.Length; i++)
                {
                    grid.Rows[i].Level = levels[i];
                    grid.Rows[i].TreeButton = levels[i] == 0 ? iGTreeButtonState.Visible : iGTreeButtonState.Hidden;
                }
                // Both parents start expanded, so the asserts below show a real change.
                grid.Rows[0].Expanded = true;
                grid.Rows[3].Expanded = true;
                grid.VScrollBar.Visibility = iGScrollBarVisibility.Always;
                // This is the only custom button, so the click event must report index 0.
                grid.VScrollBar.CustomButtons.Add(iGScrollBarCustomButtonAlign.Far, iGActions.CollapseAll, "Collapse all");

                int clicks = 0, clickedIndex = -1;
                grid.VScrollBarCustomButtonClick += (s, e) => { clicks++; clickedIndex = e.Index; };

                // The Far button is the last square of the bar.
                Control bar = grid.Controls.OfType<iGVScrollBar>().Single();
                // The point lies in the middle of the last square: with a 17-pixel-wide,
                // 200-pixel-tall bar it is (8, 192).
                int x = bar.Width / 2, y = bar.Height - bar.Width / 2;
                // Move, down and up are sent in the order a real click produces.
                RaiseMouse(bar, "OnMouseMove", x, y);
                RaiseMouse(bar, "OnMouseDown", x, y);
                RaiseMouse(bar, "OnMouseUp", x, y);

                Assert.False(grid.Rows[0].Expanded);
                Assert.False(grid.Rows[3].Expanded);
                Assert.Equal(1, clicks);
                Assert.Equal(0, clickedIndex);
            }
        }
    }
}
