using System;
using System.Collections.Generic;
using System.Linq;

namespace SARTraining.Core.Models;

/// <summary>One clear, measurable intent line inside an operational period's plan.</summary>
public class PlanObjective
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// A discrete operational period (NIMS/ICS) — a numbered time bracket with its measurable
/// objectives and named team assignments. Assignments reference roster members by
/// <see cref="Guid"/> only; <see cref="OperationalPeriod"/> itself knows nothing about whether
/// that id still exists.
/// </summary>
public class OperationalPeriod
{
    public Guid Id { get; set; } = Guid.NewGuid();
    /// <summary>
    /// Shown as "OP {Number}"; uniqueness among periods is not enforced here.
    /// </summary>
    public int Number { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public string SafetyMessage { get; set; } = string.Empty;
    public string CommsSummary { get; set; } = string.Empty;
    public List<PlanObjective> Objectives { get; set; } = new();
    public List<PlanAssignment> Assignments { get; set; } = new();

    [System.Text.Json.Serialization.JsonIgnore]
    public string Label => $"OP {Number}";
    [System.Text.Json.Serialization.JsonIgnore]
    public string Window => $"{Start:MM/dd HHmm} – {End:MM/dd HHmm}";
    [System.Text.Json.Serialization.JsonIgnore]
    public int ObjectiveCount => Objectives.Count;
    [System.Text.Json.Serialization.JsonIgnore]
    public int AssignmentCount => Assignments.Count;
    /// <summary>
    /// Counts one entry per assignment slot, so a member placed on two teams is counted twice.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public int AssignedResourceCount => Assignments.Sum(a => a.Resources.Count);
    [System.Text.Json.Serialization.JsonIgnore]
    public bool IsActiveNow => DateTime.Now >= Start && DateTime.Now <= End;
}
