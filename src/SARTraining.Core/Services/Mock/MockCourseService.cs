/*
 * Tracks a user's course enrollments in the shared store and applies the side effects of finishing
 * lessons. GetOrCreate supplies the enrollment for both StartOrResume and MarkLessonCompleted.
 * MarkLessonCompleted recomputes progress and the next lesson, saves the enrollment, then awards
 * XP and level only on a lesson's first completion, and issues the course's certification once the
 * course is complete. Recommendations exclude every enrolled course and favour the current user's
 * role.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

public class MockCourseService : ICourseService
{
    private MockDataStore _store;
    /// <summary>
    /// Level is XP / 500 + 1, so five first completions (500 XP) reach level 2, while 499 XP stays
    /// at level 1.
    /// </summary>
    private const int XpPerLesson = 100;

    public MockCourseService(MockDataStore store)
    {
        _store = store;
    }

    public IReadOnlyList<Course> GetAllCourses() => _store.Courses;

    public Course? GetCourse(Guid courseId) => _store.Courses.FirstOrDefault(c => c.Id == courseId);

    public IReadOnlyList<Enrollment> GetEnrollments(Guid userId) =>
        _store.Enrollments.Where(e => e.UserId == userId).ToList();

    public Enrollment? GetEnrollment(Guid userId, Guid courseId) =>
        _store.Enrollments.FirstOrDefault(e => e.UserId == userId && e.CourseId == courseId);

    /// <summary>
    /// Drops any course with an enrollment of any status. Sorting by the role test descending puts
    /// matching courses first, then lower Level first. The role comes from the store's current
    /// user.
    /// </summary>
    public IReadOnlyList<Course> GetRecommendedCourses(Guid userId)
    {
        var enrolledIds = _store.Enrollments.Where(e => e.UserId == userId)
            .Select(e => e.CourseId).ToHashSet();

        var role = _store.CurrentUser.PrimaryRole;
        return _store.Courses
            .Where(c => !enrolledIds.Contains(c.Id))
            .OrderByDescending(c => c.TargetRoles.Contains(role))
            .ThenBy(c => c.Level)
            .ToList();
    }

    public Enrollment StartOrResume(Guid userId, Guid courseId, Guid lessonId)
    {
        var enrollment = GetOrCreate(userId, courseId);
        enrollment.CurrentLessonId = lessonId;
        enrollment.LastAccessed = DateTime.Now;
        // Enrollments made by GetOrCreate already start as InProgress, so this only changes stored
        // NotStarted ones.
        if (enrollment.Status == ProgressStatus.NotStarted)
            enrollment.Status = ProgressStatus.InProgress;
        _store.SaveEnrollment(enrollment);
        return enrollment;
    }

    public Enrollment MarkLessonCompleted(Guid userId, Guid courseId, Guid lessonId)
    {
        var enrollment = GetOrCreate(userId, courseId);
        // Add reports whether the id was new, and that result gates the XP award below.
        var firstCompletion = enrollment.CompletedLessonIds.Add(lessonId);
        enrollment.LastAccessed = DateTime.Now;

        var course = GetCourse(courseId);
        var total = course?.LessonCount ?? 0;
        // For example, 3 of 4 lessons gives 0.75 and InProgress. An unknown course or one with no
        // lessons gives 0.
        enrollment.Progress = total == 0 ? 0 : (double)enrollment.CompletedLessonIds.Count / total;
        enrollment.Status = enrollment.Progress >= 1 ? ProgressStatus.Completed : ProgressStatus.InProgress;

        // Picks the lowest-Order lesson not yet done. When every lesson is done, the
        // just-completed lesson stays current.
        var next = course?.Lessons.OrderBy(l => l.Order)
            .FirstOrDefault(l => !enrollment.CompletedLessonIds.Contains(l.Id));
        enrollment.CurrentLessonId = next?.Id ?? lessonId;

        _store.SaveEnrollment(enrollment);

        // Profile state mutates only on first completion so replays can't farm XP.
        if (firstCompletion)
        {
            _store.CurrentUser.ExperiencePoints += XpPerLesson;
            _store.CurrentUser.Level = _store.CurrentUser.ExperiencePoints / 500 + 1;
            _store.SaveUserState();
        }

        if (enrollment.Status == ProgressStatus.Completed)
        {
            var certName = course?.GrantsCertification;
            // Name matching across the store's whole list issues each certification once, valid
            // for two years.
            if (certName is not null &&
                _store.Certifications.All(c => c.Name != certName))
            {
                var cert = new Certification
                {
                    Name = certName,
                    IssuingBody = _store.CurrentUser.OrganizationName,
                    IssuedOn = DateTime.Today,
                    ExpiresOn = DateTime.Today.AddYears(2),
                    CertificateId = MakeCertificateId(certName)
                };
                _store.Certifications.Add(cert);
                _store.SaveCertification(cert);
            }
        }

        return enrollment;
    }

    /// <summary>
    /// Takes the first three letters or digits, uppercased, so "Wilderness First Aid" gives "WIL-"
    /// plus the year and four hex characters. A name with none falls back to "SAR".
    /// </summary>
    private static string MakeCertificateId(string certName)
    {
        var prefix = new string(certName.Where(char.IsLetterOrDigit).Take(3).ToArray()).ToUpperInvariant();
        if (prefix.Length == 0)
        {
            prefix = "SAR";
        }
        return $"{prefix}-{DateTime.Now:yyyy}-{Guid.NewGuid().ToString("N")[..4].ToUpperInvariant()}";
    }

    /// <summary>
    /// A new enrollment is added to the in-memory list and saved at once. Callers change it and
    /// save again.
    /// </summary>
    private Enrollment GetOrCreate(Guid userId, Guid courseId)
    {
        var enrollment = _store.Enrollments.FirstOrDefault(e => e.UserId == userId && e.CourseId == courseId);
        if (enrollment is null)
        {
            enrollment = new Enrollment
            {
                UserId = userId,
                CourseId = courseId,
                Status = ProgressStatus.InProgress,
                LastAccessed = DateTime.Now
            };
            _store.Enrollments.Add(enrollment);
            _store.SaveEnrollment(enrollment);
        }
        return enrollment;
    }
}
