// BestHTTP stand-in (not the real library): the answer to an HTTPRequest.
using System;
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, string message, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			Data = data ?? new byte[0];
			Headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		}

		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public byte[] Data { get; private set; }
		public string DataAsText { get { return Encoding.UTF8.GetString(Data); } }
		/// <summary>Header names are matched without regard to case.</summary>
		public Dictionary<string, List<string>> Headers { get; private set; }
		public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }

		public bool HasHeader(string name) { return Headers.ContainsKey(name); }

		public string GetFirstHeaderValue(string name)
		{
			List<string> values;
			return Headers.TryGetValue(name, out values) && values.Count > 0 ? values[0] : null;
		}

		internal void AddHeaders(string name, IEnumerable<string> values)
		{
			List<string> list;
			if (!Headers.TryGetValue(name, out list)) Headers[name] = list = new List<string>();
			list.AddRange(values);
		}
	}
}
