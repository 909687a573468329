/*
 * Course difficulty tiers; Fundamentals is value 0 and the default.
 */
namespace SARTraining.Core.Models;

public enum CourseLevel
{
    Fundamentals,
    Intermediate,
    Advanced,
    Instructor
}
