/*
 * Each test drives an asset page through its list and editor view models on the provider that
 * AppServices builds over its own workspace. It then reads the result back through a new list view
 * model, a Core service, or a second provider. Editors are taken from the provider, after the
 * list's add command or, in the last test, after an open call on the recorder. Navigation after a
 * save is checked through NavRecorder.Last, and where a check concerns only the view, the page
 * XAML is read.
 */
using Microsoft.Extensions.DependencyInjection;
using SARTraining.App.ViewModels;
using SARTraining.Core.Services;

namespace SARTraining.Tests.App;

/// <summary>
/// The asset pages (K9 &amp; Equine, Gear, Maintenance, Vehicles, Communications, Drones), each
/// through its view models on the real services over a temporary file.
/// </summary>
public class AssetTests : IDisposable
{
    private readonly TestWorkspace _ws = new();
    private readonly NavRecorder _nav = new();
    public void Dispose() => _ws.Dispose();

    // An editor opened on a saved gear item, vehicle, drone or animal builds a PhotoViewModel, whose
    // BitmapImage needs WPF; so those editors run here on new records, and the registration panel
    // the vehicle editor builds for a saved vehicle is built the same way by hand.

    [Fact]
    public void Animal_added_with_a_certification_shows_it_expiring()
    {
        using var sp = _ws.AppServices(_nav);
        var list = sp.Vm<AnimalsViewModel>();
        list.AddAnimalCommand.Execute(null);
        // The editor taken after the add command starts new; the certification due in 10 days is
        // expected to count as expiring soon.
        var editor = sp.Vm<AnimalEditorViewModel>();
        Assert.True(editor.IsNew);
        editor.Name = "Scout";
        editor.AddCertificationCommand.Execute(null);
        editor.Certifications[0].ExpiresOn = DateTime.Today.AddDays(10);
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenAnimals", _nav.Last);

        var after = sp.Vm<AnimalsViewModel>();
        // The first list view model was built before the save and keeps its old count, which is
        // the baseline for the +1.
        Assert.Equal(list.CertsDueCount + 1, after.CertsDueCount);
        after.SearchText = "scout";
        var scout = Assert.Single(after.Animals);
        Assert.Equal(1, scout.ExpiringCertCount);
        Assert.Equal(CertificationStatus.ExpiringSoon, Assert.Single(scout.Certifications).Status);
    }

    [Fact]
    public void Gear_maintenance_record_moves_the_due_date_and_the_board_shows_the_next_one_due()
    {
        using var sp = _ws.AppServices(_nav);
        var gear = sp.GetRequiredService<IGearService>();
        // Each call builds a fresh editor, sets a 100-day interval and a last-service date, saves,
        // and finds the item again by its name, which must be unique for Single.
        Guid Add(string name, int lastServicedDaysAgo, string? record)
        {
            var editor = sp.Vm<GearEditorViewModel>();
            editor.Name = name;
            editor.ServiceIntervalDays = 100;
            editor.LastServicedOn = DateTime.Today.AddDays(-lastServicedDaysAgo);
            if (record is not null)
            {
                editor.AddMaintenanceCommand.Execute(null);
                editor.MaintenanceHistory[0].Type = record;
            }
            editor.SaveCommand.Execute(null);
            Assert.Equal("OpenGear", _nav.Last);
            return gear.GetItems().Single(i => i.Name == name).Id;
        }
        // The due date asserted below is Today + 100, not 110 days ago + 100, so saving with an
        // Inspection record is expected to restart the interval from today.
        var inspected = Add("Inspected litter", 110, "Inspection");
        // A repair is logged but is not a service, so this harness stays due.
        var repaired = Add("Repaired harness", 90, "Repair");
        // Serviced 200 days ago it would be overdue, but once Retired it must stay off the board.
        var retired = gear.GetItem(Add("Retired rope", 200, null))!;
        retired.Status = GearStatus.Retired;
        gear.Save(retired);

        Assert.Equal(DateTime.Today.AddDays(100), gear.GetItem(inspected)!.NextServiceDue);
        var board = sp.Vm<MaintenanceViewModel>();
        Assert.DoesNotContain(board.DueItems, i => i.Id == inspected || i.Id == retired.Id);
        var next = Assert.Single(board.DueItems, i => i.Id == repaired);
        // 90 days since service on a 100-day interval leaves 10 days, which the board rates
        // DueSoon.
        Assert.Equal(MaintenanceDueStatus.DueSoon, next.MaintenanceStatus);
        Assert.Equal("Repair", Assert.Single(next.MaintenanceHistory).Type);
        board.OpenItemCommand.Execute(next);
        Assert.Equal($"OpenGearEditor:{repaired}", _nav.Last);
    }

