namespace SARTraining.Core.Models;

/// <summary>A recognition given to a member.</summary>
public class Award
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid MemberId { get; set; }

    /// <summary>Member's name, resolved on read (runtime only).</summary>
    public string? MemberName { get; set; }
    public string Title { get; set; } = string.Empty;
    public DateTime Date { get; set; } = DateTime.Today;
    public string Category { get; set; } = string.Empty;
    public string Notes { get; set; } = string.Empty;
}
