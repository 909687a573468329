/*
 * Edits one incident record in a WPF view. The constructor loads the incident whose id the
 * navigation service holds as pending, or a new one from the incident service, and copies its
 * fields into observable properties and responder rows. Commands edit the responder list, and
 * BuildIncident turns the current properties back into an Incident that Save, planning and the
 * exports hand to the services. ICS form, packet and field-packet exports run only for saved
 * incidents and save the edits first. The after-action export builds from memory without saving.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class IncidentEditorViewModel : ObservableObject
{
    private readonly IIncidentService _incidents;
    private readonly IIncidentReportExporter _exporter;
    private readonly IIcsFormService _icsForms;
    private readonly IIcsFormExporter _icsExporter;
    private readonly IAttachmentService _attachments;
    private readonly IFieldSyncService _fieldSync;
    private readonly INavigationService _nav;
    /// <summary>
    /// Set only in Load, so every incident that BuildIncident makes, and every id-based export,
    /// refers to the loaded record.
    /// </summary>
    private Guid _id;
    /// <summary>
    /// The archive flag and stored close time have no editor fields. They are carried through
    /// BuildIncident so that saving does not drop them.
    /// </summary>
    private bool _isArchived;
    private DateTime? _closeTime;

    /// <summary>
    /// True when there was no pending id, or when that id found no incident and CreateNew supplied
    /// one.
    /// </summary>
    [ObservableProperty] private bool _isNew;
    [ObservableProperty] private string _number = string.Empty;
    [ObservableProperty] private string _incidentTitle = string.Empty;
    [ObservableProperty] private IncidentType _type;
    [ObservableProperty] private IncidentStatus _status;
    [ObservableProperty] private DateTime _startTime = DateTime.Now;
    [ObservableProperty] private string _locationName = string.Empty;
    [ObservableProperty] private double? _latitude;
    [ObservableProperty] private double? _longitude;
    [ObservableProperty] private string _requestingAgency = string.Empty;
    [ObservableProperty] private string _subjectInfo = string.Empty;
    [ObservableProperty] private string _narrative = string.Empty;
    [ObservableProperty] private string _outcome = string.Empty;
    [ObservableProperty] private string _weather = string.Empty;
    [ObservableProperty] private Member? _memberToAdd;

    public ObservableCollection<IncidentType> Types { get; }
    public ObservableCollection<IncidentStatus> Statuses { get; }
    public ObservableCollection<ResponderRow> Responders { get; } = new();
    public ObservableCollection<Member> Roster { get; }

    /// <summary>
    /// For example, a saved incident with Number "SAR 7" and title "Lost hiker" shows "SAR 7 · Lost
    /// hiker". With a blank title it shows just "SAR 7", and with a blank number it shows "Edit
    /// Incident".
    /// </summary>
    public string Title => IsNew ? "New Incident" : string.IsNullOrWhiteSpace(Number) ? "Edit Incident" : DisplayTitle;

    private string DisplayTitle =>
        string.IsNullOrWhiteSpace(IncidentTitle) ? Number : $"{Number} · {IncidentTitle}";

    /// <summary>ICS forms and the field packet need a saved incident.</summary>
    public bool CanExportForms => !IsNew;

    /// <summary>Scene attachments — only for saved incidents.</summary>
    public PhotoGalleryViewModel? Scenes { get; private set; }

    public IncidentEditorViewModel(IIncidentService incidents, IMemberService members,
        IIncidentReportExporter exporter, IIcsFormService icsForms, IIcsFormExporter icsExporter,
        IAttachmentService attachments, IFieldSyncService fieldSync, INavigationService nav)
    {
        _incidents = incidents;
        _exporter = exporter;
        _icsForms = icsForms;
        _icsExporter = icsExporter;
        _attachments = attachments;
        _fieldSync = fieldSync;
        _nav = nav;
        Types = new ObservableCollection<IncidentType>(Enum.GetValues<IncidentType>());
        Statuses = new ObservableCollection<IncidentStatus>(Enum.GetValues<IncidentStatus>());
        Roster = new ObservableCollection<Member>(members.GetMembers());

        var pendingId = nav.PendingIncidentId;
        // A pending id that GetIncident cannot resolve falls back to a new incident, so the editor
        // always has something to show.
        var existing = pendingId.HasValue ? incidents.GetIncident(pendingId.Value) : null;
        Load(existing ?? incidents.CreateNew(), isNew: existing == null);
    }

    /// <summary>
    /// Title and CanExportForms are computed properties. These generated change hooks raise their
    /// notices; without them, bindings to those properties would not refresh.
    /// </summary>
    partial void OnIsNewChanged(bool value) => OnPropertyChanged(nameof(CanExportForms));

    partial void OnNumberChanged(string value) => OnPropertyChanged(nameof(Title));

    partial void OnIncidentTitleChanged(string value) => OnPropertyChanged(nameof(Title));

    private void Load(Incident i, bool isNew)
    {
        IsNew = isNew;
        _id = i.Id;
        _isArchived = i.IsArchived;
        _closeTime = i.CloseTime;
        Number = i.Number;
        IncidentTitle = i.Title;
        Type = i.Type;
        Status = i.Status;
        StartTime = i.StartTime;
        LocationName = i.LocationName;
        Latitude = i.Latitude;
        Longitude = i.Longitude;
        RequestingAgency = i.RequestingAgency;
        SubjectInfo = i.SubjectInfo;
        Narrative = i.Narrative;
        Outcome = i.Outcome;
        Weather = i.Weather;
        // Cleared before refilling so the rows mirror only this incident. Rows are sorted by
        // member name, and null names become empty strings.
        Responders.Clear();
        foreach (var r in i.Responders.OrderBy(r => r.MemberName))
            Responders.Add(new ResponderRow
            {
                MemberId = r.MemberId,
                MemberName = r.MemberName ?? "",
                Role = r.Role,
                Hours = r.Hours,
                Miles = r.Miles
            });

        // The gallery is keyed by the "IncidentPhoto" tag and the incident id, so a new incident
        // gets none. Scenes is a plain property and needs the manual change notice.
        Scenes = isNew ? null : new PhotoGalleryViewModel(_attachments, "IncidentPhoto", i.Id);
        OnPropertyChanged(nameof(Scenes));
    }

    [RelayCommand]
    private void AddResponder()
    {
        // Does nothing with no selection or when that member id is already listed, so each member
        // appears at most once.
        if (MemberToAdd == null) return;
        if (Responders.Any(r => r.MemberId == MemberToAdd.Id)) return;
        Responders.Add(new ResponderRow
        {
            MemberId = MemberToAdd.Id,
            MemberName = MemberToAdd.FullName
        });
        // Clearing the selection readies the picker for the next member.
        MemberToAdd = null;
    }

    [RelayCommand]
    private void RemoveResponder(ResponderRow? row)
    {
        if (row != null) Responders.Remove(row);
    }

    private Incident BuildIncident()
    {
        // Close time example: the status is Closed, there is no stored close time, the start is
        // 08:00, and responders logged 3 and 5.5 hours, so the close time is 13:30. With no
        // responders, DefaultIfEmpty yields 0 and the close time equals the start. A responder
        // with 0 hours gets no check-out time.
        return new Incident
        {
            Id = _id,
            Number = Number.Trim(),
            Title = IncidentTitle.Trim(),
            Type = Type,
            Status = Status,
            StartTime = StartTime,
            // A stored close time is kept; one closed here gets start plus the longest responder hours.
            CloseTime = Status == IncidentStatus.Closed
                ? _closeTime ?? StartTime.AddHours(Responders.Select(r => r.Hours).DefaultIfEmpty(0).Max())
                : null,
            LocationName = LocationName.Trim(),
            Latitude = Latitude,
            Longitude = Longitude,
            RequestingAgency = RequestingAgency.Trim(),
            SubjectInfo = SubjectInfo.Trim(),
            Narrative = Narrative.Trim(),
            Outcome = Outcome.Trim(),
            Weather = Weather.Trim(),
            IsArchived = _isArchived,
            Responders = Responders.Select(r => new IncidentResponder
            {
                MemberId = r.MemberId,
                MemberName = r.MemberName,
                Role = r.Role.Trim(),
                // The editor has no per-responder clock fields, so seed check-in/out
                // from the incident start time and worked hours.
                CheckInTime = StartTime,
                CheckOutTime = r.Hours > 0 ? StartTime.AddHours(r.Hours) : (DateTime?)null,
                Miles = r.Miles
            }).ToList()
        };
    }

    [RelayCommand]
    private void Save()
    {
        // Navigating to the list right after saving means this view model never sees the incident
        // as saved.
        _incidents.Save(BuildIncident());
        _nav.OpenIncidents();
    }

    [RelayCommand]
    private void Cancel() => _nav.OpenIncidents();

    [RelayCommand]
    private void ExportAfterAction()
    {
        // Built from the current edits without saving, so unsaved changes and new incidents can
        // still be exported. Unlike FileTag, the number is used here with its spaces intact.
        var incident = BuildIncident();
        var dialog = new SaveFileDialog
        {
            Filter = "PDF document (*.pdf)|*.pdf",
            FileName = "AfterAction_" + (string.IsNullOrWhiteSpace(Number) ? "incident" : Number) + ".pdf",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };
        if (dialog.ShowDialog() != true) return;
        _exporter.ExportAfterActionPdf(incident, dialog.FileName);
        // The PDF opens in the shell's default viewer only if the exporter actually produced the
        // file.
        if (File.Exists(dialog.FileName))
            Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
    }

    [RelayCommand]
    private void OpenPlanning()
    {
        if (IsNew) return;
        // Saved first so the planning view opens against the current edits.
        _incidents.Save(BuildIncident());
        _nav.OpenPlanning(_id);
    }

    [RelayCommand]
    private void ExportFieldPacket()
    {
        if (IsNew) return;
        // The save happens before the dialog, so it stands even if the user cancels the export.
        _incidents.Save(BuildIncident());
        var dialog = new SaveFileDialog
        {
            Title = "Export field packet",
            Filter = $"Field packet (*{_fieldSync.FileExtension})|*{_fieldSync.FileExtension}",
            FileName = FileTag() + _fieldSync.FileExtension,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };
        if (dialog.ShowDialog() != true) return;
        try
        {
            // A failure while building or writing the packet is reported; the file may then be
            // absent or partial.
            var packet = _fieldSync.BuildPacket(_id, "Station");
            // The packet is serialized to JSON and written to the chosen file, replacing any
            // existing file.
            File.WriteAllText(dialog.FileName, _fieldSync.ToJson(packet));
        }
        catch (Exception ex)
        {
            // The error message is shown to the user rather than propagated, so a failed export
            // leaves the editor open.
            System.Windows.MessageBox.Show(ex.Message, "Export field packet", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }
    }

    [RelayCommand]
    private void ExportIcs201() => ExportForm(IcsFormKind.Ics201);

    [RelayCommand]
    private void ExportIcs205() => ExportForm(IcsFormKind.Ics205);

    [RelayCommand]
    private void ExportIcs211() => ExportForm(IcsFormKind.Ics211);

    [RelayCommand]
    private void ExportIcs214() => ExportForm(IcsFormKind.Ics214);

    private void ExportForm(IcsFormKind kind)
    {
        if (IsNew) return;
        // Saved before the dialog, so cancelling keeps the saved edits but skips the export.
        PersistEdits();
        // The file name joins the form code and FileTag, e.g. Number "SAR 7" gives
        // "<code>_SAR_7.pdf".
        var path = AskPath(IcsForm.Code(kind) + "_" + FileTag() + ".pdf");
        if (path == null) return;
        _icsExporter.Export(kind, _id, path);
        OpenFile(path);
    }

    [RelayCommand]
    private void ExportIcsPacket()
    {
        if (IsNew) return;
        PersistEdits();
        var path = AskPath("ICS-Packet_" + FileTag() + ".pdf");
        if (path == null) return;
        // The packet holds whichever forms AvailableForms reports for this incident id.
        _icsExporter.ExportPacket(_icsForms.AvailableForms(_id), _id, path);
        OpenFile(path);
    }

    /// <summary>The form builders read the saved incident, so flush unsaved edits first.</summary>
    private void PersistEdits() => _incidents.Save(BuildIncident());

    /// <summary>
    /// Only spaces are replaced, e.g. "SAR 7" becomes "SAR_7". A blank number falls back to
    /// "incident".
    /// </summary>
    private string FileTag() =>
        string.IsNullOrWhiteSpace(Number) ? "incident" : Number.Replace(' ', '_');

    private static string? AskPath(string fileName)
    {
        var dialog = new SaveFileDialog
        {
            Filter = "PDF document (*.pdf)|*.pdf",
            FileName = fileName,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };
        // ShowDialog returns a nullable bool, and only true counts, so a cancelled or dismissed
        // dialog yields null.
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    private static void OpenFile(string path)
    {
        // Opens the file with its default application through shell execute, and only when it
        // exists, since an export may not have written it.
        if (File.Exists(path))
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }
}
