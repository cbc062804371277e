using System;
using System.Text;
using System.Linq;
using System.Security;
using System.Collections.Generic;

using UnityEngine;

using BestHTTP;

using MsgPack;

using Stylish;

public partial class ApiManager
{
    public class ErrorCodeError : Stylish.Error
    {
        public ErrorCodeError(ulong code, string message, int statusCode, BaseCond request)
            : base(ToDebugMessage(code, message, statusCode, request))
        {
            Code = (ErrorCode)code;
            Message = message;
            StatusCode = statusCode;
        }

        public ErrorCode Code { get; private set; }
        public string Message { get; private set; }
        public int StatusCode { get; private set; }

        static string ToDebugMessage(ulong code, string message, int statusCode, BaseCond request)
        {
            return string.Format("{0} {1} {2}\ncode: {3}({4})\nmessage: '{5}'",
                                 statusCode, request.MethodType, request.ApiPath,
                                 code, (ErrorCode)code, message);
        }
    }

    public class Response<TResponseBody> where TResponseBody : BaseBody
    {
        public Response(Stylish.Error error = null, TResponseBody body = null)
        {
            Error = error;
            Body = body;
        }

        public Stylish.Error Error { get; private set; }
        public TResponseBody Body { get; private set; }
    }

    /// <summary>
    /// リクエストで使用するヘッダ情報です。
    /// </summary>
    public struct RequestHeader
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// http 通信時に参照するマスターデータのバージョン情報を key に保持しています。
    /// </summary>
    public const string MASTER_DATA_VERSION_HEADER_KEY = "X-MasterData-Version";

    /// <summary>
    /// アプリケーションのバージョン情報を key に保持しています。
    /// </summary>
    public const string APPLICATION_VERSION_HEADER_KEY = "X-Client-Version";

    /// <summary>
    /// user-agent 情報を key に保持しています。
    /// </summary>
    public const string USER_AGENT_HEADER_KEY = "User-Agent";

    /// <summary>
    /// Host 情報を key に保持しています。
    /// </summary>
    public const string HOST_HEADER_KEY = "Host";

    /// <summary>
    /// サーバーからアプリケーションバージョン情報が返ってこなかった場合の値
    /// </summary>
    public const string RESPONSE_UNKNOWN = "unknown";

    /// <summary>
    /// サーバーからアップデートを促された場合のステータスコード
    /// </summary>
    public const int UPDATE_COMPEL_STATUS_CODE = 406;

    /// <summary>
    /// メンテナンス状態になった場合のステータスコード
    /// </summary>
    public const int SERVICE_UNAVAILABLE_STATUS_CODE = 503;

    public const int INCREASE_INVENTORY_STATUS_CODE = 400;
    /// <summary>
    /// 引き継ぎが紐づいていない場合のステータスコード
    /// </summary>
    public const int NO_RELATED_ACCOUNT_STATUS_CODE = 400;

    /// <summary>
    /// 引き継ぎがされている場合のステータスコード
    /// </summary>
    public const int TRANSFERRED_ACCOUNT_STATUS_CODE = 400;

    /// <summary>
    /// 引き継ぎ先にすでに紐づいているアカウントが指定された場合のステータスコード
    /// </summary>
    public const int ALREADY_LINKED_SOCIAL_ACCOUNT_STATUS_CODE = 409;

    /// <summary>
    /// ガチャが期限切れのときのサーバー返却コード
    /// </summary>
    public const int GACHA_EXPIRED_STATUS_CODE = 400;

    /// <summary>
    /// クエストの開始に失敗した場合のステータスコード
    /// </summary>
    public const int BEGIN_QUEST_ERROR_CODE = 400;

    /// <summary>
    /// マルチバトルの部屋への入室に失敗した場合のステータスコード
    /// </summary>
    public const int JOIN_ROOM_ERROR_STATUS_CODE = 400;
}

/// <summary>
/// API リクエストおよびレスポンスを管理するクラス
/// </summary>
public partial class ApiManager
{

    // コンソール上で編集する設定項目群

    /// <summary>
    /// HTTPS が使用可能かどうかのフラグです。
    /// </summary>
    [SerializeField] bool canUseSsl;

    /// <summary>
    /// 接続するホスト名です。
    /// </summary>
    [SerializeField] string hostName;

