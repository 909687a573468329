/*
 * Checks the settings view model's licence display and actions against a licence service over a
 * throw-away folder: a licence file whose contents are not a valid key still leaves a full trial,
 * an online check reports the product as not activated, and deactivating deletes the stored file
 * without changing the trial status.
 */
using SARTraining.App.Services;
using SARTraining.App.ViewModels;

namespace SARTraining.Tests.App;

/// <summary>The shell's own page: the licence state on the Settings page.</summary>
public class ShellTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    public void Dispose() => _ws.Dispose();

    [Fact]
    public void Settings_show_the_trial_check_online_and_deactivate_the_stored_licence()
    {
        var keyFile = _ws.PathFor("license.key");
        File.WriteAllText(keyFile, "not-a-vendor-key.sig");
        var vm = new SettingsViewModel(_ws.License());

        Assert.Equal(LicenseStatus.Trial, vm.Status);
        Assert.True(vm.IsTrial);
        Assert.Equal(LicenseService.TrialDays, vm.TrialDaysRemaining);
        Assert.Equal("Unlicensed", vm.Licensee);

        vm.CheckNowCommand.Execute(null);
        Assert.Contains("not activated online", vm.Message);

        vm.DeactivateCommand.Execute(null);
        Assert.False(File.Exists(keyFile));
        Assert.Contains("deactivated", vm.Message);
        Assert.Equal(LicenseStatus.Trial, vm.Status);
    }
}
