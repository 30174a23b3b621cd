/*
 * Row header, row resizing and scroll bar members of the grid, plus the public event declarations
 * for column header, footer, cell and row header mouse actions. Row header geometry is worked out
 * from the combined cells and row header rectangle and the control width, and is mirrored when
 * RightToLeft is Yes. Each Do* helper builds an event-args object, raises the matching event
 * through a protected virtual On* method, and hands back whatever the handlers left in the args.
 * The scroll bar code creates both bars, hides them, wires their handlers and adds them as child
 * controls. Later, the visibility helpers decide from content and client sizes whether each bar
 * appears.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace EvteRio.Windows.iGridLib {

  public partial class iGrid {

    #region RowHeader

    /// <summary>
    /// Only stores and returns fImmediateRowResizing. The DefaultValue of true matters to the
    /// designer, which writes the property into generated code only when it differs from that
    /// value.
    /// </summary>
    [Category("Behavior")]
    [Description("Determines whether a row should be resized immediately as the user is dragging the edge of the row's header.")]
    [DefaultValue(true)]
    public bool ImmediateRowResizing {
      get { return fImmediateRowResizing; }
      set { fImmediateRowResizing = value; }
    }
    #endregion

    # region FUNCTION:iGrid----RowResize

    /// <summary>
    /// Plain accessor over fRowResizeMode. Because of the DefaultValue attribute, the designer
    /// serializes only values other than iGRowResizeMode.RowHdr.
    /// </summary>
    [DefaultValue(iGRowResizeMode.RowHdr)]
    [Description("Determines the areas of the grid where rows can be resized with the mouse.")]
    [Category("Behavior")]
    public iGRowResizeMode RowResizeMode {
      get { return fRowResizeMode; }
      set { fRowResizeMode = value; }
    }

    # endregion

    #region FUNCTION:iGrid----ColHeaderMouse

    /// <summary>
    /// The column header click and mouse events declared below are only declared in this part of
    /// the class; they are raised from code elsewhere in the grid.
    /// </summary>
    [Category("Column Header Action")]
    [Description("Occurs when a column header is clicked.")]
    public event iGColHdrClickEventHandler ColHdrClick;

    [Category("Column Header Action")]
    [Description("Occurs when a column header is double-clicked.")]
    public event iGColHdrDoubleClickEventHandler ColHdrDoubleClick;

    /// <summary>
    /// Its description says a handler can stop both sorting and the pressed look of the header, so
    /// it has to be raised before either of those takes place.
    /// </summary>
    [Category("Column Header Mouse")]
    [Description("Occurs when the mouse pointer is over a column header and a mouse button is pressed. Using this event you can prohibit sorting of a column and indication of the pressed state of the column's header.")]
    public event iGColHdrMouseDownEventHandler ColHdrMouseDown;

    [Category("Column Header Mouse")]
    [Description("Occurs when the mouse pointer is over a column header and a mouse button is released.")]
    public event iGColHdrMouseUpEventHandler ColHdrMouseUp;

    [Category("Column Header Mouse")]
    [Description("Occurs when the mouse pointer enters a column header.")]
    public event iGColHdrMouseEnterLeaveEventHandler ColHdrMouseEnter;

    [Category("Column Header Mouse")]
    [Description("Occurs when the mouse pointer leaves a column header.")]
    public event iGColHdrMouseEnterLeaveEventHandler ColHdrMouseLeave;

    [Category("Column Header Mouse")]
    [Description("Occurs when the mouse pointer moves over a column header.")]
    public event iGColHdrMouseMoveEventHandler ColHdrMouseMove;

    [Category("Column Header Action")]
    [Description("Occurs when the divider of a column header is double-clicked. The default action is adjusting of the column's width.")]
    public event iGColDividerDoubleClickEventHandler ColDividerDoubleClick;
    #endregion

    #region FUNCTION:iGrid----ColResize

    /// <summary>
    /// The three width events share iGColWidthEventHandler. They differ only in when they are
    /// raised during a resize: at the start, repeatedly while dragging, and at the end.
    /// </summary>
    [Category("Columns")]
    [Description("Occurs when the user starts column resizing.")]
    public event iGColWidthEventHandler ColWidthStartChange;

    [Category("Columns")]
    [Description("Occurs when the user has finished column resizing.")]
    public event iGColWidthEventHandler ColWidthEndChange;

    [Category("Columns")]
    [Description("Occurs while the user resizes a column.")]
    public event iGColWidthEventHandler ColWidthChanging;
    #endregion

    #region FUNCTION:iGrid----ColReorder

    [Category("Column Header Action")]
    [Description("Occurs when the user starts to drag a column header.")]
    public event iGColHdrStartDragEventHandler ColHdrStartDrag;

    [Category("Column Header Action")]
    [Description("Occurs when column header dragging has been finished. The default action is column grouping or moving.")]
    public event iGColHdrEndDragEventHandler ColHdrEndDrag;

    /// <summary>
    /// ColHdrDragging uses the same handler type as ColHdrEndDrag, so handlers for the in-progress
    /// drag and the finished drag receive the same kind of arguments.
    /// </summary>
    [Category("Column Header Action")]
    [Description("Occurs while dragging a column header. Use this event to limit legal positions of the column.")]
    public event iGColHdrEndDragEventHandler ColHdrDragging;

#endregion

    #region FUNCTION:iGrid----ColHdrXButton

    [Category("Column Header Action")]
    [Description("Occurs when the user clicks the x-button in a column header.")]
    public event iGColHdrXButtonClickEventHandler ColHdrXButtonClick;

    #endregion

    #region FUNCTION:iGrid----FooterMouse

    /// <summary>
    /// The footer cell mouse events mirror the cell and header mouse events, each with its own
    /// handler type.
    /// </summary>
    [Category("Footer Mouse")]
    [Description("Occurs when the mouse pointer moves over a footer cell.")]
    public event iGFooterCellMouseMoveEventHandler FooterCellMouseMove;

    [Category("Footer Mouse")]
    [Description("Occurs when the mouse pointer is over a footer cell and a mouse button is pressed.")]
    public event iGFooterCellMouseDownEventHandler FooterCellMouseDown;

    [Category("Footer Mouse")]
    [Description("Occurs when the mouse pointer is over a footer cell and a mouse button is released.")]
    public event iGFooterCellMouseUpEventHandler FooterCellMouseUp;

    [Category("Footer Mouse")]
    [Description("Occurs when the mouse pointer enters a footer cell.")]
    public event iGFooterCellMouseEnterLeaveEventHandler FooterCellMouseEnter;

    [Category("Footer Mouse")]
    [Description("Occurs when the mouse pointer leaves a footer cell.")]
    public event iGFooterCellMouseEnterLeaveEventHandler FooterCellMouseLeave;
    #endregion

    #region FUNCTION:iGrid----FooterAction

    [Category("Footer Cell Action")]
    [Description("Occurs when a footer cell is clicked.")]
    public event iGFooterCellClickEventHandler FooterCellClick;

    [Category("Footer Cell Action")]
    [Description("Occurs when a footer cell is double-clicked.")]
    public event iGFooterCellDoubleClickEventHandler FooterCellDoubleClick;
    #endregion

    #region FUNCTION:iGrid----CellMouse

    /// <summary>
    /// The cell mouse events are split between the "Cell Mouse" and "Cell Action" designer
    /// categories, and CellMouseMove sits among the action events here.
    /// </summary>
    [Category("Cell Mouse")]
    [Description("Occurs when the mouse pointer is over a cell and a mouse button is pressed.")]
    public event iGCellMouseDownEventHandler CellMouseDown;

    [Category("Cell Mouse")]
    [Description("Occurs when the mouse pointer is over a cell and a mouse button is released.")]
    public event iGCellMouseUpEventHandler CellMouseUp;

    [Category("Cell Mouse")]
    [Description("Occurs when the mouse pointer enters a cell.")]
    public event iGCellMouseEnterLeaveEventHandler CellMouseEnter;

    [Category("Cell Mouse")]
    [Description("Occurs when the mouse pointer leaves a cell.")]
    public event iGCellMouseEnterLeaveEventHandler CellMouseLeave;
    #endregion

    #region FUNCTION:iGrid----CellAction

    [Category("Cell Action")]
    [Description("Occurs when a cell is double-clicked.")]
    public event iGCellDoubleClickEventHandler CellDoubleClick;

    [Category("Cell Action")]
    [Description("Occurs when a cell is clicked.")]
    public event iGCellClickEventHandler CellClick;

    [Category("Cell Mouse")]
    [Description("Occurs when the mouse pointer moves over a cell.")]
    public event iGCellMouseMoveEventHandler CellMouseMove;

    [Category("Cell Action")]
    [Description("Occurs when the ellipsis button in a cell is clicked.")]
    public event iGEllipsisButtonClickEventHandler CellEllipsisButtonClick;

    #endregion

    #region FUNCTION:iGrid----RowHeaderMouse
    /// <summary>
    /// The row header mouse events follow the same enter, leave, down, up and move set as the
    /// column header events.
    /// </summary>
    [Category("Row Header Mouse")]
    [Description("Occurs when the mouse pointer is over a row header and a mouse button is pressed.")]
    public event iGRowHdrMouseDownEventHandler RowHdrMouseDown;

    [Category("Row Header Mouse")]
    [Description("Occurs when the mouse pointer is over a row header and a mouse button is released.")]
    public event iGRowHdrMouseUpEventHandler RowHdrMouseUp;

    [Category("Row Header Mouse")]
    [Description("Occurs when the mouse pointer enters a row header.")]
    public event iGRowHdrMouseEnterLeaveEventHandler RowHdrMouseEnter;

    [Category("Row Header Mouse")]
    [Description("Occurs when the mouse pointer leaves a row header.")]
    public event iGRowHdrMouseEnterLeaveEventHandler RowHdrMouseLeave;
    #endregion

    #region FUNCTION:iGrid----RowHeaderAction

    [Category("Row Header Action")]
    [Description("Occurs when a row header is double-clicked.")]
    public event iGRowHdrDoubleClickEventHandler RowHdrDoubleClick;

    [Category("Row Header Action")]
    [Description("Occurs when a row header is clicked.")]
    public event iGRowHdrClickEventHandler RowHdrClick;

    [Category("Row Header Mouse")]
    [Description("Occurs when the mouse pointer moves over a row header.")]
    public event iGRowHdrMouseMoveEventHandler RowHdrMouseMove;

    #endregion

    #region FUNCTION:iGrid----RowResize

    /// <summary>
    /// Per its description, handlers of this event can refuse resizing of single rows and set their
    /// minimum and maximum heights, so it comes before RowHeightStartChange.
    /// </summary>
    [Category("Rows")]
    [Description("Occurs when the mouse pointer is near a row edge. This event allows you to prohibit resizing separate rows as well as set their minimal and maximal heights.")]
    public event iGRequestRowResizeEventHandler RequestRowResize;

    [Category("Rows")]
    [Description("Occurs when the user starts resizing a row.")]
    public event iGRowHeightEventHandler RowHeightStartChange;

    [Category("Rows")]
    [Description("Occurs when the user has finished resizing a row.")]
    public event iGRowHeightEventHandler RowHeightEndChange;

    [Category("Rows")]
    [Description("Occurs while the user resizes a row.")]
    public event iGRowHeightEventHandler RowHeightChanging;

#endregion

    #region FUNCTION:iGrid----RowHeaderAction

    /// <summary>
    /// This is the row counterpart of ColDividerDoubleClick, raised when a row divider is
    /// double-clicked.
    /// </summary>
    [Category("Row Header Action")]
    [Description("Occurs when the divider of a row is double-clicked. The default action is adjusting of the rows's width.")]
    public event iGRowDividerDoubleClickEventHandler RowDividerDoubleClick;

    #endregion

    #region RowHeader

    /// <summary>
    /// Only the row of the current cell gets a glyph: Editing while IsEditing is true, otherwise
    /// CurRow. For example, with the current cell in row 3 and editing active, row 3 yields Editing
    /// and row 4 yields None.
    /// </summary>
    internal iGRowHdrGlyph GetRowHdrGlyph(int rowIndex) {
      return ((fCurCell.RowIndex == rowIndex) ?
              ((IsEditing) ? iGRowHdrGlyph.Editing : iGRowHdrGlyph.CurRow) :
              iGRowHdrGlyph.None);
    }

    /// <summary>
    /// Draws the row header glyph of a specified glyph type.
    /// </summary>
    /// <param name="g">The Graphics object.</param>
    /// <param name="glyph">The glyph to draw.</param>
    /// <param name="glyphAreaX">The X coordinate of the row header glyph area.</param>
    /// <param name="glyphAreaY">The Y coordinate of the row header glyph area.</param>
    /// <param name="glyphAreaWidth">The row header glyph area width.</param>
    /// <param name="glyphAreaHeight">The row header glyph area height.</param>
    public void DrawRowHdrGlyph(System.Drawing.Graphics g, iGRowHdrGlyph glyph, int glyphAreaX, int glyphAreaY, int glyphAreaWidth, int glyphAreaHeight) {
      // The work is passed to fRowHeader. The mirroring flag is true only for RightToLeft.Yes, so
      // both No and Inherit draw the glyph left to right.
      fRowHeader.DrawRowHdrGlyph(g, glyph, glyphAreaX, glyphAreaY, glyphAreaWidth, glyphAreaHeight, RightToLeft == RightToLeft.Yes);
    }

    /// <summary>
    /// Gets the bounds of the row header area in the grid.
    /// </summary>
    internal Rectangle GetRowHeaderAreaBounds() {
      // With a hidden row header, callers get Rectangle.Empty instead of a zero-width strip at
      // some position.
      if (!fRowHeader.Visible) return Rectangle.Empty;

      // This starts from the rectangle that covers both the cells and the row header, and then
      // narrows it to the header column alone.
      Rectangle rc = GetCellsAndRowHeaderAreaBounds(true);

      if (RightToLeft == RightToLeft.Yes) {
        // In right-to-left layout the header sits at the right end of the area. For example, with
        // X=2 and Width=300 (Right=302) and an effective width of 40, X becomes 262, so the header
        // covers 262 to 302.
        rc.X = rc.Right - fRowHeader.EffectiveWidth();
      }

      // The width has to be set after X. The right-to-left branch reads rc.Right from the full
      // area width; narrowing first would move Right and put the header in the wrong place.
      rc.Width = fRowHeader.EffectiveWidth();

      return rc;
    }

    /// <summary>
    /// Finds the X coordinate of the left of the row header area.
    /// </summary>
    internal int GetRowHeaderAreaLeft() {
      // Reads the control's RightToLeft setting and passes true only for RightToLeft.Yes.
      return GetRowHeaderAreaLeft(RightToLeft == RightToLeft.Yes);
    }

    private int GetRowHeaderAreaLeft(bool rightToLeft) {
      int left = GetRowHeaderAreaLeft_NoRightToLeft();

      if (rightToLeft) {
        // The left position is mirrored across the whole control width. For example, with Width
        // 500, a border of 2 and a header width of 40, left becomes 500 - 2 - 40 = 458, so the
        // header ends at 498 and leaves the right border clear.
        left = Width - left - fRowHeader.EffectiveWidth();
      }

      return left;
    }

    private int GetRowHeaderAreaLeft_NoRightToLeft() {
      // Without mirroring, the row header starts right after the left border, so its left edge
      // equals the effective border width.
      return GetEffectiveBorderWidth();
    }

    /// Determines whether the RowHeader should be serialized.
    private bool ShouldSerializeRowHeader() {
      // Found by the designer through the ShouldSerialize<PropertyName> naming convention.
      // iGSerializeManager decides whether the RowHeader content needs to be written out.
      return iGInternalInfrastructure.iGSerializeManager.ShouldSerialize(RowHeader);
    }

    /// Resets the RowHeader values to default.
    private void ResetRowHeader() {
      // Found by the designer through the Reset<PropertyName> naming convention, so "Reset" in the
      // property grid hands RowHeader to iGSerializeManager.Reset.
      iGInternalInfrastructure.iGSerializeManager.Reset(RowHeader);
    }

    /// <summary>
    /// The incoming color goes into the args. If no handler changes it, that same color comes back,
    /// so the caller's computed color is the default.
    /// </summary>
    internal Color DoRowHdrDynamicBackColor(int rowIndex, iGControlState state, bool selected, Color color) {
      iGRowHdrDynamicColorEventArgs args = new iGRowHdrDynamicColorEventArgs(rowIndex, state, selected, color);
      OnRowHdrDynamicBackColor(args);
      return args.Color;
    }

    /// <summary>
    /// The result is the DoDefault value of the args after all handlers have run. This lets
    /// handlers that paint the background themselves signal it through that flag.
    /// </summary>
    internal bool DoCustomDrawRowHdrBackground(int rowIndex, System.Drawing.Graphics g, Rectangle bounds, iGControlState state, bool selected) {
      iGCustomDrawRowHdrBackgroundEventArgs args = new iGCustomDrawRowHdrBackgroundEventArgs(rowIndex, g, bounds, state, selected);
      OnCustomDrawRowHdrBackground(args);

      return args.DoDefault;
    }

    internal bool DoCustomDrawRowHdrForeground(int rowIndex, System.Drawing.Graphics g, Rectangle glyphAreaBounds, Rectangle customAreaBounds, iGControlState state, bool selected) {
      // Both the glyph area and the custom area are passed to handlers, so a handler can draw in
      // either one. DoDefault after the handlers is returned exactly as in the background case.
      iGCustomDrawRowHdrForegroundEventArgs args = new iGCustomDrawRowHdrForegroundEventArgs(rowIndex, g, glyphAreaBounds, 
        customAreaBounds, state, selected);
      OnCustomDrawRowHdrForeground(args);

      return args.DoDefault;
    }

    internal void DoCustomDrawRowHdrGetWidth(int rowIndex, System.Drawing.Graphics g, ref int glyphAreaWidth, 
      out int customAreaWidth, out bool includeIndents) {
      // glyphAreaWidth goes into the args as input and is read back, so handlers can enlarge or
      // shrink it. customAreaWidth and includeIndents are always taken from the args, so their
      // values without handlers are whatever the args object starts with.
      iGCustomDrawRowHdrGetWidthEventArgs args = new iGCustomDrawRowHdrGetWidthEventArgs(rowIndex, g, glyphAreaWidth);
      OnCustomDrawRowHdrGetWidth(args);
      glyphAreaWidth = args.GlyphAreaWidth;
      customAreaWidth = args.CustomAreaWidth;
      includeIndents = args.IncludeIndents;
    }

    internal void DoCustomDrawRowHdrGetHeight(int rowIndex, System.Drawing.Graphics g, ref int glyphAreaHeight,
      out int customAreaHeight, out bool includeIndents) {
      // This is the height counterpart of the width request. The incoming glyphAreaHeight can be
      // changed by handlers, and customAreaHeight and includeIndents are read from the args after
      // the event.
      iGCustomDrawRowHdrGetHeightEventArgs args = new iGCustomDrawRowHdrGetHeightEventArgs(rowIndex, g, glyphAreaHeight);
      OnCustomDrawRowHdrGetHeight(args);
      glyphAreaHeight = args.GlyphAreaHeight;
      customAreaHeight = args.CustomAreaHeight;
      includeIndents = args.IncludeIndents;
    }

    /// <summary>
    /// Called when the background color of a row header is determined while drawing.
    /// </summary>
    /// <param name="e">An iGRowHdrDynamicColorEventArgs that contains event data.</param>
    protected virtual void OnRowHdrDynamicBackColor(iGRowHdrDynamicColorEventArgs e) {
      // This is the standard protected virtual On* pattern. An override that skips the base call
      // stops RowHdrDynamicBackColor from reaching subscribers, and the color left in the args
      // still becomes the result of DoRowHdrDynamicBackColor.
      if (RowHdrDynamicBackColor != null) {
        RowHdrDynamicBackColor(this, e);
      }
    }

    /// <summary>
    /// Called when the background of a row header is redrawn.
    /// </summary>
    /// <param name="e">A iGCustomDrawRowHdrBackgroundEventArgs that contains event data.</param>
    protected virtual void OnCustomDrawRowHdrBackground(iGCustomDrawRowHdrBackgroundEventArgs e) {
      // Without subscribers, the args reach DoCustomDrawRowHdrBackground unchanged, so the
      // returned DoDefault is the one set when the args object was created.
      if (CustomDrawRowHdrBackground != null) {
        CustomDrawRowHdrBackground(this, e);
      }
    }

    /// <summary>
    /// Called when the foreground of a custom draw row header is redrawn.
    /// </summary>
    /// <param name="e">A iGCustomDrawRowHdrForegroundEventArgs that contains event data.</param>
    protected virtual void OnCustomDrawRowHdrForeground(iGCustomDrawRowHdrForegroundEventArgs e) {
      // An override here can paint the foreground itself and set DoDefault on the args, which then
      // becomes the return value of DoCustomDrawRowHdrForeground.
      if (CustomDrawRowHdrForeground != null) {
        CustomDrawRowHdrForeground(this, e);
      }
    }

    /// <summary>
    /// Called while row header width auto adjusting to adjust to a custom draw row header.
    /// </summary>
    /// <param name="e">A iGCustomDrawRowHdrGetWidthEventArgs that contains event data.</param>
    protected virtual void OnCustomDrawRowHdrGetWidth(iGCustomDrawRowHdrGetWidthEventArgs e) {
      // Used while the row header width is being auto-adjusted. The widths the handlers leave in
      // the args are copied back out by DoCustomDrawRowHdrGetWidth.
      if (CustomDrawRowHdrGetWidth != null) {
        CustomDrawRowHdrGetWidth(this, e);
      }
    }

    /// <summary>
    /// Called while row height auto adjusting to adjust to a custom draw row header.
    /// </summary>
    /// <param name="e">A iGCustomDrawRowHdrGetHeightEventArgs that contains event data.</param>
    protected virtual void OnCustomDrawRowHdrGetHeight(iGCustomDrawRowHdrGetHeightEventArgs e) {
      // Used while row heights are being auto-adjusted. The heights and includeIndents left in the
      // args are copied back by DoCustomDrawRowHdrGetHeight.
      if (CustomDrawRowHdrGetHeight != null) {
        CustomDrawRowHdrGetHeight(this, e);
      }
    }
    #endregion

    #region RowHeader

    /// <summary>
    /// The property has only a getter, so the grid keeps ownership of fRowHeader. With Content
    /// serialization visibility, the designer writes the header's own properties instead of
    /// assigning a new object, and ShouldSerializeRowHeader/ResetRowHeader control that output.
    /// </summary>
    [TypeConverter("EvteRio.Windows.iGridLib.Design.iGExpandableTypeConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("iGrid Areas")]
    [Description("Exposes the set of properties which allow you to set up the row header.")]
    public iGRowHeader RowHeader {
      get { return fRowHeader; }
    }

    #endregion

    #region RowHeader

    /// <summary>
    /// The five row header appearance events below are raised only through the On* methods above,
    /// which the internal Do* helpers call while drawing or measuring.
    /// </summary>
    [Category("Row Header Appearance")]
    [Description("Occurs when the grid determines the background color of a row header while drawing. Allows you to adjust the background color dynamically.")]
    public event iGRowHdrDynamicColorEventHandler RowHdrDynamicBackColor;

    [Category("Row Header Appearance")]
    [Description("Occurs when the background of a row header is redrawn.")]
    public event iGCustomDrawRowHdrBackgroundEventHandler CustomDrawRowHdrBackground;

    [Category("Row Header Appearance")]
    [Description("Occurs when the background of a row header is redrawn.")]
    public event iGCustomDrawRowHdrForegroundEventHandler CustomDrawRowHdrForeground;

    [Category("Row Header Appearance")]
    [Description("Occurs when the grid requires the width necessary to display all the contents of a custom draw row header entirely (occurs while row header width adjusting).")]
    public event iGCustomDrawRowHdrGetWidthEventHandler CustomDrawRowHdrGetWidth;

    [Category("Row Header Appearance")]
    [Description("Occurs when the grid requires the height necessary to display all the contents of a custom draw row header entirely (occurs while row height adjusting).")]
    public event iGCustomDrawRowHdrGetHeightEventHandler CustomDrawRowHdrGetHeight;
    #endregion

    #region ScrollBars

    // I N I T I A L I Z E  S C R O L L  B A R S
    private void InitializeScrollBars() {
      // Each bar is hidden before its handlers are attached. The value, maximum and visibility
      // changes made during hiding therefore do not reach the grid's own scroll bar handlers;
      // OnVScrollBarVisibleChanged can still fire through SetVScrollBarVisible.
      fVScrollBar = new iGVScrollBar(false, false, true);
      HideVScrollBar();
      // The vertical small change is fixed at 16, while the horizontal bar uses the
      // cDefaultHScrollSmallChange constant.
      fVScrollBar.SmallChange = 16;
      AttachVScrollBarEventHandlers();
      // Adding the bar to Controls makes it a child of the grid, so it is laid out and painted
      // inside the grid and is disposed along with the grid's child controls.
      Controls.Add(fVScrollBar);
      
      fHScrollBar = new iGHScrollBar(false, false, true);
      HideHScrollBar();
      fHScrollBar.SmallChange = cDefaultHScrollSmallChange;
      AttachHScrollBarEventHandlers();
      Controls.Add(fHScrollBar);
    }

    // ATTACH EVENTS
    private void AttachVScrollBarEventHandlers() {
      // Most handlers are specific to the vertical bar. AutoScroll_OnScrollBarMouseDown and
      // AutoScroll_OnScrollBarMouseMove are shared with the horizontal bar, so they get events
      // from both bars.
      fVScrollBar.ValueChanging += new iGScrollBarValueChangingEventHandler(fVScrollBar_ValueChanging);
      fVScrollBar.ValueChanged += new EventHandler(fVScrollBar_ValueChanged);
      fVScrollBar.Invalidated += new InvalidateEventHandler(fVScrollBar_Invalidated);
      fVScrollBar.MouseDown += new MouseEventHandler(AutoScroll_OnScrollBarMouseDown);
      fVScrollBar.MouseMove += new MouseEventHandler(AutoScroll_OnScrollBarMouseMove);

      fVScrollBar.Scroll += new iGScrollEventHandler(fVScrollBar_Scroll);

      fVScrollBar.ThicknessChanged += new EventHandler(fVScrollBar_ThicknessChanged);

      fVScrollBar.CustomButtonClick += new iGScrollBarCustomButtonClickEventHandler(VScrollBar_CustomButtonClick);
      fVScrollBar.CustomButtonDrawBackground += new iGScrollBarCustomButtonDrawEventHandler(VScrollBar_CustomButtonDrawBackground);
      fVScrollBar.CustomButtonDrawForeground += new iGScrollBarCustomButtonDrawEventHandler(VScrollBar_CustomButtonDrawForeground);
      fVScrollBar.CustomButtonMouseDown += new iGScrollBarCustomButtonMouseDownUpEventHandler(VScrollBar_CustomButtonMouseDown);
      fVScrollBar.CustomButtonMouseUp += new iGScrollBarCustomButtonMouseDownUpEventHandler(VScrollBar_CustomButtonMouseUp);
      fVScrollBar.CustomButtonMouseEnter += new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(VScrollBar_CustomButtonMouseEnter);
      fVScrollBar.CustomButtonMouseLeave += new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(VScrollBar_CustomButtonMouseLeave);
      fVScrollBar.CustomButtonMouseMove += new iGScrollBarCustomButtonMouseMoveEventHandler(VScrollBar_CustomButtonMouseMove);
    }

    private void AttachHScrollBarEventHandlers() {
      // The list of subscriptions matches the vertical bar one for one.
      // DetachHScrollBarEventHandlers has to remove exactly this set.
      fHScrollBar.ValueChanging += new iGScrollBarValueChangingEventHandler(fHScrollBar_ValueChanging);
      fHScrollBar.ValueChanged += new EventHandler(fHScrollBar_ValueChanged);
      fHScrollBar.Invalidated += new InvalidateEventHandler(fHScrollBar_Invalidated);
      fHScrollBar.MouseDown += new MouseEventHandler(AutoScroll_OnScrollBarMouseDown);
      fHScrollBar.MouseMove += new MouseEventHandler(AutoScroll_OnScrollBarMouseMove);

      fHScrollBar.Scroll += new iGScrollEventHandler(fHScrollBar_Scroll);

      fHScrollBar.ThicknessChanged += new EventHandler(fHScrollBar_ThicknessChanged);

      fHScrollBar.CustomButtonClick += new iGScrollBarCustomButtonClickEventHandler(HScrollBar_CustomButtonClick);
      fHScrollBar.CustomButtonDrawBackground += new iGScrollBarCustomButtonDrawEventHandler(HScrollBar_CustomButtonDrawBackground);
      fHScrollBar.CustomButtonDrawForeground += new iGScrollBarCustomButtonDrawEventHandler(HScrollBar_CustomButtonDrawForeground);
      fHScrollBar.CustomButtonMouseDown += new iGScrollBarCustomButtonMouseDownUpEventHandler(HScrollBar_CustomButtonMouseDown);
      fHScrollBar.CustomButtonMouseUp += new iGScrollBarCustomButtonMouseDownUpEventHandler(HScrollBar_CustomButtonMouseUp);
      fHScrollBar.CustomButtonMouseEnter += new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(HScrollBar_CustomButtonMouseEnter);
      fHScrollBar.CustomButtonMouseLeave += new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(HScrollBar_CustomButtonMouseLeave);
      fHScrollBar.CustomButtonMouseMove += new iGScrollBarCustomButtonMouseMoveEventHandler(HScrollBar_CustomButtonMouseMove);
    }

    // D E T A C H  E V E N T S
    private void DetachVScrollBarEventHandlers() {
      // Removing a freshly created delegate works because delegate equality compares target and
      // method. Every += in AttachVScrollBarEventHandlers needs a matching -= here, or the grid
      // stays subscribed to the bar.
      fVScrollBar.ValueChanging -= new iGScrollBarValueChangingEventHandler(fVScrollBar_ValueChanging);
      fVScrollBar.ValueChanged -= new EventHandler(fVScrollBar_ValueChanged);
      fVScrollBar.Invalidated -= new InvalidateEventHandler(fVScrollBar_Invalidated);
      fVScrollBar.MouseDown -= new MouseEventHandler(AutoScroll_OnScrollBarMouseDown);
      fVScrollBar.MouseMove -= new MouseEventHandler(AutoScroll_OnScrollBarMouseMove);

      fVScrollBar.Scroll -= new iGScrollEventHandler(fVScrollBar_Scroll);

      fVScrollBar.ThicknessChanged -= new EventHandler(fVScrollBar_ThicknessChanged);

      fVScrollBar.CustomButtonClick -= new iGScrollBarCustomButtonClickEventHandler(VScrollBar_CustomButtonClick);
      fVScrollBar.CustomButtonDrawBackground -= new iGScrollBarCustomButtonDrawEventHandler(VScrollBar_CustomButtonDrawBackground);
      fVScrollBar.CustomButtonDrawForeground -= new iGScrollBarCustomButtonDrawEventHandler(VScrollBar_CustomButtonDrawForeground);
      fVScrollBar.CustomButtonMouseDown -= new iGScrollBarCustomButtonMouseDownUpEventHandler(VScrollBar_CustomButtonMouseDown);
      fVScrollBar.CustomButtonMouseUp -= new iGScrollBarCustomButtonMouseDownUpEventHandler(VScrollBar_CustomButtonMouseUp);
      fVScrollBar.CustomButtonMouseEnter -= new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(VScrollBar_CustomButtonMouseEnter);
      fVScrollBar.CustomButtonMouseLeave -= new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(VScrollBar_CustomButtonMouseLeave);
      fVScrollBar.CustomButtonMouseMove -= new iGScrollBarCustomButtonMouseMoveEventHandler(VScrollBar_CustomButtonMouseMove);
    }

    private void DetachHScrollBarEventHandlers() {
      // This mirrors AttachHScrollBarEventHandlers line for line. Any event added there must be
      // removed here as well.
      fHScrollBar.ValueChanging -= new iGScrollBarValueChangingEventHandler(fHScrollBar_ValueChanging);
      fHScrollBar.ValueChanged -= new EventHandler(fHScrollBar_ValueChanged);
      fHScrollBar.Invalidated -= new InvalidateEventHandler(fHScrollBar_Invalidated);
      fHScrollBar.MouseDown -= new MouseEventHandler(AutoScroll_OnScrollBarMouseDown);
      fHScrollBar.MouseMove -= new MouseEventHandler(AutoScroll_OnScrollBarMouseMove);

      fHScrollBar.Scroll -= new iGScrollEventHandler(fHScrollBar_Scroll);

      fHScrollBar.ThicknessChanged -= new EventHandler(fHScrollBar_ThicknessChanged);

      fHScrollBar.CustomButtonClick -= new iGScrollBarCustomButtonClickEventHandler(HScrollBar_CustomButtonClick);
      fHScrollBar.CustomButtonDrawBackground -= new iGScrollBarCustomButtonDrawEventHandler(HScrollBar_CustomButtonDrawBackground);
      fHScrollBar.CustomButtonDrawForeground -= new iGScrollBarCustomButtonDrawEventHandler(HScrollBar_CustomButtonDrawForeground);
      fHScrollBar.CustomButtonMouseDown -= new iGScrollBarCustomButtonMouseDownUpEventHandler(HScrollBar_CustomButtonMouseDown);
      fHScrollBar.CustomButtonMouseUp -= new iGScrollBarCustomButtonMouseDownUpEventHandler(HScrollBar_CustomButtonMouseUp);
      fHScrollBar.CustomButtonMouseEnter -= new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(HScrollBar_CustomButtonMouseEnter);
      fHScrollBar.CustomButtonMouseLeave -= new iGScrollBarCustomButtonMouseEnterLeaveEventHandler(HScrollBar_CustomButtonMouseLeave);
      fHScrollBar.CustomButtonMouseMove -= new iGScrollBarCustomButtonMouseMoveEventHandler(HScrollBar_CustomButtonMouseMove);
    }


    // H E L P E R S
    private void SetHScrollBarVisible(bool value) {
      // IMPORTANT: Always modify it with a single point function,
      // because there may be a HScrollBarVisibleChanged event occurring.
      if (fHScrollBarVisible != value) {
        // The equality guard means the event is raised only on a real change. The control is
        // updated first and then the cached flag, so handlers of HScrollBarVisibleChanged see both
        // agree. The cache is needed because Control.Visible reads false while a parent is hidden.
        fHScrollBar.Visible = value;
        fHScrollBarVisible = value;
        OnHScrollBarVisibleChanged(EventArgs.Empty);
      }
    }

    private void SetVScrollBarVisible(bool value) {
      // IMPORTANT: Always modify it with a single point function,
      // because there may be a VScrollBarVisibleChanged event occurring.
      if (fVScrollBarVisible != value) {
        // Same order as the horizontal case: control visibility, then cached flag, then
        // OnVScrollBarVisibleChanged. Repeated calls with an unchanged value do nothing.
        fVScrollBar.Visible = value;
        fVScrollBarVisible = value;
        OnVScrollBarVisibleChanged(EventArgs.Empty);
      }
    }

    private void HideHScrollBar() {
      // The bar goes back to position 0 with native window scrolling prohibited, and then its
      // range is set to zero.
      SetHScrollBarValue(0, true);

      fHScrollBar.Maximum = 0;

      // A hidden bar stays on screen only under the Always setting. In that case it shows an empty
      // range, and fAreCellsScrollableHorz is set to false either way.
      SetHScrollBarVisible(fHScrollBarVisibility == iGScrollBarVisibility.Always);

      fAreCellsScrollableHorz = false;
    }

    private void HideVScrollBar() {
      // The vertical path resets through NullViewportFirstRowVars and NullVScrollBar instead of
      // SetVScrollBarValue, and then empties the range and applies the Always rule.
      NullViewportFirstRowVars();

      NullVScrollBar();

      fVScrollBar.Maximum = 0;

      SetVScrollBarVisible(fVScrollBarVisibility == iGScrollBarVisibility.Always);

      fAreCellsScrollableVert = false;
    }

    private void SetHScrollBarValue(int value, bool prohibitNativeScrollWindow) {
      // The flag is stored in a shared field before the value is assigned, so any handler reached
      // from the assignment can read it. It is not reset afterwards and keeps this value until the
      // next call sets it.
      fProhibitNativeScrollWindow = prohibitNativeScrollWindow;
      fHScrollBar.Value = value;
    }

    private void SetVScrollBarValue(int value, bool prohibitNativeScrollWindow) {
      // Uses the same shared fProhibitNativeScrollWindow as the horizontal setter, so the most
      // recent call of either setter decides the flag.
      fProhibitNativeScrollWindow = prohibitNativeScrollWindow;
      fVScrollBar.Value = value;
    }

    private bool IsScrollableVert() {
      // Reports only whether the cells overflow vertically, regardless of whether the bar is
      // enabled.
      return fAreCellsScrollableVert;
    }

    private bool IsScrollableHorz() {
      return fAreCellsScrollableHorz;
    }

    private bool CanScrollVert() {
      // Unlike IsScrollableVert, this also needs the bar to be enabled. For example, content that
      // overflows with a disabled bar gives true from IsScrollableVert but false here.
      return fAreCellsScrollableVert && fVScrollBar.Enabled;
    }

    private bool CanScrollHorz() {
      // Horizontal counterpart: scrolling needs both overflowing cells and an enabled horizontal
      // bar.
      return fAreCellsScrollableHorz && fHScrollBar.Enabled;
    }

    internal void GetScrollBarsVisible(out bool hScrollVisible, out bool vScrollVisible) {
      // While redrawing is off or the grid is hidden, the bars' Visible values may not reflect the
      // layout (Control.Visible reads false when hidden). In that case the answer is computed from
      // sizes instead of read from the controls.
      if (!fRedraw || !Visible) {
        int borderSize = GetEffectiveBorderWidth();

        int width, height, clientWidth, clientHeight;
        GetScrollableCellsAndClientAreaSize(borderSize, out width, out height, out clientWidth, out clientHeight);

        GetScrollBarsVisible(out hScrollVisible, out vScrollVisible, ref clientWidth, ref clientHeight, width, height);
      }
      else {
        hScrollVisible = fHScrollBar.Visible;
        vScrollVisible = fVScrollBar.Visible;
      }
    }

    private void GetScrollBarsVisible(out bool hScrollVisible, out bool vScrollVisible,
                                      ref int clientWidth, ref int clientHeight,
                                      int width, int height) {

      // The first pass compares each content size with the full client size. Each bar that turns
      // out visible then shrinks the other dimension, which can make the other bar necessary.
      hScrollVisible = GetScrollBarVisible(width, clientWidth, fHScrollBarVisibility);
      vScrollVisible = GetScrollBarVisible(height, clientHeight, fVScrollBarVisibility);

      if (hScrollVisible) {
        // The horizontal bar takes height away, so the vertical bar is checked again. For example,
        // content 500x290 in a 480x300 client with 17-pixel bars: the horizontal bar appears, the
        // height becomes 283, and 290 > 283 turns the vertical bar on.
        clientHeight -= fHScrollBar.Height;
        
        vScrollVisible = GetScrollBarVisible(height, clientHeight, fVScrollBarVisibility);
      }
      if (vScrollVisible) {
        // Continuing that example, the width becomes 480 - 17 = 463. The horizontal bar is already
        // visible, so nothing else changes, and the caller gets back a client of 463x283.
        clientWidth -= fVScrollBar.Width;

        if (!hScrollVisible) {
          // Only reached when the vertical bar appeared without a horizontal one. The narrower
          // width may now be smaller than the content width, and a horizontal bar found here
          // reduces the height once more.
          hScrollVisible = GetScrollBarVisible(width, clientWidth, fHScrollBarVisibility);

          if (hScrollVisible) {
            clientHeight -= fHScrollBar.Height;
          }
        }
      }
    }

    /// <summary>
    /// Checks whether the vertical scroll bar would be shown.
    /// </summary>
    /// <param name="headerSize">The height of the header of the grid</param>
    /// <param name="borderSize">The size of one border of the grid</param>
    /// <returns>TRUE if the vertical scroll bar would be shown, or FALSE if not</returns>
    internal bool GetVScrollBarVisible(int headerSize, int borderSize) {
      // Available height is the control height minus the header and both borders; a horizontal bar
      // is not taken into account. For example, with Height 400, header 24 and border 1, the limit
      // is 374, so a fVisibleRowsHeight of 380 shows the bar.
      return GetScrollBarVisible(fVisibleRowsHeight, (Height - headerSize - 2 * borderSize), fVScrollBarVisibility);
    }

    private bool GetScrollBarVisible(int size, int visibleSize,
                                     iGScrollBarVisibility visibility) {
      // Hide always wins and Always forces the bar on. Otherwise the bar appears only when the
      // content is strictly larger, so content exactly equal to the visible size gets no bar.
      return (((size > visibleSize) || (visibility == iGScrollBarVisibility.Always)) && (visibility != iGScrollBarVisibility.Hide));
    }

    private int GetVScrollBarWidth() {
      // Uses the cached fVScrollBarVisible flag, not the control's Visible property, so the result
      // does not depend on whether the grid itself is shown.
      return GetVScrollBarWidth(fVScrollBarVisible);
    }

    private int GetVScrollBarWidth(bool vScrollBarVisible) {
      // Returns 0 for a hidden bar, so callers can subtract the result from a width without
      // checking visibility first.
      if (vScrollBarVisible) {
        return fVScrollBar.Width;
      }

      return 0;
    }
    #endregion
  }
}
