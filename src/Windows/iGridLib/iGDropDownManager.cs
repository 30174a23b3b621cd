using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// Shows the control of a drop-down (a cell or column header combo list, or an auto-complete
    /// list) in a borderless popup form under the bounds of the cell.
    /// </summary>
    internal class iGDropDownManager
    {
        private readonly iGrid fGrid;
        private DropDownForm fForm;
        private Control fControl;
        private bool fFocusDropDown;
        private bool fAlignRight;
        private bool fHideOnDeactivate;

        /// <summary>
        /// Is raised when the drop-down hides by itself (Escape, deactivation) or when HideDropDown
        /// is asked to raise it. The grid ends the edit that is still active then.
        /// </summary>
        internal event AfterDropDownHideEventHandler AfterDropDownHide;

        public iGDropDownManager(iGrid grid)
        {
            fGrid = grid;
        }

        public bool IsDropDownFormVisible
        {
            get { return fForm != null && fForm.Visible; }
        }

        /// <summary>
        /// Whether the drop-down also hides when the application loses activation. A click in
        /// another window of the application always hides it.
        /// </summary>
        public bool HideOnDeactivate
        {
            get { return fHideOnDeactivate; }
            set { fHideOnDeactivate = value; }
        }

        /// <summary>
        /// Shows control below bounds (screen coordinates), or above them when there is no room
        /// below. With focusDropDown the popup takes the focus and the manager commits on Enter
        /// or a click and cancels on Escape; otherwise the focus stays where it is (auto-complete).
        /// </summary>
        public void ShowDropDown(Rectangle bounds, IiGDropDownControl dropDownControl, Control control,
            bool focusDropDown, bool alignRight, TextRenderingHint textRenderingHint)
        {
            if (IsDropDownFormVisible)
                HideDropDown(false);

            if (fForm == null)
            {
                fForm = new DropDownForm();
                fForm.KeyDown += new KeyEventHandler(fForm_KeyDown);
                fForm.Deactivate += new EventHandler(fForm_Deactivate);
            }

            DetachControl();
            fControl = control;
            fFocusDropDown = focusDropDown;
            fAlignRight = alignRight;
            fHideOnDeactivate = fGrid.HideDropDownOnDeactivate;

            Size controlSize = control.Size;
            control.Dock = DockStyle.Fill;
            fForm.Controls.Add(control);
            if (focusDropDown)
                control.MouseClick += new MouseEventHandler(fControl_MouseClick);

            fForm.Activating = focusDropDown;
            fForm.Owner = fGrid.FindForm();
            fForm.Bounds = GetFormBounds(bounds, controlSize);
            fForm.Show();
            if (focusDropDown)
            {
                fForm.Activate();
                control.Focus();
            }
        }

        /// <summary>
        /// Moves the visible drop-down to new bounds of the cell (screen coordinates).
        /// </summary>
        public void AdjustSizeAndLocation(iGrid grid, Rectangle bounds)
        {
            if (!IsDropDownFormVisible)
                return;

            Size controlSize = fForm.ClientSize;
            fForm.Bounds = GetFormBounds(bounds, controlSize);
        }

        /// <summary>
        /// Hides the drop-down. raiseAfterHide raises AfterDropDownHide, so the grid ends the edit
        /// that still uses the drop-down.
        /// </summary>
        public void HideDropDown(bool raiseAfterHide)
        {
            if (!IsDropDownFormVisible)
                return;

            fForm.Hide();
            DetachControl();

            if (raiseAfterHide && AfterDropDownHide != null)
                AfterDropDownHide(this, new AfterDropDownHideEventArgs());
        }

        /// <summary>
        /// Hides and disposes the popup form; the drop-down control stays with its owner.
        /// </summary>
        public void Dispose()
        {
            if (fForm == null)
                return;

            fForm.Hide();
            DetachControl();
            fForm.Dispose();
            fForm = null;
        }

        private void DetachControl()
        {
            if (fControl == null)
                return;

            fControl.MouseClick -= new MouseEventHandler(fControl_MouseClick);
            if (fForm != null && fControl.Parent == fForm)
                fForm.Controls.Remove(fControl);
            fControl = null;
        }

        private Rectangle GetFormBounds(Rectangle bounds, Size controlSize)
        {
            // The list is at least as wide as the cell.
            int width = Math.Max(controlSize.Width, bounds.Width);
            int height = controlSize.Height;

            int x = fAlignRight ? bounds.Right - width : bounds.Left;
            int y = bounds.Bottom;

            Rectangle workingArea = Screen.FromRectangle(bounds).WorkingArea;
            if (y + height > workingArea.Bottom && bounds.Top - height >= workingArea.Top)
                y = bounds.Top - height;
            if (x + width > workingArea.Right)
                x = workingArea.Right - width;
            if (x < workingArea.Left)
                x = workingArea.Left;

            return new Rectangle(x, y, width, height);
        }

        private void fForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (!fFocusDropDown)
                return;

            switch (e.KeyCode)
            {
                case Keys.Escape:
                    e.Handled = true;
                    HideDropDown(true);
                    break;
                case Keys.Enter:
                    e.Handled = true;
                    fGrid.CommitDropDownEdit();
                    break;
            }
        }

        private void fControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                fGrid.CommitDropDownEdit();
        }

        private void fForm_Deactivate(object sender, EventArgs e)
        {
            if (!IsDropDownFormVisible || !fFocusDropDown)
                return;

            // The newly active form is known only after the deactivation has been processed.
            fForm.BeginInvoke(new MethodInvoker(delegate
            {
                if (!IsDropDownFormVisible || fForm.ContainsFocus)
                    return;
                // With no active form the whole application lost activation.
                if (Form.ActiveForm != null || fHideOnDeactivate)
                    HideDropDown(true);
            }));
        }

        /// <summary>
        /// The borderless popup that holds the drop-down control.
        /// </summary>
        private class DropDownForm: Form
        {
            internal bool Activating;

            public DropDownForm()
            {
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                ControlBox = false;
                MinimizeBox = false;
                MaximizeBox = false;
                TopMost = true;
                KeyPreview = true;
            }

            protected override bool ShowWithoutActivation
            {
                get { return !Activating; }
            }
        }
    }
}
