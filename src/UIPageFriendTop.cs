using UnityEngine;

/// <summary>
/// フレンドトップ画面のUI.
/// </summary>
public class UIPageFriendTop : MonoBehaviour
{
	/// <summary> フォローボタン. </summary>
	[SerializeField]
	private UIButton followButton = null;
	/// <summary> フォロワーボタン. </summary>
	[SerializeField]
	private UIButton followerButton = null;
	/// <summary> 検索ボタン. </summary>
	[SerializeField]
	private UIButton searchButton = null;
	/// <summary> ブロックリストボタン. </summary>
	[SerializeField]
	private UIButton blockListButton = null;

	//--------------------------------------
	// メンバー変数.

	/// <summary> フォローボタンのハンドラ. </summary>
	private System.Action followHandler;
	/// <summary> フォロワーボタンのハンドラ. </summary>
	private System.Action followerHandler;
	/// <summary> 検索ボタンのハンドラ. </summary>
	private System.Action searchHandler;
	/// <summary> ブロックリストボタンのハンドラ. </summary>
	private System.Action blockListHandler;

	//--------------------------------------
	// 非公開メソッド.

	private void Awake()
	{
		// 各ボタンにデリゲートを登録.
		followButton.onClick.Add(new EventDelegate(OnFollowButtonClick));
		// Listeners are added once in Awake; calling Setup again only swaps the handlers and never
		// stacks extra delegates.
		followerButton.onClick.Add(new EventDelegate(OnFollowerButtonClick));
		searchButton.onClick.Add(new EventDelegate(OnSearchButtonClick));
		blockListButton.onClick.Add(new EventDelegate(OnBlockListButtonClick));
	}

	//--------------------------------------
	// 公開メソッド.

	/// <summary>
	/// ボタンをセットアップ.
	/// </summary>
	/// <param name="followCallback">フォローボタンのコールバック.</param>
	/// <param name="followerCallback">フォロワーボタンのコールバック.</param>
	/// <param name="searchCallback">検索ボタンのコールバック.</param>
	/// <param name="blockListCallback">ブロックリストボタンのコールバック.</param>
	public void Setup(System.Action followCallback, System.Action followerCallback, System.Action searchCallback, System.Action blockListCallback)
	{
		// Handlers are invoked without a null check, so Setup must run before any button can be
		// clicked, or the click throws.
		followHandler = followCallback;
		followerHandler = followerCallback;
		searchHandler = searchCallback;
		blockListHandler = blockListCallback;
	}

	/// <summary>
	/// フォローボタンがクリックされた.
	/// </summary>
	private void OnFollowButtonClick()
	{
		// This throws if Setup has not run yet.
		followHandler();
	}
	/// <summary>
	/// フォロワーボタンがクリックされた.
	/// </summary>
	private void OnFollowerButtonClick()
	{
		followerHandler();
	}
	/// <summary>
	/// 検索ボタンがクリックされた.
	/// </summary>
	private void OnSearchButtonClick()
	{
		searchHandler();
	}
	/// <summary>
	/// ブロックリストボタンがクリックされた.
	/// </summary>
	private void OnBlockListButtonClick()
	{
		blockListHandler();
	}
}
