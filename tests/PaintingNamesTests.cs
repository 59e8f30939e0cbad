/*
 * Table-driven checks of the name rules that decide whether a scene object counts as artwork, a
 * hotel canvas, an Arctic board or an Arctic calendar.
 */
using Xunit;

namespace TalbeVio;

public sealed class PaintingNamesTests
{
    /// <summary>
    /// Trailing (Clone), (0) and (Instance) suffixes still match, while a missing number or a
    /// Museum prefix does not, and null gives false.
    /// </summary>
    [Theory]
    [InlineData("Painting H 9 (Clone)", true)]
    [InlineData("painting_s_3 (0) (Instance)", true)]
    [InlineData("Child Painting 4", true)]
    [InlineData("Painting H Normal", false)]
    [InlineData("Museum Painting X 2", false)]
    [InlineData(null, false)]
    public void IsArtwork(string name, bool expected) => Assert.Equal(expected, PaintingNames.IsArtwork(name));

    [Theory]
    [InlineData("Canvas", "Hotel Painting 3", true)]
    [InlineData("Painting Plane (Clone)", "hotel_painting_12", true)]
    [InlineData("Canvas", "Hotel Painting", false)]
    [InlineData("Frame", "Hotel Painting 3", false)]
    public void IsHotelCanvas(string name, string parent, bool expected) =>
        Assert.Equal(expected, PaintingNames.IsHotelCanvas(name, parent));

    [Theory]
    [InlineData("painting_board (Clone)", true, false)]
    [InlineData("Painting Calendar (0)", false, true)]
    [InlineData("Painting Board 2", false, false)]
    public void IsArcticBoardOrCalendar(string name, bool board, bool calendar)
    {
        Assert.Equal(board, PaintingNames.IsArcticBoard(name));
        Assert.Equal(calendar, PaintingNames.IsArcticCalendar(name));
    }
}
