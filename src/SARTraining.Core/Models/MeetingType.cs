/*
 * Meeting categories for records; Business is value 0 and the default.
 */
namespace SARTraining.Core.Models;

public enum MeetingType
{
    Business,
    Board,
    Training,
    Committee,
    Officer,
    Other
}