    [Fact]
    public void Vehicle_saved_with_a_registration_credential_is_listed()
    {
        using var sp = _ws.AppServices(_nav);
        var editor = sp.Vm<VehicleEditorViewModel>();
        Assert.Null(editor.Registration);
        editor.Name = "Utility 9";
        editor.LicensePlate = "SAR 712";
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenVehicles", _nav.Last);

        var list = sp.Vm<VehiclesViewModel>();
        list.SearchText = "sar 712";
        var vehicle = Assert.Single(list.Vehicles);
        list.EditVehicleCommand.Execute(vehicle);
        Assert.Equal($"OpenVehicleEditor:{vehicle.Id}", _nav.Last);

        var credentials = sp.GetRequiredService<ICredentialService>();
        // The owner kind "Vehicle" and the vehicle's id tie these credentials to the vehicle; a
        // second view model built the same way reads them back.
        var reg = new CredentialsViewModel(credentials, "Vehicle", vehicle.Id);
        reg.AddCredentialCommand.Execute(null);
        reg.Items[0].Name = " State registration ";
        reg.Items[0].ExpiresOn = DateTime.Today.AddDays(200);
        // A row left without a name is not stored.
        reg.AddCredentialCommand.Execute(null);
        reg.SaveCommand.Execute(null);

        var back = new CredentialsViewModel(credentials, "Vehicle", vehicle.Id);
        // The stored name has its surrounding spaces trimmed.
        Assert.Equal("State registration", Assert.Single(back.Items).Name);

        // Mileage is 300 miles on the 15 gallons filled after the first reading; a fill-up with no
        // reading is left out.
        var fuelled = new Vehicle { FuelLogs = { new() { Odometer = 10000, Gallons = 12 }, new() { Odometer = 10150, Gallons = 5 },
            new() { Gallons = 3 }, new() { Odometer = 10300, Gallons = 10 } } };
        // Only 5 + 10 gallons count, so 300 / 15 gives 20.0.
        Assert.Equal(20.0, fuelled.AvgMpg);
    }

    [Fact]
    public void Radio_saved_in_its_editor_is_listed_and_a_channel_added_to_the_plan_stays()
    {
        // Declared outside the block so the id outlives the first provider.
        Guid channelId;
        using (var sp = _ws.AppServices(_nav))
        {
            sp.Vm<CommunicationsViewModel>().AddRadioCommand.Execute(null);
            Assert.Equal("OpenRadioEditor", _nav.Last);
            var editor = sp.Vm<RadioEditorViewModel>();
            Assert.True(editor.IsNew);
            editor.Label = "HT-99";
            editor.Status = RadioStatus.NeedsProgramming;
            editor.AssignedTo = editor.Members.First(m => m is not null);
            editor.SaveCommand.Execute(null);
            Assert.Equal("OpenCommunications", _nav.Last);

            var comms = sp.Vm<CommunicationsViewModel>();
            comms.AttentionOnly = true;
            var radio = Assert.Single(comms.Radios, r => r.Label == "HT-99");
            Assert.Equal(editor.AssignedTo!.FullName, radio.AssignedToName);
            // NeedsProgramming puts the radio on the attention list, and with AttentionOnly on,
            // every listed radio needs attention, so the two counts match.
            Assert.Equal(comms.Radios.Count, comms.AttentionCount);

            var last = comms.Channels.Max(c => c.Number);
            comms.AddChannelCommand.Execute(null);
            comms.AddChannelCommand.Execute(null);
            // Each added channel takes the next number after the current highest.
            Assert.Equal(new[] { last + 1, last + 2 }, comms.Channels.TakeLast(2).Select(c => c.Number));
            var channel = comms.Channels[^2];
            channel.Name = "SAR TAC9";
            comms.SaveChannelCommand.Execute(channel);
            // The named channel is saved and the blank last one is deleted.
            comms.DeleteChannelCommand.Execute(comms.Channels[^1]);
            channelId = channel.Id;
        }

        using var again = _ws.AppServices(_nav);
        var plan = again.Vm<CommunicationsViewModel>().Channels;
        Assert.Equal("SAR TAC9", Assert.Single(plan, c => c.Id == channelId).Name);
        // After the reopen, the saved channel is last in the plan, so the deleted one was not
        // stored.
        Assert.Equal(channelId, plan[^1].Id);
    }

