using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using RadialMenu.Licensing.Models;

namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Reads and writes the signed local licence record as one JSON file under the root directory.
/// </summary>
internal sealed class LicenseFileStore
{
    /// <summary>
    /// The name is fixed, so there is one licence record per root directory and each write replaces
    /// it.
    /// </summary>
    private const string FileName = "license.json";
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };
    private readonly LicenseManagerOptions _options;

    /// <summary>
    /// Initializes the licence file store.
    /// </summary>
    public LicenseFileStore(LicenseManagerOptions options)
    {
        _options = options;
    }

    private string FilePath => Path.Combine(_options.RootDirectory, FileName);

    /// <summary>
    /// Reads the stored envelope, or null when there is no licence file.
    /// </summary>
    public async Task<SignedLicenseEnvelope?> ReadAsync(CancellationToken cancellationToken)
    {
        // A missing file is the normal first-run case and yields null. An unreadable or malformed
        // file still throws from OpenRead or DeserializeAsync.
        if (!File.Exists(FilePath))
        {
            return null;
        }

        await using var stream = File.OpenRead(FilePath);
        return await JsonSerializer.DeserializeAsync<SignedLicenseEnvelope>(stream, JsonOptions, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Writes the envelope, replacing any previous licence file.
    /// </summary>
    public async Task WriteAsync(SignedLicenseEnvelope envelope, CancellationToken cancellationToken)
    {
        // This creates the root on first write and does nothing if it already exists. File.Create
        // then truncates any earlier file.
        Directory.CreateDirectory(_options.RootDirectory);
        await using var stream = File.Create(FilePath);
        await JsonSerializer.SerializeAsync(stream, envelope, JsonOptions, cancellationToken).ConfigureAwait(false);
    }
}
