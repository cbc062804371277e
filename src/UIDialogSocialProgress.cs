using UnityEngine;

/// <summary>
/// ソーシャル処理の進行中を表すダイアログ
/// </summary>
public class UIDialogSocialProgress : UIDialogBase {
	[SerializeField] UILabel messageLabel;
	[SerializeField] UIButton cancelButton;
	private const string RES_PATH = "PageCommon/UIDialogSocialProgress";

	/// <summary>
	/// キャンセルボタン押下時のハンドラ
	/// </summary>
	System.Action onCancel;

	/// <summary>
	/// ダイアログの生成
	/// </summary>
	public static UIDialogSocialProgress Create(ResMng res){
		Object prefab = Resources.Load(RES_PATH);
		return res.CreateDialog(prefab, false).GetComponent<UIDialogSocialProgress>();
	}

	/// <summary>
	/// ダイアログの削除
	/// </summary>
	public void Delete(){
		Destroy(gameObject);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake(){
		// The cancel button stays hidden until a non-null callback is set.
		cancelButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// メッセージ設定
	/// </summary>
	public void SetMessage(string message){
		messageLabel.text = message;
	}

	/// <summary>
	/// キャンセルボタン押下時の処理を設定する
	/// </summary>
	/// <param name="onCancel">実行する処理</param>
	public void SetCancelButtonCallback(System.Action onCancel){
		this.onCancel = onCancel;
		// Passing null hides the button again and turns back-key cancel into no action.
		ShowCancelButton(onCancel != null);
	}

	/// <summary>
	/// キャンセルボタンを表示する
	/// </summary>
	/// <param name="show">If set to <c>true</c> 表示する.</param>
	private void ShowCancelButton(bool show){
		cancelButton.gameObject.SetActive(show);
	}

	/// <summary>
	/// キャンセルボタン押下時の処理
	/// </summary>
	public void OnCancelClick(){
		// Cancelling does not close the dialog; the handler has to call Delete.
		if(onCancel != null){
			onCancel();
		}
	}

    protected override void OnAndroidBackClick()
    {
        OnCancelClick();
    }
}
