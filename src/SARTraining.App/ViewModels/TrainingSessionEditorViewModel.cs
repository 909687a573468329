using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Editor for one training session: details + many attendees, each with their <em>own</em>
/// hours credited (a member may attend for only part of the session). Reached by clicking a row
/// in the Training list; the record is saved only when the user clicks Save, so a new session
/// that doesn't get saved isn't persisted.
/// </summary>
public partial class TrainingSessionEditorViewModel : ObservableObject
{
    private readonly ITrainingService _training;
    private readonly INavigationService _nav;
    private Guid _id;
    private bool _isArchived;

    public TrainingSessionEditorViewModel(ITrainingService training, IMemberService members, IAnimalService animals, INavigationService nav)
    {
        _training = training;
        _nav = nav;

        Categories = new ObservableCollection<string>(training.KnownCategories());
        Codes = new ObservableCollection<TrainingCode>(training.GetCodes(false));
        Roster = new ObservableCollection<Member>(members.GetMembers());
        AnimalRoster = new ObservableCollection<Animal>(animals.GetAnimals());

        var pending = nav.PendingTrainingSessionId is { } id ? training.GetSession(id) : null;
        // With no pending id, or an id that GetSession cannot resolve, the editor starts from
        // CreateNew and is treated as new, so Title reads "New Training Session".
        Load(pending ?? training.CreateNew(), isNew: pending is null);
    }

    /// <summary>Suggestions for the Category combo box (known categories).</summary>
    public ObservableCollection<string> Categories { get; }

    /// <summary>Training-code catalog for the Training Code combo. Picking one fills the
    /// Category.</summary>
    public ObservableCollection<TrainingCode> Codes { get; }

    /// <summary>Roster of members, for the ADD PERSON dropdown.</summary>
    public ObservableCollection<Member> Roster { get; }

    /// <summary>Roster of animals, for the ADD ANIMAL dropdown.</summary>
    public ObservableCollection<Animal> AnimalRoster { get; }

    public string Title => IsNew ? "New Training Session" : string.IsNullOrWhiteSpace(SessionTitle) ? "Edit Session" : SessionTitle;

    private void Load(TrainingSession s, bool isNew)
    {
        IsNew = isNew;
        _id = s.Id;
        // Kept so Save writes the archived flag back unchanged, since the editor has no field for
        // it.
        _isArchived = s.IsArchived;
        SessionTitle = s.Title;
        Date = s.Date;
        Category = s.Category;
        if (!string.IsNullOrWhiteSpace(s.TrainingCode))
        {
            var match = Codes.FirstOrDefault(c => string.Equals(c.Code, s.TrainingCode, StringComparison.OrdinalIgnoreCase));
            // A code missing from the catalog is added to Codes so the combo can show it and Save
            // writes it back instead of an empty string.
            if (match is null)
            {
                match = new TrainingCode { Code = s.TrainingCode, Category = s.Category };
                Codes.Add(match);
            }
            // Category is set first so OnSelectedCodeChanged can overwrite it with the code's own
            // category when that is non-blank. A code added above carries the session's category,
            // so it changes nothing.
            SelectedCode = match;
        }
        Location = s.Location;
        HostingAgency = s.HostingAgency;
        DefaultHours = s.DefaultHours;
        Notes = s.Notes;
        Attendees.Clear();
        foreach (var a in s.Attendees.OrderBy(a => a.MemberName))
            Attendees.Add(a);
        AnimalAttendees.Clear();
        foreach (var a in s.AnimalAttendees.OrderBy(a => a.AnimalName))
            AnimalAttendees.Add(a);
    }

    // ----- attendees -----

    /// <summary>Attendance rows in the editor (not persisted until Save). Animal attendees live
    /// in <see cref="AnimalAttendees"/>.</summary>
    public ObservableCollection<TrainingAttendance> Attendees { get; } = new();

