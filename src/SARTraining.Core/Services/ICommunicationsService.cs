/*
 * Radio inventory and channel list behind one service. Radios are archived by id, while channels
 * are deleted by id. The CreateNew methods supply fresh objects that are then passed to Save or
 * SaveChannel.
 */
namespace SARTraining.Core.Services;

public interface ICommunicationsService
{
    IReadOnlyList<Radio> GetRadios();
    Radio? GetRadio(Guid id);
    void Save(Radio radio);
    void Archive(Guid id);
    Radio CreateNew();

    /// <summary>Radios flagged as needing attention.</summary>
    IReadOnlyList<Radio> NeedingAttention();

    IReadOnlyList<RadioChannel> GetChannels();
    void SaveChannel(RadioChannel channel);
    void DeleteChannel(Guid id);
    RadioChannel CreateNewChannel();
}
