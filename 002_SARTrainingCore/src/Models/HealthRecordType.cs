namespace SARTraining.Core.Models;

public enum HealthRecordType
{
    /// <summary>
    /// Farrier entries only apply to equine records.
    /// </summary>
    Vaccination,
    Exam,
    Injury,
    Medication,
    Farrier,
    Other
}
