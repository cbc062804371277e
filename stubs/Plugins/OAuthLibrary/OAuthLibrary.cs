// OAuth helper stand-in (not the real library): OAuth 1.0 HMAC-SHA1 signing of BestHTTP requests, 2-legged or 3-legged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BestHTTP;

/// <summary>Thrown when a 3-legged request is signed with no token, or after the token's expiry.</summary>
public class TokenExpiredException : Exception
{
	public TokenExpiredException(string message) : base(message) {}
}

public static class OAuthLibrary
{
	static string token;
	static string tokenSecret;
	static DateTime expiresAt;

	/// <summary>
	/// Takes the token and token secret out of the refresh_token answer: cryptedData is Base64 of IV ‖ AES-128-CBC/PKCS7 (key = the UTF-8
	/// bytes of encryptSecretKey) of the text token ‖ token secret (tokenLength then tokenSecretLength characters); expiredAt is Unix time in milliseconds.
	/// </summary>
	public static void SetTokenAndTokenSecret(int ivLength, int tokenLength, int tokenSecretLength, string encryptSecretKey, string cryptedData, ulong expiredAt)
	{
		var bytes = Convert.FromBase64String(cryptedData);
		using (var aes = Aes.Create())
		{
			aes.Key = Encoding.UTF8.GetBytes(encryptSecretKey);
			var plain = Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(ivLength), bytes.AsSpan(0, ivLength)));
			token = plain.Substring(0, tokenLength);
			tokenSecret = plain.Substring(tokenLength, tokenSecretLength);
		}
		expiresAt = DateTime.UnixEpoch.AddMilliseconds(expiredAt);
	}

	/// <summary>Adds the Authorization header: the signature covers the method, the URI without its query, the request's parameters and the oauth_ parameters.</summary>
	public static void AddOAuthAuthorizationToHttpRequest(HTTPMethods method, HTTPRequest request, string uri, string consumerKey, string consumerSecret, Dictionary<string, string> parameters, DateTime now, bool is3Legged)
	{
		now = now.ToUniversalTime();
		if (is3Legged && (token == null || now >= expiresAt))
			throw new TokenExpiredException(token == null ? "no token" : "token expired");
		var oauth = new Dictionary<string, string> {
			{ "oauth_consumer_key", consumerKey },
			{ "oauth_nonce", Guid.NewGuid().ToString("N") },
			{ "oauth_signature_method", "HMAC-SHA1" },
			{ "oauth_timestamp", ((long)(now - DateTime.UnixEpoch).TotalSeconds).ToString() },
			{ "oauth_version", "1.0" },
		};
		if (is3Legged)
			oauth["oauth_token"] = token;
		var all = oauth.Concat(parameters ?? new Dictionary<string, string>())
			.Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)))
			.OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
			.Select(p => p.Key + "=" + p.Value);
		var u = new Uri(uri);
		var baseUri = u.Scheme.ToLowerInvariant() + "://" + u.Host.ToLowerInvariant() + (u.IsDefaultPort ? "" : ":" + u.Port) + u.AbsolutePath;
		var baseString = method.ToString().ToUpperInvariant() + "&" + Encode(baseUri) + "&" + Encode(string.Join("&", all));
		var key = Encode(consumerSecret) + "&" + Encode(is3Legged ? tokenSecret : "");
		using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
			oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)));
		request.AddHeader("Authorization", "OAuth " + string.Join(", ", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\"")));
	}

	static string Encode(string s) { return Uri.EscapeDataString(s ?? ""); }
}
