using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;


namespace EvteRio.Windows.iGridLib {
   #region GC - grid control

   public partial class iGrid : Control, ISupportInitialize {

      #region Additional drawing methods

      /// <summary>
      /// Uses Graphics.IntersectClip.
      /// </summary>
      private void SetClipRectGdiPlus(Graphics g, int x, int y, int width, int height) {
         g.IntersectClip(new Rectangle(x, y, width, height));
      }

      /// <summary>
      /// Uses IntersectClipRect.
      /// </summary>
      private void SetClipRectGdi(IntPtr hdc, int x, int y, int width, int height) {
         iGNativeMethods.IntersectClipRect(hdc, x, y, x + width, y + height);
      }

      /// <param name="oldClipHrgn">IntPtr.Zero means no clip was set</param>
      private void RestoreGdiPlusAndGdiClipRegions(Graphics g, Region oldClipRegion, IntPtr oldClipHrgn, bool wasNativeClip) {
         // The native clip is restored through the HDC first. g.Clip can only be set after
         // ReleaseHdc, because the Graphics is locked while the HDC is out. IntPtr.Zero removes
         // the native clip.
         IntPtr hdcFrom = g.GetHdc();
         if (wasNativeClip)
            iGNativeMethods.SelectClipRgn(hdcFrom, oldClipHrgn);
         else
            iGNativeMethods.SelectClipRgn(hdcFrom, IntPtr.Zero);
         g.ReleaseHdc(hdcFrom);

         g.Clip = oldClipRegion;

      }

      // frozen cols clipping (in another words the col area clipping)
      // x - always indicates the position of the right bound for the right-to-left drawing
      // and left bound for left-to-right drawing
      // the function intersects the clip in both directions because the width argument can be changed
      // internally to cover the area form the left bound to the right bound
      // when width is too big (width argument is not in use whenever rightToLeft is true)
      // when the widths of the union of the non frozen CELL areas is less than the full
      // size of the non frozen area
      private void SetNonFrozenColsClipRect(Graphics g, int lastFrozenColRightPlusOne, int x, int y, int width, int height, bool rightToLeft) {
         // The incoming width is ignored in right-to-left mode; the clip spans x to
         // lastFrozenColRightPlusOne.
         if (rightToLeft)
            width = lastFrozenColRightPlusOne - x;
         else {
            // Left to right, the frozen part is cut from the left side. Example: x 0, width 500,
            // lastFrozenColRightPlusOne 120 gives x 120 and width 380.
            width = width - (lastFrozenColRightPlusOne - x);
            x = lastFrozenColRightPlusOne;
         }
         // Both clips are set so that GDI+ and native GDI drawing on this Graphics are both kept
         // out of the frozen columns.
         SetClipRectGdiPlus(g, x, y, width, height);
         // The Graphics cannot be used while its HDC is held, so the HDC is released right after
         // the native clip is set.
         IntPtr hdc = g.GetHdc();
         SetClipRectGdi(hdc, x, y, width, height);
         g.ReleaseHdc(hdc);
      }

      /// <summary>
      /// The focused look stays while text editing or a drop-down is active, when the grid itself
      /// may not hold the input focus.
      /// </summary>
      private bool GetDrawAsFocusedState() {
         return
             Focused ||
             IsGridInTextEdit() ||
             fDrawAsFocused ||
             IsAnyDropDownActive();
      }

