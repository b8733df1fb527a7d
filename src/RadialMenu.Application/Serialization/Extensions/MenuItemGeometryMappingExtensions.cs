/*
 * Converts a menu item's angular span between the runtime geometry type and its serializable model
 * in both directions. Only StartAngle and EndAngle are copied, so a round trip preserves those two
 * values and nothing else.
 */
namespace RadialMenu.Application.Serialization.Extensions
{
    public static class MenuItemGeometryMappingExtensions
    {
        public static Models.SerializableMenuItemGeometry ToSerializable(
            this Controls.RadialMenu.Models.Menus.MenuItemGeometry geometry)
        {
            return new Models.SerializableMenuItemGeometry()
            {
                StartAngle = geometry.StartAngle,
                EndAngle = geometry.EndAngle
            };
        }

        public static Controls.RadialMenu.Models.Menus.MenuItemGeometry ToMenuItemGeometry(
            this Models.SerializableMenuItemGeometry serializedGeometry)
        {
            // The geometry is built with a parameterless constructor and then assigned, so any
            // other state keeps its constructor defaults.
            var geometry = new Controls.RadialMenu.Models.Menus.MenuItemGeometry();
            geometry.StartAngle = serializedGeometry.StartAngle;
            geometry.EndAngle = serializedGeometry.EndAngle;
            return geometry;
        }
    }
}
