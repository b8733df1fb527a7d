/*
 * Read-only animation settings: menu item opacities and durations in milliseconds for item
 * animations and for opening and closing submenus.
 */
namespace RadialMenu.Controls.RadialMenu.Models.Settings
{
    public interface IAnimationSettings
    {
        int MenuItemDefaultOpacity { get; }
        int MenuItemMaxOpacity { get; }

        int MenuItemAnimationDurationMs { get; }

        int SubmenuOpenDurationMs { get; }

        int SubmenuCloseDurationMs { get; }
    }
}
