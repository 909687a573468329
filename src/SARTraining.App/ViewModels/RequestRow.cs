using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

/// <summary>A row on the Resource Request form.</summary>
public partial class RequestRow : ObservableObject
{
    /// <summary>Row key.</summary>
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>
    /// The toolkit's generator turns each field into a public property that raises PropertyChanged,
    /// so the class must stay partial.
    /// </summary>
    [ObservableProperty] private string _number = string.Empty;      // resource / request tracking number (free text)
    [ObservableProperty] private string _item = string.Empty;        // item / description
    [ObservableProperty] private NimsResourceKind _kind;
    [ObservableProperty] private NimsType _type;

    /// <summary>
    /// A new row starts at one unit.
    /// </summary>
    [ObservableProperty] private int    _quantity = 1;
    [ObservableProperty] private RequestPriority _priority;
    [ObservableProperty] private RequestStatus   _status;
    [ObservableProperty] private Incident        _incident;

    [ObservableProperty] private string _requestedBy = string.Empty; // requesting party
    [ObservableProperty] private string _deliverTo   = string.Empty; // delivery point
    [ObservableProperty] private string _source      = string.Empty; // how to get, e.g. "State radio cache"
    /// <summary>
    /// Null means no needed-by time was given.
    /// </summary>
    [ObservableProperty] private DateTime? _neededBy;                // needed date/time
    [ObservableProperty] private string _notes = string.Empty;

    /// <summary>
    /// Local time, stamped once at construction; init lets a loader supply a stored value instead.
    /// </summary>
    public DateTime CreatedAt { get; init; } = DateTime.Now;
}
