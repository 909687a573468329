namespace SARTraining.Core.Models;

/// <summary>The learner using the e-learning side, with their progress figures.</summary>
public class User
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public LearnerRole PrimaryRole { get; set; }
    public string OrganizationName { get; set; } = string.Empty;
    public bool IsAdministrator { get; set; }
    public int ExperiencePoints { get; set; }
    public int Level { get; set; }
    public int StreakDays { get; set; }
    public int WeeklyGoalMinutes { get; set; }
    public int WeeklyCompletedMinutes { get; set; }

    public string FullName => (FirstName + " " + LastName).Trim();

    /// <summary>First letters of the first and last names, upper-cased; empty parts are skipped.</summary>
    public string Initials =>
        string.Concat(new[] { FirstName, LastName }.Where(p => p.Length > 0).Select(p => char.ToUpperInvariant(p[0])));
}
