/*
 * Maps a menu item to its serializable form and back, handing content, geometry and child linkage
 * to other mapping extensions. Saving catches any exception, logs a warning and returns null, so a
 * caller such as the submenu mapping can drop the failed item. Loading does not catch, so
 * malformed data throws to the caller.
 */
using System;

using NLog;

using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Settings;

using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Extensions
{
    public static class MenuItemMappingExtensions
    {
        public static Models.SerializableMenuItem ToSerializable(
            this MenuItem segment,
            string iconsDirectory)
        {
            try
            {
                // Missing contents or geometry are written as empty serializable objects rather
                // than null. Only the child submenu's ID is stored, not the submenu itself.
                return new Models.SerializableMenuItem
                {
                    Id = segment.ID,
                    Content = segment.Contents?.ToSerializable(segment.ID, iconsDirectory) ??
                             new Models.SerializableMenuItemContent(),
                    Geometry = segment.Geometry?.ToSerializable() ??
                              new Models.SerializableMenuItemGeometry(),
                    ChildSubmenuId = segment.Child?.ID,
                };
            }
            catch (Exception ex)
            {
                var logger = LoggersManager.GetLogger(LoggerType.DEFAULT);
                // segment?.ID keeps the log line itself from throwing when the failure came from a
                // null segment.
                logger.Warn($"Error converting segment {segment?.ID} to serializable: {ex.Message}");
                return null;
            }
        }

        public static MenuItem ToMenuItem(
            this Models.SerializableMenuItem serializedMenuItem,
            RadialMenuSettings appSettings,
            Func<string, Eto.Drawing.Icon> iconLoader = null)
        {
            var outputMenuItem = new MenuItem(
                serializedMenuItem.Id, appSettings);

            // Geometry is assumed present, because ToMenuItemGeometry reads its angles without a
            // null check.
            outputMenuItem.Geometry = serializedMenuItem.Geometry!.ToMenuItemGeometry();

            // Contents are filled through SetContents on the instance the constructor created, and
            // iconLoader is passed through unchanged for resolving icons.
            outputMenuItem.Contents.SetContents(serializedMenuItem.Content!.ToMenuItemContents(iconLoader));

            return outputMenuItem;
        }
    }
}
