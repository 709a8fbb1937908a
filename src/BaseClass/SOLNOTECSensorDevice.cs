/*
 * The base of the drivers' sensor devices: the identity of a device (ID, serial number, maker,
 * name, model), its availability and when it was last seen, and its readings. Each reading has a
 * has-flag that says whether the device measures it, and a Reported flag that turns true once a
 * value has been set, so a value that has arrived counts even when it equals the default. The air
 * quality readings are held apart, in airQuality.
 */
using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Holds a sensor device's identity and readings.
    /// </summary>
    public class SOLNOTECSensorDevice
    {
        /// <summary>
        /// Reports a console message, by passing.
        /// </summary>
        public Action<string> onConsole;

        /// <summary>
        /// Reports a problem, by passing.
        /// </summary>
        public Action<string, Exception> onException;

        #region PropertiesPrivate
        private string idPriv = string.Empty;
        private string serialNumberPriv = string.Empty;
        private string manufacturerPriv = string.Empty;
        private string namePriv = string.Empty;
        private string modelPriv = string.Empty;
        private bool isCelsiusPriv;
        private string pressureUnitsPriv = string.Empty;
        private bool isAvailablePriv;
        private DateTime lastSeenPriv = DateTime.MinValue;
        private bool hasTemperaturePriv;
        private double temperaturePriv;
        private bool temperatureReportedPriv;
        private bool hasHumidityPriv;
        private long humidityPriv;
        private bool humidityReportedPriv;
        private bool hasPressurePriv;
        private double pressurePriv;
        private bool pressureReportedPriv;
        private bool hasLightLevelPriv;
        private long lightLevelPriv;
        private bool lightLevelReportedPriv;
        private bool hasRelativeLightPriv;
        private double relativeLightPriv;
        private bool relativeLightReportedPriv;
        private bool hasBatteryLevelPriv;
        private long batteryLevelPriv;
        private bool batteryLevelReportedPriv;
        private readonly SOLNOTECAirQuality airQualityPriv = new SOLNOTECAirQuality();
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the device's id.
        /// </summary>
        public string ID { get { return idPriv; } set { idPriv = value; } }

        /// <summary>
        /// Gets or sets the device's serial number.
        /// </summary>
        public string SerialNumber { get { return serialNumberPriv; } set { serialNumberPriv = value; } }

        /// <summary>
        /// Gets or sets the device's maker.
        /// </summary>
        public string Manufacturer { get { return manufacturerPriv; } set { manufacturerPriv = value; } }

        /// <summary>
        /// Gets or sets the device's display name.
        /// </summary>
        public string Name { get { return namePriv; } set { namePriv = value; } }

        /// <summary>
        /// Gets or sets the device's model.
        /// </summary>
        public string Model { get { return modelPriv; } set { modelPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether temperatures are in Celsius.
        /// </summary>
        public bool isCelsius { get { return isCelsiusPriv; } set { isCelsiusPriv = value; } }

        /// <summary>
        /// Gets or sets the units of the pressure.
        /// </summary>
        public string pressureUnits { get { return pressureUnitsPriv; } set { pressureUnitsPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the device is available.
        /// </summary>
        public bool isAvailable { get { return isAvailablePriv; } set { isAvailablePriv = value; } }

        /// <summary>
        /// Gets or sets when the device was last seen.
        /// </summary>
        public DateTime lastSeen { get { return lastSeenPriv; } set { lastSeenPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the device reports temperature.
        /// </summary>
        public bool hasTemperature { get { return hasTemperaturePriv; } set { hasTemperaturePriv = value; } }

        /// <summary>
        /// Gets or sets the temperature; setting it marks it reported.
        /// </summary>
        public double temperature { get { return temperaturePriv; } set { temperaturePriv = value; temperatureReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a temperature has been set.
        /// </summary>
        public bool temperatureReported { get { return temperatureReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether the device reports humidity.
        /// </summary>
        public bool hasHumidity { get { return hasHumidityPriv; } set { hasHumidityPriv = value; } }

        /// <summary>
        /// Gets or sets the relative humidity percentage; setting it marks it reported.
        /// </summary>
        public long humidity { get { return humidityPriv; } set { humidityPriv = value; humidityReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a humidity has been set.
        /// </summary>
        public bool humidityReported { get { return humidityReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether the device reports pressure.
        /// </summary>
        public bool hasPressure { get { return hasPressurePriv; } set { hasPressurePriv = value; } }

        /// <summary>
        /// Gets or sets the pressure; setting it marks it reported.
        /// </summary>
        public double pressure { get { return pressurePriv; } set { pressurePriv = value; pressureReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a pressure has been set.
        /// </summary>
        public bool pressureReported { get { return pressureReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether the device reports a light level.
        /// </summary>
        public bool hasLightLevel { get { return hasLightLevelPriv; } set { hasLightLevelPriv = value; } }

        /// <summary>
        /// Gets or sets the light level in lux; setting it marks it reported.
        /// </summary>
        public long lightLevel { get { return lightLevelPriv; } set { lightLevelPriv = value; lightLevelReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a light level has been set.
        /// </summary>
        public bool lightLevelReported { get { return lightLevelReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether the device reports relative light.
        /// </summary>
        public bool hasRelativeLight { get { return hasRelativeLightPriv; } set { hasRelativeLightPriv = value; } }

        /// <summary>
        /// Gets or sets the relative light, as a fraction; setting it marks it reported.
        /// </summary>
        public double relativeLight { get { return relativeLightPriv; } set { relativeLightPriv = value; relativeLightReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a relative light has been set.
        /// </summary>
        public bool relativeLightReported { get { return relativeLightReportedPriv; } }

        /// <summary>
        /// Gets or sets a value indicating whether the device reports a battery level.
        /// </summary>
        public bool hasBatteryLevel { get { return hasBatteryLevelPriv; } set { hasBatteryLevelPriv = value; } }

        /// <summary>
        /// Gets or sets the battery level percentage; setting it marks it reported.
        /// </summary>
        public long batteryLevel { get { return batteryLevelPriv; } set { batteryLevelPriv = value; batteryLevelReportedPriv = true; } }

        /// <summary>
        /// Gets a value indicating whether a battery level has been set.
        /// </summary>
        public bool batteryLevelReported { get { return batteryLevelReportedPriv; } }

        /// <summary>
        /// Gets the device's air quality readings.
        /// </summary>
        public SOLNOTECAirQuality airQuality { get { return airQualityPriv; } }
        #endregion
    }
}
