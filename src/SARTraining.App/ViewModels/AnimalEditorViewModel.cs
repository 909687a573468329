using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class AnimalEditorViewModel : ObservableObject
{
    private readonly IAnimalService _animals;
    private readonly IPhotoService _photos;
    private readonly IBadgeService _badges;
    private readonly INavigationService _nav;
    /// <summary>
    /// _id and _isArchived are not bound to the view. They hold the loaded animal's identity and
    /// archive flag so that Save can write both back, since the editor has no field for either.
    /// </summary>
    private Guid _id;
    private bool _isArchived;

    /// <summary>
    /// These child lists are edited in place. Save copies their current contents into the new
    /// Animal, so adds and removes here take effect only when saved.
    /// </summary>
    public ObservableCollection<AnimalCertification> Certifications { get; } = [];
    public ObservableCollection<AnimalTrainingLog> TrainingLogs { get; } = [];
    public ObservableCollection<AnimalDeployment> Deployments { get; } = [];
    public ObservableCollection<AnimalHealthRecord> HealthRecords { get; } = [];

    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private AnimalType _type;
    [ObservableProperty] private string _breed = string.Empty;
    [ObservableProperty] private DateTime? _dateOfBirth;
    [ObservableProperty] private Member? _handler;
    [ObservableProperty] private AnimalStatus _status;
    [ObservableProperty] private string _notes = string.Empty;

    public AnimalEditorViewModel(IAnimalService animals, IMemberService members,
        IPhotoService photos, IBadgeService badges, INavigationService nav)
    {
        _animals = animals;
        _photos = photos;
        _badges = badges;
        _nav = nav;

        // The choice lists are filled once from every enum value. SessionTypes starts empty
        // because its contents depend on Type and are filled during Load.
        Types = new(Enum.GetValues<AnimalType>());
        Statuses = new(Enum.GetValues<AnimalStatus>());
        CertSubjects = new(Enum.GetValues<CertSubject>());
        HealthTypes = new(Enum.GetValues<HealthRecordType>());
        SessionTypes = [];

        Handlers = [null]; // null = no handler designated
        // Handlers is built before Load runs, because Load looks the saved handler up in this list
        // by Id.
        foreach (var m in members.GetMembers())
            Handlers.Add(m);

        // The editor opens the animal whose Id the navigation service left pending. If no Id is
        // pending, or the lookup returns null, it loads a fresh animal from CreateNew and marks it
        // new.
        var target = nav.PendingAnimalId is { } id ? animals.GetAnimal(id) : null;
        Load(target ?? animals.CreateNew(), isNew: target is null);
    }

    public ObservableCollection<AnimalType> Types { get; }
    public ObservableCollection<AnimalStatus> Statuses { get; }
    public ObservableCollection<CertSubject> CertSubjects { get; }
    public ObservableCollection<HealthRecordType> HealthTypes { get; }
    public ObservableCollection<string> SessionTypes { get; }
    public ObservableCollection<Member?> Handlers { get; }

    /// <summary>
    /// For example, a new unit shows "New Unit" whatever its name, and an existing unit with a
    /// blank Name shows "Edit Unit".
    /// </summary>
    public string Title => IsNew ? "New Unit" : string.IsNullOrWhiteSpace(Name) ? "Edit Unit" : Name;

    /// <summary>Designated handler (dog) or rider (horse).</summary>
    public string HandlerLabel => Type == AnimalType.Equine ? "RIDER" : "HANDLER";

    /// <summary>
    /// Title is computed, so it has to be re-announced whenever Name changes, or bound headers
    /// would keep the old text.
    /// </summary>
    partial void OnNameChanged(string value) => OnPropertyChanged(nameof(Title));

    /// <summary>
    /// Changing Type alters both the handler label and the applicable session types, so both are
    /// refreshed here.
    /// </summary>
    partial void OnTypeChanged(AnimalType value)
    {
        OnPropertyChanged(nameof(HandlerLabel));
        RefreshSessionTypes();
    }

    public PhotoViewModel? Photo { get; private set; }

    private void RefreshSessionTypes()
    {
        SessionTypes.Clear();
        foreach (var s in _animals.SessionTypesFor(Type))
            SessionTypes.Add(s);
    }

    private void Load(Animal a, bool isNew)
    {
        IsNew = isNew;
        _id = a.Id;
        _isArchived = a.IsArchived;

        // A new animal gets no photo view model. The change is raised by hand because Photo has a
        // plain private setter.
        Photo = isNew ? null : new PhotoViewModel(_photos, "Animal", a.Id);
        OnPropertyChanged(nameof(Photo));

        Name = a.Name;
        Type = a.Type;
        Breed = a.Breed;
        DateOfBirth = a.DateOfBirth;
        // The selected handler is taken from Handlers by matching Id, so it is the same instance
        // the list holds. An Id with no matching member gives null, which shows as no handler.
        Handler = a.HandlerMemberId is { } hid ? Handlers.FirstOrDefault(h => h?.Id == hid) : null;
        Status = a.Status;
        Notes = a.Notes;

        // This call is explicit because the Type setter only fires OnTypeChanged when the value
        // differs, for example when the loaded type equals the default one.
        RefreshSessionTypes();

        // Certifications are shown by name, while logs, deployments and health records are shown
        // newest first. New entries of those three kinds are inserted at index 0 to keep that
        // order.
        Certifications.Clear();
        foreach (var c in a.Certifications.OrderBy(c => c.Name))
            Certifications.Add(c);
        TrainingLogs.Clear();
        foreach (var t in a.TrainingLogs.OrderByDescending(t => t.Date))
            TrainingLogs.Add(t);
        Deployments.Clear();
        foreach (var d in a.Deployments.OrderByDescending(d => d.Date))
            Deployments.Add(d);
        HealthRecords.Clear();
        foreach (var h in a.HealthRecords.OrderByDescending(h => h.Date))
            HealthRecords.Add(h);
    }

    [RelayCommand]
    private void AddCertification() => Certifications.Add(new AnimalCertification
    {
        Name = "New certification", Subject = CertSubject.Animal,
    });

    /// <summary>
    /// The remove commands ignore a null parameter, such as when no row is selected.
    /// </summary>
    [RelayCommand]
    private void RemoveCertification(AnimalCertification? c)
    {
        if (c is not null) Certifications.Remove(c);
    }

    /// <summary>
    /// The new log defaults to the first session type for the current Type, or to an empty string
    /// when there is none.
    /// </summary>
    [RelayCommand]
    private void AddTrainingLog() => TrainingLogs.Insert(0, new AnimalTrainingLog
    {
        Date = DateTime.Today, SessionType = SessionTypes.FirstOrDefault() ?? "",
    });

    [RelayCommand]
    private void RemoveTrainingLog(AnimalTrainingLog? t)
    {
        if (t is not null) TrainingLogs.Remove(t);
    }

    [RelayCommand]
    private void AddDeployment() => Deployments.Insert(0, new AnimalDeployment { Date = DateTime.Today });

    [RelayCommand]
    private void RemoveDeployment(AnimalDeployment? d)
    {
        if (d is not null) Deployments.Remove(d);
    }

    [RelayCommand]
    private void AddHealthRecord() => HealthRecords.Insert(0, new AnimalHealthRecord { Date = DateTime.Today });

    [RelayCommand]
    private void RemoveHealthRecord(AnimalHealthRecord? h)
    {
        if (h is not null) HealthRecords.Remove(h);
    }

    /// <summary>
    /// For example, a unit named " Rex " suggests "badge-Rex.pdf", and a blank name gives
    /// "badge-unit.pdf".
    /// </summary>
    [RelayCommand]
    private void ExportBadgePdf() => ExportBadge("badge-" + FileTag() + ".pdf", "PDF card|*.pdf",
        p => _badges.ExportAnimalPdf(_id, p));

    [RelayCommand]
    private void ExportBadgeImage() => ExportBadge("badge-" + FileTag() + ".png",
        "Image (PNG or JPG)|*.png;*.jpg", p => _badges.ExportAnimalImage(_id, p));

    private string FileTag() =>
        string.IsNullOrWhiteSpace(Name) ? "unit" : Name.Trim();

    /// <summary>The native save dialog, then open the exported badge.</summary>
    private void ExportBadge(string fileName, string filter, Action<string> write)
    {
        // New units cannot be exported. The badge writers receive only _id and the path, not the
        // unsaved edits in this editor.
        if (IsNew) return;

        var dialog = new SaveFileDialog
        {
            Title = "Export unit ID badge",
            Filter = filter,
            FileName = fileName,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        };
        // ShowDialog returns a bool?, where null or false means the dialog was cancelled.
        if (dialog.ShowDialog() != true) return;

        try
        {
            write(dialog.FileName);
            // The exported file is opened in the shell's default app only if it exists after
            // writing. An exception from writing or launching is shown as a warning rather than
            // propagated.
            if (File.Exists(dialog.FileName))
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dialog.FileName)
                { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message, "Export unit ID badge", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }
    }

    [RelayCommand]
    private void Save()
    {
        // Save builds a fresh Animal from the edited fields, with trimmed text and snapshot copies
        // of the child lists.
        var a = new Animal
        {
            Id = _id,
            Name = Name.Trim(),
            Type = Type,
            Breed = Breed.Trim(),
            DateOfBirth = DateOfBirth,
            HandlerMemberId = Handler?.Id,
            Status = Status,
            Notes = Notes.Trim(),
            IsArchived = _isArchived,
            Certifications = [.. Certifications],
            TrainingLogs = [.. TrainingLogs],
            Deployments = [.. Deployments],
            HealthRecords = [.. HealthRecords],
        };
        _animals.Save(a);
        // After saving, the editor returns to the animal list.
        _nav.OpenAnimals();
    }

    /// <summary>
    /// Cancel navigates away without writing anything back, so all edits are dropped.
    /// </summary>
    [RelayCommand]
    private void Cancel() => _nav.OpenAnimals();
}
