using System.Buffers.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.Services;

/// <summary>
/// The licence and trial of this installation. A key is <c>payload.signature</c>: the base64url
/// JSON of a <see cref="LicenseInfo"/> and the base64url signature the vendor made over those
/// payload bytes with its private key, checked here against <see cref="VendorPublicKey"/>. The
/// trial starts at the first run, recorded in the trial file. Status is computed on every read,
/// never stored.
/// </summary>
public class LicenseService : ILicenseService
{
    /// <summary>Length of the free trial, counted from the first run.</summary>
    public const int TrialDays = 30;

    /// <summary>
    /// The vendor's public key (base64 SubjectPublicKeyInfo, ECDSA over SHA-256) that licence keys
    /// are signed for. It is not part of this source, so it stays empty and every key is refused.
    /// </summary>
    private const string VendorPublicKey = "";

    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() },
    };

    private readonly string _licensePath;
    private readonly ActivationClient _activation;
    /// <summary>The stored key's licence once its signature verified; null without one.</summary>
    private LicenseInfo? _licence;
    /// <summary>Null when the trial file cannot be read, which counts as an ended trial.</summary>
    private readonly DateTime? _trialStartUtc;

    /// <summary>
    /// Reads the trial start from <paramref name="trialPath"/>, writing now there when the file is
    /// missing (the first run), and the stored key from <paramref name="licensePath"/>, which counts
    /// only when its signature verifies.
    /// </summary>
    public LicenseService(string licensePath, string trialPath, ActivationClient activation)
    {
        _licensePath = licensePath;
        _activation = activation;
        if (!File.Exists(trialPath))
        {
            _trialStartUtc = DateTime.UtcNow;
            AppPaths.WriteFile(trialPath, _trialStartUtc.Value.ToString("o", CultureInfo.InvariantCulture));
        }
        else
        {
            _trialStartUtc = ReadTrialStart(trialPath);
            // A start later than now (written while the clock ran ahead) counts as now.
            if (_trialStartUtc > DateTime.UtcNow) _trialStartUtc = DateTime.UtcNow;
        }
        if (File.Exists(licensePath))
            _licence = Verify(File.ReadAllText(licensePath), out _);
    }

    public LicenseInfo Current => _licence ?? new LicenseInfo();

    public LicenseStatus Status =>
        _licence is { IsExpired: false } ? LicenseStatus.Licensed
        : TrialEndsUtc > DateTime.UtcNow ? LicenseStatus.Trial
        : LicenseStatus.Expired;

    public bool IsActivated => Status == LicenseStatus.Licensed;

    public bool IsUsable => Status != LicenseStatus.Expired;

    /// <summary>Whole days left, a started day counting as one; 0 once the trial has ended.</summary>
    public int TrialDaysRemaining => TrialEndsUtc is { } end && end > DateTime.UtcNow
        ? (int)Math.Ceiling((end - DateTime.UtcNow).TotalDays)
        : 0;

    public DateTime? TrialEndsUtc => _trialStartUtc?.AddDays(TrialDays);

    /// <summary>Always false: with no licence API (see <see cref="ActivationClient"/>) nothing activates online.</summary>
    public bool IsOnlineActivated => false;

    /// <summary>Stores the key only when its signature verifies and it is in date; a refusal changes nothing.</summary>
    public bool TryActivate(string licenseKey, out string error)
    {
        var info = Verify(licenseKey, out error);
        if (info is null) return false;
        if (info.IsExpired)
        {
            error = $"This key expired on {info.ExpiresOn:d}.";
            return false;
        }
        AppPaths.WriteFile(_licensePath, licenseKey.Trim());
        _licence = info;
        return true;
    }

    /// <summary>NotOnline and Unreachable prove nothing, so the state stays as it is.</summary>
    public void RefreshIfDue() => _activation.RefreshIfDue();

    public bool DeactivateThisComputer(out string error)
    {
        try
        {
            if (File.Exists(_licensePath)) File.Delete(_licensePath);
            _activation.ClearToken();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            error = $"Could not clear the licence files: {ex.Message}";
            return false;
        }
        _licence = null;
        error = string.Empty;
        return true;
    }

    public LicenseCheckResult CheckNow() => _activation.CheckNow();

    /// <summary>The round-trip UTC start written at the first run; null when the file can't be read.</summary>
    private static DateTime? ReadTrialStart(string trialPath)
    {
        try
        {
            return DateTime.TryParse(File.ReadAllText(trialPath).Trim(), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var start)
                ? start
                : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    /// <summary>The licence in <paramref name="key"/> when it is well formed and signed by the vendor; else null and the reason.</summary>
    private static LicenseInfo? Verify(string? key, out string error)
    {
        var parts = (key ?? string.Empty).Trim().Split('.');
        if (parts[0].Length == 0)
        {
            error = "Enter an activation key.";
            return null;
        }
        LicenseInfo? info = null;
        byte[] payload = [], signature = [];
        try
        {
            payload = Base64Url.DecodeFromChars(parts[0]);
            if (parts.Length == 2) signature = Base64Url.DecodeFromChars(parts[1]);
            info = JsonSerializer.Deserialize<LicenseInfo>(payload, Json);
        }
        catch (Exception ex) when (ex is FormatException or JsonException) { }
        if (info is null || signature.Length == 0)
        {
            error = "That is not an activation key: check that it was pasted whole.";
            return null;
        }
        if (VendorPublicKey.Length == 0)
        {
            error = "This copy of Rescue 712 holds no vendor key to verify activation keys against, " +
                    "so no key can be accepted. Contact your supplier.";
            return null;
        }
        using var ecdsa = ECDsa.Create();
        ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(VendorPublicKey), out _);
        if (!ecdsa.VerifyData(payload, signature, HashAlgorithmName.SHA256))
        {
            error = "This key's signature is not valid.";
            return null;
        }
        error = string.Empty;
        return info;
    }
}
