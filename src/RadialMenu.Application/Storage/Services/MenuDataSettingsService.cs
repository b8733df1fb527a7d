/*
 * Exposes menu-data persistence for named configs: JSON text, config directories and per-menu-item
 * icons. Every call is forwarded unchanged to one MenuDataSerializationService built from the root
 * path and the optional backends. The class holds no state of its own, so validation, defaults and
 * null handling all come from that service. Serializing and storing are separate steps: Serialize
 * produces JSON and WriteToDisk stores it under a config name. Loading pairs ReadFromDisk with
 * Deserialize in the same way.
 */
using System.Collections.Generic;

using Eto.Drawing;

using RadialMenu.Application.Serialization.Services;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Settings;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Service for menu data settings persistence.
    /// Handles menu configuration data and icon storage through the serialization layer.
    /// </summary>
    public sealed class MenuDataSettingsService : IMenuDataSettingsService
    {
        /// <summary>
        /// The only field. It is created once in the constructor and shared by all calls.
        /// </summary>
        private readonly MenuDataSerializationService _serializationService;

        public MenuDataSettingsService(
            string rootStoragePath,
            IStorageBackend storageBackend = null,
            IIconStorageBackend? iconStorageBackend = null)
        {
            // Both backends are passed through as given, including null, and the serialization
            // service decides what null means.
            _serializationService = new MenuDataSerializationService(rootStoragePath, storageBackend, iconStorageBackend);
        }

        public string Serialize(MenuContents menuHierarchy, string configName) =>
            _serializationService.Serialize(menuHierarchy, configName);

        public MenuContents Deserialize(string json, RadialMenuSettings appSettings) =>
            _serializationService.Deserialize(json, appSettings);

        public void WriteToDisk(string configName, string json) =>
            _serializationService.WriteToDisk(configName, json);

        public string ReadFromDisk(string configName) =>
            _serializationService.ReadFromDisk(configName);

        public bool Exists(string configName) =>
            _serializationService.Exists(configName);

        public string[] GetAvailableConfigsOnDisk() =>
            _serializationService.GetAvailableConfigsOnDisk();

        public void CreateConfigDirectory(string configName) =>
            _serializationService.CreateConfigDirectory(configName);

        public void DeleteConfigDirectory(string configName) =>
            _serializationService.DeleteConfigDirectory(configName);

        /// <summary>
        /// Icons are keyed by config name plus menu item ID, the same MenuItem.ID the item mapping
        /// stores.
        /// </summary>
        public void SaveIcon(string configName, System.Guid menuItemId, Icon icon) =>
            _serializationService.SaveIcon(configName, menuItemId, icon);

        public Icon? LoadIcon(string configName, System.Guid menuItemId) =>
            _serializationService.LoadIcon(configName, menuItemId);

        public void DeleteIcon(string configName, System.Guid menuItemId) =>
            _serializationService.DeleteIcon(configName, menuItemId);

        public string[] GetAllIconFiles(string configName) =>
            _serializationService.GetAllIconFiles(configName);

        /// <summary>
        /// The caller supplies the set of IDs still in use, and the returned count comes from the
        /// serialization service.
        /// </summary>
        public int CleanupOrphanedIcons(string configName, HashSet<System.Guid> usedMenuItemIds) =>
            _serializationService.CleanupOrphanedIcons(configName, usedMenuItemIds);
    }
}
