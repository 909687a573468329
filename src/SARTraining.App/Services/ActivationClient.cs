using SARTraining.Core.Models;

namespace SARTraining.App.Services;

/// <summary>
/// Speaks for the vendor's licence API and keeps the activation token file. This source names no
/// API address and none can be configured, so nothing is ever sent: every check comes back
/// <see cref="LicenseCheckResult.NotOnline"/>, which never locks the program out.
/// </summary>
public class ActivationClient
{
    private readonly string _tokenPath;

    public ActivationClient(string tokenPath) => _tokenPath = tokenPath;

    /// <summary>The periodic revalidation; with no API there is nothing to revalidate against.</summary>
    public LicenseCheckResult RefreshIfDue() => CheckNow();

    /// <summary>The on-demand check; with no API the answer is always NotOnline.</summary>
    public LicenseCheckResult CheckNow() => LicenseCheckResult.NotOnline;

    /// <summary>Deletes the activation token of this computer, if any.</summary>
    public void ClearToken()
    {
        if (File.Exists(_tokenPath)) File.Delete(_tokenPath);
    }
}
