/*
 * Wraps one button-list device for the control system. The constructor records the owner and
 * device, turns on the console trace when the owner is testing, and only then builds the list
 * through newList, so the trace is already live while the list is made.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using System;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// A device shown as a list of buttons; the list is made by newList.
    /// </summary>
    public class CPLLCSDKDeviceButtonList
    {
        public Action<string> onConsole;
        protected readonly ICPLLCOwner owner;
        protected readonly SOLNOTECListButtonsDevice _device;
        protected readonly CPLLCSDKExtensionUIButtonList _list;

        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number)
        {
            this.owner = owner;
            _device = device;
            Name = device.Name;
            if (owner.isTesting)
            {
                onConsole = global::Crestron.SimplSharp.CrestronConsole.PrintLine;
            }
            _list = newList(item, number);
        }

        public string Name { get; }

        /// <summary>
        /// This is called from the constructor, so an override runs before a subclass's constructor
        /// body. Button ids in the list start at 100.
        /// </summary>
        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke($"{Name}/{item}/{number}");
            return new CPLLCSDKExtensionUIButtonList(owner, _device.coverType, 100, item, number);
        }
    }
}
