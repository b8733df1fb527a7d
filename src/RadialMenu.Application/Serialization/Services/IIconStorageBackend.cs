using Eto.Drawing;

namespace RadialMenu.Application.Serialization.Services
{
    /// <summary>
    /// Icon access used by the menu data serialization: *.frames directories on disk or embedded in the demo.
    /// </summary>
    public interface IIconStorageBackend
    {
        bool SaveIcon(Icon icon, string iconPath);
        /// <summary>
        /// iconPath is a "&lt;menu item guid&gt;.frames" path built by
        /// MenuDataSerializationService.GetMenuItemIconPath.
        /// </summary>
        Icon LoadIcon(string iconPath);
        bool DeleteIcon(string iconPath);
    }
}
