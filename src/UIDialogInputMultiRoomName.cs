/*
 * A single-instance dialog for editing the multi room name. Create closes any open instance by
 * cancelling it, then builds a new one, and Setup must follow to supply the current name and the
 * callback. Each edit rechecks the length and enables OK only for 1 to 16 characters. OK and
 * cancel both report to the callback and destroy the dialog.
 */
using System;
using UnityEngine;

/// <summary>
/// クエスト入場画面マルチ部屋名変更ダイアログ
/// </summary>
public class UIDialogInputMultiRoomName : UIDialogBase
{
  /// <summary>リソースパス</summary>
  private const string RES_PATH = "PageMultiRoomCreate/UIDialogInputMultiRoomName";

  ///<summary>ルーム名の最大長(16文字)</summary>
  private const int ROOM_NAME_MAX_LENGTH = 16;

  ///<summary>現在表示中のダイアログオブジェクト</summary>
  static UIDialogInputMultiRoomName currentDialog = null;

  /// <summary>ルーム名の入力</summary>
  [SerializeField] private UIInput nameInput;
  /// <summary>エラーメッセージ</summary>
  [SerializeField] private UILabel errorLabel;
  /// <summary>キャンセルボタン</summary>
  [SerializeField] private UIButton cancelButton;
  /// <summary>変更ボタン</summary>
  [SerializeField] private UIButton okButton;

  /// <summary>変更前のルーム名</summary>
  private string preRoomName;

  /// <summary>ダイアログ完了時のコールバック</summary>
  private Action<bool, string> changeNameHandler;

  /// <summary>
  /// ダイアログを作る
  /// </summary>
  /// <returns>作ったダイアログ</returns>
  public static UIDialogInputMultiRoomName Create(ResMng res)
  {
    // Cancelling the previous dialog first means its callback receives false and its original name
    // before it is replaced.
    Delete();

    currentDialog = res
      .CreateDialog(Resources.Load(RES_PATH))
      .GetComponent<UIDialogInputMultiRoomName>();
    return currentDialog;
  }

  /// <summary>
  /// ダイアログを消す
  /// </summary>
  public static void Delete()
  {
    if (currentDialog != null)
    {
      currentDialog.OnClickCancelButton();
      currentDialog = null;
    }
  }

  /// <summary>
  /// 初期化
  /// </summary>
  public void Setup(string name, Action<bool, string> changeNameCallback)
  {
    preRoomName = name;
    changeNameHandler = changeNameCallback;
    nameInput.value = name;
    nameInput.isSelected = true;
    // Validates at once so the OK button state matches the initial name.
    OnChangeNameInput();
  }

  /// <summary>
  /// 入力フォームが変更されたとき制限文字数と空白チェック
  /// </summary>
  public void OnChangeNameInput()
  {
    // Length is counted in string characters: an empty name disables OK with the empty message, 17
    // characters disables it with the over-length message, and 1 to 16 enables it.
    if (nameInput.value.Length <= 0)
    {
      errorLabel.text = Localization.Get("DIC_ROOM_NAME_INPUT_DIALOG_ERROR_MESSAGE_EMPTY");
      okButton.isEnabled = false;
    }
    else if (nameInput.value.Length > ROOM_NAME_MAX_LENGTH)
    {
      errorLabel.text = Localization.Format(
        "DIC_ROOM_NAME_INPUT_DIALOG_ERROR_MESSAGE_OVER_LENGTH_FORMAT1",
        ROOM_NAME_MAX_LENGTH);
      okButton.isEnabled = false;
    }
    else
    {
      errorLabel.text = string.Empty;
      okButton.isEnabled = true;
    }
  }

  /// <summary>
  /// キャンセルボタンが押された
  /// </summary>
  public void OnClickCancelButton()
  {
    changeNameHandler(false, preRoomName);
    Destroy(gameObject);
    currentDialog = null;
  }

  /// <summary>
  /// OKボタンが押された
  /// 変更結果を渡す
  /// </summary>
  public void OnClickOkButton()
  {
    // The flag is true only when the text differs from the name given to Setup; e.g. pressing OK
    // on an unchanged name reports false with that name.
    changeNameHandler(!nameInput.value.Equals(preRoomName), nameInput.value);
    Destroy(gameObject);
    currentDialog = null;
  }

  ///<summary>Android判定のBackが押されたときの動作</summary>
  protected override void OnAndroidBackClick()
  {
    OnClickCancelButton();
  }
}
