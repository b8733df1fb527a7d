/*
 * Converts the app's runtime settings to plain serializable objects and back. Saving starts from
 * an ApplicationSettings. It reads shape, theme and animation from the radial menu settings and
 * general and shadow from the app settings, and writes colors as "#AARRGGBB" strings. Loading runs
 * in the reverse order: ToRadialMenuSettings builds the radial menu part, then
 * ToApplicationSettings copies the general and shadow sections on top. A section that is null on
 * load is skipped, so the matching part of the freshly constructed settings object keeps the
 * values it started with.
 */
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Models;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Settings;
using RadialMenu.Utilities.Loggers;
using Eto.Drawing;
using System;
using System.Collections.Generic;

namespace RadialMenu.Application.Serialization.Extensions;

public static class AppSettingsMappingExtensions
{
    /// <summary>
    /// A null argument is replaced by a new ApplicationSettings, so the result is never null.
    /// </summary>
    public static SerializableApplicationSettings ToSerializable(this ApplicationSettings? applicationSettings)
    {
        var appSettings = applicationSettings ?? new ApplicationSettings();
        // The sync runs before the radial menu settings are read below, so the shape, theme and
        // animation sections reflect its outcome.
        appSettings.SyncShadowToRadialMenuSettings();

        // When the app settings carry no radial menu settings, the shared
        // RadialMenuSettings.Instance is used.
        var source = appSettings.RadialMenuSettings ?? RadialMenuSettings.Instance;
        return new SerializableApplicationSettings
        {
            Shape = ToSerializable(source.Shape),
            Theme = ToSerializable(source.Theme),
            Animation = ToSerializable(source.Animation),
            General = appSettings.General?.ToSerializable() ?? new SerializableGeneralConfig(),
            Shadow = appSettings.Shadow?.ToSerializable() ?? new SerializableShadowConfig()
        };
    }

    /// <summary>
    /// The segment-count dictionary is copied, not shared, so later edits to the shape and to the
    /// serialized form don't affect each other.
    /// </summary>
    public static SerializableShapeConfig ToSerializable(this ShapeSettings shape)
    {
        return new SerializableShapeConfig
        {
            MaxLevels = shape.MaxSubmenuLevels,
            SegmentCount = new Dictionary<int, int>(shape.MenuItemCount),
            CenterRadius = shape.CenterRadius,
            LevelThickness = shape.LevelThickness,
            LevelGap = shape.LevelGap,
            MenuItemLinearGap = shape.MenuItemLinearGap,
            MenuItemCornerRadius = shape.MenuItemCornerRadius
        };
    }

    /// <summary>
    /// The four colors pass through ColorToHex, and the three icon sizes pass through the Size
    /// overload below.
    /// </summary>
    public static SerializableThemeConfig ToSerializable(this ThemeSettings theme)
    {
        return new SerializableThemeConfig
        {
            CentralCircleOpacity = theme.CentralCircleOpacity,
            CentralCircleTextSize = theme.CentralCircleTextSize,
            NormalSegmentColor = ColorToHex(theme.MenuItemNormalColor),
            HoverSegmentColor = ColorToHex(theme.MenuItemHoverColor),
            CentralCircleColor = ColorToHex(theme.CentralCircleColor),
            TextColor = ColorToHex(theme.MenuItemTextColor),
            EnableAdaptiveIconContrast = theme.EnableAdaptiveIconContrast,
            SegmentTextSize = theme.MenuItemTextSize,
            DragDropIconSize = ToSerializable(theme.DragDropIconSize),
            SegmentIconSize = ToSerializable(theme.SegmentIconSize),
            DragMouseIconSize = ToSerializable(theme.DragMouseIconSize)
        };
    }

    public static SerializableSize ToSerializable(this Size size)
    {
        return new SerializableSize
        {
            Width = size.Width,
            Height = size.Height
        };
    }

    /// <summary>
    /// Only the names change here: MenuItem and Submenu become Segment and Level, and every value
    /// is copied as is.
    /// </summary>
    public static SerializableAnimationConfig ToSerializable(this AnimationSettings animation)
    {
        return new SerializableAnimationConfig
        {
            DefaultSegmentOpacity = animation.MenuItemDefaultOpacity,
            MaxSegmentOpacity = animation.MenuItemMaxOpacity,
            SegmentAnimationDurationMs = animation.MenuItemAnimationDurationMs,
            LevelOpenDurationMs = animation.SubmenuOpenDurationMs,
            LevelCloseDurationMs = animation.SubmenuCloseDurationMs
        };
    }

