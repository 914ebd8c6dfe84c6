/*
 * Represents one numbered outlet of a DataprobeUnit as a relay device. Switching and polling do no
 * network work here; they are forwarded to the owning unit through switchOutlet and Refresh, while
 * the unit pushes outlet state back through the internal setIsOn overloads, which keep isOn and
 * state in step.
 */
namespace SOLNOTEC.Devices
{
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.Support;

    /// <summary>
    /// Dataprobe Outlet
    /// </summary>
    public class DataprobeOutlet : SOLNOTECRelayDevice
    {
        DataprobeUnit _unit;

        /// <summary>Gets the unit reference value</summary>
        public DataprobeUnit Unit => _unit;

        /// <summary>
        /// Two outlets given the same number get the same ID. Polling starts at 60 seconds with 600
        /// as the maximum, and the initial on/off value goes through setIsOn so state matches isOn
        /// from the start.
        /// </summary>
        internal DataprobeOutlet(DataprobeUnit unit, int number, string name, bool isOn) : base()
        {
            _unit = unit;
            ID = $"DataprobeOutlet.{number}";
            Number = number;
            Name = name;
            Address = Unit.Address;
            Manufacturer = Messages.manufacturer;
            Model = unit.Model;
            hasTransition = false;
            hasPolling = true;
            pollingSeconds = 60;
            pollingMax = 600;
            isInitialized = true;
            setIsOn(isOn);
        }

        /// <summary>
        /// Returns true when the name, on/off value, availability or the unit's address changed.
        /// The flag must be computed before the assignments below, because afterwards every
        /// compared field equals its new value and the result would always be false; the outlet is
        /// also marked available again.
        /// </summary>
        internal bool setIsOn(string name, bool value)
        {
            onConsole?.Invoke($"{nameof(DataprobeOutlet)}.{nameof(setIsOn)} outlet{Number} {name} {value}");

            // hidden response/gui indication - should listeners be called?
            bool should = Name != name || isOn != value || !isAvailable || Address != Unit.Address;

            Name = name;
            Model = Unit.Model;
            Address = Unit.Address;
            isAvailable = true;
            setIsOn(value);

            return should;
        }
        /// <summary>
        /// Sets isOn and the move state together so they never disagree; unlike the overload above
        /// it reports no change flag.
        /// </summary>
        internal void setIsOn(bool value)
        {
            onConsole?.Invoke($"{nameof(DataprobeOutlet)}.{nameof(setIsOn)} outlet{Number} {value}");
            isOn = value;
            state = value ? SOLNOTECMoveState.isOn : SOLNOTECMoveState.isOff;
        }

        /// <summary>
        /// Override string converision
        /// </summary>
        /// <returns>Human readable string</returns>
        public override string ToString() => $"#{Number} {Name} {(isOn ? "on" : "off")} {(isAvailable ? string.Empty : "unavailable")}";

        /// <summary>
        /// Runs actions for polling.
        /// </summary>
        public override void pollingUpdate()
        {
            onConsole?.Invoke($"{nameof(DataprobeOutlet)}.{nameof(pollingUpdate)} outlet{Number}");
            // Refreshes the whole unit, not just this outlet.
            Unit.Refresh();
        }

        /// <summary>
        /// Send power on request to switch
        /// </summary>
        public override void setClose()
        {
            onConsole?.Invoke($"{nameof(DataprobeOutlet)}.{nameof(setClose)} outlet{Number}");
            // Close means power on; isOn is left unchanged here.
            Unit.switchOutlet(this, true);
        }

        /// <summary>
        /// Send power off request to switch
        /// </summary>
        public override void setOpen()
        {
            onConsole?.Invoke($"{nameof(DataprobeOutlet)}.{nameof(setOpen)} outlet{Number}");
            Unit.switchOutlet(this, false);
        }

        /// <summary>
        /// Calls setOpen or setClose, depending on current status
        /// </summary>
        public void setToggle()
        {
            onConsole?.Invoke($"{nameof(DataprobeOutlet)}.{nameof(setToggle)} outlet{Number}");
            // The direction comes from the cached isOn, so a second toggle before the unit reports
            // the first change sends the same command again.
            if (isOn) setOpen();
            else      setClose();
        }
    }
}
