/*
 * Keeps one shared busy-indicator dialog that blocks finger gestures while it exists. Create
 * reuses the live instance and counts each call. Delete decrements the count and destroys the
 * dialog only when the count reaches zero, while DeleteAll destroys it regardless of the count.
 * Gestures are locked in Awake and unlocked by the final Delete or by DeleteAll.
 */
using UnityEngine;

/// <summary>
/// 別スレッド処理実行中のインジケータなどに使うダイアログ
/// </summary>
public class UIDialogProcess : UIDialogBase {
	private const string RES_PATH = "PageCommon/UIDialogProcess";

	/// <summary>
	/// シングルトンのインスタンス
	/// </summary>
	private static UIDialogProcess uniqueInstance = null;

	/// <summary>
	/// 参照がインクリメントされた回数
	/// </summary>
	private static int refCount;
	
	[SerializeField] UILabel messageLabel;
	
	/// <summary>
	/// ダイアログの生成
	/// </summary>
	public static UIDialogProcess Create(ResMng res){
		// すでに存在していたらインクリメントして返す
		if(uniqueInstance){
			// For example, three Create calls leave refCount at 3, so the indicator disappears
			// only on the third Delete.
			refCount = refCount + 1;
			return uniqueInstance;
		}
		
		refCount = 1;
		
		Object prefab = Resources.Load(RES_PATH);
		uniqueInstance = res.CreateDialog(prefab, false).GetComponent<UIDialogProcess>();

		return uniqueInstance;
	}
	
	/// <summary>
	/// ダイアログの再設定
	/// </summary>
	public static void Setup(string message){
		// This does nothing when no instance exists, so it has effect only between Create and the
		// final Delete.
		if(uniqueInstance){
			uniqueInstance.SetMessage(message);
		}
	}
	
	/// <summary>
	/// ダイアログの削除
	/// </summary>
	public static void Delete(){
		if(uniqueInstance){
			// インクリメントされた回数分が呼ばれてから消す（次に進んだとき表示するべき時に消えてしまわないように）
			if(--refCount > 0) return;

			// This is reached only when the decrement hits zero; earlier Delete calls return
			// before gestures are unlocked.
			GameObject.Destroy(uniqueInstance.gameObject);
			uniqueInstance = null;
			refCount = 0;
		} else {
			// 表示設定先に自身の本体が届いていない可能性あり
		}	
		
		// タッチを戻す
		MainCtrl.UnLockFingerGestures();
	}
	
	/// <summary>
	/// ダイアログの強制削除
	/// </summary>
	public static void DeleteAll(){
		// The count is cleared too, so Delete calls still pending from earlier Creates find no
		// instance and only unlock gestures.
		if(uniqueInstance){
			GameObject.Destroy(uniqueInstance.gameObject);
		}

		uniqueInstance = null;
		refCount = 0;

		// タッチを戻す
		MainCtrl.UnLockFingerGestures();
	}


	/// <summary>
	/// 初期化
	/// </summary>
	void Awake(){
		// Create reuses a live instance, so this lock is taken once per dialog and released once
		// by Delete or DeleteAll.
		MainCtrl.LockFingerGestures();
	}

	/// <summary>
	/// メッセージ設定
	/// </summary>
	public void SetMessage(string message){
		messageLabel.text = message;
	}

    /// <summary>
    /// The override is empty, so the back key cannot dismiss the indicator.
    /// </summary>
    protected override void OnAndroidBackClick()
    {
    }
}
