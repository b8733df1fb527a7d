/*
 * Carries what a mouse handler needs for one mouse event: the render data, the pointer position in
 * menu-local coordinates and whether mouse capture mode is on.
 */
using Eto.Drawing;
using RadialMenu.Controls.RadialMenu.Rendering.Renderer;

namespace RadialMenu.Controls.RadialMenu.ViewModel.Mouse
{
    public class MouseHandlerContext : IMouseHandlerContext
    {
        public RadialMenuRenderData RenderData { get; }

        /// <summary>
        /// This is the only settable member, so the pointer position can change while the render
        /// data stays fixed.
        /// </summary>
        public PointF ControlLocalCoordinates { get; set; }
        public bool CaptureModeEnabled { get; }

        public MouseHandlerContext(RadialMenuRenderData renderData, PointF controlLocalCoordinates = default, bool mouseCaptureModeEnabled = false)
        {
            RenderData = renderData;
            ControlLocalCoordinates = controlLocalCoordinates;
            CaptureModeEnabled = mouseCaptureModeEnabled;
        }
    }
}
