using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.ComponentModel;

using System.Data;
using System.Data.Common;

namespace EvteRio.Windows.iGridLib
{
	// FillWithData
	public partial class iGrid: Control
	{
		#region Public

		/// <summary>
		/// Automatically creates new columns to match the data defined by a data source and fills them with it.
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <remarks>Only first Resultset in IDataReader will be used. Use iGFillWithDataOptions class to specify additional options.</remarks>
		public void FillWithDataCols(Object dataSource)
		{
			// Columns are built and the rows cleared, but no data rows are filled: the reader path
			// reads only when DataRowCount > 0, and the view path takes Min(..., 0). The reader is
			// left open for the caller.
			iGFillWithDataOptions options = new iGFillWithDataOptions
			{
				DataRowCount = 0,
				CloseDataReader = false
			};
			FillWithData(dataSource, options);
		}

		/// <summary>
		/// Automatically creates new columns or use current col set to match the data defined by a data source and fills them with it.
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <param name="options">The options that control how the FillWithData works.</param>
		public void FillWithData(Object dataSource, iGFillWithDataOptions options)
		{
			// Each source type is checked in turn, and a command is executed to get a reader. Any
			// other object, including null, throws ArgumentException rather than
			// ArgumentNullException.
			if(dataSource is DataTable)
			{
				FillWithData_DataTable((DataTable)dataSource, options);
			}
			else if(dataSource is DataView)
			{
				FillWithData_DataView((DataView)dataSource, options);
			}
			else if(dataSource is IDataReader)
			{
				FillWithData_DataReader((IDataReader)dataSource, options);
			}
			else if(dataSource is IDbCommand)
			{
				FillWithData_DbCommand((IDbCommand)dataSource, options);
			}
			else
			{
				throw new ArgumentException("The specified data source isn't supported", "dataSource");
			}
		}

		/// <summary>
		/// Automatically creates new columns to match the data defined by a data source and fills them with it.
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		public void FillWithData(Object dataSource)
		{
			iGFillWithDataOptions options = new iGFillWithDataOptions();
			FillWithData(dataSource, options);
		}

		/// <summary>
		/// Automatically creates new columns or use current col set to match the data defined by a data source and fills them with it.
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <param name="useCurColSet">Whether to use current col set instead of creating new columns.</param>
		public void FillWithData(Object dataSource, bool useCurColSet)
		{
			iGFillWithDataOptions options = new iGFillWithDataOptions
			{
				UseCurColSet = useCurColSet
			};
			FillWithData(dataSource, options);
		}

		/// <summary>
		/// Automatically creates new columns to match the data defined by a data source and fills them with it.
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <param name="dataStartRow">The data row to start from.</param>
		/// <param name="dataRowCount">The number of data rows to populate the grid rows with.</param>
		public void FillWithData(Object dataSource, int dataStartRow, int dataRowCount)
		{
			iGFillWithDataOptions options = new iGFillWithDataOptions
			{
				DataStartRow = dataStartRow,
				DataRowCount = dataRowCount
			};
			FillWithData(dataSource, options);
		}

		/// <summary>
		/// Automatically creates new columns or use current col set to match the data defined by a data source and fills them with it.
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <param name="useCurColSet">Whether to use current col set instead of creating new columns.</param>
		/// <param name="dataStartRow">The data row to start from.</param>
		/// <param name="dataRowCount">The number of data rows to populate the grid rows with.</param>
		public void FillWithData(Object dataSource, bool useCurColSet, int dataStartRow, int dataRowCount)
		{
			iGFillWithDataOptions options = new iGFillWithDataOptions
			{
				UseCurColSet = useCurColSet,
				DataStartRow = dataStartRow,
				DataRowCount = dataRowCount
			};
			FillWithData(dataSource, options);
		}

