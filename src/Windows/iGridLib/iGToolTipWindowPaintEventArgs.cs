/*
 * Carries the graphics surface and bounds for painting a tooltip window, plus a writable DoDefault
 * flag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvteRio.Windows.iGridLib
{
    internal class iGToolTipWindowPaintEventArgs
    {
        public readonly Graphics Graphics;
        public readonly Rectangle Bounds;
        public bool DoDefault;
        public iGToolTipWindowPaintEventArgs(Graphics g, Rectangle bounds)
        {
            this.Graphics = g;
            this.Bounds = bounds;
        }
    }
}
