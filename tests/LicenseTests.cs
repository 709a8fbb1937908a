/*
 * Exercises the license helpers inside a temporary working folder, so the relative license paths
 * never touch the real ones. Names built by entryName, bundleName, siteName and freeName are read
 * back through parse, and flag files are written, listed, found, cleared and deleted in the
 * license folders. Build details are read from an assembly, a debug switch follows a flag file,
 * and the home version is read from a file in the console folder.
 */
using Crestron.SimplSharp;
using SOLNOTEC.License;
using P = SOLNOTEC.License.SOLNOTECLicensePaths;

namespace SOLNOTEC.Tests
{
	public class LicenseTests : WorkingFolder
	{
		/// <summary>
		/// The library under test; unlike the test assembly, it carries the build details that
		/// driverVersion and licenseRequired read.
		/// </summary>
		private static readonly System.Reflection.Assembly library = typeof(SOLNOTECLicenseFiles).Assembly;

		[Fact]
		public void NamesReadBackThroughParse()
		{
			// A blank key reads back as an empty key, not as invalid.
			SkuKey noKey = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("SKU1", " "));
			Assert.True(noKey.isEntry);
			Assert.Equal(("SKU1", ""), (noKey.sku, noKey.key));

			// A key with a space inside it is rejected, and parse reports cInvalid as the key.
			Assert.Equal(P.cInvalid, SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("SKU1", "ab-12 x")).key);

