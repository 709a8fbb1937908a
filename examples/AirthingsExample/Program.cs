/*
 * Plays the driver's part for the Airthings cloud client: links with a client id and secret to the
 * service at an address (the cloud stand-in's, say), prints each sensor as it is added or updated
 * and each error, polls once for each line read from standard input, and disposes the client at
 * the end of input. The client's console messages go to standard error.
 * Usage: AirthingsExample CLIENT_ID CLIENT_SECRET ADDRESS
 */
using System;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;

namespace AirthingsExample
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine(@"Usage: AirthingsExample CLIENT_ID CLIENT_SECRET ADDRESS");
				return 2;
			}

			string address = args[2].TrimEnd('/') + @"/";

			using (SOLNOTECAirthings client = new SOLNOTECAirthings())
			{
				client.tokenUrl = address + @"v1/token";
				client.apiUrl = address + @"v1/";
				client.setConsole(Console.Error.WriteLine);
				client.onAdd = d => print(@"added", d);
				client.onUpdate = d => print(@"updated", d);
				client.onError = e => Console.WriteLine(@"error: " + e);
				client.onInvalidLogin = () => Console.WriteLine(@"invalid login");

				if (!client.Link(args[0], args[1]))
					return 1;

				while (Console.ReadLine() != null)
					client.Poll();
			}

			return 0;
		}

		private static void print(string what, SOLNOTECSensorDevice device)
		{
			AirthingsSensor d = (AirthingsSensor)device;
			SOLNOTECAirQuality q = d.airQuality;
			Console.WriteLine($"{what} {d.SerialNumber} {d.Name} ({d.Model}) available={d.isAvailable}"
				+ (d.hasTemperature ? $" temp={d.temperature}" : string.Empty)
				+ (d.hasHumidity ? $" rh={d.humidity}" : string.Empty)
				+ (d.hasPressure ? $" pressure={d.pressure}" : string.Empty)
				+ (d.hasLightLevel ? $" lux={d.lightLevel}" : string.Empty)
				+ (d.hasRelativeLight ? $" light={d.relativeLight}" : string.Empty)
				+ (d.hasBatteryLevel ? $" battery={d.batteryLevel}" : string.Empty)
				+ (q.hasRadon ? $" radon={q.radon}" : string.Empty)
				+ (q.hasCarbonDioxide ? $" co2={q.carbonDioxide}" : string.Empty)
				+ (q.hasVoc ? $" voc={q.vocPpb}" : string.Empty)
				+ (q.hasPm2p5 ? $" pm2.5={q.pm2p5}" : string.Empty));
		}
	}
}
