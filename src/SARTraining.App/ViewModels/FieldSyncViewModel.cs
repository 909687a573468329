/*
 * Mirrors the state of a LanSyncServer into bindable properties for a control panel. Each command
 * first calls the server, then calls Refresh, which reads the running flag, station name, port and
 * pairing code back from it. While the server runs, Refresh lists one URL for each detected LAN
 * address. When it is stopped, the list is left empty.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Field Sync control panel: turn the station's sync listener on/off and show
/// the LAN address + pairing code that field units need to sync their findings back.
/// </summary>
public partial class FieldSyncViewModel : ObservableObject
{
    private readonly LanSyncServer _server;

    [ObservableProperty]
    private bool _isRunning;

    [ObservableProperty]
    private string _stationName = string.Empty;

    [ObservableProperty]
    private int _port;

    [ObservableProperty]
    private string _pairingCode = string.Empty;

    [ObservableProperty]
    private string _statusText = string.Empty;

    public ObservableCollection<string> Addresses { get; } = [];

    public FieldSyncViewModel(LanSyncServer server)
    {
        _server = server;
        Refresh();
    }

    private void Refresh()
    {
        IsRunning = _server.IsRunning;
        StationName = _server.StationName;
        Port = _server.Port;
        PairingCode = _server.PairingCode;

        // The list is rebuilt from scratch on every refresh, so it stays empty while the listener
        // is off.
        Addresses.Clear();
        if (IsRunning)
        {
            var ips = LanSyncServer.LanAddresses();
            foreach (var ip in ips)
            {
                Addresses.Add($"http://{ip}:{_server.Port}");
            }

            StatusText = ips.Count > 0
                ? "Listening on this network. Enter the address + pairing code in the field app."
                : "Running, but no LAN address detected — check the station's Wi-Fi/network.";
        }
        else
        {
            StatusText = "Field sync is off. Turn it on at the station when responders return to sync.";
        }

        // Raises a change for the collection property itself, in addition to the collection's own
        // item notifications.
        OnPropertyChanged(nameof(Addresses));
    }

    [RelayCommand]
    private void Start()
    {
        // Always asks for port 8712. Refresh then reads back the port the server reports.
        _server.Start(8712);
        Refresh();
    }

    [RelayCommand]
    private void Stop()
    {
        _server.Stop();
        Refresh();
    }

    [RelayCommand]
    private void RegenerateCode()
    {
        // The replacement code is shown only after Refresh reads it back from the server.
        _server.NewPairingCode();
        Refresh();
    }
}
