/*
 * STAND-IN for the control system's console, from the control system's SDK, which no registry
 * serves here; the control system is a device. It holds only what the library calls: PrintLine
 * writes to standard output, and SendControlSystemCommand answers a console command from the text
 * file named after the command in the folder that the environment variable CRESTRON_CONSOLE names.
 */
using System;
using System.IO;

namespace Crestron.SimplSharp
{
	/// <summary>
	/// Stand-in for the control system's console.
	/// </summary>
	public static class CrestronConsole
	{
		/// <summary>
		/// Names the folder holding one answer file per console command.
		/// </summary>
		public const string cConsoleFolder = @"CRESTRON_CONSOLE";

		/// <summary>
		/// Writes a line to the console, here standard output.
		/// </summary>
		/// <param name="message">Line to write.</param>
		public static void PrintLine(string message)
		{
			Console.WriteLine(message);
		}

		/// <summary>
		/// Sends a command to the control system's console and waits for its output.
		/// </summary>
		/// <param name="command">Console command, which names its answer file.</param>
		/// <param name="output">The command's output, left as it is when there is none.</param>
		/// <returns>True when the command was answered.</returns>
		public static bool SendControlSystemCommand(string command, ref string output)
		{
			string folder = Environment.GetEnvironmentVariable(cConsoleFolder);

			if (string.IsNullOrEmpty(folder))
				return false;

			string path = Path.Combine(folder, command);

			if (!File.Exists(path))
				return false;

			output = File.ReadAllText(path);
			return true;
		}
	}
}
