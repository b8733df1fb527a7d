using System.Collections.Generic;

using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Services;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Service for smart rules settings persistence.
    /// Handles loading/saving SmartConfigRulesEngine through serialization layer.
    /// </summary>
    public sealed class SmartRulesSettingsService : ISmartRulesSettingsService
    {
        private readonly SmartRulesSerializationService _serializationService;

        public SmartRulesSettingsService(string rootStoragePath, IStorageBackend storageBackend = null)
        {
            // Rules live in a single file named smart-rules.json under the root path.
            _serializationService = new SmartRulesSerializationService(rootStoragePath, "smart-rules.json", storageBackend);
        }

        /// <summary>
        /// Loads smart rules from disk into memory.
        /// </summary>
        public List<ISmartConfigRule> Load()
        {
            string json = _serializationService.ReadFromDisk();
            // Returns null, not an empty list, when the file is missing or blank, so callers can
            // tell "never saved" apart from "saved with no rules".
            return string.IsNullOrWhiteSpace(json) ? null : _serializationService.Deserialize(json);
        }

        /// <summary>
        /// Persists current in-memory smart rules.
        /// </summary>
        public void Save(SmartConfigRulesEngine rulesEngine)
        {
            string json = Serialize(rulesEngine);
            // If serialization produces nothing, the existing file is left untouched rather than
            // overwritten with an empty one.
            if (!string.IsNullOrEmpty(json))
            {
                _serializationService.WriteToDisk(json);
            }
        }

        /// <summary>
        /// Serializes arbitrary smart rules.
        /// </summary>
        public string Serialize(SmartConfigRulesEngine rulesEngine)
        {
            // Null serializes as an empty rules engine.
            return _serializationService.Serialize(rulesEngine ?? new SmartConfigRulesEngine());
        }

        /// <summary>
        /// Deserializes arbitrary smart rules.
        /// </summary>
        public List<ISmartConfigRule> Deserialize(string json)
        {
            return _serializationService.Deserialize(json);
        }
    }
}
