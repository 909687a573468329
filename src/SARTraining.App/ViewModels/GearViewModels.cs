/*
 * Backs a gear list screen and defines an editable responder row. GearViewModel loads every gear
 * item from the gear service, attaches photo thumbnails, computes summary counts and then narrows
 * the full list into the bound Items collection by search text, category and status. Changing any
 * filter property re-runs the filter. The check-in and archive commands call the service and then
 * reload everything. ResponderRow is a small observable record of a member's name, role, hours and
 * optional miles.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class GearViewModel : ObservableObject
{
    private readonly IGearService _gear;
    private readonly IPhotoService _photos;
    private readonly INavigationService _nav;

    /// <summary>
    /// Full unfiltered list from the last Reload. Items is always rebuilt from this by ApplyFilter,
    /// so the filter logic never queries the service.
    /// </summary>
    private List<GearItem> _all = new();

    public GearViewModel(IGearService gear, IPhotoService photos, INavigationService nav)
    {
        _gear = gear;
        _photos = photos;
        _nav = nav;

        // The "All" sentinel must stay at index 0 in both lists, because ApplyFilter compares the
        // selection against index 0 to decide whether to skip that filter.
        CategoryFilters = new ObservableCollection<string>(new[] { "All categories" }.Concat(_gear.KnownCategories()));
        StatusFilters = new ObservableCollection<string>(new[] { "All statuses" }.Concat(Enum.GetNames<GearStatus>()));
        // Assigning the backing fields skips the generated change handlers, so filtering runs only
        // once, from Reload at the end of the constructor.
        _selectedCategory = CategoryFilters[0];
        _selectedStatus = StatusFilters[0];

        Reload();
    }

    public ObservableCollection<GearItem> Items { get; } = new();
    public ObservableCollection<string> CategoryFilters { get; }
    public ObservableCollection<string> StatusFilters { get; }

    [ObservableProperty]
    private string _searchText = string.Empty;

    [ObservableProperty]
    private string _selectedCategory;

    [ObservableProperty]
    private string _selectedStatus;

    [ObservableProperty]
    private int _totalCount;

    [ObservableProperty]
    private int _inServiceCount;

    [ObservableProperty]
    private int _assignedCount;

    [ObservableProperty]
    private int _maintenanceDueCount;

    /// <summary>
    /// Computed from Items. Collection changes don't raise this property's notification, so
    /// ApplyFilter raises it by hand.
    /// </summary>
    public bool HasNoResults => Items.Count == 0;

    private void Reload()
    {
        _all = _gear.GetItems().ToList();

        var thumbs = _photos.GetThumbnails("Gear");
        foreach (var item in _all)
        {
            // Items with no entry in the thumbnail map get null.
            item.PhotoThumbnail = thumbs.TryGetValue(item.Id, out var t) ? t : null;
        }
        TotalCount = _all.Count;
        // Only Available counts as in service.
        InServiceCount = _all.Count(i => i.Status == GearStatus.Available);
        AssignedCount = _all.Count(i => i.Status == GearStatus.Assigned);
        // DueSoon and Overdue both count, so one item can also be counted as in service or assigned.
        MaintenanceDueCount = _all.Count(i => i.MaintenanceStatus is MaintenanceDueStatus.DueSoon or MaintenanceDueStatus.Overdue);
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<GearItem> result = _all;
        // Whitespace-only search text counts as no search.
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            result = result.Where(i =>
                i.Name.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                i.MakeModel.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                i.AssetTag.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                (i.AssignedToName?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false));
        }
        if (SelectedCategory != CategoryFilters[0])
        {
            result = result.Where(i => string.Equals(i.Category, SelectedCategory, StringComparison.OrdinalIgnoreCase));
        }
        // Status names come from Enum.GetNames, so "Assigned" parses back to GearStatus.Assigned.
        // If parsing fails, no status filter is applied.
        if (SelectedStatus != StatusFilters[0] && Enum.TryParse<GearStatus>(SelectedStatus, out var status))
        {
            result = result.Where(i => i.Status == status);
        }
        // Items is cleared and refilled in place rather than replaced, because the bindings hold
        // this instance.
        Items.Clear();
        foreach (var i in result)
        {
            Items.Add(i);
        }
        OnPropertyChanged(nameof(HasNoResults));
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();
    partial void OnSelectedCategoryChanged(string value) => ApplyFilter();
    partial void OnSelectedStatusChanged(string value) => ApplyFilter();

    [RelayCommand]
    private void AddItem() => _nav.OpenGearEditor();

    [RelayCommand]
    private void EditItem(GearItem? item)
    {
        if (item is not null)
        {
            _nav.OpenGearEditor(item.Id);
        }
    }

    [RelayCommand]
    private void CheckIn(GearItem? item)
    {
        if (item is null)
        {
            return;
        }
        _gear.CheckIn(item.Id);
        // Reloading refreshes the counts and keeps the current search and filters.
        Reload();
    }

    [RelayCommand]
    private void ArchiveItem(GearItem? item)
    {
        if (item is null)
        {
            return;
        }
        _gear.Archive(item.Id);
        Reload();
    }
}

public partial class ResponderRow : ObservableObject
{
    /// <summary>
    /// Fixed once the row is created. The other properties raise change notifications so edits show
    /// in the UI.
    /// </summary>
    public Guid MemberId { get; init; }

    [ObservableProperty]
    private string _memberName = string.Empty;

    [ObservableProperty]
    private string _role = string.Empty;

    [ObservableProperty]
    private double _hours;

    [ObservableProperty]
    private double? _miles;
}
