using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using EvteRio.Windows.iGridLib.iGInternalInfrastructure;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : Control, ISupportInitialize
    {

        #region Drawing Methods


        /// <summary>
        /// Draws the content of a grid footer cell.
        /// </summary>
        /// <param name="g">Graphics object where to draw</param>
        /// <param name="rowIndex">Footer row index</param>
        /// <param name="colIndex">Footer column index</param>
        /// <param name="x">Part X position</param>
        /// <param name="y">Part Y position</param>
        /// <param name="width">Part width</param>
        /// <param name="height">Part height</param>
        /// <param name="drawBackground">Determines whether to draw the background fill</param>
        /// <param name="backgroundX">The X coordinate of the background fill part</param>
        /// <param name="backgroundY">The Y coordinate of the background fill part</param>
        /// <param name="backgroundWidth">The width of the background fill part</param>
        /// <param name="backgroundHeight">The height of the background fill part</param>
        /// <param name="adjustForPrinter">
        /// Determines whether the drawing must be performed according to WYSIWYG paradigm.
        /// <para />
        /// For example, when <b>true</b> the XP styles cannot be applied.
        ///     </param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="g"/> is <b>null</b>.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="rowIndex"/> is less than 0 or greater than or equal to <see cref="RowCount"/>.</para>
        /// -or-
        /// <para><paramref name="colIndex"/> is less than 0 or greater than or equal to <see cref="Cols"/> <b>Count</b>.</para>
        /// -or-
        /// <para><paramref name="width"/> is less than 0.</para>
        /// -or-
        /// <para><paramref name="height"/> is less than 0.</para>
        /// -or-
        /// <para><paramref name="backgroundWidth"/> is less than 0, and <paramref name="drawBackground"/> is <b>true</b>.</para>
        /// -or-
        /// <para><paramref name="backgroundHeight"/> is less than 0, and <paramref name="drawBackground"/> is <b>true</b>.</para>
        /// </exception>
        public void DrawFooterCellContents(Graphics g, int rowIndex, int colIndex, int x, int y, int width, int height,
            bool drawBackground, int backgroundX, int backgroundY, int backgroundWidth, int backgroundHeight,
            bool adjustForPrinter)
        {
            // Public column indices are zero-based; internally column data is shifted by one, so
            // the index is bumped before any check or lookup. The Do*Formatting helpers subtract
            // one again before raising events.
            colIndex++;
            if (g == null) {
                throw new ArgumentNullException("g");
            }
            CheckFooterCellIndices(rowIndex, colIndex);

            if (width < 0) {
                throw new ArgumentOutOfRangeException("width", "Width cannot be negative");
            }
            if (height < 0) {
                throw new ArgumentOutOfRangeException("height", "Height cannot be negative");
            }
            if (drawBackground) {
                if (backgroundWidth < 0) {
                    throw new ArgumentOutOfRangeException("backgroundWidth", "The background width cannot be negative");
                }
                if (backgroundHeight < 0) {
                    throw new ArgumentOutOfRangeException("backgroundHeight", "The background height cannot be negative");
                }
            }

            iGFooterCellData cellData = GetFooterCellData(rowIndex, colIndex);
            iGFooterCellStyle cellStyle = cellData.Style;
            iGColData colData = fColDatas[colIndex];
            // Footer cells have no row style; null is passed wherever the cell, row and column
            // style chain expects one.
            iGFooterCellStyle rowStyle = null;

            IiGControlPaint cellControlPaint;
            // XP visual styles cannot be rendered for WYSIWYG output, so printing falls back to
            // the plain control paint when the style would otherwise use them.
            if (adjustForPrinter && fCellControlPaintStyle.RenderWithXPStyles) {
                cellControlPaint = cControlPaintPlain;
            } else {
                cellControlPaint = fCellControlPaintStyle.ControlPaint;
            }

            iGControlState controlState = Enabled ? iGControlState.Normal : iGControlState.Disabled;
            // The printer flag is stored in a field so the dynamic-formatting events raised during
            // drawing can report it; the finally block below always clears it, even when drawing
            // throws.
            fAdjustDrawingForPrinter = adjustForPrinter;

            Color backColor, foreColor;
            Font font;
            // Colors and font are resolved before drawing so that the drawing call receives the
            // final values, including any changes made by dynamic-formatting handlers.
            GetUniCellFormattingNoSelected(iGGridSection.Footer, rowIndex, colIndex,
                cellStyle, rowStyle, colData.CellStyle,
                controlState, false, false, false, false, out backColor, out foreColor, out font);

            try {
                DrawUniCellContents(iGGridSection.Footer, g, cellControlPaint, rowIndex, colIndex,
                    x, y, width, height, drawBackground, backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                    cellData.Value, cellData.AuxValue, cellData.ImageIndex,
                    cellStyle, rowStyle, colData.CellStyle,
                    false, false, false, false, false,
                    controlState, false, false, false,
                    iGRowType.Normal, iGTreeButtonState.Absent, true,
                    Size.Empty, 0,
                    iGTreeBranchState.None,
                    null, false, false, false, backColor, foreColor, font,
                    null, iGSortOrder.None, -1,
                    false, false, false);
            } finally {
                fAdjustDrawingForPrinter = false;
            }
        }

        // Draws a border according the border style.
        private void DrawBorder(Graphics g, int x, int y, int width, int height)
        {
            switch (fBorderStyle) {
                case iGBorderStyle.System:
                    if (fIsAppRenderedWithVisualStyles) {
                        // The themed system border is two nested one-pixel rectangles, which is
                        // why GetEffectiveBorderWidth returns 2 for it.
                        g.DrawRectangle(iGOSThemeManager.BorderPenOuter, x, y, width - 1, height - 1);
                        g.DrawRectangle(iGOSThemeManager.BorderPenInner, x + 1, y + 1, width - 3, height - 3);
                    } else {
                        ControlPaint.DrawBorder3D(g, x, y, width, height, Border3DStyle.Sunken);
                    }
                    break;
                case iGBorderStyle.Standard:
                    ControlPaint.DrawBorder3D(g, x, y, width, height, Border3DStyle.Sunken);
                    break;
                case iGBorderStyle.Flat:
                    if (fBorderWidth == 1) {
                        width--;
                        height--;
                    }
                    // A one-pixel flat border is shrunk by one so that DrawRectangle, which draws
                    // one pixel past the given size, stays inside the bounds. Inset alignment
                    // keeps wider pens inside the rectangle.
                    Pen borderPen = new Pen(fBorderColor, fBorderWidth);
                    borderPen.Alignment = PenAlignment.Inset;
                    g.DrawRectangle(borderPen, x, y, width, height);
                    break;
            }
        }

        /// <summary>
        /// Returns the width of the border drawn according to the current border style.
        /// </summary>
        public int GetEffectiveBorderWidth()
        {
            // Must stay consistent with DrawBorder: each case returns the thickness that
            // DrawBorder paints for the same style.
            switch (fBorderStyle) {
                case iGBorderStyle.System:
                    if (fIsAppRenderedWithVisualStyles) {
                        return 2;
                    }
                    return fBorder3DSize;
                case iGBorderStyle.Standard:
                    return fBorder3DSize;
                case iGBorderStyle.Flat:
                    return fBorderWidth;
                case iGBorderStyle.None:
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Fills data, one entry per indent level up to the row's level, with the tree-line shape
        /// to draw at that level for rowIndex. It scans rows below the row to find where each
        /// branch ends, and scans back from the row to find the parent that branch joins. Frozen
        /// rows are excluded; rowIndex must be at least fFrozenRowCount and below fRowCount. When
        /// checkAllLevels is false it returns as soon as the row's own level is resolved.
        /// </summary>
        internal void FillTreeBranchData(List<iGTreeBranchState> data, int rowIndex, bool checkAllLevels,
            iGIsRowVisibleDelegate isRowVisible)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (rowIndex < fFrozenRowCount || rowIndex >= fRowCount)
                throw new ArgumentOutOfRangeException("rowIndex");

            int rowLevel = GetRowDataInternal(rowIndex).Level;

            // adjust count
            int openLevel = rowLevel + 1;
            int curRow = rowIndex;

            // clear branch data
            AdjustTreeBranchDataInternal(data, rowLevel);
            for (int l = rowLevel; l < data.Count; ++l)
                data[l] = iGTreeBranchState.NotSpecified;

            // process initial parent line
            if (rowLevel == 0 && !fTreeLinesShowRootLines) {
                data[rowLevel] = iGTreeBranchState.None;
                return;
            }
            // A Down entry left from the previous row for the parent level means the parent branch
            // continues past this row, so it becomes a full vertical line.
            if (rowLevel > 0 && data[rowLevel - 1] == iGTreeBranchState.Down)
                data[rowLevel - 1] = iGTreeBranchState.Full;

            // The loop runs one step past the last row. That step uses level -1, a virtual row
            // below the grid that closes every open branch.
            for (int nextRowIndex = rowIndex + 1; nextRowIndex <= fRowCount; ++nextRowIndex) {
                int nextRowLevel;
                if (nextRowIndex == fRowCount) {
                    nextRowLevel = -1;
                } else {
                    iGRowData nextRowData = GetRowDataInternal(nextRowIndex);
                    // When a tree column is set, non-normal rows break the tree and count as level
                    // -1. Going back, they count as int.MinValue, which stops the search.
                    if (nextRowData.Type != iGRowType.Normal && IsTreeColSpecified()) {
                        nextRowLevel = -1;
                    } else {
                        // A caller-supplied visibility test replaces the row's own visibility
                        // flags, for example when laying out a different view. Hidden rows are
                        // skipped in both directions.
                        if (isRowVisible != null) {
                            if (!isRowVisible(nextRowIndex)) {
                                continue;
                            }
                        } else {
                            if (!IsRowVisibleInternal(nextRowData.Visible, nextRowData.VisibleParentExpanded,
                                    nextRowData.VisibleFiltered))
                                continue;
                        }

                        nextRowLevel = nextRowData.Level;
                    }
                }

                // Only a row at or above the current unresolved depth closes lines. A deeper row
                // only continues the current subtree.
                if (nextRowLevel < openLevel) {
                    // try to find parent for lines above
                    iGTreeBranchState thisBranchData = iGTreeBranchState.None;
                    // Walks back from curRow to find a visible row that ties the closing branch to
                    // a sibling or parent above. curRow is kept across iterations, so later passes
                    // resume where the last one stopped instead of rescanning.
                    while (curRow >= fFrozenRowCount) {
                        iGRowData prevRowData = GetRowDataInternal(curRow);
                        int prevRowLevel;
                        if (prevRowData.Type != iGRowType.Normal && IsTreeColSpecified()) {
                            prevRowLevel = int.MinValue;
                        } else {
                            if (isRowVisible != null) {
                                if (!isRowVisible(curRow)) {
                                    --curRow;
                                    continue;
                                }
                            } else {
                                if (!IsRowVisibleInternal(prevRowData.Visible, prevRowData.VisibleParentExpanded,
                                        prevRowData.VisibleFiltered)) {
                                    --curRow;
                                    continue;
                                }
                            }

                            prevRowLevel = prevRowData.Level;
                        }

                        // On the first pass, a following row shallower than this row means nothing
                        // at this row's level continues below. The marker is then Up when the row
                        // above is a sibling or the parent, and None otherwise.
                        if (openLevel == rowLevel + 1 && nextRowLevel < rowLevel && curRow < rowIndex) {
                            if (prevRowLevel == rowLevel || prevRowLevel == rowLevel - 1) {
                                // up branch close
                                if (data[rowLevel] == iGTreeBranchState.NotSpecified) {
                                    data[rowLevel] = iGTreeBranchState.Up;
                                    // On the virtual final row, breaking out instead of returning
                                    // lets the remaining levels still be finished as Right.
                                    if (nextRowIndex == fRowCount)
                                        break; // additional level adjustment
                                    if (!checkAllLevels)
                                        return;
                                }
                            } else if (prevRowLevel < rowLevel) {
                                if (data[rowLevel] == iGTreeBranchState.NotSpecified) {
                                    data[rowLevel] = iGTreeBranchState.None;
                                    if (nextRowIndex == fRowCount)
                                        break; // additional level adjustment
                                    if (!checkAllLevels)
                                        return;
                                }
                            }
                        }

                        // A sibling or parent of the next row above marks where the vertical line
                        // at nextRowLevel starts. That level becomes Full unless the row's own
                        // level needs one more step to settle between Down and Full.
                        if (prevRowLevel == nextRowLevel || prevRowLevel == nextRowLevel - 1) {
                            bool continueSearch = false;
                            if (openLevel == rowLevel + 1 && nextRowLevel == rowLevel) {
                                if (thisBranchData == iGTreeBranchState.None) {
                                    thisBranchData = iGTreeBranchState.Down;
                                    continueSearch = true;
                                } else if (thisBranchData != iGTreeBranchState.Down) {
                                    continueSearch = true;
                                }
                            }
                            if (!continueSearch) {
                                thisBranchData = iGTreeBranchState.Full;
                                // When a sibling is found, the search steps past it so the next
                                // level's scan starts above it.
                                if (prevRowLevel == nextRowLevel)
                                    --curRow;
                                break;
                            }
                        }

                        // A row shallower than the next row means no line at that level reaches
                        // higher, so the search stops with the current branch state.
                        if (prevRowLevel < nextRowLevel)
                            break;

                        --curRow;
                    }

                    // finish right lines
                    for (int l = openLevel - 1; l > nextRowLevel; --l) {
                        if (data[l] == iGTreeBranchState.NotSpecified)
                            data[l] = iGTreeBranchState.Right;
                    }

                    // process the new parent line
                    if (nextRowLevel != -1) {
                        if (nextRowLevel == 0 && !fTreeLinesShowRootLines) {
                            data[nextRowLevel] = iGTreeBranchState.None;
                        } else {
                            data[nextRowLevel] = thisBranchData;
                        }

                        openLevel = nextRowLevel;
                    }

                    if (!checkAllLevels)
                        return;
                }

                // A level-0 row ends every deeper line, so scanning further down cannot change the
                // result.
                if (nextRowLevel == 0)
                    break;
            }
        }

        /// <summary>
        /// Pads with NotSpecified so that index rowDataLevel is valid. For example, a list of 2 and
        /// a level of 3 gains 2 entries, giving a count of 4.
        /// </summary>
        private void AdjustTreeBranchDataInternal(List<iGTreeBranchState> data, int rowDataLevel)
        {
            while (data.Count <= rowDataLevel) {
                data.Add(iGTreeBranchState.NotSpecified);
            }
        }

        /// <summary>
        /// A non-null custom pen takes priority; otherwise the shared pen is created lazily and
        /// used.
        /// </summary>
        private void DrawTreeBranch(Graphics g, int x1, int y1, int x2, int y2, Pen customTreeLinesPen)
        {
            Pen treeBranchPen;
            if (customTreeLinesPen != null) {
                treeBranchPen = customTreeLinesPen;
            } else {
                AdjustTreeBranchPen();
                treeBranchPen = fTreeBranchPen;
            }

            g.DrawLine(treeBranchPen, x1, y1, x2, y2);
        }

        /// <summary>
        /// The shared pen starts dotted in the default color. Color and dash style changes modify
        /// this one instance.
        /// </summary>
        private void AdjustTreeBranchPen()
        {
            if (fTreeBranchPen == null) {
                fTreeBranchPen = new Pen(iGTreeLines.cDefaultColor);
                fTreeBranchPen.DashStyle = DashStyle.Dot;
            }
        }

        #endregion Drawing Methods


        #region Helpers

        private void DoCellDynamicStringFormat(int rowIndex, int colIndex, ref StringFormat stringFormat)
        {
            iGCellDynamicStringFormatEventArgs e = new iGCellDynamicStringFormatEventArgs(
                rowIndex, colIndex - 1, stringFormat);
            OnCellDynamicStringFormat(e);
            stringFormat = e.StringFormat;
        }

        private void DoFooterCellDynamicStringFormat(int rowIndex, int colIndex,
            ref StringFormat stringFormat)
        {
            iGFooterCellDynamicStringFormatEventArgs e = new iGFooterCellDynamicStringFormatEventArgs(
                rowIndex, colIndex - 1, GetFooterCellDataInternal(rowIndex, colIndex).Total, stringFormat);
            OnFooterCellDynamicStringFormat(e);
            stringFormat = e.StringFormat;
        }

        private void DoCellDynamicFormatting(int rowIndex, int colIndex, bool cellSelected,
            bool rowSelected, ref Color backColor, ref Color foreColor, ref Font font)
        {
            iGCellDynamicFormattingEventArgs e = new iGCellDynamicFormattingEventArgs(
                    rowIndex, colIndex - 1, cellSelected, rowSelected, fAdjustDrawingForPrinter, backColor, foreColor, font);
            OnCellDynamicFormatting(e);
            backColor = e.BackColor;
            foreColor = e.ForeColor;
            font = e.Font;
        }

        private void DoColHdrDynamicFormatting(int rowIndex, int colIndex, iGControlState state, ref Color backColor, ref Color foreColor, ref Font font)
        {
            iGColHdrDynamicFormattingEventArgs e = new iGColHdrDynamicFormattingEventArgs(
                    rowIndex, colIndex - 1, state, fAdjustDrawingForPrinter, backColor, foreColor, font);
            OnColHdrDynamicFormatting(e);
            backColor = e.BackColor;
            foreColor = e.ForeColor;
            font = e.Font;
        }

        private void DoFooterCellDynamicFormatting(int rowIndex, int colIndex, ref Color backColor,
            ref Color foreColor, ref Font font)
        {
            iGFooterCellDynamicFormattingEventArgs e = new iGFooterCellDynamicFormattingEventArgs(
                rowIndex, colIndex - 1, GetFooterCellDataInternal(rowIndex, colIndex).Total, fAdjustDrawingForPrinter, backColor, foreColor, font);
            OnFooterCellDynamicFormatting(e);
            backColor = e.BackColor;
            foreColor = e.ForeColor;
            font = e.Font;
        }

        private bool DoCustomDrawLevelIndentPart(int rowIndex, int partIndex, Graphics graphics, Rectangle bounds)
        {
            iGCustomDrawLevelIndentPartEventArgs e = new iGCustomDrawLevelIndentPartEventArgs(
                rowIndex, partIndex, graphics, bounds);
            OnCustomDrawLevelIndentPart(e);
            // A false DoDefault from a handler tells the caller to skip the default drawing of
            // that indent part.
            return e.DoDefault;
        }

        private void DoCustomDrawBackground(Graphics graphics, Rectangle clipRectangle)
        {
            iGCustomDrawControlEventArgs e = new iGCustomDrawControlEventArgs(graphics, ClientRectangle,
                clipRectangle);
            OnCustomDrawBackground(e);
        }

        private void DoPostPaint(Graphics graphics, Rectangle clipRectangle)
        {
            iGCustomDrawControlEventArgs e = new iGCustomDrawControlEventArgs(graphics, ClientRectangle,
                clipRectangle);
            OnPostPaint(e);
        }

        #endregion Helpers


        #region Events Calling

        /// <summary>
        /// Raises the <see cref="CustomDrawLevelIndentPart"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawLevelIndentPartEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawLevelIndentPart(iGCustomDrawLevelIndentPartEventArgs e)
        {
            if (CustomDrawLevelIndentPart != null) {
                CustomDrawLevelIndentPart(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawBackground"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawControlEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawBackground(iGCustomDrawControlEventArgs e)
        {
            if (CustomDrawBackground != null) {
                CustomDrawBackground(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="PostPaint"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawControlEventArgs"/> that contains the event data.</param>
        protected virtual void OnPostPaint(iGCustomDrawControlEventArgs e)
        {
            if (PostPaint != null) {
                PostPaint(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CellDynamicFormatting"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCellDynamicFormattingEventArgs"/> that contains the event data.</param>
        protected virtual void OnCellDynamicFormatting(iGCellDynamicFormattingEventArgs e)
        {
            if (CellDynamicFormatting != null) {
                CellDynamicFormatting(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CellDynamicStringFormat"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCellDynamicStringFormatEventArgs"/> that contains the event data.</param>
        protected virtual void OnCellDynamicStringFormat(iGCellDynamicStringFormatEventArgs e)
        {
            if (CellDynamicStringFormat != null) {
                CellDynamicStringFormat(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawCellForeground"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawCellEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawCellForeground(iGCustomDrawCellEventArgs e)
        {
            if (CustomDrawCellForeground != null) {
                CustomDrawCellForeground(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawCellBackground"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawCellEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawCellBackground(iGCustomDrawCellEventArgs e)
        {
            if (CustomDrawCellBackground != null) {
                CustomDrawCellBackground(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawCellEllipsisButtonForeground"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawEllipsisButtonEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawCellEllipsisButtonForeground(iGCustomDrawEllipsisButtonEventArgs e)
        {
            if (CustomDrawCellEllipsisButtonForeground != null) {
                CustomDrawCellEllipsisButtonForeground(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawCellEllipsisButtonBackground"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawEllipsisButtonEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawCellEllipsisButtonBackground(iGCustomDrawEllipsisButtonEventArgs e)
        {
            if (CustomDrawCellEllipsisButtonBackground != null) {
                CustomDrawCellEllipsisButtonBackground(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawCellComboButton"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawComboButtonEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawCellComboButton(iGCustomDrawComboButtonEventArgs e)
        {
            if (CustomDrawCellComboButton != null) {
                CustomDrawCellComboButton(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CustomDrawColHdrComboButton"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGCustomDrawComboButtonEventArgs"/> that contains the event data.</param>
        protected virtual void OnCustomDrawColHdrComboButton(iGCustomDrawComboButtonEventArgs e)
        {
            if (CustomDrawColHdrComboButton != null) {
                CustomDrawColHdrComboButton(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ColHdrDynamicFormatting"/> event.
        /// </summary>
        /// <param name="e">An <see cref="iGColHdrDynamicFormattingEventArgs"/> that contains the event data.</param>
        protected virtual void OnColHdrDynamicFormatting(iGColHdrDynamicFormattingEventArgs e)
        {
            if (ColHdrDynamicFormatting != null) {
                ColHdrDynamicFormatting(this, e);
            }
        }

        #endregion Event Calling


        #region Public Properties

        [Category("Appearance")]
        [Description("Determines whether to fill the level area of a row with the row style’s background color and the selection background color (if it is selected).")]
        [DefaultValue(true)]
        public bool ColorizeRowLevelIndent {
            get { return fColorizeRowLevelIndent; }
            set {
                fColorizeRowLevelIndent = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        internal bool TreeLinesVisible {
            get { return fTreeLinesVisible; }
            set {
                fTreeLinesVisible = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        internal bool TreeLinesShowRootLines {
            get { return fTreeLinesShowRootLines; }
            set {
                fTreeLinesShowRootLines = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        internal Color TreeLineColor {
            // Until a pen exists, the getter reports the defaults the pen will be created with, so
            // the property reads the same before and after the pen is created.
            get { return fTreeBranchPen == null ? iGTreeLines.cDefaultColor : fTreeBranchPen.Color; }
            set {
                // Comparing against the getter first avoids creating the pen just to set the
                // default color again.
                if (TreeLineColor == value)
                    return;
                AdjustTreeBranchPen();
                fTreeBranchPen.Color = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        internal DashStyle TreeLineDashStyle {
            get { return fTreeBranchPen == null ? DashStyle.Dot : fTreeBranchPen.DashStyle; }
            set {
                if (TreeLineDashStyle == value)
                    return;
                AdjustTreeBranchPen();
                fTreeBranchPen.DashStyle = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets the settings of column lines for tree indent.
        /// </summary>
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public iGTreeLines TreeLines {
            get {
                if (fTreeLines == null)
                    fTreeLines = new iGTreeLines(this);
                return fTreeLines;
            }
        }

        // serializes the TreeLines property, looked up by name, cannot rename
        private bool ShouldSerializeTreeLines()
        {
            return iGSerializeManager.ShouldSerialize(TreeLines);
        }

        // resets the TreeLines property, looked up by name, cannot rename
        private void ResetTreeLines()
        {
            iGSerializeManager.Reset(TreeLines);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the combo button is stretched to the cell height.
        /// </summary>
        [Category("Appearance")]
        [Description("Determines whether to stretch the combo button to the cell height.")]
        [DefaultValue(false)]
        public bool StretchComboButton {
            get { return fStretchComboButton; }
            set {
                fStretchComboButton = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the control paint object.
        /// </summary>
        [Category("Appearance")]
        [Description("The object which implements custom drawing of grid controls.")]
        [DefaultValue(null)]
        public IiGControlPaint CustomControlPaint {
            get { return fCustomControlPaint; }
            set {
                fCustomControlPaint = value;
                fVScrollBar.CustomControlPaint = value;
                fHScrollBar.CustomControlPaint = value;

                // Custom paint objects can change the tree button size, so the level indent values
                // are recalculated.
                UpdateLevelIndentVars();

                if (fRedraw)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets the width of the area occupied with the level indent based on the
        /// indent properties.
        /// </summary>
        [Browsable(false)]
        public int LevelIndent {
            get { return fLevelIndent; }
        }

        /// <summary>
        /// Gets or sets the custom width of the area with the level indent.
        /// The value of <b>null</b> means automatic calculation.
        /// </summary>
        [Category("Appearance")]
        [Description("The custom width of the area occupied by the level indent. Clear the property value to calculate the level indent width automatically.")]
        [DefaultValue(null)]
        public int? LevelIndentOverride {
            get { return fLevelIndentOverride; }
            set {
                // Null means automatic; a lifted comparison with null is false, so null passes
                // this check and only negative values throw.
                if (value < 0)
                    throw new ArgumentOutOfRangeException();
                if (fLevelIndentOverride == value)
                    return;

                fLevelIndentOverride = value;

                UpdateLevelIndentVars();

                // A changed indent width changes the content width, so the scroll bars are
                // recalculated as well as repainted.
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <summary>
        /// Gets automatic calculated value of level indent
        /// </summary>
        [Browsable(false)]
        public int LevelIndentAutoValue {
            get {
                // The automatic indent is the tree button with the indent on both sides. For
                // example, a 9-pixel button with an indent of 3 gives 15.
                return GetTreeButtonFullSize().Width + 2 * fTreeButtonIndent;
            }
        }


        /// <summary>
        /// Gets or sets the indent around tree buttons.
        /// </summary>
        [Category("Appearance")]
        [Description("The indent around tree button.")]
        [DefaultValue(3)]
        public int TreeButtonIndent {
            get { return fTreeButtonIndent; }
            set {
                if (value < 0)
                    throw new ArgumentOutOfRangeException();
                if (fTreeButtonIndent == value)
                    return;

                fTreeButtonIndent = value;

                UpdateLevelIndentVars();
                if (fRedraw)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to draw a custom background for a grid.
        /// </summary>
        [Category("Appearance")]
        [Description("Determines whether custom background is drawn with the CustomDrawBackground event.")]
        [DefaultValue(false)]
        public bool DrawCustomBackground {
            get { return fDrawCustomBackground; }
            set {
                if (fDrawCustomBackground == value)
                    return;
                fDrawCustomBackground = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to make custom painting after the grid
        /// has been already drawn.
        /// </summary>
        [Category("Appearance")]
        [Description("Enables custom painting over the grid contents with the PostPaint event.")]
        [DefaultValue(false)]
        public bool PostPaintEnabled {
            get { return fPostPaintEnabled; }
            set {
                if (fPostPaintEnabled == value)
                    return;
                fPostPaintEnabled = value;
                if (fRedraw)
                    Invalidate();
            }
        }

        #endregion Public Properties


        #region Events declarations

        /// <summary>
        /// Occurs when the grid needs to display a cell contents.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when iGrid needs to get the text and image displayed in a cell. Use this event to dynamically specify them.")]
        public event iGCellDynamicContentsEventHandler CellDynamicContents;


        // Cell DynamicFormatting event

        /// <summary>
        /// Occurs when drawing a cell and the grid needs to adjust a cell appearance.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when iGrid determines the font, background and foreground colors of a cell while drawing. Allows you to adjust the colors and font dynamically.")]
        public event iGCellDynamicFormattingEventHandler CellDynamicFormatting;


        // Cell DynamicStringFormat event

        /// <summary>
        /// Dynamic string formatting for cell drawing.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when the grid determines the StringFormat object to draw the text in a cell. Allows you to adjust the string format dynamically.")]
        public event iGCellDynamicStringFormatEventHandler CellDynamicStringFormat;

        // Cell foreground custom drawing

        /// <summary>
        /// Occurs when the grid needs to display the foreground area of a custom draw cell.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when the foreground of a custom draw cell is redrawn.")]
        public event iGCustomDrawCellEventHandler CustomDrawCellForeground;

        // Cell background custom drawing

        /// <summary>
        /// Occurs when the grid needs to display the background area of a custom draw cell.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when the background of a custom draw cell is redrawn.")]
        public event iGCustomDrawCellEventHandler CustomDrawCellBackground;

        /// <summary>
        /// Determines the cell width required for displaying the cell contents.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when the grid needs the width enough to display the contents of a custom draw cell without clipping.")]
        public event iGCustomDrawCellGetWidthEventHandler CustomDrawCellGetWidth;

        /// <summary>
        /// Determines the cell height required for displaying the cell contents.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when the grid needs the height enough to display the contents of a custom draw cell without clipping.")]
        public event iGCustomDrawCellGetHeightEventHandler CustomDrawCellGetHeight;

        /// <summary>
        /// Occurs when the grid needs to display the background area of a cell ellipsis button.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when the background of a cell ellipsis button is redrawn.")]
        public event iGCustomDrawEllipsisButtonEventHandler CustomDrawCellEllipsisButtonBackground;

        /// <summary>
        /// Occurs when the grid needs to display the foreground area of a cell ellipsis button.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when the foreground of a cell ellipsis button is redrawn.")]
        public event iGCustomDrawEllipsisButtonEventHandler CustomDrawCellEllipsisButtonForeground;

        /// <summary>
        /// Occurs when the grid presents a combo button in a cell.
        /// </summary>
        [Category("Cell Appearance")]
        [Description("Occurs when a cell combo box button is redrawn.")]
        public event iGCustomDrawComboButtonEventHandler CustomDrawCellComboButton;

        /// <summary>
        /// Occurs when the grid presents a combo button in a column header.
        /// </summary>
        [Category("Column Header Appearance")]
        [Description("Occurs when a column header combo box button is redrawn.")]
        public event iGCustomDrawComboButtonEventHandler CustomDrawColHdrComboButton;

        /// <summary>
        /// Occurs when the grid needs to paint the indent area of a row.
        /// </summary>
        [Category("Appearance")]
        [Description("Occurs when the grid is drawing level indents and allows you to customize the level indent parts.")]
        public event iGCustomDrawLevelIndentPartEventHandler CustomDrawLevelIndentPart;

        /// <summary>
        /// Occurs when the grid needs to paint its background.
        /// </summary>
        [Category("Appearance")]
        [Description("Occurs when the grid is drawing its background.")]
        public event iGCustomDrawControlEventHandler CustomDrawBackground;

        /// <summary>
        /// Occurs after the grid has finished drawing itself.
        /// </summary>
        [Category("Appearance")]
        [Description("Occurs when the grid finished all drawing operations.")]
        public event iGCustomDrawControlEventHandler PostPaint;

        #endregion Events declarations


        #region Public Methods


        /// <summary>
        /// Displays the editor in the cell at the current cell index. 
        /// </summary>
        public void RequestEditCurCell()
        {
            RequestEditCurCellCore('\0', false);
        }

        /// <summary>
        /// Displays the editor in the cell at the current cell index with the specified char value.
        /// </summary>
        /// <param name="keyChar">The char value to be added to the editor in the cell. Use the char value '\0' if the grid
        /// does not necessarily need to send the Char.</param>
        public void RequestEditCurCell(char keyChar)
        {
            RequestEditCurCellCore(keyChar, false);
        }

        /// <summary>
        /// Requests grid to begin editing the current cell
        /// </summary>
        /// <param name="openDropDown">If <b>true</b> and the cell can be edited with a drop-down control,
        /// it will be edited within that drop-down control.</param>
        public void RequestEditCurCell(bool openDropDown)
        {
            RequestEditCurCellCore('\0', openDropDown);
        }

        private void RequestEditCurCellCore(char keyChar, bool openDropDown)
        {
            // With no current cell there is nothing to edit. Editing starts only if the grid
            // actually has focus, because the editors rely on it.
            if (fCurCell.IsEmpty) {
                return;
            }

            if (CanFocus) {
                Focus();
            }
            if (Focused) {
                RequestEditCellInternal(fCurCell.RowIndex, fCurCell.ColIndex, keyChar, openDropDown, true);
            }
        }

        // Helper for RequestEditCurCell.
        private bool RequestEditCellInternal(int rowIndex, int colIndex,
            char keyChar, bool openDropDown, bool doDefault)
        {
            iGCellData cellData = GetCellData(rowIndex, colIndex);
            iGCellStyle rowStyle = GetRowDataInternal(rowIndex).CellStyle;
            iGCellStyle colStyle = fColDatas[colIndex].CellStyle;

            // get properties
            iGCellDrawType drawType = GetPropFromStyles_DrawType(cellData.Style, rowStyle, colStyle);
            iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellData.Style,
                    rowStyle, colStyle);
            iGCellDrawFlags drawFlags = GetPropFromStyles_DrawFlags(cellData.Style,
                    rowStyle, colStyle);
            IiGDropDownControl dropDownControl = GetPropFromStyles_DropDownControl(
                    cellData.Style, rowStyle, colStyle);

            // finish property logic
            bool cellTextEditForbidden = (drawTypeFlags & iGCellDrawTypeFlags.NoTextEdit) != 0;
            // A drop-down is used when one is available and the caller asked for it, or when text
            // editing is forbidden and the drop-down is the only editor.
            bool cellEditedWithDropDown = CanEditCellWithDropDown(drawType, dropDownControl)
                                          && (openDropDown || cellTextEditForbidden);

            #region get cell text

            // get cell text
            string proposedText;

            string cellText = null;
            bool getCellText = false;
            switch (drawType) {
                case iGCellDrawType.Text:
                    if (cellEditedWithDropDown) {
                        proposedText = null;
                    } else {
                        // Text cells that forbid text editing and have no drop-down cannot be
                        // edited, so the request is refused before the RequestEdit event fires.
                        if (cellTextEditForbidden) {
                            return false;
                        }
                        cellText = GetUniCellTextInternal(iGGridSection.Cells,
                            rowIndex, colIndex, cellData.Value, cellData.AuxValue, cellData.ImageIndex,
                            cellData.Style, rowStyle, colStyle,
                            drawType, drawTypeFlags, drawFlags, dropDownControl);
                        proposedText = cellText;
                        getCellText = true;
                    }
                    break;
                case iGCellDrawType.Check:
                    proposedText = null;
                    break;
                default:
                    proposedText = null;
                    break;
            }

            // modify cell text
            if (getCellText) {
                if (keyChar != '\0') {
                    // The typed character goes through the same filter as text box input. A
                    // rejected character cancels the edit, and the filter may replace the
                    // character.
                    if (!DoTextBoxFilterChar(rowIndex, colIndex, ref keyChar, false)) {
                        return false;
                    }

                    // A typed printable character replaces the cell text, as when typing over a
                    // cell. Enter, and a character the filter cleared, keep the existing text.
                    switch (keyChar) {
                        case '\0':
                        case '\r':
                            break;
                        default:
                            proposedText = keyChar.ToString();
                            break;
                    }
                }
            }

            #endregion get cell text

            // Handlers may cancel the edit or change the proposed text. Only after approval is
            // search-as-type cancelled, so a refused edit leaves it running.
            if (!DoRequestEdit(rowIndex, colIndex, keyChar, ref proposedText, doDefault)) {
                return false;
            }

            CancelSearchAsType();

            // Draw types other than Text and Check start no editor, yet the method still reports
            // success once the request was approved.
            switch (drawType) {
                case iGCellDrawType.Text:
                    if (cellEditedWithDropDown) {
                        StartCellEditAsDropDown(rowIndex, colIndex, keyChar);
                    } else {
                        StartTextBoxEdit(rowIndex, colIndex, proposedText, cellText, keyChar);
                    }
                    break;
                case iGCellDrawType.Check:
                    StartCheckBoxEdit(rowIndex, colIndex);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Displays the editor in the column header at the specified index.
        /// </summary>
        public void RequestEditColHdr(int rowIndex, int colIndex)
        {
            // Shifts the public zero-based column index to the internal one before validating.
            colIndex++;
            CheckColIndex(colIndex);
            CheckRowIndex(rowIndex);

            // The hot-header navigator doubles as the target the internal helper reads, so it is
            // set before the call.
            fColHdrDrawnHot = new iGColHdrNavigator(rowIndex, colIndex,
                GetColHdrBounds(rowIndex, GetColOrder(colIndex)));

            RequestEditColHdrInternal();
        }

        // Helper for RequestEditColHdr
        private void RequestEditColHdrInternal()
        {
            int rowIndex = fColHdrDrawnHot.RowIndex;
            int colIndex = fColHdrDrawnHot.ColIndex;
            iGColHdrStyle colHdrStyle = GetColHdrDataInternal(rowIndex, colIndex).Style;
            iGColHdrStyle colStyle = GetColData(colIndex).ColHdrStyle;

            // get properties
            fDropDownControl = GetPropFromStyles_DropDownControl(colHdrStyle, null, colStyle);
            // Headers without a drop-down control cannot be edited, so nothing happens.
            if (fDropDownControl == null) {
                return;
            }

            // get font for the drop-down control
            Font colHdrFont = GetUniCellFont(iGGridSection.Header, rowIndex, colIndex,
                colHdrStyle, null, colStyle, iGControlState.Normal, false, false, false, false);

            Control dropDownControl = fDropDownControl.GetDropDownControl(
                this, colHdrFont, typeof(IiGDropDownControl));

            // bounds, drop and show
            Rectangle colHdrBounds = fColHdrDrawnHot.Bounds;
            // The drop-down is a separate popup, so the header bounds are placed in screen
            // coordinates.
            colHdrBounds.Location = PointToScreen(colHdrBounds.Location);

            fColHdrDropDownActive = true;

            // Hot tracking and the header state are updated and painted before the popup opens, so
            // the grid shows the active header while the drop-down is open.
            fHScrollBar.HotTracking = false;
            fVScrollBar.HotTracking = false;
            Invalidate();
            Update();

            AdjustManagerDropDown();
            try {
                fDropDownManager.ShowDropDown(colHdrBounds, fDropDownControl,
                    dropDownControl, true, false, fTextRenderingHint);
            } catch {
                fColHdrDropDownActive = false;
            }
        }

        /// <summary>
        /// Commits the edit which is currently active in a grid cell.
        /// </summary>
        /// <returns>
        /// <b>false</b> if a grid cell is currently being edited and the value of that
        /// grid cell fails validating; otherwise <b>true</b>.
        /// </returns>
        public bool CommitEditCurCell()
        {
            if (!fEditCell.IsEmpty) {
                switch (fEditType) {
                    case iGEditType.TextEdit:
                        CommitEditCellAsTextBox();
                        break;
                    case iGEditType.CheckEdit:
                        CommitEditCellAsCheckBox();
                        break;
                    case iGEditType.DropDownEdit:
                        CommitEditCellAsDropDown(true);
                        break;
                }
                // A failed validation keeps focus in the editor, so losing grid focus is how a
                // failed commit is reported.
                return Focused;
            }
            return true;
        }

        /// <summary>
        /// Cancels the editing of the current cell, leaving the field in its original value.
        /// </summary>
        public void CancelEditCurCell()
        {
            if (!fEditCell.IsEmpty) {
                switch (fEditType) {
                    case iGEditType.TextEdit:
                        CancelEditCellAsTextBox();
                        break;
                    case iGEditType.CheckEdit:
                        CancelEditCellAsCheckBox();
                        break;
                    case iGEditType.DropDownEdit:
                        CancelEditCellAsDropDown();
                        break;
                }
            }
        }

        #endregion Public Methods


        #region Internal Helper Methods

        internal bool CommitAnyEdit()
        {
            // Both commits run even when the first fails, so a header edit is still committed.
            bool cellCommitted = CommitEditCurCell();
            bool hdrCommitted = CommitEditColHdr();

            return cellCommitted && hdrCommitted;
        }

        internal void CancelAnyEdit()
        {
            CancelEditCurCell();
            CancelEditColHdr();
            // Custom editors are ended too, after the cell and header edits.
            DoQuitCustomEdit();
        }

        private bool IsCellReadOnlyOrDisabled(iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle)
        {
            // A cell is blocked when the whole grid is read-only, or when its resolved styles mark
            // it read-only or disabled.
            return fReadOnly ||
                   GetPropFromStyles_ReadOnly(cellStyle, rowStyle, colStyle) ||
                   !GetPropFromStyles_Enabled(cellStyle, rowStyle, colStyle);
        }

        #endregion
    }
}
