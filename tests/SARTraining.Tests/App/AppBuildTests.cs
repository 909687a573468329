/*
 * Each test seeds a record through a Core service on its own workspace, then checks that the
 * alerts, gear and search view models show it; the search test also checks what navigation its
 * results and typed deep links request.
 */
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;

namespace SARTraining.Tests.App;

/// <summary>View models the App build brings in, each on the real services over a temporary file.</summary>
public class AppBuildTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    private readonly NavRecorder _nav = new();
    public void Dispose() => _ws.Dispose();

    [Fact]
    public void Alerts_view_model_counts_each_severity()
    {
        using var sp = _ws.AppServices(_nav);
        sp.AddGear("Overdue litter", 30, 40);

        var vm = sp.Vm<AlertsViewModel>();
        var all = sp.GetRequiredService<IAlertsService>().GetAlerts();
        Assert.Contains(vm.Alerts, a => a.Title.Contains("Overdue litter") && a.Severity == AlertSeverity.Critical);
        Assert.Equal(all.Count(a => a.Severity == AlertSeverity.Critical), vm.CriticalCount);
        Assert.Equal(all.Count(a => a.Severity == AlertSeverity.Warning), vm.WarningCount);
        // The three counts together equal the alert total, so each alert is counted under exactly
        // one severity.
        Assert.Equal(all.Count, vm.CriticalCount + vm.WarningCount + vm.InfoCount);
    }

    [Fact]
    public void Gear_view_model_lists_items_and_filters_by_category()
    {
        using var sp = _ws.AppServices(_nav);
        var gear = sp.GetRequiredService<IGearService>();
        var item = gear.CreateNew();
        item.Name = "Thermal camera";
        item.Category = "Optics";
        gear.Save(item);

        var vm = sp.Vm<GearViewModel>();
        Assert.Equal(gear.GetItems().Count, vm.TotalCount);
        // Setting the category filters Items at once, with no command run.
        vm.SelectedCategory = "Optics";
        Assert.Equal("Thermal camera", Assert.Single(vm.Items).Name);
    }

    [Fact]
    public void Search_finds_a_member_by_part_of_the_name_and_opens_a_deep_link()
    {
        using var sp = _ws.AppServices(_nav);
        var members = sp.GetRequiredService<IMemberService>();
        var m = members.CreateNew();
        m.FirstName = "Zebulon";
        m.LastName = "Harte";
        members.Save(m);

        var vm = sp.Vm<SearchViewModel>();
        // A lower-case part of the first name is enough to match.
        vm.SearchText = "zebul";
        var hit = Assert.Single(vm.Results);
        Assert.Equal(m.Id, hit.Id);
        vm.OpenResultCommand.Execute(hit);
        Assert.Equal($"OpenMemberEditor:{m.Id}", _nav.Last);

        _nav.Calls.Clear();
        // A deep link that is upper-cased and padded with spaces still opens the gear editor for
        // the id it carries, which here is the member's id.
        vm.SearchText = "  " + DeepLink.Build("Gear", m.Id).ToUpperInvariant() + " ";
        Assert.Equal($"OpenGearEditor:{m.Id}", _nav.Last);
        vm.SearchText = "rescue712://gear/not-a-guid";
        // A link whose id is not a Guid opens nothing, so Calls still holds only the call from the
        // link above.
        Assert.Single(_nav.Calls);
    }
}
