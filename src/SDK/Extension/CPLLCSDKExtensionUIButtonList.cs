/*
 * An extension's UI list of buttons: named item, with at most number buttons, labelled in order
 * with the options it is given; options past number are left out.
 */
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A UI list of labelled buttons.
    /// </summary>
    public class CPLLCSDKExtensionUIButtonList
    {
        #region PropertiesPrivate
        private readonly string itemPriv;
        private readonly int numberPriv;
        private List<string> buttonsPriv = new List<string>();
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="item">The list's name.</param>
        /// <param name="number">The most buttons it holds.</param>
        public CPLLCSDKExtensionUIButtonList(string item, int number)
        {
            itemPriv = item;
            numberPriv = number;
        }

        #region Properties
        /// <summary>
        /// Gets the list's name.
        /// </summary>
        public string item { get { return itemPriv; } }

        /// <summary>
        /// Gets the most buttons the list holds.
        /// </summary>
        public int number { get { return numberPriv; } }

        /// <summary>
        /// Gets the button labels, in order.
        /// </summary>
        public List<string> buttons { get { return buttonsPriv; } }
        #endregion

        /// <summary>
        /// Labels the buttons with options, the first number of them.
        /// </summary>
        /// <param name="options">Labels in order.</param>
        public void setButtons(IEnumerable<string> options)
        {
            buttonsPriv = (options ?? Enumerable.Empty<string>()).Take(number).ToList();
        }
    }
}
