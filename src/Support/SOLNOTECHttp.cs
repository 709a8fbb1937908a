/*
 * A synchronous HTTP client over .NET's HttpClient, linked to one base address. Each call waits
 * for its reply and leaves its result in Status (0 when nothing came back), Answered, Succeeded
 * (2xx), Outcome and NoAnswerReason. postString returns the reply's text, getJSON the reply parsed
 * from JSON, or null. HttpOutcome classes a reply: Later when the service asks to be tried later
 * (429, 503), Refused for 401 and 403, Success for 2xx and Failed for any other failure.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// How a reply turned out.
	/// </summary>
	public enum HttpOutcome
	{
		/// <summary>
		/// Any failure but the two below, no answer included.
		/// </summary>
		Failed = 0,

		/// <summary>
		/// A 2xx reply.
		/// </summary>
		Success,

		/// <summary>
		/// The service asked to be tried later.
		/// </summary>
		Later,

		/// <summary>
		/// The service refused the request's credentials.
		/// </summary>
		Refused
	}

	/// <summary>
	/// Synchronous HTTP client.
	/// </summary>
	public class SOLNOTECHttp : IDisposable
	{
		/// <summary>
		/// Reports a problem, by passing.
		/// </summary>
		public Action<string, Exception> onException;

		/// <summary>
		/// Reports a console message, by passing.
		/// </summary>
		public Action<string> onConsole;

		private readonly bool useCookies;
		private readonly bool followRedirects;
		private HttpClient client;
		private int statusPriv;
		private string noAnswerReasonPriv = string.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="cookies">True to keep the cookies the service sets.</param>
		/// <param name="redirects">True to follow redirections.</param>
		public SOLNOTECHttp(bool cookies, bool redirects)
		{
			useCookies = cookies;
			followRedirects = redirects;
		}

		#region Properties
		/// <summary>
		/// The last reply's status code, or 0 when nothing came back.
		/// </summary>
		public int Status { get { return statusPriv; } }

		/// <summary>
		/// True when the last call was answered.
		/// </summary>
		public bool Answered { get { return statusPriv != 0; } }

		/// <summary>
		/// True when the last reply was a 2xx.
		/// </summary>
		public bool Succeeded { get { return statusPriv >= 200 && statusPriv < 300; } }

		/// <summary>
		/// How the last reply turned out.
		/// </summary>
		public HttpOutcome Outcome
		{
			get
			{
				if (Succeeded)
					return HttpOutcome.Success;
				if (statusPriv == 429 || statusPriv == 503)
					return HttpOutcome.Later;
				if (statusPriv == 401 || statusPriv == 403)
					return HttpOutcome.Refused;
				return HttpOutcome.Failed;
			}
		}

		/// <summary>
		/// Why the last call was not answered, or empty.
		/// </summary>
		public string NoAnswerReason { get { return noAnswerReasonPriv; } }
		#endregion

		/// <summary>
		/// Links the client to a base address.
		/// </summary>
		/// <param name="baseUrl">Address that request paths are relative to.</param>
		/// <param name="timeoutSeconds">Seconds to wait for a reply.</param>
		/// <param name="accept">Media type to accept.</param>
		public void Link(string baseUrl, int timeoutSeconds, string accept)
		{
			onConsole?.Invoke(@"HTTP link to " + baseUrl);

			client?.Dispose();
			HttpClientHandler handler = new HttpClientHandler();
			handler.UseCookies = useCookies;
			handler.AllowAutoRedirect = followRedirects;
			client = new HttpClient(handler);
			client.BaseAddress = new Uri(baseUrl);
			client.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(accept));
		}

		/// <summary>
		/// Sends a bearer token with every later request.
		/// </summary>
		/// <param name="token">Access token.</param>
		public void AddBearerAuthentication(string token)
		{
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(@"Bearer", token);
		}

		/// <summary>
		/// Builds a URL-encoded form body from names and values in turn.
		/// </summary>
		/// <param name="namesAndValues">A name, its value, the next name, and so on.</param>
		/// <returns>The form body.</returns>
		public static string form(params string[] namesAndValues)
		{
			List<string> fields = new List<string>();

			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				fields.Add(Uri.EscapeDataString(namesAndValues[i]) + @"=" + Uri.EscapeDataString(namesAndValues[i + 1] ?? string.Empty));

			return string.Join(@"&", fields);
		}

		/// <summary>
		/// Posts a body and returns the reply's text.
		/// </summary>
		/// <param name="path">Path relative to the base address; empty for the address itself.</param>
		/// <param name="body">Body to post.</param>
		/// <param name="headers">Extra headers, or null.</param>
		/// <param name="contentType">Media type of the body.</param>
		/// <returns>The reply's text, or null when nothing came back.</returns>
		public string postString(string path, string body, Dictionary<string, string> headers, string contentType)
		{
			onConsole?.Invoke(@"HTTP POST " + path);

			using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, path))
			{
				request.Content = new StringContent(body ?? string.Empty, Encoding.UTF8, contentType);

				foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
					request.Headers.TryAddWithoutValidation(h.Key, h.Value);

				return send(request);
			}
		}

		/// <summary>
		/// Gets a path and parses its reply from JSON.
		/// </summary>
		/// <typeparam name="T">Type of the reply.</typeparam>
		/// <param name="path">Path relative to the base address.</param>
		/// <param name="tries">How often to ask while nothing comes back.</param>
		/// <returns>The parsed reply, or null when the call failed or the reply did not parse.</returns>
		public T getJSON<T>(string path, int tries) where T : class
		{
			string reply = null;

			for (int i = 0; i < Math.Max(1, tries); ++i)
			{
				onConsole?.Invoke(@"HTTP GET " + path);

				using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, path))
					reply = send(request);

				if (Answered)
					break;
			}

			if (!Succeeded)
				return null;

			try
			{
				return JsonConvert.DeserializeObject<T>(reply);
			}
			catch (Exception e)
			{
				onException?.Invoke(@"HTTP reply to " + path + @" is not JSON.", e);
			}

			return null;
		}

		/// <summary>
		/// Closes the client.
		/// </summary>
		public void Dispose()
		{
			client?.Dispose();
			client = null;
		}

		// Sends a request and waits for its reply, noting how it turned out.

		private string send(HttpRequestMessage request)
		{
			statusPriv = 0;
			noAnswerReasonPriv = string.Empty;

			try
			{
				using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
				{
					string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					statusPriv = (int)response.StatusCode;
					onConsole?.Invoke($"HTTP status {statusPriv}.");
					return text;
				}
			}
			catch (Exception e)
			{
				noAnswerReasonPriv = (e.InnerException ?? e).Message;
				onConsole?.Invoke(@"HTTP no answer: " + noAnswerReasonPriv);
			}

			return null;
		}
	}
}
