/*
 * Edits one vehicle record. The constructor takes the navigation service's pending vehicle id,
 * loads that vehicle or a freshly created one, and copies its fields into observable properties
 * for the view. Service and fuel entries are edited in local collections. The derived texts
 * (title, next-due preview and fuel summary) are re-raised by hand whenever their inputs change.
 * Save rebuilds a Vehicle from the current values, hands it to the vehicle service and returns to
 * the vehicle list, while Cancel returns without saving.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class VehicleEditorViewModel : ObservableObject
{
    private readonly IVehicleService _vehicles;
    private readonly ICredentialService _credentials;
    private readonly IAttachmentService _attachments;
    private readonly IPhotoService _photos;
    private readonly INavigationService _nav;
    /// <summary>
    /// Not shown in the form, but carried from Load to Save so the saved record keeps the loaded
    /// vehicle's id and archive flag.
    /// </summary>
    private Guid _id;
    private bool _isArchived;

    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private VehicleType _type;
    [ObservableProperty] private string _make = string.Empty;
    [ObservableProperty] private string _model = string.Empty;
    [ObservableProperty] private int? _year;
    [ObservableProperty] private string _vin = string.Empty;
    [ObservableProperty] private string _licensePlate = string.Empty;
    [ObservableProperty] private string _assignedStation = string.Empty;
    [ObservableProperty] private Member? _driver;
    [ObservableProperty] private FuelType _fuelType;
    [ObservableProperty] private int? _odometer;
    [ObservableProperty] private double? _engineHours;
    [ObservableProperty] private VehicleStatus _status;
    [ObservableProperty] private string _notes = string.Empty;
    [ObservableProperty] private int? _serviceIntervalDays;
    [ObservableProperty] private DateTime? _lastServicedOn;

    public ObservableCollection<VehicleServiceRecord> ServiceHistory { get; } = new();
    public ObservableCollection<FuelLog> FuelLogs { get; } = new();

    /// <summary>
    /// The member service is used only here to fill the driver list and is not kept.
    /// </summary>
    public VehicleEditorViewModel(IVehicleService vehicles, IMemberService members, ICredentialService credentials, IAttachmentService attachments, IPhotoService photos, INavigationService nav)
    {
        _vehicles = vehicles;
        _credentials = credentials;
        _attachments = attachments;
        _photos = photos;
        _nav = nav;

        Types = new ObservableCollection<VehicleType>(Enum.GetValues<VehicleType>());
        FuelTypes = new ObservableCollection<FuelType>(Enum.GetValues<FuelType>());
        Statuses = new ObservableCollection<VehicleStatus>(Enum.GetValues<VehicleStatus>());
        ServiceTypes = new ObservableCollection<string>(new[] { "Oil Change", "Tire", "Battery", "Winch", "Inspection", "Repair", "Other" });
        // The leading null entry lets the driver picker offer "no driver", which is also what Load
        // selects when the vehicle has no driver id.
        Drivers = new ObservableCollection<Member?> { null };
        foreach (var mem in members.GetMembers()) Drivers.Add(mem);

        // If no id is pending, or the lookup yields null, a new vehicle is created and the editor
        // runs in new mode.
        var existing = nav.PendingVehicleId is { } id ? vehicles.GetVehicle(id) : null;
        Load(existing ?? vehicles.CreateNew(), existing is null);
    }

    public ObservableCollection<VehicleType> Types { get; }
    public ObservableCollection<FuelType> FuelTypes { get; }
    public ObservableCollection<VehicleStatus> Statuses { get; }
    public ObservableCollection<string> ServiceTypes { get; }
    public ObservableCollection<Member?> Drivers { get; }

    public string Title => IsNew ? "New Vehicle" : string.IsNullOrWhiteSpace(Name) ? "Edit Vehicle" : Name;
    public string? QrPayload { get; private set; }
    public CredentialsViewModel? Registration { get; private set; }
    public AttachmentsViewModel? Documents { get; private set; }
    public PhotoViewModel? Photo { get; private set; }

    /// <summary>Live "next due" estimate: last service + interval.</summary>
    public string NextServiceDuePreview => ServiceIntervalDays is > 0
        ? (LastServicedOn is { } last ? $"Next due {last.AddDays(ServiceIntervalDays.Value):MMM d, yyyy}" : "Set a last-serviced date")
        : "No schedule set";

    /// <summary>
    /// A log with no cost counts as zero. For example, logs of 10.5 gal at $30 and 4 gal with no
    /// cost show "14.5 gal · $30.00". Edits inside an existing log do not refresh this text; only
    /// Load, AddFuel and RemoveFuel raise it.
    /// </summary>
    public string FuelSummary => FuelLogs.Count == 0
        ? "No fuel logged"
        : $"{FuelLogs.Sum(f => f.Gallons):0.#} gal · ${FuelLogs.Sum(f => f.Cost ?? 0m):0.00}";

    /// <summary>
    /// The generated Name setter knows nothing of Title, so the change is forwarded here; the next
    /// two handlers do the same for the next-due preview.
    /// </summary>
    partial void OnNameChanged(string value) => OnPropertyChanged(nameof(Title));

    partial void OnServiceIntervalDaysChanged(int? value) => OnPropertyChanged(nameof(NextServiceDuePreview));

    partial void OnLastServicedOnChanged(DateTime? value) => OnPropertyChanged(nameof(NextServiceDuePreview));

    private void Load(Vehicle v, bool isNew)
    {
        IsNew = isNew;
        _id = v.Id;
        _isArchived = v.IsArchived;
        Name = v.Name;
        Type = v.Type;
        Make = v.Make;
        Model = v.Model;
        Year = v.Year;
        Vin = v.Vin;
        LicensePlate = v.LicensePlate;
        AssignedStation = v.AssignedStation;
        // The driver is matched by id against the loaded members. An id with no matching member
        // leaves Driver null.
        Driver = v.AssignedDriverMemberId is { } did ? Drivers.FirstOrDefault(d => d?.Id == did) : null;
        FuelType = v.FuelType;
        Odometer = v.Odometer;
        EngineHours = v.EngineHours;
        Status = v.Status;
        Notes = v.Notes;
        ServiceIntervalDays = v.ServiceIntervalDays;
        LastServicedOn = v.LastServicedOn;
        ServiceHistory.Clear();
        // History is shown newest first. AddService inserts at index 0 to keep that order for new
        // entries.
        foreach (var s in v.ServiceHistory.OrderByDescending(s => s.Date)) ServiceHistory.Add(s);
        FuelLogs.Clear();
        foreach (var f in v.FuelLogs.OrderByDescending(f => f.Date)) FuelLogs.Add(f);

        // Load runs only from the constructor, so for a new vehicle the registration, documents,
        // photo and QR payload stay null.
        if (!isNew)
        {
            Registration = new CredentialsViewModel(_credentials, "Vehicle", v.Id);
            Documents = new AttachmentsViewModel(_attachments, "Vehicle", v.Id, null);
            Photo = new PhotoViewModel(_photos, "Vehicle", v.Id);
            QrPayload = DeepLink.Build("vehicle", v.Id);
        }
        // These properties have plain private setters that raise nothing, so the view is notified
        // explicitly, including for FuelSummary after the logs are refilled.
        OnPropertyChanged(nameof(Registration));
        OnPropertyChanged(nameof(Documents));
        OnPropertyChanged(nameof(Photo));
        OnPropertyChanged(nameof(QrPayload));
        OnPropertyChanged(nameof(FuelSummary));
    }

    /// <summary>
    /// A new record defaults to today and the first service type.
    /// </summary>
    [RelayCommand]
    private void AddService() => ServiceHistory.Insert(0, new VehicleServiceRecord { Date = DateTime.Today, Type = "Oil Change" });

    [RelayCommand]
    private void RemoveService(VehicleServiceRecord? r) { if (r is not null) ServiceHistory.Remove(r); }

    [RelayCommand]
    private void AddFuel()
    {
        // The fuel summary is computed from the collection and is not refreshed by it, so it is
        // raised after each add.
        FuelLogs.Insert(0, new FuelLog { Date = DateTime.Today });
        OnPropertyChanged(nameof(FuelSummary));
    }

    [RelayCommand]
    private void RemoveFuel(FuelLog? f)
    {
        if (f is null) return;
        FuelLogs.Remove(f);
        OnPropertyChanged(nameof(FuelSummary));
    }

    [RelayCommand]
    private void Save()
    {
        // Keep the service schedule's "last serviced" in sync with the logged history.
        var latestHistory = ServiceHistory.Select(s => (DateTime?)s.Date).DefaultIfEmpty(null).Max();
        // Max over nullable values skips nulls, so the later of the manual date and the newest
        // history date wins. If both are null, the result is null.
        var last = new[] { LastServicedOn, latestHistory }.Max();

        // Text fields are trimmed and both collections are copied with ToList, so later edits to
        // the editor's collections do not touch the saved object.
        var v = new Vehicle
        {
            Id = _id, Name = Name.Trim(), Type = Type, Make = Make.Trim(), Model = Model.Trim(), Year = Year,
            Vin = Vin.Trim(), LicensePlate = LicensePlate.Trim(), AssignedStation = AssignedStation.Trim(),
            AssignedDriverMemberId = Driver?.Id, FuelType = FuelType, Odometer = Odometer, EngineHours = EngineHours,
            Status = Status, Notes = Notes.Trim(),
            ServiceIntervalDays = ServiceIntervalDays, LastServicedOn = last,
            IsArchived = _isArchived,
            ServiceHistory = ServiceHistory.ToList(), FuelLogs = FuelLogs.ToList()
        };
        _vehicles.Save(v);
        _nav.OpenVehicles();
    }

    [RelayCommand]
    private void Cancel() => _nav.OpenVehicles();
}
