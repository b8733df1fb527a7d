/*
 * Contract for storing menu configurations and the icons of their items, addressed by config name
 * and, for icons, by menu item id.
 */
using System.Collections.Generic;

using Eto.Drawing;

using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Settings;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Persists menu configurations (one menu hierarchy per config name) and their icons.
    /// </summary>
    public interface IMenuDataSettingsService
    {
        string Serialize(MenuContents menuHierarchy, string configName);
        /// <summary>
        /// RadialMenuForm passes text from ReadFromDisk with its current RadialMenuSettings, and
        /// only when that text is not null or empty; otherwise it shows an empty MenuContents
        /// without calling this.
        /// </summary>
        MenuContents Deserialize(string json, RadialMenuSettings appSettings);
        void WriteToDisk(string configName, string json);
        string ReadFromDisk(string configName);
        bool Exists(string configName);
        string[] GetAvailableConfigsOnDisk();
        void CreateConfigDirectory(string configName);
        void DeleteConfigDirectory(string configName);
        void SaveIcon(string configName, System.Guid menuItemId, Icon icon);
        Icon? LoadIcon(string configName, System.Guid menuItemId);
        void DeleteIcon(string configName, System.Guid menuItemId);
        string[] GetAllIconFiles(string configName);
        int CleanupOrphanedIcons(string configName, HashSet<System.Guid> usedMenuItemIds);
    }
}
