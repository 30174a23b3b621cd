/*
 * Gives iGrid's default text editor a flat single border, keeping the edit box at its own height
 * and centering it vertically in the cell text area.
 */
using System.Drawing;
using System.Windows.Forms;
using EvteRio.Windows.iGridLib;

namespace EvteRio.HelpViewer
{
    class HVCellEditorWithBorder : iGDefaultTextEditor
    {
        public override void SetBounds(Rectangle textBounds, Rectangle suggestedBounds)
        {
            Rectangle r = textBounds;
            // Example: text area Y=10, height 30, editor height 20 gives Y=15.
            r.Y = textBounds.Y + (textBounds.Height - EditControl.Height) / 2;
            r.Height = EditControl.Height;
            EditControl.Bounds = r;
        }

        public HVCellEditorWithBorder()
        {
            (EditControl as TextBox).AutoSize = false;
            (EditControl as TextBox).BorderStyle = BorderStyle.FixedSingle;
        }
    }
}
