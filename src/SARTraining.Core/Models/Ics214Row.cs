/*
 * Immutable record for one Ics214 row, holding time and activity as plain strings.
 */
namespace SARTraining.Core.Models;

public record Ics214Row(string Time, string Activity);