		/// <summary>
		/// Automatically creates new columns or use current col set to match the data defined by a data source and fills them with it.
		/// *
		/// Allows you to create a treelike structure in a flat data source defined by rowKeyCol and rowLevelCol.
		/// Those columns are used to fill row keys and row levels. Call the other overloads if you prefer adding keys and levels as new columns and/or create tree buttons.
		/// *
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <param name="useCurColSet">Whether to use current col set instead of creating new columns.</param>
		/// <param name="rowKeyCol">The key column.</param>
		/// <param name="rowLevelCol">The level column. This column contains and integer value.</param>
		/// <remarks>You must provide both a rowLevelCol and rowKeyCol parameters.</remarks>
		public void FillWithData(Object dataSource, bool useCurColSet, String rowKeyCol, String rowLevelCol)
		{
			iGFillWithDataOptions options = new iGFillWithDataOptions
			{
				UseCurColSet = useCurColSet,
				RowKeyCol = rowKeyCol,
				RowLevelCol = rowLevelCol
			};
			FillWithData(dataSource, options);
		}

		/// <summary>
		/// Automatically creates new columns or use current col set to match the data defined by a data source and fills them with it.
		/// *
		/// Allows you to create a treelike structure in a flat data source defined by rowKeyCol and rowLevelCol. Rowkey and rowlevel columns can be added as new columns.
		/// Call the GetDescendantsWith method in the FillWithDataRowAdded event handler to quickly and conveniently collect descendants.
		/// *
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <param name="useCurColSet">Whether to use current col set instead of creating new columns.</param>
		/// <param name="rowKeyCol">The key column.</param>
		/// <param name="addRowKeyCol">Whether to add a col for keys, if data source does not contain one. If data source does contain a rowKeyCol then it will be added regardless of the value of this flag.</param>
		/// <param name="rowLevelCol">The level column. This column contains and integer value.</param>
		/// <param name="addRowLevelCol">Whether to add a col for keys, if data source does not contain one. If data source does contain a RowLevelCol then it will be added regardless of the value of this flag.</param>
		/// <param name="addTreeButtons">Whether to display tree buttons.</param>
		/// <remarks>rowLevelCol and/or the rowKeyCol columns can either be already present in the data source or can be added as new columns.</remarks>
		public void FillWithData(Object dataSource, bool useCurColSet, String rowKeyCol, bool addRowKeyCol, String rowLevelCol, bool addRowLevelCol, bool addTreeButtons)
		{
			iGFillWithDataOptions options = new iGFillWithDataOptions
			{
				UseCurColSet = useCurColSet,
				RowKeyCol = rowKeyCol,
				AddRowKeyCol = addRowKeyCol,
				RowLevelCol = rowLevelCol,
				AddRowLevelCol = addRowLevelCol,
				AddTreeButtons = addTreeButtons
			};
			FillWithData(dataSource, options);
		}

