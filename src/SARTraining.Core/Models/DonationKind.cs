namespace SARTraining.Core.Models;

/// <summary>How a gift was tendered — cash-flow accountability and grant/donor bookkeeping.</summary>
public enum DonationKind
{
    /// <summary>
    /// InKind records non-cash gifts alongside money.
    /// </summary>
    Cash,
    Check,
    Card,
    Online,
    InKind,
    Grant,
    PayrollDeduction,
    Other
}
