/*
 * Holds animation tuning for the menu, with defaults: item opacity levels, plus durations in
 * milliseconds for item animation and for opening and closing submenus.
 */
namespace RadialMenu.Controls.RadialMenu.Models.Settings;

public class AnimationSettings: IAnimationSettings
{
    #region Properties

    public int MenuItemDefaultOpacity { get; set; } = 150;
    public int MenuItemMaxOpacity { get; set; } = 210;
    public int MenuItemAnimationDurationMs { get; set; } = 300;
    public int SubmenuOpenDurationMs { get; set; } = 300;
    public int SubmenuCloseDurationMs { get; set; } = 200;

    #endregion
}
