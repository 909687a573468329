/*
 * Dues payment state per member; Unpaid is value 0 and default.
 */
namespace SARTraining.Core.Models;

public enum DuesStatus
{
    Unpaid,
    Paid,
    Waived
}
