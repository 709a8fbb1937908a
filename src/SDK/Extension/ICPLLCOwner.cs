/*
 * The extension that owns a device's UI list, handed in by the caller, and the settings it holds
 * for its lists.
 */
namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// The extension that owns a device's UI list.
    /// </summary>
    public interface ICPLLCOwner
    {
        /// <summary>
        /// Gets the extension's settings.
        /// </summary>
        CPLLCSDKExtensionSettings settings { get; }
    }

    /// <summary>
    /// The settings an extension holds for its lists.
    /// </summary>
    public class CPLLCSDKExtensionSettings
    {
        private string coverTypePriv = string.Empty;

        /// <summary>
        /// Gets or sets the cover type of the extension's lists.
        /// </summary>
        public string coverType { get { return coverTypePriv; } set { coverTypePriv = value; } }
    }
}
