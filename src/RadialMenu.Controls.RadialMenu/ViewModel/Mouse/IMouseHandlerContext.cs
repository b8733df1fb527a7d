using Eto.Drawing;
using RadialMenu.Controls.RadialMenu.Rendering.Renderer;

namespace RadialMenu.Controls.RadialMenu.ViewModel.Mouse
{
    /// <summary>
    /// What the mouse handler hit-tests against: the menu as drawn and the mouse in the menu's local coordinates (origin at its center).
    /// </summary>
    public interface IMouseHandlerContext
    {
        RadialMenuRenderData RenderData { get; }
        /// <summary>
        /// Origin is the menu center plus the draw offset: x = control x - center x - center offset
        /// x.
        /// </summary>
        PointF ControlLocalCoordinates { get; }
        bool CaptureModeEnabled { get; }
    }
}
