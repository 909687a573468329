namespace SARTraining.Core.Models;

/// <summary>One row of the dues ledger — a member's annual fee, its amount and paid/waived state.</summary>
public class DuesRecord
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid MemberId { get; set; }
    public string? MemberName { get; set; }
    /// <summary>
    /// Defaults to the current local year at construction, which also applies to a deserialized
    /// record whose JSON lacks Year.
    /// </summary>
    public int Year { get; set; } = DateTime.Today.Year;
    public decimal Amount { get; set; }
    public DuesStatus Status { get; set; }
    public DateTime? DatePaid { get; set; }
    public string Method { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;

    /// <summary>
    /// False for Waived as well as Unpaid, so a waived member is not counted as paid.
    /// </summary>
    public bool IsPaid => Status == DuesStatus.Paid;
}

/// <summary>One donation received — who gave it, how, how much and to which fund.</summary>
public class Donation
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string DonorName { get; set; } = string.Empty;
    public DonorType DonorType { get; set; }
    public DateTime Date { get; set; } = DateTime.Today;
    public decimal Amount { get; set; }
    public DonationKind Kind { get; set; } = DonationKind.Check;
    public string Fund { get; set; } = string.Empty;
    public bool Acknowledged { get; set; }
    public string Notes { get; set; } = string.Empty;

    /// <summary>
    /// Only InKind counts; cash, check, card and payroll deductions all read false.
    /// </summary>
    public bool IsInKind => Kind == DonationKind.InKind;
}

/// <summary>Dues totals for one year.</summary>
public class DuesSummary
{
    public int Year { get; init; }
    public decimal Collected { get; init; }
    public decimal Outstanding { get; init; }
    public int PaidCount { get; init; }
    public int UnpaidCount { get; init; }
    public int WaivedCount { get; init; }
}

/// <summary>Donation totals.</summary>
public class DonationSummary
{
    public decimal Total { get; init; }
    public int Count { get; init; }
    public int Unacknowledged { get; init; }
    public decimal InKindValue { get; init; }
}
