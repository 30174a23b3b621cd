using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// What the mouse is over or pressing: the area, the row and column (with the number of rows
    /// and columns a merged item covers), the bounds and state of the item, and a Tag with the
    /// data of a running action (resizing, moving, selecting, auto scrolling).
    /// </summary>
    internal struct iGMouseEventsData
    {
        public static readonly iGMouseEventsData Empty = new iGMouseEventsData();

        // False only in Empty (and default) data.
        private bool fNotEmpty;

        public Point MousePos;
        public Point MouseDownMousePos;
        public MouseButtons MouseButton;
        public iGMouseArea Area;
        public int RowIndex;
        public int RowCount;
        public int ColOrder;
        public int ColCount;
        public iGControlState State;
        public Rectangle CellBounds;
        public bool HeaderGroupBox;
        public iGElemControl ElemControl;
        public Rectangle ElemControlBounds;
        public object Tag;
        public bool MouseDownOnAColHdr;
        public bool MouseDownOnTheCurCell;
        public bool IsHeaderExtraCell;
        public bool IsHeaderRowHdr;
        public bool IsFooterExtraCell;
        public bool IsFooterRowHdr;

        public iGMouseEventsData(int x, int y, MouseButtons mouseButton, iGMouseArea area,
            int rowIndex, int rowCount, int colOrder, int colCount, iGControlState state,
            Rectangle cellBounds, bool headerGroupBox, int groupBoxIndex, iGElemControl elemControl,
            Rectangle elemControlBounds, object tag)
        {
            fNotEmpty = true;
            MousePos = new Point(x, y);
            MouseDownMousePos = Point.Empty;
            MouseButton = mouseButton;
            Area = area;
            RowIndex = rowIndex;
            RowCount = rowCount;
            ColOrder = colOrder;
            ColCount = colCount;
            State = state;
            CellBounds = cellBounds;
            HeaderGroupBox = headerGroupBox;
            ElemControl = elemControl;
            ElemControlBounds = elemControlBounds;
            Tag = tag;
            MouseDownOnAColHdr = false;
            MouseDownOnTheCurCell = false;
            IsHeaderExtraCell = false;
            IsHeaderRowHdr = false;
            IsFooterExtraCell = false;
            IsFooterRowHdr = false;
        }

        public bool IsEmpty
        {
            get
            {
                return !fNotEmpty;
            }
        }

        /// <summary>
        /// The header cell to the far side of the columns; it covers all the header rows.
        /// </summary>
        public static iGMouseEventsData CreateHeaderExtraCellData(int headerRowCount, iGControlState state, Rectangle bounds, Point mousePos)
        {
            iGMouseEventsData data = new iGMouseEventsData(mousePos.X, mousePos.Y, MouseButtons.None, iGMouseArea.Header,
                0, headerRowCount, -1, 0, state, bounds, false, -1, iGElemControl.None, Rectangle.Empty, null);
            data.IsHeaderExtraCell = true;
            return data;
        }

        /// <summary>
        /// The part of the row header beside the header rows.
        /// </summary>
        public static iGMouseEventsData CreateHeaderRowHdrData(int headerRowCount, iGControlState state, Rectangle bounds, Point mousePos)
        {
            iGMouseEventsData data = new iGMouseEventsData(mousePos.X, mousePos.Y, MouseButtons.None, iGMouseArea.Header,
                0, headerRowCount, -1, 0, state, bounds, false, -1, iGElemControl.None, Rectangle.Empty, null);
            data.IsHeaderRowHdr = true;
            return data;
        }

        /// <summary>
        /// The footer cell to the far side of the columns; it covers all the footer rows.
        /// </summary>
        public static iGMouseEventsData CreateFooterExtraCellData(int footerRowCount, Rectangle bounds, Point mousePos)
        {
            iGMouseEventsData data = new iGMouseEventsData(mousePos.X, mousePos.Y, MouseButtons.None, iGMouseArea.Footer,
                0, footerRowCount, -1, 0, iGControlState.Normal, bounds, false, -1, iGElemControl.None, Rectangle.Empty, null);
            data.IsFooterExtraCell = true;
            return data;
        }

        /// <summary>
        /// The part of the row header beside the footer rows.
        /// </summary>
        public static iGMouseEventsData CreateFooterRowHdrData(int footerRowCount, Rectangle bounds, Point mousePos)
        {
            iGMouseEventsData data = new iGMouseEventsData(mousePos.X, mousePos.Y, MouseButtons.None, iGMouseArea.Footer,
                0, footerRowCount, -1, 0, iGControlState.Normal, bounds, false, -1, iGElemControl.None, Rectangle.Empty, null);
            data.IsFooterRowHdr = true;
            return data;
        }
    }

    /// <summary>
    /// The state of a column header drag (the Tag of the mouse data).
    /// </summary>
    internal class iGColMoveData
    {
        public Bitmap HeaderBitmap;
        public Bitmap ColHdrBitmap;
        public int ColHdrBitmapYDelta;
        public int StartOrder;
        public int EndOrder;
        public bool[] Rows;
        public bool CanBeGrouped;
        public int RealColOrder;
        public int RealColCount;
        public int AutoScrollDX;
        // The drop target found last; -1 means none.
        public int MoveToOrderOrGroupIndex = -1;
        public bool MoveToGroupBox;
        public bool CanPlaceTo;

        public iGColMoveData(Bitmap headerBitmap, Bitmap colHdrBitmap, int colHdrBitmapYDelta,
            int startOrder, int endOrder, bool[] rows, bool canBeGrouped,
            int realColOrder, int realColCount, int autoScrollDX)
        {
            HeaderBitmap = headerBitmap;
            ColHdrBitmap = colHdrBitmap;
            ColHdrBitmapYDelta = colHdrBitmapYDelta;
            StartOrder = startOrder;
            EndOrder = endOrder;
            Rows = rows;
            CanBeGrouped = canBeGrouped;
            RealColOrder = realColOrder;
            RealColCount = realColCount;
            AutoScrollDX = autoScrollDX;
        }
    }

    /// <summary>
    /// The state of a column resize (the Tag of the mouse data).
    /// </summary>
    internal class iGColResizeData
    {
        public int[] OldWidths;
        public int DeltaScrollPos;
        public int OldX;
        public int LastRight;
        public int VisibleAllowedCount;
        public int MinWidth;
        public int MaxWidth;
        // Width of the resized columns when the resize started.
        public int ColsWidth;

        public iGColResizeData(int[] oldWidths, int deltaScrollPos, int oldX, int lastRight,
            int visibleAllowedCount, int minWidth, int maxWidth, int colsLeft, int colsWidth)
        {
            OldWidths = oldWidths;
            DeltaScrollPos = deltaScrollPos;
            OldX = oldX;
            LastRight = lastRight;
            VisibleAllowedCount = visibleAllowedCount;
            MinWidth = minWidth;
            MaxWidth = maxWidth;
            ColsWidth = colsWidth;
        }
    }

    /// <summary>
    /// The state of a row resize (the Tag of the mouse data).
    /// </summary>
    internal class iGResizeRowData
    {
        public int BaseRowHeight;
        public int NewRowHeight;
        public int BaseVScrollBarValue;
        public int MinHeight;
        public int MaxHeight;
        public bool IsOverRowHdr;

        public iGResizeRowData(int baseRowHeight, int newRowHeight, int baseVScrollBarValue,
            int minHeight, int maxHeight, bool isOverRowHdr)
        {
            BaseRowHeight = baseRowHeight;
            NewRowHeight = newRowHeight;
            BaseVScrollBarValue = baseVScrollBarValue;
            MinHeight = minHeight;
            MaxHeight = maxHeight;
            IsOverRowHdr = isOverRowHdr;
        }
    }

    /// <summary>
    /// The state of a selection by dragging over cells (the Tag of the mouse data).
    /// </summary>
    internal class iGSelectCellsData
    {
        public int EndRowIndex;
        public int EndColOrder;
        public Rectangle EndBounds;
        public Rectangle CellsAreaBounds;
        public int AutoScrollDX;
        public int AutoScrollDY;
        public int OldHScrollValue;
        public int OldVScrollValue;

        public iGSelectCellsData(int endRowIndex, int endColOrder, Rectangle endBounds, Rectangle cellsAreaBounds,
            int autoScrollDX, int autoScrollDY, int oldHScrollValue, int oldVScrollValue)
        {
            EndRowIndex = endRowIndex;
            EndColOrder = endColOrder;
            EndBounds = endBounds;
            CellsAreaBounds = cellsAreaBounds;
            AutoScrollDX = autoScrollDX;
            AutoScrollDY = autoScrollDY;
            OldHScrollValue = oldHScrollValue;
            OldVScrollValue = oldVScrollValue;
        }
    }

    /// <summary>
    /// The state of auto scrolling with the mouse (the Tag of the mouse data).
    /// </summary>
    internal class iGAutoScrollData
    {
        public iGAutoScrollDirections Direction;
        public int DX;
        public int DY;

        public iGAutoScrollData(iGAutoScrollDirections direction, int dx, int dy)
        {
            Direction = direction;
            DX = dx;
            DY = dy;
        }
    }
}
