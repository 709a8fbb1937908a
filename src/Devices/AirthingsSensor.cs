/*
 * Turns the cloud service's device rows and latest-value samples into the readings of one sensor
 * device built on the shared sensor base. The constructor takes the serial number as ID. The
 * identity apply sets name, model, home and type and flags the reading kinds the device lists. The
 * sample apply stores each reading, the battery level, the last-seen time and availability. Both
 * apply methods compare a text digest of the visible state taken before and after the update and
 * return whether it changed. Presence flags are set but, apart from lux clearing relative light,
 * never cleared.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
    public class AirthingsSensor : SOLNOTECSensorDevice
    {
        /// <summary>
        /// These keys are compared with a reading's sensorType in both switches below; matching is
        /// exact and case-sensitive, and any other name is ignored.
        /// </summary>
        public const string cRadon = "radonShortTermAvg";
        public const string cTemp = "temp";
        public const string cHumidity = "humidity";
        public const string cPressure = "pressure";
        public const string cCo2 = "co2";
        public const string cVoc = "voc";
        public const string cPm25 = "pm25";
        public const string cLux = "lux";
        public const string cLight = "light";

        private string homePriv = string.Empty;
        private string deviceTypePriv = string.Empty;

        /// <summary>
        /// Only the serial number is read here, so the device must not be null, and name, model and
        /// home stay at their defaults until apply(AirthingsJSONDevice) runs. isAvailable starts
        /// true, so a new device counts as available before any sample has been checked.
        /// </summary>
        public AirthingsSensor(AirthingsJSONDevice device)
        {
            ID = device.serialNumber;
            SerialNumber = device.serialNumber;
            Manufacturer = ap.la(686903103);
            // Temperatures are stored as received and marked as Celsius.
            isCelsius = true;
            pressureUnits = ap.la(686903087);
            isAvailable = true;
        }

        #region Fields

        public string Home
        {
            get { return homePriv; }
        }

        /// <summary>
        /// Home and DeviceType have only private setters, so only the identity apply changes them.
        /// </summary>
        private void setHome(string value)
        {
            homePriv = value;
        }

        public string DeviceType
        {
            get { return deviceTypePriv; }
        }

        private void setDeviceType(string value)
        {
            deviceTypePriv = value;
        }

        /// <summary>
        /// Becomes true as soon as any reading kind is flagged present. Because
        /// apply(AirthingsJSONDevice) flags kinds from the device's sensor list, this can be true
        /// before any value has arrived.
        /// </summary>
        public bool isReading
        {
            get
            {
                return hasTemperature || hasHumidity || hasPressure ||
                    hasLightLevel || hasRelativeLight || airQuality.isPresent;
            }
        }
        #endregion

        #region OverrideMethods
        /// <summary>
        /// Returns this Airthings device's concise console diagnostic string.
        /// </summary>
        /// <returns>The concise diagnostic description.</returns>
        public override string ToString()
        {
            return ID + ap.la(686901614) + Name + ap.la(686903065) + Model + ap.la(686903040) + Home;
        }
        #endregion

        #region MethodsPublic
        /// <summary>
        /// Applies an Airthings device identity row to this device.
        /// </summary>
        /// <param name="device">Airthings device identity value supplied by the caller.</param>
        /// <returns>Returns true when the public device state changed; otherwise, false.</returns>
        public bool apply(AirthingsJSONDevice device)
        {
            // Logs before the null check; with a null device the serial part is simply empty.
            onConsole?.Invoke(ap.la(686903051) + device?.serialNumber);

            if (device == null)
            {
                return false;
            }

            // The digest is taken before any change, so the return value reflects only this call's
            // effect.
            string beforeDigest = readingDigest();
            // Name falls back to the serial number when name is null or empty. Model uses
            // productName, else type, else empty text.
            Name = string.IsNullOrEmpty(device.name) ? device.serialNumber : device.name;
            Model = string.IsNullOrEmpty(device.productName) ? (device.type ?? string.Empty) : device.productName;
            setHome(device.home ?? string.Empty);
            setDeviceType(device.type ?? string.Empty);

            // Flags are only added here, so a kind missing from a later device row keeps its
            // earlier flag.
            foreach (string sensor in device.sensors ?? new List<string>())
            {
                addSensor(sensor);
            }

            return beforeDigest != readingDigest();
        }

        /// <summary>
        /// Applies an Airthings sample row to this device.
        /// </summary>
        /// <param name="sample">Airthings sample supplied by the caller.</param>
        /// <returns>Returns true when the public device state changed; otherwise, false.</returns>
        public bool apply(AirthingsJSONSample sample)
        {
            onConsole?.Invoke(ap.la(686903279) + sample?.serialNumber);

            if (sample == null)
            {
                return false;
            }

            string beforeDigest = readingDigest();
            foreach (AirthingsJSONReading reading in sample.sensors ?? new List<AirthingsJSONReading>())
            {
                // Readings with no value are skipped entirely, so they do not mark their kind
                // present either.
                if (reading != null && reading.value.HasValue)
                {
                    AddAndSet(reading.sensorType, reading.value.Value, reading.unit ?? string.Empty);
                }
            }

            if (sample.batteryPercentage.HasValue)
            {
                hasBatteryLevel = true;
                // The percentage is clamped to 0–100, then rounded with the default to-even rule:
                // 104.2 gives 100, 56.5 gives 56 and 57.5 gives 58.
                batteryLevel = (long)Math.Round(Math.Max(0, Math.Min(100, sample.batteryPercentage.Value)));
            }

            DateTime recorded = DateTime.MinValue;
            // recorded wins whenever it is non-null, so an empty recorded string is not replaced
            // by recordedAt and simply fails to parse.
            string recordedText = sample.recorded ?? sample.recordedAt;
            // AssumeUniversal reads a time without an offset as UTC, and AdjustToUniversal returns
            // the result as UTC, so the single ToLocalTime below yields local time.
            bool hasRecorded = !string.IsNullOrEmpty(recordedText)
                && DateTime.TryParse(
                    recordedText,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                    out recorded);

            if (hasRecorded)
            {
                lastSeen = recorded.ToLocalTime();
            }

            // A sample without a parseable time leaves lastSeen as is and keeps the device
            // available. Otherwise the device is available only if it was seen less than 7200
            // seconds (two hours) ago, so a reading three hours old marks it unavailable. This
            // runs before the second digest, so a change in availability alone makes apply return
            // true.
            isAvailable = !hasRecorded || DateTime.Now - lastSeen < TimeSpan.FromSeconds(7200);
            return beforeDigest != readingDigest();
        }
        #endregion

        /// <summary>
        /// Marks a sensor type as present.
        /// </summary>
        /// <param name="sensorType">Sensor type provided by the caller.</param>
        private void addSensor(string sensorType)
        {
            // Unknown types fall to default and change nothing. light marks relative light only if
            // lux is not yet flagged; when light comes before lux in a device's list, both flags
            // stay set until a lux reading clears relative light.
            switch (sensorType)
            {
                case cTemp: hasTemperature = true; break;
                case cHumidity: hasHumidity = true; break;
                case cPressure: hasPressure = true; break;
                case cCo2: airQuality.hasCarbonDioxide = true; break;
                case cVoc: airQuality.hasVoc = true; break;
                case cPm25: airQuality.hasPm2p5 = true; break;
                case cLux: hasLightLevel = true; break;
                case cLight:
                    if (!hasLightLevel)
                    {
                        hasRelativeLight = true;
                    }
                    break;
                case cRadon: airQuality.hasRadon = true; break;
                default: break;
            }
        }

        /// <summary>
        /// Adds and assigns.
        /// </summary>
        /// <param name="sensorType">Sensor type provided by the caller.</param>
        /// <param name="value">Value provided by the caller.</param>
        /// <param name="unit">JSON unit text to parse or normalize.</param>
        private void AddAndSet(string sensorType, double value, string unit)
        {
            // addSensor runs first, so any reading that arrives also marks its kind present, even
            // if the device row never listed it.
            addSensor(sensorType);
            switch (sensorType)
            {
                case cTemp: temperature = value; break;
                // Humidity is clamped to 0–100 and rounded, e.g. 101.3 gives 100 and 45.6 gives
                // 46. CO2, VOC and PM2.5 below are only floored at 0 and rounded.
                case cHumidity: humidity = (long)Math.Round(Math.Max(0, Math.Min(100, value))); break;
                case cPressure: pressure = value; break;
                case cCo2: airQuality.carbonDioxide = (long)Math.Round(Math.Max(0, value)); break;
                case cVoc: airQuality.vocPpb = (long)Math.Round(Math.Max(0, value)); break;
                case cPm25: airQuality.pm2p5 = (long)Math.Round(Math.Max(0, value)); break;
                case cLux:
                    // A lux value clears relative light, so light readings that follow are
                    // ignored.
                    hasRelativeLight = false;
                    lightLevel = (long)Math.Round(Math.Max(0, value));
                    break;
                case cLight:
                    if (hasRelativeLight)
                    {
                        // light is stored as a fraction only while relative light is active: 45
                        // becomes 0.45 and 130 is clamped to 1.
                        relativeLight = Math.Max(0, Math.Min(100, value)) / 100;
                    }
                    break;
                case cRadon:
                    // Radon is multiplied by 37 when the lowercased unit contains the marker text
                    // compared here, and kept as is otherwise. It is then floored at 0 and
                    // rounded, so 2.5 with that unit becomes 92.5, which rounds to 92 by the
                    // to-even rule.
                    airQuality.radon = (long)Math.Round(Math.Max(0,
                        unit.ToLowerInvariant().Contains(ap.la(686899273)) ? value * 37 : value));
                    break;
            }
        }

        /// <summary>
        /// Joins name, model, home, type, availability, every flag with its value, lastSeen ticks and
        /// the base class's reported fields into one string. The apply methods compare two of these
        /// strings, so a field left out here can change without apply returning true.
        /// </summary>
        private string readingDigest()
        {
            List<string> fields = new List<string>();
            fields.Add(Name);
            fields.Add(Model);
            fields.Add(Home);
            fields.Add(DeviceType);
            fields.Add(isAvailable.ToString());
            fields.Add(string.Format(ap.la(686901724), hasTemperature, temperature));
            fields.Add(string.Format(ap.la(686901724), hasHumidity, humidity));
            fields.Add(string.Format(ap.la(686901724), hasPressure, pressure));
            fields.Add(string.Format(ap.la(686901724), hasLightLevel, lightLevel));
            fields.Add(string.Format(ap.la(686901724), hasRelativeLight, relativeLight));
            fields.Add(string.Format(ap.la(686901724), hasBatteryLevel, batteryLevel));
            fields.Add(string.Format(ap.la(686901724), airQuality.hasRadon, airQuality.radon));
            fields.Add(string.Format(ap.la(686901724), airQuality.hasCarbonDioxide, airQuality.carbonDioxide));
            fields.Add(string.Format(ap.la(686901724), airQuality.hasVoc, airQuality.vocPpb));
            fields.Add(string.Format(ap.la(686901724), airQuality.hasPm2p5, airQuality.pm2p5));
            fields.Add(lastSeen.Ticks.ToString());
            fields.Add(string.Format(ap.la(686899251),
                temperatureReported, humidityReported, pressureReported, lightLevelReported, relativeLightReported, batteryLevelReported));
            fields.Add(string.Format(ap.la(686899242),
                airQuality.radonReported, airQuality.carbonDioxideReported, airQuality.vocReported, airQuality.pm2p5Reported));
            return string.Join(ap.la(686899231), fields);
        }
    }
}
