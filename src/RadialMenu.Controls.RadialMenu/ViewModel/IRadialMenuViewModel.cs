using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;

namespace RadialMenu.Controls.RadialMenu.ViewModel
{
    /// <summary>
    /// The radial menu's view model as its mouse handler and renderer see it: the provider of its elements' paths and hit tests.
    /// </summary>
    public interface IRadialMenuViewModel : IPathBuilderCacheService<IUIElement>
    {
    }
}
