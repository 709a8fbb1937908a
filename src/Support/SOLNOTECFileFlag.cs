/*
 * Follows one flag file: isSet is true while the file exists in its folder. Start reads the state
 * and watches the folder, and every change of state, a flag already set at Start included, is
 * raised through onChanged. Errors go to onException; Dispose ends the watch.
 */
using System;
using System.IO;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// Watches a flag file.
	/// </summary>
	public class SOLNOTECFileFlag : IDisposable
	{
		/// <summary>
		/// Fires with the new state when the flag is set or cleared.
		/// </summary>
		public Action<bool> onChanged;

		/// <summary>
		/// Reports a problem, by passing.
		/// </summary>
		public Action<string, Exception> onException;

		private readonly string folderPriv;
		private readonly string namePriv;
		private readonly object flagLock = new object();
		private FileSystemWatcher watcher;
		private string flagPath;
		private bool isSetPriv;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="folder">Folder of the flag.</param>
		/// <param name="name">File name of the flag.</param>
		public SOLNOTECFileFlag(string folder, string name)
		{
			folderPriv = folder;
			namePriv = name;
		}

		/// <summary>
		/// True while the flag file exists.
		/// </summary>
		public bool isSet
		{
			get { return isSetPriv; }
		}

		/// <summary>
		/// Reads the flag and starts watching its folder.
		/// </summary>
		public void Start()
		{
			try
			{
				// The folder resolves now, against the working folder; the watch starts before the
				// first read, so a flag set in between is not missed.
				flagPath = Path.GetFullPath(Path.Combine(folderPriv, namePriv));
				watcher = new FileSystemWatcher(Path.GetDirectoryName(flagPath));
				watcher.Created += folderChanged;
				watcher.Deleted += folderChanged;
				watcher.Renamed += folderChanged;
				watcher.EnableRaisingEvents = true;
				check();
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Watching flag " + namePriv + @" failed.", e);
			}
		}

		/// <summary>
		/// Ends the watch.
		/// </summary>
		public void Dispose()
		{
			watcher?.Dispose();
			watcher = null;
		}

		private void folderChanged(object sender, FileSystemEventArgs e)
		{
			try
			{
				check();
			}
			catch (Exception x)
			{
				onException?.Invoke(@"Flag " + namePriv + @" change failed.", x);
			}
		}

		// Reads the flag, and raises onChanged when its state changed.

		private void check()
		{
			bool set;

			lock (flagLock)
			{
				set = File.Exists(flagPath);

				if (set == isSetPriv)
					return;

				isSetPriv = set;
			}

			onChanged?.Invoke(set);
		}
	}
}
