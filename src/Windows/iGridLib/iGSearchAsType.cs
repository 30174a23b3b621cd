using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The search-as-type settings of the grid (iGrid.SearchAsType). While the user types, the
    /// grid moves the current row to a row whose text matches (Seek) or shows only the matching
    /// rows (Filter).
    /// </summary>
    public class iGSearchAsType
    {
        private iGrid fGrid;
        private iGSearchAsTypeMode fMode = iGSearchAsTypeMode.None;
        private iGMatchRule fMatchRule = iGMatchRule.Contains;
        internal iGSearchAsTypeManager fManager;

        internal iGSearchAsType(iGrid grid)
        {
            fGrid = grid;
        }

        [DefaultValue(iGSearchAsTypeMode.None)]
        public iGSearchAsTypeMode Mode
        {
            get { return fMode; }
            set
            {
                if (fMode == value)
                    return;
                Cancel(true);
                fMode = value;
            }
        }

        [DefaultValue(iGMatchRule.Contains)]
        public iGMatchRule MatchRule
        {
            get { return fMatchRule; }
            set
            {
                if (fMatchRule == value)
                    return;
                Cancel(true);
                fMatchRule = value;
            }
        }

        /// <summary>
        /// Whether the user is typing a search text now.
        /// </summary>
        [Browsable(false)]
        public bool IsActive
        {
            get { return fManager != null && fManager.IsActive; }
        }

        /// <summary>
        /// Ends the search. In Filter mode all rows are shown again.
        /// </summary>
        public void Cancel()
        {
            Cancel(true);
        }

        /// <summary>
        /// byUser is false when the grid cancels the search because its rows, columns or current
        /// cell change; that is ignored while the search itself moves the current cell.
        /// </summary>
        internal void Cancel(bool byUser)
        {
            if (fManager == null)
                return;
            if (!byUser && fManager.IsMovingCurCell)
                return;
            fManager.Cancel();
        }

        /// <summary>
        /// Creates the manager the grid passes key strokes to, once a mode is set.
        /// </summary>
        internal void AdjustManager()
        {
            if (fManager == null)
                fManager = new iGSearchAsTypeManager(fGrid, this);
        }

        internal void GridRightToLeftChanged()
        {
            if (fManager != null)
                fManager.UpdateWindow();
        }
    }

    /// <summary>
    /// Does the search-as-type for the grid: keeps the typed text, finds the matching rows and
    /// shows the text in a small window at the bottom of the cells area.
    /// </summary>
    internal class iGSearchAsTypeManager
    {
        private iGrid fGrid;
        private iGSearchAsType fOwner;
        private bool fIsActive;
        private string fSearchText = string.Empty;
        private int fColIndex = -1;
        private iGMatchRule fMatchRule;
        private iGSearchAsTypeMode fActiveMode;
        private bool fIsMovingCurCell;
        private Label fWindow;

        internal iGSearchAsTypeManager(iGrid grid, iGSearchAsType owner)
        {
            fGrid = grid;
            fOwner = owner;
        }

        internal bool IsActive
        {
            get { return fIsActive; }
        }

        internal bool IsMovingCurCell
        {
            get { return fIsMovingCurCell; }
        }

        /// <summary>
        /// The mode of the running search, or the owner's mode when none runs.
        /// </summary>
        internal iGSearchAsTypeMode Mode
        {
            get { return fIsActive ? fActiveMode : fOwner.Mode; }
        }

        internal bool IsInputChar(char charCode)
        {
            if (charCode == '\b')
                return fIsActive;
            return !char.IsControl(charCode);
        }

        internal void OnKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if (c == '\b')
            {
                if (!fIsActive)
                    return;
                e.Handled = true;
                if (fSearchText.Length <= 1)
                {
                    Cancel();
                    return;
                }
                ApplyText(fSearchText.Substring(0, fSearchText.Length - 1), true);
                return;
            }
            if (char.IsControl(c))
                return;

            if (!fIsActive && !Start())
                return;
            e.Handled = true;
            ApplyText(fSearchText + c, false);
        }

        internal void OnKeyDown(KeyEventArgs e)
        {
            if (!fIsActive)
                return;
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    Cancel();
                    e.Handled = true;
                    break;
                case Keys.Down:
                case Keys.Up:
                    // Ctrl+Down and Ctrl+Up go to the next and the previous match in Seek mode;
                    // plain arrows end the search and move as usual.
                    if (e.Control && fActiveMode == iGSearchAsTypeMode.Seek)
                    {
                        int step = e.KeyCode == Keys.Down ? 1 : -1;
                        int rowIndex = FindRow(fSearchText, GetCurRowIndex() + step, step, false);
                        if (rowIndex >= 0)
                            MoveCurRow(rowIndex);
                        e.Handled = true;
                    }
                    else if (fActiveMode == iGSearchAsTypeMode.Seek)
                        Cancel();
                    break;
                case Keys.Back:
                    break;
                default:
                    if (fActiveMode == iGSearchAsTypeMode.Seek && !IsInputKeyCode(e.KeyCode))
                        Cancel();
                    break;
            }
        }

        internal void OnColAdded(int colIndex, int count)
        {
            if (fColIndex >= colIndex)
                fColIndex += count;
        }

        internal void OnColRemoved(int colIndex, int count)
        {
            if (fColIndex >= colIndex + count)
                fColIndex -= count;
            else if (fColIndex >= colIndex)
                Cancel();
        }

        internal void Cancel()
        {
            if (!fIsActive)
                return;
            fIsActive = false;
            fSearchText = string.Empty;
            HideWindow();
            if (fActiveMode == iGSearchAsTypeMode.Filter)
            {
                fGrid.BeginUpdate();
                try
                {
                    for (int i = 0; i < fGrid.fRowCount; i++)
                        fGrid.SetRowVisibleFiltered(i, true);
                }
                finally
                {
                    fGrid.EndUpdate();
                }
                fGrid.DoSearchAsTypeRowSetChanged();
            }
        }

        private static bool IsInputKeyCode(Keys keyCode)
        {
            // Keys that also produce a character (handled in OnKeyPress) and modifiers do not end
            // the search.
            if (keyCode >= Keys.A && keyCode <= Keys.Z)
                return true;
            if (keyCode >= Keys.D0 && keyCode <= Keys.D9)
                return true;
            if (keyCode >= Keys.NumPad0 && keyCode <= Keys.Divide)
                return true;
            if (keyCode >= Keys.OemSemicolon && keyCode <= Keys.OemBackslash)
                return true;
            switch (keyCode)
            {
                case Keys.Space:
                case Keys.ShiftKey:
                case Keys.ControlKey:
                case Keys.Menu:
                case Keys.Capital:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the column to search in: the current column, else the first visible one. Returns
        /// false when the grid has no rows or no such column.
        /// </summary>
        private bool Start()
        {
            if (fOwner.Mode == iGSearchAsTypeMode.None || fGrid.fRowCount == 0)
                return false;
            int colIndex = -1;
            iGCellNavigator curCell = fGrid.fCurCell;
            if (!curCell.IsEmpty && curCell.ColIndex > 0 && fGrid.IsColVisible(curCell.ColIndex))
                colIndex = curCell.ColIndex;
            else
            {
                for (int order = 1; order < fGrid.fColCount; order++)
                {
                    int index = fGrid.fColIdxFromOrd[order];
                    if (fGrid.IsColVisible(index))
                    {
                        colIndex = index;
                        break;
                    }
                }
            }
            if (colIndex < 0)
                return false;
            fColIndex = colIndex;
            fActiveMode = fOwner.Mode;
            fMatchRule = fGrid.DoRequestSearchAsTypeMatchRule(colIndex, fOwner.MatchRule);
            fSearchText = string.Empty;
            return true;
        }

        /// <summary>
        /// Seek: moves to the first matching row, from the current row (when the text only grew)
        /// or from the top; a text without a match is not taken. Filter: shows only the matching
        /// rows.
        /// </summary>
        private void ApplyText(string text, bool shortened)
        {
            if (fActiveMode == iGSearchAsTypeMode.Filter)
            {
                fSearchText = text;
                fIsActive = true;
                fGrid.BeginUpdate();
                try
                {
                    for (int i = 0; i < fGrid.fRowCount; i++)
                        fGrid.SetRowVisibleFiltered(i, IsMatch(i, text));
                }
                finally
                {
                    fGrid.EndUpdate();
                }
                fGrid.DoSearchAsTypeRowSetChanged();
                int first = FindRow(text, 0, 1, false);
                if (first >= 0)
                    MoveCurRow(first);
                UpdateWindow();
                return;
            }

            int start = fIsActive && !shortened ? Math.Max(GetCurRowIndex(), 0) : 0;
            int rowIndex = FindRow(text, start, 1, true);
            if (rowIndex < 0)
                return;
            fSearchText = text;
            fIsActive = true;
            MoveCurRow(rowIndex);
            UpdateWindow();
        }

        private int GetCurRowIndex()
        {
            iGCellNavigator curCell = fGrid.fCurCell;
            return curCell.IsEmpty ? -1 : curCell.RowIndex;
        }

        /// <summary>
        /// The first displayed row from start on (step 1 or -1) whose text matches, or -1. With
        /// wrap the search goes on from the other end.
        /// </summary>
        private int FindRow(string text, int start, int step, bool wrap)
        {
            int rowCount = fGrid.fRowCount;
            if (rowCount == 0)
                return -1;
            if (start < 0)
                start = wrap ? rowCount - 1 : -1;
            for (int n = 0; n < rowCount; n++)
            {
                int rowIndex = start + n * step;
                if (rowIndex < 0 || rowIndex >= rowCount)
                {
                    if (!wrap)
                        return -1;
                    rowIndex = (rowIndex % rowCount + rowCount) % rowCount;
                }
                if (fGrid.IsRowVisibleInternal(rowIndex) && IsMatch(rowIndex, text))
                    return rowIndex;
            }
            return -1;
        }

        private bool IsMatch(int rowIndex, string text)
        {
            if (fMatchRule == iGMatchRule.Custom)
                return fGrid.DoSearchAsTypeCustomCompare(rowIndex, fColIndex, text);
            string cellText = fGrid.GetCellTextInternal(rowIndex, fColIndex);
            if (cellText == null)
                return false;
            switch (fMatchRule)
            {
                default: // iGMatchRule.Contains
                    return cellText.IndexOf(text, fGrid.fSearchAsTypeStringComparison) >= 0;
            }
        }

        private void MoveCurRow(int rowIndex)
        {
            fIsMovingCurCell = true;
            try
            {
                iGCellNavigator oldCurCell = fGrid.fCurCell;
                fGrid.SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, fColIndex), false);
                fGrid.ChangeSelectionOnCurCellKeyboardChange(oldCurCell, false, false);
            }
            finally
            {
                fIsMovingCurCell = false;
            }
        }

        /// <summary>
        /// Shows the search text and the keys for the next and previous match at the bottom of the
        /// cells area.
        /// </summary>
        internal void UpdateWindow()
        {
            if (!fIsActive)
                return;
            if (fWindow == null)
            {
                fWindow = new Label();
                fWindow.AutoSize = true;
                fWindow.BorderStyle = BorderStyle.FixedSingle;
                fWindow.BackColor = SystemColors.Info;
                fWindow.ForeColor = SystemColors.InfoText;
                fWindow.Padding = new Padding(2);
                fGrid.Controls.Add(fWindow);
            }
            string text = fSearchText;
            if (fActiveMode == iGSearchAsTypeMode.Seek)
                text += "   (Ctrl+Down: " + fGrid.fUIStrings.fSearchWindowLabelNext
                    + ", Ctrl+Up: " + fGrid.fUIStrings.fSearchWindowLabelPrev + ")";
            fWindow.Text = text;
            fWindow.RightToLeft = fGrid.RightToLeft;
            Rectangle area = fGrid.CellsAreaBounds;
            Size size = fWindow.PreferredSize;
            int x = fGrid.RightToLeft == RightToLeft.Yes ? area.Right - size.Width : area.Left;
            fWindow.Location = new Point(x, Math.Max(area.Top, area.Bottom - size.Height));
            fWindow.Visible = true;
            fWindow.BringToFront();
        }

        private void HideWindow()
        {
            if (fWindow != null)
                fWindow.Visible = false;
        }
    }
}
