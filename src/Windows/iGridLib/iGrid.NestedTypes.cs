using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    public partial class iGrid
    {
        /// <summary>
        /// How to draw a grid line. The pen exists only when Visible is true.
        /// </summary>
        internal class GridLineParams
        {
            public bool Visible;
            public int Width;
            public Pen Pen;
            public int PenOffset;
            public int PenExtra;
        }

        /// <summary>
        /// What a cell shows: text, image and check state, with the flags that tell which are
        /// drawn. Text, ImageIndex and CheckState are passed by ref to the dynamic contents events.
        /// </summary>
        internal struct iGCellContents
        {
            public string Text;
            public bool DrawText;
            public ImageList ImageList;
            public int ImageIndex;
            public bool DrawImage;
            public CheckState CheckState;
        }

        /// <summary>
        /// The row whose divider is under the pointer, with its bounds and height limits.
        /// </summary>
        internal struct RowToResizeInfo
        {
            public int Index;
            public int Y;
            public int Height;
            public int MinHeight;
            public int MaxHeight;
        }

        /// <summary>
        /// The sizes of the sort info of a column header: icon, sort index text and both together.
        /// </summary>
        internal struct SortInfoParams
        {
            public Size IconSize;
            public string Text;
            public Size TextSize;
            public Size WholeSize;
        }

        internal struct Span__SectionRowInfo
        {
            public bool Visible;
            public int Height;
        }
    }
}
