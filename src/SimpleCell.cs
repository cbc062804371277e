/*
 * A clickable cell that shows one label text and runs a caller-supplied action when it is clicked.
 */
using System;
using UnityEngine;

/// <summary>
/// 単純なセルのクラス
/// </summary>
public class SimpleCell : MonoBehaviour
{
    /*-------------------------------------------------------------------------------------------
	 * [SerializeField] private メンバ変数;
	 *-----------------------------------------------------------------------------------------*/
    [SerializeField]
    private UILabel titleLabel;

    /// <summary> 選択された時のアクション </summary>
    private Action onClick;

    /*-------------------------------------------------------------------------------------------
	 * public メソッド
	 *-----------------------------------------------------------------------------------------*/
    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="text">表示テキスト</param>
    /// <param name="onClick">選択時アクション</param>
    public void Setup(string text, Action onClick)
    {
        // Both the action and the text are replaced on every call, so the same cell can be set up
        // again with new content.
        this.onClick = onClick;
        titleLabel.text = text;
    }

    /*-------------------------------------------------------------------------------------------
	 * OnEvents
	 *-----------------------------------------------------------------------------------------*/
    /// <summary>
    /// クリック時イベント
    /// </summary>
    private void OnClick()
    {
        // Invoked with no null check, so a click before Setup, or after Setup was given a null
        // action, throws NullReferenceException.
        onClick();
    }
}
