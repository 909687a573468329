/*
 * Builds one combined, sorted list of alerts by querying the member, gear, animal, vehicle, radio,
 * drone, medical, availability, credential, incident and training services on every call; nothing
 * is cached. Each source item becomes an Alert with a category, a severity, a "When" text and a
 * SortDays number. Expired or overdue items are Critical, items coming due are Warning, grounded
 * drones are Critical, and upcoming training is Info. ActionableCount rebuilds the whole list to
 * count the entries that are not Info.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Computes the live alerts / reminders list from stored data.</summary>
public class AlertsService : IAlertsService
{
    private readonly IMemberService _members;
    private readonly IGearService _gear;
    private readonly IAnimalService _animals;
    private readonly IIncidentService _incidents;
    private readonly ITrainingService _training;
    private readonly ICredentialService _credentials;
    private readonly IVehicleService _vehicles;
    private readonly ICommunicationsService _comms;
    private readonly IAvailabilityService _availability;
    private readonly IMedicalService _medical;
    private readonly IDroneService _drones;

    public AlertsService(
        IMemberService members,
        IGearService gear,
        IAnimalService animals,
        IIncidentService incidents,
        ITrainingService training,
        ICredentialService credentials,
        IVehicleService vehicles,
        ICommunicationsService comms,
        IAvailabilityService availability,
        IMedicalService medical,
        IDroneService drones)
    {
        _members = members;
        _gear = gear;
        _animals = animals;
        _incidents = incidents;
        _training = training;
        _credentials = credentials;
        _vehicles = vehicles;
        _comms = comms;
        _availability = availability;
        _medical = medical;
        _drones = drones;
    }

    /// <summary>How far ahead an upcoming training session is worth surfacing as an advisory.</summary>
    private const int UpcomingTrainingWindowDays = 14;

    /// <summary>
    /// Sources are read one after another into a single list, and the list is sorted once at the
    /// end, so the order of the blocks below does not affect the result.
    /// </summary>
    public IReadOnlyList<Alert> GetAlerts()
    {
        // Turns a signed day count into text: 1 gives "Due in 1 day", 0 gives "Due in 0 days", and
        // -3 gives "3 days overdue".
        string dueWhen(int days) => days >= 0 ? $"Due in {days} day{(days == 1 ? "" : "s")}" : $"{-days} day{(days == -1 ? "" : "s")} overdue";
        var alerts = new List<Alert>();

        // Member certifications: expired / expiring.
        foreach (var member in _members.GetMembers())
        {
            foreach (var q in member.Qualifications)
            {
                // Active qualifications and those without an expiration day count are skipped;
                // every other one becomes an alert, Critical only when its status is Expired.
                if (q.Status == CertificationStatus.Active || q.DaysUntilExpiration is not { } days) continue;
                alerts.Add(new Alert
                {
                    Category = "Member Cert",
                    Title = member.FullName,
                    Detail = q.Name,
                    Severity = q.Status == CertificationStatus.Expired ? AlertSeverity.Critical : AlertSeverity.Warning,
                    When = dueWhen(days),
                    SortDays = days,
                });
            }
        }

        // Gear maintenance.
        foreach (var item in _gear.MaintenanceDue())
        {
            // Gear with no day count is dropped even though MaintenanceDue returned it.
            if (item.DaysUntilService is not { } days) continue;
            alerts.Add(new Alert
            {
                Category = "Gear",
                Title = item.DisplayTitle,
                Detail = "Service / inspection",
                Severity = item.MaintenanceStatus == MaintenanceDueStatus.Overdue ? AlertSeverity.Critical : AlertSeverity.Warning,
                When = dueWhen(days),
                SortDays = days,
            });
        }

        // Animal certifications and health records.
        foreach (var animal in _animals.GetAnimals())
        {
            foreach (var c in animal.Certifications)
            {
                if (c.Status == CertificationStatus.Active || c.DaysUntilExpiration is not { } days) continue;
                alerts.Add(new Alert
                {
                    Category = "Animal Cert",
                    Title = animal.Name,
                    Detail = $"{c.Name} ({c.Subject})",
                    Severity = c.Status == CertificationStatus.Expired ? AlertSeverity.Critical : AlertSeverity.Warning,
                    When = dueWhen(days),
                    SortDays = days,
                });
            }
            foreach (var h in animal.HealthRecords)
            {
                // Only records whose status is neither Ok nor NotScheduled are reported; Overdue
                // maps to Critical and any other remaining status to Warning.
                if (h.DueStatus == MaintenanceDueStatus.Ok || h.DueStatus == MaintenanceDueStatus.NotScheduled) continue;
                if (h.DaysUntilDue is not { } days) continue;
                alerts.Add(new Alert
                {
                    Category = "Animal Health",
                    Title = animal.Name,
                    Detail = h.Description,
                    Severity = h.DueStatus == MaintenanceDueStatus.Overdue ? AlertSeverity.Critical : AlertSeverity.Warning,
                    When = dueWhen(days),
                    SortDays = days,
                });
            }
        }

        // Rigs / vehicles.
        foreach (var v in _vehicles.MaintenanceDue())
        {
            if (v.DaysUntilService is not { } days) continue;
            alerts.Add(new Alert
            {
                Category = "Vehicle",
                Title = v.DisplayTitle,
                Detail = "Service due",
                Severity = v.MaintenanceStatus == MaintenanceDueStatus.Overdue ? AlertSeverity.Critical : AlertSeverity.Warning,
                When = dueWhen(days),
                SortDays = days,
            });
        }

        // Communications.
        foreach (var r in _comms.NeedingAttention())
        {
            // Radios carry no due date, so SortDays is 0. The When column shows the call sign when
            // it is non-empty and the radio kind otherwise.
            alerts.Add(new Alert
            {
                Category = "Radio",
                Title = r.DisplayTitle,
                Detail = r.Status == RadioStatus.InRepair ? "In repair" : "Needs programming",
                Severity = AlertSeverity.Warning,
                When = r.CallSign.Length > 0 ? r.CallSign : r.Kind.ToString(),
                SortDays = 0,
            });
        }

        // Drones.
        foreach (var d in _drones.NeedingAttention())
        {
            // Grounded drones are Critical; any other status that NeedingAttention returns is
            // labelled "In maintenance" as a Warning.
            alerts.Add(new Alert
            {
                Category = "Drone",
                Title = d.DisplayTitle,
                Detail = d.Status == DroneStatus.Grounded ? "Grounded" : "In maintenance",
                Severity = d.Status == DroneStatus.Grounded ? AlertSeverity.Critical : AlertSeverity.Warning,
                When = d.Type.ToString(),
                SortDays = 0,
            });
        }

        // Medical exams (annual physical clock) — who among members is overdue or due soon.
        foreach (var med in _medical.ExamsDue())
        {
            if (med.Exam.DaysUntilExpiration is not { } days) continue;
            alerts.Add(new Alert
            {
                Category = "Medical",
                Title = med.MemberName,
                Detail = med.Exam.Type,
                Severity = med.Exam.Status == CertificationStatus.Expired ? AlertSeverity.Critical : AlertSeverity.Warning,
                When = dueWhen(days),
                SortDays = days,
            });
        }

        // Scheduling coverage gaps over the near term — advisory, never blocks a callout.
        var coverageGaps = _availability.UncoveredDays(UpcomingTrainingWindowDays);
        // All gaps collapse into one alert whose date comes from the first entry returned, and the
        // lookahead reuses the 14-day training window.
        if (coverageGaps.Count > 0)
        {
            var firstGap = coverageGaps[0];
            // Because Date drops the time of day, a gap tomorrow gives 1 ("In 1 day"), and a gap
            // today gives 0, which is shown as "Today".
            var firstGapDays = (int)Math.Ceiling((firstGap.Date - DateTime.Today).TotalDays);
            alerts.Add(new Alert
            {
                Category = "Duty",
                Title = coverageGaps.Count == 1 ? "1 day without duty coverage" : $"{coverageGaps.Count} days without duty coverage",
                Detail = $"First gap {firstGap:MMM d, yyyy}",
                Severity = AlertSeverity.Warning,
                When = firstGapDays > 0 ? $"In {firstGapDays} day{(firstGapDays == 1 ? "" : "s")}" : "Today",
                SortDays = firstGapDays,
            });
        }

        // Career / role credentials (Rangemaster, ICP, training permits…).
        foreach (var c in _credentials.GetAllWithExpiry())
        {
            if (c.Status == CertificationStatus.Active || c.DaysUntilExpiration is not { } days) continue;
            alerts.Add(new Alert
            {
                Category = $"{c.OwnerType} Cert",
                Title = c.Name,
                Detail = c.IssuingBody,
                Severity = c.Status == CertificationStatus.Expired ? AlertSeverity.Critical : AlertSeverity.Warning,
                When = dueWhen(days),
                SortDays = days,
            });
        }

        // Active incident.
        foreach (var incident in _incidents.GetIncidents().Where(i => i.Status == IncidentStatus.Active))
        {
            // SortDays floors the elapsed time: an incident that started 30 hours ago gives -1.25,
            // which becomes -2. Active callouts therefore sort ahead of most upcoming warnings.
            alerts.Add(new Alert
            {
                Category = "Incident",
                Title = incident.DisplayTitle,
                Detail = "Active callout",
                Severity = AlertSeverity.Warning,
                When = $"Since {incident.StartTime:MMM d, HH:mm}",
                SortDays = (int)Math.Floor((incident.StartTime - DateTime.Now).TotalDays),
            });
        }

        // Upcoming training - an advisory so a before-it-starts handoff note or sign-in
        // reminder is visible ahead of time, without needing a notification service.
        foreach (var session in _training.GetUpcoming())
        {
            // Day counts use calendar dates, so a session five days out gives 5 ("In 5 days") at
            // any time of day.
            var days = (int)Math.Ceiling((session.Date.Date - DateTime.Today).TotalDays);
            // A session 15 days out is skipped, while one 14 days out is kept.
            if (days > UpcomingTrainingWindowDays) continue;
            alerts.Add(new Alert
            {
                Category = "Training",
                Title = session.Title,
                Detail = string.IsNullOrWhiteSpace(session.Category) ? "Session" : session.Category,
                Severity = AlertSeverity.Info,
                When = days > 0 ? $"In {days} day{(days == 1 ? "" : "s")}" : "Today",
                SortDays = days,
            });
        }

        // Sorting is by the numeric order of AlertSeverity and then by ascending SortDays, so
        // within one severity the most overdue item (the most negative number) comes first.
        return alerts
            .OrderBy(a => a.Severity)
            .ThenBy(a => a.SortDays)
            .ToList();
    }

    /// <summary>
    /// Every call re-queries all sources, so the count always matches what GetAlerts would return
    /// at that moment.
    /// </summary>
    public int ActionableCount() => GetAlerts().Count(a => a.Severity != AlertSeverity.Info);
}
