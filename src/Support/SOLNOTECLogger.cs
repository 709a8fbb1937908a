/*
 * Collects a driver's debug messages: between Start and Stop, each message given to Log is handed
 * to displayMessage; outside them messages are dropped.
 */
using System;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// Hands debug messages on while collecting.
	/// </summary>
	public class SOLNOTECLogger
	{
		/// <summary>
		/// Shows a collected message.
		/// </summary>
		public Action<string> displayMessage;

		private volatile bool collectingPriv;

		/// <summary>
		/// Starts collecting.
		/// </summary>
		public void Start()
		{
			collectingPriv = true;
		}

		/// <summary>
		/// Stops collecting.
		/// </summary>
		public void Stop()
		{
			collectingPriv = false;
		}

		/// <summary>
		/// Hands a message to displayMessage, while collecting.
		/// </summary>
		/// <param name="message">Text to show.</param>
		public void Log(string message)
		{
			if (collectingPriv)
				displayMessage?.Invoke(message);
		}
	}
}
