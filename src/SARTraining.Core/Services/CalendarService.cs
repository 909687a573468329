using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
///   Concrete <see cref="ICalendarService"/>. It is a pure read-aggregator: it pulls dated
///   items from the other already-built services over the requested range and projects them
///   into <see cref="CalendarEvent"/>s. Nothing here is persisted.
/// </summary>
public class CalendarService : ICalendarService
{
    private readonly ITrainingService _training;
    private readonly IGearService _gear;
    private readonly IIncidentService _incidents;
    private readonly IAnimalService _animals;
    private readonly IVehicleService _vehicles;
    private readonly IAvailabilityService _availability;

    /// <summary>Creates a calendar aggregator reading from the given data services.</summary>
    public CalendarService(
        ITrainingService training,
        IGearService gear,
        IIncidentService incidents,
        IAnimalService animals,
        IVehicleService vehicles,
        IAvailabilityService availability)
    {
        _training = training;
        _gear = gear;
        _incidents = incidents;
        _animals = animals;
        _vehicles = vehicles;
        _availability = availability;
    }

    /// <summary>Returns every calendar item whose date falls between <paramref name="fromDate"/> and <paramref name="toDate"/>, sorted by date.</summary>
    public IReadOnlyList<CalendarEvent> GetEvents(DateTime fromDate, DateTime toDate)
    {
        // Both bounds drop their time of day, so the range covers whole days at each end. For
        // example, 3 May 14:00 to 5 May 09:00 matches everything dated 3, 4 or 5 May.
        var from = fromDate.Date;
        var to = toDate.Date;
        // Items are compared by calendar day, so a session at 18:30 on the last day still counts
        // as in range.
        bool InRange(DateTime d) => d.Date >= from && d.Date <= to;
        var events = new List<CalendarEvent>();

        // ---- Training sessions (by their own date) ----
        foreach (var s in _training.GetSessions().Where(s => InRange(s.Date)))
            events.Add(new CalendarEvent
            {
                Date = s.Date,
                Type = "Training",
                Title = s.Title,
                Detail = string.IsNullOrWhiteSpace(s.Category) ? s.Location : s.Category,
                RecordType = "training",
                RecordId = s.Id,
            });

        // ---- Gear / vehicle / station maintenance or service due dates ----
        foreach (var g in _gear.GetItems().Where(g => g.NextServiceDue is DateTime d && InRange(d)))
            events.Add(new CalendarEvent
            {
                Date = g.NextServiceDue!.Value,
                Type = "Maintenance",
                Title = g.DisplayTitle,
                Detail = "Service / inspection due",
                RecordType = "gear",
                RecordId = g.Id,
            });
        foreach (var v in _vehicles.GetVehicles().Where(v => v.NextServiceDue is DateTime d && InRange(d)))
            events.Add(new CalendarEvent
            {
                Date = v.NextServiceDue!.Value,
                Type = "Maintenance",
                Title = v.DisplayTitle,
                Detail = "Vehicle service due",
                RecordType = "vehicle",
                RecordId = v.Id,
            });

        // ---- Incident dates (their start time) ----
        foreach (var i in _incidents.GetIncidents().Where(i => InRange(i.StartTime)))
            events.Add(new CalendarEvent
            {
                Date = i.StartTime.Date,
                Type = "Incident",
                Title = i.DisplayTitle,
                Detail = $"{i.Type} · {i.Status}",
                RecordType = "incident",
                RecordId = i.Id,
            });

        // ---- Animal health records that are due or upcoming ----
        foreach (var a in _animals.GetAnimals())
            foreach (var h in a.HealthRecords.Where(h => h.NextDueOn is DateTime d && InRange(d)))
                events.Add(new CalendarEvent
                {
                    Date = h.NextDueOn!.Value,
                    Type = "Animal Health",
                    Title = $"{a.Name} — {h.Description}",
                    Detail = $"{h.Type} due",
                    RecordType = "animal",
                    RecordId = a.Id,
                });

        // ---- Duty shifts: one event for each day a shift covers ----
        foreach (var d in _availability.GetShifts())
        {
            // Each shift is clipped to the requested range. A 1–10 May shift queried for 5–7 May
            // yields three Duty events.
            var start = d.StartDate.Date < from ? from : d.StartDate.Date;
            var end = d.EndDate.Date > to ? to : d.EndDate.Date;
            // Shifts are not prefiltered. A shift entirely outside the range gives start > end, so
            // this loop runs zero times.
            for (var day = start; day <= end; day = day.AddDays(1))
                events.Add(new CalendarEvent
                {
                    Date = day,
                    Type = "Duty",
                    Title = d.Role,
                    Detail = d.MemberName ?? "Unassigned",
                    RecordType = "duty",
                    RecordId = d.Id,
                });
        }

        // ---- Availability entries; only the start date is placed on the calendar ----
        foreach (var e in _availability.GetEntries().Where(e => InRange(e.StartDate)))
            events.Add(new CalendarEvent
            {
                Date = e.StartDate.Date,
                Type = "Availability",
                Title = $"{e.OwnerName ?? e.OwnerType} — {e.Kind}",
                Detail = e.DateRangeLabel,
                RecordType = "availability",
                RecordId = e.Id,
            });

        // ThenBy only breaks ties between equal DateTime values. Training, maintenance and animal
        // entries keep any time of day in Date, so those sort by time before type.
        return events.OrderBy(e => e.Date).ThenBy(e => e.Type).ToList();
    }
}
