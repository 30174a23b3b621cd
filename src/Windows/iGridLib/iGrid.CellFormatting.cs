/*
 * Works out how grid cells in the header, body and footer look and whether their content fits, and
 * repaints cells and rows. Style properties are resolved cell style first, then row style, then
 * column style, then a grid-wide default; GetUniCellFormattingNoSelected then lets the dynamic
 * formatting hooks override colors and font. When drawing is adjusted for printing, the result is
 * swapped for a cached pixel-unit font. IsUniCellPartClippedInternal uses the same resolved font,
 * string format and visible area bounds to decide whether a cell's check box, image or text is cut
 * off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : Control, ISupportInitialize {
        #region unified cell style ...
        /// <summary>
        /// True only when the image will actually be painted: DrawImage is set, an image list
        /// exists and ImageIndex is inside it. With three images, index 3 or -1 gives false.
        /// </summary>
        private bool IsCellImageReallyDrawn(iGCellContents cellContents) {
            return cellContents.DrawImage && cellContents.ImageList != null &&
                   (cellContents.ImageIndex >= 0 && cellContents.ImageIndex < cellContents.ImageList.Images.Count);
        }

        // Returns selected rows background color
        private Color GetSelRowsBackColor(bool drawAsFocused) {
            // A selected-rows color that is Color.Empty falls back to the matching selected-cells
            // color, separately for the focused and unfocused cases.
            if (drawAsFocused) {
                if (fSelRowsBackColor.IsEmpty) {
                    return fSelCellsBackColor;
                } else {
                    return fSelRowsBackColor;
                }
            } else {
                if (fSelRowsBackColorNoFocus.IsEmpty) {
                    return fSelCellsBackColorNoFocus;
                } else {
                    return fSelRowsBackColorNoFocus;
                }
            }
        }

        /// <summary>
        /// Draws the dotted focus rectangle with a 50 percent hatch of the two focus colors.
        /// </summary>
        private void DrawFocusRect(System.Drawing.Graphics g, int x, int y, int width, int height) {
            System.Drawing.Drawing2D.HatchBrush hb;

            int i;
            // Takes the parity of whichever scroll bar the window scrolls along. On odd positions
            // the two colors swap, which shifts the checkerboard by one cell, so the pattern's
            // phase follows the scroll position.
            if (fScrollWindowVert) {
                i = fVScrollBar.Value % 2;
            } else {
                i = fHScrollBar.Value % 2;
            }

            if (i == 0) {
                hb = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, fFocusRectColor1, fFocusRectColor2);
            } else {
                hb = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, fFocusRectColor2, fFocusRectColor1);
            }

            // The hatch brush is created on every call and disposed right after drawing.
            iGDrawGridItem.DrawRectangleWithBrush(g, hb, x, y, width, height);

            hb.Dispose();
        }
        /// <summary>
        /// Entry point that takes raw cell data. It resolves the cell contents (text, image and so
        /// on) from the data and styles, then delegates to the overload that works on those
        /// contents.
        /// </summary>
        internal bool IsUniCellPartClippedInternal(iGGridSection gridSection, int rowIndex, int colIndex, iGClippedCellParts parts,
                                                   bool checkIfPartiallyHidden, object cellDataValue, object cellDataAuxValue, int cellDataImageIndex,
                                                   iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle, bool colHdrInGroupBox)
        {
            iGCellContents cellContents = this.GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue,
                                      cellDataImageIndex, cellStyle, rowStyle, colStyle);
            return this.IsUniCellPartClippedInternal(gridSection, rowIndex, colIndex, parts, checkIfPartiallyHidden,
                                                     cellContents, cellStyle, rowStyle, colStyle, colHdrInGroupBox);
        }

        /// <summary>
        /// Returns true when the requested parts of a cell don't fully fit. With
        /// checkIfPartiallyHidden false, only the cell's own inner area counts. With it true, the
        /// part must also lie inside the visible area of its grid section, after the scrollable
        /// parts are cut to the non-frozen region.
        /// </summary>
        private bool IsUniCellPartClippedInternal(iGGridSection gridSection, int rowIndex, int colIndex, iGClippedCellParts parts,
                                                  bool checkIfPartiallyHidden, iGCellContents cellContents,
                                                  iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle, bool colHdrInGroupBox)
        {
            // Cells with custom foreground drawing are never reported as clipped, because their
            // content isn't laid out here.
            if ((this.GetPropFromStyles_CustomDrawFlags(cellStyle, rowStyle, colStyle) & iGCustomDrawFlags.Foreground) != 0) {
                return false;
            }

            bool rightToLeft = (this.RightToLeft == System.Windows.Forms.RightToLeft.Yes);
            // Starts from the visible area of the cell's section, excluding the row header. The
            // mirrored bounds are used when RightToLeft is Yes.
            System.Drawing.Rectangle rect = System.Drawing.Rectangle.Empty;
            switch (gridSection)
            {
                case iGGridSection.Header:
                    rect = this.GetColumnHeadersAreaBoundsNoRowHdr(rightToLeft);
                    break;
                case iGGridSection.Cells:
                    rect = this.GetCellsAreaBoundsNoRowHdr(rightToLeft);
                    break;
                case iGGridSection.Footer:
                    rect = this.GetFooterAreaBoundsNoRowHdr(rightToLeft);
                    break;
            }

            // Frozen state depends on display order, not on column index. With fFrozenColCount =
            // 2, orders 0 and 1 are frozen and order 2 scrolls.
            int colOrder = this.GetColOrder(colIndex);
            iGColDisposition colDisp = this.GetColDisposition(colOrder);
            bool isFrozen = false;

            switch (gridSection)
            {
                case iGGridSection.Header:
                case iGGridSection.Footer:
                    isFrozen = colOrder < this.fFrozenColCount; // all row & col header/footer cells
                    break;
                case iGGridSection.Cells:
                    // Group rows are handled like auxiliary columns, so they end up treated as
                    // frozen horizontally.
                    if (this.IsGroupRow(rowIndex)) {
                        colDisp = iGColDisposition.Auxiliary;
                    }
                    switch (colDisp)
                    {
                        case iGColDisposition.Normal:
                        case iGColDisposition.AboveRowText:
                            isFrozen = colOrder < this.fFrozenColCount;
                            break;
                        case iGColDisposition.RowText:
                            // Row text counts as frozen when its starting column,
                            // fRowTextStartColNear, lies inside the frozen column range.
                            isFrozen = fRowTextStartColNear < this.fFrozenColCount;
                            break;
                        case iGColDisposition.Auxiliary:
                            isFrozen = true;
                            break;
                        default:
                            isFrozen = true;
                            break;
                    }
                    break;
            }

            // Auxiliary columns and frozen columns keep the full width. Only scrollable columns
            // are narrowed to the non-frozen band. Rows are narrowed only in the Cells section and
            // only from fFrozenRowCount onward.
            bool isNonFrozenCol = (!(colDisp == iGColDisposition.Auxiliary || isFrozen));  // cell of non-frozen column
            bool isNonFrozenRow = ((gridSection == iGGridSection.Cells) && !(rowIndex < this.fFrozenRowCount));  // cell of non-frozen row
            if (isNonFrozenCol || isNonFrozenRow)
            {
                System.Drawing.Rectangle nonFrozenRect = this.GetNonFrozenCellsAreaBounds(rightToLeft);
                if (isNonFrozenCol) {
                    // The band spans the full control height, so this intersection limits only the
                    // horizontal range. The next one limits only the vertical range.
                    rect.Intersect(new System.Drawing.Rectangle(nonFrozenRect.X, 0, nonFrozenRect.Width, this.Height));
                }
                if (isNonFrozenRow) {
                    rect.Intersect(new System.Drawing.Rectangle(0, nonFrozenRect.Y, this.Width, nonFrozenRect.Height));
                }
            }

            iGCellDrawType drawType;
            drawType = this.GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle);
            // Check box cells are judged only by whether the full check box size fits the content
            // area, cut to the visible area when partial hiding counts. Image and text are not
            // examined for them.
            if (gridSection == iGGridSection.Cells && drawType == iGCellDrawType.Check) {
                System.Drawing.Size fullSize = this.GetCheckBoxFullSize(this.fCellControlPaintStyle.ControlPaint);
                System.Drawing.Rectangle innerBounds = this.GetCellImageAndTextAreaBounds(rowIndex, colIndex, false);
                if (checkIfPartiallyHidden) {
                    innerBounds.Intersect(rect);
                }
                if (innerBounds.Width < fullSize.Width || innerBounds.Height < fullSize.Height) {
                    return true;
                }
            }
            else {
                // An image is clipped if the image-and-text area is smaller than one image from
                // the list in either dimension.
                if ((parts & iGClippedCellParts.Image) == iGClippedCellParts.Image && this.IsCellImageReallyDrawn(cellContents)) {
                    System.Drawing.Rectangle innerBounds = System.Drawing.Rectangle.Empty;
                    switch (gridSection)
                    {
                        case iGGridSection.Header:
                            innerBounds = this.GetColHdrImageAndTextAreaBounds(rowIndex, colIndex, false, colHdrInGroupBox);
                            break;
                        case iGGridSection.Cells:
                            innerBounds = this.GetCellImageAndTextAreaBounds(rowIndex, colIndex, false);
                            break;
                        case iGGridSection.Footer:
                            innerBounds = this.GetFooterCellImageAndTextAreaBounds(rowIndex, colIndex, false);
                            break;
                    }
                    if (innerBounds.Width < cellContents.ImageList.ImageSize.Width ||
                        innerBounds.Height < cellContents.ImageList.ImageSize.Height)
                    {
                        return true;
                    }
                    else if (checkIfPartiallyHidden) {
                        int locX = innerBounds.X, locY = innerBounds.Y, imgW = cellContents.ImageList.ImageSize.Width,
                            imgH = cellContents.ImageList.ImageSize.Height;
                        System.Drawing.ContentAlignment imageAlign = this.GetPropFromStyles_ImageAlign(cellStyle, rowStyle, colStyle);
                        iGAligner.AdjustImageLocation(ref locX, ref locY, innerBounds.Width, innerBounds.Height, imgW, imgH, imageAlign,
                                                      new iGIndent(), rightToLeft);
                        System.Drawing.Rectangle imageBounds = new System.Drawing.Rectangle(locX, locY, imgW, imgH);
                        if (!rect.Contains(imageBounds)) {
                            return true;
                        }
                    }
                }
                // Text uses the text-only area of its section, which is separate from the
                // image-and-text area used above.
                if ((parts & iGClippedCellParts.Text) == iGClippedCellParts.Text && this.IsCellTextReallyDrawn(cellContents))
                {
                    System.Drawing.Rectangle innerBounds = System.Drawing.Rectangle.Empty;
                    switch (gridSection)
                    {
                        case iGGridSection.Header:
                            innerBounds = this.GetColHdrTextAreaBounds(rowIndex, colIndex, colHdrInGroupBox);
                            break;
                        case iGGridSection.Cells:
                            innerBounds = this.GetCellTextAreaBounds(rowIndex, colIndex);
                            break;
                        case iGGridSection.Footer:
                            innerBounds = this.GetFooterCellTextAreaBounds(rowIndex, colIndex);
                            break;
                    }

                    // A temporary Graphics from the control is used only to measure text. The
                    // StringFormat returned by GetUniCellStringFormat is new on each call, so it
                    // is disposed here too.
                    using (System.Drawing.Graphics g = this.CreateGraphics())
                    {
                        using (System.Drawing.StringFormat stringFormat =
                               this.GetUniCellStringFormat(gridSection, rowIndex, colIndex, cellStyle, rowStyle, colStyle))
                        {
                            // Row parity and selection matter only for body cells. Header and
                            // footer cells pass false for all four, which can affect the font
                            // chosen through dynamic formatting.
                            bool isEven = false, isOdd = false, cellSelected = false, rowSelected = false;
                            switch (gridSection)
                            {
                                case iGGridSection.Cells:
                                    isEven = this.IsEvenRowInternal(rowIndex);
                                    isOdd = !isEven;
                                    cellSelected = this.GetCellSelectedInternal(rowIndex, colIndex);
                                    rowSelected = this.GetRowSelectedInternal(rowIndex);
                                    break;
                                case iGGridSection.Header:
                                case iGGridSection.Footer:
                                    break;
                            }

                            System.Drawing.Font uniFont =
                               this.GetUniCellFont(gridSection, rowIndex, colIndex, cellStyle, rowStyle, colStyle, iGControlState.Normal,
                                                   isEven, isOdd, cellSelected, rowSelected);
                            // Measures the text with the real font and format, limited to the
                            // area's width and height, and reports clipping when either measured
                            // dimension exceeds the area.
                            System.Drawing.Size textSize = this.GetTextSize(cellContents.Text, g, uniFont, stringFormat,
                                                                    innerBounds.Width, innerBounds.Height);
                            if (innerBounds.Width < textSize.Width || innerBounds.Height < textSize.Height)
                            {
                                return true;
                            }
                            else if (checkIfPartiallyHidden)
                            {
                                // Rebuilds where drawing would put the text box from the format's
                                // alignment. With area X = 10, width 100 and text width 30: Near
                                // gives 10, Center gives 10 + 35 = 45, and Far gives 80.
                                System.Drawing.Rectangle textBounds = new System.Drawing.Rectangle(0, 0, textSize.Width, textSize.Height);
                                switch (stringFormat.Alignment)
                                {
                                    case System.Drawing.StringAlignment.Near:
                                        textBounds.X = innerBounds.X; break;
                                    case System.Drawing.StringAlignment.Center:
                                        textBounds.X = innerBounds.X + (innerBounds.Width - textSize.Width)/2; break;
                                    case System.Drawing.StringAlignment.Far:
                                        textBounds.X = innerBounds.X + innerBounds.Width - textSize.Width; break;
                                }
                                // Mirrors the box inside the area for right-to-left layout. Near
                                // at X = 10 becomes 10 + 100 - (0 + 30) = 80.
                                if (rightToLeft) {
                                    textBounds.X = innerBounds.X + innerBounds.Width - (textBounds.X - innerBounds.X + textBounds.Width);
                                }

                                switch (stringFormat.LineAlignment)
                                {
                                    case System.Drawing.StringAlignment.Near:
                                        textBounds.Y = innerBounds.Y; break;
                                    case System.Drawing.StringAlignment.Center:
                                        textBounds.Y = innerBounds.Y + (innerBounds.Height - textSize.Height)/2; break;
                                    case System.Drawing.StringAlignment.Far:
                                        textBounds.Y = innerBounds.Y + innerBounds.Height - textSize.Height; break;
                                }

                                // Any part of the text outside the visible section area counts as
                                // hidden.
                                if (!rect.Contains(textBounds)) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        private void InvalidateCell(int rowIndex, int colIndex)
        {
            // GetCellBounds takes a display order, so the column index is mapped to its order
            // first.
            this.Invalidate(this.GetCellBounds(rowIndex, this.GetColOrder(colIndex), false));
        }

        private void InvalidateRow(int rowIndex)
        {
            // When any vertically merged cells exist, a cell in this row may span other rows. If a
            // scanned cell's SpanRows is not 1, the whole control is repainted instead of a single
            // strip.
            if (this.fMergedCellCountVert > 0) {
                for (int colOrder = 1; colOrder < this.fColCount; ++colOrder) {
                    // The loop scans column orders from 1 to fColCount - 1, mapping each to its
                    // column index through fColIdxFromOrd.
                    if (this.GetCellDataInternal(rowIndex, this.fColIdxFromOrd[colOrder]).SpanRows != 1) {
                        this.Invalidate();
                        return;
                    }
                }
            }
            int locY = this.RowToY(rowIndex);
            int cellsH = this.GetRowDataInternal(rowIndex).Height;
            // Otherwise only a full-width strip at the row's Y position and row height is
            // repainted.
            this.Invalidate(new System.Drawing.Rectangle(0, locY, this.Width, cellsH));
        }

        /// <summary>
        /// Produces the final back color, fore color and font for a cell, ignoring selection
        /// colors. Static style values come first, and the section's dynamic formatting hook may
        /// replace any of them through the ref parameters.
        /// </summary>
        private void GetUniCellFormattingNoSelected(iGGridSection gridSection, int rowIndex, int colIndex,
                                                    iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle,
                                                    iGControlState state, bool isEven, bool isOdd, bool cellSelected, bool rowSelected,
                                                    out System.Drawing.Color backColor, out System.Drawing.Color foreColor, out System.Drawing.Font font)
        {
            backColor = this.GetUniCellBackColorNoDynamicNoSelected(gridSection, cellStyle, rowStyle, colStyle, isEven, isOdd);
            foreColor = this.GetUniCellForeColorNoDynamicNoSelected(gridSection, cellStyle, rowStyle, colStyle, state);
            font = this.GetUniCellFontNoDynamic(gridSection, cellStyle, rowStyle, colStyle);
            switch (gridSection)
            {
                case iGGridSection.Header:
                    this.DoColHdrDynamicFormatting(rowIndex, colIndex, state, ref backColor, ref foreColor, ref font);
                    break;
                case iGGridSection.Cells:
                    // A row index of -1 skips the per-cell dynamic formatting hook, so only the
                    // static style values apply.
                    if (rowIndex != -1) {
                        this.DoCellDynamicFormatting(rowIndex, colIndex, cellSelected, rowSelected, ref backColor, ref foreColor, ref font);
                    }
                    break;
                case iGGridSection.Footer:
                    this.DoFooterCellDynamicFormatting(rowIndex, colIndex, ref backColor, ref foreColor, ref font);
                    break;
            }
            // Adjust for printing.
            if (this.fAdjustDrawingForPrinter) {
                // Only fonts in physical units are converted. Pixel, World and Display fonts pass
                // through unchanged.
                switch (font.Unit)
                {
                    case System.Drawing.GraphicsUnit.Point:
                    case System.Drawing.GraphicsUnit.Inch:
                    case System.Drawing.GraphicsUnit.Document:
                    case System.Drawing.GraphicsUnit.Millimeter:
                        System.Drawing.Font printerFont;
                        if (!this.fPixelFontsForPrinting.TryGetValue(font, out printerFont)) {
                            // Converts points to pixels at the drawing DPI: a 9 pt font at DpiY 96
                            // becomes 9 * 96 / 72 = 12 px. Results are cached per source font, so
                            // each distinct font is built once and reused.
                            printerFont = new System.Drawing.Font(font.Name, (font.SizeInPoints * iGDrawGridItem.DpiY) / 72, font.Style,
                                                                  System.Drawing.GraphicsUnit.Pixel, font.GdiCharSet, font.GdiVerticalFont);
                            this.fPixelFontsForPrinting.Add(font, printerFont);
                        }
                        font = printerFont;
                        break;
                }
            }
        }

        /// <summary>
        /// This and the next two methods each run the full formatting pipeline, including the
        /// dynamic hooks, and keep only one output. Asking for all three values triggers the hooks
        /// three times.
        /// </summary>
        internal System.Drawing.Color GetUniCellBackColorNoSelected(iGGridSection gridSection, int rowIndex, int colIndex,
                                                                    iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle,
                                                                    iGControlState state, bool isEven, bool isOdd, bool cellSelected, bool rowSelected)
        {
            System.Drawing.Color backColor, foreColor;
            System.Drawing.Font font;
            this.GetUniCellFormattingNoSelected(gridSection, rowIndex, colIndex, cellStyle, rowStyle, colStyle,
                                                state, isEven, isOdd, cellSelected, rowSelected, out backColor, out foreColor, out font);
            return backColor;
        }

        internal System.Drawing.Color GetUniCellForeColorNoSelected(iGGridSection gridSection, int rowIndex, int colIndex,
                                                                    iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle,
                                                                    iGControlState state, bool isEven, bool isOdd, bool cellSelected, bool rowSelected)
        {
            System.Drawing.Color backColor, foreColor;
            System.Drawing.Font font;
            this.GetUniCellFormattingNoSelected(gridSection, rowIndex, colIndex, cellStyle, rowStyle, colStyle,
                                                state, isEven, isOdd, cellSelected, rowSelected, out backColor, out foreColor, out font);
            return foreColor;
        }

        internal System.Drawing.Font GetUniCellFont(iGGridSection gridSection, int rowIndex, int colIndex,
                                                    iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle,
                                                    iGControlState state, bool isEven, bool isOdd, bool cellSelected, bool rowSelected)
        {
            System.Drawing.Color backColor, foreColor;
            System.Drawing.Font font;
            this.GetUniCellFormattingNoSelected(gridSection, rowIndex, colIndex, cellStyle, rowStyle, colStyle,
                                                state, isEven, isOdd, cellSelected, rowSelected, out backColor, out foreColor, out font);
            return font;
        }

        /// <summary>
        /// Resolves the back color from the styles. Body cells with no style color take the even or
        /// odd row color when set. Footer cells take the footer default. Header cells may return
        /// Color.Empty.
        /// </summary>
        internal System.Drawing.Color GetUniCellBackColorNoDynamicNoSelected(iGGridSection gridSection, iGStyleBase cellStyle, iGStyleBase rowStyle,
                                                                             iGStyleBase colStyle, bool isEven, bool isOdd)
        {
            System.Drawing.Color backColor = this.GetPropFromStyles_BackColor(cellStyle, rowStyle, colStyle);
            switch (gridSection)
            {
                case iGGridSection.Cells:
                    if (backColor.IsEmpty) {
                        // isEven is tested first, so if a caller passes both flags true, the
                        // even-row color wins.
                        if (isEven) {
                            if (!this.fBackColorEvenRows.IsEmpty) {
                                backColor = this.fBackColorEvenRows;
                            }
                        }
                        else if (isOdd) {
                            if (!this.fBackColorOddRows.IsEmpty) {
                                backColor = this.fBackColorOddRows;
                            }
                        }
                    }
                    break;
                case iGGridSection.Footer:
                    if (backColor.IsEmpty) {
                        backColor = this.GetFooterBackColor();
                    }
                    break;
                case iGGridSection.Header:
                    break;
            }
            return backColor;
        }

        /// <summary>
        /// Overrides the fore color with the first non-empty selection color in priority order:
        /// current cell, then selected cell, then selected row's own color, then the selected-cells
        /// color reused for a selected row. Focus decides between the active and inactive variant.
        /// Disabled cells and cells matching none of these keep their color.
        /// </summary>
        private void AdjustCellForeColorWithSelColors(ref System.Drawing.Color cellForeColor, bool isCurCell, bool isCellSelected, bool isRowSelected,
                                                      bool isEnabled, bool drawAsFocused)
        {
            if (!isEnabled) {
                return;
            }

            if (isCurCell && drawAsFocused && !this.fCurCellForeColor.IsEmpty) {
                // Current cell when active.
                cellForeColor = this.fCurCellForeColor;
            }
            else if (isCurCell && !drawAsFocused && !this.fCurCellForeColorNoFocus.IsEmpty) {
                // Current cell when inactive.
                cellForeColor = this.fCurCellForeColorNoFocus;
            }
            else if (isCellSelected && drawAsFocused && !this.fSelCellsForeColor.IsEmpty) {
                // Cells selection when active.
                cellForeColor = this.fSelCellsForeColor;
            }
            else if (isCellSelected && !drawAsFocused && !this.fSelCellsForeColorNoFocus.IsEmpty) {
                // Cells selection when inactive.
                cellForeColor = this.fSelCellsForeColorNoFocus;
            }
            else if (isRowSelected && drawAsFocused && !this.fSelRowsForeColor.IsEmpty) {
                // Rows selection when active.
                cellForeColor = this.fSelRowsForeColor;
            }
            else if (isRowSelected && !drawAsFocused && !this.fSelRowsForeColorNoFocus.IsEmpty) {
                // Rows selection when inactive.
                cellForeColor = this.fSelRowsForeColorNoFocus;
            }
            else if (isRowSelected && drawAsFocused && !this.fSelCellsForeColor.IsEmpty) {
                // Rows selection without own color when active.
                cellForeColor = this.fSelCellsForeColor;
            }
            else if (isRowSelected && !drawAsFocused && !this.fSelCellsForeColorNoFocus.IsEmpty) {
                // Rows selection without own color when inactive.
                cellForeColor = this.fSelCellsForeColorNoFocus;
            }
        }

        /// <summary>
        /// The disabled color wins over any style. A hot or pressed header uses the hot-track color
        /// only when the Text hot-track flag is set. Otherwise the style color applies, or, when it
        /// is empty, the section default.
        /// </summary>
        private System.Drawing.Color GetUniCellForeColorNoDynamicNoSelected(iGGridSection gridSection, iGStyleBase cellStyle, iGStyleBase rowStyle,
                                                                            iGStyleBase colStyle, iGControlState state)
        {
            if (state == iGControlState.Disabled) {
                return this.fForeColorDisabled;
            }
            else if (gridSection == iGGridSection.Header && (state == iGControlState.Hot || state == iGControlState.Pressed) &&
                     this.IsHeaderHotTrackFlagSet(iGHdrHotTrackFlags.Text)) {
                return this.fHeaderHotTrackForeColor;
            }
            else {
                System.Drawing.Color foreColor = this.GetPropFromStyles_ForeColor(cellStyle, rowStyle, colStyle);
                if (foreColor.IsEmpty)
                    switch (gridSection)
                    {
                        case iGGridSection.Header:
                            foreColor = this.fHeaderForeColor; break;
                        case iGGridSection.Cells:
                            foreColor = this.ForeColor; break;
                        case iGGridSection.Footer:
                            foreColor = this.GetFooterForeColor(); break;
                    }
                return foreColor;
            }
        }

        /// <summary>
        /// A style font of null falls back to the header font, the control's Font or the footer
        /// font, depending on the section.
        /// </summary>
        private System.Drawing.Font GetUniCellFontNoDynamic(iGGridSection gridSection, iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle)
        {
            System.Drawing.Font font = this.GetPropFromStyles_Font(cellStyle, rowStyle, colStyle);
            if (font == null)
                switch (gridSection)
                {
                    case iGGridSection.Header:
                        font = this.GetHeaderFont(); break;
                    case iGGridSection.Cells:
                        font = this.Font; break;
                    case iGGridSection.Footer:
                        font = this.GetFooterFont(); break;
                }
            return font;
        }

        /// <summary>
        /// Casts the grid's flag enum to the drawing enum after toggling the bit with value 4096. A
        /// value with that bit set comes out with it cleared and vice versa; all other bits pass
        /// through unchanged.
        /// </summary>
        private static System.Drawing.StringFormatFlags ToStringFormatFlags(iGStringFormatFlags value) {
            return (System.Drawing.StringFormatFlags)((int)value ^ 4096);
        }

        /// <summary>
        /// Builds a new StringFormat from the resolved alignment, format flags and trimming, then
        /// lets the dynamic hooks change it. The caller owns the result and must dispose it.
        /// </summary>
        private System.Drawing.StringFormat GetUniCellStringFormat(iGGridSection gridSection, int rowIndex, int colIndex,
                                                                   iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle)
        {
            System.Drawing.StringFormat ret = new System.Drawing.StringFormat();

            // We need horizontal / vertical aligment and trimming.
            if (cellStyle == null || cellStyle.fNotSetTextAlignment) {
                if (rowStyle == null || rowStyle.fNotSetTextAlignment) {
                    if (colStyle.fNotSetTextAlignment) {
                        ret.Alignment = System.Drawing.StringAlignment.Near;
                        ret.LineAlignment = System.Drawing.StringAlignment.Center;
                    }
                    else {
                        ret.Alignment = colStyle.fTextHAlign;
                        ret.LineAlignment = colStyle.fTextVAlign;
                    }
                }
                else {
                    ret.Alignment = rowStyle.fTextHAlign;
                    ret.LineAlignment = rowStyle.fTextVAlign;
                }
            }
            else {
                ret.Alignment = cellStyle.fTextHAlign;
                ret.LineAlignment = cellStyle.fTextVAlign;
            }

            if (cellStyle == null || cellStyle.TextFormatFlags == iGStringFormatFlags.NotSet) {
                if (rowStyle == null || rowStyle.TextFormatFlags == iGStringFormatFlags.NotSet) {
                    if (colStyle.TextFormatFlags == iGStringFormatFlags.NotSet) {
                        ret.FormatFlags = iGrid.ToStringFormatFlags(iGStringFormatFlags.None);
                    }
                    else {
                        ret.FormatFlags = iGrid.ToStringFormatFlags(colStyle.TextFormatFlags);
                    }
                }
                else {
                    ret.FormatFlags = iGrid.ToStringFormatFlags(rowStyle.TextFormatFlags);
                }
            }
            else {
                ret.FormatFlags = iGrid.ToStringFormatFlags(cellStyle.TextFormatFlags);
            }

            // Trimming defaults to EllipsisCharacter when no style sets it. Set values are cast
            // straight to StringTrimming, so the grid enum's values must match it.
            if (cellStyle == null || cellStyle.TextTrimming == iGStringTrimming.NotSet) {
                if (rowStyle == null || rowStyle.TextTrimming == iGStringTrimming.NotSet) {
                    if (colStyle.TextTrimming == iGStringTrimming.NotSet) {
                        ret.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
                    }
                    else {
                        ret.Trimming = (System.Drawing.StringTrimming)colStyle.TextTrimming;
                    }
                }
                else {
                    ret.Trimming = (System.Drawing.StringTrimming)rowStyle.TextTrimming;
                }
            }
            else {
                ret.Trimming = (System.Drawing.StringTrimming)cellStyle.TextTrimming;
            }

            switch (gridSection)
            {
                case iGGridSection.Cells:
                    // As with formatting, row index -1 skips the per-cell hook. Header cells have
                    // no string format hook.
                    if (rowIndex != -1) {
                        this.DoCellDynamicStringFormat(rowIndex, colIndex, ref ret);
                    }
                    break;
                case iGGridSection.Footer:
                    this.DoFooterCellDynamicStringFormat(rowIndex, colIndex, ref ret);
                    break;
            }

            return ret;
        }
        /// <summary>
        /// Unlike the other resolvers, this one accepts a null colStyle and then returns
        /// Color.Empty when the cell and row styles don't set a color.
        /// </summary>
        private System.Drawing.Color GetPropFromStyles_BackColor(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.BackColor.IsEmpty) {
                if (rowStyle == null || rowStyle.BackColor.IsEmpty) {
                    return colStyle == null ? Color.Empty : colStyle.BackColor;
                }
                else {
                    return rowStyle.BackColor;
                }
            }
            else {
                return cellStyle.BackColor;
            }
        }

        /// <summary>
        /// Color.Empty counts as unset, so a cell or row style has to set a non-empty color to
        /// override the column. The column value is returned as is, even if it is empty.
        /// </summary>
        private System.Drawing.Color GetPropFromStyles_ForeColor(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.ForeColor.IsEmpty) {
                if (rowStyle == null || rowStyle.ForeColor.IsEmpty) {
                    return colStyle.ForeColor;
                }
                else {
                    return rowStyle.ForeColor;
                }
            }
            else {
                return cellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Null counts as unset, and the column style's font, possibly null, is the last resort.
        /// GetUniCellFontNoDynamic supplies the section default after that.
        /// </summary>
        private System.Drawing.Font GetPropFromStyles_Font(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.Font == null) {
                if (rowStyle == null || rowStyle.Font == null) {
                    return colStyle.Font;
                }
                else {
                    return rowStyle.Font;
                }
            }
            else {
                return cellStyle.Font;
            }
        }

        /// <summary>
        /// Same null-means-unset chain as the font resolver; the column's format string may itself
        /// be null.
        /// </summary>
        private string GetPropFromStyles_FormatString(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.FormatString == null) {
                if (rowStyle == null || rowStyle.FormatString == null) {
                    return colStyle.FormatString;
                }
                else {
                    return rowStyle.FormatString;
                }
            }
            else {
                return cellStyle.FormatString;
            }
        }

        /// <summary>
        /// Null-means-unset chain for the format provider, ending at the column style.
        /// </summary>
        private IFormatProvider GetPropFromStyles_FormatProvider(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.FormatProvider == null) {
                if (rowStyle == null || rowStyle.FormatProvider == null) {
                    return colStyle.FormatProvider;
                }
                else {
                    return rowStyle.FormatProvider;
                }
            }
            else {
                return cellStyle.FormatProvider;
            }
        }

        /// <summary>
        /// Works only on full cell styles, not the base style type. A null ValueType falls through
        /// to the next style.
        /// </summary>
        private Type GetPropFromStyles_ValueType(iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle) {
            if (cellStyle == null || cellStyle.ValueType == null) {
                if (rowStyle == null || rowStyle.ValueType == null) {
                    return colStyle.ValueType;
                }
                else {
                    return rowStyle.ValueType;
                }
            }
            else {
                return cellStyle.ValueType;
            }
        }

        /// <summary>
        /// NotSet falls through level by level, and when even the column leaves it unset the result
        /// is Null.
        /// </summary>
        private iGEmptyStringAs GetPropFromStyles_EmptyStringAs(iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle) {
            if (cellStyle == null || cellStyle.EmptyStringAs == iGEmptyStringAs.NotSet) {
                if (rowStyle == null || rowStyle.EmptyStringAs == iGEmptyStringAs.NotSet) {
                    if (colStyle.EmptyStringAs == iGEmptyStringAs.NotSet) {
                        return iGEmptyStringAs.Null;
                    }
                    else {
                        return colStyle.EmptyStringAs;
                    }
                }
                else {
                    return rowStyle.EmptyStringAs;
                }
            }
            else {
                return cellStyle.EmptyStringAs;
            }
        }

        /// <summary>
        /// Uses the same fNotSetTextAlignment test as the string format builder. The MiddleLeft
        /// default matches the Near and Center defaults used there.
        /// </summary>
        internal iGContentAlignment GetPropFromStyles_TextAlign(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.fNotSetTextAlignment) {
                if (rowStyle == null || rowStyle.fNotSetTextAlignment) {
                    if (colStyle.fNotSetTextAlignment) {
                        return iGContentAlignment.MiddleLeft;
                    }
                    else {
                        return colStyle.TextAlign;
                    }
                }
                else {
                    return rowStyle.TextAlign;
                }
            }
            else {
                return cellStyle.TextAlign;
            }
        }

        /// <summary>
        /// Horizontal part of the alignment chain; it defaults to Near, matching
        /// GetUniCellStringFormat.
        /// </summary>
        private System.Drawing.StringAlignment GetPropFromStyles_TextHAlign(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.fNotSetTextAlignment) {
                if (rowStyle == null || rowStyle.fNotSetTextAlignment) {
                    if (colStyle.fNotSetTextAlignment) {
                        return System.Drawing.StringAlignment.Near;
                    }
                    else {
                        return colStyle.fTextHAlign;
                    }
                }
                else {
                    return rowStyle.fTextHAlign;
                }
            }
            else {
                return cellStyle.fTextHAlign;
            }
        }

        /// <summary>
        /// Vertical part of the alignment chain; it defaults to Center, matching
        /// GetUniCellStringFormat.
        /// </summary>
        private System.Drawing.StringAlignment GetPropFromStyles_TextVAlign(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.fNotSetTextAlignment) {
                if (rowStyle == null || rowStyle.fNotSetTextAlignment) {
                    if (colStyle.fNotSetTextAlignment) {
                        return System.Drawing.StringAlignment.Center;
                    }
                    else {
                        return colStyle.fTextVAlign;
                    }
                }
                else {
                    return rowStyle.fTextVAlign;
                }
            }
            else {
                return cellStyle.fTextVAlign;
            }
        }

        /// <summary>
        /// A null editor falls through, ending at the column style's editor, which may itself be
        /// null.
        /// </summary>
        private iGCellEditorBase GetPropFromStyles_CustomEditor(iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle) {
            if (cellStyle == null || cellStyle.CustomEditor == null) {
                if (rowStyle == null || rowStyle.CustomEditor == null) {
                    return colStyle.CustomEditor;
                }
                else {
                    return rowStyle.CustomEditor;
                }
            }
            else {
                return cellStyle.CustomEditor;
            }
        }

        /// <summary>
        /// There is no unset value for this property: the first style object that exists wins,
        /// whatever its value. A cell style with MaxInputLength 0 overrides a row style's 50.
        /// </summary>
        private int GetPropFromStyles_MaxInputLength(iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle) {
            if (cellStyle == null) {
                if (rowStyle == null)
                    return colStyle.MaxInputLength;
                else
                    return rowStyle.MaxInputLength;
            }
            else
                return cellStyle.MaxInputLength;
        }

        /// <summary>
        /// Resolves each of the four sides on its own against the not-set indent. A cell can
        /// override only the left side while the right side still comes from the column. Sides
        /// unset everywhere take the cSuperIndent value.
        /// </summary>
        internal iGIndent GetPropFromStyles_ContentIndent(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            iGIndent result = new iGIndent();

            if (cellStyle == null || cellStyle.ContentIndent.fLeft == iGIndent.fNotSetIndent.fLeft) {
                if (rowStyle == null || rowStyle.ContentIndent.fLeft == iGIndent.fNotSetIndent.fLeft) {
                    if (colStyle.ContentIndent.fLeft == iGIndent.fNotSetIndent.fLeft) {
                        result.fLeft = iGStyleBase.cSuperIndent.fLeft;
                    }
                    else {
                        result.fLeft = colStyle.ContentIndent.fLeft;
                    }
                }
                else {
                    result.fLeft = rowStyle.ContentIndent.fLeft;
                }
            }
            else {
                result.fLeft = cellStyle.ContentIndent.fLeft;
            }

            if (cellStyle == null || cellStyle.ContentIndent.fRight == iGIndent.fNotSetIndent.fRight) {
                if (rowStyle == null || rowStyle.ContentIndent.fRight == iGIndent.fNotSetIndent.fRight) {
                    if (colStyle.ContentIndent.fRight == iGIndent.fNotSetIndent.fRight) {
                        result.fRight = iGStyleBase.cSuperIndent.fRight;
                    }
                    else {
                        result.fRight = colStyle.ContentIndent.fRight;
                    }
                }
                else {
                    result.fRight = rowStyle.ContentIndent.fRight;
                }
            }
            else {
                result.fRight = cellStyle.ContentIndent.fRight;
            }

            if (cellStyle == null || cellStyle.ContentIndent.fTop == iGIndent.fNotSetIndent.fTop) {
                if (rowStyle == null || rowStyle.ContentIndent.fTop == iGIndent.fNotSetIndent.fTop) {
                    if (colStyle.ContentIndent.fTop == iGIndent.fNotSetIndent.fTop) {
                        result.fTop = iGStyleBase.cSuperIndent.fTop;
                    }
                    else {
                        result.fTop = colStyle.ContentIndent.fTop;
                    }
                }
                else {
                    result.fTop = rowStyle.ContentIndent.fTop;
                }
            }
            else {
                result.fTop = cellStyle.ContentIndent.fTop;
            }

            if (cellStyle == null || cellStyle.ContentIndent.fBottom == iGIndent.fNotSetIndent.fBottom) {
                if (rowStyle == null || rowStyle.ContentIndent.fBottom == iGIndent.fNotSetIndent.fBottom) {
                    if (colStyle.ContentIndent.fBottom == iGIndent.fNotSetIndent.fBottom) {
                        result.fBottom = iGStyleBase.cSuperIndent.fBottom;
                    }
                    else {
                        result.fBottom = colStyle.ContentIndent.fBottom;
                    }
                }
                else {
                    result.fBottom = rowStyle.ContentIndent.fBottom;
                }
            }
            else {
                result.fBottom = cellStyle.ContentIndent.fBottom;
            }
            return result;
        }

        /// <summary>
        /// NotSet falls through the chain; the default is Horizontally when no style sets a
        /// position.
        /// </summary>
        internal iGTextPosToImage GetPropFromStyles_TextPosToImage(iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle) {
            if (cellStyle == null || cellStyle.TextPosToImage == iGTextPosToImage.NotSet) {
                if (rowStyle == null || rowStyle.TextPosToImage == iGTextPosToImage.NotSet) {
                    if (colStyle.TextPosToImage == iGTextPosToImage.NotSet) {
                        return iGTextPosToImage.Horizontally;
                    }
                    else {
                        return colStyle.TextPosToImage;
                    }
                }
                else {
                    return rowStyle.TextPosToImage;
                }
            }
            else {
                return cellStyle.TextPosToImage;
            }
        } 
        #endregion
    }
}
