/*
 * Exercises LicenseManager against a fresh temporary root and a local license server. It checks
 * that a new root starts in Demo mode, that a trial can be started once and is read back by a new
 * manager, and that a refused activation keeps the earlier state. It also checks that a license
 * file whose signature fails reads as Demo, and that deleting license.json while the trial token
 * remains gives TrialExpired. Each test instance gets its own root and its own secret and token
 * entry names, both taken from the random folder name, so tests share no stored state.
 */
using RadialMenu.Licensing;
using RadialMenu.Licensing.Models;
using Stubs.LicenseServer;
using Xunit;

namespace SmartPieMenu.Tests.Licensing;

public sealed class LicenseManagerTests : IDisposable
{
    /// <summary>
    /// A unique folder per test instance; the Guid "N" format gives 32 hex digits with no hyphens,
    /// so the name is a plain path segment.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "spm-lic-" + Guid.NewGuid().ToString("N"));
    private readonly LicenseServerStandIn _server = new();

    /// <summary>
    /// Builds fresh options for each manager; the entry names carry the root's folder name, so each
    /// test's secret and trial token are kept apart from other tests and from license.json.
    /// </summary>
    private LicenseManagerOptions Options() => new()
    {
        RootDirectory = _root,
        ApiBaseUrl = _server.BaseUrl,
        SecretEntryName = "Test.DeviceSecret." + Path.GetFileName(_root),
        TrialTokenEntryName = "Test.TrialToken." + Path.GetFileName(_root)
    };

    public void Dispose()
    {
        _server.Dispose();
        // Guarded because a test may finish without anything having created the root.
        if (Directory.Exists(_root)) Directory.Delete(_root, true);
    }

    [Fact]
    public async Task NewRoot_IsDemoWithoutPersistentStorage()
    {
        var manager = new LicenseManager(Options());
        Assert.Equal(ApplicationLicenseMode.Demo, (await manager.GetApplicationLicenseStateAsync()).Mode);
        // A fresh root gives no persistent storage access until something such as a trial writes
        // to it.
        Assert.False(await manager.HasPersistentStorageAccessAsync());
    }

    [Fact]
    public async Task StartTrial_GivesFourteenDays_OnlyOnce()
    {
        var result = await new LicenseManager(Options()).StartTrialAsync();
        Assert.True(result.Succeeded);
        // The end is stamped at about now plus 14 days; the one-minute slack below covers the time
        // between the manager setting it and this check.
        Assert.InRange(result.State.TrialEndsAtUtc!.Value - DateTimeOffset.UtcNow, TimeSpan.FromDays(14) - TimeSpan.FromMinutes(1), TimeSpan.FromDays(14));

        // A second manager on the same options must read the trial back from storage, which shows
        // it was persisted.
        var reopened = new LicenseManager(Options());
        Assert.Equal(ApplicationLicenseMode.Trial, (await reopened.GetApplicationLicenseStateAsync()).Mode);
        Assert.True(await reopened.HasPersistentStorageAccessAsync());
        // Starting again fails but still reports the existing trial state instead of resetting it.
        var again = await reopened.StartTrialAsync();
        Assert.False(again.Succeeded);
        Assert.Equal(ApplicationLicenseMode.Trial, again.State.Mode);
    }

    [Fact]
    public async Task Activate_AgainstServer_IsRefusedWithItsMessage_StateUnchanged()
    {
        var manager = new LicenseManager(Options());
        await manager.StartTrialAsync();
        // The server refuses this key; the manager must pass on the server's own message unchanged
        // and leave the trial in place.
        var result = await manager.ActivateAsync("ANY-KEY-1234");
        Assert.False(result.Succeeded);
        Assert.Equal(LicenseServerStandIn.RefusalMessage, result.ErrorMessage);
        Assert.Equal(ApplicationLicenseMode.Trial, (await manager.GetApplicationLicenseStateAsync()).Mode);
        Assert.False(await manager.HasActiveLicenseAsync());
    }

