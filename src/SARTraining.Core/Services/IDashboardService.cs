/*
 * Builds a dashboard snapshot for one user, looked up by id.
 */
namespace SARTraining.Core.Services;

public interface IDashboardService
{
    DashboardSnapshot GetDashboard(Guid userId);
}
