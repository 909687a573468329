using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Q&A-style keyword search across courses, knowledge articles, and scenarios.</summary>
public interface ISearchService
{
    /// <summary>
    /// perTypeLimit caps the results for each content type, 8 by default.
    /// </summary>
    IReadOnlyList<SearchResult> Search(string query, int perTypeLimit = 8);
}