      // - firstSelectableColOrder is -1 if there are no cols including into the RowSelect
      // - firstSelectableColOrder is 0 if there are no cols including into the RowSelect yet at least one of the NOT RowText col
      // - firstSelectableColOrder is 0+n if there are no cols including into the RowSelect yet at least one of the RowText col standing on the nth place
      // - lastSelectableColOrder follows the same rule as the firstSelectableColOrder
      private void GetSelectableColsInRowMode(out int firstSelectableColOrder, out int lastSelectableColOrder) {
         // Both stay -1 when no column qualifies. RowText and Auxiliary columns never count,
         // AboveRowText columns always count, and the rest count only with IncludeInSelect.
         firstSelectableColOrder = -1;
         lastSelectableColOrder = -1;
         bool rowTextDisplayed = IsRowTextDisplayed();
         for (int colOrder = 0; colOrder < fColCount; colOrder++) {
            iGColDisposition disp = GetColDisposition(colOrder, rowTextDisplayed);
            if (disp != iGColDisposition.RowText && disp != iGColDisposition.Auxiliary)
               if (fColDatas[fColIdxFromOrd[colOrder]].IncludeInSelect ||
                       disp == iGColDisposition.AboveRowText
                    ) {
                  if (firstSelectableColOrder < 0)
                     firstSelectableColOrder = colOrder;
                  lastSelectableColOrder = colOrder;
               }
         }
      }

      private bool IsLevelAreaScrollableNoTreeCol() {
         return fFrozenColsWidth == 0 && IsScrollableHorz();
      }

      private bool IsGroupRowContentScrollable() {
         // Group row content scrolls only when no columns are frozen, the grid scrolls
         // horizontally, and either group rows scroll or tree lines are shown.
         return (fScrollGroupRows || fTreeLinesVisible) && IsLevelAreaScrollableNoTreeCol();
      }

