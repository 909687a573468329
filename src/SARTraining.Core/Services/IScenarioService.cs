/*
 * Read access to scenarios: the full list, or one by id, possibly null.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

public interface IScenarioService
{
    IReadOnlyList<Scenario> GetScenarios();
    Scenario? GetScenario(Guid id);
}
