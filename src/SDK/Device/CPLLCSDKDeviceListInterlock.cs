/*
 * Makes a button-list device build an interlock list and passes Current reads and setMode calls
 * through to it; if the list is not an interlock list, Current returns an empty string and setMode
 * only logs.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10)
            : base(owner, device, item, number) { }

        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke($"{Name}/{item}/{number}");
            // Takes the cover type from the device given to the constructor.
            return new CPLLCSDKExtensionUIListInterlock(owner, _device.coverType, 100, item, number);
        }
        
        public string Current
        { 
            // Returns empty rather than null when the list is missing or of another type.
            get => (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty; 
        }
        
        public void setMode(string mode)
        {
            onConsole?.Invoke($"Device[{Name}]setMode(){mode}");
            (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
