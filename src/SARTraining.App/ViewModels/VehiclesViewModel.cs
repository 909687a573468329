/*
 * Lists vehicles with text search, type and status filters, and fleet summary counts. Reload
 * fetches every vehicle into _all, attaches thumbnails keyed by vehicle Id, recomputes the counts
 * and then calls ApplyFilter, which rebuilds the bound Vehicles collection. Changing the search
 * text, type or status reruns ApplyFilter over the cached list without calling the service again.
 * Adding and editing go through navigation, while archiving calls the service and then reloads.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class VehiclesViewModel : ObservableObject
{
    private readonly IVehicleService _vehicles;
    private readonly IPhotoService _photos;
    private readonly INavigationService _nav;

    public ObservableCollection<Vehicle> Vehicles { get; } = new();
    /// <summary>
    /// Unfiltered cache from the last Reload; ApplyFilter always starts from this list.
    /// </summary>
    private List<Vehicle> _all = new();

    [ObservableProperty] private string _searchText = string.Empty;
    [ObservableProperty] private string _selectedType;
    [ObservableProperty] private string _selectedStatus;
    [ObservableProperty] private int _totalCount;
    [ObservableProperty] private int _inServiceCount;
    [ObservableProperty] private int _maintenanceDueCount;

    public ObservableCollection<string> TypeFilters { get; }
    public ObservableCollection<string> StatusFilters { get; }

    public VehiclesViewModel(IVehicleService vehicles, IPhotoService photos, INavigationService nav)
    {
        _vehicles = vehicles;
        _photos = photos;
        _nav = nav;
        // Index 0 of each filter list is the "all" entry, and the rest are enum names so
        // Enum.TryParse in ApplyFilter can map a selection back to a value.
        TypeFilters = new ObservableCollection<string>(new[] { "All types" }.Concat(Enum.GetNames<VehicleType>()));
        StatusFilters = new ObservableCollection<string>(new[] { "All statuses" }.Concat(Enum.GetNames<VehicleStatus>()));
        // Assigning the backing fields skips the change handlers, so filtering first runs inside
        // Reload, once _all is filled.
        _selectedType = TypeFilters[0];
        _selectedStatus = StatusFilters[0];
        Reload();
    }

    /// <summary>
    /// Computed on read; ApplyFilter raises its change notification after rebuilding Vehicles.
    /// </summary>
    public bool HasNoResults => Vehicles.Count == 0;

    private void Reload()
    {
        _all = _vehicles.GetVehicles().ToList();
        var thumbs = _photos.GetThumbnails("Vehicle");
        foreach (var v in _all)
            v.PhotoThumbnail = thumbs.TryGetValue(v.Id, out var t) ? t : null;
        TotalCount = _all.Count;
        InServiceCount = _all.Count(v => v.Status == VehicleStatus.InService);
        // Counts come from _all, so they cover the whole list whatever filters are selected.
        MaintenanceDueCount = _all.Count(v => v.MaintenanceStatus is MaintenanceDueStatus.DueSoon or MaintenanceDueStatus.Overdue);
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        var q = _all.AsEnumerable();
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            // The trimmed term matches as a case-insensitive substring of any of six text fields;
            // for example, " ford " matches Make "Ford".
            var term = SearchText.Trim();
            q = q.Where(v => v.Name.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || v.Make.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || v.Model.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || v.LicensePlate.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || v.Vin.Contains(term, StringComparison.OrdinalIgnoreCase)
                          || v.AssignedStation.Contains(term, StringComparison.OrdinalIgnoreCase));
        }
        // The "all" entry, or a name that does not parse, leaves this filter off.
        if (SelectedType != TypeFilters[0] && Enum.TryParse<VehicleType>(SelectedType, out var ty))
            q = q.Where(v => v.Type == ty);
        if (SelectedStatus != StatusFilters[0] && Enum.TryParse<VehicleStatus>(SelectedStatus, out var st))
            q = q.Where(v => v.Status == st);

        // The list is cleared and refilled rather than replaced, so bindings keep the same
        // collection instance.
        Vehicles.Clear();
        foreach (var v in q) Vehicles.Add(v);
        OnPropertyChanged(nameof(HasNoResults));
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();
    partial void OnSelectedTypeChanged(string value) => ApplyFilter();
    partial void OnSelectedStatusChanged(string value) => ApplyFilter();

    [RelayCommand]
    private void AddVehicle() => _nav.OpenVehicleEditor(null);

    [RelayCommand]
    private void EditVehicle(Vehicle vehicle)
    {
        // A null parameter does nothing.
        if (vehicle is not null) _nav.OpenVehicleEditor(vehicle.Id);
    }

    [RelayCommand]
    private void ArchiveVehicle(Vehicle vehicle)
    {
        if (vehicle is null) return;
        _vehicles.Archive(vehicle.Id);
        // Refetches so the list and counts show the service's data after the archive.
        Reload();
    }
}
