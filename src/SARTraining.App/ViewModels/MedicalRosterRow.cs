using System;
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

/// <summary>One row of the medical-record roster: a member with their medical summary
/// (presence, blood type, physical and fit-test status) for the Medical module.</summary>
public class MedicalRosterRow
{
    public Guid MemberId { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Initials { get; init; } = string.Empty;
    /// <summary>True when a medical record exists.</summary>
    public bool HasRecord { get; init; }
    /// <summary>
    /// Until set at creation, a row shows a dash for blood type and NotEarned with "None" for
    /// both the physical and the fit test.
    /// </summary>
    public string BloodTypeLabel { get; init; } = "—";
    public CertificationStatus PhysicalStatus { get; init; } = CertificationStatus.NotEarned;
    public string PhysicalLabel { get; init; } = "None";
    public CertificationStatus FitTestStatus { get; init; } = CertificationStatus.NotEarned;
    public string FitTestLabel { get; init; } = "None";
    /// <summary>True when the record is flagged.</summary>
    public bool HasFlags { get; init; }
    /// <summary>A short summary of any flags for the Flags column.</summary>
    public string FlagsSummary { get; init; } = string.Empty;
}
