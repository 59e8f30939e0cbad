/*
 * Collects PNG and JPEG files from folders named CustomPaintings and loads each distinct file
 * content once as a mipmapped texture whose longer side is capped at 1024 pixels. Pictures are
 * handed out in shuffled no-repeat order through PaintingDeck. Pick returns a picture as it is,
 * while the board and calendar variants draw one picture and paint it over a rectangle of a copied
 * background texture. Those composites are cached per background, picture and area. ResetUsage
 * sizes the deck from the image count at that moment, so it must run after the last Add and before
 * any Pick. Dispose destroys the stored images and composites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace TalbeVio;

/// <summary>A deduplicated play set of custom paintings.</summary>
sealed class PaintingLibrary : IDisposable
{
    private const int MaxSide = 1024;
    private const long MaxFileBytes = 32L * 1024 * 1024;

    private sealed class Image
    {
        internal readonly string Hash;
        internal readonly Texture2D Texture;
        internal Image(string hash, Texture2D texture) { Hash = hash; Texture = texture; }
    }

    private readonly List<Image> images = new();
    private readonly PaintingDeck deck = new();
    private readonly Dictionary<(Texture Background, Texture2D Artwork, RectInt Area), Texture2D> composites = new();
    internal int Count => images.Count;

    internal static IEnumerable<string> FindFiles(string root)
    {
        // A missing root yields nothing rather than throwing.
        if (!Directory.Exists(root)) yield break;
        // Every directory at any depth under root is tested by its own name, case-insensitively,
        // and matching folders are then searched recursively for image files.
        var folders = Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories)
                               .Where(folder => Path.GetFileName(folder)
                                                   .Equals("CustomPaintings", StringComparison.OrdinalIgnoreCase));
        foreach (string folder in folders)
            foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension is ".png" or ".jpg" or ".jpeg") yield return file;
            }
    }

    internal bool Add(string path)
    {
        var info = new FileInfo(path);
        // Empty files and files over 32 MiB are rejected before any bytes are read.
        if (!info.Exists || info.Length <= 0L || info.Length > MaxFileBytes) return false;

        byte[] bytes = File.ReadAllBytes(path);
        using SHA256 sha = SHA256.Create();
        // The key is the SHA-256 digest written as dash-separated hex pairs, so identical bytes
        // under different paths produce the same key.
        string hash = BitConverter.ToString(sha.ComputeHash(bytes));
        // Returning true reports the file as usable even though no second texture is created for
        // it.
        if (images.Exists(image => image.Hash == hash)) return true; // same file contents under another name

        // LoadImage resizes the texture to the decoded image, so the initial 2x2 size does not
        // matter; its true argument marks the texture no longer readable.
        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, true);
        if (!ImageConversion.LoadImage(texture, bytes, true))
        {
            UnityEngine.Object.Destroy(texture);
            return false;
        }

        try
        {
            // Example: a 3000x2000 image exceeds 1024 and is replaced by a 1024x683 copy, and the
            // original is destroyed only once that copy exists.
            if (Mathf.Max(texture.width, texture.height) > MaxSide)
            {
                Texture2D resized = Resize(texture);
                UnityEngine.Object.Destroy(texture);
                texture = resized;
            }

            texture.name = "TalbeVio " + hash.Substring(0, 8);
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Trilinear;
            texture.anisoLevel = 4;
            images.Add(new Image(hash, texture));
            return true;
        }
        catch
        {
            // Any failure after a successful load destroys the texture before rethrowing, so it
            // does not leak.
            UnityEngine.Object.Destroy(texture);
            throw;
        }
    }

    /// <summary>Returns a copy scaled down so that its longer side is MaxSide.</summary>
    private static Texture2D Resize(Texture2D input)
    {
        float scale = MaxSide / (float)Mathf.Max(input.width, input.height);
        // Each side is kept at least 1, so a very thin image cannot round to a zero width or
        // height.
        int width = Mathf.Max(1, Mathf.RoundToInt(input.width * scale));
        int height = Mathf.Max(1, Mathf.RoundToInt(input.height * scale));
        var target = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
        RenderTexture previousActive = RenderTexture.active;
        Texture2D result = null;
        try
        {
            // Blit scales the input into the smaller render texture. ReadPixels copies from
            // whichever render texture is active, so the target is made active here and the
            // previous one is restored in finally.
            Graphics.Blit(input, target);
            RenderTexture.active = target;
            result = new Texture2D(width, height, TextureFormat.RGBA32, true);
            result.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            // Builds mipmaps and drops the CPU-side copy, so the result cannot be read back
            // afterwards.
            result.Apply(true, true);
            return result;
        }
        catch
        {
            if (result != null) UnityEngine.Object.Destroy(result);
            throw;
        }
        finally
        {
            RenderTexture.active = previousActive;
            RenderTexture.ReleaseTemporary(target);
        }
    }

    /// <summary>
    /// Images added after this call are not drawn until it runs again, and Pick needs Count above
    /// zero.
    /// </summary>
    internal void ResetUsage() => deck.Reset(images.Count);

    internal Texture2D Pick() => images[deck.Draw()].Texture;

    /// <summary>The board texture includes border decoration, so only the inner artwork window is replaced.</summary>
    internal Texture2D PickForArcticBoard(Texture frame)
    {
        int width = frame.width;
        int height = frame.height;
        // For a 1024x960 frame the insets are 28 and 45, which gives an area at x 28, y 45 that is
        // 968 wide and 870 high.
        int horizontalInset = Mathf.RoundToInt(width * (28f / 1024f));
        int verticalInset = Mathf.RoundToInt(height * (45f / 960f));
        var area = new RectInt(horizontalInset, verticalInset,
                               width - 2 * horizontalInset, height - 2 * verticalInset);
        return ReplacePhoto(frame, area);
    }

    /// <summary>The calendar photo is the lower 48.4% of the poster; the illustrated upper area is left untouched.</summary>
    internal Texture2D PickForArcticCalendar(Texture calendar)
    {
        return ReplacePhoto(calendar, ArcticCalendarPhoto(calendar.width, calendar.height));
    }

    internal static RectInt ArcticCalendarPhoto(int width, int height)
    {
        // For a 384-pixel poster the photo is rows 0 to 185, since Unity counts rows from the
        // bottom; at least one row is always kept.
        int photoHeight = Mathf.Max(1, Mathf.FloorToInt(height * (186f / 384f)));
        return new RectInt(0, 0, width, photoHeight);
    }

    private Texture2D ReplacePhoto(Texture background, RectInt area)
    {
        // A picture is drawn from the deck even when the composite is already cached, so repeated
        // calls still advance the play order.
        Texture2D artwork = Pick();
        var key = (background, artwork, area);
        if (composites.TryGetValue(key, out Texture2D cached)) return cached;

        int width = background.width;
        int height = background.height;
        Texture2D result = null;

        // Scales source to the region size in a temporary render texture and copies it into result
        // at (x, y), so result must already be assigned when this is called.
        void BlitInto(Texture source, int regionWidth, int regionHeight, int x, int y)
        {
            RenderTexture target = RenderTexture.GetTemporary(regionWidth, regionHeight, 0,
                RenderTextureFormat.ARGB32);
            RenderTexture previousActive = RenderTexture.active;
            try
            {
                Graphics.Blit(source, target);
                RenderTexture.active = target;
                result.ReadPixels(new Rect(0, 0, regionWidth, regionHeight), x, y, false);
            }
            finally
            {
                RenderTexture.active = previousActive;
                RenderTexture.ReleaseTemporary(target);
            }
        }

        try
        {
            result = new Texture2D(width, height, TextureFormat.RGBA32, true)
            {
                name = artwork.name + " " + background.name
            };
            result.wrapMode = TextureWrapMode.Clamp;
            result.filterMode = FilterMode.Trilinear;
            result.anisoLevel = 4;

            // The background is copied first at full size, then the artwork is stretched over the
            // area without keeping its aspect ratio.
            BlitInto(background, width, height, 0, 0);
            BlitInto(artwork, area.width, area.height, area.x, area.y);
            result.Apply(true, true);
            // A cached composite is destroyed only by Dispose.
            composites.Add(key, result);
            return result;
        }
        catch
        {
            if (result != null) UnityEngine.Object.Destroy(result);
            throw;
        }
    }

    public void Dispose()
    {
        // Composites are separate textures from the images, so both collections are destroyed.
        foreach (Texture2D texture in composites.Values) UnityEngine.Object.Destroy(texture);
        composites.Clear();
        foreach (Image image in images) UnityEngine.Object.Destroy(image.Texture);
        images.Clear();
    }
}
