using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Dataprobe.Platform;
using Xunit;
using static Crestron.DeviceDrivers.SDK.DataDrivenConfigurationController;

/// <summary>The driver as the control system runs it, against stand-in units on loopback.</summary>
public class DriverTests
{
    /// <summary>
    /// Reads Platform's private instance field ipDevice, casts it to SOLNOTECDataprobe and picks
    /// the one unit with the address. If the field is renamed, GetField returns null and the call
    /// throws. Single throws if no unit or several units match.
    /// </summary>
    static DataprobeUnit UnitOf(Driver driver, string address)
        => ((SOLNOTECDataprobe)typeof(Platform).GetField("ipDevice", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(driver.Platform)).Units.Single(u => u.Address == address);

    /// <summary>
    /// Regex.Escape makes the pattern literal, so Count("refused x refused", "refused") gives 2.
    /// </summary>
    static int Count(string text, string pattern) => Regex.Matches(text, Regex.Escape(pattern)).Count;

    [Fact]
    public void Start_OffersTheHostStepWithHostsAndHelpLink()
    {
        using var platform = new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources());
        var definition = platform.ConfigurationController.Args.Definition;
        Assert.Equal("Host", Assert.Single(definition.Steps).Id);
        Assert.Equal("https://www.dataprobe.com/powerswitch-home/", definition.Steps[0].HelpUrl);
        // Single fails unless exactly one item has the Id Hosts, and that item must belong to the
        // Host step.
        Assert.Equal("Host", Assert.Single(definition.Items, i => i.Id == "Hosts").StepId);
        // The resources step is answered at once and links nothing.
        Assert.Null(platform.ConfigurationController.ApplyConfigurationItems(ApplyConfigurationAction.Create, "Resources", Driver.Values()));
    }

    [Fact]
    public void ApplyHosts_PairsEveryUnitAsPowerControllerWithASlotPerOutlet()
    {
        using var pdu = Fixture.Unit("pdu2", "127.0.0.2");
        using var cdu = Fixture.Unit("cdu3", "127.0.0.4");
        using var driver = new Driver("127.0.0.2,127.0.0.4,127.0.0.9", key: null);

        Assert.All(driver.Args.PairedDevices.Values, d => Assert.Equal(DeviceUxCategory.PowerController, d.Category));
        Assert.Equal(8, driver.Device("DP-pdu2-2").RelayNames.Length);
        Assert.Equal(3, driver.Device("DP-cdu3-4").RelayNames.Length);
        // Nothing answers at .9: linked blind, unknown kind, the largest layout, and unavailable.
        Assert.Equal(8, driver.Device("iBoot 127.0.0.9").RelayNames.Length);
        Assert.False(driver.Device("iBoot 127.0.0.9").IsOnline);
    }

    [Fact]
    public void ApplyHosts_NoUnitAtAll_ReportsNoUnitsFound()
    {
        using var driver = new Driver("");
        Assert.True(Fixture.WaitFor(() => Fixture.Printed().Contains("No Units found")));
        Assert.Empty(driver.Args.PairedDevices);
    }

