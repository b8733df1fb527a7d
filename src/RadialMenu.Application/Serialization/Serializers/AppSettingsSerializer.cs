/*
 * Converts ApplicationSettings to and from indented JSON by mapping through
 * SerializableApplicationSettings with the ToSerializable and ToApplicationSettings extensions,
 * while Newtonsoft.Json does the text work using one settings object built in the constructor.
 * Argument checks run before the try blocks, so those exceptions are not logged. Any failure
 * inside a try block is logged at error level and rethrown unchanged.
 */
using System;
using Newtonsoft.Json;
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Extensions;
using RadialMenu.Application.Serialization.Models;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Serializers
{
	/// <summary>
	/// Serializer for converting ApplicationSettings to/from JSON and object representations.
	/// </summary>
	public class AppSettingsSerializer
	{
		private readonly JsonSerializerSettings _jsonSettings;

		/// <summary>
		/// Initializes a new instance of the AppSettingsSerializer.
		/// </summary>
		public AppSettingsSerializer()
		{
			// Null properties are left out of the output, and JSON nulls are skipped on read, so a
			// null section in the input keeps its initializer value.
			_jsonSettings = new JsonSerializerSettings
			{
				Formatting = Formatting.Indented,
				NullValueHandling = NullValueHandling.Ignore,
				DefaultValueHandling = DefaultValueHandling.Include,
				DateFormatHandling = DateFormatHandling.IsoDateFormat
			};
		}

		/// <summary>
		/// Serializes ApplicationSettings to JSON string.
		/// </summary>
		public string Serialize(ApplicationSettings applicationSettings)
		{
			if (applicationSettings == null)
				throw new ArgumentNullException(nameof(applicationSettings));
			// nameof yields just "RadialMenuSettings" as the parameter name here.
			if (applicationSettings.RadialMenuSettings == null)
				throw new ArgumentNullException(nameof(applicationSettings.RadialMenuSettings));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Serializing app settings to JSON...");

				var serializableData = applicationSettings.ToSerializable();
				string json = JsonConvert.SerializeObject(serializableData, _jsonSettings);

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("App settings serialized to JSON successfully");
				return json;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to serialize app settings: {ex.Message}");
				// A bare throw keeps the original stack trace for the caller.
				throw;
			}
		}

		/// <summary>
		/// Deserializes JSON data back into ApplicationSettings.
		/// </summary>
		public ApplicationSettings Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
				throw new ArgumentNullException(nameof(json));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Deserializing JSON to app settings...");

				var serializableData = JsonConvert.DeserializeObject<SerializableApplicationSettings>(json, _jsonSettings);
				// The JSON literal null deserializes to null; this method then returns null
				// instead of throwing, so callers must check the result.
				if (serializableData == null)
				{
					LoggersManager.GetLogger(LoggerType.Main)
						.Warn("Deserialized settings is null");
					return null;
				}

				var applicationSettings = serializableData.ToApplicationSettings();

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("App settings deserialized from JSON successfully");
				return applicationSettings;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to deserialize app settings: {ex.Message}");
				throw;
			}
		}
	}
}
