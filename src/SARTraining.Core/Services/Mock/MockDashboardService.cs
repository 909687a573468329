/*
 * Builds the dashboard snapshot from the shared store plus the course service. It chooses the most
 * recently accessed in-progress enrollment as current, then derives that course's next lesson and
 * remaining minutes. It also averages progress over all of the user's enrollments and attaches
 * sorted certification, achievement and recently-viewed lists.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

public class MockDashboardService : IDashboardService
{
    private MockDataStore _store;
    private ICourseService _courses;

    public MockDashboardService(MockDataStore store, ICourseService courses)
    {
        _store = store;
        _courses = courses;
    }

    public DashboardSnapshot GetDashboard(Guid userId)
    {
        var user = _store.CurrentUser;
        var enrollments = _store.Enrollments.Where(e => e.UserId == userId).ToList();

        var current = enrollments
            .Where(e => e.Status == ProgressStatus.InProgress)
            .OrderByDescending(e => e.LastAccessed)
            .FirstOrDefault();
        var currentCourse = current is null ? null : _courses.GetCourse(current.CourseId);

        // A stored lesson id that no longer matches any lesson yields null. No stored id falls
        // back to the first lesson in list order.
        var nextLesson = currentCourse is null || current is null ? null :
            current.CurrentLessonId is { } lessonId
                ? currentCourse.Lessons.FirstOrDefault(l => l.Id == lessonId)
                : currentCourse.Lessons.FirstOrDefault();

        // This sums EstimatedMinutes of unfinished lessons. For example, lessons of 20, 30 and 40
        // minutes with the 20 done give 70.
        var minutesRemaining = currentCourse is null || current is null ? 0 :
            currentCourse.Lessons.Where(l => !current.CompletedLessonIds.Contains(l.Id))
                .Sum(l => l.EstimatedMinutes);

        // An unweighted mean of each enrollment's Progress, so 1.0 and 0.5 give 0.75. No
        // enrollments gives 0.
        var overall = enrollments.Count == 0 ? 0 : enrollments.Average(e => e.Progress);

        return new DashboardSnapshot
        {
            User = user,
            CurrentCourse = currentCourse,
            CurrentEnrollment = current,
            NextLesson = nextLesson,
            MinutesRemaining = minutesRemaining,
            OverallProgress = overall,
            UpcomingCertifications = _store.Certifications
                .Where(c => c.Status != CertificationStatus.Expired)
                .OrderBy(c => c.ExpiresOn).ToList(),
            RecentAchievements = _store.Achievements
                .OrderByDescending(a => a.EarnedOn).Take(4).ToList(),
            RecentlyViewed = _store.RecentlyViewed
                .OrderByDescending(a => a.ViewedAt).ToList()
        };
    }
}
