namespace SARTraining.Core.Models;

/// <summary>One answer to a scenario's question, with the feedback shown once it is chosen.</summary>
public class ScenarioChoice
{
    public string Label { get; set; } = string.Empty;
    public bool IsRecommended { get; set; }
    public string Feedback { get; set; } = string.Empty;
}
