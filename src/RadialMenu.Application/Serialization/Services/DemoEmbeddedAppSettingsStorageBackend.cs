/*
 * Exposes the embedded demo settings resources through IStorageBackend, so
 * AppSettingsSerializationService runs unchanged in demo mode. Reads come from the assembly, and
 * every write, delete and directory call returns without doing anything.
 */
using System.IO;

namespace RadialMenu.Application.Serialization.Services
{
    public class DemoEmbeddedAppSettingsStorageBackend : IStorageBackend
    {
        private readonly DemoAppSettingsEmbeddedResourceStore _resourceStore;

        public DemoEmbeddedAppSettingsStorageBackend(string rootStoragePath)
        {
            _resourceStore = new DemoAppSettingsEmbeddedResourceStore(rootStoragePath);
        }

        public bool FileExists(string filePath)
        {
            return _resourceStore.FileExists(filePath);
        }

        public string ReadAllText(string filePath)
        {
            // OpenRead returns null for unknown paths; that null becomes a FileNotFoundException
            // here, the same exception type File.ReadAllText throws for a missing file.
            using (Stream stream = _resourceStore.OpenRead(filePath))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException(
                        "Demo AppSettings resource not found for path: " + filePath,
                        filePath);
                }

                // StreamReader detects a byte-order mark and otherwise reads UTF-8.
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Returns normally without storing anything, so callers see a save succeed that does not
        /// persist.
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

        public string[] GetFiles(string directoryPath, string searchPattern)
        {
            return _resourceStore.GetFiles(directoryPath, searchPattern);
        }
    }
}
