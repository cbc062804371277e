/*
 * Displays a given transfer code in a dialog. Create loads the dialog from Resources, and Setup
 * writes the code into the label. The close button or the Android back key destroys the dialog
 * without notifying anyone.
 */
using UnityEngine;

/// <summary>
/// 引き継ぎコード表示ダイアログ
/// </summary>
public class UIDialogTransferCode : UIDialogBase {
	private const string RES_PATH = "PageCommon/UIDialogTransferCode";

	[SerializeField] UILabel codeLabel;
	[SerializeField] UIButton closeButton;

	/// <summary>
	/// 生成
	/// </summary>
	public static UIDialogTransferCode Create(ResMng res){
		Object prefab = Resources.Load(RES_PATH);
		return res.CreateDialog(prefab, false).GetComponent<UIDialogTransferCode>();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake(){
		closeButton.onClick.Add(new EventDelegate(OnCloseButtonClick));
	}

	/// <summary>
	/// ダイアログの設定
	/// </summary>
	public void Setup(string code){
		// The code is shown exactly as passed, with no formatting added.
		codeLabel.text = code;
	}

	/// <summary>
	/// ダイアログの削除
	/// </summary>
	void OnCloseButtonClick(){
		Destroy(gameObject);
	}

    protected override void OnAndroidBackClick()
    {
        OnCloseButtonClick();
    }
}
