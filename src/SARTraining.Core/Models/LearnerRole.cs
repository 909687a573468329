namespace SARTraining.Core.Models;

/// <summary>Specialty tracks that let members focus their dashboard and recommendations.</summary>
public enum LearnerRole
{
    /// <summary>
    /// A member picks one track to tailor recommendations.
    /// </summary>
    FieldSearcher,
    K9Handler,
    IncidentCommander,
    Medic,
    DroneOperator,
    SearchManager,
    Communications
}
