using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Operational periods and resource assignments for one incident — the planning
/// backbone behind the ICS forms.
/// </summary>
public interface IMissionPlanningService
{
    /// <summary>
    /// Returns a plan for any incident; use HasPlan first to tell whether one has been saved.
    /// </summary>
    IncidentPlan GetPlan(Guid incidentId);
    bool HasPlan(Guid incidentId);
    void SavePlan(IncidentPlan plan);
    void DeletePlan(Guid incidentId);
    /// <summary>Adds a new operational period to the plan.</summary>
    OperationalPeriod AddPeriod(IncidentPlan plan);
    /// <summary>Resources available for a plan's assignments.</summary>
    IReadOnlyList<AssignedResource> AvailableResources(Guid incidentId);
}
