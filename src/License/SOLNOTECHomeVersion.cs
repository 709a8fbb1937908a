/*
 * Finds the control system's version by sending the console command version, matching its output
 * against a labelled vN.N.N pattern, and caching the result once found. Both public methods hold
 * versionLock while they call readVersion, so only one read runs at a time, and readVersion does
 * nothing once the version is known. Failed reads are tried again on later calls, at most once a
 * minute after the third.
 */
using Crestron.SimplSharp;
using System;
using System.Text.RegularExpressions;

namespace SOLNOTEC.License
{
	/// <summary>
	/// Reads the Crestron Home version, and tests a driver against it.
	/// </summary>
	public static class SOLNOTECHomeVersion
	{
		/// <summary>
		/// Reports a problem, by passing.
		/// </summary>
		public static Action<string, Exception> onException;

		/// <summary>
		/// Reports a console message, by passing.
		/// </summary>
		public static Action<string> onConsole;

		private static int majorVersion;
		private static int minorVersion;

		private static readonly object versionLock = new object();
		private static string homeVersion = string.Empty;

		// After three failed reads, the read is tried at most once a minute.
		private static int readTrials;
		private static int lastTrial;

		/// <summary>
		/// Returns the Crestron Home version, in its short form, or an empty string when it cannot be read.
		/// </summary>
		/// <returns>The version, or an empty string.</returns>
		public static string version()
		{
			onConsole?.Invoke(@"Crestron Home version.");

			lock (versionLock)
			{
				readVersion();
				return homeVersion;
			}
		}

		/// <summary>
		/// Tests whether the Crestron Home version is a major and minor version, or later.
		/// </summary>
		/// <param name="major">Major version.</param>
		/// <param name="minor">Minor version.</param>
		/// <param name="unknown">Returned when the version can't be read.</param>
		/// <returns>True when the version is at least as high, or unknown when it can't be read.</returns>
		public static bool atLeast(int major, int minor, bool unknown = false)
		{
			onConsole?.Invoke($"At least Crestron Home {major}.{minor}.");

			lock (versionLock)
			{
				// Example: while the version is unknown, atLeast(2, 8, true) returns true, and
				// with the default it returns false.
				readVersion();

				if (homeVersion == string.Empty)
					return unknown;

				// Compares the stored pair: 3.0 passes a test for 2.8, and 2.5 does not.
				return (majorVersion > major) || (majorVersion == major && minorVersion >= minor);
			}
		}

		// Reads the version through the console command, until it is known.

		private static void readVersion()
		{
			// Read only while it is not known.
			if (homeVersion != string.Empty)
				return;

			// After three trials, try at most once a minute.
			if (readTrials >= 3 && Environment.TickCount - lastTrial < 60000)
				return;

			// Example: trials one to three run on each call; after that, a call within 60000 ms of
			// the last trial returns without sending the command.
			++readTrials;
			lastTrial = Environment.TickCount;
			onConsole?.Invoke($"Trying to read Crestron Home version, trial {readTrials}.");

			try
			{
				// The command call blocks until its output is back.
				string output = string.Empty;

				// Not async, driver waits for the actual value.
				bool sent = CrestronConsole.SendControlSystemCommand(@"version", ref output);

				Match m = parseVersion(output);

				onConsole?.Invoke($"Crestron Home command result {sent}, match {m.Success}.");

				if (!m.Success)
					return;

				// Reached only on a match; without one the version stays empty and a later call
				// tries again.
				majorVersion = int.Parse(m.Groups[2].Value);
				minorVersion = int.Parse(m.Groups[3].Value);

				// Set last, so the version only counts as known once both numbers have parsed.
				homeVersion = m.Groups[1].Value;
			}
			catch (Exception e)
			{
				onException?.Invoke("Crestron Home version is unknown.", e);
			}
		}

		// Finds the version in the command's output.

		private static Match parseVersion(string output)
		{
			onConsole?.Invoke("Parse the Crestron Home version output.");

			Match m = Match.Empty;

			foreach (string k in new[] { @"Crestron Control System", @"Crestron Control Processor" })
			{
				// Each label is tried in turn and the first match wins; null output is searched as
				// empty and matches nothing.
				m = Regex.Match(output ?? string.Empty, Regex.Escape(k) + @"\s+v((\d+)\.(\d+)\.\d+)");

				if (m.Success)
					break;
			}

			return m;
		}
	}
}
