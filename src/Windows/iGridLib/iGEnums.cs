using System;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// Single bits, so that a caller can pass several events at once (evnts |= OnShowCol).
    /// </summary>
    [Flags]
    public enum iGAutoHeightEvents
    {
        None = 0,
        OnAddCol = 1 << 0,
        OnRemoveCol = 1 << 1,
        OnShowCol = 1 << 2,
        OnHideCol = 1 << 3,
        OnResizeCol = 1 << 4,
        OnContentsChange = 1 << 5,
        OnRemoveRow = 1 << 6,
        OnThemeChange = 1 << 7
    }

    /// <summary>
    /// The same NotSet layout as iGCellFlags: None is 0, NotSet bit 0, the options the bits above.
    /// </summary>
    [Flags]
    public enum iGCellDrawTypeFlags
    {
        None = 0,
        NotSet = 1,
        NoTextEdit = 1 << 1,
        Password = 1 << 2,
        HasEllipsisButton = 1 << 3,
        HideComboButton = 1 << 4,
        ComboPreferValue = 1 << 5,
        CheckThreeState = 1 << 6
    }

    /// <summary>
    /// GetCellKindAsMerged never returns None; None names a cell that is not merged, the same
    /// value as Normal.
    /// </summary>
    internal enum iGCellKindAsMerged
    {
        Normal,
        None = Normal,
        MergedRoot,
        MergedNonRoot
    }

    /// <summary>
    /// Cast to ContentAlignment by value, so the members carry the ContentAlignment values;
    /// NotSet is 0, which ContentAlignment does not use.
    /// </summary>
    public enum iGContentAlignment
    {
        NotSet = 0,
        TopLeft = 0x0001,
        TopCenter = 0x0002,
        TopRight = 0x0004,
        MiddleLeft = 0x0010,
        MiddleCenter = 0x0020,
        MiddleRight = 0x0040,
        BottomLeft = 0x0100,
        BottomCenter = 0x0200,
        BottomRight = 0x0400
    }

    /// <summary>
    /// What a custom control paint draws itself; tested bit by bit against SupportedFunctions.
    /// </summary>
    [Flags]
    public enum iGControlPaintFunctions
    {
        None = 0,
        CheckBox = 1 << 0,
        ComboButton = 1 << 1,
        EllipsisButton = 1 << 2,
        TreeButton = 1 << 3,
        Header = 1 << 4,
        SizeBox = 1 << 5,
        GroupBoxBackground = 1 << 6,
        ScrollBar = 1 << 7,
        ScrollBarCustomButton = 1 << 8
    }

    public enum iGEditResult
    {
        Commit,
        Cancel,
        Proceed
    }

    /// <summary>
    /// TextEdit, TextBox and Default all name the text box edit, the default kind of edit.
    /// </summary>
    internal enum iGEditType
    {
        TextEdit,
        Default = TextEdit,
        TextBox = TextEdit,
        CheckEdit,
        DropDownEdit
    }

    public enum iGElemControl
    {
        None,
        CheckBox,
        ComboButton,
        EllipsisButton,
        TreeButton,
        XButton
    }

    public enum iGEmptyStringAs
    {
        NotSet,
        Null,
        DBNull,
        Zero,
        String
    }

    [Flags]
    public enum iGExtendGridLinesMode
    {
        None = 0,
        Horizontal = 1 << 0,
        Vertical = 1 << 1
    }

    public enum iGFooterCellKind
    {
        Normal,
        RowHdr,
        Extra
    }

    [Flags]
    public enum iGGridLinesMode
    {
        None = 0,
        Horizontal = 1 << 0,
        Vertical = 1 << 1
    }

    public enum iGGridLinesZOrder
    {
        VerticalOverHorizontal
    }

    public enum iGGridSection
    {
        Cells,
        Header,
        Footer,
        RowTexts
    }

    public enum iGGroupBoxLayout
    {
        Row,
        Steps,
        Banners
    }

    /// <summary>
    /// The header parts that follow hot tracking, tested one bit at a time.
    /// </summary>
    [Flags]
    public enum iGHdrHotTrackFlags
    {
        None = 0,
        Background = 1 << 0,
        SortInfo = 1 << 1,
        Icon = 1 << 2,
        Text = 1 << 3
    }

    public enum iGHeaderPart
    {
        Item,
        ItemRight,
        SortUp,
        SortDown,
        XButton
    }

    [Flags]
    public enum iGHighlightSelCellItems
    {
        None = 0,
        Images = 1 << 0,
        Controls = 1 << 1
    }

    public enum iGMatchRule
    {
        Contains,
        Custom
    }

    internal enum iGMouseArea
    {
        None,
        Cells,
        Header,
        Footer,
        RowHdr,
        RowResize,
        PressedSelection
    }

    internal enum iGOrientation
    {
        Horizontal,
        Vertical
    }

    public enum iGPressedMouseMoveMode
    {
        Selection
    }

    public enum iGRowHdrGlyph
    {
        None,
        CurRow,
        Editing
    }

    public enum iGRowResizeMode
    {
        None,
        RowHdr,
        RowHdrAndFrozenCols,
        RowHdrAndAllCols
    }

    public enum iGRowSelectionInCellModeTypes
    {
        None,
        SingleRow,
        MultipleRows
    }

    /// <summary>
    /// Normal, Default and DataRow all name a plain data row (the value of a default row data);
    /// the group rows are the other two.
    /// </summary>
    public enum iGRowType
    {
        Normal,
        Default = Normal,
        DataRow = Normal,
        AutoGroupRow,
        ManualGroupRow
    }

    internal enum iGRowVisibleProp
    {
        Visible,
        VisibleFiltered
    }

    public enum iGScrollBarCustomButtonAlign
    {
        Near,
        Far
    }

    /// <summary>
    /// Lower is the track between the minimum arrow and the thumb, Upper the track between the
    /// thumb and the maximum arrow.
    /// </summary>
    public enum iGScrollBarPart
    {
        ArrowBtnUp,
        ArrowBtnDown,
        ArrowBtnLeft,
        ArrowBtnRight,
        ThumbBtnHorz,
        ThumbBtnVert,
        LowerTrackHorz,
        UpperTrackHorz,
        LowerTrackVert,
        UpperTrackVert
    }

    public enum iGScrollBarVisibility
    {
        OnDemand,
        Always,
        Hide
    }

    public enum iGSearchAsTypeMode
    {
        None,
        Seek,
        Filter
    }

    public enum iGSelectionMode
    {
        None,
        One,
        MultiSimple,
        MultiExtended
    }

    public enum iGSizeBoxAlign
    {
        Left,
        Right
    }

    internal enum iGSortArrowDirection
    {
        Up,
        Down
    }

    public enum iGSortOrder
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>
    /// The sort kinds are single bits. Value, AuxValue, ImageIndex, Style and DrawType name the
    /// source of a change and hold the bits of every kind that depends on it, so
    /// (source &amp; kind) == kind tells whether the change can move a row sorted by that kind.
    /// </summary>
    [Flags]
    public enum iGSortType
    {
        None = 0,
        ByValue = 1 << 0,
        ByText = 1 << 1,
        ByTextNoCase = 1 << 2,
        ByAuxValue = 1 << 3,
        ByImageIndex = 1 << 4,
        ByForeColor = 1 << 5,
        ByBackColor = 1 << 6,
        ByFont = 1 << 7,
        BySelected = 1 << 8,
        Custom = 1 << 9,

        Value = ByValue | ByText | ByTextNoCase | Custom,
        AuxValue = ByAuxValue | Custom,
        ImageIndex = ByImageIndex | Custom,
        Style = ByText | ByTextNoCase | ByImageIndex | ByForeColor | ByBackColor | ByFont | Custom,
        DrawType = ByText | ByTextNoCase
    }

    /// <summary>
    /// Converted to StringFormatFlags by a cast that flips bit 0x1000, so NotSet takes a bit that
    /// StringFormatFlags does not use.
    /// </summary>
    [Flags]
    public enum iGStringFormatFlags
    {
        None = 0,
        NotSet = 1 << 20
    }

    /// <summary>
    /// Cast to StringTrimming by value (0 to 5); NotSet comes after those values.
    /// </summary>
    public enum iGStringTrimming
    {
        NotSet = 6
    }

    public enum iGTextPosToImage
    {
        NotSet,
        Horizontally,
        Vertically,
        Over
    }

    /// <summary>
    /// The state of the tree line drawn in one level of a row.
    /// </summary>
    public enum iGTreeBranchState
    {
        NotSpecified,
        None,
        Up,
        Down,
        Full,
        Right
    }

    /// <summary>
    /// Hidden keeps the space of the button without drawing it, Invisible gives the space to the
    /// contents, Absent marks a cell that has no tree button at all.
    /// Visible and Hidden share the bit that the code tests with (state &amp; Visible) for "the row
    /// keeps the tree button's space"; Invisible and Absent have none of it.
    /// </summary>
    public enum iGTreeButtonState
    {
        Invisible = 0,
        Hidden = 1,
        Visible = 3,
        Absent = 4
    }

    public enum iGUnmergeCellsRequiredReason
    {
        Sorting,
        Grouping
    }
}
