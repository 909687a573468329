/*
 * Storage contract for radio channels: whole-list reads with no id lookup, one Upsert for new or
 * changed channels.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Persistence boundary for radio channels.</summary>
public interface IRadioChannelRepository
{
    IReadOnlyList<RadioChannel> GetAll();
    void Upsert(RadioChannel channel);
    void Delete(Guid id);
    int Count();
}
