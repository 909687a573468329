namespace SARTraining.App.Services;

/// <summary>Exports a resource request to disk.</summary>
public interface IResourceRequestExporter
{
    /// <summary>
    /// The request is looked up by id; path is the output file location.
    /// </summary>
    void Export(Guid requestId, string path);
}
