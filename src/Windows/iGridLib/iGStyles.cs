/*
 * Holds the per-level formatting of grid cells, column headers and footer cells as plain fields
 * behind properties. Every field starts at a "not set" value. iGStyleBase carries the shared
 * visual settings and a field-by-field comparison. iGCellStyle adds editing and behaviour
 * settings, a shallow Clone, and an EqualsTo built on BaseEqualsTo; iGColHdrStyle adds sort-info
 * visibility and its own Clone. The TextAlign setter is the one place that does more than store a
 * value: it also splits the alignment into horizontal and vertical StringAlignment fields for text
 * drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    /// <summary>
    /// The formatting shared by cell, column header and footer cell styles. Every property starts
    /// "not set" (Color.Empty, null, NotSet); the grid then takes the value from the next level
    /// (cell, row, column, grid defaults).
    /// </summary>
    public abstract class iGStyleBase
    {
        /// <summary>
        /// The content indent used for each side that no style level sets.
        /// </summary>
        internal static readonly iGIndent cSuperIndent = new iGIndent(2, 1, 2, 1);

        /// <summary>
        /// Color.Empty is the "not set" marker for both colors, so a style that leaves them alone
        /// lets the next level supply the color.
        /// </summary>
        internal Color fBackColor = Color.Empty;
        internal Color fForeColor = Color.Empty;
        /// <summary>
        /// For this field and the other reference fields down to fDropDownControl, null is the "not
        /// set" state.
        /// </summary>
        internal Font fFont;
        internal string fFormatString;
        internal IFormatProvider fFormatProvider;
        internal ImageList fImageList;
        internal IiGDropDownControl fDropDownControl;
        internal iGContentAlignment fTextAlign = iGContentAlignment.NotSet;
        // fTextHAlign and fTextVAlign hold TextAlign split for StringFormat; they are valid only
        // while fNotSetTextAlignment is false.
        internal bool fNotSetTextAlignment = true;
        /// <summary>
        /// The setter never touches these two on NotSet. After TextAlign goes back to NotSet they
        /// still hold the split of the last real alignment, and only the flag marks them as stale.
        /// </summary>
        internal StringAlignment fTextHAlign = StringAlignment.Near;
        internal StringAlignment fTextVAlign = StringAlignment.Center;
        internal iGContentAlignment fImageAlign = iGContentAlignment.NotSet;
        /// <summary>
        /// Starts as the shared not-set indent. BaseEqualsTo compares the four sides one by one
        /// instead of comparing the indent objects.
        /// </summary>
        internal iGIndent fContentIndent = iGIndent.fNotSetIndent;
        internal iGStringFormatFlags fTextFormatFlags = iGStringFormatFlags.NotSet;
        internal iGStringTrimming fTextTrimming = iGStringTrimming.NotSet;
        internal iGTextPosToImage fTextPosToImage = iGTextPosToImage.NotSet;
        internal iGCustomDrawFlags fCustomDrawFlags = iGCustomDrawFlags.NotSet;
        /// <summary>
        /// This field also backs iGCellStyle.Type, which reads and writes it through enum casts.
        /// </summary>
        internal iGCellDrawType fDrawType = iGCellDrawType.NotSet;
        internal iGCellDrawTypeFlags fDrawTypeFlags = iGCellDrawTypeFlags.NotSet;
        internal iGCellDrawFlags fDrawFlags = iGCellDrawFlags.NotSet;

        public Color BackColor
        {
            get { return fBackColor; }
            set { fBackColor = value; }
        }

        public Color ForeColor
        {
            get { return fForeColor; }
            set { fForeColor = value; }
        }

        public Font Font
        {
            get { return fFont; }
            set { fFont = value; }
        }

        public string FormatString
        {
            get { return fFormatString; }
            set { fFormatString = value; }
        }

        public IFormatProvider FormatProvider
        {
            get { return fFormatProvider; }
            set { fFormatProvider = value; }
        }

        public ImageList ImageList
        {
            get { return fImageList; }
            set { fImageList = value; }
        }

        public IiGDropDownControl DropDownControl
        {
            get { return fDropDownControl; }
            set { fDropDownControl = value; }
        }

        public iGContentAlignment TextAlign
        {
            get { return fTextAlign; }
            set
            {
                // The raw value is stored first, so the getter returns exactly what was set,
                // NotSet included.
                fTextAlign = value;
                // NotSet raises the flag and returns at once. The split fields are then left as
                // they were and are treated as invalid.
                fNotSetTextAlignment = value == iGContentAlignment.NotSet;
                if (fNotSetTextAlignment)
                {
                    return;
                }
                // Horizontal split: the Left values map to Near and the Center values to Center.
                // Every other value that gets here (the Right ones) falls into default and maps to
                // Far. Example: BottomCenter gives Center here and Far in the vertical switch
                // below.
                switch (value)
                {
                    case iGContentAlignment.TopLeft:
                    case iGContentAlignment.MiddleLeft:
                    case iGContentAlignment.BottomLeft:
                        fTextHAlign = StringAlignment.Near;
                        break;
                    case iGContentAlignment.TopCenter:
                    case iGContentAlignment.MiddleCenter:
                    case iGContentAlignment.BottomCenter:
                        fTextHAlign = StringAlignment.Center;
                        break;
                    default:
                        fTextHAlign = StringAlignment.Far;
                        break;
                }
                // Vertical split uses the same scheme by row: Top values give Near, Middle values
                // give Center, and the default (the Bottom values) gives Far.
                switch (value)
                {
                    case iGContentAlignment.TopLeft:
                    case iGContentAlignment.TopCenter:
                    case iGContentAlignment.TopRight:
                        fTextVAlign = StringAlignment.Near;
                        break;
                    case iGContentAlignment.MiddleLeft:
                    case iGContentAlignment.MiddleCenter:
                    case iGContentAlignment.MiddleRight:
                        fTextVAlign = StringAlignment.Center;
                        break;
                    default:
                        fTextVAlign = StringAlignment.Far;
                        break;
                }
            }
        }

        public iGContentAlignment ImageAlign
        {
            get { return fImageAlign; }
            set { fImageAlign = value; }
        }

        public iGIndent ContentIndent
        {
            get { return fContentIndent; }
            set { fContentIndent = value; }
        }

        public iGStringFormatFlags TextFormatFlags
        {
            get { return fTextFormatFlags; }
            set { fTextFormatFlags = value; }
        }

        public iGStringTrimming TextTrimming
        {
            get { return fTextTrimming; }
            set { fTextTrimming = value; }
        }

        public iGTextPosToImage TextPosToImage
        {
            get { return fTextPosToImage; }
            set { fTextPosToImage = value; }
        }

        public iGCustomDrawFlags CustomDrawFlags
        {
            get { return fCustomDrawFlags; }
            set { fCustomDrawFlags = value; }
        }

        internal iGCellDrawTypeFlags DrawTypeFlags
        {
            get { return fDrawTypeFlags; }
            set { fDrawTypeFlags = value; }
        }

        internal iGCellDrawType DrawType
        {
            get { return fDrawType; }
            set { fDrawType = value; }
        }

        internal iGCellDrawFlags DrawFlags
        {
            get { return fDrawFlags; }
            set { fDrawFlags = value; }
        }

        /// <summary>
        /// True when every property of the base part equals that of the other style.
        /// </summary>
        internal bool BaseEqualsTo(iGStyleBase other)
        {
            // Colors and enums compare by value. Font and FormatProvider go through object.Equals,
            // which accepts null on either side. ImageList and the drop-down control compare with
            // ==, which is a reference comparison here. The split alignments and
            // fNotSetTextAlignment are skipped because they follow from fTextAlign. other is
            // dereferenced without a check, so callers must pass a non-null style, as EqualsTo
            // ensures.
            return fBackColor == other.fBackColor
                && fForeColor == other.fForeColor
                && Equals(fFont, other.fFont)
                && fFormatString == other.fFormatString
                && Equals(fFormatProvider, other.fFormatProvider)
                && fImageList == other.fImageList
                && fDropDownControl == other.fDropDownControl
                && fTextAlign == other.fTextAlign
                && fImageAlign == other.fImageAlign
                && fContentIndent.fLeft == other.fContentIndent.fLeft
                && fContentIndent.fTop == other.fContentIndent.fTop
                && fContentIndent.fRight == other.fContentIndent.fRight
                && fContentIndent.fBottom == other.fContentIndent.fBottom
                && fTextFormatFlags == other.fTextFormatFlags
                && fTextTrimming == other.fTextTrimming
                && fTextPosToImage == other.fTextPosToImage
                && fCustomDrawFlags == other.fCustomDrawFlags
                && fDrawType == other.fDrawType
                && fDrawTypeFlags == other.fDrawTypeFlags
                && fDrawFlags == other.fDrawFlags;
        }
    }

    /// <summary>
    /// The style of cells; a column's, a row's and a cell's own style are resolved in the order
    /// cell, row, column.
    /// </summary>
    public class iGCellStyle : iGStyleBase
    {
        internal iGCellEditorBase fCustomEditor;
        internal iGEmptyStringAs fEmptyStringAs = iGEmptyStringAs.NotSet;
        /// <summary>
        /// These four iGBool fields start at NotSet rather than true or false, so an unset level
        /// does not override the next one.
        /// </summary>
        internal iGBool fEnabled = iGBool.NotSet;
        internal iGBool fReadOnly = iGBool.NotSet;
        internal iGBool fSelectable = iGBool.NotSet;
        internal iGBool fSingleClickEdit = iGBool.NotSet;
        internal iGCellFitContentsInViewport fFitContentsInViewport = iGCellFitContentsInViewport.NotSet;
        // MaxInputLength has no "not set" value; 32767 is the default length of a text box.
        internal int fMaxInputLength = 32767;
        /// <summary>
        /// null means this level sets no value type.
        /// </summary>
        internal Type fValueType;

        public iGCellStyle()
        {
        }

        /// <summary>
        /// The grid uses this one for the style it makes itself for a new column; the style starts
        /// with every property not set, as any new style does.
        /// </summary>
        internal iGCellStyle(bool createdByGrid)
        {
        }

        /// <summary>
        /// The cell type has no field of its own: it shares fDrawType through casts. A cast keeps
        /// the underlying number, so iGCellType and iGCellDrawType values correspond by number, and
        /// setting Type also changes DrawType.
        /// </summary>
        public iGCellType Type
        {
            get { return (iGCellType)fDrawType; }
            set { fDrawType = (iGCellDrawType)value; }
        }

        public iGCellEditorBase CustomEditor
        {
            get { return fCustomEditor; }
            set { fCustomEditor = value; }
        }

        public iGEmptyStringAs EmptyStringAs
        {
            get { return fEmptyStringAs; }
            set { fEmptyStringAs = value; }
        }

        public iGBool Enabled
        {
            get { return fEnabled; }
            set { fEnabled = value; }
        }

        public iGBool ReadOnly
        {
            get { return fReadOnly; }
            set { fReadOnly = value; }
        }

        public iGBool Selectable
        {
            get { return fSelectable; }
            set { fSelectable = value; }
        }

        public iGBool SingleClickEdit
        {
            get { return fSingleClickEdit; }
            set { fSingleClickEdit = value; }
        }

        public iGCellFitContentsInViewport FitContentsInViewport
        {
            get { return fFitContentsInViewport; }
            set { fFitContentsInViewport = value; }
        }

        public int MaxInputLength
        {
            get { return fMaxInputLength; }
            set { fMaxInputLength = value; }
        }

        public Type ValueType
        {
            get { return fValueType; }
            set { fValueType = value; }
        }

        /// <summary>
        /// A shallow copy: fonts, image lists, editors and drop-down controls are shared.
        /// </summary>
        public iGCellStyle Clone()
        {
            // MemberwiseClone copies every field, including fNotSetTextAlignment and the split
            // alignments. The copy is therefore consistent without re-running the TextAlign
            // setter.
            return (iGCellStyle)MemberwiseClone();
        }

        public bool EqualsTo(iGCellStyle style)
        {
            // A null argument counts as unequal rather than throwing. This also keeps BaseEqualsTo
            // from receiving null.
            if (style == null)
            {
                return false;
            }
            // The base part is compared first, then the cell-only fields. The custom editor is
            // compared with ==, so two distinct editor objects count as different even if
            // configured alike.
            return BaseEqualsTo(style)
                && fCustomEditor == style.fCustomEditor
                && fEmptyStringAs == style.fEmptyStringAs
                && fEnabled == style.fEnabled
                && fReadOnly == style.fReadOnly
                && fSelectable == style.fSelectable
                && fSingleClickEdit == style.fSingleClickEdit
                && fFitContentsInViewport == style.fFitContentsInViewport
                && fMaxInputLength == style.fMaxInputLength
                && fValueType == style.fValueType;
        }
    }

    /// <summary>
    /// The style of column headers; a header cell's own style comes before its column's.
    /// </summary>
    public class iGColHdrStyle : iGStyleBase
    {
        /// <summary>
        /// NotSet lets the column's header style decide whether sort information shows.
        /// </summary>
        internal iGBool fSortInfoVisible = iGBool.NotSet;

        public iGColHdrStyle()
        {
        }

        /// <summary>
        /// The grid uses this one for the style it makes itself for a new column.
        /// </summary>
        internal iGColHdrStyle(bool createdByGrid)
        {
        }

        public iGBool SortInfoVisible
        {
            get { return fSortInfoVisible; }
            set { fSortInfoVisible = value; }
        }

        public iGColHdrStyle Clone()
        {
            // Same shallow MemberwiseClone as the cell style, so fonts and image lists are shared
            // with the source.
            return (iGColHdrStyle)MemberwiseClone();
        }
    }

    /// <summary>
    /// The style of footer cells; a footer cell's own style comes before its column's cell style.
    /// </summary>
    public class iGFooterCellStyle : iGStyleBase
    {
    }
}
