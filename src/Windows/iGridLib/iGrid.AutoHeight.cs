/*
 * Computes the auto-fit heights of header rows, footer rows and body rows, and the width or height
 * of a single cell's contents including its indents. The two measuring helpers resolve draw type,
 * indents, cell buttons and the sort indicator from the cell, row and column styles. They then
 * take the content size either from a custom-draw event (when the Foreground custom-draw flag is
 * set) or from measuring the image and text. The row-level methods walk columns in display order
 * and skip cells that span into a neighbouring row. They sum the widths of the visible columns a
 * cell spans to get its available width, measure it, add the horizontal grid line and keep the
 * tallest result before setting the row height. Each row method creates its own Graphics from
 * CreateGraphics and disposes it when it finishes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using MSG = System.Windows.Forms.Message;
using VisualStyles = System.Windows.Forms.VisualStyles;

using EvteRio.Windows.iGridLib;

namespace EvteRio.Windows.iGridLib
{
	/// <summary>
	/// A windows control that displays rows and columns of data allowing cells to be edited.
	/// </summary>
	public partial class iGrid : Control, ISupportInitialize
	{
		#region Merged code for both contents width and height calculated from column (or in this case footer)

		/// <summary>
		/// Returns the content width plus left and right indents, the sort indicator width and,
		/// when includeCellButtons is set, the cell buttons width; a negative total is clamped to
		/// zero.
		/// </summary>
		private int GetUniCellContentsWithIndentsWidth(
			iGGridSection gridSection,
			Graphics g, Font font, int availableHeight,
			object cellDataValue, object cellDataAuxValue, int cellDataImageIndex,
			int rowIndex, int colIndex,
			iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle, IiGControlPaint headerControlPaint,
			int sortIndex, bool isColHdrInGroupBox,bool includeCellButtons)
		{
			int res = 0; // Content width including indents.
			iGCellDrawType drawType = GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle);
			iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellStyle, rowStyle, colStyle);
			iGCellDrawFlags drawFlags = GetPropFromStyles_DrawFlags(cellStyle, rowStyle, colStyle);
			IiGDropDownControl dropDownControl = GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle);
			IiGControlPaint controlPaint = GetGridSectionControlPaint(gridSection);
			iGIndent contentIndent = GetPropFromStyles_ContentIndent(cellStyle, rowStyle, colStyle);
			// When the resolved custom-draw flags include Foreground, the content width comes from
			// the section's GetWidth event instead of from measuring.
			bool customDrawWidth = (GetPropFromStyles_CustomDrawFlags( cellStyle, rowStyle, colStyle ) & iGCustomDrawFlags.Foreground) != 0;
			int cellButtonsWidth = 0;
			int cellButtonsHeight = 0;
			// Buttons are measured only on request; otherwise cellButtonsWidth stays 0 and adds
			// nothing at the end. The height output is not used by this method.
			if ( includeCellButtons ) {
				MeasureCellButtons( gridSection, drawType,drawTypeFlags, dropDownControl, isColHdrInGroupBox, ref cellButtonsHeight, ref cellButtonsWidth );
			}
			// Only header cells get a measured sort indicator; the other sections keep this
			// default-constructed value, which is still added at the end.
			SortInfoParams sortInfoParams = new SortInfoParams();
			if (gridSection == iGGridSection.Header) {
				sortInfoParams = GetSortInfoParams(g, sortIndex, headerControlPaint, font, (iGColHdrStyle)cellStyle, (iGColHdrStyle)colStyle, isColHdrInGroupBox, false);
			}
			// The vertical indents are removed before measuring, e.g. availableHeight 20 with top
			// 2 and bottom 3 leaves 15 for the event or the text measurement.
			int availableContentHeight = availableHeight - contentIndent.fTop - contentIndent.fBottom;
			if (customDrawWidth) {
				int customDrawColIndex = colIndex - 1;
				// A grid section other than the three handled here leaves res at 0, so only the
				// buttons, sort indicator and indents make up the width.
				switch (gridSection) {
					case iGGridSection.Header:
						iGCustomDrawColHdrGetWidthEventArgs eGetColHdrWidth = new iGCustomDrawColHdrGetWidthEventArgs(rowIndex, customDrawColIndex, availableContentHeight);
						OnCustomDrawColHdrGetWidth(eGetColHdrWidth);
						// The handler's Width is taken as is; a negative value is clamped to zero
						// further down only if the other terms do not offset it.
						res = eGetColHdrWidth.Width;
						break;
					case iGGridSection.Cells:
						iGCustomDrawCellGetWidthEventArgs eGetCellWidth = new iGCustomDrawCellGetWidthEventArgs(rowIndex, customDrawColIndex, availableContentHeight);
						OnCustomDrawCellGetWidth(eGetCellWidth);
						res = eGetCellWidth.Width;
						break;
					case iGGridSection.Footer:
						iGCustomDrawFooterCellGetWidthEventArgs eGetFooterCellWidth = new iGCustomDrawFooterCellGetWidthEventArgs(rowIndex, customDrawColIndex, availableContentHeight);
						OnCustomDrawFooterCellGetWidth(eGetFooterCellWidth);
						res = eGetFooterCellWidth.Width;
						break;
				}
			} else {
				// Check cells are sized by the full check box glyph of the section's control
				// paint; text and images are not measured.
				if (drawType == iGCellDrawType.Check) {
					res = GetCheckBoxFullSize(controlPaint).Width;
				} else {
					iGCellContents uniCellContents = GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle, drawType, drawTypeFlags, drawFlags, dropDownControl);
					res = GetImageAndTextWidth(gridSection, g, uniCellContents, rowIndex, colIndex, font, cellStyle, rowStyle, colStyle, availableContentHeight);
				}
			}
			// Example: contents 40, buttons 16, sort indicator 10 and indents 2 + 2 give 70.
			res += cellButtonsWidth + sortInfoParams.WholeSize.Width + contentIndent.fLeft + contentIndent.fRight;
			if (res <= 0) {
				res = 0;
			}
			return res;
		}

		/// <summary>
		/// Returns the tallest of the cell buttons, the optional X button, the sort indicator and
		/// the contents, plus the top and bottom indents. A rowIndex of -1 marks a probe without a
		/// real row: colIndex stays -1 and the contents are built from the passed value alone.
		/// </summary>
		private int GetUniCellContentsWithIndentsHeight(
			iGGridSection gridSection,
			Graphics g, int rowIndex, int colOrder, Font font, int availableWidth,
			object cellDataValue, object cellDataAuxValue, int cellDataImageIndex,
			iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle, IiGControlPaint headerControlPaint,
			int sortIndex, bool virtualXButton, bool atLeastOneTextRow)
		{
			int res = 0; // Content height including indents.
			int colIndex = -1;
			// colOrder is int.MinValue when called from GetPreferredContentsWithIndentsHeight, so
			// fColIdxFromOrd is indexed only for a real row.
			if (rowIndex != -1) {
				colIndex = fColIdxFromOrd[colOrder];
			}

			iGCellDrawType drawType = GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle);
			iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellStyle, rowStyle, colStyle);
			iGCellDrawFlags drawFlags = GetPropFromStyles_DrawFlags(cellStyle, rowStyle, colStyle);
			IiGControlPaint controlPaint = GetGridSectionControlPaint(gridSection);
			IiGDropDownControl dropDownControl = GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle);
			iGIndent contentIndent = GetPropFromStyles_ContentIndent(cellStyle, rowStyle, colStyle);
			bool customDrawHeight = (GetPropFromStyles_CustomDrawFlags( cellStyle, rowStyle, colStyle ) & iGCustomDrawFlags.Foreground) != 0;

			// Get the cell buttons' height.
			int cellButtonsHeight = 0;
			int cellButtonsWidth = 0;
			// Buttons are always measured here (group-box flag false), and their width also
			// shrinks the width left for the contents below.
			MeasureCellButtons( gridSection, drawType,drawTypeFlags, dropDownControl, false, ref cellButtonsHeight, ref cellButtonsWidth );
			if ( cellButtonsHeight > res ) {
				res = cellButtonsHeight;
			}
			// The X button is counted only when the caller asks for it and ShouldDrawXButton
			// agrees for this section.
			if (virtualXButton && ShouldDrawXButton(gridSection, true)) {
				Size xButtonFullSize = GetCellButtonSize();
				if (xButtonFullSize.Height > res) {
					res = xButtonFullSize.Height;
				}
			}

			SortInfoParams sortInfoParams = new SortInfoParams();
			if (gridSection == iGGridSection.Header) {
				sortInfoParams = GetSortInfoParams(g, sortIndex, headerControlPaint, font, (iGColHdrStyle)cellStyle, (iGColHdrStyle)colStyle, false, false);
			}
			if (sortInfoParams.WholeSize.Height > res) {
				res = sortInfoParams.WholeSize.Height;
			}
			int sortIndicatorAreaWidth = sortInfoParams.WholeSize.Width;
			// Example: availableWidth 100, sort indicator 12, buttons 16 and indents 2 + 2 leave
			// 68. The value is not clamped and can go negative for narrow columns.
			int availableContentWidth = availableWidth - sortIndicatorAreaWidth - cellButtonsWidth - contentIndent.fLeft - contentIndent.fRight;
			if (customDrawHeight) {
				// The event results are combined with Math.Max, so a handler cannot make the cell
				// shorter than its buttons or sort indicator.
				int customDrawColIndex = colIndex - 1;
				switch (gridSection) {
					case iGGridSection.Header:
						iGCustomDrawColHdrGetHeightEventArgs eGetColHdrHeight = new iGCustomDrawColHdrGetHeightEventArgs(rowIndex, customDrawColIndex, availableContentWidth);
						OnCustomDrawColHdrGetHeight(eGetColHdrHeight);
						res = Math.Max(eGetColHdrHeight.Height, res);
						break;
					case iGGridSection.Cells:
						iGCustomDrawCellGetHeightEventArgs eGetCellHeight = new iGCustomDrawCellGetHeightEventArgs(rowIndex, customDrawColIndex, availableContentWidth);
						OnCustomDrawCellGetHeight(eGetCellHeight);
						res = Math.Max(eGetCellHeight.Height, res);
						break;
					case iGGridSection.Footer:
						iGCustomDrawFooterCellGetHeightEventArgs eGetFooterCellHeight = new iGCustomDrawFooterCellGetHeightEventArgs(rowIndex, customDrawColIndex, availableContentWidth);
						OnCustomDrawFooterCellGetHeight(eGetFooterCellHeight);
						res = Math.Max(eGetFooterCellHeight.Height, res);
						break;
				}
			} else {
				if (drawType == iGCellDrawType.Check) {
					Size checkBoxFullSize = GetCheckBoxFullSize(controlPaint);
					if (checkBoxFullSize.Height > res) {
						res = checkBoxFullSize.Height;
					}
				} else {
					iGCellContents uniCellContents;
					// For a probe without a row, the contents are assembled directly: text from
					// ToString of the value (or null), the given image index with the section's
					// image list, both drawn, and CheckState Indeterminate.
					if (rowIndex == -1) {
						if (cellDataValue != null) {
							uniCellContents.Text = cellDataValue.ToString();
						} else {
							uniCellContents.Text = null;
						}
						uniCellContents.DrawText = true;
						uniCellContents.ImageIndex = cellDataImageIndex;
						uniCellContents.ImageList = GetUniCellImageList(gridSection, cellStyle, rowStyle, colStyle, drawType, dropDownControl);
						uniCellContents.DrawImage = true;
						uniCellContents.CheckState = CheckState.Indeterminate;
					} else {
						uniCellContents = GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle, drawType, drawTypeFlags, drawFlags, dropDownControl);
						// When text-based sizing is requested and a text-displaying cell is empty,
						// the placeholder "A" makes it measure as one line of text instead of
						// collapsing to the image or button height.
						if (atLeastOneTextRow && string.IsNullOrEmpty(uniCellContents.Text) && (GetPropFromStyles_DrawFlags(cellStyle, rowStyle, colStyle) & iGCellDrawFlags.DisplayText) != 0) {
							uniCellContents.Text = "A";
						}
					}
					int contentsHeight = GetImageAndTextHeight(gridSection, g, uniCellContents, rowIndex, colIndex, font, cellStyle, rowStyle, colStyle, availableContentWidth);
					if (contentsHeight > res) {
						res = contentsHeight;
					}
				}
			}
			// Indents are added after taking the maximum, so they pad the buttons and sort
			// indicator as well as the contents.
			res += contentIndent.fTop + contentIndent.fBottom;
			return res;
		}

		/// <summary>
		/// Measures a body cell using its normal-state font. It passes no header paint, sort index
		/// -1 and no X button to the shared height helper.
		/// </summary>
		private int GetCellContentsWithIndentsHeight(
			Graphics g, int rowIndex, int colOrder, int availableWidth,
			object cellDataValue, object cellDataAuxValue, int cellDataImageIndex,
			iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle, bool atLeastOneTextRow)
		{
			Font font = GetUniCellFont(iGGridSection.Cells, rowIndex, GetColIndex(colOrder), cellStyle, rowStyle, colStyle,
				iGControlState.Normal, false, false, false, false);
			return GetUniCellContentsWithIndentsHeight(iGGridSection.Cells, g, rowIndex, colOrder, font, availableWidth,
				cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle, null/* The cells can't use header
            style with sorting visual style*/, -1, false, atLeastOneTextRow);
		}

		/// <summary>
		/// Measures a hypothetical body cell with no cell style, the default row's cell style and
		/// the given column cell style. Row -1 and column order int.MinValue mark that no real cell
		/// exists, and int.MaxValue is passed as the available width so width does not limit the
		/// text.
		/// </summary>
		private int GetPreferredContentsWithIndentsHeight(Graphics grfx, iGCellStyle colCellStyle, string cellDataValue,
			int cellDataImageIndex)
		{
			iGCellStyle cellStyle = null;
			iGCellStyle rowStyle = fDefaultRow.CellStyle;
			Font font = GetUniCellFont(iGGridSection.Cells, -1, int.MinValue, cellStyle, rowStyle, colCellStyle,
				iGControlState.Normal, false, false, false, false);
			return GetUniCellContentsWithIndentsHeight(iGGridSection.Cells, grfx, -1, int.MinValue, font,
				int.MaxValue, cellDataValue, null, cellDataImageIndex,
				cellStyle, rowStyle, colCellStyle, null/* The cells can't use header
              style with sorting visual style*/, -1, false, false);
		}

		/// <summary>
		/// Estimates a row height from sample single-line text and/or the first image, taking the
		/// tallest result over the visible columns, then adds the horizontal grid line and the row
		/// header contribution.
		/// </summary>
		public int GetPreferredRowHeight(bool hasText, bool hasImage)
		{
			string cellText = null;
			if (hasText) {
				cellText = "Abc"; // It is assumed the text is single line. If it's being ellipsized or break-wrapped, isn't single line.
			}
			int cellImageIndex;
			if (hasImage) {
				// Index 0 requests the first image of the resolved image list; -1 means no image.
				cellImageIndex = 0;
			} else {
				cellImageIndex = -1;
			}

			using (Graphics g = CreateGraphics()) {
				int preferredHeight = 0;
				// With a single column the default column's cell style is measured; otherwise the
				// loop starts at order 1, so order 0 is not measured.
				if (fColCount == 1) {
					iGCellStyle colCellStyle = fDefaultCol.CellStyle;
					preferredHeight = GetPreferredContentsWithIndentsHeight(g, colCellStyle, cellText, cellImageIndex);
				} else {
					for (int colOrder = 1; colOrder < fColCount; colOrder++) {
						int colIndex = fColIdxFromOrd[colOrder];
						iGColData colData = fColDatas[colIndex];
						if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex)) {
							int colPreferredHeight = GetPreferredContentsWithIndentsHeight(g, colData.CellStyle,
								cellText, cellImageIndex);
							if (colPreferredHeight > preferredHeight) {
								preferredHeight = colPreferredHeight;
							}
						}
					}
				}
				// The grid line width is added once, after the maximum over the columns.
				preferredHeight += fHGridLinesStyle.Width;
				IncludeRowHdrHeightInAutoHeightRowResult(-1, ref preferredHeight, g);
				return preferredHeight;
			}
		}

		/// <summary>
		/// Fits every header row, going from the last row to the first.
		/// </summary>
		internal void AutoHeightHeader(bool adjustScrollBarsIfRedraw)
		{
			for (int i = fHeaderRowCount - 1; i >= 0; i--) {
				AutoHeightHeaderRow(i, adjustScrollBarsIfRedraw);
			}
		}

		/// <summary>
		/// Fits one header row. Headers that share their header index with the row above or below
		/// span several rows and are skipped. Each remaining header's width is summed over the
		/// visible columns it spans, and the tallest result plus paint indents becomes the row
		/// height.
		/// </summary>
		internal void AutoHeightHeaderRow(int rowIndex, bool adjustScrollBarsIfRedraw)
		{
			CheckHeaderRowIndex(rowIndex);
			using (Graphics dummyGraphics = CreateGraphics()) {
				int autoHeight = 0;
				IiGControlPaint headerControlPaint, comboControlPaint;
				iGIndent headerControlPaintIndent;
				bool headerHasBorder;
				bool comboRenderWithXPStyles;
				GetHeaderDrawParams(true, out headerControlPaint, out comboControlPaint, out headerControlPaintIndent, out headerHasBorder, out comboRenderWithXPStyles);

				// Used together with the row and column to work out the sort index drawn in each
				// header.
				int sortedNotGroupedColCount = GetSortedNotGroupedColCount();  // Internal.

				int hGridLineWidth = GetHeaderHGridLineWidth(rowIndex, headerHasBorder);

				int lastFrozenColOrder = GetLastVisibleFrozenColOrder();  // Internal.
				bool drawFrozenColsSeparatingLine = IsGridLineVisible(fFrozenColsSeparatingLineStyle, iGOrientation.Vertical);
				for (int i = 0; i < fColCount; i++) {
					int colIndex = fColIdxFromOrd[i];
					// fHeaderSpanMap is row-major, with fColCount entries per row indexed by
					// column index, e.g. row 1, 5 columns, column index 3 reads entry 8.
					int hdrIndex = fHeaderSpanMap[rowIndex * fColCount + colIndex];
					iGColData colData = fColDatas[colIndex];

					// A header that also occupies the next or previous row spans vertically and is
					// not measured for this row alone.
					if (rowIndex < fHeaderRowCount - 1 && fHeaderSpanMap[(rowIndex + 1) * fColCount + colIndex] == hdrIndex) {
						continue;
					}
					if (rowIndex > 0 && fHeaderSpanMap[(rowIndex - 1) * fColCount + colIndex] == hdrIndex) {
						continue;
					}

					int availableWidth;
					int colSpanBegin = i;
					int colSpanEnd;
					int spanWidth = 0;
					int visibleCols = 0;

					// Let's sum up the group-level widths too, since it looks better, if, for example, the button fits on only due to the fact that the
					// second column line starts at a level greater than 0. Although this might make the header with too much width for non-GroupBox header style,
					// let's not do that hair splitting, because the situation itself is quite exceptional for such cases as hGridLine = Collapsable or thick-3D.
					while (true) {
						// Walks consecutive column orders sharing hdrIndex and leaves i on the
						// last one, so the outer loop resumes after the span. Example: orders 2–4
						// share a header, widths 50, 60 and 70, with order 3 hidden, which gives
						// spanWidth 120, visibleCols 2 and i = 4.
						colSpanEnd = i;
						colIndex = fColIdxFromOrd[i];
						iGColData cData = fColDatas[colIndex];
						if (IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIndex)) {
							spanWidth += cData.Width;
							visibleCols++;
							if (IsFirstVisibleCol(i)) {
								// The first visible column also receives the extra width of the
								// group levels.
								spanWidth += GetGroupLevelsExtraWidth();
							}
						}
						// The span ends at the last column or when the next column order maps to a
						// different header index.
						if (i >= (fColCount - 1) || fHeaderSpanMap[rowIndex * fColCount + fColIdxFromOrd[i + 1]] != hdrIndex) {
							break;
						}
						++i;
					}
					// A span made only of hidden columns contributes nothing to the row height.
					if (visibleCols <= 0) {
						continue;
					}

					iGColHdrData hdrData = fColHdrs[hdrIndex];
					// Only the vertical grid line after the last spanned column is removed,
					// followed by the header paint's left and right indents.
					availableWidth = spanWidth - GetHeaderVGridLineWidth(colSpanEnd, drawFrozenColsSeparatingLine, lastFrozenColOrder, headerHasBorder);
					availableWidth -= (headerControlPaintIndent.fLeft + headerControlPaintIndent.fRight);
					Font font = GetUniCellFont(iGGridSection.Header, rowIndex, colIndex, hdrData.Style, null, colData.ColHdrStyle, iGControlState.Normal, false, false, false, false);
					int contentSortIndex = GetColHdrSortIndexForDrawing(rowIndex, colIndex, false, sortedNotGroupedColCount);

					#region MEASURING HEADER

					// The span's first column order is passed, and atLeastOneTextRow is true so
					// empty headers still measure as one text line.
					int contentsHeight = GetUniCellContentsWithIndentsHeight(iGGridSection.Header, dummyGraphics, rowIndex,
						colSpanBegin, font,
						availableWidth,
						hdrData.Value, null, hdrData.ImageIndex, hdrData.Style, null, colData.ColHdrStyle,
						headerControlPaint, contentSortIndex, true/*includeVirtButton invalid for col hdr*/,
						true/* To have always the autoheight depend on the text*/);

					#endregion

					// This row's horizontal grid line is added to every header before comparing
					// heights.
					contentsHeight += hGridLineWidth;
					if (contentsHeight > autoHeight) {
						autoHeight = contentsHeight;
					}
				}

				// When nothing was measured, the height falls back to the header font height plus
				// the super-indent and the grid line.
				if (autoHeight <= 0) {
					autoHeight = GetHeaderFont().Height + iGStyleBase.cSuperIndent.fTop + iGStyleBase.cSuperIndent.fBottom + hGridLineWidth;
				}
				// The header paint's vertical indents are added once for the whole row.
				autoHeight += headerControlPaintIndent.fTop + headerControlPaintIndent.fBottom;
				// Group-box column header widths are readjusted only when SetHeaderRowHeight
				// returns true for the first header row.
				if (SetHeaderRowHeight(rowIndex, autoHeight, adjustScrollBarsIfRedraw) && rowIndex == 0) {
					ReAdjustGroupBoxColHdrWidthsWhenRequired();
				}
			}
		}

		/// <summary>
		/// Footer rows are not fitted in design mode; otherwise they are fitted from first to last.
		/// </summary>
		internal void AutoHeightFooter(bool adjustScrollBarsIfRedraw)
		{
			if (DesignMode) {
				return;
			}

			for (int i = 0; i < fFooterRowCount; i++) {
				AutoHeightFooterRow(i, adjustScrollBarsIfRedraw);
			}
		}

		/// <summary>
		/// Fits one footer row with the same span rules as the header. Column order 0 is not
		/// visited, and no paint indent is applied. An empty result falls back to the footer font
		/// height.
		/// </summary>
		internal void AutoHeightFooterRow(int rowIndex, bool adjustScrollBarsIfRedraw)
		{
			CheckFooterRowIndex(rowIndex);
			using (Graphics dummyGraphics = CreateGraphics()) {
				int autoHeight = 0;
				int hGridLineWidth = GetFooterHGridLinesWidth(rowIndex);
				int lastFrozenColOrder = GetLastVisibleFrozenColOrder();  // Internal.
				int rowTextEndVisibleColOrder = GetRowTextEndVisibleColOrder();
				for (int i = 1; i < fColCount; i++) {
					int colIndex = fColIdxFromOrd[i];
					// fFooterSpanMap uses the same row-major layout as the header map: rowIndex *
					// fColCount + column index.
					int footerIndex = fFooterSpanMap[rowIndex * fColCount + colIndex];
					iGColData colData = fColDatas[colIndex];

					if (rowIndex < fFooterRowCount - 1 && fFooterSpanMap[(rowIndex + 1) * fColCount + colIndex] == footerIndex) {
						continue;
					}
					if (rowIndex > 0 && fFooterSpanMap[(rowIndex - 1) * fColCount + colIndex] == footerIndex) {
						continue;
					}

					iGFooterCellData footerData = fFooterCells[footerIndex];

					int colSpanBegin = i;
					int spanWidth = 0;
					int visibleCols = 0;

					// Let's sum up the group-level widths too, since it looks better, if, for example, the button fits on only due to the fact that the
					// second column line starts at a level greater than 0. Although this might make the header with too much width for non-GroupBox header style,
					// let's not do that hair splitting, because the situation itself is quite exceptional for such cases as hGridLine = Collapsable or thick-3D.
					while (true) {
						colIndex = fColIdxFromOrd[i];
						var cData = fColDatas[colIndex];
						// This visibility check passes an extra true argument that the header
						// version does not.
						if (IsColVisible(cData.Visible, cData.ShowWhenGrouped, colIndex, true)) {
							spanWidth += cData.Width;
							visibleCols++;
							if (IsFirstVisibleCol(i)) {
								spanWidth += GetGroupLevelsExtraWidth();
							}
						}
						if (i >= (fColCount - 1) || fFooterSpanMap[rowIndex * fColCount + fColIdxFromOrd[i + 1]] != footerIndex) {
							break;
						}
						++i;
					}
					// i now holds the last order of the span, so the grid line after the span's
					// final column is subtracted.
					int availableWidth = spanWidth - GetColVGridLineWidth(i, lastFrozenColOrder, iGColDisposition.Normal, false, rowTextEndVisibleColOrder);
					Font font = GetUniCellFont(iGGridSection.Footer, rowIndex, colIndex, footerData.Style, null, colData.CellStyle, iGControlState.Normal, false, false, false, false);
					// Spans made only of hidden columns are skipped after the width and font have
					// been worked out.
					if (visibleCols > 0) {
						int contentsHeight = GetUniCellContentsWithIndentsHeight(iGGridSection.Footer, dummyGraphics, rowIndex, colSpanBegin, font,
							availableWidth,
							footerData.Value, null, footerData.ImageIndex, footerData.Style, null, colData.CellStyle, null, -1, false, true);
						contentsHeight += hGridLineWidth;
						if (contentsHeight > autoHeight) {
							autoHeight = contentsHeight;
						}
					}
				}
				// Same fallback as the header: font height plus super-indent and grid line when
				// nothing was measured.
				if (autoHeight <= 0) {
					autoHeight = GetFooterFont().Height + iGStyleBase.cSuperIndent.fTop + iGStyleBase.cSuperIndent.fBottom + hGridLineWidth;
				}
				SetFooterRowHeight(rowIndex, autoHeight, adjustScrollBarsIfRedraw);
			}
		}

		#endregion

		#region Set all row heights

		/// <summary>
		/// Fits every body row from last to first inside BeginUpdate/EndUpdate; the finally block
		/// makes sure EndUpdate runs even if fitting a row throws.
		/// </summary>
		internal void AutoHeightRows()
		{
			BeginUpdate();
			try {
				for (int i = fRowCount - 1; i >= 0; i--) {
					AutoHeightRow(i);
				}
			} finally {
				EndUpdate();
			}
		}

		#endregion

		#region Set one row height

		/// <summary>
		/// Fits one body row and returns the height it set. If DoRequestRowResize declines, the
		/// current height is returned unchanged. Cell contents are measured only when
		/// fAutoHeightRowMode includes Cells; otherwise only the row header adds to a starting
		/// height of 0.
		/// </summary>
		internal int AutoHeightRow(int rowIndex)
		{
			CheckRowIndex(rowIndex);
			int minHeight, maxHeight;
			if (!DoRequestRowResize(rowIndex, out minHeight, out maxHeight))
				return GetRowDataInternal(rowIndex).Height;

			int autoHeight = 0;
			using (Graphics g = CreateGraphics()) {
				// Auto height for cell contents
				if ((fAutoHeightRowMode & iGAutoHeightRowMode.Cells) == iGAutoHeightRowMode.Cells) {
					int aboveRowTextAreaHeight = 0;
					bool isRowTextColPresent = IsRowTextDisplayed();
					int rowTextAreaWidth = 0;
					int lastFrozenRowIndex = GetLastVisibleFrozenRowIndex();  // Internal.
					int lastFrozenColOrder = GetLastVisibleFrozenColOrder();  // Internal.
					iGRowData rowData = GetRowDataInternal(rowIndex);
					int groupObjectColCount = GetGroupObjectColCount();
					int treeButtonXSpace = GetTreeButtonAreaWidth();
					int rowTextEndVisibleColOrder = GetRowTextEndVisibleColOrder();

					// A group row is measured from the cell at column index 0 with order 0, using
					// its bounds width less the vertical grid line. It is kept at least as tall as
					// the tree button plus twice fTreeButtonIndent (e.g. 9 + 2 × 2 = 13).
					if (IsGroupRow(rowData)) {
						int firstVisColIndex = 0;
						iGCellData firstVisColCellData = GetCellDataInternal(rowIndex, firstVisColIndex);
						iGColData firstVisColData = fColDatas[firstVisColIndex];
						int colOrderForLeftMostColMerging = 0; // The left-most col's order is 0, irrespective the tree col is specified or not.
						int availableWidth = GetCellBounds(rowIndex, firstVisColIndex, false).Width -
							GetColVGridLineWidth(colOrderForLeftMostColMerging, GetColDisposition(colOrderForLeftMostColMerging), true);
						autoHeight = GetCellContentsWithIndentsHeight(g, rowIndex,
							colOrderForLeftMostColMerging,
							availableWidth,
							firstVisColCellData.Value, firstVisColCellData.AuxValue,
							firstVisColCellData.ImageIndex, firstVisColCellData.Style,
							rowData.CellStyle, firstVisColData.CellStyle,
							true /* To have always the autoheight depend on the text*/);
						Size treeButtonFullSize = GetTreeButtonFullSize();
						autoHeight = Math.Max(autoHeight, treeButtonFullSize.Height + 2 * fTreeButtonIndent);
						autoHeight += GetCellHGridLineWidth(rowIndex, true, false, lastFrozenRowIndex);
					} else {
						// Stays true until the first measured column. When no tree column is
						// specified, that first column is treated as the tree column and loses the
						// tree button space.
						bool isFirstVisColIndexToBeUsedForFirstCol = true;
						bool nextVisRowIsGrp = IsNextVisibleRowGroup(rowIndex);
						for (int i = 0; i < fColCount; i++) {
							// Columns are visited in drawing order and mapped back to column order
							// and column index.
							int colOrder = DrawColOrderToColOrder(i);
							int colIndex = fColIdxFromOrd[colOrder];
							iGCellData cData = GetCellDataInternal(rowIndex, colIndex);
							// Cells with a span below 1 are covered by another cell's span and are
							// not measured themselves.
							if (cData.SpanCols < 1 || cData.SpanRows < 1) {
								continue;
							}
							iGColData colData = fColDatas[colIndex];
							iGColDisposition colDisposition = GetColDisposition(colOrder, isRowTextColPresent);
							bool visibleBeforeApplyingRowTextArea = IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex);
							// Auxiliary columns are never measured. The row text column is
							// measured even when its column is not visible by itself.
							if (colDisposition != iGColDisposition.Auxiliary &&
								 ((colDisposition == iGColDisposition.RowText) || visibleBeforeApplyingRowTextArea)) {
								int availableWidth;
								bool considerTreeColumn;
								if (IsTreeColSpecified()) {
									considerTreeColumn = IsTreeCol(colIndex);
								} else {
									considerTreeColumn = isFirstVisColIndexToBeUsedForFirstCol;
								}
								bool treeButtonSpaceRemovalRequired = false;
								if (colDisposition == iGColDisposition.RowText) {
									// The row text area spans the combined width of the columns
									// above it, collected in rowTextAreaWidth.
									availableWidth = rowTextAreaWidth; // the row text cannot hold the tree, so rowTextAreaWidth is summed before the tree button space is subtracted
								} else {
									// Starts from the cell width derived from the column width,
									// row level and group object columns.
									availableWidth = GetCellWidthFromColWidth(isFirstVisColIndexToBeUsedForFirstCol, colIndex, colData.Width, rowIndex, rowData.Level, groupObjectColCount);
									// Let's merge cellwidth if cspanned
									if (cData.SpanCols > 1) {
										// A horizontally merged cell gets its extra width, and i
										// jumps past the draw positions it covers.
										availableWidth += MergedCellExpandWidthDelta(colOrder, cData.SpanCols);
										i += (cData.SpanCols - 1);
									}
									// Widths of the cells above the row text add up to the row
									// text width, e.g. 80 + 120 gives 200.
									if (colDisposition == iGColDisposition.AboveRowText) {
										rowTextAreaWidth += availableWidth;
									}
									treeButtonSpaceRemovalRequired = (considerTreeColumn && rowData.TreeButton != iGTreeButtonState.Invisible);
									if (treeButtonSpaceRemovalRequired) {
										availableWidth -= treeButtonXSpace;
									}
								}
								isFirstVisColIndexToBeUsedForFirstCol = false;
								// The vertical grid line is subtracted for every measured cell,
								// row text included.
								availableWidth -= GetColVGridLineWidth(colOrder, lastFrozenColOrder, colDisposition, false, rowTextEndVisibleColOrder);

								#region MEASURING CELL
								int contentsHeight = GetCellContentsWithIndentsHeight(g, rowIndex, colOrder,
									availableWidth,
									cData.Value, cData.AuxValue,
									cData.ImageIndex, cData.Style,
									rowData.CellStyle, colData.CellStyle,
									true /* To have always the autoheight depend on the text*/);
								#endregion
								contentsHeight += GetCellHGridLineWidth(rowIndex, false, (colDisposition == iGColDisposition.AboveRowText), lastFrozenRowIndex, nextVisRowIsGrp);
								// The row text height is stacked below the tallest above-row-text
								// cell, e.g. 20 + 35 = 55. The remaining 20 is written back as
								// NormalCellHeight, and the loop ends, so later columns are not
								// measured.
								if (colDisposition == iGColDisposition.RowText) {
									aboveRowTextAreaHeight += contentsHeight;
									if (aboveRowTextAreaHeight > autoHeight) {
										autoHeight = aboveRowTextAreaHeight;
									}
									rowData.NormalCellHeight = (autoHeight - contentsHeight);
									SetRowDataNoVisibleHeightTypeSortableChange(rowIndex, rowData);
									break;
								}
								// Above-row-text cells raise only aboveRowTextAreaHeight; they
								// reach autoHeight only through the row text stacking above.
								if (colDisposition == iGColDisposition.AboveRowText) {
									if (contentsHeight > aboveRowTextAreaHeight) {
										aboveRowTextAreaHeight = contentsHeight;
									}
								} else if (contentsHeight > autoHeight) {
									autoHeight = contentsHeight;
								}
								// A cell that holds the tree button keeps the row at least as tall
								// as the button plus its indents.
								if (treeButtonSpaceRemovalRequired)
								{
									Size treeButtonFullSize = GetTreeButtonFullSize();
									autoHeight = Math.Max(autoHeight, treeButtonFullSize.Height + 2 * fTreeButtonIndent);
								}
							}
						}
					}
				}
				// The row header contribution is added even when cell measuring is off.
				IncludeRowHdrHeightInAutoHeightRowResult(rowIndex, ref autoHeight, g);
			}
			// The maximum is applied before the minimum, so if minHeight exceeds maxHeight the
			// minimum wins (min 30, max 20 gives 30). Negative limits are ignored.
			if (maxHeight >= 0 && autoHeight > maxHeight) {
				autoHeight = maxHeight;
			}
			if (minHeight >= 0 && autoHeight < minHeight) {
				autoHeight = minHeight;
			}
			SetRowHeight(rowIndex, autoHeight);
			return autoHeight;
		}
		#endregion
	}
}
