/*
 * Keeps the menu's shape, theme, animation and shadow settings in one object, with a lazily
 * created shared Instance. Initialize swaps whole setting groups on that shared instance, and
 * CopyFrom copies values field by field into an existing instance. One static lock guards creating
 * the instance and both kinds of update. After a copy, the theme's level thickness and gap are
 * forced to match the shape group.
 */
using System.Collections.Generic;
using Eto.Drawing;
using RadialMenu.Settings;

namespace RadialMenu.Controls.RadialMenu.Models.Settings;

public class RadialMenuSettings
{
    #region Fields

    /// <summary>
    /// Static, so it is shared by every instance: creating Instance, Initialize and CopyFrom on any
    /// object all serialise on this one lock.
    /// </summary>
    private static readonly object _Lock = new object();
    private static RadialMenuSettings? _Instance;

    #endregion

    #region Properties

    public ShapeSettings Shape { get; set; }
    public ThemeSettings Theme { get; set; }
    public AnimationSettings Animation { get; set; }
    public ShadowSettings Shadow { get; set; }

    /// <summary>
    /// Double-checked creation. The unlocked null test avoids taking the lock on every read once
    /// the instance exists. The second test inside the lock stops two threads that both saw null
    /// from each creating an instance.
    /// </summary>
    public static RadialMenuSettings Instance
    {
        get
        {
            if (_Instance == null)
            {
                lock (_Lock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new RadialMenuSettings();
                    }
                }
            }

            return _Instance;
        }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Public, so callers can build separate instances besides Instance. Each one starts with fresh
    /// default groups, so no group is null after construction.
    /// </summary>
    public RadialMenuSettings()
    {
        Shape = new ShapeSettings();
        Theme = new ThemeSettings();
        Animation = new AnimationSettings();
        Shadow = new ShadowSettings();
    }

    #endregion

    #region Methods - Static

    /// <summary>
    /// Initializes the static settings instance with provided configuration objects.
    /// </summary>
    public static void Initialize(
        ShapeSettings? shape = null,
        ThemeSettings? theme = null,
        AnimationSettings? animation = null)
    {
        // Reading Instance here creates the shared object if needed, before this method takes the
        // lock for itself.
        var settings = Instance;

        lock (_Lock)
        {
            // A null argument leaves the existing group in place. A non-null group is stored by
            // reference, so later edits to the caller's object show through the shared settings.
            if (shape != null)
            {
                settings.Shape = shape;
            }

            if (theme != null)
            {
                settings.Theme = theme;
            }

            if (animation != null)
            {
                settings.Animation = animation;
            }
        }
    }

    #endregion

    #region Methods - Instance

    /// <summary>
    /// Copies all setting values from another RadialMenuSettings instance into this one.
    /// </summary>
    /// <param name="source">The settings instance to copy from.</param>
    public void CopyFrom(RadialMenuSettings source)
    {
        // A null source returns without changing anything.
        if (source == null)
        {
            return;
        }

        // This instance's existing group objects are changed in place rather than replaced, so
        // code already holding Shape, Theme or Animation sees the new values.
        lock (_Lock)
        {
            // Copy Shape settings
            if (source.Shape != null)
            {
                Shape.MaxSubmenuLevels = source.Shape.MaxSubmenuLevels;
                // A new dictionary is built from the source's entries, so later edits to either
                // instance's level-to-item-count map do not reach the other.
                Shape.MenuItemCount = new Dictionary<int, int>(source.Shape.MenuItemCount);
                Shape.CenterRadius = source.Shape.CenterRadius;
                Shape.LevelThickness = source.Shape.LevelThickness;
                Shape.LevelGap = source.Shape.LevelGap;
                Shape.MenuItemLinearGap = source.Shape.MenuItemLinearGap;
                Shape.MenuItemCornerRadius = source.Shape.MenuItemCornerRadius;
            }

            // Copy Theme settings
            if (source.Theme != null)
            {
                Theme.CentralCircleOpacity = source.Theme.CentralCircleOpacity;
                Theme.CentralCircleTextSize = source.Theme.CentralCircleTextSize;
                Theme.MenuItemNormalColor = source.Theme.MenuItemNormalColor;
                Theme.MenuItemHoverColor = source.Theme.MenuItemHoverColor;
                Theme.CentralCircleColor = source.Theme.CentralCircleColor;
                Theme.MenuItemTextColor = source.Theme.MenuItemTextColor;
                Theme.EnableAdaptiveIconContrast = source.Theme.EnableAdaptiveIconContrast;
                Theme.MenuItemDefaultOpacity = source.Theme.MenuItemDefaultOpacity;
                Theme.MenuItemMaxOpacity = source.Theme.MenuItemMaxOpacity;
                Theme.MenuItemLinearGap = source.Theme.MenuItemLinearGap;
                Theme.LevelGap = source.Theme.LevelGap;
                Theme.MenuItemTextSize = source.Theme.MenuItemTextSize;
                Theme.DragDropIconSize = source.Theme.DragDropIconSize;
                Theme.SegmentIconSize = source.Theme.SegmentIconSize;
                Theme.DragMouseIconSize = source.Theme.DragMouseIconSize;
            }

            // Copy Animation settings
            if (source.Animation != null)
            {
                Animation.MenuItemDefaultOpacity = source.Animation.MenuItemDefaultOpacity;
                Animation.MenuItemMaxOpacity = source.Animation.MenuItemMaxOpacity;
                Animation.MenuItemAnimationDurationMs = source.Animation.MenuItemAnimationDurationMs;
                Animation.SubmenuOpenDurationMs = source.Animation.SubmenuOpenDurationMs;
                Animation.SubmenuCloseDurationMs = source.Animation.SubmenuCloseDurationMs;
            }

            // Sync synced fields
            Theme.LevelThickness = Shape.LevelThickness;
            // This overrides the Theme.LevelGap copied from the source theme above, so the result
            // always carries the shape group's gap.
            Theme.LevelGap = Shape.LevelGap;
        }
    }

    #endregion
}
