/*
 * The SDK side of a button-list device: keeps the owning extension and the device, and when
 * constructed builds the device's UI list through newList, then labels its buttons with the
 * device's options. A subclass overrides newList to build another kind of list.
 */
using System;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Builds and keeps a button-list device's UI list.
    /// </summary>
    public class CPLLCSDKDeviceButtonList
    {
        /// <summary>
        /// Reports a console message, by passing.
        /// </summary>
        public Action<string> onConsole;

        /// <summary>
        /// The device's UI list.
        /// </summary>
        protected CPLLCSDKExtensionUIButtonList _list;

        private readonly ICPLLCOwner ownerPriv;
        private readonly SOLNOTECListButtonsDevice devicePriv;

        /// <summary>
        /// Constructor: builds the list and labels its buttons with the device's options.
        /// </summary>
        /// <param name="owner">The extension that owns the list.</param>
        /// <param name="device">The button-list device.</param>
        /// <param name="item">The list's name.</param>
        /// <param name="number">The most buttons the list holds.</param>
        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10)
        {
            ownerPriv = owner;
            devicePriv = device;
            _list = newList(item, number);
            _list.setButtons(device.options);
        }

        /// <summary>
        /// Builds the device's list.
        /// </summary>
        /// <param name="item">The list's name.</param>
        /// <param name="number">The most buttons the list holds.</param>
        /// <returns>The new list.</returns>
        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            return new CPLLCSDKExtensionUIButtonList(item, number);
        }

        /// <summary>
        /// Returns the button-list device.
        /// </summary>
        public SOLNOTECListButtonsDevice getDevice()
        {
            return devicePriv;
        }

        /// <summary>
        /// Returns the extension that owns the list.
        /// </summary>
        public ICPLLCOwner getOwner()
        {
            return ownerPriv;
        }

        /// <summary>
        /// Returns the owner's settings.
        /// </summary>
        public CPLLCSDKExtensionSettings getSettings()
        {
            return ownerPriv.settings;
        }
    }
}
