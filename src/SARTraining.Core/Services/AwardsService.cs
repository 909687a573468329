/*
 * Works out recognition milestones for each member from tenure years and lifetime volunteer hours,
 * and stores individual awards. Lifetime hours come from the hours service's report and are
 * matched to the member roster, then each member is placed between the highest tier reached and
 * the next tier ahead on the two ascending tier ladders. Award lists get member names filled in
 * from the roster. Demo awards are seeded once, when the repository is empty.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Awards and the volunteer recognition milestones.</summary>
public class AwardsService : IAwardsService
{
    /// <summary>
    /// Both ladders must stay in ascending order: the next milestone is taken as the first tier
    /// above the current value.
    /// </summary>
    private static readonly int[] Service = { 1, 3, 5, 10, 15, 20, 25, 30 };
    private static readonly int[] Hours = { 100, 250, 500, 1000, 2500, 5000, 10000 };
    private static readonly string[] Categories =
        { "Service", "Valor", "Life-Saving", "Merit", "Leadership", "Member of the Year", "Rookie of the Year", "Recognition", "Other" };

    private readonly IAwardRepository _repo;
    private readonly IMemberService _members;
    private readonly IVolunteerHoursService _hours;

    public AwardsService(IAwardRepository repo, IMemberService members, IVolunteerHoursService hours)
    {
        _repo = repo;
        _members = members;
        _hours = hours;

        if (_repo.Count() == 0)
            foreach (var a in DemoAwards()) _repo.Upsert(a);
    }

    public IReadOnlyList<int> ServiceTiers => Service;

    public IReadOnlyList<int> HoursTiers => Hours;

    public IReadOnlyList<string> KnownCategories() => Categories;

    public IReadOnlyList<RecognitionRow> BuildRecognition()
    {
        // A fixed 2000-01-01 start date stands for "lifetime"; members absent from the report get
        // 0 hours.
        var hoursByMember = _hours.BuildReport(new DateTime(2000, 1, 1), DateTime.Today)
            .Rows.ToDictionary(r => r.MemberId, r => r.TotalHours);
        var awardCounts = _repo.GetAll().GroupBy(a => a.MemberId)
            .ToDictionary(g => g.Key, g => g.Count());

        var rows = new List<RecognitionRow>();
        foreach (var m in _members.GetMembers())
        {
            var years = m.TenureYears;
            var hrs = hoursByMember.TryGetValue(m.Id, out var h) ? h : 0;

            // Highest tier reached, or 0 if none. For 4 years: done 3, next 5. Past 30 years there
            // is no next tier.
            var serviceDone = Service.Where(t => t <= years).DefaultIfEmpty(0).Max();
            var serviceNext = Service.Where(t => t > years).Select(t => (int?)t).FirstOrDefault();
            var hoursDone = Hours.Where(t => t <= hrs).DefaultIfEmpty(0).Max();
            var hoursNext = Hours.Where(t => t > hrs).Select(t => (int?)t).FirstOrDefault();

            var next = new List<string>();
            if (serviceNext is { } sn) next.Add($"{sn - years} yr to {sn}-Year");
            // Rounded up to whole hours: 230.5 hours gives done 100 and "20 hr to 250".
            if (hoursNext is { } hn) next.Add($"{Math.Ceiling(hn - hrs):0} hr to {hn:N0}");

            // Flags a member within one year or 50 hours of a milestone; the 4-year, 230.5-hour
            // example is flagged on both counts.
            var approaching = (serviceNext is { } sn2 && sn2 - years <= 1)
                              || (hoursNext is { } hn2 && hn2 - hrs <= 50);

            // A member with no awards keeps cnt at 0.
            awardCounts.TryGetValue(m.Id, out var cnt);
            rows.Add(new RecognitionRow
            {
                MemberId = m.Id,
                MemberName = m.FullName,
                Initials = m.Initials,
                TenureYears = years,
                LifetimeHours = Math.Round(hrs, 2),
                AwardCount = cnt,
                ServiceBadge = serviceDone > 0 ? $"{serviceDone}-Year Service" : null,
                HoursBadge = hoursDone > 0 ? $"{hoursDone:N0} Hours" : null,
                NextUp = string.Join(" · ", next),
                Approaching = approaching
            });
        }

        // Longest-serving first, then most hours, then name as the tie-breaker.
        return rows.OrderByDescending(r => r.TenureYears).ThenByDescending(r => r.LifetimeHours)
            .ThenBy(r => r.MemberName).ToList();
    }

    public IReadOnlyList<Award> GetAwards()
    {
        var byMember = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        var list = _repo.GetAll().OrderByDescending(a => a.Date).ToList();
        foreach (var a in list)
            a.MemberName = byMember.TryGetValue(a.MemberId, out var n) ? n : null;
        return list;
    }

    public void SaveAward(Award award) => _repo.Upsert(award);

    public void DeleteAward(Guid id) => _repo.Delete(id);

    /// <summary>
    /// Defaults to the first known category, "Service".
    /// </summary>
    public Award CreateNew() => new()
    {
        Date = DateTime.Today,
        Category = Categories[0]
    };

    private IEnumerable<Award> DemoAwards()
    {
        var roster = _members.GetMembers();
        // Yields nothing when there are no members; the second award needs at least four.
        if (roster.Count == 0) yield break;
        yield return new Award
        {
            MemberId = roster[0].Id,
            Title = "Member of the Year",
            Category = "Member of the Year",
            Date = new DateTime(DateTime.Today.Year - 1, 12, 10),
            Notes = "Outstanding contribution across training and callouts."
        };

        if (roster.Count > 3)
            yield return new Award
            {
                MemberId = roster[3].Id,
                Title = "Life-Saving Award",
                Category = "Life-Saving",
                Date = DateTime.Today.AddMonths(-4),
                Notes = "Swiftwater rescue, spring flood response."
            };
    }
}
