/*
 * Routes smart-rules loading, saving and (de)serialization to one of two
 * ISmartRulesSettingsService instances chosen by the current RuntimeStorageMode. Demo selects the
 * demo service, and every other mode selects the file-system service. Each inner service is
 * created lazily by its factory on first use and kept afterwards. Switching modes therefore
 * changes where rules are read and written, and copies nothing between the two stores.
 */
using System;
using System.Collections.Generic;

using RadialMenu.Application.Models;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Delegates smart-rules persistence to either demo or file-system backends
    /// depending on the active runtime storage mode.
    /// </summary>
    public sealed class SwitchingSmartRulesSettingsService : ISmartRulesSettingsService, IRuntimeStorageModeAware
    {
        /// <summary>
        /// Each factory runs at most once, under _syncRoot, when its mode is first used.
        /// </summary>
        private readonly Func<ISmartRulesSettingsService> _demoServiceFactory;
        private readonly Func<ISmartRulesSettingsService> _fileSystemServiceFactory;
        private readonly object _syncRoot = new();
        /// <summary>
        /// Stays null until the first call made in Demo mode.
        /// </summary>
        private ISmartRulesSettingsService _demoService;
        private ISmartRulesSettingsService _fileSystemService;
        private RuntimeStorageMode _currentStorageMode;

        public SwitchingSmartRulesSettingsService(
            Func<ISmartRulesSettingsService> demoServiceFactory,
            Func<ISmartRulesSettingsService> fileSystemServiceFactory,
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
        /// Takes effect on the next call. A rules engine loaded in one mode and saved after a
        /// switch is written to the other mode's store.
        /// </summary>
        public void SetStorageMode(RuntimeStorageMode storageMode)
        {
            lock (_syncRoot)
            {
                _currentStorageMode = storageMode;
            }
        }

        /// <summary>
        /// The result, including null, is whatever the selected service returns.
        /// </summary>
        public List<ISmartConfigRule> Load()
        {
            return GetCurrentService().Load();
        }

        /// <summary>
        /// The target is resolved at call time, not when the rules were loaded.
        /// </summary>
        public void Save(SmartConfigRulesEngine rulesEngine)
        {
            GetCurrentService().Save(rulesEngine);
        }

        public string Serialize(SmartConfigRulesEngine rulesEngine)
        {
            return GetCurrentService().Serialize(rulesEngine);
        }

        public List<ISmartConfigRule> Deserialize(string json)
        {
            return GetCurrentService().Deserialize(json);
        }

        /// <summary>
        /// The mode read and the lazy creation share one lock, so concurrent first calls cannot run
        /// a factory twice.
        /// </summary>
        private ISmartRulesSettingsService GetCurrentService()
        {
            lock (_syncRoot)
            {
                // Only RuntimeStorageMode.Demo selects the demo service. Any other value selects
                // the file-system service.
                return _currentStorageMode == RuntimeStorageMode.Demo
                    ? GetOrCreateDemoService()
                    : GetOrCreateFileSystemService();
            }
        }

        private ISmartRulesSettingsService GetOrCreateDemoService()
        {
            _demoService ??= _demoServiceFactory();
            return _demoService;
        }

        private ISmartRulesSettingsService GetOrCreateFileSystemService()
        {
            _fileSystemService ??= _fileSystemServiceFactory();
            return _fileSystemService;
        }
    }
}
