/*
 * Decides whether the application runs licensed, in an active trial, with an expired trial or in
 * demo mode. It reads a signed envelope from the file store and checks its signature against a
 * secret built from device-stored secrets; when no trial record can be read, the presence of a
 * trial token decides the outcome. Every public query goes through
 * GetApplicationLicenseStateAsync, which rereads and reverifies the file on each call, so nothing
 * is cached between calls. StartTrialAsync and ActivateAsync each read the verified envelope,
 * build a new one that carries over the other half (licence payload or trial record), sign it and
 * overwrite the file. Reads and writes must choose the signing secret the same way: the device
 * secret alone when there is no trial, or the device secret joined to the trial token when there
 * is one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RadialMenu.Licensing.Internal;
using RadialMenu.Licensing.Models;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Licensing;

/// <summary>
/// Public facade that consumers instantiate for SmartPieMenu licensing.
/// </summary>
public sealed class LicenseManager
{
    /// <summary>
    /// Added to the start time in StartTrialAsync; the log and error messages state 14 days in
    /// their own text.
    /// </summary>
    private const int TrialDurationDays = 14;
    private readonly LicenseManagerOptions _options;
    private readonly LicenseFileStore _fileStore;
    private readonly LicenseSignatureService _signatureService;
    private readonly IDeviceSecretStore _deviceSecretStore;
    /// <summary>
    /// Holds the trial token; its mere presence marks the trial as used even when the licence file
    /// is gone or fails verification.
    /// </summary>
    private readonly IDeviceSecretStore _trialTokenStore;
    private readonly ILemonSqueezyClient _lemonSqueezyClient;

    /// <summary>
    /// Initializes the production license manager.
    /// </summary>
    public LicenseManager(LicenseManagerOptions options)
        : this(
            options,
            new LicenseFileStore(options),
            new LicenseSignatureService(),
            DeviceSecretStoreFactory.Create(options),
            DeviceSecretStoreFactory.CreateTrialTokenStore(options),
            new LemonSqueezyClient(options))
    {
    }

    /// <summary>
    /// Options are validated before the other arguments are null-checked, so invalid options throw
    /// even when a later argument is also null.
    /// </summary>
    internal LicenseManager(
        LicenseManagerOptions options,
        LicenseFileStore fileStore,
        LicenseSignatureService signatureService,
        IDeviceSecretStore deviceSecretStore,
        IDeviceSecretStore trialTokenStore,
        ILemonSqueezyClient lemonSqueezyClient)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _options.Validate();

        _fileStore = fileStore ?? throw new ArgumentNullException(nameof(fileStore));
        _signatureService = signatureService ?? throw new ArgumentNullException(nameof(signatureService));
        _deviceSecretStore = deviceSecretStore ?? throw new ArgumentNullException(nameof(deviceSecretStore));
        _trialTokenStore = trialTokenStore ?? throw new ArgumentNullException(nameof(trialTokenStore));
        _lemonSqueezyClient = lemonSqueezyClient ?? throw new ArgumentNullException(nameof(lemonSqueezyClient));
    }

    /// <summary>
    /// Gets a value indicating whether the application should run with full-feature access.
    /// </summary>
    public async Task<bool> HasActiveLicenseAsync(CancellationToken cancellationToken = default)
    {
        // Licensed counts only with a non-null LicenseInfo; the key is logged masked to its last
        // four characters.
        var applicationLicenseState = await GetApplicationLicenseStateAsync(cancellationToken).ConfigureAwait(false);
        if (applicationLicenseState.Mode == ApplicationLicenseMode.Licensed &&
            applicationLicenseState.LicenseInfo is not null)
        {
            var ownerEmail = string.IsNullOrWhiteSpace(applicationLicenseState.LicenseInfo.CustomerEmail)
                ? "<unknown>"
                : applicationLicenseState.LicenseInfo.CustomerEmail;
            LoggersManager.GetLogger(LoggerType.LoggerFile).Info(
                $"SmartPieMenu license found. Status={applicationLicenseState.LicenseInfo.Status}, Key={MaskLicenseKey(applicationLicenseState.LicenseInfo.LicenseKey)}, Owner={ownerEmail}.");
            return true;
        }

        // All remaining modes return false; these branches only choose the log message.
        if (applicationLicenseState.Mode == ApplicationLicenseMode.Trial)
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Info(
                $"SmartPieMenu 14-day trial is active until {FormatUtcDateForLogs(applicationLicenseState.TrialEndsAtUtc)}.");
        }
        else if (applicationLicenseState.Mode == ApplicationLicenseMode.TrialExpired)
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Info(
                $"SmartPieMenu 14-day trial has expired. ExpiredAt={FormatUtcDateForLogs(applicationLicenseState.TrialEndsAtUtc)}. Running in demo mode.");
        }
        else
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Info("No SmartPieMenu license found. Running in demo mode.");
        }

        return false;
    }

    /// <summary>
    /// Gets a value indicating whether the application can persist user data in the current licensing mode.
    /// Persistent storage is available with Licensed or Trial access; Demo and TrialExpired must use session-only storage.
    /// </summary>
    public async Task<bool> HasPersistentStorageAccessAsync(CancellationToken cancellationToken = default)
    {
        var applicationLicenseState = await GetApplicationLicenseStateAsync(cancellationToken).ConfigureAwait(false);
        return applicationLicenseState.AllowsPersistentStorage;
    }

    /// <summary>
    /// Gets the currently active licence when one exists and passes signature validation.
    /// </summary>
    public async Task<LicenseInfo?> GetActiveLicenseInfoAsync(CancellationToken cancellationToken = default)
    {
        var applicationLicenseState = await GetApplicationLicenseStateAsync(cancellationToken).ConfigureAwait(false);
        return applicationLicenseState.Mode == ApplicationLicenseMode.Licensed
            ? applicationLicenseState.LicenseInfo
            : null;
    }

    /// <summary>
    /// Gets the current application-wide licensing and trial state without starting a new trial.
    /// </summary>
    public async Task<ApplicationLicenseState> GetApplicationLicenseStateAsync(CancellationToken cancellationToken = default)
    {
        // A missing, unsigned or tampered file yields null here, so it is treated exactly like
        // having no file.
        var envelope = await ReadVerifiedEnvelopeAsync(cancellationToken).ConfigureAwait(false);
        // Only a payload whose status is Active counts; an Inactive, Expired or Invalid record
        // falls through to the trial checks.
        var activeLicense = TryGetActiveLicenseInfo(envelope?.Payload);
        if (activeLicense is not null)
        {
            return new ApplicationLicenseState
            {
                Mode = ApplicationLicenseMode.Licensed,
                LicenseInfo = activeLicense
            };
        }

        // A verified trial record alone decides between Trial and TrialExpired, by comparing its
        // end time with the current UTC time.
        if (envelope?.Trial is not null)
        {
            return CreateTrialState(envelope.Trial);
        }

        // With no usable trial record, an existing token still proves a trial was once started, so
        // the result is TrialExpired rather than Demo; TryGetSecret never creates the token.
        var trialToken = _trialTokenStore.TryGetSecret();
        if (!string.IsNullOrWhiteSpace(trialToken))
        {
            return new ApplicationLicenseState
            {
                Mode = ApplicationLicenseMode.TrialExpired
            };
        }

        // Reached only with no active licence, no verified trial record and no trial token.
        return new ApplicationLicenseState
        {
            Mode = ApplicationLicenseMode.Demo
        };
    }

    /// <summary>
    /// Starts the one-time 14-day trial when no trial has ever been recorded on this device.
    /// This call also writes the trial signing token to the platform secret store.
    /// </summary>
    public async Task<TrialStartResult> StartTrialAsync(CancellationToken cancellationToken = default)
    {
        // Only Demo falls through the switch, so a trial can start at most once while the trial
        // token exists.
        var currentState = await GetApplicationLicenseStateAsync(cancellationToken).ConfigureAwait(false);
        switch (currentState.Mode)
        {
            case ApplicationLicenseMode.Licensed:
                return TrialStartResult.Failure("An active licence is already available.", currentState);
            case ApplicationLicenseMode.Trial:
                return TrialStartResult.Failure("The 14-day trial is already active on this device.", currentState);
            case ApplicationLicenseMode.TrialExpired:
                return TrialStartResult.Failure("The 14-day trial has already been used on this device.", currentState);
        }

        // Reread so an existing licence payload, even a non-active one, is copied into the new
        // envelope.
        var existingEnvelope = await ReadVerifiedEnvelopeAsync(cancellationToken).ConfigureAwait(false);
        // The token is created before the file is written, so if the write fails the next state
        // check still reports TrialExpired.
        var trialToken = _trialTokenStore.GetOrCreateSecret();
        var startedAt = DateTimeOffset.UtcNow;
        var trialRecord = new StoredTrialRecord
        {
            StartedAtUtc = startedAt,
            EndsAtUtc = startedAt.AddDays(TrialDurationDays)
        };
        // Device secret plus trial token is what ResolveSigningSecretForRead expects for an
        // envelope that has a trial and a schema version above 1.
        var signingSecret = BuildSigningSecret(_deviceSecretStore.GetOrCreateSecret(), trialToken);
        var envelope = _signatureService.CreateEnvelope(existingEnvelope?.Payload, trialRecord, signingSecret);
        // Overwrites the whole file, which is why the previous payload had to be carried into this
        // envelope.
        await _fileStore.WriteAsync(envelope, cancellationToken).ConfigureAwait(false);

        LoggersManager.GetLogger(LoggerType.LoggerFile).Info(
            $"SmartPieMenu 14-day trial started. StartedAt={FormatUtcDateForLogs(trialRecord.StartedAtUtc)}, EndsAt={FormatUtcDateForLogs(trialRecord.EndsAtUtc)}.");
        return TrialStartResult.Success(CreateTrialState(trialRecord));
    }

    /// <summary>
    /// Activates the supplied licence key with Lemon Squeezy and persists the resulting local state.
    /// </summary>
    public async Task<ActivationResult> ActivateAsync(string licenseKey, string? customerEmail = null, CancellationToken cancellationToken = default)
    {
        // A blank key throws instead of returning a failure result.
        if (string.IsNullOrWhiteSpace(licenseKey))
        {
            throw new ArgumentException("License key is required.", nameof(licenseKey));
        }

        LoggersManager.GetLogger(LoggerType.LoggerFile).Info("Starting Lemon Squeezy license activation.");

        // Read before the network call so the current trial record can be kept in the rewritten
        // envelope.
        var existingEnvelope = await ReadVerifiedEnvelopeAsync(cancellationToken).ConfigureAwait(false);
        var deviceSecret = _deviceSecretStore.GetOrCreateSecret();
        var instanceName = BuildInstanceName(deviceSecret);
        // The key is trimmed before sending; the stored key is taken from the response, not from
        // this argument.
        var response = await _lemonSqueezyClient.ActivateAsync(licenseKey.Trim(), instanceName, cancellationToken).ConfigureAwait(false);
        // A refusal returns the service's error text, or a generic message when there is none, and
        // leaves the file untouched.
        if (!response.Activated)
        {
            var message = response.Error ?? "License activation failed.";
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn($"License activation refused: {message}");
            return ActivationResult.Failure(message);
        }

        if (response.LicenseKey is null || response.Instance is null || response.Meta is null)
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn("License activation response is incomplete.");
            return ActivationResult.Failure("License activation response is incomplete.");
        }

        // A value of zero turns each identity check off; these checks run after the remote call,
        // so a mismatch only skips writing the local file.
        if (_options.AcceptedProductId > 0 && response.Meta.ProductId != _options.AcceptedProductId)
        {
            var error = $"Activated license does not match the accepted product. Expected {_options.AcceptedProductId}, got {response.Meta.ProductId}.";
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn(error);
            return ActivationResult.Failure(error);
        }

        if (_options.AcceptedVariantId > 0 && response.Meta.VariantId != _options.AcceptedVariantId)
        {
            var error = $"Activated license does not match the accepted variant. Expected {_options.AcceptedVariantId}, got {response.Meta.VariantId}.";
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn(error);
            return ActivationResult.Failure(error);
        }

        // Product checking switched off only produces a warning; activation continues.
        if (_options.AcceptedProductId <= 0)
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn(
                "Lemon Squeezy product validation is disabled because AcceptedProductId is not configured.");
        }

        // Email is compared only when supplied, ignoring case and the argument's surrounding
        // spaces; the response value is not trimmed.
        if (!string.IsNullOrWhiteSpace(customerEmail) &&
            !string.Equals(customerEmail.Trim(), response.Meta.CustomerEmail, StringComparison.OrdinalIgnoreCase))
        {
            var error = "Customer email does not match the activated license.";
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn(error);
            return ActivationResult.Failure(error);
        }

        // Status passes through MapLicenseStatus, so an unrecognised status string is stored as
        // Invalid and never counts as an active licence.
        var record = new StoredLicenseRecord
        {
            LicenseKey = response.LicenseKey.Key,
            Status = MapLicenseStatus(response.LicenseKey.Status),
            LicenseKeyId = response.LicenseKey.Id,
            ActivationLimit = response.LicenseKey.ActivationLimit,
            ActivationUsage = response.LicenseKey.ActivationUsage,
            InstanceId = response.Instance.Id,
            InstanceName = response.Instance.Name,
            ProductId = response.Meta.ProductId,
            VariantId = response.Meta.VariantId,
            ProductName = response.Meta.ProductName,
            VariantName = response.Meta.VariantName,
            CustomerName = response.Meta.CustomerName,
            CustomerEmail = response.Meta.CustomerEmail,
            ActivatedAtUtc = response.Instance.CreatedAt,
            ExpiresAtUtc = response.LicenseKey.ExpiresAt,
            LastSyncedAtUtc = DateTimeOffset.UtcNow
        };

        // The existing trial record is kept, and the signing secret is chosen to match it so the
        // file still verifies on the next read.
        var envelope = _signatureService.CreateEnvelope(
            record,
            existingEnvelope?.Trial,
            ResolveSigningSecretForWrite(existingEnvelope?.Trial));
        await _fileStore.WriteAsync(envelope, cancellationToken).ConfigureAwait(false);

        LoggersManager.GetLogger(LoggerType.LoggerFile).Info("License activation completed and persisted.");
        // The returned info omits LicenseKeyId, ActivationLimit and ActivationUsage, which
        // ToLicenseInfo does not copy.
        return ActivationResult.Success(ToLicenseInfo(record));
    }

    /// <summary>
    /// Returns the envelope only when the file exists, a signing secret can be resolved and the
    /// signature verifies; each failure is logged and gives null.
    /// </summary>
    private async Task<SignedLicenseEnvelope?> ReadVerifiedEnvelopeAsync(CancellationToken cancellationToken)
    {
        var envelope = await _fileStore.ReadAsync(cancellationToken).ConfigureAwait(false);
        if (envelope is null)
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Info("No license file found.");
            return null;
        }

        // A null secret here means the envelope has a trial but the trial token is missing, so the
        // file cannot be checked.
        var signingSecret = ResolveSigningSecretForRead(envelope);
        if (string.IsNullOrWhiteSpace(signingSecret))
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn("Stored license signature cannot be validated because the trial token is missing.");
            return null;
        }

        if (!_signatureService.IsSignatureValid(envelope, signingSecret))
        {
            LoggersManager.GetLogger(LoggerType.LoggerFile).Warn("Stored license signature is invalid.");
            return null;
        }

        return envelope;
    }

    /// <summary>
    /// Removes hyphens and keeps at most 12 characters: for a secret 0a1b2c3d-4e5f-6a7b-... and the
    /// default prefix, the name is RadialMenu-0a1b2c3d4e5f.
    /// </summary>
    private string BuildInstanceName(string deviceSecret)
    {
        var fingerprint = deviceSecret.Replace("-", string.Empty, StringComparison.Ordinal);
        if (fingerprint.Length > 12)
        {
            fingerprint = fingerprint[..12];
        }

        return $"{_options.InstanceNamePrefix}-{fingerprint}";
    }

    /// <summary>
    /// Trims and upper-cases first, so " active " maps to Active; null and any unknown value map to
    /// Invalid.
    /// </summary>
    private static LicenseStatus MapLicenseStatus(string? lemonStatus)
    {
        return lemonStatus?.Trim().ToUpperInvariant() switch
        {
            "ACTIVE" => LicenseStatus.Active,
            "INACTIVE" => LicenseStatus.Inactive,
            "EXPIRED" => LicenseStatus.Expired,
            "DISABLED" => LicenseStatus.Disabled,
            _ => LicenseStatus.Invalid
        };
    }

    /// <summary>
    /// Used by activation writes: without a trial the device secret signs alone; with one, the
    /// trial token is fetched or created and joined to it.
    /// </summary>
    private string ResolveSigningSecretForWrite(StoredTrialRecord? trialRecord)
    {
        var deviceSecret = _deviceSecretStore.GetOrCreateSecret();
        if (trialRecord is null)
        {
            return deviceSecret;
        }

        var trialToken = _trialTokenStore.GetOrCreateSecret();
        return BuildSigningSecret(deviceSecret, trialToken);
    }

    /// <summary>
    /// Schema version 1 or lower, or no trial record, verifies with the device secret alone;
    /// otherwise the token must already exist, and null is returned instead of creating one, so the
    /// caller rejects the file.
    /// </summary>
    private string? ResolveSigningSecretForRead(SignedLicenseEnvelope envelope)
    {
        var deviceSecret = _deviceSecretStore.GetOrCreateSecret();
        if (envelope.SchemaVersion <= 1 || envelope.Trial is null)
        {
            return deviceSecret;
        }

        var trialToken = _trialTokenStore.TryGetSecret();
        return string.IsNullOrWhiteSpace(trialToken)
            ? null
            : BuildSigningSecret(deviceSecret, trialToken);
    }

    private static string BuildSigningSecret(string deviceSecret, string trialToken)
    {
        // Secrets abc and xyz give abc:xyz; the order must be the same for signing and
        // verification.
        return deviceSecret + ":" + trialToken;
    }

    /// <summary>
    /// An end time strictly after now gives Trial; at or past it gives TrialExpired, and both
    /// states carry the start and end times.
    /// </summary>
    private static ApplicationLicenseState CreateTrialState(StoredTrialRecord trialRecord)
    {
        var now = DateTimeOffset.UtcNow;
        return new ApplicationLicenseState
        {
            Mode = trialRecord.EndsAtUtc > now
                ? ApplicationLicenseMode.Trial
                : ApplicationLicenseMode.TrialExpired,
            TrialStartedAtUtc = trialRecord.StartedAtUtc,
            TrialEndsAtUtc = trialRecord.EndsAtUtc
        };
    }

    private static LicenseInfo? TryGetActiveLicenseInfo(StoredLicenseRecord? record)
    {
        // A null record and every status other than Active give null.
        if (record?.Status != LicenseStatus.Active)
        {
            return null;
        }

        return ToLicenseInfo(record);
    }

    private static string FormatUtcDateForLogs(DateTimeOffset? value)
    {
        // Logs the round-trip ISO 8601 form in UTC; null logs as <unknown>.
        return value?.UtcDateTime.ToString("O") ?? "<unknown>";
    }

    private static string MaskLicenseKey(string? licenseKey)
    {
        // Keys of four characters or fewer are hidden entirely; longer keys show only their last
        // four, so ABCD-1234 logs as ****1234.
        if (string.IsNullOrEmpty(licenseKey) || licenseKey.Length <= 4)
        {
            return "****";
        }

        return "****" + licenseKey[^4..];
    }

    private static LicenseInfo ToLicenseInfo(StoredLicenseRecord record)
    {
        return new LicenseInfo
        {
            LicenseKey = record.LicenseKey,
            Status = record.Status,
            InstanceId = record.InstanceId,
            InstanceName = record.InstanceName,
            ProductId = record.ProductId,
            VariantId = record.VariantId,
            ProductName = record.ProductName,
            VariantName = record.VariantName,
            CustomerName = record.CustomerName,
            CustomerEmail = record.CustomerEmail,
            ActivatedAtUtc = record.ActivatedAtUtc,
            ExpiresAtUtc = record.ExpiresAtUtc,
            LastSyncedAtUtc = record.LastSyncedAtUtc
        };
    }
}