      // This function works both for groupRow and tree col level area
      // if there is the auto group col then colWithAutoLevelWidth > 0
      // else - there is the tree col and colWithAutoLevelWidth = 0
      private void DrawLevelArea(Graphics g,
          int rowIndex, int level,
          int nextLevel,
          bool isGroupRow,
          bool isFirstVisibleCol, bool isFirstVisibleIncludedInRowSelectionCol,
          bool isAboveRowText, bool isFirstVisibleAboveRowTextCol,
          int colWithAutoLevelX, int colWithAutoLevelWidth,
          int rowY, int rowHeight, int normalCellHeight,
          iGCellStyle cellStyle, iGCellStyle rowStyle, iGCellStyle colStyle,
          bool drawAsRowSelected, bool drawAsFocused,
          SolidBrush[] levelAreaBrushes,
          bool fillAreaHGridLineVisible, int fillAreaHGridLineWidth,
          GridLineParams hGridLinesGroupRow,
          bool rightToLeft,
          List<iGTreeBranchState> treeBranchData,
          bool isEven, bool isOdd
          ) {

         // Zero width or zero indent means there is nothing to draw. The indent check also guards
         // the division by fLevelIndent below.
         if (colWithAutoLevelWidth <= 0)
            return;
         if (fLevelIndent == 0)
            return;

         // this only happes when there is the tree col available
         // A special draw clip to clip the unnecessary area for the cells
         // drawing that should not be in the users area (tree col level area)
         Region regionAtStart = null;
         // Clip only when the column cannot hold all level parts. Example: level 3, indent 16
         // needs 48 px, so a 40 px column is clipped and the third part is cut at its edge.
         if (colWithAutoLevelWidth < level * fLevelIndent) {
            regionAtStart = g.Clip;
            g.IntersectClip(new Rectangle(colWithAutoLevelX, 0, colWithAutoLevelWidth, Height));
         }

         int levelAreaHGridLineWidth;
         if (hGridLinesGroupRow.Visible)
            levelAreaHGridLineWidth = fGroupRowsGridLinesStyle.Width;
         else
            levelAreaHGridLineWidth = 0;

         Size treeButtonFullSize = GetTreeButtonFullSize();

         Color selRowsBgColor = GetSelRowsBackColor(drawAsFocused);

         // The group brush fill leaves room for the vertical grid line, which is drawn separately.
         int levelAreaWidthNoHGridLine = fLevelIndent - levelAreaHGridLineWidth;

         int levelX = 0;
         // Index of the last level part that starts inside the column, capped at level - 1.
         // Example: width 50, indent 16, level 5 gives min(49 / 16, 4) = 3, so parts 0..3 are
         // drawn and part 3 is cut off by the clip at 48..50.
         int lastLevelPart = System.Math.Min((colWithAutoLevelWidth - 1) / fLevelIndent, level - 1);

         // For non-group rows in an AboveRowText column other than the first one, the part is
         // limited to the normal cell height instead of the full row height.
         bool limitToNormalCellHeight = (!isGroupRow && !isFirstVisibleAboveRowTextCol) && isAboveRowText;

         for (int i = 0; i <= lastLevelPart; i++) {
            int localLevelX;
            if (rightToLeft)
               localLevelX = colWithAutoLevelX + colWithAutoLevelWidth - levelX - fLevelIndent;
            else
               localLevelX = colWithAutoLevelX + levelX;
            int xIndented = localLevelX;
            // In right-to-left mode the vertical grid line sits on the left edge of the part, so
            // the brush fill starts after it.
            if (rightToLeft)
               xIndented += levelAreaHGridLineWidth;

            bool brushExisted;
            int levelIndentHeight;
            if (limitToNormalCellHeight)
               levelIndentHeight = System.Math.Min(normalCellHeight, rowHeight);
            else
               levelIndentHeight = rowHeight;
            // When the next row's level does not reach this part, the part is shortened so the
            // fill area's horizontal grid line stays visible.
            if (nextLevel <= i && fillAreaHGridLineVisible)
               levelIndentHeight -= fillAreaHGridLineWidth;

            // The default fill and the vertical group line are drawn only when this returns true.
            // The tree branch below is drawn either way.
            if (DoCustomDrawLevelIndentPart(rowIndex, i, g, new Rectangle(localLevelX, rowY, fLevelIndent, levelIndentHeight))) {
               if (i < levelAreaBrushes.Length && levelAreaBrushes[i] != null) {
                  if (!levelAreaBrushes[i].Color.IsEmpty)
                     g.FillRectangle(levelAreaBrushes[i], xIndented, rowY, levelAreaWidthNoHGridLine, levelIndentHeight);
                  brushExisted = true;
               } else {
                  // colorize the level indentation bg with this area (the group row cols) bg color
                  // need a separete brush since the GroupRowsCellBackColor can be changed among
                  // different rows and it can be faster to just recreate the brush once than to
                  // recreate it many times for each groupRow's level indent
                  if (fColorizeRowLevelIndent || !isFirstVisibleCol) {
                     Color levelBgColor = GetUniCellBackColorNoDynamicNoSelected(iGGridSection.Cells, cellStyle, rowStyle, colStyle,
                                                    isEven, isOdd);
                     if (!levelBgColor.IsEmpty) {
                        using (Brush solidBgColorBrush = new SolidBrush(levelBgColor)) {
                           g.FillRectangle(solidBgColorBrush, localLevelX, rowY, fLevelIndent, levelIndentHeight);
                        }
                     }
                  }
                  // With fColorizeRowLevelIndent off, the indent of the first column included in
                  // row selection gets no selection highlight. The check above skips the cell back
                  // color for the first visible column in the same way.
                  if (fColorizeRowLevelIndent || !isFirstVisibleIncludedInRowSelectionCol) {
                     if (drawAsRowSelected) {
                        using (Brush solidBrush = new SolidBrush(selRowsBgColor)) {
                           g.FillRectangle(solidBrush, localLevelX, rowY, fLevelIndent, levelIndentHeight);
                        }
                     }
                  }
                  brushExisted = false;
               }
            } else
               brushExisted = false;

            // Vertical group lines are drawn only for parts filled from levelAreaBrushes, which
            // means parts that belong to auto group rows.
            if (hGridLinesGroupRow.Visible && brushExisted) {
               if (rightToLeft)
                  g.DrawLine(hGridLinesGroupRow.Pen,
                             xIndented - hGridLinesGroupRow.PenOffset, rowY,
                             xIndented - hGridLinesGroupRow.PenOffset, rowY + rowHeight + hGridLinesGroupRow.PenExtra);
               else
                  g.DrawLine(hGridLinesGroupRow.Pen,
                             xIndented + fLevelIndent - hGridLinesGroupRow.PenOffset, rowY,
                             xIndented + fLevelIndent - hGridLinesGroupRow.PenOffset, rowY + rowHeight + hGridLinesGroupRow.PenExtra);
            }

            // When treeBranchData is given, it needs an entry for every part up to lastLevelPart.
            if (treeBranchData != null)
               if (treeBranchData[i] == iGTreeBranchState.Full) {
                  int treeX = GetTreeButtonX(treeButtonFullSize.Width, localLevelX, fLevelIndent, rightToLeft) + treeButtonFullSize.Width / 2;
                  int y1, y2;
                  y1 = rowY;
                  if (limitToNormalCellHeight)
                     y2 = rowY + System.Math.Min(normalCellHeight, rowHeight);
                  else
                     y2 = rowY + rowHeight;
                  DrawTreeBranch(g, treeX, y1, treeX, y2, null);
               }

            levelX += fLevelIndent;
         }

         // Graphics.Clip returns a copy, so the saved region must be disposed once it has been put
         // back.
         if (regionAtStart != null) {
            g.Clip = regionAtStart;
            regionAtStart.Dispose();
         }

      }

