/*
 * The base of the drivers' cloud clients: the callbacks a client raises while it links and polls
 * (console messages, exceptions, errors, the start and end of a link, a refused login, and each
 * sensor device added or updated), whether it is linked and online, and its polling interval.
 * Dispose and pollingSeconds are virtual, for each client to fill in.
 */
using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Callbacks and state shared by the cloud clients.
    /// </summary>
    public class SOLNOTECBaseActions : IDisposable
    {
        /// <summary>
        /// Reports a console message, by passing.
        /// </summary>
        public Action<string> onConsole;

        /// <summary>
        /// Reports a problem, by passing.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Reports an error for the driver to show.
        /// </summary>
        public Action<string> onError;

        /// <summary>
        /// Fires when a link begins.
        /// </summary>
        public Action onBegin;

        /// <summary>
        /// Fires when a link has ended well.
        /// </summary>
        public Action onEnd;

        /// <summary>
        /// Fires when the login is blank or refused.
        /// </summary>
        public Action onInvalidLogin;

        /// <summary>
        /// Fires for each sensor device found.
        /// </summary>
        public Action<SOLNOTECSensorDevice> onAdd;

        /// <summary>
        /// Fires for each sensor device whose state changed.
        /// </summary>
        public Action<SOLNOTECSensorDevice> onUpdate;

        #region PropertiesPrivate
        private bool isLinkedPriv;
        private bool isOnlinePriv;
        private int pollingSecondsPriv;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether the client is linked.
        /// </summary>
        public bool isLinked { get { return isLinkedPriv; } set { isLinkedPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the service last answered.
        /// </summary>
        public bool isOnline { get { return isOnlinePriv; } set { isOnlinePriv = value; } }

        /// <summary>
        /// Gets or sets the polling interval in seconds.
        /// </summary>
        public virtual int pollingSeconds { get { return pollingSecondsPriv; } set { pollingSecondsPriv = value; } }
        #endregion

        /// <summary>
        /// Releases the client's resources.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
