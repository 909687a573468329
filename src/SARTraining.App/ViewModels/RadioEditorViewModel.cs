/*
 * Loads one radio into flat observable fields, lets the form edit them, and writes a new Radio
 * built from them. The constructor fills the choice lists first, because Load looks up the
 * assigned member in Members. It then resolves the radio from PendingRadioId, or from the
 * service's CreateNew. Save builds the Radio from the fields with trimmed text, keeps the loaded
 * id and archive flag, passes it to the service and navigates to Communications. IsNew decides
 * both the title and whether Archive calls the service.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Edits one radio: the one PendingRadioId names, or a new one when none is pending or
/// the id no longer resolves. Save, archive and cancel all return to Communications.</summary>
public partial class RadioEditorViewModel : ObservableObject
{
    private readonly ICommunicationsService _comms;
    private readonly INavigationService _nav;
    /// <summary>
    /// Identity of the loaded radio. It has no bound property, so the form cannot change which
    /// radio Save writes.
    /// </summary>
    private Guid _id;
    private bool _isArchived;

    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _label = string.Empty;
    [ObservableProperty] private string _make = string.Empty;
    [ObservableProperty] private string _model = string.Empty;
    [ObservableProperty] private string _serialNumber = string.Empty;
    [ObservableProperty] private string _radioId = string.Empty;
    [ObservableProperty] private RadioKind _kind;
    [ObservableProperty] private RadioBand _band;
    [ObservableProperty] private RadioMode _mode;
    /// <summary>
    /// The member shown in the picker; null means unassigned and matches the leading null in
    /// Members.
    /// </summary>
    [ObservableProperty] private Member? _assignedTo;
    [ObservableProperty] private string _callSign = string.Empty;
    [ObservableProperty] private string _assignedUnit = string.Empty;
    [ObservableProperty] private int? _spareBatteries;
    [ObservableProperty] private string _batteryType = string.Empty;
    [ObservableProperty] private RadioStatus _status;
    [ObservableProperty] private DateTime? _lastProgrammedOn;
    [ObservableProperty] private string _notes = string.Empty;

    public RadioEditorViewModel(ICommunicationsService comms, IMemberService members, INavigationService nav)
    {
        _comms = comms;
        _nav = nav;
        Kinds = new ObservableCollection<RadioKind>(Enum.GetValues<RadioKind>());
        Bands = new ObservableCollection<RadioBand>(Enum.GetValues<RadioBand>());
        Modes = new ObservableCollection<RadioMode>(Enum.GetValues<RadioMode>());
        Statuses = new ObservableCollection<RadioStatus>(Enum.GetValues<RadioStatus>());
        // The leading null entry is "unassigned"; Save maps it back to a null member id.
        Members = new ObservableCollection<Member?> { null };
        foreach (var m in members.GetMembers()) Members.Add(m);

        // When GetRadio returns null for a pending id, CreateNew is used instead and the radio is
        // treated as new. Save then writes the created radio's id, not the pending one.
        var existing = nav.PendingRadioId is { } id ? comms.GetRadio(id) : null;
        Load(existing ?? comms.CreateNew(), existing is null);
    }

    public ObservableCollection<RadioKind> Kinds { get; }
    public ObservableCollection<RadioBand> Bands { get; }
    public ObservableCollection<RadioMode> Modes { get; }
    public ObservableCollection<RadioStatus> Statuses { get; }
    public ObservableCollection<Member?> Members { get; }

    /// <summary>
    /// For example, a new radio shows "New Radio". An existing radio labelled "  " shows "Edit
    /// Radio", and one labelled "Base 1" shows "Base 1".
    /// </summary>
    public string Title => IsNew ? "New Radio" : string.IsNullOrWhiteSpace(Label) ? "Edit Radio" : Label;

    /// <summary>
    /// Title is computed, so it needs its own notice whenever Label changes, including when Load
    /// sets it.
    /// </summary>
    partial void OnLabelChanged(string value) => OnPropertyChanged(nameof(Title));

    private void Load(Radio r, bool isNew)
    {
        IsNew = isNew;
        _id = r.Id;
        // Kept only to write it back unchanged on save.
        _isArchived = r.IsArchived;
        Label = r.Label;
        Make = r.Make;
        Model = r.Model;
        SerialNumber = r.SerialNumber;
        RadioId = r.RadioId;
        Kind = r.Kind;
        Band = r.Band;
        Mode = r.Mode;
        // A member id no longer on the roster shows as unassigned, and saving clears it.
        AssignedTo = Members.FirstOrDefault(m => m?.Id == r.AssignedToMemberId);
        CallSign = r.CallSign;
        AssignedUnit = r.AssignedUnit;
        SpareBatteries = r.SpareBatteries;
        BatteryType = r.BatteryType;
        Status = r.Status;
        LastProgrammedOn = r.LastProgrammedOn;
        Notes = r.Notes;
    }

    [RelayCommand]
    private void Save()
    {
        // Text fields are trimmed, while the nullable battery count and programming date are
        // passed on exactly as entered.
        _comms.Save(new Radio
        {
            Id = _id, Label = Label.Trim(), Make = Make.Trim(), Model = Model.Trim(),
            SerialNumber = SerialNumber.Trim(), RadioId = RadioId.Trim(),
            Kind = Kind, Band = Band, Mode = Mode, AssignedToMemberId = AssignedTo?.Id,
            CallSign = CallSign.Trim(), AssignedUnit = AssignedUnit.Trim(),
            SpareBatteries = SpareBatteries, BatteryType = BatteryType.Trim(), Status = Status,
            LastProgrammedOn = LastProgrammedOn, Notes = Notes.Trim(), IsArchived = _isArchived,
        });
        _nav.OpenCommunications();
    }

    /// <summary>A radio not yet saved has nothing to archive, so this just leaves the editor.</summary>
    [RelayCommand]
    private void Archive()
    {
        // Archive leaves without saving any edits made in the form.
        if (!IsNew) _comms.Archive(_id);
        _nav.OpenCommunications();
    }

    /// <summary>
    /// Nothing is written after Load, so leaving discards every edit.
    /// </summary>
    [RelayCommand]
    private void Cancel() => _nav.OpenCommunications();
}
