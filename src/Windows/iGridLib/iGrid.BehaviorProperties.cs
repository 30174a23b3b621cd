namespace EvteRio.Windows.iGridLib {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Xml.Serialization;


    #region iGrid
    /// <summary>
    /// Represents the iGrid grid control. Allows you to display and edit tabular data.
    /// </summary>
    public partial class iGrid : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize {

        [Category("iGrid Areas")]
        [Description("The set of properties which allow you to set up the frozen rows and columns.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public iGFrozenArea FrozenArea {
            get {
                // Created on first read, so the designer and code reading the property share one
                // instance per grid.
                if (fFrozenArea==null) {
                    fFrozenArea=new iGFrozenArea(this);
                }
                return fFrozenArea;
            }
        }
        internal int FrozenRowCount {
            get {
                return fFrozenRowCount;
            }
            set {
                if(value<0) {
                    throw new System.ArgumentOutOfRangeException("value","Value cannot be negative");
                }
                // An unchanged count returns before the merged-cell check, so it cannot throw.
                if(fFrozenRowCount==value) {
                    return;
                }
                // A count of 0, or one that reaches fRowCount, puts the edge outside the rows. No
                // merged cell can be split there, so the check is skipped.
                if(0<value && value<fRowCount && !CanSeparateRows(value)) {
                    throw new System.ArgumentException("Frozen area edge cannot break merged cells");
                }
                // Delta is positive when rows join the frozen area and negative when they leave
                // it: going from 2 to 5 gives 3, and from 5 to 2 gives -3. The field is written
                // before the viewport is adjusted because the loops below count from the new
                // value.
                int delta=value-fFrozenRowCount;
                fFrozenRowCount=value;
                if(IsScrollableVert()) {
                    // If the first viewport row now lies inside the frozen area, the cached
                    // viewport state and the scroll bar are reset instead of adjusted.
                    if(fViewportFirstRowIndex<fFrozenRowCount) {
                        NullViewportFirstRowVars();
                        NullVScrollBar();
                    }
                    else {
                        if(delta>0) {
                            // Walks back over the rows that just became frozen; going from 2 to 5
                            // these are rows 4, 3 and 2. Only rows that are visible, under an
                            // expanded parent and not filtered add their height.
                            int i=fFrozenRowCount-1;
                            while(delta>0) {
                                iGRowData rData=GetRowDataInternal(i);
                                if(IsRowVisibleInternal(rData.Visible,rData.VisibleParentExpanded,rData.VisibleFiltered)) { 
                                    fViewportFirstRowHiddenHeight+=rData.Height;
                                }
                                --delta;
                                --i;
                            }
                            // The viewport is adjusted with the scroll value less the accumulated
                            // hidden height. Rows that are not shown added nothing to that sum.
                            AdjustViewportFirstRowVars_Plus(fVScrollBar.Value-fViewportFirstRowHiddenHeight);
                        }
                        else {
                            // Walks forward from the new count over the rows that left the frozen
                            // area; going from 5 to 2 these are rows 2, 3 and 4. Visible ones take
                            // their height back out.
                            int i=delta; 
                            int j=fFrozenRowCount;
                            while(i<0) {
                                iGRowData rData=GetRowDataInternal(j);
                                if(IsRowVisibleInternal(rData.Visible,rData.VisibleParentExpanded,rData.VisibleFiltered)) {
                                    fViewportFirstRowHiddenHeight-=rData.Height;
                                }
                                ++i;
                                ++j;
                            }
                            AdjustViewportFirstRowVars_Minus(fVScrollBar.Value-fViewportFirstRowHiddenHeight);
                        }
                    }
                }
                
                // Rows leaving the frozen area were kept out of sorting, so in stay sorted mode
                // they are moved to their sorted places. Going from 5 to 2 the range is 2..4,
                // because 2-(-3)-1 is 4. Rows joining the area are never reordered here.
                if(delta<0 && fStaySorted && !fSortFrozenRows) {
                    AdjustRowsToStaySorted(fFrozenRowCount,fFrozenRowCount-delta-1);
                }
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        internal int FrozenColCount {
            get {
                // fFrozenColCount is stored one higher than the value exposed here. A stored 3
                // reads back as 2, and the setter adds the 1 back.
                return fFrozenColCount-1;
            }
            set {
                if(value<0) {
                    throw new System.ArgumentOutOfRangeException("value","Value cannot be negative");
                }
                // Every test below works on the stored count. So value 0 becomes colCount 1, which
                // skips the merged-cell check entirely.
                int colCount=value+1;
                if(fFrozenColCount==colCount) {
                    return;
                }
                // When row text is enabled, the stored count may not exceed fRowTextStartColNear.
                // Otherwise the setter throws and nothing changes.
                if(IsRowTextEnabled() && fRowTextStartColNear<colCount) {
                    throw new System.ArgumentException("Frozen area columns edge cannot break row text cells");
                }
                // The edge is tested only when it falls between two columns. fColIdxFromOrd maps
                // display order to column indexes, so the pair checked is the last frozen column
                // and the first scrolled one in the order the user sees them.
                if(colCount>1 && colCount<fColCount && !CanSeparateCols(fColIdxFromOrd[colCount-1],fColIdxFromOrd[colCount],null)) {
                    throw new System.ArgumentException("Frozen area edge cannot break merged cells");
                }
                fFrozenColCount=colCount;
                InvalidateGridAndAdjustScrollBarsIfRedraw();
            }
        }

        [Category("iGrid Areas")]
        [Description("The common parameters for the both vertical and horizontal scroll bars.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public iGScrollBarSettings ScrollBarSettings {
            get {
                if(fScrollBarSettings==null) {
                    fScrollBarSettings=new iGScrollBarSettings(this);
                }
                return fScrollBarSettings;
            }
        }

        [Category("iGrid Areas")]
        [Description("The set of the properties which allow you to set up the vertical scroll bar.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public iGScrollBar VScrollBar {
            get {
                if(fVScrollObject==null) {
                    fVScrollObject=new iGScrollBar(this,true);
                }
                return fVScrollObject;
            }
        }

        [Category("iGrid Areas")]
        [Description("The set of the properties which allow you to set up the horizontal scroll bar.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public iGScrollBar HScrollBar {
            get {
                if(fHScrollObject==null) {
                    fHScrollObject=new iGScrollBar(this,false);
                }
                return fHScrollObject;
            }
        }

        internal bool SortFrozenRows {
            get {
                return fSortFrozenRows;
            }
            set {
                if(fSortFrozenRows==value)
                    return;
                fSortFrozenRows=value;
                // Only switching on in stay sorted mode reorders anything. Switching off keeps the
                // current order.
                if(fStaySorted && fSortFrozenRows) {
                    // If some rows lie outside the frozen area, only rows 0..fFrozenRowCount-1 are
                    // moved into their sorted places. If none do, the whole grid is sorted. A
                    // frozen count of 0 gives an empty range.
                    if(fRowCount>fFrozenRowCount) {
                        AdjustRowsToStaySorted(0,fFrozenRowCount-1);
                        InvalidateGridAndAdjustScrollBarsIfRedraw();
                        return;
                    }
                    Sort();
                }
            }
        }

        /// <summary>
        /// Moves each row of the inclusive range to where the current sort puts it, one row at a
        /// time, from the last index to the first. It does nothing when the grid is not sorted, and
        /// an end below the start gives an empty range.
        /// </summary>
        private void AdjustRowsToStaySorted(int rowIndexStart,int rowIndexEnd) {
            if(!IsGridSorted())
                return;
            // One buffer of fColCount cells is allocated once and refilled for every row.
            iGCellData[] rowCells=new iGCellData[fColCount];
            for(int rowIndex=rowIndexEnd;rowIndex>=rowIndexStart;--rowIndex) {
                GetRowCells(rowIndex,rowCells);
                iGRowData rData=GetRowDataInternal(rowIndex);
                int rowBefore=GetRowBeforeToInsert(rData.Type,rData.CellStyle,rowCells,rowIndex,rowIndex+1,false);
                int dstIndex=GetDstIndexFromRowBefore(rowIndex,1,rowBefore);
                MoveRowsInternal(rowIndex,1,dstIndex);
            }
        }

        /// <summary>
        /// Counts the combo, ellipsis and X buttons a cell would draw and reports the space they
        /// take. Buttons sit side by side, so the width grows with the count while the height is
        /// that of one button.
        /// </summary>
        private void MeasureCellButtons(iGGridSection gridSection,iGCellDrawType cellDrawType,iGCellDrawTypeFlags cellDrawTypeFlags,IiGDropDownControl dropDownControl,bool colHdrInGroupBox,ref int buttonsHeight,ref int buttonsWidth) {
            // Both outputs are reset first, so a cell without buttons reports 0 by 0 whatever the
            // caller passed in.
            buttonsHeight=0;
            buttonsWidth=0;
            int buttonCount=0;
            if(ShouldDrawComboButton(cellDrawType,cellDrawTypeFlags,dropDownControl))
                ++buttonCount;
            if(ShouldDrawEllipsisButton(cellDrawTypeFlags))
                ++buttonCount;
            if(ShouldDrawXButton(gridSection,colHdrInGroupBox))
                ++buttonCount;
            if(0<buttonCount) {
                Size size=this.GetCellButtonSize();
                buttonsHeight=size.Height;
                // Each button takes its width plus 1 pixel; two 15-pixel buttons give 32.
                buttonsWidth+=buttonCount*(size.Width+1);
            }
        }

        /// <summary>
        /// This can only raise maxHeight, never lower it. The row header counts only when it is
        /// visible and the mode has the RowHdr flag.
        /// </summary>
        private void IncludeRowHdrHeightInAutoHeightRowResult(int rowIndex,ref int maxHeight,System.Drawing.Graphics graphics) {
            if(fRowHeader.Visible && (fAutoHeightRowMode & iGAutoHeightRowMode.RowHdr)!=0) {
                int rowHdrHeight=fRowHeader.GetPreferredHeight(graphics,rowIndex,RightToLeft==System.Windows.Forms.RightToLeft.Yes);
                if(rowHdrHeight>maxHeight) {
                    maxHeight=rowHdrHeight;
                }
            }
        }

        /// <summary>
        /// Height of a cell's image and text as laid out together, with a 2-pixel gap between them.
        /// The result is 0 when neither is drawn.
        /// </summary>
        private int GetImageAndTextHeight(iGGridSection gridSection,System.Drawing.Graphics g,iGCellContents cellContents,
            int rowIndex,int colIndex,System.Drawing.Font font,iGStyleBase cellStyle,iGStyleBase rowStyle,iGStyleBase colStyle,int availableWidth) {
                int ret=0;
                bool imageGood=IsCellImageReallyDrawn(cellContents);
                bool textGood=IsCellTextReallyDrawn(cellContents);
                Size imageSize=Size.Empty;
                if(imageGood)
                    imageSize=cellContents.ImageList.ImageSize;
                if(imageGood && textGood) {
                    iGTextPosToImage textPosToImage=GetPropFromStyles_TextPosToImage(cellStyle,rowStyle,colStyle);
                    using(System.Drawing.StringFormat stringFormat=GetUniCellStringFormat(gridSection,rowIndex,colIndex,cellStyle,rowStyle,colStyle)) {
                        Size textSize;
                        // A position not listed leaves the result at 0.
                        switch(textPosToImage) {
                            case iGTextPosToImage.Horizontally:
                            case iGTextPosToImage.Over:
                                // Side by side or overlapping, the text wraps in the width left
                                // after the image and the gap, and the taller of the two wins.
                                // With width 100 and a 16x16 image, the text gets 82.
                                textSize=GetTextSize(cellContents.Text,g,font,stringFormat,availableWidth-2-imageSize.Width,int.MaxValue);
                                ret=Math.Max(textSize.Height,imageSize.Height);
                                break;
                            case iGTextPosToImage.Vertically:
                                textSize=GetTextSize(cellContents.Text,g,font,stringFormat,availableWidth,int.MaxValue);
                                // Stacked, the heights add up: 13 pixels of text with a 16-pixel
                                // image give 13+2+16=31.
                                ret=textSize.Height+2+imageSize.Height;
                                break;
                        }
                    }
                }
                else if(textGood) {
                    using(System.Drawing.StringFormat stringFormat=GetUniCellStringFormat(gridSection,rowIndex,colIndex,cellStyle,rowStyle,colStyle)) {
                        ret=GetTextSize(cellContents.Text,g,font,stringFormat,availableWidth,int.MaxValue).Height;
                    }
                }
                else if(imageGood) {
                    ret=imageSize.Height;
                }
                return ret;
        }

        /// <summary>
        /// Width counterpart of the height measure. The text has no width limit, so only the
        /// available height can make it wrap.
        /// </summary>
        private int GetImageAndTextWidth(iGGridSection gridSection,System.Drawing.Graphics g,iGCellContents cellContents,
            int rowIndex,int colIndex,System.Drawing.Font font,iGStyleBase cellStyle,iGStyleBase rowStyle,iGStyleBase colStyle,int availableHeight) {
                int ret=0;
                bool imageGood=IsCellImageReallyDrawn(cellContents);
                bool textGood=IsCellTextReallyDrawn(cellContents);
                Size imageSize=Size.Empty;
                if(imageGood)
                    imageSize=cellContents.ImageList.ImageSize;
                if(imageGood && textGood) {
                    iGTextPosToImage textPosToImage=GetPropFromStyles_TextPosToImage(cellStyle,rowStyle,colStyle);
                    using(System.Drawing.StringFormat stringFormat=GetUniCellStringFormat(gridSection,rowIndex,colIndex,cellStyle,rowStyle,colStyle)) {
                        Size textSize;
                        switch(textPosToImage) {
                            case iGTextPosToImage.Horizontally:
                                textSize=GetTextSize(cellContents.Text,g,font,stringFormat,int.MaxValue,availableHeight);
                                // Side by side, the widths add up: 50 pixels of text with a
                                // 16-pixel image give 50+2+16=68.
                                ret=textSize.Width+2+imageSize.Width;
                                break;
                            case iGTextPosToImage.Over:
                            case iGTextPosToImage.Vertically:
                                // Over or stacked, the text gets the height left after the image
                                // and the gap, and the wider of the two wins.
                                textSize=GetTextSize(cellContents.Text,g,font,stringFormat,int.MaxValue,availableHeight-2-imageSize.Height);
                                ret=Math.Max(textSize.Width,imageSize.Width);
                                break;
                        }
                    }
                }
                else if(textGood) {
                    using(System.Drawing.StringFormat stringFormat=GetUniCellStringFormat(gridSection,rowIndex,colIndex,cellStyle,rowStyle,colStyle)) {
                        ret=GetTextSize(cellContents.Text,g,font,stringFormat,int.MaxValue,availableHeight).Width;
                    }
                }
                else if(imageGood) {
                    ret=imageSize.Width;
                }
                return ret;
        }

        /// <summary>
        /// Measures text in whole pixels. Vertical text is measured as horizontal text and then
        /// width and height are swapped, so callers get the size as it lies on screen.
        /// </summary>
        private System.Drawing.Size GetTextSize(string text,System.Drawing.Graphics g,System.Drawing.Font font,System.Drawing.StringFormat stringFormat,
            int availableWidth,int availableHeight) {
                // This changes the Graphics passed in, and the hint stays set after return.
                g.TextRenderingHint=fTextRenderingHint;
                System.Drawing.StringFormat origSf;
                bool directionVertical=(stringFormat.FormatFlags & System.Drawing.StringFormatFlags.DirectionVertical)!=0;
                if(directionVertical) {
                    // A clone is changed so the caller's format keeps its vertical flag. XOR
                    // clears the flag here because it is known to be set.
                    origSf=(System.Drawing.StringFormat)stringFormat.Clone();
                    origSf.FormatFlags^=System.Drawing.StringFormatFlags.DirectionVertical;
                }
                else {
                    origSf=stringFormat;
                }
                int layoutLen=int.MaxValue;
                // A length limit applies only when wrapping is allowed. For vertical text the
                // lines run down the cell, so the available height is the wrap length.
                if((origSf.FormatFlags & System.Drawing.StringFormatFlags.NoWrap)==0) {
                    layoutLen=directionVertical?availableHeight:availableWidth;
                }
                System.Drawing.SizeF sizeF=g.MeasureString(text,font,layoutLen,origSf);
                // Sizes are rounded up, not truncated: 12.1 by 40.6 becomes 13 by 41.
                System.Drawing.Size ret=new System.Drawing.Size((int)Math.Ceiling(sizeF.Width),(int)Math.Ceiling(sizeF.Height));
                if(directionVertical) {
                    int width=ret.Width;
                    ret.Width=ret.Height;
                    ret.Height=width;
                }
                return ret;
        }

        /// <summary>
        /// Row texts share the cell paint style. Any other section returns null.
        /// </summary>
        private IiGControlPaint GetGridSectionControlPaint(iGGridSection gridSection) {
            IiGControlPaint controlPaint=null;
            switch(gridSection) {
                case iGGridSection.Header:
                    controlPaint=this.fHeaderControlPaintStyle.ControlPaint;
                    break;
                case iGGridSection.RowTexts:
                case iGGridSection.Cells:
                    controlPaint=this.fCellControlPaintStyle.ControlPaint;
                    break;
            }
            return controlPaint;
        }

        [Category("Behavior")]
        [Description("Determines whether a row changes its index according to the SortObject when the Value or other meaningful property of a cell in this row is changed.")]
        [DefaultValue(false)]
        public bool StaySorted {
            get {
                return fStaySorted;
            }
            set { 
                if(fStaySorted==value)
                    return;
                // Turning the mode on throws while group rows exist or hierarchical sort is on.
                // The field is written only after both checks pass.
                if(value) {
                    if(fGroupRowCount>0) {
                        throw new System.Exception("This mode is not available if the grid contains group rows");
                    }
                    if(fSortByLevels) {
                        throw new System.Exception("Stay sorted mode is not compatible with hierarchical sort");
                    }
                }
                fStaySorted=value;
                // Enabling sorts at once; disabling keeps the current order.
                if(value)
                    Sort();
            }
        }
        [Browsable(false)]
        public iGSortObject SortObject {
            get {
                // The sort object is adjusted on every read before it is returned.
                AdjustSortObject();
                return fSortObject;
            }
        }

        [Browsable(false)]
        public iGSortObject GroupObject {
            get {
                // Created on first read and sized to the column count at that moment.
                if(fGroupObject==null)
                    fGroupObject=new iGSortObject(fColCount,this,true);
                return fGroupObject;
            }
        }

        [Category("Behavior")]
        [Description("Determines whether to scroll the group rows horizontally.")]
        [DefaultValue(false)]
        public bool ScrollGroupRows {
            get {
                return fScrollGroupRows;
            }
            set {
                if(fScrollGroupRows==value)
                    return;
                fScrollGroupRows=value;
                // Repaints only while fRedraw is set; otherwise only the field changes.
                if(fRedraw)
                    Invalidate();
            }
        }

        [Category("Behavior")]
        [Description("Determines whether to take into account row levels when sorting.")]
        [DefaultValue(false)]
        public bool SortByLevels {
            get {
                return fSortByLevels;
            }
            set {
                // This throws whenever stay sorted mode is on, even when the value is false or
                // unchanged.
                if(fStaySorted) {
                    throw new System.Exception("Cannot sort hierarchically in stay sorted mode");
                }
                fSortByLevels=value;
            }
        }

        [Category("Behavior")]
        [Description("Determines whether to include a column name in the text of the automatically created group rows if possible.")]
        [DefaultValue(true)]
        public bool PrefixGroupValues {
            get {
                return fPrefixGroupValues;
            }
            set {
                fPrefixGroupValues=value;
            }
        }

        [Category("Behavior")]
        [Description("The column which the tree buttons and branches are displayed in.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [TypeConverter("EvteRio.Windows.iGridLib.Design.iGColListConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
        public iGCol TreeCol {
            get {
                // Each read returns a new iGCol for the stored index, so two reads give distinct
                // objects. It returns null when no tree column is set.
                if(!IsTreeColSpecified()) {
                    return null;
                }
                return new iGCol(this,fTreeColIndex);
            }
            set {
                int treeColIndex;
                if(value==null) {
                    // -1 in fTreeColIndex means no tree column.
                    treeColIndex=-1;
                }
                else {
                    treeColIndex=value.fIndex;
                    // The row text column is rejected before the equality test, so assigning it
                    // always throws.
                    if(IsExtraCol(treeColIndex)) {
                        throw new System.ArgumentException("The row text column cannot contain tree");
                    }
                }
                if(fTreeColIndex==treeColIndex)
                    return;
                // Group rows block only setting a tree column; clearing it is not affected.
                if(treeColIndex!=-1 && fGroupRowCount>0) {
                    throw new System.Exception("This mode is not available if the grid contains group rows");
                }
                fTreeColIndex=treeColIndex;
                if(fRedraw)
                    Invalidate();
            }
        }

        [Category("Behavior")]
        [Description("Determines whether to take into account the header and/or cells of the column when adjusting its width.")]
        [DefaultValue(iGAutoWidthColMode.HeaderAndCells)]
        public iGAutoWidthColMode AutoWidthColMode {
            get {
                return fAutoWidthColMode;
            }
            set {
                fAutoWidthColMode=value;
            }
        }

        [Category("Behavior")]
        [Description("Determines whether to keep the width of all the columns equal to the width of the grid's client area.")]
        [DefaultValue(false)]
        public bool AutoResizeCols {
            get {
                return fAutoResizeCols;
            }
            set {
                if(fAutoResizeCols==value) {
                    return;
                }
                fAutoResizeCols=value;
                // Enabling discards the saved old widths and resizes at once. Disabling leaves the
                // widths as they are.
                if(fAutoResizeCols) {
                    NullOldColWidths();
                    DoAutoResizeCols(true);
                }
            }
        }

        [Category("Behavior")]
        [Description("Determines whether to take into account the row header and/or cells of a row when adjusting its height.")]
        [DefaultValue(iGAutoHeightRowMode.RowHdrAndCells)]
        public iGAutoHeightRowMode AutoHeightRowMode {
            get {
                return fAutoHeightRowMode;
            }
            set {
                fAutoHeightRowMode=value;
            }
        }

        /// <summary>
        /// Occurs when the grid is determining a tree button's Y-coordinate. Allows you to customize the Y-coordinate.
        /// </summary>
        [Category("Appearance")]
        [Description("Occurs when the grid is determining a tree button's Y-coordinate. Allows you to customize the Y-coordinate.")]
        public event iGAdjustTreeButtonLocationEventHandler AdjustTreeButtonLocation;

        /// <summary>
        /// Occurs when the width of the vertical scroll bar is changed.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the width of the vertical scroll bar is changed.")]
        public event EventHandler VScrollBarWidthChanged;
        /// <summary>
        /// Occurs when the height of the horizontal scroll bar is changed.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the height of the horizontal scroll bar is changed.")]
        public event EventHandler HScrollBarHeightChanged;
        /// <summary>
        /// Occurs when the vertical scroll bar is shown or hided.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the vertical scroll bar is shown or hided.")]
        public event EventHandler VScrollBarVisibleChanged;
        /// <summary>
        /// Occurs when the horizontal scroll bar is shown or hided.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the horizontal scroll bar is shown or hided.")]
        public event EventHandler HScrollBarVisibleChanged;
        /// <summary>
        /// Occurs when the scroll box of the vertical scroll bar has been moved by either a mouse or keyboard action.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the scroll box of the vertical scroll bar has been moved by either a mouse or keyboard action.")]
        public event iGScrollEventHandler VScrollBarScroll;
        /// <summary>
        /// Occurs when the scroll box of the horizontal scroll bar has been moved by either a mouse or keyboard action.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the scroll box of the horizontal scroll bar has been moved by either a mouse or keyboard action.")]
        public event iGScrollEventHandler HScrollBarScroll;
        /// <summary>
        /// Occurs when the Value property of the vertical scroll bar is about to change, either by the user or programmatically.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the Value property of the vertical scroll bar is about to change, either by the user or programmatically.")]
        public event iGScrollBarValueChangingEventHandler VScrollBarValueChanging;
        /// <summary>
        /// Occurs when the Value property of the horizontal scroll bar is about to change, either by the user or programmatically.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the Value property of the horizontal scroll bar is about to change, either by the user or programmatically.")]
        public event iGScrollBarValueChangingEventHandler HScrollBarValueChanging;
        /// <summary>
        /// Occurs when the Value property of the vertical scroll bar has changed, either by the user or programmatically.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the Value property of the vertical scroll bar has changed, either by the user or programmatically.")]
        public event EventHandler VScrollBarValueChanged;
        /// <summary>
        /// Occurs when the Value property of the horizontal scroll bar has changed, either by the user or programmatically.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the Value property of the horizontal scroll bar has changed, either by the user or programmatically.")]
        public event EventHandler HScrollBarValueChanged;
        /// <summary>
        /// Occurs when the foreground of a custom button of the vertical scroll bar is redrawn.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the foreground of a custom button of the vertical scroll bar is redrawn.")]
        public event iGScrollBarCustomButtonDrawEventHandler VScrollBarCustomButtonDrawForeground;
        /// <summary>
        /// Occurs when the background of a custom button of the vertical scroll bar is redrawn.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the background of a custom button of the vertical scroll bar is redrawn.")]
        public event iGScrollBarCustomButtonDrawEventHandler VScrollBarCustomButtonDrawBackground;
        /// <summary>
        /// Occurs when the mouse pointer is over a custom button of the vertical scroll bar and a mouse button is pressed.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer is over a custom button of the vertical scroll bar and a mouse button is pressed.")]
        public event iGScrollBarCustomButtonMouseDownUpEventHandler VScrollBarCustomButtonMouseDown;
        /// <summary>
        /// Occurs when the mouse pointer is over a custom button of the vertical scroll bar and a mouse button is released.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer is over a custom button of the vertical scroll bar and a mouse button is released.")]
        public event iGScrollBarCustomButtonMouseDownUpEventHandler VScrollBarCustomButtonMouseUp;
        /// <summary>
        /// Occurs when the mouse pointer enters a custom button of the vertical scroll bar.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer enters a custom button of the vertical scroll bar.")]
        public event iGScrollBarCustomButtonMouseEnterLeaveEventHandler VScrollBarCustomButtonMouseEnter;
        /// <summary>
        /// Occurs when the mouse pointer leaves a custom button of the vertical scroll bar.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer leaves a custom button of the vertical scroll bar.")]
        public event iGScrollBarCustomButtonMouseEnterLeaveEventHandler VScrollBarCustomButtonMouseLeave;
        /// <summary>
        /// Occurs when the mouse pointer moves over a custom button of the vertical scroll bar.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer moves over a custom button of the vertical scroll bar.")]
        public event iGScrollBarCustomButtonMouseMoveEventHandler VScrollBarCustomButtonMouseMove;
        /// <summary>
        /// Occurs when a custom button of the vertical scroll bar is clicked.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when a custom button of the vertical scroll bar is clicked.")]
        public event iGScrollBarCustomButtonClickEventHandler VScrollBarCustomButtonClick;
        /// <summary>
        /// Occurs when the foreground of a custom button of the horizontal scroll bar is redrawn.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the foreground of a custom button of the horizontal scroll bar is redrawn.")]
        public event iGScrollBarCustomButtonDrawEventHandler HScrollBarCustomButtonDrawForeground;
        /// <summary>
        /// Occurs when the background of a custom button of the horizontal scroll bar is redrawn.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the background of a custom button of the horizontal scroll bar is redrawn.")]
        public event iGScrollBarCustomButtonDrawEventHandler HScrollBarCustomButtonDrawBackground;
        /// <summary>
        /// Occurs when the mouse pointer is over a custom button of the horizontal scroll bar and a mouse button is pressed.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer is over a custom button of the horizontal scroll bar and a mouse button is pressed.")]
        public event iGScrollBarCustomButtonMouseDownUpEventHandler HScrollBarCustomButtonMouseDown;
        /// <summary>
        /// Occurs when the mouse pointer is over a custom button of the horizontal scroll bar and a mouse button is released.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer is over a custom button of the horizontal scroll bar and a mouse button is released.")]
        public event iGScrollBarCustomButtonMouseDownUpEventHandler HScrollBarCustomButtonMouseUp;
        /// <summary>
        /// Occurs when the mouse pointer enters a custom button of the horizontal scroll bar.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer enters a custom button of the horizontal scroll bar.")]
        public event iGScrollBarCustomButtonMouseEnterLeaveEventHandler HScrollBarCustomButtonMouseEnter;
        /// <summary>
        /// Occurs when the mouse pointer leaves a custom button of the horizontal scroll bar.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer leaves a custom button of the horizontal scroll bar.")]
        public event iGScrollBarCustomButtonMouseEnterLeaveEventHandler HScrollBarCustomButtonMouseLeave;
        /// <summary>
        /// Occurs when the mouse pointer moves over a custom button of the horizontal scroll bar.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when the mouse pointer moves over a custom button of the horizontal scroll bar.")]
        public event iGScrollBarCustomButtonMouseMoveEventHandler HScrollBarCustomButtonMouseMove;
        /// <summary>
        /// Occurs when a custom button of the horizontal scroll bar is clicked.
        /// </summary>
        [Category("Scroll Bars")]
        [Description("Occurs when a custom button of the horizontal scroll bar is clicked.")]
        public event iGScrollBarCustomButtonClickEventHandler HScrollBarCustomButtonClick;
        /// <summary>
        /// Occurs when the mouse pointer enters a cell, and iGrid is determining whether a tool tip should be displayed for this cell.
        /// </summary>
        [Category("ToolTips")]
        [Description("Occurs when the mouse pointer enters a cell, and iGrid is determining whether a tool tip should be displayed for this cell.")]
        public event iGRequestCellToolTipTextEventHandler RequestCellToolTipText;
        /// <summary>
        /// Occurs when the mouse pointer enters a column header, and iGrid is determining whether a tool tip should be displayed for this column header.
        /// </summary>
        [Category("ToolTips")]
        [Description("Occurs when the mouse pointer enters a column header, and iGrid is determining whether a tool tip should be displayed for this column header.")]
        public event iGRequestColHdrToolTipTextEventHandler RequestColHdrToolTipText;
        /// <summary>
        /// Occurs when the mouse pointer enters a footer cell, and iGrid is determining whether a tool tip should be displayed for this cell.
        /// </summary>
        [Category("ToolTips")]
        [Description("Occurs when the mouse pointer enters a footer cell, and iGrid is determining whether a tool tip should be displayed for this cell.")]
        public event iGRequestFooterCellToolTipTextEventHandler RequestFooterCellToolTipText;
        /// <summary>
        /// Occurs when the mouse pointer enters an elementary control (such as combo btton) in a cell, and iGrid
        /// is determining whether a tool tip should be displayed for it.
        /// </summary>
        [Category("ToolTips")]
        [Description("Occurs when the mouse pointer enters an elementary control (such as combo btton) in a cell, and iGrid "+
             "is determining whether a tool tip should be displayed for it.")]
        public event iGRequestElemControlToolTipTextEventHandler RequestCellElemControlToolTipText;
        /// <summary>
        /// Occurs when the mouse pointer enters a control (such as combo btton) in a column header, and iGrid
        /// is determining whether a tool tip should be displayed for it.
        /// </summary>
        [Category("ToolTips")]
        [Description("Occurs when the mouse pointer enters a control (such as combo btton) in a column header, and iGrid "+
             "is determining whether a tool tip should be displayed for it.")]
        public event iGRequestElemControlToolTipTextEventHandler RequestColHdrElemControlToolTipText;
        /// <summary>
        /// Occurs when the grid requires the custom group value of a cell in a column with custom grouping.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs when the grid requires the custom group value of a cell in a column with custom grouping.")]
        public event iGCustomGroupValueEventHandler CustomGroupValue;
        /// <summary>
        /// Occurs when the grid requires to compare cells while sorting by custom criterion.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs when the grid requires to compare cells while sorting by custom criterion.")]
        public event iGCustomSortEventHandler CustomSort;
        /// <summary>
        /// Occurs before the rows are grouped by a column.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs before the rows are grouped by a column.")]
        public event EventHandler BeforeContentsGrouped;
        /// <summary>
        /// Occurs after the rows have been grouped by a column.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs after the rows have been grouped by a column.")]
        public event EventHandler AfterContentsGrouped;
        /// <summary>
        /// Occurs before the rows are sorted by a column.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs before the rows are sorted by a column.")]
        public event EventHandler BeforeContentsSorted;
        /// <summary>
        /// Occurs after the rows have been sorted by a column.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs after the rows have been sorted by a column.")]
        public event EventHandler AfterContentsSorted;
        /// <summary>
        /// Occurs before the user collapse/expand a group of rows.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs before the user collapse/expand a group of rows.")]
        public event iGBeforeRowStateChangedEventHandler BeforeRowStateChanged;
        /// <summary>
        /// Occurs after the user has collapsed or expanded a group of rows.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs after the user has collapsed or expanded a group of rows.")]
        public event iGAfterRowStateChangedEventHandler AfterRowStateChanged;
        /// <summary>
        /// Occurs after a group row has been automatically created while grouping.
        /// </summary>
        [Category("Sorting and Grouping")]
        [Description("Occurs after a group row has been automatically created while grouping.")]
        public event iGAfterAutoGroupRowCreatedEventHandler AfterAutoGroupRowCreated;
        /// <summary>
        /// Occurs after the user has pressed the left or right mouse button over a cell and moved the mouse pointer more
        /// than 4 pixels in any direction. Use this event to start drag-and-drop operations.
        /// </summary>
        [Category("Drag Drop")]
        [Description("Occurs after the user has pressed the left or right mouse button over a cell and moved the mouse pointer more"+
            " than 4 pixels in any direction. Use this event to start drag-and-drop operations.")]
        public event iGStartDragCellEventHandler StartDragCell;
        /// <summary>
        /// Occurs when a new column or a bunch of columns has been added to the grid.
        /// </summary>
        [Category("Columns")]
        [Description("Occurs when a new column or a bunch of columns has been added to the grid.")]
        public event iGColSetChangeEventHandler ColsAdded;
        /// <summary>
        /// Occurs when a column or a bunch of columns is about to be deleted.
        /// </summary>
        [Category("Columns")]
        [Description("Occurs when a column or a bunch of columns is about to be deleted.")]
        public event iGColSetChangeEventHandler ColsRemoving;
        /// <summary>
        /// Occurs when a column or a bunch of columns has been deleted.
        /// </summary>
        [Category("Columns")]
        [Description("Occurs when a column or a bunch of columns has been deleted.")]
        public event iGColSetChangeEventHandler ColsRemoved;
        /// <summary>
        /// Occurs when a new row or a bunch of rows has been added to the grid.
        /// </summary>
        [Category("Rows")]
        [Description("Occurs when a new row or a bunch of rows has been added to the grid.")]
        public event iGRowSetChangeEventHandler RowsAdded;
        /// <summary>
        /// Occurs when a row or a bunch of rows is about to be deleted.
        /// </summary>
        [Category("Rows")]
        [Description("Occurs when a row or a bunch of rows is about to be deleted.")]
        public event iGRowSetChangeEventHandler RowsRemoving;
        /// <summary>
        /// Occurs when a row or a bunch of rows has been deleted.
        /// </summary>
        [Category("Rows")]
        [Description("Occurs when a row or a bunch of rows has been deleted.")]
        public event iGRowSetChangeEventHandler RowsRemoved;
        /// <summary>
        /// Occurs when a row is hidden or shown through its Visible property.
        /// </summary>
        [Category("Rows")]
        [Description("Occurs when a row is hidden or shown through its Visible property.")]
        public event iGRowVisibleChangedEventHandler RowVisibleChanged;
    }
    #endregion
}
