namespace RadialMenu.Application.Serialization.Services
{
    /// <summary>
    /// File access used by the serialization services: the user's files, or the read-only embedded demo.
    /// </summary>
    public interface IStorageBackend
    {
        bool FileExists(string filePath);
        string ReadAllText(string filePath);
        void WriteAllText(string filePath, string content);
        void DeleteFile(string filePath);
        bool DirectoryExists(string directoryPath);
        /// <summary>
        /// Called on every write even when the folder exists, so an existing folder must not be an
        /// error.
        /// </summary>
        void CreateDirectory(string directoryPath);
        void DeleteDirectory(string directoryPath, bool recursive);
        /// <summary>
        /// Returns full paths. Callers take Path.GetFileName or Path.GetExtension of each entry.
        /// </summary>
        string[] GetDirectories(string directoryPath);
        string[] GetFiles(string directoryPath, string searchPattern);
    }
}