		/// <summary>
		/// Automatically creates new columns or use current col set to match the data defined by a data source and fills them with it.
		/// *
		/// Allows you to create a treelike structure in a flat data source defined by rowKeyCol and rowLevelCol. Rowkey and rowlevel columns can be added as new columns.
		/// Call the GetDescendantsWith method in the FillWithDataRowAdded event handler to quickly and conveniently collect descendants.
		/// *
		/// Allows you to dynamically add data row by row through the <see cref="FillWithDataRowAdded"/> event.
		/// </summary>
		/// <param name="dataSource">The data source to populate iGrid rows with:
		/// <para>• <see cref="System.Data.DataTable"/> */</para>
		/// <para>• <see cref="System.Data.DataView"/> * /</para>
		/// <para>• <see cref="System.Data.IDataReader"/> */</para>
		/// <para>• <see cref="System.Data.IDbCommand"/> */</para>
		/// <para>*/ You must provide provider-specific implementation for DbProviderFactories.</para>
		/// </param>
		/// <param name="useCurColSet">Whether to use current col set instead of creating new columns.</param>
		/// <param name="rowKeyCol">The key column.</param>
		/// <param name="addRowKeyCol">Whether to add a col for keys, if data source does not contain one. If data source does contain a rowKeyCol then it will be added regardless of the value of this flag.</param>
		/// <param name="rowLevelCol">The level column. This column contains and integer value.</param>
		/// <param name="addRowLevelCol">Whether to add a col for keys, if data source does not contain one. If data source does contain a RowLevelCol then it will be added regardless of the value of this flag.</param>
		/// <param name="addTreeButtons">Whether to display tree buttons.</param>
		/// <param name="dataStartRow">The data row to start from.</param>
		/// <param name="dataRowCount">The number of data rows to populate the grid rows with.</param>
		/// <remarks>rowLevelCol and/or the rowKeyCol columns can either be already present in the data source or can be added as new columns.</remarks>
		public void FillWithData(Object dataSource, bool useCurColSet, String rowKeyCol, bool addRowKeyCol, String rowLevelCol, bool addRowLevelCol, bool addTreeButtons, int dataStartRow, int dataRowCount)
		{
			iGFillWithDataOptions options = new iGFillWithDataOptions
			{
				UseCurColSet = useCurColSet,
				RowKeyCol = rowKeyCol,
				AddRowKeyCol = addRowKeyCol,
				RowLevelCol = rowLevelCol,
				AddRowLevelCol = addRowLevelCol,
				AddTreeButtons = addTreeButtons,
				DataStartRow = dataStartRow,
				DataRowCount = dataRowCount
			};
			FillWithData(dataSource, options);
		}

		#endregion
		#region Private


		/// <summary>
		/// Clears every existing column together with its settings before adding new ones. A zero
		/// or negative count leaves the grid with no columns.
		/// </summary>
		private void FillWithData_SetColCount(int colCount)
		{
			Cols.Clear();

			if(colCount > 0)
			{
				Cols.AddRange(colCount);
			}
		}

		/// <summary>
		/// Boolean columns become check cells, the listed numeric types are right-aligned, and
		/// everything else is left-aligned. The type match is exact, so a nullable numeric type
		/// falls into the left-aligned branch. ReadOnly is always set to True or False, never left
		/// to inherit.
		/// </summary>
		private void FillWithData_SetColumnParams(iGCol col, Type type, String name, String caption, Boolean @readonly, Object defaultValue)
		{
			col.Text = caption;
			col.Key  = name;

			if(type == typeof(Boolean))
			{
				col.CellStyle.Type       = iGCellType.Check;
				col.CellStyle.TextAlign  = iGContentAlignment.MiddleLeft;
				col.CellStyle.ImageAlign = iGContentAlignment.MiddleCenter;
			}
			else if(type == typeof(Byte)    ||
					type == typeof(Decimal) ||
					type == typeof(Double)  ||
					type == typeof(Int32)   ||
					type == typeof(Int16)   ||
					type == typeof(Int64)   ||
					type == typeof(SByte)   ||
					type == typeof(Single)  ||
					type == typeof(UInt32)  ||
					type == typeof(UInt16)  ||
					type == typeof(UInt64))
			{
				col.CellStyle.TextAlign  = iGContentAlignment.MiddleRight;
				col.CellStyle.ImageAlign = iGContentAlignment.MiddleLeft;
			}
			else
			{
				col.CellStyle.TextAlign  = iGContentAlignment.MiddleLeft;
				col.CellStyle.ImageAlign = iGContentAlignment.MiddleLeft;
			}

			col.CellStyle.ValueType   = type;
			col.DefaultCellValue      = defaultValue;

			if (@readonly)
			{
				col.CellStyle.ReadOnly    = iGBool.True;
			}
			else
			{
				col.CellStyle.ReadOnly    = iGBool.False;
			}
		}

		private void FillWithData_DataTable(DataTable dataTable, iGFillWithDataOptions options)
		{
			if(dataTable == null)
			{
				throw new ArgumentNullException();
			}

			// Wrapping the table in a view of CurrentRows skips deleted rows, and it lets tables
			// and views share a single fill path.
			DataView dataView = new DataView(dataTable, null, null, DataViewRowState.CurrentRows);
			FillWithData_DataView(dataView, options);
		}

