namespace SARTraining.Core.Models;

/// <summary>Instructional format of a lesson section.</summary>
public enum SectionKind
{
    /// <summary>
    /// Declaration order matches the order of the standard lesson layout.
    /// </summary>
    Introduction,
    LearningObjectives,
    Video,
    Reading,
    InteractiveGraphic,
    KnowledgeCheck,
    ScenarioExercise,
    Summary,
    Quiz,
    DownloadResources
}
