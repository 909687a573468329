/*
 * Models a quiz question and its answer options; each gets a new Guid unless one is set at init.
 */
using System.Linq;

namespace SARTraining.Core.Models;

public class QuizQuestion
{
    public Guid Id { get; init; } = Guid.NewGuid();

    public string Prompt { get; set; } = string.Empty;

    public List<QuizOption> Options { get; set; } = new();

    public string Explanation { get; set; } = string.Empty;

    /// <summary>
    /// The first option flagged correct, or null when none is; any later flagged options are
    /// ignored.
    /// </summary>
    public QuizOption? CorrectOption => Options.FirstOrDefault(o => o.IsCorrect);
}

public class QuizOption
{
    public Guid Id { get; init; } = Guid.NewGuid();

    public string Text { get; set; } = string.Empty;

    public bool IsCorrect { get; set; }
}
