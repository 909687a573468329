/*
 * Reads the service's resources once, at construction, into an observable collection that the
 * library page binds to; nothing in this class reloads it afterwards.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>The resource library: every resource the service offers.</summary>
public partial class ResourcesViewModel : ObservableObject
{
    public ResourcesViewModel(IResourceService resources)
    {
        Resources = new ObservableCollection<ResourceItem>(resources.GetResources());
    }

    public ObservableCollection<ResourceItem> Resources { get; }
}
