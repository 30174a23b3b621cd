/*
 * Sizes, lays out, hit-tests and paints the small in-cell controls: cell buttons (X, ellipsis and
 * combo), check boxes and tree buttons. Every size comes from one base value,
 * fElemControlBaseSize. That value is either a user override or the cached vertical scroll bar
 * width, and it is scaled per control kind. Layout methods place each control inside the cell
 * contents rectangle and shrink that rectangle so the next control or the text sits beside it.
 * Hit-testing in GetElemControlUnderMouse repeats the same placement order as drawing, so mouse
 * hits match what is painted. Drawing methods choose a visual state from the cell state and the
 * shared fMouseData, raise custom-draw events, and then paint with the plain, custom or section
 * painter.
 */
using System;
using System.Security.Policy;
using System.Windows.Forms;

using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace EvteRio.Windows.iGridLib
{
//************************************************************************
/// <summary>
/// Represents the iGrid grid control. Allows you to display and edit tabular data.
/// </summary>
public partial class iGrid : Control, ISupportInitialize
{
    #region Types

    #region iGSizeableElemControl

    /// <summary>
    /// Kinds of element control whose suggested size is derived from fElemControlBaseSize;
    /// GetElemControlSuggestedSize maps each member to its size.
    /// </summary>
    private enum iGSizeableElemControl
    {
        CellButton,
        CheckBox,
        TreeButton
    }

    #endregion

    #endregion

    #region Appearance

    //*************************************************************************
    ///<summary>
    ///Occurs when the grid requests an auto-complete control for a cell. This event allows you to dynamically attach an auto-complete control to the cell.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the grid requests an auto-complete control for a cell. This event allows you to dynamically attach an auto-complete control to the cell.")]
    public event iGRequestAutoCompleteControlEventHandler RequestAutoCompleteControl;

    //*************************************************************************
    ///<summary>
    ///Occurs right after editing of a text box cell started.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs right after editing of a text box cell started.")]
    public event iGTextBoxEventHandler TextBoxEditStarted;

    //*************************************************************************
    ///<summary>
    ///Occurs when a key is pressed while editing a text box cell.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when a key is pressed while editing a text box cell.")]
    public event iGTextBoxKeyDownEventHandler TextBoxKeyDown;

    //*************************************************************************
    ///<summary>
    ///Occurs when a key is pressed while editing a text box cell.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when a key is pressed while editing a text box cell.")]
    public event iGTextBoxKeyPressEventHandler TextBoxKeyPress;

    //*************************************************************************
    ///<summary>
    ///Occurs when a key is released while editing a text box cell.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when a key is released while editing a text box cell.")]
    public event iGTextBoxKeyUpEventHandler TextBoxKeyUp;

    //*************************************************************************
    ///<summary>
    ///Occurs when the value of the text box in a text cell has been changed.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the value of the text box in a text cell has been changed.")]
    public event iGTextBoxTextChangedEventHandler TextBoxTextChanged;

    //*************************************************************************
    ///<summary>
    ///Occurs before a key char is processed by the text box in a text cell. Allows you to filter the input chars.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs before a key char is processed by the text box in a text cell. Allows you to filter the input chars.")]
    public event iGTextBoxFilterCharEventHandler TextBoxFilterChar;

    //*************************************************************************
    ///<summary>
    ///Occurs when the mouse pointer is moved over the text box used to edit text cells.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the mouse pointer is moved over the text box used to edit text cells.")]
    public event iGTextBoxMouseEventHandler TextBoxMouseMove;

    //*************************************************************************
    ///<summary>
    ///Occurs when the mouse pointer is over the text box used to edit text cells and a mouse button is pressed.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the mouse pointer is over the text box used to edit text cells and a mouse button is pressed.")]
    public event iGTextBoxMouseEventHandler TextBoxMouseDown;

    //*************************************************************************
    ///<summary>
    ///Occurs when the mouse pointer is over the text box used to edit text cells and a mouse button is released.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the mouse pointer is over the text box used to edit text cells and a mouse button is released.")]
    public event iGTextBoxMouseEventHandler TextBoxMouseUp;

    //*************************************************************************
    ///<summary>
    ///Occurs when the text box used to edit text cells is clicked by the mouse.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the text box used to edit text cells is clicked by the mouse.")]
    public event iGTextBoxMouseEventHandler TextBoxMouseClick;

    //*************************************************************************
    ///<summary>
    ///Occurs when the text box used to edit text cells is double-clicked.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the text box used to edit text cells is double-clicked.")]
    public event iGTextBoxMouseEventHandler TextBoxMouseDoubleClick;

    //*************************************************************************
    ///<summary>
    ///Occurs when the mouse pointer enters the text box used to edit text cells.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the mouse pointer enters the text box used to edit text cells.")]
    public event iGTextBoxEventHandler TextBoxMouseEnter;

    //*************************************************************************
    ///<summary>
    ///Occurs when the mouse pointer leaves the text box used to edit text cells.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the mouse pointer leaves the text box used to edit text cells.")]
    public event iGTextBoxEventHandler TextBoxMouseLeave;

    //*************************************************************************
    ///<summary>
    ///Occurs when the mouse pointer rests on the text box used to edit text cells.
    ///</summary>
    [CategoryAttribute("Editing")]
    [DescriptionAttribute("Occurs when the mouse pointer rests on the text box used to edit text cells.")]
    public event iGTextBoxEventHandler TextBoxMouseHover;

    //*************************************************************************
    ///<summary>
    ///Occurs when the user tries to select an item in the drop-down list attached to the column header.
    ///</summary>
    [CategoryAttribute("Column Header Combo")]
    [DescriptionAttribute("Occurs when the user tries to select an item in the drop-down list attached to the column header.")]
    public event iGColHdrComboBeforeCommitEventHandler ColHdrComboBeforeCommit;

    //*************************************************************************
    ///<summary>
    ///Occurs when the user has selected an item in the drop-down list attached to the column header.
    ///</summary>
    [CategoryAttribute("Column Header Combo")]
    [DescriptionAttribute("Occurs when the user has selected an item in the drop-down list attached to the column header.")]
    public event iGColHdrComboAfterCommitEventHandler ColHdrComboAfterCommit;

    //*************************************************************************
    ///<summary>
    ///Occurs when the user has cancelled the selection of an item in the drop-down list attached to the column header.
    ///</summary>
    [CategoryAttribute("Column Header Combo")]
    [DescriptionAttribute("Occurs when the user has cancelled the selection of an item in the drop-down list attached to the column header.")]
    public event iGColHdrComboCancelEventHandler ColHdrComboCancel;

    //*************************************************************************
    ///<summary>
    ///The custom base value to calculate sizes of cell and column header elementary controls. Clear the property value to calculate the base size value automatically.
    ///</summary>
    [CategoryAttribute("Appearance")]
    [Description("The custom base value to calculate sizes of cell and column header elementary controls. Clear the property value to calculate the base size value automatically.")]
    [DefaultValue(null)]
    public int? ElemControlBaseSizeOverride
    {
        get
        {
            return fElemControlBaseSizeOverride;
        }
        set
        {
            // A null value passes this check because a lifted comparison with null is false, so
            // clearing the override is allowed; only negative numbers throw.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Setting the same value again, including null to null, returns here and skips the
            // recalculation and repaint below.
            if (fElemControlBaseSizeOverride == value)
            {
                return;
            }
            // The field must be stored before CalcElemControlBaseSize runs, because that method
            // reads it to choose between the override and the automatic value.
            fElemControlBaseSizeOverride = value;
            CalcElemControlBaseSize();
            // Level indents and group box header sizes are refreshed only after
            // fElemControlBaseSize holds its new value.
            UpdateLevelIndentVars();
            UpdateGroupBoxColHdrSizes();
            // With redraw suspended, the repaint is left for later, but the size values above are
            // already updated.
            if (fRedraw)
            {
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Resolves the effective base size: the override wins when set, otherwise the system vertical
    /// scroll bar width is used, for example 17 on a typical 96 DPI display.
    /// </summary>
    private void CalcElemControlBaseSize()
    {
        if (fElemControlBaseSizeOverride != null)
        {
            fElemControlBaseSize = fElemControlBaseSizeOverride.Value;
            return;
        }
        fElemControlBaseSize = ElemControlBaseSizeAutoValue;
    }

    //*************************************************************************
    ///<summary>
    ///The base value to calculate sizes of cell and column header elementary controls.
    ///</summary>
    [Browsable(false)]
    public int ElemControlBaseSizeAutoValue
    {
        get
        {
            // Zero marks the cache as not yet filled, so the system metric is read only on first
            // use, or again if it ever reported zero.
            if (fVerticalScrollBarWidthCached == 0)
            {
                fVerticalScrollBarWidthCached = SystemInformation.VerticalScrollBarWidth;
                // Cache the value at the first use to improve performance.
            }
            return fVerticalScrollBarWidthCached;
        }
    }

    //*************************************************************************
    ///<summary>
    ///The current base value to calculate sizes of cell and column header elementary controls.
    ///</summary>
    [Browsable(false)]
    public int ElemControlBaseSize
    {
        get { return fElemControlBaseSize; }
    }

    /// <summary>
    /// Builds a square size from the base size. Cell buttons use the base as is, while check boxes
    /// and tree buttons scale it by their constant factors and truncate toward zero through the int
    /// cast. An unknown kind yields Size.Empty.
    /// </summary>
    private Size GetElemControlSuggestedSize(iGSizeableElemControl cellPart)
    {
        switch (cellPart)
        {
            case iGSizeableElemControl.CellButton:
                return new Size(fElemControlBaseSize, fElemControlBaseSize);
            case iGSizeableElemControl.CheckBox:
                int s = (int)(fElemControlBaseSize * cSuggestedSizeFactorCheckBox);
                return new Size(s, s);
            case iGSizeableElemControl.TreeButton:
                int t = (int)(fElemControlBaseSize * cSuggestedSizeFactorTreeButton);
                return new Size(t, t);
            default:
                return Size.Empty;
        }
    }

    /// <summary>
    /// Int32.MaxValue stands for an unlimited cell height, so the suggested button size is returned
    /// with no stretching or clamping.
    /// </summary>
    private Size GetCellButtonSize()
    {
        return GetCellButtonSize(Int32.MaxValue);
    }

    /// <summary>
    /// With a base of 17 and cellHeight 20, the button is 17x17, or 17x20 when fStretchComboButton
    /// is set. With cellHeight 12, the height is clamped to 12 either way. The width never changes
    /// here.
    /// </summary>
    private Size GetCellButtonSize(int cellHeight)
    {
        const int cellHeightInfinity = Int32.MaxValue;
        Size buttonSize = GetElemControlSuggestedSize(iGSizeableElemControl.CellButton);
        // Stretching is skipped for the unlimited sentinel, so a button is never made
        // Int32.MaxValue pixels tall.
        if (cellHeight != cellHeightInfinity && fStretchComboButton)
        {
            buttonSize.Height = cellHeight;
        }
        if (buttonSize.Height > cellHeight)
        {
            buttonSize.Height = cellHeight;
        }
        return buttonSize;
    }

    /// <summary>
    /// Places the cell button at the middle right of the given area. The rightToLeft flag is handed
    /// to the aligner, and the callers that shrink the area for RTL do so by moving x to the right.
    /// </summary>
    private Rectangle GetCellButtonBounds(int x, int y, int width, int height, bool rightToLeft)
    {
        Size buttonSize = GetCellButtonSize(height);
        // A negative cell height, for example after large content indents are subtracted, would
        // yield a negative size, so both dimensions are floored at zero before alignment.
        if (buttonSize.Width < 0)
        {
            buttonSize.Width = 0;
        }
        if (buttonSize.Height < 0)
        {
            buttonSize.Height = 0;
        }
        iGAligner.AdjustImageLocation(ref x, ref y, width, height, buttonSize.Width, buttonSize.Height,
            ContentAlignment.MiddleRight, iGIndent.Zero, rightToLeft);
        return new Rectangle(x, y, buttonSize.Width, buttonSize.Height);
    }

    /// <summary>
    /// Removes the button plus a one-pixel gap from the cell area. With a 17-wide button and width
    /// 100, width becomes 82. In RTL, x also moves right by 18 because the button occupies the left
    /// edge. Height is passed by ref only so the button size can be computed from it; it is not
    /// changed.
    /// </summary>
    private void ExcludeCellButtonFromCellBounds(bool rightToLeft, ref int x, ref int width, ref int height)
    {
        int buttonAreaWidth = GetCellButtonSize(height).Width + 1;
        if (rightToLeft)
        {
            x += buttonAreaWidth;
        }
        width -= buttonAreaWidth;
    }

    /// <summary>
    /// The X button exists only on column headers shown in the group box, and only when
    /// fGroupBoxColHdrXButtons is set.
    /// </summary>
    private bool ShouldDrawXButton(iGGridSection gridSection, bool colHdrInGroupBox)
    {
        return gridSection == iGGridSection.Header && colHdrInGroupBox && fGroupBoxColHdrXButtons;
    }

    private static bool ShouldDrawEllipsisButton(iGCellDrawTypeFlags cellTypeFlags)
    {
        return (cellTypeFlags & iGCellDrawTypeFlags.HasEllipsisButton) != 0;
    }

    /// <summary>
    /// A combo button needs a Text draw type and an attached drop-down control, and it must not be
    /// suppressed by the HideComboButton flag.
    /// </summary>
    private bool ShouldDrawComboButton(iGCellDrawType cellType, iGCellDrawTypeFlags cellTypeFlags, IiGDropDownControl dropDownControl)
    {
        return cellType == iGCellDrawType.Text
               && dropDownControl != null
               && ((cellTypeFlags & iGCellDrawTypeFlags.HideComboButton) == 0);
    }

    /// <summary>
    /// Header buttons are always shown. In cells, buttons are hidden on read-only cells and
    /// otherwise appear in every cell when fShowControlsInAllCells is set, or else only in the
    /// current row (row mode) or the current cell. Any other section shows none.
    /// </summary>
    private bool ShowButtonsInCell(iGGridSection gridSection, bool isCurRow, bool isCurCell, bool isReadOnly)
    {
        switch (gridSection)
        {
            case iGGridSection.Header:
                return true;
            case iGGridSection.Cells:
                return (fShowControlsInAllCells || (fRowMode ? isCurRow : isCurCell)) && !isReadOnly;
            default:
                return false;
        }
    }

    private void GetCellCurrentAndReadOnlyStatuses(int rowIndex, int colIndex, iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle,
        out bool isCurRow, out bool isCurCell, out bool isReadOnly)
    {
        // An empty current cell means no row or cell is current. The grid-wide fReadOnly flag
        // makes every cell read-only, whatever the styles say.
        isCurRow = !fCurCell.IsEmpty && rowIndex == fCurCell.RowIndex;
        isCurCell = isCurRow && colIndex == fCurCell.ColIndex;
        isReadOnly = fReadOnly || GetPropFromStyles_ReadOnly(cellStyle, rowStyle, colStyle);
    }

    /// <summary>
    /// Chooses the combo button state and raises the section's custom-draw event; if the handler
    /// leaves DoDefault set, paints the button itself. Footer cells keep Normal state and raise no
    /// event.
    /// </summary>
    private void DrawComboButton(iGGridSection gridSection, Graphics g, IiGControlPaint controlPaint,
        int rowIndex, int colIndex, iGControlState cellState, bool isCurCell,
        bool isEditableAsText, bool singleClickEdit, bool readOnly, bool drawPlain, Rectangle buttonBounds)
    {
        var comboButtonState = iGControlState.Normal;
        switch (gridSection)
        {
            case iGGridSection.Cells:
                // Disabled wins over everything. Read-only cells show Normal because they cannot
                // react to the mouse.
                if (cellState == iGControlState.Disabled)
                {
                    comboButtonState = iGControlState.Disabled;
                }
                else if (readOnly)
                {
                    comboButtonState = iGControlState.Normal;
                }
                else
                {
                    // While the current cell's drop-down or auto-complete list is open, or its
                    // combo is held down, the button shows as pressed.
                    if (isCurCell && (IsCellDropDownActive() || IsAutoCompleteActive() || fCurCellComboPressed ))
                    {
                        comboButtonState = iGControlState.HotPressed;
                    }
                    else
                        if ((cellState == iGControlState.Hot || cellState == iGControlState.Pressed) && (fMouseData.ElemControl == iGElemControl.ComboButton
                            || (!isEditableAsText && fMouseData.ElemControl == iGElemControl.None && (isCurCell || singleClickEdit))))
                    {
                        // Hot either when the mouse is over the combo button itself, or, for cells
                        // not editable as text, when it is over no element control in the current
                        // cell or in a single-click-edit cell, so the whole cell acts as the
                        // button.
                        comboButtonState = iGControlState.Hot;
                    }
                    else
                    {
                        comboButtonState = iGControlState.Normal;
                    }
                }
                break;
            case iGGridSection.Header:
                // Header buttons follow the grid's Enabled state, and only the header cell
                // currently drawn hot can show Hot or pressed.
                if (!Enabled)
                {
                    comboButtonState = iGControlState.Disabled;
                }
                else if (!fColHdrDrawnHot.IsEmpty && fColHdrDrawnHot.RowIndex == rowIndex && fColHdrDrawnHot.ColIndex == colIndex)
                {
                    // While a column is being resized, the combo keeps its Normal look even though
                    // the mouse is pressed over the header.
                    if (!(Cursor == fCursorColResize && fMouseData.State == iGControlState.Pressed))
                    {
                        if (fColHdrDropDownActive)
                        {
                            comboButtonState = iGControlState.HotPressed;
                        }
                        else
                            switch (fMouseData.State)
                            {
                                case iGControlState.HotPressed:
                                case iGControlState.Disabled:
                                case iGControlState.Normal:
                                    break;
                                case iGControlState.Hot:
                                    if (fMouseData.ElemControl == iGElemControl.ComboButton)
                                    {
                                        comboButtonState = iGControlState.Hot;
                                    }
                                    break;
                                case iGControlState.Pressed:
                                    // A pressed look requires that header pressing is allowed both
                                    // grid-wide and for the current column, and that the left
                                    // button went down on the combo button.
                                    if (fHeaderAllowPress && fCurColHeaderAllowPress 
                                        && fMouseData.MouseButton == MouseButtons.Left
                                        && fMouseData.ElemControl == iGElemControl.ComboButton)
                                    {
                                        comboButtonState = iGControlState.HotPressed;
                                    }
                                    break;
                            }
                    }
                    // Header hot tracking needs both the grid-wide and the header-specific flags;
                    // otherwise the Hot state computed above falls back to Normal.
                    if (comboButtonState == iGControlState.Hot && !(fHotTracking && fHeaderHotTracking))
                    {
                        comboButtonState = iGControlState.Normal;
                    }
                }
                break;
            case iGGridSection.Footer:
                break;
        }

        var e = new iGCustomDrawComboButtonEventArgs(rowIndex, colIndex - 1, g, buttonBounds, comboButtonState, fAdjustDrawingForPrinter);
        switch (gridSection)
        {
            case iGGridSection.Cells:
                OnCustomDrawCellComboButton(e);
                break;
            case iGGridSection.Header:
                OnCustomDrawColHdrComboButton(e);
                break;
            case iGGridSection.Footer:
                break;
        }

        if (e.DoDefault)
        {
            IiGControlPaint ctlPaint;
            // Painter priority: plain drawing first, then the custom painter only if it declares
            // combo button support, then the painter passed in for this section.
            if (drawPlain)
            {
                ctlPaint = cControlPaintPlain;
            }
            else
                if (fCustomControlPaint != null
                    && (fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.ComboButton) != 0)
                {
                    ctlPaint = fCustomControlPaint;
                }
                else
                {
                    ctlPaint = controlPaint;
                }
            bool isHeader = gridSection == iGGridSection.Header;
            ctlPaint.DrawComboButton(g, buttonBounds.X, buttonBounds.Y,
                buttonBounds.Width, buttonBounds.Height, comboButtonState, isHeader);
        }
    }

    /// <summary>
    /// Paints the ellipsis button in two custom-draw passes, first background and then the glyph,
    /// and each pass can be taken over by a handler.
    /// </summary>
    private void DrawEllipsisButton(Graphics g, IiGControlPaint controlPaint,
        int rowIndex, int colIndex, iGControlState cellState,
        bool readOnly, bool singleClickEdit, bool drawPlain, Rectangle buttonBounds, bool rightToLeft)
    {
        iGControlState buttonState;
        if (cellState == iGControlState.Disabled)
        {
            buttonState = iGControlState.Disabled;
        }
        else
            if (readOnly)
            {
                buttonState = iGControlState.Normal;
            }
            else
                if (cellState == iGControlState.Pressed && fMouseData.ElemControl == iGElemControl.EllipsisButton)
                {
                    // A press on the button renders as pressed only when the press can act:
                    // single-click edit, the press started on the current cell, or controls are
                    // shown in all cells. Otherwise it looks merely hot.
                    if (singleClickEdit || fMouseData.MouseDownOnTheCurCell || fShowControlsInAllCells)
                    {
                        buttonState = iGControlState.HotPressed;
                    }
                    else
                    {
                        buttonState = iGControlState.Hot;
                    }
                }
                else
                    if (cellState == iGControlState.Hot && fMouseData.ElemControl == iGElemControl.EllipsisButton)
                    {
                        buttonState = iGControlState.Hot;
                    }
                    else
                    {
                        buttonState = iGControlState.Normal;
                    }

        var ebg = new iGCustomDrawEllipsisButtonEventArgs(rowIndex, colIndex - 1, g, buttonBounds, buttonState, fAdjustDrawingForPrinter);
        OnCustomDrawCellEllipsisButtonBackground(ebg);
        if (ebg.DoDefault)
        {
            IiGControlPaint ctlPaint;
            if (drawPlain)
            {
                ctlPaint = cControlPaintPlain;
            }
            else
                if (fCustomControlPaint != null
                    && (fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.EllipsisButton) != 0)
                {
                    ctlPaint = fCustomControlPaint;
                }
                else
                {
                    ctlPaint = controlPaint;
                }
            ctlPaint.DrawEllipsisButton(g, buttonBounds.X, buttonBounds.Y, buttonBounds.Width, buttonBounds.Height, buttonState);
        }

        // DoDefault is reset so that a background handler that cleared it does not also suppress
        // the default glyph.
        ebg.DoDefault = true;
        OnCustomDrawCellEllipsisButtonForeground(ebg);
        if (ebg.DoDefault)
        {
            // With no custom glyph image, the built-in ellipsis glyph is drawn in the section
            // painter's normal or disabled fore color, not the custom painter's colors.
            if (fEllipsisButtonGlyph == null)
            {
                Color glyphColor;
                if (buttonState == iGControlState.Disabled)
                {
                    glyphColor = controlPaint.ControlsDisabledForeColor;
                }
                else
                {
                    glyphColor = controlPaint.ControlsForeColor;
                }
                iGDrawGridItem.DrawEllipsisGlyph(g, glyphColor, buttonBounds.X, buttonBounds.Y, buttonBounds.Width, buttonBounds.Height);
            }
            else
            {
                // A custom glyph is clipped to the button and centered. A 16x16 image in a 17x12
                // button is drawn at 16x12, offset by (0, 0).
                int x = buttonBounds.X;
                int y = buttonBounds.Y;
                int width = fEllipsisButtonGlyph.Width;
                int height = fEllipsisButtonGlyph.Height;
                if (width > buttonBounds.Width)
                {
                    width = buttonBounds.Width;
                }
                if (height > buttonBounds.Height)
                {
                    height = buttonBounds.Height;
                }
                iGAligner.AdjustImageLocation(ref x, ref y, buttonBounds.Width, buttonBounds.Height,
                    width, height, ContentAlignment.MiddleCenter, iGIndent.Zero, rightToLeft);
                bool offsetImageWhenPressed;
                // The pressed-offset flag comes from the custom painter whenever one is set,
                // whether or not it declares ellipsis support.
                if (fCustomControlPaint != null)
                {
                    offsetImageWhenPressed = fCustomControlPaint.OffsetScrollBarCustomButtonImageWhenPressed;
                }
                else
                {
                    offsetImageWhenPressed = controlPaint.OffsetScrollBarCustomButtonImageWhenPressed;
                }
                // Pressed images shift one pixel right and down to mimic a pushed button.
                if ((buttonState == iGControlState.HotPressed) && offsetImageWhenPressed)
                {
                    x++;
                    y++;
                }
                g.DrawImage(fEllipsisButtonGlyph, x, y, width, height);
            }
        }
    }

    /// <summary>
    /// Asks the chosen painter for its check box size, given the suggested size derived from the
    /// base size; a custom painter is used only if it declares check box support.
    /// </summary>
    private Size GetCheckBoxFullSize(IiGControlPaint controlPaint)
    {
        IiGControlPaint ctlPaint;
        if (fCustomControlPaint != null
            && (fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.CheckBox) != 0)
        {
            ctlPaint = fCustomControlPaint;
        }
        else
        {
            ctlPaint = controlPaint;
        }

        return ctlPaint.GetCheckBoxSize(GetElemControlSuggestedSize(iGSizeableElemControl.CheckBox));
    }

    /// <summary>
    /// Maps a cell value to a check state. Null and false give Unchecked, and true gives Checked.
    /// CheckState values pass through, except that Indeterminate becomes Checked without the
    /// CheckThreeState flag. Numbers give Unchecked for 0, Indeterminate for 2 with the three-state
    /// flag, and Checked for anything else, such as 1, -1 or 0.5. Any other non-null value, such as
    /// the string "false", counts as Checked.
    /// </summary>
    internal CheckState GetCheckStateFromObjectValue(object value, iGCellDrawTypeFlags typeFlags)
    {
        CheckState state;
        if (value != null)
        {
            Type valueType = value.GetType();
            // Exact type comparison is used, so only values whose runtime type is exactly bool or
            // CheckState take these branches.
            if (valueType == typeof(bool))
            {
                if ((bool)value)
                {
                    state = CheckState.Checked;
                }
                else
                {
                    state = CheckState.Unchecked;
                }
            }
            else
                if (valueType == typeof(CheckState))
                {
                    state = (CheckState)value;
                    if (state == CheckState.Indeterminate &&
                        (typeFlags & iGCellDrawTypeFlags.CheckThreeState) == 0)
                    {
                        state = CheckState.Checked;
                    }
                }
                else
                    if (IsNumericType(valueType))
                    {
                        // Numeric values are compared after conversion to double, so 2, 2L, 2.0
                        // and 2m all reach the Indeterminate test.
                        double doubleValue = Convert.ToDouble(value);
                        if (doubleValue == 0)
                        {
                            state = CheckState.Unchecked;
                        }
                        else
                            if (doubleValue == 2 && (typeFlags & iGCellDrawTypeFlags.CheckThreeState) != 0)
                            {
                                state = CheckState.Indeterminate;
                            }
                            else
                            {
                                state = CheckState.Checked;
                            }
                    }
                    else
                    {
                        state = CheckState.Checked;
                    }
        }
        else
        {
            state = CheckState.Unchecked;
        }
        return state;
    }

    /// <summary>
    /// Picks a painter, measures the box, chooses its visual state from the cell state and
    /// fMouseData, then aligns and paints it within the given area.
    /// </summary>
    private void DrawCheckBox(Graphics g, IiGControlPaint controlPaint, CheckState checkState,
        iGControlState cellState,
        bool readOnly, bool singleClickEdit, bool isCurCell,
        int x, int y, int width, int height, ContentAlignment align,
        bool drawPlain, bool rightToLeft)
    {
        IiGControlPaint ctlPaint;
        if (drawPlain)
        {
            ctlPaint = cControlPaintPlain;
        }
        else
            if (fCustomControlPaint != null
                && (fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.CheckBox) != 0)
            {
                ctlPaint = fCustomControlPaint;
            }
            else
            {
                ctlPaint = controlPaint;
            }

        // The size is measured through GetCheckBoxFullSize, which applies the same custom-painter
        // test again, so the measured size matches the painter chosen above only when drawPlain is
        // false.
        Size checkFullSize = GetCheckBoxFullSize(ctlPaint);

        if (checkFullSize.Width <= 0 || checkFullSize.Height <= 0)
        {
            // The check box must not be drawn. 
            return;
        }

        iGControlState buttonState;
        // A mouse over no element control still counts as over the check box, so pressing anywhere
        // plain in the cell presses the box.
        bool mouseOnThisControl = fMouseData.ElemControl == iGElemControl.CheckBox
                                     || fMouseData.ElemControl == iGElemControl.None;
        if (cellState == iGControlState.Disabled)
        {
            buttonState = iGControlState.Disabled;
        }
        else 
            if (readOnly)
            {
                buttonState = iGControlState.Normal;
            }
            else
                if (cellState == iGControlState.Pressed && mouseOnThisControl)
                {
                    // A press shows as pressed when it can toggle the box, that is, in
                    // single-click-edit mode or when it started on the current cell. Otherwise it
                    // looks hot if hot tracking is on, else Normal.
                    if (singleClickEdit || fMouseData.MouseDownOnTheCurCell)
                    {
                        buttonState = iGControlState.HotPressed;
                    }
                    else
                        if (fHotTracking)
                        {
                            buttonState = iGControlState.Hot;
                        }
                        else
                        {
                            buttonState = iGControlState.Normal;
                        }
                }
                else
                    if (cellState == iGControlState.Hot && mouseOnThisControl && (isCurCell || singleClickEdit))
                    {
                        buttonState = iGControlState.Hot;
                    }
                    else
                    {
                        buttonState = iGControlState.Normal;
                    }

        iGAligner.AdjustImageLocation(ref x, ref y, width, height, checkFullSize.Width, checkFullSize.Height, align, iGIndent.Zero, rightToLeft);
        ctlPaint.DrawCheckBox(g, x, y, checkFullSize.Width, checkFullSize.Height, checkState, buttonState);
    }

    #endregion

    #region TreeButton API

    /// <summary>
    /// Measures the tree button with the cells painter, or with the custom painter if it declares
    /// tree button support.
    /// </summary>
    public Size GetTreeButtonFullSize()
    {
        return GetTreeButtonFullSize(fCellControlPaintStyle.ControlPaint);
    }

    private Size GetTreeButtonFullSize(IiGControlPaint controlPaint)
    {
        IiGControlPaint ctlPaint;
        if (fCustomControlPaint != null
            && (fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.TreeButton) != 0)
        {
            ctlPaint = fCustomControlPaint;
        }
        else
        {
            ctlPaint = controlPaint;
        }

        return ctlPaint.GetTreeButtonSize(GetElemControlSuggestedSize(iGSizeableElemControl.TreeButton));
    }

    private int GetTreeButtonAreaWidth()
    {
        return GetTreeButtonAreaWidth(GetTreeButtonFullSize());
    }

    /// <summary>
    /// The button's area includes fTreeButtonIndent on both sides. For example, a 9-wide button
    /// with an indent of 3 takes 15 pixels.
    /// </summary>
    private int GetTreeButtonAreaWidth(Size buttonSize)
    {
        return buttonSize.Width + 2 * fTreeButtonIndent;
    }

    /// <summary>
    /// Works out where the tree button would be drawn in the given cell and reports whether (x, y)
    /// falls inside it. treeButtonBounds holds the computed rectangle whenever the column
    /// qualifies, and stays empty otherwise.
    /// </summary>
    private bool IsPointOverTreeButton(int x, int y, int rowIndex, int colOrder, iGRowType rowDataType, int rowDataLevel,
        int cellX, int cellY, int cellWidth, int cellHeight, out Rectangle treeButtonBounds)
    {
        treeButtonBounds = Rectangle.Empty;
        bool firstVisibleColOrTreeCol;
        // Group rows span the cells area, so any column order they report holds the button. In
        // other rows it lives only in the tree column, or in the first visible column if no tree
        // column is set.
        if (IsTreeColSpecified())
        {
            firstVisibleColOrTreeCol = IsTreeCol(GetColIndex(colOrder));
        }
        else
        {
            firstVisibleColOrTreeCol = GetFirstVisibleColOrder() == colOrder;
        }
        if (!firstVisibleColOrTreeCol && !IsGroupRow(rowDataType))
        {
            return false;
        }

        bool rightToLeft = RightToLeft == RightToLeft.Yes;
        int buttonCellX, buttonCellWidth;
        // Non-scrollable group rows place the button relative to the cells area rather than the
        // cell. With area X 0 and width 500, a visible width of 600, level 2 and fLevelIndent 16,
        // the width is 500 - 32 = 468 and x is 32. In RTL, x is 500 - 32 - 468 = 0.
        if (IsGroupRow(rowDataType) && !IsGroupRowContentScrollable())
        {
            Rectangle cellsArea = GetCellsAreaBoundsNoRowHdr(rightToLeft);
            buttonCellWidth = Math.Min(fVisibleColsWidthPlusGroupObjectLevelArea, cellsArea.Width)
                              - rowDataLevel * fLevelIndent;
            if (rightToLeft)
            {
                buttonCellX = cellsArea.Right - rowDataLevel * fLevelIndent - buttonCellWidth;
            }
            else
            {
                buttonCellX = cellsArea.X + rowDataLevel * fLevelIndent;
            }
        }
        else
        {
            buttonCellX = cellX;
            buttonCellWidth = cellWidth;
        }

        int cellYWithoutGridLines = cellY;
        int cellHeightWithoutGridLines = cellHeight;
        iGColDisposition colDisposition = GetColDisposition(colOrder);
        bool aboveRowText = colDisposition == iGColDisposition.AboveRowText; 
        // The vertical grid line is removed from the width. In RTL, x also moves past it because
        // the line sits on the left edge there.
        int vGridLineWidth = GetColVGridLineWidth(colOrder, colDisposition, rowDataType != iGRowType.AutoGroupRow);
        int cellWidthWithoutGridLines = buttonCellWidth - vGridLineWidth;
        if (rightToLeft)
        {
            buttonCellX += vGridLineWidth;
        }
        // The horizontal grid line is taken only off the height, so the top edge stays at cellY.
        int hGridLineWidth = GetCellHGridLineWidth(rowIndex, rowDataType != iGRowType.AutoGroupRow, aboveRowText);
        cellHeightWithoutGridLines -= hGridLineWidth;

        treeButtonBounds = GetTreeButtonBounds(buttonCellX, cellYWithoutGridLines, cellWidthWithoutGridLines, cellHeightWithoutGridLines, rightToLeft);

        return treeButtonBounds.Contains(x, y);
    }

    private Rectangle GetTreeButtonBounds(int cellXWithoutGridLines, int cellYWithoutGridLines,
        int cellWidthWithoutGridLines, int cellHeightWithoutGridLines, bool rightToLeft)
    {
        Size buttonFullSize = GetTreeButtonFullSize();
        int buttonX = GetTreeButtonX(buttonFullSize.Width, cellXWithoutGridLines, cellWidthWithoutGridLines, rightToLeft);
        int buttonY = GetTreeButtonY(buttonFullSize.Height, cellYWithoutGridLines, cellHeightWithoutGridLines);
        return new Rectangle(buttonX, buttonY, buttonFullSize.Width, buttonFullSize.Height);
    }

    /// <summary>
    /// In LTR the button starts fTreeButtonIndent past the left edge. In RTL it ends that far
    /// before the right edge. With x 32, width 468, button 9 and indent 3, this gives 35 in LTR or
    /// 488 in RTL.
    /// </summary>
    private int GetTreeButtonX(int buttonFullWidth,
        int cellXWithoutGridLines, int cellWidthWithoutGridLines, bool rightToLeft)
    {
        if (rightToLeft)
        {
            return cellXWithoutGridLines + cellWidthWithoutGridLines - fTreeButtonIndent - buttonFullWidth;
        }
        return cellXWithoutGridLines + fTreeButtonIndent;
    }

    private int GetTreeButtonY(int buttonFullHeight, int cellYWithoutGridLines, int cellHeightWithoutGridLines)
    {
        // Vertical centering rounds down: cell y 40, height 19 and button 9 give 40 + 5 = 45. The
        // result is then passed by reference to DoAdjustTreeButtonLocation before being returned.
        int y = cellYWithoutGridLines + (cellHeightWithoutGridLines - buttonFullHeight)/2;
        DoAdjustTreeButtonLocation(ref y, buttonFullHeight, cellYWithoutGridLines, cellHeightWithoutGridLines);
        return y;
    }

    /// <summary>
    /// Removes the tree button area from the cell's content area so text and images start beside
    /// it; this applies only to the tree column, or to the first visible column when no tree column
    /// is set.
    /// </summary>
    private void ExcludeTreeButtonFromCellBounds(iGTreeButtonState rowDataTreeButton, bool isFirstVisibleCol,
        int colIndex, bool rightToLeft, ref int x, ref int width)
    {
        bool letExclude;
        if (IsTreeColSpecified())
        {
            letExclude = IsTreeCol(colIndex);
        }
        else
        {
            letExclude = isFirstVisibleCol;
        }

        // The Visible bit is tested with a mask here, so other state bits may also be set. In RTL
        // only the width shrinks, because the button sits at the right edge.
        if ((rowDataTreeButton & iGTreeButtonState.Visible) > 0 && letExclude)
        {
            int treeButtonWidth = GetTreeButtonAreaWidth();
            if (!rightToLeft)
            {
                x += treeButtonWidth;
            }
            width -= treeButtonWidth;
        }
    }

    #endregion

    #region Elementary controls under mouse

    /// <summary>
    /// Returns which element control lies under the mouse in a header or data cell, with its
    /// bounds. The checks follow drawing order: tree button, X button, ellipsis button, combo
    /// button, then check box.
    /// </summary>
    private iGElemControl GetElemControlUnderMouse(iGGridSection gridSection,
        int rowIndex, int colIndex, int mouseX, int mouseY,
        int contentsX, int contentsY, int contentsWidth, int contentsHeight,
        bool rightToLeft, bool colHdrInGroupBox, out Rectangle elemControlBounds)
    {
        elemControlBounds = Rectangle.Empty;
        // Footer cells have no element controls, so hit-testing stops here.
        if (gridSection == iGGridSection.Footer)
        {
            return iGElemControl.None;
        }
        iGStyleBase cellStyle;
        iGRowData dataRow = new iGRowData();
        iGStyleBase rowStyle = null;
        iGStyleBase colStyle;
        iGCellDrawType drawType = iGCellDrawType.NotSet;
        iGCellDrawTypeFlags drawTypeFlags = iGCellDrawTypeFlags.NotSet;
        ContentAlignment imageAlign = ContentAlignment.TopLeft;
        iGIndent contentsIndent = iGIndent.NotSet;
        IiGDropDownControl dropDownControl = null;

        bool isCurRow = false;
        bool isCurCell = false;
        bool isReadOnly = false;
        IiGControlPaint controlPaint = null;
        switch (gridSection)
        {
            case iGGridSection.Header:
                controlPaint = fHeaderControlPaintStyle.ControlPaint;
                break;
            case iGGridSection.Cells:
                controlPaint = fCellControlPaintStyle.ControlPaint;
                break;
            case iGGridSection.Footer:
                break;
        }
        switch (gridSection)
        {
            case iGGridSection.Header:
                // Header cells resolve properties from the header cell style and the column's
                // header style only, with no row style. They are never current or read-only, so
                // their buttons always count as shown.
                cellStyle = GetColHdrDataInternal(rowIndex, colIndex).Style;
                colStyle = GetColData(colIndex).ColHdrStyle;
                drawType = GetPropFromStyles_DrawType(cellStyle, null, colStyle);
                drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellStyle, null, colStyle);
                imageAlign = GetPropFromStyles_ImageAlign(cellStyle, null, colStyle);
                contentsIndent = GetPropFromStyles_ContentIndent(cellStyle, null, colStyle);
                if (rightToLeft)
                {
                    contentsIndent = iGAligner.RtlTranslateIndent(contentsIndent);
                }
                dropDownControl = GetPropFromStyles_DropDownControl(cellStyle, null, colStyle);
                isCurRow = false;
                isCurCell = false;
                isReadOnly = false;
                break;
            case iGGridSection.Cells:
                // Data cells resolve properties through the cell, row and column cell styles, and
                // then work out current-cell and read-only status for button visibility.
                cellStyle = GetCellDataInternal(rowIndex, colIndex).Style;
                dataRow = GetRowDataInternal(rowIndex);
                rowStyle = dataRow.CellStyle;
                colStyle = fColDatas[colIndex].CellStyle;
                drawType = GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle);
                drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellStyle, rowStyle, colStyle);
                imageAlign = GetPropFromStyles_ImageAlign(cellStyle, rowStyle, colStyle);
                contentsIndent = GetPropFromStyles_ContentIndent(cellStyle, rowStyle, colStyle);
                if (rightToLeft)
                {
                    contentsIndent = iGAligner.RtlTranslateIndent(contentsIndent);
                }
                dropDownControl = GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle);
                GetCellCurrentAndReadOnlyStatuses(rowIndex, colIndex, (iGCellStyle)cellStyle, (iGCellStyle)rowStyle, (iGCellStyle)colStyle,
                    out isCurRow, out isCurCell, out isReadOnly);
                break;
            case iGGridSection.Footer:
                break;
        }

        // Content indents narrow the area first, so all later placement happens inside the
        // indented contents rectangle. For example, a 100-wide cell with left and right indents of
        // 2 leaves 96.
        contentsX += contentsIndent.fLeft;
        contentsY += contentsIndent.fTop;
        contentsWidth -= contentsIndent.fLeft + contentsIndent.fRight;
        contentsHeight -= contentsIndent.fTop + contentsIndent.fBottom;

        //Treebutton does not have a rowIndex for header.
        Rectangle treeButtonBounds;
        // The tree button is tested only when the row's tree button state is exactly Visible, and
        // it is tested before cell buttons so it takes priority where they overlap.
        if (gridSection == iGGridSection.Cells && dataRow.TreeButton == iGTreeButtonState.Visible &&
            IsPointOverTreeButton(mouseX, mouseY, rowIndex, GetColOrder(colIndex), dataRow.Type, dataRow.Level,
            contentsX, contentsY, contentsWidth, contentsHeight, out treeButtonBounds))
        {
            elemControlBounds = treeButtonBounds;
            return iGElemControl.TreeButton;
        }

        //This bool is  to know whether we need to show the cellbuttons or not
        bool showButtons = ShowButtonsInCell(gridSection, isCurRow, isCurCell, isReadOnly);

        // Each failed button test shrinks the contents by that button's width plus one, so the
        // next button is tested just inside it. Because of short-circuiting, a button that is not
        // drawn never takes space.
        if (ShouldDrawXButton(gridSection, colHdrInGroupBox) && showButtons &&
            GetElemControlUnderMouseCheckCellButton(mouseX, mouseY, rightToLeft,
                ref contentsX, ref contentsY, ref contentsWidth, ref contentsHeight, ref elemControlBounds))
        {
            return iGElemControl.XButton;
        }

        if (ShouldDrawEllipsisButton(drawTypeFlags) && showButtons &&
            GetElemControlUnderMouseCheckCellButton(mouseX, mouseY, rightToLeft,
                ref contentsX, ref contentsY, ref contentsWidth, ref contentsHeight, ref elemControlBounds))
        {
            return iGElemControl.EllipsisButton;
        }

        if (ShouldDrawComboButton(drawType, drawTypeFlags, dropDownControl) && showButtons &&
            GetElemControlUnderMouseCheckCellButton(mouseX, mouseY, rightToLeft,
                ref contentsX, ref contentsY, ref contentsWidth, ref contentsHeight, ref elemControlBounds))
        {
            return iGElemControl.ComboButton;
        }

        // The check box is aligned with the cell's image alignment in whatever area is left after
        // the buttons, matching where DrawCheckBox places it.
        if (drawType == iGCellDrawType.Check)
        {
            Size checkFullSize = GetCheckBoxFullSize(controlPaint);
            // A painter that reports a zero or negative check box size draws no box, so nothing
            // can be hit.
            if (checkFullSize.Width <= 0 || checkFullSize.Height <= 0)
            {
                return iGElemControl.None;
            }
            int x = contentsX;
            int y = contentsY;
            iGAligner.AdjustImageLocation(ref x, ref y, contentsWidth, contentsHeight,
                checkFullSize.Width, checkFullSize.Height, imageAlign, iGIndent.Zero, rightToLeft);
            Rectangle checkBoxBounds = new Rectangle(x, y, checkFullSize.Width, checkFullSize.Height);
            if (checkBoxBounds.Contains(mouseX, mouseY))
            {
                elemControlBounds = checkBoxBounds;
                return iGElemControl.CheckBox;
            }
        }

        return iGElemControl.None;
    }

    /// <summary>
    /// On a hit, stores the button rectangle and returns true, leaving the contents unchanged. On a
    /// miss, trims the button width plus a one-pixel gap from the contents. In RTL, x also moves
    /// right by that amount because the button is on the left edge. Y and height are never changed.
    /// </summary>
    private bool GetElemControlUnderMouseCheckCellButton(int mouseX, int mouseY, bool rightToLeft,
        ref int contentsX, ref int contentsY, ref int contentsWidth, ref int contentsHeight, ref Rectangle cellButtonRect)
    {
        var buttonBounds = GetCellButtonBounds(contentsX, contentsY, contentsWidth, contentsHeight, rightToLeft);
        if (buttonBounds.Contains(mouseX, mouseY))
        {
            cellButtonRect = buttonBounds;
            return true;
        }
        int buttonAreaWidth = buttonBounds.Width + 1;
        contentsWidth -= buttonAreaWidth;
        if (rightToLeft)
        {
            contentsX += buttonAreaWidth;
        }
        return false;
    }
    #endregion
}
}
