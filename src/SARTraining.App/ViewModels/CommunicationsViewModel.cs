using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>The Communications page: the radio fleet (all, or only those needing attention) and
/// the team's channel plan, edited in place. Opening a radio goes to the radio editor.</summary>
public partial class CommunicationsViewModel : ObservableObject
{
    private readonly ICommunicationsService _comms;
    private readonly INavigationService _nav;

    public ObservableCollection<Radio> Radios { get; } = new();
    public ObservableCollection<RadioChannel> Channels { get; } = new();

    /// <summary>Mode choices for a channel row.</summary>
    public IReadOnlyList<RadioMode> Modes { get; } = Enum.GetValues<RadioMode>();

    /// <summary>When set, the list shows only radios in repair or needing programming.</summary>
    [ObservableProperty] private bool _attentionOnly;
    [ObservableProperty] private int _totalCount;
    [ObservableProperty] private int _attentionCount;

    public bool HasNoResults => Radios.Count == 0;

    public CommunicationsViewModel(ICommunicationsService comms, INavigationService nav)
    {
        _comms = comms;
        _nav = nav;
        Reload();
        foreach (var c in comms.GetChannels()) Channels.Add(c);
    }

    private void Reload()
    {
        var all = _comms.GetRadios();
        var attention = _comms.NeedingAttention();
        TotalCount = all.Count;
        AttentionCount = attention.Count;
        // Refilled in place so bindings keep the same collection; HasNoResults is raised by hand.
        Radios.Clear();
        foreach (var r in AttentionOnly ? attention : all) Radios.Add(r);
        OnPropertyChanged(nameof(HasNoResults));
    }

    partial void OnAttentionOnlyChanged(bool value) => Reload();

    [RelayCommand]
    private void AddRadio() => _nav.OpenRadioEditor(null);

    [RelayCommand]
    private void EditRadio(Radio? radio)
    {
        if (radio is not null) _nav.OpenRadioEditor(radio.Id);
    }

    [RelayCommand]
    private void ArchiveRadio(Radio? radio)
    {
        if (radio is null) return;
        _comms.Archive(radio.Id);
        Reload();
    }

    /// <summary>
    /// The new channel is stored at once, so the next one added numbers after it.
    /// </summary>
    [RelayCommand]
    private void AddChannel()
    {
        var c = _comms.CreateNewChannel();
        _comms.SaveChannel(c);
        Channels.Add(c);
    }

    [RelayCommand]
    private void SaveChannel(RadioChannel? channel)
    {
        if (channel is not null) _comms.SaveChannel(channel);
    }

    [RelayCommand]
    private void DeleteChannel(RadioChannel? channel)
    {
        if (channel is null) return;
        _comms.DeleteChannel(channel.Id);
        Channels.Remove(channel);
    }
}
