using System.Drawing;

namespace EvteRio.HelpViewer
{
    public partial class HVMainForm
    {
        /// <summary>
        /// Shim: Mono's Windows Forms lacks Control.DeviceDpi (.NET 4.7), so the form reads the
        /// screen's DPI itself.
        /// </summary>
        internal new int DeviceDpi
        {
            get
            {
                using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
                {
                    return (int)g.DpiX;
                }
            }
        }
    }
}
