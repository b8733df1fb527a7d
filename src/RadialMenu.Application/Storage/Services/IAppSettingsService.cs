/*
 * Contract for the application settings store; RadialMenuForm reads the current settings through
 * GetSnapshot each time it reloads from storage.
 */
using RadialMenu.Application.Models;

namespace RadialMenu.Application.Storage.Services
{
    /// <summary>
    /// Loads, keeps and saves the application settings.
    /// </summary>
    public interface IAppSettingsService
    {
        ApplicationSettings Load();
        ApplicationSettings GetSnapshot();
        void Replace(ApplicationSettings applicationSettings);
        void Save();
        string Serialize(ApplicationSettings applicationSettings);
        ApplicationSettings Deserialize(string json);
    }
}
