/*
 * Builds the shadow's outline as a rounded rectangle, sized from the model and the theme's list
 * corner radius and converted through the screen scale service.
 */
using SkiaSharp; // Required for SKPath
using RadialMenu.Controls.Base.Rendering.PathBuilders;
using RadialMenu.Controls.DropDown.Popup.Shadow.Models;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Controls.DropDown.Popup.Shadow.Rendering.PathBuilders;

internal class ShadowPathBuilder : PathBuilder<ShadowModel>
{
    protected override object ComputeCacheKey()
    {
        // The key holds every value the path is built from, so a change in size or corner radius
        // gives a new key.
        return (
            Element.Width,
            Element.Height,
            Element.ShadowTheme.List.ListCornerRadius
        );
    }

    public ShadowPathBuilder(PathUsage usage) : base(usage)
    {
    }

    override protected SKPath BuildPathCore()
    {
        LoggersManager.GetLogger(LoggerType.Rendering)
            .Debug($"Build path for Element={Element.GetType()}, Path Usage={Usage}");
        var path = new SKPath();
        float width = ScaleService.ScaleValue(Element.Width);
        float height = ScaleService.ScaleValue(Element.Height);

        float cornerRadius = ScaleService.ScaleValue(Element.ShadowTheme.List.ListCornerRadius);
        // Offsets are not part of the path, because the renderer passes them separately when
        // drawing.
        path.AddRoundRect(new SKRect(0, 0, width, height), cornerRadius, cornerRadius);

        return path;
    }
}
