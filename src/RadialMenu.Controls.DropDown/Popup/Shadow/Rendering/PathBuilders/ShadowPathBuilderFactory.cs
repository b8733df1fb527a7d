/*
 * Gives every request a new ShadowPathBuilder. The element argument is unused, and only the usage
 * is passed on.
 */
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.DropDown.Popup.Shadow.Models;

namespace RadialMenu.Controls.DropDown.Popup.Shadow.Rendering.PathBuilders;

internal class ShadowPathBuilderFactory : IPathBuilderFactory<ShadowModel>
{
    public IPathBuilder GetBuilder(ShadowModel element, PathUsage usage)
    {
        return new ShadowPathBuilder(usage);
    }
}