    /// <summary>
    /// The launch modifier keys and mouse button go through the same Normalize calls here and in
    /// ToApplicationSettings, so saving and loading store the same form of these values.
    /// </summary>
    public static SerializableGeneralConfig ToSerializable(this GeneralSettings general)
    {
        return new SerializableGeneralConfig
        {
            AskBeforeDeleting = general.AskBeforeDeleting,
            CloseMenuAfterCommand = general.CloseMenuAfterCommand,
            OpenMenuAtLastKnownPosition = general.OpenMenuAtLastKnownPosition,
            RhinoMenuLaunchModifierKeys = RhinoMenuLaunchTriggerOptions.NormalizeModifierKeys(general.RhinoMenuLaunchModifierKeys),
            RhinoMenuLaunchMouseButton = RhinoMenuLaunchTriggerOptions.NormalizeMouseButton(general.RhinoMenuLaunchMouseButton)
        };
    }

    public static SerializableShadowConfig ToSerializable(this ShadowSettings shadow)
    {
        return new SerializableShadowConfig
        {
            Enabled = shadow.Enabled,
            OffsetX = shadow.OffsetX,
            OffsetY = shadow.OffsetY,
            SigmaX = shadow.SigmaX,
            SigmaY = shadow.SigmaY,
            Opacity = shadow.Opacity
        };
    }

    /// <summary>
    /// Starts from a new RadialMenuSettings and overwrites only the sections that are present.
    /// </summary>
    public static RadialMenuSettings ToRadialMenuSettings(this SerializableApplicationSettings serializable)
    {
        var settings = new RadialMenuSettings();

        if (serializable.Shape is not null)
        {
            settings.Shape.MaxSubmenuLevels = serializable.Shape.MaxLevels;
            settings.Shape.MenuItemCount = new Dictionary<int, int>(serializable.Shape.SegmentCount);
            settings.Shape.CenterRadius = serializable.Shape.CenterRadius;
            settings.Shape.LevelThickness = serializable.Shape.LevelThickness;
            settings.Shape.LevelGap = serializable.Shape.LevelGap;

            // These two values are nullable, so a serialized shape without them keeps the
            // RadialMenuSettings values.
            if (serializable.Shape.MenuItemLinearGap.HasValue)
                settings.Shape.MenuItemLinearGap = serializable.Shape.MenuItemLinearGap.Value;
            if (serializable.Shape.MenuItemCornerRadius.HasValue)
                settings.Shape.MenuItemCornerRadius = serializable.Shape.MenuItemCornerRadius.Value;
        }

        if (serializable.Theme is not null)
        {
            settings.Theme.CentralCircleOpacity = serializable.Theme.CentralCircleOpacity;
            settings.Theme.CentralCircleTextSize = serializable.Theme.CentralCircleTextSize;
            // HexToColor turns a null or empty string into black, so a missing color loads as
            // black and does not throw.
            settings.Theme.MenuItemNormalColor = HexToColor(serializable.Theme.NormalSegmentColor!);
            settings.Theme.MenuItemHoverColor = HexToColor(serializable.Theme.HoverSegmentColor!);
            settings.Theme.CentralCircleColor = HexToColor(serializable.Theme.CentralCircleColor!);
            settings.Theme.MenuItemTextColor = HexToColor(serializable.Theme.TextColor!);
            settings.Theme.EnableAdaptiveIconContrast = serializable.Theme.EnableAdaptiveIconContrast;

            settings.Theme.MenuItemTextSize = serializable.Theme.SegmentTextSize;
            // A null size keeps the size the new theme already has.
            settings.Theme.DragDropIconSize = serializable.Theme.DragDropIconSize?.ToSize() ?? settings.Theme.DragDropIconSize;
            settings.Theme.SegmentIconSize = serializable.Theme.SegmentIconSize?.ToSize() ?? settings.Theme.SegmentIconSize;
            settings.Theme.DragMouseIconSize = serializable.Theme.DragMouseIconSize?.ToSize() ?? settings.Theme.DragMouseIconSize;
        }

        if (serializable.Animation is not null)
        {
            settings.Animation.MenuItemDefaultOpacity = serializable.Animation.DefaultSegmentOpacity;
            settings.Animation.MenuItemMaxOpacity = serializable.Animation.MaxSegmentOpacity;
            settings.Animation.MenuItemAnimationDurationMs = serializable.Animation.SegmentAnimationDurationMs;
            settings.Animation.SubmenuOpenDurationMs = serializable.Animation.LevelOpenDurationMs;
            settings.Animation.SubmenuCloseDurationMs = serializable.Animation.LevelCloseDurationMs;
        }

        // These copies run even when the Animation or Shape section was null. In that case the
        // theme takes the default values. For example, a loaded DefaultSegmentOpacity of 40 ends
        // up as 40 in both Animation and Theme.
        settings.Theme.MenuItemDefaultOpacity = settings.Animation.MenuItemDefaultOpacity;
        settings.Theme.MenuItemMaxOpacity = settings.Animation.MenuItemMaxOpacity;
        settings.Theme.MenuItemLinearGap = settings.Shape.MenuItemLinearGap;
        settings.Theme.LevelThickness = settings.Shape.LevelThickness;
        settings.Theme.LevelGap = settings.Shape.LevelGap;

        return settings;
    }

