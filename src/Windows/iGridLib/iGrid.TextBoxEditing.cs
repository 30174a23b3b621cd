using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;

namespace EvteRio.Windows.iGridLib
{
	/// <summary>
	/// Represents the iGrid grid control. 
	/// Allows you to display and edit tabular data in the highly customizable grid cells.
	/// </summary>
	public partial class iGrid: System.Windows.Forms.Control, ISupportInitialize
	{
		/// <summary>
		/// Tries to commit text editing.
		/// </summary>
		/// <param name="newValue"></param>
		/// <param name="valueSpecified"></param>
		/// <returns></returns>
		internal bool TryToCommitTextEdit(object newValue, bool valueSpecified)
		{
			// Returns true when the text box must stay in edit mode, because the host chose
			// Proceed or a conversion error was shown. Returns false when there is no edit cell or
			// the edit was committed or cancelled. fTextBox_Validating uses the result as
			// e.Cancel, so true keeps focus in the text box.
			if(fEditCell.IsEmpty)
				return false;

			Exception exception = null;

			object conv = null;
			iGCellData data = GetCellData(fEditCell.RowIndex, fEditCell.ColIndex);
			iGCellStyle rowStyle = GetRowDataInternal(fEditCell.RowIndex).CellStyle;
			iGCellStyle colStyle = fColDatas[fEditCell.ColIndex].CellStyle;
			string text = fCellEditControl.Text;
			int newImageIndex = 0;
			object newDropDownControlItem = null;
			iGCellDrawType drawType;
			IiGDropDownControl dropDownControl;
			bool canUseDropDown;
			iGCellDrawTypeFlags drawTypeFlags;
			MethodInfo parseMethod;

			if(valueSpecified)
			{
				// The value comes from an auto-complete selection, so text conversion is skipped.
				conv = newValue;
			}
			else if(fCellEditor.PassValueAsText)
			{
				try
				{
					Type type;
					if(string.IsNullOrEmpty(text))
					{
						// Empty text is converted by the EmptyStringAs setting taken from the
						// cell, row and column styles. The parse paths below are never reached.
						iGEmptyStringAs emptyStringAs = GetPropFromStyles_EmptyStringAs(data.Style, rowStyle, colStyle);
						switch(emptyStringAs)
						{
							case iGEmptyStringAs.DBNull:
								conv = DBNull.Value;
								break;
							case iGEmptyStringAs.Null:
								conv = null;
								break;
							case iGEmptyStringAs.Zero:

								// A Zero setting yields a zero of the value type, for example 0m
								// for decimal. When no numeric type is known, including when the
								// current value is DBNull, it yields an int 0.
								type = GetPropFromStyles_ValueType(data.Style, rowStyle, colStyle);
								if(type == null && data.Value != null)
									type = data.Value.GetType();
								if(type != null && IsNumericType(type))
									conv = Convert.ChangeType(0, type);
								else
									conv = 0;
								break;

							case iGEmptyStringAs.String:
							default:
								conv = string.Empty;
								break;
						}
					}
					else
					{
						type = GetPropFromStyles_ValueType(data.Style, rowStyle, colStyle);
						IFormatProvider formatProvider = GetPropFromStyles_FormatProvider(data.Style, rowStyle, colStyle);

						// The style's value type wins over the current value's type. A DBNull
						// current value gives no type.
						Type originalType;
						if(type != null)
							originalType = type;
						else if(data.Value != null && data.Value != DBNull.Value)
							originalType = data.Value.GetType();
						else
							originalType = null;
						// No value type is known from the styles or the current value, so the text
						// is tried as int, long, decimal and then double, and kept as a string if
						// all fail. With the given format provider, "42" gives int 42,
						// "3000000000" gives long, "1.5" gives decimal 1.5, "1e30" is too large
						// for decimal and gives double, and "abc" stays a string.
						if(originalType == null)
						{
							int intValue;
							if(int.TryParse(text, NumberStyles.Any, formatProvider, out intValue))
								conv = intValue;
							else
							{
								long longValue;
								if(long.TryParse(text, NumberStyles.Any, formatProvider, out longValue))
									conv = longValue;
								else
								{
									decimal decimalValue;
									if(decimal.TryParse(text, NumberStyles.Any, formatProvider, out decimalValue))
										conv = decimalValue;
									else
									{
										double doubleValue;
										if(double.TryParse(text, NumberStyles.Any, formatProvider, out doubleValue))
											conv = doubleValue;
										else
											conv = text;
									}
								}
							}
						}
						else if(IsNumericType(originalType))
						{
							// Look for Parse(string, NumberStyles.Any, IFormatProvider)
							parseMethod = originalType.GetMethod("Parse",
								new Type[] { typeof(string), typeof(NumberStyles), typeof(IFormatProvider) });
							// When the type has no such Parse overload, conv stays null.
							if(parseMethod != null)
							{
								try
								{
									conv = parseMethod.Invoke(null, new object[] { text, NumberStyles.Any, formatProvider });
								}
								catch(Exception ex)
								{
									// Invoke wraps the exception thrown by Parse. It is unwrapped
									// so the message shown or passed to BeforeCommitEdit is the
									// parse error itself, for example an OverflowException for
									// "300" into a byte.
									throw ex.InnerException;
								}
							}
						}
						else if(originalType.IsEnum)
						{
							conv = Enum.Parse(originalType, text, true);
							// Enum.Parse also accepts numeric text that names no member, such as
							// "7". GetName returns null for such values, so they are rejected here
							// as a cast error.
							if(Enum.GetName(originalType, conv) == null)
								throw new System.InvalidCastException();
						}
						else
							conv = Convert.ChangeType(text, originalType, formatProvider);
					}
				}
				catch(Exception ex)
				{
					// The error is kept rather than thrown. A later drop-down match may clear it,
					// and BeforeCommitEdit receives it.
					exception = ex;
				}
			}
			else
			{
				// This editor supplies a typed value itself, and the text is not parsed.
				conv = fCellEditor.Value;
			}

			drawType = GetPropFromStyles_DrawType(data.Style, rowStyle, colStyle);
			dropDownControl = GetPropFromStyles_DropDownControl(data.Style, rowStyle, colStyle);
			canUseDropDown = CanEditCellWithDropDown(drawType, dropDownControl);

			// fSaveTextAsIs is set by Shift+Enter. It skips list matching so the typed text is
			// committed as converted.
			if(canUseDropDown && !fSaveTextAsIs)
			{
				drawTypeFlags = GetPropFromStyles_DrawTypeFlags(data.Style, rowStyle, colStyle);

				try
				{
					// The list is matched by text only under AutoSubstitution, when the value did
					// not come from an auto-complete selection, and when ComboPreferValue is not
					// set. In every other case, or when no item has that text, the converted value
					// is used for the match.
					if(dropDownControl.AutoSubstitution &&
						!valueSpecified && (drawTypeFlags & iGCellDrawTypeFlags.ComboPreferValue)
						!= iGCellDrawTypeFlags.ComboPreferValue)
					{
						newDropDownControlItem = dropDownControl.GetItemByText(text);
					}
					else
						newDropDownControlItem = null;
					if(newDropDownControlItem == null)
						newDropDownControlItem = dropDownControl.GetItemByValue(conv, true);
				}
				catch
				{
					// A failure in either lookup counts as no match and does not raise an error
					// here.
					newDropDownControlItem = null;
				}

				// A matched list item overrides the parsed value and clears any conversion error.
				// Text that failed to parse is still accepted when it matches an item.
				if(newDropDownControlItem != null)
				{
					newImageIndex = dropDownControl.GetItemImageIndex(newDropDownControlItem);
					conv = dropDownControl.GetItemValue(newDropDownControlItem);
					exception = null;
				}
				else
					newImageIndex = -1;
			}
			else
			{
				// Cells without a drop-down keep their current image index.
				newImageIndex = data.ImageIndex;
				newDropDownControlItem = null;
			}


			// With SilentValidation a conversion error does not stop the commit. It reaches
			// BeforeCommitEdit as the exception argument and the handler decides. Otherwise the
			// error is shown and the cell stays in edit mode.
			if(exception == null || fSilentValidation)
			{
				// The handler may replace the value, image index and list item through the ref
				// arguments before the result is applied.
				switch(DoBeforeCommitEdit(fEditCell.RowIndex, fEditCell.ColIndex,
					text, ref conv, ref newImageIndex, ref newDropDownControlItem, exception))
				{
					case iGEditResult.Commit:
						CommitTextEditAfterValidation(conv, newImageIndex, newDropDownControlItem, canUseDropDown);
						break;
					case iGEditResult.Cancel:
						CancelEditCellAsTextBox();
						break;
					// Proceed keeps the text box in edit mode with its current text. Returning
					// true cancels Validating.
					case iGEditResult.Proceed:
						// A very rare case. Means just lock the current value in the text box so that the cell is still in the edit mode.
						fLockFirstMouseDown = true;
						return true;
				}
			}
			else
			{
				fLockFirstMouseDown = true;
				MessageBox.Show(this, exception.Message, Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}

			return false;
		}

		#region Text box event handlers

		private void fTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Marking these keys as input keys makes KeyDown receive them, instead of the form
			// using them for navigation or its accept and cancel buttons.
			if(e.KeyCode == Keys.Tab || e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape || e.KeyCode == Keys.F4)
			{
				e.IsInputKey = true;
			}
		}
		private void fTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// While the auto-complete list is visible it sees keys first. A key it handles never
			// reaches the grid or the TextBoxKeyDown event.
			ProcessKeyDownByAutoCompleteControl(e);
			if(e.Handled)
				return;