      private void SetLevelBrush(
         int rowIndex, int groupColIndex,
         int level, ref SolidBrush[] levelAreaBrushes) {

         iGCellStyle groupColCellStyle = fColDatas[groupColIndex].CellStyle;
         iGCellStyle groupRowCellStyle = GetRowDataInternal(rowIndex).CellStyle;
         iGCellData rowGroupCellData = GetCellDataInternal(rowIndex, groupColIndex);

         Color bgColor = GetUniCellBackColorNoSelected(iGGridSection.Cells, rowIndex, groupColIndex,
                          rowGroupCellData.Style, groupRowCellStyle, groupColCellStyle,
                          iGControlState.Normal, false, false,
                          false, false);

         // This grows the array so that index level exists. The old brush at that level is
         // disposed before it is replaced, so repeated calls do not pile up GDI handles.
         if (levelAreaBrushes.Length < level + 1)
            levelAreaBrushes = (SolidBrush[])iGArrayManager.ExtendArray(levelAreaBrushes, typeof(SolidBrush),
                                  levelAreaBrushes.Length, level - levelAreaBrushes.Length + 1,
                                  levelAreaBrushes.Length, true);
         if (levelAreaBrushes[level] != null)
            levelAreaBrushes[level].Dispose();

         levelAreaBrushes[level] = new SolidBrush(bgColor);
      }

      // lastAutoGroupRowLevel must be by definition -1 when
      // not used. will be also -1 if no auto group rows above
      // of this one
      private void FillLevelAreaBrushes(
          int rowIndex,
          bool isAutoGroupRow, // if false - tree col, otherwise auto group row
          int level,
          ref SolidBrush[] levelAreaBrushes,
          ref int lastAutoGroupRowLevel) {

         // Level 0 has no indentation, so there are no brushes to set.
         if (level == 0)
            return;

         bool levelsChanged = false;
         // This walks the rows upwards. Each row with a lower level lowers the level to its own.
         // Auto group rows also set the brush for that level from their column 0 color. Example:
         // level 3, then a tree row at level 2, an auto group row at 1 and an auto group row at 0
         // set brushes 1 and 0 and stop.
         for (int i = rowIndex - 1; i >= 0; i--) {
            iGRowData iRowData = GetRowDataInternal(i);
            if (iRowData.Type == iGRowType.AutoGroupRow) {
               if (iRowData.Level < level) {
                  // set last level for a group row level area only !
                  // Caution: never to set is for isAutoGroupRow = true - makes no sense
                  // and conflicts.
                  if (!levelsChanged) {
                     // lastAutoGroupRowLevel is taken only from the nearest auto group row with a
                     // lower level, and only for the tree column.
                     if (!isAutoGroupRow)
                        lastAutoGroupRowLevel = iRowData.Level;
                     levelsChanged = true;
                  }
                  level = iRowData.Level;
                  SetLevelBrush(i, 0, level, ref levelAreaBrushes);
                  if (level == 0)
                     break;
               }
            } else {
               if (iRowData.Level < level) {
                  level = iRowData.Level;
                  if (level == 0)
                     break;
               }
            }

         }
      }

