/*
 * Declares the delegate types that carry the grid's events to their handlers. Each public one has
 * the standard .NET event shape: a sender object and an event-args instance of its own matching
 * type. Two more delegates are internal, so they are visible only inside this assembly. Every
 * delegate is multicast, so one event can have several handlers; they run in subscription order
 * and all receive the same args object.
 */
using System.Drawing;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The sender parameter is typed as object, so a handler has to cast it to reach whatever
    /// object the raising code passed. The args parameter is typed exactly, so no cast is needed
    /// there.
    /// </summary>
    public delegate void iGCustomDrawRowHdrForegroundEventHandler(object sender, iGCustomDrawRowHdrForegroundEventArgs e);
    public delegate void iGCustomDrawRowHdrGetHeightEventHandler(object sender, iGCustomDrawRowHdrGetHeightEventArgs e);
    public delegate void iGCustomDrawRowHdrGetWidthEventHandler(object sender, iGCustomDrawRowHdrGetWidthEventArgs e);
    public delegate void iGCustomGroupValueEventHandler(object sender, iGCustomGroupValueEventArgs e);
    public delegate void iGCustomSortEventHandler(object sender, iGCustomSortEventArgs e);
    public delegate void iGEllipsisButtonClickEventHandler(object sender, iGEllipsisButtonClickEventArgs e);
    public delegate void iGFillWithDataRowAddedEventHandler(object sender, iGFillWithDataRowAddedEventArgs e);
    public delegate void iGFooterCellClickEventHandler(object sender, iGFooterCellClickEventArgs e);
    public delegate void iGFooterCellDoubleClickEventHandler(object sender, iGFooterCellDoubleClickEventArgs e);
    public delegate void iGFooterCellDynamicContentsEventHandler(object sender, iGFooterCellDynamicContentsEventArgs e);
    public delegate void iGFooterCellDynamicFormattingEventHandler(object sender, iGFooterCellDynamicFormattingEventArgs e);
    public delegate void iGFooterCellDynamicStringFormatEventHandler(object sender, iGFooterCellDynamicStringFormatEventArgs e);
    public delegate void iGFooterCellMouseDownEventHandler(object sender, iGFooterCellMouseDownEventArgs e);
    public delegate void iGFooterCellMouseEnterLeaveEventHandler(object sender, iGFooterCellMouseEnterLeaveEventArgs e);
    public delegate void iGFooterCellMouseMoveEventHandler(object sender, iGFooterCellMouseMoveEventArgs e);
    public delegate void iGFooterCellMouseUpEventHandler(object sender, iGFooterCellMouseUpEventArgs e);
    public delegate void iGIncludeRowInTotalsCalculationEventHandler(object sender, iGIncludeRowInTotalsCalculationEventArgs e);
    public delegate void iGRequestAutoCompleteControlEventHandler(object sender, iGRequestAutoCompleteControlEventArgs e);
    public delegate void iGRequestCellToolTipTextEventHandler(object sender, iGRequestCellToolTipTextEventArgs e);
    public delegate void iGRequestColHdrToolTipTextEventHandler(object sender, iGRequestColHdrToolTipTextEventArgs e);
    public delegate void iGRequestEditEventHandler(object sender, iGRequestEditEventArgs e);
    public delegate void iGRequestElemControlToolTipTextEventHandler(object sender, iGRequestElemControlToolTipTextEventArgs e);
    public delegate void iGRequestFooterCellToolTipTextEventHandler(object sender, iGRequestFooterCellToolTipTextEventArgs e);
    public delegate void iGRequestRowResizeEventHandler(object sender, iGRequestRowResizeEventArgs e);
    /// <summary>
    /// The same e instance goes to every handler in the invocation list. If an args type has
    /// settable members, a later handler sees, and can overwrite, what an earlier one set. The
    /// raising code reads whatever the last handler left.
    /// </summary>
    public delegate void iGRequestSearchAsTypeMatchRuleEventHandler(object sender, iGRequestSearchAsTypeMatchRuleEventArgs e);
    public delegate void iGRowDividerDoubleClickEventHandler(object sender, iGRowDividerDoubleClickEventArgs e);
    public delegate void iGRowHdrClickEventHandler(object sender, iGRowHdrClickEventArgs e);
    public delegate void iGRowHdrDoubleClickEventHandler(object sender, iGRowHdrDoubleClickEventArgs e);
    public delegate void iGRowHdrDynamicColorEventHandler(object sender, iGRowHdrDynamicColorEventArgs e);
    public delegate void iGRowHdrMouseDownEventHandler(object sender, iGRowHdrMouseDownEventArgs e);
    public delegate void iGRowHdrMouseEnterLeaveEventHandler(object sender, iGRowHdrMouseEnterLeaveEventArgs e);
    public delegate void iGRowHdrMouseMoveEventHandler(object sender, iGRowHdrMouseMoveEventArgs e);
    public delegate void iGRowHdrMouseUpEventHandler(object sender, iGRowHdrMouseUpEventArgs e);
    public delegate void iGRowHeightEventHandler(object sender, iGRowHeightEventArgs e);
    public delegate void iGRowSetChangeEventHandler(object sender, iGRowSetChangeEventArgs e);
    public delegate void iGRowVisibleChangedEventHandler(object sender, iGRowVisibleChangedEventArgs e);
    public delegate void iGScrollBarCustomButtonClickEventHandler(object sender, iGScrollBarCustomButtonClickEventArgs e);
    public delegate void iGScrollBarCustomButtonDrawEventHandler(object sender, iGScrollBarCustomButtonDrawEventArgs e);
    public delegate void iGScrollBarCustomButtonMouseDownUpEventHandler(object sender, iGScrollBarCustomButtonMouseDownUpEventArgs e);
    public delegate void iGScrollBarCustomButtonMouseEnterLeaveEventHandler(object sender, iGScrollBarCustomButtonMouseEnterLeaveEventArgs e);
    public delegate void iGScrollBarCustomButtonMouseMoveEventHandler(object sender, iGScrollBarCustomButtonMouseMoveEventArgs e);
    /// <summary>
    /// If a handler throws, the handlers after it in the invocation list do not run. The exception
    /// then propagates to the code that raised the event.
    /// </summary>
    public delegate void iGScrollBarValueChangingEventHandler(object sender, iGScrollBarValueChangingEventArgs e);
    public delegate void iGScrollEventHandler(object sender, iGScrollEventArgs e);
    public delegate void iGSearchAsTypeCustomCompareEventHandler(object sender, iGSearchAsTypeCustomCompareEventArgs e);
    public delegate void iGSelectionChangingEventHandler(object sender, iGSelectionChangingEventArgs e);
    public delegate void iGSelectionStartEndChangeEventHandler(object sender, iGSelectionStartEndChangeEventArgs e);
    public delegate void iGStartDragCellEventHandler(object sender, iGStartDragCellEventArgs e);
    public delegate void iGTextBoxEventHandler(object sender, iGTextBoxEventArgs e);
    public delegate void iGTextBoxFilterCharEventHandler(object sender, iGTextBoxFilterCharEventArgs e);
    public delegate void iGTextBoxKeyDownEventHandler(object sender, iGTextBoxKeyDownEventArgs e);
    public delegate void iGTextBoxKeyPressEventHandler(object sender, iGTextBoxKeyPressEventArgs e);
    public delegate void iGTextBoxKeyUpEventHandler(object sender, iGTextBoxKeyUpEventArgs e);
    public delegate void iGTextBoxMouseEventHandler(object sender, iGTextBoxMouseEventArgs e);
    public delegate void iGTextBoxTextChangedEventHandler(object sender, iGTextBoxTextChangedEventArgs e);
    public delegate void iGUnmergeCellsRequiredEventHandler(object sender, iGUnmergeCellsRequiredEventArgs e);

    /// <summary>
    /// Paints into g with the given origin; the grid uses it to draw a control into a bitmap.
    /// </summary>
    internal delegate void iGDrawTransparentDelegate(Graphics g, int x, int y);
    /// <summary>
    /// A predicate over a row index that returns a bool. Invoking a null instance throws
    /// NullReferenceException, so the instance must be assigned before the call.
    /// </summary>
    internal delegate bool iGIsRowVisibleDelegate(int rowIndex);
}
