/*
 * Runs the plugin in a scene built by the test. Images go under Mods/CustomPaintings in the plugin
 * path, the plugin is added to a host object, and loading a scene named Level must replace the
 * textures of matching renderers. Destroying the host must then destroy every texture the plugin
 * made.
 */
using System.Linq;
using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TalbeVio;

public sealed class PluginTests : TempFolder
{
    /// <summary>
    /// Builds a renderer whose material starts with a mipmapped RGBA32 texture named game,
    /// optionally under a parent so hotel canvas names can be tested.
    /// </summary>
    private static Renderer Painting(string name, int width = 4, int height = 4, string parent = null)
    {
        var renderer = new GameObject(name).AddComponent<Renderer>();
        if (parent != null) renderer.transform.parent = new GameObject(parent).transform;
        renderer.material.mainTexture = new Texture2D(width, height, TextureFormat.RGBA32, true) { name = "game" };
        return renderer;
    }

    private static GameObject LoadPlugin(string pluginPath)
    {
        // The plugin path is pointed at the temp root before the plugin component is added.
        Paths.PluginPath = pluginPath;
        var host = new GameObject("BepInEx_Manager");
        host.AddComponent<Plugin>();
        return host;
    }

    [Fact]
    public void HangsThePaintingsInALoadedLevelAndDestroysThemWithThePlugin()
    {
        Write("Mods/CustomPaintings/a.png", Image(4, 4, Red, Red));
        Write("Mods/CustomPaintings/b.png", Image(4, 4, Green, Green));
        GameObject host = LoadPlugin(root);
        Renderer[] level =
        {
            Painting("Painting H 9 (Clone)"), Painting("Canvas", parent: "Hotel Painting 3"),
            Painting("Painting Board", 64, 60), Painting("Painting Calendar", 32, 48),
            Painting("Painting H Normal"), Painting("Floor"),
        };
        Texture[] before = level.Select(renderer => renderer.material.mainTexture).ToArray();

        // The textures are replaced on scene load, so they are read again afterwards.
        SceneManager.LoadScene("Level");
        Texture[] after = level.Select(renderer => renderer.material.mainTexture).ToArray();
        // The artwork and the hotel canvas get different library textures, both named with the
        // TalbeVio prefix.
        Assert.NotSame(after[0], after[1]);
        Assert.All(after.Take(2), texture => Assert.StartsWith("TalbeVio ", texture.name));
        for (int i = 2; i < 4; i++)
        {
            Assert.NotSame(before[i], after[i]);
            // The board and the calendar get new textures at the game texture's own size.
            Assert.Equal((before[i].width, before[i].height), (after[i].width, after[i].height));
        }
        // Renderers that match no rule keep exactly the texture they had.
        Assert.Equal(before.Skip(4), after.Skip(4));

        Object.Destroy(host);
        // Destroyed textures compare equal to null under Unity's == operator.
        Assert.All(after.Take(4), texture => Assert.True(texture == null));
    }

    [Fact]
    public void WithoutImagesEveryPaintingKeepsItsTexture()
    {
        GameObject host = LoadPlugin(root);
        Renderer painting = Painting("Painting H 9"), board = Painting("Painting Board");
        Texture[] before = { painting.material.mainTexture, board.material.mainTexture };

        SceneManager.LoadScene("Level");
        // With no image files, no texture is replaced, the board's included.
        Assert.Equal(before, new[] { painting.material.mainTexture, board.material.mainTexture });
        Object.Destroy(host);
    }
}
