using RadialMenu.Controls.RadialMenu.Models.Settings;

namespace RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces
{
    /// <summary>
    /// An element placed at a position of its own in the menu (e.g. the central circle), drawn with the menu's settings.
    /// </summary>
    public interface IPositionnedElement : IElement, IPosition
    {
        /// <summary>
        /// A single public Config property in an implementing class satisfies this and any
        /// inherited Config.
        /// </summary>
        RadialMenuSettings Config { get; set; }
    }
}
