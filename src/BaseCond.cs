/*
 * Holds the description of one API request: HTTP method, path, protocol, whether three-legged
 * OAuth signing applies, and string parameters. ApiManager.RequestWithUnprocessedError reads it to
 * build the URL, appends Params to the query string for GET, adds them as form fields, and passes
 * them to the OAuth signer.
 */
using System.Collections.Generic;

using BestHTTP;

public abstract class BaseCond
{
    public BaseCond(HTTPMethods methodType, string apiPath, bool is3Legged)
    {
        MethodType = methodType;
        // Defaults to https; ApiManager overwrites it with http when its canUseSsl setting is
        // false, which is why this setter is public.
        ProtocolType = HttpProtocolType.https;
        ApiPath = apiPath;
        Is3Legged = is3Legged;
        Params = new Dictionary<string, string>();
    }

    public HTTPMethods MethodType { get; private set; }

    public HttpProtocolType ProtocolType { get; set; }

    public string ApiPath { get; private set; }

    public bool Is3Legged { get; private set; }

    public Dictionary<string, string> Params { get; private set; }

    /// <summary>
    /// Post 等のボディーに付加できるリクエストパラメーターを追加します。<br/>
    /// Get の場合には URI に付与する値が入ります。
    /// </summary>
    /// <param name="key">リクエストパラメーター名</param>
    /// <param name="value">リクエストパラメーターの値</param>
    public void AddParam(string key, string value)
    {
        // Dictionary.Add throws on a duplicate key, so each key can be added only once across all
        // AddParam and AddCommaSeparatedParam overloads.
        Params.Add(key, value);
    }

    /// <summary>
    /// Post 等のボディーに付加できるリクエストパラメーターを追加します。<br/>
    /// Get の場合には URI に付与する値が入ります。
    /// </summary>
    /// <param name="key">リクエストパラメーター名</param>
    /// <param name="value">リクエストパラメーターの値</param>
    public void AddParam(string key, bool value)
    {
        // Writes lowercase literals, since bool.ToString would give "True" or "False".
        Params.Add(key, value ? "true" : "false");
    }

    /// <summary>
    /// Post 等のボディーに付加できるリクエストパラメーターを追加します。<br/>
    /// Get の場合には URI に付与する値が入ります。
    /// </summary>
    /// <param name="key">リクエストパラメーター名</param>
    /// <param name="value">リクエストパラメーターの値</param>
    public void AddParam(string key, ulong value)
    {
        Params.Add(key, value.ToString());
    }

    public void AddCommaSeparatedParam(string key, string[] values)
    {
        // For example, {"1", "2"} becomes "1,2"; an empty array stores an empty string.
        Params.Add(key, string.Join(",", values));
    }

    public void AddCommaSeparatedParam(string key, ulong[] values)
    {
        var temporaryValues = new string[values.Length];
        for (var i = 0; i < temporaryValues.Length; i++) {
            temporaryValues[i] = values[i].ToString();
        }
        AddCommaSeparatedParam(key, temporaryValues);
    }

    /// <summary>
    /// 入力したリクエストパラメーターをカンマ区切りで１つの Key と対応づける
    /// </summary>
    /// <param name="key">リクエストパラメーター名</param>
    /// <param name="values">複数のリクエストパラメーターの値の配列</param>
    public void AddCommaSeparatedParam(string key, ulong?[] values)
    {
        var temporaryValues = new string[values.Length];
        for (var i = 0; i < temporaryValues.Length; i++) {
            // A null element converts to an empty string, so {1, null, 3} becomes "1,,3".
            temporaryValues[i] = values[i].ToString();
        }
        AddCommaSeparatedParam(key, temporaryValues);
    }
}
