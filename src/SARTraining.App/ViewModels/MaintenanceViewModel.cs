/*
 * Loads the equipment due for maintenance once, at construction. It keeps that list for display,
 * takes the overdue and due-soon counts from the same result, and opens the gear editor for a
 * chosen item.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Backs the read-only maintenance-due report — equipment whose maintenance is overdue or due soon.</summary>
public partial class MaintenanceViewModel : ObservableObject
{
    private readonly INavigationService _nav;

    /// <summary>Items whose maintenance is overdue or due soon.</summary>
    public System.Collections.ObjectModel.ObservableCollection<GearItem> DueItems { get; }

    public int OverdueCount { get; }

    public int DueSoonCount { get; }

    public bool HasNoResults => DueItems.Count == 0;

    public MaintenanceViewModel(IGearService gear, INavigationService nav)
    {
        _nav = nav;

        var due = gear.MaintenanceDue();
        DueItems = new System.Collections.ObjectModel.ObservableCollection<GearItem>(due);
        // An item with any other status would be listed but counted in neither total.
        OverdueCount = due.Count(i => i.MaintenanceStatus == MaintenanceDueStatus.Overdue);
        DueSoonCount = due.Count(i => i.MaintenanceStatus == MaintenanceDueStatus.DueSoon);
    }

    [RelayCommand]
    private void OpenItem(GearItem? item)
    {
        // A null item is ignored; otherwise the editor is opened by the item's id.
        if (item is not null)
        {
            _nav.OpenGearEditor(item.Id);
        }
    }
}
