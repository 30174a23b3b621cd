/*
 * Builds one window filled with an iGrid and shows the grid's features on twelve sample rows. Main
 * sets up four columns, fills the rows as a two-level tree, turns on the footer, group box,
 * search-as-type and a scroll bar button, then runs the message loop. SizeList supplies the
 * drop-down for the Size column. The grid takes its ListBox from GetDropDownControl and maps
 * between cell values and list items through GetItemByText and GetItemByValue.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvteRio.Windows.iGridLib;

namespace GridExample
{
    /// <summary>
    /// One form with one grid that shows the library's jobs: editing, a check-box column, a
    /// drop-down list column, tree rows, a footer total, grouping, sorting, search-as-type and a
    /// custom scroll bar button.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "Grid example", Size = new Size(640, 420) };
            iGrid grid = new iGrid { Dock = DockStyle.Fill };
            form.Controls.Add(grid);

            grid.Cols.Add("Name", "Name").Width = 200;
            grid.Cols.Add("Amount", "Amount").CellStyle.TextAlign = iGContentAlignment.MiddleRight;
            grid.Cols.Add("Done", "Done").CellStyle.Type = iGCellType.Check;
            grid.Cols.Add("Size", "Size").CellStyle.DropDownControl = new SizeList();
            grid.SortByLevels = true;

            string[] sizes = { "Small", "Medium", "Large" };
            // Rows 0, 4 and 8 (i % 4 == 0) are level-0 parents named "Group 1", "Group 5" and
            // "Group 9", with a visible tree button. Every other row is a level-1 "Item n" under
            // the parent above it. Amount runs 10 to 120, and Done is true for i = 0, 3, 6 and 9.
            for (int i = 0; i < 12; i++)
            {
                iGRow row = grid.Rows.Add();
                row.Cells[0].Value = (i % 4 == 0 ? "Group " : "Item ") + (i + 1);
                row.Cells[1].Value = (i + 1) * 10;
                row.Cells[2].Value = i % 3 == 0;
                // The cycle Small, Medium, Large uses exactly the strings SizeList holds, so
                // GetItemByText can find each cell's item.
                row.Cells[3].Value = sizes[i % 3];
                row.Level = i % 4 == 0 ? 0 : 1;
                row.TreeButton = i % 4 == 0 ? iGTreeButtonState.Visible : iGTreeButtonState.Hidden;
            }

            grid.Footer.Visible = true;
            // Footer cell row 0, column 1 sums the Amount column. Over the twelve rows that is 10
            // + 20 + ... + 120 = 780.
            grid.Footer.Cells[0, 1].AggregateFunction = iGAggregateFunction.Sum;
            grid.GroupBox.Visible = true;
            grid.SearchAsType.Mode = iGSearchAsTypeMode.Seek;
            grid.VScrollBar.Visibility = iGScrollBarVisibility.Always;
            grid.VScrollBar.CustomButtons.Add(iGScrollBarCustomButtonAlign.Far, iGActions.CollapseAll, "Collapse all");

            Application.Run(form);
        }

        /// <summary>
        /// The drop-down list of the Size column: the grid shows this ListBox under the cell and
        /// commits the item chosen in it.
        /// </summary>
        class SizeList : IiGDropDownControl
        {
            /// <summary>
            /// One ListBox is reused for every drop-down of the column. Its items must be the same
            /// strings the Size cells store.
            /// </summary>
            readonly ListBox fList = new ListBox();

            public SizeList()
            {
                fList.Items.AddRange(new object[] { "Small", "Medium", "Large" });
            }

            public Control GetDropDownControl(iGrid grid, Font font, Type interfaceType)
            {
                // The font is set on each request, so the list follows the grid's current font.
                fList.Font = font;
                return fList;
            }

            public bool AutoSubstitution => true;
            public object SelectedItem { get => fList.SelectedItem; set => fList.SelectedItem = value; }
            public ImageList ImageList => null;
            /// <summary>
            /// The comparison is exact and case-sensitive: "Medium" returns the second item, while
            /// "medium" or an unknown text returns null. The cast works because every item is a
            /// string.
            /// </summary>
            public object GetItemByText(string text) => fList.Items.Cast<object>().FirstOrDefault(item => (string)item == text);
            /// <summary>
            /// A value that is not a string becomes null and matches no item, so the result is
            /// null.
            /// </summary>
            public object GetItemByValue(object value, bool editing) => GetItemByText(value as string);
            /// <summary>
            /// Each item is its own value, so the cell stores the chosen string itself.
            /// </summary>
            public object GetItemValue(object item) => item;
            public int GetItemImageIndex(object item) => -1;
        }
    }
}
