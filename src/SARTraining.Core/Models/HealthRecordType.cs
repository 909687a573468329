/*
 * Kinds of animal health records. Vaccination carries the DataAnnotations display name "Shot" and
 * Dental carries "Dental Work"; the other members have no display name.
 */
using System.ComponentModel.DataAnnotations;

namespace SARTraining.Core.Models;

public enum HealthRecordType
{
    [Display(Name = "Shot")] Vaccination,
    Exam,
    Injury,
    Medication,
    Farrier,
    Other,
    Treatment,
    Weight,
    [Display(Name = "Dental Work")] Dental
}