    /// <summary>
    /// リクエストボディの暗号化に使用する共通秘密鍵です。
    /// </summary>
    [SerializeField] string encryptSecretKey;

    /// <summary>
    /// OAuth 署名(third legged)に使用する consumer key です。
    /// </summary>
    [SerializeField] string consumerKey;

    /// <summary>
    /// OAuth 署名(third legged)に使用する consumer secret です。
    /// </summary>
    [SerializeField] string consumerSecret;

    /// <summary>
    /// リクエストボディの暗号化に使用する iv の長さです。
    /// </summary>
    [SerializeField] int ivLength;

    /// <summary>
    /// OAuth 署名(third legged)に使用する token の長さです。
    /// </summary>
    [SerializeField] int tokenLength;

    /// <summary>
    /// OAuth 署名(third legged)に使用する token secret の長さです。
    /// </summary>
    [SerializeField] int tokenSecretLength;

    /// <summary>
    /// リクエストの timeout で、単位は秒です。
    /// </summary>
    [SerializeField] int timeout;

    /// <summary>
    /// リクエストで使用する connection established の timeout で、単位は秒です。
    /// </summary>
    [SerializeField] int connectionEstablishedSeconds;

    /// <summary>
    /// リクエストで使用する共通のヘッダ群です。
    /// </summary>
    [SerializeField] List<RequestHeader> reqHeaders;

    BundleMng bundleMng;

    /// <summary>
    /// OAuth 署名(third legged)に使用する token の取得に失敗した場合に呼ばれます。 callback を実行すると、API は再送されます。
    /// </summary>
    // callback でこちらから指定する処理を行った後 success か fail か教えてほしい
    public Action<Action, Action<bool>> RefreshTokenOnAuthenticationError;

    /// <summary>
    /// OAuth 署名(third legged)に使用する token の取得に失敗した場合に呼ばれます。 callback を実行すると、再送されずにリクエストの結果が返ります。
    /// </summary>
    public Action OnAuthenticationError;

    /// <summary>
    /// メンテナンスの時に呼ばれます。
    /// </summary>
    public Action OnMaintenance;

    Func<ErrorCodeError, Error> HandleCommonApiError;
    Func<Error, bool> ShowCommonApiError;

    /// <summary>
    /// アップデートが必要な場合に呼ばれます。
    /// </summary>
    public Action OnUpdateApplication;

    /// <summary>
    /// マスターデータの更新が必要な場合に呼ばれます。
    /// </summary>
    public Action OnUpdateMasterData;

    /// <summary>
    /// サーバーの Version チェックでエラーが起きた場合に呼ばれます。
    /// </summary>
    public Action OnErrorCheckVersion;

    /// <summary>
    /// ネットワーク接続でエラーが起きた場合に呼ばれます。
    /// </summary>
    public Action<string> OnNetworkError;

    /// <summary>
    /// OAuth 認可(third legged)の token 取得処理中かどうかのフラグです。
    /// </summary>
    bool isTokenRefreshing;

    /// <summary>
    /// サーバー時間管理クラス
    /// </summary>
    ServerTime serverTime = new ServerTime();

    public ApiManager(BundleMng bundleMng)
    {
        this.bundleMng = bundleMng;
    }

    /// <summary>
    /// 接続するホスト名を返します。
    /// </summary>
    public string HostName {
        get { return hostName; }
    }

    /// <summary>
    /// リクエストボディの暗号化に使用する共通秘密鍵を返します。
    /// </summary>
    public string EncryptSecretKey {
        get { return encryptSecretKey; }
    }

    /// <summary>
    /// サーバー上での現在時刻をクライアント上で参照するためのクラス
    /// </summary>
    public ServerTime ServerTime => serverTime;

    /// <summary>
    /// サーバー上での現在時刻をUNIXTIMEで返す
    /// </summary>
    public ulong ServerUnixTimestampMilliSecNow => serverTime.ServerUnixTimestampMilliSecNow;

