using System;
using System.IO;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Provides the Unix secret storage: one file per entry name holding the secret.
/// </summary>
internal sealed class UnixFileSecretStore : IDeviceSecretStore
{
    private readonly string _filePath;

    /// <summary>
    /// Initializes the file-backed secret store.
    /// </summary>
    public UnixFileSecretStore(string filePath)
    {
        _filePath = filePath;
    }

    /// <inheritdoc />
    public string GetOrCreateSecret()
    {
        // An absent, empty or whitespace-only file counts as no secret and is overwritten with a
        // fresh GUID.
        var secret = TryGetSecret();
        if (!string.IsNullOrWhiteSpace(secret))
        {
            return secret;
        }

        var generatedSecret = Guid.NewGuid().ToString("D");
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        File.WriteAllText(_filePath, generatedSecret);
        LoggersManager.GetLogger(LoggerType.LoggerFile).Debug($"Unix secret file ensured at '{_filePath}'.");
        return generatedSecret;
    }

    /// <inheritdoc />
    public string? TryGetSecret()
    {
        // Trim drops surrounding whitespace such as a trailing newline, so the text read back
        // matches the secret written.
        return File.Exists(_filePath) ? File.ReadAllText(_filePath).Trim() : null;
    }
}
