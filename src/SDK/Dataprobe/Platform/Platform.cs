/*
 * Links a configured list of hosts to a device object and pairs each power unit it reports as a
 * list of switchable relays. The constructor adds a "Hosts" setting and wires the device's add and
 * update callbacks. Configuration applies queue a background link of those hosts. The device then
 * calls pairDevice for each new unit, which stores a relay handle by unit ID. It calls
 * updateDevice to push outlet states and names into that handle. Each paired unit's HostAddress
 * and Key settings are applied as its address and login on a pool thread.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Definitions;

using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SOLNOTEC.SDK.Dataprobe.Platform
{
    public class Platform : CPLLCSDKPlatform
    {
        /// <summary>
        /// False until the first link is queued; after that, applies re-link only when filterUpdate
        /// sees the Hosts value changed.
        /// </summary>
        bool initEnd;
        /// <summary>
        /// Serializes Link calls, because each apply queues handleApplyConfigurationItems on its
        /// own pool thread and two can overlap.
        /// </summary>
        readonly object linkLock = new object();

        /// <summary>
        /// Reports units through onAdd and onUpdate once linked; this class disposes it in Dispose.
        /// </summary>
        private readonly SOLNOTECDataprobe ipDevice = new SOLNOTECDataprobe();
        /// <summary>
        /// Relay handles keyed by unit ID; every access in this class takes a lock on the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<string, CPLLCSDKPairedListRelays> outletPair = new Dictionary<string, CPLLCSDKPairedListRelays>();

        public Platform(DriverControllerCreationArgs args, DriverImplementationResources resources)
            : base(args, resources, _def, nameof(Platform), "Uses PDU-MIB to query outlet connected equipment names+status and switch on/off/reboot")  // base inits, copies in our definition
        {
            try
            {
                // Runs before initPairedDevice; any exception from either call is passed to
                // onException instead of failing construction.
                initIPDevice();
                initPairedDevice();
            }
            catch (Exception ex)
            {
                onException("constructor failed", ex);
            }
        }

        /// <summary>
        /// Must be static because the base constructor call references it before instance fields
        /// exist.
        /// </summary>
        private static SOLNOTECBaseDevice _def = new SOLNOTECBaseDevice() { Name = "Dataprobe", URL = "https://www.dataprobe.com/powerswitch-home/" };

        public override void Dispose()
        {
            onConsole?.Invoke("handleDispose()");
            ipDevice.Dispose();
            base.Dispose();  // base handles dispose
        }

        protected override void handleDebug()
        {
            onConsole?.Invoke("handleDebug()");

            // The base runs first, then the current onConsole is pushed down, because the device,
            // each unit and each outlet hold their own delegate reference assigned earlier.
            base.handleDebug();

            ipDevice.onConsole = onConsole;
            foreach (var unit in ipDevice.Units)
            {
                unit.onConsole = onConsole;
                foreach (DataprobeOutlet outlet in unit.Outlets)
                {
                    outlet.onConsole = onConsole;
                }
            }
        }

        private void initIPDevice()
        {
            onConsole?.Invoke("initIPDevice");

            setIO(new CPLLCIO(IO, Options));

            if (isTesting) // set inside base when creating
            {
                // Console output from the IO object is wired only when testing.
                io.onConsole = toConsole;
            }
            io.onException = onException;

            // add the driver commands to apply the configuration items
            io.addStep("Host");
            io.addHelpLink(_def.URL);
            io.addString("Hosts", "list of IP addresses", "IP", string.Empty, false, false);

            CPLLCIO.fillIn(io.Args.Definition.Items);

            ConfigurationController = new DelegateDataDrivenConfigurationController(io.Args, ApplyConfigurationItems);
            io.ConfigurationController = ConfigurationController;
        }

        private void initPairedDevice()
        {
            onConsole?.Invoke("initPairedDevice");

            ipDevice.onConsole = onConsole;
            ipDevice.onException = onException;
            ipDevice.onError = onError;

            ipDevice.onAdd = pairDevice;
            ipDevice.onUpdate = updateDevice;
        }

        // do the connects
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke(string.Format("ApplyConfigurationItems({0}): action:{1} stepId:{2}", nameof(Platform), action, stepId));

            try
            {
                if (stepId == Resources.StepId)
                {
                    return null;
                }

                // Runs the base apply first so ConfigurationErrors is filled before the check
                // below.
                base.ApplyConfigurationItems(action, stepId, values);

                // create or reset
                if ((action == DataDrivenConfigurationController.ApplyConfigurationAction.Create || (action == DataDrivenConfigurationController.ApplyConfigurationAction.RestoreDefaults && stepId == "Host")) && ConfigurationErrors.Count == 0)
                {
                    // when updating paired UI must be complete first
                    if (!initEnd || filterUpdate())
                    {
                        // For example, the first Create with no errors queues a link. A later
                        // Create with Hosts unchanged does not. RestoreDefaults on a step other
                        // than "Host" never links.
                        initEnd = true;
                        // Queued so the apply returns before linking; the returned errors
                        // therefore never include link failures.
                        ThreadPool.QueueUserWorkItem(state => handleApplyConfigurationItems());  // call after update
                    }
                }
            }
            catch (Exception e)
            {
                onException("apply failed", e);
            }
            // Reached on success, on early skip-free paths and after a caught exception alike.
            return handleApplyConfigurationItemsReturn();
        }

        private bool filterUpdate() // true if new or changed since last time
        {
            onConsole?.Invoke("filterUpdate");
            // False when the Hosts item is absent.
            return IO.ContainsKey("Hosts") && IO["Hosts"].Changed;
        }

        // process configuration changes
        private void handleApplyConfigurationItems()
        {
            onConsole?.Invoke("linkAddressConfig");

            try
            {
                // Commas, semicolons and spaces all separate hosts, and empty pieces are dropped.
                // So "hostA, hostB;hostC" gives three hosts, and an empty value gives an empty
                // array.
                string[] hosts = io.getString("Hosts").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                lock (linkLock)
                {
                    ipDevice.Link(hosts);
                }
                // Skipped when Link throws, since control jumps to the catch.
                onEnd();
            }
            catch (Exception e)
            {
                onException("linkAddressConfig", e);
            }
        }

        // pair new device
        private void pairDevice(SOLNOTECBaseDevice _device)
        {
            onConsole?.Invoke("pairDevice:" + _device.ID + ":" + _device.Name);

            try
            {
                DataprobeUnit unit = _device as DataprobeUnit;
                // Non-unit devices and devices rejected by filterPairedDevice are ignored without
                // pairing.
                if (unit == null || filterPairedDevice(_device))
                {
                    return;
                }

                // One relay slot per outlet up to MaxOutlets; setupPairApply adds the per-unit
                // settings.
                CPLLCSDKPairedListRelays ipHandle = new CPLLCSDKPairedListRelays(this, unit, "PowerController", unit.MaxOutlets, isTesting, setupPairApply, true);
                ipHandle.onApplied = paired => customUpdateDevice(paired, unit);
                lock (outletPair)
                {
                    // Indexer assignment replaces an earlier handle with the same unit ID instead
                    // of throwing on the duplicate.
                    outletPair[unit.ID] = ipHandle;
                }

                establishPairedDevice(ipHandle, _device, DeviceUxCategory.PowerController);
            }
            catch (Exception e)
            {
                onException("pairDevice", e);
            }
        }

        private void setupPairApply(CPLLCSDKPairedListRelays ipHandle)
        {
            onConsole?.Invoke("setupPairApply");

            // The values stored here are read back in customUpdateDevice when the pairing is
            // applied.
            ipHandle.Settings.addString("HostAddress", "host address where the device is located", "IP", string.Empty, false, false);
            ipHandle.Settings.addString("Key", "host key", "Key", string.Empty, false, false);
        }


        private void customUpdateDevice(CPLLCSDKPairedListRelays ipHandle, DataprobeUnit device)  // corresponding add. check old/new and do any customization desired
        {
            onConsole?.Invoke("customUpdateDevice change IP:" + device.Address);

            var address = ipHandle.Settings.getString("HostAddress");
            var key = ipHandle.Settings.getString("Key");

            // Settings are read on the calling thread; only the login runs on the pool thread.
            ThreadPool.QueueUserWorkItem(state => loginPaired(device, address, key)); // change login in new thread to not block
        }

        // a non-empty HostAddress is where the unit now stands; Key is its login as user:password
        private void loginPaired(DataprobeUnit device, string address, string key)
        {
            onConsole?.Invoke("loginPaired:" + device.ID + ":" + address);

            try
            {
                if (!string.IsNullOrWhiteSpace(address))
                {
                    device.Address = address.Trim();
                }
                // With a count of 2, only the first colon splits. "admin:pa:ss" gives user "admin"
                // and password "pa:ss". "admin" gives an empty password, and a null key gives an
                // empty user and password.
                string[] login = (key ?? string.Empty).Split(new[] { ':' }, 2);
                device.setLogin(login[0], login.Length > 1 ? login[1] : string.Empty);
            }
            catch (Exception e)
            {
                onException("loginPaired", e);
            }
        }

        // update existing device
        private void updateDevice(SOLNOTECBaseDevice _device)
        {
            onConsole?.Invoke("updateDevice: " + _device.ID);

            try
            {
                DataprobeUnit unit = _device as DataprobeUnit;
              
                CPLLCSDKPairedListRelays ipHandle = null;
                if (unit != null)
                {
                    lock (outletPair)
                    {
                        // The handle is found by matching its Device to this unit, not by the ID
                        // key.
                        ipHandle = outletPair.Values.FirstOrDefault(p => p.Device == unit);
                    }
                }

                // update the UI
                if (ipHandle != null)
                {
                    bool changedAny = false;
                    foreach (DataprobeOutlet outlet in unit.Outlets)
                    {
                        outlet.onConsole = onConsole;
                        // Outlet numbers start at 1 and relay slots at 0, so outlet 1 maps to slot
                        // 0.
                        ipHandle.setRelay(outlet.Number - 1, outlet);
                        // setDeviceName is evaluated before "|| changedAny" so it runs for every
                        // outlet instead of being short-circuited once a change is seen.
                        changedAny = ipHandle.setDeviceName(outlet.Number - 1, outlet.Name) || changedAny;
                    }
                    if (changedAny)
                    {
                        // Refreshed once per update, only when at least one outlet name changed.
                        ipHandle.refreshNames();  // queue in edss for updating device names if name list changed for at least one device reqested change
                    }
                }
                // Called whether or not a paired handle was found.
                onUpdate(_device);
            }
            catch (Exception e)
            {
                onException("updateDevice", e);

            }
        }
    }
}
