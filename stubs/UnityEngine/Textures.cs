// Stand-in for Unity's engine, not Unity itself: textures hold their RGBA pixels in memory, row 0
// being the bottom row, so that TalbeVio runs and is tested outside the game. The game's own
// UnityEngine assembly replaces it.
using System;
using StbImageSharp;

namespace UnityEngine;

public enum TextureFormat { RGBA32 = 4 }
public enum RenderTextureFormat { ARGB32 = 0 }
public enum TextureWrapMode { Repeat, Clamp }
public enum FilterMode { Point, Bilinear, Trilinear }

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public struct Rect
{
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }
}

// A struct's default equality compares its fields, so equal rectangles make equal keys.
public struct RectInt
{
    public RectInt(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public int x { get; set; }
    public int y { get; set; }
    public int width { get; set; }
    public int height { get; set; }
}

public static class Mathf
{
    public static int Max(int a, int b) => Math.Max(a, b);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
}

public class Texture : Object
{
    // Four bytes a pixel, RGBA, rows from the bottom up.
    internal byte[] pixels = Array.Empty<byte>();
    public int width { get; private set; }
    public int height { get; private set; }
    public TextureWrapMode wrapMode { get; set; }
    public FilterMode filterMode { get; set; }
    public int anisoLevel { get; set; }

    internal void SetSize(int width, int height)
    {
        this.width = width;
        this.height = height;
        pixels = new byte[width * height * 4];
    }
}

public sealed class Texture2D : Texture
{
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => SetSize(width, height);

    public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
    {
        RenderTexture from = RenderTexture.active;
        int rowBytes = (int)source.width * 4;
        for (int row = 0; row < (int)source.height; row++)
            Array.Copy(from.pixels, (((int)source.y + row) * from.width + (int)source.x) * 4,
                       pixels, ((destY + row) * width + destX) * 4, rowBytes);
    }

    // The pixels live in memory only, so there is nothing to upload.
    public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

    public Color GetPixel(int x, int y)
    {
        int i = (y * width + x) * 4;
        return new Color(pixels[i] / 255f, pixels[i + 1] / 255f, pixels[i + 2] / 255f, pixels[i + 3] / 255f);
    }
}

public sealed class RenderTexture : Texture
{
    public static RenderTexture active { get; set; }

    public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
    {
        var texture = new RenderTexture();
        texture.SetSize(width, height);
        return texture;
    }

    public static void ReleaseTemporary(RenderTexture temp) => Destroy(temp);
}

public static class Graphics
{
    /// <summary>Scales the whole source into dest, bilinear between texel centres, clamped at the edges.</summary>
    public static void Blit(Texture source, RenderTexture dest)
    {
        for (int y = 0; y < dest.height; y++)
        {
            float v = Math.Clamp((y + 0.5f) * source.height / dest.height - 0.5f, 0, source.height - 1);
            int y0 = (int)v, y1 = Math.Min(y0 + 1, source.height - 1);
            for (int x = 0; x < dest.width; x++)
            {
                float u = Math.Clamp((x + 0.5f) * source.width / dest.width - 0.5f, 0, source.width - 1);
                int x0 = (int)u, x1 = Math.Min(x0 + 1, source.width - 1);
                for (int c = 0; c < 4; c++)
                {
                    float Texel(int tx, int ty) => source.pixels[(ty * source.width + tx) * 4 + c];
                    float bottom = Texel(x0, y0) + (Texel(x1, y0) - Texel(x0, y0)) * (u - x0);
                    float top = Texel(x0, y1) + (Texel(x1, y1) - Texel(x0, y1)) * (u - x0);
                    dest.pixels[(y * dest.width + x) * 4 + c] = (byte)(bottom + (top - bottom) * (v - y0) + 0.5f);
                }
            }
        }
    }
}

public static class ImageConversion
{
    /// <summary>Decodes PNG or JPEG bytes into tex, resizing it; false when they cannot be decoded.</summary>
    public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
    {
        ImageResult image;
        try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
        catch (Exception) { return false; }

        tex.SetSize(image.Width, image.Height);
        int rowBytes = image.Width * 4;
        // The decoder gives the top row first; Unity keeps the bottom row first.
        for (int row = 0; row < image.Height; row++)
            Array.Copy(image.Data, row * rowBytes, tex.pixels, (image.Height - 1 - row) * rowBytes, rowBytes);
        return true;
    }
}
