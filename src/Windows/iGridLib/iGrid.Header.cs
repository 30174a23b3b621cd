/*
 * Keeps the header's row structure and layout. Header rows, column header cells and a span map are
 * parallel arrays; the last two are row-major with fColCount entries per row, and adding, removing
 * or cutting rows resizes all of them together. The layout helpers put the group box at the top
 * inside the border with the column header rows below it, and derive the column header and
 * extra-cell rectangles, mirroring them for right-to-left layout. Height and visibility changes
 * end by invalidating and readjusting the scroll bars.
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
using iGInternalInfrastructure;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : Control, ISupportInitialize
    {
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("iGrid Areas"),
         Description("The set of properties which allow you to set up the header.")]
        public iGHeader Header
        {
            get { return fHeader; }
        }

        /// <summary>
        /// ShouldSerializeHeader and ResetHeader follow the designer's ShouldSerialize/Reset naming
        /// and leave both decisions to iGSerializeManager.
        /// </summary>
        private bool ShouldSerializeHeader()
        {
            return iGSerializeManager.ShouldSerialize(Header);
        }

        private void ResetHeader()
        {
            iGSerializeManager.Reset(Header);
        }

        /// <summary>
        /// Hidden rows add nothing to the sum.
        /// </summary>
        internal int HeaderVisibleRowsTotalHeight
        {
            get
            {
                int sum = 0;
                for (int i = 0; i < fHeaderRowCount; i ++)
                    if (fHeaderRows[i].Visible)
                       sum += fHeaderRows[i].Height;
                return sum;
            }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("value", "Value cannot be less than or equal to zero");
                int h = HeaderVisibleRowsTotalHeight;
                if (value == h)
                    return;

                //determine the number of visible rows
                int nvr = 0;
                for (int i = 0; i < fHeaderRowCount; i++)
                    if (fHeaderRows[i].Visible)
                        nvr ++;
                if (nvr == 0) return;

                // The difference is spread over the rows: the quotient by the number of visible
                // rows is added to every header row, and the remainder goes to row 0. Going from
                // 40 to 45 with two visible rows gives each row 2 and row 0 one more. Both parts
                // keep the sign of the difference, because C# integer division truncates toward
                // zero.
                int avgDH = (value - h) / nvr;
                fHeaderRows[0].Height += (value - h) % nvr;
                for(int i = 0; i < fHeaderRowCount; i++)
                    fHeaderRows[i].Height += avgDH;
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <summary>
        /// Same pattern as FooterVisible, except the new value is passed to DoAutoResizeCols as the
        /// fourth argument instead of the fifth.
        /// </summary>
        internal Boolean HeaderVisible
        {
            get { return fHeaderVisible; }
            set 
            {
                if (fHeaderVisible == value) return;
                fHeaderVisible = value;

                //---begin AutoResizeCols---
                if (fAutoResizeCols)
                    DoAutoResizeCols(0, 0, false, value, false);
                //---end AutoResizeCols---
 
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <summary>
        /// A null style or a negative width throws, but an equal style returns before the width is
        /// checked. A real change only repaints and does not adjust the scroll bars.
        /// </summary>
        internal iGPenStyle HeaderVGridLinesStyle {
            get {return fHeaderVGridLinesStyle;}
            set 
            {
                if (value == null)
                    throw new ArgumentNullException();
                if (Object.Equals(fHeaderVGridLinesStyle, value)) return;
                if (value.Width < 0)
                    throw new ArgumentOutOfRangeException();
                fHeaderVGridLinesStyle = value;
                if (fRedraw) Invalidate();
            }
        }

        internal iGPenStyle HeaderHGridLinesStyle {
            get {return fHeaderHGridLinesStyle;}
            set 
            {
                if (value == null)
                    throw new ArgumentNullException();
                if (Object.Equals(fHeaderHGridLinesStyle, value)) return;
                if (value.Width < 0)
                    throw new ArgumentOutOfRangeException();
                fHeaderHGridLinesStyle = value;
                if (fRedraw) Invalidate();
            }
        }

        /// <summary>
        /// Computed in left-to-right coordinates with the row header width cut from the left, then
        /// mirrored as X = Width - X - rectWidth: with Width 400, X 30 and width 350, the mirrored
        /// X is 20.
        /// </summary>
        private Rectangle GetColumnHeadersAreaBoundsNoRowHdr(bool rightToLeft)
        {
            Rectangle r = this.GetColumnHeadersAreaBounds_NoRightToLeft();
            int left = this.GetRowHeaderAreaLeft_NoRightToLeft();
            int right = left + fRowHeader.EffectiveWidth();
            r.Width -= right - r.Left;
            r.X = right;
            if (rightToLeft)
                r.X = this.Width - r.X - r.Width;
            return r;
        }

        /// <summary>
        /// Starts at the row header's left edge under the group box and runs to the right border;
        /// its height is the visible header rows, capped by the space left above the bottom border.
        /// </summary>
        private Rectangle GetColumnHeadersAreaBounds_NoRightToLeft()
        {
            int bw = GetEffectiveBorderWidth();
            int left = this.GetRowHeaderAreaLeft_NoRightToLeft();
            int top = this.GetColumnHeaderAreaTopEdge();
            int width = Width - bw - left;
            int height = Math.Min(HeaderVisibleRowsTotalHeight,
              Height - bw - top);
            return new Rectangle(left, top, width, height);
        }

        private int GetHeaderAreaTop()
        {
            return this.GetEffectiveBorderWidth();
        }

        private int GetColumnHeaderAreaTopEdge()
        {
            return this.GetHeaderAreaTop() + this.GetGroupBoxHeight();
        }

        /// <summary>
        /// The group box height is included, so this covers both the group box and the column
        /// header rows.
        /// </summary>
        internal int GetHeaderAreaHeight()
        {
            if (fHeaderVisible)
                return HeaderVisibleRowsTotalHeight + 
                  this.GetGroupBoxHeight();
            return 0;
        }
        
        /// <summary>
        /// Uses the same horizontal rule as GetFooterAreaBounds but is anchored at the top border.
        /// </summary>
        internal Rectangle GetHeaderAreaBounds()
        {
            int headerHeight = this.GetHeaderAreaHeight();
            int bw = this.GetEffectiveBorderWidth();
            int left = bw;
            int width = Width - 2 * bw;

            if (fVScrollBar.Visible)
            {
                width -= fVScrollBar.Width;

                if (this.RightToLeft == RightToLeft.Yes)
                    left += (this.Width - width);
            }
            return new Rectangle(left, bw, width, headerHeight);
        }

        /// <summary>
        /// The header space past the visible columns, below the group box; the height leaves out
        /// the group box, and the width uses the same formula as the footer extra cell.
        /// </summary>
        private Rectangle GetHeaderExtraCellBounds(bool rightToLeft)
        {
            int bw = GetEffectiveBorderWidth();
            int rhw = fRowHeader.EffectiveWidth();
            int vsbw = GetVScrollBarWidth();
            int height = GetHeaderAreaHeight();
            int gbh = GetGroupBoxHeight();

            if (rightToLeft)
                return new Rectangle(vsbw + bw, bw + gbh,
                    Width - 2 * bw - rhw - vsbw - fVisibleColsWidthPlusGroupObjectLevelArea,
                    height - gbh);

            return new Rectangle(bw + rhw + fVisibleColsWidthPlusGroupObjectLevelArea,
              bw + gbh,
              Width - 2*bw - rhw - vsbw - fVisibleColsWidthPlusGroupObjectLevelArea,
              height - gbh);
        }

        internal void CheckColHdrIndices(int rowIndex, int colIndex)
        {
            CheckHeaderRowIndex(rowIndex);
            CheckColIndex(colIndex);
        }

        internal void CheckHeaderRowIndex(int rowIndex)
        {
            if (rowIndex >= fHeaderRowCount || rowIndex < 0)
                throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Rows rowIndex through rowIndex + rowCount - 1 must exist. A negative start or a
        /// non-positive count throws ArgumentOutOfRangeException, and a range past the last row
        /// throws ArgumentException.
        /// </summary>
        private void CheckHeaderRowIndexAndCount(int rowIndex, int rowCount)
        {
            if (rowIndex < 0 || rowCount <= 0) 
                throw new ArgumentOutOfRangeException();
            if (rowIndex + rowCount > fHeaderRowCount)
                throw new ArgumentException("Invalid row index or count");
        }

        /// <summary>
        /// Returns -1 when no header row is visible; the search for the last visible row does the
        /// same.
        /// </summary>
        private int GetHeaderFirstVisibleRowIndex()
        {
            int i = -1;
            for (int j = 0; j < fHeaderRowCount; j++)
            {
                if (fHeaderRows[j].Visible)
                {
                    i = j;
                    break;
                }
            }
            return i;
        }

        private int GetHeaderLastVisibleRowIndex()
        {
            int i = -1;
            for (int j = fHeaderRowCount - 1; j >= 0; j--)
            {
                if (fHeaderRows[j].Visible)
                {
                    i = j;
                    break;
                }
            }
            return i;
        }

        private bool ShallHeaderAutoHeightOnEvent(iGAutoHeightEvents @event)
        {
            return (fHeaderAutoHeightEvents & @event) != 0;
        }

        /// <summary>
        /// Same gating and deferral as the footer version, using
        /// fAutoHeightHeaderWhenSetRedrawToTrue as the deferral flag.
        /// </summary>
        internal void AutoHeightHeaderOnEvent(iGAutoHeightEvents @event, bool adjustScrollBarsIfRedraw)
        {
            if (ShallHeaderAutoHeightOnEvent(@event))
                if (fRedraw)
                    this.AutoHeightHeader(adjustScrollBarsIfRedraw);
                else
                    fAutoHeightHeaderWhenSetRedrawToTrue = true;
        }

        /// <summary>
        /// Same lookup as GetColIndexOfMergedFooterCells, applied to fHeaderSpanMap.
        /// </summary>
        internal int GetColIndexOfMergedColHdrs(int rowIndex, int colOrder)
        {
            return fHeaderSpanMap[rowIndex * fColCount + fColIdxFromOrd[colOrder]] % fColCount;
        }

        internal Font GetHeaderFont() {
            if (fHeaderFont == null)
                return Font;
            return fHeaderFont;
        }

        internal void InvalidateHeaderIfRedraw()
        {
            if (fRedraw)
                Invalidate(GetHeaderAreaBounds());
        }

        /// <summary>
        /// Growing hands off to AddHeaderRows, which invalidates on its own. Shrinking truncates
        /// all three arrays; because they are row-major, cutting to newRowCount * fColCount keeps
        /// exactly the leading rows. A negative count makes Array.Resize throw.
        /// </summary>
        internal void SetHeaderRowCount(int newRowCount)
        {
            if (fHeaderRowCount == newRowCount)
                return;
            if (newRowCount > fHeaderRowCount)
            {
                this.AddHeaderRows(newRowCount - fHeaderRowCount);
                return;
            }
            Array.Resize(ref fHeaderRows, newRowCount);
            int n = newRowCount * fColCount;
            Array.Resize(ref fColHdrs, n);
            Array.Resize(ref fHeaderSpanMap, n);
            fHeaderRowCount = newRowCount;
            InvalidateGridAndAdjustScrollBarsIfRedraw();
        }

        /// <summary>
        /// Starts with one header row, and every span map entry points to its own cell, so each
        /// header cell resolves to its own column.
        /// </summary>
        private void CreateHeaderData()
        {
            fHeaderRowCount = 1;
            int nchd = fColCount * fHeaderRowCount;
            fHeaderRows = new iGHdrRowData[fHeaderRowCount];
            fHeaderSpanMap = new int[nchd];
            fColHdrs = new iGColHdrData[nchd];
            for(int i = 0; i < fHeaderRowCount; i ++)
                fHeaderRows[i] = new iGHdrRowData(19, true);
            for (int i = 0; i < nchd; i++)
            {
                fHeaderSpanMap[i] = i;
                fColHdrs[i] = new iGColHdrData(null, -1);
            }
        }

        internal int AddHeaderRows(int count)
        {
            return AddHeaderRows(count, new iGHdrRowPattern());
        }

        /// <summary>
        /// New rows are appended. Existing entries are copied, and each new cell gets
        /// fDefaultCol.ColHdr and a span entry pointing to itself. The method returns the index of
        /// the first added row: with 2 rows and 3 columns, adding 1 gives 9 cells, copies 6, fills
        /// 6 to 8 and returns 2.
        /// </summary>
        internal int AddHeaderRows(int count, iGHdrRowPattern headerRowPattern)
        {
            if (headerRowPattern == null)
                throw new ArgumentNullException();

            fHeaderRowCount += count;

            int n = fColCount * fHeaderRowCount;

            iGHdrRowData[] newHeaderRows = new iGHdrRowData[fHeaderRowCount];
            Array.Copy(fHeaderRows, 0, newHeaderRows, 0, fHeaderRowCount - count);
            for (int i = fHeaderRowCount - count; i < fHeaderRowCount; i++)
                newHeaderRows[i] = headerRowPattern.fData;
            fHeaderRows = newHeaderRows;

            iGColHdrData[] newColHdrs = new iGColHdrData[n];
            int[] newHeaderSpanMap = new int[n];
            Array.Copy(fColHdrs, 0, newColHdrs, 0, n - count * fColCount);
            Array.Copy(fHeaderSpanMap, 0, newHeaderSpanMap, 0, n - count * fColCount);
            for (int i = n - count * fColCount; i < n; i ++)
            {
                newColHdrs[i] = fDefaultCol.ColHdr;
                newHeaderSpanMap[i] = i;
            }
            fHeaderSpanMap = newHeaderSpanMap;
            fColHdrs = newColHdrs;

            InvalidateGridAndAdjustScrollBarsIfRedraw();

            return fHeaderRowCount - count;
        }

        /// <summary>
        /// Row 0 cannot be removed, since rowIndex &lt; 1 throws, though only after a zero count
        /// has already returned. The rows after the removed block move up by count.
        /// </summary>
        internal void RemoveHeaderRowRange(int rowIndex, int count)
        {
            CheckHeaderRowIndex(rowIndex);
            if (count == 0)
                return;
            if (count < 0)
                throw new ArgumentOutOfRangeException();
            if (rowIndex < 1)
                throw new ArgumentOutOfRangeException();

            int nhrc = fHeaderRowCount - count;
            iGHdrRowData[] newHeaderRows = new iGHdrRowData[nhrc];
            Array.Copy(fHeaderRows, newHeaderRows, rowIndex);
            for (int i = 0; i < fHeaderRowCount - rowIndex - count; i++)
                newHeaderRows[rowIndex + i] = fHeaderRows[rowIndex + i + count];
            fHeaderRows = newHeaderRows;

            int nchd = nhrc * fColCount;
            iGColHdrData[] newColHdrs = new iGColHdrData[nchd];
            Array.Copy(fColHdrs, newColHdrs, rowIndex * fColCount);
            for (int i = 0; i < fHeaderRowCount - rowIndex - count; i++)
                for (int j = 0; j < fColCount; j++)
                    newColHdrs[(rowIndex + i) * fColCount + j] =
                        fColHdrs[(rowIndex + i + count) * fColCount + j];
            fColHdrs = newColHdrs;

            int[] newHeaderSpanMap = new int[nchd];
            Array.Copy(fHeaderSpanMap, newHeaderSpanMap, rowIndex * fColCount);
            // Span entries that point at or past the end of the removed block are shifted back by
            // count * fColCount so they still name the same cell: with 3 columns, removing row 1
            // alone sets the limit to 6 and turns 7 into 4.
            int limitSpanIndex = (rowIndex + count) * fColCount;
            for (int i = 0; i < fHeaderRowCount - rowIndex - count; i++)
            {
                for (int j = 0; j < fColCount; j++)
                {
                    int spanIndex = fHeaderSpanMap[(rowIndex + i + count) * fColCount + j];
                    if (spanIndex >= limitSpanIndex)
                        spanIndex -= count * fColCount;
                    newHeaderSpanMap[(rowIndex + i) * fColCount + j] = spanIndex;
                }
            }
            fHeaderSpanMap = newHeaderSpanMap;
            fHeaderRowCount = nhrc;

            // Passes false for the scroll bars because the call that follows readjusts them
            // anyway.
            AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnRemoveRow, false);

            InvalidateGridAndAdjustScrollBarsIfRedraw();
        }

        /// <summary>
        /// Returns false when the height is unchanged, so callers can tell whether anything
        /// happened. CheckRowHeight validates the value, and adjustScrollBarsIfRedraw is passed
        /// through to the final invalidation.
        /// </summary>
        internal Boolean SetHeaderRowHeight(int rowIndex, int value, bool adjustScrollBarsIfRedraw)
        {
            CheckHeaderRowIndex(rowIndex);
            CheckRowHeight(value);

            if (fHeaderRows[rowIndex].Height == value) return false;

            fHeaderRows[rowIndex].Height = value;
            //---begin AutoResizeCols---
            if (fAutoResizeCols)
                DoAutoResizeCols(0, 0, false, false, false);
            //---end AutoResizeCols---
            InvalidateGridAndAdjustScrollBarsIfRedraw(adjustScrollBarsIfRedraw);

            return true;
        }
    }
}
