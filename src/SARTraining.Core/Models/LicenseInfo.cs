using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SARTraining.Core.Models;

/// <summary>
/// The data inside a license key. This is public info — the key is base64url-encoded JSON,
/// so nothing here is hidden. The signature in the key is what stops people
/// handing themselves a Team seat.
/// </summary>
public class LicenseInfo
{
    /// <summary>
    /// Who it's for. For a personal license this is just the buyer's name; for Team it's the
    /// agency/unit name and every member of that team sees it.
    /// </summary>
    public string Licensee { get; set; } = "Unlicensed";
    public string Email { get; set; } = string.Empty;

    /// <summary>Freeform tier name from the storefront (e.g. "Team – up to 25 seats").</summary>
    public string Plan { get; set; } = string.Empty;

    /// <summary>
    /// The default enum value applies when the key omits the edition; EditionLabel shows anything
    /// other than Team as "Single-User".
    /// </summary>
    public LicenseEdition Edition { get; set; }

    /// <summary>Seat count for a Team license; always 1 for Personal.</summary>
    public int MaxSeats { get; set; } = 1;

    /// <summary>Roster-size cap from the license key. <c>0</c> = unlimited.</summary>
    public int MaxMembers { get; set; }

    /// <summary>Null = never expires (a perpetual one-time purchase).</summary>
    public DateTime? ExpiresOn { get; set; }

    /// <summary>
    /// Defaults to today when the key JSON leaves it out.
    /// </summary>
    public DateTime IssuedOn { get; set; } = DateTime.Today;

    public List<string> Features { get; set; } = new();

    [JsonIgnore]
    public bool IsExpired => ExpiresOn is { } exp && exp.Date < DateTime.Today;

    /// <summary>True only when the *key* is a Team key and still in date.</summary>
    [JsonIgnore]
    public bool IsTeam => Edition == LicenseEdition.Team && !IsExpired;

    /// <summary>
    /// Short label for the little edition badges. Deliberately no seat count in here —
    /// how many seats a resource can be assigned to has nothing to do with how many users are
    /// licensed.
    /// </summary>
    [JsonIgnore]
    public string EditionLabel => Edition == LicenseEdition.Team ? "Team" : "Single-User";

    /// <summary>Seats held by the license — for the activation/info screens only; never used to gate assignment.</summary>
    [JsonIgnore]
    public string SeatsLabel => Edition == LicenseEdition.Team ? $"{MaxSeats} seats" : "1 user";

    /// <summary>True when no roster cap is in force (no positive <see cref="MaxMembers"/>).</summary>
    [JsonIgnore]
    public bool IsUnlimitedRoster => MaxMembers <= 0;

    /// <summary>Roster line for the activation/info screens — e.g. "Up to 25 members", or
    /// "Unlimited roster" when there's no cap. A separate fact from <see cref="SeatsLabel"/>.</summary>
    [JsonIgnore]
    public string RosterLabel => IsUnlimitedRoster ? "Unlimited roster" : $"Up to {MaxMembers} members";

    /// <summary>The plan this key corresponds to: an explicit <see cref="Plan"/> name when the key
    /// carries one, otherwise derived from the roster-size cap.</summary>
    [JsonIgnore]
    public string PlanLabel => string.IsNullOrWhiteSpace(Plan) ? (IsUnlimitedRoster ? "Agency" : $"{MaxMembers}-member plan") : Plan;
}