    /// <summary>
    /// API 管理者を初期化します。
    /// </summary>
    public void Init(AppConfig config, Func<ErrorCodeError, Error> handleCommonApiError, Func<Error, bool> showCommonApiError)
    {
        bundleMng.BaseURL = config.AssetBundleUrl;
        serverTime.ServerTimeDifference = new TimeSpan();

        canUseSsl                 = config.ApiServerCanUseSsl;
        hostName                  = config.ApiServerHostName;
        encryptSecretKey          = config.EncryptSecretKey;
        consumerKey               = config.ConsumerKey;
        consumerSecret            = config.ConsumerSecret;

        ivLength                  = 16;
        tokenLength               = 32;
        tokenSecretLength         = 32;
        timeout                   = 5;
        connectionEstablishedSeconds = 30;

        reqHeaders                = CreateHeaders();

        HandleCommonApiError      = handleCommonApiError;
        ShowCommonApiError        = showCommonApiError;
    }

    void CheckCallbacksBeforeRequest()
    {
        if(OnErrorCheckVersion == null) {
            throw new InvalidOperationException("OnErrorCheckVersion が設定されてない!");
        } else if(OnNetworkError == null) {
            throw new InvalidOperationException("OnNetworkError が設定されてない!");
        } else if(RefreshTokenOnAuthenticationError == null) {
            throw new InvalidOperationException("RefreshTokenOnAuthenticationError が設定されてない!");
        } else if(OnAuthenticationError == null) {
            throw new InvalidOperationException("OnAuthenticationError が設定されてない!");
        }
    }

    public void SetToken(string cryptedData, ulong expiredAtTimestamp)
    {
        OAuthLibrary.SetTokenAndTokenSecret(
            ivLength, tokenLength, tokenSecretLength,
            encryptSecretKey, cryptedData,
            expiredAtTimestamp);
    }

    /// <summary>
    /// RequestHeader 構造体の値を reqHeaders に追加します。
    /// </summary>
    public void AddHeader(RequestHeader header)
    {
        var duplicateHeader = reqHeaders.Find((h) => h.key == header.key);
        if (reqHeaders.Contains(duplicateHeader)) {
            reqHeaders.Remove(duplicateHeader);
        }

        reqHeaders.Add(header);
    }

    /// <summary>
    /// 共通ヘッダーの設定情報をデフォルト設定に戻す。
    /// </summary>
    public void ResetHeaders()
    {
        reqHeaders = CreateHeaders();
    }

    /// <summary>
    /// ネットワーク通信に失敗した場合にエラー文を返します。
    /// </summary>
    string GetNetworkError(HTTPRequest request)
    {
        switch(request.State) {
        case HTTPRequestStates.Finished:
            return null;

        case HTTPRequestStates.Error:
            return string.Format("Request Finished with Error! " + (request.Exception != null ? request.Exception.Message + "\n" + request.Exception.StackTrace : "No Exception"));

        case HTTPRequestStates.Aborted:
            return "Request Aborted!";

        case HTTPRequestStates.ConnectionTimedOut:
            return "Connection Timed Out!";

        case HTTPRequestStates.TimedOut:
            return "Processing the request Timed Out!";

        default:
            return "Unknown Error";
        }
    }

    /// <summary>
    /// エラーレスポンスのボディを返します。
    /// </summary>
    public static ApiErrorBody.Body GetErrorBody(HTTPResponse response)
    {
        if(response == null) {
            return null;
        }

        try {
            var errorBody = new ObjectPacker().Unpack<ApiErrorBody.Body>(response.Data);
            if (errorBody.code == 0 && errorBody.message == null) {
                return null;
            }
            return errorBody;
        } catch(System.FormatException) {
            return null;
        }
    }

    [System.Diagnostics.Conditional("ENABLE_SDEBUG_LOG")]
    void LogResponse(bool isSucceeded, HTTPResponse response, BaseCond requestCond)
    {
        var statusCode = response == null ? 0 : response.StatusCode;
        var responseMessage = response == null ? "No Message" : response.Message;
        var shouldLog = true;
        var responseStrBuilder = new StringBuilder();
        if(isSucceeded) {
            responseStrBuilder.Append("http response SUCCESS!\n");
        } else {
            var errorBody = GetErrorBody(response);
            if(errorBody == null) {
                shouldLog = false;
            } else {
                responseStrBuilder.AppendFormat("http response ERROR! StatusCode:{0}\n ErrorCode:{1}\n ErrorMessage:\"{2}\"\n ",
                                                response.StatusCode, errorBody.code, errorBody.message);
            }
        }

        if(!shouldLog) {
            return;
        }

        if(isSucceeded) {
            Debug.Log(responseStrBuilder.ToString());
            return;
        }

        Debug.LogError(responseStrBuilder.ToString());
    }

