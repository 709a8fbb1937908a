/*
 * The folders, file names, name formats and markers that the license flag files and the debug
 * switch share. Every folder is a relative path under one top folder, so it resolves against the
 * working folder. The markers can't be taken for a key, since fileKey keeps only dashes, digits
 * and A to F, and none of them holds the '~' that separates a name's parts.
 */
namespace SOLNOTEC.License
{
	/// <summary>
	/// Paths, names and markers of the license flag files.
	/// </summary>
	public static class SOLNOTECLicensePaths
	{
		#region Folders
		/// <summary>
		/// Folder of the package license flags.
		/// </summary>
		public const string cFolderSku = @"SOLNOTEC/Sku";

		/// <summary>
		/// Folder of the permanent license flags.
		/// </summary>
		public const string cFolderPermanent = @"SOLNOTEC/Permanent";

		/// <summary>
		/// Folder of the console debug flags.
		/// </summary>
		public const string cFolderDebug = @"SOLNOTEC/Debug";

		/// <summary>
		/// Folder of the other flag files, such as the Development flag.
		/// </summary>
		public const string cFolderFiles = @"SOLNOTEC/Files";
		#endregion

		#region Names
		/// <summary>
		/// Flag that counts for every package, and switches debugging on for every driver.
		/// </summary>
		public const string cClassFlag = @"Class";

		/// <summary>
		/// Flag that marks a development system.
		/// </summary>
		public const string cDevelopmentFile = @"Development";

		/// <summary>
		/// Matches the entry names, which all hold a '~'.
		/// </summary>
		public const string cEntryFilter = @"*~*";

		/// <summary>
		/// Joins a key or name, a separator and a sku or id.
		/// </summary>
		public const string cNameFormat = @"{0}{1}{2}";

		/// <summary>
		/// Joins a name, an id and a version with their separators.
		/// </summary>
		public const string cNameVersionFormat = @"{0}{1}{2}{3}{4}";

		/// <summary>
		/// Joins a name, an id, a version and a bundle with their separators.
		/// </summary>
		public const string cNameVersionBundleFormat = @"{0}{1}{2}{3}{4}{5}{6}";
		#endregion

		#region Markers
		/// <summary>
		/// Stands in the key slot of an entry without a key.
		/// </summary>
		public const string cNoKey = @"NOKEY";

		/// <summary>
		/// Stands in the key slot of an entry whose key is not valid.
		/// </summary>
		public const string cInvalid = @"INVALID";

		/// <summary>
		/// Stands in the key slot of a free entry.
		/// </summary>
		public const string cFree = @"FREE";

		/// <summary>
		/// The sku of the site flag.
		/// </summary>
		public const string cSkuSite = @"SITE";

		/// <summary>
		/// The licensable bundles.
		/// </summary>
		public static readonly string[] cBundles = { @"Sensors", @"Weather" };

		/// <summary>
		/// Goes before a bundle's name to make its flag sku.
		/// </summary>
		public const string cSkuBundlePrefix = @"BUNDLE-";
		#endregion

		#region Build
		/// <summary>
		/// Finds the driver version in build.cs, in group 1.
		/// </summary>
		public const string cBuildVersion = @"Version\s*=\s*@?""([^""]*)""";

		/// <summary>
		/// Finds whether a licence is required in build.cs, in group 1.
		/// </summary>
		public const string cBuildLicenseRequired = @"LicenseRequired\s*=\s*(\w+)";

		/// <summary>
		/// The value of cBuildLicenseRequired that means a licence is required.
		/// </summary>
		public const string cYes = @"true";

		/// <summary>
		/// Follows the assembly name in the name of the embedded build.cs.
		/// </summary>
		public const string cBuildCsSuffix = @".build.cs";
		#endregion
	}
}
