/*
 * Sets up the group box that shows grouped column headers above the column header rows. The
 * GroupBox property builds its settings object on first use. The header width of each grouped
 * column is measured once and cached until ReAdjustGroupBoxColHdrWidthsWhenRequired clears the
 * cache. The box's height and bounds come from the header cell height, the padding and the layout,
 * and UpdateGroupBoxDrawParams derives all spacing values from fGroupBoxColHdrSpace.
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
         Description("The set of properties which allow you to set up the group box.")]
        public iGGroupBox GroupBox
        {
            // Built on first access, so callers and ResetGroupBox never get null.
            get
            {
                if (fGroupBoxObject == null)
                    fGroupBoxObject = new iGGroupBox(this);
                return fGroupBoxObject;
            }
        }

        /// <summary>
        /// Restores the defaults through the same property setters callers use, so whatever those
        /// setters do on change happens here too.
        /// </summary>
        private void ResetGroupBox()
        {
            GroupBox.Visible = false;
            GroupBox.HintBackColor = iGGroupBox.cDefaultHintBackColor;
            GroupBox.HintForeColor = iGGroupBox.cDefaultHintForeColor;
            GroupBox.BackColor = iGGroupBox.cDefaultBackColor;
            GroupBox.ColHdrBorderColor = iGGroupBox.cDefaultColHdrBorderColor;
            GroupBox.ColHdrXButtons = true;
            GroupBox.Layout = iGGroupBoxLayout.Row;
        }

        private bool ShouldSerializeGroupBox()
        {
            return iGSerializeManager.ShouldSerialize(GroupBox);
        }

        /// <summary>
        /// Clearing the cached widths comes first, then the header is auto-heighted, because the
        /// group box height is part of the header area height.
        /// </summary>
        internal void UpdateGroupBoxColHdrSizes()
        {
            ReAdjustGroupBoxColHdrWidthsWhenRequired();
            AutoHeightHeaderOnEvent(iGAutoHeightEvents.OnContentsChange, true);
        }

        internal void ReAdjustGroupBoxColHdrWidthsWhenRequired()
        {
            fGroupBoxColHdrWidths = null;
        }

        /// <summary>
        /// Returns at once when there is no grouping or the cache is already filled, so a null
        /// cache is the only thing that causes re-measuring. The widths follow the order of the
        /// last group object's sort data, one for each grouped column.
        /// </summary>
        private void AdjustGroupBoxColHdrWidths(Graphics g, bool drawSystemBackground)
        {
            if (fLastGroupObject == null)
                return;
            if (fGroupBoxColHdrWidths != null)
                return;

            int ngoc = GetGroupObjectColCount();
            fGroupBoxColHdrWidths = new int[ngoc];
            iGSortData[] sds = iGSortObject.GetData(fLastGroupObject);

            int cellHeight;
            IiGControlPaint headerControlPaint;
            IiGControlPaint comboControlPaint;
            iGIndent headerIndent;
            bool headerHasBorder;
            bool comboRenderWithXPStyles;
            GetGroupBoxDrawParams(drawSystemBackground, out cellHeight, out headerControlPaint, out comboControlPaint,
                out headerIndent, out headerHasBorder, out comboRenderWithXPStyles);

            for (int i = 0; i < ngoc; i++)
            {
                int colIndex = sds[i].ColIndex;
                iGColData cd = fColDatas[colIndex];
                iGColHdrData chd = fColHdrs[colIndex];
                Font font = GetUniCellFont(iGGridSection.Header, 0, colIndex, chd.Style,
                                null, cd.ColHdrStyle, iGControlState.Normal,
                                /*isEven*/ false, /*isOdd*/ false, /*cellSelected*/ false, /*rowSelected*/ false);

                // The contents are measured against the cell height minus the top and bottom
                // indents, for example 20 - 2 - 2 = 16, and the left and right indents are then
                // added back to the width.
                int size = cellHeight - headerIndent.fTop - headerIndent.fBottom;
                int cWidth = GetUniCellContentsWithIndentsWidth(iGGridSection.Header, g, font, size, chd.Value,
                                null, chd.ImageIndex, 0, colIndex,
                                chd.Style, null, cd.ColHdrStyle,
                                headerControlPaint, /*sortIndex*/ 0,
                                /*isColHdrInGroupBox*/ true, /*includeCellButtons*/ true);

                cWidth += headerIndent.fLeft + headerIndent.fRight;

                // When the header paint has no border, the width gets 2 extra pixels;
                // GetGroupBoxColHdrHeight adds the same 2 pixels to the height.
                if (!headerHasBorder)
                    cWidth += 2;

                fGroupBoxColHdrWidths[i] = cWidth;
            }
        }

        /// <summary>
        /// It always asks for the draw parameters with the system background on, so the height does
        /// not depend on the flag used when measuring widths.
        /// </summary>
        private int GetGroupBoxColHdrHeight()
        {
            int cellHeight;
            IiGControlPaint headerControlPaint;
            IiGControlPaint comboControlPaint;
            iGIndent headerIndent;
            bool headerHasBorder;
            bool comboRenderWithXPStyles;
            GetGroupBoxDrawParams(true, out cellHeight, out headerControlPaint, out comboControlPaint,
                out headerIndent, out headerHasBorder, out comboRenderWithXPStyles);

            if (!headerHasBorder)
                cellHeight += 2;

            return cellHeight;
        }

        /// <summary>
        /// The height is zero unless both the group box and the header are visible. Otherwise it is
        /// one header cell plus padding above and below, and the Steps layout offsets each further
        /// column by fGroupBoxDrawColHdrDY: 22 + 2 * 4 + 6 * (3 - 1) = 42, plus the header's
        /// horizontal grid line width when that line is visible.
        /// </summary>
        internal int GetGroupBoxHeight()
        {
            if (!fGroupBoxVisible || !fHeaderVisible)
                return 0;
            int h = GetGroupBoxColHdrHeight() + 2 * fGroupBoxDrawPadding;
            int ngoc = GetGroupObjectColCount();
            if ((ngoc > 0) && (fGroupBoxLayout == iGGroupBoxLayout.Steps))
                h += fGroupBoxDrawColHdrDY * (ngoc - 1);

            if (GetGridLineStyleParams(fHeaderHGridLinesStyle, null).Visible)
                h += fHeaderHGridLinesStyle.Width;

            return h;
        }

        /// <summary>
        /// Sits at the top inside the border and spans the client width less the vertical scroll
        /// bar width; in right-to-left layout it starts after the scroll bar.
        /// </summary>
        private Rectangle GetGroupBoxBounds(bool rightToLeft)
        {
            if (!fGroupBoxVisible)
                return Rectangle.Empty;

            int bw = GetEffectiveBorderWidth();
            int vsbw = GetVScrollBarWidth();
            int left;
            if (rightToLeft)
                left = bw + vsbw;
            else
                left = bw;

            return new Rectangle(left, bw, Width - 2 * bw - vsbw, GetGroupBoxHeight());
        }

        /// <summary>
        /// With a space of 5, padding and DX are 5, DY is 7 because the int cast truncates 7.5, and
        /// the line width is 5 plus cDefaultHScrollSmallChange.
        /// </summary>
        internal void UpdateGroupBoxDrawParams()
        {
            fGroupBoxDrawPadding = fGroupBoxColHdrSpace;
            fGroupBoxDrawColHdrDX = fGroupBoxColHdrSpace;
            fGroupBoxDrawColHdrDY = (int)(fGroupBoxColHdrSpace * 1.5);
            fGroupBoxDrawHLineWidth = fGroupBoxColHdrSpace + cDefaultHScrollSmallChange;
        }

    }
}
