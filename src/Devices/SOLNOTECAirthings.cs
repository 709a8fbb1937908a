/*
 * Keeps the driver's sensors in step with a cloud air-quality service. It signs in with OAuth2
 * client credentials, holds the bearer token, reads the device list and each device's latest
 * reading, and folds them into AirthingsSensor objects announced through onAdd and onUpdate. Link
 * resets the credentials, clients and cached state under clientLock, runs a first refresh, and
 * only then starts polling, whose ticks call Poll and so refresh again. Every API call goes
 * through request, which renews the token first and asks once more after a 401. The Devices
 * dictionary is guarded by locking it, and noReadings keeps devices that report nothing out of it.
 */
using Crestron.SimplSharp;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.Devices
{
	/// <summary>
	/// Airthings cloud client for the driver.
	/// </summary>
	public partial class SOLNOTECAirthings : SOLNOTECBaseActions
	{
		/// <summary>
		/// URL for the OAuth2 client credentials token endpoint.
		/// </summary>
		public const string cTokenUrl = @"https://accounts-api.airthings.com/v1/token";

		/// <summary>
		/// Base URL for the Airthings Consumer REST API.
		/// </summary>
		public const string cBaseUrl = @"https://consumer-api.airthings.com/v1/";

		/// <summary>
		/// The shortest polling interval, in seconds.
		/// </summary>
		public const int cPollingMin = 60;

		// HTTP support routines.
		private SOLNOTECHttp tokenHttp;                            // token endpoint

		/// <summary>
		/// Kept apart from tokenHttp because each client is linked to its own base address; both
		/// are rebuilt by Link and released by Dispose, always while holding clientLock.
		/// </summary>
		private SOLNOTECHttp apiHttp;                              // consumer API

		// Polling support, if enabled.
		private SOLNOTECPolling polling;

		// True when the service last asked to be tried again later.
		private bool tryLater;

		// Locks.
		/// <summary>Gates the client and the OAuth2 token.</summary>
		private readonly object clientLock = new object();

		/// <summary>Serialises the device refresh, which completes over more than one request.</summary>
		private readonly object refreshLock = new object();

		// OAuth2 client credentials, and the token it is exchanged for.
		private string clientIdValue = string.Empty;
		/// <summary>
		/// Stored trimmed by Link; an empty ID or secret makes Link stop before any request is
		/// sent.
		/// </summary>
		private string clientSecretValue = string.Empty;
		/// <summary>
		/// Empty means renewToken must post for a new token; request empties it after a first 401
		/// to force that.
		/// </summary>
		private string accessToken = string.Empty;

		// When the token expires.
		private DateTime tokenExpiry = DateTime.MinValue;

		// When to read the devices' history again.
		private DateTime nextHistory = DateTime.MinValue;

		// The serial numbers of the devices on the account.
		private List<string> serialNumbers = new List<string>();

		// Serial numbers of devices that give no readings.
		private readonly HashSet<string> noReadings = new HashSet<string>();

		// Properties.

		private int pollingInterval = 300;

		/// <summary>
		/// Polling interval in seconds.
		/// </summary>
		public override int pollingSeconds  // override
		{
			get
			{
				return pollingInterval;
			}
			set
			{
				// Not checked here: startPolling treats zero or less as no polling and raises
				// anything under cPollingMin to cPollingMin.
				pollingInterval = value;
			}
		}

		/// <summary>
		/// This and apiAddress are read only when Link or checkLogin builds a client, so a change
		/// applies at the next Link.
		/// </summary>
		private string tokenAddress = cTokenUrl;

		/// <summary>
		/// URL of the OAuth2 token endpoint.
		/// </summary>
		public string tokenUrl
		{
			get
			{
				return tokenAddress;
			}
			set
			{
				tokenAddress = value;
			}
		}

		private string apiAddress = cBaseUrl;

		/// <summary>
		/// URL for live Airthings API calls.
		/// </summary>
		public string apiUrl
		{
			get
			{
				return apiAddress;
			}
			set
			{
				apiAddress = value;
			}
		}

		private Dictionary<string, AirthingsSensor> deviceList = new Dictionary<string, AirthingsSensor>();

		/// <summary>
		/// Contains the device dictionary from the driver, the sensors it has found.
		/// </summary>
		public Dictionary<string, AirthingsSensor> Devices
		{
			get
			{
				return deviceList;
			}
		}
		private void setDevices(Dictionary<string, AirthingsSensor> devices)
		{
			deviceList = devices;
		}

		/// <summary>
		/// Passes console routine on to supporting objects.
		/// </summary>
		/// <param name="console">Console routine to receive messages.</param>
		public void setConsole(Action<string> console)
		{
			// Console logger.
			onConsole = console;
			onConsole?.Invoke(@"Console logger connected.");

			// Supporting objects.
			if (tokenHttp != null)
				tokenHttp.onConsole = console;

			if (apiHttp != null)
				apiHttp.onConsole = console;

			if (polling != null)
				polling.onConsole = console;

			// Driver objects.
			lock (Devices)
			{
				foreach (AirthingsSensor d in Devices.Values)
					d.onConsole = console;
			}
		}

		/// <summary>
		/// Sign in to the cloud service from buffered command.
		/// </summary>
		/// <param name="clientId"></param>
		/// <param name="clientSecret"></param>
		/// <returns></returns>
		public bool Link(string clientId, string clientSecret)
		{
			onConsole?.Invoke($"Linking to the cloud service with a {pollingSeconds} second polling interval.");

			try
			{
				onBegin?.Invoke();

				// Stop any polling in progress; the client counts as linked again only once the
				// new sign-in succeeds.
				stopPolling();
				isLinked = false;

				// Reset the client for a fresh sign-in.
				lock (clientLock)
				{
					// A null ID or secret becomes an empty string, which the check below turns
					// into onInvalidLogin.
					clientIdValue = (clientId ?? string.Empty).Trim();
					clientSecretValue = (clientSecret ?? string.Empty).Trim();
					accessToken = string.Empty;
					// With no token and nextHistory at its minimum, the first refresh both signs
					// in and reads the history.
					tokenExpiry = DateTime.MinValue;
					nextHistory = DateTime.MinValue;
					serialNumbers.Clear();

					// request holds clientLock for its whole run, so disposing the clients here
					// waits for any request in flight instead of cutting it off.
					tokenHttp?.Dispose();
					tokenHttp = new SOLNOTECHttp(false, true);
					tokenHttp.onConsole = onConsole;
					tokenHttp.onException = onException;
					tokenHttp.Link(tokenUrl, 15, @"application/json");

					apiHttp?.Dispose();
					apiHttp = new SOLNOTECHttp(false, true);
					apiHttp.onConsole = onConsole;
					apiHttp.onException = onException;
					apiHttp.Link(apiUrl, 15, @"application/json");
				}

				// Checked after the clients are rebuilt, so a blank login still leaves fresh
				// clients in place that carry no token.
				if (clientIdValue.Length == 0 || clientSecretValue.Length == 0)
				{
					onInvalidLogin?.Invoke();
					return false;
				}

				// Collect the devices and their latest readings.
				if (!refresh())
					return false;

				// Reached only after a first refresh succeeds; a failed one leaves polling stopped
				// and onEnd unraised, and Link returns false.
				isLinked = true;
				startPolling();
				onEnd?.Invoke();
				return true;
			}
			catch (Exception e)
			{
				// On an exception onEnd is not raised and polling stays stopped.
				onException?.Invoke(@"Linking the Airthings client failed.", e);
			}

			return false;
		}

		/// <summary>
		/// Close current session, resources allocated and created.
		/// </summary>
		public override void Dispose()  // override
		{
			onConsole?.Invoke(@"Dispose class SOLNOTECAirthings");

			// Stop async polling.
			stopPolling();

			// Close HTTP and JSON objects.
			lock (clientLock)
			{
				tokenHttp?.Dispose();
				tokenHttp = null;

				apiHttp?.Dispose();
				apiHttp = null;
			}

			isLinked = false;
		}

		/// <summary>
		/// Check that a login can reach and be accepted by the service, for the installer.
		/// </summary>
		/// <param name="clientId">OAuth2 client ID.</param>
		/// <param name="clientSecret">OAuth2 client secret.</param>
		/// <returns></returns>
		public bool? checkLogin(string clientId, string clientSecret)
		{
			// Returns true when the token endpoint accepted the credentials, false when it refused
			// them with 400, 401 or 403, and null when the outcome can't be told, including no
			// answer or an exception.
			onConsole?.Invoke(@"Check login.");

			try
			{
				// A separate client, so it does not disturb one already linked.
				using (SOLNOTECHttp http = new SOLNOTECHttp(false, true))
				{
					http.onConsole = onConsole;
					http.onException = onException;
					http.Link(tokenUrl, 5, @"application/json");

					// Null credentials are posted as empty fields; the path is empty, so the form
					// goes to the token address itself.
					string reply = http.postString(string.Empty, tokenForm((clientId ?? string.Empty).Trim(), (clientSecret ?? string.Empty).Trim()), null, @"application/x-www-form-urlencoded");
					onConsole?.Invoke($"Airthings status code &{http.Status}.");

					// Could not tell.
					if (!http.Answered)
						return null;

					// The service accepted.
					if (http.Succeeded)
						return true;

					// The service refused the credentials.
					if (http.Status == 400 || http.Status == 401 || http.Status == 403)
						return false;

					// Any other status, such as 429 or 500, is reported as unknown rather than as
					// a wrong login.
					return null;
				}
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Check login.", e);
			}

			return null;
		}

		// The OAuth2 client credentials grant, as a form posting.
		private static string tokenForm(string clientId, string clientSecret) => SOLNOTECHttp.form(
			@"grant_type", @"client_credentials",
			@"client_id", clientId,
			@"client_secret", clientSecret);

		/// <summary>
		/// Keep the bearer token current, asking for a new one when it is near expiry. A refusal here means the credentials themselves are wrong.
		/// </summary>
		/// <returns></returns>
		private bool renewToken()
		{
			// Called only from request, which holds clientLock, so two threads never change the
			// token fields at once.
			onConsole?.Invoke($"Evaluate token, expiry [{tokenExpiry}]");

			// Nothing to renew.
			if (accessToken.Length > 0 && DateTime.UtcNow < tokenExpiry)
				return true;

			// Reached when there is no token yet or the clock has passed tokenExpiry.
			string token = tokenHttp.postString(string.Empty, tokenForm(clientIdValue, clientSecretValue), null, @"application/x-www-form-urlencoded");

			// Tell a refused login from the service unreachable.
			bool refused = tokenHttp.Status == 400 || tokenHttp.Status == 401 || tokenHttp.Status == 403;

			// isOnline goes false for refused credentials too, even though the service answered;
			// tryLater records a reply the client classed as Later.
			isOnline = tokenHttp.Answered && (tokenHttp.Outcome != HttpOutcome.Refused) && !refused;
			tryLater = (tokenHttp.Outcome == HttpOutcome.Later);

			if (!tokenHttp.Answered)
			{
				onError?.Invoke($"Airthings sign-in could not be reached. {tokenHttp.NoAnswerReason}. Timed out.");
				return false;
			}

			// The reply body, for the reason the service gave.
			AirthingsJSONToken o = null;

			try
			{
				// A body that is not JSON throws here and is only logged, so the status code below
				// still decides the result.
				o = JsonConvert.DeserializeObject<AirthingsJSONToken>(token ?? string.Empty);
			}
			catch (Exception e)
			{
				onConsole?.Invoke($"Airthings token reply was plain text. {e.Message}");
			}

			if (tokenHttp.Succeeded && !string.IsNullOrEmpty(o?.access_token))
			{
				// Example for the expiry below: expires_in 3600 gives 3600 - 60 = 3540 seconds; a
				// missing expires_in is taken as 3600; expires_in 30 is raised to 120, giving 60
				// seconds.
				accessToken = o.access_token;

				// Claim the token a little before the service lets go of it.
				tokenExpiry = DateTime.UtcNow.AddSeconds(Math.Max(120, o.expires_in ?? 3600) - cPollingMin);

				apiHttp.AddBearerAuthentication(accessToken);
				return true;
			}

			int status = tokenHttp.Status;

			// A refused login, not a service down.
			if (refused)
			{
				onError?.Invoke($"Airthings sign-in was refused, &{status}: {o?.error}. Check the client ID and client secret.");
				onInvalidLogin?.Invoke();
				return false;
			}

			onError?.Invoke($"Airthings sign-in returned status code &{status}.");
			return false;
		}

		// Gets a reply, renewing the token and asking once more when it was refused.
		private T request<T>(string name, string path) where T : class
		{
			// Returns the parsed reply only on status 200 and null on every failure, so callers
			// learn the reason only through onError, isOnline and tryLater.
			onConsole?.Invoke(@"Get Airthings cloud request: " + name);

			lock (clientLock)
			{
				if (apiHttp == null)
					return null;

				// Second attempt refreshes the token.
				for (int attempt = 0; attempt < 2; ++attempt)
				{
					// Check the current token.
					if (!renewToken())
						return null;

					// renewToken runs before each attempt, so the second attempt always asks with
					// a freshly posted token.
					T o = apiHttp.getJSON<T>(path, 1);
					int status = apiHttp.Status;

					isOnline = apiHttp.Answered && (apiHttp.Outcome != HttpOutcome.Refused);
					tryLater = (apiHttp.Outcome == HttpOutcome.Later);

					if (!apiHttp.Answered)
					{
						onError?.Invoke($"Airthings {name} request could not be completed. {apiHttp.NoAnswerReason}. Timed out.");
						return null;
					}

					// Success.
					if (status == 200)
						return o;

					// The clock may have run past the expiry.
					if (status == 401 && attempt == 0)
					{
						onConsole?.Invoke($"Airthings {name} request was refused, got a new token and trying once more.");
						// Example: a 401 on attempt 0 clears the token and loops; a second 401
						// falls to the else branch, raises onInvalidLogin and returns null.
						accessToken = string.Empty;
					}
					else
					{
						// Only a 401 is retried; a 403 on the first attempt is reported at once,
						// without onInvalidLogin.
						if (status == 401 || status == 403)
						{
							onError?.Invoke($"Airthings {name} request was refused, status code &{status}. Check the account is still credentialed.");

							// The login itself is wrong.
							if (status == 401)
								onInvalidLogin?.Invoke();
						}

						// Rate limited, poll less next time.
						else if (status == 429)
							onConsole?.Invoke($"Airthings {name} request was rate limited, polling less often next time.");
						else
							onError?.Invoke($"Airthings {name} request returned status code &{status}.");

						// Rate-limited replies are only logged, not raised through onError; any
						// status other than 200 ends the request here.
						return null;
					}
				}
			}

			return null;
		}

		// Refresh every device and its latest reading.

		private bool refresh()
		{
			// refreshLock keeps Link's first refresh and the timer-driven Poll calls from running
			// at once.
			onConsole?.Invoke("Refresh the Airthings sensors.");

			try
			{
				lock (refreshLock)
				{
					// The history is only read when it is due.
					if (DateTime.UtcNow >= nextHistory && !readHistory())
						return false;

					// The latest reading of each device.
					foreach (string sn in serialNumbers.ToList())
					{
						// Works on a copy of serialNumbers, so the list may change during the
						// loop; the first device that fails ends the round, leaving later devices
						// unread until the next poll.
						if (!readLatest(sn))
							return false;
					}

					return true;
				}
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Refresh the Airthings sensors.", e);
			}

			return false;
		}

		// Fold a device reported by the service into its driver object.

		private void updateDevice(AirthingsJSONDevice device)
		{
			onConsole?.Invoke(@"Update Airthings device " + device?.serialNumber + @" " + device?.type);

			if (string.IsNullOrEmpty(device?.serialNumber))
				return;

			AirthingsSensor d;
			bool added;
			bool changed;

			lock (Devices)
			{
				// Listed, but nothing it reports for the driver to show.
				if (noReadings.Contains(device.serialNumber))
					return;

				added = !Devices.TryGetValue(device.serialNumber, out d);

				if (added)
				{
					d = new AirthingsSensor(device);
					d.onConsole = onConsole;
					d.onException = onException;
				}

				// apply runs on a new sensor too, so isReading below reflects this report before
				// the sensor is kept.
				changed = d.apply(device);

				// A new device that gives no readings is not added.
				if (added && !d.isReading)
				{
					// Remembered in noReadings, so later reports and readings for this serial are
					// skipped instead of rebuilt each time.
					noReadings.Add(device.serialNumber);
					return;
				}

				if (added)
					Devices[device.serialNumber] = d;
			}

			// Events fire after the lock is released; a newly added sensor raises onAdd only, not
			// onUpdate as well.
			if (added)
			{
				onConsole?.Invoke($"Added Airthings sensor {d}.");
				onAdd?.Invoke(d);
				return;
			}

			if (changed)
				onUpdate?.Invoke(d);
		}

		// Fold a reading back into its driver object.

		private void updateSample(AirthingsJSONSample sample)
		{
			onConsole?.Invoke(@"Update Airthings reading " + sample?.serialNumber);

			if (string.IsNullOrEmpty(sample?.serialNumber))
				return;

			AirthingsSensor d;

			lock (Devices)
			{
				// An unknown device has the device list read again.
				if (!Devices.TryGetValue(sample.serialNumber, out d))
				{
					// Example: a reading for a serial that is in neither Devices nor noReadings
					// sets nextHistory to its minimum, so the next refresh reads the history
					// first.
					if (!noReadings.Contains(sample.serialNumber))
						nextHistory = DateTime.MinValue;

					return;
				}
			}

			// apply runs outside the Devices lock; onUpdate fires only when it reports a change.
			if (d.apply(sample))
				onUpdate?.Invoke(d);
		}

		// Start polling the service, no faster than the minimum interval.

		private void startPolling()
		{
			onConsole?.Invoke($"Start Airthings polling, at {pollingSeconds} seconds.");

			if (pollingSeconds <= 0)
				return;

			// Re-set.
			polling = new SOLNOTECPolling();
			polling.onConsole = onConsole;
			polling.onException = onException;
			// Each timer tick calls Poll, which runs refresh.
			polling.onTimedout = Poll;
			polling.backoffMaximum = 900;
			// Example: pollingSeconds 30 starts at 60 seconds, while 300 stays at 300.
			polling.Start(Math.Max(cPollingMin, pollingSeconds));  // no faster than the minimum
		}

		// End timer for polling.

		private void stopPolling()
		{
			onConsole?.Invoke(@"End Airthings polling.");
			polling?.Dispose();
			polling = null;
		}

		/// <summary>
		/// Poll sensors.
		/// </summary>
		public void Poll()
		{
			onConsole?.Invoke(@"Poll Airthings sensors now.");

			// The poller is captured before refresh, so if Link or Dispose replaces or removes it
			// meanwhile, the result is not reported to the wrong one.
			SOLNOTECPolling p = polling;
			bool ok = refresh();

			// Unless the service only asked to be tried later, the sensors are shown offline.
			if (!ok && !tryLater)
				markOffline();

			// Gone while polling.
			if (p == null || !ReferenceEquals(p, polling))
				return;

			if (ok)
				p.Succeeded();
			else
				p.Failed();
		}

		// No reading came back, so each sensor is shown as no longer available.

		private void markOffline()
		{
			onConsole?.Invoke(@"Mark every Airthings sensor offline.");

			List<AirthingsSensor> list;

			// Snapshot taken under the lock; the events fire outside it.
			lock (Devices)
				list = Devices.Values.ToList();

			// Only sensors still available change, so repeated failed polls don't raise onUpdate
			// again.
			foreach (AirthingsSensor d in list.Where(d => d.isAvailable))
			{
				d.isAvailable = false;
				onUpdate?.Invoke(d);
			}
		}
	}
}
