namespace SARTraining.Core.Models;

/// <summary>What an online license verification found (raw outcome, before we decide whether to lock us out).</summary>
public enum LicenseCheckResult
{
    /// <summary>The vendor says this license is genuinely active.</summary>
    Active,

    /// <summary>The vendor explicitly pulled this license's validity.</summary>
    Revoked,

    /// <summary>Couldn't reach the API (network down) — not proof of anything.</summary>
    Unreachable,

    /// <summary>No API URL configured at all — nothing to check against.</summary>
    NotOnline
}
