namespace SARTraining.Core.Models;

/// <summary>Which domain a custom report section is drawn from.</summary>
public enum ReportSectionKind
{
    /// <summary>
    /// Each value is one domain a report section draws from.
    /// </summary>
    Membership,
    VolunteerHours,
    Training,
    Missions,
    Inventory,
    Animals,
    Meetings,
    Finances
}
