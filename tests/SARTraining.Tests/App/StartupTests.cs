/*
 * Covers the start-up path in order of use: the trial counted from `trial.dat`, refusal of bad
 * licence keys, offline licence checks, the update feed, EULA acceptance and first-run account
 * creation followed by sign-in. The licence tests build new `LicenseService` instances over the
 * same workspace files to show that state is read back from disk. The update test serves one JSON
 * reply per check from a local HTTP listener. The sign-in test builds a second provider over the
 * same workspace, so the account created in the first provider must persist.
 */
using System.Buffers.Text;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;

namespace SARTraining.Tests.App;

/// <summary>The start-up path: licence and trial gate, update check, EULA, first account and sign-in.</summary>
public class StartupTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    public void Dispose() => _ws.Dispose();

    /// <summary>
    /// Writes the trial start as a round-trip UTC timestamp, so 10 days ago gives TrialDays - 10
    /// remaining.
    /// </summary>
    private void WriteTrialStart(int daysAgo) => File.WriteAllText(_ws.PathFor("trial.dat"),
        DateTime.UtcNow.AddDays(-daysAgo).ToString("o", CultureInfo.InvariantCulture));

    [Fact]
    public void First_run_is_a_trial_counted_from_the_trial_file()
    {
        var first = _ws.License();
        Assert.Equal(LicenseStatus.Trial, first.Status);
        Assert.True(first.IsUsable);
        Assert.Equal(LicenseService.TrialDays, first.TrialDaysRemaining);

        WriteTrialStart(10);
        var later = _ws.License();
        Assert.Equal(LicenseStatus.Trial, later.Status);
        Assert.Equal(LicenseService.TrialDays - 10, later.TrialDaysRemaining);

        // A start date a year in the future still reports the full trial.
        WriteTrialStart(-365);
        Assert.Equal(LicenseService.TrialDays, _ws.License().TrialDaysRemaining);
    }

    [Fact]
    public void Trial_past_its_length_or_unreadable_is_not_usable()
    {
        WriteTrialStart(LicenseService.TrialDays + 1);
        var ended = _ws.License();
        Assert.Equal(LicenseStatus.Expired, ended.Status);
        Assert.False(ended.IsUsable);

        File.WriteAllText(_ws.PathFor("trial.dat"), "not a date");
        Assert.False(_ws.License().IsUsable);
    }

    [Fact]
    public void Forged_malformed_and_empty_keys_are_refused_with_a_reason_and_change_nothing()
    {
        var team = new LicenseInfo { Licensee = "Forged SAR", Edition = LicenseEdition.Team, MaxSeats = 50 };
        // The payload claims the Team edition with 50 seats, and the second segment is made up in
        // the test, so activation must refuse it.
        var forged = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(team)) + "." +
                     Base64Url.EncodeToString(new byte[64]);
        var license = _ws.License();
        foreach (var key in new[] { forged, "not-a-key", "" })
        {
            Assert.False(license.TryActivate(key, out var reason));
            Assert.False(string.IsNullOrWhiteSpace(reason));
            Assert.Equal(LicenseStatus.Trial, license.Status);
            Assert.Equal(LicenseEdition.SingleUser, license.Current.Edition);
        }

        // A key placed in the licence file by hand counts no more than one typed in.
        File.WriteAllText(_ws.PathFor("license.key"), forged);
        Assert.Equal(LicenseStatus.Trial, _ws.License().Status);

        // The service's refusal reason for the same key is captured so the activation view model
        // can be checked to show the same text.
        license.TryActivate(forged, out var expected);
        var vm = new ActivationViewModel(license) { ActivationKey = forged };
        Assert.False(vm.Activate());
        Assert.Equal(expected, vm.Error);
    }

    [Fact]
    public void Licence_checks_are_not_online_and_leave_the_trial_usable()
    {
        var client = new ActivationClient(_ws.PathFor("activation.token"));
        var license = new LicenseService(_ws.PathFor("license.key"), _ws.PathFor("trial.dat"), client);
        Assert.Equal(LicenseCheckResult.NotOnline, client.RefreshIfDue());
        license.RefreshIfDue();
        Assert.Equal(LicenseCheckResult.NotOnline, license.CheckNow());
        Assert.Equal(LicenseStatus.Trial, license.Status);
        Assert.True(license.IsUsable);
    }

    [Fact]
    public async Task Update_check_reports_only_a_newer_version_from_the_feed()
    {
        // Binding to port 0 makes the OS choose a free port, which is then released and reused for
        // the HTTP listener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var feed = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add(feed);
        server.Start();

        async Task<UpdateInfo?> Check(Version version)
        {
            // The check is started before waiting for a request, so each call receives exactly one
            // reply.
            var pending = new UpdateChecker(feed + "feed.json").CheckAsync();
            var context = await server.GetContextAsync();
            await context.Response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(
                new { version = version.ToString(), url = "https://releases.example/9", message = "Version 9 is out" }));
            context.Response.Close();
            return await pending;
        }

        var running = typeof(UpdateChecker).Assembly.GetName().Version!;
        Assert.Equal(new UpdateInfo("https://releases.example/9", "Version 9 is out"),
            await Check(new Version(running.Major + 1, 0)));
        Assert.Null(await Check(running));
        Assert.Null(await new UpdateChecker(null).CheckAsync());
    }

    [Fact]
    public void Eula_is_accepted_only_once_recorded()
    {
        var path = Path.Combine(_ws.Folder, "user", "eula.accepted");
        Assert.False(EulaAcceptance.IsAccepted(path));
        EulaAcceptance.Accept(path);
        Assert.True(EulaAcceptance.IsAccepted(path));
    }

    [Fact]
    public void Login_creates_the_administrator_on_first_run_then_signs_in()
    {
        // The first provider runs first-run setup, a mismatched confirmation fails with an error,
        // and a matching pair creates the administrator.
        using (var sp = _ws.Services())
        {
            var setup = sp.Vm<LoginViewModel>();
            Assert.True(setup.IsFirstRun);
            Assert.Equal($"Free trial · {LicenseService.TrialDays} days left", setup.LicenseLabel);
            setup.Username = "chief";
            setup.DisplayName = "Pat Chief";
            Assert.False(setup.Submit("rescue712", "rescue721"));
            Assert.NotEmpty(setup.Error);
            Assert.True(setup.Submit("rescue712", "rescue712"));
            Assert.Equal(UserRole.Administrator, sp.GetRequiredService<IAccountService>().CurrentAccount!.Role);
        }

        // A new provider over the same workspace finds the saved account and switches to sign-in.
        using var again = _ws.Services();
        var login = again.Vm<LoginViewModel>();
        Assert.True(login.IsSignIn);
        login.Username = "chief";
        Assert.False(login.Submit("wrong-pass", string.Empty));
        Assert.NotEmpty(login.Error);
        Assert.True(login.Submit("rescue712", string.Empty));
    }
}
