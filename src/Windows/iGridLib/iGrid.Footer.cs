/*
 * Keeps the grid's footer cells and the footer strip's layout. The cell setters write into a flat
 * footer cell array, then request an auto-height for the footer row and repaint. The layout
 * helpers work out the footer strip, its row header part and the space past the last column from
 * the border, scroll bar and row header sizes. Auto-height requests are filtered by a mask of
 * enabled events, and a flag defers them while redraw is off. The events and their protected
 * raisers let subscribers custom-draw footer cells, supply contents and formatting on the fly, and
 * take part in computing totals.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvteRio.Windows.iGridLib;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : Control, ISupportInitialize
    {
        /// <summary>
        /// Footer cells live in one row-major array, so cell (row, col) is entry rowIndex *
        /// fColCount + colIndex; with 5 columns, row 2, column 3 is entry 13. Indices are validated
        /// before any write, and the row is re-measured afterwards so its height can follow the new
        /// contents.
        /// </summary>
        internal void SetFooterCellValue(int rowIndex, int colIndex, object value)
        {
            CheckFooterCellIndices(rowIndex, colIndex);

            SetFooterCellValueInternal(rowIndex, colIndex, value);

            AutoHeightFooterRowOnEvent(rowIndex, iGAutoHeightEvents.OnContentsChange, true);

            if (fRedraw)
                Invalidate();
        }

        /// <summary>
        /// Unlike the other footer cell setters, this one requests no auto-height, so changing the
        /// auxiliary value only repaints.
        /// </summary>
        internal void SetFooterCellAuxValue(int rowIndex, int colIndex, object value)
        {
            CheckFooterCellIndices(rowIndex, colIndex);

            fFooterCells[rowIndex * fColCount + colIndex].AuxValue = value;

            if (fRedraw)
                Invalidate();
        }

        internal void SetFooterCellImageIndex(int rowIndex, int colIndex, int imageIndex)
        {
            CheckFooterCellIndices(rowIndex, colIndex);

            fFooterCells[rowIndex * fColCount + colIndex].ImageIndex = imageIndex;

            AutoHeightFooterRowOnEvent(rowIndex, iGAutoHeightEvents.OnContentsChange, true);

            if (fRedraw)
                Invalidate();
        }

        internal void SetFooterCellStyle(int rowIndex, int colIndex, iGFooterCellStyle value)
        {
            CheckFooterCellIndices(rowIndex, colIndex);

            fFooterCells[rowIndex * fColCount + colIndex].Style = value;

            AutoHeightFooterRowOnEvent(rowIndex, iGAutoHeightEvents.OnContentsChange, true);

            if (fRedraw)
                Invalidate();
        }

        internal void SetFooterCellAggregateFunction(int rowIndex, int colIndex, iGAggregateFunction value)
        {
            CheckFooterCellIndices(rowIndex, colIndex);
            fFooterCells[rowIndex * fColCount + colIndex].AggregateFunction = value;
            // UpdateAggregateFunctionCount runs before RecalcTotals, and the row auto-height comes
            // after both, so any re-measuring happens once totals have been recalculated.
            UpdateAggregateFunctionCount();
            RecalcTotals();

            AutoHeightFooterRowOnEvent(rowIndex, iGAutoHeightEvents.OnContentsChange, true);

            if (fRedraw)
                Invalidate();
        }
 
        /// <summary>
        /// A hidden footer takes no height, so the footer bounds helpers built on this get zero
        /// height when the footer is off.
        /// </summary>
        private int GetFooterAreaHeight()
        {
            if (fFooterVisible)
                return FooterVisibleRowsTotalHeight;
            return 0;
        }

        /// <summary>
        /// The strip spans the width inside the border, less the vertical scroll bar when shown,
        /// and sits at the bottom just above the horizontal scroll bar: Height 200, border 2,
        /// footer 20 and a 17-pixel scroll bar give top = 200 - 2 - 20 - 17 = 161.
        /// </summary>
        internal Rectangle GetFooterAreaBounds()
        {
            int fh = GetFooterAreaHeight();
            int bw = GetEffectiveBorderWidth();
            int left = bw;
            int width = Width - 2 * bw;

            if (fVScrollBar.Visible)
            {
                width -= fVScrollBar.Width;

                if (RightToLeft == RightToLeft.Yes)
                    left += (Width - width);
            }

            int top = Height - bw - fh;

            if (fHScrollBar.Visible)
                top -= fHScrollBar.Height;

            return new Rectangle(left, top, width, fh);
        }

        /// <summary>
        /// Cuts the row header column out of the footer strip. In left-to-right layout X moves
        /// right by the row header width; in right-to-left only the width shrinks, so the cut is
        /// taken from the right end.
        /// </summary>
        private Rectangle GetFooterAreaBoundsNoRowHdr(bool rightToLeft)
        {
            Rectangle r = GetFooterAreaBounds();
            int rowHdrWidth = fRowHeader.EffectiveWidth();

            if (!rightToLeft)
                r.X += rowHdrWidth;
            r.Width -= rowHdrWidth;
            return r;
        }

        /// <summary>
        /// Takes the row header's horizontal placement and the footer strip's top and height,
        /// giving the footer piece under the row header column.
        /// </summary>
        private Rectangle GetFooterRowHdrBounds()
        {
            int left = GetRowHeaderAreaLeft(RightToLeft == RightToLeft.Yes);
            int width = fRowHeader.EffectiveWidth();
            Rectangle r = GetFooterAreaBounds();
            return new Rectangle(left, r.Top, width, r.Height);
        }

        /// <summary>
        /// Covers the footer space past the visible columns. The width is what the border, row
        /// header, vertical scroll bar and columns leave: Width 500, border 1, row header 20,
        /// scroll bar 17 and columns 300 give 500 - 2 - 20 - 17 - 300 = 161, with a left-to-right X
        /// of 1 + 20 + 300 = 321.
        /// </summary>
        private Rectangle GetFooterExtraCellBounds()
        {
            int bw = GetEffectiveBorderWidth();
            int rhw = fRowHeader.EffectiveWidth();
            int vsbw = GetVScrollBarWidth();
            int fh = GetFooterAreaHeight();
            int top = Height - bw - fh;
            int width = Width - 2*bw - rhw - vsbw - fVisibleColsWidthPlusGroupObjectLevelArea;

            if (RightToLeft == RightToLeft.Yes)
                return new Rectangle(vsbw + bw, top, width, fh);
            return new Rectangle(bw + rhw + fVisibleColsWidthPlusGroupObjectLevelArea, top, width, fh);
        }

        /// <summary>
        /// Assigning the current value does nothing. A real change re-runs column auto-resize when
        /// it is enabled, passing the new value as the last argument, then invalidates and
        /// readjusts the scroll bars, because the space left for rows changes.
        /// </summary>
        internal Boolean FooterVisible 
        {
            get {return fFooterVisible;}
            set 
            {
                if (fFooterVisible == value) return;
                fFooterVisible = value;

                //---begin AutoResizeCols---
                if (fAutoResizeCols)
                    DoAutoResizeCols(0, 0, false, false, value);
                //---end AutoResizeCols---

                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <summary>
        /// The footer font and colors fall back to the control's own Font, BackColor and ForeColor
        /// when no footer value is set, meaning a null font or an empty color.
        /// </summary>
        internal  Font GetFooterFont()
        {
            if (fFooterFont == null)
                return Font;
            return fFooterFont;
        }

        internal  Color GetFooterBackColor()
        {
            if (fFooterBackColor.IsEmpty)
                return this.BackColor;
            return fFooterBackColor;
        }

        internal Color GetFooterForeColor()
        {
            if (fFooterForeColor.IsEmpty)
                return this.ForeColor;
            return fFooterForeColor;
        }

        /// <summary>
        /// fFooterAutoHeightEvents is a flag mask; an event triggers auto-height only if its bit is
        /// set there.
        /// </summary>
        private bool ShallFooterAutoHeightOnEvent(iGAutoHeightEvents @event)
        {
            return (fFooterAutoHeightEvents & @event) != 0;
        }

        /// <summary>
        /// The else pairs with the inner if. When the event is enabled and redraw is off, the
        /// request is deferred by setting fAutoHeightFooterWhenSetRedrawToTrue, a flag that records
        /// no row index. When the event is disabled, nothing happens.
        /// </summary>
        internal void AutoHeightFooterRowOnEvent(int rowIndex, iGAutoHeightEvents @event, 
          bool adjustScrollBarsIfRedraw)
        {
            if (ShallFooterAutoHeightOnEvent(@event))
                if (fRedraw)
                    this.AutoHeightFooterRow(rowIndex, adjustScrollBarsIfRedraw);
                else
                    fAutoHeightFooterWhenSetRedrawToTrue = true;
        }

        /// <summary>
        /// Same gating and deferral as the per-row version, but it calls AutoHeightFooter and needs
        /// no row index.
        /// </summary>
        internal void AutoHeightFooterOnEvent(iGAutoHeightEvents @event, bool adjustScrollBarsIfRedraw)
        {
            if (ShallFooterAutoHeightOnEvent(@event))
                if (fRedraw)
                    this.AutoHeightFooter(adjustScrollBarsIfRedraw);
                else
                    fAutoHeightFooterWhenSetRedrawToTrue = true;
        }

        internal void InvalidateFooterIfRedraw()
        {
            if (fRedraw)
                Invalidate(GetFooterAreaBounds());
        }

        /// <summary>
        /// Turns a visual column position into a column index through fColIdxFromOrd, reads that
        /// footer cell's span map entry, which is a flat cell index, and keeps its column part:
        /// with 4 columns, row 1 and column 2 read entry 6, and if it holds 5 the result is 5 % 4 =
        /// 1.
        /// </summary>
        internal int GetColIndexOfMergedFooterCells(int rowIndex, int colOrder)
        {
            return fFooterSpanMap[rowIndex * fColCount + fColIdxFromOrd[colOrder]] % fColCount;
        }

        /// <summary>
        /// Moves the RecreateHandle subscription from the old list to the new one, so only the
        /// current list triggers footer re-measuring. A list whose handle already exists gets an
        /// immediate auto-height for the content change. Assigning the same list returns early, and
        /// null only detaches the old one.
        /// </summary>
        internal void SetFooterImageList(ImageList value)
        {
            if (value == fFooterImageList)
                return;
            if (fFooterImageList != null)
                fFooterImageList.RecreateHandle -= new EventHandler(this.FooterImageList_RecreateHandle);
            fFooterImageList = value;
            if (value != null)
            {
                if (value.HandleCreated)
                    AutoHeightFooterOnEvent(iGAutoHeightEvents.OnContentsChange, true);
                value.RecreateHandle += new EventHandler(this.FooterImageList_RecreateHandle);
            }

            if (fRedraw)
                Invalidate();
        }

        /// <summary>
        /// Re-runs the footer auto-height for the content change and repaints whenever the current
        /// image list rebuilds its handle.
        /// </summary>
        private void FooterImageList_RecreateHandle(object sender, EventArgs e)
        {
            AutoHeightFooterOnEvent(iGAutoHeightEvents.OnContentsChange, true);

            if (fRedraw)
                Invalidate();
        }

        /// <summary>
        /// Requests the footer auto-height for the content change, subject to the same event mask
        /// and redraw deferral.
        /// </summary>
        private void FooterOnHandleCreated()
        {
            AutoHeightFooterOnEvent(iGAutoHeightEvents.OnContentsChange, true);
        }

        /// <summary>
        /// These events are raised through the protected On... methods below, which pass the grid
        /// as sender.
        /// </summary>
        [Category("Footer Cell Appearance"),
         Description("Occurs when the foreground of a custom draw footer cell is redrawn.")]
        public event iGCustomDrawFooterCellEventHandler CustomDrawFooterCellForeground;

        [Category("Footer Cell Appearance"),
         Description("Occurs when the background of a custom draw footer cell is redrawn.")]
        public event iGCustomDrawFooterCellEventHandler CustomDrawFooterCellBackground;

        [Category("Footer Row Header Appearance"),
         Description("Allows you to draw custom contents in the footer row header area.")]
        public event iGCustomDrawFooterRowHdrEventHandler CustomDrawFooterRowHdr;

        [Category("Footer Cell Appearance"),
         Description("Occurs when the grid needs the width enough to display the contents of a custom draw footer cell without clipping.")]
        public event iGCustomDrawFooterCellGetWidthEventHandler CustomDrawFooterCellGetWidth;

        [Category("Footer Cell Appearance"),
         Description("Occurs when the grid needs the height enough to display the contents of a custom draw footer cell without clipping.")]
        public event iGCustomDrawFooterCellGetHeightEventHandler CustomDrawFooterCellGetHeight;

        [Category("Footer Cell Appearance"),
         Description("Occurs when iGrid needs to get the text and image displayed in a footer cell. Use this event to dynamically specify them.")]
        public event iGFooterCellDynamicContentsEventHandler FooterCellDynamicContents;

        [Category("Footer Cell Appearance"),
         Description("Occurs when iGrid determines the font, background and foreground colors of a footer cell while drawing. Allows you to adjust the colors and font dynamically.")]
        public event iGFooterCellDynamicFormattingEventHandler FooterCellDynamicFormatting;

        [Category("Footer Cell Appearance"),
         Description("Occurs when the grid determines the StringFormat object to draw the text in a footer cell. Allows you to adjust the string format dynamically.")]
        public event iGFooterCellDynamicStringFormatEventHandler FooterCellDynamicStringFormat;

        [Category("Data"),
         Description("Occurs when grid totals should be recalculated.")]
        public event EventHandler RecalculateTotals;

        [Category("Data"),
         Description("Determines whether a row is included in the calculation of totals.")]
        public event iGIncludeRowInTotalsCalculationEventHandler IncludeRowInTotalsCalculation;

        [Category("Data"),
         Description("Occurs after the automatic totals in the footer have been updated.")]
        public event EventHandler FooterTotalsUpdated;

        /// <summary>
        /// Each raiser does nothing without subscribers; because it is protected virtual, a derived
        /// grid can override it to act before the handlers or in place of them.
        /// </summary>
        protected virtual void OnCustomDrawFooterCellBackground(iGCustomDrawFooterCellEventArgs e)
        {
            if (CustomDrawFooterCellBackground != null)
                CustomDrawFooterCellBackground(this, e);
        }

        protected virtual void OnCustomDrawFooterCellForeground(iGCustomDrawFooterCellEventArgs e)
        {
            if (CustomDrawFooterCellForeground != null)
                CustomDrawFooterCellForeground(this, e);
        }

        protected virtual void OnCustomDrawFooterRowHdr(iGCustomDrawFooterRowHdrEventArgs e)
        {
            if (CustomDrawFooterRowHdr != null)
                CustomDrawFooterRowHdr(this, e);
        }

        protected virtual void OnCustomDrawFooterCellGetWidth(iGCustomDrawFooterCellGetWidthEventArgs e)
        {
            if (CustomDrawFooterCellGetWidth != null)
                CustomDrawFooterCellGetWidth(this, e);
        }

        protected virtual void OnCustomDrawFooterCellGetHeight(iGCustomDrawFooterCellGetHeightEventArgs e)
        {
            if (CustomDrawFooterCellGetHeight != null)
                CustomDrawFooterCellGetHeight(this, e);
        }

        protected virtual void OnFooterCellDynamicContents(iGFooterCellDynamicContentsEventArgs e)
        {
            if (FooterCellDynamicContents != null)
                FooterCellDynamicContents(this, e);
        }

        protected virtual void OnFooterCellDynamicFormatting(iGFooterCellDynamicFormattingEventArgs e)
        {
            if (FooterCellDynamicFormatting != null)
                FooterCellDynamicFormatting(this, e);
        }

        protected virtual void OnFooterCellDynamicStringFormat(iGFooterCellDynamicStringFormatEventArgs e)
        {
            if (FooterCellDynamicStringFormat != null)
                FooterCellDynamicStringFormat(this, e);
        }
        protected virtual void OnRecalculateTotals(EventArgs e)
        {
            if (RecalculateTotals != null)
                RecalculateTotals(this, e);
        }

        protected virtual void OnIncludeRowInTotalsCalculation(iGIncludeRowInTotalsCalculationEventArgs e)
        {
            if (IncludeRowInTotalsCalculation != null)
                IncludeRowInTotalsCalculation(this, e);
        }

        protected virtual void OnFooterTotalsUpdated(EventArgs e)
        {
            if (FooterTotalsUpdated != null)
                FooterTotalsUpdated(this, e);
        }

    }
}
