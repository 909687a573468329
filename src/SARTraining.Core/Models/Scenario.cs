namespace SARTraining.Core.Models;

/// <summary>
/// A single decision point in the scenario walkthrough.
/// </summary>
public class Scenario
{
    /// <summary>
    /// Course level this drill belongs to; together with Title, Situation, Question and Choices it
    /// makes up one decision point.
    /// </summary>
    public CourseLevel Level { get; set; }

    public Guid Id { get; init; } = Guid.NewGuid();

    public string Title { get; set; } = string.Empty;

    /// <summary>Intro line shown above the incident card before the call begins.</summary>
    public string Hook { get; set; } = string.Empty;

    /// <summary>
    /// Incident narrative the member reads before answering the question.
    /// </summary>
    public string Situation { get; set; } = string.Empty;

    /// <summary>Optional structured facts shown below the situation.</summary>
    public List<ScenarioFact> Facts { get; set; } = new();

    public string Question { get; set; } = string.Empty;

    /// <summary>
    /// Answer options for the question; an empty list leaves the decision point with nothing to
    /// pick.
    /// </summary>
    public List<ScenarioChoice> Choices { get; set; } = new();

    /// <summary>
    /// Rough time to work through the drill, in minutes; defaults to 10.
    /// </summary>
    public int EstimatedMinutes { get; set; } = 10;

    /// <summary>Single emoji or one-char icon for the incident card header.</summary>
    public string Glyph { get; set; } = "🧭";

    /// <summary>Accent color hex for the incident card, e.g. "#F2711C".</summary>
    public string AccentColor { get; set; } = "#F2711C";
}
