using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Licensing state for this installation.</summary>
public interface ILicenseService
{
    /// <summary>
    /// Current holds the license details; Status, IsActivated and IsUsable are derived from them.
    /// </summary>
    LicenseInfo Current { get; }
    LicenseStatus Status { get; }
    bool IsActivated { get; }
    /// <summary>True whenever the app can be used under the current license or trial.</summary>
    bool IsUsable { get; }
    /// <summary>
    /// TrialDaysRemaining only matters while a trial is running; TrialEndsUtc is null when no trial
    /// end is set.
    /// </summary>
    int TrialDaysRemaining { get; }
    DateTime? TrialEndsUtc { get; }
    bool IsOnlineActivated { get; }
    /// <summary>
    /// Applies a license key. Returns false with <paramref name="error"/> set
    /// on any validation failure.
    /// </summary>
    bool TryActivate(string licenseKey, out string error);
    /// <summary>Revalidates against the license server when a check is due.</summary>
    void RefreshIfDue();
    /// <summary>Deactivates this install and clears the local license.</summary>
    bool DeactivateThisComputer(out string error);
    /// <summary>
    /// On-demand check against the license server; returns the server's verdict.
    /// </summary>
    LicenseCheckResult CheckNow();
}
