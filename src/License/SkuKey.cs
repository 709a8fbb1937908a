/*
 * The parts of a license flag name, as SOLNOTECLicenseFiles.parse splits them: the package sku,
 * the key, the token id, the version and the bundle, and whether the name was an entry at all.
 */
namespace SOLNOTEC.License
{
	/// <summary>
	/// A license flag name split into its parts.
	/// </summary>
	public struct SkuKey
	{
		private string skuPriv;
		private string keyPriv;
		private string idPriv;
		private string versionPriv;
		private string bundlePriv;
		private bool isEntryPriv;

		/// <summary>
		/// Gets or sets the package id.
		/// </summary>
		public string sku { get { return skuPriv; } set { skuPriv = value; } }

		/// <summary>
		/// Gets or sets the activation key, empty for none.
		/// </summary>
		public string key { get { return keyPriv; } set { keyPriv = value; } }

		/// <summary>
		/// Gets or sets the token id, or empty.
		/// </summary>
		public string id { get { return idPriv; } set { idPriv = value; } }

		/// <summary>
		/// Gets or sets the package version or pack key, or empty.
		/// </summary>
		public string version { get { return versionPriv; } set { versionPriv = value; } }

		/// <summary>
		/// Gets or sets the bundled sku this entry licences, or empty.
		/// </summary>
		public string bundle { get { return bundlePriv; } set { bundlePriv = value; } }

		/// <summary>
		/// Gets or sets whether the name was a license entry.
		/// </summary>
		public bool isEntry { get { return isEntryPriv; } set { isEntryPriv = value; } }
	}
}