		private void FillWithData_DataView(DataView dataView, iGFillWithDataOptions options)
		{
			DataTable dataTable = dataView.Table;

			if(dataView == null)
			{
				throw new ArgumentNullException();
			}

			if(dataTable == null)
			{
				throw new ArgumentException();
			}

			if(options.DataStartRow < 0)
			{
				throw new ArgumentOutOfRangeException("dataStartRow");
			}

			if(options.DataRowCount < 0)
			{
				throw new ArgumentOutOfRangeException("dataRowCount");
			}

			// Auto-sorting is switched off so rows are not re-sorted while cells are set. The
			// finally block restores it and ends the update even if filling throws.
			Boolean keepSorted = this.StaySorted;
			BeginUpdate();
			this.StaySorted = false;

			try
			{
				// With 100 view rows, a start of 90 and a count of 50, this gives 10 rows. A start
				// past the end gives a negative count, and then no rows are added.
				int dataRowCount = Math.Min(dataView.Count - options.DataStartRow, options.DataRowCount);
				int colCount     = dataTable.Columns.Count;

				Boolean hasRowKeyCol   = false;
				Int32   rowKeyIndex    = -1;
				Boolean hasRowLevelCol = false;
				Int32   rowLevelIndex  = -1;

				if(!String.IsNullOrEmpty(options.RowKeyCol))
				{
					hasRowKeyCol = dataTable.Columns.Contains(options.RowKeyCol);

					if(hasRowKeyCol)
					{
						rowKeyIndex = dataTable.Columns[options.RowKeyCol].Ordinal;
					}
				}

				if(!String.IsNullOrEmpty(options.RowLevelCol))
				{
					hasRowLevelCol = dataTable.Columns.Contains(options.RowLevelCol);

					if(hasRowLevelCol)
					{
						rowLevelIndex = dataTable.Columns[options.RowLevelCol].Ordinal;
					}
				}

				// Columns are rebuilt only when the rows are replaced and the current column set
				// is not reused.
				if((!options.AppendRows) && (!options.UseCurColSet))
				{
					Boolean hasRowTextCol  = false;
					Int32   rowTextColIndex = -1;
					// A data column whose name equals the row text column key gets no ordinary
					// grid column, so the count drops by one.
					String  rowTextColKey  = RowTextCol.Key;

					if (!String.IsNullOrEmpty(rowTextColKey))
					{
						hasRowTextCol = dataTable.Columns.Contains(rowTextColKey);

						if(hasRowTextCol)
						{
							rowTextColIndex = dataTable.Columns[rowTextColKey].Ordinal;
							colCount--;
						}
					}

					if(hasRowKeyCol && !options.AddRowKeyCol)
					{
						colCount--;
					}

					if(hasRowLevelCol && !options.AddRowLevelCol)
					{
						colCount--;
					}

					FillWithData_SetColCount(colCount);


					// The grid index is the data ordinal minus one for each dropped column before
					// it. For example, with 5 data columns, the row text column at 1 and a key
					// column at 3 that is not added, data column 4 maps to 4 - 1 - 1 = 2.
					for(int c = (dataTable.Columns.Count - 1); c >= 0; c--)
					{
						if(!hasRowKeyCol || options.AddRowKeyCol || c != rowKeyIndex)
						{
							if(!hasRowLevelCol || options.AddRowLevelCol || c != rowLevelIndex)
							{
								DataColumn dataColumn = dataTable.Columns[c];

								int iGridColIndex = c;

								if(hasRowTextCol)
								{
									if(c > rowTextColIndex)
									{
										iGridColIndex--;
									}
									else if(c == rowTextColIndex)
									{
										iGridColIndex = -1;
									}
								}

								if(hasRowKeyCol && !options.AddRowKeyCol && c > rowKeyIndex)
								{
									iGridColIndex--;
								}

								if(hasRowLevelCol && !options.AddRowLevelCol && c > rowLevelIndex)
								{
									iGridColIndex--;
								}

								FillWithData_SetColumnParams(Cols[iGridColIndex], dataColumn.DataType, dataColumn.ColumnName, dataColumn.Caption, dataColumn.ReadOnly, dataColumn.DefaultValue);
							}
						}
					}
				}

				// Appended rows start after the existing rows. Otherwise the rows are cleared and
				// filling starts at 0.
				int firstAddedRowIndex = options.AppendRows ? this.fRowCount : 0;

				if(!options.AppendRows)
				{
					Rows.Clear();
				}

				if(dataRowCount > 0)
				{
					Rows.AddRange(dataRowCount);
				}

				// Columns are matched by key, which was set from the data column name, so this
				// works for both new and reused column sets. A negative index means no matching
				// grid column, and that value is skipped.
				int[] gridColIndices = new Int32[dataTable.Columns.Count];

				for(int c = (dataTable.Columns.Count - 1); c >= 0; c--)
				{
					gridColIndices[c] = ColKeyToIndex(dataTable.Columns[c].ColumnName, false);
				}

				if(dataRowCount > 0)
				{
					int lastTreeLevel = 0;

					for(int r = 0; r < dataRowCount; r++)
					{
						// The start row is an offset in view order, so the view's sort and filter
						// decide which rows are taken.
						DataRow row = dataView[options.DataStartRow + r].Row;

						int gridRowIndex = firstAddedRowIndex + r;

						for(int c = (dataTable.Columns.Count - 1); c >= 0; c--)
						{
							if(gridColIndices[c] >= 0)
							{
								SetCellValueAndInvalidateGrid(gridRowIndex, gridColIndices[c], row[c], false, true, false);
							}

							if(hasRowKeyCol)
							{
								SetRowKey(gridRowIndex, row[rowKeyIndex].ToString());
							}

							if(hasRowLevelCol)
							{
								// The level value is unboxed straight to Int32. Any other stored
								// type, or DBNull, throws InvalidCastException.
								Int32 level = (Int32)row[rowLevelIndex];
								SetRowLevel(gridRowIndex, level);

								if(options.AddTreeButtons)
								{
									SetRowTreeButton(gridRowIndex, iGTreeButtonState.Hidden);

									// Every row starts with a hidden button. A row exactly one
									// level deeper than the row before it makes that earlier row a
									// parent with a visible button. For levels 0,1,1,0, only the
									// first row shows a button.
									if((r > 0) && (level == lastTreeLevel + 1))
									{
										SetRowTreeButton(gridRowIndex - 1, iGTreeButtonState.Visible);
									}

									lastTreeLevel = level;
								}
							}
						}

						// The event is raised after all cells of the row are set. It carries the
						// DataRow and a null reader.
						if(this.FillWithDataRowAdded != null)
						{
							iGFillWithDataRowAddedEventArgs e = new iGFillWithDataRowAddedEventArgs(gridRowIndex, row, null);
							OnFillWithDataRowAdded(e);
						}
					}

					// Totals are recalculated once after the whole fill, not after each row.
					RecalcTotals();

					if(!options.AppendRows)
					{
						// Scroll positions are reset only when the rows were replaced, not when
						// appending.
						this.fVScrollBar.Value =  0;
						this.fHScrollBar.Value =  0;
					}
				}
			}
			finally
			{
				this.StaySorted = keepSorted;
				EndUpdate();
			}
		}

