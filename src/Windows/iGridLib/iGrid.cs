/*
 * Supplies the grid control's message handling, redraw suspension, tooltips, designer
 * serialization and reset hooks, and per-section cell lookup. BeginUpdate and EndUpdate keep a
 * nesting counter: only the outermost pair turns painting off and back on, and ISupportInitialize
 * reuses the same pair. Tooltips start from the mouse data: the cell's data and styles are
 * fetched, clipped text is offered as the default tip, request handlers may override it, and the
 * result is shown or cleared. Designer resets wrap their change between BeforeChangePropWithStyle
 * and AfterChangePropWithStyle, passing the returned transaction along and calling the second in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EvteRio.Windows.iGridLib {

	/// <summary>
	/// Represents the iGrid grid control. Allows you to display and edit tabular data.
	/// </summary>
	public partial class iGrid : Control, ISupportInitialize {

		#region Disposing

		/// <summary>
		/// Only the dictionary's values are disposed, not its keys. Clearing afterwards stops
		/// disposed fonts from being found in the map again.
		/// </summary>
		private void DisposePixelFontsForPrinting() {
			foreach (KeyValuePair<Font, Font> fontKV in fPixelFontsForPrinting) {
				fontKV.Value.Dispose();
			}
			fPixelFontsForPrinting.Clear();
		}

		/// <summary>
		/// Nulling the field after disposal makes a second call do nothing.
		/// </summary>
		private void DisposeScrollBarOpacityImageAttributes() {
			if (fScrollBarOpacityImageAttributes != null) {
				fScrollBarOpacityImageAttributes.Dispose();
				fScrollBarOpacityImageAttributes = null;
			}
		}

		/// <summary>
		/// Like the scroll bar method above, a repeated call is a no-op because the field is nulled
		/// after disposal.
		/// </summary>
		internal void DisposeHighlightIconImageAttributes() {
			if (fHighlightIconImageAttributes != null) {
				fHighlightIconImageAttributes.Dispose();
				fHighlightIconImageAttributes = null;
			}
		}

		#endregion

		#region ISupportInitialize

		/// <summary>
		/// Designer code that sets many properties between BeginInit and EndInit runs inside one
		/// update block, so the grid is not repainted for each setting.
		/// </summary>
		void ISupportInitialize.BeginInit() {
			BeginUpdate();
		}

		/// <summary>
		/// EndUpdate runs first so painting is back on before the preferred height is measured.
		/// When the auto-set flag is on, the same height goes to the default row, its normal cell
		/// height and the default auto group row, so all three match.
		/// </summary>
		void ISupportInitialize.EndInit() {
			EndUpdate();
			if (fDefaultRowHeightAutoSet) {
				int preferredHeight = GetPreferredRowHeight(true, false);
				DefaultRow.Height = preferredHeight;
				DefaultRow.NormalCellHeight = preferredHeight;
				DefaultAutoGroupRow.Height = preferredHeight;
			}
		}

		#endregion

		#region Window Messages and Overrides

		/// <summary>
		/// Some cases set a result and return without calling the base window procedure. The others
		/// fall through to base.WndProc, and the gesture cases may then overwrite its result.
		/// </summary>
		protected override void WndProc(ref Message m) {
			const int WM_ACTIVATE = 0x0006;
			const int WM_KILLFOCUS = 0x0008;
			const int WM_CANCELMODE = 0x001F;
			const int WM_MOUSEACTIVATE = 0x0021;
			const int WM_NCHITTEST = 0x0084;
			const int WM_GESTURE = 0x0119;
			const int WM_GESTURENOTIFY = 0x011A;
			const int WM_CAPTURECHANGED = 0x0215;
			const int WM_THEMECHANGED = 0x031A;
			const int MA_NOACTIVATE = 3;
			const int MA_NOACTIVATEANDEAT = 4;
			const int HTBOTTOMLEFT = 16;
			const int HTBOTTOMRIGHT = 17;

			// Set only by the gesture helpers; read after base.WndProc to replace the message
			// result.
			bool handled = false;
			switch (m.Msg) {
				case WM_GESTURENOTIFY:
					handled = EnableGestures(ref m);
					break;
				case WM_GESTURE:
					handled = DecodeGesture(ref m);
					break;
				case WM_THEMECHANGED:
					OnThemeChange();
					break;
				case WM_MOUSEACTIVATE:
					// While text is being edited and the mouse is over that same cell (same row,
					// and the column found from the mouse's column order equals the edit column)
					// but not over an element control, activation is refused and the mouse message
					// is discarded, so the click does not reach the grid under the editor.
					if (IsGridInTextEdit() && fMouseData.Area == iGMouseArea.Cells && fEditCell.RowIndex == fMouseData.RowIndex && fEditCell.ColIndex == fColIdxFromOrd[fMouseData.ColOrder] && fMouseData.ElemControl == iGElemControl.None) {
						m.Result = (IntPtr)MA_NOACTIVATEANDEAT;
						return;
					}
					// MA_NOACTIVATE refuses activation but still lets the mouse message through,
					// so the grid can react to the click without taking focus.
					if (fDoNotFocusOnMouseDown) {
						m.Result = (IntPtr)MA_NOACTIVATE;
						return;
					}
					break;
				// Losing activation or focus, or a cancel-mode request, drops the tracked mouse
				// state and stops search-as-type, so neither outlives the interaction.
				case WM_ACTIVATE:
				case WM_KILLFOCUS:
				case WM_CANCELMODE:
					EmptyMouse();
					CancelSearchAsType();
					break;
				// When the size box and its grip are visible, a point over the size box area is
				// reported as the bottom-right sizing corner (bottom-left in right-to-left
				// layout), so the system treats dragging there as sizing.
				case WM_NCHITTEST:
					if (IsSizeBoxVisible() && IsSizeGripVisible()) {
						// LParam packs screen coordinates; Point(int) takes the low 16 bits as X
						// and the high 16 bits as Y, and PointToClient then converts them to grid
						// coordinates.
						Point point = new Point(m.LParam.ToInt32());
						point = PointToClient(point);
						if (IsPointOverSizeBoxArea(point.X, point.Y, true)) {
							if (RightToLeft == RightToLeft.Yes) {
								m.Result = new IntPtr(HTBOTTOMLEFT);
								return;
							}
							m.Result = new IntPtr(HTBOTTOMRIGHT);
							return;
						}
					}
					break;
				// Auto-scroll is told when mouse capture changes, so it can react to losing the
				// capture it depends on.
				case WM_CAPTURECHANGED:
					if (IsAutoScroll()) {
						AutoScrollOnCaptureChanged();
					}
					break;
			}
			// Every message that was not answered with an early return reaches the base procedure,
			// including the ones handled above.
			base.WndProc(ref m);
			// The gesture helpers' answer is applied after the base call, so the base cannot
			// overwrite the result of 1.
			if (handled) {
				m.Result = new IntPtr(1);
			}
		}

		/// <summary>
		/// Visual-style flags are refreshed first, so the paint styles, row header and scroll bars
		/// read the new value when notified. Invalidate(true) repaints child controls as well.
		/// </summary>
		internal void OnThemeChange() {
			SetIsAppRenderedWithVisualStylesVars();
			fHeaderControlPaintStyle.OnThemeChange();
			fCellControlPaintStyle.OnThemeChange();
			fRowHeader.OnThemeChange();
			fVScrollBar.OnThemeChange();
			fHScrollBar.OnThemeChange();
			AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnThemeChange, true);
			AutoHeightFooterOnEvent(iGAutoHeightEvents.OnThemeChange, true);
			Invalidate(true);
		}

		/// <summary>
		/// The value is also stored on the iGDrawGridItem type, so drawing code that reads it there
		/// sees the same setting as this grid.
		/// </summary>
		private void SetIsAppRenderedWithVisualStylesVars() {
			fIsAppRenderedWithVisualStyles = Application.RenderWithVisualStyles;
			iGDrawGridItem.IsAppRenderedWithVisualStyles = fIsAppRenderedWithVisualStyles;
		}

		/// <summary>
		/// A Window change resets the cached vertical scroll bar width to 0 and recomputes element
		/// control size, level indents and group box header sizes. Window and Color changes both
		/// notify the paint styles, and the custom painter only when one is set.
		/// </summary>
		private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e) {
			if (e.Category == UserPreferenceCategory.Window) {
				fVerticalScrollBarWidthCached = 0;
				CalcElemControlBaseSize();
				UpdateLevelIndentVars();
				UpdateGroupBoxColHdrSizes();
			}
			if (e.Category == UserPreferenceCategory.Window || e.Category == UserPreferenceCategory.Color) {
				fCellControlPaintStyle.OnSettingChange();
				fHeaderControlPaintStyle.OnSettingChange();
				fRowHeader.OnSettingChange();
				if (fCustomControlPaint != null) {
					fCustomControlPaint.OnSettingChange();
				}
			}
		}

		/// <summary>
		/// Columns are auto-resized before the scroll bars are adjusted, so the adjustment uses the
		/// new widths. While redraw is off, the scroll bars are only repositioned. Any edit is
		/// cancelled after the base call, so no editor stays at a stale position.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e) {
			if (fAutoResizeCols) {
				DoAutoResizeCols(0, 0, false, true, true);
			}
			if (fRedraw) {
				AdjustScrollBars();
			} else {
				LayoutVScrollBar(GetEffectiveBorderWidth(), fHScrollBar.Visible);
				LayoutHScrollBar(GetEffectiveBorderWidth(), fVScrollBar.Visible);
			}
			base.OnSizeChanged(e);
			CancelAnyEdit();
		}

		/// <summary>
		/// The header and footer follow the control font only while their own font is null, so only
		/// then are their sizes recomputed here.
		/// </summary>
		protected override void OnFontChanged(EventArgs e) {
			if (fHeaderFont == null) {
				UpdateGroupBoxColHdrSizes();
			}
			if (fFooterFont == null) {
				AutoHeightFooterOnEvent(iGAutoHeightEvents.OnContentsChange, true);
			}
			base.OnFontChanged(e);
		}

		/// <summary>
		/// The search-as-type object and the cached group box hint string format depend on text
		/// direction, so the first is notified and the second is disposed before the scroll bars
		/// are re-adjusted.
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e) {
			if (fSearchAsTypeObject != null) {
				fSearchAsTypeObject.GridRightToLeftChanged();
			}
			DisposeGroupBoxHintStringFormat();
			AdjustScrollBars();
			base.OnRightToLeftChanged(e);
		}

		/// <summary>
		/// Header and footer setup runs before base.OnHandleCreated raises the HandleCreated event,
		/// so handlers of that event find them ready.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e) {
			HeaderOnHandleCreated();
			FooterOnHandleCreated();
			base.OnHandleCreated(e);
		}

		#endregion

		#region Updating

		/// <summary>
		/// Suspends the drawing of the grid until <see cref="EndUpdate"/> is called.
		/// </summary>
		public void BeginUpdate() {
			// Only the outermost call turns redraw off and resets the deferred auto-height flags.
			// Both scroll maxima start at int.MaxValue, meaning no clamp until code run during the
			// update lowers them. Example: two BeginUpdate calls leave the counter at 2, and only
			// the second EndUpdate turns painting back on.
			if (fBeginUpdateCounter == 0) {
				fRedraw = false;
				fAutoHeightHeaderWhenSetRedrawToTrue = false;
				fAutoHeightFooterWhenSetRedrawToTrue = false;
				fRedrawOffHScrollBarMaxValue = int.MaxValue;
				fRedrawOffVScrollBarMaxValue = int.MaxValue;
			}
			fBeginUpdateCounter++;
		}

		/// <summary>
		/// Resumes the drawing of the grid suspended by <see cref="BeginUpdate"/>.
		/// </summary>
		public void EndUpdate() {
			// An EndUpdate without a matching BeginUpdate is ignored, so the counter never goes
			// below zero.
			if (fBeginUpdateCounter == 0) {
				return;
			}
			fBeginUpdateCounter--;
			if (fBeginUpdateCounter == 0) {
				// When the last level ends, totals are recalculated and each scroll value is
				// clamped to the maximum recorded while redraw was off. For example, a vertical
				// value of 500 with a recorded maximum of 300 is set to 300. The ignore flag keeps
				// these two setters from updating the viewport first-row state, which is rebuilt
				// below instead.
				fRedraw = true;
				RecalcTotals();
				fIgnoreAdjustViewportFirstRowVars = true;
				if (fHScrollBar.Value > fRedrawOffHScrollBarMaxValue) {
					SetHScrollBarValue(fRedrawOffHScrollBarMaxValue, true);
				}
				if (fVScrollBar.Value > fRedrawOffVScrollBarMaxValue) {
					SetVScrollBarValue(fRedrawOffVScrollBarMaxValue, true);
				}
				fIgnoreAdjustViewportFirstRowVars = false;
				// Syncing the old vertical value means the next scroll works out its change from
				// the clamped position.
				fOldVScrollValue = fVScrollBar.Value;
				NullViewportFirstRowVars();
				// The first-row state is rebuilt only when some row is visible; with none, it
				// stays nulled.
				if (fVisibleRowCount != 0) {
					AdjustViewportFirstRowVars_Plus(0);
				}
				// Header and footer auto-height requested during the update is applied only now,
				// and only once a window handle exists.
				if (fAutoHeightHeaderWhenSetRedrawToTrue && IsHandleCreated) {
					AutoHeightHeader(false);
				}
				if (fAutoHeightFooterWhenSetRedrawToTrue && IsHandleCreated) {
					AutoHeightFooter(false);
				}
				AdjustScrollBars();
				Invalidate();
			}
		}

		/// <summary>
		/// Same as the overload below, with scroll bar adjustment turned on.
		/// </summary>
		internal void InvalidateGridAndAdjustScrollBarsIfRedraw() {
			InvalidateGridAndAdjustScrollBarsIfRedraw(true);
		}

		/// <summary>
		/// With redraw on, this adjusts the scroll bars (if asked) and repaints. With redraw off,
		/// nothing is repainted, and the scroll bars are adjusted only when
		/// fAdjustScrollBarValuesRedrawOff is also set.
		/// </summary>
		internal void InvalidateGridAndAdjustScrollBarsIfRedraw(bool adjustScrollBars) {
			if (fRedraw) {
				if (adjustScrollBars) {
					AdjustScrollBars();
				}
				Invalidate();
				return;
			}
			if (adjustScrollBars && fAdjustScrollBarValuesRedrawOff) {
				AdjustScrollBars();
			}
		}

		#endregion

		#region ToolTips

		/// <summary>
		/// Empty mouse data, or an area other than cells, header or footer, leaves the current
		/// tooltip unchanged.
		/// </summary>
		private void GridToolTipInitFromMouseData() {
			if (fMouseData.IsEmpty) {
				return;
			}
			switch (fMouseData.Area) {
				case iGMouseArea.Cells:
					GridToolTipInit(iGGridSection.Cells, fMouseData.RowIndex, GetColIndex(fMouseData.ColOrder), null, null);
					return;
				case iGMouseArea.Header:
					GridToolTipInit(iGGridSection.Header, fMouseData.RowIndex, GetColIndexOfColHdrFromMouseData(), GetColHdrKindFromMouseData(), null);
					return;
				case iGMouseArea.Footer:
					GridToolTipInit(iGGridSection.Footer, fMouseData.RowIndex, GetColIndexOfFooterCellFromMouseData(), null, GetFooterCellKindFromMouseData());
					return;
			}
		}

		/// <summary>
		/// The default tip is the cell's text, and only when the text or check box part is clipped.
		/// Headers that are not Normal kind or sit in the group box, password-drawn cells and
		/// footer cells that are not Normal kind get no default. The request handlers can then
		/// replace both text and delay, and a null or empty result clears the tooltip.
		/// </summary>
		private void GridToolTipInit(iGGridSection gridSection, int rowIndex, int colIndex, iGColHdrKind? colHdrKind, iGFooterCellKind? footerCellKind) {
			object value, auxValue;
			int imageIndex;
			iGStyleBase cellStyle, rowStyle, colStyle;
			GetUniCellDataAndStyles(gridSection, rowIndex, colIndex, out value, out auxValue, out imageIndex, out cellStyle, out rowStyle, out colStyle);
			fToolTipTextForCell = null;
			bool showClippedText = true;
			switch (gridSection) {
				case iGGridSection.Header:
					// Header callers must pass colHdrKind, and footer callers footerCellKind;
					// reading .Value on an empty nullable throws InvalidOperationException.
					if (colHdrKind.Value != iGColHdrKind.Normal || fMouseData.HeaderGroupBox) {
						showClippedText = false;
					}
					break;
				case iGGridSection.Cells:
					if ((GetPropFromStyles_DrawTypeFlags(cellStyle, rowStyle, colStyle) & iGCellDrawTypeFlags.Password) == iGCellDrawTypeFlags.Password) {
						showClippedText = false;
					}
					break;
				case iGGridSection.Footer:
					if (footerCellKind.Value != iGFooterCellKind.Normal) {
						showClippedText = false;
					}
					break;
			}
			if (showClippedText) {
				iGCellContents contents = GetUniCellContentsInternal(gridSection, rowIndex, colIndex, value, auxValue, imageIndex, cellStyle, rowStyle, colStyle);
				if (IsUniCellPartClippedInternal(gridSection, rowIndex, colIndex, iGClippedCellParts.Text | iGClippedCellParts.CheckBox, true, contents, cellStyle, rowStyle, colStyle, fMouseData.HeaderGroupBox)) {
					fToolTipTextForCell = contents.Text;
				}
			}
			// The default text is shortened before the handlers run, so they receive it already
			// truncated; text they set is not shortened here.
			TruncateToolTipTextToAvoidFreezing(ref fToolTipTextForCell);
			// The delay is reset for every cell, so a delay chosen by a handler for an earlier
			// cell does not carry over.
			fToolTipAutoPopDelay = fToolTipAutoPopDelayDefault;
			switch (gridSection) {
				case iGGridSection.Header:
					DoRequestColHdrToolTipText(rowIndex, colIndex, colHdrKind.Value, ref fToolTipTextForCell, ref fToolTipAutoPopDelay);
					break;
				case iGGridSection.Cells:
					DoRequestCellToolTipText(rowIndex, colIndex, ref fToolTipTextForCell, ref fToolTipAutoPopDelay);
					break;
				case iGGridSection.Footer:
					DoRequestFooterCellToolTipText(rowIndex, colIndex, footerCellKind.Value, ref fToolTipTextForCell, ref fToolTipAutoPopDelay);
					break;
			}
			if (string.IsNullOrEmpty(fToolTipTextForCell)) {
				GridToolTipClear();
				return;
			}
			GridToolTipSetTo(fToolTipTextForCell, fToolTipAutoPopDelay);
		}

		/// <summary>
		/// Text longer than the limit is cut to exactly that many characters plus an ellipsis, one
		/// character more than the limit in total. Null and shorter text pass unchanged.
		/// </summary>
		internal static void TruncateToolTipTextToAvoidFreezing(ref string toolTipText) {
			if (toolTipText != null && toolTipText.Length > cTipTextCharLimitOSWorkaround) {
				toolTipText = toolTipText.Substring(0, cTipTextCharLimitOSWorkaround) + "…";
			}
		}

		/// <summary>
		/// Starts from the tip already chosen for the cell and lets the handler change it for the
		/// element control. The stored cell tip is left as it was, and the tooltip is reset only
		/// when text or delay actually changed; the flag records whether they did.
		/// </summary>
		private void GridToolTipAdjustForElemControl(int rowIndex, int colIndex, bool isHeader, iGElemControl elemControl) {
			string tipText = fToolTipTextForCell;
			int autoPopDelay = fToolTipAutoPopDelay;
			if (isHeader) {
				DoRequestColHdrElemControlToolTipText(rowIndex, colIndex, elemControl, ref tipText, ref autoPopDelay);
			} else {
				DoRequestCellElemControlToolTipText(rowIndex, colIndex, elemControl, ref tipText, ref autoPopDelay);
			}
			fToolTipForCellControlDiffers = fToolTipTextForCell != tipText || fToolTipAutoPopDelay != autoPopDelay;
			if (fToolTipForCellControlDiffers) {
				GridToolTipSetTo(tipText, autoPopDelay);
			}
		}

		private void GridToolTipClear() {
			fGridToolTip.SetToolTip(this, null);
		}

		/// <summary>
		/// The delay is set before the text, so it applies to the tip being shown.
		/// </summary>
		private void GridToolTipSetTo(string tipText, int autoPopDelay) {
			fGridToolTip.AutoPopDelay = autoPopDelay;
			fGridToolTip.SetToolTip(this, tipText);
		}

		#endregion

		#region Serialization

		/// <summary>
		/// WinForms designer serialization finds ShouldSerializeX and ResetX methods by name; each
		/// returns true only when the property differs from its default.
		/// </summary>
		private bool ShouldSerializeFrozenArea() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(FrozenArea);
		}

		private bool ShouldSerializeBorderColor() {
			return fBorderColor != cDefaultBorderColor;
		}

		private bool ShouldSerializeForeColorDisabled() {
			return fForeColorDisabled != cDefaultForeColorDisabled;
		}

		private bool ShouldSerializeBackColorEvenRows() {
			return fBackColorEvenRows != cDefaultBackColorEvenRows;
		}

		private bool ShouldSerializeBackColorOddRows() {
			return fBackColorOddRows != cDefaultBackColorOddRows;
		}

		private bool ShouldSerializeCols() {
			return fColCollection != null && fColCollection.Count > 0;
		}

		private bool ShouldSerializeBackColor() {
			return BackColor != cDefaultBackColor;
		}

		private bool ShouldSerializeForeColor() {
			return ForeColor != cDefaultForeColor;
		}

		private bool ShouldSerializeRows() {
			return fRowCollection != null && fRowCollection.Count > 0;
		}

		private bool ShouldSerializeDefaultRow() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(fDefaultRow);
		}

		private bool ShouldSerializeDefaultCol() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(DefaultCol);
		}

		private bool ShouldSerializeHScrollBar() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(HScrollBar);
		}

		private bool ShouldSerializeVScrollBar() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(VScrollBar);
		}

		private bool ShouldSerializeScrollBarSettings() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(ScrollBarSettings);
		}

		private bool ShouldSerializeCellCtrlBackColor() {
			return CellCtrlBackColor != cDefaultCellCtrlBackColor;
		}

		private bool ShouldSerializeCellCtrlForeColor() {
			return CellCtrlForeColor != cDefaultCellCtrlForeColor;
		}

		/// <summary>
		/// The default is not a constant: the value is persisted only when it differs from the
		/// current frozen column count.
		/// </summary>
		private bool ShouldSerializeRowTextStartColNear() {
			return RowTextStartColNear != FrozenColCount;
		}

		private bool ShouldSerializeRowTextCol() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(fRowTextColObject);
		}

		private bool ShouldSerializeDefaultAutoGroupRow() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(DefaultAutoGroupRow);
		}

		// Saves/loads only if any different from the default
		internal bool ShouldSerializeGroupRowLevelStyles() {
			// An array of any length other than 1, empty included, counts as changed; a single
			// style is compared with a fresh default group row style.
			iGCellStyle[] levelStyles = GroupRowLevelStyles;
			if (levelStyles.Length != 1) {
				return true;
			} else if (!levelStyles[0].EqualsTo(iGInternalInfrastructure.GetDefaultGroupRowStyle())) {
				return true;
			}
			return false;
		}

		private bool ShouldSerializeGridLines() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(GridLines);
		}

		private bool ShouldSerializeUIStrings() {
			return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(UIStrings);
		}

		private bool ShouldSerializeTreeCol() {
			// A tree column index of -1 means no tree column, and only then is nothing saved.
			return fTreeColIndex != -1;
		}

		#endregion

		#region Design Time Changes

		/// <summary>
		/// Opens an undo transaction titled "Change Name.propName" and raises OnComponentChanging
		/// for the root property. Returns null when there is no designer host or a checkout is
		/// cancelled, and rethrows other checkout failures. Callers pass the result to
		/// AfterChangePropWithStyle in a finally block.
		/// </summary>
		internal DesignerTransaction BeforeChangePropWithStyle(string propName, string rootPropName) {
			DesignerTransaction transaction = null;
			IDesignerHost designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
			try {
				if (designerHost != null) {
					transaction = designerHost.CreateTransaction("Change " + Name + "." + propName);
				}
			} catch (CheckoutException ex) {
				if (ex == CheckoutException.Canceled) {
					return null;
				}
				throw;
			}
			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			// The descriptor is looked up by name and is null when no property has that name; it
			// is passed on as it is.
			PropertyDescriptor propDescriptor = TypeDescriptor.GetProperties(this)[rootPropName];
			if (changeService != null) {
				try {
					changeService.OnComponentChanging(this, propDescriptor);
				} catch (CheckoutException ex) {
					if (ex == CheckoutException.Canceled) {
						return null;
					}
					throw;
				}
			}
			return transaction;
		}

		/// <summary>
		/// Removes design-time cell and column header styles that are no longer referenced, raises
		/// OnComponentChanged with no old or new values, then commits the transaction if one was
		/// opened.
		/// </summary>
		internal void AfterChangePropWithStyle(string rootPropName, DesignerTransaction transaction) {
			IReferenceService referenceService = (IReferenceService)GetService(typeof(IReferenceService));
			iGInternalInfrastructure.ClearNonUsedDesignCellStyles(referenceService);
			iGInternalInfrastructure.ClearNonUsedDesignColHdrStyles(referenceService);
			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			PropertyDescriptor propDescriptor = TypeDescriptor.GetProperties(this)[rootPropName];
			if (changeService != null) {
				changeService.OnComponentChanged(this, propDescriptor, null, null);
			}
			if (transaction != null) {
				transaction.Commit();
			}
		}

		#endregion

		#region Reset

		public override void ResetBackColor() {
			BackColor = cDefaultBackColor;
		}

		public override void ResetForeColor() {
			ForeColor = cDefaultForeColor;
		}

		private void ResetBorderColor() {
			BorderColor = cDefaultBorderColor;
		}

		private void ResetCellCtrlBackColor() {
			CellCtrlBackColor = cDefaultCellCtrlBackColor;
		}

		private void ResetCellCtrlForeColor() {
			CellCtrlForeColor = cDefaultCellCtrlForeColor;
		}
		private void ResetForeColorDisabled() {
			fForeColorDisabled = cDefaultForeColorDisabled;
		}

		private void ResetCurCellForeColor() {
			CurCellForeColor = cDefaultCurCellForeColor;
		}

		private void ResetCurCellForeColorNoFocus() {
			CurCellForeColorNoFocus = cDefaultCurCellForeColorNoFocus;
		}

		private void ResetBackColorEvenRows() {
			BackColorEvenRows = cDefaultBackColorEvenRows;
		}

		private void ResetBackColorOddRows() {
			BackColorOddRows = cDefaultBackColorOddRows;
		}

		private void ResetCurCellBackColor() {
			CurCellBackColor = cDefaultCurCellBackColor;
		}

		private void ResetCurCellBackColorNoFocus() {
			CurCellBackColorNoFocus = cDefaultCurCellBackColorNoFocus;
		}

		/// <summary>
		/// The finally block ensures the change notification and commit still happen if clearing
		/// throws.
		/// </summary>
		private void ResetCols() {
			DesignerTransaction transaction = BeforeChangePropWithStyle("Cols", "Cols");
			try {
				Cols.Clear();
			} finally {
				AfterChangePropWithStyle("Cols", transaction);
			}
		}

		/// <summary>
		/// Design mode gets the design-time pattern type, so the designer works with that variant
		/// while run time uses the plain pattern.
		/// </summary>
		private void ResetDefaultCol() {
			DesignerTransaction transaction = BeforeChangePropWithStyle("DefaultCol", "DefaultCol");
			try {
				if (DesignMode) {
					fDefaultCol = new iGDesignTimeDefaultColPattern(this);
				} else {
					fDefaultCol = new iGColPattern(this);
				}
			} finally {
				AfterChangePropWithStyle("DefaultCol", transaction);
			}
		}

		private void ResetDefaultRow() {
			DesignerTransaction transaction = BeforeChangePropWithStyle("DefaultRow", "DefaultRow");
			try {
				if (DesignMode) {
					fDefaultRow = new iGDesignTimeDefaultRowPattern(this);
				} else {
					fDefaultRow = new iGRowPattern();
				}
			} finally {
				AfterChangePropWithStyle("DefaultRow", transaction);
			}
		}

		private void ResetRows() {
			DesignerTransaction transaction = BeforeChangePropWithStyle("Rows", "Rows");
			try {
				Rows.Clear();
			} finally {
				AfterChangePropWithStyle("Rows", transaction);
			}
		}

		/// <summary>
		/// Each edge gets its own clone of the default line style, so later edits to one edge do
		/// not change the other or the default.
		/// </summary>
		private void ResetFrozenArea() {
			FrozenArea.ColCount = 0;
			FrozenArea.ColsEdge = iGGridLines.cDefaultFrozenAreaGridLineStyle.Clone();
			FrozenArea.RowCount = 0;
			FrozenArea.RowsEdge = iGGridLines.cDefaultFrozenAreaGridLineStyle.Clone();
			FrozenArea.SortFrozenRows = false;
		}

		private void ResetHScrollBar() {
			HScrollBar.CustomButtons.Clear();
			HScrollBar.Enabled = true;
			HScrollBar.SmallChange = cDefaultHScrollSmallChange;
			HScrollBar.Visibility = iGScrollBarVisibility.OnDemand;
		}

		private void ResetVScrollBar() {
			VScrollBar.CustomButtons.Clear();
			VScrollBar.Enabled = true;
			VScrollBar.SmallChange = 16;
			VScrollBar.Visibility = iGScrollBarVisibility.OnDemand;
		}

		private void ResetScrollBarSettings() {
			ScrollBarSettings.UseXPStyles = true;
			ScrollBarSettings.Appearance = iGControlPaintAppearance.Style3D;
			ScrollBarSettings.BackColor = iGScrollBarSettings.cDefaultBackColor;
			ScrollBarSettings.ForeColor = iGScrollBarSettings.cDefaultForeColor;
			ScrollBarSettings.ImageList = null;
			ScrollBarSettings.Opacity = 1.0;
		}

		private void ResetRowTextCol() {
			DesignerTransaction transaction = BeforeChangePropWithStyle("RowTextCol", "RowTextCol");
			try {
				RowTextCol.Pattern = new iGColPattern();
			} finally {
				AfterChangePropWithStyle("RowTextCol", transaction);
			}
		}

		private void ResetDefaultAutoGroupRow() {
			DefaultAutoGroupRow.Height = 17;
			DefaultAutoGroupRow.Expanded = true;
			DefaultAutoGroupRow.TreeButton = iGTreeButtonState.Visible;
		}

		private void ResetGroupRowLevelStyles() {
			DesignerTransaction transaction = BeforeChangePropWithStyle("GroupRowLevelStyles", "GroupRowLevelStyles");
			try {
				GroupRowLevelStyles = new iGCellStyle[] { iGInternalInfrastructure.GetDefaultGroupRowStyle().Clone() };
			} finally {
				AfterChangePropWithStyle("GroupRowLevelStyles", transaction);
			}
		}

		private void ResetGridLines() {
			iGInternalInfrastructure.iGSerializeManager.Reset(GridLines);
		}

		private void ResetUIStrings() {
			iGInternalInfrastructure.iGSerializeManager.Reset(UIStrings);
		}

		/// <summary>
		/// Repaints at once only while redraw is on; during an update block the later EndUpdate
		/// repaints.
		/// </summary>
		private void ResetTreeCol() {
			fTreeColIndex = -1;
			if (fRedraw) {
				Invalidate();
			}
		}

		#endregion

		#region Cell Data and Bounds

		/// <summary>
		/// Header cells have no auxiliary value or row style, and their column style is the
		/// column's header style. Footer cells also have no row style but use the column's cell
		/// style. Any other section yields nulls and image index -1.
		/// </summary>
		private void GetUniCellDataAndStyles(iGGridSection gridSection, int rowIndex, int colIndex, out object myCellDataValue, out object myCellDataAuxValue, out int myCellDataImageIndex, out iGStyleBase myCellStyle, out iGStyleBase myRowStyle, out iGStyleBase myColStyle) {
			switch (gridSection) {
				case iGGridSection.Header:
					iGColHdrData colHdrData = GetColHdrDataInternal(rowIndex, colIndex);
					myCellDataValue = colHdrData.Value;
					myCellDataAuxValue = null;
					myCellDataImageIndex = colHdrData.ImageIndex;
					myCellStyle = colHdrData.Style;
					myRowStyle = null;
					myColStyle = fColDatas[colIndex].ColHdrStyle;
					return;
				case iGGridSection.Cells:
					iGCellData cellData = GetCellDataInternal(rowIndex, colIndex);
					myCellDataValue = cellData.Value;
					myCellDataAuxValue = cellData.AuxValue;
					myCellDataImageIndex = cellData.ImageIndex;
					myCellStyle = cellData.Style;
					myRowStyle = GetRowDataInternal(rowIndex).CellStyle;
					myColStyle = fColDatas[colIndex].CellStyle;
					return;
				case iGGridSection.Footer:
					iGFooterCellData footerCellData = GetFooterCellDataInternal(rowIndex, colIndex);
					myCellDataValue = footerCellData.Value;
					myCellDataAuxValue = footerCellData.AuxValue;
					myCellDataImageIndex = footerCellData.ImageIndex;
					myCellStyle = footerCellData.Style;
					myRowStyle = null;
					myColStyle = fColDatas[colIndex].CellStyle;
					return;
				default:
					myCellDataValue = null;
					myCellDataAuxValue = null;
					myCellDataImageIndex = -1;
					myCellStyle = null;
					myRowStyle = null;
					myColStyle = null;
					return;
			}
		}

		/// <summary>
		/// Returns Rectangle.Empty when no image is drawn. Otherwise the image, at the image list's
		/// size, is placed in the section's image-and-text area by the style's alignment with no
		/// indent, mirrored in right-to-left layout. Intersecting with the area clips any overhang:
		/// a 16-pixel-wide image starting 10 pixels before the area's right edge keeps only 10
		/// pixels.
		/// </summary>
		internal Rectangle GetUniCellImageAreaBounds(iGGridSection gridSection, int rowIndex, int colIndex, bool colHdrInGroupBox) {
			object value, auxValue;
			int imageIndex;
			iGStyleBase cellStyle, rowStyle, colStyle;
			GetUniCellDataAndStyles(gridSection, rowIndex, colIndex, out value, out auxValue, out imageIndex, out cellStyle, out rowStyle, out colStyle);
			iGCellContents contents = GetUniCellContentsInternal(gridSection, rowIndex, colIndex, value, auxValue, imageIndex, cellStyle, rowStyle, colStyle);
			if (!IsCellImageReallyDrawn(contents)) {
				return Rectangle.Empty;
			}
			Rectangle areaBounds = Rectangle.Empty;
			switch (gridSection) {
				case iGGridSection.Header:
					areaBounds = GetColHdrImageAndTextAreaBounds(rowIndex, colIndex, false, colHdrInGroupBox);
					break;
				case iGGridSection.Cells:
					areaBounds = GetCellImageAndTextAreaBounds(rowIndex, colIndex, false);
					break;
				case iGGridSection.Footer:
					areaBounds = GetFooterCellImageAndTextAreaBounds(rowIndex, colIndex, false);
					break;
			}
			int imageX = areaBounds.X;
			int imageY = areaBounds.Y;
			int imageWidth = contents.ImageList.ImageSize.Width;
			int imageHeight = contents.ImageList.ImageSize.Height;
			ContentAlignment imageAlign = GetPropFromStyles_ImageAlign(cellStyle, rowStyle, colStyle);
			iGAligner.AdjustImageLocation(ref imageX, ref imageY, areaBounds.Width, areaBounds.Height, imageWidth, imageHeight, imageAlign, iGIndent.Zero, RightToLeft == RightToLeft.Yes);
			Rectangle imageBounds = new Rectangle(imageX, imageY, imageWidth, imageHeight);
			imageBounds.Intersect(areaBounds);
			return imageBounds;
		}

		/// <summary>
		/// Uses the same helper as the image bounds above, called with true instead of false as the
		/// last argument.
		/// </summary>
		internal Rectangle GetCellTextAreaBounds(int rowIndex, int colIndex) {
			return GetCellImageAndTextAreaBounds(rowIndex, colIndex, true);
		}

		#endregion
	}
}
