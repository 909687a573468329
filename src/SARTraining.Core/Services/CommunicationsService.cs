using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>
///   Concrete <see cref="ICommunicationsService"/>. Radios and channels are fully persisted
///   here via repositories; the service adds two things the
///   repository can't do on its own:
///   <list type="bullet">
///     <item>Name resolution — after loading radios, it walks them and stitches in the
///     linked member's name from <see cref="IMemberService"/>. This keeps join logic
///     out of the repository layer and out of the ViewModel.</item>
///     <item>Demo seeding — if a repository is empty when this service is constructed,
///     the class fills it with representative demo data.</item>
///   </list>
/// </summary>
public class CommunicationsService : ICommunicationsService
{
    private readonly IRadioRepository _radios;
    private readonly IRadioChannelRepository _channels;
    private readonly IMemberService _members;

    /// <summary>
    ///   If a repository is empty, seeds it with illustrative demo data.
    /// </summary>
    public CommunicationsService(
        IRadioRepository radios,
        IRadioChannelRepository channels,
        IMemberService members)
    {
        _radios = radios;
        _channels = channels;
        _members = members;

        // Each repository is checked and seeded on its own. An empty channel list is refilled even
        // when radios already exist, and the reverse.
        if (_radios.Count() == 0)
            foreach (var radio in DemoRadios())
                _radios.Add(radio);

        if (_channels.Count() == 0)
            foreach (var channel in DemoChannels())
                _channels.Upsert(channel);
    }

    #region ICommunicationsService — radios

    /// <summary>
    ///   Returns all active radios, sorted by label, with assigned-member names resolved
    ///   via <see cref="IMemberService"/>.
    /// </summary>
    public IReadOnlyList<Radio> GetRadios()
    {
        // Archived radios are excluded here. GetRadio below can still return an archived radio by
        // id.
        var radios = _radios.GetAll(includeArchived: false)
            .OrderBy(r => r.Label)
            .ToList();

        Resolve(radios);
        return radios;
    }

    /// <summary>
    ///   Looks up one radio by id. Returns null if not found.
    /// </summary>
    public Radio? GetRadio(Guid id)
    {
        var radio = _radios.GetById(id);
        // The single radio is wrapped in an array so it goes through the same name lookup as the
        // list methods.
        if (radio is not null) Resolve(new[] { radio });
        return radio;
    }

    /// <summary>Saves a new radio or updates an existing one (insert-or-update by id).</summary>
    public void Save(Radio radio)
    {
        // Add or Update is chosen by whether this id is already stored.
        if (_radios.GetById(radio.Id) is null) _radios.Add(radio);
        else _radios.Update(radio);
    }

    /// <summary>Soft-archives a radio so it stops appearing in normal list queries.</summary>
    public void Archive(Guid id) => _radios.Archive(id);

    /// <summary>Returns a new blank radio defaulting to <see cref="RadioStatus.InService"/>, ready for the edit form.</summary>
    public Radio CreateNew() => new() { Status = RadioStatus.InService };

    /// <summary>
    ///   Returns unarchived radios that need attention, resolved with member names.
    /// </summary>
    public IReadOnlyList<Radio> NeedingAttention()
    {
        var radios = _radios.GetAll(includeArchived: false)
            .Where(r => r.NeedsAttention)
            .OrderBy(r => r.Label)
            .ToList();

        Resolve(radios);
        return radios;
    }

    /// <summary>
    ///   Walks the given radios and fills in <see cref="Radio.AssignedToName"/> using
    ///   <see cref="IMemberService.GetMembers"/>. Skipped entirely when no radio in the
    ///   collection has an <see cref="Radio.AssignedToMemberId"/>, so the member list is
    ///   not fetched unnecessarily.
    /// </summary>
    private void Resolve(IReadOnlyList<Radio> radios)
    {
        // This also returns for an empty list, because All is true on no elements. In that case
        // GetMembers is never called.
        if (radios.All(r => r.AssignedToMemberId is null)) return;

        // ToDictionary throws if two members share an Id.
        var roster = _members.GetMembers().ToDictionary(m => m.Id, m => m.FullName);
        // A radio whose member id is missing from the roster gets a null name, replacing any
        // earlier value.
        foreach (var r in radios)
            r.AssignedToName = r.AssignedToMemberId is Guid id && roster.TryGetValue(id, out var name)
                ? name
                : null;
    }

    #endregion

    #region ICommunicationsService — channels

    /// <summary>Returns all programmed channels sorted by channel number.</summary>
    public IReadOnlyList<RadioChannel> GetChannels()
        => _channels.GetAll().OrderBy(c => c.Number).ToList();

    /// <summary>Saves a new channel or updates an existing one (insert-or-update by id).</summary>
    public void SaveChannel(RadioChannel channel) => _channels.Upsert(channel);

    /// <summary>Deletes a channel from the list by id.</summary>
    public void DeleteChannel(Guid id) => _channels.Delete(id);

    /// <summary>
    ///   Returns a new blank channel with the number one higher than the current highest
    ///   channel number, defaulting to <see cref="RadioMode.Analog"/> mode.
    /// </summary>
    public RadioChannel CreateNewChannel()
    {
        // DefaultIfEmpty(0) lets an empty list give channel 1 instead of Max throwing. Gaps are
        // not reused: numbers 1, 2 and 5 give 6.
        var next = _channels.GetAll().Select(c => c.Number).DefaultIfEmpty(0).Max() + 1;
        return new RadioChannel { Number = next, Mode = RadioMode.Analog };
    }

