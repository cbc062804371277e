/*
 * Offers three choices for joining a clan (create, search or close) and reports the pressed one
 * through the callbacks given to Setup. Each button runs its callback if one was set and then
 * destroys the dialog, so every choice closes it. The Android back button takes the close path.
 */
using System;
using UnityEngine;

/// <summary>
/// クラン探し方ダイアログ
/// </summary>
public class UIDialogJoinClan : UIDialogBase
{
    /*-------------------------------------------------------------------------------------------
	 * 定数など
	 *-----------------------------------------------------------------------------------------*/

    /// <summary> リソースパス </summary>
    private const string RES_PATH = "PageClanLobby/UIDialogJoinClan";

    /*-------------------------------------------------------------------------------------------
     * privateメンバ変数
     *-----------------------------------------------------------------------------------------*/
    private Action onClickCreateClan;
    private Action onClickSearchClan;
    private Action onClickClose;

    /*-------------------------------------------------------------------------------------------
	 * public static メソッド
	 *-----------------------------------------------------------------------------------------*/
    /// <summary>
    /// ダイアログ生成
    /// </summary>
    /// <param name="res">ResMng</param>
    /// <returns>UIDialogJoinClan</returns>
    public static UIDialogJoinClan Create(ResMng res)
    {
        // Loads the prefab at RES_PATH and returns the UIDialogJoinClan component on the object
        // ResMng creates from it; Setup is called on the result.
        var prefab = Resources.Load(RES_PATH);
        var dialog = res.CreateDialog(prefab, false).GetComponent<UIDialogJoinClan>();
        return dialog;
    }

    /// <summary>
    /// ダイアログの初期化
    /// </summary>
    /// <param name="onClickCreateClan">クラン作成が押された時のイベント</param>
    /// <param name="onClickSearchClan">クラン検索が押された時のイベント</param>
    /// <param name="onClickClose">クラン閉じるボタンが押された時のイベント</param>
    public void Setup(Action onClickCreateClan, Action onClickSearchClan, Action onClickClose)
    {
        // Any of the three may be null; the matching handler then only closes the dialog.
        this.onClickCreateClan = onClickCreateClan;
        this.onClickSearchClan = onClickSearchClan;
        this.onClickClose = onClickClose;
    }

    /*-------------------------------------------------------------------------------------------
	 * OnEvents
	 *-----------------------------------------------------------------------------------------*/
    /// <summary>
    /// クラン作成ボタンが押された時
    /// </summary>
    public void OnClickCreateClan()
    {
        if (onClickCreateClan != null)
        {
            onClickCreateClan();
        }

        // Destroyed after the callback runs, so the callback can still open the next dialog first.
        DestroyObject(gameObject);
    }

    /// <summary>
    /// クラン検索ボタンが押された時
    /// </summary>
    public void OnClickSearchClan()
    {
        if (onClickSearchClan != null)
        {
            onClickSearchClan();
        }

        DestroyObject(gameObject);
    }

    /// <summary>
    /// クラン閉じるボタンが押された時
    /// </summary>
    public void OnClose()
    {
        if (onClickClose != null)
        {
            onClickClose();
        }

        DestroyObject(gameObject);
    }

    /// <summary>
    /// Androidのバックボタンが押された
    /// </summary>
    protected override void OnAndroidBackClick()
    {
        // Back is treated as the close button, including its callback.
        OnClose();
    }
}
