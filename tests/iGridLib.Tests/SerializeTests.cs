using System.ComponentModel;
using EvteRio.Windows.iGridLib;
using Xunit;

namespace iGridLib.Tests
{
    public class SerializeTests
    {
        // The designer decides what to write out and resets a property through its descriptor,
        // as the property grid's "Reset" does.
        [Fact]
        public void ChangedGridLinesAreSerializedUntilReset()
        {
            using (iGrid grid = new iGrid())
            {
                PropertyDescriptor gridLines = TypeDescriptor.GetProperties(grid)["GridLines"];
                Assert.False(gridLines.ShouldSerializeValue(grid));

                iGGridLinesMode defaultMode = grid.GridLines.Mode;
                grid.GridLines.Mode = defaultMode == iGGridLinesMode.None ? iGGridLinesMode.Horizontal : iGGridLinesMode.None;
                Assert.True(gridLines.ShouldSerializeValue(grid));

                gridLines.ResetValue(grid);
                Assert.False(gridLines.ShouldSerializeValue(grid));
                Assert.Equal(defaultMode, grid.GridLines.Mode);
            }
        }
    }
}