    #endregion

    #region Demo data

    /// <summary>
    ///   Yields a handful of illustrative <see cref="Radio"/> records covering a range of
    ///   battery/status/kind/assignment combinations. Uses live member IDs from
    ///   <see cref="IMemberService"/> where available so radios appear correctly assigned
    ///   on a fresh install that already has demo members seeded.
    /// </summary>
    private IEnumerable<Radio> DemoRadios()
    {
        // This runs when the constructor first enumerates this iterator, so members must already
        // be available at that point.
        var roster = _members.GetMembers();
        // This returns null when the roster has fewer than i + 1 members, which leaves that demo
        // radio unassigned.
        Guid? Member(int i) => roster.Count > i ? roster[i].Id : null;

        // The programming dates are relative to today, so the demo radios keep the same age on
        // every fresh install.
        yield return new Radio
        {
            Label = "HT-01", Kind = RadioKind.Handheld,
            Make = "Motorola", Model = "APX 6000", SerialNumber = "APX6K-00121",
            RadioId = "31021", CallSign = "SAR-11",
            Band = RadioBand.Trunked, Mode = RadioMode.P25,
            AssignedToMemberId = Member(0),
            BatteryType = "IMPRES 2 Li-ion", SpareBatteries = 2,
            Status = RadioStatus.InService,
            LastProgrammedOn = DateTime.Today.AddDays(-95),
            Notes = "Primary field team leader radio.",
        };
        // Programmed 400 days ago and flagged NeedsProgramming, this is the out-of-date case in
        // the demo set.
        yield return new Radio
        {
            Label = "HT-02", Kind = RadioKind.Handheld,
            Make = "Motorola", Model = "APX 6000", SerialNumber = "APX6K-00122",
            RadioId = "31022", CallSign = "SAR-12",
            Band = RadioBand.Trunked, Mode = RadioMode.P25,
            AssignedToMemberId = Member(1),
            BatteryType = "IMPRES 2 Li-ion", SpareBatteries = 1,
            Status = RadioStatus.NeedsProgramming,
            LastProgrammedOn = DateTime.Today.AddDays(-400),
            Notes = "Needs current codeplug — new interop channels.",
        };
        yield return new Radio
        {
            Label = "MB-01", Kind = RadioKind.Mobile,
            Make = "Kenwood", Model = "NX-5700", SerialNumber = "NX57-4410",
            RadioId = "31050", CallSign = "Rescue 1",
            Band = RadioBand.VHF, Mode = RadioMode.NXDN,
            AssignedUnit = "Rescue 1 (apparatus)",
            Status = RadioStatus.InService,
            LastProgrammedOn = DateTime.Today.AddDays(-60),
        };
        yield return new Radio
        {
            Label = "BASE", Kind = RadioKind.Base,
            Make = "Icom", Model = "IC-F5061", SerialNumber = "F5061-2201",
            CallSign = "Base",
            Band = RadioBand.VHF, Mode = RadioMode.Analog,
            AssignedUnit = "Command trailer",
            Status = RadioStatus.InService,
            BatteryType = "AC / 13.8V",
            Notes = "Command post base station.",
        };
        // This radio has no member, unit or call sign, and its status is InRepair.
        yield return new Radio
        {
            Label = "HT-07", Kind = RadioKind.Handheld,
            Make = "BaoFeng", Model = "UV-5R", SerialNumber = "UV5R-7781",
            Band = RadioBand.Dual, Mode = RadioMode.Analog,
            Status = RadioStatus.InRepair,
            BatteryType = "BL-5 Li-ion",
            Notes = "Intermittent TX — bench for antenna/PTT check.",
        };
    }

    /// <summary>
    ///   Yields a handful of illustrative <see cref="RadioChannel"/> records covering
    ///   analog and P25 modes, simplex, repeater, and interop/trunked configurations.
    /// </summary>
    private static IEnumerable<RadioChannel> DemoChannels()
    {
        yield return new RadioChannel
        {
            Number = 1, Name = "SAR CMD", Zone = "SAR",
            RxFrequency = "155.1600", TxFrequency = "155.1600",
            RxTone = "CSQ", TxTone = "127.3",
            Mode = RadioMode.Analog,
            Notes = "Primary command / simplex.",
        };
        yield return new RadioChannel
        {
            Number = 2, Name = "SAR TAC1", Zone = "SAR",
            RxFrequency = "155.2050", TxFrequency = "155.2050",
            TxTone = "127.3",
            Mode = RadioMode.Analog,
            Notes = "Field team tactical.",
        };
        yield return new RadioChannel
        {
            Number = 3, Name = "SAR RPT", Zone = "SAR",
            RxFrequency = "155.2800", TxFrequency = "154.8300",
            RxTone = "127.3", TxTone = "127.3",
            Mode = RadioMode.Analog,
            Notes = "County repeater.",
        };
        yield return new RadioChannel
        {
            Number = 4, Name = "NIFC AIR", Zone = "Interop",
            RxFrequency = "168.6250", TxFrequency = "168.6250",
            Mode = RadioMode.Analog,
            Notes = "Air-to-ground (monitor).",
        };
        // The frequency fields are strings, so a trunked channel stores its talkgroup here instead
        // of a number.
        yield return new RadioChannel
        {
            Number = 5, Name = "LAW TG", Zone = "Trunked",
            RxFrequency = "TG 31501", TxFrequency = "TG 31501",
            Mode = RadioMode.P25,
            Notes = "Sheriff patrol talkgroup (interop).",
        };
    }

    #endregion
}
