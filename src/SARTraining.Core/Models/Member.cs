using System;
using System.Collections.Generic;
using System.Linq;

namespace SARTraining.Core.Models;

/// <summary>A user-tracked certification/skill on one roster member (CPR, SAR Tech, Wilderness First Aid…).</summary>
public class MemberQualification
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    public string IssuingBody { get; set; } = string.Empty;
    public DateTime IssuedOn { get; set; } = DateTime.Today;
    public DateTime? ExpiresOn { get; set; }

    /// <summary>Days left until this lapses; negative once expired, <c>null</c> when it never expires.</summary>
    public int? DaysUntilExpiration => ExpiresOn is { } d ? (int)Math.Ceiling((d - DateTime.Today).TotalDays) : null;

    /// <summary>Active / expiring soon (within 30 days) / expired.</summary>
    public CertificationStatus Status => DaysUntilExpiration switch
    {
        < 0 => CertificationStatus.Expired,
        <= 30 => CertificationStatus.ExpiringSoon,
        _ => CertificationStatus.Active
    };
}

/// <summary>
/// One responder/member of the agency roster.
/// </summary>
public class Member
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    /// <summary>First and last name joined.</summary>
    public string FullName => (FirstName + " " + LastName).Trim();
    public string Phone { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Address { get; set; } = string.Empty;
    public string Address2 { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string PostalCode { get; set; } = string.Empty;
    /// <summary>Single "City, ST  Zip" line for letters and forms that want one address block.</summary>
    public string CityStateZip
    {
        get
        {
            // Blank parts are dropped, so "Boise, ID  83702" loses its comma when there is no
            // state, and the two spaces when there is no zip.
            var region = string.Join(", ", new[] { City, State }.Where(s => !string.IsNullOrWhiteSpace(s)));
            return string.Join("  ", new[] { region, PostalCode }.Where(s => !string.IsNullOrWhiteSpace(s))).Trim();
        }
    }
    /// <summary>Street / suite — joined into one block for letters and forms.</summary>
    public string AddressBlock
    {
        get
        {
            var lines = new List<string>();
            if (!string.IsNullOrWhiteSpace(Address)) lines.Add(Address);
            if (!string.IsNullOrWhiteSpace(Address2)) lines.Add(Address2);
            // Joined with the platform newline, so line endings differ between Windows and other
            // systems.
            if (!string.IsNullOrWhiteSpace(CityStateZip)) lines.Add(CityStateZip);
            return string.Join(Environment.NewLine, lines);
        }
    }
    public string EmergencyContactName { get; set; } = string.Empty;
    public string EmergencyContactPhone { get; set; } = string.Empty;
    public DateTime JoinDate { get; set; } = DateTime.Today;

    /// <summary>Free-text duties/positions on file (e.g. "Searcher, First Aider") — shown on the
    /// member record as reference. Distinct from the per-incident Role captured on a call-up.</summary>
    public string Positions { get; set; } = string.Empty;

    /// <summary>
    /// Tracked certifications/skills (CPR, SAR Tech, Wilderness First Aid…). Kept free-form rather
    /// than a fixed qualification type enum.
    /// </summary>
    public List<MemberQualification> Qualifications { get; set; } = new();

    public MemberStatus Status { get; set; }

    /// <summary>Member photo thumbnail. Null when no photo is on file; an initials badge is shown instead.</summary>
    public byte[]? PhotoThumbnail { get; set; }

    /// <summary>Two-letter badge, drawn when <see cref="PhotoThumbnail"/> is null — first letter of each name.</summary>
    public string Initials
    {
        get
        {
            // Takes the first character even when it is a space, so a name like " ann" yields a
            // blank initial.
            var f = string.IsNullOrWhiteSpace(FirstName) ? "" : FirstName.Substring(0, 1);
            var l = string.IsNullOrWhiteSpace(LastName) ? "" : LastName.Substring(0, 1);
            var s = (f + l).ToUpperInvariant();
            // "?" is shown only when both names are blank.
            return string.IsNullOrEmpty(s) ? "?" : s;
        }
    }

    /// <summary>Mission availability.</summary>
    public AvailabilityStatus Availability { get; set; }

    /// <summary>Years since <see cref="JoinDate"/> — no separate tenure field is stored, so it's derived here.</summary>
    public int TenureYears
    {
        get
        {
            // Counts the calendar-year difference first, then takes one off if this year's
            // anniversary is still ahead; a join date of 2020-06-01 checked on 2025-05-31 gives 4.
            var years = DateTime.Today.Year - JoinDate.Year;
            if (JoinDate.Date > DateTime.Today.AddYears(-years)) years--;
            // Clamped so a future join date shows 0 rather than a negative tenure.
            return Math.Max(0, years);
        }
    }

    /// <summary>Qualifications already lapsed / expiring within 30 days.</summary>
    public int ExpiredQualCount => Qualifications.Count(q => q.Status == CertificationStatus.Expired);
    public int ExpiringQualCount => Qualifications.Count(q => q.Status == CertificationStatus.ExpiringSoon);

    /// <summary>True when this member holds a still-valid qualification whose name mentions <paramref name="qualName"/>.</summary>
    public bool IsQualifiedFor(string qualName)
    {
        if (string.IsNullOrWhiteSpace(qualName)) return false;
        // Expiring-soon still counts as qualified. The match is a case-insensitive substring, so
        // "CPR" also matches "CPR Instructor".
        return Qualifications.Any(q => q.Status != CertificationStatus.Expired && q.Name.Contains(qualName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Linked account id, if any.</summary>
    public Guid? AccountId { get; set; }

    /// <summary>Exclude from default lists without deleting the record.</summary>
    public bool IsArchived { get; set; }
}
