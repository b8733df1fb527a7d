/*
 * Converts MenuContents to and from indented JSON through SerializableMenuData, using the
 * ToSerializable and ToMenuHierarchy mapping extensions around Newtonsoft.Json. Serialize needs
 * the icons directory so the mapping can refer to icon storage. Deserialize needs the
 * RadialMenuSettings and an optional icon loader to rebuild the menus. Failures inside the try
 * blocks are logged and rethrown, while argument checks throw before any logging.
 */
using System;
using Eto.Drawing;
using Newtonsoft.Json;
using RadialMenu.Application.Serialization.Extensions;
using RadialMenu.Application.Serialization.Models;
using RadialMenu.Controls.RadialMenu.Models.Menus;
using RadialMenu.Controls.RadialMenu.Models.Settings;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Serializers
{
	/// <summary>
	/// Serializer for converting MenuContents to/from JSON and object representations.
	/// Acts as a facade over MenuHierarchyMappingExtensions for consistent API.
	/// </summary>
	public class MenuHierarchySerializer
	{
		private readonly JsonSerializerSettings _jsonSettings;

		/// <summary>
		/// Initializes a new instance of the MenuHierarchySerializer.
		/// </summary>
		public MenuHierarchySerializer()
		{
			// Same options as AppSettingsSerializer: indented output, with nulls omitted on write
			// and skipped on read.
			_jsonSettings = new JsonSerializerSettings
			{
				Formatting = Formatting.Indented,
				NullValueHandling = NullValueHandling.Ignore,
				DefaultValueHandling = DefaultValueHandling.Include,
				DateFormatHandling = DateFormatHandling.IsoDateFormat
			};
		}

		/// <summary>
		/// Serializes MenuContents to JSON string.
		/// </summary>
		public string Serialize(MenuContents menuHierarchy, string iconsDirectory)
		{
			if (menuHierarchy == null)
				throw new ArgumentNullException(nameof(menuHierarchy));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Serializing menu data to JSON...");

				// iconsDirectory is not checked here and is handed to the mapping extension as
				// given, even if it is null or empty.
				var serializableData = menuHierarchy.ToSerializable(iconsDirectory);
				string json = JsonConvert.SerializeObject(serializableData, _jsonSettings);

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Menu data serialized to JSON successfully");
				return json;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to serialize menu data: {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Deserializes JSON data back into MenuContents.
		/// </summary>
		public MenuContents Deserialize(string json, RadialMenuSettings appSettings, Func<string, Icon> iconLoader = null)
		{
			// An empty string also throws ArgumentNullException; a whitespace-only string passes
			// and reaches the JSON parser.
			if (string.IsNullOrEmpty(json))
				throw new ArgumentNullException(nameof(json));
			if (appSettings == null)
				throw new ArgumentNullException(nameof(appSettings));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Deserializing JSON to menu levels...");

				var serializableData = JsonConvert.DeserializeObject<SerializableMenuData>(json, _jsonSettings);

				// iconLoader defaults to null and is passed through unchanged, so the mapping
				// extension decides what happens without one.
				var menuData = serializableData.ToMenuHierarchy(appSettings, iconLoader);

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Menu levels deserialized from JSON successfully");
				return menuData;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to deserialize menu data: {ex.Message}");
				throw;
			}
		}
	}
}
