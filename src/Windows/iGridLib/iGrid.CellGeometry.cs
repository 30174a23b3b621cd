/*
 * Maps between the grid's rows and columns and pixel positions in the control. It converts a
 * column order or row index to an x or y edge, computes full cell rectangles and the inner text
 * area, hit-tests a point back to a cell, and scrolls so that cells become visible. ColToX and
 * RowToY add up the widths or heights of visible columns or rows; frozen ones are not scrolled,
 * and the scroll offset is applied once the walk crosses the frozen boundary. GetCellBounds builds
 * on them and adds group rows, row text, tree-level indents and merged cells. GetCellFromPoint
 * runs the inverse through GetRowFromY and GetColFromXInternal. Right-to-left layout is handled by
 * mirroring x against Width, and all of these methods read the same column order map, frozen
 * counts and viewport fields.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.Versioning;

namespace EvteRio.Windows.iGridLib
{
  /// <summary>Represents the <see cref="iGrid"/> grid control. Allows you to display and edit tabular data.</summary>
  public partial class iGrid : Control, ISupportInitialize
  {
    #region Methods

    /// <summary>
    /// Starts from the cell rectangle and trims it in a fixed order: tree button, grid lines,
    /// content indent, the clipped part of a group row, cell buttons and, when excludeImageArea is
    /// true, the image area. Each later step works on the already reduced x and width, so changing
    /// the order changes the result. Style properties are looked up from the cell, row and column
    /// styles passed together.
    /// </summary>
    private Rectangle GetCellImageAndTextAreaBounds(int rowIndex, int colIndex, bool excludeImageArea)
    {
      CheckCellIndices(rowIndex, colIndex);

      bool rightToLeft = RightToLeft == RightToLeft.Yes;

      int colOrder = GetColOrder(colIndex);

      iGRowData rowData = GetRowDataInternal(rowIndex);

      iGCellData cellData = GetCellDataInternal(rowIndex, colIndex);
      iGCellStyle colDataCellStyle = GetColData(colIndex).CellStyle;

      iGCellDrawType drawType = GetPropFromStyles_DrawType(cellData.Style, rowData.CellStyle, colDataCellStyle);
      iGCellDrawTypeFlags drawTypeFlags = GetPropFromStyles_DrawTypeFlags(cellData.Style, rowData.CellStyle, colDataCellStyle);
      iGCellDrawFlags drawFlags = GetPropFromStyles_DrawFlags(cellData.Style, rowData.CellStyle, colDataCellStyle);
      IiGDropDownControl dropDownControl = GetPropFromStyles_DropDownControl(cellData.Style, rowData.CellStyle, colDataCellStyle);

      iGIndent indent = GetPropFromStyles_ContentIndent(cellData.Style, rowData.CellStyle, colDataCellStyle);
      // In right-to-left mode the indent goes through RtlTranslateIndent before its fLeft and
      // fRight values are applied below.
      if (rightToLeft)
      {
        indent = iGAligner.RtlTranslateIndent(indent);
      }

      bool isFirstVisibleColCell;
      // includeLevel is false, so for non-frozen rows the tree-level indent is handled by
      // GetCellBounds as shown there. isFirstVisibleColCell is passed on to the tree button
      // exclusion.
      Rectangle fillTextBounds = GetCellBounds(rowIndex, colOrder, false, out isFirstVisibleColCell);

      int bx = fillTextBounds.X;
      int by = fillTextBounds.Y;
      int bwidth = fillTextBounds.Width;
      int bheight = fillTextBounds.Height;

      ExcludeTreeButtonFromCellBounds(rowData.TreeButton, isFirstVisibleColCell, colIndex, rightToLeft,
        ref bx, ref bwidth);

      ExcludeGridLinesFromCellBounds(rowIndex, colOrder, rightToLeft, ref bx, ref bwidth, ref bheight);

      // Example: bounds (100, 20, 80, 18) with indent left 2, right 3, top 1 and bottom 1 become x
      // 102, y 21, width 75 and height 16.
      bx += indent.fLeft;
      by += indent.fTop;
      bwidth -= indent.fLeft + indent.fRight;
      bheight -= indent.fTop + indent.fBottom;

      // Exclude the parts of group box in row hdr area
      // which are not drawn.
      if (IsGroupRow(rowData) && !IsGroupRowContentScrollable())
      {
        // In left-to-right mode the width past the right edge of the cells area is cut off; for bx
        // 300, bwidth 150 and a right edge of 400, deltaX is 50 and bwidth becomes 100. In
        // right-to-left mode the part left of the area's left edge is removed by moving bx.
        int deltaX;
        if (rightToLeft)
        {
          deltaX = GetCellsAreaBoundsNoRowHdr().Left - bx;
          if ((deltaX) > 0)
          {
            // The cut is capped at bwidth, so this step never makes the width negative; the
            // left-to-right branch sets the width to 0 in the same case.
            if ((deltaX) > bwidth)
              deltaX = bwidth;
            bx += deltaX;
            bwidth -= deltaX;
          }
        }
        else
        {
          deltaX = (bx + bwidth) - GetCellsAreaBoundsNoRowHdr().Right;
          if ((deltaX) > 0)
          {
            if ((deltaX) > bwidth)
              bwidth = 0;
            else
              bwidth -= deltaX;
          }
        }
      }

      bool rowIsCurrent;
      bool rowIsReadOnly;
      bool cellIsReadOnly;
      // The current-row and read-only statuses decide below whether cell buttons are shown in this
      // cell at all.
      GetCellCurrentAndReadOnlyStatuses(rowIndex, colIndex, cellData.Style, rowData.CellStyle, colDataCellStyle,
                                        out rowIsCurrent, out rowIsReadOnly, out cellIsReadOnly);

      bool inCells = ShowButtonsInCell(iGGridSection.Cells, rowIsCurrent, rowIsReadOnly, cellIsReadOnly);

      if (inCells)
      {
        // Each button that is drawn removes one more button's space. Up to three exclusions (X,
        // ellipsis, combo) can stack on the same bounds.
        if (ShouldDrawXButton(iGGridSection.Cells, false))
          ExcludeCellButtonFromCellBounds(rightToLeft, ref bx, ref bwidth, ref bheight);

        if (ShouldDrawEllipsisButton(drawTypeFlags))
          ExcludeCellButtonFromCellBounds(rightToLeft, ref bx, ref bwidth, ref bheight);

        if (ShouldDrawComboButton(drawType, drawTypeFlags, dropDownControl))
          ExcludeCellButtonFromCellBounds(rightToLeft, ref bx, ref bwidth, ref bheight);
      }

      // This is the text area before the image is taken out. It is returned unchanged when
      // excludeImageArea is false.
      Rectangle fitTextBounds = new Rectangle(bx, by, bwidth, bheight);

      if (excludeImageArea)
      {
        Size imageSize = Size.Empty;

        // Check cells keep imageSize empty, so no image space is reserved for them here.
        if (drawType != iGCellDrawType.Check)
        {
          bool cellHasImage;
          int imageIndex;
          ImageList imageList;
          GetUniCellImageParamsInternal(iGGridSection.Cells,
            rowIndex, colIndex, cellData.Value, cellData.AuxValue, cellData.ImageIndex, cellData.Style,
            rowData.CellStyle, colDataCellStyle, drawType, drawTypeFlags, drawFlags, dropDownControl,
            out cellHasImage, out imageIndex, out imageList);
          // The image size counts only when the resolved index lies inside the list; an
          // out-of-range index or a null list leaves Size.Empty.
          if (cellHasImage && imageList != null && imageIndex >= 0 && imageIndex < imageList.Images.Count)
          {
            imageSize = imageList.ImageSize;
          }
        }

        ContentAlignment alignment = GetPropFromStyles_ImageAlign(cellData.Style, rowData.CellStyle, colDataCellStyle);
        // GetCellTextRect gets the image size and its alignment and works out the final text
        // rectangle from the reduced bounds.
        fitTextBounds = GetCellTextRect(fitTextBounds, imageSize, alignment, cellData.Style, rowData.CellStyle, colDataCellStyle, rightToLeft);
      }

      return fitTextBounds;
    }

    /// <summary>
    /// <para>Reduces cell bounds passed in <c>x</c>, <c>width</c>, and <c>height</c> to make up grid lines space.</para>
    /// <para><c>x</c> is shifted by the vertical grid line width when the <c>rightToLeft</c> parameter is supplied with <see langword="true"/>.</para>
    /// </summary>
    /// <param name="rowIndex">Zero-based index of the row of cell.</param>
    /// <param name="colOrder">Zero-based order of the column of cell.</param>
    /// <param name="rightToLeft">Whether right-to-left mode.</param>
    /// <param name="x">Cell bound passed in is to be excluded from grid lines and returned with a new x.</param>
    /// <param name="width">Cell bound passed in is to be excluded from grid lines and returned with a new width.</param>
    /// <param name="height">Cell bound passed in is to be excluded from grid lines and returned with a new height.</param>
    /// <remarks>
    /// <para>Current implementation prohibits overlaps of cells with cells drawn in vertical and horizontal grid lines, by cutting this space out of cells.</para>
    /// <para>Depends on the column disposition and grid lines properties only, cell data properties are not consumed.</para>
    /// </remarks>
    internal void ExcludeGridLinesFromCellBounds(int rowIndex, int colOrder, bool rightToLeft, ref int x, ref int width, ref int height)
    {
      // Only the column's disposition and the row's group status are read here; the cell's own
      // data is not used.
      iGColDisposition colDisposition = GetColDisposition(colOrder);
      bool isRowText = colDisposition == iGColDisposition.AboveRowText;

      bool isGroupRow = IsGroupRow(rowIndex);

      int vGridLineWidth = GetColVGridLineWidth(colOrder, colDisposition, isGroupRow);
      int hGridLineWidth = GetCellHGridLineWidth(rowIndex, isGroupRow, isRowText);

      // Here we exclude right vertical grid line from cell bounds by shifting cell in x by grid line width
      if (rightToLeft)
        x += vGridLineWidth;

      // Example: x 100, width 80, height 20 with 1-pixel lines give x 100, width 79, height 19 in
      // left-to-right mode, and x 101 with the same width and height in right-to-left mode.
      width -= vGridLineWidth;
      height -= hGridLineWidth;
    }

    // X coordinate of cells and row header the same
    internal int ColToX(int colOrder, bool firstColIncludesGroupObjectLevelsIndents, out bool isFirstVisibleCol)
    {
      // Reads the control's RightToLeft value and forwards it to the private overload.
      return ColToX(colOrder, RightToLeft == RightToLeft.Yes, firstColIncludesGroupObjectLevelsIndents, out isFirstVisibleCol);
    }

    /// <summary>
    /// Walks the column orders from GetFirstColX and adds the widths of visible columns until it
    /// reaches colOrder. At i == fFrozenColCount the running x passes through GetScrolledX, so only
    /// scrollable columns move with the scroll. In left-to-right mode the break comes before the
    /// target's width is added, and in right-to-left mode after it is subtracted, so both return
    /// the target's low-x edge. Example (left-to-right, no frozen columns or indents): visible
    /// widths 50, 60 and 70, colOrder 2, returns GetScrolledX(start) + 110.
    /// </summary>
    private int ColToX(int colOrder, bool rightToLeft, bool firstColIncludesGroupObjectLevelsIndents, out bool isFirstVisible)
    {
      CheckColIndex(colOrder);

      int x = GetFirstColX(rightToLeft);

      // If firstColIncludesGroupObjectLevelsIndents is false, the level area is skipped once up
      // front. Otherwise it is counted as part of the first visible column, inside the loop.
      int totalLevelIndents = GetGroupLevelsExtraWidth();

      if (!firstColIncludesGroupObjectLevelsIndents)
      {
        if (rightToLeft)
          x -= totalLevelIndents;
        else
          x += totalLevelIndents;
      }

      // A row-text cell spans several columns, so the walk targets the span's near edge:
      // fRowTextStartColNear in left-to-right mode, or the end column in right-to-left mode, where
      // x decreases.
      Boolean isRowText = GetColDisposition(colOrder) == iGColDisposition.RowText;
      if (isRowText)
      {
        if (rightToLeft)
        {
          colOrder = GetRowTextEndColOrder();
        }
        else
        {
          colOrder = fRowTextStartColNear;
        }
      }

      // isFirstVisible stays true until some visible column before the target has been passed.
      isFirstVisible = true;
      Boolean wasFirst = true;
      Boolean setWasFirst = false;

      for (int i = 0; i < fColCount; ++i)
      {
        if (i == fFrozenColCount)
          x = GetScrolledX(x, rightToLeft);

        int colIndex = fColIdxFromOrd[i];
        iGColData colData = fColDatas[colIndex];
        if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
        {
          if (rightToLeft)
          {
            x -= colData.Width;

            // Both operands are plain bools, so the non-short-circuit & gives the same result as
            // &&.
            if (firstColIncludesGroupObjectLevelsIndents & isFirstVisible)
              x -= totalLevelIndents;

            if (i == colOrder)
              break; // for

          }
          else
          {
            if (i == colOrder)
              break; // for

            if (firstColIncludesGroupObjectLevelsIndents & isFirstVisible)
              x += totalLevelIndents;

            x += colData.Width;
          }

          // This is reached only for visible columns before the target, and only the first one is
          // examined. In left-to-right mode that means the span does not start at the first
          // visible column. In right-to-left mode the first visible column belongs to the span
          // when its order is at least fRowTextStartColNear.
          if (!setWasFirst && isRowText)
          {
            if (!rightToLeft)
            {
              wasFirst = false;
            }
            else
            {
              wasFirst = i >= fRowTextStartColNear;
            }
            setWasFirst = true;
          }

          isFirstVisible = false;
        }
        else
        {
          // A hidden target column is never first visible, and x stays where that column would
          // start.
          if (i == colOrder)
          {
            isFirstVisible = false;
            break; // for
          }
        }
      }

      // For row text the answer depends on the span, not on the single column the loop stopped at.
      if (isRowText)
      {
        isFirstVisible = wasFirst;
      }
      return x;
    }

    internal bool GetColFromX(int x, out int colIndex, out int colX, out int colWidth)
    {
      int colOrder;
      // The group-object column count is used as the row level and level indents are not included,
      // so this hit-tests the layout of ordinary rows. On failure colIndex is 0, since the
      // internal method sets colOrder to 0.
      bool retVal = GetColFromXInternal(x, GetGroupObjectColCount(), false, out colOrder, out colX, out colWidth);
      if (retVal)
      {
        colIndex = fColIdxFromOrd[colOrder];
        return retVal;
      }
      colIndex = colOrder;
      return retVal;
    }

    /// <param name="rowDataLevel">Group object row level used when detecting for either group box or level indent of group box.</param>
    private Boolean GetColFromXInternal(int x, int rowDataLevel, Boolean includeLevelIndents, out int colOrder, out int colX, out int colWidth)
    {
      Boolean dummy;
      return GetColFromXInternal(x, rowDataLevel, includeLevelIndents, out colOrder, out colX, out colWidth,
        0, RightToLeft == RightToLeft.Yes, out dummy);
    }

    /// <summary>
    /// The inverse of ColToX. In right-to-left mode x is mirrored with Width - x - 1, so the scan
    /// always runs left to right from border plus row header, and colX is mirrored back on success.
    /// Example: border 1, header 20, visible widths 50 and 60, no tree adjustments, x 75: the first
    /// column ends at 71 and the second at 131, so colOrder 1, colX 71 and colWidth 60 are
    /// returned.
    /// </summary>
    private Boolean GetColFromXInternal(int x, int rowDataLevel, Boolean includeLevelIndents,
      out int colOrder, out int colX, out int colWidth, int lastOffset, Boolean rightToLeft, out bool isLastVisibleCol)
    {
      if (rightToLeft)
        x = Width - x - 1;

      iGColData colData;

      isLastVisibleCol = false;

      int colXPlusLevel = GetEffectiveBorderWidth() + fRowHeader.EffectiveWidth();

      int visCol = 0;
      for (int i = 0; i < fColCount; ++i)
      {
        if (i == fFrozenColCount)
          colXPlusLevel = GetScrolledX(colXPlusLevel, false);

        int colIndex = fColIdxFromOrd[i];
        colData = fColDatas[colIndex];
        if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
        {
          Boolean isTreeCol;
          // Without an explicit tree column, the first visible column is treated as the tree
          // column.
          if (IsTreeColSpecified())
          {
            isTreeCol = IsTreeCol(colIndex);
          }
          else
          {
            isTreeCol = visCol == 0;
          }

          // When level indents are not part of the column, the column starts after rowDataLevel *
          // fLevelIndent. A point inside that gap fails the check below and the search ends with
          // false.
          if (isTreeCol && !includeLevelIndents)
            colXPlusLevel += rowDataLevel * fLevelIndent;

          if (x < colXPlusLevel)
            break; // for

          ++visCol;

          int colWidthLocal = colData.Width;
          if (isTreeCol)
          {
            int groupObjectColCount = GetGroupObjectColCount();
            if (includeLevelIndents)
              colWidthLocal += groupObjectColCount * fLevelIndent;
            else
            {
              // With includeLevelIndents false the width changes by (rowDataLevel -
              // groupObjectColCount) * fLevelIndent. Example: level 1, two group-object columns
              // and an indent of 16 add 16 pixels.
              colWidthLocal -= (rowDataLevel - groupObjectColCount) * fLevelIndent;
            }
          }

          colXPlusLevel += colWidthLocal;

          if (visCol == fVisibleColCount)
          {
            // lastOffset widens only the last visible column. colX is moved back below so that the
            // reported start is not affected.
            colXPlusLevel += lastOffset;
          }

          if (x < colXPlusLevel)
          {
            colX = colXPlusLevel - colWidthLocal;

            if (visCol == fVisibleColCount)
            {
              isLastVisibleCol = true;
              colX = colX - lastOffset;
            }

            if (rightToLeft)
              colX = Width - colX - colWidthLocal;

            colOrder = i;
            colWidth = colWidthLocal;
            return true;
          }
        }
      }

      // No column matched: every out value is zero.
      colOrder = colX = colWidth = 0;
      return false;
    }

    internal int RowToY(int rowIndex)
    {
      return RowToY(rowIndex, GetHeaderAreaHeight(), GetEffectiveBorderWidth());
    }

    /// <summary>
    /// Adds the heights of visible rows from a starting point chosen to shorten the walk. Rows at
    /// or after the viewport's first row are walked forward from it; frozen rows, or rows in the
    /// first half of the range, are walked forward from row 0; the rest are walked backward from
    /// the viewport's first row. Example: 2 frozen rows and a viewport first row of 10 give a
    /// forward walk from 10 for row 12, from 0 for row 4, and a backward walk for row 8.
    /// </summary>
    private int RowToY(int rowIndex, int headerSize, int borderSize)
    {
      CheckRowIndex(rowIndex);

      int index, step;
      int headerY = 0;
      int rowY = borderSize + headerSize;
      if (rowIndex >= fViewportFirstRowIndex)
      {
        rowY += fFrozenRowsHeight;
        // The hidden top part of the viewport's first row is subtracted exactly once. When that
        // row is the first non-frozen row, the loop subtracts it on its first pass, through the
        // fFrozenRowCount branch.
        if (fViewportFirstRowIndex != fFrozenRowCount) // Shortcut
          rowY -= fViewportFirstRowHiddenHeight;
        index = fViewportFirstRowIndex;
        step = 1;
      }
      else if (rowIndex < fFrozenRowCount || rowIndex <= fViewportFirstRowIndex / 2)
      {
        index = 0;
        step = 1;
      }
      else
      {
        if (fViewportFirstRowIndex != fFrozenRowCount) // Shortcut
          rowY -= fViewportFirstRowHiddenHeight;
        rowY += fFrozenRowsHeight;
        index = fViewportFirstRowIndex;
        step = -1;
        // When walking backward, the height added at each step is that of the row above index,
        // hence the -1 offset in the lookup.
        headerY = -1;
      }

      while (true)
      {
        if (index == fFrozenRowCount)
        {
          if (rowIndex < fViewportFirstRowIndex)
          {
            // Non-frozen rows above the viewport sit above the frozen area. Their y is shifted up
            // by the vertical scroll value, which is taken in pixels.
            if (IsScrollableVert())
              rowY -= fVScrollBar.Value;
          }
          else
          {
            rowY -= fViewportFirstRowHiddenHeight;
            index = fViewportFirstRowIndex;
          }
        }

        if (index == rowIndex)
          break;

        iGRowData rowData = GetRowDataInternal(index + headerY);
        if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
          rowY += step * rowData.Height;
        index += step;
      }
      return rowY;
    }

    /// <summary>
    /// Scans frozen rows from row 0, then jumps straight to the viewport's first row and skips the
    /// rows scrolled out above it. Example: border 1, header 20, no frozen rows, viewport first row
    /// 5 with 4 hidden pixels, rows 18 tall: row 5 covers 17 to 35, so y 40 falls in row 6 with
    /// rowY 35. A y above the header area, or below all rows, returns false with zeros.
    /// </summary>
    internal bool GetRowFromY(int y, out int rowIndex, out int rowY, out int rowHeight)
    {
      int headerSize = GetHeaderAreaHeight();
      int rowYPlusHeaderArea = GetEffectiveBorderWidth() + headerSize;
      if (y >= rowYPlusHeaderArea)
      {
        for (int i = 0; i < fRowCount; ++i)
        {
          if (i == fFrozenRowCount)
          {
            rowYPlusHeaderArea -= fViewportFirstRowHiddenHeight;
            // The loop's ++ runs only after this pass, so the viewport's first row itself is
            // processed here.
            i = fViewportFirstRowIndex;
          }

          iGRowData rowData = GetRowDataInternal(i);
          if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
          {
            rowYPlusHeaderArea += rowData.Height;
            if (rowYPlusHeaderArea > y)
            {
              rowY = rowYPlusHeaderArea - rowData.Height;
              rowIndex = i;
              rowHeight = rowData.Height;
              return true;
            }
          }
        }
      }
      rowIndex = rowY = rowHeight = 0;
      return false;
    }

    private int GetSumOfColWidthsAboveRowText()
    {
      int dummy;
      return GetSumOfColWidthsAboveRowText(out dummy);
    }

    /// <summary>
    /// Adds the widths of the visible columns from fRowTextStartColNear to the row-text end column.
    /// The out value is the first visible order in that span, or int.MinValue when none is visible.
    /// </summary>
    private int GetSumOfColWidthsAboveRowText(out int firstVisibleAboveRowTextColOrder)
    {
      firstVisibleAboveRowTextColOrder = int.MinValue;

      int colWidth = 0;
      Boolean detect = true;
      int endColOrder = GetRowTextEndColOrder();
      for (int colOrder = fRowTextStartColNear; colOrder <= endColOrder; colOrder++)
      {
        int colIndex = fColIdxFromOrd[colOrder];
        iGColData rowText0ColData = GetColData(colIndex);
        if (IsColVisible(rowText0ColData.Visible, rowText0ColData.ShowWhenGrouped, colIndex))
        {
          colWidth += rowText0ColData.Width;
          if (detect)
          {
            firstVisibleAboveRowTextColOrder = colOrder;
            detect = false;
          }
        }
      }
      return colWidth;
    }

    /// <summary>
    /// Builds a cell rectangle from RowToY and ColToX and then adjusts it by cell kind. Level
    /// indents count as part of the first column whenever includeLevel is set or the row is frozen.
    /// </summary>
    internal Rectangle GetCellBounds(int rowIndex, int colOrder, bool includeLevel, out bool isFirstVisible)
    {
      int x;

      int y = RowToY(rowIndex);
      int width;
      int height;

      iGRowData rowData = GetRowDataInternal(rowIndex);

      int colIndex = fColIdxFromOrd[colOrder];

      bool rightToLeft = RightToLeft == RightToLeft.Yes;

      int colOrderForRowText = int.MinValue;

      // In a group row the cell with column index 0 takes the whole group-row box; other columns
      // of that row go through the normal path.
      if (colIndex < 1 && IsGroupRow(rowData))
      {
        isFirstVisible = true;
        GetGroupRowBounds(rightToLeft, rowData.Level, rowIndex < fFrozenRowCount || includeLevel, out x, out width);
        height = IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered) ? rowData.Height : 0;
      }
      else
      {
        x = ColToX(colOrder, rowIndex < fFrozenRowCount || includeLevel, out isFirstVisible);

        iGColDisposition colDisposition = GetColDisposition(colOrder);

        if (colDisposition == iGColDisposition.RowText)
        {
          width = GetSumOfColWidthsAboveRowText(out colOrderForRowText);
          if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
          {
            // Row text fills the strip below the normal cell height. Example: row height 40 and
            // NormalCellHeight 18 give y + 18 and height 22.
            y += rowData.NormalCellHeight;
            height = rowData.Height - rowData.NormalCellHeight;
          }
          else height = 0;
        }
        else if (colDisposition == iGColDisposition.Auxiliary)
        {
          width = 0;
          height = 0;
        }
        else
        {
          iGColData colData = GetColData(colIndex);
          width = IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex) ? colData.Width : 0;
          if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
          {
            if (colDisposition == iGColDisposition.AboveRowText)
              height = rowData.NormalCellHeight < rowData.Height ? rowData.NormalCellHeight : rowData.Height;
            else
              height = rowData.Height;
          }
          else height = 0;

          if (fMergedCellCountAll > 0)
          {
            iGCellData cellData = GetCellDataInternal(rowIndex, colIndex);
            if (cellData.SpanCols > 1)
            {
              // Only a span origin (SpanCols or SpanRows greater than 1) grows. In right-to-left
              // mode the extra columns lie at lower x, so x moves left by the same amount.
              int deltaWidth = MergedCellExpandWidthDelta(colOrder, cellData.SpanCols);
              width += deltaWidth;
              if (rightToLeft)
                x -= deltaWidth;
            }

            if (cellData.SpanRows > 1)
              height += MergedCellExpandHeightDelta(rowIndex, cellData.SpanRows);
          }
        }

        if (colDisposition != iGColDisposition.Auxiliary)
        {
          Boolean isTreeCol;
          int colIndexForLevel;

          if (colDisposition == iGColDisposition.RowText)
          {
            int colIndexColOrderForRowText = GetColIndex(colOrderForRowText);
            if (IsTreeColSpecified())
            {
              isTreeCol = IsTreeCol(colIndexColOrderForRowText);
            }
            else
            {
              isTreeCol = (colOrderForRowText == GetFirstVisibleColOrder());
            }

            colIndexForLevel = isTreeCol ? colIndexColOrderForRowText : int.MinValue;
          }
          else
          {
            if (IsTreeColSpecified())
            {
              isTreeCol = IsTreeCol(colIndex);
            }
            else
            {
              isTreeCol = isFirstVisible;
            }
            colIndexForLevel = isTreeCol ? colIndex : int.MinValue;
          }

          if (isTreeCol)
          {
            // Frozen rows and includeLevel add the full level area. Otherwise the extra width from
            // GetCellWidthFromColWidth is added, and in left-to-right mode x moves left by it, so
            // the near edge shifts.
            if (includeLevel || rowIndex < fFrozenRowCount)
            {
              width += GetGroupLevelsExtraWidth();
            }
            else
            {
              int widthFromColWidth = GetCellWidthFromColWidth(isFirstVisible, colIndexForLevel, 0, rowIndex,
                rowData.Level, GetGroupObjectColCount());
              if (RightToLeft != RightToLeft.Yes)
              {
                x -= widthFromColWidth;
              }
              width += widthFromColWidth;
            }
          }
        }
      }

      return new Rectangle(x, y, width, height);
    }

    internal Rectangle GetCellBounds(int rowIndex, int colOrder, bool includeLevel)
    {
      Boolean dummy;
      // Same as the overload above; the first-visible flag is discarded.
      return GetCellBounds(rowIndex, colOrder, includeLevel, out dummy);
    }

    // GroupBox is the same for header and rows
    internal void GetGroupRowBounds(bool rightToLeft, int rowDataLevel, bool includeLevel, out int x, out int width)
    {
      int levelIndent = rowDataLevel * fLevelIndent;

      x = GetEffectiveBorderWidth() + fRowHeader.EffectiveWidth();
      // Each group object (row hdr)
      // is indented to the right by a certain amount,
      // scrolling doesn't affect this.
      if (!includeLevel)
      {
        x += levelIndent;
      }

      width = fVisibleColsWidthPlusGroupObjectLevelArea;
      if (!includeLevel)
        width -= levelIndent;

      if (IsLevelAreaScrollableNoTreeCol())
      {
        x -= fHScrollBar.Value;
      }
      else
      {
        width -= fHScrollBar.Value;
      }

      if (rightToLeft)
      {
        x = Width - x - width;
      }
    }

    internal bool GetCellFromPoint(int x, int y, bool includeLevel, out int rowIndex, out int colIndex, out Rectangle bounds)
    {
      int colOrder;
      // Converts the found column order to an index on success; on failure colIndex gets the
      // internal method's colOrder.
      bool retVal = GetCellFromPointInternal(x, y, includeLevel, out rowIndex, out colOrder, out bounds);
      if (retVal)
      {
        colIndex = fColIdxFromOrd[colOrder];
        return retVal;
      }
      colIndex = colOrder;
      return retVal;
    }

    /// <summary>
    /// Finds the row from y first. A group row is hit anywhere inside its box and reports colOrder
    /// 0. Other rows find the column with level indents included, then redirect covered merged
    /// cells to their origin, trim the tree indent, widen to the row-text span, and finally check x
    /// again against the adjusted bounds.
    /// </summary>
    private bool GetCellFromPointInternal(int x, int y, bool includeLevel, out int rowIndex, out int colOrder, out Rectangle bounds)
    {
      Boolean rightToLeft = RightToLeft == RightToLeft.Yes;

      int cellX, cellY, cellWidth, cellHeight;

      if (!GetRowFromY(y, out rowIndex, out cellY, out cellHeight))
      {
        colOrder = 0;
        bounds = Rectangle.Empty;
        return false;
      }

      iGRowData rowData = GetRowDataInternal(rowIndex);
      if (IsGroupRow(rowData))
      {
        GetGroupRowBounds(rightToLeft, rowData.Level, rowIndex < fFrozenRowCount, out cellX, out cellWidth);
        if (x < cellX || x >= cellX + cellWidth)
        {
          bounds = Rectangle.Empty;
          // A point outside the group-row box is a miss even though y matched a row.
          rowIndex = 0;
          colOrder = 0;
          return false;
        }
        colOrder = 0;
      }
      else
      {
        if (!GetColFromXInternal(x, rowData.Level, true, out colOrder, out cellX, out cellWidth))
        {
          bounds = Rectangle.Empty;
          rowIndex = 0;
          return false;
        }

        // Consider merged cell.
        int colIndex = fColIdxFromOrd[colOrder];

        if (fMergedCellCountAll > 0)
        {
          iGCellData cellData = GetCellDataInternal(rowIndex, colIndex);
          if (cellData.SpanCols < 1)
          {
            // A covered cell's SpanCols (or SpanRows) is added as an offset to reach the origin
            // cell. For example, -2 at order 5 leads to order 3.
            colOrder = colOrder + cellData.SpanCols;
            colIndex = fColIdxFromOrd[colOrder];
            cellData = GetCellDataInternal(rowIndex, colIndex);
          }
          if (cellData.SpanRows < 1)
          {
            rowIndex = rowIndex + cellData.SpanRows;
            cellData = GetCellDataInternal(rowIndex, colIndex);
          }

          // Origin cells that span more than one row or column take their bounds from
          // GetCellBounds with includeLevel true, replacing the single-column values.
          if (cellData.SpanCols > 1 || cellData.SpanRows > 1)
          {
            Rectangle cellBounds = GetCellBounds(rowIndex, colOrder, true);
            cellX = cellBounds.X;
            cellY = cellBounds.Y;
            cellWidth = cellBounds.Width;
            cellHeight = cellBounds.Height;
          }
        }

        int firstVisibleColOrderForLevel = GetFirstVisibleColOrder();

        iGColDisposition colDisposition = GetColDisposition(colOrder);
        // True when the point is in an above-row-text column but below the normal cell height,
        // which is inside the row-text strip.
        bool isRowTextAndPointAboveRowText = colDisposition == iGColDisposition.AboveRowText && !(y < cellY + rowData.NormalCellHeight);

        int startColOrderForRowText = GetRowTextStartVisibleColOrder();

        // For non-frozen rows without includeLevel, the tree column's hit area loses the row's
        // level indent, on the left side in left-to-right mode.
        if (!includeLevel && rowIndex >= fFrozenRowCount)
        {
          bool isTreeCol;
          if (IsTreeColSpecified())
          {
            isTreeCol = IsTreeCol(colIndex);
          }
          else
          {
            isTreeCol = firstVisibleColOrderForLevel == colOrder;
          }

          if (isTreeCol)
          {
            // In the row-text strip only the span's start column is trimmed, because the level
            // indent is applied once for the whole row text.
            if (!isRowTextAndPointAboveRowText || colOrder == startColOrderForRowText)
            {
              cellWidth -= rowData.Level * fLevelIndent;
              if (!rightToLeft) cellX += rowData.Level * fLevelIndent;
            }
          }
        }

        if (colDisposition == iGColDisposition.AboveRowText)
        {
          if (isRowTextAndPointAboveRowText)
          {
            cellY += rowData.NormalCellHeight;
            cellHeight = rowData.Height - rowData.NormalCellHeight;

            // Inspect left columns
            int leftDeltaWidth = 0;
            int cc;
            // Adds the visible columns to the left of the hit column, back to the span start,
            // including their level extras. In left-to-right mode this moves cellX left; in
            // right-to-left mode those columns lie at higher x, so only the width grows.
            for (cc = colOrder - 1; cc >= 0 && cc >= fRowTextStartColNear; --cc)
            {
              int curColIndex = fColIdxFromOrd[cc];
              iGColData colData = fColDatas[curColIndex];
              if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, curColIndex))
              {
                leftDeltaWidth += colData.Width;

                Boolean isTreeCol;
                if (IsTreeColSpecified())
                {
                  isTreeCol = IsTreeCol(curColIndex);
                }
                else
                {
                  isTreeCol = (firstVisibleColOrderForLevel == cc);
                }

                if (isTreeCol)
                {
                  if (!isRowTextAndPointAboveRowText || cc == startColOrderForRowText)
                  {
                    leftDeltaWidth += GetGroupLevelsExtraWidth();
                    if (!includeLevel && rowIndex >= fFrozenRowCount)
                      leftDeltaWidth -= rowData.Level * fLevelIndent;
                  }
                }
              }
            }

            if (!rightToLeft)
              cellX -= leftDeltaWidth;
            cellWidth += leftDeltaWidth;

            // Inspect right columns
            int rightDeltaWidth = 0;
            int endColOrderForRowText = GetRowTextEndColOrder();
            // The same for columns to the right, up to the span end. In right-to-left mode these
            // lie at lower x, so cellX moves left.
            for (cc = colOrder + 1; cc <= endColOrderForRowText; ++cc)
            {
              int curColIndex = fColIdxFromOrd[cc];
              iGColData colData = fColDatas[curColIndex];
              if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
              {
                rightDeltaWidth += colData.Width;
                Boolean isTreeCol;
                if (IsTreeColSpecified())
                {
                  isTreeCol = IsTreeCol(curColIndex);
                }
                else
                {
                  isTreeCol = firstVisibleColOrderForLevel == cc;
                }
                if (isTreeCol)
                {
                  if (!isRowTextAndPointAboveRowText || cc == startColOrderForRowText)
                  {
                    rightDeltaWidth += GetGroupLevelsExtraWidth();
                    if (!includeLevel && rowIndex >= fFrozenRowCount)
                      rightDeltaWidth -= rowData.Level * fLevelIndent;
                  }
                }
              }
            }

            if (rightToLeft)
              cellX -= rightDeltaWidth;
            cellWidth += rightDeltaWidth;

            // A hit on row text is reported with column order 0.
            colOrder = 0;
          }
          else
          {
            // A point in the upper part keeps only the normal cell height as the hit area.
            cellHeight = rowData.NormalCellHeight;
          }
        }

        // The trims above can shift the bounds off the point or reduce the width to zero, so the
        // point is checked again.
        if (cellWidth <= 0 || x < cellX || x >= cellX + cellWidth)
        {
          bounds = Rectangle.Empty;
          rowIndex = 0;
          return false;
        }
      }

      bounds = new Rectangle(cellX, cellY, cellWidth, cellHeight);
      return true;
    }

    internal void EnsureVisibleCell(int rowIndex, int colIndex)
    {
      CheckCellIndices(rowIndex, colIndex);

      iGCellData cellData = GetCellDataInternal(rowIndex, colIndex);

      // A merged origin cell brings its whole span into view; any other cell counts as one row and
      // one column.
      int rowCount = cellData.SpanRows > 1 ? cellData.SpanRows : 1;
      EnsureVisibleRowRangeCore(rowIndex, rowCount);

      int colCount = cellData.SpanCols > 1 ? cellData.SpanCols : 1;
      EnsureVisibleColRangeCore(colIndex, colCount);
    }

    internal void EnsureVisibleCol(int colIndex)
    {
      CheckColIndex(colIndex);

      EnsureVisibleColRangeCore(colIndex, 1);
    }

    /// <summary>
    /// Returns early if horizontal auto-scroll is off, the grid cannot scroll horizontally, or the
    /// column is auxiliary. Frozen columns are skipped unless row text is shown and the column
    /// index is 0. Level indents count as part of the first column only when there are frozen rows.
    /// </summary>
    private void EnsureVisibleColRangeCore(int colIndex, int colCount)
    {
      if (!fEnsureVisibleAutoHScroll)
        return;
      if (!IsScrollableHorz())
        return;

      int colOrder = GetColOrder(colIndex);

      // frozen cols always visible
      if (colOrder < fFrozenColCount)
      {
        if (!IsRowTextDisplayed() || colIndex != 0)
        {
          return;
        }
      }

      int delta, deltaRTL;

      Boolean rightToLeft = RightToLeft == RightToLeft.Yes;

      bool isFirstVisibleCol;

      int x = ColToX(colOrder, rightToLeft, (fFrozenRowCount > 0), out isFirstVisibleCol);

      // Cache border width
      int borderWidth = GetEffectiveBorderWidth();

      int extraWidth = 0;
      iGColDisposition colDisposition = GetColDisposition(colOrder);
      if (colDisposition == iGColDisposition.RowText)
      {
        extraWidth = GetSumOfColWidthsAboveRowText();
        if (fFrozenRowCount > 0 && isFirstVisibleCol)
          extraWidth += GetGroupLevelsExtraWidth();
      }
      else
      {
        if (colDisposition == iGColDisposition.Auxiliary)
          return;

        for (int i = 0; i < colCount; ++i)
        {
          int curColIndex = fColIdxFromOrd[colOrder + i];
          iGColData colData = GetColData(curColIndex);
          if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, curColIndex))
          {
            extraWidth += colData.Width;
          }
        }
        if (fFrozenRowCount > 0 && isFirstVisibleCol)
          extraWidth += GetGroupLevelsExtraWidth();
      }

      if (rightToLeft)
      {
        // Right-to-left mirror of the left-to-right branch: the overflow past the frozen boundary
        // is measured at the span's high-x side and corrected first; the low-x side, with the
        // vertical scroll bar, is checked second.
        deltaRTL = delta = x + extraWidth - (Width - borderWidth - fRowHeader.EffectiveWidth() - fFrozenColsWidth);
        if (delta > 0)
        {
          SetHScrollBarValue(fHScrollBar.Value - delta, true);
          return;
        }

        delta = borderWidth - x;
        delta += GetVScrollBarWidth(fVScrollBar.Visible);
        if (-deltaRTL < delta)
          delta = -deltaRTL;

        if (delta > 0)
        {
          SetHScrollBarValue(fHScrollBar.Value + delta, true);
        }
      }
      else
      {
        // Example (left-to-right): border 1, header 20 and no frozen columns give a boundary of
        // 21. For x 300, extra 100, Width 350 and a 17-pixel scroll bar, the first delta is -279;
        // the second is 400 - 349 + 17 = 68, within the cap of 279, so the scroll value grows by
        // 68.
        deltaRTL = delta = borderWidth + fRowHeader.EffectiveWidth() + fFrozenColsWidth - x;
        if (delta > 0)
        {
          SetHScrollBarValue(fHScrollBar.Value - delta, true);
          return;
        }
        delta = x + extraWidth - (Width - borderWidth);
        delta += GetVScrollBarWidth(fVScrollBar.Visible);
        // The forward scroll is capped by the start's distance from the frozen boundary, so the
        // span's start never moves behind the frozen area.
        if (-deltaRTL < delta)
          delta = -deltaRTL;

        if (delta > 0)
        {
          SetHScrollBarValue(fHScrollBar.Value + delta, true);
        }
      }
    }

    internal void EnsureVisibleRow(int rowIndex)
    {
      CheckRowIndex(rowIndex);

      EnsureVisibleRowRangeCore(rowIndex, 1);
    }

    /// <summary>
    /// Returns early if vertical auto-scroll is off, the grid cannot scroll vertically, or the row
    /// is frozen. A row whose top lies above the bottom of the frozen rows is scrolled up first.
    /// Example: header 20, border 1, no frozen rows, rowY 10 give y 11 and a scroll value 11 lower.
    /// </summary>
    private void EnsureVisibleRowRangeCore(int rowIndex, int rowCount)
    {
      if (!fEnsureVisibleAutoVScroll)
        return;

      if (!IsScrollableVert())
        return;

      // frozen rows always visible
      if (rowIndex < fFrozenRowCount)
        return;

      // Cache border width and header size
      int borderWidth = GetEffectiveBorderWidth();
      int headerSize = GetHeaderAreaHeight();

      int y, delta;
      int rowY = RowToY(rowIndex, headerSize, borderWidth);
      int frozenRowsBottomY = headerSize + borderWidth + fFrozenRowsHeight;
      y = frozenRowsBottomY - rowY;
      int topDelta = y;
      if (y > 0)
      {
        SetVScrollBarValue(fVScrollBar.Value - y, true);
        return;
      }

      // Bottom overflow counts every visible row of the span plus the footer and horizontal scroll
      // bar. It is capped by -topDelta so the span's top never goes above the frozen area.
      y = rowY - Height + borderWidth + GetFooterAreaHeight();

      for (int i = rowIndex; i < rowIndex + rowCount; ++i)
      {
        iGRowData rowData = GetRowDataInternal(i);
        if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
          y += rowData.Height;
      }

      y += GetHScrollBarHeight();

      // Example: rowY 300, Height 320, border 1, no footer, one 20-pixel row and a 17-pixel scroll
      // bar give y 18. topDelta of -279 caps it at 279, so the scroll value grows by 18.
      delta = y;
      if (-topDelta < delta)
        delta = -topDelta;
      if (delta > 0)
      {
        SetVScrollBarValue(fVScrollBar.Value + delta, true);
      }
    }

    /// <summary>
    /// Reports the first and last scrollable (non-frozen) cells that are at least partly on screen,
    /// with their bounds. New iGCell objects are created on every call. With no rows or no columns,
    /// both cells are null and both bounds are Empty.
    /// </summary>
    public void GetStartEndCells(out iGCell startCell, out Rectangle startCellBounds, out iGCell endCell, out Rectangle endCellBounds)
    {
      if (fRowCount == 0 || fColCount == 0)
      {
        startCell = endCell = null;
        startCellBounds = endCellBounds = Rectangle.Empty;
        return;
      }

      int startColOrder, startX, startWidth, endColOrder, endX, endWidth;
      GetStartEndVisibleScrollableCol(out startColOrder, out startX, out startWidth,
        out endColOrder, out endX, out endWidth);

      int startRow, startY, startHeight, endRow, endY, endHeight;
      GetStartEndVisibleScrollableRow(out startRow, out startY, out startHeight,
        out endRow, out endY, out endHeight);

      startCell = new iGCell(this, startRow, fColIdxFromOrd[startColOrder]);
      startCellBounds = new Rectangle(startX, startY, startWidth, startHeight);

      endCell = new iGCell(this, endRow, fColIdxFromOrd[endColOrder]);
      endCellBounds = new Rectangle(endX, endY, endWidth, endHeight);
    }

    /// <summary>
    /// Scans the scrollable columns from the scrolled start after the frozen width. The start
    /// column is the first visible one whose far edge passes that start. The end column is the last
    /// visible one seen before the edge limit, set by the border and vertical scroll bar, is
    /// reached. When no column is detected, the orders and widths stay 0 and both x values equal
    /// the scrolled start.
    /// </summary>
    internal void GetStartEndVisibleScrollableCol(
      out int startColOrder, out int startX, out int startWidth,
      out int endColOrder, out int endX, out int endWidth)
    {
      startColOrder = 0;
      endColOrder = 0;
      startWidth = 0;
      endWidth = 0;

      Boolean rightToLeft = RightToLeft == RightToLeft.Yes;

      int firstColX = GetFirstColX(rightToLeft);
      if (rightToLeft)
      {
        firstColX -= fFrozenColsWidth;
      }
      else
      {
        firstColX += fFrozenColsWidth;
      }

      int colX;
      endX = startX = colX = GetScrolledX(firstColX, rightToLeft);

      if (fColCount < fFrozenColCount)
        return;

      int i = fFrozenColCount;
      bool detected = false;
      iGColData colData = new iGColData();
      int lastVisibleCol = -1;
      int colIndex;
      if (rightToLeft)
      {
        // In right-to-left mode x decreases, so the limit is measured from the control's left
        // side: border plus vertical scroll bar width.
        int rightGrenze = GetEffectiveBorderWidth() + GetVScrollBarWidth();

        for (; i < fColCount; ++i)
        {
          colIndex = fColIdxFromOrd[i];
          colData = fColDatas[colIndex];
          if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
          {
            colX -= colData.Width;

            lastVisibleCol = i;

            if (!detected && colX < firstColX)
            {
              detected = true;
              startColOrder = i;
              // With no visible frozen column, the first scrollable column carries the level area,
              // so the running x moves past it.
              if (fFrozenVisibleColCount == 0)
                colX -= GetGroupLevelsExtraWidth();
              startX = colX;
              startWidth = colData.Width;
            }

            if (colX <= rightGrenze) break; // for
          }
        }
      }
      else
      {
        int rightGrenze = Width - GetEffectiveBorderWidth() - GetVScrollBarWidth();

        for (; i < fColCount; ++i)
        {
          colIndex = fColIdxFromOrd[i];
          colData = fColDatas[colIndex];
          if (IsColVisible(colData.Visible, colData.ShowWhenGrouped, colIndex))
          {
            colX += colData.Width;
            lastVisibleCol = i;

            if (!detected && colX > firstColX)
            {
              detected = true;
              startColOrder = i;
              if (fFrozenVisibleColCount == 0)
                colX += GetGroupLevelsExtraWidth();
              startX = colX - colData.Width;
              startWidth = colData.Width;
            }
            if (colX >= rightGrenze) break; // for
          }
        }
      }
      if (detected)
      {
        endColOrder = lastVisibleCol;
        colData = fColDatas[fColIdxFromOrd[lastVisibleCol]];
        endX = colX;
        // In left-to-right mode colX is the end column's right edge and is moved back to its left
        // edge; in right-to-left mode it is already the left edge.
        if (!rightToLeft)
          endX = endX - colData.Width;
        endWidth = colData.Width;
      }
    }

    internal void GetStartEndVisibleScrollableRow(
      out int startRow, out int startY, out int startHeight,
      out int endRow, out int endY, out int endHeight)
    {
      endRow = startRow = fViewportFirstRowIndex;
      startHeight = endHeight = 0;

      int borderWidth = GetEffectiveBorderWidth();
      // Rows start at the viewport's first row, including its hidden top part, so startY can lie
      // above the frozen area by fViewportFirstRowHiddenHeight.
      int rowY = startY = endY = borderWidth + GetHeaderAreaHeight() + fFrozenRowsHeight - fViewportFirstRowHiddenHeight;
      // The bottom limit leaves out the border, the footer and the horizontal scroll bar.
      int beneathBottomBorderY = Height - borderWidth - GetFooterAreaHeight();

      beneathBottomBorderY -= GetHScrollBarHeight();

      bool detected = false;
      iGRowData rowData = new iGRowData();
      for (int i = fViewportFirstRowIndex; i < fRowCount; ++i)
      {
        rowData = GetRowDataInternal(i);
        if (IsRowVisibleInternal(rowData.Visible, rowData.VisibleParentExpanded, rowData.VisibleFiltered))
        {
          rowY += rowData.Height;
          if (!detected)
          {
            startHeight = rowData.Height;
            detected = true;
          }
          endRow = i;
        }

        // The scan stops at the first row that reaches the limit, so the end row may be only
        // partly visible.
        if (rowY >= beneathBottomBorderY)
          break; // for
      }
      if (!detected)
        return;

      rowData = GetRowDataInternal(endRow);
      endY = rowY - rowData.Height;
      endHeight = rowData.Height;
    }

    #endregion  // Methods

    #region Methods (not-CLSCompliant)

    /// <summary>
    /// Returns the label y for a group box column header: border plus padding, with each group
    /// stepped down by fGroupBoxDrawColHdrDY when the layout is Steps. Example: border 1, padding
    /// 4, step 10, group 2 give 25; other layouts give 5.
    /// </summary>
    private int GetGroupBoxColHdrY(int groupIndex, int borderSize)
    {
      int labelY = borderSize + fGroupBoxDrawPadding;

      if (fGroupBoxLayout == iGGroupBoxLayout.Steps)
        labelY += groupIndex * fGroupBoxDrawColHdrDY;

      return labelY;
    }
    #endregion
  }
}
