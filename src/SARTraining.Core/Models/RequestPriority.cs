/*
 * Resource request urgency levels; Routine is value 0 and the default.
 */
namespace SARTraining.Core.Models;

public enum RequestPriority
{
    Routine,
    Priority,
    Urgent
}
