/*
 * Exposes the grid's selection and current-cell surface. It raises events when the current row,
 * column or cell changes or is about to change. It holds the colors and flags that control how the
 * current cell, selected cells and selected rows are painted, the current cell, row and column
 * accessors, and the selection mode switches. It also keeps the span bookkeeping for merged cells
 * in the header and footer sections. Most setters ignore a value equal to the stored one, store
 * it, then repaint either the whole control or only the affected cells. Mode setters also call
 * AdjustSelectionOnModeChanged, and span setters validate, split, merge and repaint a section in
 * that order.
 */
namespace EvteRio.Windows.iGridLib
{
    using System;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.Windows.Forms.ComponentModel;
    using System.Windows.Forms.VisualStyles;
    using System.Xml.Serialization;

    public partial class iGrid : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize
    {
        #region Events

        /// <summary>
        /// Raises the <see cref="SelectionChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnSelectionChanged(EventArgs e)
        {
            // Standard raise pattern: a derived class can override this to act before, after or
            // instead of notifying subscribers, and with no subscribers nothing happens.
            if (SelectionChanged != null) SelectionChanged(this, e);
        }

        /// <summary>
        /// SelectionStartChange, SelectionChanging and SelectionEndChange cover a selection made by
        /// dragging with the mouse button held, while SelectionChanged covers any selection change
        /// and is raised through OnSelectionChanged.
        /// </summary>
        [Category("Selection"), Description("Occurs when selection with mouse pressed move is started.")]
        public event iGSelectionStartEndChangeEventHandler SelectionStartChange;
        [Category("Selection"), Description("Occurs while the selection is changing with mouse pressed move.")]
        public event iGSelectionChangingEventHandler SelectionChanging;
        [Category("Selection"), Description("Occurs when the selection has been changed with mouse pressed move.")]
        public event iGSelectionStartEndChangeEventHandler SelectionEndChange;
        [Category("Selection"), Description("Occurs when the selection is changed.")]
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Compares fPrevCurCell with fCurCell and raises up to three notifications in a fixed
        /// order: CurRowChanged when the row differs, CurColChanged when the column differs, and
        /// CurCellChanged when the two cells differ by the != operator. The old cell must already
        /// be stored in fPrevCurCell when this runs, because it is the only source of the previous
        /// values.
        /// </summary>
        private void CheckRaiseCurChangedEvents()
        {
            // A stored index of -1 means no current cell and is published as null, so handlers
            // receive a nullable int instead of the sentinel.
            int? rowPrev = null;
            int? rowCur = null;
            if (fPrevCurCell.RowIndex != -1) rowPrev = fPrevCurCell.RowIndex;
            if (fCurCell.RowIndex != -1) rowCur = fCurCell.RowIndex;

            int? colPrev = null;
            int? colCur = null;
            // Column indexes are published one lower than they are stored: a stored ColIndex of 3
            // is reported as 2, while -1 still becomes null.
            if (fPrevCurCell.ColIndex != -1) colPrev = fPrevCurCell.ColIndex - 1;
            if (fCurCell.ColIndex != -1) colCur = fCurCell.ColIndex - 1;

            // Row and column are tested separately, so moving from row 2, column 5 to row 2,
            // column 6 raises CurColChanged and CurCellChanged but not CurRowChanged.
            if (fPrevCurCell.RowIndex != fCurCell.RowIndex)
            {
                var eCurRow = new iGCurRowChangedEventArgs(rowPrev, rowCur);
                OnCurRowChanged(eCurRow);
            }

            if (fPrevCurCell.ColIndex != fCurCell.ColIndex)
            {
                var eCurCol = new iGCurColChangedEventArgs(colPrev, colCur);
                OnCurColChanged(eCurCol);
            }

            // Raised last, after the row and column events, with previous and current row and
            // column converted by the same null and offset rules as above.
            if (fPrevCurCell != fCurCell)
            {
                var eCurCell = new iGCurCellChangedEventArgs(rowPrev, colPrev, rowCur, colCur);
                OnCurCellChanged(eCurCell);
            }
        }

        /// <summary>
        /// Raises the <see cref="CurRowChangeRequest"/> event.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnCurRowChangeRequest(iGCurRowChangeRequestEventArgs e)
        {
            // Handlers receive the request args and can use them to refuse the row change; the
            // code that raised the request reads the outcome from e after this returns.
            if (CurRowChangeRequest != null) CurRowChangeRequest(this, e);
        }

