/*
 * A terms and privacy consent dialog that shows text and reports the user's answer as a bool.
 * Accept gives true, while decline and the Android back key give false. Neither button destroys
 * the dialog, so the code that owns the callback decides when to close it.
 */
using UnityEngine;

/// <summary>
///  利用規約/プライバシーポリシーダイアログ
/// </summary>
public class UIDialogUserPolicy : UIDialogBase {
	private const string RES_UI_PATH = "PageCommon/UIDialogUserPolicy";

	[SerializeField] UILabel textLabel;
	[SerializeField] UIButton declineButton;
	[SerializeField] UIButton acceptButton;

	/// <summary>
	/// 押下時処理
	/// </summary>
	System.Action<bool> handler;

	/// <summary>
	/// 生成
	/// </summary>
	public static UIDialogUserPolicy Create(ResMng res){
		Object prefab = Resources.Load(RES_UI_PATH);
		return res.CreateDialog(prefab, false).GetComponent<UIDialogUserPolicy>();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake(){
		declineButton.onClick.Add(new EventDelegate(OnDeclineClick));
		acceptButton.onClick.Add(new EventDelegate(OnAcceptClick));
	}

	/// <summary>
	/// テキストを読み込みダイアログの設定
	/// </summary>
	public void Set(string dir, string fileName, System.Action<bool> callback){
		// テキストを動的に読み込み
		string path = string.Format("{0}/{1}", dir, fileName);
		// The path is dir and fileName joined by a slash. If no TextAsset exists there, neither
		// the text nor the handler is set.
		var txt = Resources.Load(path) as TextAsset;
		if(txt){
			Set(txt.text, callback);
			Resources.UnloadAsset(txt);
		}
	}

	/// <summary>
	/// ダイアログの設定
	/// </summary>
	public void Set(string text, System.Action<bool> callback){
		textLabel.text = text;
		// Both buttons call handler with no null check, so a callback is required.
		handler = callback;
	}

	/// <summary>
	/// 拒否
	/// </summary>
	void OnDeclineClick(){
		handler(false);
	}

	/// <summary>
	/// 同意
	/// </summary>
	void OnAcceptClick(){
		handler(true);
	}

    protected override void OnAndroidBackClick()
    {
        OnDeclineClick();
    }
}
