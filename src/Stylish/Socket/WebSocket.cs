/*
 * Wraps a WebSocketSharp socket behind four callbacks. The constructor builds a ws or wss URL with
 * an escaped query, hooks the socket events, and connects on a pool thread so construction does
 * not block. Events are forwarded to the callbacks, and a close or Dispose detaches the handlers
 * and drops the socket.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WebSocketSharp;
namespace Stylish.Socket
{
	public class WebSocket : IDisposable
	{
		private WebSocketSharp.WebSocket socket;

		private Action onOpen;

		private Action<byte[]> onMessage;

		private Action onClose;

		private Action<ErrorEventArgs> onError;

		public WebSocket(bool useSsl, string hostName, string path, Dictionary<string, string> parameters, Action OnOpen, Action<byte[]> OnMessage, Action OnClose, Action<ErrorEventArgs> OnError)
		{
			// Keys and values are escaped, so {a: "x y"} gives ?a=x%20y. Null parameters give no
			// query, but an empty dictionary still gives a lone ?.
			string query = (parameters != null) ? ("?" + string.Join("&", parameters.Select(delegate(KeyValuePair<string, string> pair)
			{
				return Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value);
			}).ToArray())) : string.Empty;
			string scheme = useSsl ? "wss" : "ws";
			string url = scheme + "://" + hostName + path + query;
			socket = new WebSocketSharp.WebSocket(url);
			onOpen = OnOpen;
			onMessage = OnMessage;
			onClose = OnClose;
			onError = OnError;
			// All handlers are attached before connecting, so an early open or error event is
			// not missed.
			socket.OnOpen += this.OnOpen;
			socket.OnMessage += this.OnMessage;
			socket.OnClose += this.OnClose;
			socket.OnError += this.OnError;
			// The local copy lets the queued Connect act on this instance even if the field is
			// cleared first.
			var connecting = socket;
			// As on the engine's runtime, an exception on a pool thread is logged, not fatal.
			System.Threading.ThreadPool.QueueUserWorkItem(_ => { try { connecting.Connect(); } catch (Exception e) { UnityEngine.Debug.LogException(e); } });
		}

		private void OnOpen(object sender, EventArgs args)
		{
			onOpen();
		}

		private void OnMessage(object sender, MessageEventArgs args)
		{
			onMessage(args.RawData);
		}

		private void DestroySocket()
		{
			if (socket != null)
			{
				socket.OnOpen -= OnOpen;
				socket.OnMessage -= OnMessage;
				socket.OnClose -= OnClose;
				socket.OnError -= OnError;
				socket = null;
			}
		}

		private void OnClose(object sender, CloseEventArgs args)
		{
			// The socket is cleared before onClose runs, so Send must not be called after a close.
			DestroySocket();
			onClose();
		}

		private void OnError(object sender, ErrorEventArgs args)
		{
			onError(args);
		}

		public void Send(byte[] data)
		{
			socket.Send(data);
		}

		public void Dispose()
		{
			// The socket is captured first because DestroySocket nulls the field, and the captured
			// instance is then disposed. A second Dispose finds null and only clears the callbacks
			// again.
			WebSocketSharp.WebSocket webSocketSharp = socket;
			DestroySocket();
			if (webSocketSharp != null)
			{
				((IDisposable)webSocketSharp).Dispose();
			}
			onOpen = null;
			onMessage = null;
			onClose = null;
			onError = null;
		}
	}
}