    [Fact]
    public void Drone_saved_with_a_flight_keeps_its_flight_log()
    {
        using var sp = _ws.AppServices(_nav);
        var editor = sp.Vm<DroneEditorViewModel>();
        editor.Name = "Owl 3";
        editor.Pilot = editor.Pilots.First(p => p is not null);
        editor.AddFlightCommand.Execute(null);
        var row = editor.Flights[0];
        // A new flight row takes the drone's pilot.
        Assert.Same(editor.Pilot, row.Pilot);
        row.Incident = editor.Incidents.First(i => i is not null)!;
        row.DurationMinutes = 90;
        row.Location = "North ridge";
        editor.SaveCommand.Execute(null);
        Assert.Equal("OpenDrones", _nav.Last);

        var list = sp.Vm<DronesViewModel>();
        list.SearchText = "Owl 3";
        var drone = Assert.Single(list.Drones);
        // 90 minutes shows as 1.5 flight hours.
        Assert.Equal(1.5, drone.TotalFlightHours);
        list.EditDroneCommand.Execute(drone);
        Assert.Equal($"OpenDroneEditor:{drone.Id}", _nav.Last);
        var flight = Assert.Single(sp.GetRequiredService<IDroneService>().GetDrone(drone.Id)!.FlightLogs);
        Assert.Equal((row.Id, "North ridge", 90d), (flight.Id, flight.Location, flight.DurationMinutes));
        // The stored flight keeps the row's id, location and minutes, along with the ids of the
        // pilot and the incident.
        Assert.Equal<(Guid?, Guid?)>((row.Pilot.Id, row.Incident.Id), (flight.PilotMemberId, flight.IncidentId));
        // The editor of the saved drone, which builds a PhotoViewModel, shows its photo panel.
        Assert.Contains(TestWorkspace.PageXaml("DroneEditorPage").Descendants(),
            e => e.Name.LocalName == "PhotoCard" && (string?)e.Attribute("DataContext") == "{Binding Photo}");
    }

    [Fact]
    public void Radio_and_drone_editors_open_new_for_a_vanished_id_and_archive_from_the_editor()
    {
        using var sp = _ws.AppServices(_nav);
        _nav.OpenRadioEditor(Guid.NewGuid());
        // An id that matches no radio still gives an editor, and that editor is marked new.
        Assert.True(sp.Vm<RadioEditorViewModel>().IsNew);
        var ht = sp.GetRequiredService<ICommunicationsService>().GetRadios()[0];
        _nav.OpenRadioEditor(ht.Id);
        sp.Vm<RadioEditorViewModel>().ArchiveCommand.Execute(null);
        Assert.Equal("OpenCommunications", _nav.Last);
        // Archiving from the editor returns to the list and removes the radio from it.
        Assert.DoesNotContain(sp.Vm<CommunicationsViewModel>().Radios, r => r.Id == ht.Id);

        // A new drone has nothing to archive: the editor only leaves.
        var drones = sp.GetRequiredService<IDroneService>().GetDrones().Count;
        _nav.OpenDroneEditor(Guid.NewGuid());
        var fresh = sp.Vm<DroneEditorViewModel>();
        Assert.True(fresh.IsNew);
        fresh.ArchiveCommand.Execute(null);
        Assert.Equal("OpenDrones", _nav.Last);
        // The drone count is unchanged after the new drone is archived.
        Assert.Equal(drones, sp.Vm<DronesViewModel>().Drones.Count);
    }
}
