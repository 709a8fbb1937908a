/*
 * Builds, parses, writes, lists and removes license flag files, whose names pack a key, a package
 * sku and an optional id, version and bundle separated by '~'. It also reads the driver version
 * and whether a licence is needed from a build.cs resource embedded in the driver's assembly.
 * Names are built by joinName from parts cleaned by fileKey, fileId and fileVersion, and parse
 * splits a listed name back into a SkuKey. Every file operation catches its own exceptions,
 * reports them through onException and returns a neutral value such as false, empty or an empty
 * list.
 */
using Crestron.SimplSharp;
using SOLNOTEC.Support;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace SOLNOTEC.License
{
	/// <summary>
	/// Reads, writes and removes the license flag files.
	/// </summary>
	public static class SOLNOTECLicenseFiles
	{
		/// <summary>
		/// Reports a problem, by passing.
		/// </summary>
		public static Action<string, Exception> onException;

		/// <summary>
		/// Reports a console message, by passing.
		/// </summary>
		public static Action<string> onConsole;

		/// <summary>
		/// Makes sure each license folder exists.
		/// </summary>
		public static void ensureDirs()
		{
			onConsole?.Invoke("Creating license folders.");

			try
			{
				// All three are in one try, so a failure on an earlier folder leaves the later
				// ones uncreated.
				SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cFolderSku);
				SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cFolderPermanent);
				SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cFolderDebug);
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Creating license folders.", e);
			}
		}

		/// <summary>
		/// Removes every entry in a folder.
		/// Does not remove the folder itself, so a flag watch keeps its folder.
		/// </summary>
		/// <param name="folder">Folder to clear.</param>
		public static void clearFolder(string folder)
		{
			onConsole?.Invoke(@"Clearing folder: " + folder);

			try
			{
				// Only names matching cEntryFilter are removed; delete catches its own errors, so
				// one file that won't go does not stop the rest.
				foreach (string name in SOLNOTECFile.List(folder, SOLNOTECLicensePaths.cEntryFilter))
					delete(folder, name);
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Clearing folder failed.", e);
			}
		}

		/// <summary>
		/// Folds a package's details into a name that is safe to use as a file.
		/// </summary>
		/// <param name="sku">Package id.</param>
		/// <param name="key">Activation key, empty for no key.</param>
		/// <param name="id">The token id packed in the key, or empty.</param>
		/// <param name="version">The package version or pack key, or empty.</param>
		/// <param name="bundle">The bundled sku this entry licences, or empty.</param>
		/// <returns></returns>
		public static string entryName(string sku, string key, string id = "", string version = "", string bundle = "")
		{
			onConsole?.Invoke(@"Entry name: " + sku + @" " + id + @" " + version + @" " + bundle);
			// The key goes through fileKey first, so an empty key becomes cNoKey and a bad one
			// cInvalid before joining.
			return joinName(fileKey(key), sku, id, version, bundle);
		}

		// Joins an already cleaned key with the other parts.
		private static string joinName(string key, string sku, string id, string version, string bundle)
		{
			onConsole?.Invoke(@"Entry name from its parts: " + sku + @" " + id + @" " + version + @" " + bundle);

			// The '~' passed with each format is the separator parse splits on; cleaned ids and
			// versions can't contain it.
			string name = string.Format(SOLNOTECLicensePaths.cNameFormat, key, '~', sku);
			string cleanId = fileId(id);
			string cleanVersion = fileVersion(version);
			// A bundle not listed in cBundles is dropped rather than written.
			string cleanBundle = isBundle(bundle) ? bundle : string.Empty;

			// The most specific format wins: a valid bundle brings the id and version slots in
			// even when they are empty, and a version brings the id slot in.
			if (cleanBundle != string.Empty)
				return string.Format(SOLNOTECLicensePaths.cNameVersionBundleFormat, name, '~', cleanId, '~', cleanVersion, '~', cleanBundle);
			if (cleanVersion != string.Empty)
				return string.Format(SOLNOTECLicensePaths.cNameVersionFormat, name, '~', cleanId, '~', cleanVersion);
			if (cleanId != string.Empty)
				return string.Format(SOLNOTECLicensePaths.cNameFormat, name, '~', cleanId);

			return name;
		}

		/// <summary>
		/// Keeps the characters a file name can carry of a version or pack key.
		/// </summary>
		/// <param name="version">Version or pack key as on the site.</param>
		/// <returns>The characters kept, possibly empty.</returns>
		public static string fileVersion(string version)
		{
			onConsole?.Invoke("File version.");

			StringBuilder s = new StringBuilder();
			// A null version is treated as empty.
			string v = (version ?? string.Empty).Trim();

			for (int i = 0; i < v.Length; ++i)
			{
				char c = v[i];

				// Example: " v1.2-beta3 " keeps 1, ., 2 and 3, giving "1.23"; at most 16
				// characters are kept.
				if (s.Length == 16)
					break;
				if (c == '.' || (c >= '0' && c <= '9'))
					s.Append(c);
			}

			return s.ToString();
		}

		/// <summary>
		/// Keeps the characters a file name can carry of a token id.
		/// </summary>
		/// <param name="id">Token id as on the site.</param>
		/// <returns>The characters kept, possibly empty.</returns>
		public static string fileId(string id)
		{
			onConsole?.Invoke("File id.");

			StringBuilder s = new StringBuilder();
			string i = (id ?? string.Empty).Trim();

			for (int n = 0; n < i.Length; ++n)
			{
				char c = i[n];

				if (s.Length == 32)
					break;
				// Example: "ab-12_C" gives "ab12C"; letters keep their case and at most 32
				// characters are kept.
				if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
					s.Append(c);
			}

			return s.ToString();
		}

		/// <summary>
		/// Checks a key and returns it in upper case, a marker when it is empty, or the invalid marker.
		/// </summary>
		/// <param name="key">Activation key, or empty.</param>
		/// <returns>The key in upper case, or a marker.</returns>
		public static string fileKey(string key)
		{
			onConsole?.Invoke("Check license key.");

			// Trimmed and upper-cased before checking, so "ab-12" comes back as "AB-12".
			string k = (key ?? string.Empty).Trim().ToUpper();

			if (k == string.Empty)
				return SOLNOTECLicensePaths.cNoKey;

			// More than 64 characters, or any character other than a dash, a digit or A to F,
			// gives cInvalid; an inner space therefore does too.
			if (k.Length > 64)
				return SOLNOTECLicensePaths.cInvalid;

			foreach (char c in k)
			{
				if (c == '-' || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F'))
					continue;

				return SOLNOTECLicensePaths.cInvalid;
			}

			return k;
		}

		/// <summary>
		/// Names a free entry's flag, with no key to fold in.
		/// </summary>
		/// <param name="sku">Package id.</param>
		/// <param name="id">The site's token id.</param>
		/// <param name="version">The package version or pack key.</param>
		/// <returns></returns>
		public static string freeName(string sku, string id = "", string version = "")
		{
			onConsole?.Invoke(@"Free name: " + sku + @" " + id + @" " + version);
			// cFree goes into the key slot as it stands, without fileKey, so isFree can match it
			// exactly.
			return joinName(SOLNOTECLicensePaths.cFree, sku, id, version, string.Empty);
		}

		/// <summary>
		/// True when a parsed name came from a free entry.
		/// </summary>
		/// <param name="sk">The parsed name.</param>
		/// <returns>True for a free entry.</returns>
		public static bool isFree(SkuKey sk)
		{
			onConsole?.Invoke(@"Is free: " + sk.sku);
			// Needs a parsed entry, and compares the key ordinally and case-sensitively.
			return sk.isEntry && string.Equals(sk.key, SOLNOTECLicensePaths.cFree, StringComparison.Ordinal);
		}

		/// <summary>
		/// Names the site flag for a key.
		/// </summary>
		/// <param name="key">Activation key.</param>
		/// <returns></returns>
		public static string siteName(string key)
		{
			onConsole?.Invoke("Site name.");

			// A site flag carries no package version, it names the site rather than a product on it.
			return entryName(SOLNOTECLicensePaths.cSkuSite, key);
		}

		/// <summary>
		/// True when a bundle name is one of the licensable bundles.
		/// </summary>
		/// <param name="bundle">Bundle name, or empty for a driver that carries no bundle.</param>
		/// <returns></returns>
		public static bool isBundle(string bundle)
		{
			onConsole?.Invoke(@"Is bundle: " + bundle);

			if (string.IsNullOrEmpty(bundle))
				return false;

			// Exact, case-sensitive match against cBundles.
			return Array.IndexOf(SOLNOTECLicensePaths.cBundles, bundle) >= 0;
		}

		/// <summary>
		/// Returns the flag sku of a bundle, or empty when it is not one of the bundles.
		/// </summary>
		/// <param name="bundle">Bundle name.</param>
		/// <returns></returns>
		public static string bundleSku(string bundle)
		{
			onConsole?.Invoke(@"Bundle sku: " + bundle);

			if (!isBundle(bundle))
				return string.Empty;

			// bundleOfSku reverses this by comparing the sku with the prefix plus each bundle.
			return SOLNOTECLicensePaths.cSkuBundlePrefix + bundle;
		}

		/// <summary>
		/// Returns the bundle a flag sku names, or empty when it is not a bundle.
		/// </summary>
		/// <param name="sku">Package id from a flag name.</param>
		/// <returns></returns>
		public static string bundleOfSku(string sku)
		{
			onConsole?.Invoke(@"Bundle of sku: " + sku);

			foreach (string bundle in SOLNOTECLicensePaths.cBundles)
			{
				if (string.Equals(sku, SOLNOTECLicensePaths.cSkuBundlePrefix + bundle, StringComparison.Ordinal))
					return bundle;
			}

			return string.Empty;
		}

		/// <summary>
		/// Names a bundle flag.
		/// </summary>
		/// <param name="bundle">One of the bundle names.</param>
		/// <param name="key">Activation key, or empty for a free bundle.</param>
		/// <returns></returns>
		public static string bundleName(string bundle, string key)
		{
			onConsole?.Invoke(@"Bundle name: " + bundle);
			// An unknown bundle gives an empty sku, which is still joined into a name.
			return entryName(bundleSku(bundle), key);
		}

		/// <summary>
		/// Creates a flag file, in a folder, if it does not already exist.
		/// </summary>
		/// <param name="folder">Folder to create the flag in.</param>
		/// <param name="name">Flag file name.</param>
		public static void writeFlag(string folder, string name)
		{
			onConsole?.Invoke(@"Write license flag: " + folder + @" " + name);
			writeFile(folder, name);
		}

		// Writes atomically, through a temp file and a rename, so no partial flag is left behind.

		private static void writeFile(string folder, string name)
		{
			onConsole?.Invoke(@"Writing flag file " + folder + @" " + name);

			try
			{
				// Already written.
				if (SOLNOTECFile.Exists(folder, name))
					return;

				// The existence check comes first, so writing a flag twice leaves the first file
				// as it is.
				SOLNOTECFile.WriteAtomic(folder, name, string.Empty);
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Writing license flag failed.", e);
			}
		}

		/// <summary>
		/// Removes a flag file, if it exists.
		/// </summary>
		/// <param name="folder">Folder holding the flag.</param>
		/// <param name="name">Flag file name.</param>
		public static void delete(string folder, string name)
		{
			onConsole?.Invoke(@"Deleting " + folder + @" " + name);

			try
			{
				// Errors are reported, not thrown, so clearFolder can go on to the next name.
				SOLNOTECFile.Delete(folder, name);
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Deleting flag failed.", e);
			}
		}

		/// <summary>
		/// Splits a file name back into its parts.
		/// </summary>
		/// <param name="name">File name to split, or empty for a driver that has no flag.</param>
		/// <returns></returns>
		public static SkuKey parse(string name)
		{
			onConsole?.Invoke(@"Parse file name: " + name);

			string[] parts = (name ?? string.Empty).Split('~');

			// Two to five parts make an entry. Example: four parts give key, sku, id and version
			// with an empty bundle; one part, or six, is not an entry and the whole name becomes
			// the sku.
			bool isEntry = parts.Length >= 2 && parts.Length <= 5;

			SkuKey o = default(SkuKey);
			o.sku = isEntry ? parts[1] : (name ?? string.Empty);
			// A key equal to cNoKey reads back as empty, undoing fileKey's marker for no key.
			o.key = (isEntry && parts[0] != SOLNOTECLicensePaths.cNoKey) ? parts[0] : string.Empty;

			o.id = (isEntry && parts.Length >= 3) ? parts[2] : string.Empty;
			o.version = (isEntry && parts.Length >= 4) ? parts[3] : string.Empty;
			// The bundle slot is read only when there are exactly five parts.
			o.bundle = (isEntry && parts.Length == 5) ? parts[4] : string.Empty;

			o.isEntry = isEntry;
			return o;
		}

		/// <summary>
		/// Lists the encoded names in a folder.
		/// </summary>
		/// <param name="folder">Folder to list.</param>
		/// <returns></returns>
		public static List<SkuKey> list(string folder)
		{
			onConsole?.Invoke(@"List folder: " + folder);

			List<SkuKey> o = new List<SkuKey>();

			try
			{
				foreach (string name in SOLNOTECFile.List(folder, SOLNOTECLicensePaths.cEntryFilter))
					o.Add(parse(name));
			}
			catch (Exception e)
			{
				// On failure the entries parsed so far are still returned.
				onException?.Invoke(@"Listing folder failed.", e);
			}

			return o;
		}

		/// <summary>
		/// Returns the driver's short version, in the form it takes for license flags, or empty when it cannot be read.
		/// </summary>
		/// <param name="assembly">The driver's assembly.</param>
		/// <returns></returns>
		public static string driverVersion(Assembly assembly)
		{
			onConsole?.Invoke("Driver version.");

			// readBuild returns empty when no resource is found, so the pattern fails and the
			// version is empty.
			Match m = Regex.Match(readBuild(assembly), SOLNOTECLicensePaths.cBuildVersion);

			if (!m.Success)
				return string.Empty;

			return m.Groups[1].Value;
		}

		/// <summary>
		/// Returns whether driver needs license from build.cs
		/// </summary>
		/// <param name="assembly">The driver's assembly.</param>
		/// <returns></returns>
		public static bool? licenseRequired(Assembly assembly)
		{
			onConsole?.Invoke("License required.");

			Match m = Regex.Match(readBuild(assembly), SOLNOTECLicensePaths.cBuildLicenseRequired, RegexOptions.IgnoreCase);

			if (!m.Success)
				return null;

			// True only when the captured value equals cYes, ignoring case; any other value gives
			// false, and no match gives null.
			return string.Equals(m.Groups[1].Value, SOLNOTECLicensePaths.cYes, StringComparison.OrdinalIgnoreCase);
		}

		// Reads build.cs out of the driver's own assembly, so the version follows the driver with no second edit to keep in step.

		private static string readBuild(Assembly assembly)
		{
			onConsole?.Invoke("Read build.cs.");

			try
			{
				string name = assembly.GetName().Name + SOLNOTECLicensePaths.cBuildCsSuffix;

				foreach (string resource in assembly.GetManifestResourceNames())
				{
					// The first resource whose name ends with the assembly name plus
					// cBuildCsSuffix, ignoring case, is the one read.
					if (!resource.EndsWith(name, StringComparison.OrdinalIgnoreCase))
						continue;

					using (Stream s = assembly.GetManifestResourceStream(resource))
					using (StreamReader r = new StreamReader(s))
					{
						return r.ReadToEnd();
					}
				}
			}
			catch (Exception e)
			{
				onException?.Invoke("Read build.cs.", e);
			}

			// Any failure, or no matching resource, gives an empty string, which driverVersion
			// turns into an empty version and licenseRequired into null.
			return string.Empty;
		}

		/// <summary>
		/// True when the Development flag is set, a developer override that never licences a driver.
		/// </summary>
		/// <returns></returns>
		public static bool isDevelopment()
		{
			onConsole?.Invoke("Is a development system.");

			try
			{
				// An error while checking counts as not a development system.
				return SOLNOTECFile.Exists(SOLNOTECLicensePaths.cFolderFiles, SOLNOTECLicensePaths.cDevelopmentFile);
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Is a development system.", e);
			}

			return false;
		}

		/// <summary>
		/// True when the package's flag, or the class flag, exists in a folder.
		/// </summary>
		/// <param name="folder">Folder holding the license flags.</param>
		/// <param name="sku">Package id.</param>
		/// <returns></returns>
		public static bool flagExists(string folder, string sku)
		{
			onConsole?.Invoke("Check if flag exists: " + folder + @" " + sku);

			try
			{
				if (SOLNOTECFile.Exists(folder, sku))
					return true;

				// The class flag counts for every sku, so when it is present this is true whatever
				// sku is asked.
				if (SOLNOTECFile.Exists(folder, SOLNOTECLicensePaths.cClassFlag))
					return true;
			}
			catch (Exception e)
			{
				onException?.Invoke(@"Checking flag.", e);
			}

			return false;
		}
	}
}
