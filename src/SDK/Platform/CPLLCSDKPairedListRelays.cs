using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// One paired device with a fixed number of relay slots: its pair settings, the relays bound
    /// to its slots and their names, as handed to the control system.
    /// </summary>
    public class CPLLCSDKPairedListRelays
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        /// <summary>Raised when the control system applies the pair settings.</summary>
        public Action<CPLLCSDKPairedListRelays> onApplied;

        private readonly SOLNOTECRelayDevice[] _relays;
        private readonly string[] _names;
        private PairedDevice _paired;

        public CPLLCSDKPairedListRelays(ICPLLCOwner owner, SOLNOTECBaseDevice device, string itemName, int count, bool isTesting, Action<CPLLCSDKPairedListRelays> setup, bool hasSettings)
        {
            Owner = owner;
            Device = device;
            ItemName = itemName;
            _relays = new SOLNOTECRelayDevice[count];
            _names = new string[count];
            if (isTesting)
            {
                onConsole = text => global::Crestron.SimplSharp.CrestronConsole.PrintLine(itemName + " " + text);
            }
            onConsole?.Invoke("CPLLCSDKPairedListRelays " + device.ID + " " + count);

            Settings = new CPLLCIO(new Dictionary<string, CPLLCIOValue>(), new Dictionary<string, string>()) { onConsole = onConsole };
            if (hasSettings)
            {
                setup?.Invoke(this);
                Settings.ConfigurationController = new DelegateDataDrivenConfigurationController(Settings.Args, apply);
            }
        }

        public ICPLLCOwner Owner { get; }
        public SOLNOTECBaseDevice Device { get; }
        public string ItemName { get; }
        /// <summary>The pair settings.</summary>
        public CPLLCIO Settings { get; }

        private ConfigurationItemErrors apply(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke("CPLLCSDKPairedListRelays.apply " + Device.ID + " " + action);
            ConfigurationItemErrors errors = Settings.apply(stepId, values);
            if (errors.Count == 0)
            {
                onApplied?.Invoke(this);
            }
            return errors;
        }

        /// <summary>
        /// Binds a slot to a relay: the control system's on/off for the slot switches it.
        /// </summary>
        public void setRelay(int slot, SOLNOTECRelayDevice relay)
        {
            onConsole?.Invoke("CPLLCSDKPairedListRelays.setRelay " + slot);
            if (slot >= 0 && slot < _relays.Length)
            {
                _relays[slot] = relay;
            }
        }

        /// <summary>
        /// True when the slot's name changed.
        /// </summary>
        public bool setDeviceName(int slot, string name)
        {
            onConsole?.Invoke("CPLLCSDKPairedListRelays.setDeviceName " + slot + " " + name);
            if (slot < 0 || slot >= _names.Length || _names[slot] == name)
            {
                return false;
            }
            _names[slot] = name;
            return true;
        }

        /// <summary>
        /// Hands the slot names to the control system.
        /// </summary>
        public void refreshNames()
        {
            onConsole?.Invoke("CPLLCSDKPairedListRelays.refreshNames " + Device.ID);
            if (_paired != null)
            {
                Array.Copy(_names, _paired.RelayNames, _names.Length);
            }
        }

        /// <summary>
        /// Hands the device's availability and the relay states to the control system.
        /// </summary>
        internal void update()
        {
            onConsole?.Invoke("CPLLCSDKPairedListRelays.update " + Device.ID);
            if (_paired == null)
            {
                return;
            }
            _paired.IsOnline = Device.isAvailable;
            for (int slot = 0; slot < _relays.Length; slot++)
            {
                _paired.RelayStates[slot] = _relays[slot]?.isOn ?? false;
            }
        }

        /// <summary>
        /// The control system's record of this device.
        /// </summary>
        internal PairedDevice pair(DeviceUxCategory category)
        {
            onConsole?.Invoke("CPLLCSDKPairedListRelays.pair " + Device.ID);
            _paired = new PairedDevice(Device.ID, Device.Name, category, Settings.ConfigurationController, _relays.Length, switchRelay);
            refreshNames();
            update();
            return _paired;
        }

        private void switchRelay(int slot, bool on)
        {
            onConsole?.Invoke("CPLLCSDKPairedListRelays.switchRelay " + slot + " " + on);
            try
            {
                SOLNOTECRelayDevice relay = slot >= 0 && slot < _relays.Length ? _relays[slot] : null;
                if (on)
                {
                    relay?.setClose();
                }
                else
                {
                    relay?.setOpen();
                }
            }
            catch (Exception ex)
            {
                onException?.Invoke("CPLLCSDKPairedListRelays.switchRelay", ex);
            }
        }
    }
}
