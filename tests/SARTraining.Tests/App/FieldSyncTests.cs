using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;

namespace SARTraining.Tests.App;

/// <summary>Field sync over the station network: the real LanSyncServer, reached on loopback only.</summary>
public class FieldSyncTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    private readonly ServiceProvider _sp;
    private readonly LanSyncServer _server;
    /// <summary>
    /// A hung request fails after 20 seconds instead of blocking the run.
    /// </summary>
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(20) };

    public FieldSyncTests()
    {
        _sp = _ws.AppServices(new NavRecorder());
        _server = _sp.GetRequiredService<LanSyncServer>();
    }

    public void Dispose()
    {
        _server.Stop();
        _http.Dispose();
        _sp.Dispose();
        _ws.Dispose();
    }

    /// <summary>A field unit's packet for a new incident, as the packet code writes it.</summary>
    private (Guid Id, string Json) Packet()
    {
        // A fresh incident id, so Held(id) stays null until this packet is imported.
        var id = Guid.NewGuid();
        var json = _sp.GetRequiredService<IFieldSyncService>().ToJson(new FieldPacket
        {
            IncidentId = id, Number = "F-17", Title = "Overdue hiker", StartTime = DateTime.Today,
            Responders = [new FieldPacketResponder { MemberId = Guid.NewGuid(), Role = "Team lead" }]
        });
        return (id, json);
    }

    private Task<HttpResponseMessage> Send(HttpMethod method, string path, string? code, string? body = null)
    {
        // Port is read at send time, so it gives the port of the server's latest Start.
        var request = new HttpRequestMessage(method, $"http://127.0.0.1:{_server.Port}{path}");
        // With a null code no header is sent at all, which is one of the refused cases below.
        if (code != null) request.Headers.Add(LanSyncServer.PairingHeader, code);
        if (body != null) request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        return _http.SendAsync(request);
    }

    private Incident? Held(Guid id) => _sp.GetRequiredService<IIncidentService>().GetIncident(id);

    [Fact]
    public async Task Field_sync_page_imports_a_posted_packet()
    {
        var vm = _sp.Vm<FieldSyncViewModel>();
        Assert.False(vm.IsRunning);
        vm.StartCommand.Execute(null);
        Assert.True(vm.IsRunning);
        // Started from the page, the server listens on 8712. The other tests pass 0 to Start and
        // read the port back from Port.
        Assert.Equal(8712, vm.Port);

        var (id, json) = Packet();
        var posted = await Send(HttpMethod.Post, "/packets", vm.PairingCode, json);
        Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
        // The response body is JSON reporting that the incident was created.
        Assert.Contains("\"Created\":true", await posted.Content.ReadAsStringAsync());
        var incident = Assert.IsType<Incident>(Held(id));
        Assert.Equal("Overdue hiker", incident.Title);
        Assert.Single(incident.Responders);

        vm.StopCommand.Execute(null);
        Assert.False(vm.IsRunning);
        Assert.Empty(vm.Addresses);
    }

    [Fact]
    public async Task Only_the_current_pairing_code_is_let_in()
    {
        var first = _server.PairingCode;
        // A code exists before any Start and is exactly six digits.
        Assert.Matches("^[0-9]{6}$", first);
        _server.Start(0);
        _server.NewPairingCode();
        var (id, json) = Packet();

        // After a new code is drawn, three requests are all refused with 403: one with the
        // previous code, one with a seven-character code and one with no header. Nothing is
        // imported.
        foreach (var code in new[] { first, "000000x", null })
            Assert.Equal(HttpStatusCode.Forbidden, (await Send(HttpMethod.Post, "/packets", code, json)).StatusCode);
        Assert.Null(Held(id));

        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/packets", _server.PairingCode, json)).StatusCode);
        Assert.NotNull(Held(id));
    }

    [Fact]
    public async Task A_body_that_is_no_incident_packet_is_refused()
    {
        _server.Start(0);
        var incidents = _sp.GetRequiredService<IIncidentService>();
        int before = incidents.GetIncidents().Count;
        var (id, json) = Packet();
        // Truncated JSON and a packet whose IncidentId is Guid.Empty both get 400, and the
        // incident count stays the same.
        foreach (var body in new[] { "{\"IncidentId\": ", json.Replace(id.ToString(), Guid.Empty.ToString()) })
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Post, "/packets", _server.PairingCode, body)).StatusCode);
        Assert.Equal(before, incidents.GetIncidents().Count);
    }

    [Fact]
    public async Task Stop_frees_the_port_and_takes_no_more_connections()
    {
        _server.Start(0);
        int port = _server.Port;
        _server.Stop();
        // After Stop, connecting to the freed port must fail with a socket error.
        using (var probe = new TcpClient())
            await Assert.ThrowsAsync<SocketException>(() => probe.ConnectAsync(IPAddress.Loopback, port));

        // Restarting on the same port shows it was released, and the 403 shows the restarted
        // server answers.
        _server.Start(port);
        Assert.Equal(HttpStatusCode.Forbidden, (await Send(HttpMethod.Post, "/packets", "wrong", "{}")).StatusCode);
    }
}
