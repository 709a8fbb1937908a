/*
 * Checks how AirthingsSensor takes a device row and then timed samples. The row sets the identity
 * and which readings the device has. Samples are clamped, rounded and stored, and the recorded
 * time decides availability and whether apply reports a change. The last test checks the text that
 * weather devices, forecasts and sensor rows give from ToString.
 */
using System.Globalization;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;

namespace SOLNOTEC.Tests
{
	public class SensorTests
	{
		/// <summary>
		/// Builds one reading; a null value is a reading with no number.
		/// </summary>
		private static AirthingsJSONReading R(string type, double? value, string unit = "") => new AirthingsJSONReading { sensorType = type, value = value, unit = unit };

		/// <summary>
		/// Round-trip ("o") UTC timestamp, hoursAgo hours in the past.
		/// </summary>
		private static string Now(double hoursAgo = 0) => DateTime.UtcNow.AddHours(-hoursAgo).ToString("o");

		private static AirthingsSensor Sensor(params string[] sensors)
		{
			// Sensor builds the sensor from this row and applies the row once, so the tests start
			// from a device that already knows its sensor list.
			AirthingsJSONDevice row = new AirthingsJSONDevice { serialNumber = "2930000001", type = "WAVE_PLUS", sensors = sensors.ToList() };
			AirthingsSensor sensor = new AirthingsSensor(row);
			sensor.apply(row);
			return sensor;
		}

		[Fact]
		public void AppliesTheDeviceRowAndTheSample()
		{
			AirthingsJSONDevice row = new AirthingsJSONDevice { serialNumber = "2930000001", name = "Bedroom", productName = "Wave Plus", home = "Home", sensors = new List<string> { "temp", "co2" } };
			AirthingsSensor sensor = new AirthingsSensor(row);

			// apply returns true when the row or sample changes the sensor.
			Assert.True(sensor.apply(row));
			Assert.Equal(("2930000001", "Bedroom", "Wave Plus", "Home"), (sensor.ID, sensor.Name, sensor.Model, sensor.Home));

			Assert.True(sensor.apply(new AirthingsJSONSample { serialNumber = "2930000001", recorded = Now(), batteryPercentage = 56.5, sensors = new List<AirthingsJSONReading> { R("temp", 21.4), R("co2", 612.6) } }));
			// Traced: co2 612.6 becomes 613 and battery 56.5 becomes 56; the sample was recorded
			// now, so the sensor is available.
			Assert.Equal((21.4, 613L, 56L, true), (sensor.temperature, sensor.airQuality.carbonDioxide, sensor.batteryLevel, sensor.isAvailable));
		}

		[Fact]
		public void DeviceRowFallsBackAndFlagsItsSensors()
		{
			AirthingsSensor sensor = Sensor("temp", "humidity", "pressure", "voc", "pm25", "radonShortTermAvg", "light", "other");

			// With no name or product name, Name falls back to the serial number and Model to the
			// type.
			Assert.Equal(("2930000001", "WAVE_PLUS"), (sensor.Name, sensor.Model));
			Assert.True(sensor.hasTemperature && sensor.hasHumidity && sensor.hasPressure && sensor.hasRelativeLight);
			Assert.True(sensor.airQuality.hasVoc && sensor.airQuality.hasPm2p5 && sensor.airQuality.hasRadon);
			// "light" is a relative reading, so hasLightLevel stays false, and the row alone sets
			// no reported flag.
			Assert.False(sensor.hasLightLevel || sensor.airQuality.hasCarbonDioxide || sensor.temperatureReported);
			Assert.True(sensor.isReading);

			// A device whose only sensor name is unknown is not reading.
			Assert.False(Sensor("other").isReading);
		}

