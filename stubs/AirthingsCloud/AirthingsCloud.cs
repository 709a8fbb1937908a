/*
 * STAND-IN for the Airthings cloud, which can't be reached here: a small HTTP server on 127.0.0.1
 * that does the service's work from a JSON data file, read anew on each request. The file holds
 * the client credentials and the accounts, each with its devices and their latest samples, in the
 * service's shapes. It serves POST v1/token (OAuth2 client credentials: 400 for another grant,
 * 401 for a wrong login, else a fresh random bearer token) and, with a token it issued, GET
 * v1/accounts, v1/accounts/{id}/devices and v1/accounts/{id}/sensors?sn={serial} (401 without a
 * known token, 404 for an unknown account or path). A sample without a time was recorded when the
 * data file was last written. Run it with: dotnet run --project stubs/AirthingsCloud -- PORT [FILE]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace AirthingsCloudStandIn
{
	/// <summary>
	/// Serves the cloud's token and consumer API from a data file.
	/// </summary>
	public class AirthingsCloud : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string dataFile;
		private readonly HashSet<string> tokens = new HashSet<string>();
		private readonly string addressPriv;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="file">The data file.</param>
		/// <param name="port">Port to listen on, on 127.0.0.1.</param>
		public AirthingsCloud(string file, int port)
		{
			dataFile = file;
			addressPriv = $"http://127.0.0.1:{port}/";
			listener.Prefixes.Add(addressPriv);
		}

		/// <summary>
		/// The server's base address, ending in a slash.
		/// </summary>
		public string Address { get { return addressPriv; } }

		/// <summary>
		/// Starts serving, on a thread of its own.
		/// </summary>
		public void Start()
		{
			listener.Start();
			new Thread(serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Stops serving; the tokens it issued are forgotten.
		/// </summary>
		public void Dispose()
		{
			listener.Close();
		}

		/// <summary>
		/// Runs the server until it is ended.
		/// </summary>
		/// <param name="args">The port, and optionally the data file.</param>
		public static void Main(string[] args)
		{
			string file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, @"cloud.json");
			AirthingsCloud cloud = new AirthingsCloud(file, int.Parse(args[0]));
			cloud.Start();
			Console.WriteLine($"Airthings cloud stand-in at {cloud.Address}, serving {file}");
			Thread.Sleep(Timeout.Infinite);
		}

		private void serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;

				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				try
				{
					answer(context);
				}
				catch (Exception e)
				{
					reply(context, 500, new JsonObject { [@"error"] = e.Message });
				}
			}
		}

		private void answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath.Trim('/');
			JsonNode data = JsonNode.Parse(File.ReadAllText(dataFile));

			if (request.HttpMethod == @"POST" && path == @"v1/token")
			{
				string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
				var form = HttpUtility.ParseQueryString(body);

				if (form[@"grant_type"] != @"client_credentials")
					reply(context, 400, new JsonObject { [@"error"] = @"unsupported_grant_type" });
				else if (form[@"client_id"] != (string)data[@"clientId"] || form[@"client_secret"] != (string)data[@"clientSecret"])
					reply(context, 401, new JsonObject { [@"error"] = @"invalid_client" });
				else
					reply(context, 200, new JsonObject { [@"access_token"] = issue(), [@"expires_in"] = 3600, [@"token_type"] = @"Bearer" });
				return;
			}

			string[] parts = path.Split('/');

			if (request.HttpMethod != @"GET" || parts[0] != @"v1" || parts.Length < 2 || parts[1] != @"accounts")
			{
				reply(context, 404, new JsonObject { [@"error"] = @"not_found" });
				return;
			}

			string authorization = request.Headers[@"Authorization"] ?? string.Empty;

			lock (tokens)
			{
				if (!authorization.StartsWith(@"Bearer ") || !tokens.Contains(authorization.Substring(7)))
				{
					reply(context, 401, new JsonObject { [@"error"] = @"unauthorized" });
					return;
				}
			}

			JsonArray accounts = data[@"accounts"].AsArray();

			if (parts.Length == 2)
			{
				reply(context, 200, new JsonObject { [@"accounts"] = new JsonArray(accounts.Select(a => (JsonNode)new JsonObject { [@"id"] = a[@"id"].DeepClone(), [@"name"] = a[@"name"]?.DeepClone() }).ToArray()) });
				return;
			}

			JsonNode account = accounts.FirstOrDefault(a => (string)a[@"id"] == Uri.UnescapeDataString(parts[2]));

			if (account == null || parts.Length != 4 || (parts[3] != @"devices" && parts[3] != @"sensors"))
			{
				reply(context, 404, new JsonObject { [@"error"] = @"not_found" });
				return;
			}

			if (parts[3] == @"devices")
			{
				reply(context, 200, new JsonObject { [@"devices"] = account[@"devices"]?.DeepClone() ?? new JsonArray() });
				return;
			}

			string serialNumber = request.QueryString[@"sn"];
			string written = File.GetLastWriteTimeUtc(dataFile).ToString(@"o");
			JsonArray results = new JsonArray();

			foreach (JsonNode sample in account[@"results"]?.AsArray() ?? new JsonArray())
			{
				if (serialNumber != null && (string)sample[@"serialNumber"] != serialNumber)
					continue;

				JsonNode copy = sample.DeepClone();

				if (copy[@"recorded"] == null && copy[@"recordedAt"] == null)
					copy[@"recorded"] = written;

				results.Add(copy);
			}

			reply(context, 200, new JsonObject { [@"results"] = results, [@"hasNext"] = false });
		}

		// A fresh random token, remembered until the server stops.

		private string issue()
		{
			string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

			lock (tokens)
				tokens.Add(token);

			return token;
		}

		private static void reply(HttpListenerContext context, int status, JsonNode body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
			context.Response.StatusCode = status;
			context.Response.ContentType = @"application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
