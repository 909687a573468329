/*
 * Declares one builder per ICS form, each taking only an incident id, plus AvailableForms, which
 * returns the form kinds offered for that incident.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Builds the NIMS ICS forms for an incident.
/// </summary>
public interface IIcsFormService
{
    IReadOnlyList<IcsFormKind> AvailableForms(Guid incidentId);
    Ics201Form Build201(Guid incidentId);
    Ics202Form Build202(Guid incidentId);
    Ics203Form Build203(Guid incidentId);
    Ics204Form Build204(Guid incidentId);
    Ics205Form Build205(Guid incidentId);
    Ics211Form Build211(Guid incidentId);
    Ics214Form Build214(Guid incidentId);
    Ics220Form Build220(Guid incidentId);
}
