using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace RadialMenu.Application.Models
{
    /// <summary>
    /// Holds the smart rules in order and picks the menu configuration for the selected object types.
    /// </summary>
    public sealed class SmartConfigRulesEngine
    {
        public const string DefaultConfigName = "Default";

        private readonly List<ISmartConfigRule> _rules;

        public SmartConfigRulesEngine(IEnumerable<ISmartConfigRule>? rules = null)
        {
            _rules = rules?.ToList() ?? new List<ISmartConfigRule>();
        }

        /// <summary>
        /// Returns the live list. Reordering it changes which rule matches, since the first match
        /// wins.
        /// </summary>
        public List<ISmartConfigRule> GetRules() => _rules;

        /// <summary>
        /// The config of the first rule whose criteria cover every selected object type (a null criterion
        /// covers an empty selection), else the default config.
        /// </summary>
        public string GetConfigName(IEnumerable<ObjectType> selectedObjectTypes)
        {
            var selected = selectedObjectTypes.Distinct().ToList();
            // Example: a selection of [Curve, Mesh] against rule A {Curve} and then rule B {Curve,
            // Mesh, Brep} picks B. A rule may list more types than are selected.
            var rule = _rules.FirstOrDefault(r => selected.Count == 0
                ? r.Criteria.Contains(null)
                : selected.All(type => r.Criteria.Contains(type)));
            return rule?.ConfigName ?? DefaultConfigName;
        }
    }
}
