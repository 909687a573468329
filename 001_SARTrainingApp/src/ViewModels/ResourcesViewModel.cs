using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>The resource library, filtered by kind and by text in the title or description.</summary>
public partial class ResourcesViewModel : ObservableObject
{
    private readonly IReadOnlyList<ResourceItem> _all;

    public ResourcesViewModel(IResourceService resources)
    {
        _all = resources.GetResources();
        KindFilters = new ObservableCollection<string>(new[] { "All types" }.Concat(Enum.GetNames<ResourceKind>()));
        // Set through the backing field so the change handler doesn't filter twice.
        _selectedKind = KindFilters[0];
        ApplyFilter();
    }

    public ObservableCollection<ResourceItem> Resources { get; } = new();
    public ObservableCollection<string> KindFilters { get; }

    [ObservableProperty]
    private string _searchText = string.Empty;

    [ObservableProperty]
    private string _selectedKind;

    public bool HasNoResults => Resources.Count == 0;

    private void ApplyFilter()
    {
        IEnumerable<ResourceItem> result = _all;
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            result = result.Where(r =>
                r.Title.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                r.Description.Contains(term, StringComparison.OrdinalIgnoreCase));
        }
        // Index 0 is the "all" entry; any other entry is a ResourceKind name.
        if (SelectedKind != KindFilters[0] && Enum.TryParse<ResourceKind>(SelectedKind, out var kind))
        {
            result = result.Where(r => r.Kind == kind);
        }
        Resources.Clear();
        foreach (var r in result) Resources.Add(r);
        OnPropertyChanged(nameof(HasNoResults));
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();
    partial void OnSelectedKindChanged(string value) => ApplyFilter();
}
