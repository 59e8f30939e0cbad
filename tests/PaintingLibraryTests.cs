/*
 * Tests the painting library against real image files written into a temporary folder. They cover
 * finding files, loading with deduplication and a size limit, downscaling, the order in which Pick
 * deals paintings, drawing artwork onto Arctic board and calendar textures, and destroying
 * textures on Dispose. Each test calls ResetUsage after adding images and before picking.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TalbeVio;

public sealed class PaintingLibraryTests : TempFolder
{
    private readonly PaintingLibrary library = new();

    private void AddPainting(string file, Color color) =>
        Assert.True(library.Add(Write(file, Image(4, 4, color, color))));

    [Fact]
    public void FindFilesTakesOnlyImagesInCustomPaintingsFolders()
    {
        byte[] png = Image(2, 2, Red, Red);
        // Folder names and extensions match regardless of case, and subfolders below
        // CustomPaintings count too.
        string[] found =
        {
            Write("A/CustomPaintings/one.png", png), Write("A/CustomPaintings/Sub/two.JPG", png),
            Write("B/C/custompaintings/three.Jpeg", png),
        };
        // These three must not be found: a wrong extension, a file outside any CustomPaintings
        // folder, and a folder named Paintings.
        Write("A/CustomPaintings/notes.txt", png);
        Write("A/outside.png", png);
        Write("A/Paintings/four.png", png);

        // Distinct and OrderBy mean only the set of paths is compared, not their order or any
        // repeats.
        Assert.Equal(found.OrderBy(f => f), PaintingLibrary.FindFiles(root).Distinct().OrderBy(f => f));
        Assert.Empty(PaintingLibrary.FindFiles(Path.Combine(root, "missing")));
    }

    [Fact]
    public void AddKeepsOneImagePerContentsAndRefusesBadFiles()
    {
        byte[] png = Image(4, 4, Red, Red);
        Assert.True(library.Add(Write("a.png", png)));
        // copy.png has the same bytes as a.png, so Add still returns true but the library keeps
        // one entry, which is why Count ends at 2.
        Assert.True(library.Add(Write("copy.png", png)));
        Assert.True(library.Add(Write("b.jpg", Image(8, 8, Green, Green, jpeg: true))));
        Assert.False(library.Add(Path.Combine(root, "missing.png")));
        Assert.False(library.Add(Write("empty.png", Array.Empty<byte>())));
        Assert.False(library.Add(Write("text.png", new byte[] { 1, 2, 3, 4 })));
        string huge = Write("huge.png", png);
        // Grows the file to 33,554,433 bytes, one byte past 32 MiB, so it is refused for its size
        // alone.
        using (var file = File.OpenWrite(huge)) file.SetLength(32L * 1024 * 1024 + 1);
        Assert.False(library.Add(huge));
        Assert.Equal(2, library.Count);
    }

    [Fact]
    public void AddScalesTheLongerSideDownTo1024()
    {
        // The longer side of 2048×8 drops to 1024, so the height keeps the ratio and goes from 8
        // to 4.
        Assert.True(library.Add(Write("wide.png", Image(2048, 8, Red, Red))));
        library.ResetUsage();
        Texture2D texture = library.Pick();
        Assert.Equal((1024, 4), (texture.width, texture.height));
        Assert.Equal(Red, texture.GetPixel(1023, 3));
    }

    [Fact]
    public void PickDealsEveryPaintingOncePerRoundWithoutRepeatingAcrossRounds()
    {
        AddPainting("a.png", Red);
        AddPainting("b.png", Green);
        AddPainting("c.png", Blue);
        library.ResetUsage();
        Texture2D last = null;
        for (int round = 0; round < 30; round++)
        {
            Texture2D[] dealt = { library.Pick(), library.Pick(), library.Pick() };
            Assert.Equal(3, dealt.Distinct().Count());
            // The first pick of each round must differ from the last pick of the round before.
            Assert.NotSame(last, dealt[0]);
            last = dealt[2];
        }

        var empty = new PaintingLibrary();
        empty.ResetUsage();
        // An empty library throws on Pick rather than returning null.
        Assert.Throws<IndexOutOfRangeException>(() => empty.Pick());
    }

    [Fact]
    public void ArcticBoardKeepsItsBorderAndShowsTheArtworkInsideIt()
    {
        AddPainting("a.png", Red);
        library.ResetUsage();
        Texture2D board = Texture(Image(1024, 960, Blue, Blue));

        Texture2D result = library.PickForArcticBoard(board);
        Assert.Equal((1024, 960), (result.width, result.height));
        // On the 1024×960 board, columns 0–27 and 996–1023 and rows up to 44 and from 915 keep the
        // board's colour. The artwork fills the 968×870 area from (28,45) to (995,914).
        foreach ((int x, int y) in new[] { (0, 0), (27, 480), (996, 480), (500, 44), (500, 915) })
            Assert.Equal(Blue, result.GetPixel(x, y));
        foreach ((int x, int y) in new[] { (28, 45), (995, 914), (500, 480) })
            Assert.Equal(Red, result.GetPixel(x, y));
        // A second call with the same board returns the same texture object.
        Assert.Same(result, library.PickForArcticBoard(board));
    }

    [Fact]
    public void ArcticCalendarShowsTheArtworkInTheLowerRowsAndKeepsTheTop()
    {
        AddPainting("a.png", Red);
        library.ResetUsage();
        Texture2D poster = Texture(Image(256, 384, Blue, Green));

        Texture2D result = library.PickForArcticCalendar(poster);
        // Rows 0–185, counted from the bottom as Unity's GetPixel does, become artwork, and rows
        // from 186 upward keep the poster's pixels.
        Assert.Equal(Red, result.GetPixel(0, 0));
        Assert.Equal(Red, result.GetPixel(255, 185));
        Assert.Equal(Green, result.GetPixel(0, 186));
        Assert.Equal(Blue, result.GetPixel(255, 383));
    }

    [Fact]
    public void DisposeDestroysEveryTextureItMade()
    {
        AddPainting("a.png", Red);
        library.ResetUsage();
        Texture2D board = Texture(Image(8, 8, Blue, Blue));
        Texture2D[] made = { library.Pick(), library.PickForArcticBoard(board), library.PickForArcticCalendar(board) };

        library.Dispose();
        // Unity's == reports destroyed objects as null, so this proves all three textures the
        // library made were destroyed.
        Assert.All(made, texture => Assert.True(texture == null));
        // The caller's board is not destroyed by Dispose.
        Assert.False(board == null);
    }
}
