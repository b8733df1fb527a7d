/*
 * Stores icons on the real filesystem by passing each save, load and delete call straight to
 * IconFileUtility and returning its result unchanged.
 */
using Eto.Drawing;
using RadialMenu.Utilities;

namespace RadialMenu.Application.Serialization.Services
{
    /// <summary>
    /// Default filesystem-based icon storage backend.
    /// </summary>
    public class FileSystemIconStorageBackend : IIconStorageBackend
    {
        public bool SaveIcon(Icon icon, string iconPath)
        {
            return IconFileUtility.SaveIcon(icon, iconPath);
        }

        public Icon LoadIcon(string iconPath)
        {
            return IconFileUtility.LoadIcon(iconPath);
        }

        public bool DeleteIcon(string iconPath)
        {
            return IconFileUtility.DeleteIcon(iconPath);
        }
    }
}