    /// <summary>
    /// サーバー上での時間とローカルでの時間差分情報を同期させる処理です。
    /// サーバー上のデータタイムとローカルのデータが違うとトークンが無効になり失敗するため、その防止に使用されています。
    /// </summary>
    void SyncServerTime(HTTPResponse response)
    {
        if(response.Headers.ContainsKey("x-date")) {
            var xDate = response.Headers["x-date"];
            if(xDate != null && xDate.Count > 0) {
                var unixtimeNowMilliSec = double.Parse(xDate[0]);
                var unixtimeStart = new DateTime(1970, 1, 1, 0, 0, 0, kind: DateTimeKind.Utc);
                var timeStamp = unixtimeStart.AddMilliseconds(unixtimeNowMilliSec);
                var serverTimestampNow = timeStamp;
                var localTimestampNow = DateTime.UtcNow;
                serverTime.ServerTimeDifference = serverTimestampNow - localTimestampNow;
            }
        }
    }

    bool IsMaintenance(int statusCode, ErrorCode errorCode)
    {
        return statusCode == SERVICE_UNAVAILABLE_STATUS_CODE &&
            errorCode == ErrorCode.Maintenance;
    }

    /// <summary>
    /// 引き継ぎが紐づいていないアカウントのエラーかどうかを返します。
    /// </summary>
    public static bool IsNoRelatedAccount(HTTPResponse response)
    {
        if (
            response != null &&
            response.StatusCode == ApiManager.NO_RELATED_ACCOUNT_STATUS_CODE
        ) {
            var errorBody = new ObjectPacker().Unpack<ApiErrorBody.Body>(response.Data);
            return ApiErrorBody.Body.GetCode(errorBody) == ErrorCode.NoRelatedAccount;
        }
        return false;
    }

    /// <summary>
    /// 引き継ぎ時、指定したユーザ ID / パスワード の組み合わせが存在しない場合のエラーかどうかを返します。
    /// </summary>
    public static bool IsTransferredAccount(HTTPResponse response)
    {
        if (
            response != null &&
            response.StatusCode == ApiManager.TRANSFERRED_ACCOUNT_STATUS_CODE
        ) {
            var errorBody = new ObjectPacker().Unpack<ApiErrorBody.Body>(response.Data);
            return ApiErrorBody.Body.GetCode(errorBody) == ErrorCode.NoRelatedPlayer;
        }
        return false;
    }

    /// <summary>
    /// 引継ぎ設定済みのアカウントを使う場合に、設定済みの場合のエラーかどうかを返します。
    /// </summary>
    public static bool IsAlreadyLinkedSocialAccount(HTTPResponse response)
    {
        if (
                response != null &&
                response.StatusCode == ApiManager.ALREADY_LINKED_SOCIAL_ACCOUNT_STATUS_CODE
        ) {
            var errorBody = new ObjectPacker().Unpack<ApiErrorBody.Body>(response.Data);
            return ApiErrorBody.Body.GetCode(errorBody) == ErrorCode.SocialLinkExists;
        }
        return false;
    }

    public static bool IsGachaExpired(HTTPResponse response)
    {
        return IsErrorResponse(response, ErrorCode.GachaExpired, ApiManager.GACHA_EXPIRED_STATUS_CODE);
    }

    public static bool IsKeyQuestNotActive(HTTPResponse response)
    {
        return IsErrorResponse(response, ErrorCode.DisabledKeyEventChapter, ApiManager.BEGIN_QUEST_ERROR_CODE);
    }

    public static bool IsKeyQuestNotReleased(HTTPResponse response)
    {

        return IsErrorResponse(response, ErrorCode.UnplayableKeyEventChapter, ApiManager.BEGIN_QUEST_ERROR_CODE);
    }

    /// <summary>
    /// NG ワードが含まれていた場合のエラーかどうかを返します。
    /// </summary>
    public static bool IsErrorIncludeNgWord(HTTPResponse response)
    {
        return IsErrorResponse(response, ErrorCode.IncludeNGWord);
    }

