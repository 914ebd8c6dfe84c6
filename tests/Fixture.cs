/*
 * Sets up the process-wide test environment and a helper that stands in for the control system. At
 * module load, SOLNOTEC_ROOT is pointed at a temporary folder for this process, and Console output
 * is redirected into an in-memory writer. Tests then read what the driver printed through Printed,
 * and poll asynchronous effects with WaitFor. Driver builds a real Platform, applies a Host
 * configuration, waits for the paired devices, and logs each one in. Parallel test runs are turned
 * off because the console capture and the environment variable are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Dataprobe.StandIn;
using SOLNOTEC.SDK.Dataprobe.Platform;
using Xunit;
using static Crestron.DeviceDrivers.SDK.DataDrivenConfigurationController;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The driver's folders lie in a temporary folder; the console is captured.</summary>
static class Fixture
{
    /// <summary>
    /// Putting the process ID in the folder name keeps concurrent test runs in separate folders.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "solnotec-tests-" + Environment.ProcessId);
    static readonly StringWriter console = new StringWriter();

    /// <summary>
    /// A module initializer runs before any test code, so the root variable and the console capture
    /// are in place before the first Platform is created.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("SOLNOTEC_ROOT", Root);
        Console.SetOut(TextWriter.Synchronized(console));
    }

    /// <summary>What the driver printed since the last call.</summary>
    public static string Printed()
    {
        lock (console)
        {
            // Reading and clearing happen inside the same lock, so each call returns only the text
            // printed since the previous call.
            string text = console.ToString();
            console.GetStringBuilder().Clear();
            return text;
        }
    }

    public static bool WaitFor(Func<bool> condition, int seconds = 10)
    {
        // The loop checks seconds × 20 times with 50 ms sleeps, so the default of 10 gives 200
        // checks over about 10 seconds. A condition that is already true returns at once, and a
        // timeout returns false instead of throwing.
        for (int i = 0; i < seconds * 20; i++)
        {
            if (condition()) return true;
            Thread.Sleep(50);
        }
        return false;
    }

    public static StandInUnit Unit(string kind, string address, string login = "admin:admin")
    {
        var unit = new StandInUnit(kind, address, 80, login);
        unit.Start();
        return unit;
    }
}

/// <summary>The control system's part: the real Platform, Hosts applied, each paired unit given its Key.</summary>
sealed class Driver : IDisposable
{
    public readonly DriverControllerCreationArgs Args = new DriverControllerCreationArgs();
    public readonly Platform Platform;

    public Driver(string hosts, string key = "admin:admin", int expected = -1)
    {
        // This discards earlier output so that later checks see only what this driver prints.
        Fixture.Printed();
        Platform = new Platform(Args, new DriverImplementationResources());
        Platform.ConfigurationController.ApplyConfigurationItems(ApplyConfigurationAction.Create, "Host", Values(("Hosts", hosts)));
        // With expected left at -1, the count comes from the host list, so "a,,b" gives 2 because
        // empty entries are dropped.
        int count = expected >= 0 ? expected : hosts.Split(',', StringSplitOptions.RemoveEmptyEntries).Length;
        // Using >= lets extra paired devices pass. A timeout fails the constructor.
        Assert.True(Fixture.WaitFor(() => Args.PairedDevices.Count >= count));
        // Passing a null key skips the login, which leaves the devices paired but not logged in.
        if (key != null)
            foreach (var device in Args.PairedDevices.Values)
                Login(device, key);
    }

    /// <summary>
    /// Duplicate names make ToDictionary throw.
    /// </summary>
    public static Dictionary<string, DriverEntityValue?> Values(params (string name, string value)[] values)
        => values.ToDictionary(p => p.name, p => (DriverEntityValue?)new DriverEntityValue(p.value));

    public void Login(PairedDevice device, string key, string address = "")
        => device.Settings.ApplyConfigurationItems(ApplyConfigurationAction.Create, "Pair", Values(("HostAddress", address), ("Key", key)));

    /// <summary>
    /// Single throws when no device or more than one device has this name.
    /// </summary>
    public PairedDevice Device(string name) => Args.PairedDevices.Values.Single(d => d.Name == name);

    public void Dispose() => Platform.Dispose();
}
