/*
 * Edits an incident's mission plan: the plan is loaded from the planning service into editable row
 * objects for periods, objectives, assignments and resources, and the commands change those rows
 * in memory. ToModel converts the rows back to model objects whenever the plan is saved. Data
 * loads in the constructor only when navigation carries a pending incident id. Save and each
 * export first renumber the periods and save the plan. Exports then ask for a PDF path and open
 * the file they wrote.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class PlanningViewModel : ObservableObject
{
    private readonly IMissionPlanningService _planning;
    private readonly IIcsFormService _icsForms;
    private readonly IIcsFormExporter _icsExporter;
    private readonly INavigationService _nav;
    private Guid _incidentId;

    public ObservableCollection<PeriodRow> Periods { get; } = new();
    public ObservableCollection<AssignmentStatus> Statuses { get; }
    public ObservableCollection<AssignedResource> AvailableResources { get; } = new();

    [ObservableProperty] private string _incidentName = string.Empty;
    [ObservableProperty] private string _incidentNumber = string.Empty;
    [ObservableProperty] private PeriodRow? _selectedPeriod;

    public bool HasPeriods => Periods.Count > 0;
    public string Header => string.IsNullOrWhiteSpace(IncidentNumber)
        ? "Mission Planning"
        : $"Mission Planning · {IncidentNumber}";

    public PlanningViewModel(IMissionPlanningService planning, IIcsFormService icsForms, IIcsFormExporter icsExporter, INavigationService nav)
    {
        _planning = planning;
        _icsForms = icsForms;
        _icsExporter = icsExporter;
        _nav = nav;
        // Built once with one entry per AssignmentStatus value, so the status pickers have a fixed
        // list to bind to.
        Statuses = new ObservableCollection<AssignmentStatus>(Enum.GetValues<AssignmentStatus>());
        if (nav.PendingIncidentId is { } id)
            LoadIncident(id);
    }

    private void LoadIncident(Guid incidentId)
    {
        _incidentId = incidentId;
        var plan = _planning.GetPlan(incidentId);
        IncidentName = plan.IncidentName;
        IncidentNumber = plan.IncidentNumber;
        // Header is computed from IncidentNumber, and the generated IncidentNumber setter does not
        // announce it, so it is raised here.
        OnPropertyChanged(nameof(Header));

        AvailableResources.Clear();
        foreach (var r in _planning.AvailableResources(incidentId))
            AvailableResources.Add(r);

        Periods.Clear();
        // Rows are shown in Number order, whatever order the stored plan lists them in.
        foreach (var p in plan.Periods.OrderBy(p => p.Number))
            Periods.Add(ToRow(p));
        SelectedPeriod = Periods.FirstOrDefault();
        // HasPeriods is derived from Periods.Count and is not raised by the collection itself, so
        // every method that changes Periods raises it.
        OnPropertyChanged(nameof(HasPeriods));
    }

    private PeriodRow ToRow(OperationalPeriod p)
    {
        var row = new PeriodRow
        {
            Id = p.Id,
            Number = p.Number,
            StartDate = p.Start.Date,
            StartTimeText = p.Start.ToString("HHmm"),
            EndDate = p.End.Date,
            EndTimeText = p.End.ToString("HHmm"),
            SafetyMessage = p.SafetyMessage,
            CommsSummary = p.CommsSummary
        };
        foreach (var o in p.Objectives)
            row.Objectives.Add(new ObjectiveRow { Id = o.Id, Text = o.Text });
        foreach (var a in p.Assignments)
        {
            var ar = new AssignmentRow
            {
                Id = a.Id,
                Name = a.Name,
                Supervisor = a.Supervisor,
                Area = a.Area,
                Assignment = a.Assignment,
                Status = a.Status
            };
            foreach (var res in a.Resources)
                ar.Resources.Add(new AssignedResource { MemberId = res.MemberId, MemberName = res.MemberName, Role = res.Role });
            // Keeps the assignment's resource summary current as resources are added or removed;
            // AddAssignment wires new rows the same way.
            ar.Resources.CollectionChanged += (_, _) => ar.NotifyResourceSummary();
            row.Assignments.Add(ar);
        }
        return row;
    }

    [RelayCommand]
    private void AddPeriod()
    {
        // The service receives the current in-memory rows, including unsaved edits, and the period
        // it returns is appended and selected.
        var plan = new IncidentPlan { IncidentId = _incidentId, Periods = Periods.Select(ToModel).ToList() };
        var created = _planning.AddPeriod(plan);
        var row = ToRow(created);
        Periods.Add(row);
        SelectedPeriod = row;
        OnPropertyChanged(nameof(HasPeriods));
    }

    [RelayCommand]
    private void RemovePeriod(PeriodRow period)
    {
        if (period == null) return;
        Periods.Remove(period);
        // Renumbers the remaining periods 1..n, so removing period 2 of 3 turns period 3 into
        // period 2. The removal stays in memory until the plan is saved.
        for (int i = 0; i < Periods.Count; i++) Periods[i].Number = i + 1;
        if (SelectedPeriod == period)
            SelectedPeriod = Periods.FirstOrDefault();
        OnPropertyChanged(nameof(HasPeriods));
    }

    [RelayCommand]
    private void AddObjective(PeriodRow? period)
    {
        var target = period ?? SelectedPeriod;
        if (target == null) return;
        target.Objectives.Add(new ObjectiveRow { Text = "" });
    }

    [RelayCommand]
    private void RemoveObjective(ObjectiveRow? objective)
    {
        if (objective == null) return;
        // The objective does not know which period owns it, so removal is tried on every period;
        // Remove on a list that lacks the item does nothing.
        foreach (var period in Periods)
            period.Objectives.Remove(objective);
    }

    [RelayCommand]
    private void AddAssignment(PeriodRow? period)
    {
        var target = period ?? SelectedPeriod;
        if (target == null) return;
        // The default letter comes from the current count: with two assignments the new one is
        // named "Team C".
        var ar = new AssignmentRow { Name = $"Team {(char)('A' + target.Assignments.Count)}", Status = AssignmentStatus.Planned };
        ar.Resources.CollectionChanged += (_, _) => ar.NotifyResourceSummary();
        target.Assignments.Add(ar);
    }

    [RelayCommand]
    private void RemoveAssignment(AssignmentRow? assignment)
    {
        if (assignment == null) return;
        foreach (var period in Periods)
            period.Assignments.Remove(assignment);
    }

    [RelayCommand]
    private void AddResource(AssignmentRow? assignment)
    {
        var pick = assignment?.ResourceToAdd;
        if (pick == null) return;
        // Duplicates are judged by MemberId alone, so the same member cannot be added twice under
        // different roles.
        if (assignment!.Resources.Any(r => r.MemberId == pick.MemberId)) return; // dedupe
        // A new copy is added so the assignment does not share the picker's object.
        assignment.Resources.Add(new AssignedResource { MemberId = pick.MemberId, MemberName = pick.MemberName, Role = pick.Role });
    }

    [RelayCommand]
    private void RemoveResource(AssignedResource? resource)
    {
        if (resource == null) return;
        foreach (var period in Periods)
            foreach (var assignment in period.Assignments)
                assignment.Resources.Remove(resource);
    }

    /// <summary>
    /// Objectives with blank text are dropped and text fields are trimmed. Resources keep only
    /// MemberId and Role; MemberName is not carried into the model.
    /// </summary>
    private OperationalPeriod ToModel(PeriodRow row) => new()
    {
        Id = row.Id,
        Number = row.Number,
        Start = Combine(row.StartDate, row.StartTimeText),
        End = Combine(row.EndDate, row.EndTimeText),
        SafetyMessage = row.SafetyMessage,
        CommsSummary = row.CommsSummary,
        Objectives = row.Objectives
            .Where(o => !string.IsNullOrWhiteSpace(o.Text))
            .Select(o => new PlanObjective { Id = o.Id, Text = o.Text.Trim() })
            .ToList(),
        Assignments = row.Assignments.Select(a => new PlanAssignment
        {
            Id = a.Id,
            Name = a.Name.Trim(),
            Supervisor = a.Supervisor.Trim(),
            Area = a.Area.Trim(),
            Assignment = a.Assignment.Trim(),
            Status = a.Status,
            Resources = a.Resources.Select(r => new AssignedResource { MemberId = r.MemberId, Role = r.Role }).ToList()
        }).ToList()
    };

    private static DateTime Combine(DateTime date, string timeText)
    {
        // Separators are stripped and three digits are padded. "9:30" gives "930", then "0930",
        // then 09:30. "2575" clamps to 23:59. Any other digit count yields midnight of the date.
        var digits = new string(timeText.Where(char.IsDigit).ToArray());
        if ((digits.Length == 3 || digits.Length == 4)
            && int.TryParse(digits.PadLeft(4, '0'), NumberStyles.Integer, CultureInfo.InvariantCulture, out var hhmm))
        {
            int hh = Math.Clamp(hhmm / 100, 0, 23);
            int mm = Math.Clamp(hhmm % 100, 0, 59);
            return date.Date.AddHours(hh).AddMinutes(mm);
        }
        return date.Date;
    }

    private IncidentPlan BuildPlan()
    {
        // Numbers are reassigned from list order in place, so the saved plan always has contiguous
        // period numbers.
        for (int i = 0; i < Periods.Count; i++) Periods[i].Number = i + 1;
        return new IncidentPlan { IncidentId = _incidentId, Periods = Periods.Select(ToModel).ToList() };
    }

    [RelayCommand]
    private void Save()
    {
        _planning.SavePlan(BuildPlan());
        // Saving returns to the incident editor. Back goes to the same place without saving, so
        // unsaved row edits are discarded.
        _nav.OpenIncidentEditor(_incidentId);
    }

    [RelayCommand]
    private void Back() => _nav.OpenIncidentEditor(_incidentId);

    // ICS 202 – Incident Objectives.
    [RelayCommand]
    private void ExportIcs202() => ExportForm(IcsFormKind.Ics202);

    // ICS 203 – Organization Assignment List.
    [RelayCommand]
    private void ExportIcs203() => ExportForm(IcsFormKind.Ics203);

    // ICS 204 – Assignment List.
    [RelayCommand]
    private void ExportIcs204() => ExportForm(IcsFormKind.Ics204);

    // ICS 220 – Air Operations Summary.
    [RelayCommand]
    private void ExportIcs220() => ExportForm(IcsFormKind.Ics220);

    // All ICS forms as one PDF packet.
    [RelayCommand]
    private void ExportPlanPacket()
    {
        // The plan is saved before the dialog opens, so it stays saved even if the user then
        // cancels.
        _planning.SavePlan(BuildPlan());
        string? path = AskPath("ICS_Packet_" + FileTag() + ".pdf");
        if (path is null) return;
        // The packet holds whatever forms the form service lists as available for this incident.
        _icsExporter.ExportPacket(_icsForms.AvailableForms(_incidentId), _incidentId, path);
        OpenFile(path);
    }

    private void ExportForm(IcsFormKind kind)
    {
        _planning.SavePlan(BuildPlan());
        // The suggested name joins the form code and the file tag, for example the code followed
        // by "_incident.pdf" when no number is set.
        string? path = AskPath(IcsForm.Code(kind) + "_" + FileTag() + ".pdf");
        if (path is null) return;
        _icsExporter.Export(kind, _incidentId, path);
        OpenFile(path);
    }

    private string FileTag() =>
        string.IsNullOrWhiteSpace(IncidentNumber) ? "incident" : IncidentNumber.Replace(' ', '_');

    private static string? AskPath(string fileName)
    {
        var dialog = new SaveFileDialog
        {
            Filter = "PDF document (*.pdf)|*.pdf",
            FileName = fileName,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };
        // ShowDialog returns a nullable bool; only true means the user confirmed a path, and any
        // other result returns null.
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    private static void OpenFile(string path)
    {
        // The file is opened with the shell's default handler for its type, and only if a file
        // exists at the chosen path.
        if (File.Exists(path))
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }
}
