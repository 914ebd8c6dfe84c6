// Stand-in for the control system's driver SDK: the configuration steps it shows, the values it
// applies, and the paired devices it keeps. It stores and hands on what it is given; the control
// system itself can't be had here. Only what the driver and the example call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK
{
    public enum DeviceUxCategory { PowerController }

    /// <summary>What the control system hands a driver it creates; it lists the devices the driver pairs.</summary>
    public class DriverControllerCreationArgs
    {
        public ConcurrentDictionary<string, PairedDevice> PairedDevices { get; } = new ConcurrentDictionary<string, PairedDevice>();
    }

    public class DriverImplementationResources
    {
        /// <summary>The step the control system answers from the driver's resources.</summary>
        public string StepId { get; set; } = "Resources";
    }

    /// <summary>Errors by item name.</summary>
    public class ConfigurationItemErrors : Dictionary<string, string> { }

    public class ConfigurationStep
    {
        public string Id { get; set; }
        public string HelpUrl { get; set; }
    }

    public class ConfigurationItem
    {
        public string Id { get; set; }
        public string StepId { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public bool Required { get; set; }
        public bool Secret { get; set; }
    }

    public class ConfigurationDefinition
    {
        public List<ConfigurationStep> Steps { get; } = new List<ConfigurationStep>();
        public List<ConfigurationItem> Items { get; } = new List<ConfigurationItem>();
    }

    public class DataDrivenConfigurationArgs
    {
        public ConfigurationDefinition Definition { get; } = new ConfigurationDefinition();
    }

    public abstract class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction { Create, RestoreDefaults }

        protected DataDrivenConfigurationController(DataDrivenConfigurationArgs args) { Args = args; }

        /// <summary>The steps and items the control system offers.</summary>
        public DataDrivenConfigurationArgs Args { get; }

        /// <summary>The control system applies the values of one step.</summary>
        public abstract ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);
    }

    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        readonly Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply;

        public DelegateDataDrivenConfigurationController(DataDrivenConfigurationArgs args, Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply)
            : base(args) { this.apply = apply; }

        public override ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
            => apply(action, stepId, values);
    }

    /// <summary>One paired device as the control system keeps it: its pair settings and its relays.</summary>
    public class PairedDevice
    {
        readonly Action<int, bool> switchRelay;

        public PairedDevice(string id, string name, DeviceUxCategory category, DataDrivenConfigurationController settings, int relayCount, Action<int, bool> switchRelay)
        {
            Id = id;
            Name = name;
            Category = category;
            Settings = settings;
            RelayNames = new string[relayCount];
            RelayStates = new bool[relayCount];
            this.switchRelay = switchRelay;
        }

        public string Id { get; }
        public string Name { get; }
        public DeviceUxCategory Category { get; }
        public DataDrivenConfigurationController Settings { get; }
        /// <summary>The relay names and states, as the driver last handed them.</summary>
        public string[] RelayNames { get; }
        public bool[] RelayStates { get; }
        public bool IsOnline { get; set; }

        /// <summary>The control system's on/off for one relay slot.</summary>
        public void SwitchRelay(int slot, bool on) => switchRelay(slot, on);
    }
}
