/*
 * Drives editing in an iGrid hosted on a shown form: committing and cancelling by code, typing
 * with Enter and Escape, a custom editor's placement over the cell, and a drop-down list cell.
 * Each test builds its grid with CreateGrid and starts an edit with RequestEditCurCell. It then
 * finds the editor (the visible TextBox, the custom editor's control, or the list's popup form)
 * and drives it directly. Keys and clicks reach controls through reflection on their protected
 * On... handlers rather than through the window system.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvteRio.Windows.iGridLib;
using Xunit;

namespace iGridLib.Tests
{
    public class EditingTests
    {
        // A shown form with a grid of one text column and three rows; the current cell is (0, 0)
        // and the grid has the focus, which editing needs.
        private static iGrid CreateGrid(Form form, object value)
        {
            iGrid grid = new iGrid();
            grid.Size = new Size(300, 200);
            form.Controls.Add(grid);
            grid.Cols.Add("A");
            grid.Rows.AddRange(3);
            grid.Cells[0, 0].Value = value;

            form.Show();
            // Showing the form and pumping its messages first lets the grid take the focus, since
            // a control that isn't visible can't be focused.
            Application.DoEvents();
            grid.SetCurCell(0, 0);
            grid.Focus();
            Application.DoEvents();
            return grid;
        }

        private static TextBox GetShownTextBox(iGrid grid)
        {
            // Single fails the test unless exactly one visible TextBox is among the grid's child
            // controls, the one shown for the edit.
            return grid.Controls.OfType<TextBox>().Single(c => c.Visible);
        }

        // Keys reach the text box as its KeyDown event: Mono's SendKeys needs an active X
        // window, which Xvfb without a window manager does not give.
        private static void PressKey(Control control, Keys key)
        {
            // OnKeyDown is protected on Control, so it is reached by reflection; calling it raises
            // the text box's KeyDown handlers as a real key press would.
            MethodInfo m = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            m.Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        private static void Click(Control control)
        {
            MethodInfo m = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
            // A single left click at (5, 5) in the control's own coordinates.
            m.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        [Fact]
        public void RequestEditCurCell_CommitChangesValueAndRaisesEvents_CancelDoesNot()
        {
            using (Form form = new Form())
            {
                iGrid grid = CreateGrid(form, "old");
                int before = 0, after = 0, cancel = 0;
                grid.BeforeCommitEdit += (s, e) => before++;
                grid.AfterCommitEdit += (s, e) => after++;
                grid.CancelEdit += (s, e) => cancel++;

                grid.RequestEditCurCell();
                Assert.True(grid.IsEditing);
                GetShownTextBox(grid).Text = "new";
                // A commit by code reports success and raises BeforeCommitEdit and AfterCommitEdit
                // once each.
                Assert.True(grid.CommitEditCurCell());

                Assert.False(grid.IsEditing);
                Assert.Equal("new", grid.Cells[0, 0].Value);
                Assert.Equal(1, before);
                Assert.Equal(1, after);

                grid.RequestEditCurCell();
                GetShownTextBox(grid).Text = "discarded";
                // Cancelling keeps "new", raises CancelEdit once and raises neither commit event,
                // as the counts below check.
                grid.CancelEditCurCell();

                Assert.False(grid.IsEditing);
                Assert.Equal("new", grid.Cells[0, 0].Value);
                Assert.Equal(1, before);
                Assert.Equal(1, after);
                Assert.Equal(1, cancel);
            }
        }

        [Fact]
        public void TypingAndEnter_CommitsText_EscapeRestoresOldValue()
        {
            using (Form form = new Form())
            {
                iGrid grid = CreateGrid(form, "old");

                // A typed character starts the edit and replaces the cell text.
                grid.RequestEditCurCell('t');
                TextBox textBox = GetShownTextBox(grid);
                Assert.Equal("t", textBox.Text);
                textBox.Text += "yped";
                // Enter commits the text; DoEvents runs any messages the key leaves queued before
                // the asserts.
                PressKey(textBox, Keys.Enter);
                Application.DoEvents();

                Assert.False(grid.IsEditing);
                Assert.Equal("typed", grid.Cells[0, 0].Value);

                grid.RequestEditCurCell();
                textBox = GetShownTextBox(grid);
                // A plain RequestEditCurCell opens with the cell's current value, unlike the
                // typed-character call above, which replaced it.
                Assert.Equal("typed", textBox.Text);
                textBox.Text = "other";
                PressKey(textBox, Keys.Escape);
                Application.DoEvents();

                Assert.False(grid.IsEditing);
                Assert.False(textBox.Visible);
                Assert.Equal("typed", grid.Cells[0, 0].Value);
            }
        }

        /// <summary>
        /// Records the bounds the grid hands the editor. It places the edit control at the text
        /// bounds' left, top and width while keeping the control's own height.
        /// </summary>
        private class RecordingEditor : iGDefaultTextEditor
        {
            public int SetBoundsCalls;
            public Rectangle TextBounds;

            public override void SetBounds(Rectangle textBounds, Rectangle suggestedBounds)
            {
                SetBoundsCalls++;
                TextBounds = textBounds;
                EditControl.Bounds = new Rectangle(textBounds.X, textBounds.Y, textBounds.Width, EditControl.Height);
            }
        }

        [Fact]
        public void CustomEditor_GetsSetBounds_AndItsEditControlIsShownOverTheCell()
        {
            using (Form form = new Form())
            {
                RecordingEditor editor = new RecordingEditor();
                iGrid grid = CreateGrid(form, "text");
                // Set on the column's cell style, so the current cell in column 0 edits with this
                // editor.
                grid.Cols[0].CellStyle.CustomEditor = editor;
                iGRow row = grid.Rows[0];

                grid.RequestEditCurCell();

                Assert.True(grid.IsEditing);
                Assert.Equal(1, editor.SetBoundsCalls);
                Control editControl = editor.EditControl;
                Assert.Same(grid, editControl.Parent);
                Assert.True(editControl.Visible);
                Assert.Equal("text", editControl.Text);
                Assert.Equal(editor.TextBounds.Location, editControl.Location);
                // The text bounds must lie within the row's vertical span, so the editor sits over
                // the cell and not beside it.
                Assert.True(editor.TextBounds.Top >= row.Y && editor.TextBounds.Bottom <= row.Y + row.Height);

                Assert.True(grid.CommitEditCurCell());
                // Commit hides the custom control, as Escape hides the default text box.
                Assert.False(editControl.Visible);
            }
        }

        /// <summary>
        /// ToString returns Text, so the ListBox shows each item by its text.
        /// </summary>
        private class Item
        {
            public string Text;
            public int Value;
            public override string ToString() { return Text; }
        }

        // A drop-down list over a ListBox, as a program writes one.
        private class ListDropDown : IiGDropDownControl
        {
            public readonly List<Item> Items = new List<Item>();
            public readonly ListBox ListBox = new ListBox();

            public Control GetDropDownControl(iGrid grid, Font font, Type interfaceType)
            {
                // Rebuilt from Items on each call, in the font the grid passes, so the list shows
                // the current items.
                ListBox.Font = font;
                ListBox.Items.Clear();
                ListBox.Items.AddRange(Items.ToArray());
                return ListBox;
            }

            public bool AutoSubstitution { get { return true; } }
            public ImageList ImageList { get { return null; } }
            /// <summary>
            /// Both lookups return null when nothing matches. The value lookup uses object.Equals,
            /// so a boxed int cell value such as 1 matches Value 1.
            /// </summary>
            public object GetItemByText(string text) { return Items.FirstOrDefault(i => i.Text == text); }
            public object GetItemByValue(object value, bool editing) { return Items.FirstOrDefault(i => Equals(i.Value, value)); }
            public object GetItemValue(object item) { return ((Item)item).Value; }
            public int GetItemImageIndex(object item) { return -1; }

            /// <summary>
            /// Reads and writes the ListBox's own selection, so the grid and the test see the same
            /// item.
            /// </summary>
            public object SelectedItem
            {
                get { return ListBox.SelectedItem; }
                set { ListBox.SelectedItem = value; }
            }
        }

        [Fact]
        public void DropDownListCell_CommitsTheChosenItem()
        {
            using (Form form = new Form())
            {
                ListDropDown list = new ListDropDown();
                list.Items.Add(new Item { Text = "One", Value = 1 });
                list.Items.Add(new Item { Text = "Two", Value = 2 });
                list.Items.Add(new Item { Text = "Three", Value = 3 });
                // The cell holds the int 1, the Value of "One".
                iGrid grid = CreateGrid(form, 1);
                grid.Cols[0].CellStyle.DropDownControl = list;
                int after = 0;
                grid.AfterCommitEdit += (s, e) => after++;

                grid.RequestEditCurCell(true);
                Application.DoEvents();

                Assert.True(grid.IsEditing);
                Form popup = list.ListBox.FindForm();
                Assert.NotSame(form, popup);
                Assert.True(popup.Visible);
                // On opening, the item whose Value equals the cell value 1 is preselected.
                Assert.Same(list.Items[0], list.ListBox.SelectedItem);

                list.ListBox.SelectedIndex = 2;
                // Choosing index 2 and clicking the list commits it. The cell gets 3 from
                // GetItemValue, the item itself is kept as the cell's AuxValue, and its text is
                // shown.
                Click(list.ListBox);
                Application.DoEvents();

                Assert.False(grid.IsEditing);
                Assert.Equal(3, grid.Cells[0, 0].Value);
                // Internal column indices are one more than the public ones.
                Assert.Same(list.Items[2], grid.GetCellData(0, 1).AuxValue);
                Assert.Equal("Three", grid.GetCellText(0, 1));
                Assert.Equal(1, after);
                Assert.False(popup.Visible);
            }
        }
    }
}
