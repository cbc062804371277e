/*
 * A touched home character plays the requested motion once through SpineUnit, and the one-argument
 * Touch passes no callback to the base Touch.
 */
using System;

/// <summary>
/// 拠点のキャラ。タッチされたらモーションを1回再生して待機に戻る.
/// </summary>
public class HomeUnit : BaseUnit
{
    public void Touch(string animationName)
    {
        Touch(animationName, null);
    }

    protected override void OnTouch(string animationName, Action callback)
    {
        // SpineUnit が再生後に待機モーションへ戻す。
        GetComponent<SpineUnit>().SetAnimation(animationName, false, callback);
    }
}
