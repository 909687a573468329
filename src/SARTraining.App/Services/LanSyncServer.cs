using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using SARTraining.Core.Services;

namespace SARTraining.App.Services;

/// <summary>
/// The station's field-sync listener: plain HTTP/1.1 on every IPv4 address of this machine, one
/// request per connection. Every request carries the pairing code in the
/// <c>X-Pairing-Code</c> header; without the current code it is answered 403.
/// <list type="bullet">
/// <item><c>POST /packets</c>: the body is a field packet's JSON (the same as a <c>.r712pkt</c>
/// file). It is read and imported through <see cref="IFieldSyncService"/>, and the answer is the
/// <see cref="SARTraining.Core.Models.FieldImportResult"/> as JSON; 400 when the body is not an
/// incident packet.</item>
/// </list>
/// A raw socket listener is used because an HTTP.sys prefix on all addresses needs an
/// administrator's URL reservation on Windows. The listener runs on pool threads, so it never
/// keeps the program alive.
/// </summary>
public sealed class LanSyncServer
{
    /// <summary>Header that carries the pairing code.</summary>
    public const string PairingHeader = "X-Pairing-Code";
    private const int MaxHeaderBytes = 16 * 1024;
    private const int MaxBodyBytes = 256 * 1024 * 1024;

    private readonly IFieldSyncService _fieldSync;
    private readonly object _gate = new();
    private TcpListener? _listener;
    private volatile string _pairingCode = NewCode();

    public LanSyncServer(IFieldSyncService fieldSync)
    {
        _fieldSync = fieldSync;
    }

    public bool IsRunning => _listener != null;
    public string StationName => Environment.MachineName;
    /// <summary>The port last listened on (the one bound when started with 0); 0 before the first start.</summary>
    public int Port { get; private set; }
    /// <summary>Six digits the field unit must send; made up front, so it shows before the first start.</summary>
    public string PairingCode => _pairingCode;

    /// <summary>A fresh code; the previous one is refused from now on.</summary>
    public void NewPairingCode() => _pairingCode = NewCode();

    private static string NewCode() => RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");

    /// <summary>Listens on <paramref name="port"/> (restarting if already running); throws when the port is taken.</summary>
    public void Start(int port)
    {
        Stop();
        var listener = new TcpListener(IPAddress.Any, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        _listener = listener;
        _ = Task.Run(() => AcceptLoop(listener));
    }

    /// <summary>Closes the listener and frees the port.</summary>
    public void Stop()
    {
        var listener = _listener;
        _listener = null;
        listener?.Stop();
    }

    /// <summary>This machine's IPv4 addresses on interfaces that are up, loopback left out.</summary>
    public static IReadOnlyList<string> LanAddresses() =>
        NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address)
            .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))
            .Select(a => a.ToString())
            .Distinct()
            .ToList();

    private async Task AcceptLoop(TcpListener listener)
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception ex) when (ex is SocketException or ObjectDisposedException or InvalidOperationException)
            {
                return; // stopped
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = client.SendTimeout = 30_000;
                var stream = client.GetStream();
                var (status, body) = Answer(stream);
                var bytes = Encoding.UTF8.GetBytes(body);
                var head = $"HTTP/1.1 {(int)status} {status}\r\nContent-Type: application/json; charset=utf-8\r\n" +
                           $"Content-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(bytes);
            }
            catch (IOException) { } // the field unit went away
        }
    }

    /// <summary>Reads one request and decides the answer (status and JSON body).</summary>
    private (HttpStatusCode, string) Answer(NetworkStream stream)
    {
        var input = new BufferedStream(stream);
        var head = ReadHead(input);
        if (head == null) return Error(HttpStatusCode.BadRequest, "Malformed request.");
        var lines = head.Split("\r\n");
        var request = lines[0].Split(' ');
        if (request.Length != 3) return Error(HttpStatusCode.BadRequest, "Malformed request.");
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var line in lines.Skip(1))
        {
            int colon = line.IndexOf(':');
            if (colon > 0) headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
        }

        string method = request[0], path = request[1].Split('?')[0].TrimEnd('/');
        string json = string.Empty;
        if (headers.TryGetValue("Content-Length", out var lengthText))
        {
            if (!int.TryParse(lengthText, out var length) || length < 0) return Error(HttpStatusCode.BadRequest, "Bad Content-Length.");
            if (length > MaxBodyBytes) return Error(HttpStatusCode.RequestEntityTooLarge, "Packet too large.");
            if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                stream.Write("HTTP/1.1 100 Continue\r\n\r\n"u8);
            var body = new byte[length];
            input.ReadExactly(body);
            json = Encoding.UTF8.GetString(body);
        }
        else if (method == "POST") return Error(HttpStatusCode.LengthRequired, "Content-Length required.");

        if (!headers.TryGetValue(PairingHeader, out var code) || code != _pairingCode)
            return Error(HttpStatusCode.Forbidden, "Wrong pairing code.");

        lock (_gate)
        {
            try
            {
                if (method == "POST" && path == "/packets")
                {
                    var packet = _fieldSync.FromJson(json);
                    // The same rule as a packet file imported on the Incidents page.
                    if (packet == null || packet.Kind != "incident" || packet.IncidentId == Guid.Empty)
                        return Error(HttpStatusCode.BadRequest, "Not an incident field packet.");
                    return (HttpStatusCode.OK, JsonSerializer.Serialize(_fieldSync.Import(packet)));
                }
                return Error(HttpStatusCode.NotFound, "Unknown request.");
            }
            catch (Exception ex)
            {
                return Error(HttpStatusCode.InternalServerError, ex.Message);
            }
        }
    }

    private static (HttpStatusCode, string) Error(HttpStatusCode status, string message)
        => (status, JsonSerializer.Serialize(new { error = message }));

    /// <summary>The request line and headers up to the blank line; null when the stream ends first or they run too long.</summary>
    private static string? ReadHead(Stream stream)
    {
        var buffer = new List<byte>();
        while (buffer.Count < MaxHeaderBytes)
        {
            int b = stream.ReadByte();
            if (b < 0) return null;
            buffer.Add((byte)b);
            int n = buffer.Count;
            if (n >= 4 && buffer[n - 4] == '\r' && buffer[n - 3] == '\n' && buffer[n - 2] == '\r' && buffer[n - 1] == '\n')
                return Encoding.ASCII.GetString(buffer.ToArray(), 0, n - 4);
        }
        return null;
    }
}
