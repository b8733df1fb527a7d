/*
 * Builds the toggle's outline as a rounded rectangle at the origin, using the same scaled width,
 * height and corner radius as the drawer's fill, so shadows and hit tests line up with the painted
 * shape.
 */
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.DropDown.DropdownToggle.Models;
using SkiaSharp;

namespace RadialMenu.Controls.DropDown.DropdownToggle.Rendering.Renderer.PathBuilders
{
    internal class DropDownTogglePathBuilder(PathUsage usage) : PathBuilder<DropdownToggleElement>(usage)
    {
        protected override object ComputeCacheKey()
        {
            // The key is the tuple of unscaled width, height and corner radius, which are the
            // element values the path depends on.
            return (Element.Width, Element.Height, Element.DropdownTheme.Toggle.CornerRadius);
        }

        protected override SKPath BuildPathCore()
        {
            RadialMenu.Utilities.Loggers.LoggersManager.GetLogger(RadialMenu.Utilities.Loggers.LoggerType.INFO).Debug($"Build path for Element={Element.GetType()}, Path Usage={Usage}");
            var pathResult = new SKPath();
            // Scale the dimensions and corner radius
            float scaledWidth = ScaleService.ScaleValue(Element.Width);
            float scaledHeight = ScaleService.ScaleValue(Element.Height);
            float scaledCornerRadius = ScaleService.ScaleValue(Element.DropdownTheme.Toggle.CornerRadius);
            // Create a rounded rectangle path
            var rect = new SKRect(0, 0, scaledWidth, scaledHeight);
            pathResult.AddRoundRect(rect, scaledCornerRadius, scaledCornerRadius);

            return pathResult;
        }
    }
}
