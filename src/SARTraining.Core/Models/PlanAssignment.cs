using System;
using System.Collections.Generic;

namespace SARTraining.Core.Models;

/// <summary>One roster member assigned to a particular team/assignment, with their specific role.</summary>
public class AssignedResource
{
    /// <summary>
    /// Holds only the id; MemberName has to be filled in again after every load.
    /// </summary>
    public Guid MemberId { get; set; }

    // Display-only name, never persisted.
    [System.Text.Json.Serialization.JsonIgnore]
    public string MemberName { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
}

/// <summary>A named team/assignment within a period (ICS 204 Assignment List) — who leads it, where it's working, and which roster members are on it.</summary>
public class PlanAssignment
{
    /// <summary>
    /// Settable so deserialization keeps the stored id instead of generating a new one.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    public string Supervisor { get; set; } = string.Empty;
    public string Assignment { get; set; } = string.Empty;
    public string Area { get; set; } = string.Empty;
    public AssignmentStatus Status { get; set; }
    public List<AssignedResource> Resources { get; set; } = new();

    /// <summary>
    /// Computed properties are left out of JSON so they never go stale on disk or fail to
    /// deserialize.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public int ResourceCount => Resources.Count;
    [System.Text.Json.Serialization.JsonIgnore]
    public string DisplayName => string.IsNullOrWhiteSpace(Name) ? "Unnamed team" : Name;
}
