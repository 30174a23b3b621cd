using System.Windows.Forms;
using System.ComponentModel;

namespace EvteRio.HelpViewer
{
	/// <summary>
	/// Prevents MonoDevelop crash at opening MainForm designer
	/// </summary>
	[DesignerCategory("")]
	class NoOpenInDesignerByDefault_HVMainFormTabControl { }
}