    [Fact]
    public void PairSettings_LogInAndHandOutletNamesAndStatesToTheRelays()
    {
        using var v2 = Fixture.Unit("pdu2", "127.0.0.2");
        using var v1 = Fixture.Unit("pdu1", "127.0.0.3");
        using var cdu = Fixture.Unit("cdu3", "127.0.0.4");
        using var driver = new Driver("127.0.0.2,127.0.0.3,127.0.0.4");
        // Pairing completes in the background, so the test waits for every device to come online
        // before reading any relays.
        Assert.True(Fixture.WaitFor(() => driver.Args.PairedDevices.Values.All(d => d.IsOnline)));

        foreach (var name in new[] { "DP-pdu2-2", "DP-pdu1-3" })
        {
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "Plug " + i), driver.Device(name).RelayNames);
            Assert.Equal(Enumerable.Range(1, 8).Select(i => i % 2 == 1), driver.Device(name).RelayStates);
        }
        // pdu2 answers only under /services/v2/ and pdu1 only under /services/v1/, so ApiVersion
        // shows which path the driver settled on.
        Assert.Equal(2, UnitOf(driver, "127.0.0.2").ApiVersion);
        Assert.Equal(1, UnitOf(driver, "127.0.0.3").ApiVersion);
        Assert.Equal(new[] { "Input", "Group 1", "Group 2" }, driver.Device("DP-cdu3-4").RelayNames);
        Assert.All(driver.Device("DP-cdu3-4").RelayStates, Assert.True);
    }

    [Fact]
    public void PairSettings_HostAddressMovesTheUnitAndKeySplitsAtTheFirstColon()
    {
        using var driver = new Driver("127.0.0.9", key: null);
        using var moved = Fixture.Unit("pdu2", "127.0.0.5", "admin:pa:ss");

        // Nothing answers at .9, so only the address handed to Login can bring the device online.
        // The device keeps the name iBoot 127.0.0.9.
        driver.Login(driver.Device("iBoot 127.0.0.9"), "admin:pa:ss", "127.0.0.5");
        Assert.True(Fixture.WaitFor(() => driver.Device("iBoot 127.0.0.9").IsOnline));
        Assert.Equal("127.0.0.5", UnitOf(driver, "127.0.0.5").Address);
    }

    [Fact]
    public void Switch_RelayOnOffAndToggleSwitchTheOutletOnTheUnit()
    {
        using var pdu = Fixture.Unit("pdu2", "127.0.0.2");
        using var cdu = Fixture.Unit("cdu3", "127.0.0.4");
        using var driver = new Driver("127.0.0.2,127.0.0.4");
        Assert.True(Fixture.WaitFor(() => driver.Args.PairedDevices.Values.All(d => d.IsOnline)));

        driver.Device("DP-pdu2-2").SwitchRelay(1, true);
        Assert.True(pdu.States[1]);
        Assert.True(driver.Device("DP-pdu2-2").RelayStates[1]);

        driver.Device("DP-cdu3-4").SwitchRelay(2, false);
        Assert.Equal(new[] { true, true, false }, cdu.States);
        Assert.False(driver.Device("DP-cdu3-4").RelayStates[2]);

        // Plug 1 starts on, so the toggle turns it off both at the unit and in relay slot 0.
        UnitOf(driver, "127.0.0.2").Outlets[0].setToggle();
        Assert.False(pdu.States[0]);
        Assert.False(driver.Device("DP-pdu2-2").RelayStates[0]);
    }

    [Fact]
    public void Switch_Refused_IsReportedAndFollowedByARealRead()
    {
        using var pdu = Fixture.Unit("pdu1", "127.0.0.3");
        using var driver = new Driver("127.0.0.3");
        Assert.True(Fixture.WaitFor(() => driver.Device("DP-pdu1-3").IsOnline));
        lock (pdu.States)
        {
            // Outlet 8 is gone and outlet 1 was switched off at the unit itself.
            pdu.States.RemoveAt(7);
            pdu.Names.RemoveAt(7);
            pdu.States[0] = false;
        }
        // This call is made only for its effect: the checks below expect Printed to show only what
        // comes after it.
        Fixture.Printed();

        driver.Device("DP-pdu1-3").SwitchRelay(7, true);
        Assert.Contains("DP-pdu1-3 refused to switch outlet 8: no such outlet", Fixture.Printed());
        // Slot 0 reads false only if the driver reads the unit again after the refusal.
        Assert.False(driver.Device("DP-pdu1-3").RelayStates[0]);
    }

    [Fact]
    public void Login_Refused_IsReportedOncePerSpellWithoutTryingTheOtherGeneration()
    {
        using var pdu = Fixture.Unit("pdu2", "127.0.0.2");
        using var driver = new Driver("127.0.0.2", "admin:wrong");
        var device = driver.Device("DP-pdu2-2");
        Assert.True(Fixture.WaitFor(() => Fixture.Printed().Contains("DP-pdu2-2 at 127.0.0.2 refused the login")));
        Assert.Equal(1, pdu.Requests);  // the v2 refusal ends the login: no v1 attempt

        // A switch in the same spell fails on the login and is not reported again.
        device.SwitchRelay(0, false);
        // Zero means that nothing mentioning a refusal was printed for this switch.
        Assert.Equal(0, Count(Fixture.Printed(), "refused"));
        Assert.False(device.IsOnline);

        // New credentials start a new spell.
        driver.Login(device, "admin:other");
        Assert.True(Fixture.WaitFor(() => Fixture.Printed().Contains("refused the login")));
    }

    [Fact]
    public void Identify_TellsTheThreeChannelCduFromTheWholeUnitAndFromThePdu()
    {
        using var three = Fixture.Unit("cdu3", "127.0.0.4");
        using var whole = Fixture.Unit("cdu1", "127.0.0.6");
        using var pdu = Fixture.Unit("pdu2", "127.0.0.2");
        // Discovery is off and no driver is involved, so each unit is reached only through the
        // address given to Link.
        using var service = new SOLNOTECDataprobe { useDiscovery = false };
        service.Link(new[] { "127.0.0.4", "127.0.0.6", "127.0.0.2" });

        var expected = new[] { ("127.0.0.4", DataprobeKind.ePowerCDU3, "Input", 3), ("127.0.0.6", DataprobeKind.ePowerCDU4, "Unit", 1), ("127.0.0.2", DataprobeKind.iBootPDU, "Plug 1", 8) };
        foreach (var (address, kind, first, count) in expected)
        {
            var unit = service.Units.Single(u => u.Address == address);
            Assert.True(unit.setLogin("admin", "admin"));
            Assert.Equal(kind, unit.Kind);
            Assert.Equal(first, unit.Outlets[0].Name);
            Assert.Equal(count, unit.OutletCount);
        }
    }

    [Fact]
    public void Polling_SkipsUnforcedReadsWithin20sThenMarksASilentUnitUnavailable()
    {
        var pdu = Fixture.Unit("pdu2", "127.0.0.2");
        using var driver = new Driver("127.0.0.2");
        var device = driver.Device("DP-pdu2-2");
        Assert.True(Fixture.WaitFor(() => device.IsOnline));
        var unit = UnitOf(driver, "127.0.0.2");
        // With polling every second, the request count must still be unchanged three seconds
        // later, so polls inside the 20 s window send nothing unless forced.
        unit.pollingSeconds = 1;

        int requests = pdu.Requests;
        Thread.Sleep(3000);
        Assert.Equal(requests, pdu.Requests);

        pdu.Dispose();
        // The timeout of 25 is longer than the 20 s window, which gives the silent unit time to be
        // marked unavailable.
        Assert.True(Fixture.WaitFor(() => !device.IsOnline, 25));
        Assert.All(unit.Outlets, o => Assert.False(o.isAvailable));
    }

    [Fact]
    public void Dispose_StopsPolling()
    {
        using var pdu = Fixture.Unit("pdu2", "127.0.0.2");
        var driver = new Driver("127.0.0.2");
        Assert.True(Fixture.WaitFor(() => driver.Device("DP-pdu2-2").IsOnline));
        UnitOf(driver, "127.0.0.2").pollingSeconds = 1;

        driver.Dispose();
        int requests = pdu.Requests;
        // 22 s is longer than the 20 s window, so any poll that survived Dispose would show up as
        // a request.
        Thread.Sleep(22000);
        Assert.Equal(requests, pdu.Requests);
    }
}
