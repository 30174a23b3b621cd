/*
 * Computes the rectangles of the frozen and scrollable cell regions, mirroring them across the
 * control width for right-to-left layout, and tests whether a cell lies wholly inside the
 * scrollable part. Columns are numbered from one inside the grid: the tree column test, the row
 * text start column and every column-bearing Do* helper shift by one when values cross to the
 * public API. Each Do* helper builds an event-args object from its ref parameters, raises the
 * event through its virtual On* method, and copies the handler's edits back into those parameters.
 * PerformAction maps each iGActions value onto a navigation, selection or expand/collapse call.
 * The appearance and behavior properties store into fields and repaint only while fRedraw is set;
 * the ones that alter layout also re-adjust the scroll bars.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace EvteRio.Windows.iGridLib {
    public partial class iGrid : Control, ISupportInitialize {

        /// <summary>
        /// Computes the frozen columns band in left-to-right coordinates and, when rightToLeft is
        /// set, reflects only X across the control width while the size is kept. For example, Width
        /// 500 with X 2 and band width 100 gives X = 500 - 2 - 100 = 398, so the band hugs the
        /// right edge instead of the left.
        /// </summary>
        private Rectangle GetFrozenColsAreaBounds(bool rightToLeft) {
            Rectangle rect = GetFrozenColsAreaBounds_NoRightToLeft();
            if (rightToLeft)
                rect.X = Width - rect.X - rect.Width;
            return rect;
        }

        /// <summary>
        /// Reads the control's own RightToLeft property; only RightToLeft.Yes mirrors, so both No
        /// and Inherit produce the left-to-right bounds.
        /// </summary>
        private Rectangle GetNonFrozenCellsAreaBounds() {
            return GetNonFrozenCellsAreaBounds(RightToLeft == System.Windows.Forms.RightToLeft.Yes);
        }

        /// <summary>
        /// Uses the same reflection as GetFrozenColsAreaBounds: the rectangle keeps its size, and
        /// its far edge lands where its near edge was, measured from the opposite side of the
        /// control.
        /// </summary>
        private Rectangle GetNonFrozenCellsAreaBounds(bool rightToLeft) {
            Rectangle rect = GetNonFrozenCellsAreaBounds_NoRightToLeft();
            if (rightToLeft)
                rect.X = Width - rect.X - rect.Width;
            return rect;
        }

        /// <summary>
        /// Starts from the cells-and-row-header area computed with false and strips the frozen
        /// bands off the top and the near side. For example, an area at X 40, Width 400, Y 25,
        /// Height 300 with 100 pixels of frozen columns and 50 of frozen rows becomes X 140, Width
        /// 300, Y 75, Height 250. No clamping is applied, so bands larger than the area give a
        /// negative width or height.
        /// </summary>
        private Rectangle GetNonFrozenCellsAreaBounds_NoRightToLeft() {
            Rectangle rect = GetCellsAndRowHeaderAreaBounds_NoRightToLeft(false);
            rect.X += fFrozenColsWidth;
            rect.Width -= fFrozenColsWidth;
            rect.Y += fFrozenRowsHeight;
            rect.Height -= fFrozenRowsHeight;
            return rect;
        }

        private Rectangle GetFrozenColsAreaBounds_NoRightToLeft() {
            //NB: We are not calculating width and height using the non frozen cols rect because if the border style is flat
            //the separating line is considered part of the non frozen area.
            int left = GetCellsAreaLeft_NoRightToLeft();
            // The band starts at the top edge of the cells-and-row-header area with no frozen-rows
            // offset, so it also covers the frozen rows.
            int top = GetCellsAndRowHeaderAreaTopEdge();
            int effBorderWidth = GetEffectiveBorderWidth();
            bool vertScrollBarVisible, horzScrollBarVisible;
            GetScrollBarsVisible(out vertScrollBarVisible, out horzScrollBarVisible);
            // The scroll bar height depends on whether the horizontal bar is shown, so both
            // visibilities are read first.
            int hScrollBarHeight = GetHScrollBarHeight(horzScrollBarVisible);
            // The band is exactly fFrozenColsWidth wide and runs down to the horizontal scroll bar
            // and the bottom border. For example, Height 300, top 25, a 17 pixel scroll bar and
            // border 2 give a height of 300 - 25 - 17 - 2 = 256.
            return new Rectangle(left, top, fFrozenColsWidth, Height - top - hScrollBarHeight - effBorderWidth);
        }

        /// <summary>
        /// A tree column counts as set only when the index is at least 1, which matches the
        /// one-based internal column numbering. The -1 stored by ClearTreeColIndex fails this test.
        /// </summary>
        private bool IsTreeColSpecified() {
            return fTreeColIndex >= 1;
        }

        private void ClearTreeColIndex() {
            fTreeColIndex = -1;
        }

        /// <summary>
        /// Compares against the raw stored index, so after ClearTreeColIndex no real column index
        /// matches -1.
        /// </summary>
        private bool IsTreeCol(int colIndex) {
            return colIndex == fTreeColIndex;
        }

        /// <summary>
        /// Rejects spans below 1 with an ArgumentOutOfRangeException naming "value"; 1 is the
        /// smallest span accepted.
        /// </summary>
        internal static void CheckSpanColsValue(int value) {
            if (value < 1) {
                throw new ArgumentOutOfRangeException("value", "Value cannot be less than or equal to zero");
            }
        }

        /// <summary>
        /// Applies the same lower bound as CheckSpanColsValue, here to row spans.
        /// </summary>
        internal static void CheckSpanRowsValue(int value) {
            if (value < 1) {
                throw new ArgumentOutOfRangeException("value", "Value cannot be less than or equal to zero");
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="PerformAction"]/*' />
        public void PerformAction(iGActions action) {
            // Dispatches one action. Every row and cell navigation helper receives (true, false)
            // and every column helper receives true. A value with no matching case does nothing
            // and throws nothing.
            switch (action) {
                case iGActions.GoNextRow:
                    ActionNextRow(true, false); break;
                case iGActions.GoNextCol:
                    ActionNextCol(true); break;
                case iGActions.GoNextPage:
                    ActionNextPage(true, false); break;
                case iGActions.GoPrevRow:
                    ActionPrevRow(true, false); break;
                case iGActions.GoPrevCol:
                    ActionPrevCol(true); break;
                case iGActions.GoPrevPage:
                    ActionPrevPage(true, false); break;
                case iGActions.GoFirstRow:
                    ActionFirstRow(true, false); break;
                case iGActions.GoFirstCol:
                    ActionFirstCol(true); break;
                case iGActions.GoLastRow:
                    ActionLastRow(true, false); break;
                case iGActions.GoLastCol:
                    ActionLastCol(true); break;
                case iGActions.GoFirstCell:
                    ActionFirstRowCol(true, false); break;
                case iGActions.GoLastCell:
                    ActionLastRowCol(true, false); break;
                case iGActions.SelectAllCells:
                    SelectAllCells(); break;
                case iGActions.DeselectAllCells:
                    DeselectAllCells(); break;
                case iGActions.SelectAllRows:
                    SelectAllRows(); break;
                case iGActions.DeselectAllRows:
                    DeselectAllRows(); break;
                case iGActions.ExpandAll:
                    // Expand and collapse share ExpandCollapseAll, and the boolean argument
                    // chooses the direction.
                    ExpandCollapseAll(true); break;
                case iGActions.CollapseAll:
                    ExpandCollapseAll(false); break;
            }
        }

        /// <summary>
        /// Reports whether the cell lies wholly inside the cells area once the frozen bands are
        /// removed, checking only the axes requested. With neither axis requested it returns true
        /// without computing any bounds.
        /// </summary>
        private bool IsCellInClientScrollableArea(int rowIndex, int colOrder, bool checkVert, bool checkHorz) {
            if (!checkVert && !checkHorz)
                return true;
            Rectangle cellBounds = GetCellBounds(rowIndex, colOrder, false);
            Rectangle clientBounds = GetCellsAreaBoundsNoRowHdr();
            // Frozen rows are clipped away only for a row at or beyond fFrozenRowCount, and frozen
            // columns only for a column order at or beyond fFrozenColCount. A non-frozen cell
            // scrolled under a frozen band therefore counts as outside, while a frozen cell is
            // tested against the whole area.
            clientBounds = ClipFrozenArea(clientBounds, rowIndex >= fFrozenRowCount, colOrder >= fFrozenColCount);
            if (checkVert) {
                // Partial visibility fails the test: a cell spanning Y 90 to 110 against a client
                // range of 100 to 300 returns false even though most of it shows.
                if (cellBounds.Y < clientBounds.Y || cellBounds.Bottom > clientBounds.Bottom) {
                    return false;
                }
            }
            if (checkHorz) {
                if (cellBounds.X < clientBounds.X || cellBounds.Right > clientBounds.Right) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Trims the frozen columns band and the frozen rows band off rect so that it covers only
        /// the scrolling region. The column edge is the frozen width plus the row header width plus
        /// the border; the row edge is the header area height plus the frozen rows height plus the
        /// border. Only the overlap is removed, so on an axis where rect already starts past the
        /// edge it comes back unchanged.
        /// </summary>
        private Rectangle ClipFrozenArea(Rectangle rect, bool clipRows, bool clipCols) {
            int effBorderWidth = GetEffectiveBorderWidth();
            int rowHdrAreaWidth = fRowHeader.EffectiveWidth();
            // Columns are clipped only when fFrozenColCount exceeds 1, whereas the row test below
            // needs fFrozenRowCount above 0.
            if (fFrozenColCount > 1 && clipCols) {
                int redundantWidth;
                // In right-to-left mode the frozen band sits at the right, so only the width
                // shrinks. With Width 500, frozen width 100, row header 30 and border 2 the limit
                // is 368, and a rect whose right edge is at 450 loses 82 pixels of width.
                if (RightToLeft == RightToLeft.Yes) {
                    redundantWidth = rect.X + rect.Width - (Width - fFrozenColsWidth - rowHdrAreaWidth - effBorderWidth);
                    if (redundantWidth > 0)
                        rect.Width -= redundantWidth;
                } else {
                    // In left-to-right mode the band occupies the near side, so the rect moves and
                    // shrinks together. The same numbers put the edge at 132, and a rect at X 50
                    // gains 82 on X and loses 82 of width, keeping its right edge in place.
                    redundantWidth = fFrozenColsWidth + rowHdrAreaWidth + effBorderWidth - rect.X;
                    if (redundantWidth > 0) {
                        rect.Width -= redundantWidth;
                        rect.X += redundantWidth;
                    }
                }
            }
            if (fFrozenRowCount > 0 && clipRows) {
                // The frozen rows sit below the column header area. For example, header 25, frozen
                // rows 50 and border 2 put the edge at 77, so a rect starting at Y 2 moves to 77
                // and loses 75 of height.
                int redundantHeight = GetHeaderAreaHeight() + fFrozenRowsHeight + effBorderWidth - rect.Y;
                if (redundantHeight > 0) {
                    rect.Height -= redundantHeight;
                    rect.Y += redundantHeight;
                }
            }
            return rect;
        }

        private void SetPasswordCharEffective() {
            // A non-zero PasswordChar is used as is. The zero character means no custom mask, so
            // the mask is instead read from a temporary TextBox that has UseSystemPasswordChar
            // switched on.
            if (fPasswordChar != 0) {
                fPasswordCharEffective = fPasswordChar;
                return;
            }
            using (System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox()) {
                textBox.UseSystemPasswordChar = true;
                // Reading Handle creates the TextBox window so that message 210 can be sent to it.
                // The IntPtr result is narrowed through int to char, and the using block disposes
                // the TextBox straight afterwards.
                fPasswordCharEffective = (char)(int)iGNativeMethods.SendMessage(textBox.Handle, 210, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Raises RequestCellElemControlToolTipText for an element control inside a cell. rowIndex
        /// passes unchanged, but the internal one-based colIndex reaches handlers minus one. The
        /// incoming text and delay seed the args, and whatever the args hold after the handlers run
        /// is written back through the ref parameters.
        /// </summary>
        private void DoRequestCellElemControlToolTipText(int rowIndex, int colIndex, iGElemControl elemControl, ref string text, ref int autoPopDelay) {
            iGRequestElemControlToolTipTextEventArgs e = new iGRequestElemControlToolTipTextEventArgs(rowIndex, colIndex - 1, elemControl, text, autoPopDelay);
            OnRequestCellElemControlToolTipText(e);
            text = e.Text;
            autoPopDelay = e.AutoPopDelay;
        }

        /// <summary>
        /// Follows the same round trip as the cell element-control helper, but raises
        /// RequestColHdrElemControlToolTipText with the same event-args type.
        /// </summary>
        private void DoRequestColHdrElemControlToolTipText(int rowIndex, int colIndex, iGElemControl elemControl, ref string text, ref int autoPopDelay) {
            iGRequestElemControlToolTipTextEventArgs e = new iGRequestElemControlToolTipTextEventArgs(rowIndex, colIndex - 1, elemControl, text, autoPopDelay);
            OnRequestColHdrElemControlToolTipText(e);
            text = e.Text;
            autoPopDelay = e.AutoPopDelay;
        }

        /// <summary>
        /// Is the plain cell tooltip counterpart of the helpers above: the column is shifted to
        /// zero-based, the args are seeded from the ref values, and both values are read back after
        /// OnRequestCellToolTipText.
        /// </summary>
        private void DoRequestCellToolTipText(int rowIndex, int colIndex, ref string text, ref int autoPopDelay) {
            iGRequestCellToolTipTextEventArgs e = new iGRequestCellToolTipTextEventArgs(rowIndex, colIndex - 1, text, autoPopDelay);
            OnRequestCellToolTipText(e);
            text = e.Text;
            autoPopDelay = e.AutoPopDelay;
        }

        /// <summary>
        /// Also forwards the header kind, so a handler can tell which part of the column header the
        /// tooltip concerns; the column is again shifted to zero-based.
        /// </summary>
        private void DoRequestColHdrToolTipText(int rowIndex, int colIndex, iGColHdrKind kind, ref string text, ref int autoPopDelay) {
            iGRequestColHdrToolTipTextEventArgs e = new iGRequestColHdrToolTipTextEventArgs(rowIndex, colIndex - 1, kind, text, autoPopDelay);
            OnRequestColHdrToolTipText(e);
            text = e.Text;
            autoPopDelay = e.AutoPopDelay;
        }

        /// <summary>
        /// Forwards the footer cell kind unchanged alongside the shifted column; the text and delay
        /// round-trip as in the other tooltip helpers.
        /// </summary>
        private void DoRequestFooterCellToolTipText(int rowIndex, int colIndex, iGFooterCellKind kind, ref string text, ref int autoPopDelay) {
            iGRequestFooterCellToolTipTextEventArgs e = new iGRequestFooterCellToolTipTextEventArgs(rowIndex, colIndex - 1, kind, text, autoPopDelay);
            OnRequestFooterCellToolTipText(e);
            text = e.Text;
            autoPopDelay = e.AutoPopDelay;
        }

        /// <summary>
        /// Lets handlers supply a cell's text, image index and check state when they are needed.
        /// The stored values go in as the starting contents of the args, and all three are read
        /// back from the args afterwards.
        /// </summary>
        private void DoCellDynamicContents(int rowIndex, int colIndex, ref string text, ref int imageIndex, ref CheckState checkState) {
            iGCellDynamicContentsEventArgs e = new iGCellDynamicContentsEventArgs(rowIndex, colIndex - 1, text, imageIndex, checkState);
            OnCellDynamicContents(e);
            text = e.Text;
            imageIndex = e.ImageIndex;
            checkState = e.CheckState;
        }

        private void DoFooterCellDynamicContents(int rowIndex, int colIndex, ref string text, ref int imageIndex) {
            // Additionally looks up the footer cell's Total through GetFooterCellDataInternal,
            // which takes the internal one-based column, and hands it to the handlers. Only the
            // text and image index are read back.
            iGFooterCellDynamicContentsEventArgs e = new iGFooterCellDynamicContentsEventArgs(rowIndex, colIndex - 1, GetFooterCellDataInternal(rowIndex, colIndex).Total, text, imageIndex);
            OnFooterCellDynamicContents(e);
            text = e.Text;
            imageIndex = e.ImageIndex;
        }

        /// <summary>
        /// Only the button's vertical position can be changed by handlers. The button height and
        /// the placement bounds are passed for reference and are not read back.
        /// </summary>
        private void DoAdjustTreeButtonLocation(ref int buttonY, int buttonHeight, int placeY, int placeHeight) {
            iGAdjustTreeButtonLocationEventArgs e = new iGAdjustTreeButtonLocationEventArgs(buttonY, buttonHeight, placeY, placeHeight);
            OnAdjustTreeButtonLocation(e);
            buttonY = e.ButtonY;
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRequestCellElemControlToolTipText"]/*' />
        protected virtual void OnRequestCellElemControlToolTipText(iGRequestElemControlToolTipTextEventArgs e) {
            // Raises the event only when at least one handler is attached. The Do* helper that
            // built e reads its fields back after this returns, so an override that edits e
            // changes what the grid uses, and an override that skips the base call keeps the event
            // from subscribers.
            if (RequestCellElemControlToolTipText != null) {
                RequestCellElemControlToolTipText(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRequestColHdrElemControlToolTipText"]/*' />
        protected virtual void OnRequestColHdrElemControlToolTipText(iGRequestElemControlToolTipTextEventArgs e) {
            // Uses the same args type as the cell element-control event, so one handler method can
            // serve both events.
            if (RequestColHdrElemControlToolTipText != null) {
                RequestColHdrElemControlToolTipText(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRequestCellToolTipText"]/*' />
        protected virtual void OnRequestCellToolTipText(iGRequestCellToolTipTextEventArgs e) {
            if (RequestCellToolTipText != null) {
                // Handlers write the tooltip text and delay into e, and DoRequestCellToolTipText
                // copies both back to its caller.
                RequestCellToolTipText(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRequestColHdrToolTipText"]/*' />
        protected virtual void OnRequestColHdrToolTipText(iGRequestColHdrToolTipTextEventArgs e) {
            // Handlers can inspect the header kind on e before they set the text and delay.
            if (RequestColHdrToolTipText != null) {
                RequestColHdrToolTipText(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRequestFooterCellToolTipText"]/*' />
        protected virtual void OnRequestFooterCellToolTipText(iGRequestFooterCellToolTipTextEventArgs e) {
            if (RequestFooterCellToolTipText != null) {
                // Handlers can inspect the footer cell kind on e before they set the text and
                // delay.
                RequestFooterCellToolTipText(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnCellDynamicContents"]/*' />
        protected virtual void OnCellDynamicContents(iGCellDynamicContentsEventArgs e) {
            if (CellDynamicContents != null) {
                // Handlers edit the text, image index and check state on e in place; nothing is
                // returned.
                CellDynamicContents(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnAdjustTreeButtonLocation"]/*' />
        protected virtual void OnAdjustTreeButtonLocation(iGAdjustTreeButtonLocationEventArgs e) {
            if (AdjustTreeButtonLocation != null) {
                // A handler moves the button by setting e.ButtonY, which
                // DoAdjustTreeButtonLocation hands back through its ref parameter.
                AdjustTreeButtonLocation(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnColsAdded"]/*' />
        protected virtual void OnColsAdded(iGColSetChangeEventArgs e) {
            if (ColsAdded != null) {
                // Like the other On* methods, it raises the event only when a handler is attached.
                ColsAdded(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnColsRemoving"]/*' />
        protected virtual void OnColsRemoving(iGColSetChangeEventArgs e) {
            if (ColsRemoving != null) {
                // Shares iGColSetChangeEventArgs with ColsAdded and ColsRemoved.
                ColsRemoving(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnColsRemoved"]/*' />
        protected virtual void OnColsRemoved(iGColSetChangeEventArgs e) {
            if (ColsRemoved != null) {
                ColsRemoved(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRowsAdded"]/*' />
        protected virtual void OnRowsAdded(iGRowSetChangeEventArgs e) {
            if (RowsAdded != null) {
                // Follows the same subscriber check as the column-set notifications, here using
                // iGRowSetChangeEventArgs.
                RowsAdded(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRowsRemoving"]/*' />
        protected virtual void OnRowsRemoving(iGRowSetChangeEventArgs e) {
            if (RowsRemoving != null) {
                RowsRemoving(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRowsRemoved"]/*' />
        protected virtual void OnRowsRemoved(iGRowSetChangeEventArgs e) {
            if (RowsRemoved != null) {
                RowsRemoved(this, e);
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="OnRowVisibleChanged"]/*' />
        protected virtual void OnRowVisibleChanged(iGRowVisibleChangedEventArgs e) {
            if (RowVisibleChanged != null) {
                RowVisibleChanged(this, e);
            }
        }

        //BEGIN OF PROPERTIES

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="TextRenderingHint"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(System.Drawing.Text.TextRenderingHint.SystemDefault)]
        [DescriptionAttribute("Gets or sets the rendering mode for all texts displayed in iGrid.")]
        public System.Drawing.Text.TextRenderingHint TextRenderingHint {
            get {
                return fTextRenderingHint;
            }
            set {
                // There is no equality check, so assigning the current hint still repaints while
                // fRedraw is set.
                fTextRenderingHint = value;
                if (fRedraw) {
                    Invalidate(); 
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="AdjustScrollBarValuesRedrawOff"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(true)]
        [DescriptionAttribute("Specifies whether to change the scroll bar values even if iGrid updates are turned off.")]
        public bool AdjustScrollBarValuesRedrawOff {
            get {
                return fAdjustScrollBarValuesRedrawOff;
            }
            set {
                // The value is only stored; this setter neither repaints nor touches the scroll
                // bars.
                fAdjustScrollBarValuesRedrawOff = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="MarginAfterLastCol"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(0)]
        [DescriptionAttribute("Specifies the size of empty space after the last column.")]
        public int MarginAfterLastCol {
            get {
                return fMarginAfterLastCol;
            }
            set {
                // Negative margins throw. Any accepted value, even the current one, triggers a
                // repaint and a scroll bar adjustment, because there is no equality check.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException();
                }
                fMarginAfterLastCol = value;
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="MarginAfterLastRow"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(0)]
        [DescriptionAttribute("Specifies the size of empty space after the last row.")]
        public int MarginAfterLastRow {
            get {
                return fMarginAfterLastRow;
            }
            set {
                // Applies the same validation and refresh as MarginAfterLastCol, here for the
                // space after the last row.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException();
                }
                fMarginAfterLastRow = value;
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="EnsureVisibleAutoHScroll"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(true)]
        [DescriptionAttribute("Specifies whether to scroll the grid automatically in the horizontal direction to fully display the current cell.")]
        public bool EnsureVisibleAutoHScroll {
            get {
                return fEnsureVisibleAutoHScroll;
            }
            set {
                // The value is only stored; changing it neither repaints nor scrolls anything.
                fEnsureVisibleAutoHScroll = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="EnsureVisibleAutoVScroll"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(true)]
        [DescriptionAttribute("Specifies whether to scroll the grid automatically in the vertical direction to fully display the current cell.")]
        public bool EnsureVisibleAutoVScroll {
            get {
                return fEnsureVisibleAutoVScroll;
            }
            set {
                fEnsureVisibleAutoVScroll = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="PasswordChar"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute('\0')]
        [DescriptionAttribute("Gets or sets the custom character used to mask characters of a password.")]
        public char PasswordChar {
            get {
                return fPasswordChar;
            }
            set {
                // An unchanged value returns early, which avoids the temporary TextBox that
                // SetPasswordCharEffective may create. Assigning '\0' switches back to the system
                // mask.
                if (fPasswordChar == value) {
                    return;
                }
                fPasswordChar = value;
                SetPasswordCharEffective();
                if (fRedraw) {
                    Invalidate(); 
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="GridLines"]/*' />
        [CategoryAttribute("Appearance")]
        [DescriptionAttribute("Exposes the set of all grid line properties.")]
        [TypeConverterAttribute("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public iGGridLines GridLines { 
            get {
                // Created on first read and bound to this grid; later reads return that instance.
                if (fGridLines == null) {
                    fGridLines = new iGGridLines(this);
                }
                return fGridLines;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="LayoutObject"]/*' />
        [BrowsableAttribute(false)]
        [EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Always)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public iGLayout LayoutObject {
            get {
                // Read-only. Because the designer serializes its content, the existing layout
                // object is filled in rather than replaced.
                return fLayout;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="CellsAreaBounds"]/*' />
        [BrowsableAttribute(false)]
        public Rectangle CellsAreaBounds { 
            get {
                // Computed on every read rather than cached, so it follows the current size of the
                // control.
                return GetCellsAreaBoundsNoRowHdr();
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="PressedMouseMoveMode"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(iGPressedMouseMoveMode.Selection)]
        [DescriptionAttribute("Determines the grid's behavior when the user moves the mouse pointer and the left mouse button is pressed.")]        
        public iGPressedMouseMoveMode PressedMouseMoveMode {
            get {
                return fPressedMouseMoveMode;
            }
            set {
                fPressedMouseMoveMode = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="RowTextVisible"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(false)]
        [DescriptionAttribute("Determines whether the row text cells are visible. The row text cells can be visible only in row mode.")]
        public bool RowTextVisible {
            get {
                return fRowTextVisible;
            }
            set {
                // Validation uses the prospective value before it is stored, so a rejected
                // assignment leaves the grid unchanged.
                if (fRowTextVisible == value) return;
                // When row text would be enabled, its stored start column must not lie below
                // fFrozenColCount, so the frozen edge never cuts through a row text cell.
                if (IsRowTextEnabled(fRowMode, value) && fRowTextStartColNear < fFrozenColCount) {
                    throw new ArgumentException("Frozen area columns edge cannot break row text cells");
                }
                // Merged-cell overlap is checked only if row text would actually be displayed with
                // the new value, using the same int.MaxValue and 0 arguments as the other row text
                // setters.
                if (IsRowTextDisplayed(fRowMode, value, fRowTextStartColNear, fRowTextEndColFar, fColCount)
                        && WillMergedCellsIntersectRowTexts(fRowTextStartColNear, fRowTextEndColFar, fColIdxFromOrd, int.MaxValue, 0)) {
                    throw new ArgumentException("Row text cells and merged cells cannot overlap");
                }
                // Repaints only when the displayed state differs before and after the assignment.
                bool wasRowTextDisplayed = IsRowTextDisplayed();
                fRowTextVisible = value;
                if (fRedraw && IsRowTextDisplayed() != wasRowTextDisplayed) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="RowTextStartColNear"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(0)]
        [DescriptionAttribute("Specifies the column the row text cell starts at. Its value specifies how many columns should be omitted from the left (or right in right-to-left mode).")]
        public int RowTextStartColNear {
            get {
                // The public value is zero-based (how many columns to skip), while the field
                // stores it plus one to match internal column numbers. Setting 2 stores 3, and
                // reading returns 2.
                return fRowTextStartColNear - 1;
            }
            set {
                if (value < 0) {
                    throw new ArgumentOutOfRangeException();
                }
                // The shift happens before any comparison, so the equality test and the frozen
                // check both work on values in stored form.
                ++value;
                if (value == fRowTextStartColNear) return;
                // With 3 frozen columns, a stored 3 (public 2) is accepted, while a stored 2
                // (public 1) throws.
                if (IsRowTextEnabled() && value < fFrozenColCount) {
                    throw new ArgumentException("Frozen area columns edge cannot break row text cells");
                }
                if (IsRowTextDisplayed(fRowMode, fRowTextVisible, value, fRowTextEndColFar, fColCount)
                        && WillMergedCellsIntersectRowTexts(value, fRowTextEndColFar, fColIdxFromOrd, int.MaxValue, 0)) {
                    throw new ArgumentException("Row text cells and merged cells cannot overlap");
                }
                fRowTextStartColNear = value;
                // Repaints only while row text is enabled.
                if (fRedraw && IsRowTextEnabled()) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="RowTextEndColFar"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(0)]
        [DescriptionAttribute("Specifies the column the row text cell ends at. Its value specifies how many columns should be omitted from the right (or left in right-to-left mode).")]
        public int RowTextEndColFar {
            get {
                return fRowTextEndColFar;
            }
            set {
                // Unlike RowTextStartColNear, this value is stored without a shift, and only the
                // merged-cell overlap is checked, not the frozen columns.
                if (value < 0) {
                    throw new ArgumentOutOfRangeException();
                }
                if (value == fRowTextEndColFar) return;
                if (IsRowTextDisplayed(fRowMode, fRowTextVisible, fRowTextStartColNear, value, fColCount)
                        && WillMergedCellsIntersectRowTexts(fRowTextStartColNear, value, fColIdxFromOrd, int.MaxValue, 0)) {
                    throw new ArgumentException("Row text cells and merged cells cannot overlap");
                }
                fRowTextEndColFar = value;
                if (fRedraw && IsRowTextEnabled()) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="CellCtrlBackColor"]/*' />
        [CategoryAttribute("Appearance")]
        [DescriptionAttribute("The background color of the controls in the cells (combo buttons and check boxes).")]
        [TypeConverterAttribute("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color CellCtrlBackColor {
            get {
                return fCellControlPaintStyle.ControlsBackColor;
            }
            set {
                // Both cell control colors are kept in the fCellControlPaintStyle object; an equal
                // value returns early and skips the repaint.
                if (fCellControlPaintStyle.ControlsBackColor == value) {
                    return;
                }
                fCellControlPaintStyle.ControlsBackColor = value;
                if (fRedraw) {
                    Invalidate(); 
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="CellCtrlForeColor"]/*' />
        [CategoryAttribute("Appearance")]
        [DescriptionAttribute("The foreground color of the controls in the cells (combo button arrows, check box ticks).")]
        [TypeConverterAttribute("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public Color CellCtrlForeColor {
            get {
                return fCellControlPaintStyle.ControlsForeColor;
            }
            set {
                if (fCellControlPaintStyle.ControlsForeColor == value) {
                    return;
                }
                fCellControlPaintStyle.ControlsForeColor = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="UseXPStyles"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(true)]
        [DescriptionAttribute("Determines whether to use the Windows visual styles if they are available to dispalay the controls in the cells (the combo buttons and check boxes).")]
        public bool UseXPStyles {
            get {
                return fCellControlPaintStyle.UseXPStyles;
            }
            set {
                // On a change, UpdateLevelIndentVars runs before the repaint, so the next paint
                // uses values recalculated after the style change.
                if (fCellControlPaintStyle.UseXPStyles == value) {
                    return;
                }
                fCellControlPaintStyle.UseXPStyles = value;
                UpdateLevelIndentVars();
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="Appearance"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(iGControlPaintAppearance.Style3D)]
        [DescriptionAttribute("The style of the controls in the cells (the combo buttons and check boxes).")]
        public iGControlPaintAppearance Appearance {
            get {
                return fCellControlPaintStyle.Appearance;
            }
            set {
                // Follows the same sequence as UseXPStyles: store the value in the paint style,
                // recalculate the level indent variables, then repaint.
                if (fCellControlPaintStyle.Appearance == value) {
                    return;
                }
                fCellControlPaintStyle.Appearance = value;
                UpdateLevelIndentVars();
                if (fRedraw) {
                    Invalidate(); 
                }
            }
        }

        //OVERRIDEN CONTROL PROPERTIES

        /// <summary>
        /// Text is unused, hidden via EditorBrowsable attribute.
        /// </summary>
        [BrowsableAttribute(false)]
        [EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public new string Text {
            get {
                return base.Text;
            }
            set {
                base.Text = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="BackColor"]/*' />
        public override Color BackColor {
            get {
                return base.BackColor;
            }
            set {
                // The style is set before base.BackColor because Control rejects a non-opaque
                // color unless SupportsTransparentBackColor is on. Any alpha below 255 enables the
                // style, and an opaque color turns it off again.
                SetStyle(ControlStyles.SupportsTransparentBackColor, value.A != 255);
                base.BackColor = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="ForeColor"]/*' />
        public override Color ForeColor {
            get {
                return base.ForeColor;
            }
            set {
                base.ForeColor = value;
            }
        }

        //NEW PROPERTIES

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="BorderColor"]/*' />
        [CategoryAttribute("Appearance")]
        [DescriptionAttribute("The color of the Flat and Standard border.")]
        public Color BorderColor {
            get {
                return fBorderColor;
            }
            set {
                // Uses a plain repaint, whereas BorderStyle and BorderWidth also re-adjust the
                // scroll bars.
                if (fBorderColor == value) {
                    return;
                }
                fBorderColor = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="BorderStyle"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(iGBorderStyle.System)]
        [DescriptionAttribute("The style of the border.")]
        public iGBorderStyle BorderStyle {
            get {
                return fBorderStyle;
            }
            set {
                // Goes through InvalidateGridAndAdjustScrollBarsIfRedraw because the border feeds
                // into the area bounds above through GetEffectiveBorderWidth.
                if (fBorderStyle == value) {
                    return;
                }
                fBorderStyle = value;
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="BorderWidth"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(1)]
        [DescriptionAttribute("The width of the Flat border.")]
        public int BorderWidth {
            get {
                return fBorderWidth;
            }
            set {
                // Zero and negative widths throw before the equality test, so even assigning the
                // current value is validated.
                if (value <= 0) {
                    throw new ArgumentOutOfRangeException();
                }
                if (fBorderWidth == value) {
                    return;
                }
                fBorderWidth = value;
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="DefaultSize"]/*' />
        protected override Size DefaultSize { 
            get {
                // Control uses this for the grid's initial size when no size is given.
                return cDefaultSize; 
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="ImageList"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(null)]
        [DescriptionAttribute("The images to display in the cells.")]
        public ImageList ImageList {
            get {
                return fImageList;
            }
            set {
                // Compares by reference, so the same ImageList instance with altered images does
                // not trigger a repaint here.
                if (fImageList == value) {
                    return;
                }
                fImageList = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="ForeColorDisabled"]/*' />
        [CategoryAttribute("Appearance")]
        [DescriptionAttribute("The color of the text displayed in the disabled cells.")]
        public Color ForeColorDisabled {
            get {
                return fForeColorDisabled;
            }
            set {
                if (fForeColorDisabled == value) {
                    return;
                }
                fForeColorDisabled = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="BackColorEvenRows"]/*' />
        [CategoryAttribute("Appearance")]
        [TypeConverterAttribute("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        [DescriptionAttribute("The background color of the cells in the even rows.")]
        public Color BackColorEvenRows {
            get {
                return fBackColorEvenRows;
            }
            set {
                // Even and odd row colors are stored separately; each setter repaints only on an
                // actual change.
                if (fBackColorEvenRows == value) {
                    return;
                }
                fBackColorEvenRows = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="BackColorOddRows"]/*' />
        [CategoryAttribute("Appearance")]
        [TypeConverterAttribute("EvteRio.Windows.iGridLib.Design.iGColorEmptyAsNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        [DescriptionAttribute("The background color of the cells in the odd rows.")]
        public Color BackColorOddRows {
            get {
                return fBackColorOddRows;
            }
            set {
                if (fBackColorOddRows == value) {
                    return;
                }
                fBackColorOddRows = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="Cursor"]/*' />
        public override Cursor Cursor {
            get {
                // The getter prefers fCursor when it is set and otherwise falls back to the
                // control's cursor. The setter writes only the base cursor, so while fCursor is
                // non-null, reading back does not return the value just set.
                if (fCursor == null)
                    return base.Cursor;
                return fCursor;
            }
            set {
                base.Cursor = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="ShowControlsInAllCells"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(true)]
        [DescriptionAttribute("Determines whether the combo button is displayed only in the current cell or in all the cells with the Combo style.")]
        public bool ShowControlsInAllCells {
            get {
                return fShowControlsInAllCells;
            }
            set {
                // An unchanged value returns without repainting.
                if (value == fShowControlsInAllCells) {
                    return;
                }
                fShowControlsInAllCells = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        internal iGPenStyle FrozenRowsSeparatingLine {
            get {
                return fFrozenRowsSeparatingLineStyle ;
            }
            set {
                // Null is refused with ArgumentNullException. There is no equality check, so every
                // accepted assignment repaints while fRedraw is set.
                if (value == null) {
                    throw new ArgumentNullException(); 
                }
                fFrozenRowsSeparatingLineStyle = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        internal iGPenStyle FrozenColsSeparatingLine {
            get {
                return fFrozenColsSeparatingLineStyle ;
            }
            set {
                // Follows the same contract as FrozenRowsSeparatingLine, here for the frozen
                // columns separator style.
                if (value == null) {
                    throw new ArgumentNullException(); 
                }
                fFrozenColsSeparatingLineStyle = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="HotTracking"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(true)]
        [DescriptionAttribute("Determines whether the cells, column headers, and scroll bar elements indicate hot state.")]
        public bool HotTracking {
            get {
                return fHotTracking;
            }
            set {
                // Pushes the flag to both scroll bars so that they match the grid; this setter
                // triggers no repaint.
                fHotTracking = value;
                fHScrollBar.HotTracking = value;
                fVScrollBar.HotTracking = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="EllipsisButtonGlyph"]/*' />
        [CategoryAttribute("Appearance")]
        [DefaultValueAttribute(null)]
        [DescriptionAttribute("Determines the image to be drawn on the ellipsis buttons. If not specified an ellipsis will be drawn.")]
        public Image EllipsisButtonGlyph {
            get {
                return fEllipsisButtonGlyph;
            }
            set {
                // There is no equality check, and null is accepted; either way the grid repaints
                // while fRedraw is set.
                fEllipsisButtonGlyph = value;
                if (fRedraw) {
                    Invalidate();
                }
            }
        }

        internal bool DoNotFocusOnMouseDown {
            get {
                return fDoNotFocusOnMouseDown;
            }
            set {
                // Mirrored into both scroll bars, so the grid and its scroll bars agree on whether
                // a mouse press takes focus.
                fDoNotFocusOnMouseDown = value;
                fVScrollBar.DoNotFocusOnMouseDown = value;
                fHScrollBar.DoNotFocusOnMouseDown = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="StartDragCellDelta"]/*' />
        [CategoryAttribute("Behavior")]
        [DefaultValueAttribute(4)]
        [DescriptionAttribute("Determines the distance the mouse pointer should be moved to start the drag-and-drop operation.")]
        public int StartDragCellDelta {
            get {
                return fStartDragCellDelta;
            }
            set {
                // Stored without validation, so zero or negative distances are kept as given.
                fStartDragCellDelta = value;
            }
        }

        /// <include file='iGrid.Doc.xml' path='MemberGroup/Member[@name="UIStrings"]/*' />
        [CategoryAttribute("Misc")]
        [DescriptionAttribute("Allows you to specify standard strings used in iGrid user interface.")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        [TypeConverterAttribute("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public iGUIStrings UIStrings { 
            get {
                // Read-only. Because the designer serializes its content, the strings are filled
                // into this existing instance rather than a new one being assigned.
                return fUIStrings;
            }
        }
    }

}
