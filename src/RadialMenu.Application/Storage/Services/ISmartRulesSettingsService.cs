using System.Collections.Generic;

using RadialMenu.Application.Models;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Loads and saves the smart rules choosing a menu configuration for the selected objects.
    /// </summary>
    public interface ISmartRulesSettingsService
    {
        /// <summary>
        /// RadialMenuForm wraps the returned list in a new SmartConfigRulesEngine on every reload.
        /// </summary>
        List<ISmartConfigRule> Load();
        void Save(SmartConfigRulesEngine rulesEngine);
        string Serialize(SmartConfigRulesEngine rulesEngine);
        List<ISmartConfigRule> Deserialize(string json);
    }
}
