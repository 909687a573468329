/*
 * Incident lifecycle states; Active is value 0, so default, not Draft.
 */
namespace SARTraining.Core.Models;

public enum IncidentStatus
{
    Active,
    Closed,
    Cancelled,
    Draft
}
