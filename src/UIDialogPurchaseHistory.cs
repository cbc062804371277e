/*
 * Shows purchased and service coin totals in a closeable dialog. Setup fills the text and stores a
 * callback. The close button or the Android back key runs that callback and then destroys the
 * dialog.
 */
using UnityEngine;

/// <summary>
/// 購入履歴表示ダイアログ
/// </summary>
public class UIDialogPurchaseHistory : UIDialogBase {
	private const string RES_PATH = "PageCommon/UIDialogPurchaseHistory";

	[SerializeField] UILabel text;
	[SerializeField] UIButton closeButton;

	/// <summary>
	/// 閉じる押下時処理
	/// </summary>
	System.Action handler;

	/// <summary>
	/// 生成
	/// </summary>
	public static UIDialogPurchaseHistory Create(ResMng res){
		Object prefab = Resources.Load(RES_PATH);
		return res.CreateDialog(prefab, false).GetComponent<UIDialogPurchaseHistory>();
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
	public void Setup(ulong purchasedPurchasedCoin, ulong servicePurchasedCoin, System.Action callback){
		// The two ulong values fill the format key's two placeholders in order: purchased first,
		// then service.
		text.text = Localization.Format("DIC_PURCHASE_HISTORY_DIALOG_MESSAGE_FORMAT2", purchasedPurchasedCoin, servicePurchasedCoin);
		handler = callback;
	}

	/// <summary>
	/// 閉じる押下時処理
	/// </summary>
	void OnCloseButtonClick(){
		// handler is called without a null check, so Setup must have been given a callback before
		// the dialog can be closed.
		handler();
		Destroy(gameObject);
	}

    protected override void OnAndroidBackClick()
    {
        OnCloseButtonClick();
    }
}
