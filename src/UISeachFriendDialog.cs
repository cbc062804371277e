using UnityEngine;
using System;

/// <summary>
/// 検索ダイアログ.
/// </summary>
public class UISeachFriendDialog : UIDialogBase
{
	//--------------------------------------
	// 定数.

	/// <summary> リソースパス. </summary>
	private const string RES_PATH = "PageFriend/UISeachFriendDialog";

	//--------------------------------------
	// メンバー変数.
	
	/// <summary> 検索ボタン. </summary>
	[SerializeField]
	private UIButton searchButton = null;
	/// <summary> キャンセルボタン. </summary>
	[SerializeField]
	private UIButton cancelButton = null;
	/// <summary> テキスト入力UI. </summary>
	[SerializeField]
	private UIInput nameInput = null;

	//--------------------------------------
	// メンバー変数.

	/// <summary> 閉じたタイミングで発火するハンドラ. </summary>
	private Action<string> handler;

	//--------------------------------------
	// 非公開メソッド.

	private void Awake()
	{
		// ボタンにコールバックを登録.
		searchButton.onClick.Add(new EventDelegate(OnSearchButtonClick));
		// Cancel and the device back key both close the dialog without calling the handler.
		cancelButton.onClick.Add(new EventDelegate(OnCancelButtonClick));
	}

	//--------------------------------------
	// 公開メソッド.

	/// <summary>
	/// 生成.
	/// </summary>
	/// <param name="res">リソース管理.</param>
	public static UISeachFriendDialog Create(ResMng res)
	{
		UnityEngine.Object prefab = Resources.Load(RES_PATH);
		// The dialog's lifetime belongs to ResMng.CreateDialog; this class only destroys its own
		// GameObject when closing.
		return res.CreateDialog(prefab).GetComponent<UISeachFriendDialog>();
	}

	/// <summary>
	/// セットアップ.
	/// </summary>
	/// <param name="callback">検索決定時のコールバック.</param>
	public void Setup(Action<string> callback)
	{
		handler = callback;
	}

	/// <summary>
	/// 検索ボタンがクリックされた.
	/// </summary>
	private void OnSearchButtonClick()
	{
		// 検索文字列を引数にコールバックを呼ぶ.
		handler(nameInput.value);
		// The handler runs before Destroy, so it can still read the dialog; it is called with no
		// null check, so Setup must come first.
		Destroy(gameObject);
	}
	/// <summary>
	/// キャンセルボタンがクリックされた.
	/// </summary>
	private void OnCancelButtonClick()
	{
		Destroy(gameObject);
	}
	/// <summary>
	/// 端末バックキーがクリックされた.
	/// </summary>
	protected override void OnAndroidBackClick()
	{
		// The Android back key behaves exactly like cancel.
		OnCancelButtonClick();
	}
}
