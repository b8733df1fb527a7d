/*
 * Read-only IStorageBackend for demo menu data, reading embedded "RadialMenu.Demo.MenuData/"
 * resources as if they sat under <root>/MenuData. Lookups and listings pass through
 * DemoMenuDataEmbeddedResourceStore, the same resource view the demo icon backend uses. Writes,
 * deletes and directory changes do nothing and raise no error.
 */
using System.IO;

namespace RadialMenu.Application.Serialization.Services
{
    public class DemoEmbeddedStorageBackend : IStorageBackend
    {
        private readonly DemoMenuDataEmbeddedResourceStore _resourceStore;

        public DemoEmbeddedStorageBackend(string rootStoragePath)
        {
            _resourceStore = new DemoMenuDataEmbeddedResourceStore(rootStoragePath);
        }

        public bool FileExists(string filePath)
        {
            return _resourceStore.FileExists(filePath);
        }

        public string ReadAllText(string filePath)
        {
            // Missing resources become FileNotFoundException with the requested path, so callers
            // handle them like a missing file on disk.
            using (Stream stream = _resourceStore.OpenRead(filePath))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException(
                        "Demo resource not found for path: " + filePath,
                        filePath);
                }

                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Returns without error, so a save in demo mode appears to succeed but the next read still
        /// returns the embedded content.
        /// </summary>
        public void WriteAllText(string filePath, string content)
        {
            // Intentionally no internal filesystem write logic for embedded demo storage.
        }

        public void DeleteFile(string filePath)
        {
            // Intentionally no internal filesystem delete logic for embedded demo storage.
        }

        public bool DirectoryExists(string directoryPath)
        {
            return _resourceStore.DirectoryExists(directoryPath);
        }

        public void CreateDirectory(string directoryPath)
        {
            // Intentionally no internal filesystem directory logic for embedded demo storage.
        }

        public void DeleteDirectory(string directoryPath, bool recursive)
        {
            // Intentionally no internal filesystem directory logic for embedded demo storage.
        }

        /// <summary>
        /// Listings return absolute paths under &lt;root&gt;/MenuData, built from the resource
        /// names.
        /// </summary>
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
