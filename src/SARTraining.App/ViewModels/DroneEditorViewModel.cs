using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Edits one drone and its flight log: the drone PendingDroneId names, or a new one when
/// none is pending or the id no longer resolves. Save, archive and cancel return to Drones.</summary>
public partial class DroneEditorViewModel : ObservableObject
{
    private readonly IDroneService _drones;
    private readonly IPhotoService _photos;
    private readonly INavigationService _nav;
    private Guid _id;
    private bool _isArchived;

    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _make = string.Empty;
    [ObservableProperty] private string _model = string.Empty;
    [ObservableProperty] private string _serialNumber = string.Empty;
    [ObservableProperty] private string _faaRegistration = string.Empty;
    [ObservableProperty] private DroneType _type;
    [ObservableProperty] private DroneStatus _status;
    [ObservableProperty] private int? _maxFlightMinutes;
    [ObservableProperty] private bool _hasThermal;
    [ObservableProperty] private bool _hasZoom;
    [ObservableProperty] private bool _hasSpotlight;
    [ObservableProperty] private bool _hasSpeaker;
    [ObservableProperty] private Member? _pilot;
    [ObservableProperty] private string _notes = string.Empty;

    /// <summary>The flight log, newest first.</summary>
    public ObservableCollection<FlightRow> Flights { get; } = new();

    public DroneEditorViewModel(IDroneService drones, IMemberService members, IIncidentService incidents, IPhotoService photos, INavigationService nav)
    {
        _drones = drones;
        _photos = photos;
        _nav = nav;
        Types = new ObservableCollection<DroneType>(Enum.GetValues<DroneType>());
        Statuses = new ObservableCollection<DroneStatus>(Enum.GetValues<DroneStatus>());
        Purposes = new ObservableCollection<FlightPurpose>(Enum.GetValues<FlightPurpose>());
        // The leading null entries are "no pilot" and "no incident"; Save maps them to null ids.
        Pilots = new ObservableCollection<Member?> { null };
        foreach (var m in members.GetMembers()) Pilots.Add(m);
        Incidents = new ObservableCollection<Incident?> { null };
        foreach (var i in incidents.GetIncidents()) Incidents.Add(i);

        var existing = nav.PendingDroneId is { } id ? drones.GetDrone(id) : null;
        Load(existing ?? drones.CreateNew(), existing is null);
    }

    public ObservableCollection<DroneType> Types { get; }
    public ObservableCollection<DroneStatus> Statuses { get; }
    public ObservableCollection<FlightPurpose> Purposes { get; }
    public ObservableCollection<Member?> Pilots { get; }
    public ObservableCollection<Incident?> Incidents { get; }

    public string Title => IsNew ? "New Drone" : string.IsNullOrWhiteSpace(Name) ? "Edit Drone" : Name;
    public PhotoViewModel? Photo { get; private set; }

    partial void OnNameChanged(string value) => OnPropertyChanged(nameof(Title));

    private void Load(Drone d, bool isNew)
    {
        IsNew = isNew;
        _id = d.Id;
        // Kept only to write it back unchanged on save.
        _isArchived = d.IsArchived;
        Name = d.Name;
        Make = d.Make;
        Model = d.Model;
        SerialNumber = d.SerialNumber;
        FaaRegistration = d.FaaRegistration;
        Type = d.Type;
        Status = d.Status;
        MaxFlightMinutes = d.MaxFlightMinutes;
        HasThermal = d.HasThermal;
        HasZoom = d.HasZoom;
        HasSpotlight = d.HasSpotlight;
        HasSpeaker = d.HasSpeaker;
        // Ids no longer on the roster or the incident list show as none, and saving clears them.
        Pilot = Pilots.FirstOrDefault(m => m?.Id == d.AssignedPilotMemberId);
        Notes = d.Notes;
        Flights.Clear();
        foreach (var f in d.FlightLogs.OrderByDescending(f => f.Date))
            Flights.Add(new FlightRow
            {
                Id = f.Id, Date = f.Date, DurationMinutes = f.DurationMinutes, Location = f.Location,
                MaxAltitudeFt = f.MaxAltitudeFt, Purpose = f.Purpose, Outcome = f.Outcome,
                Pilot = Pilots.FirstOrDefault(m => m?.Id == f.PilotMemberId)!,
                Incident = Incidents.FirstOrDefault(i => i?.Id == f.IncidentId)!,
            });
        // The photo is keyed by the drone id, so only a saved drone has one.
        if (!isNew) Photo = new PhotoViewModel(_photos, "Drone", d.Id);
        OnPropertyChanged(nameof(Photo));
    }

    /// <summary>A new flight goes on top, flown today by the drone's assigned pilot.</summary>
    [RelayCommand]
    private void AddFlight() => Flights.Insert(0, new FlightRow { Pilot = Pilot!, Purpose = FlightPurpose.Search });

    [RelayCommand]
    private void RemoveFlight(FlightRow? row)
    {
        if (row is not null) Flights.Remove(row);
    }

    [RelayCommand]
    private void Save()
    {
        _drones.Save(new Drone
        {
            Id = _id, Name = Name.Trim(), Make = Make.Trim(), Model = Model.Trim(),
            SerialNumber = SerialNumber.Trim(), FaaRegistration = FaaRegistration.Trim(),
            Type = Type, Status = Status, MaxFlightMinutes = MaxFlightMinutes,
            HasThermal = HasThermal, HasZoom = HasZoom, HasSpotlight = HasSpotlight, HasSpeaker = HasSpeaker,
            AssignedPilotMemberId = Pilot?.Id, Notes = Notes.Trim(), IsArchived = _isArchived,
            FlightLogs = Flights.Select(r => new FlightLog
            {
                Id = r.Id, Date = r.Date, DurationMinutes = r.DurationMinutes, Location = r.Location.Trim(),
                MaxAltitudeFt = r.MaxAltitudeFt, Purpose = r.Purpose, Outcome = r.Outcome.Trim(),
                PilotMemberId = r.Pilot?.Id, IncidentId = r.Incident?.Id,
            }).ToList(),
        });
        _nav.OpenDrones();
    }

    /// <summary>A drone not yet saved has nothing to archive, so this just leaves the editor.</summary>
    [RelayCommand]
    private void Archive()
    {
        if (!IsNew) _drones.Archive(_id);
        _nav.OpenDrones();
    }

    [RelayCommand]
    private void Cancel() => _nav.OpenDrones();
}
