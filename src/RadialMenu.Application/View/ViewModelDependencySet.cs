using RadialMenu.Application.Storage.Services;
using RadialMenu.Licensing;

namespace RadialMenu.Application.View
{
    // The services a menu window reads and writes its storage through, and the licence it checks.
    public sealed class ViewModelDependencySet
    {
        /// <summary>
        /// required forces every object initialiser to set each service, so an omitted dependency
        /// is caught at compile time.
        /// </summary>
        public required IMenuDataSettingsService MenuDataSettingsService { get; set; }

        public required IAppSettingsService AppSettingsService { get; set; }

        public required ISmartRulesSettingsService SmartRulesSettingsService { get; set; }

        public required LicenseManager LicenseManager { get; set; }
    }
}
