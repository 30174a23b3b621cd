/*
 * Declares the library's shared namespace-level types. The interfaces cover control painting,
 * positional collections, image list lookup, grid access and auto-complete drop-downs. The enums
 * cover actions, aggregates, scrolling, cell and header flags, and control states, and the rest
 * are the delegate types of the grid's events. Every delegate follows the (object sender, specific
 * EventArgs e) shape. Several flags enums reserve a bit for NotSet, so "no explicit value" can be
 * tested apart from None, which is 0.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// Internal delegates in the same sender-and-args shape as the public ones.
    /// </summary>
    internal delegate void AfterDropDownHideEventHandler(object sender, AfterDropDownHideEventArgs e);
    internal delegate void HandleDestroyedEventHandler(object sender, HandleDestroyedEventArgs e);
    /// <summary>
    /// Extends the public painting interface with setters for the two control colours, which
    /// IiGControlPaint exposes as read-only. It also adds an appearance getter of the internal
    /// enum, which has a StyleXP value the public enum lacks.
    /// </summary>
    internal interface IiGControlPaintInternal : IiGControlPaint
    {
        iGControlPaintAppearanceInternal GetAppearanceInternal();
        Color ControlsForeColor { get; set; }
        Color ControlsBackColor { get; set; }
    }
    /// <summary>
    /// A read-only collection reached by position: callers read items 0 to Count - 1 through the
    /// indexer, which yields object.
    /// </summary>
    public interface IiGEnumerableCollection
    {
        object this[int index] { get; }
        int Count { get; }
    }
    public interface IiGImageListProvider
    {
        ImageList GetImageList(string propertyName);
    }
    public interface IiGridProvider
    {
        iGrid Grid { get; }
    }
    /// <summary>
    /// None is last, so its value, 18, equals the number of real actions; a member added before it
    /// changes None's value.
    /// </summary>
    public enum iGActions
    {
        GoNextRow, GoNextCol, GoNextPage, GoPrevRow, GoPrevCol, GoPrevPage,
        GoFirstRow, GoFirstCol, GoLastRow, GoLastCol,
        GoFirstCell, GoLastCell,
        SelectAllCells, DeselectAllCells, SelectAllRows, DeselectAllRows,
        ExpandAll, CollapseAll,

        None
    };
    public delegate void iGAdjustTreeButtonLocationEventHandler(object sender, iGAdjustTreeButtonLocationEventArgs e);
    public delegate void iGAfterAutoGroupRowCreatedEventHandler(object sender, iGAfterAutoGroupRowCreatedEventArgs e);
    public delegate void iGAfterCommitEditEventHandler(object sender, iGAfterCommitEditEventArgs e);
    public delegate void iGAfterRowStateChangedEventHandler(object sender, iGAfterRowStateChangedEventArgs e);
    /// <summary>
    /// None is 0, the default of an uninitialised field.
    /// </summary>
    public enum iGAggregateFunction
    {
        None, Count, Sum, Average, Minimum, Maximum
    }
    internal enum iGArrowDirection
    {
        Up, Down, Left, Right
    }
    /// <summary>
    /// The key methods take the same argument types as the WinForms KeyDown, KeyPress and KeyUp
    /// events, and ValueSelected uses the delegate declared just below.
    /// </summary>
    public interface IiGAutoCompleteControl : IiGDropDownControl
    {
        bool OnCellTextChange(string text);
        void ProcessKeyDown(KeyEventArgs e);
        void ProcessKeyPress(KeyPressEventArgs e);
        void ProcessKeyUp(KeyEventArgs e);
        event iGAutoCompleteControlValueSelectedEventHandler ValueSelected;
    }
    public delegate void iGAutoCompleteControlValueSelectedEventHandler(object sender, iGAutoCompleteControlValueSelectedEventArgs e);
    /// <summary>
    /// Not marked [Flags], yet the values combine as bits: RowHdr 1, Cells 2, RowHdrAndCells 3, so
    /// (mode &amp; Cells) != 0 holds for both Cells and RowHdrAndCells. The value 0 has no name.
    /// </summary>
    public enum iGAutoHeightRowMode
    {
        RowHdr = 1, Cells,
        RowHdrAndCells = RowHdr | Cells
    }
    /// <summary>
    /// Bits that combine: Horizontal | Vertical = 3 scrolls both ways.
    /// </summary>
    [Flags]
    internal enum iGAutoScrollDirections
    {
        None = 0x0000,
        Horizontal = 0x0001,
        Vertical = 0x0002
    }
    /// <summary>
    /// One bit per direction, so a diagonal move combines two: Left | Up = 5, Right | Down = 10.
    /// </summary>
    [Flags]
    internal enum iGAutoScrollMoveDirection
    {
        None = 0x0000,
        Left = 0x0001,
        Right = 0x0002,
        Up = 0x0004,
        Down = 0x0008
    }
    /// <summary>
    /// Same bit scheme as iGAutoHeightRowMode: HeaderAndCells = 1 | 2 = 3.
    /// </summary>
    public enum iGAutoWidthColMode
    {
        Header = 1, Cells,
        HeaderAndCells = Header | Cells
    }
    /// <summary>
    /// Every draw method takes a position and size as four ints rather than a Rectangle. The
    /// Get...Size methods take a suggested size and return the size to use. Headers, row headers,
    /// indents and the group box background take a rightToLeft flag.
    /// </summary>
    public interface IiGControlPaint
    {
        iGControlPaintFunctions SupportedFunctions { get; }

        void DrawScrollBar(Graphics g, int x, int y, int width, int height, iGScrollBarPart scrollPart, iGControlState controlState, bool hoverEffect);
        iGIndent GetScrollBarCustomButtonIndent();
        bool OffsetScrollBarCustomButtonImageWhenPressed { get; }
        void DrawScrollBarCustomButton(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool hoverEffect);

        Size GetCheckBoxSize(Size suggestedSize);
        void DrawCheckBox(Graphics g, int x, int y, int width, int height, CheckState checkState, iGControlState controlState);

        void DrawComboButton(Graphics g, int x, int y, int width, int height, iGControlState controlState, bool isHeader);

        void DrawEllipsisButton(Graphics g, int x, int y, int width, int height, iGControlState controlState);

        Size GetTreeButtonSize(Size suggestedSize);
        void DrawTreeButton(Graphics g, int x, int y, int width, int height, bool expanded);

        Size GetHeaderSortIconSize(Size suggestedSize);
        bool HeaderHasBorder { get; }
        iGIndent GetHeaderIndent(bool rightToLeft);
        void DrawHeader(Graphics g, int x, int y, int width, int height, iGHeaderPart headerPart, iGControlState controlState, Color partColor, Color hotColor, Color pressedColor, bool drawBackground, bool drawSystemBackground, bool rightToLeft);

        iGIndent GetRowHdrIndent(bool rightToLeft);
        bool RowHdrHasBorder { get; }
        void DrawRowHdr(Graphics g, int x, int y, int width, int height, iGControlState controlState, Color partColor, Color hotColor, Color pressedColor, bool drawBackground, bool drawSystemBackground, bool rightToLeft);

        void DrawSizeBox(Graphics g, int x, int y, int width, int height, iGSizeBoxAlign align, bool sizeGripVisible);

        void DrawGroupBoxBackground(Graphics g, int x, int y, int width, int height, bool rightToLeft);

        Color ControlsForeColor { get; }
        Color ControlsBackColor { get; }
        Color ControlsDisabledForeColor { get; }

        void OnSettingChange();
    }
    /// <summary>
    /// Three states: only False (0) and True (1) have a bool counterpart; NotSet is 2.
    /// </summary>
    public enum iGBool
    {
        False = 0x0000, True = 0x0001, NotSet = 0x0002
    };
    public enum iGBorderStyle
    {
        Standard,
        System,
        Flat,
        None
    };
    public delegate void iGBeforeCommitEditEventHandler(object sender, iGBeforeCommitEditEventArgs e);
    public delegate void iGBeforeRowStateChangedEventHandler(object sender, iGBeforeRowStateChangedEventArgs e);
    public delegate void iGCancelEditEventHandler(object sender, iGCancelEditEventArgs e);
    public delegate void iGCellClickEventHandler(object sender, iGCellClickEventArgs e);
    public delegate void iGCellDoubleClickEventHandler(object sender, iGCellDoubleClickEventArgs e);
    /// <summary>
    /// None is 0 and the bits are NotSet 1, DisplayText 2 and DisplayImage 4. These are the same
    /// numbers as the public iGCellFlags and iGColHdrFlags, so a value cast between these enums
    /// keeps each named bit.
    /// </summary>
    [Flags]
    internal enum iGCellDrawFlags
    {
        None,
        NotSet = 1 << 0,
        DisplayText = 1 << 1,
        DisplayImage = 1 << 2
    }
    /// <summary>
    /// Same numbers as the public iGCellType: NotSet 0, Text 1, Check 2; unlike in the flags enums,
    /// NotSet here is 0.
    /// </summary>
    internal enum iGCellDrawType
    {
        NotSet = 0x0000,
        Text = 0x0001,
        Check = 0x0002
    }
    public delegate void iGCellDynamicContentsEventHandler(object sender, iGCellDynamicContentsEventArgs e);
    public delegate void iGCellDynamicFormattingEventHandler(object sender, iGCellDynamicFormattingEventArgs e);
    public delegate void iGCellDynamicStringFormatEventHandler(object sender, iGCellDynamicStringFormatEventArgs e);
    /// <summary>
    /// The designer converter is named by an assembly-qualified string, so this code needs no
    /// compile-time reference to the design assembly.
    /// </summary>
    [Flags]
    [System.ComponentModel.TypeConverter("EvteRio.Windows.iGridLib.Design.iGFlagsEnumWithNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
    public enum iGCellFitContentsInViewport
    {
        /// <summary>
        /// A combination such as Vertically | Horizontally is 6; NotSet (1) lies below both bits,
        /// so it can be tested apart from them.
        /// </summary>
        None = 0,
        NotSet = 1,
        Vertically = 1 << 1,
        Horizontally = 1 << 2
    }
    [Flags]
    [System.ComponentModel.TypeConverter("EvteRio.Windows.iGridLib.Design.iGFlagsEnumWithNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
    public enum iGCellFlags
    {
        None = 0,
        NotSet = 1,
        DisplayText = 1 << 1,
        DisplayImage = 1 << 2
    }
    public delegate void iGCellMouseDownEventHandler(object sender, iGCellMouseDownEventArgs e);
    public delegate void iGCellMouseEnterLeaveEventHandler(object sender, iGCellMouseEnterLeaveEventArgs e);
    public delegate void iGCellMouseMoveEventHandler(object sender, iGCellMouseMoveEventArgs e);
    public delegate void iGCellMouseUpEventHandler(object sender, iGCellMouseUpEventArgs e);
    public enum iGCellType
    {
        NotSet = 0x0000,
        Text = 0x0001,
        Check = 0x0002
    }
    /// <summary>
    /// All is 0xFFFF, which contains Image, Text and CheckBox and every other bit up to 15. Image |
    /// Text | CheckBox is 7, so it is not equal to All.
    /// </summary>
    [Flags]
    public enum iGClippedCellParts
    {
        None = 0x0000,
        Image = 0x0001,
        Text = 0x0002,
        CheckBox = 0x0004,
        All = 0xFFFF
    }
    /// <summary>
    /// Written in hex but not flags: the four values 0 to 3 are distinct choices.
    /// </summary>
    internal enum iGColDisposition
    {
        Normal = 0x0000,
        AboveRowText = 0x0001,
        RowText = 0x0002,
        Auxiliary = 0x0003
    }
    public delegate void iGColDividerDoubleClickEventHandler(object sender, iGColDividerDoubleClickEventArgs e);
    public delegate void iGColHdrClickEventHandler(object sender, iGColHdrClickEventArgs e);
    public delegate void iGColHdrComboAfterCommitEventHandler(object sender, iGColHdrComboAfterCommitEventArgs e);
    public delegate void iGColHdrComboBeforeCommitEventHandler(object sender, iGColHdrComboBeforeCommitEventArgs e);
    public delegate void iGColHdrComboCancelEventHandler(object sender, iGColHdrComboCancelEventArgs e);
    public delegate void iGColHdrDoubleClickEventHandler(object sender, iGColHdrDoubleClickEventArgs e);
    public delegate void iGColHdrDynamicFormattingEventHandler(object sender, iGColHdrDynamicFormattingEventArgs e);
    public delegate void iGColHdrEndDragEventHandler(object sender, iGColHdrEndDragEventArgs e);
    [Flags]
    [System.ComponentModel.TypeConverter("EvteRio.Windows.iGridLib.Design.iGFlagsEnumWithNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
    public enum iGColHdrFlags
    {
        None = 0,
        NotSet = 1,
        DisplayText = 1 << 1,
        DisplayImage = 1 << 2
    }
    public enum iGColHdrKind
    {
        Normal,
        RowText,
        Extra,
        RowHdr
    }
    public delegate void iGColHdrMouseDownEventHandler(object sender, iGColHdrMouseDownEventArgs e);
    public delegate void iGColHdrMouseEnterLeaveEventHandler(object sender, iGColHdrMouseEnterLeaveEventArgs e);
    public delegate void iGColHdrMouseMoveEventHandler(object sender, iGColHdrMouseMoveEventArgs e);
    public delegate void iGColHdrMouseUpEventHandler(object sender, iGColHdrMouseUpEventArgs e);
    public delegate void iGColHdrStartDragEventHandler(object sender, iGColHdrStartDragEventArgs e);
    public delegate void iGColHdrXButtonClickEventHandler(object sender, iGColHdrXButtonClickEventArgs e);
    public delegate void iGColOrderChangedEventHandler(object sender, iGColOrderChangedEventArgs e);
    public delegate void iGColSetChangeEventHandler(object sender, iGColSetChangeEventArgs e);
    public delegate void iGColWidthEventHandler(object sender, iGColWidthEventArgs e);
    public enum iGControlPaintAppearance
    {
        Style3D,
        StyleFlat
    }
    /// <summary>
    /// Style3D is 0 in both enums, but StyleFlat is 1 in the public enum and 2 here, where 1 is
    /// StyleXP. A numeric cast of the public value 1 therefore gives StyleXP.
    /// </summary>
    internal enum iGControlPaintAppearanceInternal
    {
        Style3D,
        StyleXP,
        StyleFlat
    }
    /// <summary>
    /// Not flags, though HotPressed (3) equals Hot (1) | Pressed (2) numerically; Disabled is 4.
    /// </summary>
    public enum iGControlState
    {
        Normal, Hot, Pressed, HotPressed, Disabled
    }
    public delegate void iGCurCellChangeRequestEventHandler(object sender, iGCurCellChangeRequestEventArgs e);
    public delegate void iGCurCellChangedEventHandler(object sender, iGCurCellChangedEventArgs e);
    public delegate void iGCurColChangeRequestEventHandler(object sender, iGCurColChangeRequestEventArgs e);
    public delegate void iGCurColChangedEventHandler(object sender, iGCurColChangedEventArgs e);
    public delegate void iGCurRowChangeRequestEventHandler(object sender, iGCurRowChangeRequestEventArgs e);
    public delegate void iGCurRowChangedEventHandler(object sender, iGCurRowChangedEventArgs e);
    /// <summary>
    /// Cells, column headers and footer cells each have a draw delegate plus GetHeight and GetWidth
    /// delegates used for measuring.
    /// </summary>
    public delegate void iGCustomDrawCellEventHandler(object sender, iGCustomDrawCellEventArgs e);
    public delegate void iGCustomDrawCellGetHeightEventHandler(object sender, iGCustomDrawCellGetHeightEventArgs e);
    public delegate void iGCustomDrawCellGetWidthEventHandler(object sender, iGCustomDrawCellGetWidthEventArgs e);
    public delegate void iGCustomDrawColHdrEventHandler(object sender, iGCustomDrawColHdrEventArgs e);
    public delegate void iGCustomDrawColHdrGetHeightEventHandler(object sender, iGCustomDrawColHdrGetHeightEventArgs e);
    public delegate void iGCustomDrawColHdrGetWidthEventHandler(object sender, iGCustomDrawColHdrGetWidthEventArgs e);
    public delegate void iGCustomDrawComboButtonEventHandler(object sender, iGCustomDrawComboButtonEventArgs e);
    public delegate void iGCustomDrawControlEventHandler(object sender, iGCustomDrawControlEventArgs e);
    public delegate void iGCustomDrawEllipsisButtonEventHandler(object sender, iGCustomDrawEllipsisButtonEventArgs e);
    /// <summary>
    /// Unlike the other flags enums with NotSet, here NotSet is 4 and the value 1 is Foreground:
    /// Foreground | Background = 3, and None is 0.
    /// </summary>
    [Flags]
    [System.ComponentModel.TypeConverter("EvteRio.Windows.iGridLib.Design.iGFlagsEnumWithNotSetConverter, EvteRio.Windows.iGridLib.Design.11.1.0.net4, Version=11.1.0.0")]
    public enum iGCustomDrawFlags
    {
        None,
        Foreground = 1,
        Background = 2,
        NotSet = 4
    }
    /// <summary>
    /// The footer has its own cell drawing and measuring delegates, parallel to the cell ones
    /// above.
    /// </summary>
    public delegate void iGCustomDrawFooterCellEventHandler(object sender, iGCustomDrawFooterCellEventArgs e);
    public delegate void iGCustomDrawFooterCellGetHeightEventHandler(object sender, iGCustomDrawFooterCellGetHeightEventArgs e);
    public delegate void iGCustomDrawFooterCellGetWidthEventHandler(object sender, iGCustomDrawFooterCellGetWidthEventArgs e);
    public delegate void iGCustomDrawFooterRowHdrEventHandler(object sender, iGCustomDrawFooterRowHdrEventArgs e);
    public delegate void iGCustomDrawLevelIndentPartEventHandler(object sender, iGCustomDrawLevelIndentPartEventArgs e);
    public delegate void iGCustomDrawRowHdrBackgroundEventHandler(object sender, iGCustomDrawRowHdrBackgroundEventArgs e);
}