		private void FillWithData_DbCommand(IDbCommand command, iGFillWithDataOptions options)
		{
			if(command == null)
			{
				throw new ArgumentNullException();
			}

			// A reader created here is always closed in finally, whatever CloseDataReader says.
			IDataReader dataReader = command.ExecuteReader();

			try
			{
				FillWithData_DataReader(dataReader, options);
			}
			finally
			{
				dataReader.Close();
			}
		}

		private void FillWithData_DataReader(IDataReader dataReader, iGFillWithDataOptions options)
		{
			if(dataReader == null)
			{
				throw new ArgumentNullException();
			}

			if(options.DataStartRow < 0)
			{
				throw new ArgumentOutOfRangeException("dataStartRow");
			}

			if(options.DataRowCount < 0)
			{
				throw new ArgumentOutOfRangeException("dataRowCount");
			}

			Boolean keepSorted = this.StaySorted;
			BeginUpdate();
			this.StaySorted = false;

			try
			{
				// The schema table has one row per result column, with ColumnName, ColumnOrdinal,
				// DataType and IsReadOnly. Turning off case sensitivity makes the ColumnName
				// lookups below ignore case.
				DataTable dataTable = dataReader.GetSchemaTable();
				dataTable.CaseSensitive = false;

				int dtColumnsCount = dataTable.Rows.Count;
				int colCount       = dtColumnsCount;

				Boolean hasRowKeyCol   = false;
				Int32   rowKeyIndex    = -1;
				Boolean hasRowLevelCol = false;
				Int32   rowLevelIndex  = -1;

				if(!String.IsNullOrEmpty(options.RowKeyCol))
				{
					// Single quotes are doubled so the name stays one string literal in the filter
					// expression. For example, O'Neil becomes 'O''Neil'.
					DataRow[] rows = dataTable.Select("ColumnName = '" + options.RowKeyCol.Replace("'", "''") + "'");
					hasRowKeyCol = rows.Length != 0;

					if(hasRowKeyCol)
					{
						rowKeyIndex = (Int32)rows[0]["ColumnOrdinal"];
					}
				}

				if(!String.IsNullOrEmpty(options.RowLevelCol))
				{
					DataRow[] rows = dataTable.Select("ColumnName = '" + options.RowLevelCol.Replace("'", "''") + "'");
					hasRowLevelCol = rows.Length != 0;

					if(hasRowLevelCol)
					{
						rowLevelIndex = (Int32)rows[0]["ColumnOrdinal"];
					}
				}

				int[] gridColIndices = new Int32[ dtColumnsCount ];

				if((!options.AppendRows) && (!options.UseCurColSet))
				{
					Boolean hasRowTextCol  = false;
					Int32   rowTextColIndex = 0;
					String  rowTextColKey  = RowTextCol.Key;

					if (!String.IsNullOrEmpty(rowTextColKey))
					{
						for(int c = (dataTable.Rows.Count - 1); c >= 0; c--)
						{
							if((dataTable.Rows[c]["ColumnName"] as String).Equals(rowTextColKey, StringComparison.InvariantCultureIgnoreCase))
							{
								hasRowTextCol = true;
								rowTextColIndex = c;
								colCount--;
								break;
							}
						}
					}

					if(hasRowKeyCol && !options.AddRowKeyCol)
					{
						colCount--;
					}

					if(hasRowLevelCol && !options.AddRowLevelCol)
					{
						colCount--;
					}

					FillWithData_SetColCount(colCount);

					for(int c = 0; c < dtColumnsCount; c++)
					{
						gridColIndices[c] = -1;

						if(!hasRowKeyCol || options.AddRowKeyCol || c != rowKeyIndex)
						{
							if(!hasRowLevelCol || options.AddRowLevelCol || c != rowLevelIndex)
							{
								DataRow dtColumn = dataTable.Rows[c];

								int iGridColIndex = c;

								if(hasRowTextCol)
								{
									if(c > rowTextColIndex)
									{
										iGridColIndex--;
									}
									else if(c == rowTextColIndex)
									{
										iGridColIndex = -1;
									}
								}

								if(hasRowKeyCol && !options.AddRowKeyCol && c > rowKeyIndex)
								{
									iGridColIndex--;
								}

								if(hasRowLevelCol && !options.AddRowLevelCol && c > rowLevelIndex)
								{
									iGridColIndex--;
								}

								gridColIndices[c] = iGridColIndex + 1;

								FillWithData_SetColumnParams(Cols[iGridColIndex], dtColumn["DataType"] as Type, dtColumn["ColumnName"] as String, dtColumn["ColumnName"] as String, (bool)dtColumn["IsReadOnly"], null);
							}
						}
					}
				}
				else
				{
					for(int c = 0; c < dtColumnsCount; c++)
					{
						// When reusing or appending, result columns are matched to existing grid
						// columns by key. A negative index means the value is skipped.
						gridColIndices[c] = ColKeyToIndex(dataTable.Rows[c]["ColumnName"] as String, false);
					}
				}

				if(!options.AppendRows)
				{
					Rows.Clear();
				}

				// When the count is 0, nothing is read, but the rows have already been cleared
				// unless appending.
				if(options.DataRowCount > 0)
				{
					Object[] data     = new Object [dtColumnsCount];
					int  lastTreeLevel = 0;
					int  readRowCount  = 0;
					int  processedRows = 0;

					// The count is tested before Read so the reader is not advanced past the last
					// wanted record. Readers are forward-only, so the first DataStartRow records
					// are read and thrown away. With a start of 10 and a count of 5, records 11 to
					// 15 are loaded.
					while((readRowCount < options.DataRowCount) && dataReader.Read())
					{
						processedRows++;

						if(processedRows > options.DataStartRow)
						{
							readRowCount++;

							// Rows are added one at a time because a reader does not give its row
							// count in advance.
							int gridRowIndex = AddRowRange(fRowCount, 1);
							// The same buffer is overwritten for every record. The event handler
							// gets the reader positioned on the current record.
							dataReader.GetValues(data);

							for(int c = 0; c < dtColumnsCount; c++)
							{
								if(gridColIndices[c] >= 0)
								{
									SetCellValueAndInvalidateGrid(gridRowIndex, gridColIndices[c], data[c], false, true, false);
								}

								if(hasRowKeyCol)
								{
									SetRowKey(gridRowIndex, data[rowKeyIndex].ToString());
								}

								if(hasRowLevelCol)
								{
									Int32 level = (Int32)data[rowLevelIndex];
									SetRowLevel(gridRowIndex, level);

									if(options.AddTreeButtons)
									{
										SetRowTreeButton(gridRowIndex, iGTreeButtonState.Hidden);

										// This test uses the grid index, so when appending, the
										// row before the first new row can be a pre-existing row.
										if((gridRowIndex > 0) && (level == lastTreeLevel + 1))
										{
											SetRowTreeButton(gridRowIndex - 1, iGTreeButtonState.Visible);
										}

										lastTreeLevel = level;
									}
								}
							}

							if(this.FillWithDataRowAdded != null)
							{
								iGFillWithDataRowAddedEventArgs e = new iGFillWithDataRowAddedEventArgs(gridRowIndex, null , dataReader);
								OnFillWithDataRowAdded(e);
							}
						}
					}

					RecalcTotals();
				}
			}
			finally
			{
				this.StaySorted = keepSorted;
				EndUpdate();

				// A reader passed in directly is closed only on request. The command path closes
				// its reader anyway.
				if(options.CloseDataReader)
				{
					dataReader.Close();
				}
			}
		}

		/// <summary>
		/// Raises the FillWithDataRowAdded event.
		/// </summary>
		/// <param name="e">An iGFillWithDataRowAddedEventArgs that contains the event data.</param>
		protected virtual void OnFillWithDataRowAdded(iGFillWithDataRowAddedEventArgs e)
		{
			// Nothing is raised when no handler is attached.
			if(FillWithDataRowAdded != null)
			{
				FillWithDataRowAdded(this, e);
			}
		}

		#endregion

		#region Events
		///<summary>
		/// Occurs when a next row has been created and populated from within the FillWithData method.
		/// </summary>
		[Category("Rows"),
		Description("Occurs when a next row has been created and populated from within the FillWithData method.")]
		public event iGFillWithDataRowAddedEventHandler FillWithDataRowAdded;
		#endregion
	}
}
