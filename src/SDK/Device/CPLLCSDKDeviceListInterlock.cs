/*
 * Makes the button-list device build an interlocked list, then passes reads of the selected option
 * and mode changes on to that list.
 */
using SOLNOTEC.BaseClass;

using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number) { }

        /// <summary>
        /// Gives the interlocked list the owner, the cover type from settings and the value 100
        /// without changing them.
        /// </summary>
        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke($"\tSDK Device [{getDevice().Name}] Build list {{{item}}}.[{number}]");
            return new CPLLCSDKExtensionUIListInterlock(getOwner(), getSettings().coverType, 100, item, number: number);
        }

        public string Current
        {
            get
            {
                // Returns an empty string when _list is null or is not an interlocked list.
                return (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;
            }
        }

        public void setMode(string mode)
        {
            // The log line is written even when the cast gives null and the call is skipped.
            onConsole?.Invoke($"\tCPLLCSDKDeviceListInterlock Device [{getDevice().Name}] setMode [{mode}");
            (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