    [Fact]
    public async Task HandWrittenLicenseFile_FailsSignature_ReadsAsDemo()
    {
        Directory.CreateDirectory(_root);
        // A schema-2 file with a well-formed payload but a signature that does not verify; the
        // manager must ignore the whole file.
        File.WriteAllText(Path.Combine(_root, "license.json"),
            """{"SchemaVersion":2,"Payload":{"LicenseKey":"FORGED","Status":0,"LastSyncedAtUtc":"2030-01-01T00:00:00+00:00"},"Signature":"AAAA"}""");
        var manager = new LicenseManager(Options());
        Assert.Equal(ApplicationLicenseMode.Demo, (await manager.GetApplicationLicenseStateAsync()).Mode);
        Assert.Null(await manager.GetActiveLicenseInfoAsync());
    }

    [Fact]
    public async Task TrialFileGone_TokenRemains_IsTrialExpired()
    {
        var manager = new LicenseManager(Options());
        await manager.StartTrialAsync();
        // Removing license.json alone leaves the trial token entry, which the manager reads as a
        // used trial, so neither Demo nor a new trial is allowed.
        File.Delete(Path.Combine(_root, "license.json"));
        Assert.Equal(ApplicationLicenseMode.TrialExpired, (await manager.GetApplicationLicenseStateAsync()).Mode);
        Assert.False((await manager.StartTrialAsync()).Succeeded);
    }

    [Fact]
    public async Task EmptyKey_Throws()
    {
        // A key of only whitespace counts as empty and is refused with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => new LicenseManager(Options()).ActivateAsync("  "));
    }

    [Theory]
    [InlineData(nameof(LicenseManagerOptions.RootDirectory))]
    [InlineData(nameof(LicenseManagerOptions.AcceptedProductId))]
    [InlineData(nameof(LicenseManagerOptions.AcceptedVariantId))]
    [InlineData(nameof(LicenseManagerOptions.ApiBaseUrl))]
    [InlineData(nameof(LicenseManagerOptions.SecretEntryName))]
    [InlineData(nameof(LicenseManagerOptions.TrialTokenEntryName))]
    [InlineData(nameof(LicenseManagerOptions.InstanceNamePrefix))]
    public void Validate_RefusesEachBadOption(string option)
    {
        // Each case breaks exactly one option and keeps RootDirectory valid (except in the
        // RootDirectory case itself), so the exception's ParamName shows which check fired;
        // ApiBaseUrl fails by being relative.
        var bad = option switch
        {
            nameof(LicenseManagerOptions.RootDirectory) => new LicenseManagerOptions { RootDirectory = " " },
            nameof(LicenseManagerOptions.AcceptedProductId) => new LicenseManagerOptions { RootDirectory = _root, AcceptedProductId = -1 },
            nameof(LicenseManagerOptions.AcceptedVariantId) => new LicenseManagerOptions { RootDirectory = _root, AcceptedVariantId = -1 },
            nameof(LicenseManagerOptions.ApiBaseUrl) => new LicenseManagerOptions { RootDirectory = _root, ApiBaseUrl = new Uri("v1", UriKind.Relative) },
            nameof(LicenseManagerOptions.SecretEntryName) => new LicenseManagerOptions { RootDirectory = _root, SecretEntryName = "" },
            nameof(LicenseManagerOptions.TrialTokenEntryName) => new LicenseManagerOptions { RootDirectory = _root, TrialTokenEntryName = "" },
            _ => new LicenseManagerOptions { RootDirectory = _root, InstanceNamePrefix = "" }
        };
        // ThrowsAny also accepts subclasses such as ArgumentOutOfRangeException, which the
        // negative IDs may raise.
        Assert.Equal(option, Assert.ThrowsAny<ArgumentException>(() => new LicenseManager(bad)).ParamName);
    }
}