    public static ApplicationSettings ToApplicationSettings(this SerializableApplicationSettings serializable)
    {
        // The radial menu settings are built first, so the general and shadow values are layered
        // onto an already complete object.
        var appSettings = new ApplicationSettings
        {
            RadialMenuSettings = serializable.ToRadialMenuSettings()
        };

        if (serializable.General is not null)
        {
            appSettings.General.AskBeforeDeleting = serializable.General.AskBeforeDeleting;
            appSettings.General.CloseMenuAfterCommand = serializable.General.CloseMenuAfterCommand;
            appSettings.General.OpenMenuAtLastKnownPosition = serializable.General.OpenMenuAtLastKnownPosition;
            appSettings.General.RhinoMenuLaunchModifierKeys = RhinoMenuLaunchTriggerOptions.NormalizeModifierKeys(serializable.General.RhinoMenuLaunchModifierKeys);
            appSettings.General.RhinoMenuLaunchMouseButton = RhinoMenuLaunchTriggerOptions.NormalizeMouseButton(serializable.General.RhinoMenuLaunchMouseButton);
        }

        if (serializable.Shadow is not null)
        {
            appSettings.Shadow.Enabled = serializable.Shadow.Enabled;
            appSettings.Shadow.OffsetX = serializable.Shadow.OffsetX;
            appSettings.Shadow.OffsetY = serializable.Shadow.OffsetY;
            appSettings.Shadow.SigmaX = serializable.Shadow.SigmaX;
            appSettings.Shadow.SigmaY = serializable.Shadow.SigmaY;
            appSettings.Shadow.Opacity = serializable.Shadow.Opacity;
        }

        // Runs only after the shadow section has been copied, so the sync works from the loaded
        // shadow values.
        appSettings.SyncShadowToRadialMenuSettings();

        return appSettings;
    }

    public static Size ToSize(this SerializableSize serializable)
    {
        return new Size(serializable.Width, serializable.Height);
    }

    /// <summary>
    /// ToArgb is written as eight uppercase hex digits. For example, opaque red (0xFFFF0000)
    /// becomes "#FFFF0000".
    /// </summary>
    private static string ColorToHex(Color color)
    {
        return $"#{color.ToArgb():X8}";
    }

    /// <summary>
    /// A leading '#' is optional. Eight digits are read as AARRGGBB, six digits as RRGGBB made
    /// fully opaque, and any other length returns black. Digits that fail to parse throw inside the
    /// try, which logs the string without its '#' and returns black.
    /// </summary>
    private static Color HexToColor(string hex)
    {
        if (string.IsNullOrEmpty(hex))
            return Colors.Black;

        try
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 8)
            {
                var argb = Convert.ToUInt32(hex, 16);
                // In the default unchecked context this cast keeps the bits. Values above
                // int.MaxValue become negative, which matches what ToArgb produces.
                return Color.FromArgb((int)argb);
            }
            else if (hex.Length == 6)
            {
                var rgb = Convert.ToUInt32(hex, 16);
                // Setting the top byte forces alpha to 255. For example, "00FF00" becomes
                // 0xFF00FF00, which is opaque green.
                return Color.FromArgb((int)(0xFF000000 | rgb));
            }
        }
        catch
        {
            LoggersManager.GetLogger(LoggerType.Application).Warn($"Invalid color hex string: {hex}");
        }

        return Colors.Black;
    }
}
