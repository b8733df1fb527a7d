/*
 * Turns the rule list held by a SmartConfigRulesEngine into indented JSON, and reads such JSON
 * back into a list of ISmartConfigRule. Rules pass through SerializableSmartConfigRule via the
 * ToSerializable and ToSmartConfigRules extensions, and Newtonsoft.Json handles the text.
 * Deserialize only rebuilds the rules and returns them as a list; it does not load them into an
 * engine.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Extensions;
using RadialMenu.Application.Serialization.Models;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Serializers
{
    /// <summary>
    /// Serializer for converting smart config rules to/from JSON.
    /// </summary>
    public class SmartRulesSerializer
    {
        private readonly JsonSerializerSettings _jsonSettings;

        public SmartRulesSerializer()
        {
            // Unlike the app settings and menu serializers, this one writes null properties as
            // explicit JSON nulls, and on read it assigns JSON nulls to the matching properties.
            _jsonSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Include,
                DefaultValueHandling = DefaultValueHandling.Include,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
            };
        }

        /// <summary>
        /// Serializes the smart config rules engine to JSON string.
        /// </summary>
        public string Serialize(SmartConfigRulesEngine rulesEngine)
        {
            if (rulesEngine == null)
                throw new ArgumentNullException(nameof(rulesEngine));

            try
            {
                LoggersManager.GetLogger(LoggerType.Main)
                    .Debug("Serializing smart config rules to JSON...");

                // Only the engine's GetRules result is serialized, as a collection with one
                // element per rule; its Count goes into the log below.
                var serializableRules = rulesEngine.GetRules().ToSerializable();
                string json = JsonConvert.SerializeObject(serializableRules, _jsonSettings);

                LoggersManager.GetLogger(LoggerType.Main)
                    .Debug($"Smart config rules serialized to JSON successfully ({serializableRules.Count} rules)");
                return json;
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.Main)
                    .Error($"Failed to serialize smart config rules: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Deserializes JSON data back into a list of ISmartConfigRule instances.
        /// </summary>
        public List<ISmartConfigRule> Deserialize(string json)
        {
            // Empty input throws rather than producing an empty list.
            if (string.IsNullOrEmpty(json))
                throw new ArgumentNullException(nameof(json));

            try
            {
                LoggersManager.GetLogger(LoggerType.Main)
                    .Debug("Deserializing JSON to smart config rules...");

                var serializableRules = JsonConvert.DeserializeObject<List<SerializableSmartConfigRule>>(json, _jsonSettings);
                // The JSON literal null gives a null list, which becomes an empty list here; a
                // successful call therefore never returns null, because rules.Count below is read
                // before returning.
                if (serializableRules == null)
                {
                    LoggersManager.GetLogger(LoggerType.Main)
                        .Warn("Deserialized rules list is null, returning empty list");
                    return new List<ISmartConfigRule>();
                }

                var rules = serializableRules.ToSmartConfigRules();

                LoggersManager.GetLogger(LoggerType.Main)
                    .Debug($"Smart config rules deserialized from JSON successfully ({rules.Count} rules)");
                return rules;
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.Main)
                    .Error($"Failed to deserialize smart config rules: {ex.Message}");
                // Logged and rethrown with the original stack trace, including JSON parse errors
                // and mapping failures.
                throw;
            }
        }
    }
}
