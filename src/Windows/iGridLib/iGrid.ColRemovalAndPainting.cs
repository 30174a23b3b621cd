/*
 * Removes a range of data columns from the grid while keeping sorting, grouping, merged cells, the
 * frozen area and every per-column array consistent. It also provides column key lookup and width
 * clamping helpers, several designer-visible properties, the paint pipeline and small glyphs for
 * action icons. RemoveColRange runs all its checks (row text overlap, merged-block boundaries,
 * frozen edge) before it raises the removing event or changes any state. It then shrinks the
 * per-column arrays, lowers fColCount, notifies the dependent objects, and only then re-sorts or
 * regroups, auto-sizes and raises the removed event. OnPaint draws the cells first, then the
 * footer, header, border and scroll bars, then the optional overlays.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EvteRio.Windows.iGridLib {
	public partial class iGrid : Control, ISupportInitialize {
		/// <summary>
		/// colIndex is a storage index, not a display position; index 0 holds the row text column
		/// and can never be removed. needsSort and needsGroup are worked out first because they
		/// read the sort and group parameters of the columns being removed, and those parameters
		/// are handed to OnGridRemoveCol further down.
		/// </summary>
		internal void RemoveColRange(int colIndex, int count) {
			/* check for sorting/grouping problems */
			bool needsSort = false;
			if (fStaySorted && fSortObject != null) {
				for (int i = colIndex + count - 1; i >= colIndex; i--)
					if (fSortObject.fParams[i].SortIndex >= 0) {
						needsSort = true;
						break;
					}
			}
			bool needsGroup = false;
			// Grouping is tested against fLastGroupObject, the grouping last applied. A removed
			// column with a sort order there makes the method call Group() at the end.
			if (fGroupObject != null && fLastGroupObject != null) {
				for (int i = colIndex + count - 1; i >= colIndex; i--)
					if (fLastGroupObject.fParams[i].SortOrder != iGSortOrder.None) {
						needsGroup = true;
						break;
					}
			}
			CheckColIndexAndCount(colIndex, count, "colIndex");
			if (colIndex < 1)
				throw new ArgumentOutOfRangeException("Cannot remove the row text column");

			// colOrd is the display position of the first removed column. The overlap test is
			// given the shrunken column count (fColCount - count) and a shift of -count, so it
			// judges the layout as it will be after removal.
			int colOrd = GetColOrder(colIndex);
			if (IsRowTextDisplayed(fRowMode, fRowTextVisible, fRowTextStartColNear, fRowTextEndColFar, fColCount - count) && WillMergedCellsIntersectRowTexts(fRowTextStartColNear, fRowTextEndColFar, fColIdxFromOrd, colOrd, -count))
				throw new ArgumentException("Row text cells and merged cells cannot overlap");

			// This check runs only when a re-sort or regroup will follow, since only those can
			// move rows across merged blocks.
			if (needsSort || needsGroup)
				CheckSortGroupBreakMergedCells();

			/* check whether the removing merged cells will break other merged cells blocks */
			bool[] isKeptAtOrder = new bool[fColCount];
			// isKeptAtOrder marks, by display position, whether the column there survives; position 0 is
			// skipped because it always holds the row text column. Each switch between kept and
			// removed neighbours is a boundary that must not cut a merged block. For example, if
			// positions 2 and 3 are removed out of 1..5, the boundaries 1|2 and 3|4 are checked.
			for (int i = 1; i < fColCount; i++) {
				int v = fColIdxFromOrd[i];
				isKeptAtOrder[i] = v < colIndex || v >= (colIndex + count);
			}
			bool prevKept = isKeptAtOrder[1];
			// Position 1 only seeds prevKept; comparison starts at position 2, so the boundary to
			// the row text column at position 0 is never tested.
			for (int i = 2; i < fColCount; i++) {
				if (prevKept != isKeptAtOrder[i]) {
					if (!CanSeparateCols(fColIdxFromOrd[i - 1], fColIdxFromOrd[i], null))
						throw new ArgumentException("Cannot break merged cells");
					prevKept = isKeptAtOrder[i];
				}
			}

			/* create a new array of column indexes */
			int[] newColIdxFromOrd = new int[fColCount - count];
			// Builds the surviving display order with the old indexes still in place. The
			// frozen-edge check below therefore addresses columns that still exist in fColDatas.
			for (int i = 0, j = 0; i < fColCount; i++) {
				int col = fColIdxFromOrd[i];
				if (col >= colIndex && col < (colIndex + count))
					continue;
				newColIdxFromOrd[j++] = col;
			}
			// After removal the frozen edge lies between new positions fFrozenColCount-1 and
			// fFrozenColCount. The last condition makes sure position fFrozenColCount exists in
			// the shorter array. Example: 10 columns, 3 frozen, 2 removed gives 3+2<10, an 8-entry
			// array, and positions 2 and 3 are checked.
			if (fFrozenColCount > 1 && colOrd < fFrozenColCount && fFrozenColCount + count < fColCount)
				if (!CanSeparateCols(newColIdxFromOrd[fFrozenColCount - 1], newColIdxFromOrd[fFrozenColCount], null))
					throw new ArgumentException("Frozen area edge cannot break merged cells");

			// The event index is colIndex - 1, which counts data columns without the row text
			// column at index 0.
			var args = new iGColSetChangeEventArgs(colIndex - 1, count);
			OnColsRemoving(args);

			// Editing, mouse state, search-as-type and cached widths are cleared before any
			// structure shrinks, because they may hold indexes into the columns being removed.
			CancelAnyEdit();
			EmptyMouse();
			CancelSearchAsType();
			NullOldColWidths();
			ReAdjustGroupBoxColHdrWidthsWhenRequired();
			fColKeys.BeforeRemoveItems(colIndex, count);

			// Every spanning cell in the removed columns lowers the counters. A cell spanning 2
			// columns and 3 rows lowers Horz, Vert and All by one each; All drops once per cell
			// even when the cell spans both ways.
			if (fMergedCellCountAll > 0) {
				/* update merged cells info */
				for (int j = colIndex; j < colIndex + count; j++) {
					for (int i = 0; i < fRowCount; i++) {
						var cd = GetCellDataInternal(i, j);
						if (cd.SpanCols > 1) fMergedCellCountHorz--;
						if (cd.SpanRows > 1) fMergedCellCountVert--;
						if (cd.SpanCols > 1 || cd.SpanRows > 1)
							fMergedCellCountAll--;
					}
				}
				/* update merged cells in merged cells collection */
				fMergedCells.OnColRangeRemoved(colIndex, count);
			}

			// Each page drops its cell data for the range, so cell storage stays aligned with the
			// new column indexes.
			for (int i = 0; i < fPageCount; i++)
				fPages[i].RemoveCol(colIndex, count);
			/* shift the column indexes */
			for (int i = newColIdxFromOrd.Length - 1; i >= 0; i--) {
				int col = newColIdxFromOrd[i];
				if (col >= colIndex)
					col -= count;
				fColIdxFromOrd[i] = col;
			}

			// ShortenArray is passed the old fColCount, so this call must stay before the count is
			// lowered.
			fDefaultCells = (iGCellData[])iGArrayManager.ShortenArray(fDefaultCells, typeof(iGCellData), colIndex, count, fColCount, true);
			// update width of visible columns
			for (int i = colIndex + count - 1; i >= colIndex; i--) {
				var colData = fColDatas[i];
				if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, i)) {
					fVisibleColCount--;
					fVisibleColsWidthPlusGroupObjectLevelArea -= colData.Width;
				}
			}
			fColDatas = (iGColData[])iGArrayManager.ShortenArray(fColDatas, typeof(iGColData), colIndex, count, fColCount, false);
			// update column count
			fColCount -= count;

			// The header, footer, selection, current cell and search-as-type manager are updated
			// only after fColCount has been lowered.
			HeaderOnColRemoved(colIndex, count);
			FooterOnColRemoved(colIndex, count);
			fSelectedCells.OnColRangeRemoved(colIndex, count);
			CurCellOnColRemoved(colIndex, count);
			AdjustSearchAsTypeObject();
			if (fSearchAsTypeObject.fManager != null)
				fSearchAsTypeObject.fManager.OnColRemoved(colIndex, count);
			// Each removed column that is grouped contributed one fLevelIndent to the running
			// width total, as UpdateLevelIndentVars also assumes. It is taken off before the group
			// objects drop those columns' parameters.
			if (fGroupObject != null) {
				if (fLastGroupObject != null) {
					for (int i = colIndex + count - 1; i >= colIndex; i--)
						if (fLastGroupObject.fParams[i].SortOrder != iGSortOrder.None)
							fVisibleColsWidthPlusGroupObjectLevelArea -= fLevelIndent;
					fLastGroupObject.OnGridRemoveCol(colIndex, count);
				}
				fGroupObject.OnGridRemoveCol(colIndex, count);
			}
			if (fSortObject != null)
				fSortObject.OnGridRemoveCol(colIndex, count);
			// Only one of the two runs; Group is chosen whenever a removed column was grouped.
			if (needsGroup)
				Group();
			else if (needsSort)
				SortInternal();
			if (fAutoResizeCols) {
				DoAutoResizeCols(0, 0, false, !ShallHeaderAutoHeightOnEvent(iGAutoHeightEvents.OnRemoveCol),
					!ShallFooterAutoHeightOnEvent(iGAutoHeightEvents.OnRemoveCol));
			}
			AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnRemoveCol, false);
			AutoHeightFooterOnEvent(iGAutoHeightEvents.OnRemoveCol, false);
			// If the last visible column was removed it is searched for again. If it lay after the
			// range it shifts left; the else test "> colIndex" can only match indexes >= colIndex
			// + count here. Example: last visible 8, removing 3..4 gives 6.
			if (fLastVisibleColIndex >= colIndex && fLastVisibleColIndex < (colIndex + count))
				fLastVisibleColIndex = GetLastVisibleColIndex();
			else if (fLastVisibleColIndex > colIndex)
				fLastVisibleColIndex -= count;
			// The tree column is handled like the last visible column: it is cleared if it falls
			// inside the removed range and shifted down by count if it lies after it.
			if (IsTreeColSpecified()) {
				if (colIndex <= fTreeColIndex && colIndex + count > fTreeColIndex)
					ClearTreeColIndex();
				else if (colIndex < fTreeColIndex)
					fTreeColIndex -= count;
			}
			// The removed event fires only after every structure is consistent, and before the
			// repaint is requested.
			var args2 = new iGColSetChangeEventArgs(colIndex - 1, count);
			OnColsRemoved(args2);
			InvalidateGridAndAdjustScrollBarsIfRedraw();
		}
		/// <summary>
		/// Removes every data column and keeps the row text column. When only that column is left
		/// the method returns early, so RemoveColRange is never called with a count of zero.
		/// </summary>
		internal void ClearCols() {
			if (fColCount == 1)
				return;
			RemoveColRange(1, fColCount - 1);
		}
		/// <summary>
		/// Default cells are indexed by storage column index like fColDatas, and RemoveColRange
		/// shortens both arrays together.
		/// </summary>
		internal iGCellData GetDefaultCell(int colIndex) {
			CheckColIndex(colIndex);
			return fDefaultCells[colIndex];
		}
		internal void SetDefaultCell(int colIndex, iGCellData cellData) {
			CheckColIndex(colIndex);
			fDefaultCells[colIndex] = cellData;
		}
		internal void SetDefaultCellImageIndex(int colIndex, int value) {
			CheckColIndex(colIndex);
			fDefaultCells[colIndex].ImageIndex = value;
		}
		internal void SetDefaultCellValue(int colIndex, Object value) {
			CheckColIndex(colIndex);
			fDefaultCells[colIndex].Value = value;
		}
		internal void SetDefaultCellAuxValue(int colIndex, Object value) {
			CheckColIndex(colIndex);
			fDefaultCells[colIndex].AuxValue = value;
		}
		#region Collection of Columns - Helpers

		/// <summary>
		/// With throwException false the method returns -1 for both an unspecified key and an
		/// unknown key. With true it throws ArgumentNullException for an unspecified key and
		/// ArgumentException for an unknown one.
		/// </summary>
		internal int ColKeyToIndex(string key, bool throwException) {
			if (!iGKeyManager.IsKeySpecified(key)) {
				if (throwException) {
					throw new ArgumentNullException();
				} else {
					return -1;
				}
			}
			int colIdx = GetColIndexFromKey(key);
			if (colIdx == -1 && throwException)
				throw new ArgumentException("Invalid key");
			return colIdx;
		}

		/// <summary>
		/// Unlike ColKeyToIndex, an unspecified key always throws here instead of giving false.
		/// </summary>
		internal bool ColKeyExists(string key) {
			if (!iGKeyManager.IsKeySpecified(key))
				throw new ArgumentNullException();
			return GetColIndexFromKey(key) != -1;
		}

		private int GetColIndexFromKey(string key) {
			return fColKeys.GetItemIndexFromKey(key);
		}

		/// <summary>
		/// A negative minWidth or maxWidth means that bound is not enforced. Example: min -1, max
		/// 200 accepts 0 and rejects 250; a negative value is rejected in every case.
		/// </summary>
		internal static void CheckColWidth(int value, int minWidth, int maxWidth) {
			if (value < 0)
				throw new ArgumentOutOfRangeException("value", "Width cannot be negative");
			if ((minWidth >= 0 && value < minWidth) || (maxWidth >= 0 && value > maxWidth))
				throw new ArgumentException("Column width is out of min/max range");
		}
		internal static void CheckColWidthMinMaxValues(int minWidth, int maxWidth) {
			if (minWidth >= 0 && maxWidth >= 0 && minWidth > maxWidth)
				throw new ArgumentException("The maximum column width cannot exceed the minimum column width");
		}
		/// <summary>
		/// Clamps to the maximum first, then to the minimum. Without a minimum, negative widths are
		/// raised to 0. It returns true only when width changed. Example: width 300, max 200 gives
		/// 200 and true; width -5, min -1 gives 0 and true.
		/// </summary>
		internal static bool AdjustColWidthAfterMinMaxWidthChange(ref int width, int minWidth, int maxWidth) {
			if (maxWidth >= 0 && width > maxWidth) {
				width = maxWidth;
				return true;
			}
			if (minWidth >= 0) {
				if (width < minWidth) {
					width = minWidth;
					return true;
				}
			} else if (width < 0) {
				width = 0;
				return true;
			}
			return false;
		}
		/// <summary>
		/// diff is taken from the width read before the assignment. The method returns true only
		/// when a visible column's width really changed, which is the only case where the running
		/// visible width total is adjusted.
		/// </summary>
		private bool SetColWidthInternal(int colIndex, int value) {
			var colData = fColDatas[colIndex];
			iGrid.AdjustColWidthAfterMinMaxWidthChange(ref value, colData.MinWidth, colData.MaxWidth);
			int diff = value - colData.Width;
			fColDatas[colIndex].Width = value;
			if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex)) {
				if (diff != 0) {
					this.fVisibleColsWidthPlusGroupObjectLevelArea += diff;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// When the default column pattern has a cell style, the new column receives that style's
		/// Clone(); otherwise it receives a new style constructed with true.
		/// </summary>
		private void SetNewColumnsCellStyle(int colIndex) {
			if (fDefaultCol.CellStyle != null) {
				fColDatas[colIndex].CellStyle = fDefaultCol.CellStyle.Clone();
			} else {
				var style = new iGCellStyle(true);
				fColDatas[colIndex].CellStyle = style;
			}
		}
		private void SetNewColumnsHeaderStyle(int colIndex) {
			if (fDefaultCol.ColHdrStyle != null) {
				fColDatas[colIndex].ColHdrStyle = fDefaultCol.ColHdrStyle.Clone();
			} else {
				var style = new iGColHdrStyle(true);
				fColDatas[colIndex].ColHdrStyle = style;
			}
		}
		#endregion Collection of Columns - Helpers
		#region Properties
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Determines whether iGrid automatically creates the row's cell style object if it was not set.")]
		public bool CreateRowCellStyleDynamically {
			get {
				return fCreateRowCellStyleDynamically;
			}
			set {
				fCreateRowCellStyleDynamically = value;
			}
		}
		[DefaultValue(100)]
		[Category("Behavior")]
		[Description("The capacity of the cell pages.")]
		public int PageCapacity {
			// Setting the same value is always allowed. A different value is refused once any page
			// exists, because fRowsMap is re-created with the new capacity.
			set {
				if (fPageCapacity == value)
					return;
				if (fPageCount > 0)
					throw new ArgumentException("Cannot set page capacity after rows are added");
				fPageCapacity = value;
				fRowsMap = new iGRowNavigator[fPageCapacity];
			}

			get {
				return fPageCapacity;
			}
		}
		[Category("Data")]
		[Description("The collection of the columns.")]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public iGColCollection Cols {
			get {
				return fColCollection;
			}
		}
		[Category("Data")]
		[Description("The collection of the rows.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public iGRowCollection Rows {
			get {
				return fRowCollection;
			}
		}
		[Category("Default Settings")]
		[Description("Determines whether DefaultRow.Height and DefaultRow.NormalCellHeight are rewritten with optimal values to display 1 line of cell text after initialization in ISupportInitialize.EndInit().")]
		[DefaultValue(true)]
		public bool DefaultRowHeightAutoSet {
			get {
				return fDefaultRowHeightAutoSet;
			}
			set {
				fDefaultRowHeightAutoSet = value;
			}
		}
		[Category("Default Settings")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter("EvteRio.Windows.iGridLib.Design.iGDesignTimeDefaultRowPatternConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
		[Description("The default parameters of the rows.")]
		public iGRowPattern DefaultRow {
			get {
				// In design mode the getter replaces any pattern that is not of the design-time
				// type with a new one bound to this grid, so a value set earlier is discarded
				// there.
				if (DesignMode && !(fDefaultRow is iGDesignTimeDefaultRowPattern)) {
					fDefaultRow = new iGDesignTimeDefaultRowPattern(this);
				}
				return fDefaultRow;
			}
			set {
				if (value == null)
					throw new ArgumentNullException();
				fDefaultRow = value;
			}
		}
		[Category("Default Settings")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter("EvteRio.Windows.iGridLib.Design.iGDesignTimeDefaultColPatternConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
		[Description("The default parameters of the columns.")]
		public iGColPattern DefaultCol {
			get {
				if (DesignMode && !(fDefaultCol is iGDesignTimeDefaultColPattern)) {
					fDefaultCol = new iGDesignTimeDefaultColPattern(this);
				}
				return fDefaultCol;
			}
			set {
				if (value == null)
					throw new ArgumentNullException();
				fDefaultCol = value;
			}
		}
		[Browsable(false)]
		public iGCellCollection Cells {
			get {
				return fCellCollection;
			}
		}
		[Browsable(false)]
		public iGCellValues CellValues {
			get {
				return fCellValues;
			}
		}
		[Category("Data")]
		[Description("The parameters of the row text column. The cells of this column are displayed in the group rows and under the normal cells in the normal rows.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter("EvteRio.Windows.iGridLib.Design.iGRowTextColObjectConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
		public iGCol RowTextCol {
			get {
				return fRowTextColObject;
			}
		}
		[Category("Default Settings")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The default parameters of the automatically created group rows.")]
		[TypeConverter("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
		public iGDefaultAutoGroupRow DefaultAutoGroupRow {
			get {
				// Created on first access and kept afterwards.
				if (fDefaultAutoGroupRow == null)
					fDefaultAutoGroupRow = new iGDefaultAutoGroupRow(this);
				return fDefaultAutoGroupRow;
			}
		}
		internal int DefaultAutoGroupRowHeight {
			get {
				return fDefaultAutoGroupRowHeight;
			}
			set {
				fDefaultAutoGroupRowHeight = value;
			}
		}
		internal bool DefaultAutoGroupRowExpanded {
			get {
				return fDefaultAutoGroupRowExpanded;
			}
			set {
				fDefaultAutoGroupRowExpanded = value;
			}
		}
		internal iGTreeButtonState DefaultAutoGroupRowTreeButton {
			get {
				return fDefaultAutoGroupRowTreeButton;
			}
			set {
				fDefaultAutoGroupRowTreeButton = value;
			}
		}
		[Category("Appearance")]
		[Description("Determines the array of styles used for the automatically created group rows.")]
		[TypeConverter("EvteRio.Windows.iGridLib.Design.iGCellStyleArrayConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
		[Editor("EvteRio.Windows.iGridLib.Design.iGCellStyleArrayEditor, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0", typeof(UITypeEditor))]
		public iGCellStyle[] GroupRowLevelStyles {
			get {
				return fAutoGroupRowLevelStyles;
			}
			set {
				if (value == null)
					throw new ArgumentNullException();
				// At least one style is required. The grid repaints at once only while fRedraw is
				// on.
				if (value.Length < 1)
					throw new ArgumentException();
				fAutoGroupRowLevelStyles = value;
				if (fRedraw)
					Invalidate();
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Occurs just after a set of columns has changed their visible order.
		/// </summary>
		[Category("Columns")]
		[Description("Occurs just after a set of columns has changed their visible order.")]
		public event iGColOrderChangedEventHandler ColOrderChanged = null;
		#endregion

		#region OnPaint/OnPaintBackground

		protected override void OnPaintBackground(PaintEventArgs pevent) {
			// The custom background is used only at run time; the designer always gets the base
			// background.
			if (fDrawCustomBackground && !DesignMode)
				DoCustomDrawBackground(pevent.Graphics, pevent.ClipRectangle);
			else
				base.OnPaintBackground(pevent);
		}
		protected override void OnPaint(PaintEventArgs e) {
			Rectangle clientArea = this.ClientRectangle;
			var borderWidth = GetEffectiveBorderWidth();

			// The inner area is the client rectangle minus the border on each side. Cells sit
			// between the header and footer heights. Example: client height 200, border 1, header
			// 20, footer 18 gives cells starting at y 21 with height 160.
			int left = clientArea.X + borderWidth;
			int top = clientArea.Y + borderWidth;
			int width = clientArea.Width - 2 * borderWidth;
			int height = clientArea.Height - 2 * borderWidth;
			int headerHeight = GetHeaderAreaHeight();
			int footerHeight = GetFooterAreaHeight();
			// Only cells and row headers depend on fRedraw; the footer, header, border and scroll
			// bars are painted on every call.
			if (fRedraw) {
				DrawCellsAndRowHdrs(e.Graphics, left, top + headerHeight,
					width, height - headerHeight - footerHeight, e.ClipRectangle);
				DrawControlNameAtDesignTime(e.Graphics);
			}
			// The footer sits above the horizontal scroll bar when it is shown. Continuing the
			// example with a 17-pixel bar: 1 + 198 - 18 - 17 = 164.
			int bottom = top + height - footerHeight;
			if (fHScrollBar.Visible)
				bottom -= fHScrollBar.Height;
			DrawFooter(e.Graphics, left, bottom, width, footerHeight, e.ClipRectangle);
			DrawHeader(e.Graphics, left, top, width, e.ClipRectangle);
			DrawBorder(e.Graphics, clientArea.X, clientArea.Y, clientArea.Width, clientArea.Height);
			DrawScrollBars(e.Graphics);
			if (IsAutoScroll() && fCursor != null)
				DrawAutoScrollBitmap(e.Graphics);
			if (fPostPaintEnabled)
				DoPostPaint(e.Graphics, e.ClipRectangle);
			// Once the watermark has been drawn, for example in the designer, the flag stays set
			// and every later paint draws it too. The font, format and text are created on first
			// use and cached, and the text is aligned to the bottom-right corner of the cells
			// area.
			if (fWatermarkWasDrawn || DesignMode) {
				fWatermarkWasDrawn = true;
				if (fWatermarkFont == null)
					fWatermarkFont = new Font("Tahoma", 7);
				if (fWatermarkStringFormat == null) {
					fWatermarkStringFormat = new StringFormat();
					fWatermarkStringFormat.Alignment = StringAlignment.Far;
					fWatermarkStringFormat.LineAlignment = StringAlignment.Far;
				}
				if (fWatermarkText == null)
					fWatermarkText = string.Format("Gridsmith iGrid.NET {0}", typeof(iGrid).Assembly.GetName().Version);
				var cellsArea = GetCellsAreaBoundsNoRowHdr();
				e.Graphics.TextRenderingHint = fTextRenderingHint;
				e.Graphics.DrawString(fWatermarkText, fWatermarkFont, SystemBrushes.ControlDark, cellsArea, fWatermarkStringFormat);
			}
			base.OnPaint(e);
		}
		private void DrawControlNameAtDesignTime(Graphics g) {
			// The control name is shown only in the designer and only while there are no rows,
			// inset 3 pixels from the cells area.
			if (DesignMode && fRowCount == 0) {
				var cellsArea = (RectangleF)GetCellsAreaBoundsNoRowHdr();
				cellsArea.Inflate(-3, -3);
				g.TextRenderingHint = fTextRenderingHint;
				g.DrawString(this.Name, this.Font, SystemBrushes.WindowText, cellsArea);
			}
		}
		/// <summary>
		/// DrawReversibleLine inverts pixels in screen coordinates, so drawing again at the same x
		/// erases the line. An x outside the cells area draws nothing, which keeps draw and erase
		/// calls symmetric.
		/// </summary>
		private void DrawVResizeLine(int x) {
			var bounds = GetCellsAndRowHeaderAreaBounds(true);
			if (x < bounds.Left || x >= bounds.Right)
				return;
			ControlPaint.DrawReversibleLine(
				PointToScreen(new Point(x, bounds.Top)), PointToScreen(new Point(x, bounds.Bottom)),
				Color.Black);
		}
		private void DrawHResizeLine(int y) {
			var bounds = GetCellsAndRowHeaderAreaBounds(true);
			if (y < bounds.Top || y >= bounds.Bottom)
				return;
			ControlPaint.DrawReversibleLine(
				PointToScreen(new Point(bounds.Left, y)), PointToScreen(new Point(bounds.Right, y)),
				Color.Black);
		}
		/// <summary>
		/// An identity color matrix except that alpha is scaled by transparency: 1 leaves the image
		/// unchanged and 0.5 halves its alpha.
		/// </summary>
		private static ImageAttributes GetImageAttributes(float transparency) {
			float[][] matrixItems = new float[][] {
				new float[]{1, 0, 0, 0, 0},
				new float[]{0, 1, 0, 0, 0},
				new float[]{0, 0, 1, 0, 0},
				new float[]{0, 0, 0, transparency, 0},
				new float[]{0, 0, 0, 0, 1}
			};
			ImageAttributes imageAttributes = new ImageAttributes();
			ColorMatrix colorMatrix = new ColorMatrix(matrixItems);
			imageAttributes.SetColorMatrix(colorMatrix);
			return imageAttributes;
		}
		#endregion

		#region Indent

		/// <summary>
		/// An explicit override wins over the automatic indent value.
		/// </summary>
		private void CalcLevelIndent() {
			if (fLevelIndentOverride != null)
				fLevelIndent = fLevelIndentOverride.Value;
			else
				fLevelIndent = LevelIndentAutoValue;
		}
		private void UpdateLevelIndentVars() {
			int prevIndent = fLevelIndent;
			CalcLevelIndent();
			// The running width total includes one indent per grouped column, so it is corrected
			// by the change times that count. Example: indent 16 to 20 with 2 grouped columns adds
			// 8.
			fVisibleColsWidthPlusGroupObjectLevelArea += (fLevelIndent - prevIndent) * GetGroupObjectColCount();
		}
		#endregion

		#region Auto Group
		/// <summary>
		/// Looks at the first visible row after rowIndex and reports whether it is anything other
		/// than a normal row. It returns false when there are no group rows or no later visible
		/// row.
		/// </summary>
		private bool IsNextVisibleRowGroup(int rowIndex) {
			if (fGroupRowCount > 0) {
				for (int i = rowIndex + 1; i < fRowCount; i++) {
					var rData = GetRowDataInternal(i);
					if (IsRowVisibleInternal(rData.Visible, rData.VisibleParentExpanded, rData.VisibleFiltered))
						return rData.Type != iGRowType.Normal;
				}
			}
			return false;
		}
		#endregion

		#region Draw Action Icons
		private bool DrawActionIconSupported(iGActions action) {
			switch (action) {
				case iGActions.GoNextPage:
				case iGActions.GoPrevPage:
				case iGActions.GoFirstRow:
				case iGActions.GoFirstCol:
				case iGActions.GoLastRow:
				case iGActions.GoLastCol:
				case iGActions.SelectAllCells:
				case iGActions.DeselectAllCells:
				case iGActions.SelectAllRows:
				case iGActions.DeselectAllRows:
				case iGActions.ExpandAll:
				case iGActions.CollapseAll:
					return true;
				default:
					return false;
			}
		}
		private void DrawSelectDeselectAllCells(Graphics g, Rectangle bounds, iGActions action,
			Color color, bool enabled) {
			// The usable size is the shorter side minus 8. Below 7 a single square is drawn;
			// otherwise the size is rounded down to an odd value of at least 5 and split into a
			// 2x2 block of squares with 1-pixel gaps. Example: bounds 24x20 gives 12, then 11, so
			// the squares are 5 pixels each.
			int remainSpace = Math.Min(bounds.Width, bounds.Height);
			remainSpace -= 8;
			if (remainSpace <= 0) return;
			var pen = new Pen(color);
			try {
				Brush b;
				// The fill colour marks enabled state. Squares are filled only for SelectAllCells,
				// so the deselect icon shows empty outlines.
				if (enabled)
					b = new SolidBrush(SystemColors.Highlight);
				else
					b = new SolidBrush(SystemColors.ControlLight);
				try {
					if (remainSpace < 7) {
						int sizeX = remainSpace;
						int sizeY = remainSpace;
						int drawX = bounds.X + ((bounds.Width - sizeX) / 2);
						int drawY = bounds.Y + ((bounds.Height - sizeY) / 2);
						// DrawRectangle outlines cover width+1 pixels, so size-1 keeps each square
						// exactly size pixels wide. Example: bounds 12x12 gives one 4-pixel square
						// with a 2x2 fill.
						g.DrawRectangle(pen, drawX, drawY, sizeX - 1, sizeY - 1);
						if (sizeX > 2 && action == iGActions.SelectAllCells)
							g.FillRectangle(b, drawX + 1, drawY + 1, sizeX - 2, sizeY - 2);
					} else {
						remainSpace = 5 + 2 * ((remainSpace - 5) / 2);
						int drawX = bounds.X + ((bounds.Width - remainSpace) / 2);
						int drawY = bounds.Y + ((bounds.Height - remainSpace) / 2);
						int size = ((remainSpace - 5) / 2) + 2;
						if (size <= 0) return;
						g.DrawRectangle(pen, drawX, drawY, size - 1, size - 1);
						if (size > 2 && action == iGActions.SelectAllCells)
							g.FillRectangle(b, drawX + 1, drawY + 1, size - 2, size - 2);
						g.DrawRectangle(pen, drawX + size + 1, drawY, size - 1, size - 1);
						if (size > 2 && action == iGActions.SelectAllCells)
							g.FillRectangle(b, drawX + size + 2, drawY + 1, size - 2, size - 2);
						g.DrawRectangle(pen, drawX, drawY + size + 1, size - 1, size - 1);
						if (size > 2 && action == iGActions.SelectAllCells)
							g.FillRectangle(b, drawX + 1, drawY + size + 2, size - 2, size - 2);
						g.DrawRectangle(pen, drawX + size + 1, drawY + size + 1, size - 1, size - 1);
						if (size > 2 && action == iGActions.SelectAllCells)
							g.FillRectangle(b, drawX + size + 2, drawY + size + 2, size - 2, size - 2);
					}
				} finally {
					if (b != null)
						b.Dispose();
				}
			} finally {
				if (pen != null)
					pen.Dispose();
			}
		}
		private void DrawSelectDeselectAllRows(Graphics g, Rectangle bounds, iGActions action,
			Color color, bool enabled) {
			// Uses the same sizing as the cells icon, but draws full-width horizontal bars. In the
			// small case the single bar is half as tall as it is wide, e.g. 4x2, which is too thin
			// to be filled.
			int remainSpace = Math.Min(bounds.Width, bounds.Height);
			remainSpace -= 8;
			if (remainSpace <= 0) return;
			var pen = new Pen(color);
			try {
				Brush b;
				if (enabled)
					b = new SolidBrush(SystemColors.Highlight);
				else
					b = new SolidBrush(SystemColors.ControlLight);
				try {
					if (remainSpace < 7) {
						int sizeX = remainSpace;
						int sizeY = remainSpace / 2;
						if (sizeY <= 0) return;
						int drawX = bounds.X + ((bounds.Width - sizeX) / 2);
						int drawY = bounds.Y + ((bounds.Height - sizeY) / 2);
						g.DrawRectangle(pen, drawX, drawY, sizeX - 1, sizeY - 1);
						if (sizeX > 2 && sizeY > 2 && action == iGActions.SelectAllRows)
							g.FillRectangle(b, drawX + 1, drawY + 1, sizeX - 2, sizeY - 2);
					} else {
						remainSpace = 5 + 2 * ((remainSpace - 5) / 2);
						int drawX = bounds.X + ((bounds.Width - remainSpace) / 2);
						int drawY = bounds.Y + ((bounds.Height - remainSpace) / 2);
						int size = ((remainSpace - 5) / 2) + 2;
						if (size <= 0) return;
						// Two bars, each remainSpace wide and size tall, separated by 1 pixel.
						// Example: 11 gives two 11x5 bars filled only for SelectAllRows.
						g.DrawRectangle(pen, drawX, drawY, remainSpace - 1, size - 1);
						if (size > 2 && remainSpace > 2 && action == iGActions.SelectAllRows)
							g.FillRectangle(b, drawX + 1, drawY + 1, remainSpace - 2, size - 2);
						g.DrawRectangle(pen, drawX, drawY + size + 1, remainSpace - 1, size - 1);
						if (size > 2 && remainSpace > 2 && action == iGActions.SelectAllRows)
							g.FillRectangle(b, drawX + 1, drawY + size + 2, remainSpace - 2, size - 2);
					}
				} finally {
					if (b != null)
						b.Dispose();
				}
			} finally {
				if (pen != null)
					pen.Dispose();
			}
		}
		#endregion Draw Action Icons
	}
}
