using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;

namespace SARTraining.App.Services;

/// <summary>A newer release: the page to open and the banner's text.</summary>
public record UpdateInfo(string Url, string Message);

/// <summary>
/// Asks a small release feed whether a newer version than the running one is out. The feed is a
/// JSON object <c>{ "version": "1.4.0", "url": "https://…", "message": "…" }</c> at the address in the
/// <see cref="FeedSetting"/> environment variable; without one, nothing is checked.
/// </summary>
public class UpdateChecker
{
    /// <summary>The environment variable that holds the feed's address.</summary>
    public const string FeedSetting = "RESCUE712_UPDATE_FEED";

    private readonly string? _feedUrl;
    private readonly Version _running;

    public UpdateChecker() : this(Environment.GetEnvironmentVariable(FeedSetting)) { }

    public UpdateChecker(string? feedUrl)
    {
        _feedUrl = feedUrl;
        _running = Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0);
    }

    /// <summary>
    /// The release page and message when the feed names a newer version; null when no address is
    /// set, the feed can't be read, or its version is not newer.
    /// </summary>
    public async Task<UpdateInfo?> CheckAsync()
    {
        if (string.IsNullOrWhiteSpace(_feedUrl)) return null;
        try
        {
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            var feed = await http.GetFromJsonAsync<ReleaseFeed>(_feedUrl);
            if (feed is null || !Version.TryParse(feed.Version, out var latest) || latest <= _running)
                return null;
            return new UpdateInfo(feed.Url ?? string.Empty, feed.Message ?? string.Empty);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException
                                       or System.Text.Json.JsonException or UriFormatException
                                       or InvalidOperationException or NotSupportedException)
        {
            return null;
        }
    }

    private sealed record ReleaseFeed(string? Version, string? Url, string? Message);
}
