/*
 * A button-list device: its name and its options, the labels of its buttons in order. The SDK's
 * button lists build their buttons from it.
 */
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Holds a button-list device's name and options.
    /// </summary>
    public class SOLNOTECListButtonsDevice
    {
        #region PropertiesPrivate
        private string namePriv = string.Empty;
        private List<string> optionsPriv = new List<string>();
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the device's display name.
        /// </summary>
        public string Name { get { return namePriv; } set { namePriv = value; } }

        /// <summary>
        /// Gets or sets the device's options, the button labels in order.
        /// </summary>
        public List<string> options { get { return optionsPriv; } set { optionsPriv = value; } }
        #endregion
    }
}
