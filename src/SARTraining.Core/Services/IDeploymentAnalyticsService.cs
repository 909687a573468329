namespace SARTraining.Core.Services;

public interface IDeploymentAnalyticsService
{
    /// <summary>
    /// <paramref name="periodLabel"/> is optional: callers without a named period pass nothing.
    /// </summary>
    DeploymentAnalytics Build(DateTime fromDate, DateTime toDate, string? periodLabel = null);
}
