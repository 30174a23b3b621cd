/*
 * Draws the icons for grid actions and paints the scroll bars and the size box between them.
 * DrawActionIcon picks a color from the vertical scroll bar's paint style and then routes each
 * action to a helper: arrow-with-bar icons, page arrows, stacked-line expand/collapse icons, or
 * select/deselect helpers. DrawScrollBars paints nothing when both bars are hidden. At full
 * opacity it draws only the size box. Otherwise it renders each visible bar and the size box into
 * an off-screen bitmap through DrawTransparent, then blends the result using ImageAttributes
 * cached from fScrollBarOpacity.
 */
namespace EvteRio.Windows.iGridLib
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	#region iGrid public class
	/// <summary>
	/// Represents the iGrid grid control. Allows you to display and edit tabular data.
	/// </summary>
	public partial class iGrid : Control, ISupportInitialize
	{
		// Draws the ExpandAll or CollapseAll icon.
		// For ExpandAll it draws 4 horizontal lines.
		// For CollapseAll it draws 3 horizontal lines.
		void DrawExpandCollapseAll(Graphics g, Rectangle bounds, iGActions action, Color color)
		{
			// The icon is sized from the shorter side minus an 8-pixel margin. The line thickness
			// th is a ninth of that, so any w below 9 gives th 0 and uses the fixed-size pixel
			// layouts.
			int x, y, w = Math.Min(bounds.Width, bounds.Height);
			w -= 8;
			int th = w / 9;
			if (th == 0)
			{
				if (w >= 7)
				{
					// This fixed layout is 7 pixels wide, centered in bounds, and is used when 7
					// <= w < 9.
					x = bounds.X + (bounds.Width - 7) / 2;
					if (action == iGActions.ExpandAll)
					{
						y = bounds.Y + (bounds.Height - 7) / 2;
						using (Pen pen = new Pen(color, th))
						{
							g.DrawLine(pen, x, y, x + 6, y);
							g.DrawLine(pen, x + 3, y + 2, x + 6, y + 2);
							g.DrawLine(pen, x + 3, y + 4, x + 6, y + 4);
							g.DrawLine(pen, x, y + 6, x + 6, y + 6);
						}
					}
					else
					{	// CollapseAll
						y = bounds.Y + (bounds.Height - 5) / 2;
						using (Pen pen = new Pen(color, th))
						{
							g.DrawLine(pen, x, y, x + 6, y);
							g.DrawLine(pen, x, y + 2, x + 6, y + 2);
							g.DrawLine(pen, x, y + 4, x + 6, y + 4);
						}
					}
				}
				else
				{	// the icon is too small so draw an approximation of the above icons (ExpandAll and CollapseAll)
					// This fallback layout is 5 pixels wide, centered in bounds.
					x = bounds.X + (bounds.Width - 5) / 2;
					if (action == iGActions.ExpandAll)
					{
						y = bounds.Y + (bounds.Height - 5) / 2;
						using (Pen pen = new Pen(color, th))
						{
							g.DrawLine(pen, x, y, x + 4, y);
							g.DrawLine(pen, x + 2, y + 2, x + 4, y + 2);
							g.DrawLine(pen, x, y + 4, x + 4, y + 4);
						}
					}
					else
					{	// CollapseAll
						y = bounds.Y + (bounds.Height - 3) / 2;
						using (Pen pen = new Pen(color, th))
						{
							g.DrawLine(pen, x, y, x + 4, y);
							g.DrawLine(pen, x, y + 2, x + 4, y + 2);
						}
					}
				}
			}
			else
			{
				// The spacing dy is what remains of w after five line thicknesses, split into four
				// gaps. w is then recomputed so the drawn height is exact. For example, a 26x26
				// bounds gives w=18, th=2, dy=(18-10)/4=2 and w=10+8=18.
				int dy = (w - 5 * th) / 4;
				w = 5 * th + 4 * dy;
				// Adding th/2 shifts the start by half the pen width because the pen is centered
				// on the outline. In the 26x26 example this gives x = X+4+1.
				x = bounds.X + (bounds.Width - w) / 2 + th / 2;
				if (action == iGActions.ExpandAll)
				{
					y = bounds.Y + (bounds.Height - w) / 2 + th / 2;
					// The two middle rectangles are two thirds of w wide and right-aligned at x +
					// w - shortLineWidth. With w=18 they are 12 pixels wide.
					int shortLineWidth = 2 * w / 3;
					using (Pen pen = new Pen(color, th))
					{
						// Each rectangle is th+dy tall and the next starts th+dy lower, so
						// adjacent outlines share an edge. Four of them plus one pen width span
						// 5*th+4*dy, which equals w.
						g.DrawRectangle(pen, x, y, w - th, th + dy);
						g.DrawRectangle(pen, x + w - shortLineWidth, y + (th + dy), shortLineWidth - th, th + dy);
						g.DrawRectangle(pen, x + w - shortLineWidth, y + 2 * (th + dy), shortLineWidth - th, th + dy);
						g.DrawRectangle(pen, x, y + 3 * (th + dy), w - th, th + dy);
					}
				}
				else
				{	// CollapseAll
					// Three stacked rectangles plus one pen width span 4*th+3*dy. That value is
					// used only to center the shorter stack vertically.
					int h = 4 * th + 3 * dy;
					y = bounds.Y + (bounds.Height - h) / 2 + th / 2;
					using (Pen pen = new Pen(color, th))
					{
						g.DrawRectangle(pen, x, y, w - th, th + dy);
						g.DrawRectangle(pen, x, y + (th + dy), w - th, th + dy);
						g.DrawRectangle(pen, x, y + 2 * (th + dy), w - th, th + dy);
					}
				}
			}
		}

		// Draws the GoFirstRow, GoFirstCol, GoLastRow, GoLastCol icons
		void DrawFirstLastRowCol(Graphics g, Rectangle bounds, iGActions action, Color color)
		{
			// Inset 2 pixels on each side. The arrow helper receives x and y by reference.
			int x = bounds.X + 2, y = bounds.Y + 2;
			iGArrowDirection dir;
			switch (action)
			{
				case iGActions.GoFirstCol:
					// Under right-to-left layout the first column is on the right, so the
					// horizontal arrows swap.
					if (RightToLeft == RightToLeft.Yes)
						dir = iGArrowDirection.Right;
					else
						dir = iGArrowDirection.Left;
					break;

				case iGActions.GoLastCol:
					if (RightToLeft == RightToLeft.Yes)
						dir = iGArrowDirection.Left;
					else
						dir = iGArrowDirection.Right;
					break;

				case iGActions.GoFirstRow:
					dir = iGArrowDirection.Up;
					break;

				default:	// case iGActions.GoLastRow:
					dir = iGArrowDirection.Down;
					break;
			}
			int arrowHeight = iGDrawGridItem.GetTriangleArrowHeight(ref x, ref y, bounds.Width - 4, bounds.Height - 4, dir, false);
			// The bar thickness is a quarter of the arrow height, rounded. For example, arrowHeight=6 gives
			// (int)(1.5+0.5)=2.
			int thickness = (int)(((double)arrowHeight) / 4 + .5);
			if (thickness <= 0)
				thickness = 0;	// 0 is the default thickness -> the same as 1
			// Shift the arrow away from the side where the bar goes by one thickness. The bar
			// itself sits 2*thickness from the shifted arrow.
			switch (dir)
			{
				case iGArrowDirection.Left:
					x += thickness;
					break;

				case iGArrowDirection.Right:
					x -= thickness;
					break;

				case iGArrowDirection.Up:
					y += thickness;
					break;

				default:	// iGArrowDirection.Down:
					y -= thickness;
					break;
			}
			int arrowBaseLength = iGDrawGridItem.DrawTriangleArrow(g, color, x, y, arrowHeight, dir);
			// Draw the bar beside the arrow
			if (arrowBaseLength > 0)
			{
				using (Brush brush = new SolidBrush(color))
				{
					switch (dir)
					{
						case iGArrowDirection.Left:
							g.FillRectangle(brush, x - 2 * thickness, y, thickness, arrowBaseLength);
							break;

						case iGArrowDirection.Right:
							// arrowHeight - 1 is the far edge of an arrow arrowHeight pixels deep. The bar starts
							// 2*thickness beyond it, mirroring the Left case.
							g.FillRectangle(brush, x + arrowHeight + 2 * thickness - 1, y, thickness, arrowBaseLength);
							break;

						case iGArrowDirection.Up:
							g.FillRectangle(brush, x, y - 2 * thickness, arrowBaseLength, thickness);
							break;

						case iGArrowDirection.Down:
							g.FillRectangle(brush, x, y + arrowHeight + 2 * thickness - 1, arrowBaseLength, thickness);
							break;
					}
				}
			}
		}

		/// <summary>Draws one of the supported action icons on the standard control button.</summary>
		/// <param name="g">Specifies the graphics surface to fill the icon with.</param>
		/// <param name="bounds">Specifies the bounds of the icon.</param>
		/// <param name="action">Specifies the <b>grid action</b> to draw the icon for.</param>
		/// <param name="enabled">Whether the icon should be drawn enabled.</param>
		public void DrawActionIcon(Graphics g, Rectangle bounds, iGActions action, bool enabled)
		{
			// Actions rejected by DrawActionIconSupported raise ArgumentException before anything
			// is drawn.
			if (!this.DrawActionIconSupported(action))
				throw new ArgumentException();
			Color color;
			// Colors come from the vertical scroll bar's paint style, regardless of which control
			// the icon is drawn on.
			IiGControlPaint controlPaint = fVScrollBar.fControlPaintStyle.ControlPaint;
			if (enabled)
				color = controlPaint.ControlsForeColor;
			else
				color = controlPaint.ControlsDisabledForeColor;

			switch (action)
			{
				case iGActions.GoFirstRow:
				case iGActions.GoFirstCol:
				case iGActions.GoLastRow:
				case iGActions.GoLastCol:
					DrawFirstLastRowCol(g, bounds, action, color);
					break;

				case iGActions.GoPrevPage:
					iGDrawGridItem.DrawTriangleArrowOnButton(g, color, bounds.X, bounds.Y, bounds.Width, bounds.Height, iGArrowDirection.Up, true);
					break;

				case iGActions.GoNextPage:
					iGDrawGridItem.DrawTriangleArrowOnButton(g, color, bounds.X, bounds.Y, bounds.Width, bounds.Height, iGArrowDirection.Down, true);
					break;

				case iGActions.ExpandAll:
				case iGActions.CollapseAll:
					DrawExpandCollapseAll(g, bounds, action, color);
					break;

				case iGActions.SelectAllCells:
				case iGActions.DeselectAllCells:
					DrawSelectDeselectAllCells(g, bounds, action, color, enabled);
					break;

				case iGActions.SelectAllRows:
				case iGActions.DeselectAllRows:
					DrawSelectDeselectAllRows(g, bounds, action, color, enabled);
					break;
			}
		}

		private bool IsSizeBoxVisible()
		{
			// The corner square between the bars exists only when both bars are shown.
			return (fHScrollBar.Visible && fVScrollBar.Visible);
		}

		private bool IsSizeGripVisible()
		{
			// A grip is shown only for a top-level Form in the Normal window state with a sizable
			// border style.
			Form form = TopLevelControl as Form;
			if (form == null || form.WindowState != FormWindowState.Normal || (form.FormBorderStyle != FormBorderStyle.Sizable && form.FormBorderStyle != FormBorderStyle.SizableToolWindow))
				return false;
			// Map the grid's origin into the form's client coordinates. The grid's bottom-right
			// corner must then reach within one pixel of the client area's edge. For example, with
			// a 400x300 client area, a grid at (10,10) sized 389x289 gives 399 and 299, so the
			// grip shows.
			Point p = this.PointToScreen(new Point(0, 0));
			p = form.PointToClient(p);
			if (p.X + Width < form.ClientRectangle.Width - 1 || p.Y + Height < form.ClientRectangle.Height - 1)
				return false;
			return true;
		}

		// Paint the size box.
		// <param name="x, y">Location of the size box.</param>
		private void DrawSizeBox(Graphics g, int x, int y)
		{
			IiGControlPaint controlPaint;
			// A custom painter is used only if it declares support for drawing size boxes.
			// Otherwise the style painter is used.
			if (fVScrollBar.fCustomControlPaint != null && (fVScrollBar.fCustomControlPaint.SupportedFunctions & iGControlPaintFunctions.SizeBox) != 0)
				controlPaint = fVScrollBar.fCustomControlPaint;
			else
				controlPaint = fVScrollBar.fControlPaintStyle.ControlPaint;
			iGSizeBoxAlign align = RightToLeft == RightToLeft.Yes ? iGSizeBoxAlign.Left : iGSizeBoxAlign.Right;
			bool showSizeGrip = IsSizeGripVisible();
			// The box is as wide as the vertical bar and as tall as the horizontal bar.
			controlPaint.DrawSizeBox(g, x, y, fVScrollBar.Width, fHScrollBar.Height, align, showSizeGrip);
		}

		private void DrawScrollBars(Graphics g)
		{
			if (!fHScrollBar.Visible && !fVScrollBar.Visible)
				return;
			bool sizeBoxVisible = IsSizeBoxVisible();
			// At full opacity nothing is blended here, so only the size box is painted.
			if (fScrollBarOpacity == 1)
			{
				if (sizeBoxVisible)
					DrawSizeBox(g, fVScrollBar.Left, fHScrollBar.Top);
				return;
			}
			// The blending attributes are built on the first translucent paint and reused
			// afterwards.
			if (fScrollBarOpacityImageAttributes == null)
				fScrollBarOpacityImageAttributes = GetImageAttributes((float)fScrollBarOpacity);
			if (fHScrollBar.Visible)
				this.DrawTransparent(g, fHScrollBar.Bounds, fScrollBarOpacityImageAttributes, new iGDrawTransparentDelegate(fHScrollBar.PaintTo));
			if (fVScrollBar.Visible)
				this.DrawTransparent(g, fVScrollBar.Bounds, fScrollBarOpacityImageAttributes, new iGDrawTransparentDelegate(fVScrollBar.PaintTo));
			if (sizeBoxVisible)
				this.DrawTransparent(g, new Rectangle(fVScrollBar.Left, fHScrollBar.Top, fVScrollBar.Width, fHScrollBar.Height), fScrollBarOpacityImageAttributes, delegate(Graphics memGraphics, int x, int y)
				{ DrawSizeBox(memGraphics, x, y); }
				);
		}

		private void DrawTransparent(Graphics g, Rectangle bounds, ImageAttributes attributes, iGDrawTransparentDelegate paint)
		{
			IntPtr bitmap;
			IntPtr memoryDC;
			// The HDC is needed only to create a compatible bitmap and memory DC. It is released
			// before g is used again, because GDI+ blocks drawing on a Graphics while its HDC is
			// held.
			IntPtr hdc = g.GetHdc();
			try
			{
				bitmap = iGNativeMethods.CreateCompatibleBitmap(hdc, bounds.Width, bounds.Height);
				memoryDC = iGNativeMethods.CreateCompatibleDC(hdc);
			}
			finally
			{
				g.ReleaseHdc(hdc);
			}
			try
			{
				// The delegate draws at (0,0) into the memory DC's bitmap. That bitmap is then
				// converted to a GDI+ image and drawn into bounds with the attributes, which apply
				// the transparency.
				iGNativeMethods.SelectObject(memoryDC, bitmap);
				using (Graphics gBitmap = Graphics.FromHdc(memoryDC))
					paint(gBitmap, 0, 0);
				// transparent draw
				using (Image image = Image.FromHbitmap(bitmap))
					g.DrawImage(image, bounds, 0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
			}
			finally
			{
				// Both native handles are freed even if painting throws.
				iGNativeMethods.DeleteDC(memoryDC);
				iGNativeMethods.DeleteObject(bitmap);
			}
		}
	}
	#endregion
}
