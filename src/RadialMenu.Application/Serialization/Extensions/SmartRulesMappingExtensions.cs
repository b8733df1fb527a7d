using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Models;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Extensions
{
    /// <summary>
    /// Converts smart rules to and from their serializable form. Criteria are stored as ObjectType
    /// names produced by ToString, and a rule that fails to convert is logged and dropped rather
    /// than failing the whole list.
    /// </summary>
    public static class SmartRulesMappingExtensions
    {
        /// <summary>
        /// Converts an ISmartConfigRule to a SerializableSmartConfigRule
        /// </summary>
        /// <param name="rule">The rule to convert</param>
        /// <returns>The serializable rule</returns>
        public static SerializableSmartConfigRule ToSerializable(this ISmartConfigRule rule)
        {
            return new SerializableSmartConfigRule
            {
                MenuName = rule.ConfigName,
                Criteria = rule.Criteria.Select(c => c?.ToString()).ToList()
            };
        }

        /// <summary>
        /// Converts a list of ISmartConfigRule to a list of SerializableSmartConfigRule
        /// </summary>
        /// <param name="rules">The rules to convert</param>
        /// <returns>The list of serializable rules</returns>
        public static List<SerializableSmartConfigRule> ToSerializable(this IEnumerable<ISmartConfigRule> rules)
        {
            return rules.Select(r => r.ToSerializable()).ToList();
        }

        /// <summary>
        /// Converts a SerializableSmartConfigRule to an ISmartConfigRule
        /// </summary>
        /// <param name="serializableRule">The serializable rule to convert</param>
        /// <returns>The reconstructed ISmartConfigRule</returns>
        public static ISmartConfigRule ToSmartConfigRule(this SerializableSmartConfigRule serializableRule)
        {
            // Any exception here, such as a null Criteria list or a failure in the SmartConfigRule
            // constructor, is logged and turned into a null result.
            try
            {
                var criteria = serializableRule.Criteria
                    .Select(ParseObjectTypeCriteria)
                    .ToArray();

                return new SmartConfigRule(serializableRule.MenuName, criteria);
            }
            catch (Exception ex)
            {
                // The null-conditional lets the log line itself survive a null serializableRule.
                LoggersManager.GetLogger(LoggerType.DEFAULT).Error("Failed to convert serializable rule with ConfigId: " + serializableRule?.MenuName + " - " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Converts a list of SerializableSmartConfigRule to a list of ISmartConfigRule
        /// </summary>
        /// <param name="serializableRules">The serializable rules to convert</param>
        /// <returns>The list of reconstructed ISmartConfigRules</returns>
        public static List<ISmartConfigRule> ToSmartConfigRules(this List<SerializableSmartConfigRule> serializableRules)
        {
            // Rules that failed conversion come back as null and are filtered out here, so one bad
            // rule never blocks the others from loading.
            return serializableRules.Select(r => r.ToSmartConfigRule())
                             .Where(r => r != null)
                             .ToList();
        }

        #region Helper Methods

        /// <summary>
        /// Parses an ObjectType criteria string back to ObjectType?
        /// </summary>
        private static ObjectType? ParseObjectTypeCriteria(string? criteriaString)
        {
            // Null and empty strings mean "no criterion" and map to a null entry without a
            // warning.
            if (string.IsNullOrEmpty(criteriaString))
            {
                return null;
            }

            // The parse is case-insensitive and also accepts numeric strings and comma-separated
            // names, so any text ObjectType.ToString produced parses back.
            if (Enum.TryParse<ObjectType>(criteriaString, true, out var objectType))
            {
                return objectType;
            }

            // Log warning for unparseable criteria
            LoggersManager.GetLogger(LoggerType.DEFAULT).Warn("Failed to parse ObjectType from string: " + criteriaString);
            // An unknown name becomes a null entry rather than an exception, so the rule still
            // loads with its other criteria.
            return null;
        }

        #endregion
    }
}
