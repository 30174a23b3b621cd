/*
 * Exercises the iGrid object model without a form: clearing rows, tree rows and group rows with
 * collapse and expand, and a moved column under End and Page Down. It also covers the current-row
 * event, footer aggregates, search-as-type with built-in and custom match rules, and filling from
 * a DataTable or a data reader. TypingGrid feeds key presses and mouse clicks to the grid's
 * protected handlers. NewGrid gives a plain grid a fixed size.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using EvteRio.Windows.iGridLib;
using Xunit;

namespace iGridLib.Tests
{
    public class ObjectModelTests
    {
        // A grid that receives typed characters the way a focused grid does.
        private class TypingGrid : iGrid
        {
            public void Type(string text)
            {
                // Only KeyPress is raised, one per character, with no KeyDown or KeyUp.
                foreach (char c in text)
                    OnKeyPress(new KeyPressEventArgs(c));
            }

            public void Click(int x, int y)
            {
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                // Move, down and up come in the order a real click produces them, all at the same
                // point.
                OnMouseMove(e);
                OnMouseDown(e);
                OnMouseUp(e);
            }
        }

        private static iGrid NewGrid()
        {
            iGrid grid = new iGrid();
            grid.Size = new Size(300, 200);
            return grid;
        }

        [Fact]
        public void RowsClear_EmptiesTheGrid()
        {
            using (iGrid grid = NewGrid())
            {
                grid.Cols.Count = 1;
                grid.Rows.AddRange(5);
                // A current row is set so the test can check that Clear drops it too.
                grid.SetCurRow(2);

                grid.Rows.Clear();

                Assert.Empty(grid.Rows);
                Assert.Null(grid.CurRow);
            }
        }

        [Fact]
        public void TreeRows_CollapseAndExpand_HideAndShowChildren()
        {
            using (iGrid grid = NewGrid())
            {
                grid.Cols.Count = 1;
                grid.Rows.AddRange(4);
                // 0 parent, 1 and 2 its children, 3 another root
                grid.Rows[0].TreeButton = iGTreeButtonState.Visible;
                // Level 1 puts rows 1 and 2 under row 0, which shows a tree button.
                grid.Rows[1].Level = 1;
                grid.Rows[2].Level = 1;

                grid.Rows.CollapseAll();
                Assert.False(grid.Rows[0].Expanded);
                grid.SetCurRow(0);
                // With row 0 collapsed its children are hidden, so the next row from 0 is row 3.
                grid.PerformAction(iGActions.GoNextRow);
                Assert.Equal(3, grid.CurRow.Index);

                grid.Rows[0].Expanded = true;
                Assert.True(grid.Rows[0].Expanded);
                grid.SetCurRow(0);
                grid.PerformAction(iGActions.GoNextRow);
                Assert.Equal(1, grid.CurRow.Index);
                Assert.Equal(0, grid.CurRow.Parent.Index);

                grid.Rows.CollapseAll();
                // ExpandAll as an action undoes CollapseAll, so from row 1 the next row is its
                // sibling, row 2.
                grid.PerformAction(iGActions.ExpandAll);
                grid.SetCurRow(1);
                grid.PerformAction(iGActions.GoNextRow);
                Assert.Equal(2, grid.CurRow.Index);
            }
        }

        [Fact]
        public void ClickOnTheCheckBoxOfAParentRow_TogglesIt_AndOnlyTheTreeButtonCollapses()
        {
            using (TypingGrid grid = new TypingGrid())
            {
                grid.Size = new Size(300, 200);
                // Width 100 makes the Done column start 100 px right of the Name column. So x +
                // 100 hits its check box at the same offset the tree button has in Name.
                grid.Cols.Add("Name").Width = 100;
                grid.Cols.Add("Done").CellStyle.Type = iGCellType.Check;
                grid.Rows.AddRange(2);
                grid.Rows[0].TreeButton = iGTreeButtonState.Visible;
                grid.Rows[1].Level = 1;
                grid.CellValues[0, 1] = false;
                grid.SetCurCell(0, 1);
                // The tree button sits near the left edge of the first column; the check box at
                // the same offset in the Done column.
                int x = grid.CellsAreaBounds.X + 8, y = grid.Rows[0].Y + grid.Rows[0].Height / 2;

                grid.Click(x + 100, y);
                // The click toggles false to true and leaves the parent row expanded.
                Assert.Equal(true, grid.CellValues[0, 1]);
                Assert.True(grid.Rows[0].Expanded);

                grid.Click(x, y);
                Assert.False(grid.Rows[0].Expanded);
            }

            // A group row's tree button toggles its group.
            using (TypingGrid grid = new TypingGrid())
            {
                grid.Size = new Size(300, 200);
                grid.Cols.Add("Size");
                grid.Rows.AddRange(2);
                grid.GroupObject.Add(0);
                grid.Group();
                int x = grid.CellsAreaBounds.X + 8, y = grid.Rows[0].Y + grid.Rows[0].Height / 2;

                grid.Click(x, y);
                // Row 1's VisibleParentExpanded flips with each click on the group row's tree
                // button.
                Assert.False(grid.GetRowData(1).VisibleParentExpanded);
                grid.Click(x, y);
                Assert.True(grid.GetRowData(1).VisibleParentExpanded);
            }
        }

        [Fact]
        public void EndAndPageDown_AfterAColumnIsMoved_StayInTheColumnShownLast()
        {
            using (iGrid grid = NewGrid())
            {
                grid.Cols.Count = 3;
                // Fifty rows in a 200 px grid make more than one page, so GoNextPage has somewhere
                // to go.
                grid.Rows.AddRange(50);
                // As a header drag does: the first column is moved to the far right.
                grid.MoveCols(1, 3, 1);
                grid.SetCurCell(0, 1);

                grid.PerformAction(iGActions.GoLastCol);
                // GoLastCol follows the shown order, so it lands on column 0, now shown last, not
                // on column 2.
                Assert.Equal(0, grid.CurCell.ColIndex);

                grid.PerformAction(iGActions.GoNextPage);
                Assert.True(grid.CurRow.Index > 0);
                // Page Down keeps the current column.
                Assert.Equal(0, grid.CurCell.ColIndex);
            }
        }

        [Fact]
        public void CurRowSetByProgram_RaisesCurRowChanged()
        {
            using (iGrid grid = NewGrid())
            {
                grid.Cols.Count = 1;
                grid.Rows.AddRange(3);
                int raised = 0;
                grid.CurRowChanged += (sender, e) => raised++;

                // Setting the CurRow property, rather than calling SetCurRow, must raise
                // CurRowChanged exactly once.
                grid.CurRow = grid.Rows[2];

                Assert.Equal(1, raised);
                Assert.Equal(2, grid.CurRow.Index);
            }
        }

        [Fact]
        public void FooterTotals_ShowSumAndAverage()
        {
            using (iGrid grid = NewGrid())
            {
                grid.Cols.Count = 2;
                grid.Rows.AddRange(3);
                for (int i = 0; i < 3; i++)
                {
                    // Column 0 gets 1, 2, 3 and column 1 gets 10, 20, 30.
                    grid.CellValues[i, 0] = i + 1;
                    grid.CellValues[i, 1] = (i + 1) * 10;
                }
                grid.Footer.Visible = true;

                grid.Footer.Cells[0, 0].AggregateFunction = iGAggregateFunction.Sum;
                grid.Footer.Cells[0, 1].AggregateFunction = iGAggregateFunction.Average;

                // Aggregates come back as decimal: Sum is 1 + 2 + 3 = 6 and Average is (10 + 20 +
                // 30) / 3 = 20.
                Assert.Equal(6m, grid.Footer.Cells[0, 0].Value);
                Assert.Equal(20m, grid.Footer.Cells[0, 1].Value);

                grid.CellValues[0, 0] = 11;
                // The footer follows a changed cell with no call to refresh it: 11 + 2 + 3 = 16.
                Assert.Equal(16m, grid.Footer.Cells[0, 0].Value);
            }
        }

        [Fact]
        public void SearchAsTypeContains_MovesCurRowToFirstMatch()
        {
            using (TypingGrid grid = new TypingGrid())
            {
                grid.Size = new Size(300, 200);
                grid.Cols.Count = 1;
                grid.Rows.AddRange(4);
                grid.CellValues[0, 0] = "alpha";
                grid.CellValues[1, 0] = "beta";
                grid.CellValues[2, 0] = "gamma";
                grid.CellValues[3, 0] = "delta";
                grid.SearchAsType.Mode = iGSearchAsTypeMode.Seek;
                grid.SearchAsType.MatchRule = iGMatchRule.Contains;
                grid.RowMode = true;
                grid.SetCurRow(0);

                // With Contains, "mm" matches only "gamma", so the current row moves from 0 to 2.
                grid.Type("mm");

                Assert.True(grid.SearchAsType.IsActive);
                Assert.Equal(2, grid.CurRow.Index);
                // The selection moves with the current row, as with the arrow keys.
                Assert.True(grid.Rows[2].Selected);
                Assert.False(grid.Rows[0].Selected);

                // Cancel ends the active search so the keys that follow start a new one; "lt" then
                // matches only "delta", row 3.
                grid.SearchAsType.Cancel();
                grid.Type("lt");
                Assert.Equal(3, grid.CurRow.Index);
            }
        }

        [Fact]
        public void SearchAsTypeCustomMatchRule_FindsTheRowTheCustomCompareHandlerAccepts()
        {
            using (TypingGrid grid = new TypingGrid())
            {
                grid.Size = new Size(300, 200);
                grid.Cols.Count = 1;
                grid.Rows.AddRange(3);
                grid.CellValues[0, 0] = "one";
                grid.CellValues[1, 0] = "two";
                grid.CellValues[2, 0] = "three";
                grid.SearchAsType.Mode = iGSearchAsTypeMode.Seek;
                // The match rule comes from this event, set to Custom, so matching is left to
                // SearchAsTypeCustomCompare.
                grid.RequestSearchAsTypeMatchRule += (sender, e) => e.MatchRule = iGMatchRule.Custom;
                // Accepts the cell whose text is as long as the typed number.
                grid.SearchAsTypeCustomCompare += (sender, e) =>
                    e.Match = ((string)grid.CellValues[e.RowIndex, e.ColIndex]).Length.ToString() == e.SearchText;

                // The text lengths are 3, 3 and 5, so "5" matches only "three", row 2.
                grid.Type("5");

                Assert.True(grid.SearchAsType.IsActive);
                Assert.Equal(2, grid.CurRow.Index);
            }
        }

        [Fact]
        public void FillWithData_OneRowPerRecord_OneColPerField()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Size", typeof(int));
            table.Rows.Add("a", 1);
            table.Rows.Add("b", 2);
            table.Rows.Add("c", 3);

            using (iGrid grid = NewGrid())
            {
                // Each DataTable column becomes a grid column with the column name as its key and
                // text, and each record becomes a row.
                grid.FillWithData(table);

                Assert.Equal(2, grid.Cols.Count);
                Assert.Equal(3, grid.Rows.Count);
                Assert.Equal("Name", grid.Cols[0].Key);
                Assert.Equal("Size", grid.Cols[1].Text);
                Assert.Equal("b", grid.CellValues[1, "Name"]);
                Assert.Equal(3, grid.CellValues[2, 1]);

                // From a data reader, a key column that is not added only keys the rows.
                grid.RowTextCol.Key = "RowText";
                grid.FillWithData(table.CreateDataReader(), false, "Name", false, null, false, false);
                Assert.Single(grid.Cols);
                // Rows are keyed by the Name field, so row "b" holds Size 2.
                Assert.Equal(2, grid.Cells["b", "Size"].Value);
                Assert.Null(grid.CellValues[1, "RowText"]);
            }
        }
    }
}
