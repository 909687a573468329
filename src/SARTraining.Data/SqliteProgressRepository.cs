/*
 * Persists per-user learning progress: course enrollments, a single progress-state row per user,
 * and certifications. Every call opens and disposes its own context. Saves are upserts keyed on
 * user plus course, on user, or on user plus certificate id. Each save finds the row, adds a new
 * one when it is absent, then copies every field either way. An enrollment's completed-lesson set
 * is flattened to a comma-joined string on save and parsed back in Map.
 */
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteProgressRepository(string dbPath) : IProgressRepository
{
    private readonly string _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Enrollment> LoadEnrollments(Guid userId)
    {
        using var db = Create();
        // The first ToList pulls the rows so that Map, including its Guid.Parse calls, runs in
        // memory rather than being translated into the query.
        return db.Enrollments
            .Where(e => e.UserId == userId)
            .ToList()
            .Select(Map)
            .ToList();
    }

    public void SaveEnrollment(Enrollment e)
    {
        using var db = Create();
        var ent = db.Enrollments.FirstOrDefault(x => x.UserId == e.UserId && x.CourseId == e.CourseId);
        if (ent is null)
        {
            // A new row gets only its key fields here. The shared assignments below fill the rest,
            // so insert and update go through the same code.
            ent = new EnrollmentEntity { UserId = e.UserId, CourseId = e.CourseId };
            db.Enrollments.Add(ent);
        }
        // Status is stored as the enum's integer and cast back in Map, so reordering
        // ProgressStatus members would change what stored rows mean.
        ent.Status = (int)e.Status;
        ent.Progress = e.Progress;
        ent.CurrentLessonId = e.CurrentLessonId;
        ent.LastAccessed = e.LastAccessed;
        // Example: two lesson ids are stored as "idA,idB". An empty set is stored as "", which Map
        // turns back into an empty set.
        ent.CompletedLessonIds = string.Join(",", e.CompletedLessonIds);
        db.SaveChanges();
    }

    public UserProgressState? LoadUserState(Guid userId)
    {
        using var db = Create();
        var row = db.UserStates.FirstOrDefault(x => x.UserId == userId);
        // Returns null when no state row has been saved for the user, leaving any default to the
        // caller.
        return row is null ? null : new UserProgressState(row.ExperiencePoints, row.Level, row.StreakDays, row.WeeklyCompletedMinutes);
    }

    public void SaveUserState(Guid userId, UserProgressState state)
    {
        using var db = Create();
        var row = db.UserStates.FirstOrDefault(x => x.UserId == userId);
        if (row is null)
        {
            row = new UserStateEntity { UserId = userId };
            db.UserStates.Add(row);
        }
        row.ExperiencePoints = state.ExperiencePoints;
        row.Level = state.Level;
        row.StreakDays = state.StreakDays;
        row.WeeklyCompletedMinutes = state.WeeklyCompletedMinutes;
        db.SaveChanges();
    }

    public IReadOnlyList<Certification> LoadCertifications(Guid userId)
    {
        using var db = Create();
        return db.Certifications
            .Where(c => c.UserId == userId)
            .ToList()
            .Select(c => new Certification
            {
                Name = c.Name,
                IssuingBody = c.IssuingBody,
                CertificateId = c.CertificateId,
                IssuedOn = c.IssuedOn,
                ExpiresOn = c.ExpiresOn
            })
            .ToList();
    }

    public void SaveCertification(Guid userId, Certification cert)
    {
        using var db = Create();
        // Certifications match on user and CertificateId. Saving again with the same id overwrites
        // name, issuer and dates instead of adding a second row.
        var row = db.Certifications.FirstOrDefault(c => c.UserId == userId && c.CertificateId == cert.CertificateId);
        if (row is null)
        {
            row = new CertificationEntity { UserId = userId, CertificateId = cert.CertificateId };
            db.Certifications.Add(row);
        }
        row.Name = cert.Name;
        row.IssuingBody = cert.IssuingBody;
        row.IssuedOn = cert.IssuedOn;
        row.ExpiresOn = cert.ExpiresOn;
        db.SaveChanges();
    }

    /// <summary>
    /// RemoveEmptyEntries drops blanks left by doubled or trailing commas, while Guid.Parse throws
    /// on any segment that is not a valid Guid.
    /// </summary>
    private static Enrollment Map(EnrollmentEntity e) => new()
    {
        UserId = e.UserId,
        CourseId = e.CourseId,
        Status = (ProgressStatus)e.Status,
        Progress = e.Progress,
        CurrentLessonId = e.CurrentLessonId,
        LastAccessed = e.LastAccessed,
        CompletedLessonIds = string.IsNullOrEmpty(e.CompletedLessonIds)
            ? new HashSet<Guid>()
            : e.CompletedLessonIds.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToHashSet()
    };
}