    // API結果が指定したErrorCodeの時にtrueを返却する
    static bool IsErrorResponse(HTTPResponse response, ErrorCode errorCode, int? statusCode = null)
    {
        if (response != null) {
            if (statusCode == null || (response.StatusCode == statusCode && statusCode != null)) {
                var errorBody = GetErrorBody(response);
                return ApiErrorBody.Body.GetCode(errorBody) == errorCode;
            }
        }
        return false;
    }

    public static bool IsErrorCode(Error error, ErrorCode code)
    {
        ErrorCodeError _error = error as ErrorCodeError;
        return _error != null && _error.Code == code;
    }

    public void Request<TResponseBody>(BaseCond request, Action<Response<TResponseBody>> callback) where TResponseBody : BaseBody
    {
        RequestWithUnprocessedError(request, (response, error) => {
            if(error != null) {
                callback.Invoke(new Response<TResponseBody>(error, null));
                return;
            }

            TResponseBody body = null;
            try {
                body = new ObjectPacker().Unpack<TResponseBody>(response.Data);
            } catch(Exception) {
                var dumpStr = this.DumpMsgPackBody(response);
                var errorStr = string.Format(
                    "ApiManager: パースできなかった!\n{0} {1}\n{2}",
                    request.MethodType, request.ApiPath, dumpStr);
                callback.Invoke(new Response<TResponseBody>(new FatalError(errorStr), null));
                return;
            }
            callback.Invoke(new Response<TResponseBody>(null, body));
        });
    }

    /// <summary>
    /// ネットワーク通信を行います。
    /// 処理成功時には callback の第一引数に true が返ります。
    /// </summary>
    public void Request(BaseCond cond, Action<bool/* is succeeded */, bool/* is error handled */, HTTPResponse> callback)
    {
        RequestWithUnprocessedError(cond, (response, error) => {
            var isSucceeded = error == null;
            var isErrorHandled = ShowCommonApiError(error);
            callback(isSucceeded, isErrorHandled, response);
        });
    }

    /// <summary>
    /// エラーに対して共通の処理が入らないリクエスト。
    /// </summary>
    public void RequestWithUnprocessedError(BaseCond request, Action<HTTPResponse, Error/* error */> callback)
    {
        CheckCallbacksBeforeRequest();

        if(!canUseSsl) {
            request.ProtocolType = HttpProtocolType.http;
        }

        var uri = GetApiUrl(request.ProtocolType, request.ApiPath);

        if(request.MethodType == HTTPMethods.Get &&
           request.Params != null &&
           request.Params.Count > 0)
        {
            uri = AddGetRequestParametersToUri(uri, request.Params);
        }

        var httpRequest = new HTTPRequest(new Uri(uri), request.MethodType, isKeepAlive: true,
                                          disableCache: true, callback: delegate (HTTPRequest bestHttpRequest, HTTPResponse response)
        {
            var networkError = GetNetworkError(bestHttpRequest);
            if(!string.IsNullOrEmpty(networkError)) {
                OnNetworkError(networkError);
                callback.Invoke(response, new ProcessedError());
                return;
            }
            if(response == null) {
                callback.Invoke(response, new FatalError("ApiManager: response is NULL!"));
                return;
            }
            this.SyncServerTime(response);

            bool needRefreshToken = false;
            Error error = null;
            if(!response.IsSuccess) {
                error = this.HandleCommonError(request, response, out needRefreshToken);
            }

            if(needRefreshToken) {
                RefreshToken(request, uri, callback);
            } else {
                callback.Invoke(response, error);
            }
        });

        if(request.Params != null) {
            foreach(var pair in request.Params) {
                httpRequest.AddField(pair.Key, pair.Value);
            }
        }

        httpRequest = AddHttpRequestHeader(httpRequest);

        try {
            OAuthLibrary.AddOAuthAuthorizationToHttpRequest(
                request.MethodType, httpRequest, uri, consumerKey, consumerSecret, request.Params, ServerTime.Now, request.Is3Legged);
        } catch(TokenExpiredException) {
            RefreshToken(request, uri, callback);
            return;
        }

        httpRequest.UseAlternateSSL = true;
        httpRequest.EnableTimoutForStreaming = true;
        httpRequest.ConnectTimeout = new TimeSpan(0, 0, timeout);
        httpRequest.Timeout = new TimeSpan(0, 0, connectionEstablishedSeconds);
        httpRequest.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        httpRequest.Send();
    }

