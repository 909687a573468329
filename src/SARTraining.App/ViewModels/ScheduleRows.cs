/*
 * Row types for scheduling views. ScheduleOwner and AvailabilityBoardRow are read-only display
 * records. DutyRow wraps a DutyShift as an editable observable row, resolving its member from a
 * supplied list and converting back with ToShift.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public class ScheduleOwner
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public string OwnerType { get; init; } = "Member";
    /// <summary>
    /// Name "Team A" with OwnerType "Team" gives "Team A · Team".
    /// </summary>
    public string Label => Name + " · " + OwnerType;
}

public class AvailabilityBoardRow
{
    public string Name { get; init; } = string.Empty;
    public string OwnerType { get; init; } = string.Empty;
    public string StatusLabel { get; init; } = string.Empty;
    public string Note { get; init; } = string.Empty;
    public bool IsAvailable { get; init; }
}

public partial class DutyRow : ObservableObject
{
    public Guid Id { get; }

    public DutyRow(DutyShift shift, IEnumerable<Member> members)
    {
        Id = shift.Id;
        _role = shift.Role;
        _startDate = shift.StartDate;
        _endDate = shift.EndDate;
        _notes = shift.Notes;
        // Matches by Id, and the null-conditional skips null entries. An unmatched or null
        // MemberId leaves Member null, so ToShift then writes a null MemberId.
        _member = shift.MemberId is Guid id ? members.FirstOrDefault(m => m?.Id == id) : null;
    }

    /// <summary>
    /// Only Role and Notes are trimmed; the dates pass through unchanged.
    /// </summary>
    public DutyShift ToShift() => new()
    {
        Id = Id,
        Role = Role.Trim(),
        StartDate = StartDate,
        EndDate = EndDate,
        MemberId = Member?.Id,
        Notes = Notes.Trim()
    };

    [ObservableProperty] private string _role;
    [ObservableProperty] private DateTime _startDate;
    [ObservableProperty] private DateTime _endDate;
    [ObservableProperty] private Member? _member;
    [ObservableProperty] private string _notes;
}
