/*
 * Groups the shape, theme and animation settings as get-only properties, without the shadow group
 * that RadialMenuSettings carries.
 */
namespace RadialMenu.Controls.RadialMenu.Models.Settings;

public class IRadialMenuSettings
{
    #region Properties

    public ShapeSettings Shape { get; }
    public ThemeSettings Theme { get; }
    public AnimationSettings Animation { get; }

    #endregion
}