			// Traced: key "ab-12" comes back upper-cased as "AB-12", id "id-7" loses its dash to
			// "id7", and version " v1.2-b " is trimmed down to "1.2".
			SkuKey full = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("SKU1", "ab-12", "id-7", " v1.2-b "));
			Assert.Equal(("SKU1", "AB-12", "id7", "1.2", ""), (full.sku, full.key, full.id, full.version, full.bundle));

			// A bundle reads back only when it is a known one: "Weather" survives, "Nope" comes
			// back empty.
			SkuKey bundled = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("SKU1", "ab", bundle: "Weather"));
			Assert.Equal(("", "", "Weather"), (bundled.id, bundled.version, bundled.bundle));
			Assert.Equal("", SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("SKU1", "ab", bundle: "Nope")).bundle);

			// A bundle file parses to a sku that bundleOfSku maps back to the bundle name; an
			// unknown bundle gives an empty sku.
			SkuKey bundle = SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.bundleName("Sensors", "ab"));
			Assert.Equal("Sensors", SOLNOTECLicenseFiles.bundleOfSku(bundle.sku));
			Assert.Equal("", SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.bundleName("Nope", "ab")).sku);

			// Site files use the fixed cSkuSite sku and carry the site, upper-cased, as the key.
			Assert.Equal((P.cSkuSite, "ABC"), (SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.siteName("abc")).sku, SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.siteName("abc")).key));

			// A name built by freeName counts as free; an ordinary entry with an empty key does
			// not.
			Assert.True(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.freeName("SKU1", "7", "2"))));
			Assert.False(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.entryName("SKU1", ""))));
			// A name not built by these helpers is not an entry.
			Assert.False(SOLNOTECLicenseFiles.parse("plain").isEntry);
		}

		[Fact]
		public void FlagFilesAreWrittenListedFoundClearedAndDeleted()
		{
			SOLNOTECLicenseFiles.ensureDirs();
			string name = SOLNOTECLicenseFiles.entryName("SKU1", "ab");

			SOLNOTECLicenseFiles.writeFlag(P.cFolderSku, name);
			// Writing the same flag twice still leaves one file, so list returns a single entry.
			SOLNOTECLicenseFiles.writeFlag(P.cFolderSku, name);
			Assert.Equal("SKU1", Assert.Single(SOLNOTECLicenseFiles.list(P.cFolderSku)).sku);
			Assert.True(SOLNOTECLicenseFiles.flagExists(P.cFolderSku, name));
			Assert.False(SOLNOTECLicenseFiles.flagExists(P.cFolderSku, "SKU2"));

			// The class flag counts for every sku, and clearing leaves it.
			SOLNOTECLicenseFiles.writeFlag(P.cFolderSku, P.cClassFlag);
			Assert.True(SOLNOTECLicenseFiles.flagExists(P.cFolderSku, "SKU2"));
			SOLNOTECLicenseFiles.clearFolder(P.cFolderSku);
			Assert.Empty(SOLNOTECLicenseFiles.list(P.cFolderSku));
			Assert.True(SOLNOTECLicenseFiles.flagExists(P.cFolderSku, "SKU2"));
			// The class flag goes away only when it is deleted by name.
			SOLNOTECLicenseFiles.delete(P.cFolderSku, P.cClassFlag);
			Assert.False(SOLNOTECLicenseFiles.flagExists(P.cFolderSku, "SKU2"));

			Assert.False(SOLNOTECLicenseFiles.isDevelopment());
			// The files folder is created here before the development flag is written into it.
			Directory.CreateDirectory(P.cFolderFiles);
			SOLNOTECLicenseFiles.writeFlag(P.cFolderFiles, P.cDevelopmentFile);
			Assert.True(SOLNOTECLicenseFiles.isDevelopment());
		}

		[Fact]
		public void BuildDetailsComeFromTheEmbeddedBuildCs()
		{
			Assert.Equal("1.1.0", SOLNOTECLicenseFiles.driverVersion(library));
			Assert.True(SOLNOTECLicenseFiles.licenseRequired(library));

			// An assembly without build details gives an empty version and a null licenseRequired,
			// so that result is a nullable bool.
			Assert.Equal("", SOLNOTECLicenseFiles.driverVersion(typeof(LicenseTests).Assembly));
			Assert.Null(SOLNOTECLicenseFiles.licenseRequired(typeof(LicenseTests).Assembly));
		}

		[Fact]
		public void DebugSwitchFollowsTheDriverFlagAndAlsoOn()
		{
			SOLNOTECLicenseFiles.ensureDirs();
			List<bool> changes = new List<bool>();
			// The debug flag file is named after the library's assembly name.
			string driverFlag = library.GetName().Name;

			using (SOLNOTECDebugSwitch debug = new SOLNOTECDebugSwitch(library, "TEST", false))
			{
				// Each change of isOn is recorded, so the test can check both the order and the
				// number of notifications.
				debug.onChanged = changes.Add;
				debug.Start();
				Assert.Equal("1.1.0", debug.driverVersion);
				Assert.False(debug.isOn);

				SOLNOTECLicenseFiles.writeFlag(P.cFolderDebug, driverFlag);
				// The switch picks up the flag file on another thread, so the test polls with
				// Eventually rather than checking at once.
				Assert.True(Eventually(() => changes.Count == 1 && debug.isOn));
				StringWriter console = new StringWriter();
				// Console output is captured to check that Log prefixes the message with the tag
				// given to the constructor; stdout is restored before the assert.
				Console.SetOut(console);
				debug.Log("hello");
				Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
				Assert.Equal("TEST hello", console.ToString().Trim());

				SOLNOTECLicenseFiles.delete(P.cFolderDebug, driverFlag);
				Assert.True(Eventually(() => !debug.isOn));
				Assert.Equal(new[] { true, false }, changes);
			}

			using (SOLNOTECDebugSwitch debug = new SOLNOTECDebugSwitch(library, "TEST", false))
			{
				// Setting alsoOn to true before Start turns the switch on without any flag file.
				debug.alsoOn = () => true;
				debug.Start();
				Assert.True(debug.isOn);
			}
		}

		[Fact]
		public void HomeVersionIsReadFromTheConsole()
		{
			// Points the console folder at the temporary working folder, where the version file is
			// written below.
			Environment.SetEnvironmentVariable(CrestronConsole.cConsoleFolder, folder);

			// With no version file the version is empty, and atLeast, given true as its third
			// argument, answers true.
			Assert.Equal("", SOLNOTECHomeVersion.version());
			Assert.True(SOLNOTECHomeVersion.atLeast(2, 8, true));

			// Traced: "v3.1.44" in the first line gives 3.1.44, which is at least 3.1 and 2.8 but
			// below 3.2.
			File.WriteAllText("version", "Crestron Control System v3.1.44\r\n");
			Assert.Equal("3.1.44", SOLNOTECHomeVersion.version());
			Assert.True(SOLNOTECHomeVersion.atLeast(3, 1));
			Assert.False(SOLNOTECHomeVersion.atLeast(3, 2));
			Assert.True(SOLNOTECHomeVersion.atLeast(2, 8));
		}
	}
}
