/*
 * Shows a title and a text body in a dialog with a close button. The text is passed in directly or
 * read from a TextAsset under Resources. An optional callback runs on close, and then the dialog
 * is destroyed.
 */
using UnityEngine;

/// <summary>
/// テキスト表示ダイアログ
/// </summary>
public class UIDialogTextViewer : UIDialogBase {
	private const string RES_UI_PATH = "PageCommon/UIDialogTextViewer";

	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel textLabel;
	[SerializeField] UIButton closeButton;

	/// <summary>
	/// 閉じる押下時処理
	/// </summary>
	System.Action handler;

	/// <summary>
	/// 生成
	/// </summary>
	public static UIDialogTextViewer Create(ResMng res){
		Object prefab = Resources.Load(RES_UI_PATH);
		return res.CreateDialog(prefab, false).GetComponent<UIDialogTextViewer>();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake(){
		closeButton.onClick.Add(new EventDelegate(OnCloseClick));
	}

	/// <summary>
	/// ダイアログの設定
	/// </summary>
	public void Set(string title, string dir, string fileName, System.Action callback = null){
		// テキストを動的に読み込み
		string path = string.Format("{0}/{1}", dir, fileName);
		// The path is dir and fileName joined by a slash, so "a" and "b" load "a/b". If no
		// TextAsset exists there, nothing is set, not even the callback.
		var txt = Resources.Load(path) as TextAsset;
		if(txt){
			Set(title, txt.text, callback);
			// The text string has already been assigned to the label, so the asset can be unloaded
			// right away.
			Resources.UnloadAsset(txt);
		}
	}

	/// <summary>
	/// ダイアログの設定
	/// </summary>
	public void Set(string title, string text, System.Action callback = null){
		titleLabel.text = title;
		textLabel.text = text;
		handler = callback;
	}

	/// <summary>
	/// 閉じる押下時処理
	/// </summary>
	void OnCloseClick(){
		// A null callback is allowed; closing then only destroys the dialog.
		if(handler != null){
			handler();
		}
		Destroy(gameObject);
	}

    protected override void OnAndroidBackClick()
    {
        OnCloseClick();
    }
}
