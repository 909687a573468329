/*
 * Lesson or course progress; NotStarted is value 0 and the default.
 */
namespace SARTraining.Core.Models;

public enum ProgressStatus
{
    NotStarted,
    InProgress,
    Completed
}
