/*
 * Paints the grid's built-in controls in one of three looks: check boxes, combo and ellipsis
 * buttons, tree buttons, headers, row headers, scroll bars and the size box. iGControlPaintStyle
 * holds the settings and keeps one painter, either flat, 3D or visual-styles. It replaces that
 * painter only when the chosen look changes, and copies its colors onto each new one.
 * iGControlPaintBase implements what the looks share and routes most drawing through the abstract
 * DrawButtonFace and DrawHeaderFrame. The visual-styles painter derives from the 3D one and falls
 * back to 3D drawing whenever iGOSThemeManager.DrawBackground reports that the theme could not
 * draw a part.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// Chooses the painter for one group of controls (cell controls, header, a scroll bar) from the
    /// appearance, the visual styles switch and the system theme, and hands its colors on to it.
    /// </summary>
    internal class iGControlPaintStyle
    {
        /// <summary>
        /// Style3D is the look used when visual styles are off or not wanted.
        /// </summary>
        private iGControlPaintAppearance fAppearance = iGControlPaintAppearance.Style3D;
        private bool fUseXPStyles = true;
        /// <summary>
        /// This is set only by UpdateControlPaint, so it changes only through UseXPStyles,
        /// Appearance or OnThemeChange.
        /// </summary>
        private bool fRenderWithXPStyles;
        /// <summary>
        /// The colors are kept here as well as in the painter because the painter object is
        /// replaced when the look changes, and the new one is given these values.
        /// </summary>
        private Color fControlsForeColor = Color.Empty;
        private Color fControlsBackColor = Color.Empty;
        private IiGControlPaintInternal fControlPaint;

        public iGControlPaintStyle()
        {
            // Runs at construction so fControlPaint is never null; the color setters and
            // OnSettingChange rely on that.
            UpdateControlPaint();
        }

        public IiGControlPaint ControlPaint
        {
            get { return fControlPaint; }
        }

        public iGControlPaintAppearance Appearance
        {
            get { return fAppearance; }
            set
            {
                fAppearance = value;
                // The painter is rebuilt only when the resulting look changes. Example: while
                // visual styles are rendering, switching Appearance between Style3D and Flat keeps
                // the XP painter.
                UpdateControlPaint();
            }
        }

        public bool UseXPStyles
        {
            get { return fUseXPStyles; }
            set
            {
                fUseXPStyles = value;
                UpdateControlPaint();
            }
        }

        /// <summary>
        /// True when the controls are drawn with the system's visual styles: they are wanted
        /// (UseXPStyles) and the application is rendered with them.
        /// </summary>
        public bool RenderWithXPStyles
        {
            get { return fRenderWithXPStyles; }
        }

        /// <summary>
        /// Color.Empty means the system default color.
        /// </summary>
        public Color ControlsForeColor
        {
            get { return fControlsForeColor; }
            set
            {
                fControlsForeColor = value;
                // The value is passed straight to the current painter, whose getter turns Empty
                // into the system color; this property returns the raw value.
                fControlPaint.ControlsForeColor = value;
            }
        }

        public Color ControlsBackColor
        {
            get { return fControlsBackColor; }
            set
            {
                fControlsBackColor = value;
                fControlPaint.ControlsBackColor = value;
            }
        }

        public void OnThemeChange()
        {
            // Application.RenderWithVisualStyles can change with the system theme, so the look is
            // recomputed.
            UpdateControlPaint();
        }

        public void OnSettingChange()
        {
            // Only the painter's own handler runs; the look is not recomputed here.
            fControlPaint.OnSettingChange();
        }

        private void UpdateControlPaint()
        {
            // Visual styles win over Appearance, but only when both UseXPStyles and the
            // application's visual-styles rendering are true. Example: UseXPStyles true, visual
            // styles off and Appearance Flat gives StyleFlat.
            fRenderWithXPStyles = fUseXPStyles && Application.RenderWithVisualStyles;
            iGControlPaintAppearanceInternal appearance;
            if (fRenderWithXPStyles)
            {
                appearance = iGControlPaintAppearanceInternal.StyleXP;
            }
            else if (fAppearance == iGControlPaintAppearance.Style3D)
            {
                appearance = iGControlPaintAppearanceInternal.Style3D;
            }
            else
            {
                appearance = iGControlPaintAppearanceInternal.StyleFlat;
            }
            // If the look is the same as the current painter's, the painter is kept along with its
            // colors.
            if (fControlPaint != null && fControlPaint.GetAppearanceInternal() == appearance)
            {
                return;
            }
            switch (appearance)
            {
                case iGControlPaintAppearanceInternal.StyleXP:
                    fControlPaint = new iGControlPaintXP();
                    break;
                case iGControlPaintAppearanceInternal.Style3D:
                    fControlPaint = new iGControlPaint3D();
                    break;
                default:
                    fControlPaint = new iGControlPaintFlat();
                    break;
            }
            // A new painter starts with Empty colors, so the stored colors are copied over.
            fControlPaint.ControlsForeColor = fControlsForeColor;
            fControlPaint.ControlsBackColor = fControlsBackColor;
        }
    }

    /// <summary>
    /// What the built-in painters share: colors, sizes, tree buttons, sort arrows, the size box
    /// and the choice of the header part to draw.
    /// </summary>
    internal abstract class iGControlPaintBase : IiGControlPaintInternal
    {
        private Color fControlsForeColor = Color.Empty;
        private Color fControlsBackColor = Color.Empty;

        /// <summary>
        /// Lets iGControlPaintStyle compare looks without testing the painter's type.
        /// iGControlPaintXP reports StyleXP even though it derives from the 3D painter.
        /// </summary>
        public abstract iGControlPaintAppearanceInternal GetAppearanceInternal();

        public iGControlPaintFunctions SupportedFunctions
        {
            get
            {
                // This is the same set for all three looks, since they all inherit it from here.
                return iGControlPaintFunctions.CheckBox | iGControlPaintFunctions.ComboButton |
                       iGControlPaintFunctions.EllipsisButton | iGControlPaintFunctions.TreeButton |
                       iGControlPaintFunctions.Header | iGControlPaintFunctions.SizeBox |
                       iGControlPaintFunctions.GroupBoxBackground;
            }
        }

        /// <summary>
        /// Color.Empty (not set) reads as the system color.
        /// </summary>
        public Color ControlsForeColor
        {
            get { return fControlsForeColor.IsEmpty ? SystemColors.ControlText : fControlsForeColor; }
            set { fControlsForeColor = value; }
        }

        public Color ControlsBackColor
        {
            get { return fControlsBackColor.IsEmpty ? SystemColors.Control : fControlsBackColor; }
            set { fControlsBackColor = value; }
        }

        public Color ControlsDisabledForeColor
        {
            // This color cannot be set; disabled glyphs always use the system gray text color.
            get { return SystemColors.GrayText; }
        }

        /// <summary>
        /// The background of check boxes and tree buttons: the controls' back color if set,
        /// otherwise the window color.
        /// </summary>
        protected Color BoxBackColor
        {
            // Unlike ControlsBackColor, an unset value falls back to the window color rather than
            // the control color.
            get { return fControlsBackColor.IsEmpty ? SystemColors.Window : fControlsBackColor; }
        }

        protected Color GetGlyphColor(iGControlState controlState)
        {
            // Used for arrows, check marks and drop-down glyphs.
            return controlState == iGControlState.Disabled ? ControlsDisabledForeColor : ControlsForeColor;
        }

        protected static bool IsPressed(iGControlState controlState)
        {
            // HotPressed counts as pressed in every use below, so it gets the pressed look, not
            // the hot one.
            return controlState == iGControlState.Pressed || controlState == iGControlState.HotPressed;
        }

        public virtual void OnSettingChange()
        {
        }

        #region Scroll bars

        public abstract void DrawScrollBar(Graphics g, int x, int y, int width, int height, iGScrollBarPart scrollPart, iGControlState controlState, bool hoverEffect);

        public abstract iGIndent GetScrollBarCustomButtonIndent();

        public abstract bool OffsetScrollBarCustomButtonImageWhenPressed { get; }

        public void DrawScrollBarCustomButton(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool hoverEffect)
        {
            // Custom scroll bar buttons share the ordinary button face; hoverEffect is not used.
            DrawButtonFace(g, x, y, width, height, controlState, false);
        }

        /// <summary>
        /// The direction of the arrow on an arrow button part, or null for the other parts.
        /// </summary>
        protected static iGArrowDirection? GetScrollArrowDirection(iGScrollBarPart scrollPart)
        {
            // Any other part, thumbs and tracks included, yields null.
            switch (scrollPart)
            {
                case iGScrollBarPart.ArrowBtnUp:
                    return iGArrowDirection.Up;
                case iGScrollBarPart.ArrowBtnDown:
                    return iGArrowDirection.Down;
                case iGScrollBarPart.ArrowBtnLeft:
                    return iGArrowDirection.Left;
                case iGScrollBarPart.ArrowBtnRight:
                    return iGArrowDirection.Right;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Draws the scroll bar parts with DrawButtonFace: arrow buttons with their arrow, the
        /// thumb as a plain button and the track as a lighter area (darker while pressed).
        /// </summary>
        protected void DrawScrollBarParts(Graphics g, int x, int y, int width, int height, iGScrollBarPart scrollPart, iGControlState controlState)
        {
            // Nothing is drawn for an empty or negative size.
            if (width <= 0 || height <= 0)
            {
                return;
            }
            iGArrowDirection? arrow = GetScrollArrowDirection(scrollPart);
            if (arrow.HasValue)
            {
                DrawButtonFace(g, x, y, width, height, controlState, false);
                // The glyph moves one pixel down and right only in looks that ask for it. The 3D
                // look does; the flat and visual-styles looks do not.
                int offset = IsPressed(controlState) && OffsetScrollBarCustomButtonImageWhenPressed ? 1 : 0;
                iGDrawGridItem.DrawTriangleArrowOnButton(g, GetGlyphColor(controlState), x + offset, y + offset, width, height, arrow.Value, false);
                return;
            }
            switch (scrollPart)
            {
                case iGScrollBarPart.ThumbBtnHorz:
                case iGScrollBarPart.ThumbBtnVert:
                    // The thumb never looks pressed; it moves instead.
                    DrawButtonFace(g, x, y, width, height, controlState == iGControlState.Disabled ? iGControlState.Disabled : iGControlState.Normal, false);
                    break;
                default:
                    // The track uses LightLight of the controls' back color normally, and Dark of
                    // it while pressed.
                    Color trackColor = IsPressed(controlState) ? ControlPaint.Dark(ControlsBackColor) : ControlPaint.LightLight(ControlsBackColor);
                    using (Brush brush = new SolidBrush(trackColor))
                    {
                        g.FillRectangle(brush, x, y, width, height);
                    }
                    break;
            }
        }

        #endregion

        #region Cell controls

        /// <summary>
        /// The base keeps the suggested size; only the visual-styles painter asks the theme.
        /// </summary>
        public virtual Size GetCheckBoxSize(Size suggestedSize)
        {
            return suggestedSize;
        }

        public abstract void DrawCheckBox(Graphics g, int x, int y, int width, int height, CheckState checkState, iGControlState controlState);

        /// <summary>
        /// Draws the check box as a square of the smaller side: the box with a border of the given
        /// width and, unless unchecked, the check mark (gray when indeterminate).
        /// </summary>
        protected void DrawCheckBoxBox(Graphics g, int x, int y, int width, int height, CheckState checkState, iGControlState controlState, int borderWidth)
        {
            // Example: width 20 and height 14 give a 14-pixel square, moved 3 pixels right so it
            // stays centered.
            int side = Math.Min(width, height);
            if (side <= 0)
            {
                return;
            }
            x += (width - side) / 2;
            y += (height - side) / 2;
            // Disabled and pressed boxes get the control color instead of BoxBackColor.
            Color backColor = controlState == iGControlState.Disabled || IsPressed(controlState) ? SystemColors.Control : BoxBackColor;
            using (Brush brush = new SolidBrush(backColor))
            {
                g.FillRectangle(brush, x, y, side, side);
            }
            // A border width above 1 selects the sunken 3D border, which the 3D look uses by
            // passing 2. The flat look passes 1 and gets a one-pixel frame.
            if (borderWidth > 1)
            {
                ControlPaint.DrawBorder3D(g, x, y, side, side, Border3DStyle.Sunken);
            }
            else
            {
                // The one-pixel frame takes the text color while hot or pressed.
                Color borderColor = controlState == iGControlState.Hot || IsPressed(controlState) ? ControlsForeColor : SystemColors.ControlDark;
                using (Brush brush = new SolidBrush(borderColor))
                {
                    iGDrawGridItem.DrawRectangleWithBrush(g, brush, x, y, side, side);
                }
            }
            switch (checkState)
            {
                case CheckState.Checked:
                    iGDrawGridItem.DrawCheckMark(g, GetGlyphColor(controlState), x, y, side, borderWidth);
                    break;
                case CheckState.Indeterminate:
                    // Indeterminate draws the same check mark in the disabled color.
                    iGDrawGridItem.DrawCheckMark(g, ControlsDisabledForeColor, x, y, side, borderWidth);
                    break;
            }
        }

        public abstract void DrawComboButton(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader);

        public void DrawEllipsisButton(Graphics g, int x, int y, int width, int height, iGControlState controlState)
        {
            // The grid draws the dots itself.
            DrawButtonFace(g, x, y, width, height, controlState, false);
        }

        /// <summary>
        /// Draws a button background in the painter's appearance. A header button (isHeader)
        /// shows its face only while hot or pressed.
        /// </summary>
        protected abstract void DrawButtonFace(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader);

        public Size GetTreeButtonSize(Size suggestedSize)
        {
            // The sides are made odd by iGDrawGridItem before the size is returned.
            iGDrawGridItem.MakeTreeButtonSideLengthOdd(ref suggestedSize);
            return suggestedSize;
        }

        public void DrawTreeButton(Graphics g, int x, int y, int width, int height, bool expanded)
        {
            iGDrawGridItem.DrawTreeButton(g, x, y, width, height, expanded, BoxBackColor, ControlsForeColor);
        }

        #endregion

        #region Header and row header

        public Size GetHeaderSortIconSize(Size suggestedSize)
        {
            // The size comes from iGDrawGridItem and is the same in every look.
            return iGDrawGridItem.GetSortArrowSize(suggestedSize);
        }

        public abstract bool HeaderHasBorder { get; }

        public abstract iGIndent GetHeaderIndent(bool rightToLeft);

        public void DrawHeader(Graphics g, int x, int y, int width, int height, iGHeaderPart headerPart, iGControlState controlState, Color partColor, Color hotColor, Color pressedColor, bool drawBackground, bool drawSystemBackground, bool rightToLeft)
        {
            // Empty areas draw nothing.
            if (width <= 0 || height <= 0)
            {
                return;
            }
            switch (headerPart)
            {
                case iGHeaderPart.SortUp:
                case iGHeaderPart.SortDown:
                    // Sort arrows have no background. An Empty partColor falls back to the
                    // controls' text color.
                    iGDrawGridItem.DrawSortArrow(g, partColor.IsEmpty ? ControlsForeColor : partColor, x, y, width, height,
                        headerPart == iGHeaderPart.SortUp ? iGSortArrowDirection.Up : iGSortArrowDirection.Down);
                    break;
                case iGHeaderPart.XButton:
                    DrawButtonFace(g, x, y, width, height, controlState, true);
                    // The same one-pixel shift rule applies as for scroll bar arrows.
                    int offset = IsPressed(controlState) && OffsetScrollBarCustomButtonImageWhenPressed ? 1 : 0;
                    iGDrawGridItem.DrawXButtonGlyph(g, partColor.IsEmpty ? ControlsForeColor : partColor, x + offset, y + offset, width, height);
                    break;
                case iGHeaderPart.ItemRight:
                    // The empty area right of the last column is never hot or pressed.
                    DrawHeaderItem(g, x, y, width, height, iGControlState.Normal, partColor, drawBackground, drawSystemBackground);
                    break;
                default:
                    // Column items choose their fill by state through GetHeaderBackColor.
                    DrawHeaderItem(g, x, y, width, height, controlState, GetHeaderBackColor(controlState, partColor, hotColor, pressedColor), drawBackground, drawSystemBackground);
                    break;
            }
        }

        public iGIndent GetRowHdrIndent(bool rightToLeft)
        {
            // Row headers share the column headers' indent and border settings.
            return GetHeaderIndent(rightToLeft);
        }

        public bool RowHdrHasBorder
        {
            get { return HeaderHasBorder; }
        }

        /// <summary>
        /// Unlike DrawHeader there are no parts here; the whole item is drawn like a column header
        /// item.
        /// </summary>
        public void DrawRowHdr(Graphics g, int x, int y, int width, int height, iGControlState controlState, Color partColor, Color hotColor, Color pressedColor, bool drawBackground, bool drawSystemBackground, bool rightToLeft)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            DrawHeaderItem(g, x, y, width, height, controlState, GetHeaderBackColor(controlState, partColor, hotColor, pressedColor), drawBackground, drawSystemBackground);
        }

        /// <summary>
        /// The hot or pressed color when set and the state asks for it, otherwise the part's own
        /// color (the system control color when not set).
        /// </summary>
        private static Color GetHeaderBackColor(iGControlState controlState, Color partColor, Color hotColor, Color pressedColor)
        {
            // Example: Hot with hotColor Empty falls through to partColor, while HotPressed with
            // pressedColor set returns pressedColor.
            switch (controlState)
            {
                case iGControlState.Hot:
                    if (!hotColor.IsEmpty)
                    {
                        return hotColor;
                    }
                    break;
                case iGControlState.Pressed:
                case iGControlState.HotPressed:
                    if (!pressedColor.IsEmpty)
                    {
                        return pressedColor;
                    }
                    break;
            }
            // This may be Empty, in which case DrawHeaderItem fills with the system control color.
            return partColor;
        }

        /// <summary>
        /// Fills a header or row header item with backColor (Empty: the system control color) when
        /// drawBackground is set, then draws the appearance's frame when drawSystemBackground is set.
        /// </summary>
        protected void DrawHeaderItem(Graphics g, int x, int y, int width, int height, iGControlState controlState, Color backColor, bool drawBackground, bool drawSystemBackground)
        {
            // When drawBackground is false the area keeps what was painted before, and only the
            // frame, if any, is added.
            if (drawBackground)
            {
                using (Brush brush = new SolidBrush(backColor.IsEmpty ? SystemColors.Control : backColor))
                {
                    g.FillRectangle(brush, x, y, width, height);
                }
            }
            if (drawSystemBackground)
            {
                // The frame is drawn after the fill so it stays visible on top.
                DrawHeaderFrame(g, x, y, width, height, controlState);
            }
        }

        protected abstract void DrawHeaderFrame(Graphics g, int x, int y, int width, int height, iGControlState controlState);

        #endregion

        #region Size box and group box

        public void DrawSizeBox(Graphics g, int x, int y, int width, int height, iGSizeBoxAlign align, bool sizeGripVisible)
        {
            // The size box uses the controls' back color, which is the system control color when
            // unset.
            iGDrawGridItem.DrawSizeBox(g, x, y, width, height, ControlsBackColor, align, sizeGripVisible);
        }

        public void DrawGroupBoxBackground(Graphics g, int x, int y, int width, int height, bool rightToLeft)
        {
            // The group box area always uses the system dark control color; the controls' colors
            // and rightToLeft are not used.
            using (Brush brush = new SolidBrush(SystemColors.ControlDark))
            {
                g.FillRectangle(brush, x, y, width, height);
            }
        }

        #endregion
    }

    /// <summary>
    /// The classic raised 3D look drawn with System.Windows.Forms.ControlPaint.
    /// </summary>
    internal class iGControlPaint3D : iGControlPaintBase
    {
        public override iGControlPaintAppearanceInternal GetAppearanceInternal()
        {
            return iGControlPaintAppearanceInternal.Style3D;
        }

        /// <summary>
        /// Uses the shared parts drawing; hoverEffect has no effect in this look.
        /// </summary>
        public override void DrawScrollBar(Graphics g, int x, int y, int width, int height, iGScrollBarPart scrollPart, iGControlState controlState, bool hoverEffect)
        {
            DrawScrollBarParts(g, x, y, width, height, scrollPart, controlState);
        }

        public override iGIndent GetScrollBarCustomButtonIndent()
        {
            // Two pixels on each side, the width of the raised 3D border that DrawButtonFace
            // draws.
            return new iGIndent(2, 2, 2, 2);
        }

        public override bool OffsetScrollBarCustomButtonImageWhenPressed
        {
            get { return true; }
        }

        public override void DrawCheckBox(Graphics g, int x, int y, int width, int height, CheckState checkState, iGControlState controlState)
        {
            // A border width of 2 selects the sunken 3D border in DrawCheckBoxBox.
            DrawCheckBoxBox(g, x, y, width, height, checkState, controlState, 2);
        }

        public override void DrawComboButton(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // The face is drawn with isHeader false, so a header combo button shows its face in
            // every state.
            DrawButtonFace(g, x, y, width, height, controlState, false);
            // The arrow shifts whenever pressed, without reading
            // OffsetScrollBarCustomButtonImageWhenPressed. The visual-styles painter reaches this
            // code only as a fallback.
            int offset = IsPressed(controlState) ? 1 : 0;
            iGDrawGridItem.DrawTriangleArrowOnButton(g, GetGlyphColor(controlState), x + offset, y + offset, width, height, iGArrowDirection.Down, false);
        }

        protected override void DrawButtonFace(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // Header buttons draw no face while normal or disabled, so only the header behind them
            // shows.
            if (isHeader && (controlState == iGControlState.Normal || controlState == iGControlState.Disabled))
            {
                return;
            }
            using (Brush brush = new SolidBrush(ControlsBackColor))
            {
                g.FillRectangle(brush, x, y, width, height);
            }
            if (IsPressed(controlState))
            {
                // When pressed, a single dark line replaces the raised border.
                ControlPaint.DrawBorder(g, new Rectangle(x, y, width, height), SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
            else
            {
                // Header buttons use RaisedInner, the inner part of the raised border only.
                ControlPaint.DrawBorder3D(g, x, y, width, height, isHeader ? Border3DStyle.RaisedInner : Border3DStyle.Raised);
            }
        }

        public override bool HeaderHasBorder
        {
            get { return true; }
        }

        public override iGIndent GetHeaderIndent(bool rightToLeft)
        {
            return new iGIndent(2, 2, 2, 2);
        }

        protected override void DrawHeaderFrame(Graphics g, int x, int y, int width, int height, iGControlState controlState)
        {
            if (IsPressed(controlState))
            {
                // A pressed header item gets the same single dark frame as a pressed button.
                ControlPaint.DrawBorder(g, new Rectangle(x, y, width, height), SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
            else
            {
                ControlPaint.DrawBorder3D(g, x, y, width, height, Border3DStyle.Raised);
            }
        }
    }

    /// <summary>
    /// A flat look: one-pixel frames, no raised borders. The grid's plain painter is one of these.
    /// </summary>
    internal class iGControlPaintFlat : iGControlPaintBase
    {
        public override iGControlPaintAppearanceInternal GetAppearanceInternal()
        {
            return iGControlPaintAppearanceInternal.StyleFlat;
        }

        public override void DrawScrollBar(Graphics g, int x, int y, int width, int height, iGScrollBarPart scrollPart, iGControlState controlState, bool hoverEffect)
        {
            DrawScrollBarParts(g, x, y, width, height, scrollPart, controlState);
        }

        public override iGIndent GetScrollBarCustomButtonIndent()
        {
            // One pixel on each side, the width of the flat frame.
            return new iGIndent(1, 1, 1, 1);
        }

        public override bool OffsetScrollBarCustomButtonImageWhenPressed
        {
            get { return false; }
        }

        public override void DrawCheckBox(Graphics g, int x, int y, int width, int height, CheckState checkState, iGControlState controlState)
        {
            // A border width of 1 selects the one-pixel frame.
            DrawCheckBoxBox(g, x, y, width, height, checkState, controlState, 1);
        }

        public override void DrawComboButton(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // isHeader is passed on, so a normal or disabled header combo button shows only its
            // glyph.
            DrawButtonFace(g, x, y, width, height, controlState, isHeader);
            iGDrawGridItem.DrawDropDownGlyph(g, GetGlyphColor(controlState), x, y, width, height);
        }

        protected override void DrawButtonFace(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            if (isHeader && (controlState == iGControlState.Normal || controlState == iGControlState.Disabled))
            {
                return;
            }
            Color backColor = ControlsBackColor;
            if (IsPressed(controlState))
            {
                // Pressed darkens the back color by a small factor and hot lightens it; normal and
                // disabled keep it unchanged.
                backColor = ControlPaint.Dark(backColor, 0.1f);
            }
            else if (controlState == iGControlState.Hot)
            {
                backColor = ControlPaint.Light(backColor);
            }
            using (Brush brush = new SolidBrush(backColor))
            {
                g.FillRectangle(brush, x, y, width, height);
            }
            using (Brush brush = new SolidBrush(SystemColors.ControlDark))
            {
                // The frame is drawn after the fill so it stays on top.
                iGDrawGridItem.DrawRectangleWithBrush(g, brush, x, y, width, height);
            }
        }

        public override bool HeaderHasBorder
        {
            get { return false; }
        }

        public override iGIndent GetHeaderIndent(bool rightToLeft)
        {
            // There is no header border, so there is no indent.
            return iGIndent.Zero;
        }

        protected override void DrawHeaderFrame(Graphics g, int x, int y, int width, int height, iGControlState controlState)
        {
            // Grid lines separate flat headers; only a pressed item gets a frame.
            if (IsPressed(controlState))
            {
                using (Brush brush = new SolidBrush(SystemColors.ControlDark))
                {
                    iGDrawGridItem.DrawRectangleWithBrush(g, brush, x, y, width, height);
                }
            }
        }
    }

    /// <summary>
    /// Draws through the system's visual styles (iGOSThemeManager). Whatever the theme cannot draw
    /// is drawn as in the 3D look.
    /// </summary>
    internal class iGControlPaintXP : iGControlPaint3D
    {
        public override iGControlPaintAppearanceInternal GetAppearanceInternal()
        {
            return iGControlPaintAppearanceInternal.StyleXP;
        }

        private static int GetPushButtonState(iGControlState controlState)
        {
            // Maps grid states to the theme's push-button states; HotPressed counts as pressed.
            switch (controlState)
            {
                case iGControlState.Hot:
                    return (int)iGOSThemeManager.PUSHBUTTON_STATE.HOT;
                case iGControlState.Pressed:
                case iGControlState.HotPressed:
                    return (int)iGOSThemeManager.PUSHBUTTON_STATE.PRESSED;
                case iGControlState.Disabled:
                    return (int)iGOSThemeManager.PUSHBUTTON_STATE.DISABLED;
                default:
                    return (int)iGOSThemeManager.PUSHBUTTON_STATE.NORMAL;
            }
        }

        /// <summary>
        /// The index (0 normal, 1 hot, 2 pressed, 3 disabled) of a state inside a group of four
        /// theme states.
        /// </summary>
        private static int GetStateOffset(iGControlState controlState)
        {
            switch (controlState)
            {
                case iGControlState.Hot:
                    return 1;
                case iGControlState.Pressed:
                case iGControlState.HotPressed:
                    return 2;
                case iGControlState.Disabled:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps the scroll bar part and grid state to a theme part and theme state, then draws
        /// through the theme.
        /// </summary>
        public override void DrawScrollBar(Graphics g, int x, int y, int width, int height, iGScrollBarPart scrollPart, iGControlState controlState, bool hoverEffect)
        {
            int themePart;
            int themeState;
            iGArrowDirection? arrow = GetScrollArrowDirection(scrollPart);
            if (arrow.HasValue)
            {
                themePart = (int)iGOSThemeManager.SCROLLBAR_PART.ARROWBTN;
                // The arrow states come in groups of four: up, down, left, right.
                int first = (int)iGOSThemeManager.SCROLLBAR_ARROWBTN_STATE.UPNORMAL + 4 * (int)arrow.Value;
                // Hover applies only when the part is otherwise normal; a hot, pressed or disabled
                // state takes precedence.
                if (hoverEffect && controlState == iGControlState.Normal)
                {
                    // The hover states come one per direction in a row, so the direction is added
                    // once, not multiplied by four. Direction d hovering gives UPHOVER + d.
                    themeState = (int)iGOSThemeManager.SCROLLBAR_ARROWBTN_STATE.UPHOVER + (int)arrow.Value;
                }
                else
                {
                    // Example: direction d pressed gives UPNORMAL + 4·d + 2.
                    themeState = first + GetStateOffset(controlState);
                }
            }
            else
            {
                switch (scrollPart)
                {
                    case iGScrollBarPart.ThumbBtnHorz:
                        themePart = (int)iGOSThemeManager.SCROLLBAR_PART.THUMBBTNHORZ;
                        break;
                    case iGScrollBarPart.ThumbBtnVert:
                        themePart = (int)iGOSThemeManager.SCROLLBAR_PART.THUMBBTNVERT;
                        break;
                    case iGScrollBarPart.LowerTrackHorz:
                        themePart = (int)iGOSThemeManager.SCROLLBAR_PART.LOWERTRACKHORZ;
                        break;
                    case iGScrollBarPart.UpperTrackHorz:
                        themePart = (int)iGOSThemeManager.SCROLLBAR_PART.UPPERTRACKHORZ;
                        break;
                    case iGScrollBarPart.LowerTrackVert:
                        themePart = (int)iGOSThemeManager.SCROLLBAR_PART.LOWERTRACKVERT;
                        break;
                    default:
                        // The default covers UpperTrackVert and any other part.
                        themePart = (int)iGOSThemeManager.SCROLLBAR_PART.UPPERTRACKVERT;
                        break;
                }
                if (hoverEffect && controlState == iGControlState.Normal)
                {
                    themeState = (int)iGOSThemeManager.SCROLLBAR_PART_STATE.HOVER;
                }
                else
                {
                    // The part states are in GetStateOffset's order: normal, hot, pressed,
                    // disabled.
                    themeState = (int)iGOSThemeManager.SCROLLBAR_PART_STATE.NORMAL + GetStateOffset(controlState);
                }
            }
            // If the theme cannot draw the part, the 3D look draws it instead and the gripper is
            // skipped.
            if (!iGOSThemeManager.DrawBackground(g, iGOSThemeManager.ThemeClasses.scrollbar, themePart, themeState, x, y, width, height))
            {
                base.DrawScrollBar(g, x, y, width, height, scrollPart, controlState, hoverEffect);
                return;
            }
            if (scrollPart == iGScrollBarPart.ThumbBtnHorz || scrollPart == iGScrollBarPart.ThumbBtnVert)
            {
                int gripper = scrollPart == iGScrollBarPart.ThumbBtnHorz
                    ? (int)iGOSThemeManager.SCROLLBAR_PART.GRIPPERHORZ
                    : (int)iGOSThemeManager.SCROLLBAR_PART.GRIPPERVERT;
                // The gripper is drawn over the thumb with the thumb's state, and its result is
                // not checked.
                iGOSThemeManager.DrawBackground(g, iGOSThemeManager.ThemeClasses.scrollbar, gripper, themeState, x, y, width, height);
            }
        }

        public override bool OffsetScrollBarCustomButtonImageWhenPressed
        {
            // Themed glyphs do not shift when pressed, which overrides the 3D painter's true.
            get { return false; }
        }

        public override Size GetCheckBoxSize(Size suggestedSize)
        {
            Size size = iGOSThemeManager.GetCheckBoxSize();
            // An empty theme size means the grid's suggested size is used.
            return size.IsEmpty ? suggestedSize : size;
        }

        public override void DrawCheckBox(Graphics g, int x, int y, int width, int height, CheckState checkState, iGControlState controlState)
        {
            int first;
            switch (checkState)
            {
                case CheckState.Checked:
                    first = (int)iGOSThemeManager.BUTTON_CHECK_STATE.CHECKEDNORMAL;
                    break;
                case CheckState.Indeterminate:
                    first = (int)iGOSThemeManager.BUTTON_CHECK_STATE.MIXEDNORMAL;
                    break;
                default:
                    first = (int)iGOSThemeManager.BUTTON_CHECK_STATE.UNCHECKEDNORMAL;
                    break;
            }
            // Example: Checked and Hot draws state CHECKEDNORMAL + 1. If the theme call fails, the
            // 3D sunken box is drawn.
            if (!iGOSThemeManager.DrawBackground(g, iGOSThemeManager.ThemeClasses.button, (int)iGOSThemeManager.BUTTON_PART.CHECKBOX,
                first + GetStateOffset(controlState), x, y, width, height))
            {
                base.DrawCheckBox(g, x, y, width, height, checkState, controlState);
            }
        }

        public override void DrawComboButton(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader)
        {
            // The combo button uses the theme's scroll bar down-arrow button, not a separate combo
            // part.
            int state = (int)iGOSThemeManager.SCROLLBAR_ARROWBTN_STATE.DOWNNORMAL + GetStateOffset(controlState);
            if (!iGOSThemeManager.DrawBackground(g, iGOSThemeManager.ThemeClasses.scrollbar, (int)iGOSThemeManager.SCROLLBAR_PART.ARROWBTN,
                state, x, y, width, height))
            {
                base.DrawComboButton(g, x, y, width, height, controlState, isHeader);
            }
        }

        protected override void DrawButtonFace(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader)
        {
            // This check comes before the theme call, because the themed push button would
            // otherwise draw a face for idle header buttons.
            if (isHeader && (controlState == iGControlState.Normal || controlState == iGControlState.Disabled))
            {
                return;
            }
            if (!iGOSThemeManager.DrawBackground(g, iGOSThemeManager.ThemeClasses.button, (int)iGOSThemeManager.BUTTON_PART.PUSHBUTTON,
                GetPushButtonState(controlState), x, y, width, height))
            {
                // The fallback is the 3D face, which applies the same header rule again.
                base.DrawButtonFace(g, x, y, width, height, controlState, isHeader);
            }
        }

        public override bool HeaderHasBorder
        {
            // As in the flat look, headers get no border and no indent.
            get { return false; }
        }

        public override iGIndent GetHeaderIndent(bool rightToLeft)
        {
            return iGIndent.Zero;
        }

        protected override void DrawHeaderFrame(Graphics g, int x, int y, int width, int height, iGControlState controlState)
        {
            // Grid lines separate the items; a hot item gets a light bar at its bottom.
            if (controlState == iGControlState.Hot && height > 2)
            {
                // The bar is 2 pixels high at the item's bottom, so items 2 pixels high or less
                // get none. HotPressed is not Hot, so it gets the pressed frame below.
                using (Brush brush = new SolidBrush(SystemColors.HotTrack))
                {
                    g.FillRectangle(brush, x, y + height - 2, width, 2);
                }
            }
            else if (IsPressed(controlState))
            {
                // A pressed item gets a one-pixel dark frame.
                using (Brush brush = new SolidBrush(SystemColors.ControlDark))
                {
                    iGDrawGridItem.DrawRectangleWithBrush(g, brush, x, y, width, height);
                }
            }
        }
    }
}
