using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Drawing;
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Serializers;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Services
{
	/// <summary>
	/// Layout: &lt;root&gt;/MenuData/&lt;config&gt;/menu-hierarchy.json, with icons in
	/// &lt;config&gt;/icons/&lt;menu item guid&gt;.frames.
	/// </summary>
	public class MenuDataSerializationService
	{
		private const string DefaultConfigsFolder = "MenuData";
		private const string DefaultDataFileName = "menu-hierarchy.json";
		private const string MultiFrameIconSidecarSuffix = ".frames";

		private readonly string _baseMenuDataDirectory;
		private readonly IStorageBackend _storageBackend;
		private readonly IIconStorageBackend _iconStorageBackend;
		private readonly MenuHierarchySerializer _serializer;

		public MenuDataSerializationService(
			string rootDirectory,
			IStorageBackend storageBackend = null,
			IIconStorageBackend iconStorageBackend = null)
		{
			// Throws on a null root. The field is then replaced by the "MenuData" subfolder below
			// it.
			_baseMenuDataDirectory = rootDirectory ??
				throw new ArgumentNullException(nameof(rootDirectory));
			_baseMenuDataDirectory = Path.Combine(rootDirectory, DefaultConfigsFolder);
			_storageBackend = storageBackend ?? new FileSystemStorageBackend();
			_iconStorageBackend = iconStorageBackend ?? new FileSystemIconStorageBackend();

			// Ensure base menu data directory exists
			_storageBackend.CreateDirectory(_baseMenuDataDirectory);

			_serializer = new MenuHierarchySerializer();

			LoggersManager.GetLogger(LoggerType.Main)
				.Info($"MenuDataSerializationService initialized - Base directory: {_baseMenuDataDirectory}");
		}

		/// <summary>
		/// Creates a serializable representation of the given menu levels.
		/// </summary>
		public string Serialize(MenuContents menuHierarchy, string configName)
		{
			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Serializing menu hierarchy to JSON");

				// Resolve the icons directory for this config
				string iconsDirectory = GetIconsDirectory(configName);

				// Check for data issues before serialization
				if (menuHierarchy == null || menuHierarchy.Count == 0)
				{
					LoggersManager.GetLogger(LoggerType.Main)
						.Warn("No menu data to serialize");
				}

				// A null or empty hierarchy is only warned about and is still passed to the
				// serializer.
				return _serializer.Serialize(menuHierarchy, iconsDirectory);
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to serialize menu data for config '{configName}': {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Deserializes JSON data back into a new MenuContents object.
		/// </summary>
		public MenuContents Deserialize(string json, RadialMenuSettings appSettings)
		{
			// An empty string is rejected with ArgumentNullException as well.
			if (string.IsNullOrEmpty(json))
				throw new ArgumentNullException(nameof(json));
			if (appSettings == null)
				throw new ArgumentNullException(nameof(appSettings));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Deserializing JSON to menu hierarchy");

				// Provide an icon loader function to the serializer
				var menuData = _serializer.Deserialize(json, appSettings, _iconStorageBackend.LoadIcon);

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Menu levels deserialized from JSON successfully");
				return menuData;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to deserialize menu data for config: {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Writes the serialized JSON string to the per-config JSON file on disk.
		/// </summary>
		public void WriteToDisk(string configName, string json)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));
			if (string.IsNullOrEmpty(json))
				throw new ArgumentNullException(nameof(json));

			try
			{
				// Ensure config directory exists
				string configDirectory = GetConfigDirectory(configName);
				// The config folder is created on every write, so a new config name works without
				// calling CreateConfigDirectory first.
				_storageBackend.CreateDirectory(configDirectory);

				var filePath = Path.Combine(configDirectory, DefaultDataFileName);
				_storageBackend.WriteAllText(filePath, json);

				LoggersManager.GetLogger(LoggerType.Main)
					.Info($"Menu data written to disk for config: {configName}");
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to write menu data to disk for config '{configName}': {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Reads the serialized JSON string from the per-config JSON file on disk.
		/// </summary>
		public string ReadFromDisk(string configName)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));

			var filePath = Path.Combine(GetConfigDirectory(configName), DefaultDataFileName);
			// A missing file returns null instead of throwing. The check sits outside the try, so
			// it is not logged as an error.
			if (!_storageBackend.FileExists(filePath))
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"No menu data file found for config: {configName}");
				return null;
			}

			try
			{
				var json = _storageBackend.ReadAllText(filePath);
				LoggersManager.GetLogger(LoggerType.Main)
					.Info($"Menu data read from disk for config: {configName}");
				return json;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to read menu data from disk for config '{configName}': {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Checks if menu data file exists for the specified config.
		/// </summary>
		public bool Exists(string configName)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));

			var filePath = Path.Combine(GetConfigDirectory(configName), DefaultDataFileName);
			return _storageBackend.FileExists(filePath);
		}

		/// <summary>
		/// Gets all available config names by scanning the MenuData directory.
		/// Returns "Default" if no configs are found or if the directory doesn't exist.
		/// </summary>
		public string[] GetAvailableConfigsOnDisk()
		{
			if (!_storageBackend.DirectoryExists(_baseMenuDataDirectory))
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Base menu data directory doesn't exist, returning default only");
				return new[] { SmartConfigRulesEngine.DefaultConfigName };
			}

			try
			{
				// Every subfolder counts as a config, even one without a data file. OrderBy with
				// no comparer uses the culture-sensitive default string order.
				var configDirectories = _storageBackend.GetDirectories(_baseMenuDataDirectory)
					.Select(Path.GetFileName)
					.Where(name => !string.IsNullOrEmpty(name))
					.OrderBy(name => name)
					.ToArray();

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Found {configDirectories.Length} config(s): {string.Join(", ", configDirectories)}");

				// Never returns an empty array. It falls back to the default name, which may not
				// exist on disk.
				return configDirectories.Length > 0 ? configDirectories : new[] { SmartConfigRulesEngine.DefaultConfigName };
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to get available configs: {ex.Message}");
				// Listing errors are swallowed here, unlike the read and write methods, which
				// rethrow.
				return new[] { SmartConfigRulesEngine.DefaultConfigName };
			}
		}

		/// <summary>
		/// Creates the config directory for the specified config name.
		/// </summary>
		public void CreateConfigDirectory(string configName)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));

			var configDirectory = GetConfigDirectory(configName);
			var iconsDirectory = GetIconsDirectory(configName);

			_storageBackend.CreateDirectory(configDirectory);
			_storageBackend.CreateDirectory(iconsDirectory);

			LoggersManager.GetLogger(LoggerType.Main)
				.Info($"Created config directory: {configName}");
		}

		/// <summary>
		/// Deletes the config directory and all its contents.
		/// </summary>
		public void DeleteConfigDirectory(string configName)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));
			// Compared with ==, which is ordinal and case-sensitive.
			if (configName == SmartConfigRulesEngine.DefaultConfigName)
				throw new InvalidOperationException("Cannot delete default config directory");

			var configDirectory = GetConfigDirectory(configName);
			// Deleting a missing config is a silent no-op.
			if (_storageBackend.DirectoryExists(configDirectory))
			{
				_storageBackend.DeleteDirectory(configDirectory, recursive: true);
				LoggersManager.GetLogger(LoggerType.Main)
					.Info($"Deleted config directory: {configName}");
			}
		}

		// ===== ICON MANAGEMENT METHODS =====

		/// <summary>
		/// Saves an icon sidecar entry for a menu item in the specified config.
		/// </summary>
		public void SaveIcon(string configName, Guid menuItemId, Icon icon)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));
			if (icon == null)
				throw new ArgumentNullException(nameof(icon));

			var iconsDirectory = GetIconsDirectory(configName);
			// The icons folder is created first so the icon backend always gets an existing
			// parent.
			_storageBackend.CreateDirectory(iconsDirectory);

			string iconPath = GetMenuItemIconPath(iconsDirectory, menuItemId);
			// A failed save is only logged and never throws.
			if (_iconStorageBackend.SaveIcon(icon, iconPath))
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Saved icon for menu item {menuItemId} in config {configName}");
			}
			else
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Warn($"Failed to save icon for menu item {menuItemId} in config {configName}");
			}
		}

		/// <summary>
		/// Loads an icon for a menu item from the specified config and sidecar format.
		/// </summary>
		public Icon LoadIcon(string configName, Guid menuItemId)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));

			string iconPath = _GetMenuItemIconPath(configName, menuItemId);
			return _iconStorageBackend.LoadIcon(iconPath);
		}

		/// <summary>
		/// Deletes an icon for a menu item from the specified config.
		/// </summary>
		public void DeleteIcon(string configName, Guid menuItemId)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));

			string iconPath = _GetMenuItemIconPath(configName, menuItemId);
			// A missing or undeleted icon is silent. Only a successful delete is logged.
			if (_iconStorageBackend.DeleteIcon(iconPath))
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Deleted icon for segment {menuItemId} in config {configName}");
			}
		}

		/// <summary>
		/// Gets all frame sidecar entries in the specified config's icons directory.
		/// </summary>
		public string[] GetAllIconFiles(string configName)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));

			var iconsDirectory = GetIconsDirectory(configName);
			if (!_storageBackend.DirectoryExists(iconsDirectory))
				return Array.Empty<string>();

			// Lists the "*.frames" directories, not files. Distinct removes entries a backend
			// reports twice with different case.
			return _storageBackend.GetDirectories(iconsDirectory)
				.Where(_IsMultiFrameIconSidecarDirectory)
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		/// <summary>
		/// Cleans up orphaned frame sidecar entries in the specified config's icons directory.
		/// </summary>
		public int CleanupOrphanedIcons(string configName, HashSet<Guid> usedMenuItemIds)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));
			if (usedMenuItemIds == null)
				throw new ArgumentNullException(nameof(usedMenuItemIds));

			var iconsDirectory = GetIconsDirectory(configName);
			if (!_storageBackend.DirectoryExists(iconsDirectory))
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Icons directory doesn't exist for config {configName}, no cleanup needed");
				return 0;
			}

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Starting orphaned icon cleanup for config: {configName}");

				var allIconDirectories = _storageBackend.GetDirectories(iconsDirectory)
					.Where(_IsMultiFrameIconSidecarDirectory)
					.Distinct(StringComparer.OrdinalIgnoreCase)
					.ToArray();

				int deletedCount = 0;

				// The name without ".frames" must parse as a Guid. Entries that do not parse are
				// logged and kept, never deleted.
				foreach (var iconPath in allIconDirectories)
				{
					// Extract menu item ID from filename (filename should be a GUID)
					if (Guid.TryParse(_GetMenuItemIdFromFramesDirectory(iconPath), out Guid menuItemId))
					{
						// If this menu item ID is not in the used set, delete its icon
						if (!usedMenuItemIds.Contains(menuItemId))
						{
							// Counts only deletions the backend confirms.
							if (_iconStorageBackend.DeleteIcon(iconPath))
							{
								deletedCount++;
								LoggersManager.GetLogger(LoggerType.Main)
									.Debug($"Deleted orphaned icon entry: {iconPath}");
							}
						}
					}
					else
					{
						LoggersManager.GetLogger(LoggerType.Main)
							.Warn($"Found icon entry with invalid GUID filename: {iconPath}");
					}
				}

				LoggersManager.GetLogger(LoggerType.Main)
					.Info($"Icon cleanup completed for config {configName}: {deletedCount} orphaned files removed");
				return deletedCount;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to cleanup orphaned icons for config '{configName}': {ex.Message}");
				// Any failure returns 0, even if some entries were already deleted before it.
				return 0;
			}
		}

		/// <summary>
		/// Gets the full path to the directory for the specified config name.
		/// </summary>
		public string GetConfigDirectory(string configName)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));
			return Path.Combine(_baseMenuDataDirectory, configName);
		}

		/// <summary>
		/// Gets the full path to the icons directory for the specified config name.
		/// </summary>
		public string GetIconsDirectory(string configName)
		{
			if (string.IsNullOrEmpty(configName))
				throw new ArgumentNullException(nameof(configName));
			return Path.Combine(GetConfigDirectory(configName), "icons");
		}

		public static string GetMenuItemIconPath(string iconsDirectory, Guid menuItemId)
		{
			if (string.IsNullOrEmpty(iconsDirectory))
			{
				throw new ArgumentNullException(nameof(iconsDirectory));
			}

			// Uses the default Guid format, which is 36 hyphenated lowercase hex characters,
			// followed by ".frames".
			return Path.Combine(iconsDirectory, $"{menuItemId}{MultiFrameIconSidecarSuffix}");
		}

		private string _GetMenuItemIconPath(string configName, Guid menuItemId)
		{
			return GetMenuItemIconPath(GetIconsDirectory(configName), menuItemId);
		}

		private static bool _IsMultiFrameIconSidecarDirectory(string path)
		{
			// The extension test ignores case, so "X.FRAMES" also counts as a sidecar.
			return !string.IsNullOrEmpty(path) &&
					string.Equals(
						Path.GetExtension(path),
						MultiFrameIconSidecarSuffix,
						StringComparison.OrdinalIgnoreCase);
		}

		private static string _GetMenuItemIdFromFramesDirectory(string framesDirectoryPath)
		{
			if (string.IsNullOrEmpty(framesDirectoryPath))
			{
				// Returns null or empty unchanged. Guid.TryParse then fails, and the caller logs
				// and skips the entry.
				return framesDirectoryPath;
			}

			return Path.GetFileNameWithoutExtension(framesDirectoryPath);
		}
	}
}
