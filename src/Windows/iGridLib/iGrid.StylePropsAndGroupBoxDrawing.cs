/*
 * Works out each cell's display settings by checking the cell style first, then the row style,
 * then the column style, falling back to a fixed default or a grid-wide field. From those settings
 * it builds a cell's contents (text, image index, image list, check state), then lets the Cells
 * and Footer sections change them through their dynamic-contents hooks. It also shrinks a cell's
 * text rectangle to leave room for its image. The second half draws the group box: DrawGroupBox
 * checks its arguments, clips to the box and raises fAdjustDrawingForPrinter for the duration of
 * the call. DrawGroupBoxInternal then paints the background, the separating line, and either a
 * hint text or a chain of grouped column headers joined by connector lines. The hint's
 * StringFormat is created on first use and kept in a field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
  public partial class iGrid : Control, ISupportInitialize
  {
    /// <summary>
    /// The first level whose value is not NotSet wins, in the order cell, row, column; a null cell
    /// or row style counts as unset. The column style is read with no null check, so callers must
    /// pass a non-null one. For example, cell NotSet, row null and column NotSet gives None.
    /// </summary>
    internal iGStringFormatFlags GetPropFromStyles_TextFormatFlags(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      if (cellStyle == null || cellStyle.TextFormatFlags == iGStringFormatFlags.NotSet)
      {
        if (rowStyle == null || rowStyle.TextFormatFlags == iGStringFormatFlags.NotSet)
          return colStyle.TextFormatFlags != iGStringFormatFlags.NotSet ? colStyle.TextFormatFlags : iGStringFormatFlags.None;
        else
          return rowStyle.TextFormatFlags;
      }
      else
        return cellStyle.TextFormatFlags;
    }

    /// <summary>
    /// Returns the part of the image-and-text rectangle left for text after the image's width or
    /// height plus a 2-pixel gap is taken from the side the image sits on. An empty image size, a
    /// centered alignment in horizontal mode, a middle alignment in vertical mode, or any other
    /// text position returns the rectangle unchanged.
    /// </summary>
    private Rectangle GetCellTextRect(
      Rectangle imageAndTextRect,
      Size imageSize,
      ContentAlignment imageAlign,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle,
      bool rightToLeft)
    {
      Rectangle rectangle = imageAndTextRect;
      // Under right-to-left the alignment is mirrored first, so an image aligned left in the style
      // sits at the right edge, and the gap is cut from that side.
      ContentAlignment contentAlignment = rightToLeft ? iGAligner.RtlTranslateContentAlignment(imageAlign) : imageAlign;
      if (!imageSize.IsEmpty)
      {
        switch (this.GetPropFromStyles_TextPosToImage(cellStyle, rowStyle, colStyle))
        {
          case iGTextPosToImage.Horizontally:
            switch (contentAlignment)
            {
              case ContentAlignment.TopLeft:
              case ContentAlignment.MiddleLeft:
              case ContentAlignment.BottomLeft:
                // For example, X=0, Width=100 and a 16-pixel image give X=18 and Width=82, so the
                // text starts after the image and the gap.
                rectangle.X += imageSize.Width + 2;
                rectangle.Width -= imageSize.Width + 2;
                break;
              case ContentAlignment.TopRight:
              case ContentAlignment.MiddleRight:
              case ContentAlignment.BottomRight:
                // The image is on the right, so only the width shrinks and the text keeps its left
                // edge.
                rectangle.Width -= imageSize.Width + 2;
                break;
            }
            break;
          case iGTextPosToImage.Vertically:
            switch (contentAlignment)
            {
              case ContentAlignment.TopLeft:
              case ContentAlignment.TopCenter:
              case ContentAlignment.TopRight:
                // The image sits above the text, so the text moves down by the image height plus
                // the gap and loses that much height.
                rectangle.Y += imageSize.Height + 2;
                rectangle.Height -= imageSize.Height + 2;
                break;
              case ContentAlignment.BottomLeft:
              case ContentAlignment.BottomCenter:
              case ContentAlignment.BottomRight:
                rectangle.Height -= imageSize.Height + 2;
                break;
            }
            break;
        }
      }
      return rectangle;
    }

    /// <summary>
    /// Same cell, row, column order as the other resolvers; when no level sets an alignment the
    /// default is MiddleLeft, so NotSet is never returned.
    /// </summary>
    internal iGContentAlignment GetPropFromStyles_ImageAlignNative(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      if (cellStyle == null || cellStyle.ImageAlign == iGContentAlignment.NotSet)
      {
        if (rowStyle == null || rowStyle.ImageAlign == iGContentAlignment.NotSet)
          return colStyle.ImageAlign != iGContentAlignment.NotSet ? colStyle.ImageAlign : iGContentAlignment.MiddleLeft;
        else
          return rowStyle.ImageAlign;
      }
      else
        return cellStyle.ImageAlign;
    }

    private ContentAlignment GetPropFromStyles_ImageAlign(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      // The cast keeps the enum's numeric value, so it relies on the grid's alignment values
      // matching those of ContentAlignment.
      return (ContentAlignment) this.GetPropFromStyles_ImageAlignNative(cellStyle, rowStyle, colStyle);
    }

    /// <summary>
    /// When no level sets a draw type the cell is treated as a text cell.
    /// </summary>
    internal iGCellDrawType GetPropFromStyles_DrawType(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      if (cellStyle == null || cellStyle.DrawType == iGCellDrawType.NotSet)
      {
        if (rowStyle == null || rowStyle.DrawType == iGCellDrawType.NotSet)
          return colStyle.DrawType != iGCellDrawType.NotSet ? colStyle.DrawType : iGCellDrawType.Text;
        else
          return rowStyle.DrawType;
      }
      else
        return cellStyle.DrawType;
    }

    /// <summary>
    /// Custom draw flags default to None when the cell, row and column styles all leave them
    /// NotSet.
    /// </summary>
    private iGCustomDrawFlags GetPropFromStyles_CustomDrawFlags(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      if (cellStyle == null || cellStyle.CustomDrawFlags == iGCustomDrawFlags.NotSet)
      {
        if (rowStyle == null || rowStyle.CustomDrawFlags == iGCustomDrawFlags.NotSet)
          return colStyle.CustomDrawFlags == iGCustomDrawFlags.NotSet ? iGCustomDrawFlags.None : colStyle.CustomDrawFlags;
        else
          return rowStyle.CustomDrawFlags;
      }
      else
        return cellStyle.CustomDrawFlags;
    }

    /// <summary>
    /// Draw type flags, including ComboPreferValue read by the text builder, default to None when
    /// no level sets them.
    /// </summary>
    internal iGCellDrawTypeFlags GetPropFromStyles_DrawTypeFlags(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      if (cellStyle == null || cellStyle.DrawTypeFlags == iGCellDrawTypeFlags.NotSet)
      {
        if (rowStyle == null || rowStyle.DrawTypeFlags == iGCellDrawTypeFlags.NotSet)
          return colStyle.DrawTypeFlags == iGCellDrawTypeFlags.NotSet ? iGCellDrawTypeFlags.None : colStyle.DrawTypeFlags;
        else
          return rowStyle.DrawTypeFlags;
      }
      else
        return cellStyle.DrawTypeFlags;
    }

    /// <summary>
    /// If no level sets draw flags, the cell shows both its text and its image.
    /// </summary>
    private iGCellDrawFlags GetPropFromStyles_DrawFlags(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      if (cellStyle == null || cellStyle.DrawFlags == iGCellDrawFlags.NotSet)
      {
        if (rowStyle == null || rowStyle.DrawFlags == iGCellDrawFlags.NotSet)
          return colStyle.DrawFlags != iGCellDrawFlags.NotSet ? colStyle.DrawFlags : iGCellDrawFlags.DisplayText | iGCellDrawFlags.DisplayImage;
        else
          return rowStyle.DrawFlags;
      }
      else
        return cellStyle.DrawFlags;
    }

    /// <summary>
    /// Fit-in-viewport behaviour defaults to None; this resolver takes full cell styles rather than
    /// the base style type.
    /// </summary>
    private iGCellFitContentsInViewport GetPropFromStyles_FitContentsInViewport(
      iGCellStyle cellStyle,
      iGCellStyle rowStyle,
      iGCellStyle colStyle)
    {
      if (cellStyle == null || cellStyle.FitContentsInViewport == iGCellFitContentsInViewport.NotSet)
      {
        if (rowStyle == null || rowStyle.FitContentsInViewport == iGCellFitContentsInViewport.NotSet)
          return colStyle.FitContentsInViewport != iGCellFitContentsInViewport.NotSet ? colStyle.FitContentsInViewport : iGCellFitContentsInViewport.None;
        else
          return rowStyle.FitContentsInViewport;
      }
      else
        return cellStyle.FitContentsInViewport;
    }

    /// <summary>
    /// Tri-state flag: a set value at the cell or row level decides on its own, so a row set to
    /// False disables the cell even if the column says True. Only when the cell and row are unset
    /// does the column decide, and NotSet there counts as enabled.
    /// </summary>
    internal bool GetPropFromStyles_Enabled(
      iGCellStyle cellStyle,
      iGCellStyle rowStyle,
      iGCellStyle colStyle)
    {
      if (cellStyle == null || cellStyle.Enabled == iGBool.NotSet)
      {
        if (rowStyle == null || rowStyle.Enabled == iGBool.NotSet)
          return colStyle.Enabled == iGBool.NotSet || colStyle.Enabled == iGBool.True;
        else
          return rowStyle.Enabled == iGBool.True;
      }
      else
        return cellStyle.Enabled == iGBool.True;
    }

    /// <summary>
    /// Falls back to the grid-wide fReadOnly field only when the cell, row and column all leave the
    /// value NotSet.
    /// </summary>
    private bool GetPropFromStyles_ReadOnly(
      iGCellStyle cellStyle,
      iGCellStyle rowStyle,
      iGCellStyle colStyle)
    {
      if (cellStyle == null || cellStyle.ReadOnly == iGBool.NotSet)
      {
        if (rowStyle == null || rowStyle.ReadOnly == iGBool.NotSet)
          return colStyle.ReadOnly == iGBool.NotSet ? this.fReadOnly : colStyle.ReadOnly == iGBool.True;
        else
          return rowStyle.ReadOnly == iGBool.True;
      }
      else
        return cellStyle.ReadOnly == iGBool.True;
    }

    /// <summary>
    /// Same cascade as ReadOnly, with the grid-wide fSingleClickEdit as the last fallback.
    /// </summary>
    private bool GetPropFromStyles_SingleClickEdit(
      iGCellStyle cellStyle,
      iGCellStyle rowStyle,
      iGCellStyle colStyle)
    {
      if (cellStyle == null || cellStyle.SingleClickEdit == iGBool.NotSet)
      {
        if (rowStyle == null || rowStyle.SingleClickEdit == iGBool.NotSet)
          return colStyle.SingleClickEdit == iGBool.NotSet ? this.fSingleClickEdit : colStyle.SingleClickEdit == iGBool.True;
        else
          return rowStyle.SingleClickEdit == iGBool.True;
      }
      else
        return cellStyle.SingleClickEdit == iGBool.True;
    }

    /// <summary>
    /// Like Enabled, a cell whose cell, row and column styles all leave this unset is selectable.
    /// </summary>
    private bool GetPropFromStyles_Selectable(
      iGCellStyle cellStyle,
      iGCellStyle rowStyle,
      iGCellStyle colStyle)
    {
      if (cellStyle == null || cellStyle.Selectable == iGBool.NotSet)
      {
        if (rowStyle == null || rowStyle.Selectable == iGBool.NotSet)
          return colStyle.Selectable == iGBool.NotSet || colStyle.Selectable == iGBool.True;
        else
          return rowStyle.Selectable == iGBool.True;
      }
      else
        return cellStyle.Selectable == iGBool.True;
    }

    /// <summary>
    /// A null drop-down control means unset at that level, so the result is null when no level
    /// assigns one.
    /// </summary>
    private IiGDropDownControl GetPropFromStyles_DropDownControl(
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      if (cellStyle == null || cellStyle.fDropDownControl == null)
        return rowStyle == null || rowStyle.fDropDownControl == null ? colStyle.fDropDownControl : rowStyle.fDropDownControl;
      else
        return cellStyle.fDropDownControl;
    }

    /// <summary>
    /// Runs the full contents build, including the dynamic-contents hook for Cells, and keeps only
    /// the image index, so a hook's change to the index shows up here.
    /// </summary>
    internal int GetUniCellImageIndexInternal(
      iGGridSection gridSection,
      int rowIndex,
      int colIndex,
      object cellDataValue,
      object cellDataAuxValue,
      int cellDataImageIndex,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      return this.GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle).ImageIndex;
    }

    /// <summary>
    /// Used when the caller has already resolved the draw settings; one contents build fills all
    /// three out values, so they stay consistent with each other.
    /// </summary>
    internal void GetUniCellImageParamsInternal(
      iGGridSection gridSection,
      int rowIndex,
      int colIndex,
      object cellDataValue,
      object cellDataAuxValue,
      int cellDataImageIndex,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle,
      iGCellDrawType cellType,
      iGCellDrawTypeFlags cellTypeFlags,
      iGCellDrawFlags cellFlags,
      IiGDropDownControl dropDownControl,
      out bool drawCellImage,
      out int cellImageIndex,
      out ImageList cellImageList)
    {
      iGrid.iGCellContents cellContents = this.GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle, cellType, cellTypeFlags, cellFlags, dropDownControl);
      drawCellImage = cellContents.DrawImage;
      cellImageIndex = cellContents.ImageIndex;
      cellImageList = cellContents.ImageList;
    }

    internal string GetCellText(int rowIndex, int colIndex)
    {
      // Checks the indices before the unchecked internal getter reads the cell, row and column
      // data.
      this.CheckCellIndices(rowIndex, colIndex);
      return this.GetCellTextInternal(rowIndex, colIndex);
    }

    internal string GetCellTextInternal(int rowIndex, int colIndex)
    {
      // Collects the cell's value, aux value, image index and style, plus the row and column
      // styles, which is what the shared contents builder needs.
      iGCellData cellData = this.GetCellDataInternal(rowIndex, colIndex);
      iGCellStyle rowStyle = this.GetRowDataInternal(rowIndex).CellStyle;
      iGCellStyle colStyle = this.fColDatas[colIndex].CellStyle;
      return this.GetUniCellContentsInternal(iGGridSection.Cells, rowIndex, colIndex, cellData.Value, cellData.AuxValue, cellData.ImageIndex, cellData.Style, rowStyle, colStyle).Text;
    }

    internal string GetFooterCellText(int rowIndex, int colIndex)
    {
      this.CheckFooterCellIndices(rowIndex, colIndex);
      return this.GetFooterCellTextInternal(rowIndex, colIndex);
    }

    internal string GetFooterCellTextInternal(int rowIndex, int colIndex)
    {
      iGFooterCellData footerCellData = this.GetFooterCellData(rowIndex, colIndex);
      // Footer cells have no row style, so the row level is null and the cascade goes straight
      // from the footer cell style to the column's cell style.
      iGFooterCellStyle footerCellStyle = null;
      return this.GetUniCellContentsInternal(iGGridSection.Footer, rowIndex, colIndex, footerCellData.Value, footerCellData.AuxValue, footerCellData.ImageIndex, footerCellData.Style, footerCellStyle, this.fColDatas[colIndex].CellStyle).Text;
    }

    internal string GetUniCellTextInternal(
      iGGridSection gridSection,
      int rowIndex,
      int colIndex,
      object cellDataValue,
      object cellDataAuxValue,
      int cellDataImageIndex,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      // Text-only form that works out the draw settings from the styles itself.
      return this.GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle).Text;
    }

    internal string GetUniCellTextInternal(
      iGGridSection gridSection,
      int rowIndex,
      int colIndex,
      object cellDataValue,
      object cellDataAuxValue,
      int cellDataImageIndex,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle,
      iGCellDrawType cellType,
      iGCellDrawTypeFlags cellTypeFlags,
      iGCellDrawFlags cellFlags,
      IiGDropDownControl dropDownControl)
    {
      // Text-only form for callers that already hold the resolved draw type, flags and drop-down
      // control.
      return this.GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle, cellType, cellTypeFlags, cellFlags, dropDownControl).Text;
    }

    private iGrid.iGCellContents GetUniCellContentsInternal(
      iGGridSection gridSection,
      int rowIndex,
      int colIndex,
      object cellDataValue,
      object cellDataAuxValue,
      int cellDataImageIndex,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      // Works out the draw type, type flags, draw flags and drop-down control from the three
      // styles, then hands them to the full builder.
      return this.GetUniCellContentsInternal(gridSection, rowIndex, colIndex, cellDataValue, cellDataAuxValue, cellDataImageIndex, cellStyle, rowStyle, colStyle, this.GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle), this.GetPropFromStyles_DrawTypeFlags(cellStyle, rowStyle, colStyle), this.GetPropFromStyles_DrawFlags(cellStyle, rowStyle, colStyle), this.GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle));
    }

    /// <summary>
    /// Central builder behind every text, image and check-state getter here: it fills the static
    /// contents, applies the section's dynamic hook, then replaces a null text with an empty
    /// string.
    /// </summary>
    private iGrid.iGCellContents GetUniCellContentsInternal(
      iGGridSection gridSection,
      int rowIndex,
      int colIndex,
      object cellDataValue,
      object cellDataAuxValue,
      int cellDataImageIndex,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle,
      iGCellDrawType cellType,
      iGCellDrawTypeFlags cellTypeFlags,
      iGCellDrawFlags cellFlags,
      IiGDropDownControl dropDownControl)
    {
      iGrid.iGCellContents cellContents = default(iGrid.iGCellContents);
      if (cellType == iGCellDrawType.Check)
      {
        // A check cell draws no text or image and gets its state from the value, but the value's
        // text is still kept so text getters and the dynamic hook see it.
        cellContents.DrawText = false;
        cellContents.Text = cellDataValue == null ? null : cellDataValue.ToString();
        cellContents.DrawImage = false;
        cellContents.ImageIndex = -1;
        cellContents.ImageList = null;
        cellContents.CheckState = this.GetCheckStateFromObjectValue(cellDataValue, cellTypeFlags);
      }
      else
      {
        cellContents.DrawText = this.GetCellTextNoDynamicInternal(gridSection, cellDataValue, cellDataAuxValue, cellStyle, rowStyle, colStyle, cellType, cellTypeFlags, cellFlags, dropDownControl, out cellContents.Text);
        // The image index comes straight from the cell data; the image list is chosen separately,
        // and whether the image is drawn depends only on the DisplayImage flag.
        cellContents.ImageIndex = cellDataImageIndex;
        cellContents.ImageList = this.GetUniCellImageList(gridSection, cellStyle, rowStyle, colStyle, cellType, dropDownControl);
        cellContents.DrawImage = (cellFlags & iGCellDrawFlags.DisplayImage) != iGCellDrawFlags.None;
        // Non-check cells start as Indeterminate; the Cells hook receives it by reference and can
        // change it.
        cellContents.CheckState = CheckState.Indeterminate;
      }
      // Only Cells and Footer have dynamic hooks; other sections keep their static contents. The
      // footer hook cannot change the check state.
      switch (gridSection)
      {
        case iGGridSection.Cells:
          this.DoCellDynamicContents(rowIndex, colIndex, ref cellContents.Text, ref cellContents.ImageIndex, ref cellContents.CheckState);
          break;
        case iGGridSection.Footer:
          this.DoFooterCellDynamicContents(rowIndex, colIndex, ref cellContents.Text, ref cellContents.ImageIndex);
          break;
      }
      // The empty-string replacement runs after the hooks, so a hook that returns null text still
      // gives callers an empty string.
      if (cellContents.Text == null)
        cellContents.Text = string.Empty;
      return cellContents;
    }

    internal ImageList GetUniCellImageList(
      iGGridSection gridSection,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle)
    {
      return this.GetUniCellImageList(gridSection, cellStyle, rowStyle, colStyle, this.GetPropFromStyles_DrawType(cellStyle, rowStyle, colStyle), this.GetPropFromStyles_DropDownControl(cellStyle, rowStyle, colStyle));
    }

    /// <summary>
    /// Picks the image list in this order: the first non-null list on the cell, row or column
    /// style; then the drop-down control's list if the cell can be edited with that drop-down; then
    /// the grid's list for the section. A section not listed returns null.
    /// </summary>
    internal ImageList GetUniCellImageList(
      iGGridSection gridSection,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle,
      iGCellDrawType type,
      IiGDropDownControl dropDown)
    {
      ImageList styleImageList;
      if (cellStyle == null || cellStyle.ImageList == null)
      {
        if (rowStyle == null || rowStyle.ImageList == null)
          styleImageList = colStyle.fImageList;
        else
          styleImageList = rowStyle.ImageList;
      }
      else
        styleImageList = cellStyle.ImageList;
      if (styleImageList != null)
        return styleImageList;
      // The drop-down's list is used only when it is non-null; otherwise the section list is used.
      if (this.CanEditCellWithDropDown(type, dropDown))
      {
        ImageList dropDownImageList = dropDown.ImageList;
        if (dropDownImageList != null)
          return dropDownImageList;
      }
      ImageList sectionImageList = null;
      switch (gridSection)
      {
        case iGGridSection.Header:
          sectionImageList = this.fHeaderImageList;
          break;
        case iGGridSection.Cells:
          sectionImageList = this.fImageList;
          break;
        case iGGridSection.Footer:
          sectionImageList = this.fFooterImageList;
          break;
      }
      return sectionImageList;
    }

    /// <summary>
    /// Builds the cell text before any dynamic hook. The return value only reports whether the
    /// DisplayText flag is set and does not depend on which branch made the text.
    /// </summary>
    internal bool GetCellTextNoDynamicInternal(
      iGGridSection gridSection,
      object cellDataValue,
      object cellDataAuxValue,
      iGStyleBase cellStyle,
      iGStyleBase rowStyle,
      iGStyleBase colStyle,
      iGCellDrawType type,
      iGCellDrawTypeFlags typeFlags,
      iGCellDrawFlags flags,
      IiGDropDownControl dropDownControl,
      out string text)
    {
      bool displayText = (flags & iGCellDrawFlags.DisplayText) == iGCellDrawFlags.DisplayText;
      // A Cells-section combo cell with a drop-down control, without ComboPreferValue and with a
      // non-null aux value shows the aux value's text in place of the raw value.
      if (gridSection == iGGridSection.Cells && this.CanEditCellWithDropDown(type, dropDownControl) && ((typeFlags & iGCellDrawTypeFlags.ComboPreferValue) != iGCellDrawTypeFlags.ComboPreferValue && dropDownControl != null) && cellDataAuxValue != null)
      {
        text = cellDataAuxValue.ToString();
        return displayText;
      }
      else if (cellDataValue == null)
      {
        text = null;
        return displayText;
      }
      else
      {
        // The format string is used as a composite format with the value as argument {0}. For
        // example, "{0:N2}" with 1234.5 and an invariant-culture provider gives "1,234.50". A null
        // provider makes string.Format use the current culture.
        string formatString = this.GetPropFromStyles_FormatString(cellStyle, rowStyle, colStyle);
        if (formatString == null)
        {
          text = cellDataValue.ToString();
          return displayText;
        }
        else
        {
          IFormatProvider formatProvider = this.GetPropFromStyles_FormatProvider(cellStyle, rowStyle, colStyle);
          text = string.Format(formatProvider, formatString, cellDataValue);
          return displayText;
        }
      }
    }

    /// <summary>
    /// Chooses the painters for header and combo-button drawing and reads the header indent and
    /// border setting from the chosen header painter.
    /// </summary>
    private void GetHeaderDrawParams(
      bool drawSystemBackground,
      out IiGControlPaint headerControlPaint,
      out IiGControlPaint comboControlPaint,
      out iGIndent headerControlPaintIndent,
      out bool headerHasBorder,
      out bool comboRenderWithXPStyles)
    {
      if (drawSystemBackground)
      {
        // A custom painter is used for headers only if it reports Header support; otherwise the
        // header paint style's painter is used.
        headerControlPaint = this.fCustomControlPaint == null || (this.fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.Header) == iGControlPaintFunctions.None ? this.fHeaderControlPaintStyle.ControlPaint : this.fCustomControlPaint;
        if (this.fCustomControlPaint != null && (this.fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.ComboButton) != iGControlPaintFunctions.None)
        {
          // A custom combo painter always turns XP-style rendering off.
          comboControlPaint = this.fCustomControlPaint;
          comboRenderWithXPStyles = false;
        }
        else
        {
          comboControlPaint = this.fHeaderControlPaintStyle.ControlPaint;
          comboRenderWithXPStyles = this.fHeaderControlPaintStyle.RenderWithXPStyles;
        }
      }
      else
      {
        // Without system backgrounds, both the header and the combo use the plain painter, and XP
        // styles are off.
        headerControlPaint = this.cControlPaintPlain;
        comboControlPaint = this.cControlPaintPlain;
        comboRenderWithXPStyles = false;
      }
      // The indent is asked for in the control's current reading direction, because the painter
      // may return different left and right values.
      headerControlPaintIndent = headerControlPaint.GetHeaderIndent(this.RightToLeft == RightToLeft.Yes);
      headerHasBorder = headerControlPaint.HeaderHasBorder;
    }

    private void GetGroupBoxDrawParams(
      bool drawSystemBackground,
      out int contentsWithIndentsHeight,
      out IiGControlPaint headerControlPaint,
      out IiGControlPaint comboControlPaint,
      out iGIndent headerControlPaintIndent,
      out bool headerHasBorder,
      out bool comboRenderWithXPStyles)
    {
      this.GetHeaderDrawParams(drawSystemBackground, out headerControlPaint, out comboControlPaint, out headerControlPaintIndent, out headerHasBorder, out comboRenderWithXPStyles);
      // Group box headers always use the measurements of header row 0.
      contentsWithIndentsHeight = this.GetColHdrContentsHeight(0, headerHasBorder);
    }

    /// <summary>
    /// Height available for a header's contents: the header row's height minus its horizontal grid
    /// line width. For example, a 20-pixel row with a 1-pixel line gives 19.
    /// </summary>
    private int GetColHdrContentsHeight(int headerRowIndex, bool headerHasBorder)
    {
      return this.fHeaderRows[headerRowIndex].Height - this.GetHeaderHGridLineWidth(headerRowIndex, headerHasBorder);
    }

    private int GetGroupObjectColCount()
    {
      // With no group object there are no grouped columns, so the count is 0.
      if (this.fLastGroupObject != null)
        return this.fLastGroupObject.Count;
      return 0;
    }

    /// <summary>
    /// One level indent per grouped column; for example, 3 grouped columns with a 16-pixel indent
    /// give 48.
    /// </summary>
    private int GetGroupLevelsExtraWidth()
    {
      return this.GetGroupObjectColCount() * this.fLevelIndent;
    }

    /// <summary>
    /// Public entry point for drawing the group box onto any Graphics. A zero width or height is
    /// allowed; negative sizes throw. The printer flag is raised only for the duration of this
    /// call.
    /// </summary>
    public void DrawGroupBox(
      Graphics g,
      int x,
      int y,
      int width,
      int height,
      Color lineColor,
      bool drawBackground,
      bool drawColHdrBackground,
      bool drawSystemBackground,
      bool plainSortInfo,
      bool drawComboButton,
      bool drawXButton,
      bool plainElemControls,
      bool adjustForPrinter)
    {
      if (g == null)
        throw new ArgumentNullException("g");
      if (width < 0)
        throw new ArgumentOutOfRangeException("width", "Width cannot be negative");
      if (height < 0)
        throw new ArgumentOutOfRangeException("height", "Height cannot be negative");
      Region clip = g.Clip;
      // Drawing is clipped to the box, so headers or connectors that do not fit are cut off at its
      // edges.
      g.IntersectClip(new Rectangle(x, y, width, height));
      this.fAdjustDrawingForPrinter = adjustForPrinter;
      try
      {
        // The separating line is passed as off whenever adjustForPrinter is true, so printed
        // output never has the bottom line.
        this.DrawGroupBoxInternal(g, x, y, width, height, lineColor, drawBackground, drawColHdrBackground, drawSystemBackground, plainSortInfo, drawComboButton, drawXButton, plainElemControls, !adjustForPrinter, this.RightToLeft == RightToLeft.Yes);
      }
      finally
      {
        // The finally block lowers the printer flag and restores the caller's clip even if drawing
        // throws, so later screen painting is not affected.
        this.fAdjustDrawingForPrinter = false;
        g.Clip = clip;
        clip.Dispose();
      }
    }

    private void DrawGroupBoxInternal(
      Graphics g,
      int x,
      int y,
      int width,
      int height,
      Color lineColor,
      bool drawBackground,
      bool drawColHdrBackground,
      bool drawSystemBackground,
      bool plainSortInfo,
      bool drawComboButton,
      bool drawXButton,
      bool plainElemControls,
      bool drawSeparatingLine,
      bool rightToLeft)
    {
      // A hidden group box draws nothing at all, not even its background.
      if (!this.fGroupBoxVisible)
        return;
      // Sort data for the grouped columns; entry i matches fGroupBoxColHdrWidths[i], giving the
      // column index and sort order.
      iGSortData[] data = iGSortObject.GetData(this.fLastGroupObject);
      int contentsWithIndentsHeight;
      IiGControlPaint headerControlPaint;
      IiGControlPaint comboControlPaint;
      iGIndent headerControlPaintIndent;
      bool headerHasBorder;
      bool comboRenderWithXPStyles;
      this.GetGroupBoxDrawParams(drawSystemBackground, out contentsWithIndentsHeight, out headerControlPaint, out comboControlPaint, out headerControlPaintIndent, out headerHasBorder, out comboRenderWithXPStyles);
      // When printing, a combo painter that would use XP styles is swapped for the plain painter.
      if (this.fAdjustDrawingForPrinter & comboRenderWithXPStyles)
        comboControlPaint = this.cControlPaintPlain;
      if (drawBackground)
      {
        // A custom painter draws the background only if it reports GroupBoxBackground support;
        // otherwise the box is filled with fGroupBoxBackColor.
        if (this.fCustomControlPaint != null && (this.fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.GroupBoxBackground) != iGControlPaintFunctions.None)
        {
          this.fCustomControlPaint.DrawGroupBoxBackground(g, x, y, width, height, rightToLeft);
        }
        else
        {
          using (Brush brush = new SolidBrush(this.fGroupBoxBackColor))
            g.FillRectangle(brush, x, y, width, height);
        }
      }
      // The bottom separating line is drawn only when the header painter draws no border of its
      // own. It sits PenOffset above the box bottom and runs PenExtra past the right edge.
      if (drawSeparatingLine && !headerHasBorder)
      {
        iGrid.GridLineParams headerHLineParams = this.GetGridLineStyleParams(this.fHeaderHGridLinesStyle, null);
        if (headerHLineParams.Visible)
        {
          int lineY = y + height - headerHLineParams.PenOffset;
          g.DrawLine(headerHLineParams.Pen, x, lineY, x + width + headerHLineParams.PenExtra, lineY);
        }
      }
      int groupObjectColCount = this.GetGroupObjectColCount();
      // With no grouped columns, the hint text is shown in place of headers.
      if (groupObjectColCount == 0)
      {
        this.DrawGroupBoxHint(g, x, y, width, rightToLeft);
      }
      else
      {
        // Header widths are recalculated before layout, because the loop reads
        // fGroupBoxColHdrWidths by position.
        this.AdjustGroupBoxColHdrWidths(g, drawSystemBackground);
        int colHdrLeft = x + this.fGroupBoxDrawPadding;
        int colHdrY = y + this.fGroupBoxDrawPadding;
        int colHdrFrameHeight = contentsWithIndentsHeight;
        // With no painter border the code draws its own 1-pixel frame, so the frame is 2 pixels
        // taller than the contents. For example, contents of 20 give a frame of 22.
        if (!headerHasBorder)
          colHdrFrameHeight = colHdrFrameHeight + 2;
        using (Brush brush = new SolidBrush(lineColor))
        {
          for (int i = 0; i < groupObjectColCount; ++i)
          {
            int colIndex = data[i].ColIndex;
            int colHdrWidth = this.fGroupBoxColHdrWidths[i];
            // Right-to-left mirrors the header inside the box. For example, x=10, width=300,
            // header width 80 and colHdrLeft=14 give 226, so the header ends at 306, which is 4 pixels
            // from the right edge, just as it started 4 pixels from the left.
            int num3 = !rightToLeft ? colHdrLeft : 2 * x + width - colHdrWidth - colHdrLeft;
            int borderX = num3;
            int borderY = colHdrY;
            int borderWidth = colHdrWidth;
            if (!headerHasBorder)
            {
              // After the frame is drawn the contents move in 1 pixel on each side and 1 pixel
              // down, so the contents height fits exactly inside the frame.
              iGDrawGridItem.DrawRectangleWithBrush(g, brush, borderX, borderY, colHdrWidth, colHdrFrameHeight);
              ++borderX;
              borderWidth -= 2;
              ++borderY;
            }
            // Each header is drawn as header row 0 of its real column, with that column's state
            // and its sort order from the group data.
            this.DoDrawColHdr(g, headerControlPaint, comboControlPaint, this.GetColHdrState(0, colIndex), colIndex, 0, colIndex, borderX, borderY, borderWidth, contentsWithIndentsHeight, data[i].Order, 0, true, plainSortInfo, drawColHdrBackground, drawSystemBackground, drawComboButton, drawXButton, plainElemControls);
            // Connectors join a header to the next one only, so none follows the last header, and
            // none is drawn when the horizontal gap is zero or less.
            if (this.fGroupBoxConnectorLines && i != groupObjectColCount - 1 && this.fGroupBoxDrawColHdrDX > 0)
            {
              int lineX;
              int lineLength;
              int dropX = 0;
              int dropY = 0;
              int dropHeight = 0;
              if (this.fGroupBoxLayout == iGGroupBoxLayout.Banners)
              {
                // Banners: a line fills the whole gap at the frame's vertical middle, and num3 is
                // reused as its Y. For example, colHdrY=4 and a frame of 22 give Y=15.
                lineLength = this.fGroupBoxDrawColHdrDX;
                lineX = !rightToLeft ? num3 + colHdrWidth : num3 - lineLength;
                num3 = colHdrY + colHdrFrameHeight / 2;
              }
              else
              {
                lineLength = this.fGroupBoxDrawHLineWidth;
                // Steps: a vertical drop runs down from the bottom of the current frame, then a
                // short horizontal line of fGroupBoxDrawHLineWidth ends at the next header's edge.
                // For example, a step of 10 and a frame of 22 give a drop of 10 - 5 = 5.
                dropHeight = System.Math.Max(this.fGroupBoxDrawColHdrDY - colHdrFrameHeight / 4, 1);
                if (!rightToLeft)
                {
                  lineX = num3 + colHdrWidth + this.fGroupBoxDrawColHdrDX - this.fGroupBoxDrawHLineWidth;
                  dropX = lineX;
                }
                else
                {
                  lineX = num3 - this.fGroupBoxDrawColHdrDX;
                  // Under right-to-left the drop sits at the right end of the short line, next to
                  // the current header, which now lies to the right.
                  dropX = lineX + this.fGroupBoxDrawHLineWidth - 1;
                }
                dropY = colHdrY + colHdrFrameHeight;
                num3 = dropY + dropHeight;
              }
              bool drawConnector = true;
              // In Steps, the drop reaches the full vertical step only when a quarter of the frame
              // height rounds to 0 or the step is 1 pixel or less. In that case no connector is
              // drawn.
              if (this.fGroupBoxLayout == iGGroupBoxLayout.Steps && dropHeight >= this.fGroupBoxDrawColHdrDY)
                drawConnector = false;
              if (drawConnector)
              {
                g.FillRectangle(brush, lineX, num3, lineLength, 1);
                if (this.fGroupBoxLayout == iGGroupBoxLayout.Steps)
                  g.FillRectangle(brush, dropX, dropY, 1, dropHeight);
              }
            }
            // Each header moves one width plus the gap along the row; under right-to-left the
            // mirrored position turns this into a move to the left. Steps also moves each header
            // down by the vertical step.
            colHdrLeft += colHdrWidth + this.fGroupBoxDrawColHdrDX;
            if (this.fGroupBoxLayout == iGGroupBoxLayout.Steps)
              colHdrY += this.fGroupBoxDrawColHdrDY;
          }
        }
      }
    }

    /// <summary>
    /// Draws the hint text in a filled box whose size is the measured text plus the indent values
    /// from iGStyleBase.cSuperIndent. The box sits at the padding from the left, or from the right
    /// under right-to-left, and is centered in the group box header height.
    /// </summary>
    private void DrawGroupBoxHint(
      Graphics g,
      int groupBoxX,
      int groupBoxY,
      int groupBoxWidth,
      bool rightToLeft)
    {
      g.TextRenderingHint = this.fTextRenderingHint;
      Font headerFont = this.GetHeaderFont();
      SizeF textSize = g.MeasureString(this.fUIStrings.fGroupBoxHintText, headerFont);
      int hintWidth = (int) System.Math.Ceiling(textSize.Width) + iGStyleBase.cSuperIndent.fLeft + iGStyleBase.cSuperIndent.fRight;
      int hintHeight = (int) System.Math.Ceiling(textSize.Height) + iGStyleBase.cSuperIndent.fTop + iGStyleBase.cSuperIndent.fBottom;
      int colHdrHeight = this.GetGroupBoxColHdrHeight();
      // The hint box is never taller than a group box header, so text taller than that is clipped
      // by the box.
      if (hintHeight > colHdrHeight)
        hintHeight = colHdrHeight;
      int x = rightToLeft ? groupBoxX + groupBoxWidth - this.fGroupBoxDrawPadding - hintWidth : groupBoxX + this.fGroupBoxDrawPadding;
      // For example, a header height of 24 and a hint height of 18 put the hint 3 pixels below the
      // padding.
      int y = groupBoxY + this.fGroupBoxDrawPadding + (colHdrHeight - hintHeight) / 2;
      using (SolidBrush solidBrush = new SolidBrush(this.fGroupBoxHintBackColor))
        g.FillRectangle(solidBrush, x, y, hintWidth, hintHeight);
      this.AdjustGroupBoxHintStringFormat(rightToLeft);
      using (SolidBrush solidBrush = new SolidBrush(this.fGroupBoxHintForeColor))
        g.DrawString(this.fUIStrings.fGroupBoxHintText, headerFont, solidBrush, new Rectangle(x, y, hintWidth, hintHeight), this.fGroupBoxHintStringFormat);
    }

    /// <summary>
    /// The format is built once and then reused. Its right-to-left flag comes from the first call,
    /// and later calls return before it is read again.
    /// </summary>
    private void AdjustGroupBoxHintStringFormat(bool rightToLeft)
    {
      if (this.fGroupBoxHintStringFormat != null)
        return;
      this.fGroupBoxHintStringFormat = new StringFormat(StringFormatFlags.NoWrap);
      this.fGroupBoxHintStringFormat.Alignment = StringAlignment.Center;
      this.fGroupBoxHintStringFormat.LineAlignment = StringAlignment.Center;
      if (rightToLeft)
        this.fGroupBoxHintStringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
    }
  }
}
