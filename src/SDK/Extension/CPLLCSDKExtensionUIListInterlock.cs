/*
 * A button list in which one option at most is selected. setMode selects the button labelled with
 * the mode, or none when no button has that label, and Current gives the selected label or empty.
 * The owner, the cover type and the value it is given are kept as they are.
 */
namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// An interlocked button list.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        #region PropertiesPrivate
        private readonly ICPLLCOwner ownerPriv;
        private readonly string coverTypePriv;
        private readonly int valuePriv;
        private int selectedPriv = -1;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The extension that owns the list.</param>
        /// <param name="coverType">The list's cover type.</param>
        /// <param name="value">The list's value.</param>
        /// <param name="item">The list's name.</param>
        /// <param name="number">The most buttons it holds.</param>
        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, string coverType, int value, string item, int number = 10) : base(item, number)
        {
            ownerPriv = owner;
            coverTypePriv = coverType;
            valuePriv = value;
        }

        #region Properties
        /// <summary>
        /// Gets the extension that owns the list.
        /// </summary>
        public ICPLLCOwner owner { get { return ownerPriv; } }

        /// <summary>
        /// Gets the list's cover type.
        /// </summary>
        public string coverType { get { return coverTypePriv; } }

        /// <summary>
        /// Gets the list's value.
        /// </summary>
        public int value { get { return valuePriv; } }

        /// <summary>
        /// Gets the selected option's label, or empty when none is selected.
        /// </summary>
        public string Current { get { return selectedPriv >= 0 && selectedPriv < buttons.Count ? buttons[selectedPriv] : string.Empty; } }
        #endregion

        /// <summary>
        /// Selects the option labelled mode, and none when no button has that label.
        /// </summary>
        /// <param name="mode">Label of the option to select.</param>
        public void setMode(string mode)
        {
            selectedPriv = buttons.IndexOf(mode);
        }
    }
}
