/*
 * Keeps member dues and donation records in a repository, and adds member names from the member
 * service when dues are read. The constructor seeds demo dues and donations when both lists are
 * empty, so members must already be present when the service is built. Dues are filtered and
 * summarized per calendar year. Donations are filtered by an inclusive date range, and the
 * donation summary reuses that same filter.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public class FinanceService : IFinanceService
{
    private readonly IFinanceRepository _repo;
    private readonly IMemberService _members;

    public FinanceService(IFinanceRepository repo, IMemberService members)
    {
        _repo = repo;
        _members = members;
        // Seeding runs only when both lists are empty. A store that holds only dues, or only
        // donations, is left as it is.
        if (_repo.GetDues().Count == 0 && _repo.GetDonations().Count == 0) Seed();
    }

    // ----- Dues -------------------------------------------------------

    public IReadOnlyList<DuesRecord> GetDues(int year)
    {
        // ToDictionary throws if two members share an Id.
        var names = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        var rows = _repo.GetDues().Where(d => d.Year == year).ToList();
        // A dues row whose member is no longer returned by the member service is kept and labelled
        // "(former member)" instead of being dropped.
        foreach (var d in rows)
            d.MemberName = names.TryGetValue(d.MemberId, out var n) ? n : "(former member)";
        return rows.OrderBy(d => d.MemberName).ToList();
    }

    public void SaveDues(DuesRecord dues)
    {
        // After these two steps, a Paid record always has a date and any other status has none. A
        // caller's own paid date is kept, and Today is used only when none was given.
        if (dues.Status == DuesStatus.Paid && dues.DatePaid == null) dues.DatePaid = DateTime.Today;
        if (dues.Status != DuesStatus.Paid) dues.DatePaid = null;
        _repo.UpsertDues(dues);
    }

    public void DeleteDues(Guid id) => _repo.DeleteDues(id);

    /// <summary>Create an unpaid dues record for every Active/Probationary member for a year.</summary>
    public int SetUpDuesForYear(int year, decimal amount)
    {
        // Members who already have a row for the year are skipped, so a second call for the same
        // year adds nothing and returns 0.
        var existing = _repo.GetDues().Where(d => d.Year == year).Select(d => d.MemberId).ToHashSet();
        var count = 0;
        // Members with any status other than Active or Probationary get no row. The return value
        // counts only the rows created here.
        foreach (var m in _members.GetMembers().Where(m => m.Status is MemberStatus.Active or MemberStatus.Probationary))
        {
            if (existing.Contains(m.Id)) continue;
            _repo.UpsertDues(new DuesRecord
            {
                MemberId = m.Id, Year = year, Amount = amount, Status = DuesStatus.Unpaid
            });
            count++;
        }
        return count;
    }

    public DuesSummary SummarizeDues(int year)
    {
        // Waived rows add to WaivedCount but to neither money total. Only Paid rows count as
        // Collected and only Unpaid rows count as Outstanding.
        var rows = _repo.GetDues().Where(d => d.Year == year).ToList();
        return new DuesSummary
        {
            Year = year,
            Collected = rows.Where(d => d.Status == DuesStatus.Paid).Sum(d => d.Amount),
            Outstanding = rows.Where(d => d.Status == DuesStatus.Unpaid).Sum(d => d.Amount),
            PaidCount = rows.Count(d => d.Status == DuesStatus.Paid),
            UnpaidCount = rows.Count(d => d.Status == DuesStatus.Unpaid),
            WaivedCount = rows.Count(d => d.Status == DuesStatus.Waived)
        };
    }

    public IReadOnlyList<int> DuesYears()
    {
        var ys = _repo.GetDues().Select(d => d.Year).ToHashSet();
        // The current year is always listed, even before any dues exist for it, so it can be set
        // up. For example, stored years {2022, 2024} in 2025 give 2025, 2024, 2022.
        ys.Add(DateTime.Today.Year);
        return ys.OrderByDescending(y => y).ToList();
    }

    // ----- Donations --------------------------------------------------

    public IReadOnlyList<Donation> GetDonations(DateTime from, DateTime to) =>
        _repo.GetDonations().Where(d => d.Date.Date >= from.Date && d.Date.Date <= to.Date)
            .OrderByDescending(d => d.Date).ToList();

    public void SaveDonation(Donation donation) => _repo.UpsertDonation(donation);
    public void DeleteDonation(Guid id) => _repo.DeleteDonation(id);

    /// <summary>
    /// Gives form defaults only; nothing is stored until SaveDonation is called.
    /// </summary>
    public Donation CreateDonation() => new()
    {
        Date = DateTime.Today, DonorType = DonorType.Individual, Kind = DonationKind.Check, Fund = "General"
    };

    public DonationSummary SummarizeDonations(DateTime from, DateTime to)
    {
        // Uses the same inclusive, date-only range as GetDonations. InKindValue is a part of
        // Total, not an amount added to it.
        var rows = GetDonations(from, to);
        return new DonationSummary
        {
            Total = rows.Sum(d => d.Amount),
            Count = rows.Count,
            Unacknowledged = rows.Count(d => !d.Acknowledged),
            InKindValue = rows.Where(d => d.IsInKind).Sum(d => d.Amount)
        };
    }

    // ----- Seed -------------------------------------------------------

    private void Seed()
    {
        // Give existing members dues for the current year.
        var year = DateTime.Today.Year;
        var members = _members.GetMembers();
        // Every third member, starting at index 0, is left unpaid. For example, i=1 is paid Online
        // on Jan 11, i=2 is paid by Check on Jan 12, and i=3 is unpaid with no method.
        for (var i = 0; i < members.Count; i++)
        {
            var paid = i % 3 != 0;
            _repo.UpsertDues(new DuesRecord
            {
                MemberId = members[i].Id, Year = year, Amount = 50,
                Status = paid ? DuesStatus.Paid : DuesStatus.Unpaid,
                DatePaid = paid ? new DateTime(year, 1, 10).AddDays(i) : null,
                Method = paid ? (i % 2 == 0 ? "Check" : "Online") : ""
            });
        }

        // Dates are set relative to today, so the seed donations fall within recent ranges. Two of
        // the four are unacknowledged.
        _repo.UpsertDonation(new Donation
        {
            DonorName = "Pine Valley Hardware", DonorType = DonorType.Business, Amount = 1500,
            Date = DateTime.Today.AddDays(-40), Kind = DonationKind.Check, Fund = "Equipment",
            Acknowledged = true, Notes = "Annual sponsorship."
        });
        _repo.UpsertDonation(new Donation
        {
            DonorName = "Community Foundation", DonorType = DonorType.Foundation, Amount = 5000,
            Date = DateTime.Today.AddDays(-25), Kind = DonationKind.Grant, Fund = "Training",
            Acknowledged = true, Notes = "Wilderness medicine grant."
        });
        _repo.UpsertDonation(new Donation
        {
            DonorName = "P. Smith", DonorType = DonorType.Individual, Amount = 250,
            Date = DateTime.Today.AddDays(-12), Kind = DonationKind.Online, Fund = "General",
            Acknowledged = false
        });
        _repo.UpsertDonation(new Donation
        {
            DonorName = "Summit Outfitters", DonorType = DonorType.Business, Amount = 800,
            Date = DateTime.Today.AddDays(-5), Kind = DonationKind.InKind, Fund = "Equipment",
            Acknowledged = false, Notes = "Donated rope + harnesses (fair value)."
        });
    }
}
