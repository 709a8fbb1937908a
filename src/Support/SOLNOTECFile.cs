/*
 * Small file routines for the flag files, each on a folder and a file name. Errors are thrown,
 * since every caller catches them. WriteAtomic writes a temporary file in the same folder and then
 * renames it, so no partly written file ever stands under the wanted name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// File routines for flag files.
	/// </summary>
	public static class SOLNOTECFile
	{
		/// <summary>
		/// Creates a folder, and its parents, when it does not exist.
		/// </summary>
		/// <param name="folder">Folder to create.</param>
		public static void EnsureDirectory(string folder)
		{
			Directory.CreateDirectory(folder);
		}

		/// <summary>
		/// Lists the names of the files in a folder that match a filter.
		/// </summary>
		/// <param name="folder">Folder to list.</param>
		/// <param name="filter">File name filter, such as *~*.</param>
		/// <returns>The file names, without their folder.</returns>
		public static List<string> List(string folder, string filter)
		{
			return Directory.GetFiles(folder, filter).Select(Path.GetFileName).ToList();
		}

		/// <summary>
		/// True when a file exists in a folder.
		/// </summary>
		/// <param name="folder">Folder holding the file.</param>
		/// <param name="name">File name.</param>
		/// <returns></returns>
		public static bool Exists(string folder, string name)
		{
			return File.Exists(Path.Combine(folder, name));
		}

		/// <summary>
		/// Writes a file through a temporary file and a rename.
		/// </summary>
		/// <param name="folder">Folder to write in.</param>
		/// <param name="name">File name.</param>
		/// <param name="text">Text to write.</param>
		public static void WriteAtomic(string folder, string name, string text)
		{
			string temporary = Path.Combine(folder, Guid.NewGuid().ToString(@"N") + @".tmp");

			File.WriteAllText(temporary, text);

			try
			{
				File.Move(temporary, Path.Combine(folder, name));
			}
			catch
			{
				File.Delete(temporary);
				throw;
			}
		}

		/// <summary>
		/// Removes a file from a folder; a file that is not there is no error.
		/// </summary>
		/// <param name="folder">Folder holding the file.</param>
		/// <param name="name">File name.</param>
		public static void Delete(string folder, string name)
		{
			File.Delete(Path.Combine(folder, name));
		}
	}
}