      // returns the width of the group row when the level area is frozen
      private int GetGroupRowWidthWhenLevelAreaIsFrozen(int startX, int colsWidth, bool rightToLeft) {
         // The scroll offset is taken off the width. Example: left to right, startX 100 and scroll
         // 30 give a scrolled x of 70, so the result is colsWidth - 30.
         if (rightToLeft)
            return colsWidth - (GetScrolledX(startX, rightToLeft) - startX);
         else
            return colsWidth - (startX - GetScrolledX(startX, rightToLeft));
      }

      private int GetLastVisibleColIndex() {
         int lastColOrder = GetLastVisibleColOrder();
         if (lastColOrder >= 0)
            return fColIdxFromOrd[lastColOrder];
         else
            return -1;
      }

      private int GetLastVisibleColOrder() {
         for (int drawColOrder = fColCount - 1; drawColOrder >= 0; drawColOrder--) {
            // This walks draw orders from the end and returns the mapped column order of the first
            // visible column, or -1 when every column is hidden.
            int colOrder = DrawColOrderToColOrder(drawColOrder);
            if (IsColVisible(fColIdxFromOrd[colOrder]))
               return colOrder;
         }
         return -1;
      }

      private int GetLastVisibleRowIndex(int startSearchFromRowIndex) {
         return GetLastVisibleRowIndex(startSearchFromRowIndex, 0);
      }

      private int GetLastVisibleRowIndex(int startSearchFromRowIndex, int searchTillRowIndex) {
         // -1 starts the search at the last row. searchTillRowIndex is inclusive, and the result
         // is -1 when no row in the range is visible.
         if (startSearchFromRowIndex == -1)
            startSearchFromRowIndex = fRowCount - 1;
         for (int rowIndex = startSearchFromRowIndex; rowIndex >= searchTillRowIndex; rowIndex--) {
            iGRowData rowData = GetRowDataInternal(rowIndex);
            if (IsRowVisibleInternal(rowData.Visible,
                    rowData.VisibleParentExpanded, rowData.VisibleFiltered))
               return rowIndex;
         }
         return -1;
      }

      // takes into account visibility
      // so if the colIndex parameter belongs to the
      // invisible column it will return not what expected
      private int GetCellWidthFromColWidth(bool isFirstVisibleCol, int colIndex, int colDataWidth, int rowIndex, int rowDataLevel, int groupObjectColCount) {
         bool forTheTreeColumn;
         if (IsTreeColSpecified())
            forTheTreeColumn = IsTreeCol(colIndex);
         else
            forTheTreeColumn = isFirstVisibleCol;

         // The tree column grows by the indents it holds. Example: width 100, 3 group columns, row
         // level 1, indent 16 gives 132; a frozen row ignores its level and gives 148.
         if (forTheTreeColumn) {
            if (rowIndex < fFrozenRowCount)
               return colDataWidth + groupObjectColCount * fLevelIndent;
            else
               return colDataWidth + (groupObjectColCount - rowDataLevel) * fLevelIndent;

         } else
            return colDataWidth;
      }

      private int GetLastVisibleFrozenColOrder() {
         // Min keeps the search inside existing columns when fFrozenColCount exceeds fColCount.
         // Unlike GetLastVisibleColOrder, this does no draw-order mapping.
         for (int colOrder = System.Math.Min(fFrozenColCount - 1, fColCount - 1); colOrder >= 0; colOrder--) {
            int colIndex = fColIdxFromOrd[colOrder];
            if (IsColVisible(colIndex))
               return colOrder;
         }
         return -1;
      }

