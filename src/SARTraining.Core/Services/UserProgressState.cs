/*
 * Immutable value record of four integer progress counters, compared by value.
 */
namespace SARTraining.Core.Services;

public record UserProgressState(int ExperiencePoints, int Level, int StreakDays, int WeeklyCompletedMinutes);
