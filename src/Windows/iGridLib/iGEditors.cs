using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The contract of a cell text editor. The grid shows EditControl over the cell, passes the
    /// text parameters of the cell through SetTextParams, positions the control through SetBounds,
    /// and reads the result through Value (or the control's text when PassValueAsText is true).
    /// </summary>
    public abstract class iGCellEditorBase
    {
        /// <summary>
        /// Gets the control shown over the cell while it is edited.
        /// </summary>
        public abstract Control EditControl { get; }

        /// <summary>
        /// Gets whether the grid converts the text of EditControl to the cell value itself. An
        /// editor that supplies a typed value returns false and gives it through Value.
        /// </summary>
        public virtual bool PassValueAsText
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the edited value; read when PassValueAsText is false.
        /// </summary>
        public virtual object Value
        {
            get { return EditControl.Text; }
        }

        /// <summary>
        /// Gets whether Enter inserts a line break instead of committing the edit.
        /// </summary>
        public abstract bool Multiline { get; }

        /// <summary>
        /// Gets or sets the caret position in the edited text.
        /// </summary>
        public abstract int SelectionStart { get; set; }

        /// <summary>
        /// Selects the whole edited text.
        /// </summary>
        public abstract void SelectAll();

        /// <summary>
        /// Applies the text parameters of the cell to the editor before it is shown.
        /// A maxLength of 0 means no limit.
        /// </summary>
        public abstract void SetTextParams(HorizontalAlignment textAlign, bool multiline, int maxLength);

        /// <summary>
        /// Positions EditControl in grid coordinates. textBounds is the text area of the cell;
        /// suggestedBounds is where the grid would place the editor.
        /// </summary>
        public virtual void SetBounds(Rectangle textBounds, Rectangle suggestedBounds)
        {
            EditControl.Bounds = suggestedBounds;
        }
    }

    /// <summary>
    /// The default cell text editor: a borderless TextBox.
    /// </summary>
    public class iGDefaultTextEditor: iGCellEditorBase
    {
        private readonly TextBox fTextBox;

        public iGDefaultTextEditor()
        {
            fTextBox = new TextBox();
            fTextBox.BorderStyle = BorderStyle.None;
            fTextBox.Visible = false;
        }

        public override Control EditControl
        {
            get { return fTextBox; }
        }

        public override bool Multiline
        {
            get { return fTextBox.Multiline; }
        }

        public override int SelectionStart
        {
            get { return fTextBox.SelectionStart; }
            set { fTextBox.SelectionStart = value; }
        }

        public override void SelectAll()
        {
            fTextBox.SelectAll();
        }

        public override void SetTextParams(HorizontalAlignment textAlign, bool multiline, int maxLength)
        {
            fTextBox.TextAlign = textAlign;
            fTextBox.Multiline = multiline;
            fTextBox.WordWrap = multiline;
            fTextBox.AcceptsReturn = multiline;
            // 0 means no limit: the TextBox default maximum is kept.
            fTextBox.MaxLength = maxLength > 0 ? maxLength : 32767;
        }
    }

    /// <summary>
    /// Gives access to the text box of the cell being edited (the grid's TextBox property).
    /// </summary>
    public class iGTextBox
    {
        private readonly iGrid fGrid;

        internal iGTextBox(iGrid grid)
        {
            fGrid = grid;
        }
    }
}