      private int GetLastVisibleFrozenRowIndex() {
         // Min keeps the search inside existing rows when fFrozenRowCount exceeds fRowCount.
         for (int rowIndex = System.Math.Min(fFrozenRowCount - 1, fRowCount - 1);
              rowIndex >= 0;
              rowIndex--) {
            iGRowData rowData = GetRowDataInternal(rowIndex);
            if (IsRowVisibleInternal(rowData.Visible,
                    rowData.VisibleParentExpanded, rowData.VisibleFiltered))
               return rowIndex;
         }
         return -1;
      }

      private int GetFirstColX(bool rightToLeft) {
         // Right to left, the first column starts at the right edge, left of the border and the
         // row header.
         if (rightToLeft)
            return Width - GetEffectiveBorderWidth() - fRowHeader.EffectiveWidth();
         else
            return GetEffectiveBorderWidth() + fRowHeader.EffectiveWidth();
      }

      private int GetFirstColX(bool rightToLeft, int colsAreaX, int colsAreaWidth) {
         if (rightToLeft)
            return colsAreaX + colsAreaWidth;
         else
            return colsAreaX;
      }

      private int GetScrolledX(int x, bool rightToLeft) {
         if (!IsScrollableHorz())
            return x;

         // Right to left, the scroll offset moves content to the right, so it is added.
         if (rightToLeft)
            return x + fHScrollBar.Value;
         else
            return x - fHScrollBar.Value;
      }



      #endregion


      #region Public extension methods

      /// <summary>
      /// Draws the contents of a row header into the specified graphics
      /// </summary>
      /// <param name="g">The graphics to draw on. Must not be null.</param>
      /// <param name="rowIndex">The index of the row for which the row header should be drawn</param>
      /// <param name="x">The x coordinate where the row header should be drawn</param>
      /// <param name="y">The y coordinate where the row header should be drawn</param>
      /// <param name="width">The width (w/o borders) of the row header to draw</param>
      /// <param name="height">The height (w/o borders) of the row header to draw</param>
      /// <param name="drawBackground">Flag indicating whether the background should be drawn</param>
      /// <param name="drawSystemBackground">Flag indicating whether the background from the system
      /// should be used instead of the background defined by iGrid</param>
      /// <param name="adjustForPrinter">Flag indicating whether the drawing should be adjusted
      /// to produce a more neat output on printers or <c>false</c> in order to produce a more
      /// exact drawing taking the screen resolution (pixel dimension) into account.</param>
      public void DrawRowHdrContents(Graphics g, int rowIndex, int x, int y, int width, int height,
         bool drawBackground, bool drawSystemBackground, bool adjustForPrinter) {
         if (g == null) throw new ArgumentNullException("g");
         CheckRowIndex(rowIndex);
         if (width < 0) throw new ArgumentOutOfRangeException("width", "Width cannot be negative");
         if (height < 0) throw new ArgumentOutOfRangeException("height", "Height cannot be negative");

         // The printer flag is always reset in finally, so an exception cannot leave it set for
         // normal painting.
         fAdjustDrawingForPrinter = adjustForPrinter;
         try {
            fRowHeader.DrawRowHdrWithoutGridLines(g, x, y, width, height, rowIndex, 
                                                  iGControlState.Normal, false, drawBackground, drawSystemBackground, 
                                                  RightToLeft == RightToLeft.Yes);
         }
         finally {
            fAdjustDrawingForPrinter = false;
         }
      }

