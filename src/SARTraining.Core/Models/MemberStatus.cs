/*
 * Membership standing; Active is value 0, so new values default there.
 */
namespace SARTraining.Core.Models;

public enum MemberStatus
{
    Active,
    Probationary,
    Inactive,
    Retired
}
