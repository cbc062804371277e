/*
 * Parses a page URI: the host must be page, the first path segment names the page and the query
 * becomes a key to value map; anything else throws UriFormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UrlPageEvent : IPageEvent
{
	private Dictionary<string, string> queryParams;

	public UrlPageEvent (Uri url)
	{
		// 全般的に妥協した実装
		
		if (url == null) {
			throw new ArgumentNullException ("中身の無いイベントが飛んできた!", "url");
		}
		if (url.Host != "page") {
			throw new UriFormatException ("ページ用じゃないので対応していない。" + url);
		}
		
		var segments = url.Segments;
		if (segments.Length < 2) {
			throw new UriFormatException ("ページ名が入っていないので対応していない。" + url);
		}
		
		// Segments of path /shop/ are / and shop/, so index 1 trimmed of slashes gives shop.
		Page = segments [1].Trim (new char[]{'/'});
		queryParams = ParseQueryString (url);
		Url = url;
	}
	
	public Uri Url { get; private set; }

	public string Page { get; private set; }
	
	public string GetQueryValueForKey (string key)
	{
		string val;
		if (queryParams != null && queryParams.TryGetValue (key, out val)) {
			return val;
		}
		
		return string.Empty;
	}
	
	// 複雑な Query（`+` などらスラッシュが飛んでくるような）は
	// ほぼ解決できないと判断したためとても偏った実装になっている。
	private Dictionary<string, string> ParseQueryString (Uri url)
	{
		if (url.Query.Contains ("%")) {
			throw new UriFormatException ("複雑な Query には対応していない。" + url);
		}
		
		try {
			// Example: query ?a=1&b=&c yields a to 1 and b to an empty string; c lacks = and a=1=2
			// splits into three parts, so both are dropped. Values are not decoded, hence percent
			// signs are rejected above.
			return url.Query.Trim (new char[]{'?'})
				.Split ('&')
				.Where (p => !String.IsNullOrEmpty (p))
				.Select (p => p.Split ('='))
				.Where (p => p.Length == 2)
				.ToDictionary (p => p [0], p => p [1]);
		} catch (ArgumentException) {
			throw new UriFormatException ("同じキーを持つ Query には対応していない。" + url);
		}
	}

	public override string ToString ()
	{
		return "UrlPageEvent: " + Url.ToString ();
	}
}