      public void DrawCellContents(Graphics g, int rowIndex, int colIndex, int x, int y, int width, int height,
         bool drawBackground, int backgroundX, int backgroundY, int backgroundWidth, int backgroundHeight,
         bool isEven, bool isOdd, bool drawComboButton, bool drawEllipsisButton, bool drawTreeButton, bool plainElemControls, iGTreeBranchState treeBranchState, bool forceTreeButtonExpanded, Pen customTreeLinesPen,
         bool adjustForPrinter) {
         // Internal column indices are one above the caller's colIndex. Every check and lookup
         // below uses the shifted value, so internal index 0 can never be reached from here.
         ++colIndex;

         if (g == null) throw new ArgumentNullException("g");
         CheckCellIndices(rowIndex, colIndex);
         if (width < 0) throw new ArgumentOutOfRangeException("width", "Width cannot be negative");
         if (height < 0) throw new ArgumentOutOfRangeException("height", "Height cannot be negative");
         if (drawBackground) {
            if (backgroundWidth < 0) throw new ArgumentOutOfRangeException("backgroundWidth", "The background width cannot be negative");
            if (backgroundHeight < 0) throw new ArgumentOutOfRangeException("backgroundHeight", "The background height cannot be negative");
         }

         iGCellData cd = this.GetCellDataInternal(rowIndex, colIndex);
         iGCellStyle colStyle = GetColData(colIndex).CellStyle;
         iGRowData rd = GetRowDataInternal(rowIndex);

         IiGControlPaint cellControlPaint;
         // When printing with XP styles on, the plain painter is used both for the tree button
         // size and for drawing.
         if (adjustForPrinter && fCellControlPaintStyle.RenderWithXPStyles)
            cellControlPaint = cControlPaintPlain;
         else
            cellControlPaint = fCellControlPaintStyle.ControlPaint;

         var treeButtonFullSize = GetTreeButtonFullSize(cellControlPaint);
         var treeButtonAreaWidth = GetTreeButtonAreaWidth(treeButtonFullSize);

         iGTreeButtonState treeButtonState;
         // A tree button is shown only for group rows, or for the tree column (the first visible
         // column when no tree column is set).
         if (drawTreeButton && (IsGroupRow(rd) ||
                                colIndex >= 1 && (IsTreeColSpecified() ? IsTreeCol(colIndex) : IsFirstVisibleCol(GetColOrder(colIndex)))))
                                 treeButtonState = rd.TreeButton;
         else
            treeButtonState = iGTreeButtonState.Absent;

         // drawing this specific cell
         fAdjustDrawingForPrinter = adjustForPrinter;
         iGControlState cellControlState = Enabled && GetPropFromStyles_Enabled(cd.Style, rd.CellStyle, colStyle) ? iGControlState.Normal : iGControlState.Disabled;

         Color cellBackColor;
         Color cellForeColor;
         Font cellFont;

         GetUniCellFormattingNoSelected(iGGridSection.Cells, rowIndex, colIndex, cd.Style, rd.CellStyle, colStyle, cellControlState, isEven, isOdd, false, false, out cellBackColor,
            out cellForeColor, out cellFont);

         // The printer flag set above is cleared in finally once drawing ends.
         try {
            DrawUniCellContents(iGGridSection.Cells, g, cellControlPaint, rowIndex, colIndex, x, y, width, height,
                drawBackground, backgroundX, backgroundY, backgroundWidth, backgroundHeight,
                cd.Value, cd.AuxValue, cd.ImageIndex, cd.Style, rd.CellStyle, colStyle,
                false, // isCurCell
                false, // isCurRow
                false, // drawCellAsCurrent
                false, // drawCellAsSelected
                false, // drawCellAsRowSelected
                cellControlState, // cellState
                GetPropFromStyles_ReadOnly(cd.Style, rd.CellStyle, colStyle),
                GetPropFromStyles_SingleClickEdit(cd.Style, rd.CellStyle, colStyle),
                true, // drawAsFocused
                rd.Type, treeButtonState, rd.Expanded || forceTreeButtonExpanded, treeButtonFullSize, treeButtonAreaWidth, treeBranchState, 
                customTreeLinesPen,
                drawComboButton,
                drawEllipsisButton,
                plainElemControls,
                cellBackColor, cellForeColor, cellFont,
                null, // headerControlPaint
                iGSortOrder.None, -1, // headerSortOrder, headerSortIndex
                false, // headerForceDrawSortInfo
                false, // headerPlainSortInfo
                false);// drawXButton
         }
         finally {
            fAdjustDrawingForPrinter = false;
         }
      }

      #endregion

   }
}
#endregion
