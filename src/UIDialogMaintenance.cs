/*
 * Builds a two-button maintenance notice on top of UIDialog and returns it. The class holds no
 * state, and only the static Create does any work.
 */
using UnityEngine;

/// <summary>
/// 外部ダイアログ
/// </summary>
public class UIDialogMaintenance {

	public UIDialogMaintenance(){
	}

	/// <summary>
	/// ダイアログの設定
	/// </summary>
	public static UIDialog Create(ResMng res, System.Action<UIDialog.ButtonType> clickCallback = null){
		var dialog = UIDialog.Create(res, UIDialog.DialogType.Select);

		dialog.Setup(
			Localization.Get("DIC_MAINTENANCE_DIALOG_TITLE"),
			Localization.Get("DIC_MAINTENANCE_DIALOG_MESSAGE"), 
			callback: (buttonType) => {
				// A null clickCallback is allowed; in that case button presses are not forwarded
				// anywhere.
				if(clickCallback != null){
					clickCallback(buttonType);
				}
			}
		);

		// 選択ボタンの変更
		dialog.SetButtonLabelL(UIDialog.ButtonType.Negative, "DIC_COMMON_BUTTON_GAME_TOP");
		dialog.SetButtonLabelL(UIDialog.ButtonType.Positive, "DIC_OFFICIAL_SITE_MENU_SITE");
		
		return dialog;
	}

}
