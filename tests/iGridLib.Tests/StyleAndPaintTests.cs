/*
 * Checks how a column's cell style and a cell's own style combine, in two ways. The first paints
 * the grid into a bitmap and finds red and blue text pixels by position. The second types a
 * character into each cell of a grid subclass and records which cells raise RequestEdit. A last
 * test paints a password cell and compares its pixels with a row that shows the mask characters
 * directly. Fonts, grids and bitmaps are disposed by using blocks.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvteRio.Windows.iGridLib;
using Xunit;

namespace iGridLib.Tests
{
    public class StyleAndPaintTests
    {
        /// <summary>
        /// The text tests split the cell at half this width (150 pixels) to tell left-aligned text
        /// from right-aligned text.
        /// </summary>
        private const int cColWidth = 300;

        /// <summary>
        /// Exposes the protected key-press handler, so a test can type into the current cell
        /// without a window or keyboard.
        /// </summary>
        private class KeyGrid : iGrid
        {
            public void TypeChar(char c)
            {
                OnKeyPress(new KeyPressEventArgs(c));
            }
        }

        /// <summary>
        /// A large bold font gives the text enough solid pixels for the color and position checks;
        /// the caller disposes it.
        /// </summary>
        private static Font CreateBigFont()
        {
            return new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold);
        }

        /// <summary>
        /// Renders the whole control into a new bitmap the caller must dispose.
        /// </summary>
        private static Bitmap Paint(iGrid grid)
        {
            Bitmap bitmap = new Bitmap(grid.Width, grid.Height);
            grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
            return bitmap;
        }

        /// <summary>
        /// The thresholds accept strong colors only: pure red (255, 0, 0) matches, while pale edge
        /// pixels blended with the background do not.
        /// </summary>
        private static bool IsRed(Color c) { return c.R >= 180 && c.G <= 80 && c.B <= 80; }
        private static bool IsBlue(Color c) { return c.B >= 180 && c.R <= 80 && c.G <= 80; }

        /// <summary>
        /// Scans every pixel row by row and collects each position the predicate accepts.
        /// </summary>
        private static List<Point> FindPixels(Bitmap bitmap, System.Func<Color, bool> match)
        {
            List<Point> points = new List<Point>();
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (match(bitmap.GetPixel(x, y)))
                        points.Add(new Point(x, y));
            return points;
        }

        [Fact]
        public void ColumnCellStyle_ForeColorAndAlignment_ApplyUnlessTheCellStyleSetsThem()
        {
            using (Font font = CreateBigFont())
            using (iGrid grid = new iGrid())
            {
                grid.Size = new Size(cColWidth + 60, 200);
                grid.Font = font;
                iGCol col = grid.Cols.Add("A");
                col.Width = cColWidth;
                // The column's style gives every cell red, right-aligned text unless a cell's own
                // style overrides it.
                col.CellStyle.ForeColor = Color.Red;
                col.CellStyle.TextAlign = iGContentAlignment.MiddleRight;
                grid.Rows.AddRange(3);
                for (int i = 0; i < 3; i++)
                {
                    grid.Rows[i].Height = 40;
                    grid.Cells[i, 0].Value = "WWW";
                }
                // Row 1 sets both properties itself; row 2 has a style that leaves them not set.
                grid.Cells[1, 0].Style = new iGCellStyle() { ForeColor = Color.Blue, TextAlign = iGContentAlignment.MiddleLeft };
                // This style sets no fore color and marks both properties as not set, so the
                // column's values apply to row 2.
                grid.Cells[2, 0].Style = new iGCellStyle() { ReadOnly = iGBool.NotSet, TextAlign = iGContentAlignment.NotSet };

                using (Bitmap bitmap = Paint(grid))
                {
                    List<Point> red = FindPixels(bitmap, IsRed);
                    List<Point> blue = FindPixels(bitmap, IsBlue);
                    Assert.NotEmpty(red);
                    Assert.NotEmpty(blue);

                    // The top and bottom of the blue pixels mark row 1's text band; red found on
                    // both sides of it can only come from rows 0 and 2.
                    int blueTop = int.MaxValue, blueBottom = int.MinValue;
                    foreach (Point p in blue)
                    {
                        // The cell's own left alignment wins over the column's right alignment.
                        Assert.True(p.X < cColWidth / 2);
                        blueTop = System.Math.Min(blueTop, p.Y);
                        blueBottom = System.Math.Max(blueBottom, p.Y);
                    }
                    bool redAbove = false, redBelow = false;
                    foreach (Point p in red)
                    {
                        // Rows 0 and 2 take red and the right alignment from the column.
                        Assert.True(p.X > cColWidth / 2);
                        Assert.False(p.Y >= blueTop && p.Y <= blueBottom);
                        redAbove |= p.Y < blueTop;
                        redBelow |= p.Y > blueBottom;
                    }
                    Assert.True(redAbove);
                    Assert.True(redBelow);
                }
            }
        }

        [Fact]
        public void ColumnCellStyle_ReadOnly_AppliesUnlessTheCellStyleSetsIt()
        {
            using (KeyGrid grid = new KeyGrid())
            {
                grid.Size = new Size(300, 200);
                iGCol col = grid.Cols.Add("A");
                // The column makes every cell read-only unless a cell's own style says otherwise.
                col.CellStyle.ReadOnly = iGBool.True;
                grid.Rows.AddRange(3);
                grid.Cells[1, 0].Style = new iGCellStyle() { ReadOnly = iGBool.False };
                // Row 2's style sets only a color, so its read-only value comes from the column.
                grid.Cells[2, 0].Style = new iGCellStyle() { ForeColor = Color.Green };

                List<int> requested = new List<int>();
                grid.RequestEdit += (sender, e) =>
                {
                    requested.Add(e.RowIndex);
                    // Turning off the default handling records the request without acting on it
                    // further.
                    e.DoDefault = false;
                };
                for (int i = 0; i < 3; i++)
                {
                    // Each cell is made current and then receives 'a'; only a cell that can be
                    // edited raises RequestEdit.
                    grid.CurCell = grid.Cells[i, 0];
                    grid.TypeChar('a');
                }

                // Only the cell whose own style says ReadOnly = False can be edited.
                Assert.Equal(new[] { 1 }, requested.ToArray());
            }
        }

        [Fact]
        public void PasswordCell_IsDrawnWithTheSystemPasswordChar()
        {
            using (Font font = CreateBigFont())
            using (iGrid grid = new iGrid())
            {
                grid.Size = new Size(cColWidth + 60, 200);
                grid.Font = font;
                grid.Cols.Add("A").Width = cColWidth;
                grid.Rows.AddRange(2);
                // The style's password flag has no public setter; the tests see the internals.
                grid.Cells[0, 0].Style = new iGCellStyle() { DrawTypeFlags = iGCellDrawTypeFlags.Password };
                grid.Cells[0, 0].Value = "abc";
                // Row 1 shows the mask characters as plain text, as a reference for how row 0 is
                // drawn.
                grid.Cells[1, 0].Value = "\u25CF\u25CF\u25CF";

                using (Bitmap bitmap = Paint(grid))
                {
                    // The masked row looks as the row that shows three U+25CF characters, right
                    // of the tree lines (which differ between the first and the last row).
                    int x0 = grid.CellsAreaBounds.X, y0 = grid.Rows[0].Y, y1 = grid.Rows[1].Y;
                    // Every pixel from 30 pixels into the cells area up to the column width must
                    // match between the two rows at the same offset, using row 0's height for
                    // both.
                    for (int y = 0; y < grid.Rows[0].Height; y++)
                        for (int x = x0 + 30; x < x0 + cColWidth; x++)
                            Assert.Equal(bitmap.GetPixel(x, y1 + y), bitmap.GetPixel(x, y0 + y));
                }
            }
        }
    }
}
