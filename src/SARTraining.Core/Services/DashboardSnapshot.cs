/*
 * Holds one user's dashboard values, set only at creation through init-only properties, with the
 * user and every list defaulting to empty instances instead of null.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public class DashboardSnapshot
{
    public User User { get; init; } = new();
    /// <summary>
    /// These four are nullable and are left null unless the initializer sets them, so readers must
    /// check them.
    /// </summary>
    public Course? CurrentCourse { get; init; }
    public Enrollment? CurrentEnrollment { get; init; }
    public Lesson? NextLesson { get; init; }
    public int MinutesRemaining { get; init; }
    public double OverallProgress { get; init; }
    public IReadOnlyList<Certification> UpcomingCertifications { get; init; } = new List<Certification>();
    public IReadOnlyList<Achievement> RecentAchievements { get; init; } = new List<Achievement>();
    public IReadOnlyList<ActivityItem> RecentlyViewed { get; init; } = new List<ActivityItem>();
}
