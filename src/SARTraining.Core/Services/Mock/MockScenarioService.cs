/*
 * Read-only scenario lookups over the shared store: the full list as held, or the first scenario
 * with a matching id, else null.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

public class MockScenarioService : IScenarioService
{
    private MockDataStore _store;

    public MockScenarioService(MockDataStore store)
    {
        _store = store;
    }

    public IReadOnlyList<Scenario> GetScenarios() => _store.Scenarios;

    public Scenario? GetScenario(Guid id) => _store.Scenarios.FirstOrDefault(s => s.Id == id);
}
