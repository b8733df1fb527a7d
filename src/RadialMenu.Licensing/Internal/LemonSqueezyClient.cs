/*
 * Posts a licence key and instance name as a form to the activate endpoint under the configured
 * base URL, then parses the JSON reply into an activation response. There is no status check, so
 * the body is parsed whatever the HTTP status, and a refusal sent as JSON lands in Activated and
 * Error. Transport failures and a body that is not JSON still throw.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Calls the Lemon Squeezy licence API over HTTP.
/// </summary>
internal sealed class LemonSqueezyClient : ILemonSqueezyClient
{
    /// <summary>
    /// A single static HttpClient is shared by every instance, so connections are reused across
    /// calls.
    /// </summary>
    private static readonly HttpClient HttpClient = new();
    /// <summary>
    /// With snake-case naming, properties such as LicenseKey and ActivationLimit match the reply
    /// fields license_key and activation_limit.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
    private readonly LicenseManagerOptions _options;

    /// <summary>
    /// Initializes the client for the configured API base URL.
    /// </summary>
    public LemonSqueezyClient(LicenseManagerOptions options)
    {
        _options = options;
    }

    /// <inheritdoc />
    public async Task<LemonSqueezyActivationResponse> ActivateAsync(string licenseKey, string instanceName, CancellationToken cancellationToken)
    {
        // Trailing slashes are trimmed first, so a base URL with or without a final '/' gives
        // exactly one '/' before v1.
        using var request = new HttpRequestMessage(HttpMethod.Post, _options.ApiBaseUrl.ToString().TrimEnd('/') + "/v1/licenses/activate")
        {
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["license_key"] = licenseKey,
                ["instance_name"] = instanceName
            })
        };
        request.Headers.Accept.ParseAdd("application/json");

        using var response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        var json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        // A body that is the JSON literal null deserializes to null and becomes an error-only
        // response, for example "Empty activation reply (HTTP 404)."
        return JsonSerializer.Deserialize<LemonSqueezyActivationResponse>(json, JsonOptions)
            ?? new LemonSqueezyActivationResponse { Error = $"Empty activation reply (HTTP {(int)response.StatusCode})." };
    }
}
