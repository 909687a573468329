using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for the per-incident mission-planning record.</summary>
public interface IIncidentPlanRepository
{
    /// <summary>
    /// Returns null when the incident has no plan; an incident has at most one plan.
    /// </summary>
    IncidentPlan? GetForIncident(Guid incidentId);
    void Upsert(IncidentPlan plan);
    /// <summary>
    /// Deletes by incident id, not plan id, because each incident has one plan.
    /// </summary>
    public void Delete(Guid incidentId);
    int Count();
}
