using System;

namespace RadialMenu.Licensing.Models;

/// <summary>
/// Represents the persisted one-time trial policy for an installation.
/// </summary>
internal sealed class StoredTrialRecord
{
    /// <summary>
    /// Gets the UTC timestamp when the trial was first started on this device.
    /// </summary>
    public required DateTimeOffset StartedAtUtc { get; init; }

    /// <summary>
    /// Gets the UTC timestamp when the trial ends on this device.
    /// </summary>
    public required DateTimeOffset EndsAtUtc { get; init; }
}
