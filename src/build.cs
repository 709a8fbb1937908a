/*
 * The library's build details. This file is compiled, and also embedded in the assembly, where
 * SOLNOTECLicenseFiles.driverVersion and licenseRequired read them.
 */
namespace SOLNOTEC
{
	internal static class Build
	{
		internal const string Version = @"1.1.0";
		internal const bool LicenseRequired = true;
	}
}
