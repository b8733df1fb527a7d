/*
 * Serializable sections of the application settings. The property initializers are the values a
 * new instance starts with, and the mapping code uses such new instances when a settings section
 * is null. Shape, theme and animation use zero for most numbers. General and shadow carry explicit
 * defaults.
 */
using System.Collections.Generic;

namespace RadialMenu.Application.Serialization.Models;

public class SerializableShapeConfig
{
    public int MaxLevels { get; set; }
    /// <summary>
    /// Its keys and values are copied one-to-one into the shape's MenuItemCount.
    /// </summary>
    public Dictionary<int, int> SegmentCount { get; set; } = new();
    public int CenterRadius { get; set; }
    public int LevelThickness { get; set; }
    public int LevelGap { get; set; }
    /// <summary>
    /// Nullable so that a null value on load leaves the radial menu defaults in place.
    /// </summary>
    public float? MenuItemLinearGap { get; set; }
    public float? MenuItemCornerRadius { get; set; }
}

public class SerializableThemeConfig
{
    public int CentralCircleOpacity { get; set; }
    public int CentralCircleTextSize { get; set; }
    /// <summary>
    /// Color strings in "#AARRGGBB" or "RRGGBB" form. A null or unparseable value loads as black.
    /// </summary>
    public string? NormalSegmentColor { get; set; }
    public string? HoverSegmentColor { get; set; }
    public string? CentralCircleColor { get; set; }
    public string? TextColor { get; set; }
    public bool EnableAdaptiveIconContrast { get; set; } = true;
    public int SegmentTextSize { get; set; }
    /// <summary>
    /// A null size keeps the theme's existing size on load.
    /// </summary>
    public SerializableSize DragDropIconSize { get; set; } = new();
    public SerializableSize SegmentIconSize { get; set; } = new();
    public SerializableSize DragMouseIconSize { get; set; } = new();
}

public class SerializableSize
{
    public int Width { get; set; }
    public int Height { get; set; }
}

public class SerializableAnimationConfig
{
    public int DefaultSegmentOpacity { get; set; }
    public int MaxSegmentOpacity { get; set; }
    public int SegmentAnimationDurationMs { get; set; }
    public int LevelOpenDurationMs { get; set; }
    public int LevelCloseDurationMs { get; set; }
}

public class SerializableGeneralConfig
{
    public bool AskBeforeDeleting { get; set; } = true;
    public bool CloseMenuAfterCommand { get; set; } = true;
    public bool OpenMenuAtLastKnownPosition { get; set; } = false;
    /// <summary>
    /// Empty by default. Both directions pass these values through the
    /// RhinoMenuLaunchTriggerOptions normalizers.
    /// </summary>
    public string RhinoMenuLaunchModifierKeys { get; set; } = string.Empty;
    public string RhinoMenuLaunchMouseButton { get; set; } = string.Empty;
}

public class SerializableShadowConfig
{
    public bool Enabled { get; set; } = true;
    public float OffsetX { get; set; } = 6f;
    public float OffsetY { get; set; } = 8f;
    public float SigmaX { get; set; } = 10f;
    public float SigmaY { get; set; } = 10f;
    /// <summary>
    /// A byte, so the value is limited to 0–255.
    /// </summary>
    public byte Opacity { get; set; } = 120;
}
