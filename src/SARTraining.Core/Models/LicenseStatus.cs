namespace SARTraining.Core.Models;

/// <summary>Derived display state for a license or trial — computed from expiry, never stored.</summary>
public enum LicenseStatus
{
    /// <summary>Full, paid license — no artificial expiry.</summary>
    Licensed,

    /// <summary>Free evaluation window that has not yet expired.</summary>
    Trial,

    /// <summary>License or trial has lapsed — the app is locked until one is activated.</summary>
    Expired
}
