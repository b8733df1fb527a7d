using RadialMenu.Application.Serialization.Models;
using RadialMenu.Application.Serialization.Services;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Menus.Interfaces;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using Eto.Drawing;
using RadialMenu.Utilities.Loggers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RadialMenu.Application.Serialization.Extensions;

public static class MenuHierarchyMappingExtensions
{
    /// <summary>
    /// A null hierarchy gives an empty version "1.0" document instead of throwing; other errors are
    /// logged and rethrown. All levels flatten into one submenu list, dropping null submenus and
    /// null results.
    /// </summary>
    public static SerializableMenuData ToSerializable(
        this MenuContents menuHierarchy,
        string iconsDirectory)
    {
        try
        {
            if (menuHierarchy is null)
            {
                LoggersManager.GetLogger(LoggerType.Application).Warn("No menu data found for config");
                return new SerializableMenuData
                {
                    Version = "1.0",
                    LastModified = DateTime.UtcNow,
                    Submenus = new List<SerializableSubmenu>()
                };
            }
            return new SerializableMenuData
            {
                Version = "1.0",
                LastModified = DateTime.UtcNow,
                Submenus = menuHierarchy.ToList()
                    .SelectMany(level => level.Value)
                    .Where(submenu => submenu is not null)
                    .Select(submenu => submenu!.ToSerializable(iconsDirectory))
                    .Where(s => s is not null)
                    .ToList()!
            };
        }
        catch (Exception ex)
        {
            LoggersManager.GetLogger(LoggerType.Application).Error($"Error converting menu manager to serializable: {ex.Message}");
            throw;
        }
    }

    /// <summary>
    /// Rebuilds in three passes because links refer by id to submenus and items anywhere in the
    /// list. First everything is created, then items are linked to child submenus, then submenus to
    /// parent items. Unresolved ids are skipped without error.
    /// </summary>
    public static MenuContents ToMenuHierarchy(
        this SerializableMenuData serializedMenuHierarchy,
        RadialMenuSettings appSettings,
        Func<string, Icon?>? iconLoader = null)
    {
        var levelMenus = new MenuContents();

        if (serializedMenuHierarchy?.Submenus is null)
        {
            LoggersManager.GetLogger(LoggerType.Application).Warn("Null or empty serializable data provided");
            return levelMenus;
        }

        try
        {
            var submenuMap = new Dictionary<Guid, Submenu>();
            var segmentMap = new Dictionary<Guid, MenuItem>();

            foreach (var serializedLevel in serializedMenuHierarchy.Submenus)
            {
                var levelMenu = new Submenu(serializedLevel.Id, appSettings, serializedLevel.Level);
                // A repeated id overwrites the map entry, so links go to the last submenu with
                // that id, though both stay in the result.
                submenuMap[serializedLevel.Id] = levelMenu;

                foreach (var serializedSegment in serializedLevel.MenuItems)
                {
                    var segment = serializedSegment.ToMenuItem(appSettings, iconLoader);
                    // Items that fail to convert are dropped, and links naming them are skipped
                    // later.
                    if (segment is null)
                    {
                        continue;
                    }

                    segment.Container = levelMenu;
                    levelMenu.Items.Add(segment);
                    segmentMap[serializedSegment.Id] = segment;
                }

                if (!levelMenus.ContainsKey(levelMenu.Level))
                {
                    levelMenus[levelMenu.Level] = new();
                }

                levelMenus[levelMenu.Level].Add(levelMenu);
            }

            foreach (var serializedLevel in serializedMenuHierarchy.Submenus)
            {
                foreach (var serializedSegment in serializedLevel.MenuItems)
                {
                    // Child links resolve only after every submenu exists, which needs this
                    // separate pass.
                    if (serializedSegment.ChildSubmenuId.HasValue && segmentMap.ContainsKey(serializedSegment.Id))
                    {
                        var parentSegment = segmentMap[serializedSegment.Id];
                        if (submenuMap.ContainsKey(serializedSegment.ChildSubmenuId.Value))
                        {
                            // Assign child menu to parent segment using the proper SetSubmenu method
                            var childMenu = submenuMap[serializedSegment.ChildSubmenuId.Value];
                            parentSegment.SetSubmenu(childMenu);
                        }
                    }
                }
            }

            foreach (var serializedLevel in serializedMenuHierarchy.Submenus)
            {
                if (serializedLevel.ParentMenuItemGuid.HasValue && submenuMap.ContainsKey(serializedLevel.Id))
                {
                    var levelMenu = submenuMap[serializedLevel.Id];
                    if (segmentMap.ContainsKey(serializedLevel.ParentMenuItemGuid.Value))
                    {
                        var parentSegment = segmentMap[serializedLevel.ParentMenuItemGuid.Value];
                        // Set from the submenu's own ParentMenuItemGuid, independently of the
                        // child link made in the previous pass.
                        levelMenu.Parent = parentSegment;
                    }
                }
            }

            LoggersManager.GetLogger(LoggerType.Application).Info($"Converted serializable data to level menus: {submenuMap.Count} submenus, {segmentMap.Count} segments");
            return levelMenus;
        }
        catch (Exception ex)
        {
            LoggersManager.GetLogger(LoggerType.Application).Error($"Error converting serializable data to level menus: {ex.Message}");
            throw;
        }
    }
}
