using System;
using System.Linq;
using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalbeVio;

/// <summary>
/// Does the host's part, against the stand-ins in stubs/: loads the plug-in from the plug-ins folder
/// given as the argument, as BepInEx does, then loads a level whose renderers are named as the game
/// names them.
/// </summary>
static class Program
{
    private static Renderer Painting(string name, int width, int height, Transform parent = null)
    {
        var renderer = new GameObject(name).AddComponent<Renderer>();
        renderer.transform.parent = parent;
        renderer.material.mainTexture = new Texture2D(width, height, TextureFormat.RGBA32, true) { name = "game art" };
        return renderer;
    }

    private static void Main(string[] args)
    {
        Paths.PluginPath = args.Length > 0 ? args[0] : "plugins";
        var loader = new GameObject("BepInEx_Manager");
        loader.AddComponent<Plugin>();

        Renderer[] level =
        {
            Painting("Painting H 9 (Clone)", 512, 384), Painting("Museum Painting V 2", 384, 512),
            Painting("Painting H Normal", 512, 384),
            Painting("Canvas", 512, 512, new GameObject("Hotel Painting 3").transform),
            Painting("Painting Board", 1024, 960), Painting("Painting Calendar", 256, 384),
            Painting("Floor", 64, 64),
        };
        SceneManager.LoadScene("Level");
        Texture[] hung = level.Select(renderer => renderer.material.mainTexture)
                              .Where(texture => texture.name != "game art").ToArray();
        foreach (Renderer renderer in level)
        {
            Texture texture = renderer.material.mainTexture;
            Console.WriteLine($"{renderer.name}: {texture.name} {texture.width}x{texture.height}");
        }

        UnityEngine.Object.Destroy(loader);
        Console.WriteLine($"Plug-in destroyed; its {hung.Length} textures destroyed: {hung.All(texture => texture == null)}");
    }
}
