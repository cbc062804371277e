/*
 * An account-link dialog that shows a transfer code and a social game link button. It also shows a
 * navigator character, which is loaded asynchronously from an asset bundle. Create returns the
 * dialog at once and attaches the character when the bundle arrives. Setup stores the two button
 * handlers and fills the texts. The code and social buttons only invoke those handlers, while the
 * close button and the Android back key destroy the dialog.
 */
using UnityEngine;

public class UIDialogSNSCollaboration : UIDialogBase {
	private const string RES_PATH = "PageCommon/UIDialogSNSCollaboration";

	/// <summary>
	/// 引き継ぎコードボタン押下時の処理
	/// </summary>
	System.Action onCodeClick;

	/// <summary>
	/// ゲームシンクロ申請ボタン押下時の処理
	/// </summary>
	System.Action onSocialGameClick;

	[SerializeField] UILabel text2Label;

	[SerializeField] UISprite socialGameSprite;
	[SerializeField] UIButton socialGameButton;
	[SerializeField] UILocalize socialGameButtonLabel;

	[SerializeField] UILabel codeLabel;
	[SerializeField] UIButton codeButton;

	[SerializeField] UIButton closeButton;

	[SerializeField] Transform naviRoot;

	/// <summary>
	/// 生成
	/// </summary>
	public static UIDialogSNSCollaboration Create(ResMng res){
		Object prefab = Resources.Load(RES_PATH);
		var dialog = res.CreateDialog(prefab, false).GetComponent<UIDialogSNSCollaboration>();

		string bundleKey = "navi_6000";
		// The load can finish after the dialog has been destroyed, hence the check inside the
		// callback. The bundle is unloaded on both paths right after use.
		res.Bundle.Load(bundleKey,
            /* onSuccess */
			bundle => {
				// すでに破棄されていないかチェック
				if(!dialog) {
					res.Bundle.Unload(bundleKey, false);
					return;
				}
				var clone = Object.Instantiate(bundle.Load("navi")) as GameObject;
				res.Bundle.Unload(bundleKey, false);
				SkeletonAnimation skeleton = clone.GetComponent<SkeletonAnimation>();
				dialog.SetNaviCharacterSkeleton(skeleton);
			}
		);

		return dialog;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake(){
		codeButton.onClick.Add(new EventDelegate(OnCodeClick));
		socialGameButton.onClick.Add(new EventDelegate(OnSocialGameClick));
		closeButton.onClick.Add(new EventDelegate(OnCloseButtonClick));
	}

	/// <summary>
	/// ダイアログの設定
	/// </summary>
	public void Setup(bool connectingSocialGame, string code, System.Action onCodeClick, System.Action onSocialGameClick){
		// Both handlers are called directly, with no null check, by OnCodeClick and
		// OnSocialGameClick, so both must be non-null before those buttons are pressed.
		this.onCodeClick = onCodeClick;
		this.onSocialGameClick = onSocialGameClick;

		text2Label.text = Localization.Format("DIC_ACCOUNT_LINK_DIALOG_TEXT2_FORMAT1", SocialHelper.GetSocialGameType());

		socialGameSprite.spriteName = "icon_sns_google";
		// Swapping the UILocalize key makes the button show the unlink text when an account is
		// already linked, and the link text otherwise.
		socialGameButtonLabel.key = connectingSocialGame ? "DIC_ACCOUNT_LINK_DIALOG_TEXT1_UNLINK" : "DIC_ACCOUNT_LINK_DIALOG_TEXT1";

		// A null or empty code shows only a localized prompt. A real code is shown with a warning
		// on a second line, and each part is wrapped in NGUI color tags.
		if(string.IsNullOrEmpty(code)){
			codeLabel.text = string.Format("[603813]{0}[-]", Localization.Get("DIC_ACCOUNT_LINK_DIALOG_TEXT5"));
		} else {
			codeLabel.text = string.Format("[603813]{0}[-]\n[ff0000]{1}[-]", code, Localization.Get("DIC_ACCOUNT_CODE_COMPLETE_WARN"));
		}
	}

	/// <summary>
	/// ナビキャラのスケルトンをセットする
	/// ナビキャラのScaleは他の画面では複数サイズに対応させるためにそのまま持ってくると巨大なので、ここで調整する
	/// </summary>
	public void SetNaviCharacterSkeleton(SkeletonAnimation skeleton)
	{
		// Plays the breath animation on track 0 with looping on.
		skeleton.state.SetAnimation(0, NaviSDAnimationNames.breath.GetAnimationName(), true);
		
		var transform = skeleton.gameObject.transform;
		transform.parent = naviRoot;
		transform.localPosition = Vector3.zero;
		// The negative x scale mirrors the character horizontally, and the equal magnitudes keep
		// its proportions.
		transform.localScale = new Vector3(-64, 64, 1);
		// Only the root object's layer changes; child objects keep whatever layer they already
		// had.
		transform.gameObject.layer = LayerType.NGUIDialog.GetIndex();
	}

	/// <summary>
	/// 引き継ぎコード取得押下時処理
	/// </summary>
	void OnCodeClick(){
		onCodeClick();
	}

	/// <summary>
	/// ゲームシンクロ申請押下時処理
	/// </summary>
	void OnSocialGameClick(){
		onSocialGameClick();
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
