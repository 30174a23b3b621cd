/*
 * Renders one grid cell of the cells, column header or footer section into a Graphics, along with
 * its background, tree lines and button, in-cell buttons, header sort info, image, check box and
 * text. DrawUniCellContents saves the current GDI+ and native GDI clip regions and clips both to
 * the cell. It resolves the draw settings from the cell, row and column styles, paints the
 * background or raises a custom-draw event, then narrows a content rectangle step by step by
 * removing the indent, tree area, buttons and sort info. It draws each part in that order and
 * restores both clips at the end. DrawImage, DrawText and FillCellPartsWithSemitransparentSelColor
 * are its drawing helpers, and IsCellTextReallyDrawn decides whether any text is drawn.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace EvteRio.Windows.iGridLib
{
/// <summary>Represents the iGrid grid control. Allows you to display and edit tabular data.</summary>
public partial class iGrid : Control, ISupportInitialize
{
    #region Methods

    /// <summary>
    /// colIndex is passed to every custom-draw event as colIndex - 1, while X button hit testing
    /// compares it unchanged against fColIdxFromOrd. The background rectangle bounds the clip, the
    /// fills and the focus frame. The contents rectangle is the area that gets narrowed for
    /// drawing.
    /// </summary>
    private void DrawUniCellContents(iGGridSection gridSection, Graphics g, IiGControlPaint cellCtrlsControlPaint,
        int rowIndex, int colIndex, int contentsX, int contentsY, int contentsWidth, int contentsHeight,
        bool drawBackground, int backgroundX, int backgroundY, int backgroundWidth, int backgroundHeight,
        object cellDataValue, object cellDataAuxValue, int cellDataImageIndex,
        iGStyleBase cellStyle, iGStyleBase rowStyle, iGStyleBase colStyle,
        bool isCurCell, bool isCurRow, bool drawCellAsCurrent, bool drawCellAsSelected, bool drawCellAsRowSelected,
        iGControlState cellState, bool isReadOnly, bool singleClickEdit, bool drawAsFocused,
        iGRowType rowType, iGTreeButtonState treeButtonState, bool isTreeButtonExpanded, Size fullTreeButtonSize,
        int treeButtonAreaWidth, iGTreeBranchState treeBranchState, Pen customTreeLinesPen,
        bool drawComboButton, bool drawEllipsisButton, bool plainElemControls,
        Color cellBackColor, Color cellForeColor, Font cellFont,
        IiGControlPaint headerControlPaint,
        iGSortOrder headerSortOrder, int headerSortIndex, bool headerForceDrawSortInfo, bool headerPlainSortInfo,
        bool drawXButton)
    {
        // This returns before any clip region is saved or changed, so an empty background leaves
        // nothing to restore or free.
        if (backgroundWidth <= 0 || backgroundHeight <= 0) {
            return;
        }

        Region oldRegionGdiPlus;
        // Creates an empty native region handle for GetClipRgn to fill with the current GDI clip.
        // It is freed with DeleteObject as the method's last step.
        IntPtr oldRegionGdi = iGNativeMethods.CreateRectRgn(0, 0, 0, 0);
        // Graphics.Clip hands back a Region object that this method then owns; it is disposed
        // after being put back.
        oldRegionGdiPlus = g.Clip;

        // The GDI+ clip limits fills, text and images drawn through g to the cell background.
        SetClipRectGdiPlus(g, backgroundX, backgroundY, backgroundWidth, backgroundHeight);

        // '= g.Clip.GetHrgn(g)' isn't used because the return region is not exactly the same as the clipping region
        bool oldRegionGdiExists;
        // GetClipRgn returns 1 when the device context has a clip region and 0 when it has none.
        // The flag lets the restore step either reapply the saved region or clear the clip.
        IntPtr hdc = g.GetHdc();
        oldRegionGdiExists = iGNativeMethods.GetClipRgn(hdc, oldRegionGdi) == 1;
        SetClipRectGdi(hdc, backgroundX, backgroundY, backgroundWidth, backgroundHeight);
        // The HDC must be released before g is used again, because Graphics calls fail while its
        // device context is held.
        g.ReleaseHdc(hdc);

        bool rtl = RightToLeft == RightToLeft.Yes;
        // Selection and current-cell colours have separate focused and unfocused values;
        // drawAsFocused chooses the set used for every fill below.
        Color selRowsBackColor = GetSelRowsBackColor(drawAsFocused);
        Color selCellsBackColor = drawAsFocused ? fSelCellsBackColor : fSelCellsBackColorNoFocus;
        Color curCellBackColor = drawAsFocused ? fCurCellBackColor : fCurCellBackColorNoFocus;

        iGCellDrawType drawType;
        iGCellDrawTypeFlags drawTypeFlags;
        // Footer cells are always drawn as plain text with no draw-type flags. Draw flags, the
        // dropdown control and custom-draw flags still come from the styles.
        if (gridSection == iGGridSection.Footer) {
            drawType = iGCellDrawType.Text;
            drawTypeFlags = iGCellDrawTypeFlags.None;
        } else {
            drawType = GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle);
            drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellStyle, rowStyle, colStyle);
        }
        iGCellDrawFlags drawFlags = GetPropFromStyles_DrawFlags(cellStyle, rowStyle, colStyle);
        IiGDropDownControl dropDownControl = GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle);

        iGCustomDrawFlags customDrawFlags = GetPropFromStyles_CustomDrawFlags(cellStyle, rowStyle, colStyle);

        // When the foreground is custom drawn, the contents stay default-constructed. Only the
        // header sort-info width calculation still reads them in that case.
        iGCellContents cellContents = new iGCellContents();
        if ((customDrawFlags & iGCustomDrawFlags.Foreground) == 0) {
            // get contents only if not custom drawn
            cellContents = GetUniCellContentsInternal(gridSection, rowIndex, colIndex,
                cellDataValue, cellDataAuxValue, cellDataImageIndex,
                cellStyle, rowStyle, colStyle,
                drawType, drawTypeFlags, drawFlags, dropDownControl);
        }

        // The background is either handed to a custom-draw event for the section or filled with
        // cellBackColor. An empty colour skips the fill, so whatever is already under the cell
        // stays visible.
        if (drawBackground) {
            if ((customDrawFlags & iGCustomDrawFlags.Background) != 0) {
                Rectangle customDrawBounds = new Rectangle(backgroundX, backgroundY, backgroundWidth, backgroundHeight);
                switch (gridSection) {
                    case iGGridSection.Cells:
                        // Background events receive the whole background rectangle, not the
                        // narrowed content rectangle.
                        iGCustomDrawCellEventArgs ea = new iGCustomDrawCellEventArgs(
                            rowIndex, colIndex - 1, g, customDrawBounds,
                            cellState, drawCellAsSelected, drawCellAsRowSelected, fAdjustDrawingForPrinter);
                        OnCustomDrawCellBackground(ea);
                        break;
                    case iGGridSection.Header:
                        iGCustomDrawColHdrEventArgs eb = new iGCustomDrawColHdrEventArgs(
                            rowIndex, colIndex - 1, g, customDrawBounds,
                            cellState, fAdjustDrawingForPrinter);
                        OnCustomDrawColHdrBackground(eb);
                        break;
                    case iGGridSection.Footer:
                        iGCustomDrawFooterCellEventArgs ec = new iGCustomDrawFooterCellEventArgs(
                            rowIndex, colIndex - 1, g, customDrawBounds,
                            cellState, fAdjustDrawingForPrinter);
                        OnCustomDrawFooterCellBackground(ec);
                        break;
                }
            } else {
                if (!cellBackColor.IsEmpty) {
                    using (SolidBrush cellBackBrush = new SolidBrush(cellBackColor)) {
                        g.FillRectangle(cellBackBrush, backgroundX, backgroundY, backgroundWidth, backgroundHeight);
                    }
                }
            }
        }

        // If the contents area is empty, all content drawing is skipped, but the focus frame and
        // the clip restore below still run.
        if (contentsWidth > 0 && contentsHeight > 0) {
            iGIndent contentIndent = GetPropFromStyles_ContentIndent(cellStyle, rowStyle, colStyle);
            if (rtl) {
                // In right-to-left mode the indent is mirrored, so the left and right indent
                // values trade sides.
                contentIndent = iGAligner.RtlTranslateIndent(contentIndent);
            }
            ContentAlignment imageAlign = GetPropFromStyles_ImageAlign(cellStyle, rowStyle, colStyle);

            // The StringFormat created here is owned by this method and disposed once the content
            // block ends.
            StringFormat stringFormat = GetUniCellStringFormat(gridSection, rowIndex, colIndex,
                cellStyle, rowStyle, colStyle);

            // Example: contents (0,0,100,20) with indent left 2, right 3, top 1, bottom 1 gives a
            // content rectangle at X 2, Y 1 with width 95 and height 18.
            Rectangle contentRect = new Rectangle(contentsX, contentsY, contentsWidth, contentsHeight);
            contentRect.X += contentIndent.fLeft;
            contentRect.Y += contentIndent.fTop;
            contentRect.Width -= contentIndent.fLeft + contentIndent.fRight;
            contentRect.Height -= contentIndent.fTop + contentIndent.fBottom;

            bool drawCheckBox = drawType == iGCellDrawType.Check;
            bool showButtonsInCell = ShowButtonsInCell(gridSection, isCurRow, isCurCell, isReadOnly);

            // click
            if (gridSection == iGGridSection.Header && cellState == iGControlState.Pressed) {
                contentRect.X++;
                contentRect.Y++;
            }

            Rectangle treeButtonRect = Rectangle.Empty;
            bool drawTreeButton = treeButtonState == iGTreeButtonState.Visible;
            // A Hidden tree button still reserves its area, so content lines up with rows that
            // show a button; only Visible actually draws the button.
            bool drawTreeButtonArea = treeButtonState == iGTreeButtonState.Visible ||
                                      treeButtonState == iGTreeButtonState.Hidden;
            // The tree area is taken from the leading side. In left-to-right mode X moves right
            // and the width shrinks; in right-to-left mode only the width shrinks. Example: width
            // 95 and area width 16 give X + 16 and width 79. If the area is wider than the
            // content, the width becomes 0 and X is set just past the button plus
            // fTreeButtonIndent.
            if (drawTreeButtonArea) {
                treeButtonRect =
                    GetTreeButtonBounds(contentsX, contentsY, contentsWidth, contentsHeight, rtl);
                // '+ fTreeButtonIndent' - white space between tree area and other content
                if (rtl) {
                    if (treeButtonAreaWidth > contentRect.Width) {
                        contentRect.X = treeButtonRect.X + fTreeButtonIndent;
                        contentRect.Width = 0;
                    } else {
                        contentRect.Width -= treeButtonAreaWidth;
                    }
                } else {
                    if (treeButtonAreaWidth > contentRect.Width) {
                        contentRect.X = treeButtonRect.Right + fTreeButtonIndent;
                        contentRect.Width = 0;
                    } else {
                        contentRect.X += treeButtonAreaWidth;
                        contentRect.Width -= treeButtonAreaWidth;
                    }
                }
            }

            Rectangle xButtonRect = Rectangle.Empty;
            // Up to three buttons are removed in turn: X, ellipsis, combo. Each is placed using
            // the already narrowed rectangle, then its width plus a one-pixel gap is taken off. In
            // right-to-left mode X also moves right. Example: width 79 and a button 17 wide leave
            // width 61.
            bool drawXButton0 = ShouldDrawXButton(gridSection, drawXButton);
            if (drawXButton0) {
                xButtonRect = GetCellButtonBounds(contentRect.X, contentRect.Y, contentRect.Width, contentRect.Height,
                    rtl);
                contentRect.Width -= xButtonRect.Width + 1;
                if (rtl) {
                    contentRect.X += xButtonRect.Width + 1;
                }
            }

            Rectangle ellipsisButtonRect = Rectangle.Empty;
            // The non-short-circuit & evaluates all three conditions. The ellipsis needs the
            // draw-type flag, buttons allowed in this cell, and the caller's request.
            bool drawEllipsisButton0 =
                ShouldDrawEllipsisButton(drawTypeFlags) & showButtonsInCell & drawEllipsisButton;
            if (drawEllipsisButton0) {
                ellipsisButtonRect = GetCellButtonBounds(contentRect.X, contentRect.Y, contentRect.Width,
                    contentRect.Height, rtl);
                contentRect.Width -= ellipsisButtonRect.Width + 1;
                if (rtl) {
                    contentRect.X += ellipsisButtonRect.Width + 1;
                }
            }

            Rectangle comboButtonRect = Rectangle.Empty;
            // The && makes ShouldDrawComboButton run only when buttons are allowed and the caller
            // requested a combo button.
            bool drawComboButton0 = showButtonsInCell & drawComboButton &&
                                    ShouldDrawComboButton(drawType, drawTypeFlags, dropDownControl);
            if (drawComboButton0) {
                comboButtonRect = GetCellButtonBounds(contentRect.X, contentRect.Y, contentRect.Width,
                    contentRect.Height, rtl);
                contentRect.Width -= comboButtonRect.Width + 1;
                if (rtl) {
                    contentRect.X += comboButtonRect.Width + 1;
                }
            }

            // sortRectX is only meaningful for header cells with sort info; it is the left edge
            // where the sort icon and text start.
            SortInfoParams sortInfoParams = new SortInfoParams();
            int sortRectX = 0;

            // Note: Footer draws sort info itself

            if (gridSection == iGGridSection.Header) {
                sortInfoParams = GetSortInfoParams(g, headerSortIndex, headerControlPaint, cellFont,
                    cellStyle as iGColHdrStyle, colStyle as iGColHdrStyle,
                    headerForceDrawSortInfo, headerPlainSortInfo);
                // When the sort info is at least as wide as the content, the content width drops
                // to 0, so no image or text is drawn. The sort info is anchored at the right edge
                // in left-to-right mode and at X in right-to-left mode.
                if (sortInfoParams.WholeSize.Width > 0) {
                    // set real size
                    if (sortInfoParams.WholeSize.Width >= contentRect.Width) {
                        // not enough space, do not draw
                        if (!rtl) {
                            sortRectX = contentRect.Right - sortInfoParams.WholeSize.Width;
                        } else {
                            sortRectX = contentRect.X;
                        }
                        contentRect.Width = 0;
                    } else {
                        // always draws before image and text
                        int sortRectWidth;
                        StringAlignment textHAlign = GetPropFromStyles_TextHAlign(cellStyle, rowStyle, colStyle);
                        // With a left-aligned image and near-aligned left-to-right text, the sort
                        // info follows the image and text directly, capped so it still fits.
                        // Otherwise it is pushed to the far edge. Example: width 61, sort width 20
                        // and image plus text 30 give sortRectWidth min(30, 41) = 30. In the other
                        // case it is 41.
                        if ((imageAlign == ContentAlignment.TopLeft ||
                             imageAlign == ContentAlignment.MiddleLeft ||
                             imageAlign == ContentAlignment.BottomLeft) &&
                            textHAlign == StringAlignment.Near &&
                            (stringFormat.FormatFlags & StringFormatFlags.DirectionRightToLeft) == 0) {
                            sortRectWidth = Math.Min(
                                GetImageAndTextWidth(gridSection, g, cellContents, rowIndex, colIndex, cellFont,
                                    cellStyle, rowStyle,
                                    colStyle, contentRect.Height),
                                contentRect.Width - sortInfoParams.WholeSize.Width);
                        } else {
                            sortRectWidth = contentRect.Width - sortInfoParams.WholeSize.Width;
                        }
                        if (!rtl) {
                            sortRectX = contentRect.X + sortRectWidth;
                        } else {
                            // In right-to-left mode the content keeps the right part of the
                            // rectangle and the sort info sits immediately to its left.
                            contentRect.X = contentRect.Right - sortRectWidth;
                            sortRectX = contentRect.X - sortInfoParams.WholeSize.Width;
                        }
                        contentRect.Width = sortRectWidth;
                    }
                }
            }

            // This first fill pass runs under everything else. Each area is filled now when the
            // colour is opaque or when HighlightSelectedCellItems does not ask for it to be
            // tinted. Areas left out here are overlaid with a translucent colour after the image
            // is drawn. Row selection, cell selection and current cell are painted in that order,
            // so later layers cover earlier ones.
            if (drawBackground) {
                // This is done after calculating the size of the buttons in the cell
                if (drawCellAsRowSelected) {
                    // '(fHighlightSelCellItems & iGHighlightSelCellItems.[Controls|Images]) == 0' are in condition because
                    // '!isCurCell' is not tested and HighlightSelectedCellItems could be checked unnecessarily
                    FillCellPartsWithSemitransparentSelColor(g,
                        selRowsBackColor,
                        backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                        contentRect.X, contentRect.Width,
                        selRowsBackColor.A == 255 ||
                        (fHighlightSelCellItems & iGHighlightSelCellItems.Controls) !=
                        iGHighlightSelCellItems.Controls,
                        selRowsBackColor.A == 255 ||
                        (fHighlightSelCellItems & iGHighlightSelCellItems.Images) !=
                        iGHighlightSelCellItems.Images,
                        false);
                }
                // Cell selection is painted over any row selection fill, using the same rules for
                // the controls and content areas.
                if (drawCellAsSelected) {
                    FillCellPartsWithSemitransparentSelColor(g,
                        selCellsBackColor,
                        backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                        contentRect.X, contentRect.Width,
                        selCellsBackColor.A == 255 ||
                        (fHighlightSelCellItems & iGHighlightSelCellItems.Controls) !=
                        iGHighlightSelCellItems.Controls,
                        selCellsBackColor.A == 255 ||
                        (fHighlightSelCellItems & iGHighlightSelCellItems.Images) !=
                        iGHighlightSelCellItems.Images,
                        false);
                }
                // The current-cell colour goes last, so it wins wherever the earlier fills
                // overlap.
                if (drawCellAsCurrent) {
                    FillCellPartsWithSemitransparentSelColor(g,
                        curCellBackColor,
                        backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                        contentRect.X, contentRect.Width,
                        curCellBackColor.A == 255 ||
                        (fHighlightSelCellItems & iGHighlightSelCellItems.Controls) !=
                        iGHighlightSelCellItems.Controls,
                        curCellBackColor.A == 255 ||
                        (fHighlightSelCellItems & iGHighlightSelCellItems.Images) !=
                        iGHighlightSelCellItems.Images,
                        false);
                }
            }

            // Draw tree
            if (drawTreeButtonArea) {
                // Branch lines run from the tree button's centre column: up to the top, down to
                // the bottom, and across toward the content. Example in left-to-right mode: button
                // X 2, full width 9, indent 3 give branchX1 6 and branchX2 14. branchX2 is clamped
                // to the last pixel inside the contents.
                if (treeBranchState != iGTreeBranchState.None && treeBranchState != iGTreeBranchState.NotSpecified) {
                    int branchX1, branchX2;
                    bool branchOkToDraw;
                    if (rtl) {
                        branchX1 = treeButtonRect.X + treeButtonRect.Width - fullTreeButtonSize.Width / 2 - 1;
                        branchX2 = treeButtonRect.X - fTreeButtonIndent;
                        if (branchX2 < contentsX) {
                            branchX2 = contentsX;
                        }
                        // A vertical line whose X falls outside the contents area horizontally is
                        // not drawn at all, including its horizontal part.
                        branchOkToDraw = branchX1 >= contentsX;
                    } else {
                        branchX1 = treeButtonRect.X + fullTreeButtonSize.Width / 2;
                        branchX2 = treeButtonRect.X + fullTreeButtonSize.Width + fTreeButtonIndent;
                        if (branchX2 >= contentsX + contentsWidth) {
                            branchX2 = contentsX + contentsWidth - 1;
                        }
                        branchOkToDraw = branchX1 < contentsX + contentsWidth;
                    }
                    if (branchOkToDraw) {
                        // Up and Full draw the upper half of the vertical line; Down and Full draw
                        // the lower half. The horizontal stub is drawn for every branch state that
                        // gets here.
                        if (treeBranchState == iGTreeBranchState.Up || treeBranchState == iGTreeBranchState.Full) {
                            DrawTreeBranch(g,
                                branchX1, contentsY,
                                branchX1, treeButtonRect.Y + treeButtonRect.Height / 2,
                                customTreeLinesPen);
                        }
                        if (treeBranchState == iGTreeBranchState.Down || treeBranchState == iGTreeBranchState.Full) {
                            DrawTreeBranch(g,
                                branchX1, treeButtonRect.Y + treeButtonRect.Height / 2,
                                branchX1, contentsY + contentsHeight,
                                customTreeLinesPen);
                        }
                        DrawTreeBranch(g,
                            branchX1, treeButtonRect.Y + treeButtonRect.Height / 2,
                            branchX2, treeButtonRect.Y + treeButtonRect.Height / 2,
                            customTreeLinesPen);
                    }
                }

                if (drawTreeButton) {
                    // A custom control painter that declares TreeButton support takes over the
                    // tree button; otherwise the cell controls painter draws it.
                    if (fCustomControlPaint != null &&
                        (fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.TreeButton) != 0) {
                        fCustomControlPaint.DrawTreeButton(g,
                            treeButtonRect.X, treeButtonRect.Y, treeButtonRect.Width, treeButtonRect.Height,
                            isTreeButtonExpanded);
                    } else {
                        cellCtrlsControlPaint.DrawTreeButton(g,
                            treeButtonRect.X, treeButtonRect.Y, treeButtonRect.Width, treeButtonRect.Height,
                            isTreeButtonExpanded);
                    }
                }
            }

            if (drawXButton0) {
                iGControlState xButtonState = iGControlState.Normal;
                // The X button is Hot when the tracked mouse element is this cell's X button and
                // no dropdown is open. It is Pressed when the left button is down and the pointer
                // is still inside the button bounds.
                if (fMouseData.ElemControl == iGElemControl.XButton &&
                    fMouseData.RowIndex == rowIndex &&
                    fColIdxFromOrd[fMouseData.ColOrder] == colIndex &&
                    !IsAnyDropDownActive()) {
                    xButtonState = fMouseData.MouseButton == MouseButtons.Left &&
                                   fMouseData.ElemControlBounds.Contains(fMouseData.MousePos)
                        ? iGControlState.Pressed
                        : iGControlState.Hot;
                }
                // Hot is drawn only when both general and header hot tracking are on; otherwise it
                // falls back to Normal.
                if (xButtonState == iGControlState.Hot) {
                    if (!fHotTracking || !fHeaderHotTracking) {
                        xButtonState = iGControlState.Normal;
                    }
                }
                // The X button is always drawn with the header painter, using the header controls
                // foreground colour, in every grid section.
                headerControlPaint.DrawHeader(g,
                    xButtonRect.X, xButtonRect.Y, xButtonRect.Width, xButtonRect.Height,
                    iGHeaderPart.XButton, xButtonState,
                    fHeaderControlPaintStyle.ControlsForeColor, Color.Empty, Color.Empty,
                    true, true, rtl);
            }

            // Draw ellipsis button
            if (drawEllipsisButton0) {
                DrawEllipsisButton(g, cellCtrlsControlPaint, rowIndex, colIndex, cellState,
                    isReadOnly, singleClickEdit, plainElemControls, ellipsisButtonRect, rtl);
            }

            // Draw dropdown button
            if (drawComboButton0) {
                // The third flag passed is true when the NoTextEdit draw-type flag is absent,
                // meaning text can still be typed beside the combo button.
                DrawComboButton(gridSection, g, cellCtrlsControlPaint,
                    rowIndex, colIndex, cellState, isCurCell,
                    (drawTypeFlags & iGCellDrawTypeFlags.NoTextEdit) == 0,
                    singleClickEdit, isReadOnly, plainElemControls, comboButtonRect);
            }

            // Draw sort info
            if (gridSection == iGGridSection.Header && sortInfoParams.WholeSize.Width > 0) {
                // In left-to-right mode the icon comes first, then the text; in right-to-left mode
                // the order is reversed. Both start 2 pixels after sortRectX. Example: content Y 1
                // and height 18 with an icon height 8 put the icon at Y 1 + 5 = 6.
                Point sortIconLocation = new Point();
                Point sortInfoLocation = new Point();
                if (!rtl) {
                    sortIconLocation.X = sortRectX + 2;
                    sortInfoLocation.X = sortIconLocation.X + sortInfoParams.IconSize.Width;
                } else {
                    sortInfoLocation.X = sortRectX + 2;
                    sortIconLocation.X = sortInfoLocation.X + sortInfoParams.TextSize.Width;
                }
                sortIconLocation.Y = contentRect.Y + (contentRect.Height - sortInfoParams.IconSize.Height) / 2;
                sortInfoLocation.Y = contentRect.Y + (contentRect.Height - sortInfoParams.TextSize.Height) / 2;

                Color sortTextColor;
                // A hot header with the SortInfo hot-track flag uses the hot-track foreground
                // colour for both the sort text and the icon.
                if (cellState == iGControlState.Hot && IsHeaderHotTrackFlagSet(iGHdrHotTrackFlags.SortInfo)) {
                    sortTextColor = fHeaderHotTrackForeColor;
                } else {
                    sortTextColor = fHeaderSortInfoColor;
                }

                // Sort text is skipped when it has no measured width or no font is given; the icon
                // is drawn independently.
                if (sortInfoParams.TextSize.Width > 0 && cellFont != null) {
                    using (Brush sortTextBrush = new SolidBrush(sortTextColor)) {
                        g.TextRenderingHint = fTextRenderingHint;
                        g.DrawString(sortInfoParams.Text,
                            cellFont,
                            sortTextBrush,
                            sortInfoLocation.X,
                            sortInfoLocation.Y);
                    }
                }

                if (sortInfoParams.IconSize.Width > 0) {
                    iGHeaderPart sortIcon =
                        headerSortOrder == iGSortOrder.Ascending ? iGHeaderPart.SortUp : iGHeaderPart.SortDown;
                    // Plain sort info always uses cControlPaintPlain for the arrow, whatever
                    // header painter is active.
                    IiGControlPaint sortIconPaint = headerPlainSortInfo
                        ? cControlPaintPlain
                        : headerControlPaint;
                    sortIconPaint.DrawHeader(g,
                        sortIconLocation.X, sortIconLocation.Y,
                        sortInfoParams.IconSize.Width, sortInfoParams.IconSize.Height,
                        sortIcon, iGControlState.Normal,
                        sortTextColor, Color.Empty, Color.Empty,
                        true, true, rtl);
                }
            }

            // Foreground drawing needs content area left after all the carving; a cell filled up
            // by its buttons shows only the buttons.
            if (contentRect.Width > 0 && contentRect.Height > 0) {
                if ((customDrawFlags & iGCustomDrawFlags.Foreground) == 0) {
                    Size imageRealSize = Size.Empty;
                    if ((drawTypeFlags & iGCellDrawTypeFlags.Password) != 0) {
                        // A password cell keeps the text length but replaces every character with
                        // the effective password character.
                        cellContents.Text = new string(fPasswordCharEffective, cellContents.Text.Length);
                    }
                    // Draw the cell image and text
                    if (drawCheckBox) {
                        DrawCheckBox(g, cellCtrlsControlPaint, cellContents.CheckState, cellState,
                            isReadOnly, singleClickEdit, isCurCell, contentRect.X, contentRect.Y, contentRect.Width,
                            contentRect.Height,
                            imageAlign, plainElemControls, rtl);
                    } else if (IsCellImageReallyDrawn(cellContents)) {
                        // The image list's size is stored so GetCellTextRect can keep the text
                        // away from the image.
                        imageRealSize = cellContents.ImageList.ImageSize;
                        // A header icon is brightened only while the header is hot or pressed and
                        // the Icon hot-track flag is set.
                        bool drawHighlighted = gridSection == iGGridSection.Header &&
                                               (cellState == iGControlState.Hot ||
                                                cellState == iGControlState.Pressed) &&
                                               IsHeaderHotTrackFlagSet(iGHdrHotTrackFlags.Icon);
                        DrawImage(g, cellContents.ImageList, cellContents.ImageIndex, contentRect, imageAlign, rtl,
                            drawHighlighted, fHeaderHotTrackIconDegree);
                    }

                    // This overlay pass runs after the image is drawn. Passing true turns fully
                    // opaque colours into alpha 90, so the controls and image show through the
                    // selection tint. Colours that already have transparency are used as they are.
                    if (drawBackground && fHighlightSelCellItems != iGHighlightSelCellItems.None) {
                        bool highlightControls =
                            (fHighlightSelCellItems & iGHighlightSelCellItems.Controls) ==
                            iGHighlightSelCellItems.Controls;
                        bool highlightImages = (fHighlightSelCellItems & iGHighlightSelCellItems.Images) ==
                                          iGHighlightSelCellItems.Images;
                        if (drawCellAsRowSelected) {
                            FillCellPartsWithSemitransparentSelColor(g,
                                selRowsBackColor,
                                backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                                contentRect.X, contentRect.Width,
                                highlightControls, highlightImages, true);
                        }
                        if (drawCellAsSelected) {
                            FillCellPartsWithSemitransparentSelColor(g,
                                selCellsBackColor,
                                backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                                contentRect.X, contentRect.Width,
                                highlightControls, highlightImages, true);
                        }
                        if (drawCellAsCurrent) {
                            FillCellPartsWithSemitransparentSelColor(g,
                                curCellBackColor,
                                backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                                contentRect.X, contentRect.Width,
                                highlightControls, highlightImages, true);
                        }
                    }

                    if (!drawCheckBox) {
                        if (IsCellTextReallyDrawn(cellContents)) {
                            // Text is not drawn for the current cell while fEditCell is non-empty
                            // and fEditType is Default.
                            if (!(isCurCell && !fEditCell.IsEmpty && fEditType == iGEditType.Default)) {
                                Rectangle textRect = GetCellTextRect(contentRect, imageRealSize, imageAlign,
                                    cellStyle, rowStyle, colStyle, rtl);
                                // A new brush is made for each draw from the resolved foreground
                                // colour and disposed right after.
                                using (SolidBrush foreBrush = new SolidBrush(cellForeColor)) {
                                    DrawText(g, cellContents.Text, cellFont, foreBrush, stringFormat,
                                        textRect, rtl);
                                }
                            }
                        }
                    }
                }
                else {
                    // Foreground events receive the narrowed content rectangle, so buttons, tree
                    // area and sort info are already excluded.
                    switch (gridSection) {
                        case iGGridSection.Cells:
                            iGCustomDrawCellEventArgs eaFore = new iGCustomDrawCellEventArgs(
                                rowIndex, colIndex - 1, g, contentRect,
                                cellState, drawCellAsSelected, drawCellAsRowSelected, fAdjustDrawingForPrinter);
                            OnCustomDrawCellForeground(eaFore);
                            break;
                        case iGGridSection.Header:
                            iGCustomDrawColHdrEventArgs ebFore = new iGCustomDrawColHdrEventArgs(
                                rowIndex, colIndex - 1, g, contentRect,
                                cellState, fAdjustDrawingForPrinter);
                            OnCustomDrawColHdrForeground(ebFore);
                            break;
                        case iGGridSection.Footer:
                            iGCustomDrawFooterCellEventArgs ecFore = new iGCustomDrawFooterCellEventArgs(
                                rowIndex, colIndex - 1, g, contentRect,
                                cellState, fAdjustDrawingForPrinter);
                            OnCustomDrawFooterCellForeground(ecFore);
                            break;
                    }
                }
            }
            // The format created at the start of the content block is released here; DrawText
            // works on its own clone.
            if (stringFormat != null) {
                stringFormat.Dispose();
                stringFormat = null;
            }
        }

        // Draw the focus rectangle
        if (isCurCell && drawAsFocused && fFocusRect) {
            if (!fRowMode || IsGroupRow(rowType)) {
                DrawFocusRect(g, backgroundX, backgroundY, backgroundWidth, backgroundHeight);
            }
        }

        // Both clips are restored first. The saved Region and the native handle are freed only
        // afterwards, because the restore still reads them.
        RestoreGdiPlusAndGdiClipRegions(g, oldRegionGdiPlus, oldRegionGdi, oldRegionGdiExists);
        oldRegionGdiPlus?.Dispose();
        iGNativeMethods.DeleteObject(oldRegionGdi);
    }

    /// <summary>
    /// Chooses one of three paths. Hot icons go through GDI+ with a brightening colour matrix.
    /// Printer drawing uses a plain GDI+ DrawImage. Screen drawing otherwise goes through the
    /// native ImageList_DrawIndirect on the HDC, cropped to the contents rectangle.
    /// </summary>
    private void DrawImage(Graphics g, ImageList imageList, int imageIndex,
        Rectangle contentsRect, ContentAlignment align, bool rightToLeft,
        bool hot, int hotDegree)
    {
        // Missing list, an index past the last image, and an empty rectangle each end drawing
        // silently.
        if (imageList == null) {
            return;
        }
        if (imageIndex >= imageList.Images.Count) {
            return;
        }
        if (contentsRect.Width <= 0) {
            return;
        }
        if (contentsRect.Height <= 0) {
            return;
        }

        Size imageSize = imageList.ImageSize;
        int imageX = contentsRect.X;
        int imageY = contentsRect.Y;
        // A zero indent is passed because the caller's rectangle is already indented.
        iGAligner.AdjustImageLocation(ref imageX, ref imageY, contentsRect.Width, contentsRect.Height,
            imageSize.Width, imageSize.Height, align, iGIndent.Zero, rightToLeft);

        if (hot) {
            // The ImageAttributes are cached across calls and rebuilt only when missing or when
            // the highlight degree has changed.
            if (fHighlightIconImageAttributes == null || fHighlightIconDegreeCached != hotDegree) {
                DisposeHighlightIconImageAttributes();
                fHighlightIconDegreeCached = hotDegree;
                fHighlightIconImageAttributes = new ImageAttributes();
                ColorMatrix cm = new ColorMatrix {
                                                     Matrix00 = 1.0f,
                                                     Matrix11 = 1.0f,
                                                     Matrix22 = 1.0f,
                                                     Matrix33 = 1.0f,
                                                     Matrix44 = 1.0f
                                                 };
                // Row 4 of a GDI+ colour matrix is the translation row, so hotDegree / 100 is
                // added to red, green and blue while alpha is kept. Example: hotDegree 20 adds 0.2
                // to each channel, lightening the icon.
                cm.Matrix41 = cm.Matrix42 = cm.Matrix40 = hotDegree / 100.0f;
                fHighlightIconImageAttributes.SetColorMatrix(cm);
            }
            g.DrawImage(imageList.Images[imageIndex],
                new Rectangle(
                    new Point(imageX, imageY),
                    imageSize),
                0, 0, imageSize.Width, imageSize.Height,
                GraphicsUnit.Pixel, fHighlightIconImageAttributes);
        }
        else if (fAdjustDrawingForPrinter) {
            // The printer path draws at the aligned position at full image size, leaving any
            // overflow to the clip.
            g.DrawImage(imageList.Images[imageIndex],
                new Rectangle(imageX, imageY, imageSize.Width, imageSize.Height));
        } else {
            iGNativeMethods.IMAGELISTDRAWPARAMS drawParams = new iGNativeMethods.IMAGELISTDRAWPARAMS();
            {
                IntPtr hdc = g.GetHdc();

                #region set drawParams

                drawParams.himl = imageList.Handle;
                drawParams.hdcDst = hdc;
                // cbSize must hold the structure's marshalled size for the native call to accept
                // it.
                drawParams.cbSize = Marshal.SizeOf(drawParams.GetType());
                drawParams.i = imageIndex;
                // When alignment puts the image left of or above the rectangle, drawing starts at
                // the rectangle edge and the bitmap offset skips the hidden pixels. Example:
                // rectangle X 10 and width 12, a 16-wide image and imageX 8 give x 10, cx 12 and
                // xBitmap 2.
                drawParams.x = Math.Max(imageX, contentsRect.X);
                drawParams.y = Math.Max(imageY, contentsRect.Y);
                drawParams.cx = Math.Min(imageSize.Width, contentsRect.Width);
                drawParams.cy = Math.Min(imageSize.Height, contentsRect.Height);
                if (imageX < contentsRect.X) {
                    drawParams.xBitmap = contentsRect.X - imageX;
                }
                if (imageY < contentsRect.Y) {
                    drawParams.yBitmap = contentsRect.Y - imageY;
                }
                drawParams.rgbBk = -1;
                drawParams.rgbFg = -1;
                drawParams.fStyle = 1;

                #endregion set drawParams

                // The finally makes sure the HDC goes back to g even if the native call throws, so
                // later GDI+ calls on g keep working.
                try {
                    // Note: HotTrack doesn't work
                    iGNativeMethods.ImageList_DrawIndirect(ref drawParams);
                }
                finally {
                    g.ReleaseHdc(hdc);
                }
            }
        }
    }

    /// <summary>
    /// Works on a clone so the caller's StringFormat is never changed. Vertical and flagged
    /// right-to-left text is drawn through a rotation transform instead of the format's own
    /// vertical handling.
    /// </summary>
    private void DrawText(Graphics g, string text, Font font, Brush brush, StringFormat stringFormat,
        Rectangle rect, bool rightToLeft)
    {
        // These two values are not members of StringFormatFlags. They are read only as markers on
        // the incoming format: the first selects the reversed rotation, and the second forces
        // right-to-left off.
        const StringFormatFlags directionVerticalRightToLeftFlag = (StringFormatFlags)0x10000;
        const StringFormatFlags rightToLeftOverrideFlag = (StringFormatFlags)0x20000;

        if (rect.Height <= 0 || rect.Width <= 0) {
            return;
        }

        StringFormat stringFormatMod = (StringFormat)stringFormat.Clone();

        // Modify vertical text
        StringFormatFlags originalFormatFlags = stringFormatMod.FormatFlags;
        bool isDirVert = (originalFormatFlags & StringFormatFlags.DirectionVertical) != 0;
        bool isDirRtl = (originalFormatFlags & directionVerticalRightToLeftFlag) != 0;
        if (isDirVert) {
            // The XOR clears DirectionVertical, since the flag is known to be set here; the
            // rotation below draws the text vertically instead.
            stringFormatMod.FormatFlags ^= StringFormatFlags.DirectionVertical;
        }

        // set Rtl as set in iGrid, unless the right-to-left override flag is set
        if ((originalFormatFlags & rightToLeftOverrideFlag) != 0) {
            // The override marker wins over the grid's right-to-left setting; without it, a
            // right-to-left grid forces the right-to-left direction on.
            stringFormatMod.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
        }
        else if (rightToLeft) {
            stringFormatMod.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
        }

        g.TextRenderingHint = fTextRenderingHint;
        try {
            // Ordinary text is drawn straight into the rectangle with no transform.
            if (!isDirVert && !isDirRtl) {
                g.DrawString(text, font, brush, rect, stringFormatMod);
            } else {
                RectangleF finalRect = RectangleF.Empty;

                if (isDirVert && !isDirRtl) {
                    // The origin moves to the top-right corner and turns 90 degrees clockwise, so
                    // text runs top to bottom. Example: a rectangle at (10,5) sized 20x100 puts
                    // the origin at (30,5) and draws into a 100x20 rectangle.
                    g.TranslateTransform(rect.X + rect.Width, rect.Y);
                    g.RotateTransform(90);

                    // The original format's alignments are read here because the clone's values
                    // are being overwritten. Horizontal alignment becomes line alignment reversed
                    // (Near to Far), and line alignment becomes horizontal alignment.
                    switch (stringFormat.Alignment) {
                        case StringAlignment.Near:
                            stringFormatMod.LineAlignment = StringAlignment.Far;
                            break;
                        case StringAlignment.Center:
                            stringFormatMod.LineAlignment = StringAlignment.Center;
                            break;
                        case StringAlignment.Far:
                            stringFormatMod.LineAlignment = StringAlignment.Near;
                            break;
                    }

                    switch (stringFormat.LineAlignment) {
                        case StringAlignment.Near:
                            stringFormatMod.Alignment = StringAlignment.Near;
                            break;
                        case StringAlignment.Center:
                            stringFormatMod.Alignment = StringAlignment.Center;
                            break;
                        case StringAlignment.Far:
                            stringFormatMod.Alignment = StringAlignment.Far;
                            break;
                    }

                    finalRect = new RectangleF(0, 0, rect.Height, rect.Width);
                } else if (isDirVert && isDirRtl) {
                    // With the vertical right-to-left marker, the origin moves to the bottom-left
                    // corner and turns 90 degrees counter-clockwise, so text reads bottom to top.
                    // This time the line-alignment mapping is the reversed one.
                    g.TranslateTransform(rect.X, rect.Y + rect.Height);
                    g.RotateTransform(-90);

                    switch (stringFormat.Alignment) {
                        case StringAlignment.Near:
                            stringFormatMod.LineAlignment = StringAlignment.Near;
                            break;
                        case StringAlignment.Center:
                            stringFormatMod.LineAlignment = StringAlignment.Center;
                            break;
                        case StringAlignment.Far:
                            stringFormatMod.LineAlignment = StringAlignment.Far;
                            break;
                    }

                    switch (stringFormat.LineAlignment) {
                        case StringAlignment.Near:
                            stringFormatMod.Alignment = StringAlignment.Far;
                            break;
                        case StringAlignment.Center:
                            stringFormatMod.Alignment = StringAlignment.Center;
                            break;
                        case StringAlignment.Far:
                            stringFormatMod.Alignment = StringAlignment.Near;
                            break;
                    }

                    finalRect = new RectangleF(0, 0, rect.Height, rect.Width);
                } else if (isDirRtl) {
                    // With only the right-to-left marker, the text is rotated 180 degrees about
                    // the rectangle centre and both alignments are flipped. Example: width 21 and
                    // height 10 give halves 10 and 5, an origin at X + 10.5, Y + 5, and a
                    // rectangle (-10,-5,21,10).
                    int halfWidth = (int)Math.Floor((double)rect.Width / 2);
                    int halfHeight = (int)Math.Floor((double)rect.Height / 2);

                    g.TranslateTransform(rect.X + (float)rect.Width / 2, rect.Y + (float)rect.Height / 2);
                    g.RotateTransform(180);

                    if (stringFormatMod.Alignment == StringAlignment.Near) {
                        stringFormatMod.Alignment = StringAlignment.Far;
                    } else if (stringFormatMod.Alignment == StringAlignment.Far) {
                        stringFormatMod.Alignment = StringAlignment.Near;
                    }
                    if (stringFormatMod.LineAlignment == StringAlignment.Near) {
                        stringFormatMod.LineAlignment = StringAlignment.Far;
                    } else if (stringFormatMod.LineAlignment == StringAlignment.Far) {
                        stringFormatMod.LineAlignment = StringAlignment.Near;
                    }

                    finalRect = new RectangleF(-halfWidth, -halfHeight, rect.Width, rect.Height);
                }

                g.DrawString(text, font, brush, finalRect, stringFormatMod);
                // ResetTransform returns g to the identity transform before the next drawing call.
                g.ResetTransform();
            }
        }
        catch (Exception) {
            // This is more safe behavior than drawing in an another way
            SmoothingMode oldSmoothingMode = g.SmoothingMode;
            // A white box crossed by two red diagonals is drawn over the text rectangle, and the
            // previous smoothing mode is put back afterwards.
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.FillRectangle(Brushes.White, rect);
            g.DrawLine(Pens.Red, rect.X, rect.Y, rect.Right - 1, rect.Bottom - 1);
            g.DrawLine(Pens.Red, rect.X, rect.Bottom - 1, rect.Right - 1, rect.Y);
            g.SmoothingMode = oldSmoothingMode;
        }

        // Only the clone is disposed; the caller's format stays alive.
        stringFormatMod.Dispose();
    }

    /// <summary>
    /// Fills up to three full-height strips of the fill rectangle: left of the content span, right
    /// of it, and the content span itself. Example: fill X 0 width 100 and content X 18 width 40
    /// give strips 0–18, 58–100 (width 42) and 18–58.
    /// </summary>
    private void FillCellPartsWithSemitransparentSelColor(Graphics g, Color color,
        int fillX, int fillY, int fillWidth, int fillHeight,
        int withoutControlsX, int withoutControlsWidth,
        bool highlightControlsArea, bool highlightContentsArea,
        bool makeOpaqueColorSemitransparent)
    {
        if (makeOpaqueColorSemitransparent) {
            // Only fully opaque colours are made translucent, at alpha 90 of 255; colours that
            // already have transparency keep their alpha.
            if (color.A == 255) {
                color = Color.FromArgb(90, color);
            }
        }

        using (Brush fillBrush = new SolidBrush(color)) {
            if (highlightControlsArea) {
                if (fillX < withoutControlsX) {
                    g.FillRectangle(fillBrush, fillX, fillY, withoutControlsX - fillX, fillHeight);
                }
                // The right strip exists only when the fill rectangle extends past the content
                // span's right edge.
                if (fillX + fillWidth > withoutControlsX + withoutControlsWidth) {
                    g.FillRectangle(
                        fillBrush,
                        withoutControlsX + withoutControlsWidth, fillY,
                        fillX + fillWidth - (withoutControlsX + withoutControlsWidth), fillHeight);
                }
            }
            // A zero or negative content width skips the middle strip, so only the control strips
            // can be filled.
            if (highlightContentsArea && withoutControlsWidth > 0) {
                g.FillRectangle(fillBrush, withoutControlsX, fillY, withoutControlsWidth, fillHeight);
            }
        }
    }

    /// <summary>
    /// Text counts as drawn only when the contents ask for text and the string is non-null and
    /// non-empty.
    /// </summary>
    private bool IsCellTextReallyDrawn(iGCellContents cellContents)
    {
        return cellContents.DrawText &&
               cellContents.Text != null && cellContents.Text.Length > 0;
    }

    #endregion
}
}
