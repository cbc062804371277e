using System;

/// <summary>
/// API の HTTP ステータスコードです。
/// </summary>
public class ApiException : Exception
{
    public const int HTTP_STATUS_CODE_400 = 400;
}
