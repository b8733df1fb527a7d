/*
 * Keeps the smart rules JSON in one file under a Rules folder of the root directory. A
 * SmartRulesSerializer handles text conversion and an IStorageBackend handles file access.
 * Serialize and Deserialize only convert, while WriteToDisk, ReadFromDisk, Exists and Delete only
 * touch the file. Saving is therefore Serialize followed by WriteToDisk, and loading is
 * ReadFromDisk followed by Deserialize. The rules directory is created in the constructor and
 * again before each write.
 */
using RadialMenu.Application.Models;
using RadialMenu.Application.Serialization.Serializers;
using RadialMenu.Utilities.Loggers;
using System;
using System.Collections.Generic;
using System.IO;

namespace RadialMenu.Application.Serialization.Services
{
	/// <summary>
	/// Service for serializing and deserializing smart config rules to/from JSON.
	/// </summary>
	public class SmartRulesSerializationService
	{
		private const string DefaultRulesFolder = "Rules";
		private const string DefaultFileName = "smart-rules.json";

		/// <summary>
		/// The file path is fixed at construction, and WriteToDisk, ReadFromDisk, Exists, Delete
		/// and GetFilePath all use it.
		/// </summary>
		private readonly string _rulesDirectory;
		private readonly string _rulesFilePath;
		private readonly IStorageBackend _storageBackend;
		private readonly SmartRulesSerializer _serializer;

		public SmartRulesSerializationService(
			string rootDirectory,
			string fileName = DefaultFileName,
			IStorageBackend storageBackend = null)
		{
			// This assignment only serves to throw on a null root; the next line overwrites it
			// with the Rules subfolder.
			_rulesDirectory = rootDirectory ??
				throw new ArgumentNullException(nameof(rootDirectory));
			_rulesDirectory = Path.Combine(rootDirectory, DefaultRulesFolder);
			// For example, root "/data" with the default name gives
			// "/data/Rules/smart-rules.json". A null fileName makes Path.Combine throw, and a
			// rooted fileName replaces the whole path.
			_rulesFilePath = Path.Combine(_rulesDirectory, fileName);
			// Without a supplied backend, a FileSystemStorageBackend is created, and all file
			// access goes through whichever backend is held here.
			_storageBackend = storageBackend ?? new FileSystemStorageBackend();

			// Ensure rules directory exists
			_storageBackend.CreateDirectory(_rulesDirectory);

			_serializer = new SmartRulesSerializer();

			LoggersManager.GetLogger(LoggerType.Main)
				.Info($"SmartRulesSerializationService initialized - Path: {_rulesFilePath}");
		}

		/// <summary>
		/// Serializes the smart rules engine to JSON string.
		/// </summary>
		public string Serialize(SmartConfigRulesEngine rulesEngine)
		{
			if (rulesEngine == null)
				throw new ArgumentNullException(nameof(rulesEngine));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Serializing smart config rules to JSON...");

				// The serializer logs its own debug and error lines, so each call and each failure
				// is logged twice.
				string json = _serializer.Serialize(rulesEngine);

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Smart config rules serialized to JSON successfully");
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
		/// Deserializes JSON data back into a list of rules.
		/// </summary>
		public List<ISmartConfigRule> Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
				throw new ArgumentNullException(nameof(json));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug("Deserializing JSON to smart config rules...");

				// A JSON null comes back from the serializer as an empty list, not null.
				var rules = _serializer.Deserialize(json);

				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Smart config rules deserialized from JSON successfully");
				return rules;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to deserialize smart config rules: {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Writes the serialized JSON string to disk.
		/// </summary>
		public void WriteToDisk(string json)
		{
			if (string.IsNullOrEmpty(json))
				throw new ArgumentNullException(nameof(json));

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Info("Writing smart config rules to disk...");

				// The folder is created again here, so a write still works if it was removed after
				// construction.
				_storageBackend.CreateDirectory(_rulesDirectory);
				_storageBackend.WriteAllText(_rulesFilePath, json);

				LoggersManager.GetLogger(LoggerType.Main)
					.Info($"Smart config rules written to disk: {_rulesFilePath}");
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to write smart config rules to disk: {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Reads the serialized JSON string from disk.
		/// </summary>
		public string ReadFromDisk()
		{
			// A missing file returns null instead of throwing, so callers must treat null as no
			// saved rules; this check is outside the try block and is not logged as an error.
			if (!_storageBackend.FileExists(_rulesFilePath))
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Debug($"Rules file not found: {_rulesFilePath}");
				return null;
			}

			try
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Info("Reading smart config rules from disk...");

				var json = _storageBackend.ReadAllText(_rulesFilePath);

				LoggersManager.GetLogger(LoggerType.Main)
					.Info($"Smart config rules read from disk: {_rulesFilePath}");
				return json;
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to read smart config rules from disk: {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Checks if the rules file exists.
		/// </summary>
		public bool Exists()
		{
			return _storageBackend.FileExists(_rulesFilePath);
		}

		/// <summary>
		/// Deletes the rules file from disk.
		/// </summary>
		public void Delete()
		{
			try
			{
				// Deleting a missing file does nothing; failures from the backend are logged and
				// rethrown.
				if (_storageBackend.FileExists(_rulesFilePath))
				{
					_storageBackend.DeleteFile(_rulesFilePath);
					LoggersManager.GetLogger(LoggerType.Main)
						.Info($"Rules file deleted: {_rulesFilePath}");
				}
			}
			catch (Exception ex)
			{
				LoggersManager.GetLogger(LoggerType.Main)
					.Error($"Failed to delete rules file: {ex.Message}");
				throw;
			}
		}

		/// <summary>
		/// Gets the file path for diagnostic purposes.
		/// </summary>
		public string GetFilePath()
		{
			return _rulesFilePath;
		}
	}
}
