// BestHTTP stand-in (not the real library): sends the request with HttpClient on a background task and hands the callback to the engine's main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post, Put, Delete }

	public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		static readonly Dictionary<TimeSpan, HttpClient> s_clients = new Dictionary<TimeSpan, HttpClient>();

		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly OnRequestFinishedDelegate callback;

		public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			IsKeepAlive = isKeepAlive;
			DisableCache = disableCache;
			this.callback = callback;
		}

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }
		public bool IsKeepAlive { get; private set; }
		public bool DisableCache { get; private set; }
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		/// <summary>
		/// EnableTimoutForStreaming, UseAlternateSSL and FormUsage are stored but never read by
		/// this stub. Every request goes through HttpClient's own TLS and gets a URL-encoded body,
		/// whereas BestHTTP's UseAlternateSSL switches to its own TLS layer.
		/// </summary>
		public bool EnableTimoutForStreaming { get; set; }
		public bool UseAlternateSSL { get; set; }
		public Forms.HTTPFormUsage FormUsage { get; set; }
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		/// <summary>Sets a header, replacing an earlier value of the same name.</summary>
		public void AddHeader(string name, string value) { headers[name] = value; }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			Engine.BeginWork();
			var generation = Engine.Generation;
			Task.Run(() => Run(generation));
			return this;
		}

		async Task Run(int generation)
		{
			HTTPResponse response = null;
			using (var timeout = new CancellationTokenSource(Timeout))
			{
				try
				{
					var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
					// Fields go in the URL-encoded body; a GET carries its parameters in the URI only.
					if (MethodType != HTTPMethods.Get)
						message.Content = new FormUrlEncodedContent(fields);
					foreach (var h in headers)
						if (string.Equals(h.Key, "Host", StringComparison.OrdinalIgnoreCase)) message.Headers.Host = h.Value;
						else if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null) message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					message.Headers.ConnectionClose = !IsKeepAlive;
					using (var answer = await Client(ConnectTimeout).SendAsync(message, timeout.Token))
					{
						response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, await answer.Content.ReadAsByteArrayAsync(timeout.Token));
						foreach (var h in answer.Headers) response.AddHeaders(h.Key, h.Value);
						foreach (var h in answer.Content.Headers) response.AddHeaders(h.Key, h.Value);
					}
					State = HTTPRequestStates.Finished;
				}
				catch (OperationCanceledException e)
				{
					// The whole request's time ran out, or else the connection could not be made in time.
					Exception = e;
					State = timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.ConnectionTimedOut;
					response = null;
				}
				catch (Exception e)
				{
					Exception = e;
					State = HTTPRequestStates.Error;
					response = null;
				}
			}
			// If Engine.Generation has changed since Send, the callback is dropped and
			// Engine.EndWork is not called. BestHTTP instead calls the callback in each end state,
			// with a null response on errors and time-outs.
			if (generation == Engine.Generation)
				Engine.Post(() => { try { if (callback != null) callback(this, response); } finally { Engine.EndWork(); } });
		}

		static HttpClient Client(TimeSpan connectTimeout)
		{
			lock (s_clients)
			{
				HttpClient client;
				if (!s_clients.TryGetValue(connectTimeout, out client))
					s_clients[connectTimeout] = client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = connectTimeout, UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
				return client;
			}
		}
	}
}

namespace BestHTTP.Forms
{
	public enum HTTPFormUsage { UrlEncoded }
}
