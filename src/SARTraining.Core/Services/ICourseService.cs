/*
 * Course catalog lookups plus per-user enrollment tracking. StartOrResume and MarkLessonCompleted
 * both take user, course and lesson ids and return the resulting Enrollment.
 */
namespace SARTraining.Core.Services;

public interface ICourseService
{
    IReadOnlyList<Course> GetAllCourses();
    Course? GetCourse(Guid courseId);
    IReadOnlyList<Enrollment> GetEnrollments(Guid userId);
    Enrollment? GetEnrollment(Guid userId, Guid courseId);
    IReadOnlyList<Course> GetRecommendedCourses(Guid userId);
    Enrollment StartOrResume(Guid userId, Guid courseId, Guid lessonId);
    Enrollment MarkLessonCompleted(Guid userId, Guid courseId, Guid lessonId);
}
