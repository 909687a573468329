/*
 * Drives a scheduling screen: it reads availability entries and duty shifts from the availability
 * service, shows them in editable grids, and derives a per-day board of who is available or away,
 * plus on-duty and uncovered counts. Reload is the central refresh: it re-reads stored entries
 * into _entries, optionally refills each grid, rebuilds today's on-duty list and counts, then
 * calls BuildBoard. Changing BoardDate or SelectedOwnerType rebuilds only the board from the
 * cached _entries. Save and remove commands write through the service first, then call Reload with
 * flags that leave the other grid's unsaved edits in place.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class SchedulerViewModel : ObservableObject
{
    private readonly IAvailabilityService _availability;
    /// <summary>
    /// Snapshot of stored entries that the board is built from; only Reload refreshes it, so grid
    /// edits show on the board only after they are saved.
    /// </summary>
    private List<AvailabilityEntry> _entries = new();

    public SchedulerViewModel(IAvailabilityService availability, IMemberService members,
        IAnimalService animals, IVehicleService vehicles)
    {
        _availability = availability;

        // Begins with a null item, so the list offers an empty choice next to each member; the
        // list is handed to every DutyRow.
        Members = new ObservableCollection<Member?>(new[] { (Member?)null });
        foreach (var member in members.GetMembers())
            Members.Add(member);

        // Members, animals and vehicles share one list; OwnerType together with Id identifies an
        // owner, and both AvailabilityRow and BuildBoard match on that pair.
        Owners = new ObservableCollection<ScheduleOwner>();
        foreach (var member in members.GetMembers())
            Owners.Add(new ScheduleOwner { OwnerType = "Member", Id = member.Id, Name = member.FullName });
        foreach (var animal in animals.GetAnimals())
            Owners.Add(new ScheduleOwner { OwnerType = "Animal", Id = animal.Id, Name = animal.Name });
        foreach (var vehicle in vehicles.GetVehicles())
            Owners.Add(new ScheduleOwner { OwnerType = "Vehicle", Id = vehicle.Id, Name = vehicle.Name });

        Kinds = new ObservableCollection<AvailabilityKind>(Enum.GetValues<AvailabilityKind>());
        OwnerTypeFilters = new ObservableCollection<string>(new[] { "Member", "Animal", "Vehicle" });
        // Setting the backing field skips the generated change handler, so the board is first
        // built by Reload once entries are loaded.
        _selectedOwnerType = OwnerTypeFilters[0];

        Reload();
    }

    public ObservableCollection<Member?> Members { get; }
    public ObservableCollection<ScheduleOwner> Owners { get; }
    public ObservableCollection<AvailabilityKind> Kinds { get; }
    public ObservableCollection<string> OwnerTypeFilters { get; }

    public ObservableCollection<AvailabilityBoardRow> Board { get; } = new();
    public ObservableCollection<DutyRow> Duty { get; } = new();
    public ObservableCollection<AvailabilityRow> Entries { get; } = new();
    public ObservableCollection<DutyShift> OnDutyToday { get; } = new();

    [ObservableProperty]
    private DateTime _boardDate = DateTime.Today;

    public string BoardCaption => BoardDate.Date == DateTime.Today
        ? "Today"
        : BoardDate.ToString("dddd, MMMM d, yyyy");

    [ObservableProperty]
    private string _selectedOwnerType;

    [ObservableProperty]
    private int _availableCount;

    [ObservableProperty]
    private int _awayCount;

    [ObservableProperty]
    private int _onDutyCount;

    [ObservableProperty]
    private int _uncoveredCount;

    public bool HasNoOnDuty => OnDutyToday.Count == 0;

    /// <summary>
    /// Refreshes what is read from the stored entries and shifts. A grid that is not refilled keeps
    /// its rows and their unsaved edits.
    /// </summary>
    private void Reload(bool refillEntries = true, bool refillDuty = true)
    {
        // Re-read even when neither grid is refilled, because the board and counts must follow
        // what was just saved or deleted.
        _entries = _availability.GetEntries().ToList();

        if (refillEntries)
        {
            Entries.Clear();
            foreach (var entry in _entries)
                Entries.Add(new AvailabilityRow(entry, Owners));
        }

        if (refillDuty)
        {
            var shifts = _availability.GetShifts();
            Duty.Clear();
            foreach (var shift in shifts)
                Duty.Add(new DutyRow(shift, Members));
        }

        OnDutyToday.Clear();
        foreach (var shift in _availability.ShiftsOn(DateTime.Today))
            OnDutyToday.Add(shift);
        // OnDutyToday lists every shift today, assigned or not, while this count includes only
        // assigned ones.
        OnDutyCount = OnDutyToday.Count(s => s.IsAssigned);
        UncoveredCount = _availability.UncoveredDays(14).Count;
        // HasNoOnDuty is computed from the collection, so its change has to be raised by hand.
        OnPropertyChanged(nameof(HasNoOnDuty));

        BuildBoard();
    }

    partial void OnBoardDateChanged(DateTime value)
    {
        OnPropertyChanged(nameof(BoardCaption));
        BuildBoard();
    }

    partial void OnSelectedOwnerTypeChanged(string value) => BuildBoard();

    private void BuildBoard()
    {
        Board.Clear();
        var date = BoardDate.Date;

        foreach (var owner in Owners.Where(o => o.OwnerType == SelectedOwnerType))
        {
            // A blocking entry makes the owner away; when several cover the date, the
            // earliest-starting one supplies the label and note. Entries starting on the 1st and
            // on the 4th both covering the 5th give the status of the one from the 1st.
            var hard = _entries
                .Where(e => e.OwnerType == owner.OwnerType && e.OwnerId == owner.Id
                    && e.IsBlocking && e.Covers(date))
                .OrderBy(e => e.StartDate)
                .FirstOrDefault();

            // Limited is consulted only when nothing blocks; the owner still counts as available,
            // and the first such entry in stored order gives the note.
            var limited = hard == null
                ? _entries.FirstOrDefault(e => e.OwnerType == owner.OwnerType && e.OwnerId == owner.Id
                    && e.Kind == AvailabilityKind.Limited && e.Covers(date))
                : null;

            Board.Add(new AvailabilityBoardRow
            {
                Name = owner.Name,
                OwnerType = owner.OwnerType,
                IsAvailable = hard == null,
                StatusLabel = hard != null ? hard.Kind.ToString()
                    : limited != null ? "Limited" : "Available",
                Note = hard?.Note ?? limited?.Note ?? string.Empty
            });
        }

        // Limited owners count as available, so these two counts always add up to Board.Count.
        AvailableCount = Board.Count(b => b.IsAvailable);
        AwayCount = Board.Count(b => !b.IsAvailable);
    }

    [RelayCommand]
    private void Today() => BoardDate = DateTime.Today;

    [RelayCommand]
    private void AddShift() => Duty.Add(new DutyRow(_availability.CreateNewShift(), Members));

    [RelayCommand]
    private void RemoveShift(DutyRow? row)
    {
        if (row == null)
            return;
        // Deletion hits the store at once; no save is needed.
        _availability.DeleteShift(row.Id);
        Duty.Remove(row);
        // Reload keeps the grids' other rows with their unsaved edits, and updates the on-duty
        // list, counts and board.
        Reload(refillEntries: false, refillDuty: false);
    }

    [RelayCommand]
    private void SaveRoster()
    {
        // Rows with a blank role are skipped and not saved; after Reload they vanish from the
        // grid, while the entries grid keeps its unsaved edits.
        foreach (var row in Duty.Where(r => !string.IsNullOrWhiteSpace(r.Role)))
            _availability.SaveShift(row.ToShift());
        // The duty grid is refilled from the store while the entries grid keeps its edits.
        Reload(refillEntries: false);
    }

    [RelayCommand]
    private void AddEntry() => Entries.Add(new AvailabilityRow(_availability.CreateNewEntry(), Owners));

    [RelayCommand]
    private void RemoveEntry(AvailabilityRow? row)
    {
        if (row == null)
            return;
        _availability.DeleteEntry(row.Id);
        Entries.Remove(row);
        Reload(refillEntries: false, refillDuty: false);
    }

    [RelayCommand]
    private void SaveEntries()
    {
        // Entries without a chosen owner are not saved and are dropped when Reload refills the
        // list; the duty grid keeps its unsaved edits.
        foreach (var row in Entries.Where(r => r.Owner != null))
            _availability.SaveEntry(row.ToEntry());
        Reload(refillDuty: false);
    }
}

public partial class AvailabilityRow : ObservableObject
{
    public Guid Id { get; }

    public AvailabilityRow(AvailabilityEntry entry, IEnumerable<ScheduleOwner> owners)
    {
        Id = entry.Id;
        _startDate = entry.StartDate;
        _endDate = entry.EndDate;
        _kind = entry.Kind;
        _note = entry.Note ?? string.Empty;
        // When no owner matches both Id and type, Owner stays null and SaveEntries skips this row.
        _owner = owners.FirstOrDefault(o => o.Id == entry.OwnerId && o.OwnerType == entry.OwnerType);
    }

    [ObservableProperty]
    private ScheduleOwner? _owner;

    [ObservableProperty]
    private DateTime _startDate;

    [ObservableProperty]
    private DateTime _endDate;

    [ObservableProperty]
    private AvailabilityKind _kind;

    [ObservableProperty]
    private string _note;

    /// <summary>
    /// The "Member" and empty-Id fallbacks apply only when Owner is null, which SaveEntries filters
    /// out; the note is trimmed before saving.
    /// </summary>
    public AvailabilityEntry ToEntry() => new()
    {
        Id = Id,
        OwnerType = Owner?.OwnerType ?? "Member",
        OwnerId = Owner?.Id ?? Guid.Empty,
        StartDate = StartDate,
        EndDate = EndDate,
        Kind = Kind,
        Note = Note.Trim()
    };
}
