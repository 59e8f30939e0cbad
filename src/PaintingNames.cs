/*
 * Decides from renderer and parent names whether an object shows painting artwork, an arctic board
 * or calendar, or a hotel canvas, after normalizing case, separators and clone suffixes. IsArtwork
 * accepts only names that fit a fixed pattern list and rejects any that contain a surface-map
 * word.
 */
using System;
using System.Text.RegularExpressions;

namespace TalbeVio;

/// <summary>Recognises real artwork planes, not procedural fallback planes or normal/roughness maps.</summary>
static class PaintingNames
{
    private static readonly Regex Artwork = new(
        @"^(?:museum painting [hvs] \d+|painting [hvs] .+|child painting \d+|" +
        @"painting teacher\s*\d+|painting wizard class(?: \d+)?|class picture blue|" +
        @"picture frame (?:picture|picture \d+)|hotel painting \d+|painting danish flag)$",
        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
    // Renderer clone/instance names must be removed before their terminal numbers (e.g. "Painting H 9 (0)").
    private static readonly Regex CloneSuffix = new(@"\s*\((?:clone|instance|\d+)\)$",
        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
    /// <summary>
    /// Words are matched whole, so "painting h normal" is rejected while "painting h normalized" is
    /// not.
    /// </summary>
    private static readonly Regex SurfaceMaps = new(
        @"(?:^| )(?:normal|normals|roughness|metallic|occlusion|mask|emission|back|dirt)(?: |$)",
        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
    private static readonly Regex Space = new(@"[\s_\-]+");

    internal static bool IsArtwork(string name)
    {
        string normalized = Normalize(name);
        return Artwork.IsMatch(normalized) && !SurfaceMaps.IsMatch(normalized);
    }
    internal static bool IsArcticBoard(string name) => Normalize(name) == "painting board";
    internal static bool IsArcticCalendar(string name) => Normalize(name) == "painting calendar";
    internal static bool IsHotelCanvas(string renderer, string parent)
    {
        string normalized = Normalize(renderer);
        // Example: renderer "Canvas" under parent "Hotel_Painting 3" qualifies, because the parent
        // normalizes to "hotel painting 3".
        return (normalized == "painting" || normalized == "painting plane" || normalized == "canvas") &&
               Normalize(parent).StartsWith("hotel painting ", StringComparison.Ordinal);
    }

    private static string Normalize(string name)
    {
        // Null becomes empty. The loop strips suffixes until none remain, so "Painting_H-9 (Clone)
        // (0)" becomes "painting_h-9", and collapsing separator runs then gives "painting h 9".
        string normalized = (name ?? "").Trim().ToLowerInvariant();
        string previous;
        do
        {
            previous = normalized;
            normalized = CloneSuffix.Replace(normalized, "");
        }
        while (previous != normalized);
        return Space.Replace(normalized, " ").Trim();
    }
}
