/*
 * Chooses between demo and file-system storage from the licence state and keeps three switching
 * services (menu data, app settings, smart rules) in that mode. Initialize creates the licence
 * manager, resolves the starting mode, builds each switching service with factories for both
 * backends and loads app settings. SynchronizeIfNeeded later re-resolves the mode and switches all
 * three services together. Form controllers receive these same service instances through
 * CreateViewModelDependencySet.
 */
using RadialMenu.Application.Licensing;
using RadialMenu.Application.Serialization.Services;
using RadialMenu.Application.Storage.Services;
using RadialMenu.Application.View;
using RadialMenu.Licensing;
using RadialMenu.Settings;
using RadialMenu.Utilities.Loggers;
using System;
using System.Threading;

namespace RhinoPlugin.Plugin.Services
{
    internal sealed class PluginRuntimeStorageCoordinator
    {
        private readonly string _rootStoragePath;
        private IAppSettingsService? _appSettingsService;
        private LicenseManager? _licenseManager;
        private SwitchingAppSettingsService? _switchingAppSettingsService;
        private SwitchingMenuDataSettingsService? _switchingMenuDataSettingsService;
        private SwitchingSmartRulesSettingsService? _switchingSmartRulesSettingsService;
        /// <summary>
        /// Demo until Initialize resolves the licence; also the result whenever the licence check
        /// fails.
        /// </summary>
        private RuntimeStorageMode _currentRuntimeStorageMode = RuntimeStorageMode.Demo;

        public PluginRuntimeStorageCoordinator(string rootStoragePath)
        {
            _rootStoragePath = rootStoragePath ?? throw new ArgumentNullException(nameof(rootStoragePath));
        }

        public void Initialize()
        {
            // The licence manager must exist before the mode is resolved, otherwise
            // ResolveRuntimeStorageMode returns Demo.
            _licenseManager = ApplicationLicenseManagerFactory.Create(_rootStoragePath);
            _currentRuntimeStorageMode = ResolveRuntimeStorageMode();

            _switchingMenuDataSettingsService = new SwitchingMenuDataSettingsService(
                () => CreateDemoMenuDataSettingsService(_rootStoragePath),
                () => CreateFileSystemMenuDataSettingsService(_rootStoragePath),
                _currentRuntimeStorageMode);
            _switchingAppSettingsService = new SwitchingAppSettingsService(
                () => CreateDemoAppSettingsService(_rootStoragePath),
                () => CreateFileSystemAppSettingsService(_rootStoragePath),
                _currentRuntimeStorageMode);
            _switchingSmartRulesSettingsService = new SwitchingSmartRulesSettingsService(
                () => CreateDemoSmartRulesSettingsService(_rootStoragePath),
                () => CreateFileSystemSmartRulesSettingsService(_rootStoragePath),
                _currentRuntimeStorageMode);

            // App settings are exposed through the switching service, so reads follow mode changes
            // without replacing this reference; only app settings are loaded here.
            _appSettingsService = _switchingAppSettingsService;
            _appSettingsService.Load();
        }

        public bool SynchronizeIfNeeded()
        {
            RuntimeStorageMode nextRuntimeStorageMode = ResolveRuntimeStorageMode();
            // Returns false when the mode is unchanged, letting callers skip reloading forms.
            if (nextRuntimeStorageMode == _currentRuntimeStorageMode)
            {
                return false;
            }

            _currentRuntimeStorageMode = nextRuntimeStorageMode;
            // All three services switch together so menu data, settings and rules come from the
            // same mode.
            _switchingMenuDataSettingsService?.SetStorageMode(nextRuntimeStorageMode);
            _switchingAppSettingsService?.SetStorageMode(nextRuntimeStorageMode);
            _switchingSmartRulesSettingsService?.SetStorageMode(nextRuntimeStorageMode);
            return true;
        }

        public GeneralSettings GetCurrentGeneralSettings()
        {
            // Falls back to default settings before Initialize or when no snapshot or general
            // section exists.
            return _appSettingsService?.GetSnapshot()?.General ?? new GeneralSettings();
        }

        public ViewModelDependencySet CreateViewModelDependencySet()
        {
            // Null-forgiving: Initialize must have run, otherwise the set carries null services.
            return new ViewModelDependencySet
            {
                MenuDataSettingsService = _switchingMenuDataSettingsService!,
                AppSettingsService = _appSettingsService!,
                SmartRulesSettingsService = _switchingSmartRulesSettingsService!,
                LicenseManager = _licenseManager!
            };
        }

        private RuntimeStorageMode ResolveRuntimeStorageMode()
        {
            try
            {
                // Blocks synchronously on the asynchronous licence check. Persistent storage
                // access gives FileSystem; no access, or no licence manager, gives Demo.
                return _licenseManager != null && _licenseManager.HasPersistentStorageAccessAsync(CancellationToken.None).GetAwaiter().GetResult()
                    ? RuntimeStorageMode.FileSystem
                    : RuntimeStorageMode.Demo;
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.Basic)
                    .Warn($"Unable to resolve runtime storage mode from the current licence status. {ex.Message}");
                return RuntimeStorageMode.Demo;
            }
        }

        /// <summary>
        /// Demo backends are rooted at the plug-in storage path; the file-system backends below
        /// take no path in their constructors.
        /// </summary>
        private static IMenuDataSettingsService CreateDemoMenuDataSettingsService(string rootStoragePath)
        {
            return new MenuDataSettingsService(
                rootStoragePath,
                new DemoEmbeddedStorageBackend(rootStoragePath),
                new DemoEmbeddedIconStorageBackend(rootStoragePath));
        }

        private static IMenuDataSettingsService CreateFileSystemMenuDataSettingsService(string rootStoragePath)
        {
            return new MenuDataSettingsService(
                rootStoragePath,
                new FileSystemStorageBackend(),
                new FileSystemIconStorageBackend());
        }

        private static IAppSettingsService CreateDemoAppSettingsService(string rootStoragePath)
        {
            return new AppSettingsService(
                rootStoragePath,
                new DemoEmbeddedAppSettingsStorageBackend(rootStoragePath));
        }

        private static IAppSettingsService CreateFileSystemAppSettingsService(string rootStoragePath)
        {
            return new AppSettingsService(
                rootStoragePath,
                new FileSystemStorageBackend());
        }

        private static ISmartRulesSettingsService CreateDemoSmartRulesSettingsService(string rootStoragePath)
        {
            return new SmartRulesSettingsService(
                rootStoragePath,
                new DemoEmbeddedSmartRulesStorageBackend(rootStoragePath));
        }

        private static ISmartRulesSettingsService CreateFileSystemSmartRulesSettingsService(string rootStoragePath)
        {
            return new SmartRulesSettingsService(
                rootStoragePath,
                new FileSystemStorageBackend());
        }
    }
}