		[Fact]
		public void SampleClampsRoundsAndSkips()
		{
			AirthingsSensor sensor = Sensor("light");
			sensor.apply(new AirthingsJSONSample
			{
				batteryPercentage = 104.2,
				sensors = new List<AirthingsJSONReading> { R("humidity", 101.3), R("co2", -5), R("voc", 99.5), R("pm25", 3.4), R("light", 130), R("pressure", null), R("radonShortTermAvg", 2.5) },
			});

			// Traced: humidity 101.3 and battery 104.2 clamp to 100, co2 -5 clamps to 0, voc 99.5
			// becomes 100, pm25 3.4 becomes 3, light 130 caps at 1.0 and radon 2.5 becomes 2.
			Assert.Equal((100L, 100L, 0L, 100L, 3L, 1.0, 2L), (sensor.humidity, sensor.batteryLevel, sensor.airQuality.carbonDioxide, sensor.airQuality.vocPpb, sensor.airQuality.pm2p5, sensor.relativeLight, sensor.airQuality.radon));
			// A clamped value still counts as reported.
			Assert.True(sensor.airQuality.carbonDioxideReported);
			// The null pressure reading is skipped, so it sets neither hasPressure nor
			// pressureReported.
			Assert.False(sensor.hasPressure || sensor.pressureReported);

			sensor.apply(new AirthingsJSONSample { sensors = new List<AirthingsJSONReading> { R("light", 45) } });
			// A light reading of 45 is stored as the fraction 0.45.
			Assert.Equal(0.45, sensor.relativeLight);

			// A lux reading clears relative light, and later light readings are ignored.
			sensor.apply(new AirthingsJSONSample { sensors = new List<AirthingsJSONReading> { R("lux", 250.4), R("light", 10) } });
			// lux 250.4 is stored as 250.
			Assert.Equal((true, false, 250L, 0.45), (sensor.hasLightLevel, sensor.hasRelativeLight, sensor.lightLevel, sensor.relativeLight));
		}

		[Fact]
		public void SampleTimeDecidesAvailabilityAndChange()
		{
			AirthingsSensor sensor = Sensor("temp");
			DateTime recorded = DateTime.UtcNow.AddMinutes(-5);

			// recorded wins over recordedAt.
			AirthingsJSONSample sample = new AirthingsJSONSample { recorded = recorded.ToString("o"), recordedAt = Now(3), sensors = new List<AirthingsJSONReading> { R("temp", 20) } };
			Assert.True(sensor.apply(sample));
			// lastSeen holds the recorded time converted to local time.
			Assert.Equal(recorded.ToLocalTime(), sensor.lastSeen);
			Assert.True(sensor.isAvailable);
			// Applying the same sample again changes nothing, so apply returns false.
			Assert.False(sensor.apply(sample));

			// A sample recorded three hours ago is still a change, but it leaves the sensor
			// unavailable.
			Assert.True(sensor.apply(new AirthingsJSONSample { recordedAt = Now(3) }));
			Assert.False(sensor.isAvailable);
		}

		[Fact]
		public void WeatherDeviceLines()
		{
			// Invariant culture fixes the decimal point in the formatted numbers.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			SOLNOTECWeatherDevice station = new SOLNOTECWeatherDevice { ID = "W1", Name = "Roof" };
			// Readings whose has flag is not set print as n/a.
			Assert.Equal("id=W1, name=Roof, temp=n/a, rh=n/a, wind=n/a, rain=n/a, strikes=n/a, forecastDays=0", station.ToString());

			station.hasTemperature = true;
			station.temperature = 21.46;
			station.hasHumidity = true;
			station.humidity = 45;
			station.hasWind = true;
			station.windSpeed = 3.2;
			station.windGust = 5.06;
			station.windDirection = 270;
			station.hasRain = true;
			station.rainToday = 0.25;
			station.hasLightning = true;
			station.lightningCount = 3;
			station.lightningDistance = 12;
			station.forecast.Add(new SOLNOTECWeatherForecast { date = new DateTime(2026, 12, 16), conditions = "Snow", high = 24, low = 13.46, precipChance = 80 });
			// Traced: 21.46 prints as 21.5 and gust 5.06 as 5.1, while rain today keeps two places
			// as 0.25.
			Assert.Equal("id=W1, name=Roof, temp=21.5, rh=45.0, wind=3.2 gust5.1 dir270, rain=False today0.25, strikes=3/12km, forecastDays=1", station.ToString());
			// The forecast prints its date in round-trip format and the low of 13.46 as 13.5.
			Assert.Equal("date=2026-12-16T00:00:00.0000000, conditions=Snow, 24.0/13.5, chance=80", station.forecast[0].ToString());

			SOLNOTECWeatherSensor row = new SOLNOTECWeatherSensor { id = "s1", name = "Outdoor", kind = SOLNOTECWeatherSensorKind.Rain, temperature = 18.3, isWet = true };
			// Fields left unset print their defaults: present=false, rh=-1 and value=0.0.
			Assert.Equal("id=s1, name=Outdoor, kind=Rain, present=false, temp=18.3, rh=-1, value=0.0, wet=True", row.ToString());
		}
	}
}
