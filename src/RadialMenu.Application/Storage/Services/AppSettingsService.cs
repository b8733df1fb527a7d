/*
 * Keeps one ApplicationSettings instance in memory behind a lock, loading it lazily from
 * "settings.json" under the given root and writing it on Save. Callers never get the held
 * instance: Load, GetSnapshot and Replace all copy through _Clone. Outside edits therefore take
 * effect only through Replace and reach storage only on a later Save. The first Load writes
 * defaults when nothing is stored, and Load and Save both run SyncShadowToRadialMenuSettings on
 * the held instance.
 */
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Services;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Canonical app settings service.
    /// Owns the in-memory ApplicationSettings instance and persistence.
    /// No Rhino services. No RadialMenu.Controls.
    /// </summary>
    public sealed class AppSettingsService : IAppSettingsService
    {
        // The root storage path is injected from outside
        private readonly AppSettingsSerializationService _serializationService;
        /// <summary>
        /// The held instance, shared by all methods under _syncRoot and handed out only as clones.
        /// </summary>
        private ApplicationSettings _currentSettings;
        /// <summary>
        /// Set by the first Load or by Replace. After a Replace, Load never reads storage.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// C# lock is reentrant on the same thread, so GetSnapshot and Save can call Load while
        /// already holding it.
        /// </summary>
        private readonly object _syncRoot = new();

        public AppSettingsService(string rootStoragePath, IStorageBackend storageBackend = null)
        {
            _serializationService = new AppSettingsSerializationService(rootStoragePath, "settings.json", storageBackend);
        }

        /// <summary>
        /// Loads persisted app settings into memory.
        /// </summary>
        public ApplicationSettings Load()
        {
            lock (_syncRoot)
            {
                if (_isLoaded)
                {
                    // Later loads return a copy of memory without re-reading storage, so changes
                    // made to the file afterwards are not picked up.
                    return _Clone(_currentSettings);
                }

                string json = _serializationService.ReadFromDisk();
                // Empty or whitespace content means nothing is stored, and only then are defaults
                // written back. Content that deserializes to null also falls back to defaults, but
                // the stored text is not overwritten.
                bool shouldPersistDefaults = string.IsNullOrWhiteSpace(json);
                _currentSettings =
                    shouldPersistDefaults
                        ? new ApplicationSettings()
                        : _serializationService.Deserialize(json) ?? new ApplicationSettings();
                _currentSettings.SyncShadowToRadialMenuSettings();
                _isLoaded = true;

                if (shouldPersistDefaults)
                {
                    string serializedDefaults = _serializationService.Serialize(_currentSettings);
                    _serializationService.WriteToDisk(serializedDefaults);
                }

                return _Clone(_currentSettings);
            }
        }

        /// <summary>
        /// Gets a safe snapshot of current app settings.
        /// </summary>
        public ApplicationSettings GetSnapshot()
        {
            lock (_syncRoot)
            {
                if (!_isLoaded)
                {
                    return Load();
                }

                return _Clone(_currentSettings);
            }
        }

        /// <summary>
        /// Replaces in-memory app settings.
        /// </summary>
        public void Replace(ApplicationSettings applicationSettings)
        {
            lock (_syncRoot)
            {
                // The argument is cloned so later edits by the caller do not alter the held state,
                // and nothing is written until Save. A null argument becomes default settings,
                // because _Clone returns an empty instance.
                _currentSettings = _Clone(applicationSettings);
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Persists current in-memory app settings.
        /// </summary>
        public void Save()
        {
            lock (_syncRoot)
            {
                if (!_isLoaded)
                {
                    Load();
                }

                if (_currentSettings == null)
                {
                    _currentSettings = new ApplicationSettings();
                }

                _currentSettings.SyncShadowToRadialMenuSettings();
                string json = _serializationService.Serialize(_currentSettings);
                _serializationService.WriteToDisk(json);
            }
        }

        /// <summary>
        /// Serializes arbitrary app settings.
        /// </summary>
        public string Serialize(ApplicationSettings applicationSettings)
        {
            // A null argument is serialized as default settings.
            return _serializationService.Serialize(applicationSettings ?? new ApplicationSettings());
        }

        /// <summary>
        /// Deserializes arbitrary app settings.
        /// </summary>
        public ApplicationSettings Deserialize(string json)
        {
            // There is no fallback here: the serialization service's result, including null, is
            // returned as is, and the held state is untouched.
            return _serializationService.Deserialize(json);
        }

        private static ApplicationSettings _Clone(ApplicationSettings source)
        {
            // Copies into a fresh instance through CopyFrom, and a null source yields defaults.
            var clone = new ApplicationSettings();
            if (source != null)
            {
                clone.CopyFrom(source);
            }

            return clone;
        }
    }
}
