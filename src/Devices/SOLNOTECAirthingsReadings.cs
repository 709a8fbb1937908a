/*
 * The second part of the Airthings cloud client: the reads that refresh runs, each through
 * request. readHistory lists the accounts and each account's devices, hands every device to
 * updateDevice, and keeps the serial numbers that Devices holds, with the account of each, until
 * the device list is next due. readLatest reads one device's latest sample and hands it to
 * updateSample. Each returns false when a request fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.Devices
{
	public partial class SOLNOTECAirthings
	{
		/// <summary>
		/// Seconds until the device list is read again.
		/// </summary>
		public const int cHistorySeconds = 3600;

		// The account each device is listed under.
		private readonly Dictionary<string, string> deviceAccounts = new Dictionary<string, string>();

		// Read the accounts' devices.

		private bool readHistory()
		{
			onConsole?.Invoke(@"Read the Airthings devices.");

			AirthingsJSONAccounts accounts = request<AirthingsJSONAccounts>(@"accounts", @"accounts");

			if (accounts == null)
				return false;

			foreach (AirthingsJSONAccount account in accounts.accounts ?? new List<AirthingsJSONAccount>())
			{
				AirthingsJSONDevices devices = request<AirthingsJSONDevices>(@"devices", @"accounts/" + Uri.EscapeDataString(account.id ?? string.Empty) + @"/devices");

				if (devices == null)
					return false;

				foreach (AirthingsJSONDevice device in devices.devices ?? new List<AirthingsJSONDevice>())
				{
					if (!string.IsNullOrEmpty(device?.serialNumber))
						deviceAccounts[device.serialNumber] = account.id;

					updateDevice(device);
				}
			}

			lock (Devices)
				serialNumbers = Devices.Keys.ToList();

			nextHistory = DateTime.UtcNow.AddSeconds(cHistorySeconds);
			return true;
		}

		// Read one device's latest sample.

		private bool readLatest(string serialNumber)
		{
			onConsole?.Invoke(@"Read the latest Airthings sample of " + serialNumber);

			string accountId;

			if (!deviceAccounts.TryGetValue(serialNumber, out accountId))
				return false;

			AirthingsJSONSensors sensors = request<AirthingsJSONSensors>(@"sensors",
				@"accounts/" + Uri.EscapeDataString(accountId) + @"/sensors?sn=" + Uri.EscapeDataString(serialNumber) + @"&unit=metric");

			if (sensors == null)
				return false;

			foreach (AirthingsJSONSample sample in sensors.results ?? new List<AirthingsJSONSample>())
				updateSample(sample);

			return true;
		}
	}
}
