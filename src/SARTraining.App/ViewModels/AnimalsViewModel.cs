/*
 * Loads the K-9 roster from the animal service, attaches photo thumbnails and computes the roster
 * counters over the whole set, then fills the bound Animals collection from a filtered view of it.
 * Changes to the search text, type or status re-run only the filter, using the roster already in
 * memory. Archiving goes through the service and reloads everything, while add and edit hand off
 * to the navigation service.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>The Animals (K-9 unit fleet) list: search, type/status filters, and the
/// roster-level fitness counters. Editing a row opens the animal editor.</summary>
public partial class AnimalsViewModel : ObservableObject
{
    private readonly IAnimalService _animals;
    private readonly IPhotoService _photos;
    private readonly INavigationService _nav;

    public ObservableCollection<Animal> Animals { get; } = new();

    [ObservableProperty]
    private string _searchText = string.Empty;

    /// <summary>Type filter options: all types plus each <see cref="AnimalType"/> name.</summary>
    public ObservableCollection<string> TypeFilters { get; }

    /// <summary>Status filter options: all statuses plus each <see cref="AnimalStatus"/> name.</summary>
    public ObservableCollection<string> StatusFilters { get; }

    [ObservableProperty]
    private string _selectedType;

    [ObservableProperty]
    private string _selectedStatus;

    [ObservableProperty]
    private int _unitCount;

    [ObservableProperty]
    private int _activeCount;

    [ObservableProperty]
    private int _certsDueCount;

    [ObservableProperty]
    private int _healthDueCount;

    /// <summary>True when the filtered list is empty (drives the empty-state tile).</summary>
    public bool HasNoResults => Animals.Count == 0;

    /// <summary>
    /// Full unfiltered roster from the last Reload; the counters are computed from it, so filtering
    /// never changes them.
    /// </summary>
    private List<Animal> _all = new();

    public AnimalsViewModel(IAnimalService animals, IPhotoService photos, INavigationService nav)
    {
        _animals = animals;
        _photos = photos;
        _nav = nav;

        TypeFilters = new ObservableCollection<string>(
            new[] { "All types" }.Concat(Enum.GetNames<AnimalType>()));
        StatusFilters = new ObservableCollection<string>(
            new[] { "All statuses" }.Concat(Enum.GetNames<AnimalStatus>()));
        // Assigning the backing fields skips the OnSelected…Changed hooks, so the first filter
        // pass runs from Reload once the roster is loaded.
        _selectedType = TypeFilters[0];
        _selectedStatus = StatusFilters[0];

        Reload();
    }

    private void Reload()
    {
        _all = _animals.GetAnimals().ToList();
        var thumbs = _photos.GetThumbnails("Animal");
        // Animals without an entry in the thumbnail map get null, which clears any thumbnail left
        // from an earlier load.
        foreach (var a in _all) a.PhotoThumbnail = thumbs.TryGetValue(a.Id, out var t) ? t : null;
        UnitCount = _all.Count;
        ActiveCount = _all.Count(a => a.Status == AnimalStatus.Active);
        // Sums each animal's expiring and expired certificates, e.g. one animal with 1 expiring
        // and another with 2 expired gives 3.
        CertsDueCount = _all.Sum(a => a.ExpiringCertCount + a.ExpiredCertCount);
        HealthDueCount = _all.Sum(a => a.HealthDueCount);
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<Animal> q = _all;
        // Whitespace-only search applies no text filter; otherwise the term is trimmed, so " rex "
        // matches "Rex" case-insensitively.
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            // A null handler name counts as no match rather than throwing.
            q = q.Where(a =>
                a.Name.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                a.Breed.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                (a.HandlerName?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false));
        }
        // The first option means no filter, and a value that fails to parse also leaves that
        // dimension unfiltered.
        if (SelectedType != TypeFilters[0] && Enum.TryParse<AnimalType>(SelectedType, out var ty))
            q = q.Where(a => a.Type == ty);
        if (SelectedStatus != StatusFilters[0] && Enum.TryParse<AnimalStatus>(SelectedStatus, out var st))
            q = q.Where(a => a.Status == st);

        // The query is lazy and is evaluated against the roster here, while the visible list is
        // rebuilt.
        Animals.Clear();
        foreach (var a in q) Animals.Add(a);
        // HasNoResults is computed, so the view has to be told to re-read it.
        OnPropertyChanged(nameof(HasNoResults));
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();
    partial void OnSelectedTypeChanged(string value) => ApplyFilter();
    partial void OnSelectedStatusChanged(string value) => ApplyFilter();

    [RelayCommand]
    private void AddAnimal() => _nav.OpenAnimalEditor(null);

    [RelayCommand]
    private void EditAnimal(Animal? animal)
    {
        if (animal != null) _nav.OpenAnimalEditor(animal.Id);
    }

    [RelayCommand]
    private void ArchiveAnimal(Animal? animal)
    {
        if (animal is null) return;
        _animals.Archive(animal.Id);
        // A full reload recomputes the counters; whether the archived animal still shows depends
        // on what GetAnimals returns.
        Reload();
    }
}
