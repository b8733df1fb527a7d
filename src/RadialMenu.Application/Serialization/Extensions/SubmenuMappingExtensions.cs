/*
 * Converts a submenu into a serializable record of its ID, level, parent item ID and serialized
 * items.
 */
using System;
using System.Linq;

using RadialMenu.Application.Serialization.Models;

using RadialMenu.Controls.RadialMenu.Models.Menus;

using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Extensions
{
    public static class SubmenuMappingExtensions
    {
        public static SerializableSubmenu ToSerializable(
            this Submenu submenu,
            string iconsDirectory)
        {
            try
            {
                return new SerializableSubmenu
                {
                    Id = submenu.ID,
                    Level = submenu.Level,
                    ParentMenuItemGuid = (submenu.Parent as MenuItem)?.ID,
                    MenuItems = submenu.Items
                        .OfType<MenuItem>()
                        .Select(segment => segment.ToSerializable(iconsDirectory))
                        .Where(s => s != null)
                        .ToList()
                };
            }
            catch (Exception ex)
            {
                var logger = LoggersManager.GetLogger(LoggerType.DEFAULT);
                // Any failure outside the per-item conversion logs a warning and returns null for
                // the entire submenu.
                logger.Warn($"Error converting submenu {submenu?.ID} to serializable: {ex.Message}");
                return null;
            }
        }
    }
}
