/*
 * Course catalog persistence that loads and saves the whole list at once.
 */
namespace SARTraining.Core.Services;

/// <summary>Abstraction over course-catalog persistence.</summary>
public interface IContentRepository
{
    List<Course> LoadCatalog();
    void SaveCatalog(IEnumerable<Course> courses);
}
