using System;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

// The engine stand-in keeps the active render target and the live objects in static state, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeVio;

/// <summary>A fresh folder for each test, deleted after it, and the images the tests write into it.</summary>
public abstract class TempFolder : IDisposable
{
    internal static readonly Color Red = new(1, 0, 0, 1), Green = new(0, 1, 0, 1), Blue = new(0, 0, 1, 1);
    protected readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public void Dispose() => Directory.Delete(root, true);

    protected string Write(string relativePath, byte[] bytes)
    {
        string path = Path.Combine(root, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>An image whose upper half is top and lower half bottom.</summary>
    internal static byte[] Image(int width, int height, Color top, Color bottom, bool jpeg = false)
    {
        var data = new byte[width * height * 4];
        for (int i = 0; i < width * height; i++)
        {
            // The encoder takes the top row first.
            Color color = i / width < height / 2 ? top : bottom;
            data[4 * i] = (byte)(color.r * 255);
            data[4 * i + 1] = (byte)(color.g * 255);
            data[4 * i + 2] = (byte)(color.b * 255);
            data[4 * i + 3] = 255;
        }
        using var stream = new MemoryStream();
        if (jpeg) new ImageWriter().WriteJpg(data, width, height, ColorComponents.RedGreenBlueAlpha, stream, 90);
        else new ImageWriter().WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, stream);
        return stream.ToArray();
    }

    internal static Texture2D Texture(byte[] image)
    {
        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false) { name = "game" };
        texture.LoadImage(image, false);
        return texture;
    }
}
