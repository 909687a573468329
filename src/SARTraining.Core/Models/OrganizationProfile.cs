/*
 * Holds an organization's identity, registration, contact, leadership and mission details as
 * settable strings that default to empty, plus two optional dates. DisplayName and HasIdentity are
 * computed from LegalName and Dba, and both treat whitespace-only text as unset.
 */
namespace SARTraining.Core.Models;

/// <summary>
/// The organization's profile: legal identity, registration/UEI, contact, AHJ,
/// leadership and mission.
/// </summary>
public class OrganizationProfile
{
    public string LegalName      { get; set; } = string.Empty;
    public string Dba            { get; set; } = string.Empty;
    public string Ein            { get; set; } = string.Empty;
    public string TaxStatus      { get; set; } = string.Empty;   // e.g. 501(c)(3)
    public DateTime? DeterminationDate { get; set; }

    public string Uei                  { get; set; } = string.Empty;
    public string StateOfIncorporation { get; set; } = string.Empty;
    public DateTime? IncorporationDate { get; set; }

    public string MailingAddress  { get; set; } = string.Empty;
    public string PhysicalAddress { get; set; } = string.Empty;
    public string Phone           { get; set; } = string.Empty;
    public string Email           { get; set; } = string.Empty;
    public string Website         { get; set; } = string.Empty;

    public string PresidentName  { get; set; } = string.Empty;
    public string TreasurerName  { get; set; } = string.Empty;

    public string AuthorityHavingJurisdiction { get; set; } = string.Empty;
    public string MissionStatement             { get; set; } = string.Empty;

    /// <summary>The DBA when set, otherwise the legal name.</summary>
    public string DisplayName =>
        string.IsNullOrWhiteSpace(Dba) ? (string.IsNullOrWhiteSpace(LegalName) ? "Your organization" : LegalName) : Dba;

    /// <summary>
    /// True when either LegalName or Dba has non-whitespace text. For example, LegalName "   " with
    /// Dba "" gives false, and DisplayName then falls back to "Your organization".
    /// </summary>
    public bool HasIdentity => !string.IsNullOrWhiteSpace(LegalName) || !string.IsNullOrWhiteSpace(Dba);
}
