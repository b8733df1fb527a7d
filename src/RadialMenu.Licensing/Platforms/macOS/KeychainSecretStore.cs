/*
 * Keeps one secret per service name in the macOS Keychain by running the security command-line
 * tool as a child process. Reads use find-generic-password with -w, which prints only the stored
 * password. When nothing readable is found, GetOrCreateSecret generates a GUID and writes it with
 * add-generic-password -U, which updates any existing item. Every item shares one account name, so
 * the service name passed in is the only thing that keeps the device secret and the trial token
 * apart.
 */
using System;
using System.Diagnostics;
using RadialMenu.Licensing.Internal;
using RadialMenu.Utilities.Loggers;

namespace RadialMenu.Licensing.Platforms.macOS;

/// <summary>
/// Provides a macOS Keychain-backed secret store.
/// </summary>
internal sealed class KeychainSecretStore : IDeviceSecretStore
{
    /// <summary>
    /// Fixed account name paired with the service name to identify the Keychain item.
    /// </summary>
    private const string AccountName = "device-secret";
    private readonly string _serviceName;

    /// <summary>
    /// Initializes the macOS secret store.
    /// </summary>
    public KeychainSecretStore(string serviceName)
    {
        _serviceName = serviceName ?? throw new ArgumentNullException(nameof(serviceName));
    }

    /// <inheritdoc />
    public string GetOrCreateSecret()
    {
        var secret = TryReadSecret();
        if (!string.IsNullOrWhiteSpace(secret))
        {
            return secret;
        }

        // The D format gives 36 characters, hex digits in 8-4-4-4-12 groups joined by hyphens.
        var generatedSecret = Guid.NewGuid().ToString("D");
        AddOrUpdateSecret(generatedSecret);
        return generatedSecret;
    }

    /// <inheritdoc />
    public string? TryGetSecret()
    {
        return TryReadSecret();
    }

    private string? TryReadSecret()
    {
        var result = RunSecurityCommand(
            "find-generic-password",
            "-s", _serviceName,
            "-a", AccountName,
            "-w");

        // Any nonzero exit, including a missing item, reads as null; output is trimmed of
        // surrounding whitespace such as the trailing newline.
        return result.ExitCode == 0 ? result.StandardOutput.Trim() : null;
    }

    private void AddOrUpdateSecret(string secret)
    {
        var result = RunSecurityCommand(
            "add-generic-password",
            "-U",
            "-s", _serviceName,
            "-a", AccountName,
            "-w", secret);

        if (result.ExitCode != 0)
        {
            // Includes the tool's stderr text in the exception so the Keychain failure reason is
            // visible.
            throw new InvalidOperationException($"Unable to store device secret in macOS Keychain. {result.StandardError}".Trim());
        }

        LoggersManager.GetLogger(LoggerType.LoggerFile).Debug($"macOS Keychain secret ensured for service '{_serviceName}'.");
    }

    private static ProcessResult RunSecurityCommand(params string[] arguments)
    {
        using var process = new Process();
        process.StartInfo = new ProcessStartInfo
        {
            FileName = "security",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        foreach (var argument in arguments)
        {
            // ArgumentList passes each value as one argument without shell quoting, so a service
            // name or secret containing spaces stays intact.
            process.StartInfo.ArgumentList.Add(argument);
        }

        process.Start();
        var standardOutput = process.StandardOutput.ReadToEnd();
        var standardError = process.StandardError.ReadToEnd();
        // Waiting after both streams have been read ensures ExitCode is available for the result.
        process.WaitForExit();
        return new ProcessResult(process.ExitCode, standardOutput, standardError);
    }

    private readonly record struct ProcessResult(int ExitCode, string StandardOutput, string StandardError);
}
