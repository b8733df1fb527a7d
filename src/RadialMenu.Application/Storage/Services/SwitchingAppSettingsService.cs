/*
 * Routes each settings call to one of two IAppSettingsService instances chosen by the current
 * RuntimeStorageMode. Demo selects the demo service, and every other mode selects the file-system
 * service. Each inner service is created by its factory on first use and then kept, so switching
 * back and forth reuses the same instances and their in-memory state. The mode is read under a
 * lock only to pick the target, and the call itself runs outside that lock.
 */
using System;

using RadialMenu.Application.Models;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Delegates settings persistence to either demo or file-system backends
    /// depending on the active runtime storage mode.
    /// </summary>
    public sealed class SwitchingAppSettingsService : IAppSettingsService, IRuntimeStorageModeAware
    {
        /// <summary>
        /// Each factory runs at most once, under _syncRoot, the first time its mode is used.
        /// </summary>
        private readonly Func<IAppSettingsService> _demoServiceFactory;
        private readonly Func<IAppSettingsService> _fileSystemServiceFactory;
        private readonly object _syncRoot = new();
        /// <summary>
        /// Stays null until the first call made in Demo mode.
        /// </summary>
        private IAppSettingsService _demoService;
        private IAppSettingsService _fileSystemService;
        private RuntimeStorageMode _currentStorageMode;

        public SwitchingAppSettingsService(
            Func<IAppSettingsService> demoServiceFactory,
            Func<IAppSettingsService> fileSystemServiceFactory,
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
        /// Changing the mode does not load, save or copy settings between services. The next call
        /// simply goes to the other service, which keeps its own loaded state or loads on first
        /// use.
        /// </summary>
        public void SetStorageMode(RuntimeStorageMode storageMode)
        {
            lock (_syncRoot)
            {
                _currentStorageMode = storageMode;
            }
        }

        public ApplicationSettings Load()
        {
            // Each call picks its target separately, so a mode change between Replace and Save
            // sends them to different services.
            return GetCurrentService().Load();
        }

        public ApplicationSettings GetSnapshot()
        {
            return GetCurrentService().GetSnapshot();
        }

        public void Replace(ApplicationSettings applicationSettings)
        {
            GetCurrentService().Replace(applicationSettings);
        }

        public void Save()
        {
            GetCurrentService().Save();
        }

        public string Serialize(ApplicationSettings applicationSettings)
        {
            return GetCurrentService().Serialize(applicationSettings);
        }

        public ApplicationSettings Deserialize(string json)
        {
            return GetCurrentService().Deserialize(json);
        }

        /// <summary>
        /// Reading the mode and lazily creating the service happen under one lock, so two threads
        /// cannot both run a factory.
        /// </summary>
        private IAppSettingsService GetCurrentService()
        {
            lock (_syncRoot)
            {
                // Only RuntimeStorageMode.Demo selects the demo service. Any other value falls
                // through to the file-system service.
                return _currentStorageMode == RuntimeStorageMode.Demo
                    ? GetOrCreateDemoService()
                    : GetOrCreateFileSystemService();
            }
        }

        private IAppSettingsService GetOrCreateDemoService()
        {
            _demoService ??= _demoServiceFactory();
            return _demoService;
        }

        private IAppSettingsService GetOrCreateFileSystemService()
        {
            _fileSystemService ??= _fileSystemServiceFactory();
            return _fileSystemService;
        }
    }
}