			iGTextBoxKeyDownEventArgs args = DoTextBoxKeyDown(e.KeyData);

			// Null means no cell is being edited. The key is swallowed.
			if(args == null)
			{
				e.Handled = true;
				return;
			}

			if(args.SuppressKeyPress)
			{
				e.SuppressKeyPress = true;
				return;
			}

			if(!args.DoDefault)
			{
				e.Handled = true;
				return;
			}

			switch(e.KeyCode)
			{
				case Keys.Enter:
					if(!fEditCell.IsEmpty)
					{
						if(e.Shift)
						{
							// Shift+Enter commits the text as typed, without list matching. Moving
							// focus to the grid triggers the commit.
							fSaveTextAsIs = true;
							Focus();
						}
						else
						{
							// A plain Enter in a multiline editor is left unhandled so the text
							// box inserts a line break.
							if(fCellEditor.Multiline)
								return;
							else
								Focus();
						}
					}
					e.SuppressKeyPress = true;
					break;
				case Keys.Escape:
					// Escape with a modifier keeps its default handling.
					if(e.Alt || e.Control || e.Shift)
						return;
					CancelEditCellAsTextBox();
					e.SuppressKeyPress = true;
					break;
				case Keys.Tab:
					if(fProcessTab)
					{
						// Moving focus to the grid runs Validating and so commits the text. The
						// Tab is processed as a grid key only when focus really moved.
						Focus();

						// final validation
						if(Focused)
						{
							Keys modKeys = Control.ModifierKeys;
							if(!ProcessKeyDown(Keys.Tab, (modKeys & Keys.Shift) == Keys.Shift,
								(modKeys & Keys.Control) == Keys.Control, (modKeys & Keys.Alt) == Keys.Alt))
								return;
						}
					}
					else if(Parent != null)
					{
						// Without grid Tab processing, Tab leaves the grid for the next tab stop
						// in the parent, wrapping at the end.
						Parent.SelectNextControl(this, true, true, false, true);
					}

					e.SuppressKeyPress = true;
					break;

				case Keys.F4:
					if(e.Alt || e.Control || e.Shift)
						return;

					if(!CanEditCellWithDropDown(fEditCell.RowIndex, fEditCell.ColIndex))
						return;

					{
						// The edit cell is copied before Focus(), because moving focus to the grid
						// runs the commit through Validating.
						iGCellNavigator cellToEdit = fEditCell;
						Focus();
						// If Validating was cancelled, focus stayed in the text box and the edit
						// continues, so no drop-down is opened.
						if(!Focused)
							break;

						iGCellStyle cellStyle = GetCellDataInternal(cellToEdit.RowIndex, cellToEdit.ColIndex).Style;
						iGCellStyle rowStyle = GetRowDataInternal(cellToEdit.RowIndex).CellStyle;
						iGCellStyle colStyle = fColDatas[cellToEdit.ColIndex].CellStyle;

						// Editing restarts on the same cell, this time through its drop-down.
						StartEditCellOnKeyPress('\0', Keys.F4, cellStyle, rowStyle, colStyle, true);
						break;
					}

				default:
					return;
			}

