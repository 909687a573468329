namespace SARTraining.Core.Models;

/// <summary>A mission or callout the animal worked.</summary>
public class AnimalDeployment
{
    public DateTime Date { get; set; } = DateTime.Today;
    public string Summary { get; set; } = string.Empty;
    public double Hours { get; set; }
    public string Notes { get; set; } = string.Empty;
}
