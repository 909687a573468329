namespace SARTraining.Core.Models;

/// <summary>A milestone the learner earned, with the experience points it awarded.</summary>
public class Achievement
{
    public string Title { get; set; } = string.Empty;

    /// <summary>Single emoji shown beside the title.</summary>
    public string Glyph { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public DateTime EarnedOn { get; set; }
    public int ExperienceAwarded { get; set; }
}
