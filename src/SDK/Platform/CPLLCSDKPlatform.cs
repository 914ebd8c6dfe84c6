/*
 * Serves as the base of a control-system driver: it holds the configuration state, follows a debug
 * switch that turns the console trace on and off, keeps the paired devices by ID and polls them
 * from a one-second timer. Subclasses hand devices to establishPairedDevice. From then on poll
 * calls each device's pollingUpdate on its own schedule, and onUpdate pushes the device's state
 * back through its CPLLCSDKPairedListRelays. Configuration applies go through io, which setIO
 * sets, and their errors are kept for handleApplyConfigurationItemsReturn.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// The base of a driver the control system creates: its configuration, its log switch, the
    /// devices it pairs and their polling.
    /// </summary>
    public class CPLLCSDKPlatform : ReflectedAttributeDriverEntity, ICPLLCOwner, IDisposable
    {
        public Action<string> onConsole;

        /// <summary>
        /// These are the control system's creation args; establishPairedDevice writes each paired
        /// record into their PairedDevices under the device ID.
        /// </summary>
        private readonly DriverControllerCreationArgs _args;
        private readonly SOLNOTECDebugSwitch _debug;
        /// <summary>
        /// Holds the paired handles keyed by device ID. It is locked on itself because the timer
        /// thread reads it while subclasses add to it.
        /// </summary>
        private readonly Dictionary<string, CPLLCSDKPairedListRelays> _paired = new Dictionary<string, CPLLCSDKPairedListRelays>();
        /// <summary>
        /// Holds the next poll time of each device object in UTC; it is only touched by poll while
        /// it holds the _paired lock.
        /// </summary>
        private readonly Dictionary<SOLNOTECBaseDevice, DateTime> _pollDue = new Dictionary<SOLNOTECBaseDevice, DateTime>();
        private readonly Timer _polling;

        protected CPLLCSDKPlatform(DriverControllerCreationArgs args, DriverImplementationResources resources, SOLNOTECBaseDevice definition, string name, string description)
        {
            _args = args;
            Resources = resources;
            Definition = definition;
            Name = name;
            Description = description;

            // The log switch of the driver's own library sets isTesting, from the start on.
            _debug = new SOLNOTECDebugSwitch(GetType().Assembly, name, false) { onException = onException };
            // The switch's change handler is the only place that sets isTesting, and handleDebug
            // then rebuilds the trace delegates.
            _debug.onChanged = on =>
            {
                isTesting = on;
                handleDebug();
            };
            _debug.Start();

            // Fires poll first after one second and then every second, on a thread-pool thread.
            // The per-device schedule lives in _pollDue, so this period is only the resolution.
            _polling = new Timer(poll, null, 1000, 1000);
        }

        public ReflectedAttributeDriverEntity Entity => this;
        public bool isTesting { get; private set; }
        public string Name { get; }
        public string Description { get; }
        public SOLNOTECBaseDevice Definition { get; }
        public DriverImplementationResources Resources { get; }
        /// <summary>The applied configuration values by item name.</summary>
        public Dictionary<string, CPLLCIOValue> IO { get; } = new Dictionary<string, CPLLCIOValue>();
        /// <summary>The default configuration values by item name.</summary>
        public Dictionary<string, string> Options { get; } = new Dictionary<string, string>();
        public DataDrivenConfigurationController ConfigurationController { get; protected set; }
        protected CPLLCIO io { get; private set; }
        protected ConfigurationItemErrors ConfigurationErrors { get; private set; } = new ConfigurationItemErrors();

        protected void setIO(CPLLCIO value)
        {
            io = value;
        }

        public virtual void Dispose()
        {
            onConsole?.Invoke("CPLLCSDKPlatform.Dispose");
            _polling.Dispose();
            _debug.Dispose();
        }

        /// <summary>
        /// The log switch changed: the trace follows isTesting.
        /// </summary>
        protected virtual void handleDebug()
        {
            // With tracing off, onConsole is null, so every onConsole?.Invoke in this class does
            // nothing. The same delegate is handed to the debug switch.
            onConsole = isTesting ? toConsole : (Action<string>)null;
            _debug.onConsole = onConsole;
            onConsole?.Invoke("CPLLCSDKPlatform.handleDebug " + isTesting);
        }

        protected void toConsole(string text)
        {
            _debug.Log(text);
        }

        protected void onException(string phase, Exception ex)
        {
            // Prints whatever the value of isTesting, prefixed by the driver name and the phase.
            global::Crestron.SimplSharp.CrestronConsole.PrintLine(Name + " " + phase + ": " + ex.Message);
        }

        /// <summary>
        /// An error the user is told of.
        /// </summary>
        protected void onError(string text)
        {
            global::Crestron.SimplSharp.CrestronConsole.PrintLine(Name + " error: " + text);
        }

        protected void onEnd()
        {
            onConsole?.Invoke("CPLLCSDKPlatform.onEnd");
        }

        /// <summary>
        /// Hands a paired device's availability and relay states to the control system.
        /// </summary>
        protected void onUpdate(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke("CPLLCSDKPlatform.onUpdate " + device.ID);
            CPLLCSDKPairedListRelays handle;
            lock (_paired)
            {
                // Matches by device object rather than by ID, so the object passed must be the one
                // that was paired; when nothing matches, nothing happens.
                handle = _paired.Values.FirstOrDefault(p => p.Device == device);
            }
            handle?.update();
        }

        protected virtual ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke("CPLLCSDKPlatform.ApplyConfigurationItems " + action + " " + stepId);
            // Without io there is nothing to check and an empty error set is used. Either way the
            // result is kept for handleApplyConfigurationItemsReturn.
            ConfigurationErrors = io?.apply(stepId, values) ?? new ConfigurationItemErrors();
            return ConfigurationErrors;
        }

        protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
        {
            onConsole?.Invoke("CPLLCSDKPlatform.handleApplyConfigurationItemsReturn " + ConfigurationErrors.Count);
            return ConfigurationErrors;
        }

        /// <summary>
        /// True when the device is paired already.
        /// </summary>
        protected bool filterPairedDevice(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke("CPLLCSDKPlatform.filterPairedDevice " + device.ID);
            lock (_paired)
            {
                // Looks up by ID, so a different device object with the same ID counts as already
                // paired.
                return _paired.ContainsKey(device.ID);
            }
        }

        /// <summary>
        /// Hands the paired device to the control system; from now on it is polled.
        /// </summary>
        protected void establishPairedDevice(CPLLCSDKPairedListRelays handle, SOLNOTECBaseDevice device, DeviceUxCategory category)
        {
            onConsole?.Invoke("CPLLCSDKPlatform.establishPairedDevice " + device.ID + " " + category);
            try
            {
                handle.onException = onException;
                lock (_paired)
                {
                    // The same ID replaces any earlier handle. pair then builds the record and
                    // copies the names and current state into it.
                    _paired[device.ID] = handle;
                }
                _args.PairedDevices[device.ID] = handle.pair(category);
            }
            catch (Exception ex)
            {
                onException("establishPairedDevice", ex);
            }
        }

        /// <summary>
        /// Each paired device with polling is polled every pollingSeconds, at most pollingMax apart.
        /// </summary>
        private void poll(object state)
        {
            // Devices due this tick are collected under the lock and polled after it is released,
            // so a slow pollingUpdate does not hold up pairing or onUpdate.
            List<SOLNOTECBaseDevice> due = new List<SOLNOTECBaseDevice>();
            lock (_paired)
            {
                foreach (SOLNOTECBaseDevice device in _paired.Values.Select(p => p.Device).Where(p => p.hasPolling))
                {
                    // Interval in seconds: pollingSeconds 30 with pollingMax 10 gives 10;
                    // pollingMax 0 leaves 30; pollingSeconds 0 or below gives 1.
                    int seconds = Math.Max(1, device.pollingMax > 0 ? Math.Min(device.pollingSeconds, device.pollingMax) : device.pollingSeconds);
                    if (!_pollDue.TryGetValue(device, out DateTime at))
                    {
                        // The first tick that sees a device only schedules it, so the device's
                        // first poll comes one interval later.
                        _pollDue[device] = DateTime.UtcNow.AddSeconds(seconds);
                    }
                    else if (at <= DateTime.UtcNow)
                    {
                        // The next time counts from now rather than from the old due time, so late
                        // ticks push the schedule back instead of bunching polls. A changed
                        // interval takes effect here.
                        _pollDue[device] = DateTime.UtcNow.AddSeconds(seconds);
                        due.Add(device);
                    }
                }
            }
            foreach (SOLNOTECBaseDevice device in due)
            {
                try
                {
                    device.pollingUpdate();
                }
                catch (Exception ex)
                {
                    // A failure in one device is reported, and the rest of the list is still
                    // polled.
                    onException("polling " + device.ID, ex);
                }
            }
        }
    }
}
