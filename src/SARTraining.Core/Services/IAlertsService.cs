namespace SARTraining.Core.Services;

public interface IAlertsService
{
    /// <summary>
    /// Returns every alert, resolved or not.
    /// </summary>
    IReadOnlyList<Alert> GetAlerts();

    /// <summary>Count of unresolved critical and warning alerts — drives the home-screen indicator.</summary>
    int ActionableCount();
}
