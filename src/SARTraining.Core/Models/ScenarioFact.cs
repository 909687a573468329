namespace SARTraining.Core.Models;

/// <summary>A labelled fact shown on a scenario's incident card, e.g. "Weather: 4°C, rain".</summary>
public class ScenarioFact
{
    public string Label { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public string Glyph { get; set; } = string.Empty;
}
