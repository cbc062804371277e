/*
 * Holds the server host names, SSL flags, key strings and download URLs. Load fills these public
 * fields by name from a JSON file under the streaming assets path, using Unity's JsonUtility.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 接続先サーバーと鍵の設定です。アプリに同梱される StreamingAssets/AppConfig.json から読み込みます。
/// </summary>
public class AppConfig
{
    public string ApiServerHostName;
    public bool ApiServerCanUseSsl;
    public string EncryptSecretKey;
    public string ConsumerKey;
    public string ConsumerSecret;
    public string AssetBundleUrl;
    public string StaticDataUrl;
    public string EncryptedAssetBundleSecretKey;
    public string ChatServerHostName;
    public bool ChatServerCanUseSsl;
    public string UrlScheme;

    public static AppConfig Load()
    {
        var json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "AppConfig.json"));
        return JsonUtility.FromJson<AppConfig>(json);
    }
}