    Error HandleCommonError(BaseCond request, HTTPResponse response, out bool needRefreshToken)
    {
        needRefreshToken = false;

        var errorBody = GetErrorBody(response);
        ErrorCodeError errorCode = null;
        if(errorBody != null) {
            errorCode = new ErrorCodeError(errorBody.code, errorBody.message, response.StatusCode, request);
        }

        if(response.StatusCode == UPDATE_COMPEL_STATUS_CODE) {
            if(!HandleApplicationVersionError(response) && !HandleMasterDataVersionError(response)) {
                OnErrorCheckVersion();
                return new ProcessedError();
            }
            return new ProcessedError();
        }

        if(500 <= response.StatusCode && response.StatusCode < 600) {
            if(IsMaintenance(response.StatusCode, ApiErrorBody.Body.GetCode(errorBody)) && OnMaintenance != null) {
                OnMaintenance();
                return new ProcessedError();
            }
            OnNetworkError(string.Format("status code: {0}", response.StatusCode));
            return new ProcessedError();
        }

        Error error = null;
        if(errorCode != null) {
            error = HandleCommonApiError(errorCode);
        }

        if(error == null && request.Is3Legged && response.StatusCode == 403) {
            needRefreshToken = true;
            return null;
        }

        if(error == null && errorCode == null) {
            return new FatalError(
                string.Format("ApiManager: エラーなのにエラーコードがない!\n{0} {1} {2}\n{3}",
                              response.StatusCode, request.MethodType, request.ApiPath, DumpMsgPackBody(response)));
        }

        return error ?? errorCode;
    }

    // utility

    // リクエストURLを返す
    string GetApiUrl(HttpProtocolType protocolType, string apiPath)
    {
        var p = protocolType.ToString();
        var builder = new UriBuilder(p + "://" + hostName);
        builder.Path = apiPath;
        return builder.ToString();
    }

    /// <summary>
    /// HTTP リクエストに共通のヘッダ情報を設定します。
    /// </summary>
    /// <param name="httpRequest">HTTP リクエスト</param>
    /// <returns>共通のヘッダ情報が設定された HTTP リクエスト</returns>
    HTTPRequest AddHttpRequestHeader(HTTPRequest httpRequest)
    {
        foreach(var header in reqHeaders) {
            httpRequest.AddHeader(header.key, header.value);
        }

        return httpRequest;
    }

    List<RequestHeader> CreateHeaders()
    {
        var headers = new List<RequestHeader>() {
            new RequestHeader { key = HOST_HEADER_KEY, value = hostName },
            new RequestHeader { key = MASTER_DATA_VERSION_HEADER_KEY, value = StylishVersion.MasterDataVersion },
            new RequestHeader { key = USER_AGENT_HEADER_KEY, value = RequestHeadersUtility.GenerateUserAgent(StylishVersion.APPLICATION_VERSION)},
        };
        return headers;
    }

    void RefreshToken(BaseCond originalRequestCond, string originalRequestUri, Action<HTTPResponse, Error> originalRequestCallback)
    {
        if(isTokenRefreshing) {
            OnAuthenticationError();
            ProcessedError error = new ProcessedError();
            HTTPResponse response = null;
            originalRequestCallback(response, error);
            return;
        }
        System.Action<HTTPResponse, Error> callback = delegate(HTTPResponse response, Error error) {
            isTokenRefreshing = false;
            originalRequestCallback(response, error);
        };
        isTokenRefreshing = true;

        RefreshTokenOnAuthenticationError(delegate {
            RequestWithUnprocessedError(originalRequestCond, callback);
        }, delegate(bool isAppHandleError) {
            if(!isAppHandleError) {
                OnAuthenticationError();
            }
            var error = new ProcessedError();
            HTTPResponse response = null;
            callback(response, error);
        });
    }

