/*
 * A fixed palette of fully opaque Eto colours, each with alpha 255 as its last argument, used as
 * theme defaults. ThemeSettings uses DarkGrey for normal items, Yellow for hover, LightGrey for
 * the central circle and White for item text.
 */
using Eto.Drawing;

namespace RadialMenu.Controls.RadialMenu.Models.Settings;

#nullable enable

public static class CustomDefaultColors
{
    // --- Blues ---
    public static readonly Color Blue = Color.FromArgb(0, 0, 255, 255); // Pure Blue
    public static readonly Color DarkBlue = Color.FromArgb(0, 0, 139, 255); // Dark Blue

    // --- Greys ---
    public static readonly Color LightGrey = Color.FromArgb(211, 211, 211, 255); // Light Grey
    public static readonly Color Grey = Color.FromArgb(128, 128, 128, 255); // Grey
    public static readonly Color MediumGrey = Color.FromArgb(169, 169, 169, 255); // Medium Grey
    public static readonly Color DarkGrey = Color.FromArgb(169, 169, 169, 255); // Dark Grey

    // --- Miscellaneous ---
    public static readonly Color White = Color.FromArgb(255, 255, 255, 255); // White
    public static readonly Color Yellow = Color.FromArgb(255, 255, 0, 255); // Yellow
    public static readonly Color Black = Color.FromArgb(0, 0, 0, 255); // Black
}
