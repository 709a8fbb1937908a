/*
 * A sensor device's air quality readings: radon, carbon dioxide, VOC and PM2.5. Each has a
 * has-flag that says whether the device measures it, and a Reported flag that turns true once a
 * value has been set. isPresent is true while any of the has-flags is set.
 */
namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Holds the air quality readings of a sensor device.
    /// </summary>
    public class SOLNOTECAirQuality
    {
        #region PropertiesPrivate
        private bool hasRadonPriv;
        private long radonPriv;
        private bool radonReportedPriv;
        private bool hasCarbonDioxidePriv;
        private long carbonDioxidePriv;
        private bool carbonDioxideReportedPriv;
        private bool hasVocPriv;
        private long vocPpbPriv;
        private bool vocReportedPriv;
        private bool hasPm2p5Priv;
        private long pm2p5Priv;
        private bool pm2p5ReportedPriv;
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether any air quality reading is measured.
        /// </summary>
        public bool isPresent { get { return hasRadon || hasCarbonDioxide || hasVoc || hasPm2p5; } }

        /// <summary>
        /// Gets or sets a value indicating whether radon is measured.
        /// </summary>
        public bool hasRadon { get { return hasRadonPriv; } set { hasRadonPriv = value; } }

        /// <summary>
        /// Gets or sets the radon level; setting it marks it reported.
        /// </summary>
        public long radon { get { return radonPriv; } set { radonPriv = value; radonReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a radon level has been set.
        /// </summary>
        public bool radonReported { get { return radonReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether carbon dioxide is measured.
        /// </summary>
        public bool hasCarbonDioxide { get { return hasCarbonDioxidePriv; } set { hasCarbonDioxidePriv = value; } }

        /// <summary>
        /// Gets or sets the carbon dioxide level in ppm; setting it marks it reported.
        /// </summary>
        public long carbonDioxide { get { return carbonDioxidePriv; } set { carbonDioxidePriv = value; carbonDioxideReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a carbon dioxide level has been set.
        /// </summary>
        public bool carbonDioxideReported { get { return carbonDioxideReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether VOC is measured.
        /// </summary>
        public bool hasVoc { get { return hasVocPriv; } set { hasVocPriv = value; } }

        /// <summary>
        /// Gets or sets the VOC level in ppb; setting it marks it reported.
        /// </summary>
        public long vocPpb { get { return vocPpbPriv; } set { vocPpbPriv = value; vocReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a VOC level has been set.
        /// </summary>
        public bool vocReported { get { return vocReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether PM2.5 is measured.
        /// </summary>
        public bool hasPm2p5 { get { return hasPm2p5Priv; } set { hasPm2p5Priv = value; } }

        /// <summary>
        /// Gets or sets the PM2.5 level; setting it marks it reported.
        /// </summary>
        public long pm2p5 { get { return pm2p5Priv; } set { pm2p5Priv = value; pm2p5ReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a PM2.5 level has been set.
        /// </summary>
        public bool pm2p5Reported { get { return pm2p5ReportedPriv; } }
        #endregion
    }
}
