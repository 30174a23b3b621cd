/*
 * Implements the grid's scroll bar as a control that paints itself through a control painter
 * instead of using the system scroll bar. GetLayout derives every part's position from the bar's
 * size, its custom buttons, Maximum, LargeChange and Value. Hit testing, painting and thumb
 * dragging all call it afresh rather than storing a layout. A left press goes through StartPress,
 * which captures the mouse. A timer then repeats steps while the pressed part stays under the
 * mouse, and EndPress undoes all press state. SetHot tracks the part under the mouse and raises
 * the custom button enter and leave events and sets their tool tips. Value changes pass through
 * ValueChanging and ValueChanged, and changes made with the mouse also raise Scroll.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// A scroll bar control that draws itself through a control painter. The value runs from 0 to
    /// Maximum - LargeChange + 1, as in the standard scroll bar. Along its length it holds the
    /// Near custom buttons, the decrement arrow, the track with the thumb, the increment arrow
    /// and the Far custom buttons.
    /// </summary>
    internal abstract class iGScrollBarBase : Control
    {
        /// <summary>The parts of the bar a point can be over.</summary>
        internal enum HitPart
        {
            /// <summary>
            /// Min and Max name the ends of the value range, not screen sides; in a right-to-left
            /// horizontal bar ArrowMin sits at the right. For CustomButton, the button's index is
            /// returned separately.
            /// </summary>
            None, ArrowMin, TrackMin, Thumb, TrackMax, ArrowMax, CustomButton
        }

        /// <summary>
        /// Both delays are Timer intervals in milliseconds: a held arrow steps once at the press,
        /// again after 400 ms, and then every 50 ms.
        /// </summary>
        private const int cRepeatFirstDelay = 400;
        private const int cRepeatDelay = 50;

        /// <summary>
        /// Fixed at construction; it decides whether Width or Height is the bar's thickness.
        /// </summary>
        private readonly bool fVertical;
        private readonly bool fSelectable;

        /// <summary>
        /// The default painter; it is replaced per function by fCustomControlPaint when that one
        /// supports it.
        /// </summary>
        internal iGControlPaintStyle fControlPaintStyle;
        internal IiGControlPaint fCustomControlPaint;
        /// <summary>
        /// An ImageIndex outside this list, or a null list, draws no image.
        /// </summary>
        internal ImageList fImageList;

        /// <summary>
        /// The Value setter keeps this between 0 and GetMaxValue, but a later change of Maximum or
        /// LargeChange can leave it out of range; GetLayout clamps a copy.
        /// </summary>
        private int fValue;
        private int fMaximum;
        private int fSmallChange = 1;
        /// <summary>
        /// The visible page size: it is the step of a track press, and the thumb is as long
        /// relative to the track as this is to Maximum + 1.
        /// </summary>
        internal int fLargeChange;

        private bool fLocked;
        private bool fMouseDownLocked;
        private bool fHotTracking;
        private bool fDoNotFocusOnMouseDown;
        private bool fSuppressOnPaint;
        /// <summary>
        /// The last system thickness applied, compared so that ThicknessChanged fires only on a
        /// real change.
        /// </summary>
        private int fThickness;

        private readonly iGScrollBarCustomButtonCollection fCustomButtons;

        // Mouse state. fSomePressed is true while a part of the bar holds the left button.
        internal bool fSomePressed;
        /// <summary>
        /// None while nothing is pressed; fPressedButton is only meaningful when this is
        /// CustomButton.
        /// </summary>
        private HitPart fPressedPart = HitPart.None;
        private int fPressedButton = -1;
        /// <summary>
        /// The part under the mouse; fHotButton stays -1 unless the part is a custom button.
        /// </summary>
        private HitPart fHotPart = HitPart.None;
        private int fHotButton = -1;
        /// <summary>
        /// Set by the first mouse move and cleared on leave; it drives the hover effect of the
        /// parts not under the mouse.
        /// </summary>
        private bool fMouseOver;
        /// <summary>
        /// DoStep hit tests this last position again, because the thumb can move under a mouse that
        /// stays still.
        /// </summary>
        private Point fMousePos;
        /// <summary>
        /// The distance from the thumb's start to the grabbed point, so the same point of the thumb
        /// stays under the mouse while dragging.
        /// </summary>
        private int fThumbDragOffset;
        /// <summary>
        /// Exists only while an arrow or track part is pressed.
        /// </summary>
        private Timer fRepeatTimer;
        /// <summary>
        /// Created on the first hovered button that has tool tip text.
        /// </summary>
        private ToolTip fToolTip;

        /// <summary>
        /// Raised before the value changes; a handler may replace NewValue.
        /// </summary>
        public event iGScrollBarValueChangingEventHandler ValueChanging;
        public event EventHandler ValueChanged;
        /// <summary>
        /// Raised only for changes made with the mouse, plus ThumbPosition and EndScroll on
        /// release; setting Value directly does not raise it.
        /// </summary>
        public event iGScrollEventHandler Scroll;
        public event EventHandler ThicknessChanged;
        public event iGScrollBarCustomButtonClickEventHandler CustomButtonClick;
        public event iGScrollBarCustomButtonDrawEventHandler CustomButtonDrawBackground;
        public event iGScrollBarCustomButtonDrawEventHandler CustomButtonDrawForeground;
        public event iGScrollBarCustomButtonMouseDownUpEventHandler CustomButtonMouseDown;
        public event iGScrollBarCustomButtonMouseDownUpEventHandler CustomButtonMouseUp;
        public event iGScrollBarCustomButtonMouseEnterLeaveEventHandler CustomButtonMouseEnter;
        public event iGScrollBarCustomButtonMouseEnterLeaveEventHandler CustomButtonMouseLeave;
        public event iGScrollBarCustomButtonMouseMoveEventHandler CustomButtonMouseMove;

        /// <param name="selectable">Whether the bar can take the focus.</param>
        /// <param name="doNotFocusOnMouseDown">Whether a selectable bar stays unfocused on a press.</param>
        /// <param name="hotTracking">Whether the part under the mouse is drawn hot.</param>
        protected iGScrollBarBase(bool vertical, bool selectable, bool doNotFocusOnMouseDown, bool hotTracking)
        {
            fVertical = vertical;
            fSelectable = selectable;
            fDoNotFocusOnMouseDown = doNotFocusOnMouseDown;
            fHotTracking = hotTracking;
            // The bar paints all of itself in OnPaint, so these turn on double buffering and a
            // repaint on resize, as the layout depends on the size. SupportsTransparentBackColor
            // is needed for SuppressOnPaint, which sets BackColor to Color.Transparent.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor, true);
            // Clicks of custom buttons are decided in OnMouseUp, so the standard Click and
            // DoubleClick are turned off.
            SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);
            SetStyle(ControlStyles.Selectable, selectable);
            // Even a selectable bar stays out of the tab order.
            TabStop = false;
            // The grid shows the bar once there is something to scroll.
            Visible = false;
            fControlPaintStyle = new iGControlPaintStyle();
            fCustomButtons = new iGScrollBarCustomButtonCollection(this);
            // Only the cross dimension is set here; the length is left to the owner.
            fThickness = GetSystemThickness();
            if (fVertical)
                Width = fThickness;
            else
                Height = fThickness;
            // SystemEvents is static and keeps a reference to the bar until Dispose removes this
            // handler.
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
                // Stops the repeat timer so no tick arrives for a disposed bar.
                StopRepeatTimer();
                if (fToolTip != null)
                {
                    fToolTip.Dispose();
                    fToolTip = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Properties

        public int Value
        {
            get
            {
                return fValue;
            }
            set
            {
                // With Maximum 99 and LargeChange 10 the highest value is 90, so setting 120
                // stores 90, and nothing is raised if the value already is 90.
                value = ClampValue(value);
                if (value == fValue)
                    return;
                // Handlers of ValueChanging may replace the new value.
                iGScrollBarValueChangingEventArgs e = new iGScrollBarValueChangingEventArgs(fValue, value);
                if (ValueChanging != null)
                    ValueChanging(this, e);
                // A handler's replacement is clamped and compared again, so a handler that hands
                // back the old value cancels the change without ValueChanged.
                value = ClampValue(e.NewValue);
                if (value == fValue)
                    return;
                fValue = value;
                Invalidate();
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting Maximum or LargeChange leaves Value as it is; the grid pulls it back itself.
        /// </summary>
        public int Maximum
        {
            get
            {
                return fMaximum;
            }
            set
            {
                // Value is not clamped here; drawing and dragging use a clamped copy until the
                // owner sets Value again.
                if (fMaximum == value)
                    return;
                fMaximum = value;
                Invalidate();
            }
        }

        public int SmallChange
        {
            get
            {
                return fSmallChange;
            }
            set
            {
                // Not validated; DoStep adds or subtracts it as given, and the result is clamped
                // by the Value setter.
                fSmallChange = value;
            }
        }

        public int LargeChange
        {
            get
            {
                return fLargeChange;
            }
            set
            {
                // The page size also sets the thumb length, hence the repaint.
                if (fLargeChange == value)
                    return;
                fLargeChange = value;
                Invalidate();
            }
        }

        /// <summary>
        /// A locked bar shows no thumb and ignores presses on its arrows and track; its custom
        /// buttons still work.
        /// </summary>
        public bool Locked
        {
            get
            {
                return fLocked;
            }
            set
            {
                if (fLocked == value)
                    return;
                fLocked = value;
                // Locking ends a press on the arrows, track or thumb, which stops the repeat timer
                // and releases the capture; a pressed custom button keeps its press because custom
                // buttons still work on a locked bar.
                if (fLocked && fPressedPart != HitPart.CustomButton && fPressedPart != HitPart.None)
                    EndPress();
                Invalidate();
            }
        }

        /// <summary>While set, mouse presses on the bar are ignored.</summary>
        public bool MouseDownLocked
        {
            get
            {
                return fMouseDownLocked;
            }
            set
            {
                // Only OnMouseDown checks this, so a press already under way carries on.
                fMouseDownLocked = value;
            }
        }

        public bool HotTracking
        {
            get
            {
                return fHotTracking;
            }
            set
            {
                if (fHotTracking == value)
                    return;
                fHotTracking = value;
                Invalidate();
            }
        }

        public bool DoNotFocusOnMouseDown
        {
            get
            {
                return fDoNotFocusOnMouseDown;
            }
            set
            {
                // Matters only for a bar built as selectable.
                fDoNotFocusOnMouseDown = value;
            }
        }

        /// <summary>
        /// While set, the bar does not paint itself: its background shows the parent, which draws
        /// the bar through PaintTo.
        /// </summary>
        public bool SuppressOnPaint
        {
            get
            {
                return fSuppressOnPaint;
            }
            set
            {
                if (fSuppressOnPaint == value)
                    return;
                fSuppressOnPaint = value;
                // A transparent BackColor lets the base background painting show the parent;
                // Color.Empty goes back to the default back color.
                BackColor = fSuppressOnPaint ? Color.Transparent : Color.Empty;
                Invalidate();
            }
        }

        public IiGControlPaint CustomControlPaint
        {
            get
            {
                return fCustomControlPaint;
            }
            set
            {
                // Setting null makes every function go back to the default painter.
                fCustomControlPaint = value;
                Invalidate();
            }
        }

        public iGScrollBarCustomButtonCollection CustomButtons
        {
            get
            {
                return fCustomButtons;
            }
        }

        #endregion

        #region Value helpers

        private int GetMaxValue()
        {
            // Maximum 99 with LargeChange 10 gives 90; Maximum 5 with LargeChange 10 gives -4,
            // raised to 0, so the value cannot move.
            return Math.Max(0, fMaximum - fLargeChange + 1);
        }

        private int ClampValue(int value)
        {
            // The upper bound is applied before the lower one, so when the highest value is 0 the
            // result is always 0.
            int max = GetMaxValue();
            if (value > max)
                value = max;
            if (value < 0)
                value = 0;
            return value;
        }

        /// <summary>Changes the value on behalf of the user and raises Scroll.</summary>
        private void SetValueByUser(int value, ScrollEventType type)
        {
            // The old value is taken first so that Scroll carries it with the value actually
            // stored, which a ValueChanging handler or the clamp may have altered. Scroll is
            // raised even when nothing changed, as for an arrow pressed at the end of the range.
            int oldValue = fValue;
            Value = value;
            OnScroll(new iGScrollEventArgs(type, oldValue, fValue));
        }

        protected virtual void OnScroll(iGScrollEventArgs e)
        {
            if (Scroll != null)
                Scroll(this, e);
        }

        #endregion

        #region Thickness and theme

        private int GetSystemThickness()
        {
            return fVertical ? SystemInformation.VerticalScrollBarWidth : SystemInformation.HorizontalScrollBarHeight;
        }

        private void UpdateThickness()
        {
            // SystemInformation gives the current system width of a vertical bar or height of a
            // horizontal one.
            int thickness = GetSystemThickness();
            if (thickness == fThickness)
                return;
            fThickness = thickness;
            if (fVertical)
                Width = thickness;
            else
                Height = thickness;
            // The owner uses this to lay out again around the new thickness.
            if (ThicknessChanged != null)
                ThicknessChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called from outside the bar when the theme changes: the painter refreshes before the
        /// thickness is rechecked and the bar repainted.
        /// </summary>
        internal void OnThemeChange()
        {
            fControlPaintStyle.OnThemeChange();
            UpdateThickness();
            Invalidate();
        }

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // A disposed bar does nothing.
            if (IsDisposed)
                return;
            // Window settings can change the scroll bar width, so only they recheck the thickness;
            // Color settings only repaint.
            if (e.Category == UserPreferenceCategory.Window || e.Category == UserPreferenceCategory.Color)
            {
                fControlPaintStyle.OnSettingChange();
                if (e.Category == UserPreferenceCategory.Window)
                    UpdateThickness();
                Invalidate();
            }
        }

        #endregion

        #region Layout

        private int Length
        {
            get
            {
                return fVertical ? Height : Width;
            }
        }

        private int Thickness
        {
            get
            {
                return fVertical ? Width : Height;
            }
        }

        /// <summary>
        /// A horizontal bar in right-to-left layout runs from right to left, so its minimum end
        /// is on the right.
        /// </summary>
        private bool IsReversed()
        {
            // A vertical bar is never reversed.
            return !fVertical && RightToLeft == RightToLeft.Yes;
        }

        /// <summary>The rectangle of a stretch given along the bar from its minimum end.</summary>
        private Rectangle GetPartRect(int pos, int length)
        {
            // In a reversed bar 200 wide, pos 0 with length 17 gives the rectangle from x 183 to
            // 199, the rightmost part.
            if (fVertical)
                return new Rectangle(0, pos, Width, length);
            if (IsReversed())
                return new Rectangle(Width - pos - length, 0, length, Height);
            return new Rectangle(pos, 0, length, Height);
        }

        /// <summary>The position of a point along the bar, from its minimum end.</summary>
        private int GetPosAlong(int x, int y)
        {
            // Mirrors GetPartRect: in a reversed bar 200 wide, x 199 is position 0 and x 183 is
            // position 16.
            if (fVertical)
                return y;
            if (IsReversed())
                return Width - 1 - x;
            return x;
        }

        /// <summary>The positions along the bar of everything between the custom buttons.</summary>
        private struct BarLayout
        {
            public int ArrowMinStart;
            public int ArrowSize;
            public int TrackStart;
            public int TrackEnd;
            public int ThumbStart;
            public int ThumbSize;
            public int FarButtonsStart;
        }

        /// <summary>
        /// For a vertical bar 17 wide and 200 high with one Near and two Far buttons: arrows start
        /// at 17, Far buttons at 166, arrows are 17, and the track runs from 34 to 149, 115 pixels.
        /// With Maximum 99, LargeChange 10 and Value 45, the thumb is 115 * 10 / 100 = 11 long and
        /// starts at 34 + 104 * 45 / 90 = 86.
        /// </summary>
        private BarLayout GetLayout()
        {
            BarLayout l = new BarLayout();
            int thickness = Thickness;
            int length = Length;
            // Only the count per end matters here; any alignment other than Near counts as Far.
            int nearCount = 0, farCount = 0;
            for (int i = 0; i < fCustomButtons.Count; i++)
            {
                if (fCustomButtons[i].Align == iGScrollBarCustomButtonAlign.Near)
                    nearCount++;
                else
                    farCount++;
            }
            l.ArrowMinStart = nearCount * thickness;
            l.FarButtonsStart = length - farCount * thickness;
            // Arrows are square unless the bar is too short for two of them.
            int available = l.FarButtonsStart - l.ArrowMinStart;
            // A bar with 20 pixels between its buttons gets two arrows of 10 and no track; less
            // than no room gives arrows of 0.
            l.ArrowSize = Math.Max(0, Math.Min(thickness, available / 2));
            l.TrackStart = l.ArrowMinStart + l.ArrowSize;
            l.TrackEnd = l.FarButtonsStart - l.ArrowSize;
            int trackLength = l.TrackEnd - l.TrackStart;
            // The thumb is as long as the visible part is of the whole, but never shorter than
            // half the thickness; without room for that no thumb is shown.
            int minThumb = Math.Max(thickness / 2, 4);
            // No thumb on a locked or disabled bar, a page size of 0 or a track shorter than
            // minThumb; a ThumbSize of 0 then tells HitTest and PaintTo to treat the track as one
            // part.
            if (!fLocked && Enabled && fLargeChange > 0 && trackLength >= minThumb)
            {
                // The product is taken in long to avoid overflow, and Math.Max keeps the divisor
                // at least 1 when Maximum is -1 or less.
                int size = (int)((long)trackLength * fLargeChange / Math.Max(1, fMaximum + 1));
                size = Math.Min(trackLength, Math.Max(minThumb, size));
                int maxValue = GetMaxValue();
                int value = ClampValue(fValue);
                l.ThumbSize = size;
                // When the value cannot move, the thumb stays at the track start.
                l.ThumbStart = l.TrackStart + (maxValue > 0 ? (int)((long)(trackLength - size) * value / maxValue) : 0);
            }
            else
            {
                l.ThumbStart = l.TrackStart;
                l.ThumbSize = 0;
            }
            return l;
        }

        /// <summary>
        /// Each button is a square of the bar's thickness. Its slot is counted among earlier
        /// buttons of the same end: Near buttons from the minimum end, Far buttons from
        /// FarButtonsStart.
        /// </summary>
        private Rectangle GetCustomButtonRect(BarLayout l, int index)
        {
            int thickness = Thickness;
            int nearIndex = 0, farIndex = 0;
            for (int i = 0; i < index; i++)
            {
                if (fCustomButtons[i].Align == iGScrollBarCustomButtonAlign.Near)
                    nearIndex++;
                else
                    farIndex++;
            }
            if (fCustomButtons[index].Align == iGScrollBarCustomButtonAlign.Near)
                return GetPartRect(nearIndex * thickness, thickness);
            return GetPartRect(l.FarButtonsStart + farIndex * thickness, thickness);
        }

        private HitPart HitTest(int x, int y, out int buttonIndex)
        {
            buttonIndex = -1;
            if (!ClientRectangle.Contains(x, y))
                return HitPart.None;
            BarLayout l = GetLayout();
            // Custom buttons are tested first, and the first rectangle in collection order that
            // holds the point wins.
            for (int i = 0; i < fCustomButtons.Count; i++)
            {
                if (GetCustomButtonRect(l, i).Contains(x, y))
                {
                    buttonIndex = i;
                    return HitPart.CustomButton;
                }
            }
            int pos = GetPosAlong(x, y);
            if (pos < l.ArrowMinStart || pos >= l.FarButtonsStart)
                return HitPart.None;
            if (pos < l.TrackStart)
                return HitPart.ArrowMin;
            if (pos >= l.TrackEnd)
                return HitPart.ArrowMax;
            // With no thumb the track reacts to nothing, so a press there does nothing.
            if (l.ThumbSize == 0)
                return HitPart.None;
            if (pos < l.ThumbStart)
                return HitPart.TrackMin;
            if (pos >= l.ThumbStart + l.ThumbSize)
                return HitPart.TrackMax;
            return HitPart.Thumb;
        }

        #endregion

        #region Painting

        private IiGControlPaint GetControlPaint(iGControlPaintFunctions function)
        {
            // The choice is made per function, so a custom painter may draw the bar while the
            // default one draws the buttons.
            if (fCustomControlPaint != null && (fCustomControlPaint.SupportedFunctions & function) != 0)
                return fCustomControlPaint;
            return fControlPaintStyle.ControlPaint;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The bar paints all of itself in OnPaint. Only a suppressed bar lets the base
            // class draw its transparent background, which shows the parent.
            if (fSuppressOnPaint)
                base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!fSuppressOnPaint)
                PaintTo(e.Graphics, 0, 0);
            base.OnPaint(e);
        }

        private iGControlState GetPartState(HitPart part)
        {
            // Locked or disabled parts are drawn disabled whatever the mouse does.
            if (!Enabled || fLocked)
                return iGControlState.Disabled;
            // Like a standard button, a pressed arrow or track looks pressed only while the mouse
            // is over it.
            if (fPressedPart == part)
            {
                // A dragged thumb stays pressed wherever the mouse is.
                if (part == HitPart.Thumb || fHotPart == part)
                    return iGControlState.Pressed;
                return iGControlState.Normal;
            }
            // Nothing is drawn hot while some part is pressed.
            if (fHotTracking && fHotPart == part && fPressedPart == HitPart.None)
                return iGControlState.Hot;
            return iGControlState.Normal;
        }

        private iGControlState GetCustomButtonState(int index)
        {
            // Unlike GetPartState this ignores fLocked, as custom buttons work on a locked bar.
            if (!Enabled)
                return iGControlState.Disabled;
            if (fPressedPart == HitPart.CustomButton && fPressedButton == index)
                return fHotButton == index ? iGControlState.Pressed : iGControlState.Normal;
            if (fHotTracking && fHotButton == index && fPressedPart == HitPart.None)
                return iGControlState.Hot;
            return iGControlState.Normal;
        }

        /// <summary>Whether a part not under the mouse shows that the mouse is over the bar.</summary>
        private bool GetHoverEffect(HitPart part)
        {
            return fHotTracking && fMouseOver && fHotPart != part && Enabled && !fLocked;
        }

        /// <summary>
        /// Draws the whole bar with its top left corner at x, y.
        /// </summary>
        internal void PaintTo(Graphics g, int x, int y)
        {
            IiGControlPaint controlPaint = GetControlPaint(iGControlPaintFunctions.ScrollBar);
            // The painter's back color fills the whole bar first, including any gap the parts
            // leave.
            using (SolidBrush brush = new SolidBrush(controlPaint.ControlsBackColor))
                g.FillRectangle(brush, x, y, Width, Height);

            BarLayout l = GetLayout();
            bool reversed = IsReversed();
            iGScrollBarPart arrowMinPart, arrowMaxPart, thumbPart, lowerTrackPart, upperTrackPart;
            if (fVertical)
            {
                arrowMinPart = iGScrollBarPart.ArrowBtnUp;
                arrowMaxPart = iGScrollBarPart.ArrowBtnDown;
                thumbPart = iGScrollBarPart.ThumbBtnVert;
                lowerTrackPart = iGScrollBarPart.LowerTrackVert;
                upperTrackPart = iGScrollBarPart.UpperTrackVert;
            }
            else
            {
                // In a reversed bar the minimum arrow is at the right, so it gets the
                // right-pointing glyph.
                arrowMinPart = reversed ? iGScrollBarPart.ArrowBtnRight : iGScrollBarPart.ArrowBtnLeft;
                arrowMaxPart = reversed ? iGScrollBarPart.ArrowBtnLeft : iGScrollBarPart.ArrowBtnRight;
                thumbPart = iGScrollBarPart.ThumbBtnHorz;
                lowerTrackPart = iGScrollBarPart.LowerTrackHorz;
                upperTrackPart = iGScrollBarPart.UpperTrackHorz;
            }

            // Without room for arrows neither is drawn.
            if (l.ArrowSize > 0)
            {
                DrawPart(g, controlPaint, x, y, GetPartRect(l.ArrowMinStart, l.ArrowSize), arrowMinPart, HitPart.ArrowMin);
                DrawPart(g, controlPaint, x, y, GetPartRect(l.TrackEnd, l.ArrowSize), arrowMaxPart, HitPart.ArrowMax);
            }
            if (l.TrackEnd > l.TrackStart)
            {
                // With no thumb the whole track is drawn as one lower track, in the TrackMin
                // state.
                if (l.ThumbSize == 0)
                    DrawPart(g, controlPaint, x, y, GetPartRect(l.TrackStart, l.TrackEnd - l.TrackStart), lowerTrackPart, HitPart.TrackMin);
                else
                {
                    int thumbEnd = l.ThumbStart + l.ThumbSize;
                    if (l.ThumbStart > l.TrackStart)
                        DrawPart(g, controlPaint, x, y, GetPartRect(l.TrackStart, l.ThumbStart - l.TrackStart), lowerTrackPart, HitPart.TrackMin);
                    if (l.TrackEnd > thumbEnd)
                        DrawPart(g, controlPaint, x, y, GetPartRect(thumbEnd, l.TrackEnd - thumbEnd), upperTrackPart, HitPart.TrackMax);
                    // The thumb is drawn after the two stretches of track around it.
                    DrawPart(g, controlPaint, x, y, GetPartRect(l.ThumbStart, l.ThumbSize), thumbPart, HitPart.Thumb);
                }
            }

            // Custom buttons come last, in collection order.
            for (int i = 0; i < fCustomButtons.Count; i++)
                DrawCustomButton(g, x, y, l, i);
        }

        private void DrawPart(Graphics g, IiGControlPaint controlPaint, int x, int y, Rectangle r, iGScrollBarPart part, HitPart hitPart)
        {
            controlPaint.DrawScrollBar(g, x + r.X, y + r.Y, r.Width, r.Height, part, GetPartState(hitPart), GetHoverEffect(hitPart));
        }

        private void DrawCustomButton(Graphics g, int x, int y, BarLayout l, int index)
        {
            IiGControlPaint controlPaint = GetControlPaint(iGControlPaintFunctions.ScrollBarCustomButton);
            Rectangle bounds = GetCustomButtonRect(l, index);
            bounds.Offset(x, y);
            iGControlState state = GetCustomButtonState(index);
            // Same rule as GetHoverEffect, but without the lock check, as custom buttons stay
            // active on a locked bar.
            bool hoverEffect = fHotTracking && fMouseOver && fHotButton != index && Enabled;

            // Background: the handler draws it or leaves it to the painter.
            iGScrollBarCustomButtonDrawEventArgs e = new iGScrollBarCustomButtonDrawEventArgs(g, bounds, index, state);
            if (CustomButtonDrawBackground != null)
                CustomButtonDrawBackground(this, e);
            // A handler that sets Handled replaces the painter's background.
            if (!e.Handled)
                controlPaint.DrawScrollBarCustomButton(g, bounds.X, bounds.Y, bounds.Width, bounds.Height, state, hoverEffect);

            // Foreground: inside the painter's indent, shifted when pressed if the painter wants it.
            iGIndent indent = controlPaint.GetScrollBarCustomButtonIndent();
            // The painter's indent shrinks the button bounds to the area for the image.
            Rectangle content = Rectangle.FromLTRB(bounds.Left + indent.fLeft, bounds.Top + indent.fTop,
                bounds.Right - indent.fRight, bounds.Bottom - indent.fBottom);
            if (state == iGControlState.Pressed && controlPaint.OffsetScrollBarCustomButtonImageWhenPressed)
                content.Offset(1, 1);
            // Fresh arguments, so Handled from the background handler does not carry over to the
            // foreground.
            e = new iGScrollBarCustomButtonDrawEventArgs(g, content, index, state);
            if (CustomButtonDrawForeground != null)
                CustomButtonDrawForeground(this, e);
            int imageIndex = fCustomButtons[index].ImageIndex;
            // The image is centered and drawn at its own size, so one larger than the area
            // overflows it: a 16 pixel image in a 13 pixel area starts at (13 - 16) / 2 = -1.
            if (!e.Handled && fImageList != null && imageIndex >= 0 && imageIndex < fImageList.Images.Count)
            {
                Image image = fImageList.Images[imageIndex];
                g.DrawImage(image, content.X + (content.Width - image.Width) / 2,
                    content.Y + (content.Height - image.Height) / 2, image.Width, image.Height);
            }
        }

        #endregion

        #region Mouse

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A second press while one is under way, such as the left button again after a capture
            // loss, is ignored.
            if (fMouseDownLocked || e.Button != MouseButtons.Left || fPressedPart != HitPart.None)
                return;
            if (fSelectable && !fDoNotFocusOnMouseDown && !Focused)
                Focus();
            fMousePos = e.Location;
            int buttonIndex;
            HitPart part = HitTest(e.X, e.Y, out buttonIndex);
            // Setting the hot part before the press makes the pressed part also the hot one, so
            // GetPartState draws it pressed at once.
            SetHot(part, buttonIndex);
            if (part == HitPart.None)
                return;
            if (part == HitPart.CustomButton)
            {
                // A custom button press changes no value; whether it becomes a click is decided on
                // release.
                StartPress(part, buttonIndex);
                if (CustomButtonMouseDown != null)
                    CustomButtonMouseDown(this, new iGScrollBarCustomButtonMouseDownUpEventArgs(buttonIndex, e.Button));
                return;
            }
            // Checked after the custom buttons, which work on a locked bar; the hot part is still
            // updated.
            if (fLocked)
                return;
            if (part == HitPart.Thumb)
            {
                // With the thumb at 86 and the press at 90 the offset is 4.
                fThumbDragOffset = GetPosAlong(e.X, e.Y) - GetLayout().ThumbStart;
                StartPress(part, -1);
                return;
            }
            // The first step happens at the press; the timer repeats it.
            StartPress(part, -1);
            DoStep();
            // The first repeat waits longer, as with a held key.
            fRepeatTimer = new Timer();
            fRepeatTimer.Interval = cRepeatFirstDelay;
            fRepeatTimer.Tick += RepeatTimer_Tick;
            fRepeatTimer.Start();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            fMousePos = e.Location;
            if (!fMouseOver)
                fMouseOver = true;
            int buttonIndex;
            // Hit testing goes on while the mouse is captured, so fHotPart shows whether the mouse
            // is still over the pressed part, which the repeat timer checks.
            HitPart part = HitTest(e.X, e.Y, out buttonIndex);
            SetHot(part, buttonIndex);
            if (fPressedPart == HitPart.Thumb)
                DragThumb(e.X, e.Y);
            // Raised only while the mouse is over a button, with the hovered button's index.
            if (fHotPart == HitPart.CustomButton && CustomButtonMouseMove != null)
                CustomButtonMouseMove(this, new iGScrollBarCustomButtonMouseMoveEventArgs(fHotButton, e.X, e.Y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left || fPressedPart == HitPart.None)
                return;
            fMousePos = e.Location;
            int buttonIndex;
            HitPart part = HitTest(e.X, e.Y, out buttonIndex);
            SetHot(part, buttonIndex);
            // Copied because EndPress resets the press state before the events are raised.
            HitPart pressedPart = fPressedPart;
            int pressedButton = fPressedButton;
            EndPress();
            if (pressedPart == HitPart.CustomButton)
            {
                if (CustomButtonMouseUp != null)
                    CustomButtonMouseUp(this, new iGScrollBarCustomButtonMouseDownUpEventArgs(pressedButton, e.Button));
                // A click needs the release over the button that was pressed.
                if (part == HitPart.CustomButton && buttonIndex == pressedButton && CustomButtonClick != null)
                    CustomButtonClick(this, new iGScrollBarCustomButtonClickEventArgs(pressedButton));
            }
            else if (pressedPart == HitPart.Thumb)
            {
                // On release of the thumb the final value is both the old and the new value of
                // both events.
                OnScroll(new iGScrollEventArgs(ScrollEventType.ThumbPosition, fValue, fValue));
                OnScroll(new iGScrollEventArgs(ScrollEventType.EndScroll, fValue, fValue));
            }
            else
                OnScroll(new iGScrollEventArgs(ScrollEventType.EndScroll, fValue, fValue));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            fMouseOver = false;
            // A pressed part keeps its hot state until the release, because the mouse is
            // captured.
            if (fPressedPart == HitPart.None)
                SetHot(HitPart.None, -1);
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            // Capture taken away while the button is still down ends the press without a click.
            if (fSomePressed && !Capture && (Control.MouseButtons & MouseButtons.Left) != 0)
            {
                EndPress();
                SetHot(HitPart.None, -1);
            }
            base.OnMouseCaptureChanged(e);
        }

        private void StartPress(HitPart part, int buttonIndex)
        {
            fPressedPart = part;
            fPressedButton = buttonIndex;
            fSomePressed = true;
            // Capture makes moves and the release outside the bar still come to it.
            Capture = true;
            Invalidate();
        }

        private void EndPress()
        {
            // The timer stops first, so no step follows the end of a press.
            StopRepeatTimer();
            fPressedPart = HitPart.None;
            fPressedButton = -1;
            // Cleared before the capture is released, so the capture change this causes does not
            // end the press a second time.
            fSomePressed = false;
            if (Capture)
                Capture = false;
            Invalidate();
        }

        private void StopRepeatTimer()
        {
            if (fRepeatTimer != null)
            {
                fRepeatTimer.Stop();
                fRepeatTimer.Dispose();
                fRepeatTimer = null;
            }
        }

        /// <summary>
        /// Updates the part under the mouse, with the enter and leave events of custom buttons and
        /// their tool tips.
        /// </summary>
        private void SetHot(HitPart part, int buttonIndex)
        {
            // No change means no events and no repaint.
            if (part == fHotPart && buttonIndex == fHotButton)
                return;
            int oldButton = fHotButton;
            fHotPart = part;
            fHotButton = buttonIndex;
            // The leave of the old button is raised before the enter of the new one, and its tool
            // tip text is cleared.
            if (oldButton >= 0)
            {
                if (CustomButtonMouseLeave != null)
                    CustomButtonMouseLeave(this, new iGScrollBarCustomButtonMouseEnterLeaveEventArgs(oldButton));
                if (fToolTip != null)
                    fToolTip.SetToolTip(this, null);
            }
            if (buttonIndex >= 0)
            {
                if (CustomButtonMouseEnter != null)
                    CustomButtonMouseEnter(this, new iGScrollBarCustomButtonMouseEnterLeaveEventArgs(buttonIndex));
                string toolTipText = fCustomButtons[buttonIndex].ToolTipText;
                // A button without text leaves the tool tip empty, and the tool tip is only
                // created for one with text.
                if (!string.IsNullOrEmpty(toolTipText))
                {
                    if (fToolTip == null)
                        fToolTip = new ToolTip();
                    fToolTip.SetToolTip(this, toolTipText);
                }
            }
            Invalidate();
        }

        /// <summary>One step of a pressed arrow or track part.</summary>
        private void DoStep()
        {
            // Only arrow and track parts step; any other pressed part leaves the value alone.
            switch (fPressedPart)
            {
                case HitPart.ArrowMin:
                    SetValueByUser(fValue - fSmallChange, ScrollEventType.SmallDecrement);
                    break;
                case HitPart.ArrowMax:
                    SetValueByUser(fValue + fSmallChange, ScrollEventType.SmallIncrement);
                    break;
                case HitPart.TrackMin:
                    SetValueByUser(fValue - fLargeChange, ScrollEventType.LargeDecrement);
                    break;
                case HitPart.TrackMax:
                    SetValueByUser(fValue + fLargeChange, ScrollEventType.LargeIncrement);
                    break;
            }
            // The thumb has moved, so the part under a still mouse may have changed; a track
            // press stops repeating once the thumb reaches the mouse.
            int buttonIndex;
            // After a track step the thumb may come under the mouse; the hot part then differs
            // from the pressed one and the repeat timer stops stepping.
            HitPart part = HitTest(fMousePos.X, fMousePos.Y, out buttonIndex);
            SetHot(part, buttonIndex);
        }

        private void RepeatTimer_Tick(object sender, EventArgs e)
        {
            // A tick after the timer was stopped and dropped does nothing.
            if (fRepeatTimer == null)
                return;
            fRepeatTimer.Interval = cRepeatDelay;
            // Steps wait while the mouse is off the pressed part and go on if it comes back.
            if (fHotPart == fPressedPart)
                DoStep();
        }

        private void DragThumb(int x, int y)
        {
            BarLayout l = GetLayout();
            // The free travel of the thumb; with a 115 pixel track and an 11 pixel thumb it is
            // 104.
            int range = (l.TrackEnd - l.TrackStart) - l.ThumbSize;
            // No dragging when the thumb fills the track or there is no thumb.
            if (range <= 0)
                return;
            int thumbStart = GetPosAlong(x, y) - fThumbDragOffset - l.TrackStart;
            thumbStart = Math.Max(0, Math.Min(range, thumbStart));
            // Rounded to nearest: with the mouse at 120, offset 4 and track start 34, thumbStart
            // is 82, and (82 * 90 + 52) / 104 gives 71.
            int value = (int)(((long)thumbStart * GetMaxValue() + range / 2) / range);
            // Moves that keep the same value raise no ThumbTrack.
            if (value != fValue)
                SetValueByUser(value, ScrollEventType.ThumbTrack);
        }

        #endregion

        /// <summary>Called by the custom button collection when its buttons change.</summary>
        internal void OnCustomButtonsChanged()
        {
            // Button indices may have shifted, so a custom button press is ended and the hot part
            // reset rather than left pointing at another button.
            if (fPressedPart == HitPart.CustomButton)
                EndPress();
            SetHot(HitPart.None, -1);
            Invalidate();
        }
    }

    /// <summary>The vertical scroll bar of the grid.</summary>
    internal class iGVScrollBar : iGScrollBarBase
    {
        /// <summary>
        /// A vertical bar.
        /// </summary>
        public iGVScrollBar(bool selectable, bool doNotFocusOnMouseDown, bool hotTracking)
            : base(true, selectable, doNotFocusOnMouseDown, hotTracking)
        {
        }
    }

    /// <summary>The horizontal scroll bar of the grid.</summary>
    internal class iGHScrollBar : iGScrollBarBase
    {
        /// <summary>
        /// A horizontal bar, the only kind that is reversed in right-to-left layout.
        /// </summary>
        public iGHScrollBar(bool selectable, bool doNotFocusOnMouseDown, bool hotTracking)
            : base(false, selectable, doNotFocusOnMouseDown, hotTracking)
        {
        }
    }
}
