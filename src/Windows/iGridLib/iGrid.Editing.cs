using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The editing entry points: starting, committing and cancelling text box, check box and
    /// drop-down edits of cells, and the column header drop-down.
    /// </summary>
    public partial class iGrid
    {
        #region Edit state

        private bool IsGridInTextEdit()
        {
            return !fEditCell.IsEmpty && fEditType == iGEditType.TextEdit;
        }

        private bool IsCellInTextEdit(int rowIndex, int colIndex)
        {
            return IsGridInTextEdit() && fEditCell.RowIndex == rowIndex && fEditCell.ColIndex == colIndex;
        }

        private bool IsCellDropDownActive()
        {
            return !fEditCell.IsEmpty && fEditType == iGEditType.DropDownEdit;
        }

        private bool IsAnyDropDownActive()
        {
            return IsCellDropDownActive() || fColHdrDropDownActive;
        }

        // A cell is edited with a drop-down when it is a text cell with a drop-down control.
        private bool CanEditCellWithDropDown(iGCellDrawType drawType, IiGDropDownControl dropDownControl)
        {
            return drawType == iGCellDrawType.Text && dropDownControl != null;
        }

        private bool CanEditCellWithDropDown(iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle)
        {
            return CanEditCellWithDropDown(GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle),
                GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle));
        }

        private bool CanEditCellWithDropDown(int rowIndex, int colIndex)
        {
            return CanEditCellWithDropDown(GetCellDataInternal(rowIndex, colIndex).Style,
                GetRowDataInternal(rowIndex).CellStyle, fColDatas[colIndex].CellStyle);
        }

        #endregion Edit state

        #region Starting edits

        /// <summary>
        /// Starts editing the current cell from the keyboard: a typed character (keyCode None),
        /// Enter, F2, or F4 (which opens the drop-down). Returns false when no edit starts, so the
        /// key stays unhandled.
        /// </summary>
        private bool StartEditCellOnKeyPress(char keyChar, Keys keyCode, iGCellStyle cellStyle,
            iGCellStyle rowStyle, iGCellStyle colStyle, bool doDefault)
        {
            if (fCurCell.IsEmpty || IsCellReadOnlyOrDisabled(cellStyle, rowStyle, colStyle)) {
                return false;
            }

            return RequestEditCellInternal(fCurCell.RowIndex, fCurCell.ColIndex, keyChar,
                keyCode == Keys.F4, doDefault);
        }

        /// <summary>
        /// Opens the drop-down of the cell whose combo button was pressed, under the same
        /// conditions as a click on the cell's ellipsis button.
        /// </summary>
        private void StartEditCellOnMouseDown(Keys modifierKeys, bool doDefault)
        {
            if (fMouseData.IsEmpty || modifierKeys != Keys.None) {
                return;
            }

            int rowIndex = fMouseData.RowIndex;
            int colIndex = fColIdxFromOrd[fMouseData.ColOrder];
            if (fCurCell.RowIndex != rowIndex || fCurCell.ColIndex != colIndex) {
                return;
            }

            iGCellStyle cellStyle = GetCellDataInternal(rowIndex, colIndex).Style;
            iGCellStyle rowStyle = GetRowDataInternal(rowIndex).CellStyle;
            iGCellStyle colStyle = fColDatas[colIndex].CellStyle;
            if (IsCellReadOnlyOrDisabled(cellStyle, rowStyle, colStyle)) {
                return;
            }
            if (!(GetPropFromStyles_SingleClickEdit(cellStyle, rowStyle, colStyle) ||
                  fMouseData.MouseDownOnTheCurCell || fShowControlsInAllCells)) {
                return;
            }

            RequestEditCellInternal(rowIndex, colIndex, '\0', true, doDefault);
        }

        /// <summary>
        /// Shows the text editor (the cell style's CustomEditor, or the grid's default text box)
        /// over the cell with proposedText. The text is all selected unless it was replaced by a
        /// typed character, in which case the caret goes to its end.
        /// </summary>
        private void StartTextBoxEdit(int rowIndex, int colIndex, string proposedText, string cellText, char keyChar)
        {
            iGCellData cellData = GetCellData(rowIndex, colIndex);
            iGCellStyle rowStyle = GetRowDataInternal(rowIndex).CellStyle;
            iGCellStyle colStyle = fColDatas[colIndex].CellStyle;

            EnsureVisibleCell(rowIndex, colIndex);

            iGCellEditorBase editor = GetPropFromStyles_CustomEditor(cellData.Style, rowStyle, colStyle);
            if (editor == null) {
                if (fDefaultTextEditor == null) {
                    fDefaultTextEditor = new iGDefaultTextEditor();
                }
                editor = fDefaultTextEditor;
            }
            Control editControl = editor.EditControl;

            // appearance of the cell
            bool rowIsEven = IsEvenRowInternal(rowIndex);
            Color backColor, foreColor;
            Font font;
            GetUniCellFormattingNoSelected(iGGridSection.Cells, rowIndex, colIndex, cellData.Style, rowStyle, colStyle,
                iGControlState.Normal, rowIsEven, !rowIsEven, false, false, out backColor, out foreColor, out font);
            editControl.Font = font;
            editControl.BackColor = backColor.IsEmpty ? BackColor : backColor;
            editControl.ForeColor = foreColor.IsEmpty ? ForeColor : foreColor;

            // A cell that wraps its text is edited in a multiline editor.
            bool multiline = (ToStringFormatFlags(GetPropFromStyles_TextFormatFlags(cellData.Style, rowStyle, colStyle))
                              & StringFormatFlags.NoWrap) == 0;
            editor.SetTextParams(GetHorizontalAlignment(GetPropFromStyles_TextAlign(cellData.Style, rowStyle, colStyle)),
                multiline, GetPropFromStyles_MaxInputLength(cellData.Style, rowStyle, colStyle));

            fCellEditor = editor;
            fCellEditControl = editControl;
            fEditCell = new iGCellNavigator(rowIndex, colIndex);
            fEditType = iGEditType.TextEdit;
            fSaveTextAsIs = false;

            editControl.Text = proposedText;
            if (editControl.Parent != this) {
                Controls.Add(editControl);
            }
            AttachTextBoxEvents(editControl);

            SetupAutoCompleteControl(rowIndex, colIndex, cellData.Style, rowStyle, colStyle);

            AdjustTextEditorBounds();
            editControl.Visible = true;
            editControl.BringToFront();
            editControl.Focus();

            if (proposedText != cellText) {
                editor.SelectionStart = proposedText == null ? 0 : proposedText.Length;
            } else {
                editor.SelectAll();
            }

            InvalidateCell(rowIndex, colIndex);

            OnTextBoxEditStarted(new iGTextBoxEventArgs(rowIndex, colIndex - 1));
        }

        // Places the editor over the text area of the edit cell through the editor's SetBounds.
        private void AdjustTextEditorBounds()
        {
            Rectangle textBounds = GetCellTextAreaBounds(fEditCell.RowIndex, fEditCell.ColIndex);
            Rectangle suggestedBounds = textBounds;
            if (!fCellEditor.Multiline) {
                // A single-line editor keeps its own height and is centred vertically.
                int height = fCellEditControl.Height;
                suggestedBounds.Y = textBounds.Y + (textBounds.Height - height) / 2;
                suggestedBounds.Height = height;
            }
            fCellEditor.SetBounds(textBounds, suggestedBounds);
        }

        private static HorizontalAlignment GetHorizontalAlignment(iGContentAlignment alignment)
        {
            switch (alignment) {
                case iGContentAlignment.TopCenter:
                case iGContentAlignment.MiddleCenter:
                case iGContentAlignment.BottomCenter:
                    return HorizontalAlignment.Center;
                case iGContentAlignment.TopRight:
                case iGContentAlignment.MiddleRight:
                case iGContentAlignment.BottomRight:
                    return HorizontalAlignment.Right;
                default:
                    return HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// A check box edit toggles the cell at once: it is committed as soon as it starts.
        /// </summary>
        private void StartCheckBoxEdit(int rowIndex, int colIndex)
        {
            fEditCell = new iGCellNavigator(rowIndex, colIndex);
            fEditType = iGEditType.CheckEdit;
            CommitEditCellAsCheckBox();
        }

        /// <summary>
        /// Opens the drop-down list of the cell with the cell's item selected.
        /// </summary>
        private void StartCellEditAsDropDown(int rowIndex, int colIndex, char keyChar)
        {
            iGCellData cellData = GetCellData(rowIndex, colIndex);
            iGCellStyle rowStyle = GetRowDataInternal(rowIndex).CellStyle;
            iGCellStyle colStyle = fColDatas[colIndex].CellStyle;
            IiGDropDownControl dropDownControl = GetPropFromStyles_DropDownControl(cellData.Style, rowStyle, colStyle);

            EnsureVisibleCell(rowIndex, colIndex);

            bool rowIsEven = IsEvenRowInternal(rowIndex);
            Font font = GetUniCellFont(iGGridSection.Cells, rowIndex, colIndex, cellData.Style, rowStyle, colStyle,
                iGControlState.Normal, rowIsEven, !rowIsEven, false, false);
            Control control = dropDownControl.GetDropDownControl(this, font, typeof(IiGDropDownControl));

            object item = cellData.AuxValue;
            if (item == null) {
                item = dropDownControl.GetItemByValue(cellData.Value, true);
            }
            dropDownControl.SelectedItem = item;

            fDropDownControl = dropDownControl;
            fEditCell = new iGCellNavigator(rowIndex, colIndex);
            fEditType = iGEditType.DropDownEdit;

            // The cell is painted with its pressed combo button before the popup opens.
            fHScrollBar.HotTracking = false;
            fVScrollBar.HotTracking = false;
            InvalidateCell(rowIndex, colIndex);
            Update();

            AdjustManagerDropDown();
            try {
                fDropDownManager.ShowDropDown(GetCellBoundsToPassToDropDownManager(rowIndex, colIndex),
                    dropDownControl, control, true, RightToLeft == RightToLeft.Yes, fTextRenderingHint);
            } catch {
                fEditCell = iGCellNavigator.Empty;
                InvalidateCell(rowIndex, colIndex);
            }
        }

        // Creates the drop-down manager of cells and column headers on first use.
        private void AdjustManagerDropDown()
        {
            if (fDropDownManager == null) {
                fDropDownManager = new iGDropDownManager(this);
                fDropDownManager.AfterDropDownHide += new AfterDropDownHideEventHandler(fDropDownManager_AfterDropDownHide);
            }
        }

        // The bounds of the cell in screen coordinates, under which a drop-down opens.
        private Rectangle GetCellBoundsToPassToDropDownManager(int rowIndex, int colIndex)
        {
            return RectangleToScreen(GetCellBounds(rowIndex, GetColOrder(colIndex), false));
        }

        #endregion Starting edits

        #region Committing and cancelling

        private void CommitEditCellAsTextBox()
        {
            if (!IsGridInTextEdit()) {
                return;
            }

            // Moving the focus to the grid validates the text box, which commits it. A failed
            // validation keeps the focus in the editor.
            if (fCellEditControl.ContainsFocus) {
                Focus();
                return;
            }
            // The editor has no focus, so nothing validates it: commit directly, and on a failed
            // validation put the focus back in the editor.
            if (TryToCommitTextEdit(null, false) && IsGridInTextEdit()) {
                fCellEditControl.Focus();
            }
        }

        /// <summary>
        /// Applies a validated text edit: ends the editor, stores the value, the image index and,
        /// for drop-down cells, the matched list item, then raises AfterCommitEdit.
        /// </summary>
        private void CommitTextEditAfterValidation(object value, int imageIndex, object dropDownControlItem,
            bool canUseDropDown)
        {
            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;

            EndTextBoxEdit();

            SetCommittedCellValue(rowIndex, colIndex, value, imageIndex, dropDownControlItem, canUseDropDown);
        }

        private void CancelEditCellAsTextBox()
        {
            if (!IsGridInTextEdit()) {
                return;
            }

            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;

            EndTextBoxEdit();

            DoCancelEdit(rowIndex, colIndex);
        }

        // Hides the editor and leaves the text edit state; the cell value is not touched.
        private void EndTextBoxEdit()
        {
            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;
            Control editControl = fCellEditControl;

            // The edit cell is cleared first, so the Validating and LostFocus that hiding the
            // editor causes find no edit to commit.
            fEditCell = iGCellNavigator.Empty;
            fSaveTextAsIs = false;
            if (fAutoCompleteControl != null) {
                fAutoCompleteControl.ValueSelected -= new iGAutoCompleteControlValueSelectedEventHandler(fAutoCompleteControl_ValueSelected);
            }
            ResetAutoCompleteControl();

            bool hadFocus = editControl.ContainsFocus;
            DetachTextBoxEvents(editControl);
            if (hadFocus && CanFocus) {
                Focus();
            }
            editControl.Visible = false;

            InvalidateCell(rowIndex, colIndex);
        }

        private void CommitEditCellAsCheckBox()
        {
            if (fEditCell.IsEmpty || fEditType != iGEditType.CheckEdit) {
                return;
            }

            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;
            iGCellData cellData = GetCellData(rowIndex, colIndex);
            iGCellStyle rowStyle = GetRowDataInternal(rowIndex).CellStyle;
            iGCellStyle colStyle = fColDatas[colIndex].CellStyle;
            iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellData.Style, rowStyle, colStyle);

            object newValue = GetNextCheckValue(cellData.Value, drawTypeFlags);
            int newImageIndex = cellData.ImageIndex;
            object newDropDownControlItem = null;

            switch (DoBeforeCommitEdit(rowIndex, colIndex, Convert.ToString(newValue),
                ref newValue, ref newImageIndex, ref newDropDownControlItem, null)) {
                case iGEditResult.Commit:
                    fEditCell = iGCellNavigator.Empty;
                    SetCommittedCellValue(rowIndex, colIndex, newValue, newImageIndex, null, false);
                    break;
                default:
                    // A check box edit has no editor to stay in, so Proceed ends it as Cancel does.
                    CancelEditCellAsCheckBox();
                    break;
            }
        }

        private void CancelEditCellAsCheckBox()
        {
            if (fEditCell.IsEmpty || fEditType != iGEditType.CheckEdit) {
                return;
            }

            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;
            fEditCell = iGCellNavigator.Empty;
            DoCancelEdit(rowIndex, colIndex);
        }

        /// <summary>
        /// The value that the next check state gives, in the type of the current value:
        /// Unchecked goes to Checked, Checked to Indeterminate (three-state cells) or Unchecked,
        /// Indeterminate to Unchecked. bool values and null toggle as bool.
        /// </summary>
        private object GetNextCheckValue(object value, iGCellDrawTypeFlags drawTypeFlags)
        {
            CheckState state = GetCheckStateFromObjectValue(value, drawTypeFlags);
            CheckState nextState;
            switch (state) {
                case CheckState.Unchecked:
                    nextState = CheckState.Checked;
                    break;
                case CheckState.Checked:
                    nextState = (drawTypeFlags & iGCellDrawTypeFlags.CheckThreeState) != 0
                        ? CheckState.Indeterminate : CheckState.Unchecked;
                    break;
                default:
                    nextState = CheckState.Unchecked;
                    break;
            }

            if (value is CheckState) {
                return nextState;
            }
            if (value != null && IsNumericType(value.GetType())) {
                int number = nextState == CheckState.Unchecked ? 0 : nextState == CheckState.Checked ? 1 : 2;
                return Convert.ChangeType(number, value.GetType());
            }
            // bool cannot hold Indeterminate, so bool values toggle between true and false.
            return state == CheckState.Unchecked;
        }

        /// <summary>
        /// Commits the item selected in the cell's drop-down list. focusGrid returns the focus to
        /// the grid after the list closes.
        /// </summary>
        private void CommitEditCellAsDropDown(bool focusGrid)
        {
            if (!IsCellDropDownActive()) {
                return;
            }

            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;
            IiGDropDownControl dropDownControl = fDropDownControl;
            object newDropDownControlItem = dropDownControl.SelectedItem;
            // Nothing chosen leaves the cell as it is.
            if (newDropDownControlItem == null) {
                CancelEditCellAsDropDown();
                return;
            }

            object newValue = dropDownControl.GetItemValue(newDropDownControlItem);
            int newImageIndex = dropDownControl.GetItemImageIndex(newDropDownControlItem);

            switch (DoBeforeCommitEdit(rowIndex, colIndex, newDropDownControlItem.ToString(),
                ref newValue, ref newImageIndex, ref newDropDownControlItem, null)) {
                case iGEditResult.Commit:
                    EndDropDownEdit(focusGrid);
                    SetCommittedCellValue(rowIndex, colIndex, newValue, newImageIndex, newDropDownControlItem, true);
                    break;
                case iGEditResult.Cancel:
                    CancelEditCellAsDropDown();
                    break;
                case iGEditResult.Proceed:
                    // The list stays open.
                    break;
            }
        }

        private void CancelEditCellAsDropDown()
        {
            if (!IsCellDropDownActive()) {
                return;
            }

            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;
            EndDropDownEdit(true);
            DoCancelEdit(rowIndex, colIndex);
        }

        private void EndDropDownEdit(bool focusGrid)
        {
            int rowIndex = fEditCell.RowIndex;
            int colIndex = fEditCell.ColIndex;

            fEditCell = iGCellNavigator.Empty;
            fDropDownManager.HideDropDown(false);
            fHScrollBar.HotTracking = fHotTracking;
            fVScrollBar.HotTracking = fHotTracking;
            if (focusGrid && CanFocus) {
                Focus();
            }
            InvalidateCell(rowIndex, colIndex);
        }

        // Stores a committed value and raises AfterCommitEdit with the row index the value ended
        // up in (sorting may move the row).
        private void SetCommittedCellValue(int rowIndex, int colIndex, object value, int imageIndex,
            object dropDownControlItem, bool setDropDownControlItem)
        {
            rowIndex = SetCellValueAndInvalidateGrid(rowIndex, colIndex, value, false, false, true);
            if (setDropDownControlItem) {
                rowIndex = SetCellAuxValueAndInvalidateGrid(rowIndex, colIndex, dropDownControlItem, false);
            }
            if (GetCellDataInternal(rowIndex, colIndex).ImageIndex != imageIndex) {
                rowIndex = SetCellImageIndexAndInvalidateGrid(rowIndex, colIndex, imageIndex, false);
            }

            DoAfterCommitEdit(rowIndex, colIndex);
        }

        /// <summary>
        /// Commits the column header drop-down. Returns false when a ColHdrComboBeforeCommit
        /// handler chose Proceed and the list stays open.
        /// </summary>
        private bool CommitEditColHdr()
        {
            if (!fColHdrDropDownActive) {
                return true;
            }

            int rowIndex = fColHdrDrawnHot.RowIndex;
            int colIndex = fColHdrDrawnHot.ColIndex;
            object item = fDropDownControl.SelectedItem;
            if (item == null) {
                CancelEditColHdr();
                return true;
            }

            object value = fDropDownControl.GetItemValue(item);
            int imageIndex = fDropDownControl.GetItemImageIndex(item);

            switch (DoColHdrComboBeforeCommit(rowIndex, colIndex, value, imageIndex, item)) {
                case iGEditResult.Commit:
                    EndColHdrDropDown();
                    SetColHdrValueAndInvalidateGrid(rowIndex, colIndex, value);
                    SetColHdrAuxValueAndInvalidateGrid(rowIndex, colIndex, item);
                    SetColHdrImageIndexAndInvalidateGrid(rowIndex, colIndex, imageIndex);
                    DoColHdrComboAfterCommit(rowIndex, colIndex);
                    return true;
                case iGEditResult.Cancel:
                    CancelEditColHdr();
                    return true;
                default:
                    return false;
            }
        }

        private void CancelEditColHdr()
        {
            if (!fColHdrDropDownActive) {
                return;
            }

            int rowIndex = fColHdrDrawnHot.RowIndex;
            int colIndex = fColHdrDrawnHot.ColIndex;
            EndColHdrDropDown();
            DoColHdrComboCancel(rowIndex, colIndex);
        }

        private void EndColHdrDropDown()
        {
            fColHdrDropDownActive = false;
            // A press that is still held must not start a column move after the list closed.
            fClosingColHdrDropDown = true;
            fDropDownManager.HideDropDown(false);
            fHScrollBar.HotTracking = fHotTracking;
            fVScrollBar.HotTracking = fHotTracking;
            if (CanFocus) {
                Focus();
            }
            Invalidate();
        }

        // An item was chosen in the drop-down list (Enter or a click).
        internal void CommitDropDownEdit()
        {
            if (IsCellDropDownActive()) {
                CommitEditCellAsDropDown(true);
            } else if (fColHdrDropDownActive) {
                CommitEditColHdr();
            }
        }

        // The drop-down hid by itself (Escape, deactivation): the edit that used it is cancelled.
        private void fDropDownManager_AfterDropDownHide(object sender, AfterDropDownHideEventArgs e)
        {
            if (IsCellDropDownActive()) {
                CancelEditCellAsDropDown();
            }
            if (fColHdrDropDownActive) {
                CancelEditColHdr();
            }
        }

        // Drop-down popups are forms of their own, so they are closed with the grid.
        private void HideDropDownsOnDispose()
        {
            if (fDropDownManager != null) {
                fDropDownManager.Dispose();
            }
            if (fAutoCompleteManager != null) {
                fAutoCompleteManager.Dispose();
            }
        }

        #endregion Committing and cancelling

        #region Text box events

        private void AttachTextBoxEvents(Control editControl)
        {
            editControl.PreviewKeyDown += new PreviewKeyDownEventHandler(fTextBox_PreviewKeyDown);
            editControl.KeyDown += new KeyEventHandler(fTextBox_KeyDown);
            editControl.KeyPress += new KeyPressEventHandler(fTextBox_KeyPress);
            editControl.KeyUp += new KeyEventHandler(fTextBox_KeyUp);
            editControl.LostFocus += new EventHandler(fTextBox_LostFocus);
            editControl.Validating += new CancelEventHandler(fTextBox_Validating);
            editControl.TextChanged += new EventHandler(fTextBox_TextChanged);
            editControl.MouseHover += new EventHandler(fTextBox_MouseHover);
            editControl.MouseLeave += new EventHandler(fTextBox_MouseLeave);
            editControl.MouseEnter += new EventHandler(fTextBox_MouseEnter);
            editControl.MouseDoubleClick += new MouseEventHandler(fTextBox_MouseDoubleClick);
            editControl.MouseClick += new MouseEventHandler(fTextBox_MouseClick);
            editControl.MouseMove += new MouseEventHandler(fTextBox_MouseMove);
            editControl.MouseUp += new MouseEventHandler(fTextBox_MouseUp);
            editControl.MouseDown += new MouseEventHandler(fTextBox_MouseDown);
        }

        private void DetachTextBoxEvents(Control editControl)
        {
            editControl.PreviewKeyDown -= new PreviewKeyDownEventHandler(fTextBox_PreviewKeyDown);
            editControl.KeyDown -= new KeyEventHandler(fTextBox_KeyDown);
            editControl.KeyPress -= new KeyPressEventHandler(fTextBox_KeyPress);
            editControl.KeyUp -= new KeyEventHandler(fTextBox_KeyUp);
            editControl.LostFocus -= new EventHandler(fTextBox_LostFocus);
            editControl.Validating -= new CancelEventHandler(fTextBox_Validating);
            editControl.TextChanged -= new EventHandler(fTextBox_TextChanged);
            editControl.MouseHover -= new EventHandler(fTextBox_MouseHover);
            editControl.MouseLeave -= new EventHandler(fTextBox_MouseLeave);
            editControl.MouseEnter -= new EventHandler(fTextBox_MouseEnter);
            editControl.MouseDoubleClick -= new MouseEventHandler(fTextBox_MouseDoubleClick);
            editControl.MouseClick -= new MouseEventHandler(fTextBox_MouseClick);
            editControl.MouseMove -= new MouseEventHandler(fTextBox_MouseMove);
            editControl.MouseUp -= new MouseEventHandler(fTextBox_MouseUp);
            editControl.MouseDown -= new MouseEventHandler(fTextBox_MouseDown);
        }

        #endregion Text box events
    }
}
