/*
 * Routes every menu-data call, including directory and icon operations, to one of two
 * IMenuDataSettingsService instances chosen by the current RuntimeStorageMode. Demo selects the
 * demo service, and any other mode selects the file-system service. Each inner service is created
 * lazily by its factory and then reused for the life of this object. Data written in one mode is
 * read back only through the service that mode selects.
 */
using System;
using System.Collections.Generic;

using Eto.Drawing;

using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Settings;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Delegates menu-data persistence to either demo or file-system backends
    /// depending on the active runtime storage mode.
    /// </summary>
    public sealed class SwitchingMenuDataSettingsService : IMenuDataSettingsService, IRuntimeStorageModeAware
    {
        /// <summary>
        /// Each factory runs at most once, under _syncRoot, when its mode is first used.
        /// </summary>
        private readonly Func<IMenuDataSettingsService> _demoServiceFactory;
        private readonly Func<IMenuDataSettingsService> _fileSystemServiceFactory;
        private readonly object _syncRoot = new();
        /// <summary>
        /// Stays null until the first call made in Demo mode, so the demo backend is never built if
        /// Demo is never active.
        /// </summary>
        private IMenuDataSettingsService _demoService;
        private IMenuDataSettingsService _fileSystemService;
        /// <summary>
        /// Read and written only under _syncRoot. It starts at the constructor's
        /// initialStorageMode.
        /// </summary>
        private RuntimeStorageMode _currentStorageMode;

        public SwitchingMenuDataSettingsService(
            Func<IMenuDataSettingsService> demoServiceFactory,
            Func<IMenuDataSettingsService> fileSystemServiceFactory,
            RuntimeStorageMode initialStorageMode)
        {
            _demoServiceFactory = demoServiceFactory ?? throw new ArgumentNullException(nameof(demoServiceFactory));
            _fileSystemServiceFactory = fileSystemServiceFactory ?? throw new ArgumentNullException(nameof(fileSystemServiceFactory));
            _currentStorageMode = initialStorageMode;
        }

        public RuntimeStorageMode CurrentStorageMode
        {
            get
            {
                lock (_syncRoot)
                {
                    return _currentStorageMode;
                }
            }
        }

        /// <summary>
        /// Only the routing target changes. Configs, directories and icons are not moved between
        /// the two services.
        /// </summary>
        public void SetStorageMode(RuntimeStorageMode storageMode)
        {
            lock (_syncRoot)
            {
                _currentStorageMode = storageMode;
            }
        }

        /// <summary>
        /// Serialize is routed too, even though it produces only text, so its output follows the
        /// serializer of the active mode.
        /// </summary>
        public string Serialize(MenuContents menuHierarchy, string configName)
        {
            return GetCurrentService().Serialize(menuHierarchy, configName);
        }

        public MenuContents Deserialize(string json, RadialMenuSettings appSettings)
        {
            return GetCurrentService().Deserialize(json, appSettings);
        }

        /// <summary>
        /// Each call resolves its target on its own, so Exists followed by ReadFromDisk can hit
        /// different services if the mode changes in between.
        /// </summary>
        public void WriteToDisk(string configName, string json)
        {
            GetCurrentService().WriteToDisk(configName, json);
        }

        public string ReadFromDisk(string configName)
        {
            return GetCurrentService().ReadFromDisk(configName);
        }

        public bool Exists(string configName)
        {
            return GetCurrentService().Exists(configName);
        }

        public string[] GetAvailableConfigsOnDisk()
        {
            return GetCurrentService().GetAvailableConfigsOnDisk();
        }

        public void CreateConfigDirectory(string configName)
        {
            GetCurrentService().CreateConfigDirectory(configName);
        }

        public void DeleteConfigDirectory(string configName)
        {
            GetCurrentService().DeleteConfigDirectory(configName);
        }

        /// <summary>
        /// The icon goes to the store of the currently active mode, alongside that mode's configs.
        /// </summary>
        public void SaveIcon(string configName, System.Guid menuItemId, Icon icon)
        {
            GetCurrentService().SaveIcon(configName, menuItemId, icon);
        }

        public Icon? LoadIcon(string configName, System.Guid menuItemId)
        {
            return GetCurrentService().LoadIcon(configName, menuItemId);
        }

        public void DeleteIcon(string configName, System.Guid menuItemId)
        {
            GetCurrentService().DeleteIcon(configName, menuItemId);
        }

        public string[] GetAllIconFiles(string configName)
        {
            return GetCurrentService().GetAllIconFiles(configName);
        }

        /// <summary>
        /// Cleanup affects only the current mode's icons. The other service's files are left as
        /// they are.
        /// </summary>
        public int CleanupOrphanedIcons(string configName, HashSet<System.Guid> usedMenuItemIds)
        {
            return GetCurrentService().CleanupOrphanedIcons(configName, usedMenuItemIds);
        }

        /// <summary>
        /// The target is chosen under the lock, but the forwarded call runs after the lock is
        /// released, so slow storage work does not block mode changes.
        /// </summary>
        private IMenuDataSettingsService GetCurrentService()
        {
            lock (_syncRoot)
            {
                // Only RuntimeStorageMode.Demo selects the demo service. Every other value selects
                // the file-system service.
                return _currentStorageMode == RuntimeStorageMode.Demo
                    ? GetOrCreateDemoService()
                    : GetOrCreateFileSystemService();
            }
        }

        /// <summary>
        /// The ??= assignment only creates the service when the field is still null, so later calls
        /// get the same instance.
        /// </summary>
        private IMenuDataSettingsService GetOrCreateDemoService()
        {
            _demoService ??= _demoServiceFactory();
            return _demoService;
        }

        private IMenuDataSettingsService GetOrCreateFileSystemService()
        {
            _fileSystemService ??= _fileSystemServiceFactory();
            return _fileSystemService;
        }
    }
}
