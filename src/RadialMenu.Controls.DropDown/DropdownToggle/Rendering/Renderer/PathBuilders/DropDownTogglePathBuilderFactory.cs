/*
 * Creates a new DropDownTogglePathBuilder for each request and passes the usage through; the
 * element argument plays no part in choosing the builder.
 */
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;

namespace RadialMenu.Controls.DropDown.DropdownToggle.Rendering.Renderer.PathBuilders
{
    public class DropDownTogglePathBuilderFactory : IPathBuilderFactory<DropdownToggleElement>
    {
        public IPathBuilder GetBuilder(DropdownToggleElement element, PathUsage usage)
        {
            return new DropDownTogglePathBuilder(usage);
        }
    }
}
