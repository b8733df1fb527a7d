/*
 * Serves the bundled demo rule files through IStorageBackend. DemoSmartRulesEmbeddedResourceStore
 * maps resources named "RadialMenu.Demo.Rules/..." to paths under <root>/Rules via
 * DemoEmbeddedResourceStore. DemoEmbeddedSmartRulesStorageBackend uses that store to answer
 * existence checks, listings and text reads. Writes, deletes and directory creation or removal
 * return without doing anything, so callers see success while the embedded data stays unchanged.
 */
using System.IO;

namespace RadialMenu.Application.Serialization.Services
{
    /// <summary>
    /// Fixes the folder name and resource prefix for rules; rootStoragePath must be non-blank, or
    /// the inner store throws.
    /// </summary>
    internal sealed class DemoSmartRulesEmbeddedResourceStore
    {
        internal const string ResourcePrefix = "RadialMenu.Demo.Rules/";
        private readonly DemoEmbeddedResourceStore _innerStore;

        public DemoSmartRulesEmbeddedResourceStore(string rootStoragePath)
        {
            _innerStore = new DemoEmbeddedResourceStore(
                rootStoragePath,
                "Rules",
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

    public class DemoEmbeddedSmartRulesStorageBackend : IStorageBackend
    {
        private readonly DemoSmartRulesEmbeddedResourceStore _resourceStore;

        public DemoEmbeddedSmartRulesStorageBackend(string rootStoragePath)
        {
            _resourceStore = new DemoSmartRulesEmbeddedResourceStore(rootStoragePath);
        }

        public bool FileExists(string filePath)
        {
            return _resourceStore.FileExists(filePath);
        }

        public string ReadAllText(string filePath)
        {
            // A null stream means the path maps to no rule resource; it is reported as
            // FileNotFoundException carrying that path.
            using (Stream stream = _resourceStore.OpenRead(filePath))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException(
                        "Demo SmartRules resource not found for path: " + filePath,
                        filePath);
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Ignored without error: a rule saved in demo mode is not kept, and a later read returns
        /// the embedded content for that path, if any.
        /// </summary>
        public void WriteAllText(string filePath, string content)
        {
            // Read-only demo backend.
        }

        public void DeleteFile(string filePath)
        {
            // Read-only demo backend.
        }

        public bool DirectoryExists(string directoryPath)
        {
            return _resourceStore.DirectoryExists(directoryPath);
        }

        public void CreateDirectory(string directoryPath)
        {
            // Read-only demo backend.
        }

        public void DeleteDirectory(string directoryPath, bool recursive)
        {
            // Read-only demo backend.
        }

        public string[] GetDirectories(string directoryPath)
        {
            return _resourceStore.GetDirectories(directoryPath);
        }

        /// <summary>
        /// Search patterns support only "*", "*.ext" and exact names, as handled by
        /// DemoEmbeddedResourceStore.MatchesSearchPattern.
        /// </summary>
        public string[] GetFiles(string directoryPath, string searchPattern)
        {
            return _resourceStore.GetFiles(directoryPath, searchPattern);
        }
    }
}
