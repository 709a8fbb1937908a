/*
 * Stores a weather station's latest state as plain get/set properties on top of the sensor-device
 * base. Each optional group (wind, rain, UV, solar radiation, lightning, battery, forecast,
 * alerts, sensors, elevation) has a has-flag that says whether the values beside it mean anything.
 * Forecast days and physical sensor rows are separate classes kept in lists that start empty, so
 * callers can add to them without a null check. No setter validates, clamps or converts, so
 * whoever fills the object owns the units and ranges. Each class overrides ToString to give one
 * compact diagnostic line, printing n/a for groups whose flag is false.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Holds weather station readings, forecast days, alerts and sensor rows.
    /// </summary>
    public class SOLNOTECWeatherDevice : SOLNOTECSensorDevice
    {
        #region PropertiesPrivate
        /// <summary>
        /// Has-flags default to false, so a new device reports no wind, rain, UV, solar, lightning,
        /// battery, forecast, alerts, sensors or elevation until a caller sets them. The matching
        /// value fields keep 0 and should be read only while their flag is true.
        /// </summary>
        private bool hasWindPriv;
        private double windSpeedPriv;
        private double windGustPriv;
        private double windLullPriv;
        /// <summary>
        /// Wind direction is a whole number (long) while the speeds are doubles; ToString prints it
        /// unformatted after dir, for example dir270.
        /// </summary>
        private long windDirectionPriv;
        private bool hasRainPriv;
        /// <summary>
        /// hasRain says the station measures rain at all, while isRaining is the current state.
        /// ToString prints isRaining and today's total only when hasRain is true, e.g. rain=True
        /// today0.25.
        /// </summary>
        private bool isRainingPriv;
        private double rainRatePriv;
        private double rainTodayPriv;
        private bool hasUVPriv;
        private double uvPriv;
        private bool hasSolarRadiationPriv;
        private long solarRadiationPriv;
        private bool hasLightningPriv;
        /// <summary>
        /// Lightning distance and count are longs; ToString shows them as count/distance followed
        /// by km, e.g. 3/12km, and only when hasLightning is set.
        /// </summary>
        private long lightningDistancePriv;
        private long lightningCountPriv;
        /// <summary>
        /// A device that never had a strike time set holds DateTime.MinValue here, not a current
        /// time, so compare against MinValue before using it.
        /// </summary>
        private DateTime lightningTimePriv = DateTime.MinValue;
        private bool hasBatteryPriv;
        private double batteryVoltsPriv;
        private bool hasForecastPriv;
        /// <summary>
        /// conditions starts as empty text rather than null, but the setter accepts null, so a
        /// caller can still put null here.
        /// </summary>
        private string conditionsPriv = string.Empty;
        /// <summary>
        /// The forecast, alerts and sensors lists are created at construction, but their setters
        /// replace the list outright, so a holder of the old list no longer sees this device's
        /// list. ToString reads forecast.Count and therefore needs forecast to be non-null.
        /// </summary>
        private List<SOLNOTECWeatherForecast> forecastPriv = new List<SOLNOTECWeatherForecast>();
        /// <summary>
        /// updated stays DateTime.MinValue until a caller stamps the snapshot time.
        /// </summary>
        private DateTime updatedPriv = DateTime.MinValue;
        private bool hasAlertsPriv;
        private List<SOLNOTECWeatherAlert> alertsPriv = new List<SOLNOTECWeatherAlert>();
        private bool hasSensorsPriv;
        private List<SOLNOTECWeatherSensor> sensorsPriv = new List<SOLNOTECWeatherSensor>();
        /// <summary>
        /// isStationPressure only qualifies the pressure value held by the base class; setting it
        /// converts nothing.
        /// </summary>
        private bool isStationPressurePriv;
        private bool hasElevationPriv;
        /// <summary>
        /// elevation is meaningful only while hasElevation is true, because the default 0 would
        /// otherwise look like a real value.
        /// </summary>
        private double elevationPriv;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLNOTECWeatherDevice"/> class.
        /// </summary>
        public SOLNOTECWeatherDevice()
        {
        }

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether the station reports wind.
        /// </summary>
        public bool hasWind { get { return hasWindPriv; } set { hasWindPriv = value; } }

        /// <summary>
        /// Gets or sets the latest sustained wind speed.
        /// </summary>
        public double windSpeed { get { return windSpeedPriv; } set { windSpeedPriv = value; } }

        /// <summary>
        /// Gets or sets the latest wind gust speed.
        /// </summary>
        public double windGust { get { return windGustPriv; } set { windGustPriv = value; } }

        /// <summary>
        /// Gets or sets the latest wind lull speed.
        /// </summary>
        public double windLull { get { return windLullPriv; } set { windLullPriv = value; } }

        /// <summary>
        /// Gets or sets the latest wind direction.
        /// </summary>
        public long windDirection { get { return windDirectionPriv; } set { windDirectionPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the station reports rain.
        /// </summary>
        public bool hasRain { get { return hasRainPriv; } set { hasRainPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the station is raining.
        /// </summary>
        public bool isRaining { get { return isRainingPriv; } set { isRainingPriv = value; } }

        /// <summary>
        /// Gets or sets the latest rain rate.
        /// </summary>
        public double rainRate { get { return rainRatePriv; } set { rainRatePriv = value; } }

        /// <summary>
        /// Gets or sets the accumulated rain for the current day.
        /// </summary>
        public double rainToday { get { return rainTodayPriv; } set { rainTodayPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the station reports ultraviolet.
        /// </summary>
        public bool hasUV { get { return hasUVPriv; } set { hasUVPriv = value; } }

        /// <summary>
        /// Gets or sets the latest ultraviolet index.
        /// </summary>
        public double uv { get { return uvPriv; } set { uvPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the station reports solar radiation.
        /// </summary>
        public bool hasSolarRadiation { get { return hasSolarRadiationPriv; } set { hasSolarRadiationPriv = value; } }

        /// <summary>
        /// Gets or sets the latest solar radiation.
        /// </summary>
        public long solarRadiation { get { return solarRadiationPriv; } set { solarRadiationPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the station reports lightning.
        /// </summary>
        public bool hasLightning { get { return hasLightningPriv; } set { hasLightningPriv = value; } }

        /// <summary>
        /// Gets or sets the latest lightning distance.
        /// </summary>
        public long lightningDistance { get { return lightningDistancePriv; } set { lightningDistancePriv = value; } }

        /// <summary>
        /// Gets or sets the reported lightning strike count.
        /// </summary>
        public long lightningCount { get { return lightningCountPriv; } set { lightningCountPriv = value; } }

        /// <summary>
        /// Gets or sets the reported lightning strike time.
        /// </summary>
        public DateTime lightningTime { get { return lightningTimePriv; } set { lightningTimePriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the station reports a battery voltage.
        /// </summary>
        public bool hasBattery { get { return hasBatteryPriv; } set { hasBatteryPriv = value; } }

        /// <summary>
        /// Gets or sets the station battery voltage.
        /// </summary>
        public double batteryVolts { get { return batteryVoltsPriv; } set { batteryVoltsPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the station reports forecast data.
        /// </summary>
        public bool hasForecast { get { return hasForecastPriv; } set { hasForecastPriv = value; } }

        /// <summary>
        /// Gets or sets the latest station conditions.
        /// </summary>
        public string conditions { get { return conditionsPriv; } set { conditionsPriv = value; } }

        /// <summary>
        /// Gets or sets the latest daily forecast days.
        /// </summary>
        public List<SOLNOTECWeatherForecast> forecast { get { return forecastPriv; } set { forecastPriv = value; } }

        /// <summary>
        /// Gets or sets the time when this weather snapshot was produced.
        /// </summary>
        public DateTime updated { get { return updatedPriv; } set { updatedPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether weather alerts are available.
        /// </summary>
        public bool hasAlerts { get { return hasAlertsPriv; } set { hasAlertsPriv = value; } }

        /// <summary>
        /// Gets or sets the latest weather alerts.
        /// </summary>
        public List<SOLNOTECWeatherAlert> alerts { get { return alertsPriv; } set { alertsPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether physical weather sensors are reported.
        /// </summary>
        public bool hasSensors { get { return hasSensorsPriv; } set { hasSensorsPriv = value; } }

        /// <summary>
        /// Gets or sets the latest weather sensor rows.
        /// </summary>
        public List<SOLNOTECWeatherSensor> sensors { get { return sensorsPriv; } set { sensorsPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the pressure is station pressure.
        /// </summary>
        public bool isStationPressure { get { return isStationPressurePriv; } set { isStationPressurePriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether an elevation value is available.
        /// </summary>
        public bool hasElevation { get { return hasElevationPriv; } set { hasElevationPriv = value; } }

        /// <summary>
        /// Gets or sets the station elevation.
        /// </summary>
        public double elevation { get { return elevationPriv; } set { elevationPriv = value; } }
        #endregion

        #region OverrideMethods
        /// <summary>
        /// Returns a concise diagnostic string for this object.
        /// </summary>
        /// <returns>The concise diagnostic string.</returns>
        public override string ToString()
        {
            // Builds the line by concatenation, showing each group's values only when its flag is
            // set and n/a otherwise. ID, Name, temperature and humidity with their flags come from
            // the base class. With temperature 21.46, wind 3.2 gusting 5.06 from 270, and no rain
            // or lightning, the middle reads temp=21.5, wind=3.2 gust5.1 dir270, rain=n/a,
            // strikes=n/a. Formatting follows the current culture, so the decimal separator may be
            // a comma.
            return "id=" + ID + ", name=" + Name
                + ", temp=" + (hasTemperature ? string.Format("{0:0.0}", temperature) : "n/a")
                + ", rh=" + (hasHumidity ? string.Format("{0:0.0}", humidity) : "n/a")
                + ", wind=" + (hasWind ? string.Format("{0:0.0} gust{1:0.0} dir{2}", windSpeed, windGust, windDirection) : "n/a")
                + ", rain=" + (hasRain ? string.Format("{0} today{1:0.00}", isRaining, rainToday) : "n/a")
                + ", " + string.Format("strikes={0}, forecastDays={1}",
                    hasLightning ? string.Format("{0}/{1}km", lightningCount, lightningDistance) : "n/a",
                    forecast.Count);
        }
        #endregion
    }

    /// <summary>
    /// Describes one forecast day.
    /// </summary>
    public class SOLNOTECWeatherForecast
    {
        #region PropertiesPrivate
        /// <summary>
        /// A forecast day starts with date MinValue and empty text, so an entry never given a date
        /// prints date=0001-01-01T00:00:00.0000000 in ToString.
        /// </summary>
        private DateTime datePriv = DateTime.MinValue;
        private string conditionsPriv = string.Empty;
        private string iconPriv = string.Empty;
        private double highPriv;
        private double lowPriv;
        /// <summary>
        /// precipChance is a whole-number percentage held as long, and nothing here limits it to
        /// 0–100.
        /// </summary>
        private long precipChancePriv;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLNOTECWeatherForecast"/> class.
        /// </summary>
        public SOLNOTECWeatherForecast()
        {
        }

        #region Properties
        /// <summary>
        /// Gets or sets the forecast day start date.
        /// </summary>
        public DateTime date { get { return datePriv; } set { datePriv = value; } }

        /// <summary>
        /// Gets or sets the forecast conditions.
        /// </summary>
        public string conditions { get { return conditionsPriv; } set { conditionsPriv = value; } }

        /// <summary>
        /// Gets or sets the forecast icon code.
        /// </summary>
        public string icon { get { return iconPriv; } set { iconPriv = value; } }

        /// <summary>
        /// Gets or sets the high temperature.
        /// </summary>
        public double high { get { return highPriv; } set { highPriv = value; } }

        /// <summary>
        /// Gets or sets the low temperature.
        /// </summary>
        public double low { get { return lowPriv; } set { lowPriv = value; } }

        /// <summary>
        /// Gets or sets the precipitation chance percentage.
        /// </summary>
        public long precipChance { get { return precipChancePriv; } set { precipChancePriv = value; } }
        #endregion

        #region OverrideMethods
        /// <summary>
        /// Returns a concise diagnostic string for this forecast day.
        /// </summary>
        /// <returns>The concise diagnostic string.</returns>
        public override string ToString()
        {
            // The date uses the round-trip O format and high/low use one decimal, so high 24 and
            // low 13.46 print as 24.0/13.5.
            return string.Format(
                "date={0:O}, conditions={1}, {2:0.0}/{3:0.0}, chance={4}",
                date, conditions, high, low, precipChance);
        }
        #endregion
    }

    /// <summary>
    /// Describes one physical weather sensor.
    /// </summary>
    public class SOLNOTECWeatherSensor
    {
        #region PropertiesPrivate
        /// <summary>
        /// Sensor rows start with empty id and name and isPresent false, so a new row reads as
        /// absent until isPresent is set.
        /// </summary>
        private string idPriv = string.Empty;
        private string namePriv = string.Empty;
        /// <summary>
        /// kind has no initializer, so it holds the enum's zero value until assigned.
        /// </summary>
        private SOLNOTECWeatherSensorKind kindPriv;
        private bool isPresentPriv;
        private double temperaturePriv;
        /// <summary>
        /// humidity starts at -1 instead of 0, so a row whose humidity was never set shows rh=-1 in
        /// ToString, distinct from a real 0.
        /// </summary>
        private long humidityPriv = -1;
        private double valuePriv;
        private bool isWetPriv;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLNOTECWeatherSensor"/> class.
        /// </summary>
        public SOLNOTECWeatherSensor()
        {
        }

        #region Properties
        /// <summary>
        /// Gets or sets the device-specific sensor id.
        /// </summary>
        public string id { get { return idPriv; } set { idPriv = value; } }

        /// <summary>
        /// Gets or sets the sensor display name.
        /// </summary>
        public string name { get { return namePriv; } set { namePriv = value; } }

        /// <summary>
        /// Gets or sets the decoded sensor kind.
        /// </summary>
        public SOLNOTECWeatherSensorKind kind { get { return kindPriv; } set { kindPriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the sensor hardware is present.
        /// </summary>
        public bool isPresent { get { return isPresentPriv; } set { isPresentPriv = value; } }

        /// <summary>
        /// Gets or sets the sensor temperature.
        /// </summary>
        public double temperature { get { return temperaturePriv; } set { temperaturePriv = value; } }

        /// <summary>
        /// Gets or sets the relative humidity percentage.
        /// </summary>
        public long humidity { get { return humidityPriv; } set { humidityPriv = value; } }

        /// <summary>
        /// Gets or sets the sensor value.
        /// </summary>
        public double value { get { return valuePriv; } set { valuePriv = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the rain sensor reports wet conditions.
        /// </summary>
        public bool isWet { get { return isWetPriv; } set { isWetPriv = value; } }
        #endregion

        #region OverrideMethods
        /// <summary>
        /// Returns a concise diagnostic string for this sensor.
        /// </summary>
        /// <returns>The concise diagnostic string.</returns>
        public override string ToString()
        {
            // present prints empty text when the hardware is present and false when it is not, so
            // only missing sensors stand out. Temperature, humidity, value and wet print whatever
            // the kind, e.g. present=, temp=18.3, rh=-1.
            return string.Format("id={0}, name={1}, kind={2}, present={3}, temp={4:0.0}, rh={5}, value={6:0.0}, wet={7}",
                id, name, kind, isPresent ? string.Empty : "false", temperature, humidity, value, isWet);
        }
        #endregion
    }
}
