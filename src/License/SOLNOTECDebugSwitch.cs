/*
 * Decides whether console debugging is on by OR-ing four sources: the atStart choice, a file flag
 * named after the driver, a shared class flag, and an optional alsoOn test re-read by a poll. The
 * flag watches and the poll both lead to evaluate, which recomputes the state under stateLock,
 * prints the change, starts the logger when turning on and then raises onChanged. Set alsoOn
 * before calling Start, since Start only creates the poll when alsoOn is already set; Dispose
 * stops the watches, the poll and the logger.
 */
using Crestron.SimplSharp;
using SOLNOTEC.Support;
using System;
using System.Linq;
using System.Reflection;

namespace SOLNOTEC.License
{
	/// <summary>
	/// Tracks whether console debugging should be on, and collects the driver's debug output into a log.
	/// </summary>
	public class SOLNOTECDebugSwitch : IDisposable
	{
		/// <summary>
		/// Fires when debugging turns on or off.
		/// </summary>
		public Action<bool> onChanged;

		private SOLNOTECLogger logger = new SOLNOTECLogger();

		/// <summary>
		/// The log collecting the debug output.
		/// </summary>
		public SOLNOTECLogger Logger
		{
			get
			{
				return logger;
			}
		}
		private void setLogger(SOLNOTECLogger b)
		{
			logger = b;
		}

		private bool debugOn;

		/// <summary>
		/// True when console debugging should be on.
		/// </summary>
		public bool isOn
		{
			get
			{
				return debugOn;
			}
		}
		private void setOn(bool b)
		{
			debugOn = b;
		}

		/// <summary>
		/// Reports a problem, by passing.
		/// </summary>
		public Action<string, Exception> onException;

		/// <summary>
		/// Reports a console message, by passing.
		/// </summary>
		public Action<string> onConsole;

		/// <summary>
		/// Extra condition that also switches the debug on, such as a class license.
		/// </summary>
		public Func<bool> alsoOn;

		/// <summary>
		/// Stays 1.0.0 until Start reads the version from the assembly's build.cs, and Start falls
		/// back to it when none is found.
		/// </summary>
		private string shortVersion = @"1.0.0";

		/// <summary>
		/// The package's driver version, in its short form.
		/// </summary>
		public string driverVersion
		{
			get
			{
				return shortVersion;
			}
		}
		private void setDriverVersion(string b)
		{
			shortVersion = b;
		}

		private readonly Assembly driverAssembly;
		private readonly string moduleTag;

		// Switch on while the driver loads.
		private readonly bool onAtStart;

		// The driver's own debug flag
		private SOLNOTECFileFlag systemFlag;

		// The class debug flag
		private SOLNOTECFileFlag classFlag;

		/// <summary>
		/// alsoState holds the last value read from alsoOn, so evaluate runs only when that value
		/// changes.
		/// </summary>
		private SOLNOTECPolling alsoPoll;
		private bool alsoState;
		/// <summary>
		/// Checked by applyAlso and evaluate, so a poll tick or flag change arriving after Dispose
		/// does nothing.
		/// </summary>
		private bool disposed;
		private readonly object stateLock = new object();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="assembly">The driver's assembly, for the version and build details.</param>
		/// <param name="module">Tag that marks the driver's console output.</param>
		/// <param name="atStart">True to switch debugging on while the driver loads.</param>
		public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
		{
			driverAssembly = assembly;
			moduleTag = module;
			onAtStart = atStart;
			// Sets the state directly, so no onChanged fires from the constructor.
			setOn(atStart);

			if (isOn)
				startLog();
		}

		/// <summary>
		/// Releases the flag watches and the logger.
		/// </summary>
		public void Dispose()  // Implements IDisposable.Dispose
		{
			onConsole?.Invoke(@"Closing debug switch.");

			// Set first, so callbacks still running while the watches close are ignored.
			disposed = true;

			alsoPoll?.Dispose();
			systemFlag?.Dispose();
			classFlag?.Dispose();
			Logger?.Stop();
		}

