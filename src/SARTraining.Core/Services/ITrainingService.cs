using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
/// Training sessions, plus the editable <see cref="TrainingCode"/> list behind
/// every code picker in the tool.
/// </summary>
public interface ITrainingService
{
    /// <summary>
    /// GetUpcoming and GetCompleted return subsets of the sessions.
    /// </summary>
    IReadOnlyList<TrainingSession> GetSessions();
    IReadOnlyList<TrainingSession> GetUpcoming();
    IReadOnlyList<TrainingSession> GetCompleted();
    TrainingSession? GetSession(Guid id);
    void Save(TrainingSession session);
    void Archive(Guid id);
    /// <summary>A fresh, unsaved session with defaults.</summary>
    TrainingSession CreateNew();
    /// <summary>Distinct non-empty categories already in use, for the editor's combo box.</summary>
    IReadOnlyList<string> KnownCategories();
    /// <summary>Known code strings, for the editor's combo box.</summary>
    IReadOnlyList<string> KnownCodes();
    /// <summary>The editable training-code list — see <see cref="TrainingCode"/>.</summary>
    IReadOnlyList<TrainingCode> GetCodes(bool includeRetired = false);
    /// <summary>
    /// Saves a training code.
    /// </summary>
    void SaveCode(TrainingCode code);
    /// <summary>Over a date range — see <see cref="TrainingReport"/>.</summary>
    TrainingReport BuildReport(DateTime fromDate, DateTime toDate);
}
