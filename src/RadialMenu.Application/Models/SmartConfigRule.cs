using System.Collections.Generic;
using Rhino.DocObjects;

namespace RadialMenu.Application.Models
{
    /// <summary>
    /// A rule choosing a menu configuration for a selection of Rhino object types.
    /// </summary>
    public interface ISmartConfigRule
    {
        string ConfigName { get; }

        /// <summary>
        /// The object types the selection is made of; a null criterion stands for an empty selection.
        /// </summary>
        IEnumerable<ObjectType?> Criteria { get; }
    }

    public sealed class SmartConfigRule : ISmartConfigRule
    {
        public SmartConfigRule(string configName, ObjectType?[] criteria)
        {
            ConfigName = configName;
            // The array is stored as given, not copied, so later changes to it change the rule.
            Criteria = criteria;
        }

        public string ConfigName { get; }

        public IEnumerable<ObjectType?> Criteria { get; }
    }
}
