using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

/// <summary>A row of the typed resource inventory, edited in place until Save.</summary>
public partial class ResourceRow : ObservableObject
{
    /// <summary>Row key; a new row gets a fresh id, a loaded row keeps its resource's.</summary>
    public Guid Id { get; init; } = Guid.NewGuid();

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private NimsCategory _category;
    [ObservableProperty] private NimsResourceKind _kind;
    [ObservableProperty] private NimsType _type;
    [ObservableProperty] private int _quantity = 1;
    [ObservableProperty] private ResourceReadiness _readiness;
    [ObservableProperty] private string _composition = string.Empty;
    [ObservableProperty] private string _capabilitySummary = string.Empty;
    [ObservableProperty] private string _notes = string.Empty;
}