			e.Handled = true;
		}
		private void fTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			ProcessKeyPressByAutoCompleteControl(e);

			if(e.Handled)
				return;

			e.Handled = !DoTextBoxKeyPress(e.KeyChar);

			if(!e.Handled)
			{
				char keyChar = e.KeyChar;
				// The filter may replace the character. A '\0' result drops it.
				e.Handled = !DoTextBoxFilterChar(fEditCell.RowIndex, fEditCell.ColIndex, ref keyChar, true);
				e.KeyChar = keyChar;
				// Enter in a single-line editor, Tab and Escape are handled in KeyDown. Swallowing
				// their characters here keeps them out of the text.
				if((e.KeyChar == 13 && !fCellEditor.Multiline) || e.KeyChar == '\t' ||
					e.KeyChar == 27)
					e.Handled = true;
			}
		}
		private void fTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			ProcessKeyUpByAutoCompleteControl(e);

			if(e.Handled)
				return;

			DoTextBoxKeyUp(e.KeyData);
		}
		private void fTextBox_LostFocus(object sender, EventArgs e)
		{
			HideAutoCompleteControl();
		}
		private void fTextBox_Validating(object sender, CancelEventArgs e)
		{
			// Cancelling keeps focus in the text box while TryToCommitTextEdit reports that
			// editing must continue.
			e.Cancel = TryToCommitTextEdit(null, false);

		}

		private bool IsNumericType(Type type)
		{
			if(!type.IsEnum)
			{
				// Enums are excluded first, because GetTypeCode of an enum returns the code of its
				// underlying integral type. Char and Boolean do not count as numeric.
				switch(Type.GetTypeCode(type))
				{
					case TypeCode.Single:
					case TypeCode.Double:
					case TypeCode.Decimal:
					case TypeCode.SByte:
					case TypeCode.Byte:
					case TypeCode.Int16:
					case TypeCode.UInt16:
					case TypeCode.Int32:
					case TypeCode.UInt32:
					case TypeCode.Int64:
					case TypeCode.UInt64:
						return true;
				}
			}

			return false;
		}

		private void fTextBox_TextChanged(object sender, EventArgs e)
		{
			string textBoxText = fCellEditControl.Text;

			// The auto-complete list is updated before the TextBoxTextChanged event is raised.
			AdjustAutoCompleteControl(textBoxText);

			DoTextBoxTextChanged(textBoxText);
		}
		private void fTextBox_MouseHover(object sender, System.EventArgs e)
		{
			DoTextBoxMouseHover();
		}
		private void fTextBox_MouseLeave(object sender, System.EventArgs e)
		{
			DoTextBoxMouseLeave();
		}
		private void fTextBox_MouseEnter(object sender, System.EventArgs e)
		{
			DoTextBoxMouseEnter();
		}
		private void fTextBox_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DoTextBoxMouseDoubleClick(e);
		}
		private void fTextBox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DoTextBoxMouseClick(e);
		}
		private void fTextBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DoTextBoxMouseMove(e);
		}
		private void fTextBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DoTextBoxMouseUp(e);
		}
		private void fTextBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DoTextBoxMouseDown(e);
		}
		#endregion

		#region Auto Complete methods


		/// <summary>
		/// Makes sure the auto complete manager is initialized.
		/// </summary>
		private void AdjustAutoCompleteManager()
		{
			if(fAutoCompleteManager == null)
				fAutoCompleteManager = new iGDropDownManager(this);
		}
		/// <summary>
		/// Returns true if the AutoComplete combo box will be active in case of text editing.
		/// </summary>
		/// <returns></returns>
		private bool IsAutoCompleteActive()
		{
			// Auto-complete applies only to text box editing of a live edit cell.
			if(fEditCell.IsEmpty || fEditType != iGEditType.TextBox || fAutoCompleteManager == null)
				return false;
			return fAutoCompleteManager.IsDropDownFormVisible;
		}
		/// <summary>
		/// Sets up the fAutoCompleteControl.
		/// </summary>
		/// <param name="rowIndex">Specify -1 to setup to the column header</param>
		/// <param name="colIndex"></param>
		/// <param name="cellStyle"></param>
		/// <param name="rowStyle"></param>
		/// <param name="colStyle"></param>
		private void SetupAutoCompleteControl(int rowIndex, int colIndex, iGCellStyle cellStyle,
			iGCellStyle rowStyle, iGCellStyle colStyle)
		{
			fAutoCompleteControl = GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle) as IiGAutoCompleteControl;

			// Row -1 is a column header. Only cells raise RequestAutoCompleteControl, where the
			// host may swap the control or return null to disable auto-complete.
			if(rowIndex != -1)
				fAutoCompleteControl = DoRequestAutoCompleteControl(rowIndex, colIndex, fAutoCompleteControl);

			if(fAutoCompleteControl == null)
				return;

			bool rowIsEven = IsEvenRowInternal(rowIndex);

			// The drop-down uses the cell's font in its normal state, so the suggestions match the
			// cell text.
			Font font = GetUniCellFont(iGGridSection.Cells, rowIndex, colIndex, cellStyle, rowStyle, colStyle, iGControlState.Normal,
				rowIsEven, !rowIsEven, false, false);

			fAutoCompleteControl.ValueSelected += 
				new iGAutoCompleteControlValueSelectedEventHandler(fAutoCompleteControl_ValueSelected);

			fAutoCompleteControlControl = fAutoCompleteControl.GetDropDownControl(this, font, typeof(IiGAutoCompleteControl));
		}
		/// <summary>
		/// Adjusts the drop down location and creates/updates the auto complete control behind.
		/// </summary>
		private void AdjustAutoCompleteControl(string textBoxText)
		{
			if(fAutoCompleteControl == null || fAutoCompleteControlControl == null || fEditCell.IsEmpty)
				return;

			AdjustAutoCompleteManager();

			// OnCellTextChange decides whether suggestions exist for the text. The list is shown
			// or moved when they do and hidden when they do not.
			if(fAutoCompleteControl.OnCellTextChange(textBoxText))
			{
				if(fAutoCompleteManager.IsDropDownFormVisible)
				{
					fAutoCompleteManager.AdjustSizeAndLocation(this,
						GetCellBoundsToPassToDropDownManager(fEditCell.RowIndex, fEditCell.ColIndex));
				}
				else
				{
					fAutoCompleteManager.ShowDropDown(
						GetCellBoundsToPassToDropDownManager(fEditCell.RowIndex, fEditCell.ColIndex),
						fAutoCompleteControl, fAutoCompleteControlControl, false, false, fTextRenderingHint);
				}
			}
			else
			{
				fAutoCompleteManager.HideDropDown(true);
			}
			// The edit cell is repainted whether the list was shown or hidden.
			InvalidateCell(fEditCell.RowIndex, fEditCell.ColIndex);
		}
		/// <summary>
		/// Resets the AutoCompleteControl
		/// </summary>
		private void ResetAutoCompleteControl()
		{
			// The list is hidden before the references are dropped.
			if(fAutoCompleteManager != null)
				fAutoCompleteManager.HideDropDown(true);
			fAutoCompleteControl = null;
			fAutoCompleteControlControl = null;
		}
		private void HideAutoCompleteControl()
		{
			if(fAutoCompleteManager != null)
				fAutoCompleteManager.HideDropDown(true);
		}
		private void ProcessKeyDownByAutoCompleteControl(System.Windows.Forms.KeyEventArgs e)
		{
			if(fAutoCompleteControl != null && fAutoCompleteManager != null &&
				fAutoCompleteManager.IsDropDownFormVisible)
				fAutoCompleteControl.ProcessKeyDown(e);
		}
		private void ProcessKeyPressByAutoCompleteControl(System.Windows.Forms.KeyPressEventArgs e)
		{
			if(fAutoCompleteControl != null && fAutoCompleteManager != null &&
				fAutoCompleteManager.IsDropDownFormVisible)
				fAutoCompleteControl.ProcessKeyPress(e);
		}
		private void ProcessKeyUpByAutoCompleteControl(System.Windows.Forms.KeyEventArgs e)
		{
			AdjustAutoCompleteManager();
			if(fAutoCompleteControl != null && fAutoCompleteManager != null &&
				fAutoCompleteManager.IsDropDownFormVisible)
				fAutoCompleteControl.ProcessKeyUp(e);
		}

		private void fAutoCompleteControl_ValueSelected(object sender, iGAutoCompleteControlValueSelectedEventArgs e)
		{
			// The selected value is committed directly, without text conversion or list matching
			// by text.
			TryToCommitTextEdit(e.Value, true);
		}
		#endregion Auto Complete methods

		#region Event invokers

		#region OnRequestEdit(+/do)
		/// <summary>
		/// Raises the RequestEdit event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnRequestEdit(iGRequestEditEventArgs e)
		{
			if(RequestEdit != null)
				RequestEdit(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnRequestEdit.
		/// Rises the RequestEdit event.
		/// </summary>
		private bool DoRequestEdit(int rowIndex, int colIndex, char keyChar, ref string text,
			bool doDefault)
		{
			// Public event arguments carry a column index one less than the internal one. Every
			// invoker here subtracts 1, so internal column 3 is reported as 2.
			iGRequestEditEventArgs args = new iGRequestEditEventArgs(rowIndex, colIndex - 1, keyChar, text, doDefault);
			OnRequestEdit(args);
			// The handler may replace the text that editing starts with.
			text = args.Text;
			return args.DoDefault;
		}
		#endregion OnRequestEdit(+/do)

		#region OnQuitCustomEdit(+/do)
		/// <summary>
		/// Raises the QuitCustomEdit event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnQuitCustomEdit(EventArgs e)
		{
			if(QuitCustomEdit != null)
				QuitCustomEdit(this, e);
		}
		private void DoQuitCustomEdit()
		{
			OnQuitCustomEdit(EventArgs.Empty);
		}
		#endregion OnQuitCustomEdit(+/do)

		#region OnBeforeCommitEdit(+/do)
		/// <summary>
		/// Raises the BeforeCommitEdit event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnBeforeCommitEdit(iGBeforeCommitEditEventArgs e)
		{
			if(BeforeCommitEdit != null)
				BeforeCommitEdit(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnBeforeCommitEdit.
		/// Raises the BeforeCommitEdit event.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		/// <param name="newText"></param>
		/// <param name="newValue"></param>
		/// <param name="newImageIndex"></param>
		/// <param name="newDropDownControlItem"></param>
		/// <param name="exception"></param>
		/// <returns></returns>
		private iGEditResult DoBeforeCommitEdit(int rowIndex, int colIndex, string newText, 
			ref object newValue, ref int newImageIndex, ref object newDropDownControlItem, Exception exception)
		{
			iGBeforeCommitEditEventArgs args = new iGBeforeCommitEditEventArgs(rowIndex, colIndex - 1,
				newText, newValue, newImageIndex, newDropDownControlItem, exception);
			OnBeforeCommitEdit(args);

			newValue = args.NewValue;
			newImageIndex = args.NewImageIndex;
			newDropDownControlItem = args.NewDropDownControlItem;

			return args.Result;
		}
		#endregion OnBeforeCommitEdit(+/do)

		#region OnAfterCommitEdit(+/do)
		/// <summary>
		/// Raises the AfterCommitEdit event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnAfterCommitEdit(iGAfterCommitEditEventArgs e)
		{
			if(AfterCommitEdit != null)
				AfterCommitEdit(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnAfterCommitEdit.
		/// Raises the AfterCommitEdit event.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		private void DoAfterCommitEdit(int rowIndex, int colIndex)
		{
			OnAfterCommitEdit(new iGAfterCommitEditEventArgs(rowIndex, colIndex - 1));
		}
		#endregion OnAfterCommitEdit(+/do)

		#region OnCancelEdit(+/do)
		/// <summary>
		/// Raises the CancelEdit event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCancelEdit(iGCancelEditEventArgs e)
		{
			if(CancelEdit != null)
				CancelEdit(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnCancelEdit.
		/// Raises the CancelEdit event.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		private void DoCancelEdit(int rowIndex, int colIndex)
		{
			OnCancelEdit(new iGCancelEditEventArgs(rowIndex, colIndex - 1));
		}
		#endregion OnCancelEdit(+/do)

	
		#region OnTextBoxEditStarted(+/do)
		protected virtual void OnTextBoxEditStarted(iGTextBoxEventArgs e)
		{
			if(TextBoxEditStarted != null)
				TextBoxEditStarted(this, e);
		}
		#endregion OnTextBoxEditStarted(+/do)

		#region OnTextBoxKeyDown(+/do)
		/// <summary>
		/// Raises the TextBoxKeyDown event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxKeyDown(iGTextBoxKeyDownEventArgs e)
		{
			if(TextBoxKeyDown != null)
				TextBoxKeyDown(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnTextBoxKeyDown event.
		/// Raises the TextBoxKeyDown event.
		/// </summary>
		/// <param name="keyData"></param>
		private iGTextBoxKeyDownEventArgs DoTextBoxKeyDown(Keys keyData)
		{
			// With no edit cell no event is raised, and the caller treats the key as handled.
			if(fEditCell.IsEmpty)
				return null;

			iGTextBoxKeyDownEventArgs args = new iGTextBoxKeyDownEventArgs(fEditCell.RowIndex, fEditCell.ColIndex-1, keyData);
			OnTextBoxKeyDown(args);
			return args;
		}
		#endregion OnTextBoxKeyDown(+/do)
		
		#region OnTextBoxKeyPress(+/do)
		/// <summary>
		/// Raises the TextBoxKeyPress event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxKeyPress(iGTextBoxKeyPressEventArgs e)
		{
			if(TextBoxKeyPress != null)
				TextBoxKeyPress(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnTextBoxKeyPress event.
		/// Raises the TextBoxKeyPress event.
		/// </summary>
		/// <param name="keyChar"></param>
		private bool DoTextBoxKeyPress(char keyChar)
		{
			// With no edit cell, false makes the caller mark the key press as handled.
			if(fEditCell.IsEmpty)
				return false;

			iGTextBoxKeyPressEventArgs args = new iGTextBoxKeyPressEventArgs(fEditCell.RowIndex, fEditCell.ColIndex-1, keyChar);
			OnTextBoxKeyPress(args);
			return args.DoDefault;
		}
		#endregion OnTextBoxKeyPress(+/do)

		#region OnTextBoxKeyUp(+/do)
		/// <summary>
		/// Raises the TextBoxKeyUp event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxKeyUp(iGTextBoxKeyUpEventArgs e)
		{
			if(TextBoxKeyUp != null)
				TextBoxKeyUp(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnTextBoxKeyUp event.
		/// Raises the TextBoxKeyUp event.
		/// </summary>
		/// <param name="keyData"></param>
		private void DoTextBoxKeyUp(Keys keyData)
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxKeyUp(new iGTextBoxKeyUpEventArgs(fEditCell.RowIndex, fEditCell.ColIndex-1, keyData));
		}
		#endregion OnTextBoxKeyUp(+/do)

		#region OnTextBoxTextChanged(+/do)
		protected virtual void OnTextBoxTextChanged(iGTextBoxTextChangedEventArgs e)
		{
			if(TextBoxTextChanged != null)
				TextBoxTextChanged(this, e);
		}
		private void DoTextBoxTextChanged(string text)
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxTextChanged(new iGTextBoxTextChangedEventArgs(fEditCell.RowIndex, fEditCell.ColIndex-1, text));
		}
		#endregion OnTextBoxTextChanged(+/do)

		#region OnTextBoxFilterChar (+/do)
		/// <summary>
		/// Raises the TextBoxFilterChar event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxFilterChar(iGTextBoxFilterCharEventArgs e)
		{
			if(TextBoxFilterChar != null)
				TextBoxFilterChar(this, e);
		}
		/// <summary>
		/// Invokes an event if necessary.
		/// </summary>
		private bool DoTextBoxFilterChar(int rowIndex, int colIndex, ref char @char, bool checkIsInEdit)
		{
			// With checkIsInEdit false, characters are filtered even when no text edit is active.
			if(!checkIsInEdit || IsGridInTextEdit())
			{
				if(IsInputSymbol(@char))
				{
					iGTextBoxFilterCharEventArgs args = new iGTextBoxFilterCharEventArgs(rowIndex, colIndex - 1, @char);

					OnTextBoxFilterChar(args);

					@char = args.Char;

					return args.Char!='\0';
				}
				// Characters that are not input symbols pass unchanged and are never shown to the
				// handler.
				return true;
			}
			// Outside a text edit, the character is reported as rejected.
			return false;
		}
		#endregion OnTextBoxFilterChar (+/do)

		#region OnTextBoxMouseMove(+/do)
		/// <summary>
		/// Raises the TextBoxMouseMove event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseMove(iGTextBoxMouseEventArgs e)
		{
			if(TextBoxMouseMove != null)
				TextBoxMouseMove(this, e);
		}
		private void DoTextBoxMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseMove(new iGTextBoxMouseEventArgs(fEditCell.RowIndex, fEditCell.ColIndex - 1, e));
		}
		#endregion OnTextBoxMouseMove(+/do)

		#region OnTextBoxMouseDown(+/do)
		/// <summary>
		/// Raises the TextBoxMouseDown event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseDown(iGTextBoxMouseEventArgs e)
		{
			if(TextBoxMouseDown != null)
				TextBoxMouseDown(this, e);
		}
		private void DoTextBoxMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseDown(new iGTextBoxMouseEventArgs(fEditCell.RowIndex, fEditCell.ColIndex - 1, e));
		}
		#endregion OnTextBoxMouseDown(+/do)

		#region OnTextBoxMouseUp(+/do)
		/// <summary>
		/// Raises the TextBoxMouseUp event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseUp(iGTextBoxMouseEventArgs e)
		{
			if(TextBoxMouseUp != null)
				TextBoxMouseUp(this, e);
		}
		private void DoTextBoxMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseUp(new iGTextBoxMouseEventArgs(fEditCell.RowIndex, fEditCell.ColIndex - 1, e));
		}
		#endregion OnTextBoxMouseUp(+/do)

		#region OnTextBoxMouseClick(+/do)
		/// <summary>
		/// Raises the TextBoxMouseClick event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseClick(iGTextBoxMouseEventArgs e)
		{
			if(TextBoxMouseClick != null)
				TextBoxMouseClick(this, e);
		}
		private void DoTextBoxMouseClick(System.Windows.Forms.MouseEventArgs e)
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseClick(new iGTextBoxMouseEventArgs(fEditCell.RowIndex, fEditCell.ColIndex - 1, e));
		}
		#endregion OnTextBoxMouseClick(+/do)

		#region OnTextBoxMouseDoubleClick(+/do)
		/// <summary>
		/// Raises the TextBoxMouseDoubleClick event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseDoubleClick(iGTextBoxMouseEventArgs e)
		{
			if(TextBoxMouseDoubleClick != null)
				TextBoxMouseDoubleClick(this, e);
		}
		private void DoTextBoxMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseDoubleClick(new iGTextBoxMouseEventArgs(fEditCell.RowIndex, fEditCell.ColIndex - 1, e));
		}
		#endregion OnTextBoxMouseDoubleClick(+/do)

		#region OnTextBoxMouseEnter(+/do)
		/// <summary>
		/// Raises the TextBoxMouseEnter event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseEnter(iGTextBoxEventArgs e)
		{
			if(TextBoxMouseEnter != null)
				TextBoxMouseEnter(this, e);
		}
		private void DoTextBoxMouseEnter()
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseEnter(new iGTextBoxEventArgs(fEditCell.RowIndex, fEditCell.ColIndex -1));
		}
		#endregion OnTextBoxMouseEnter(+/do)

		#region OnTextBoxMouseLeave(+/do)
		/// <summary>
		/// Raises the TextBoxMouseLeave event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseLeave(iGTextBoxEventArgs e)
		{
			if(TextBoxMouseLeave != null)
				TextBoxMouseLeave(this, e);
		}
		private void DoTextBoxMouseLeave()
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseLeave(new iGTextBoxEventArgs(fEditCell.RowIndex, fEditCell.ColIndex - 1));
		}
		#endregion OnTextBoxMouseLeave(+/do)

		#region OnTextBoxMouseHover(+/do)
		/// <summary>
		/// Raises the TextBoxMouseHover event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnTextBoxMouseHover(iGTextBoxEventArgs e)
		{
			if(TextBoxMouseHover != null)
				TextBoxMouseHover(this, e);
		}
		private void DoTextBoxMouseHover()
		{
			if(fEditCell.IsEmpty)
				return;

			OnTextBoxMouseHover(new iGTextBoxEventArgs(fEditCell.RowIndex, fEditCell.ColIndex - 1));
		}
		#endregion OnTextBoxMouseHover(+/do)

		#region OnRequestAutoCompleteControl(+/do)
		/// <summary>
		/// Raises the RequestAutoCompleteControl event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnRequestAutoCompleteControl(iGRequestAutoCompleteControlEventArgs e)
		{
			if(RequestAutoCompleteControl != null)
				RequestAutoCompleteControl(this, e);
		}
		private IiGAutoCompleteControl DoRequestAutoCompleteControl(int rowIndex, int colIndex,
			IiGAutoCompleteControl control)
		{
			iGRequestAutoCompleteControlEventArgs args = new iGRequestAutoCompleteControlEventArgs(rowIndex, colIndex - 1, control);
			OnRequestAutoCompleteControl(args);
			return args.Control;
		}
		#endregion OnRequestAutoCompleteControl(+/do)

		#region OnColHdrComboBeforeCommit(+/do)
		/// <summary>
		/// Raises the ColHdrComboBeforeCommit event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnColHdrComboBeforeCommit(iGColHdrComboBeforeCommitEventArgs e)
		{
			if(ColHdrComboBeforeCommit != null)
				ColHdrComboBeforeCommit(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnColHdrComboBeforeCommit.
		/// Raises the ColHdrComboBeforeCommit event.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		/// <param name="newValue"></param>
		/// <param name="newImageIndex"></param>
		/// <param name="newDropDownControlItem"></param>
		/// <returns></returns>
		private iGEditResult DoColHdrComboBeforeCommit(int rowIndex, int colIndex, object newValue, 
			int newImageIndex, object newDropDownControlItem)
		{
			iGColHdrComboBeforeCommitEventArgs args = new iGColHdrComboBeforeCommitEventArgs(rowIndex, colIndex - 1,
				newValue, newImageIndex, newDropDownControlItem);
			OnColHdrComboBeforeCommit(args);
			return args.Result;
		}
		#endregion OnColHdrComboBeforeCommit(+/do)

		#region OnColHdrComboAfterCommit(+/do)
		/// <summary>
		/// Raises the ColHdrComboAfterCommit event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnColHdrComboAfterCommit(iGColHdrComboAfterCommitEventArgs e)
		{
			if(ColHdrComboAfterCommit != null)
				ColHdrComboAfterCommit(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnColHdrComboAfterCommit.
		/// Raises the ColHdrComboAfterCommit event.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		private void DoColHdrComboAfterCommit(int rowIndex, int colIndex)
		{
			OnColHdrComboAfterCommit(new iGColHdrComboAfterCommitEventArgs(rowIndex, colIndex - 1));
		}
		#endregion OnColHdrComboAfterCommit(+/do)

		#region OnColHdrComboCancel(+/do)
		/// <summary>
		/// Raises the ColHdrComboCancel event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnColHdrComboCancel(iGColHdrComboCancelEventArgs e)
		{
			if(ColHdrComboCancel != null)
				ColHdrComboCancel(this, e);
		}
		/// <summary>
		/// Is used internally to invoke an OnColHdrComboCancel.
		/// Raises the ColHdrComboCancel event.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		private void DoColHdrComboCancel(int rowIndex, int colIndex)
		{
			OnColHdrComboCancel(new iGColHdrComboCancelEventArgs(rowIndex, colIndex - 1));
		}

		#endregion OnColHdrComboCancel(+/do)

		#endregion Event invokers
		
		#region Public properties

		#region ReadOnly
		/// <summary>
		/// Gets or sets the value that determines whether the cells can be edited.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Determines whether the cells can be edited.")]
		public bool ReadOnly
		{
			get { return fReadOnly; }
			set
			{
				// Setting the same value does nothing. A change repaints the grid only while
				// redrawing is enabled.
				if(value==fReadOnly)
					return;

				fReadOnly = value;

				if(fRedraw)
					Invalidate();
			}
		}
		#endregion ReadOnly

		#region MouseDownLocked
		/// <summary>
		/// Gets or sets the mouse-down locked state of the grid and its scrollbars.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(false)]
		public bool MouseDownLocked
		{
			get { return fMouseDownLocked; }
			set
			{
				fMouseDownLocked = value;
				// The lock is mirrored to both scroll bars so the grid and its bars stay in one
				// state.
				fHScrollBar.MouseDownLocked = value;
				fVScrollBar.MouseDownLocked = value;
			}
		}
		#endregion MouseDownLocked

		#region IsEditing
		/// <summary>
		/// Gets the value that determines whether a cell in the current grid is in edit mode.
		/// </summary>
		[Browsable(false)]
		public bool IsEditing
		{
			get { return !fEditCell.IsEmpty; }
		}
		#endregion IsEditing
		
		#region DrawAsFocused
		/// <summary>
		/// Gets or sets the value that determines whether the grid draws the 
		/// current cell hightlighted as when the grid has focus.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		public bool DrawAsFocused
		{
			get { return fDrawAsFocused; }
			set { fDrawAsFocused = value; }
		}
		#endregion DrawAsFocused

		#region CurCellComboPressed
		/// <summary>
		/// Gets or sets a value indicating whether the current cell drop-down button is pressed down.
		/// To be used internally.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		public bool CurCellComboPressed
		{
			get { return fCurCellComboPressed; }
			set 
			{ 
				fCurCellComboPressed = value;
				// Only pressing repaints the current cell. Releasing does not.
				if(value)
					InvalidateCurrentCellOrRowIfNecessary();
			}
		}
		#endregion CurCellComboPressed

		#region TextBox
		/// <summary>
		/// Returns the TextBox object of the grid.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public iGTextBox TextBox
		{
			get
			{
				// The wrapper is created on first use and reused afterwards.
				if(fTextBoxObject==null)
					fTextBoxObject = new iGTextBox(this);
				return fTextBoxObject;
			}
		}

		#endregion TextBox

		#region SilentValidation
		/// <summary>
		/// Gets or sets value indicating whether or not to display a standard error message
		/// for a text box cell while converting an entered text to the cell's value.
		/// False is the default.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Determines whether to display a standard error message for a text box cell" +
			" while converting an entered text to the cell's value.")]
		public bool SilentValidation
		{
			get { return fSilentValidation; }
			set { fSilentValidation = value; }
		}
		#endregion SilentValidation

		#region SingleClickEdit
		/// <summary>
		/// Gets or sets value indicating whether or not the single mouse click starts editing a not current cell.
		/// If false, only the current cell can be edited with the single mouse click; otherwise,
		/// the single click on any of the cells starts its editing.
		/// False is the default.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Determines whether the single mouse click starts editing a not current cell." +
			" If False, only the current cell can be edited with the single mouse click;" +
			" otherwise, the single click on any of the cells starts its editing.")]
		public bool SingleClickEdit
		{
			get { return fSingleClickEdit; }
			set { fSingleClickEdit = value; }
		}
		#endregion SingleClickEdit

		#region HideDropDownOnDeactivate
		/// <summary>
		/// Gets or sets value indicating whether or not the active drop-down control hides
		/// when the control is deactivated. Default is false.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool HideDropDownOnDeactivate
		{
			get { return fHideDropDownOnDeactivate; }
			set 
			{
				fHideDropDownOnDeactivate = value;
				// A visible drop-down takes the new setting at once. Otherwise it is stored for
				// later use.
				if(fDropDownManager != null && fDropDownManager.IsDropDownFormVisible)
					fDropDownManager.HideOnDeactivate = fHideDropDownOnDeactivate;
			}
		}
		#endregion HideDropDownOnDeactivate
		#endregion Public properties

		#region Public events

		#region RequestEdit event
		/// <summary>
		/// Is raised before the user starts cell editing.
		/// </summary>
		[Category("Editing")]
		[Description("Occurs before the user starts cell editing.")]
		public event iGRequestEditEventHandler RequestEdit;
		#endregion

		#region QuitCustomEdit event
		/// <summary>
		/// Is raised when the grid demands to quit custom editing immediately.
		/// </summary>
		[Category("Editing")]
		[Description("Occurs when the grid demands to quit custom editing immediately.")]
		public event EventHandler QuitCustomEdit;
		#endregion

		#region BeforeCommitEdit event
		/// <summary>
		/// Is raised when the user tries to commit cell changes.
		/// </summary>
		[Category("Editing")]
		[Description("Occurs when the user tries to commit cell changes.")]
		public event iGBeforeCommitEditEventHandler BeforeCommitEdit;
		#endregion

		#region AfterCommitEdit event
		/// <summary>
		/// Is raised when the user has finished cell editing and the changes have been committed.
		/// </summary>
		[Category("Editing")]
		[Description("Occurs when the user has finished cell editing and the changes have been committed.")]
		public event iGAfterCommitEditEventHandler AfterCommitEdit;
		#endregion

		#region CancelEdit event
		/// <summary>
		/// Is raised when the user has finished cell editing and the changes have been aborted.
		/// </summary>
		[Category("Editing")]
		[Description("Occurs when the user has finished cell editing and the changes have been aborted.")]
		public event iGCancelEditEventHandler CancelEdit;
		#endregion

		#endregion Public events
	}
}
