/*
 * Maps a menu item's contents to and from its serializable form. Saving records the label, the
 * command, whether an icon exists and a path built from the icons directory and the segment id.
 * The icon image itself is not written here. Loading restores the label and command and, when
 * HasIcon is set, loads the icon from the stored path.
 */
using RadialMenu.Application.Serialization.Models;
using RadialMenu.Application.Serialization.Services;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Utilities;
using RadialMenu.Utilities.Loggers;
using Eto.Drawing;
using System;

namespace RadialMenu.Application.Serialization.Extensions;

public static class MenuItemContentsMappingExtensions
{
    public static SerializableMenuItemContent ToSerializable(
        this MenuItemContents content,
        Guid segmentId,
        string iconsDirectory)
    {
        try
        {
            string? iconFilePath = null;

            // The path is only filled in when an icon exists and a directory was given, so HasIcon
            // can be true while IconFilePath stays null.
            if (content.MenuIcon is not null && !string.IsNullOrEmpty(iconsDirectory))
            {
                iconFilePath = MenuDataSerializationService.GetMenuItemIconPath(iconsDirectory, segmentId);
            }

            return new SerializableMenuItemContent
            {
                Label = content.Label,
                IconFilePath = iconFilePath,
                HasIcon = content.MenuIcon is not null,
                RhinoCommand = content.RhinoCommand?.ToSerializable() ?? new SerializableRhinoCommand()
            };
        }
        catch (Exception ex)
        {
            // On any error the content is logged and replaced by an empty one, which loses the
            // label and command of that item.
            LoggersManager.GetLogger(LoggerType.Application).Warn($"Error converting segment content to serializable: {ex.Message}");
            return new SerializableMenuItemContent();
        }
    }

    public static MenuItemContents ToMenuItemContents(
        this SerializableMenuItemContent serializedContents,
        Func<string, Icon?>? iconLoader = null)
    {
        var contents = new MenuItemContents();

        contents.Label = serializedContents.Label;
        contents.RhinoCommand = serializedContents.RhinoCommand.ToRhinoCommand();

        if (serializedContents.HasIcon)
        {
            // A loader that is missing or returns null falls back to loading from the file.
            var icon = iconLoader is not null
                ? iconLoader(serializedContents.IconFilePath!)
                : null;

            icon ??= IconFileUtility.LoadIcon(serializedContents.IconFilePath!);
            contents.SetMenuIcon(icon);
        }

        return contents;
    }
}
