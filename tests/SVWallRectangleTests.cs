/*
 * Checks the scaling that SVWallRectangle uses to map wall pixel values onto the preview
 * rectangle, including the zero results for text that is not a number, empty text and a missing
 * origin.
 */
using spacedeskVideoWallSettings;
using Xunit;

namespace VideoWallSettings.Tests
{
    /// <summary>
    /// The arithmetic that SVSettings.PrivateWallRectangleDraw uses to place clients on the preview.
    /// </summary>
    public class SVWallRectangleTests
    {
        [Fact]
        public void DimensionCalculate_ScalesTheClientToTheRectangle()
        {
            SVWallRectangle WallRect = new SVWallRectangle();

            // 1920 out of 3840 on a 200 rectangle gives 1920 / 3840 × 200 = 100.
            Assert.Equal(100f, WallRect.DimensionCalculate("1920", "3840", 200));
            Assert.Equal(0f, WallRect.DimensionCalculate("wide", "3840", 200));
            Assert.Equal(0f, WallRect.DimensionCalculate("1920", "", 200));
        }

        [Fact]
        public void ClientRectOriginCalculate_ScalesTheOriginAndPlacesAMissingOneAtZero()
        {
            SVWallRectangle WallRect = new SVWallRectangle();

            Assert.Equal(100, WallRect.ClientRectOriginCalculate(1920, "3840", 200));
            // A null origin places the client at 0 instead of failing.
            Assert.Equal(0, WallRect.ClientRectOriginCalculate(null, "3840", 200));
        }
    }
}
