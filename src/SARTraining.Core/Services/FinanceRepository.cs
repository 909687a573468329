using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the dues tracker and the donation log.</summary>
public interface IFinanceRepository
{
    /// <summary>
    /// Returns every dues record; filtering by year is left to the service.
    /// </summary>
    IReadOnlyList<DuesRecord> GetDues();
    void UpsertDues(DuesRecord dues);
    void DeleteDues(Guid id);
    IReadOnlyList<Donation> GetDonations();
    void UpsertDonation(Donation donation);
    void DeleteDonation(Guid id);
}

/// <summary>
/// Membership dues by the year plus a running log of donations, with a small
/// summary for the donations grid's totals row.
/// </summary>
public interface IFinanceService
{
    /// <summary>
    /// Dues are kept per year, so only the records for the given year come back.
    /// </summary>
    IReadOnlyList<DuesRecord> GetDues(int year);
    void SaveDues(DuesRecord dues);
    void DeleteDues(Guid id);
    /// <summary>Sets the annual amount on every record for the year that doesn't
    /// have one yet; returns how many were updated.</summary>
    int SetUpDuesForYear(int year, decimal amount);
    /// <summary>
    /// Builds the totals for one year's dues, for the summary row.
    /// </summary>
    DuesSummary SummarizeDues(int year);
    IReadOnlyList<int> DuesYears();

    /// <summary>
    /// Returns the donations between from and to, the same range SummarizeDonations uses.
    /// </summary>
    IReadOnlyList<Donation> GetDonations(DateTime from, DateTime to);
    void SaveDonation(Donation donation);
    void DeleteDonation(Guid id);
    Donation CreateDonation();
    /// <summary>
    /// Sums the same date range as GetDonations, so the totals row matches the grid.
    /// </summary>
    DonationSummary SummarizeDonations(DateTime from, DateTime to);
}
