// The control system's part, in its shortest form: it creates the driver, applies the Host step,
// applies each paired unit's settings, prints the outlets, sends relay commands and prints again.
// usage: Example HOSTS KEY [NAME/OUTLET=on|off ...]   (HOSTS comma-separated, KEY user:password)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using static Crestron.DeviceDrivers.SDK.DataDrivenConfigurationController;

// Drives the platform driver from the command line. It lists each configuration step with its item
// ids, applies the Host step from the first argument, then applies each paired unit's Pair step
// with the key from the second argument. It prints the outlets and switches outlets as the later
// arguments ask. Every later step reads the paired-device list held in args0.
var args0 = new DriverControllerCreationArgs();
var driver = new SOLNOTEC.SDK.Dataprobe.Platform.Platform(args0, new DriverImplementationResources());
foreach (var step in driver.ConfigurationController.Args.Definition.Steps)
    Console.WriteLine($"step {step.Id} ({step.HelpUrl}): {string.Join(", ", driver.ConfigurationController.Args.Definition.Items.Where(i => i.StepId == step.Id).Select(i => i.Id))}");

driver.ConfigurationController.ApplyConfigurationItems(ApplyConfigurationAction.Create, "Host",
    new Dictionary<string, DriverEntityValue?> { ["Hosts"] = new DriverEntityValue(args.Length > 0 ? args[0] : "") });
Thread.Sleep(5000);  // discovery takes 3 seconds, pairing follows it

foreach (var device in args0.PairedDevices.Values)
    device.Settings.ApplyConfigurationItems(ApplyConfigurationAction.Create, "Pair",
        new Dictionary<string, DriverEntityValue?> { ["HostAddress"] = new DriverEntityValue(""), ["Key"] = new DriverEntityValue(args.Length > 1 ? args[1] : "") });
// Polls every 100 ms and stops after 80 tries (about 8 seconds) or once no paired unit is offline;
// an empty list ends it at once.
for (int i = 0; i < 80 && args0.PairedDevices.Values.Any(d => !d.IsOnline); i++) Thread.Sleep(100);

void print()
{
    foreach (var device in args0.PairedDevices.Values.OrderBy(d => d.Name))
    {
        Console.WriteLine($"{device.Name} ({device.Category}) {(device.IsOnline ? "online" : "unavailable")}");
        // Slots without a name are skipped, so each printed number is the slot index plus one.
        for (int slot = 0; slot < device.RelayNames.Length; slot++)
            if (device.RelayNames[slot] != null)
                Console.WriteLine($"  {slot + 1} {device.RelayNames[slot]}: {(device.RelayStates[slot] ? "on" : "off")}");
    }
}
print();

foreach (var command in args.Skip(2))
{
    // "Lamp/2=on" splits into Lamp, 2 and on; the outlet number is 1-based, hence the minus one
    // below, and any state but "on" switches off.
    var parts = command.Split('/', '=');
    var device = args0.PairedDevices.Values.FirstOrDefault(d => d.Name == parts[0]);
    Console.WriteLine($"relay {command}{(device == null ? ": no such unit" : "")}");
    device?.SwitchRelay(int.Parse(parts[1]) - 1, parts[2] == "on");
}
if (args.Length > 2)
{
    Thread.Sleep(1000);
    print();
}
driver.Dispose();
