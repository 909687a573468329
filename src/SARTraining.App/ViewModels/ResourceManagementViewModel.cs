/*
 * Backs a screen that edits a resource inventory and resource requests. The constructor fills the
 * enum pick-lists, the incident list and the reference definitions, then Load copies the service's
 * inventory and requests into editable row collections. Edits stay in the rows until Save maps
 * every row back through ToResource and ToRequest and stores it, while removals delete from the
 * service at once. RefreshTiles recomputes the four count properties, taking request counts from
 * the service rather than from the rows. ExportRr saves the shown request, then exports it to a
 * chosen PDF and opens the file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class ResourceManagementViewModel : ObservableObject
{
    private readonly IResourceManagementService _resources;
    private readonly Services.IResourceRequestExporter _exporter;
    /// <summary>
    /// Maps an incident Id to the Incident instance held in Incidents, so request rows point at the
    /// same objects as the list; ToDictionary throws if two incidents share an Id.
    /// </summary>
    private readonly Dictionary<Guid, Incident> _incidentsById;

    public ObservableCollection<ResourceRow> Resources { get; } = new();
    public ObservableCollection<RequestRow> Requests { get; } = new();

    public ResourceManagementViewModel(
        IResourceManagementService resources,
        IIncidentService incidents,
        Services.IResourceRequestExporter exporter)
    {
        _resources = resources;
        _exporter = exporter;

        Categories = new ObservableCollection<NimsCategory>(Enum.GetValues<NimsCategory>());
        Kinds = new ObservableCollection<NimsResourceKind>(Enum.GetValues<NimsResourceKind>());
        Types = new ObservableCollection<NimsType>(Enum.GetValues<NimsType>());
        Readinesses = new ObservableCollection<ResourceReadiness>(Enum.GetValues<ResourceReadiness>());
        Priorities = new ObservableCollection<RequestPriority>(Enum.GetValues<RequestPriority>());
        RequestStatuses = new ObservableCollection<RequestStatus>(Enum.GetValues<RequestStatus>());

        // The leading null entry lets a request have no incident; OfType below skips it when
        // building the lookup.
        Incidents = new ObservableCollection<Incident?> { null };
        foreach (var i in incidents.GetIncidents()) Incidents.Add(i);
        _incidentsById = Incidents.OfType<Incident>().ToDictionary(i => i.Id);

        Reference = new ObservableCollection<NimsResourceDefinition>(_resources.ReferenceDefinitions());

        // Must run after _incidentsById is built, because request rows resolve their incident
        // through it.
        Load();
    }

    public ObservableCollection<NimsCategory> Categories { get; }
    public ObservableCollection<NimsResourceKind> Kinds { get; }
    public ObservableCollection<NimsType> Types { get; }
    public ObservableCollection<ResourceReadiness> Readinesses { get; }
    public ObservableCollection<RequestPriority> Priorities { get; }
    public ObservableCollection<RequestStatus> RequestStatuses { get; }
    public ObservableCollection<Incident?> Incidents { get; }

    /// <summary>Read-only reference of the standard NIMS resource definitions.</summary>
    public ObservableCollection<NimsResourceDefinition> Reference { get; }

    private void Load()
    {
        Resources.Clear();
        foreach (var r in _resources.GetInventory())
        {
            Resources.Add(new ResourceRow
            {
                Id = r.Id,
                Name = r.Name,
                Category = r.Category,
                Kind = r.Kind,
                Type = r.Type,
                Quantity = r.Quantity,
                Readiness = r.Readiness,
                Composition = r.Composition,
                CapabilitySummary = r.CapabilitySummary,
                Notes = r.Notes
            });
        }

        Requests.Clear();
        foreach (var r in _resources.GetRequests())
        {
            // An IncidentId missing from the lookup leaves Incident null, and a later save of that
            // row then writes a null IncidentId.
            Requests.Add(new RequestRow
            {
                Id = r.Id,
                CreatedAt = r.CreatedAt,
                Number = r.Number,
                Item = r.Item,
                Kind = r.Kind,
                Type = r.Type,
                Quantity = r.Quantity,
                Priority = r.Priority,
                Status = r.Status,
                Incident = r.IncidentId is { } id && _incidentsById.TryGetValue(id, out var inc) ? inc : null,
                RequestedBy = r.RequestedBy,
                DeliverTo = r.DeliverTo,
                Source = r.Source,
                NeededBy = r.NeededBy,
                Notes = r.Notes
            });
        }

        RefreshTiles();
    }

    private void RefreshTiles()
    {
        TypedCount = Resources.Count;
        AvailableCount = Resources.Count(r => r.Readiness == ResourceReadiness.Available);
        // Counts come from the service, so requests added with AddRequest are not counted until
        // they are saved.
        OpenRequests = _resources.GetRequests().Count(r => r.IsOpen);
        FilledRequests = _resources.GetRequests().Count(r => r.IsFilled);
    }

    [ObservableProperty] private int _typedCount;
    [ObservableProperty] private int _availableCount;
    [ObservableProperty] private int _openRequests;
    [ObservableProperty] private int _filledRequests;

    // ----- Commands -----

    [RelayCommand]
    private void AddResource()
    {
        // Only TypedCount is updated here; AvailableCount waits for the next RefreshTiles. The row
        // reaches the service only on Save.
        Resources.Add(new ResourceRow { Name = "New resource", Category = NimsCategory.SearchAndRescue, Kind = NimsResourceKind.Personnel, Type = NimsType.Type4 });
        TypedCount = Resources.Count;
    }

    [RelayCommand]
    private void RemoveResource(ResourceRow? row)
    {
        if (row is null) return;
        Resources.Remove(row);
        // Deletion reaches the service immediately, without waiting for Save.
        _resources.DeleteResource(row.Id);
        RefreshTiles();
    }

    [RelayCommand]
    private void AddRequest()
    {
        // Inserted at the top. The number comes from the service now, but the request is stored
        // only on Save or export, and OpenRequests is not refreshed.
        Requests.Insert(0, new RequestRow { Number = _resources.NextRequestNumber(), Item = "New request", Kind = NimsResourceKind.Personnel, Type = NimsType.Type4, Priority = RequestPriority.Routine, Status = RequestStatus.Requested });
    }

    [RelayCommand]
    private void RemoveRequest(RequestRow? row)
    {
        if (row is null) return;
        Requests.Remove(row);
        _resources.DeleteRequest(row.Id);
        RefreshTiles();
    }

    [RelayCommand]
    private void ExportRr(RequestRow? row)
    {
        if (row is null) return;
        // The exporter is given only the Id, so the row is saved first; the save stands even if
        // the dialog is then cancelled.
        _resources.SaveRequest(ToRequest(row));   // export what's shown

        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Title = "Export ICS-213RR",
            Filter = "PDF document (*.pdf)|*.pdf",
            FileName = "ICS-213RR_" + (string.IsNullOrWhiteSpace(row.Number) ? "request" : row.Number) + ".pdf",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };
        // ShowDialog returns a nullable bool, and anything but true is treated as cancelled.
        if (dialog.ShowDialog() != true) return;

        _exporter.Export(row.Id, dialog.FileName);
        // The file is opened with its default shell handler only if the export actually produced
        // it.
        if (System.IO.File.Exists(dialog.FileName))
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
    }

    [RelayCommand]
    private void Save()
    {
        // Every row is saved, changed or not, so saving an unchanged screen still writes each
        // record.
        foreach (var row in Resources)
            _resources.SaveResource(ToResource(row));
        foreach (var row in Requests)
            _resources.SaveRequest(ToRequest(row));
        RefreshTiles();
    }

    // ----- Row <-> model mapping -----

    private static TypedResource ToResource(ResourceRow r) => new()
    {
        Id = r.Id,
        Name = r.Name.Trim(),
        Category = r.Category,
        Kind = r.Kind,
        Type = r.Type,
        Quantity = Math.Max(r.Quantity, 1),
        Readiness = r.Readiness,
        Composition = r.Composition.Trim(),
        CapabilitySummary = r.CapabilitySummary.Trim(),
        Notes = r.Notes.Trim()
    };

    /// <summary>
    /// Like ToResource, trims text and raises Quantity to at least 1, so a quantity of 0 or -3 is
    /// saved as 1. The blank incident entry (null) becomes a null IncidentId.
    /// </summary>
    private static ResourceRequest ToRequest(RequestRow r) => new()
    {
        Id = r.Id,
        CreatedAt = r.CreatedAt,
        Number = r.Number.Trim(),
        Item = r.Item.Trim(),
        Kind = r.Kind,
        Type = r.Type,
        Quantity = Math.Max(r.Quantity, 1),
        Priority = r.Priority,
        Status = r.Status,
        IncidentId = r.Incident?.Id,
        RequestedBy = r.RequestedBy.Trim(),
        DeliverTo = r.DeliverTo.Trim(),
        Source = r.Source.Trim(),
        NeededBy = r.NeededBy,
        Notes = r.Notes.Trim()
    };
}
