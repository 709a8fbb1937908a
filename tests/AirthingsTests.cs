/*
 * Runs SOLNOTECAirthings against an AirthingsCloud served on a free loopback port from a copy of
 * cloud.json in the test's working folder. The constructor dates both samples five minutes back,
 * starts the server, points the client at it and records the client's callbacks into lists and a
 * counter that the tests then assert on. The server reads the data file anew on each request, so
 * an Edit made during a test shows up at the client's next Link or Poll without a restart.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using AirthingsCloudStandIn;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;

namespace SOLNOTEC.Tests
{
	// Runs the Airthings client against the cloud stand-in, started in-process on a copy of its data.
	public class AirthingsTests : WorkingFolder
	{
		private const string Bedroom = "2930000001", LivingRoom = "2960000002";
		private readonly string data;
		/// <summary>
		/// Port 0 lets the system choose a free port; it is read back and released so
		/// AirthingsCloud can bind it.
		/// </summary>
		private readonly int port = FreePort();
		private AirthingsCloud cloud;
		private readonly SOLNOTECAirthings client = new SOLNOTECAirthings();
		private readonly List<string> added = new List<string>(), updated = new List<string>(), errors = new List<string>();
		private int invalidLogins;

		public AirthingsTests()
		{
			data = Path.Combine(folder, "cloud.json");
			File.Copy(Path.Combine(AppContext.BaseDirectory, "cloud.json"), data);
			Edit(Bedroom, null, DateTime.UtcNow.AddMinutes(-5));
			Edit(LivingRoom, null, DateTime.UtcNow.AddMinutes(-5));
			StartCloud();
			Point(client, port);
			client.onAdd = d => added.Add(d.ID);
			client.onUpdate = d => updated.Add(d.ID);
			client.onError = errors.Add;
			client.onInvalidLogin = () => ++invalidLogins;
		}

		/// <summary>
		/// The client is disposed before the server, and the base class runs last.
		/// </summary>
		public override void Dispose()
		{
			client.Dispose();
			cloud.Dispose();
			base.Dispose();
		}

		private static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		private void StartCloud()
		{
			cloud = new AirthingsCloud(data, port);
			cloud.Start();
		}

		private static void Point(SOLNOTECAirthings c, int p)
		{
			// apiUrl ends in a slash so that relative request paths resolve under v1, which is why
			// the console shows GET paths starting with accounts/.
			c.tokenUrl = $"http://127.0.0.1:{p}/v1/token";
			c.apiUrl = $"http://127.0.0.1:{p}/v1/";
		}

		// Sets a sample's time, and its temperature when one is given.
		private void Edit(string serialNumber, double? temperature, DateTime recorded)
		{
			JsonNode root = JsonNode.Parse(File.ReadAllText(data));
			// Only the first account's results are edited; First throws when no sample has the
			// serial number.
			JsonNode sample = root["accounts"][0]["results"].AsArray().First(s => (string)s["serialNumber"] == serialNumber);
			sample["recorded"] = recorded.ToString("o");
			if (temperature.HasValue)
				sample["sensors"].AsArray().First(r => (string)r["sensorType"] == "temp")["value"] = temperature;
			File.WriteAllText(data, root.ToJsonString());
		}

		private bool Link() => client.Link("example-client", "example-secret");

		[Fact]
		public void LinkAddsTheSensorsThatGiveReadings()
		{
			Assert.True(Link());
			Assert.True(client.isLinked && client.isOnline);
			Assert.Equal(new[] { Bedroom, LivingRoom }, added);
			Assert.Equal(new[] { Bedroom, LivingRoom }, client.Devices.Keys.OrderBy(k => k));
			AirthingsSensor bedroom = client.Devices[Bedroom];
			Assert.Equal((21.4, 612L, 87L, true), (bedroom.temperature, bedroom.airQuality.carbonDioxide, bedroom.batteryLevel, bedroom.isAvailable));
			Assert.Equal(310L, client.Devices[LivingRoom].lightLevel);
			Assert.Empty(errors);
		}

		[Fact]
		public void BlankWrongAndUnreachableLoginsFail()
		{
			Assert.False(client.Link(" ", "example-secret"));
			// A blank id counts as an invalid login but raises no error, so the pair reads (1, 0).
			Assert.Equal((1, 0), (invalidLogins, errors.Count));

			Assert.False(client.Link("example-client", "wrong"));
			// A wrong secret is answered with 401, which counts both as an invalid login and as an
			// error.
			Assert.Equal((2, 1), (invalidLogins, errors.Count));

			// A port just released has nothing listening on it, so no answer comes back: an error
			// is counted, but not an invalid login.
			Point(client, FreePort());
			Assert.False(Link());
			Assert.Equal((2, 2), (invalidLogins, errors.Count));
			Assert.Empty(added);
		}

		[Fact]
		public void CheckLoginTellsAcceptedRefusedAndUnknown()
		{
			Assert.True(client.checkLogin("example-client", "example-secret"));
			Assert.False(client.checkLogin("example-client", "wrong"));
			Point(client, FreePort());
			// checkLogin gives null, not false, when the service cannot be reached.
			Assert.Null(client.checkLogin("example-client", "example-secret"));
		}

		[Fact]
		public void PollRaisesUpdateForTheChangedSensor()
		{
			Assert.True(Link());
			updated.Clear();

			Edit(LivingRoom, 19.5, DateTime.UtcNow.AddMinutes(-1));
			client.Poll();

			Assert.Equal(new[] { LivingRoom }, updated);
			Assert.Equal(19.5, client.Devices[LivingRoom].temperature);
		}

		[Fact]
		public void PollWithTheServiceGoneMarksTheSensorsUnavailable()
		{
			Assert.True(Link());
			updated.Clear();

			// Closing the server leaves the client linked while every request now goes unanswered.
			cloud.Dispose();
			client.Poll();

			Assert.Equal(new[] { Bedroom, LivingRoom }, updated.OrderBy(s => s));
			Assert.All(client.Devices.Values, d => Assert.False(d.isAvailable));
			Assert.NotEmpty(errors);
		}

		[Fact]
		public void TokenUnknownAfterRestartIsRenewed()
		{
			Assert.True(Link());
			// A restarted server has forgotten the tokens it issued, so the old token is refused
			// with 401 until the client renews it.
			cloud.Dispose();
			StartCloud();

			Edit(Bedroom, 23, DateTime.UtcNow.AddMinutes(-1));
			client.Poll();

			Assert.Equal((0, 0), (invalidLogins, errors.Count));
			Assert.Equal(23, client.Devices[Bedroom].temperature);
		}

		[Fact]
		public void SetConsoleReachesEveryPartAndDisposeUnlinks()
		{
			Assert.True(Link());
			List<string> console = new List<string>();
			client.setConsole(console.Add);
			client.Poll();

			Assert.Contains(console, m => m.StartsWith("HTTP GET accounts/"));
			// The same delegate instance reaches each device that the client holds.
			Assert.Same(client.onConsole, client.Devices[Bedroom].onConsole);

			client.Dispose();
			Assert.False(client.isLinked);
		}
	}
}