		/// <summary>
		/// Starts the flag watches, and the poll of the extra condition when there is one.
		/// </summary>
		public void Start()
		{
			string name = driverAssembly.GetName().Name;
			setDriverVersion(SOLNOTECLicenseFiles.driverVersion(driverAssembly));

			if (driverVersion == string.Empty)
				setDriverVersion(@"1.0.0");

			onConsole?.Invoke(@"Driver " + name);

			// Announce while debug is already on.
			if (onAtStart)
				CrestronConsole.PrintLine(moduleTag + @" " + driverVersion + @" starting console debugging");

			// One flag for this driver, one for the class.
			systemFlag = new SOLNOTECFileFlag(SOLNOTECLicensePaths.cFolderDebug, name);
			classFlag = new SOLNOTECFileFlag(SOLNOTECLicensePaths.cFolderDebug, SOLNOTECLicensePaths.cClassFlag);

			foreach (SOLNOTECFileFlag f in new[] { systemFlag, classFlag })
			{
				f.onException = flagException;
				f.onChanged = flagChanged;
				// Handlers are attached before each watch starts, so its first change is not
				// missed.
				f.Start();
			}

			// Optional second condition, such as the class license, kept current by a poll.
			if (alsoOn != null)
			{
				alsoPoll = new SOLNOTECPolling();
				alsoPoll.lowPriority = false;
				alsoPoll.onException = pollException;
				alsoPoll.onTimedout = applyAlso;
				// Start takes seconds, so alsoOn is re-read every 30 seconds.
				alsoPoll.Start(30);

				// Read once now rather than waiting for the first tick.
				applyAlso();
			}
		}

		// Read the extra condition into the switch state.

		private void applyAlso()
		{
			if (disposed)
				return;

			bool a = false;

			try
			{
				// A null alsoOn, or one that throws, counts as false.
				a = alsoOn?.Invoke() ?? false;
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Debug alsoOn condition failed.", e);
			}

			if (a == alsoState)
				return;

			alsoState = a;
			evaluate();
		}

		/// <summary>
		/// Writes a console and log message, while collecting.
		/// </summary>
		/// <param name="message">Text to write.</param>
		public void Log(string message)
		{
			Logger.Log(message);
		}

		/// <summary>
		/// Works out whether debugging should be on, from the flags and the extra condition.
		/// </summary>
		private void evaluate()
		{
			onConsole?.Invoke(@"Detected flag change.");

			if (disposed)
				return;

			bool debug;

			lock (stateLock)
			{
				// When onAtStart is set this is always true, so the flags and alsoOn can then only
				// keep debugging on. Example: onAtStart false, no flags set, alsoOn turns true:
				// debug becomes true, the line is printed and the log starts.
				debug = (onAtStart || alsoState || (systemFlag?.isSet ?? false) || (classFlag?.isSet ?? false));

				// No change, don't do anything.
				if (debug == isOn)
					return;

				CrestronConsole.PrintLine(moduleTag + @" " + driverVersion + @" Console debugging " + (debug ? @"enabled" : @"disabled"));
				setOn(debug);

				if (debug)
					startLog();
			}

			// Notify outside the lock.
			onChanged?.Invoke(debug);
		}

		// Starts the log.

		private void startLog()
		{
			Logger.Start();

			// A display routine already set by a caller is kept.
			if (Logger.displayMessage == null)
				Logger.displayMessage = display;
		}

		// Hand a flag watch failure up on.

		private void flagException(string message, Exception e)
		{
			onException?.Invoke(message, e);
		}

		// Hand the change and the errors up on.

		private void flagChanged(bool b)
		{
			// The flag's own value is not used; evaluate re-reads both flags.
			evaluate();
		}

		private void pollException(string message, Exception e)
		{
			onException?.Invoke(message, e);
		}

		private void display(string message)
		{
			CrestronConsole.PrintLine(moduleTag + @" " + message);
		}
	}
}
