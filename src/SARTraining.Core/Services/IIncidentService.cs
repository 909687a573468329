using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Service over incidents, including numbering and reports over a date range.
/// </summary>
public interface IIncidentService
{
    IReadOnlyList<Incident> GetIncidents();
    Incident? GetIncident(Guid id);
    void Save(Incident incident);
    void Archive(Guid id);
    Incident CreateNew();
    /// <summary>Suggested number for a new incident.</summary>
    string NextNumber();
    /// <summary>Incident report over a date range.</summary>
    IncidentReport BuildReport(DateTime fromDate, DateTime toDate);
}