        /// <summary>
        /// Occurs when the user is about to change the current row. Allows to prohibit this action if required.
        /// </summary>
        [Category("Selection"), Description("Occurs when the user is about to change the current row. Allows to prohibit this action if required.")]
        public event iGCurRowChangeRequestEventHandler CurRowChangeRequest;

        /// <summary>
        /// Raises the <see cref="CurRowChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnCurRowChanged(iGCurRowChangedEventArgs e)
        {
            if (CurRowChanged != null) CurRowChanged(this, e);
        }

        /// <summary>
        /// Occurs after the current row has changed.
        /// </summary>
        [Category("Selection"), Description("Occurs after the current row has changed.")]
        public event iGCurRowChangedEventHandler CurRowChanged;

        /// <summary>
        /// Raises the <see cref="CurColChangeRequest"/> event.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnCurColChangeRequest(iGCurColChangeRequestEventArgs e)
        {
            // Same request pattern as the row request: the outcome is left in e for the caller to
            // read once all handlers have run.
            if (CurColChangeRequest != null) CurColChangeRequest(this, e);
        }

        /// <summary>
        /// Occurs when the user is about to change the current column. Allows to prohibit this action if required.
        /// </summary>
        [Category("Selection"), Description("Occurs when the user is about to change the current column. Allows to prohibit this action if required.")]
        public event iGCurColChangeRequestEventHandler CurColChangeRequest;

        /// <summary>
        /// Raises the <see cref="CurColChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnCurColChanged(iGCurColChangedEventArgs e)
        {
            if (CurColChanged != null) CurColChanged(this, e);
        }

        /// <summary>
        /// Occurs after the current column has changed.
        /// </summary>
        [Category("Selection"), Description("Occurs after the current column has changed.")]
        public event iGCurColChangedEventHandler CurColChanged;

        /// <summary>
        /// Raises the <see cref="CurCellChangeRequest"/> event.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnCurCellChangeRequest(iGCurCellChangeRequestEventArgs e)
        {
            // Cell-level request, raised through the same pattern as the row and column requests.
            if (CurCellChangeRequest != null) CurCellChangeRequest(this, e);
        }

        /// <summary>
        /// Occurs when the user is about to change the current cell. Allows to prohibit this action if required.
        /// </summary>
        [Category("Selection"), Description("Occurs when the user is about to change the current cell. Allows to prohibit this action if required.")]
        public event iGCurCellChangeRequestEventHandler CurCellChangeRequest;

        /// <summary>
        /// Raises the <see cref="CurCellChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnCurCellChanged(iGCurCellChangedEventArgs e)
        {
            if (CurCellChanged != null) CurCellChanged(this, e);
        }

        /// <summary>
        /// Occurs after the current cell has changed.
        /// </summary>
        [Category("Selection"), Description("Occurs after the current cell has changed.")]
        public event iGCurCellChangedEventHandler CurCellChanged;
        #endregion
    
        #region Focus Rectangle
        /// <summary>
        /// Windows Forms designer convention: a private ShouldSerializeX method, found by its name,
        /// tells the designer whether property X differs from its default and must be written to
        /// generated code; each one compares the field with its cDefault constant.
        /// </summary>
        private bool ShouldSerializeFocusRectColor1() { return fFocusRectColor1 != cDefaultFocusRectColor1; }
        private bool ShouldSerializeFocusRectColor2() { return fFocusRectColor2 != cDefaultFocusRectColor2; }
        private bool ShouldSerializeCurCellBackColor() { return fCurCellBackColor != cDefaultCurCellBackColor; }
        private bool ShouldSerializeCurCellForeColor() { return fCurCellForeColor != cDefaultCurCellForeColor; }
        private bool ShouldSerializeCurCellBackColorNoFocus() { return fCurCellBackColorNoFocus != cDefaultCurCellBackColorNoFocus; }
        private bool ShouldSerializeCurCellForeColorNoFocus() { return fCurCellForeColorNoFocus != cDefaultCurCellForeColorNoFocus; }
        private bool ShouldSerializeSelCellsBackColor() { return fSelCellsBackColor != cDefaultSelCellsBackColor; }
        private bool ShouldSerializeSelCellsForeColor() { return fSelCellsForeColor != cDefaultSelCellsForeColor; }
        private bool ShouldSerializeSelCellsBackColorNoFocus() { return fSelCellsBackColorNoFocus != cDefaultSelCellsBackColorNoFocus; }
        private bool ShouldSerializeSelCellsForeColorNoFocus() { return fSelCellsForeColorNoFocus != cDefaultSelCellsForeColorNoFocus; }
        private bool ShouldSerializeSelRowsBackColor() { return fSelRowsBackColor != cDefaultSelRowsBackColor; }
        private bool ShouldSerializeSelRowsForeColor() { return fSelRowsForeColor != cDefaultSelRowsForeColor; }
        private bool ShouldSerializeSelRowsBackColorNoFocus() { return fSelRowsBackColorNoFocus != cDefaultSelRowsBackColorNoFocus; }
        private bool ShouldSerializeSelRowsForeColorNoFocus() { return fSelRowsForeColorNoFocus != cDefaultSelRowsForeColorNoFocus; }

