using System;
using System.ComponentModel.Design.Serialization; //DesignerSerializer,IDesignerSerializationManager
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// Represents the iGrid grid control. Allows you to display and edit tabular data.
    /// </summary>
    public partial class iGrid : Control
    {
        private int GetHScrollBarHeight()
        {
            return GetHScrollBarHeight(fHScrollBarVisible);
        }

        private int GetHScrollBarHeight(bool hScrollBarVisible)
        {
            // Returns 0 for a hidden bar so callers can subtract the result unconditionally.
            if(hScrollBarVisible)
                return fHScrollBar.Height;
            else
                return 0;
        }

        /// <summary>
        /// Frozen sizes are computed first because the scrollable and client sizes subtract them.
        /// GetScrollBarsVisible may reduce the client sizes to make room for the bars, and the bar
        /// ranges are then set from the reduced sizes.
        /// </summary>
        internal void AdjustScrollBars()
        {
            SetFrozenAreaSizes();
            int borderSize = GetEffectiveBorderWidth();
            int scrollableWidth;
            int scrollableHeight;
            int clientWidth;
            int clientHeight;
            GetScrollableCellsAndClientAreaSize(borderSize, 
                out scrollableWidth, out scrollableHeight, out clientWidth, out clientHeight);
            bool hScrollBarVisible;
            bool vScrollBarVisible;
            GetScrollBarsVisible(out hScrollBarVisible, out vScrollBarVisible,
                ref clientWidth, ref clientHeight, scrollableWidth, scrollableHeight);
            SetVScrollBarVisibility(vScrollBarVisible, hScrollBarVisible, scrollableHeight,
                clientHeight, borderSize);
            SetHScrollBarVisibility(hScrollBarVisible, vScrollBarVisible, scrollableWidth,
                clientWidth, borderSize);
        }

        private void SetFrozenAreaSizes()
        {
            // Frozen counts may exceed the actual row and column counts, so the loops stop at the
            // smaller of the two. Hidden rows and columns add nothing.
            fFrozenRowsHeight = 0;
            for(int rowIndex = 0; rowIndex < fFrozenRowCount && rowIndex < fRowCount; rowIndex ++)
            {
                iGRowData rowData = GetRowDataInternal(rowIndex);
                if(IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                    rowData.VisibleFiltered))
                    fFrozenRowsHeight += rowData.Height;
            }
            fFrozenColsWidth = 0;
            fFrozenVisibleColCount = 0;
            for(int ordIndex = 0; ordIndex < fFrozenColCount && ordIndex < fColCount;
                    ordIndex ++)
            {
                int colIndex = fColIdxFromOrd[ordIndex];
                iGColData d = fColDatas[colIndex];
                if(IsColVisible(d.Visible, d.ShowWhenGrouped, colIndex))
                {
                    fFrozenColsWidth += d.Width;
                    ++ fFrozenVisibleColCount;
                }
            }
            // The group-level extra width is added only when at least one frozen column is
            // visible.
            if(fFrozenVisibleColCount > 0)
                fFrozenColsWidth += GetGroupLevelsExtraWidth();
        }

        private void GetScrollableCellsAndClientAreaSize(int borderSize, out
            int scrollableWidth, out int scrollableHeight, out int clientWidth,
            out int clientHeight)
        {
            // Example: 1000 pixels of visible rows, 100 of them frozen, plus a 20-pixel bottom
            // margin give 920 scrollable pixels. With Height 400, a 24-pixel header, no footer and
            // a 2-pixel border, the client height is 400 - 24 - 0 - 4 - 100 = 272.
            scrollableHeight = fVisibleRowsHeight - fFrozenRowsHeight + fMarginAfterLastRow;
            scrollableWidth = fVisibleColsWidthPlusGroupObjectLevelArea - fFrozenColsWidth +
                fMarginAfterLastCol;
            clientHeight = Height - GetHeaderAreaHeight() - GetFooterAreaHeight() -
                2 * borderSize - fFrozenRowsHeight;
            clientWidth = Width - 2 * borderSize - fFrozenColsWidth - fRowHeader.EffectiveWidth();
        }

        private void SetVScrollBarVisibility(bool vScrollBarVisible, bool hScrollBarVisible,
            int scrollableRowsHeight, int scrollableAreaHeight, int borderSize)
        {
            // Maximum is set to scrollableRowsHeight - 1 and LargeChange to the visible height, so
            // the largest value equals maxValue. Example: 920 scrollable pixels in a 272-pixel
            // area give Maximum 919, LargeChange 272 and a top value of 648.
            int maxValue = scrollableRowsHeight - scrollableAreaHeight;
            // While redraw is off the bar is not touched. The recorded limit can only shrink, so
            // rows removed during that time are still clamped once redraw returns.
            if (!fRedraw)
            {
                if (maxValue > 0)
                    fRedrawOffVScrollBarMaxValue = Math.Min(fRedrawOffVScrollBarMaxValue, maxValue);
                else
                    fRedrawOffVScrollBarMaxValue = 0;
                return;
            }
            if (maxValue > 0)
            {
                // First-row tracking is reset only on the change from not scrollable to
                // scrollable, because the adjusters walk from those values.
                if (!fAreCellsScrollableVert)
                {
                    NullViewportFirstRowVars();
                    fAreCellsScrollableVert = true;
                }
                fVScrollBar.Maximum = scrollableRowsHeight - 1;
                fVScrollBar.LargeChange = scrollableAreaHeight;
                // A smaller content height can leave Value past the new limit, so it is pulled
                // back to maxValue.
                if(fVScrollBar.Value > maxValue)
                    SetVScrollBarValue(maxValue, true);
            }
            else
                HideVScrollBar();
            
            // Whether the bar is shown depends on the visibility passed in, not on maxValue. A
            // shown bar with nothing to scroll is locked.
            if(vScrollBarVisible)
            {
                // Top is set before layout because LayoutVScrollBar derives the height from it.
                fVScrollBar.Top = borderSize;
                LayoutVScrollBar(borderSize, hScrollBarVisible);
                fVScrollBar.Locked = fVScrollBar.LargeChange == 0 || !fAreCellsScrollableVert;
                SetVScrollBarVisible(true);
            }
            else
                SetVScrollBarVisible(false);
        }

        private void SetHScrollBarVisibility(bool hScrollBarVisible, bool vScrollBarVisible,
            int scrollableColsWidth, int scrollableAreaWidth, int borderSize)
        {
            int maxValue = scrollableColsWidth - scrollableAreaWidth;
            if (!fRedraw)
            {
                if (maxValue > 0)
                    fRedrawOffHScrollBarMaxValue = Math.Min(fRedrawOffHScrollBarMaxValue, maxValue);
                else
                    fRedrawOffHScrollBarMaxValue = 0;
                return;
            }
            if(maxValue > 0)
            {
                // Unlike the vertical case, the flag is set without resetting anything, because no
                // first-column tracking is kept here.
                fAreCellsScrollableHorz = true;
                fHScrollBar.Maximum = scrollableColsWidth - 1;
                fHScrollBar.LargeChange = scrollableAreaWidth;
                if(fHScrollBar.Value > maxValue)
                    SetHScrollBarValue(maxValue, true);
            }
            else
                HideHScrollBar();
            
            if(hScrollBarVisible)
            {
                // In right-to-left layout the vertical bar sits on the left, so the horizontal bar
                // starts after it.
                if(RightToLeft == RightToLeft.Yes && vScrollBarVisible)
                    fHScrollBar.Left = borderSize + fVScrollBar.Width;
                else
                    fHScrollBar.Left = borderSize;
                LayoutHScrollBar(borderSize, vScrollBarVisible);
                fHScrollBar.Locked = fHScrollBar.LargeChange == 0 || !fAreCellsScrollableHorz;
                SetHScrollBarVisible(true);
            }
            else
                SetHScrollBarVisible(false);
        }

        private void LayoutVScrollBar(int borderSize, bool hScrollVisible)
        {
            if(RightToLeft == RightToLeft.Yes)
                fVScrollBar.Left = borderSize;
            else
                fVScrollBar.Left = Width - borderSize - fVScrollBar.Width;
            // Example: Height 400, border 2, Top 2 and a 17-pixel horizontal bar give a height of
            // 400 - 2 - 2 - 17 = 379.
            int h = Height - borderSize - fVScrollBar.Top;
            if(hScrollVisible)
                h -= fHScrollBar.Height;
            fVScrollBar.Height = h;
        }

        private void LayoutHScrollBar(int borderSize, bool vScrollVisible)
        {
            fHScrollBar.Top = Height - borderSize - fHScrollBar.Height;
            // Example: Width 600, border 2 and a 17-pixel vertical bar give a width of 600 - 4 -
            // 17 = 579, which leaves the corner free for the size box.
            int w = Width - 2 * borderSize;
            if(vScrollVisible)
                w -= fVScrollBar.Width;
            fHScrollBar.Width = w;
        }

        /// <summary>
        /// These conditions guard ScrollWindowEx, which moves existing pixels. A background image,
        /// a non-opaque back color, a watermark, a custom background or post-painting would be
        /// moved along with the cells. A pending update region means part of the window is not yet
        /// current.
        /// </summary>
        private bool CanUseNativeScrollGeneral()
        {
            return !fProhibitNativeScrollWindow && BackgroundImage == null &&
                BackColor.A == 255 && ControlHasNoUpdateRegion() && !fWatermarkWasDrawn &&
                !fDrawCustomBackground && !fPostPaintEnabled;
        }

        private bool ControlHasNoUpdateRegion()
        {
            // GetUpdateRect with a null rectangle only reports whether the update region is
            // non-empty.
            return !iGNativeMethods.GetUpdateRect(Handle, IntPtr.Zero, false);
        }

        private void fVScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // Any edit is cancelled even when redraw is off, so the editor never stays over cells
            // that have moved.
            CancelAnyEdit();
            // With redraw off, both the viewport update and fOldVScrollValue are skipped. Once
            // redraw is back on, the next change is measured from the last value handled here.
            if(!fRedraw)
                return;

            // The argument is the old value minus the part of the first row already scrolled out,
            // which is the first row's top edge in content coordinates. The adjusters walk from
            // there.
            if (fVScrollBar.Value > fOldVScrollValue)
                AdjustViewportFirstRowVars_Plus(fOldVScrollValue - fViewportFirstRowHiddenHeight);
            else if (fVScrollBar.Value < fOldVScrollValue)
                AdjustViewportFirstRowVars_Minus(fOldVScrollValue - fViewportFirstRowHiddenHeight);
            // ScrollWindowEx shifts the pixels already on screen. It is used only when the grid is
            // not painting the scroll bar itself, the background allows copying, and there are no
            // vertically merged cells. In every other case the area is repainted.
            if(!fVScrollBar.SuppressOnPaint && CanUseNativeScrollGeneral() &&
                    fMergedCellCountVert == 0)
            {
                Rectangle r = GetBoundsOfScrollableVertArea();
                // The amount is positive when the value decreases, which moves content down. If
                // the distance is not less than the area height, nothing copied would stay
                // visible, so the area is repainted instead.
                int scrollAmount = fOldVScrollValue - fVScrollBar.Value;
                if(r.Height > Math.Abs(scrollAmount))
                {
                    iGNativeMethods.iGRECT rect = new iGNativeMethods.iGRECT(r);
                    iGNativeMethods.ScrollWindowEx(Handle, 0, scrollAmount, ref rect, ref
                        rect, IntPtr.Zero, IntPtr.Zero, iGNativeMethods.SW_INVALIDATE);
                    // Records that the last native scroll was vertical.
                    fScrollWindowVert = true;
                    // Paints the strip uncovered by the shift right away, before the next value
                    // change shifts the pixels again.
                    Update();
                }
                else
                    InvalidateAfterScrollVert();
            }
            else
                InvalidateAfterScrollVert();
            // The prohibition applies to a single value change only.
            fProhibitNativeScrollWindow = false;
            // Updated only after scrolling, because the delta and the viewport walk above both
            // need the previous value.
            fOldVScrollValue = fVScrollBar.Value;
            MouseOnScroll();
            OnVScrollBarValueChanged(EventArgs.Empty);
        }

        private Rectangle GetBoundsOfScrollableVertArea()
        {
            Rectangle r = GetCellsAndRowHeaderAreaBounds(true);
            // Frozen rows are cut off the top of the area so they stay in place.
            r.Y += fFrozenRowsHeight;
            r.Height -= fFrozenRowsHeight;
            return r;
        }

        private void InvalidateAfterScrollVert()
        {
            int borderSize = GetEffectiveBorderWidth();
            int headerAreaHeight = GetHeaderAreaHeight();
            // Repaints everything below the headers and frozen rows across the full width, because
            // the row header and frozen columns scroll vertically too.
            Invalidate(Rectangle.FromLTRB(borderSize, headerAreaHeight + borderSize + 
                fFrozenRowsHeight, Width - borderSize, Height - borderSize));
        }

        private void fHScrollBar_ValueChanged(object sender, EventArgs e)
        {
            CancelAnyEdit();

            if(!fRedraw)
                return;

            // Native scrolling is used only when there are no group rows, or when group row
            // content scrolls horizontally too. Otherwise the area is repainted.
            if(!fHScrollBar.SuppressOnPaint && CanUseNativeScrollGeneral() && (fGroupRowCount == 0 ||
                    IsGroupRowContentScrollable()))
            {
                Rectangle r = GetBoundsOfScrollableHorzArea();
                int scrollAmount = fOldHScrollValue - fHScrollBar.Value;
                if(r.Width > Math.Abs(scrollAmount))
                {
                    // In right-to-left layout, content moves the opposite way for the same value
                    // change.
                    if(RightToLeft == RightToLeft.Yes)
                        scrollAmount = -scrollAmount;
                    iGNativeMethods.iGRECT rect = new iGNativeMethods.iGRECT(r);
                    iGNativeMethods.ScrollWindowEx(Handle, scrollAmount, 0, ref rect, ref
                        rect, IntPtr.Zero, IntPtr.Zero, iGNativeMethods.SW_INVALIDATE);
                    // Records that the last native scroll was horizontal.
                    fScrollWindowVert = false;
                    Update();
                }
                else
                    InvalidateAfterScrollHorz();
            }
            else
                InvalidateAfterScrollHorz();
            fProhibitNativeScrollWindow = false;
            fOldHScrollValue = fHScrollBar.Value;
            MouseOnScroll();
            OnHScrollBarValueChanged(EventArgs.Empty);
        }

        private Rectangle GetBoundsOfScrollableHorzArea()
        {
            int borderSize = GetEffectiveBorderWidth();
            int rowHeaderWidth = fRowHeader.EffectiveWidth();
            int groupBoxHeight = GetGroupBoxHeight();
            int vScrollBarWidth = GetVScrollBarWidth();
            // Example, left to right: Width 600, border 2, a 30-pixel row header, a 17-pixel
            // vertical bar and 100 pixels of frozen columns give x = 132 and width 600 - 4 - 30 -
            // 17 - 100 = 449. The area starts below the group box, so column headers scroll with
            // the cells.
            int x = RightToLeft == RightToLeft.Yes ? borderSize + vScrollBarWidth :
                borderSize + rowHeaderWidth + fFrozenColsWidth;
            int y = borderSize + groupBoxHeight;
            int width = Width - 2 * borderSize - rowHeaderWidth - vScrollBarWidth -
                fFrozenColsWidth;
            int height = Height - 2 * borderSize - groupBoxHeight - GetHScrollBarHeight();
            return new Rectangle(x, y, width, height);
        }

        private void InvalidateAfterScrollHorz()
        {
            int borderSize = GetEffectiveBorderWidth(), rowHeaderWidth = fRowHeader.EffectiveWidth();
            if(RightToLeft == RightToLeft.Yes)
                Invalidate(Rectangle.FromLTRB(borderSize, borderSize, Width - borderSize -
                    rowHeaderWidth, Height - borderSize));
            else
                Invalidate(Rectangle.FromLTRB(fFrozenColsWidth + borderSize + rowHeaderWidth,
                    borderSize, Width - borderSize, Height - borderSize));
        }

        private void NullViewportFirstRowVars()
        {
            // The first scrollable row comes right after the frozen rows, with nothing hidden. The
            // count before it is the number of visible frozen rows.
            fViewportFirstRowIndex = fFrozenRowCount;
            fViewportFirstRowHiddenHeight = 0;
            fViewportFirstRowVisibleCountBefore = 0;
            for(int i = 0; i < fFrozenRowCount && i < fRowCount; i ++)
            {
                iGRowData rd = GetRowDataInternal(i);
                if(IsRowVisibleInternal(rd.Visible, rd.VisibleParentExpanded, rd.VisibleFiltered))
                    ++ fViewportFirstRowVisibleCountBefore;
            }
        }

        private void NullVScrollBar()
        {
            // The old value is zeroed first, so any ValueChanged raised by the reset finds no
            // distance to scroll.
            fOldVScrollValue = 0;
            SetVScrollBarValue(0, true);
        }

        /// <summary>
        /// Moves the viewport's first row back until its top edge is at or above the scroll value.
        /// Example with 20-pixel rows: first row 10 at top 100 and Value 55 steps back to rows 9, 8
        /// and 7, with tops 80, 60 and 40, and leaves a hidden height of 55 - 40 = 15.
        /// </summary>
        private void AdjustViewportFirstRowVars_Minus(int top)
        {
            // When this flag is set, the first-row fields are left unchanged.
            if(fIgnoreAdjustViewportFirstRowVars)
                return;
            int scrollBarValue = fVScrollBar.Value;
            while (scrollBarValue < top)
            {
                // The walk stops at the first non-frozen row, so frozen rows never become the
                // viewport's first row.
                if(fViewportFirstRowIndex <= fFrozenRowCount)
                    break;
                // Hidden rows still move the index, but they add no height and do not change the
                // visible count.
                iGRowData rowData = GetRowDataInternal(-- fViewportFirstRowIndex);
                // hidden rows don't matter
                if(IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                    rowData.VisibleFiltered))
                {
                    -- fViewportFirstRowVisibleCountBefore;
                    top -= rowData.Height;
                }
            }
            fViewportFirstRowHiddenHeight = scrollBarValue - top;
        }

        /// <summary>
        /// Moves the viewport's first row forward until its bottom edge passes the scroll value.
        /// top is the content offset of the current first row's top edge. Example with 20-pixel
        /// rows: row 10 at top 100 and Value 145 gives bottom edges 120, 140 and 160, so row 12
        /// becomes first, two visible rows are added to the count before it, and the hidden height
        /// is 145 - 160 + 20 = 5.
        /// </summary>
        private void AdjustViewportFirstRowVars_Plus(int top)
        {
            if(fIgnoreAdjustViewportFirstRowVars)
                return;
            int scrollBarValue = fVScrollBar.Value;
            iGRowData rowData = GetRowDataInternal(fViewportFirstRowIndex);
            if(IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                rowData.VisibleFiltered))
                top += rowData.Height;
            while (scrollBarValue >= top)
            {
                // The first row never moves past the last row, even if the value reaches beyond
                // the content.
                if(fViewportFirstRowIndex >= fRowCount - 1)
                    break;
                if(IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                    rowData.VisibleFiltered))
                    ++ fViewportFirstRowVisibleCountBefore;
                rowData = GetRowDataInternal(++ fViewportFirstRowIndex);
                if(IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                    rowData.VisibleFiltered))
                    top += rowData.Height;
            }
            // This equals the scroll value minus the new first row's top edge. The row's height is
            // added back only when that row is visible, because only then was it added to top.
            fViewportFirstRowHiddenHeight = - top + scrollBarValue;
            if(IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded,
                rowData.VisibleFiltered))
                fViewportFirstRowHiddenHeight += rowData.Height;
        }

        /// <summary>
        /// Returns a value indicating whether the specified coordinates are contained within the vertical scroll bar.
        /// </summary>
        /// <param name="x">The x position of the point in client coordinates.</param>
        /// <param name="y">The y position of the point in client coordinates.</param>
        /// <returns>true if point is contained within the vertical scroll bar; otherwise, false.</returns>
        public bool IsPointOverVScrollBar(int x, int y)
        {
            // A hidden bar reports no hit, even though its Bounds still hold a rectangle.
            if (fVScrollBar.Visible)
                return fVScrollBar.Bounds.Contains(x, y);
            else
                return false;
        }

        /// <summary>
        /// Returns a value indicating whether the specified coordinates are contained within the horizontal scroll bar.
        /// </summary>
        /// <param name="x">The x position of the point in client coordinates.</param>
        /// <param name="y">The y position of the point in client coordinates.</param>
        /// <returns>true if point is contained within the horizontal scroll bar; otherwise, false.</returns>
        public bool IsPointOverHScrollBar(int x, int y)
        {
            if (fHScrollBar.Visible)
                return fHScrollBar.Bounds.Contains(x, y);
            else
                return false;
        }

        /// <summary>
        /// Returns a value indicating whether the specified coordinates are contained within the size box.
        /// </summary>
        /// <param name="x">The x position of the point in client coordinates.</param>
        /// <param name="y">The y position of the point in client coordinates.</param>
        /// <param name="checkSizeGripVisible">true to check that the size grip is also visible.</param>
        /// <returns>true if point is contained within the size box; otherwise, false.</returns>
        public bool IsPointOverSizeBox(int x, int y, bool checkSizeGripVisible)
        {
            // A hidden size box never reports a hit. With checkSizeGripVisible set, the grip must
            // also be visible.
            if(!IsSizeBoxVisible())
                return false;
            if(checkSizeGripVisible && !IsSizeGripVisible())
                return false;
            return IsPointOverSizeBoxArea(x, y, false);
        }

        private bool IsPointOverSizeBoxArea(int x, int y, bool wmNCHitTest)
        {
            // The size box is the corner between the two bars, at the bottom left in right-to-left
            // layout. For WM_NCHITTEST the far-edge limits are dropped, so points beyond the bars'
            // outer edges also count.
            if(RightToLeft == RightToLeft.Yes)
                return x <= fHScrollBar.Left && fVScrollBar.Bottom <= y && (wmNCHitTest || x <
                    fVScrollBar.Right && y < fHScrollBar.Bottom);
            else
                return fHScrollBar.Right <= x && fVScrollBar.Bottom <= y && (wmNCHitTest || x <
                    fVScrollBar.Right && y < fHScrollBar.Bottom);
        }

        /// <summary>
        /// Called when the vertical scroll bar thickness changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnVScrollBarWidthChanged(EventArgs e)
        {
            if (VScrollBarWidthChanged != null)
                VScrollBarWidthChanged(this, e);
        }

        /// <summary>
        /// Called when the horizontal scroll bar thickness changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnHScrollBarHeightChanged(EventArgs e)
        {
            if (HScrollBarHeightChanged != null)
                HScrollBarHeightChanged(this, e);
        }

        /// <summary>
        /// Called when the vertical scroll bar Visible property changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnVScrollBarVisibleChanged(EventArgs e)
        {
            if (VScrollBarVisibleChanged != null)
                VScrollBarVisibleChanged(this, e);
        }

        /// <summary>
        /// Called when the horizontal scroll bar Visible property changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnHScrollBarVisibleChanged(EventArgs e)
        {
            if (HScrollBarVisibleChanged != null)
                HScrollBarVisibleChanged(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarScroll"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarScroll(iGScrollEventArgs e)
        {
            if(VScrollBarScroll != null)
                VScrollBarScroll(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarScroll"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarScroll(iGScrollEventArgs e)
        {
            if(HScrollBarScroll != null)
                HScrollBarScroll(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarValueChanging"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarValueChangingEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarValueChanging(iGScrollBarValueChangingEventArgs e)
        {
            if(VScrollBarValueChanging != null)
                VScrollBarValueChanging(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarValueChanging"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarValueChangingEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarValueChanging(iGScrollBarValueChangingEventArgs e)
        {
            if(HScrollBarValueChanging != null)
                HScrollBarValueChanging(this, e);
        }

        /// <summary>
        /// Called when the Value property of the vertical scroll bar changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnVScrollBarValueChanged(EventArgs e)
        {
            if (VScrollBarValueChanged != null)
                VScrollBarValueChanged(this, e);
        }

        /// <summary>
        /// Called when the Value property of the horizontal scroll bar changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnHScrollBarValueChanged(EventArgs e)
        {
            if (HScrollBarValueChanged != null)
                HScrollBarValueChanged(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonClick"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonClickEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonClick(iGScrollBarCustomButtonClickEventArgs e)
        {
            if(VScrollBarCustomButtonClick != null)
                VScrollBarCustomButtonClick(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonDrawBackground"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonDrawEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonDrawBackground(iGScrollBarCustomButtonDrawEventArgs e)
        {
            if(VScrollBarCustomButtonDrawBackground != null)
                VScrollBarCustomButtonDrawBackground(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonDrawForeground"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonDrawEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonDrawForeground(iGScrollBarCustomButtonDrawEventArgs e)
        {
            if(VScrollBarCustomButtonDrawForeground != null)
                VScrollBarCustomButtonDrawForeground(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonMouseDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseDownUpEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonMouseDown(iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            if(VScrollBarCustomButtonMouseDown != null)
                VScrollBarCustomButtonMouseDown(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonMouseUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseDownUpEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonMouseUp(iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            if(VScrollBarCustomButtonMouseUp != null)
                VScrollBarCustomButtonMouseUp(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonMouseEnter"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseEnterLeaveEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonMouseEnter(iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            if(VScrollBarCustomButtonMouseEnter != null)
                VScrollBarCustomButtonMouseEnter(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonMouseLeave"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseEnterLeaveEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonMouseLeave(iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            if(VScrollBarCustomButtonMouseLeave != null)
                VScrollBarCustomButtonMouseLeave(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VScrollBarCustomButtonMouseMove"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseMoveEventArgs"/> that contains the event data.</param>
        protected virtual void OnVScrollBarCustomButtonMouseMove(iGScrollBarCustomButtonMouseMoveEventArgs e)
        {
            if(VScrollBarCustomButtonMouseMove != null)
                VScrollBarCustomButtonMouseMove(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonClick"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonClickEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonClick(iGScrollBarCustomButtonClickEventArgs e)
        {
            if(HScrollBarCustomButtonClick != null)
                HScrollBarCustomButtonClick(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonDrawBackground"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonDrawEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonDrawBackground(iGScrollBarCustomButtonDrawEventArgs e)
        {
            if(HScrollBarCustomButtonDrawBackground != null)
                HScrollBarCustomButtonDrawBackground(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonDrawForeground"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonDrawEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonDrawForeground(iGScrollBarCustomButtonDrawEventArgs e)
        {
            if(HScrollBarCustomButtonDrawForeground != null)
                HScrollBarCustomButtonDrawForeground(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonMouseDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseDownUpEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonMouseDown(iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            if(HScrollBarCustomButtonMouseDown != null)
                HScrollBarCustomButtonMouseDown(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonMouseUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseDownUpEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonMouseUp(iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            if(HScrollBarCustomButtonMouseUp != null)
                HScrollBarCustomButtonMouseUp(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonMouseEnter"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseEnterLeaveEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonMouseEnter(iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            if(HScrollBarCustomButtonMouseEnter != null)
                HScrollBarCustomButtonMouseEnter(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonMouseLeave"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseEnterLeaveEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonMouseLeave(iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            if(HScrollBarCustomButtonMouseLeave != null)
                HScrollBarCustomButtonMouseLeave(this, e);
        }

        /// <summary>
        /// Raises the <see cref="HScrollBarCustomButtonMouseMove"/> event.
        /// </summary>
        /// <param name="e">A <see cref="iGScrollBarCustomButtonMouseMoveEventArgs"/> that contains the event data.</param>
        protected virtual void OnHScrollBarCustomButtonMouseMove(iGScrollBarCustomButtonMouseMoveEventArgs e)
        {
            if(HScrollBarCustomButtonMouseMove != null)
                HScrollBarCustomButtonMouseMove(this, e);
        }

        #region VScrollBar/HScrollBar event forwarders

        private void fVScrollBar_ValueChanging(object sender, iGScrollBarValueChangingEventArgs e)
        {
            OnVScrollBarValueChanging(e);
        }

        private void fHScrollBar_ValueChanging(object sender, iGScrollBarValueChangingEventArgs e)
        {
            OnHScrollBarValueChanging(e);
        }

        private void fVScrollBar_Scroll(object sender, iGScrollEventArgs e)
        {
            // Scrolling ends search-as-type unless it is filtering rows.
            if(!IsSearchAsTypeFilteringActive())
                CancelSearchAsType();
            OnVScrollBarScroll(e);
        }

        private void fHScrollBar_Scroll(object sender, iGScrollEventArgs e)
        {
            OnHScrollBarScroll(e);
        }

        /// <summary>Does the work to handle a change in the VScrollBar's thickness.</summary>
        private void fVScrollBar_ThicknessChanged(object sender, EventArgs e)
        {
            // Columns are auto-resized first because the bar's thickness changes the width
            // available to them. The bars are then laid out again for the new sizes.
            if(fAutoResizeCols)
                DoAutoResizeCols(0, 0, false, true, true);
            if(fRedraw)
                AdjustScrollBars();
            OnVScrollBarWidthChanged(EventArgs.Empty);
        }

        /// <summary>Does the work to handle a change in the HScrollBar's thickness.</summary>
        private void fHScrollBar_ThicknessChanged(object sender, EventArgs e)
        {
            if(fAutoResizeCols)
                DoAutoResizeCols(0, 0, false, true, true);
            if(fRedraw)
                AdjustScrollBars();
            OnHScrollBarHeightChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Passes an invalidated area of the vertical scroll bar on to the grid when the grid paints the scroll bar.
        /// </summary>
        private void fVScrollBar_Invalidated(object sender, InvalidateEventArgs e)
        {
            // The rectangle is forwarded only when the grid paints the bars itself. The offset
            // turns the bar's client coordinates into the grid's.
            if(!fRedraw || !fVScrollBar.SuppressOnPaint)
                return;
            Rectangle r = e.InvalidRect;
            r.Offset(fVScrollBar.Left, fVScrollBar.Top);
            Invalidate(r);
        }

        /// <summary>
        /// Passes an invalidated area of the horizontal scroll bar on to the grid when the grid paints the scroll bar.
        /// </summary>
        private void fHScrollBar_Invalidated(object sender, InvalidateEventArgs e)
        {
            if(!fRedraw || !fHScrollBar.SuppressOnPaint)
                return;
            Rectangle r = e.InvalidRect;
            r.Offset(fHScrollBar.Left, fHScrollBar.Top);
            Invalidate(r);
        }

        // VScrollBar events
        
        private void VScrollBar_CustomButtonDrawBackground(object sender,
            iGScrollBarCustomButtonDrawEventArgs e)
        {
            OnVScrollBarCustomButtonDrawBackground(e);
        }

        private void VScrollBar_CustomButtonDrawForeground(object sender,
            iGScrollBarCustomButtonDrawEventArgs e)
        {
            OnVScrollBarCustomButtonDrawForeground(e);
            // The handler runs first. The built-in action icon is drawn only if the handler left
            // Handled false, the button has no image, and the action has an icon. It is drawn
            // enabled unless the button state is Disabled.
            if(!e.Handled && fVScrollBar.CustomButtons[e.Index].ImageIndex < 0)
            {
                iGActions actions = fVScrollBar.CustomButtons[e.Index].Action;
                if(DrawActionIconSupported(actions)) 
                    DrawActionIcon(e.Graphics, e.Bounds, actions, e.State !=
                        iGControlState.Disabled);
            }
        }

        private void VScrollBar_CustomButtonClick(object sender,
            iGScrollBarCustomButtonClickEventArgs e)
        {
            // The button's action runs before the event is raised, so handlers see its result.
            PerformAction(fVScrollBar.CustomButtons[e.Index].Action);
            OnVScrollBarCustomButtonClick(e);
        }

        private void VScrollBar_CustomButtonMouseDown(object sender,
            iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            OnVScrollBarCustomButtonMouseDown(e);
        }

        private void VScrollBar_CustomButtonMouseUp(object sender,
            iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            OnVScrollBarCustomButtonMouseUp(e);
        }

        private void VScrollBar_CustomButtonMouseEnter(object sender,
            iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            OnVScrollBarCustomButtonMouseEnter(e);
        }

        private void VScrollBar_CustomButtonMouseLeave(object sender,
            iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            OnVScrollBarCustomButtonMouseLeave(e);
        }

        private void VScrollBar_CustomButtonMouseMove(object sender,
            iGScrollBarCustomButtonMouseMoveEventArgs e)
        {
            OnVScrollBarCustomButtonMouseMove(e);
        }

        // HScrollBar events

        private void HScrollBar_CustomButtonClick(object sender,
            iGScrollBarCustomButtonClickEventArgs e)
        {
            // As for the vertical bar, the action runs before the event is raised.
            PerformAction(fHScrollBar.CustomButtons[e.Index].Action);
            OnHScrollBarCustomButtonClick(e);
        }

        private void HScrollBar_CustomButtonDrawBackground(object sender,
            iGScrollBarCustomButtonDrawEventArgs e)
        {
            OnHScrollBarCustomButtonDrawBackground(e);
        }

        private void HScrollBar_CustomButtonDrawForeground(object sender,
            iGScrollBarCustomButtonDrawEventArgs e)
        {
            OnHScrollBarCustomButtonDrawForeground(e);
            // As for the vertical bar, the built-in icon is drawn only when the handler left
            // Handled false and the button has no image.
            if(!e.Handled && fHScrollBar.CustomButtons[e.Index].ImageIndex < 0)
            {
                iGActions actions = fHScrollBar.CustomButtons[e.Index].Action;
                if(DrawActionIconSupported(actions)) 
                    DrawActionIcon(e.Graphics, e.Bounds, actions, e.State !=
                        iGControlState.Disabled);
            }
        }

        private void HScrollBar_CustomButtonMouseDown(object sender,
            iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            OnHScrollBarCustomButtonMouseDown(e);
        }

        private void HScrollBar_CustomButtonMouseUp(object sender,
            iGScrollBarCustomButtonMouseDownUpEventArgs e)
        {
            OnHScrollBarCustomButtonMouseUp(e);
        }

        private void HScrollBar_CustomButtonMouseEnter(object sender,
            iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            OnHScrollBarCustomButtonMouseEnter(e);
        }

        private void HScrollBar_CustomButtonMouseLeave(object sender,
            iGScrollBarCustomButtonMouseEnterLeaveEventArgs e)
        {
            OnHScrollBarCustomButtonMouseLeave(e);
        }

        private void HScrollBar_CustomButtonMouseMove(object sender,
            iGScrollBarCustomButtonMouseMoveEventArgs e)
        {
            OnHScrollBarCustomButtonMouseMove(e);
        }

        #endregion

        internal double ScrollBarOpacity
        {
            get
            {
                return fScrollBarOpacity;
            }
            set
            {
                // An unchanged value returns early, so nothing is invalidated.
                if(fScrollBarOpacity == value)
                    return;
                if(value < 0 || value > 1.0)
                    throw new ArgumentOutOfRangeException();
                fScrollBarOpacity = value;
                // Exactly 1.0 lets the bars paint themselves. Any lower value sets
                // SuppressOnPaint, which also turns off native scrolling and turns on forwarding
                // of the bars' invalidated areas.
                if(fScrollBarOpacity == 1.0)
                {
                    fVScrollBar.SuppressOnPaint = false;
                    fHScrollBar.SuppressOnPaint = false;
                }
                else
                {
                    fVScrollBar.SuppressOnPaint = true;
                    fHScrollBar.SuppressOnPaint = true;
                }
                // Cached image attributes are disposed so the previous opacity is not reused.
                DisposeScrollBarOpacityImageAttributes();
                if(fRedraw)
                    Invalidate();
            }
        }

        /// <summary>
        /// Returns a value indicating whether a cell is selected.
        /// </summary>
        /// <param name="rowIndex">The cell's row index.</param>
        /// <param name="colIndex">The cell's column index.</param>
        /// <returns>true if the cell is selected; otherwise, false.</returns>
        /// <exception cref="iGridException">Thrown when rowIndex or colIndex is less
        /// than 0 or greater than or equal to <see cref="RowCount"/> or
        /// <see cref="ColCount"/> respectively.
        /// </exception>
        internal bool GetCellSelected(int rowIndex, int colIndex)
        {
            CheckCellIndices(rowIndex, colIndex);
            return GetCellSelectedInternal(rowIndex, colIndex);
        }

        /// <summary>
        /// Returns a value indicating whether a row is selected.
        /// </summary>
        /// <param name="rowIndex">The row's index.</param>
        /// <returns>true if the row is selected; otherwise, false.</returns>
        /// <exception cref="iGridException">Thrown when rowIndex is less
        /// than 0 or greater than or equal to <see cref="RowCount"/>.</exception>
        internal bool GetRowSelected(int rowIndex)
        {
            CheckRowIndex(rowIndex);
            return GetRowSelectedInternal(rowIndex);
        }

        /// <summary>
        /// Selects or deselects a cell.
        /// </summary>
        /// <param name="rowIndex">The cell's row index.</param>
        /// <param name="colIndex">The cell's column index.</param>
        /// <param name="value">true to select the cell; otherwise, false.</param>
        /// <exception cref="iGridException">Thrown when rowIndex or colIndex is less
        /// than 0 or greater than or equal to <see cref="RowCount"/> or
        /// <see cref="ColCount"/> respectively.
        /// </exception>
        internal void SetCellSelectedAndInvalidateGrid(int rowIndex, int colIndex, bool value)
        {
            // Indices are checked first, so bad indices throw even in modes that ignore the call.
            CheckCellIndices(rowIndex, colIndex);

            // Cell selection is ignored in row mode.
            if(fRowMode)
                return;
            if(fSelectionMode == iGSelectionMode.None)
                return;
            // CanSelectCell is checked only when selecting. Deselecting always proceeds.
            if(value && !CanSelectCell(rowIndex, GetColOrder(colIndex), false))
                return;
            bool selectionChanged = false;
            // With single selection, a cell is selected by making it current. Deselecting is
            // ignored, and selectionChanged stays false here.
            if(SelectionMode == iGSelectionMode.One)
            {
                if(!value)
                    return;
                SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), true);
            }
            else if(fSelectionMode == iGSelectionMode.MultiSimple ||
                    fSelectionMode == iGSelectionMode.MultiExtended)
            {
                if(value)
                    selectionChanged = SetCellSelectedToTrue(rowIndex, colIndex, true, true);
                else
                    selectionChanged = SetCellSelectedToFalse(rowIndex, colIndex, true);
            }
            if(selectionChanged)
                DoSelectionChanged();
        }

        /// <summary>
        /// Selects or deselects a row.
        /// </summary>
        /// <param name="rowIndex">The row's index.</param>
        /// <param name="value">true to select the row; otherwise, false.</param>
        /// <exception cref="iGridException">Thrown when rowIndex is less
        /// than 0 or greater than or equal to <see cref="RowCount"/>.</exception>
        internal void SetRowSelected(int rowIndex, bool value)
        {
            CheckRowIndex(rowIndex);
            // As with cells, CanSelectRow is checked only when selecting.
            if(value && !CanSelectRow(rowIndex, false))
                return;
            bool selectionChanged = false;
            if(fRowMode)
            {
                if(fSelectionMode == iGSelectionMode.None)
                    return;
                else if(fSelectionMode == iGSelectionMode.One)
                {
                    if(!value)
                        return;
                    // A negative column index means no cell is made current.
                    int colIndex = GetColIndexOfCellToSelectWhenNotIncludedInSelectionColIsClicked(rowIndex);
                    if(colIndex >= 0) {
                        SetCurCellWithEventsEnsureVisible(new iGCellNavigator(rowIndex, colIndex), true);
                    }
                }
                else if(fSelectionMode == iGSelectionMode.MultiSimple ||
                        fSelectionMode == iGSelectionMode.MultiExtended)
                {
                    if(value)
                        selectionChanged = SetRowSelectedToTrue(rowIndex, true, true);
                    else
                        selectionChanged = SetRowSelectedToFalse(rowIndex, true);
                }
            }
            else
            {
                // In cell mode, rows are selected only if fRowSelectionInCellMode allows it. The
                // second argument is true only for MultipleRows.
                if(fRowSelectionInCellMode == iGRowSelectionInCellModeTypes.None)
                    return;
                if(value)
                    selectionChanged = SetRowSelectedToTrue(rowIndex, fRowSelectionInCellMode ==
                        iGRowSelectionInCellModeTypes.MultipleRows, true);
                else
                    selectionChanged = SetRowSelectedToFalse(rowIndex, true);
            }
            if(selectionChanged)
                DoSelectionChanged();
        }
    }
}