    /// <summary>Animal attendance rows (K-9s, horses, etc.), edited alongside <see cref="Attendees"/>.</summary>
    public ObservableCollection<AnimalAttendance> AnimalAttendees { get; } = new();

    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _sessionTitle = string.Empty;
    [ObservableProperty] private DateTime _date = DateTime.Today;
    [ObservableProperty] private string _category = string.Empty;
    [ObservableProperty] private TrainingCode? _selectedCode;
    [ObservableProperty] private string _location = string.Empty;
    [ObservableProperty] private string _hostingAgency = string.Empty;
    [ObservableProperty] private double _defaultHours = 2;
    [ObservableProperty] private string _notes = string.Empty;
    [ObservableProperty] private Member? _memberToAdd;
    [ObservableProperty] private Animal? _animalToAdd;

    [RelayCommand]
    private void AddAttendee()
    {
        if (MemberToAdd is null) return;
        // A duplicate pick returns early and leaves MemberToAdd selected.
        if (Attendees.Any(a => a.MemberId == MemberToAdd.Id)) return;
        // Hours are copied from DefaultHours when the row is added. Changing DefaultHours later
        // does not update rows already listed.
        Attendees.Add(new TrainingAttendance { MemberId = MemberToAdd.Id, MemberName = MemberToAdd.FullName, Hours = DefaultHours });
        MemberToAdd = null;
    }

    /// <summary>One click → add every member on the roster who isn't already listed.</summary>
    [RelayCommand]
    private void AddAllMembers()
    {
        // Members are matched by Id, so running this twice adds no duplicates and keeps hours
        // already edited.
        foreach (var m in Roster)
            if (Attendees.All(a => a.MemberId != m.Id))
                Attendees.Add(new TrainingAttendance { MemberId = m.Id, MemberName = m.FullName, Hours = DefaultHours });
    }

    [RelayCommand]
    private void RemoveAttendee(TrainingAttendance? attendance)
    {
        if (attendance is null) return;
        Attendees.Remove(attendance);
    }

    [RelayCommand]
    private void AddAnimalAttendee()
    {
        if (AnimalToAdd is null) return;
        if (AnimalAttendees.Any(a => a.AnimalId == AnimalToAdd.Id)) return;
        AnimalAttendees.Add(new AnimalAttendance { AnimalId = AnimalToAdd.Id, AnimalName = AnimalToAdd.Name, Hours = DefaultHours });
        AnimalToAdd = null;
    }

    [RelayCommand]
    private void RemoveAnimalAttendee(AnimalAttendance? attendance)
    {
        if (attendance is null) return;
        AnimalAttendees.Remove(attendance);
    }

    // ----- lifecycle -----

    [RelayCommand]
    private void Save()
    {
        var session = new TrainingSession
        {
            Id = _id,
            Title = SessionTitle.Trim(),
            Date = Date,
            Category = Category?.Trim() ?? string.Empty,
            TrainingCode = SelectedCode?.Code ?? string.Empty,
            Location = Location.Trim(),
            HostingAgency = HostingAgency.Trim(),
            DefaultHours = DefaultHours,
            Notes = Notes.Trim(),
            IsArchived = _isArchived,
            Attendees = Attendees.ToList(),
            AnimalAttendees = AnimalAttendees.ToList()
        };
        _training.Save(session);
        // Save leaves the editor, so a second Save cannot run on the same form.
        _nav.OpenTraining();
    }

    [RelayCommand]
    private void Cancel() => _nav.OpenTraining();

    // ----- INotifyPropertyChanged hookups -----
    partial void OnSessionTitleChanged(string value) => OnPropertyChanged(nameof(Title));

    partial void OnSelectedCodeChanged(TrainingCode? value)
    {
        // A code with a blank category leaves whatever Category the user typed.
        if (value is { } code && !string.IsNullOrWhiteSpace(code.Category))
            Category = code.Category;
    }
}
