using System;
using EvteRio.Windows.iGridLib;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using EvteRio.Windows.iGridLib.iGInternalInfrastructure;

namespace EvteRio.Windows.iGridLib
{
	// Public API
	//------------
	#region Columns, Cells, Rows

	#region Search-as-type
	public partial class iGrid {
		/// <summary>Occurs before iGrid starts searching as typing and allows you to dynamically specify the match rule for a column.</summary>
		[Category("Search-as-Type")]
		[Description("Occurs before iGrid starts searching as typing and allows you to dynamically specify the match rule for a column.")]
		public event iGRequestSearchAsTypeMatchRuleEventHandler RequestSearchAsTypeMatchRule;

		/// <summary>Occurs when searching as typing by a custom criterion and allows you to specify whether a cell matches the search criterion.</summary>
		[Category("Search-as-Type")]
		[Description("Occurs when searching as typing by a custom criterion and allows you to specify whether a cell matches the search criterion.")]
		public event iGSearchAsTypeCustomCompareEventHandler SearchAsTypeCustomCompare;

		/// <summary>Occurs when the set of visible rows has changed when searching as typing.</summary>
		[Category("Search-as-Type")]
		[Description("Occurs when the set of visible rows has changed when searching as typing.")]
		public event EventHandler SearchAsTypeRowSetChanged;

		internal iGMatchRule DoRequestSearchAsTypeMatchRule(int colIndex, iGMatchRule matchRule) {
			// Internal column indices are one-based, while handlers receive zero-based ones.
			// Internal column 3 is reported as 2. Row indices pass through unchanged.
			var args = new iGRequestSearchAsTypeMatchRuleEventArgs(colIndex - 1, matchRule);
			OnRequestSearchAsTypeMatchRule(args);
			return args.MatchRule;
		}

		internal bool DoSearchAsTypeCustomCompare(int rowIndex, int colIndex, string searchText) {
			// As above, only the column index is shifted to zero-based; the row index and text
			// pass through unchanged.
			var args = new iGSearchAsTypeCustomCompareEventArgs(rowIndex, colIndex - 1, searchText);
			OnSearchAsTypeCustomCompare(args);
			return args.Match;
		}

		internal void DoSearchAsTypeRowSetChanged() { OnSearchAsTypeRowSetChanged(EventArgs.Empty); }

		/// <summary>Raises the RequestSearchAsTypeMatchRule event.</summary>
		/// <param name="e">The event data, <see cref="iGRequestSearchAsTypeMatchRuleEventArgs"/></param>
		protected virtual void OnRequestSearchAsTypeMatchRule(iGRequestSearchAsTypeMatchRuleEventArgs e) {
			if (RequestSearchAsTypeMatchRule != null)
				RequestSearchAsTypeMatchRule(this, e);
		}

		/// <summary>Raises the SearchAsTypeCustomCompare event.</summary>
		/// <param name="e">The event data, <see cref="iGSearchAsTypeCustomCompareEventArgs"/></param>
		protected virtual void OnSearchAsTypeCustomCompare(iGSearchAsTypeCustomCompareEventArgs e) {
			if (SearchAsTypeCustomCompare != null)
				SearchAsTypeCustomCompare(this, e);
		}

		/// <summary>Raises the SearchAsTypeRowSetChanged event.</summary>
		/// <param name="e">The event data, <see cref="System.EventArgs"/></param>
		protected virtual void OnSearchAsTypeRowSetChanged(EventArgs e) {
			if (SearchAsTypeRowSetChanged != null)
				SearchAsTypeRowSetChanged(this, e);
		}

		/// <summary>Determines whether the grid should process the Tab key.</summary>
		[DefaultValue(true)]
		[Category("Behavior"),
		 Description("Determines whether the grid should process the Tab key.")]
		public bool ProcessTab {
			get { return fProcessTab; }
			set { fProcessTab = value; }
		}

		/// <summary>Determines whether the grid should process the Enter key and start editing when it is pressed.</summary>
		[DefaultValue(true)]
		[Category("Behavior"),
		 Description("Determines whether the grid should process the Enter key and start editing when it is pressed.")]
		public bool ProcessEnter {
			get { return fProcessEnter; }
			set { fProcessEnter = value; }
		}

