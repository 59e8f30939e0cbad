using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalbeVio;

/// <summary>The BepInEx entry point: loads the paintings once and hangs them in every level loaded.</summary>
[BepInPlugin("talbevio", "TalbeVio", "1.0.0")]
sealed class Plugin : BaseUnityPlugin
{
    private readonly PaintingLibrary library = new();

    private void Awake()
    {
        foreach (string file in PaintingLibrary.FindFiles(Paths.PluginPath)) library.Add(file);
        library.ResetUsage();
        Logger.LogInfo($"Loaded {library.Count} custom paintings");
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Pick throws on an empty library; the game's own art stays then.
        if (library.Count == 0) return;
        foreach (Renderer renderer in FindObjectsOfType<Renderer>())
        {
            string name = renderer.name;
            // renderer.material is touched only for paintings, since Unity copies it on first use.
            if (PaintingNames.IsArcticBoard(name))
                renderer.material.mainTexture = library.PickForArcticBoard(renderer.material.mainTexture);
            else if (PaintingNames.IsArcticCalendar(name))
                renderer.material.mainTexture = library.PickForArcticCalendar(renderer.material.mainTexture);
            else if (PaintingNames.IsArtwork(name) || PaintingNames.IsHotelCanvas(name, renderer.transform.parent?.name))
                renderer.material.mainTexture = library.Pick();
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        library.Dispose();
    }
}
