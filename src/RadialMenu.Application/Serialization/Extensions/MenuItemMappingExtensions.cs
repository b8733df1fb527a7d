using System;

using NLog;

using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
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
                var serializable = new Models.SerializableMenuItem
                {
                    Id = segment.ID,
                    Content = segment.Contents?.ToSerializable(segment.ID, iconsDirectory) ??
                             new Models.SerializableMenuItemContent(),
                    Geometry = segment.Geometry?.ToSerializable() ??
                              new Models.SerializableMenuItemGeometry(),
                    ChildSubmenuId = ((IUIElement)segment.Child)?.ID,
                };
                return serializable;
            }
            catch (Exception ex)
            {
                var logger = LoggersManager.GetLogger(LoggerType.DEFAULT);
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

            MenuItemGeometry outputMenuItemGeometry = serializedMenuItem.Geometry!.ToMenuItemGeometry();
            outputMenuItem.Geometry = outputMenuItemGeometry;

            MenuItemContents outputMenuItemContent = serializedMenuItem.Content!.ToMenuItemContents(iconLoader);
            outputMenuItem.Contents.SetContents(outputMenuItemContent);

            return outputMenuItem;
        }
    }
}
