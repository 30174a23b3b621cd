/*
 * Handles dragging column headers to reorder columns or to move them into and out of the group
 * box, and tracks the mouse over the footer. StartColMove turns a header press into a drag once
 * the pointer has moved far enough and stores an iGColMoveData, with snapshot bitmaps of the
 * header, in fMouseData.Tag. DrawColMoveHdr draws each frame from that snapshot, works out the
 * drop target and whether it is allowed, and caches both in the move data.
 * DoStopHeaderActionColMove later applies the cached target and disposes the bitmaps. The footer
 * methods keep fMouseData in step with the footer cell, footer row header or extra cell under the
 * pointer, and stop as soon as an event handler leaves fMouseData empty.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Imaging;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize
    {
        /// <summary>
        /// Internal.
        /// </summary>
        private void DrawColMoveHdr(int x, int y, out int moveColHdrDrawX, out int moveColHdrDrawY)
        {
            bool rightToLeft = (RightToLeft == RightToLeft.Yes);
            // The cast needs Tag to hold the iGColMoveData that StartColMove stored; IsColMoving
            // checks for exactly that.
            iGColMoveData colMoveData = (iGColMoveData)fMouseData.Tag;
            using (Graphics graphics = CreateGraphics())
            {
                // The frame is built in an off-screen bitmap the size of the header snapshot and
                // reaches the control in a single draw at the end of the method.
                using (Bitmap bitmap = new Bitmap(colMoveData.HeaderBitmap.Width, colMoveData.HeaderBitmap.Height, graphics))
                {
                    using (Graphics memGraphics = Graphics.FromImage(bitmap))
                    {
                        int borderWidth = GetEffectiveBorderWidth();
                        // The clip covers the client area inside the border, so the final draw
                        // cannot paint over the border.
                        graphics.SetClip(new System.Drawing.Rectangle(borderWidth, borderWidth, Width - 2 * borderWidth, Height - 2 * borderWidth));
                        // Each frame starts from the clean snapshot, which removes the dragged
                        // image and arrow drawn in the previous frame.
                        memGraphics.DrawImageUnscaled(colMoveData.HeaderBitmap, 0, 0);

                        // The dragged image keeps the offset it had from the pointer at the press.
                        // Example: CellBounds.X 100, press at x 130, pointer now at 200 gives a
                        // left edge of 170.
                        moveColHdrDrawX = fMouseData.CellBounds.X + x - fMouseData.MousePos.X;
                        // The image follows the pointer vertically only when it could be dropped
                        // into the group box; otherwise it stays on the pressed header row,
                        // shifted by ColHdrBitmapYDelta.
                        if (fGroupBoxVisible && colMoveData.CanBeGrouped)
                        {
                            moveColHdrDrawY = fMouseData.CellBounds.Y + y - fMouseData.MousePos.Y;
                            int headerAreaHeight = GetHeaderAreaHeight();
                            // draw2 is how far the image's bottom would run past the header area
                            // plus border; the image is moved up by that much. Example: Y 60,
                            // height 20, header area 70, border 2 gives 8, so Y becomes 52.
                            int draw2 = moveColHdrDrawY + colMoveData.ColHdrBitmap.Height - headerAreaHeight - borderWidth;
                            if (draw2 > 0)
                                moveColHdrDrawY = moveColHdrDrawY - draw2;
                            // The top is clamped after the bottom, so an image taller than the
                            // header area is pinned to the top border.
                            if (moveColHdrDrawY < borderWidth)
                                moveColHdrDrawY = borderWidth;
                        } else
                            moveColHdrDrawY = fMouseData.CellBounds.Y + colMoveData.ColHdrBitmapYDelta;
                        // Drawn through fColMoveImageAttributes rather than copied as is, so the
                        // dragged header can look different from the snapshot behind it.
                        memGraphics.DrawImage(colMoveData.ColHdrBitmap,
                            new System.Drawing.Rectangle(moveColHdrDrawX, moveColHdrDrawY, colMoveData.ColHdrBitmap.Width, colMoveData.ColHdrBitmap.Height),
                            0, 0, colMoveData.ColHdrBitmap.Width, colMoveData.ColHdrBitmap.Height,
                            GraphicsUnit.Pixel, fColMoveImageAttributes);

                        // canPlaceTo becomes the cached CanPlaceTo; overGroupBox decides whether
                        // the column-order target is worked out at all.
                        bool canPlaceTo = false;
                        bool overGroupBox = false;
                        if (fGroupBoxVisible)
                        {
                            Rectangle groupBoxRect = GetGroupBoxBounds(rightToLeft);
                            // Any pointer above the group box's bottom edge targets the group box,
                            // whatever its x.
                            if (y < groupBoxRect.Bottom)
                            {
                                overGroupBox = true;
                                // Gives the group slot to insert at and, in draw1x, the x where
                                // the insertion arrow is centred.
                                int groupIndexToInsert = GetGroupIndexToInsert(graphics, x, rightToLeft, out int draw1x);
                                int colIdx = fColIdxFromOrd[fMouseData.ColOrder];
                                // A drop counts only if the columns are groupable and either
                                // several columns are moved, there is no last group object, the
                                // column is not sorted in it, or the slot is not directly before
                                // or after its current SortIndex. Example: SortIndex 2 with slot 2
                                // or 3 would leave the order unchanged, so dragging is false.
                                bool dragging = colMoveData.CanBeGrouped &&
                                    (fMouseData.ColCount > 1 || (fLastGroupObject == null ||
                                    fLastGroupObject.fParams[colIdx].SortType == iGSortType.None ||
                                    !(fLastGroupObject.fParams[colIdx].SortIndex == groupIndexToInsert - 1 ||
                                    fLastGroupObject.fParams[colIdx].SortIndex == groupIndexToInsert)));

                                if (dragging)
                                {
                                    int ii;
                                    // Past the last group header there is no header at index
                                    // Count, so the arrow is placed under the last existing one.
                                    if (fLastGroupObject != null && fLastGroupObject.Count != 0 && groupIndexToInsert == fLastGroupObject.Count)
                                        ii = groupIndexToInsert - 1;
                                    else
                                        ii = groupIndexToInsert;
                                    // draw2y is the y just below the group-box header at slot ii,
                                    // where the arrow's top is drawn.
                                    int draw2y = GetGroupBoxColHdrY(ii, borderWidth) + GetGroupBoxColHdrHeight();
                                    // When the column is already grouped before the slot, removing
                                    // it shifts later slots down by one. Example: SortIndex 1 with
                                    // slot 3 becomes 2.
                                    if (fLastGroupObject != null && fLastGroupObject.fParams[colIdx].SortType != iGSortType.None &&
                                        groupIndexToInsert > fLastGroupObject.fParams[colIdx].SortIndex)
                                    {
                                        groupIndexToInsert--;
                                    }
                                    // If the target is the same as in the previous frame, the
                                    // cached answer is reused and DoColHdrDragging is not called
                                    // again.
                                    if (colMoveData.MoveToGroupBox && colMoveData.MoveToOrderOrGroupIndex == groupIndexToInsert)
                                        canPlaceTo = colMoveData.CanPlaceTo;
                                    else
                                    {
                                        // If fMouseData is empty after DoColHdrDragging, the frame
                                        // is abandoned without drawing to the control and without
                                        // updating the move data.
                                        canPlaceTo = DoColHdrDragging(groupIndexToInsert, true);
                                        if (fMouseData.IsEmpty)
                                            return;
                                    }

                                    if (canPlaceTo)
                                    {
                                        // The icon is loaded from resources on first use and kept
                                        // in the field for later frames.
                                        if (fArrowUpIcon == null)
                                            fArrowUpIcon = new Icon(GetResourceStream("Runtime.ArrowUp.ico"));
                                        // A zero-size rectangle only gives the position;
                                        // DrawIconUnstretched uses the icon's own size, and the
                                        // arrow is centred on draw1x.
                                        memGraphics.DrawIconUnstretched(fArrowUpIcon, new System.Drawing.Rectangle(draw1x - fArrowUpIcon.Width / 2, draw2y, 0, 0));
                                    }
                                    colMoveData.MoveToOrderOrGroupIndex = groupIndexToInsert;
                                    colMoveData.MoveToGroupBox = true;
                                    colMoveData.CanPlaceTo = canPlaceTo;
                                } else
                                {
                                    // -1 marks no target; with CanPlaceTo false,
                                    // DoStopHeaderActionColMove applies nothing.
                                    colMoveData.CanPlaceTo = false;
                                    colMoveData.MoveToOrderOrGroupIndex = -1;
                                }
                            }
                        }

                        if (!overGroupBox)
                        {
                            bool notEmpty;
                            int colOrder;
                            int cellBoundsX;
                            int cellWidth;
                            // cellSpan becomes 1 when the drop point lies after the last column,
                            // so the boundary is the right side of the found cell instead of its
                            // left side.
                            int cellSpan = 0;

                            // With no visible columns, the target is the moved columns' own order,
                            // at the start of the cell area just after the row header.
                            if (fVisibleColCount != 0)
                            {
                                if (GetColFromXInternal(x, 0, true, out colOrder, out cellBoundsX, out cellWidth, 1073741823,
                                    rightToLeft, out bool isLastVisibleCol))
                                {
                                    notEmpty = true;

                                    int colIdx;
                                    iGColData colData;
                                    if (rightToLeft)
                                    {
                                        // In right-to-left layout the left half of a column means
                                        // "after it". The loop advances to the next visible
                                        // column, skipping hidden ones, moves cellBoundsX left by
                                        // that column's width, and stops at RealColOrder; after
                                        // the last column, cellSpan is set to 1 instead.
                                        if (x < cellBoundsX + cellWidth / 2)
                                        {
                                            if (colOrder == fColCount - 1)
                                                cellSpan = 1;
                                            else
                                            {
                                                do
                                                {
                                                    colOrder++;
                                                    colIdx = fColIdxFromOrd[colOrder];
                                                    colData = fColDatas[colIdx];
                                                    if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIdx))
                                                    {
                                                        cellWidth = colData.Width;
                                                        cellBoundsX -= cellWidth;
                                                        break;
                                                    }
                                                    cellWidth = 0;
                                                } while (colOrder < colMoveData.RealColOrder);
                                            }
                                        } else
                                        {
                                            // Pointer in the leading half: step back over hidden
                                            // columns just before colOrder, so the target follows
                                            // the previous visible column, but never back into or
                                            // just before the dragged block.
                                            while (colOrder > colMoveData.RealColOrder + colMoveData.RealColCount)
                                            {
                                                colIdx = fColIdxFromOrd[colOrder - 1];
                                                colData = fColDatas[colIdx];
                                                if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIdx))
                                                    break;
                                                colOrder--;
                                                cellBoundsX += cellWidth;
                                                cellWidth = 0;
                                            }
                                        }
                                    } else
                                    {
                                        // Same choice as the right-to-left branch, mirrored: the
                                        // right half of a column targets the position after it,
                                        // and cellBoundsX moves right as columns are skipped.
                                        if (x > cellBoundsX + cellWidth / 2)
                                        {
                                            if (colOrder == fColCount - 1)
                                                cellSpan = 1;
                                            else
                                            {
                                                do
                                                {
                                                    colOrder++;
                                                    cellBoundsX += cellWidth;
                                                    colIdx = fColIdxFromOrd[colOrder];
                                                    colData = fColDatas[colIdx];
                                                    if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIdx))
                                                    {
                                                        cellWidth = colData.Width;
                                                        break;
                                                    }
                                                    cellWidth = 0;
                                                } while (colOrder < colMoveData.RealColOrder);
                                            }
                                        } else
                                        {
                                            while (colOrder > colMoveData.RealColOrder + colMoveData.RealColCount)
                                            {
                                                colIdx = fColIdxFromOrd[colOrder - 1];
                                                colData = fColDatas[colIdx];
                                                if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIdx))
                                                    break;
                                                colOrder--;
                                                cellWidth = 0;
                                            }
                                        }
                                    }

                                    // After the dragged block, the target moves right past hidden
                                    // columns that cannot be separated from their left neighbour,
                                    // so the drop does not split them off; reaching the last
                                    // column means "after the end".
                                    if (colOrder > colMoveData.RealColOrder + colMoveData.RealColCount && cellSpan == 0)
                                    {
                                        while (true)
                                        {
                                            colIdx = fColIdxFromOrd[colOrder];
                                            colData = fColDatas[colIdx];
                                            if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIdx) ||
                                                CanSeparateCols(fColIdxFromOrd[colOrder - 1], colIdx, colMoveData.Rows))
                                            {
                                                break;
                                            }
                                            if (colOrder == fColCount - 1)
                                            {
                                                cellSpan = 1;
                                                break;
                                            }
                                            colOrder++;
                                        }
                                    } else if (colOrder < colMoveData.RealColOrder)
                                    {
                                        // Before the dragged block, the target moves left past
                                        // hidden columns that cannot be separated from the column
                                        // to their right. The walk stops at order 1.
                                        while (true)
                                        {
                                            if (colOrder <= 1)
                                                break;
                                            colIdx = fColIdxFromOrd[colOrder - 1];
                                            colData = fColDatas[colIdx];
                                            if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIdx) ||
                                                CanSeparateCols(colIdx, fColIdxFromOrd[colOrder], colMoveData.Rows))
                                            {
                                                break;
                                            }
                                            colOrder--;
                                        }
                                    }
                                } else
                                {
                                    // The pointer is over no column, so there is no target.
                                    notEmpty = false;
                                }
                            } else
                            {
                                notEmpty = true;
                                colOrder = colMoveData.RealColOrder;
                                // The target x is the edge of the cell area next to the row
                                // header, on the right in right-to-left layout.
                                cellBoundsX = rightToLeft ? Width - borderWidth - fRowHeader.EffectiveWidth() : borderWidth + fRowHeader.EffectiveWidth();
                                cellWidth = 0;
                            }

                            if (notEmpty)
                            {
                                bool origColCountVisibleCols;
                                // origColCountVisibleCols tells whether the drop changes what the
                                // user sees. From the group box it always does. A target inside or
                                // at the edges of the dragged block does not; otherwise it does
                                // only if a visible column lies between the block and the target.
                                if (fMouseData.HeaderGroupBox)
                                    origColCountVisibleCols = true;
                                else
                                {
                                    if (colOrder >= colMoveData.RealColOrder && colOrder + cellSpan <= colMoveData.RealColOrder + colMoveData.RealColCount)
                                        origColCountVisibleCols = false;
                                    else
                                        origColCountVisibleCols = AreThereVisibleColBetween(colMoveData.RealColOrder, colMoveData.RealColCount, colOrder + cellSpan);
                                }
                                // Converts the insertion point into an order counted after the
                                // block is removed. Example: block at 2 with count 2 and target 6
                                // gives 4.
                                if (colOrder >= colMoveData.RealColOrder + colMoveData.RealColCount)
                                    colOrder = colOrder + cellSpan - colMoveData.RealColCount;
                                // The target must lie within StartOrder..EndOrder, the range
                                // CanMoveCols gave when the drag started.
                                if (origColCountVisibleCols && colMoveData.StartOrder <= colOrder && colMoveData.EndOrder >= colOrder)
                                {
                                    // Reuses the cached answer when the column target equals the
                                    // previous frame's.
                                    if (!colMoveData.MoveToGroupBox && colMoveData.MoveToOrderOrGroupIndex == colOrder)
                                        canPlaceTo = colMoveData.CanPlaceTo;
                                    else
                                    {
                                        // The placement rules are checked first; DoColHdrDragging
                                        // is reached only for an allowed target, and errorMsg is
                                        // not used here.
                                        canPlaceTo = CanPlaceColsTo(colMoveData.RealColOrder, colOrder, colMoveData.RealColCount, colMoveData.Rows, out string errorMsg);

                                        if (canPlaceTo)
                                        {
                                            canPlaceTo = DoColHdrDragging(colOrder, false);
                                            if (fMouseData.IsEmpty)
                                                return;
                                        }
                                    }
                                    if (canPlaceTo)
                                    {
                                        if (fArrowsIcon == null)
                                            fArrowsIcon = new Icon(GetResourceStream("Runtime.Arrows.ico"));
                                        int draw1x;
                                        // The arrow goes on the chosen boundary: in left-to-right
                                        // layout the cell's left edge, or its right edge when
                                        // cellSpan is 1; in right-to-left layout the mirror, with
                                        // one pixel added on the right edge.
                                        if (rightToLeft)
                                            draw1x = cellBoundsX + (1 - cellSpan) * cellWidth + 1;
                                        else
                                            draw1x = cellBoundsX + cellSpan * cellWidth;
                                        draw1x -= 8;
                                        int draw1y;
                                        // Vertically, a drag from the group box centres the arrow
                                        // on the first header row, counted up from the snapshot's
                                        // bottom; otherwise it centres on the pressed cell.
                                        if (fMouseData.HeaderGroupBox)
                                            draw1y = colMoveData.HeaderBitmap.Height - fHeaderRows[0].Height / 2 - 4;
                                        else
                                            draw1y = fMouseData.CellBounds.Y + fMouseData.CellBounds.Height / 2 - 4;
                                        memGraphics.DrawIconUnstretched(fArrowsIcon, new System.Drawing.Rectangle(draw1x, draw1y, 0, 0));
                                    }
                                }
                                // The result is stored even when placement is refused, so the next
                                // frame can reuse it and the drop knows whether to apply
                                // MoveToOrderOrGroupIndex.
                                colMoveData.CanPlaceTo = canPlaceTo;
                                colMoveData.MoveToOrderOrGroupIndex = colOrder;
                                colMoveData.MoveToGroupBox = false;
                            } else
                            {
                                colMoveData.CanPlaceTo = false;
                                colMoveData.MoveToOrderOrGroupIndex = -1;
                            }
                        }

                        // The finished frame is drawn to the control in one call.
                        graphics.DrawImageUnscaled(bitmap, 0, 0);
                    }
                }
            }
        }


        /// <summary>
        /// Returns true once a drag is in progress. While Tag is null it checks the press, the
        /// distance moved and the permissions, and builds the move data; once Tag is set, every
        /// later call returns true at once.
        /// </summary>
        private bool StartColMove(int x, int y)
        {
            if (fMouseData.Tag == null)
            {
                if (!fMouseData.MouseDownOnAColHdr)
                    return false;
                // A drag starts after 5 pixels of horizontal movement; when the group box is
                // shown, 5 pixels of vertical movement also start it. Example: 3 right and 10 down
                // starts a drag only with the group box visible.
                if (System.Math.Abs(x - fMouseData.MouseDownMousePos.X) < 5)
                {
                    if (!fGroupBoxVisible)
                        return false;
                    if (System.Math.Abs(y - fMouseData.MouseDownMousePos.Y) < 5)
                        return false;
                }
                // CanMoveCols gives the order range the columns may move within and the rows data
                // kept in the move data.
                if (!CanMoveCols(fMouseData.ColOrder, fMouseData.ColCount, out int realStartOrder, out int realEndOrder, out bool[] rows, out string errorMsg))
                    return false;
                // DoColHdrStartDrag can refuse the drag, and afterwards fMouseData may be empty;
                // either way no drag starts.
                if (!DoColHdrStartDrag())
                    return false;
                if (fMouseData.IsEmpty)
                    return false;

                // Despite its name, the second out value is the merged block's column count, not
                // an order.
                GetMergedColHdrLeftAndRightOrder(fMouseData.ColOrder, out int mergedColHdrLeftOrder, out int mergedColHdrRightOrder);
                if (mergedColHdrRightOrder > 1)
                {
                    // Let's test whether the user wants to drag
                    // the merged column header we are over when we want to drag this column.
                    int visibleColCount = GetVisibleColCount(mergedColHdrLeftOrder, mergedColHdrRightOrder);
                    // If the pressed header is part of a wider merged block with exactly one
                    // visible column (none when dragging from the group box), the whole merged
                    // block is dragged when it may be moved.
                    if ((fMouseData.HeaderGroupBox && visibleColCount == 0) ||
                        (!fMouseData.HeaderGroupBox && visibleColCount == 1))
                    {
                        if (CanMoveCols(mergedColHdrLeftOrder, mergedColHdrRightOrder,
                            out int realStartOrder1, out int realEndOrder1, out bool[] rows1, out errorMsg))
                        {
                            fMouseData.Tag = GetColMoveData(realStartOrder1, realEndOrder1,
                                rows1, mergedColHdrLeftOrder, mergedColHdrRightOrder);
                            return true;
                        }
                    }
                }
                // Otherwise exactly the pressed columns are dragged.
                fMouseData.Tag = GetColMoveData(realStartOrder, realEndOrder, rows,
                    fMouseData.ColOrder, fMouseData.ColCount);
            }
            return true;
        }

        /// <summary>
        /// Requirement: colOrder1 + colCount1 != colOrder2
        /// </summary>
        private bool AreThereVisibleColBetween(int colOrder1, int colCount1, int colOrder2)
        {
            int start, end;
            if (colOrder2 > colOrder1)
            {
                start = colOrder1 + colCount1;
                end = colOrder2 - 1;
            } else
            {
                start = colOrder2;
                end = colOrder1 - 1;
            }
            for (int i = start; i <= end; i++)
            {
                int colIdx = fColIdxFromOrd[i];
                if (IsColVisible(colIdx))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Internal. Determines whether column dragging is currently going on.
        /// </summary>
        private bool IsColMoving()
        {
            // Tag holding an iGColMoveData is what separates a started column drag from a left
            // press on the header that has not become one.
            return !fMouseData.IsEmpty && fMouseData.State == iGControlState.Pressed &&
                fMouseData.MouseButton == System.Windows.Forms.MouseButtons.Left &&
                fMouseData.Area == iGMouseArea.Header && fMouseData.Tag is iGColMoveData;
        }

        /// <summary>
        /// apply false cancels the drag. The pressed state is cleared first, and a drop happens
        /// only if the last frame found an allowed target.
        /// </summary>
        private void DoStopHeaderActionColMove(bool apply)
        {
            fMouseData.State = iGControlState.Normal;
            fMouseData.MouseButton = System.Windows.Forms.MouseButtons.None;
            iGColMoveData colMoveData = (iGColMoveData)fMouseData.Tag;
            if (apply && colMoveData.CanPlaceTo)
            {
                // These are read before DoColHdrEndDrag is called, so the later steps use the
                // values from the drag itself.
                bool fromGroupBox = fMouseData.HeaderGroupBox;
                int colOrder = fMouseData.ColOrder;
                int colCount = fMouseData.ColCount;

                // DoColHdrEndDrag can refuse the drop; the bitmaps are still disposed below.
                if (DoColHdrEndDrag(colMoveData.MoveToOrderOrGroupIndex, colMoveData.MoveToGroupBox))
                {
                    if (colMoveData.MoveToGroupBox)
                    {
                        if (CheckUnmergeCellsSortGroup(iGUnmergeCellsRequiredReason.Grouping, fColIdxFromOrd[colOrder] - 1))
                        {
                            // A column dragged within the group box is only moved to a new group
                            // position.
                            if (fromGroupBox)
                            {
                                SetGroupObjPropsFromLastGroupObj();
                                GroupObject.MoveGroupCol(fColIdxFromOrd[colOrder], colMoveData.MoveToOrderOrGroupIndex);
                            } else
                            {
                                // Counts the visible columns in the dragged range and records the
                                // index of the first one.
                                int visibleColCount = 0;
                                int firstVisibleColIndex = 0;
                                for (int i = colOrder; i < colOrder + colCount; i++)
                                {
                                    int colIdx = fColIdxFromOrd[i];
                                    if (IsColVisible(colIdx))
                                    {
                                        if (visibleColCount == 0)
                                            firstVisibleColIndex = colIdx;
                                        visibleColCount++;
                                    }
                                }
                                SetGroupObjPropsFromLastGroupObj();
                                // If we insert only one column we need to be smart when dragging header of an already present sorted column
                                if (visibleColCount == 1 && fLastGroupObject != null && fLastGroupObject.fParams[firstVisibleColIndex].SortType != iGSortType.None)
                                {
                                    GroupObject.MoveGroupCol(firstVisibleColIndex, colMoveData.MoveToOrderOrGroupIndex);
                                } else
                                {
                                    // Otherwise the dragged columns are inserted as group columns
                                    // at the chosen slot.
                                    GroupObject.InsertVisibleCols(colMoveData.MoveToOrderOrGroupIndex, colOrder, colCount);
                                }
                            }
                            // Regroups with the updated group object.
                            Group();
                        }
                    } else
                    {
                        // A drop on the column header either takes a column out of the group box
                        // or just reorders; MoveToOrderOrGroupIndex is already an order counted
                        // after the block is removed.
                        if (fromGroupBox)
                            RemoveColFromGroupBox(colOrder, colMoveData.RealColOrder, colMoveData.MoveToOrderOrGroupIndex, colMoveData.RealColCount);
                        else
                            MoveColsInternal(colMoveData.RealColOrder, colMoveData.MoveToOrderOrGroupIndex, colMoveData.RealColCount);
                    }
                }
            }
            // The snapshots are disposed on every path, applied or cancelled, and Invalidate
            // clears the drag image from the screen.
            colMoveData.ColHdrBitmap.Dispose();
            colMoveData.HeaderBitmap.Dispose();
            Invalidate();
        }

        /// <summary>
        /// Only if CheckUnmergeCellsSortGroup allows it, this clears the column's sort through its
        /// SortIndex, moves the columns from srcOrder to dstOrder, and regroups.
        /// </summary>
        private void RemoveColFromGroupBox(int colOrder, int srcOrder, int dstOrder, int colCount)
        {
            if (CheckUnmergeCellsSortGroup(iGUnmergeCellsRequiredReason.Grouping, fColIdxFromOrd[colOrder] - 1))
            {
                SetGroupObjPropsFromLastGroupObj();
                // Let's remove the sorting of the column, so that only the columns that the user intends will remain sorted
                GroupObject.SetSortOrder(GroupObject.fParams[fColIdxFromOrd[colOrder]].SortIndex, iGSortOrder.None);
                MoveColsInternal(srcOrder, dstOrder, colCount);
                Group();
            }
        }

        /// <summary>
        /// Builds both bitmaps used while dragging: a snapshot of the whole header area plus
        /// border, with background, header and scroll bars, and an image of the pressed header
        /// cell. Both are read from fMouseData, so it must describe the pressed header.
        /// </summary>
        private void GetColMoveDataHeaderBitmaps(out Bitmap headerBitmap, out Bitmap colHdrBitmap, out int colHdrBitmapYDelta)
        {
            colHdrBitmapYDelta = 0;
            using (Graphics graphics = CreateGraphics())
            {
                int borderWidth = GetEffectiveBorderWidth();
                int headerAreaHeight = GetHeaderAreaHeight();

                headerBitmap = new Bitmap(Width, headerAreaHeight + borderWidth, graphics);
                using (Graphics gr = Graphics.FromImage(headerBitmap))
                {
                    gr.Clear(BackColor);
                    OnPaintBackground(new PaintEventArgs(gr, new Rectangle(0, 0, headerBitmap.Width, headerBitmap.Height)));
                    DrawHeader(gr, borderWidth, borderWidth, headerBitmap.Width - 2 * borderWidth,
                        new Rectangle(0, 0, headerBitmap.Width, headerBitmap.Height));
                    DrawScrollBars(gr);
                }

                // Column header bitmap
                GetHeaderDrawParams(true, out IiGControlPaint headerControlPaint, out IiGControlPaint comboControlPaint, out iGIndent headerIndent, 
                    out bool headerHasBorder, out bool comboRenderWithXPStyles);

                int width = fMouseData.CellBounds.Width;
                int height = fMouseData.CellBounds.Height;
                Rectangle drawCellBounds = new Rectangle(0, 0, fMouseData.CellBounds.Width, fMouseData.CellBounds.Height);
                // Without header borders the cell image is trimmed of grid lines; a group-box
                // header is inset by one pixel on each side.
                if (!headerHasBorder)
                {
                    if (fMouseData.HeaderGroupBox)
                        drawCellBounds.Inflate(-1, -1);
                    else
                    {
                        int horzGridLineWidth = GetHeaderHGridLineWidth(fMouseData.RowIndex, headerHasBorder);
                        drawCellBounds.Width -= GetHeaderVGridLineWidth(fMouseData.ColOrder + fMouseData.ColCount - 1, headerHasBorder);
                        drawCellBounds.Height -= horzGridLineWidth;
                        // The bitmap grows by one pixel and the cell is drawn from x 1, which
                        // leaves room for the frame drawn below.
                        width++;
                        drawCellBounds.X += 1;
                        if (fGroupBoxVisible || fMouseData.RowIndex < GetHeaderLastVisibleRowIndex())
                        {
                            // to avoid having two horizontal merged header lines in the move bitmap,
                            // 'dock' the bitmap to the bottom of the move region
                            colHdrBitmapYDelta = -horzGridLineWidth;
                            height += horzGridLineWidth;
                            drawCellBounds.Y += horzGridLineWidth;
                        }
                    }
                }
                colHdrBitmap = new Bitmap(width, height, graphics);
                using (Graphics gr = Graphics.FromImage(colHdrBitmap))
                {
                    int colIdx = fColIdxFromOrd[fMouseData.ColOrder];
                    iGControlState colState = GetColHdrState(fMouseData.RowIndex, colIdx);
                    // fHeaderSpanMap is indexed row by row. Example: row 1, 10 columns and colIdx
                    // 3 give entry 13.
                    int cellSpan = fHeaderSpanMap[(fMouseData.RowIndex * fColCount) + colIdx];
                    DoDrawColHdr(gr, headerControlPaint, comboControlPaint, colState, cellSpan,
                        fMouseData.RowIndex, colIdx, drawCellBounds.X, drawCellBounds.Y, drawCellBounds.Width, drawCellBounds.Height,
                        iGSortOrder.None, -1, false, false, true, true, false, false, false);
                    // A 1-pixel frame in fGroupBoxColHdrBorderColor goes around the whole image.
                    using (System.Drawing.Pen pen = new System.Drawing.Pen(fGroupBoxColHdrBorderColor, 1f))
                        gr.DrawRectangle(pen, 0, 0, width - 1, height - 1);
                }
            }
        }

        /// <summary>
        /// The columns can be grouped only if none of them is non-groupable and fStaySorted is off.
        /// The snapshots are taken now, at drag start, and reused for every frame.
        /// </summary>
        private iGColMoveData GetColMoveData(int startOrder, int endOrder, bool[] rows, int realColOrder, int realColCount)
        {
            GetColMoveDataHeaderBitmaps(out Bitmap headerBitmap, out Bitmap colHdrBitmap, out int colHdrBitmapYDelta);

            bool canBeGrouped = !ColRangeContainsNonGroupableCols(fMouseData.ColOrder, fMouseData.ColCount) && !fStaySorted;
            return new iGColMoveData(headerBitmap, colHdrBitmap, colHdrBitmapYDelta, startOrder, endOrder, rows, canBeGrouped, realColOrder, realColCount, 0);
        }

        /// <summary>
        /// Walks left while the column cannot be separated from its left neighbour, stopping at
        /// order 1, and right up to the last column; boundColCount is the number of columns in that
        /// span. Example: orders 3 to 5 joined, colOrder 4 gives 3 and 3.
        /// </summary>
        private void GetMergedColHdrLeftAndRightOrder(int colOrder, out int boundColOrder, out int boundColCount)
        {
            boundColOrder = colOrder;
            while (boundColOrder > 1)
            {
                if (CanSeparateCols(fColIdxFromOrd[boundColOrder], fColIdxFromOrd[boundColOrder - 1], null))
                    break;
                boundColOrder--;
            }
            int i;
            for (i = colOrder; i < fColCount - 1; i++)
            {
                if (CanSeparateCols(fColIdxFromOrd[i], fColIdxFromOrd[i + 1], null))
                    break;
            }
            boundColCount = i - boundColOrder + 1;
        }

        /// <summary>
        /// Counts the visible columns in orders colOrder to colOrder + colCount - 1; the direction
        /// of the loop does not affect the result.
        /// </summary>
        private int GetVisibleColCount(int colOrder, int colCount)
        {
            int count = 0;
            for (int i = colOrder + colCount - 1;i >= colOrder;i--)
            {
                int colIdx = fColIdxFromOrd[i];
                if (IsColVisible(colIdx))
                    count++;
            }
            return count;
        }

        private void RaiseMouseLeaveEvent()
        {
            // Raises the leave event for the area stored in fMouseData; PressedSelection and None
            // raise nothing.
            switch (fMouseData.Area)
            {
                case iGMouseArea.Cells:
                    DoCellMouseLeaveWrapper();
                    break;
                case iGMouseArea.Header:
                    DoColHdrMouseLeaveWrapper();
                    break;
                case iGMouseArea.RowHdr:
                    DoRowHdrMouseLeave();
                    break;
                case iGMouseArea.RowResize:
                    DoRowResizeAreaMouseLeave();
                    break;
                case iGMouseArea.Footer:
                    DoFooterCellMouseLeaveWrapper();
                    break;
                case iGMouseArea.PressedSelection:
                case iGMouseArea.None:
                    break;
            }
        }

        /// <summary>
        /// Returns whether this function can exit with success. False means invalid state.
        /// </summary>
        private bool RaiseMouseLeaveEventForPreviousMouseArea(iGMouseArea currentMouseArea)
        {
            // Leave is raised only when the area changes. A false result means a handler emptied
            // fMouseData, and the caller must stop.
            if (!fMouseData.IsEmpty)
            {
                if (currentMouseArea != fMouseData.Area)
                    RaiseMouseLeaveEvent();
                if (fMouseData.IsEmpty)
                    return false;
            }
            return true;
        }

        private void ProcessFooterMouseMovePressed(int x, int y, MouseButtons button)
        {
            // While a button is held, only the position is updated and the move event raised; no
            // enter or leave events are raised.
            fMouseData.MousePos = new System.Drawing.Point(x, y);
            DoFooterCellMouseMove(button);
        }

        /// <summary>
        /// Picks one of three footer targets: a footer cell, the footer row header, or the extra
        /// cell. An enter event is raised only when the target changes, after the previous footer
        /// target's leave. Every handler call is followed by a check for an empty fMouseData.
        /// </summary>
        private void ProcessFooterMouseMove(int x, int y, MouseButtons button)
        {
            if (!RaiseMouseLeaveEventForPreviousMouseArea(iGMouseArea.Footer))
                return;
            if (GetFooterCellFromPointInternal(x, y, out int rowIndex, out int visibleRowIndex, out int colOrder, out int colIdx, out Rectangle cellBounds))
            {
                iGMouseEventsData newMouseData = new iGMouseEventsData(x, y, button, iGMouseArea.Footer, rowIndex,
                    visibleRowIndex, colOrder, colIdx, iGControlState.Normal, cellBounds, false, -1, iGElemControl.None,
                    Rectangle.Empty, null);
                // The target changed if the pointer came from another area or moved to a different
                // row or column order.
                if (fMouseData.IsEmpty || fMouseData.Area != iGMouseArea.Footer || fMouseData.RowIndex != rowIndex || fMouseData.ColOrder != colOrder)
                {
                    if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Footer)
                    {
                        DoFooterCellMouseLeaveWrapper();
                        if (fMouseData.IsEmpty)
                            return;
                    }
                    fMouseData = newMouseData;
                    DoFooterCellMouseEnter();
                    if (fMouseData.IsEmpty)
                        return;
                    GridToolTipInitFromMouseData();
                } else
                {
                    // Same cell: the data is replaced only to update the position, with no events.
                    fMouseData = newMouseData;
                }
            } else
            {
                Rectangle rowHdrBounds = GetFooterRowHdrBounds();
                if (rowHdrBounds.Contains(x, y))
                {
                    // Leave is raised only if the previous footer target was not the row header
                    // itself.
                    if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Footer && !fMouseData.IsFooterRowHdr)
                    {
                        DoFooterCellMouseLeaveWrapper();
                        if (fMouseData.IsEmpty)
                            return;
                    }
                    iGMouseEventsData newMouseData = iGMouseEventsData.CreateFooterRowHdrData(fFooterRowCount, rowHdrBounds, new Point(x, y));
                    if (fMouseData.IsEmpty || !fMouseData.IsFooterRowHdr)
                    {
                        fMouseData = newMouseData;
                        DoFooterCellMouseEnter();
                        if (fMouseData.IsEmpty)
                            return;
                        GridToolTipInitFromMouseData();
                    }
                    // Also runs after an enter, refreshing the position each time the pointer
                    // moves over the row header.
                    fMouseData = newMouseData;
                } else
                {
                    // Any footer point outside both the cells and the row header is treated as the
                    // extra cell.
                    if (!fMouseData.IsEmpty && fMouseData.Area == iGMouseArea.Footer && !fMouseData.IsFooterExtraCell)
                    {
                        DoFooterCellMouseLeaveWrapper();
                        if (fMouseData.IsEmpty)
                            return;
                    }
                    iGMouseEventsData newMouseData = iGMouseEventsData.CreateFooterExtraCellData(fFooterRowCount, GetFooterExtraCellBounds(), new Point(x, y));
                    if (fMouseData.IsEmpty || !fMouseData.IsFooterExtraCell)
                    {
                        fMouseData = newMouseData;
                        DoFooterCellMouseEnter();
                        if (fMouseData.IsEmpty)
                            return;
                        GridToolTipInitFromMouseData();
                    }
                    fMouseData = newMouseData;
                }
            }
            // The move event follows any enter event and is raised on every footer move that was
            // not stopped.
            DoFooterCellMouseMove(button);
        }

        private void ProcessFooterMouseDown(int x, int y, MouseButtons button)
        {
            fMouseData.MousePos = new Point(x, y);
            // The press position is kept for later checks that compare against MouseDownMousePos.
            fMouseData.MouseDownMousePos = fMouseData.MousePos;
            fMouseData.State = iGControlState.Pressed;
            fMouseData.MouseButton = button;
            DoFooterCellMouseDown();
        }

        private void ProcessFooterMouseUp(int x, int y, MouseButtons button)
        {
            DoFooterCellMouseUp();
            if (fMouseData.IsEmpty)
                return;
            // A click needs the pressed state, the left button at both press and release, and a
            // release inside the pressed cell. Example: pressing a cell and releasing outside it
            // raises no click.
            if (fMouseData.State == iGControlState.Pressed && button == MouseButtons.Left && fMouseData.MouseButton == MouseButtons.Left &&
                fMouseData.CellBounds.Contains(x, y))
            {
                DoFooterCellClick(System.Windows.Forms.Control.ModifierKeys);
                if (fMouseData.IsEmpty)
                    return;
            }
            // After the release the state returns to Normal, and MouseButton holds the released
            // button rather than None.
            fMouseData.State = iGControlState.Normal;
            fMouseData.MouseButton = button;
        }

        private void ProcessFooterDoubleClick()
        {
            DoFooterCellDoubleClick();
        }
    }
}
