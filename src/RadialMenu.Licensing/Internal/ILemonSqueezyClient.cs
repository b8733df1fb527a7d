using System.Threading;
using System.Threading.Tasks;

namespace RadialMenu.Licensing.Internal;

/// <summary>
/// Talks to the Lemon Squeezy licence API.
/// </summary>
internal interface ILemonSqueezyClient
{
    /// <summary>
    /// Activates the licence key for the named instance; a refusal comes back as not activated with the server's error.
    /// </summary>
    Task<LemonSqueezyActivationResponse> ActivateAsync(string licenseKey, string instanceName, CancellationToken cancellationToken);
}
