/*
 * Implements IStorageBackend directly on System.IO File and Directory, with no checks or error
 * handling of its own. Exceptions, such as a missing file on read, reach the caller unchanged.
 */
using System.IO;

namespace RadialMenu.Application.Serialization.Services
{
    public class FileSystemStorageBackend : IStorageBackend
    {
        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public void WriteAllText(string filePath, string content)
        {
            File.WriteAllText(filePath, content);
        }

        /// <summary>
        /// File.Delete does not throw when the file is absent.
        /// </summary>
        public void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }

        public bool DirectoryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        public void CreateDirectory(string directoryPath)
        {
            // Directory.CreateDirectory also creates missing parent folders and does nothing if
            // the folder already exists.
            Directory.CreateDirectory(directoryPath);
        }

        public void DeleteDirectory(string directoryPath, bool recursive)
        {
            Directory.Delete(directoryPath, recursive);
        }

        public string[] GetDirectories(string directoryPath)
        {
            return Directory.GetDirectories(directoryPath);
        }

        public string[] GetFiles(string directoryPath, string searchPattern)
        {
            return Directory.GetFiles(directoryPath, searchPattern);
        }
    }
}