    /// <summary>
    /// GET メソッドのリクエスト時にリクエストで指定する Param を URI に付加してリクエストを行います。
    /// </summary>
    /// <param name="uri">URI</param>
    /// <param name="parameters">URI に付加する Param</param>
    /// <returns>付加する Param に付加した URI</returns>
    static string AddGetRequestParametersToUri(string uri, Dictionary<string, string> parameters)
    {
        var parameterArray = new string[parameters.Count];
        var count = 0;
        foreach(var pair in parameters) {
            parameterArray[count++] = Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value);
        }
        uri += "?" + string.Join("&", parameterArray);
        return uri;
    }

    /// <summary>
    /// リクエストヘッダにあるアプリケーションバージョンとレスポンスヘッダにあるアプリケーションバージョン情報を比較して、
    /// バージョンが低い場合に OnUpdateApplication イベントを実行します。
    /// リクエストとレスポンスでどちらかの情報が取得できなかった場合は、基本的にチェックせずに continue 扱いです。
    /// </summary>
    /// <param name="response">レスポンス情報</param>
    /// <returns>アプリケーションアップデートを促した場合 true を返します。</returns>
    bool HandleApplicationVersionError(HTTPResponse response)
    {
        // アプリアップデートがない場合は "continue" する
        if(OnUpdateApplication == null) {
            return false;
        }

        // 送ったアプリリケーションバージョン情報
        var clientApplicationVersion = StylishVersion.APPLICATION_VERSION;
        // レスポンスにあるアプリリケーションバージョン情報
        var serverApplicationVersion = response.GetFirstHeaderValue(APPLICATION_VERSION_HEADER_KEY);

        // レスポンスヘッダーにアプリケーションバージョン情報がなかった場合は "continue" する
        if(!response.HasHeader(APPLICATION_VERSION_HEADER_KEY)) {
            return false;
        }

        // レスポンスヘッダーのアプリケーションバージョン情報が unknown だった場合は "continue" する
        if(serverApplicationVersion == RESPONSE_UNKNOWN) {
            return false;
        }

        var clientVersion = new System.Version(clientApplicationVersion);
        var serverVersion = new System.Version(serverApplicationVersion);
        // レスポンスの方が大きかった場合はアップデートを促す
        if(clientVersion < serverVersion) {
            OnUpdateApplication();
            return true;
        }
        return false;
    }

    /// <summary>
    /// リクエストヘッダにあるマスターデータのバージョンとレスポンスヘッダにあるマスターデータバージョン情報を比較して、
    /// バージョンが低い場合に OnUpdateMasterData イベントを実行します。
    /// リクエストとレスポンスでどちらかの情報が取得できなかった場合は、基本的にチェックせずに continue 扱いです。
    /// </summary>
    /// <param name="response">レスポンス情報</param>
    /// <returns>マスターデータアップデートを促した場合 true を返します。</returns>
    bool HandleMasterDataVersionError(HTTPResponse response)
    {
        // マスターデータの更新がない場合は "continue" する
        if(OnUpdateMasterData == null) {
            return false;
        }

        // 送ったマスターデータバージョンのバージョン情報
        var clientMasterDataVersion = StylishVersion.MasterDataVersion;
        // レスポンスにあるマスターデータバージョン情報
        var serverMasterDataVersion = response.GetFirstHeaderValue(MASTER_DATA_VERSION_HEADER_KEY);

        // レスポンスヘッダーにマスターデータバージョン情報がなかった場合は continue する
        if(!response.HasHeader(MASTER_DATA_VERSION_HEADER_KEY)) {
            return false;
        }

        if(Convert.ToUInt64(clientMasterDataVersion) < Convert.ToUInt64(serverMasterDataVersion)) {
            OnUpdateMasterData();
            return true;
        }
        return false;
    }

    string DumpMsgPackBody(HTTPResponse response)
    {
    #if ENABLE_SDEBUG_LOG
        return DumpMsgPackBody_Editor(response);
    #else
        return string.Empty;
    #endif
    }

    string DumpMsgPackBody_Editor(HTTPResponse response)
    {
        var strBody = string.Empty;
        var data = response.Data;
        if(data == null || data.Length <= 0) {
            return strBody;
        }
        try {
            var unpacked = new BoxingPacker().Unpack(data);
            strBody = unpacked.var_dump();
        } catch(Exception) {
            // 取得できなかった
        }
        return strBody;
    }
}
