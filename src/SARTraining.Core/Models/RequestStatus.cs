/*
 * Resource request lifecycle from Requested to Filled, Cancelled or Unfilled.
 */
namespace SARTraining.Core.Models;

public enum RequestStatus
{
    Requested,
    Ordered,
    EnRoute,
    OnScene,
    Filled,
    Cancelled,
    Unfilled
}
