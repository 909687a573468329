/*
 * Defines observable rows for a planning screen: objectives, assignments with their assigned
 * resources, and operating periods that hold collections of both. Each row gets a new Guid unless
 * one is set at init, and the ObservableProperty fields generate properties that raise change
 * notifications. The derived read-only texts are raised by hand: Label whenever Number changes,
 * and ResourceSummary only when a caller invokes NotifyResourceSummary after editing Resources.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;

namespace SARTraining.App.ViewModels;

public partial class ObjectiveRow : ObservableObject
{
    public Guid Id { get; init; } = Guid.NewGuid();
    [ObservableProperty] private string _text = string.Empty;
}

/// <summary>Mutable view-model row for a single assignment inside an operating period's table.</summary>
public partial class AssignmentRow : ObservableObject
{
    public Guid Id { get; init; } = Guid.NewGuid();
    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private string _supervisor = string.Empty;
    [ObservableProperty] private string _area = string.Empty;
    [ObservableProperty] private string _assignment = string.Empty;
    [ObservableProperty] private AssignmentStatus _status;
    [ObservableProperty] private AssignedResource? _resourceToAdd;

    public ObservableCollection<AssignedResource> Resources { get; } = new();

    /// <summary>
    /// Gives "3 assigned" for three resources; editing Resources alone does not refresh this
    /// binding.
    /// </summary>
    public string ResourceSummary => Resources.Count == 0
        ? "No responders assigned"
        : $"{Resources.Count} assigned";

    /// <summary>Call after mutating Resources so the read-only ResourceSummary text refreshes.</summary>
    public void NotifyResourceSummary() => OnPropertyChanged(nameof(ResourceSummary));
}

/// <summary>Mutable view-model row for one mission period (OP). Carries its own objective/assignment
/// collections.</summary>
public partial class PeriodRow : ObservableObject
{
    public Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>Display header, e.g. "OP 2".</summary>
    public string Label => $"OP {Number}";

    [ObservableProperty] private int _number;
    [ObservableProperty] private DateTime _startDate;
    /// <summary>
    /// Start and end times are kept as plain text, defaulting to "0800" and "2000", and nothing
    /// here parses or checks them.
    /// </summary>
    [ObservableProperty] private string  _startTimeText = "0800";
    [ObservableProperty] private DateTime _endDate;
    [ObservableProperty] private string  _endTimeText = "2000";
    [ObservableProperty] private string  _safetyMessage = string.Empty;
    [ObservableProperty] private string  _commsSummary = string.Empty;

    public ObservableCollection<ObjectiveRow> Objectives { get; } = new();
    public ObservableCollection<AssignmentRow> Assignments { get; } = new();

    /// <summary>
    /// Setting Number to 2 re-raises Label, so the header reads "OP 2".
    /// </summary>
    partial void OnNumberChanged(int value) => OnPropertyChanged(nameof(Label));
}