        /// <summary>
        /// ResetX methods, also found by name, let the property grid restore a default by assigning
        /// the cDefault constant; they do not repaint.
        /// </summary>
        private void ResetFocusRectColor1() { fFocusRectColor1 = cDefaultFocusRectColor1; }
        private void ResetFocusRectColor2() { fFocusRectColor2 = cDefaultFocusRectColor2; }

        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Determines whether to highlight the current cell in row mode.")]
        public bool RowModeHasCurCell
        {
            get
            {
                return fRowModeHasCurCell;
            }
            // Repaints only when the grid is in row mode and fRedraw is set, since the flag is
            // described as applying to row mode; in cell mode the new value is only stored.
            set
            {
                // Deal with assignment of current value
                if (fRowModeHasCurCell == value) return;
                fRowModeHasCurCell = value;

                // Invalidate the rows at hand
                if (fRedraw && fRowMode) Invalidate();
            }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Determines whether to select the invisible cells when selecting multiple cells (using a combination with the Shift key or mouse pressed move).")]
        public bool SelectInvisibleCells
        {
            get
            {
                return fSelectInvisibleCells;
            }
            // Stored with no equality check and no repaint, so changing it leaves the current
            // selection and its painting as they are.
            set
            {
                fSelectInvisibleCells = value;
            }
        }

        [Browsable(false)]
        public iGSelectedCellsCollection SelectedCells
        {
            // The public collection is created on first access around fSelectedCells, and every
            // later read returns that same instance instead of building a new one.
            get
            {
                if (fSelectedCellsPublicCollection == null)
                    fSelectedCellsPublicCollection = new iGSelectedCellsCollection(this, fSelectedCells);

                return fSelectedCellsPublicCollection;
            }
        }

        [Browsable(false)]
        public iGSelectedRowsCollection SelectedRows
        {
            get
            {
                // Same lazy creation as SelectedCells, wrapping fSelectedRows.
                if (fSelectedRowsPublicCollection == null)
                    fSelectedRowsPublicCollection = new iGSelectedRowsCollection(this, fSelectedRows);

                return fSelectedRowsPublicCollection;
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Determines whether to display the focus rectangle.")]
        public bool FocusRect
        {
            get
            {
                return fFocusRect;
            }
            // Repaints through InvalidateCurrentCellOrRowIfNecessary rather than the whole
            // control, and calls it here without testing fRedraw.
            set
            {
                // Deal with assignment of current value
                if (fFocusRect == value) return;
                fFocusRect = value;
                InvalidateCurrentCellOrRowIfNecessary();
            }
        }

        [Category("Appearance")]
        [Description("The first color of the focus rectangle.")]
        public Color FocusRectColor1
        {
            get
            {
                return fFocusRectColor1;
            }
            // Like FocusRect, repaints through InvalidateCurrentCellOrRowIfNecessary without
            // testing fRedraw; FocusRectColor2 does the same.
            set
            {
                // Deal with assignment of current value
                if (value == fFocusRectColor1) return;
                fFocusRectColor1 = value;
                InvalidateCurrentCellOrRowIfNecessary();
            }
        }

        [Category("Appearance")]
        [Description("The second color of the focus rectangle.")]
        public Color FocusRectColor2
        {
            get
            {
                return fFocusRectColor2;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fFocusRectColor2) return;
                fFocusRectColor2 = value;
                InvalidateCurrentCellOrRowIfNecessary();
            }
        }

        /// <summary>
        /// The TypeConverter is named by an assembly-qualified string, so the design assembly is
        /// resolved only when the designer needs the converter.
        /// </summary>
        [Category("Appearance")]
        [Description("The color of the text in the current cell.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color CurCellForeColor
        {
            get
            {
                return fCurCellForeColor;
            }
            // Unlike CurCellBackColor, this setter invalidates the whole control, and it does so
            // only when fRedraw is set.
            set
            {
                // Deal with assignment of current value
                if (fCurCellForeColor == value) return;
                fCurCellForeColor = value;

                // Invalidate the current cell
                if (fRedraw) Invalidate();
            }
        }
        #endregion

      
        #region Current Cell
        [Category("Appearance")]
        [Description("The background color of the current cell.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color CurCellBackColor
        {
            get
            {
                return fCurCellBackColor;
            }
            // The repaint is limited to what InvalidateCurrentCellOrRowIfNecessary chooses to
            // redraw, and it is skipped entirely while fRedraw is false.
            set
            {
                // Deal with assignment of current value
                if (value == fCurCellBackColor) return;
                fCurCellBackColor = value;

                // Invalidate the current cell
                if (fRedraw)
                    InvalidateCurrentCellOrRowIfNecessary();
            }
        }

        [Category("Appearance")]
        [Description("The color of the text in the current cell when the grid does not have focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color CurCellForeColorNoFocus
        {
            get
            {
                return fCurCellForeColorNoFocus;
            }
            // Unfocused counterpart of CurCellForeColor; like it, this setter invalidates the
            // whole control when fRedraw is set.
            set
            {
                // Deal with assignment of current value
                if (fCurCellForeColorNoFocus == value) return;
                fCurCellForeColorNoFocus = value;

                // Invalidate the current cell
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("The background color of the current cell when the grid does not have focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color CurCellBackColorNoFocus
        {
            get
            {
                return fCurCellBackColorNoFocus;
            }
            // Unfocused counterpart of CurCellBackColor, with the same limited repaint gated by
            // fRedraw.
            set
            {
                // Deal with assignment of current value
                if (value == fCurCellBackColorNoFocus) return;
                fCurCellBackColorNoFocus = value;

                // Invalidate the current cell
                if (fRedraw)
                   InvalidateCurrentCellOrRowIfNecessary();
            }
        }
        #endregion
        #region Selection
        /// <summary>
        /// Reset methods for the selection colors assign the defaults directly, with no repaint and
        /// no equality test.
        /// </summary>
        private void ResetSelCellsBackColor() { fSelCellsBackColor = cDefaultSelCellsBackColor; }
        private void ResetSelCellsBackColorNoFocus() { fSelCellsBackColorNoFocus = cDefaultSelCellsBackColorNoFocus; }
        private void ResetSelCellsForeColor() { fSelCellsForeColor = cDefaultSelCellsForeColor; }
        private void ResetSelCellsForeColorNoFocus() { fSelCellsForeColorNoFocus = cDefaultSelCellsForeColorNoFocus; }
        private void ResetSelRowsBackColor() { fSelRowsBackColor = cDefaultSelRowsBackColor; }
        private void ResetSelRowsBackColorNoFocus() { fSelRowsBackColorNoFocus = cDefaultSelRowsBackColorNoFocus; }
        private void ResetSelRowsForeColor() { fSelRowsForeColor = cDefaultSelRowsForeColor; }
        private void ResetSelRowsForeColorNoFocus() { fSelRowsForeColorNoFocus = cDefaultSelRowsForeColorNoFocus; }

        /// <summary>
        /// The four SelCells colors form focused and unfocused pairs for background and text; each
        /// setter skips an equal value and repaints the whole control when fRedraw is set.
        /// </summary>
        [Category("Appearance")]
        [Description("The background color of the selected cells when the grid has focus.")]
        public Color SelCellsBackColor
        {
            get
            {
                return fSelCellsBackColor;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelCellsBackColor) return;
                fSelCellsBackColor = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("The color of the text in the selected cells when the grid has focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color SelCellsForeColor
        {
            get
            {
                return fSelCellsForeColor;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelCellsForeColor) return;
                fSelCellsForeColor = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("The color of the text in the selected cells when the grid does not have focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color SelCellsForeColorNoFocus
        {
            get
            {
                return fSelCellsForeColorNoFocus;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelCellsForeColorNoFocus) return;
                fSelCellsForeColorNoFocus = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("The background color of the selected cells when the grid does not have focus.")]
        public Color SelCellsBackColorNoFocus
        {
            get
            {
                return fSelCellsBackColorNoFocus;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelCellsBackColorNoFocus) return;
                fSelCellsBackColorNoFocus = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }

        /// <summary>
        /// The SelRows colors mirror the SelCells pairs for selected rows, with the same
        /// skip-then-invalidate pattern.
        /// </summary>
        [Category("Appearance")]
        [Description("The background color of the selected rows when the grid has focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color SelRowsBackColor
        {
            get
            {
                return fSelRowsBackColor;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelRowsBackColor) return;
                fSelRowsBackColor = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("The color of the text in the selected rows when the grid has focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color SelRowsForeColor
        {
            get
            {
                return fSelRowsForeColor;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelRowsForeColor) return;
                fSelRowsForeColor = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("The color of the text in the selected rows when the grid does not have focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color SelRowsForeColorNoFocus
        {
            get
            {
                return fSelRowsForeColorNoFocus;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelRowsForeColorNoFocus) return;
                fSelRowsForeColorNoFocus = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("The background color of the selected rows when the grid does not have focus.")]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color SelRowsBackColorNoFocus
        {
            get
            {
                return fSelRowsBackColorNoFocus;
            }
            set
            {
                // Deal with assignment of current value
                if (value == fSelRowsBackColorNoFocus) return;
                fSelRowsBackColorNoFocus = value;

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }
        #endregion
    
        #region CurColHdr
        /// <summary>
        /// Hidden from designer serialization and the property grid, because the value is computed
        /// from run-time grid state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public iGColHdr CurColHdr
        {
            get
            {
                // Built from fColHdrDrawnHot, not from the current cell: null when that marker is
                // empty, otherwise a new iGColHdr on each read, so two reads give distinct objects
                // for the same header cell.
                if (fColHdrDrawnHot.IsEmpty) return null;
                return new iGColHdr(this, fColHdrDrawnHot.RowIndex, fColHdrDrawnHot.ColIndex);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public iGCell CurCell
        {
            get
            {
                // Returns a fresh iGCell on each read, built from the grid and the stored row and
                // column indexes, or null when fCurCell is empty.
                if (fCurCell.IsEmpty) return null;
                return new iGCell(this, fCurCell.RowIndex, fCurCell.ColIndex);
            }

            set
            {
                // Assigning null clears the current cell; any other value moves the current cell
                // to that cell's row and column through SetCurCell.
                if (value == null) SetCurCellToNone();
                else SetCurCell(value.RowIndex, value.ColIndex);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public iGRow CurRow
        {
            get
            {
                if (fCurCell.IsEmpty) return null;
                return new iGRow(this, fCurCell.RowIndex);
            }

            set
            {
                // Null here clears the whole current cell, not just the row; a row moves the
                // current cell through SetCurRow with that row's Index.
                if (value == null) SetCurCellToNone();
                else SetCurRow(value.Index);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public iGCol CurCol
        {
            get
            {
                if (fCurCell.IsEmpty) return null;
                return new iGCol(this, fCurCell.ColIndex);
            }

            set
            {
                // As with CurRow, null clears the whole current cell, while a column moves it
                // through SetCurCol.
                if (value == null) SetCurCellToNone();
                else SetCurCol(value.Index);
            }
        }
        #endregion
    
        #region RowMode

        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Determines whether to select by row or by cell.")]
        public bool RowMode
        {
            get
            {
                return fRowMode;
            }
            // Both checks run before fRowMode is assigned, so a rejected switch throws
            // ArgumentException and leaves the mode, the selection and the display unchanged.
            set
            {
                // Deal with assignment of current value
                if (value == fRowMode) return;
                // The row text rules are evaluated for the incoming mode, not the current one. Row
                // text must not start inside the frozen area: with 2 frozen columns, a start order
                // of 1 throws while 2 passes.
                if (IsRowTextEnabled(value, fRowTextVisible))
                {
                    if (fRowTextStartColNear < fFrozenColCount)
                        throw new ArgumentException("Frozen area columns edge cannot break row text cells");
                }
                // If row text would be displayed under the new mode, no merged cell may intersect
                // the row text columns, which run from fRowTextStartColNear to fRowTextEndColFar.
                if (IsRowTextDisplayed(value, fRowTextVisible, fRowTextStartColNear, fRowTextEndColFar, fColCount) && WillMergedCellsIntersectRowTexts(fRowTextStartColNear, fRowTextEndColFar, fColIdxFromOrd, int.MaxValue, 0))
                    throw new ArgumentException("Row text cells and merged cells cannot overlap");

                fRowMode = value;
                // Called only after the new mode is stored and only on a real change; the whole
                // control is then repainted if fRedraw is set.
                AdjustSelectionOnModeChanged();

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }
        #endregion
    
        #region SelectionModes

        [DefaultValue(iGSelectionMode.One)]
        [Category("Behavior")]
        [Description("The method in which cells are selected in the grid.")]
        public iGSelectionMode SelectionMode
        {
            get
            {
                return fSelectionMode;
            }
            set
            {
                // Same order as RowMode (store, adjust the selection, repaint), but without
                // validation, so any iGSelectionMode value is accepted.
                if (fSelectionMode == value) return;
                fSelectionMode = value;
                AdjustSelectionOnModeChanged();
                if (fRedraw) Invalidate();
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Determines whether the selected cells should be highlighted.")]
        public bool HighlightSelCells
        {
            get
            {
                return fHighlightSelCells;
            }
            set
            {
                // Repaints through InvalidateSelected, which limits the redraw to the selected
                // cells instead of the whole control.
                if (value == fHighlightSelCells) return;
                fHighlightSelCells = value;
                if (fRedraw) InvalidateSelected();
            }
        }

        [Category("Appearance")]
        [DefaultValue(iGHighlightSelCellItems.None)]
        [Description("Determines whether the images and controls in the selected cells should be highlighted.")]
        public iGHighlightSelCellItems HighlightSelCellItems
        {
            get
            {
                return fHighlightSelCellItems;
            }
            set
            {
                if (value == fHighlightSelCellItems) return;
                fHighlightSelCellItems = value;
                if (fRedraw) InvalidateSelected();
            }
        }

        [Category("Behavior")]
        [DefaultValue(iGRowSelectionInCellModeTypes.None)]
        [Description("Determines whether and how rows can be selected in cell mode.")]
        public iGRowSelectionInCellModeTypes RowSelectionInCellMode
        {
            get
            {
                return fRowSelectionInCellMode;
            }
            set
            {
                // Treated as a mode change like RowMode and SelectionMode:
                // AdjustSelectionOnModeChanged runs before the repaint.
                if (value == fRowSelectionInCellMode) return;
                fRowSelectionInCellMode = value;
                AdjustSelectionOnModeChanged();

                // Invalidate
                if (fRedraw) Invalidate();
            }
        }
    
        #endregion
        #region Spanning
        /// <summary>
        /// Only Header and Footer have a span map; any other section throws a bare Exception.
        /// Span__SplitRows addresses a map as row * fColCount + column index, and it frees a cell
        /// by setting that cell's entry to its own index.
        /// </summary>
        private int[] Span__GetMapArray(iGGridSection gridSection)
        {
            switch (gridSection)
            {
                case iGGridSection.Header: return fHeaderSpanMap;
                case iGGridSection.Footer: return fFooterSpanMap;
                default: throw new Exception();
            }
        }

        /// <summary>
        /// Like Span__GetMapArray, this throws for any section other than Header or Footer.
        /// </summary>
        private int Span__GetSectionRowCount(iGGridSection gridSection)
        {
            switch (gridSection)
            {
                case iGGridSection.Header: return fHeaderRowCount;
                case iGGridSection.Footer: return fFooterRowCount;
                default: throw new Exception();
            }
        }

        /// <summary>
        /// Copies only the visibility and height of the given header or footer row. For any other
        /// section the returned info keeps its default field values instead of throwing, and
        /// rowIndex is not range-checked here.
        /// </summary>
        private Span__SectionRowInfo Span__GetSectionRowInfo(iGGridSection gridSection, int rowIndex)
        {
            var rowInfo = new Span__SectionRowInfo();
            switch (gridSection)
            {
                case iGGridSection.Header:
                {
                    var rowData = fHeaderRows[rowIndex];
                    rowInfo.Visible = rowData.Visible;
                    rowInfo.Height = rowData.Height;
                    break;
                }

                case iGGridSection.Footer:
                {
                    var rowData = fFooterRows[rowIndex];
                    rowInfo.Visible = rowData.Visible;
                    rowInfo.Height = rowData.Height;
                    break;
                }
            }
            return rowInfo;
        }

        /// <summary>
        /// Range checking is left to each section's own checker; for a section other than Header or
        /// Footer nothing is checked.
        /// </summary>
        private void Span__CheckRowIndex(iGGridSection gridSection, int rowIndex)
        {
            switch (gridSection)
            {
                case iGGridSection.Header: CheckHeaderRowIndex(rowIndex); break;
                case iGGridSection.Footer: CheckFooterRowIndex(rowIndex); break;
            }
        }

        /// <summary>
        /// Repaints only the section whose spans changed, and does nothing for other sections.
        /// </summary>
        private void Span__InvalidateSectionIfRedraw(iGGridSection gridSection)
        {
            switch (gridSection)
            {
                case iGGridSection.Header: InvalidateHeaderIfRedraw(); break;
                case iGGridSection.Footer: InvalidateFooterIfRedraw(); break;
            }
        }

        /// <summary>
        /// Span getters validate the column index and the row, then convert the index to display
        /// order with GetColOrder, since spans run across display positions. Only the root of a
        /// merged block reports its size; any other covered cell reports 1.
        /// </summary>
        internal int Span__PropertySpanRowsGet(iGGridSection gridSection, int rowIndex, int colIndex)
        {
            CheckColIndex(colIndex);
            Span__CheckRowIndex(gridSection, rowIndex);

            int colOrder = GetColOrder(colIndex);
            if (!Span__IsRoot(gridSection, rowIndex, colOrder)) return 1;
            return Span__CalcSpanRowsFarInternal(gridSection, rowIndex, colOrder);
        }

        internal int Span__PropertySpanColsGet(iGGridSection gridSection, int rowIndex, int colIndex)
        {
            CheckColIndex(colIndex);
            Span__CheckRowIndex(gridSection, rowIndex);

            int colOrder = GetColOrder(colIndex);
            if (!Span__IsRoot(gridSection, rowIndex, colOrder)) return 1;
            return Span__CalcSpanColsFarInternal(gridSection, rowIndex, colOrder);
        }

        /// <summary>
        /// Changes the number of rows a merged block covers while keeping its column span. An equal
        /// count returns at once, and that early read also validates the row before the section
        /// checker validates the row together with spanRows.
        /// </summary>
        internal void Span__PropertySpanRowsSet(iGGridSection gridSection, int rowIndex, int colIndex, int spanRows)
        {
            CheckColIndex(colIndex);
            if (Span__PropertySpanRowsGet(gridSection, rowIndex, colIndex) == spanRows) return;
            int colOrder = GetColOrder(colIndex);
            switch (gridSection)
            {
                case iGGridSection.Header: CheckHeaderRowIndexAndCount(rowIndex, spanRows); break;
                case iGGridSection.Footer: CheckFooterRowIndexAndCount(rowIndex, spanRows); break;
            }
            // Only the root cell of a block may be resized; setting the span on a covered cell
            // throws instead of resizing its block.
            if (!Span__IsRoot(gridSection, rowIndex, colOrder)) throw new ArgumentException("Merged cells cannot overlap");
            int oldSpanRows = Span__CalcSpanRowsFarInternal(gridSection, rowIndex, colOrder);
            int oldSpanCols = Span__CalcSpanColsFarInternal(gridSection, rowIndex, colOrder);
            // Row text columns, identified by IsExtraCol, are never spanned; this check runs after
            // the old spans are read but before the map is changed.
            if (IsExtraCol(colOrder)) throw new ArgumentException("Row text column cannot be spanned");
            // Growth needs the added cells to be free, so Span__AreCellsStandalone is asked about
            // the new row count over the old column count; shrinking skips this test.
            if (oldSpanRows < spanRows)
            {
                if (!Span__AreCellsStandalone(gridSection, rowIndex, colOrder, spanRows, oldSpanCols))
                    throw new ArgumentException("Merged cells cannot overlap");
            }

            // Split runs first. For a shrink from 3 rows to 1 at row 1, it frees rows 2 and 3
            // across every old column; for a growth its loop does not run.
            Span__SplitRows(gridSection, rowIndex, colOrder, spanRows, oldSpanRows, oldSpanCols);
            Span__MergeRows(gridSection, rowIndex, colOrder, spanRows, oldSpanRows, oldSpanCols);
            Span__InvalidateSectionIfRedraw(gridSection);
        }

        /// <summary>
        /// Column counterpart of Span__PropertySpanRowsSet. CheckColIndexAndCount is applied to the
        /// column order, not the column index, so the block is validated across display positions.
        /// </summary>
        internal void Span__PropertySpanColsSet(iGGridSection gridSection, int rowIndex, int colIndex, int spanCols)
        {
            CheckColIndex(colIndex);
            if (Span__PropertySpanColsGet(gridSection, rowIndex, colIndex) == spanCols) return;
            int colOrder = GetColOrder(colIndex);
            CheckColIndexAndCount(colOrder, spanCols, "colIndex");
            Span__CheckRowIndex(gridSection, rowIndex);
            if (IsExtraCol(colOrder)) throw new ArgumentException("Row text column cannot be spanned");
            if (!Span__IsRoot(gridSection, rowIndex, colOrder)) throw new ArgumentException("Merged cells cannot overlap");
            int oldSpanRows = Span__CalcSpanRowsFarInternal(gridSection, rowIndex, colOrder);
            int oldSpanCols = Span__CalcSpanColsFarInternal(gridSection, rowIndex, colOrder);
            if (oldSpanCols < spanCols)
            {
                // A growing block may not cross the frozen edge. With 2 frozen columns, a block at
                // order 1 widened to 2 columns reaches 1 + 2 = 3 > 2 and throws, while a block at
                // order 2 lies outside the frozen area and passes.
                if (colOrder < fFrozenColCount && colOrder + spanCols > fFrozenColCount)
                    throw new ArgumentException("Frozen area edge cannot break merged cells");
                // Checks the old row count over the new column count, mirroring the row setter's
                // check.
                if (!Span__AreCellsStandalone(gridSection, rowIndex, colOrder, oldSpanRows, spanCols))
                    throw new ArgumentException("Merged cells cannot overlap");
            }

            Span__SplitCols(gridSection, rowIndex, colOrder, spanCols, oldSpanRows, oldSpanCols);
            Span__MergeCols(gridSection, rowIndex, colOrder, spanCols, oldSpanRows, oldSpanCols);
            Span__InvalidateSectionIfRedraw(gridSection);
        }

        /// <summary>
        /// The near and far getters skip the root test that the Property getters apply and pass
        /// every cell straight to the internal calculation.
        /// </summary>
        internal int Span__GetSpanRowsNear(iGGridSection gridSection, int rowIndex, int colIndex)
        {
            CheckColIndex(colIndex);
            Span__CheckRowIndex(gridSection, rowIndex);
            return Span__CalcSpanRowsNearInternal(gridSection, rowIndex, GetColOrder(colIndex));
        }

        internal int Span__GetSpanRowsFar(iGGridSection gridSection, int rowIndex, int colIndex)
        {
            CheckColIndex(colIndex);
            Span__CheckRowIndex(gridSection, rowIndex);
            return Span__CalcSpanRowsFarInternal(gridSection, rowIndex, GetColOrder(colIndex));
        }

        internal int Span__GetSpanColsNear(iGGridSection gridSection, int rowIndex, int colIndex)
        {
            CheckColIndex(colIndex);
            Span__CheckRowIndex(gridSection, rowIndex);
            int colOrder = GetColOrder(colIndex);
            return Span__CalcSpanColsNearInternal(gridSection, rowIndex, colOrder);
        }

        internal int Span__GetSpanColsFar(iGGridSection gridSection, int rowIndex, int colIndex)
        {
            CheckColIndex(colIndex);
            Span__CheckRowIndex(gridSection, rowIndex);
            int colOrder = GetColOrder(colIndex);
            return Span__CalcSpanColsFarInternal(gridSection, rowIndex, colOrder);
        }

        /// <summary>
        /// Releases the rows a block gives up when its row span shrinks. Each cell in rows rowIndex
        /// + spanRows through rowIndex + oldSpanRows - 1, over the old column span, gets its own
        /// index as its map entry. With rowIndex 1, oldSpanRows 3 and spanRows 1, rows 2 and 3 are
        /// freed; when spanRows is at least oldSpanRows the loop does not run.
        /// </summary>
        private void Span__SplitRows(iGGridSection gridSection, int rowIndex, int colOrder, int spanRows, int oldSpanRows, int oldSpanCols)
        {
            int[] map = Span__GetMapArray(gridSection);
            for (int r = rowIndex + spanRows; r < rowIndex + oldSpanRows; r++)
            {
                // Start of row r in the flat map, which holds fColCount entries per row.
                int rOffset = r * fColCount;
                // Walks display orders from the block's far edge back to colOrder and converts
                // each to a column index through fColIdxFromOrd, because map slots are addressed
                // by column index while spans run across display order.
                for (int cc = colOrder + oldSpanCols - 1; cc >= colOrder; cc--)
                {
                    int mapIndex = rOffset + fColIdxFromOrd[cc];
                    map[mapIndex] = mapIndex;
                }
            }
        }
        #endregion
    }
    
    
}