		/// <summary>
		/// Determines the search as type behavior of the grid.
		/// </summary>
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Determines the search as type behavior of the grid.")]
		[TypeConverter("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
		public iGSearchAsType SearchAsType {
			get {
				// The object is adjusted on every read before it is returned.
				AdjustSearchAsTypeObject();
				return fSearchAsTypeObject;
			}
		}

		/// <summary>
		/// The designer finds ShouldSerializeXxx and ResetXxx by name, so these must stay private
		/// and keep this naming.
		/// </summary>
		private bool ShouldSerializeSearchAsType() {
			return iGSerializeManager.ShouldSerialize(fSearchAsTypeObject);
		}

		private void ResetSearchAsType() {
			iGSerializeManager.Reset(fSearchAsTypeObject);
		}

		/// <summary>
		/// Specifies the culture and case rules for string comparison everywhere where the search-as-type functionality appears (grid, drop-down lists, filter box, etc.)
		/// </summary>
		/// <remarks>
		/// For example, if you set this property to <see cref="StringComparison.CurrentCultureIgnoreCase"/>, string comparison in <b>any</b> search-as-type behavior
		/// within the grid will be case-insensitive.
		/// <para/>
		/// The default value is <see cref="StringComparison.CurrentCultureIgnoreCase"/>.
		/// </remarks>
		[DefaultValue(StringComparison.CurrentCultureIgnoreCase)]
		[Category("Behavior")]
		[Description("Specifies the culture and case rules for string comparison everywhere where the search-as-type functionality appears (grid, drop-down lists, filter box, etc.)")]
		public StringComparison SearchAsTypeStringComparison {
			get { return fSearchAsTypeStringComparison; }
			set { fSearchAsTypeStringComparison = value; }
		}
	}
	#endregion

	#region MergedCells

	#region Public API
	public partial class iGrid {

		/// <summary>
		/// Returns a <see cref="iGSelectedCellsCollection"/> containing <see cref="iGCellNavigator"/> objects, which represent the merged cells.
		/// </summary>
		[Browsable(false)]
		public iGSelectedCellsCollection MergedCells {
			get {
				// The wrapper is created on first access and the same instance is returned
				// afterwards.
				if (fMergedCellsPublicCollection == null)
					fMergedCellsPublicCollection = new iGSelectedCellsCollection(this, fMergedCells);
				return fMergedCellsPublicCollection;
			}
		}

		/// <overloads><summary>
		/// Merges the cells in a column(s) that have adjacent cells with the same value.
		/// </summary>
		/// </overloads>
		/// <summary>
		/// Merges the cells in a column that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colIndex">The column in which the cells are merged.</param>
		public void MergeCellsInCols(int colIndex)
		{
			MergeCellsInCols(new int[1] {colIndex}, new iGCellStyle[1]);
		}
		/// <summary>
		/// Merges the cells in a column that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colIndex">The column in which the cells are merged.</param>
		/// <param name="mergedCellStyle">
		/// A <see cref="iGCellStyle"/> that specifies the appearance of merged cells in the column.
		/// </param>
		public void MergeCellsInCols(int colIndex, iGCellStyle mergedCellStyle)
		{
			MergeCellsInCols(new int[1] {colIndex}, new iGCellStyle[1] {mergedCellStyle});
		}
		/// <summary>
		/// Merges the cells in a column that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colKey">A keyword identifying the column in which the cells are merged.</param>
		public void MergeCellsInCols(string colKey)
		{
			MergeCellsInCols(new string[1] {colKey}, new iGCellStyle[1]);
		}
		/// <summary>
		/// Merges the cells in a column that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colKey">A keyword identifying the column in which the cells are merged.</param>
		/// <param name="mergedCellStyle">
		/// A <see cref="iGCellStyle"/> that specifies the appearance of merged cells in the column.
		/// </param>
		public void MergeCellsInCols(string colKey, iGCellStyle mergedCellStyle)
		{
			MergeCellsInCols(new string[1] {colKey}, new iGCellStyle[1] {mergedCellStyle});
		}
		/// <summary>
		/// Merges the cells in columns that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colIndices">An array of indices of columns in which the cells are merged.</param>
		public void MergeCellsInCols(int[] colIndices)
		{
			MergeCellsInCols(colIndices, new iGCellStyle[1]);
		}
		/// <summary>
		/// Merges the cells in columns that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colIndices">An array of indices of columns in which the cells are merged.</param>
		/// <param name="mergedCellStyle">
		/// A <see cref="iGCellStyle"/> that specifies the appearance of merged cells in the columns.
		/// </param>
		public void MergeCellsInCols(int[] colIndices, iGCellStyle mergedCellStyle)
		{
			MergeCellsInCols(colIndices, new iGCellStyle[1] {mergedCellStyle});
		}
		/// <summary>
		/// Merges the cells in columns that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colKeys">An array of keywords identifying columns in which the cells are merged.</param>
		public void MergeCellsInCols(string[] colKeys)
		{
			MergeCellsInCols(colKeys, new iGCellStyle[1]);
		}
		/// <summary>
		/// Merges the cells in columns that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colKeys">An array of keywords identifying columns in which the cells are merged.</param>
		/// <param name="mergedCellStyle">
		/// A <see cref="iGCellStyle"/> that specifies the appearance of merged cells in the columns.
		/// </param>
		public void MergeCellsInCols(string[] colKeys, iGCellStyle mergedCellStyle)
		{
			MergeCellsInCols(colKeys, new iGCellStyle[1] {mergedCellStyle});
		}

		/// <summary>
		/// Merges the cells in columns that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colKeys">An array of keywords identifying columns in which the cells are merged.</param>
		/// <param name="mergedCellStyles">
		/// An array of <see cref="iGCellStyle"/> that specifies the appearance of merged cells in the columns.
		/// </param>
		public void MergeCellsInCols(string[] colKeys, iGCellStyle[] mergedCellStyles)
		{
			int[] colIndices = new int[colKeys.Length];
			for (int i = 0; i < colKeys.Length; i++)
				colIndices[i] = ColKeyToIndex(colKeys[i], true) - 1;
			MergeCellsInCols(colIndices, mergedCellStyles);
		}

		/// <summary>
		/// Merges the cells in columns that have adjacent cells with the same value.
		/// </summary>
		/// <param name="colIndices">An array of indices of columns in which the cells are merged.</param>
		/// <param name="mergedCellStyles">
		/// An array of <see cref="iGCellStyle"/> that specifies the appearance of merged cells in the columns.
		/// </param>
		public void MergeCellsInCols(int[] colIndices, iGCellStyle[] mergedCellStyles)
		{
			if (colIndices.Length == 0)
				throw new ArgumentException("Column array must contain values", "columns");

			// Overlap is tested in display order, because spans extend across displayed columns,
			// not across column indices.
			int[] colOrders = new int[colIndices.Length];
			for (int i = 0; i < colIndices.Length; i++) {
				int index = colIndices[i];
				CheckColIndex(index);
				// Public indices are zero-based; the internal methods take one-based column
				// indices, hence the + 1.
				colOrders[i] = GetColOrder(index + 1);
			}

			for (int i = 0; i < fMergedCells.Count; i++) {
				iGCellNavigator cell = fMergedCells.GetItem(i);
				iGCellData data = GetCellDataInternal(cell.RowIndex, cell.ColIndex);
				int colOrder = GetColOrder(cell.ColIndex);
				// An existing merged cell occupies the orders from its root through root +
				// SpanCols − 1. Requesting any of those columns throws.
				for (int j = colOrder; j <= colOrder + data.SpanCols - 1; j++) {
					if (Array.IndexOf(colOrders, j) > -1)
						throw new ArgumentException("Merged cells cannot overlap", "columns");
				}
			}

			if (IsRowTextDisplayed()) {
				int rowTextNearEndColOrder = GetRowTextEndColOrder();
				for (int i = 0; i < colIndices.Length; i++) {
					int colOrder = colOrders[i];
					// Merging is refused for any column that lies within the row text range, from
					// its start order through its near end order.
					if (colOrder >= fRowTextStartColNear && colOrder <= rowTextNearEndColOrder)
						throw new ArgumentException("Row text cells and merged cells cannot overlap");
				}
			}

			// Validation runs before this check, so bad arguments throw even when the grid has
			// zero or one row. With fewer than two rows, nothing can merge.
			if (fRowCount < 2)
				return;

			BeginUpdate();

			var cellValues = new object[colIndices.Length];

			for (int i = 0; i < colIndices.Length; i++) {
				int? runStartRowIndex = null;
				iGCellStyle mergedCellStyle = null;
				if (mergedCellStyles != null) {
					// If fewer styles than columns are given, the last style is reused for the
					// remaining columns. With 3 columns and 1 style, all three use style 0. The
					// single-column overloads pass a one-element array holding null, so no style
					// is set.
					int index = i < mergedCellStyles.Length ? i : mergedCellStyles.Length - 1;
					mergedCellStyle = mergedCellStyles[index];
				}

				// The loop runs one step past the last row so that j == fRowCount closes a run
				// still open at the end of the grid; no cell is read at that index.
				for (int j = 0; j <= fRowCount; j++) {
					bool cellValueDoesNotMatch = false;
					bool findNewMatchingCell = false;
					// Group rows and the end sentinel only close an open run. They never start
					// one, so a merge never crosses a group row.
					if (j == fRowCount || IsGroupRow(j)) {
						if (runStartRowIndex != null)
							cellValueDoesNotMatch = true;
					}
					else {
						if (runStartRowIndex == null)
							findNewMatchingCell = true;
						else {
							// A run in column i breaks when the value changes in this column or in
							// any column listed before it. Merges in later columns therefore
							// always nest inside the merges of earlier columns. For example, with
							// columns A and B where A is x,x,y and B is 1,1,1, B merges only rows
							// 0–1, not all three.
							for (int k = i; k >= 0; k--) {
								if (!Equals(GetCellDataInternal(j, colIndices[k] + 1).Value, cellValues[k]))
								{
									cellValueDoesNotMatch = true;
									findNewMatchingCell = true;
									break;
								}
							}
						}
					}

					if (cellValueDoesNotMatch) {
						// The run covers rows from its start up to j exclusive. A run starting at
						// row 3 and broken at row 6 spans 3 rows.
						int spanRows = j - runStartRowIndex.Value;
						int colIndex = colIndices[i] + 1;
						if (spanRows > 1)
							SetCellSpanRowsCore(runStartRowIndex.Value, colIndex, spanRows);
						// The style goes on every run's first cell, including single-row runs that
						// get no span.
						if (mergedCellStyle != null)
							SetCellStyleInternal(runStartRowIndex.Value,colIndex, mergedCellStyle);
						runStartRowIndex = null;
					}

					// A mismatch both closes the old run and starts a new one at j. The values of
					// columns 0..i are recorded here for comparison with the following rows.
					if (findNewMatchingCell) {
						runStartRowIndex = j;
						for (int k = 0; k <= i; k++)
							cellValues[k] = GetCellDataInternal(j, colIndices[k] + 1).Value;
					}
				}
			}

			EndUpdate();
		}

		/// <overloads>
		/// <summary>
		/// Abolishes existing merging of the cells in a column(s).
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the column. Other settings including the displayed text and the <see cref="iGCellStyle"/> remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// </overloads>
		/// <summary>
		/// Abolishes existing merging of the cells in a column.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the column. Other settings including the displayed text and the <see cref="iGCellStyle"/> remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colIndex">The index of the column.</param>
		public void UnmergeCellsInCols(int colIndex)
		{
			UnmergeCellsInCols(new int[1] {colIndex}, false);
		}
		/// <summary>
		/// Abolishes existing merging of the cells in a column.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the column. Other settings including the displayed text remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colIndex">The index of the column.</param>
		/// <param name="clearCellStyles">A value indicating whether to remove the <see cref="iGCellStyle"/> of unmerged cells.</param>
		public void UnmergeCellsInCols(int colIndex, bool clearCellStyles)
		{
			UnmergeCellsInCols(new int[1] {colIndex}, clearCellStyles);
		}
		/// <summary>
		/// Abolishes existing merging of the cells in a column.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the column. Other settings including the displayed text and the <see cref="iGCellStyle"/> remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colKey">The keyword of the column.</param>
		public void UnmergeCellsInCols(string colKey)
		{
			UnmergeCellsInCols(new string[1] {colKey}, false);
		}
		/// <summary>
		/// Abolishes existing merging of the cells in a column.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the column. Other settings including the displayed text remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colKey">The keyword of the column.</param>
		/// <param name="clearCellStyles">A value indicating whether to remove the <see cref="iGCellStyle"/> of unmerged cells.</param>
		public void UnmergeCellsInCols(string colKey, bool clearCellStyles)
		{
			UnmergeCellsInCols(new string[1] {colKey}, clearCellStyles);
		}
		/// <summary>
		/// Abolishes existing merging of the cells in columns.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the columns. Other settings including the displayed text and the <see cref="iGCellStyle"/> remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colIndices">An array of indices of columns.</param>
		public void UnmergeCellsInCols(int[] colIndices)
		{
			UnmergeCellsInCols(colIndices, false);
		}
		/// <summary>
		/// Abolishes existing merging of the cells in columns.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the columns. Other settings including the displayed text remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colKeys">An array of the keywords of columns.</param>
		public void UnmergeCellsInCols(string[] colKeys)
		{
			UnmergeCellsInCols(colKeys, false);
		}
		/// <summary>
		/// Abolishes existing merging of the cells in columns.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the columns. Other settings including the displayed text remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colKeys">An array of the keywords of columns.</param>
		/// <param name="clearCellStyles">A value indicating whether to remove the <see cref="iGCellStyle"/> of unmerged cells.</param>
		public void UnmergeCellsInCols(string[] colKeys, bool clearCellStyles)
		{
			int[] colIndices = new int[colKeys.Length];
			for (int i = 0; i < colKeys.Length; i++)
				colIndices[i] = ColKeyToIndex(colKeys[i], true) - 1;
			UnmergeCellsInCols(colIndices, clearCellStyles);
		}
		/// <summary>
		/// Abolishes existing merging of the cells in columns.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell in the columns. Other settings including the displayed text remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="colIndices">An array of indices of columns.</param>
		/// <param name="clearCellStyles">A value indicating whether to remove the <see cref="iGCellStyle"/> of unmerged cells.</param>
		public void UnmergeCellsInCols(int[] colIndices, bool clearCellStyles)
		{
			if (colIndices.Length == 0)
				throw new ArgumentException("Column array must contain values", "columns");

			// All indices are validated before the row count check, so invalid indices throw on
			// small grids too.
			for (int i = 0; i < colIndices.Length; i++)
				CheckColIndex(colIndices[i]);

			if (fRowCount < 2)
				return;

			BeginUpdate();

			for (int k = 0; k < colIndices.Length; k++) {
				int colIndex = colIndices[k] + 1;
				for (int i = 0; i < fRowCount; ) {
					iGCellData data = GetCellDataInternal(i, colIndex);
					bool wasSpanned = false;
					if (data.SpanRows > 1) {
						wasSpanned = true;
						SetCellSpanRowsCore(i, colIndex, 1);
					}
					if (clearCellStyles)
						SetCellStyleAndInvalidateGrid(i, colIndex, null, false);
					if (wasSpanned)
						i += data.SpanRows;
					else
						i++;
				}
			}

			EndUpdate();
		}

		/// <overloads>
		/// <summary>
		/// Abolishes existing merging of all merged cells.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell. Other settings including the displayed text and the <see cref="iGCellStyle"/> remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// </overloads>
		/// <summary>
		/// Abolishes existing merging of all merged cells.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell. Other settings including the displayed text and the <see cref="iGCellStyle"/> remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		public void UnmergeAllCells()
		{
			UnmergeAllCells(false);
		}

		/// <summary>
		/// Abolishes existing merging of all merged cells.
		/// </summary>
		/// <remarks>
		/// <para>This method removes spanning of every cell. Other settings including the displayed text remain unchanged by default.</para>
		/// <para>You can set the clearCellStyles parameter to true to remove the <see cref="iGCellStyle"/> of unmerged cells.</para>
		/// </remarks>
		/// <param name="clearCellStyles">A value indicating whether to remove the <see cref="iGCellStyle"/> of unmerged cells.</param>
		public void UnmergeAllCells(bool clearCellStyles)
		{
			// With no merged cells, this returns without calling BeginUpdate or EndUpdate.
			if (fMergedCellCountAll == 0)
				return;
			BeginUpdate();
			for (int i = 0; i < fMergedCells.Count; i++) {
				iGCellNavigator cell = fMergedCells.GetItem(i);
				iGCellData data = GetCellDataInternal(cell.RowIndex, cell.ColIndex);
				// The block is walked in display order from the root through fColIdxFromOrd. Every
				// root and covered cell is reset to 1×1.
				int colOrder = GetColOrder(cell.ColIndex);
				for (int j = 0; j < data.SpanRows; j++) {
					int rowIndex = cell.RowIndex + j;
					for (int k = 0; k < data.SpanCols; k++) {
						int colIndex = fColIdxFromOrd[colOrder + k];
						SetCellSpanColsRowsInternalNoRedraw(rowIndex, colIndex, 1, 1);
						if (clearCellStyles)
							SetCellStyleAndInvalidateGrid(rowIndex, colIndex, null, false);
					}
				}
			}
			// The collection is cleared only after the loop, because the loop reads it. The
			// counters are zeroed to match.
			fMergedCells.Clear();
			fMergedCellCountAll = 0;
			fMergedCellCountHorz = 0;
			fMergedCellCountVert = 0;
			EndUpdate();
		}
		#endregion

		#region Event
		/// <summary>
		/// Occurs when iGrid must unmerge cells to complete the user action.
		/// </summary>
		/// <remarks>
		/// This event occurs only when the grid contains vertically merged cells.
		/// </remarks>
		[Category("Cell Merging")]
		[Description("Occurs when iGrid must unmerge cells to complete the user action.")]
		public event iGUnmergeCellsRequiredEventHandler UnmergeCellsRequired;
		#endregion

		#region Overrides
		/// <summary>
		/// Raises the UnmergeCellsRequired event.
		/// </summary>
		/// <param name="e">The event data, <see cref="iGUnmergeCellsRequiredEventArgs"/>.</param>
		/// <seealso cref="UnmergeCellsRequired" />
		protected virtual void OnUnmergeCellsRequired(iGUnmergeCellsRequiredEventArgs e) {
			if (UnmergeCellsRequired != null)
				UnmergeCellsRequired(this, e);
		}
		#endregion
		
		// Internal
		//----------
		#region Internal
		private bool CheckUnmergeCellsSortGroup(iGUnmergeCellsRequiredReason reason, int colIndex) {
			#region if no merged cells
			// With no vertical merges, the action proceeds without raising the event.
			if (fMergedCellCountVert <= 0)
				return true;
			#endregion

			// CellsUnmerged starts as false. With no handler, or a handler that leaves it unset,
			// the action is blocked.
			var args = new iGUnmergeCellsRequiredEventArgs(false, reason, colIndex);
			OnUnmergeCellsRequired(args);

			return args.CellsUnmerged;
		}

		private bool WillMergedCellsIntersectRowTexts(int rowTextStartColNear, int rowTextEndColFar, int[] colIdxFromOrd, int colCountDeltaOrder, int colCountDelta) {
			// Column orders are projected onto the layout after colCountDelta columns are inserted
			// or removed at colCountDeltaOrder, using the supplied order map.
			int nearEndColOrder = GetRowTextEndColOrder(rowTextEndColFar, fColCount + colCountDelta);
			for (int i = 0; i < fMergedCells.Count; i++) {
				iGCellNavigator cell = fMergedCells.GetItem(i);
				iGCellData data = GetCellDataInternal(cell.RowIndex, cell.ColIndex);
				int colOrder = GetColOrder(cell.ColIndex, colIdxFromOrd);
				if (colOrder >= colCountDeltaOrder)
					colOrder = colOrder + colCountDelta;
				if (data.SpanCols > 1) {
					int mergedColEndOrder = colOrder + data.SpanCols - 1;
					// A horizontal merge that starts before the row text range and reaches into it
					// crosses the range's start.
					if (colOrder < rowTextStartColNear && rowTextStartColNear <= mergedColEndOrder)
						return true;
					// A horizontal merge that starts at or before the near end and extends past it
					// crosses the end. A merge lying wholly inside the range is not flagged by
					// these two tests.
					if (colOrder <= nearEndColOrder && nearEndColOrder < mergedColEndOrder)
						return true;
				}
				if (data.SpanRows > 1) {
					// A vertically merged cell may not sit anywhere inside the row text columns.
					if (colOrder >= rowTextStartColNear && colOrder <= nearEndColOrder)
						return true;
				}
			}
			return false;
		}

		private iGCellKindAsMerged GetCellKindAsMerged(iGCellNavigator cell) {
			return GetCellKindAsMerged(cell.RowIndex, cell.ColIndex);
		}

		/// <summary>
		/// Roots store spans of at least 1 with one of them above 1. Covered cells store offsets
		/// below 1, so anything not Normal and not a root falls through to MergedNonRoot.
		/// </summary>
		private iGCellKindAsMerged GetCellKindAsMerged(int rowIndex, int colIndex) {
			iGCellData data = GetCellDataInternal(rowIndex, colIndex);
			if (data.SpanCols == 1 && data.SpanRows == 1)
				return iGCellKindAsMerged.Normal;
			else if (data.SpanCols > 1 || data.SpanRows > 1)
				return iGCellKindAsMerged.MergedRoot;
			return iGCellKindAsMerged.MergedNonRoot;
		}

		private int MergedCellExpandWidthDelta(int colOrder, int spanCols) {
			int delta = 0;
			// This starts at 1 because the root column's own width is already counted. For a
			// 3-column span with widths 50/40/30 and the middle column hidden, the delta is 30.
			for (int i = 1; i < spanCols; i++) {
				int colIndex = fColIdxFromOrd[colOrder + i];
				if (IsColVisible(colIndex))
					delta += fColDatas[colIndex].Width;
			}
			return delta;
		}

		private int MergedCellExpandHeightDelta(int rowIndex, int spanRows) {
			int delta = 0;
			// The same applies to rows: only visible rows below the root add height, and the root
			// row is excluded.
			for (int i = 1; i < spanRows; i++) {
				iGRowData data = GetRowDataInternal(rowIndex + i);
				if (IsRowVisibleInternal(data.Visible, data.VisibleParentExpanded, data.VisibleFiltered))
					delta += data.Height;
			}
			return delta;
		}

		private void IfMergedCellSetRowColToRoot(ref int rowIndex, ref int colOrder) {
			#region if has merged cells
			if (fMergedCellCountAll > 0) {
				iGCellData data = GetCellDataInternal(rowIndex, fColIdxFromOrd[colOrder]);
				// In a covered cell, a span below 1 is an offset back to the root. SpanCols of −2
				// means the root is two display columns to the left; 0 means the same column or
				// row.
				if (data.SpanCols < 1)
					colOrder = colOrder + data.SpanCols;
				if (data.SpanRows < 1)
					rowIndex = rowIndex + data.SpanRows;
			}
			#endregion
		}
		#endregion

		// Private
		//---------
		#region Private
		private bool IsMouseDataAreaRelatedToCellRows() {
			// Header and footer areas carry no data row, so their RowIndex must not be shifted
			// when rows change.
			return !fMouseData.IsEmpty && fMouseData.Area != iGMouseArea.Header && fMouseData.Area != iGMouseArea.Footer;
		}

		private void AdjustMouseDataBeforeRowAdded(int rowBefore, int rowCount) {
			StopAnyMouseAction(false, false);
			// A hot row at or after the insertion point moves down. With a hot row of 5 and 2 rows
			// inserted at 3, it becomes 7.
			if (IsMouseDataAreaRelatedToCellRows() && fMouseData.RowIndex >= rowBefore) {
				fMouseData.RowIndex += rowCount;
			}
			RefreshMouseDataWithTimer();
		}

		private void AdjustMouseDataBeforeRowRemoved(int rowIndex, int rowCount) {
			StopAnyMouseAction(false, false);
			if (IsMouseDataAreaRelatedToCellRows() && fMouseData.RowIndex >= rowIndex) {
				// A hot row inside the removed range is dropped. A hot row after the range moves
				// up: removing 3 rows at 2 turns row 6 into 3, and empties row 4.
				if (fMouseData.RowIndex < rowIndex + rowCount) {
					EmptyMouse();
				}
				else {
					fMouseData.RowIndex -= rowCount;
				}
			}
			RefreshMouseDataWithTimer();
		}

		private void RefreshMouseDataWithTimer() {
			// A 1 ms Windows Forms timer delays the re-hit-test to the message loop, after the row
			// change has finished.
			if (fRefreshMouseDataTimer == null) {
				fRefreshMouseDataTimer = new Timer();
				fRefreshMouseDataTimer.Interval = 1;
				fRefreshMouseDataTimer.Tick += new EventHandler(fRefreshMouseDataTimer_Tick);
			}

			// Calls that arrive while a tick is pending merge into that single tick.
			if (fRefreshMouseDataTimer.Enabled)
				return;
			fRefreshMouseDataTimer.Enabled = true;
		}

		private void fRefreshMouseDataTimer_Tick(object sender, EventArgs e) {
			if (!fRefreshMouseDataTimer.Enabled)
				return;
			// The timer is disabled before processing, so each request produces one mouse
			// re-evaluation.
			fRefreshMouseDataTimer.Enabled = false;
			ProcessMouseMove();
		}

		private bool StopAnyMouseAction(bool apply) { return StopAnyMouseAction(apply, true); }
		#endregion
	}
	#endregion

	#endregion

	#region Mouse
	public partial class iGrid {
		#region Overrides
		protected override void OnMouseMove(MouseEventArgs e) {
			ProcessMouseMove(e.X, e.Y, e.Button);
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			ProcessMouseDown(e.X, e.Y, e.Button);
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			ProcessMouseUp(e.X, e.Y, e.Button);
			base.OnMouseUp(e);
		}

		protected override void OnDoubleClick(EventArgs e) {
			ProcessDoubleClick();
			base.OnDoubleClick(e);
		}

		protected override void OnMouseLeave(EventArgs e) {
			// While auto-scrolling in the normal state, the mouse data is kept so scrolling can
			// continue outside the control.
			if (!IsAutoScroll() || fMouseData.State != iGControlState.Normal)
				EmptyMouse();
			ResetChangeSelectionOnMouseUp();
			base.OnMouseLeave(e);
		}

		protected override void OnLeave(EventArgs e) {
			EmptyMouse();
			CancelSearchAsType();
			ResetChangeSelectionOnMouseUp();
			base.OnLeave(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			// If a mouse action was stopped, the hot area is re-hit-tested with the currently held
			// buttons.
			if (StopAnyMouseAction(false))
				ProcessMouseMove(e.X, e.Y, Control.MouseButtons);

			bool canScrollHorz = CanScrollHorz();
			bool canScrollVert = CanScrollVert();
			// No scrolling happens if committing the current edit fails.
			if ((canScrollHorz || canScrollVert) && CommitAnyEdit()) {
				// Only Ctrl alone counts here, since Ctrl+Shift fails this equality. Ctrl prefers
				// horizontal scrolling, and without Ctrl vertical scrolling is preferred. Each
				// falls back to the other axis.
				if (Control.ModifierKeys == Keys.Control) {
					if (CanScrollHorz())
						HScrollBarWheel(e.Delta);
					else if (CanScrollVert())
						VScrollBarWheel(e.Delta);
				}
				else if (CanScrollVert())
					VScrollBarWheel(e.Delta);
				else if (CanScrollHorz())
					HScrollBarWheel(e.Delta);
			}
			base.OnMouseWheel(e);
		}
		#endregion

		#region Processing
		internal void ProcessMouseMove(int x, int y, MouseButtons button) {
			if (fDisposed)
				return;

			// Any move clears the lock that makes ProcessMouseDown ignore the next press.
			fLockFirstMouseDown = false;

			// During auto-scroll, all movement goes to the auto-scroll handler and no hit-testing
			// is done.
			if (IsAutoScroll()) {
				AutoScrollMouseMove(x, y);
				return;
			}

			// While a press is captured, moves go to the area where the press began, wherever the
			// pointer is now.
			if (IsMouseCapturedByGrid()) {
				if (fMouseData.Area == iGMouseArea.PressedSelection)
					ProcessSelectionMouseMovePressed(x, y);
				else if (fMouseData.Area == iGMouseArea.Header)
					ProcessHeaderMouseMovePressed(x, y, button);
				else if (fMouseData.Area == iGMouseArea.Footer)
					ProcessFooterMouseMovePressed(x, y, button);
				else if (fMouseData.Area == iGMouseArea.RowResize)
					ProcessRowResizeAreaMouseMovePressed(y);
				else if (fMouseData.Area == iGMouseArea.RowHdr)
					ProcessRowHdrMouseMovePressed(x, y, button);
				else if (fMouseData.Area == iGMouseArea.Cells)
					ProcessCellsMouseMovePressed(x, y, button);
				return;
			}

			// Hit-test order decides overlaps. The row resize zone is checked before the row
			// header and cells, so a point on a row edge resizes instead of selecting.
			RowToResizeInfo rowToResize;
			if (IsPointOverHeader(x, y))
				ProcessHeaderMouseMove(x, y, button);
			else if (IsPointOverFooter(x, y))
				ProcessFooterMouseMove(x, y, button);
			else if (GetRowToResize(x, y, out rowToResize))
				ProcessRowResizeAreaMouseMove(x, y, button, rowToResize);
			else if (IsPointOverRowHeader(x, y))
				ProcessRowHdrMouseMove(x, y, button);
			else if (IsPointOverCellsArea(x, y))
				ProcessCellsMouseMove(x, y, button);
			else
				EmptyMouse();
		}

		internal void ProcessMouseDown(int x, int y, MouseButtons button) {
			if (fDisposed)
				return;

			// Presses are ignored while a drop-down form is open.
			if (fDropDownManager != null && fDropDownManager.IsDropDownFormVisible)
				return;

			if (!fDoNotFocusOnMouseDown && !Focused)
				Focus();

			// Search-as-type is kept only while it is filtering rows; any other press cancels it.
			if (!IsSearchAsTypeFilteringActive())
				CancelSearchAsType();

			// A press during text editing, or while locked, is swallowed. The first-press lock is
			// one-shot and cleared here.
			if (IsGridInTextEdit() || fMouseDownLocked || fLockFirstMouseDown) {
				fLockFirstMouseDown = false;
				return;
			}

			// This is read before StopAnyMouseAction ends auto-scroll, so a press that ends
			// auto-scroll does nothing else.
			bool wasAutoScroll = IsAutoScroll();
			// The hit-test is refreshed so the dispatch below uses the area under the pointer now.
			if (StopAnyMouseAction(false) || fMouseData.IsEmpty)
				ProcessMouseMove(x, y, Control.MouseButtons);

			if (wasAutoScroll)
				return;

			// The middle button starts auto-scroll in every area, including empty space.
			if (button == MouseButtons.Middle) {
				StartAutoScrollOnMouseDown(x, y, button);
			}
			else if (!fMouseData.IsEmpty) {
				if (fMouseData.Area == iGMouseArea.Header)
					ProcessHeaderMouseDown(x, y, button);
				else if (fMouseData.Area == iGMouseArea.Footer)
					ProcessFooterMouseDown(x, y, button);
				else if (fMouseData.Area == iGMouseArea.RowResize)
					ProcessRowResizeAreaMouseDown(x, y, button);
				else if (fMouseData.Area == iGMouseArea.RowHdr)
					ProcessRowHdrMouseDown(x, y, button);
				else if (fMouseData.Area == iGMouseArea.Cells)
					ProcessCellsMouseDown(x, y, button);
			}
			else {
				ProcessEmptyAreaMouseDown(x, y, button);
			}
		}

		internal void ProcessMouseUp(int x, int y, MouseButtons button) {
			if (fDisposed)
				return;

			fLockFirstMouseDown = false;

			if (IsAutoScroll()) {
				if (button == MouseButtons.Middle)
					AutoScrollMiddleButtonUp(x, y);
				else
					StopAutoScroll();
			}
			else if (IsMousePressedSelection()) {
				StopMousePressedSelection(true);
				ProcessMouseMove();
			}
			else if (!fMouseData.IsEmpty) {
				if (fMouseData.Area == iGMouseArea.Header)
					ProcessHeaderMouseUp(x, y, button);
				else if (fMouseData.Area == iGMouseArea.Footer)
					ProcessFooterMouseUp(x, y, button);
				else if (fMouseData.Area == iGMouseArea.RowResize)
					ProcessRowResizeAreaMouseUp(button);
				else if (fMouseData.Area == iGMouseArea.RowHdr)
					ProcessRowHdrMouseUp(x, y, button);
				else if (fMouseData.Area == iGMouseArea.Cells)
					ProcessCellsMouseUp(x, y, button);
			}
			else {
				ProcessEmptyAreaMouseUp(x, y, button);
			}

			// This runs after every release, whichever branch handled it.
			ResetChangeSelectionOnMouseUp();
		}

		internal void ProcessDoubleClick() {
			if (fDisposed)
				return;

			if (IsGridInTextEdit() || fMouseDownLocked)
				return;

			// A double click reuses the area recorded by the last move or press and does no
			// hit-test of its own.
			if (fMouseData.IsEmpty)
				return;

			if (fMouseData.Area == iGMouseArea.Header)
				ProcessHeaderDoubleClick();
			else if (fMouseData.Area == iGMouseArea.Footer)
				ProcessFooterDoubleClick();
			else if (fMouseData.Area == iGMouseArea.RowResize)
				ProcessRowResizeAreaDoubleClick();
			else if (fMouseData.Area == iGMouseArea.RowHdr)
				ProcessRowHdrDoubleClick();
			else if (fMouseData.Area == iGMouseArea.Cells)
				ProcessCellsDoubleClick();
		}

		private void ProcessMouseMove() {
			// PointToClient needs a window handle.
			if (fDisposed || !IsHandleCreated)
				return;

			Point mousePos = PointToClient(Control.MousePosition);
			// The bounds check uses Width and Height. Points outside them, or over a scroll bar,
			// leave the mouse data unchanged.
			if (mousePos.X < 0 || mousePos.Y < 0 || mousePos.X >= Width || mousePos.Y >= Height)
				return;

			if (IsPointOverVScrollBar(mousePos.X, mousePos.Y) || IsPointOverHScrollBar(mousePos.X, mousePos.Y))
				return;

			ProcessMouseMove(mousePos.X, mousePos.Y, Control.MouseButtons);
		}
		#endregion

		#region Capture
		/// <summary>
		/// Determines whether the mouse is captured by the grid or one of its scroll bars.
		/// </summary>
		/// <returns>true if the mouse is captured; otherwise, false.</returns>
		public bool IsMouseCaptured() {
			return IsMouseCapturedByGrid() || IsMouseCapturedByVScrollBar() || IsMouseCapturedByHScrollBar();
		}

		internal bool IsMouseCapturedByGrid() {
			return !fMouseData.IsEmpty && fMouseData.State == iGControlState.Pressed;
		}

		internal bool IsMouseCapturedByVScrollBar() {
			return fVScrollBar.fSomePressed;
		}

		internal bool IsMouseCapturedByHScrollBar() {
			return fHScrollBar.fSomePressed;
		}

		internal void EmptyMouse() {
			StopAnyMouseAction(false);
			// MouseLeave is raised only when there was a hot area, so repeated calls raise it
			// once.
			if (!fMouseData.IsEmpty) {
				RaiseMouseLeaveEvent();
				fMouseData = iGMouseEventsData.Empty;
			}
		}
		#endregion

		#region Invalidation
		private void InvalidateMouseDataCellOnHotChangedIfRequired() {
			if (fMouseData.IsEmpty || !fRedraw)
				return;

			bool invalidate = false;
			switch (fMouseData.Area) {
				// When hot state changes, cells are repainted only if they show a check box or a
				// visible combo or ellipsis button.
				case iGMouseArea.Cells:
					invalidate = IsMouseOverCellWithControl();
					break;
				case iGMouseArea.Header:
					// Extra header cells are never repainted for hot changes, and other header
					// cells are repainted only when hot tracking is on.
					invalidate = !fMouseData.IsHeaderExtraCell && fHeaderHotTracking;
					break;
				case iGMouseArea.RowHdr:
					invalidate = fRowHeader.HotTracking;
					break;
				case iGMouseArea.RowResize:
					invalidate = fRowHeader.HotTracking;
					break;
			}
			if (invalidate)
				Invalidate(fMouseData.CellBounds);
		}

		private void InvalidateMouseDataCellOnPressChangedIfRequired() {
			if (fMouseData.IsEmpty || !fRedraw)
				return;

			bool invalidate = false;
			switch (fMouseData.Area) {
				case iGMouseArea.Cells:
					invalidate = IsMouseOverCellWithControl();
					break;
				case iGMouseArea.Header:
					// On press, header cells are repainted whatever the hot tracking setting. Row
					// headers are always repainted on press, and resize zones never are.
					invalidate = !fMouseData.IsHeaderExtraCell;
					break;
				case iGMouseArea.RowHdr:
					invalidate = true;
					break;
			}
			if (invalidate)
				Invalidate(fMouseData.CellBounds);
		}

		private bool IsMouseOverCellWithControl() {
			int colIndex = fColIdxFromOrd[fMouseData.ColOrder];
			iGCellStyle cellStyle = GetCellDataInternal(fMouseData.RowIndex, colIndex).Style;
			iGCellStyle rowCellStyle = GetRowDataInternal(fMouseData.RowIndex).CellStyle;
			iGCellStyle colCellStyle = fColDatas[colIndex].CellStyle;
			iGCellDrawType drawType = GetPropFromStyles_DrawType(cellStyle, rowCellStyle, colCellStyle);
			bool isCurRow, isCurCell, isReadOnly;
			GetCellCurrentAndReadOnlyStatuses(fMouseData.RowIndex, colIndex, cellStyle, rowCellStyle, colCellStyle, out isCurRow, out isCurCell, out isReadOnly);
			// Check boxes count whether or not the cell is read-only. Buttons count only when
			// ShowButtonsInCell allows them.
			if (drawType == iGCellDrawType.Check)
				return true;
			iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellStyle, rowCellStyle, colCellStyle);
			IiGDropDownControl dropDownControl = GetPropFromStyles_DropDownControl(cellStyle, rowCellStyle, colCellStyle);
			return (ShouldDrawComboButton(drawType, drawTypeFlags, dropDownControl) || ShouldDrawEllipsisButton(drawTypeFlags))
				&& ShowButtonsInCell(iGGridSection.Cells, isCurRow, isCurCell, isReadOnly);
		}
		#endregion

		#region Scrolling and cursor
		private void MouseOnScroll() {
			if (IsAutoScroll())
				return;

			if (IsMousePressedSelection()) {
				MousePressedSelectionOnScroll();
				return;
			}

			if (IsColMoving()) {
				MouseColMoveOnScroll();
				return;
			}

			if (fMouseData.IsEmpty)
				return;

			// After a scroll, the hot cell's stored bounds move with the content so later
			// invalidations hit the right rectangle. Extra header cells and the header's row
			// header cell keep their bounds.
			if (fMouseData.Area == iGMouseArea.Header) {
				if (!fMouseData.IsHeaderExtraCell && !fMouseData.IsHeaderRowHdr)
					fMouseData.CellBounds.Location = GetColHdrBounds(fMouseData.RowIndex, fMouseData.ColOrder).Location;
			}
			else if (fMouseData.Area == iGMouseArea.RowHdr) {
				fMouseData.CellBounds.Location = GetRowHdrBounds(fMouseData.RowIndex).Location;
			}
			else if (fMouseData.Area == iGMouseArea.Cells) {
				fMouseData.CellBounds.Location = GetCellBounds(fMouseData.RowIndex, fMouseData.ColOrder, false).Location;
			}

			// Over the header, a re-hit-test happens only with immediate column resizing.
			if (fMouseData.Area != iGMouseArea.Header || fImmediateColResizing)
				ProcessMouseMove();
		}

		private void SetCursor(Cursor cursor) {
			// fCursor caches the last requested cursor, so repeating a request does nothing.
			if (fCursor == cursor)
				return;
			fCursor = cursor;
			Cursor.Current = Cursor;
		}
		#endregion
	}
	#endregion
}
