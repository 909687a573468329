/*
 * Loads the drone fleet from the drone service and attaches each drone's photo thumbnail. It
 * computes the summary counts from the full list and shows a filtered subset in Drones. _all keeps
 * the unfiltered list, and ApplyFilter always starts again from it, so a search term and the two
 * dropdowns combine rather than narrowing step by step. Changing the search or either selection
 * re-filters at once, and archiving a drone reloads everything so the counts stay current.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>UAS fleet list with search + type/status filter.</summary>
public partial class DronesViewModel : ObservableObject
{
    private readonly IDroneService _drones;
    private readonly IPhotoService _photos;
    private readonly INavigationService _nav;
    /// <summary>
    /// Full fleet from the last Reload; never bound directly and only replaced by Reload.
    /// </summary>
    private List<Drone> _all = [];

    public ObservableCollection<Drone> Drones { get; } = [];
    public ObservableCollection<string> TypeFilters { get; }
    public ObservableCollection<string> StatusFilters { get; }

    [ObservableProperty] private string _searchText = string.Empty;
    /// <summary>
    /// Holds either the sentinel at index 0 of TypeFilters or a DroneType name.
    /// </summary>
    [ObservableProperty] private string _selectedType;
    [ObservableProperty] private string _selectedStatus;

    [ObservableProperty] private int _totalCount;
    [ObservableProperty] private int _inServiceCount;
    [ObservableProperty] private int _attentionCount;
    [ObservableProperty] private string _totalFlightHours = "0";

    public DronesViewModel(IDroneService drones, IPhotoService photos, INavigationService nav)
    {
        _drones = drones;
        _photos = photos;
        _nav = nav;
        TypeFilters = new ObservableCollection<string>(new[] { "All types" }
            .Concat(Enum.GetNames<DroneType>()));
        StatusFilters = new ObservableCollection<string>(new[] { "All statuses" }
            .Concat(Enum.GetNames<DroneStatus>()));
        // Sets the backing fields rather than the properties, so no change handler runs
        // ApplyFilter before Reload has loaded any data.
        _selectedType = TypeFilters[0];
        _selectedStatus = StatusFilters[0];
        Reload();
    }

    public bool HasNoResults => Drones.Count == 0;

    private void Reload()
    {
        _all = _drones.GetDrones().ToList();

        var thumbs = _photos.GetThumbnails("Drone");
        foreach (var d in _all)
        {
            // Drones without an entry in the thumbnail map get null, which also clears any
            // thumbnail they had before.
            d.PhotoThumbnail = thumbs.TryGetValue(d.Id, out var t) ? t : null;
        }

        TotalCount = _all.Count;
        InServiceCount = _all.Count(d => d.Status == DroneStatus.InService);
        AttentionCount = _all.Count(d => d.NeedsAttention);
        // The "0.#" format keeps at most one decimal place, so 12.34 hours shows as "12.3" and
        // 12.0 shows as "12".
        TotalFlightHours = _all.Sum(d => d.TotalFlightHours).ToString("0.#");
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<Drone> q = _all;

        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            q = q.Where(d =>
                d.Name.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                d.Make.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                d.Model.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                d.SerialNumber.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                d.FaaRegistration.Contains(term, StringComparison.OrdinalIgnoreCase));
        }

        // Index 0 is the "All types" sentinel, and a value that fails to parse also leaves the
        // type filter off.
        if (SelectedType != TypeFilters[0] && Enum.TryParse<DroneType>(SelectedType, out var ty))
        {
            q = q.Where(d => d.Type == ty);
        }

        if (SelectedStatus != StatusFilters[0] && Enum.TryParse<DroneStatus>(SelectedStatus, out var st))
        {
            q = q.Where(d => d.Status == st);
        }

        // Clears and refills the same collection instance, so bindings keep pointing at it and see
        // each removal and addition.
        Drones.Clear();
        foreach (var d in q)
        {
            Drones.Add(d);
        }

        // HasNoResults is computed from Drones and raises no notification of its own, so it is
        // raised here after every rebuild.
        OnPropertyChanged(nameof(HasNoResults));
    }

    [RelayCommand]
    private void AddDrone() => _nav.OpenDroneEditor(null);

    [RelayCommand]
    private void EditDrone(Drone drone)
    {
        if (drone is not null)
        {
            _nav.OpenDroneEditor(drone.Id);
        }
    }

    [RelayCommand]
    private void ArchiveDrone(Drone drone)
    {
        if (drone is null)
        {
            return;
        }

        _drones.Archive(drone.Id);
        // Re-reads the fleet so the list and every summary count reflect the archive.
        Reload();
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();

    partial void OnSelectedTypeChanged(string value) => ApplyFilter();

    partial void OnSelectedStatusChanged(string value) => ApplyFilter();
}
