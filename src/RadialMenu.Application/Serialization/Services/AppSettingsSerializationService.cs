/*
 * Reads and writes the application settings file and converts it to and from ApplicationSettings.
 * It also holds the embedded-resource stores that let demo backends serve bundled files as if they
 * were on disk. AppSettingsSerializationService fixes one file path under <root>/Settings at
 * construction and sends the constructor's directory call and all file calls through an
 * IStorageBackend, so the same calls work against the real filesystem or a read-only demo store.
 * JSON conversion is kept apart from I/O: callers pair Serialize with WriteToDisk, and
 * ReadFromDisk with Deserialize. DemoEmbeddedResourceStore indexes this assembly's manifest
 * resources that share one name prefix, keyed by their relative path. It answers file, directory
 * and listing queries by mapping each incoming absolute path onto that index. The settings and
 * menu-data wrappers each fix a folder name and a prefix for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using RadialMenu.Application.Models;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Application.Serialization.Services
{
    /// <summary>
    /// Service to serialize and deserialize ApplicationSettings.
    /// This service handles disk I/O operations for application settings.
    /// </summary>
    public class AppSettingsSerializationService
    {
        /// <summary>
        /// Subfolder created beneath the root passed to the constructor; for example, root
        /// "C:/data" gives "C:/data/Settings".
        /// </summary>
        private const string DefaultSettingsFolder = "Settings";
        private const string DefaultFileName = "settings.json";
        
        private readonly string _settingsDirectory;
        private readonly string _settingsFilePath;
        /// <summary>
        /// The constructor's directory call and all file operations go through this backend; when
        /// none is supplied, the constructor uses FileSystemStorageBackend.
        /// </summary>
        private readonly IStorageBackend _storageBackend;
        private readonly Serializers.AppSettingsSerializer _serializer;

        /// <summary>
        /// Initializes a new instance of the AppSettingsSerializationService.
        /// Creates the settings directory if it doesn't exist.
        /// </summary>
        /// <param name="rootDirectory">The root directory of RadialMenu data</param>
        /// <param name="fileName">The settings file name (defaults to settings.json)</param>
        /// <param name="storageBackend">Optional storage backend (defaults to filesystem).</param>
        public AppSettingsSerializationService(string rootDirectory, string fileName = DefaultFileName, IStorageBackend storageBackend = null)
        {
            // This assignment only enforces the null check; the next line replaces the value with
            // the Settings subfolder path.
            _settingsDirectory = rootDirectory ?? throw new ArgumentNullException(nameof(rootDirectory));
            _settingsDirectory = Path.Combine(rootDirectory, DefaultSettingsFolder);
            // A null backend selects the real filesystem; the read-only demo backends in this
            // namespace ignore the directory call below.
            _storageBackend = storageBackend ?? new FileSystemStorageBackend();
            // Creating the directory here means the folder exists before the first write; on the
            // filesystem, Directory.CreateDirectory does nothing if it already exists.
            _storageBackend.CreateDirectory(_settingsDirectory);
            
            // fileName is combined as given; a rooted fileName would make Path.Combine return it
            // unchanged, so the settings folder would not be used.
            _settingsFilePath = Path.Combine(_settingsDirectory, fileName);
            _serializer = new Serializers.AppSettingsSerializer();
            
            LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                .Info($"AppSettingsSerializationService initialized - Path: {_settingsFilePath}");
        }

        /// <summary>
        /// Serializes ApplicationSettings to JSON string.
        /// </summary>
        /// <param name="applicationSettings">The settings to serialize</param>
        /// <returns>JSON string representation of the settings</returns>
        public string Serialize(ApplicationSettings applicationSettings)
        {
            // Null is rejected before the try, so an argument error is not logged as a
            // serialization failure.
            if (applicationSettings == null)
            {
                throw new ArgumentNullException(nameof(applicationSettings));
            }

            // Any failure from the serializer is logged with its message and then rethrown with
            // throw;, so callers still see the original exception and stack trace.
            try
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Debug("Serializing app settings to JSON...");
                
                string json = _serializer.Serialize(applicationSettings);
                
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Debug("App settings serialized to JSON successfully");
                
                return json;
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Error($"Failed to serialize app settings: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Deserializes JSON string to ApplicationSettings.
        /// </summary>
        /// <param name="json">The JSON string to deserialize</param>
        /// <returns>Deserialized ApplicationSettings</returns>
        public ApplicationSettings Deserialize(string json)
        {
            // An empty string is treated like null and raises ArgumentNullException, so the null
            // that ReadFromDisk returns for a missing file must be checked before calling this.
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentNullException(nameof(json));
            }

            try
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Debug("Deserializing JSON to app settings...");
                
                ApplicationSettings settings = _serializer.Deserialize(json);
                
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Debug("App settings deserialized from JSON successfully");
                
                return settings;
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Error($"Failed to deserialize app settings: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Writes JSON content to the settings file.
        /// </summary>
        /// <param name="json">The JSON content to write</param>
        public void WriteToDisk(string json)
        {
            // Null or empty JSON is refused, so an empty settings file is never written through
            // this method.
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentNullException(nameof(json));
            }

            try
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Info($"Writing app settings to disk...");
                
                // The directory is created again before each write in case it was removed after
                // construction. On the read-only demo backends, both calls return without writing
                // or raising, so the write appears to succeed.
                _storageBackend.CreateDirectory(_settingsDirectory);
                _storageBackend.WriteAllText(_settingsFilePath, json);
                
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Info($"App settings written to disk: {_settingsFilePath}");
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Error($"Failed to write app settings to disk: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Reads JSON content from the settings file.
        /// </summary>
        /// <returns>The JSON content, or null if file doesn't exist</returns>
        public string ReadFromDisk()
        {
            // A missing file returns null rather than throwing; the check sits outside the try, so
            // only failures during the read itself are logged as errors.
            if (!_storageBackend.FileExists(_settingsFilePath))
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Debug($"Settings file not found: {_settingsFilePath}");
                return null;
            }

            try
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Info($"Reading app settings from disk...");
                
                // On the filesystem the file can still vanish between the existence check and this
                // read; the resulting exception is logged and rethrown.
                string json = _storageBackend.ReadAllText(_settingsFilePath);
                
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Info($"App settings read from disk: {_settingsFilePath}");
                
                return json;
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Error($"Failed to read app settings from disk: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Checks if the settings file exists on disk.
        /// </summary>
        /// <returns>True if the file exists</returns>
        public bool Exists()
        {
            // Same existence test that ReadFromDisk uses, so true here means ReadFromDisk will
            // attempt a read rather than return null.
            return _storageBackend.FileExists(_settingsFilePath);
        }

        /// <summary>
        /// Deletes the settings file from disk.
        /// </summary>
        public void Delete()
        {
            try
            {
                // A file that does not exist is skipped without error. With the demo backends,
                // FileExists can be true while DeleteFile does nothing, so the success message is
                // logged but the resource remains.
                if (_storageBackend.FileExists(_settingsFilePath))
                {
                    _storageBackend.DeleteFile(_settingsFilePath);
                    LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                        .Info($"Settings file deleted: {_settingsFilePath}");
                }
            }
            catch (Exception ex)
            {
                LoggersManager.GetLogger(LoggerType.ApplicationStorage)
                    .Error($"Failed to delete settings file: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Gets the full path to the settings file.
        /// </summary>
        /// <returns>The settings file path</returns>
        public string GetFilePath()
        {
            // Returns the path fixed at construction; whether the file exists is not checked.
            return _settingsFilePath;
        }
    }

    /// <summary>
    /// Settings view of DemoEmbeddedResourceStore: resources named "RadialMenu.Demo.Settings/..."
    /// appear under &lt;root&gt;/Settings, the same folder AppSettingsSerializationService uses.
    /// </summary>
    internal sealed class DemoAppSettingsEmbeddedResourceStore
    {
        internal const string ResourcePrefix = "RadialMenu.Demo.Settings/";
        private readonly DemoEmbeddedResourceStore _innerStore;

        /// <summary>
        /// rootStoragePath must be non-blank, or the inner store throws ArgumentNullException.
        /// </summary>
        public DemoAppSettingsEmbeddedResourceStore(string rootStoragePath)
        {
            _innerStore = new DemoEmbeddedResourceStore(
                rootStoragePath,
                "Settings",
                ResourcePrefix);
        }

        public bool FileExists(string filePath)
        {
            return _innerStore.FileExists(filePath);
        }

        public Stream OpenRead(string filePath)
        {
            return _innerStore.OpenRead(filePath);
        }

        public bool DirectoryExists(string directoryPath)
        {
            return _innerStore.DirectoryExists(directoryPath);
        }

        public string[] GetDirectories(string directoryPath)
        {
            return _innerStore.GetDirectories(directoryPath);
        }

        public string[] GetFiles(string directoryPath, string searchPattern)
        {
            return _innerStore.GetFiles(directoryPath, searchPattern);
        }
    }

    /// <summary>
    /// Read-only virtual file tree over this assembly's embedded resources. Resource names that
    /// start with the prefix become keys in a case-insensitive relative-path index; for example,
    /// "RadialMenu.Demo.Settings/settings.json" becomes "settings.json". Each query converts its
    /// absolute path to such a key before the lookup.
    /// </summary>
    internal sealed class DemoEmbeddedResourceStore
    {
        /// <summary>
        /// Used by ToRelativePath to find the folder inside paths that do not start with the
        /// virtual root.
        /// </summary>
        private readonly string _rootFolderName;
        private readonly string _resourcePrefix;
        /// <summary>
        /// Absolute, slash-normalized path with no trailing slash; for example, root "/data" and
        /// folder "Settings" give "/data/Settings". All paths returned by listings are built from
        /// it.
        /// </summary>
        private readonly string _virtualRootPath;
        private readonly System.Reflection.Assembly _assembly;
        /// <summary>
        /// Maps each normalized relative path to its full manifest resource name; lookups ignore
        /// case.
        /// </summary>
        private readonly Dictionary<string, string> _resourceByRelativePath;

        public DemoEmbeddedResourceStore(string rootStoragePath, string rootFolderName, string resourcePrefix)
        {
            // All three arguments must be non-blank; whitespace-only values throw
            // ArgumentNullException just like null.
            if (string.IsNullOrWhiteSpace(rootStoragePath))
            {
                throw new ArgumentNullException(nameof(rootStoragePath));
            }
            if (string.IsNullOrWhiteSpace(rootFolderName))
            {
                throw new ArgumentNullException(nameof(rootFolderName));
            }
            if (string.IsNullOrWhiteSpace(resourcePrefix))
            {
                throw new ArgumentNullException(nameof(resourcePrefix));
            }

            _rootFolderName = rootFolderName;
            _resourcePrefix = resourcePrefix;
            // Resolved once with GetFullPath, so a relative root is fixed against the current
            // directory at construction time.
            _virtualRootPath = NormalizeAbsolutePath(Path.Combine(rootStoragePath, rootFolderName));
            // Only resources embedded in this assembly are indexed.
            _assembly = typeof(DemoEmbeddedResourceStore).Assembly;
            // The prefix match is ordinal and case-sensitive, while the resulting keys compare
            // ignoring case; two resource names whose remainders differ only in case make
            // ToDictionary throw ArgumentException here.
            _resourceByRelativePath = _assembly.GetManifestResourceNames()
                .Where(resourceName => resourceName.StartsWith(_resourcePrefix, StringComparison.Ordinal))
                .ToDictionary(
                    resourceName => NormalizeRelativePath(resourceName.Substring(_resourcePrefix.Length)),
                    resourceName => resourceName,
                    StringComparer.OrdinalIgnoreCase);
        }

        public bool FileExists(string filePath)
        {
            // A path that maps to a directory rather than a resource returns false, because only
            // full resource keys are in the index.
            return TryGetResourceName(filePath, out _);
        }

        public Stream OpenRead(string filePath)
        {
            // Unknown paths return null instead of throwing; the storage backends turn that null
            // into FileNotFoundException.
            if (!TryGetResourceName(filePath, out string resourceName))
            {
                return null;
            }

            // The caller owns the returned stream and must dispose it.
            return _assembly.GetManifestResourceStream(resourceName);
        }

        public bool DirectoryExists(string directoryPath)
        {
            string relativeDirectory = NormalizeRelativePath(ToRelativePath(directoryPath));
            // The virtual root itself always exists, even when no resources match the prefix.
            if (string.IsNullOrEmpty(relativeDirectory))
            {
                return true;
            }

            // The trailing slash keeps "theme" from matching a key like "themes/a.json"; a path
            // equal to a file key also counts as an existing directory here.
            string relativePrefix = relativeDirectory + "/";
            return _resourceByRelativePath.Keys.Any(path =>
                path.Equals(relativeDirectory, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(relativePrefix, StringComparison.OrdinalIgnoreCase));
        }

        public string[] GetDirectories(string directoryPath)
        {
            string relativeDirectory = NormalizeRelativePath(ToRelativePath(directoryPath));
            // At the root the prefix is empty, so every key is considered.
            string relativePrefix = string.IsNullOrEmpty(relativeDirectory)
                ? string.Empty
                : relativeDirectory + "/";

            HashSet<string> childDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string relativePath in _resourceByRelativePath.Keys)
            {
                if (!relativePath.StartsWith(relativePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string remainder = relativePath.Substring(relativePrefix.Length);
                int separatorIndex = remainder.IndexOf('/');
                // -1 means the key is a file directly in this directory, so it is skipped; only
                // keys with at least one more segment yield a child. For example, listing "themes"
                // with keys "themes/dark/a.json" and "themes/b.json" gives only "dark".
                if (separatorIndex <= 0)
                {
                    continue;
                }

                string childRelativePath = remainder.Substring(0, separatorIndex);
                string absoluteChildPath = string.IsNullOrEmpty(relativeDirectory)
                    ? childRelativePath
                    : relativeDirectory + "/" + childRelativePath;
                // The set drops duplicates when several resources share a child folder; each
                // result is an absolute OS path under the virtual root.
                childDirectories.Add(ToAbsolutePath(absoluteChildPath));
            }

            // Sorted ignoring case, so the order does not depend on dictionary enumeration.
            return childDirectories.OrderBy(path => path, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public string[] GetFiles(string directoryPath, string searchPattern)
        {
            string relativeDirectory = NormalizeRelativePath(ToRelativePath(directoryPath));
            string relativePrefix = string.IsNullOrEmpty(relativeDirectory)
                ? string.Empty
                : relativeDirectory + "/";

            List<string> matchingFiles = new List<string>();
            foreach (string relativePath in _resourceByRelativePath.Keys)
            {
                if (!relativePath.StartsWith(relativePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string remainder = relativePath.Substring(relativePrefix.Length);
                // Keys that contain a further slash lie in subdirectories; this listing is not
                // recursive.
                if (remainder.IndexOf('/') >= 0)
                {
                    continue;
                }

                if (!MatchesSearchPattern(remainder, searchPattern))
                {
                    continue;
                }

                // The full relative key, not just the file name, is converted, so the result is an
                // absolute path under the virtual root.
                matchingFiles.Add(ToAbsolutePath(relativePath));
            }

            return matchingFiles.OrderBy(path => path, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        private bool TryGetResourceName(string filePath, out string resourceName)
        {
            string relativePath = NormalizeRelativePath(ToRelativePath(filePath));
            return _resourceByRelativePath.TryGetValue(relativePath, out resourceName);
        }

        /// <summary>
        /// Maps any incoming path to an index key, trying these cases in order: under the virtual
        /// root; equal to the root; containing a "/&lt;folder&gt;/" segment anywhere; ending in
        /// "/&lt;folder&gt;"; otherwise, the path minus its leading slashes. For example, with root
        /// "/data/Settings", both "/data/Settings/a/b.json" and "/other/Settings/a/b.json" give
        /// "a/b.json".
        /// </summary>
        private string ToRelativePath(string path)
        {
            string normalizedPath = NormalizeAbsolutePath(path);
            if (string.IsNullOrEmpty(normalizedPath))
            {
                return string.Empty;
            }

            string prefix = _virtualRootPath + "/";
            if (normalizedPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return normalizedPath.Substring(prefix.Length);
            }

            if (normalizedPath.Equals(_virtualRootPath, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            // This fallback lets paths built from a different root still resolve; only the first
            // occurrence of the folder segment is used.
            string segmentPrefix = "/" + _rootFolderName + "/";
            int index = normalizedPath.IndexOf(segmentPrefix, StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                return normalizedPath.Substring(index + segmentPrefix.Length);
            }

            if (normalizedPath.EndsWith("/" + _rootFolderName, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            // Unrelated paths fall back to the whole normalized path without its leading slashes;
            // for example, "/x/y.json" is looked up as "x/y.json".
            return normalizedPath.TrimStart('/');
        }

        private string ToAbsolutePath(string relativePath)
        {
            string normalizedRelativePath = NormalizeRelativePath(relativePath);
            if (string.IsNullOrEmpty(normalizedRelativePath))
            {
                // An empty relative path maps back to the root folder itself.
                return _virtualRootPath;
            }

            // Index keys use '/', so they are converted to the OS separator before joining, making
            // returned paths look like ordinary filesystem paths.
            string osRelativePath = normalizedRelativePath.Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(_virtualRootPath, osRelativePath);
        }

        /// <summary>
        /// Supports only a small set of patterns. Null, empty or "*" match everything; "*.ext"
        /// matches by suffix ignoring case, so "*.json" matches "Main.JSON"; anything else must
        /// equal the file name. Other wildcards, such as "a*.json", are compared literally.
        /// </summary>
        private static bool MatchesSearchPattern(string fileName, string searchPattern)
        {
            if (string.IsNullOrEmpty(searchPattern) || searchPattern == "*")
            {
                return true;
            }

            if (searchPattern.StartsWith("*.", StringComparison.Ordinal))
            {
                return fileName.EndsWith(searchPattern.Substring(1), StringComparison.OrdinalIgnoreCase);
            }

            return fileName.Equals(searchPattern, StringComparison.OrdinalIgnoreCase);
        }

        private static string NormalizeAbsolutePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            string fullPath;
            try
            {
                // Also resolves "." and ".." segments; if GetFullPath throws on an invalid path,
                // the raw path is used so the lookup still proceeds.
                fullPath = Path.GetFullPath(path);
            }
            catch
            {
                fullPath = path;
            }

            // Backslashes become '/' and trailing slashes are dropped, so "C:\data\Settings\" and
            // "C:/data/Settings" compare equal.
            return NormalizeSlashes(fullPath).TrimEnd('/');
        }

        private static string NormalizeRelativePath(string path)
        {
            // Leading and trailing slashes are removed, so "/a/b/" and "a\b" both give the key
            // "a/b".
            return NormalizeSlashes(path).Trim('/');
        }

        private static string NormalizeSlashes(string path)
        {
            // Null becomes an empty string, so every normalizer accepts null input.
            return (path ?? string.Empty).Replace('\\', '/');
        }
    }

    /// <summary>
    /// Menu-data view of the shared store: resources under "RadialMenu.Demo.MenuData/" appear below
    /// &lt;root&gt;/MenuData. Both the demo menu storage backend and the demo icon backend read
    /// through it.
    /// </summary>
    internal sealed class DemoMenuDataEmbeddedResourceStore
    {
        internal const string ResourcePrefix = "RadialMenu.Demo.MenuData/";
        private readonly DemoEmbeddedResourceStore _innerStore;

        public DemoMenuDataEmbeddedResourceStore(string rootStoragePath)
        {
            _innerStore = new DemoEmbeddedResourceStore(
                rootStoragePath,
                "MenuData",
                ResourcePrefix);
        }

        public bool FileExists(string filePath)
        {
            return _innerStore.FileExists(filePath);
        }

        public Stream OpenRead(string filePath)
        {
            return _innerStore.OpenRead(filePath);
        }

        public bool DirectoryExists(string directoryPath)
        {
            return _innerStore.DirectoryExists(directoryPath);
        }

        public string[] GetDirectories(string directoryPath)
        {
            return _innerStore.GetDirectories(directoryPath);
        }

        public string[] GetFiles(string directoryPath, string searchPattern)
        {
            return _innerStore.GetFiles(directoryPath, searchPattern);
        }
    }
}
