/*
 * Runs the flow that expands the equipment inventory by a fixed five slots, using only static
 * members. Show checks the current limit against Players.maxEquipmentInventoryLimit and then
 * checks the coin count; if either check fails, it opens a single-button error dialog and stops.
 * Otherwise it opens a select dialog whose positive button calls OnIncreaseButtonClick. That
 * method shows the process indicator and sends the request through UserModel. On success or
 * failure it removes the indicator before showing a result or error dialog, and the caller's
 * callback runs only after the success dialog is closed.
 */
using System;
using UnityEngine;

/// <summary>
/// インベントリの増設情報が表示されたダイアログを表示するクラス.
/// </summary>
public class UIDialogIncreaseInventoryCount : MonoBehaviour
{
    /// <summary> インベントリ増設時に追加する数 </summary>
    private const int ADD_COUNT_BY_INCREASE = 5;

    /// <summary>
    /// インベントリ増設画面を表示して装備インベントリの増設を促す。
    /// </summary>
    /// <param name="userModel">ユーザモデル</param>
    /// <param name="playerCoinCount">プレイヤー所持石数</param>
    /// <param name="currentEquipmentInventoryCount">現在のプレイヤー装備インベントリ数</param>
    /// <param name="currentEquipmentInventoryLimit">現在の最大装備インベントリ数</param>
    /// <param name="onCompleteCallback">増設完了時に実行する処理(任意)</param>
    public static void Show(ResMng res, UserModel userModel, ulong playerCoinCount, int currentEquipmentInventoryCount, ulong currentEquipmentInventoryLimit, Action onCompleteCallback = null)
    {
        // インベントリの増設回数が上限を超えた場合は、エラー画面を表示する
        if (Players.maxEquipmentInventoryLimit.Value <= currentEquipmentInventoryLimit)
        {
            // The check uses <=, so reaching the maximum exactly also counts as full. For example,
            // with a maximum of 100 and a current limit of 100, this dialog appears.
            ShowCurrentInventoryLimitIsOverLimitErrorDialog(res);
            return;
        }

        // 保有石を持っていない場合は、エラー画面を表示する
        if (playerCoinCount <= 0)
        {
            // playerCoinCount is a ulong, so this <= 0 test is true only when it is exactly zero.
            ShowPurchasedCoinShortErrorDialog(res);
            return;
        }

        var titleMessage = Localization.Get("DIC_EXPAND_BOX_DIALOG_TITLE");
        // The format arguments are, in order: coins held, current limit, limit after expansion,
        // and free slots. For example, a limit of 50 holding 47 items gives 50, 55 and 3. The
        // limit is cast to int so the subtraction with the int count compiles, and a count above
        // the limit yields a negative number.
        var countMessage = Localization.Format(
                  "DIC_EXPAND_BOX_DIALOG_MESSAGE_FORMAT4",
                  playerCoinCount,
                  currentEquipmentInventoryLimit,
                  currentEquipmentInventoryLimit + ADD_COUNT_BY_INCREASE,
                  (int)currentEquipmentInventoryLimit - currentEquipmentInventoryCount
                );

        var dialog = UIDialog.Create(res, UIDialog.DialogType.Select);
        dialog.SetButtonLabelL(UIDialog.ButtonType.Positive, "DIC_EXPAND_BOX_DIALOG_BUTTON_EXPAND");
        dialog.SetButtonLabelL(UIDialog.ButtonType.Negative, "DIC_COMMON_BUTTON_CANCEL");
        // Only the positive button starts the request; any other button type does nothing here.
        dialog.Setup(titleMessage, countMessage, (UIDialog.ButtonType buttonType) => {
            if (buttonType == UIDialog.ButtonType.Positive)
            {
                OnIncreaseButtonClick(res, userModel, onCompleteCallback);
            }
        });
    }

    /// <summary>
    /// インベントリ空間が拡張確認ダイアログの、増設ボタンをクリックした際に行われる処理.
    /// 
    /// インベントリ増設APIを実行し、インベントリ増設完了時、
    /// または、接続エラー時にはメッセージを表示します。
    /// </summary>
    private static void OnIncreaseButtonClick(ResMng res, UserModel userModel, Action onCompleteCallback = null)
    {
        // The process indicator is reference-counted, and each callback below calls Delete once to
        // balance this Create.
        UIDialogProcess.Create(res);

        userModel.RequestInventorySpread(
            onCompleteCallback: () =>
            {
                // 通信に成功したら処理中ダイアログを閉じる
                UIDialogProcess.Delete();

                // 完了を通知するダイアログを表示
                var titleMessage = Localization.Get("DIC_EXPAND_BOX_DIALOG_TITLE");
                var completeMessage = Localization.Get("DIC_EXPAND_BOX_DIALOG_RESULT_MESSAGE");
                var dialog = UIDialog.Create(res, UIDialog.DialogType.Single);
                // The button type is ignored, and onCompleteCallback is deferred until this
                // completion dialog is closed.
                dialog.Setup(titleMessage, completeMessage, (ignored) =>
                {
                    // インベントリ増設の完了通知ダイアログが閉じたらコールバックを実行する
                    if (onCompleteCallback != null)
                    {
                        onCompleteCallback();
                    }
                });
            },
            onFailCallback: (isAppHandleError) =>
            {
                UIDialogProcess.Delete();

                // アプリで認識できているエラーの場合はここで終了する
                if (isAppHandleError)
                {
                    // Delete has already run above, so returning here still removes the indicator
                    // while skipping the generic error dialog.
                    return;
                }

                // エラーを通知するダイアログを表示
                var titleMessage = Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR");
                var completeMessage = Localization.Get("DIC_ERROR_DIALOG_MESSAGE_ERROR");
                var dialog = UIDialog.Create(res, UIDialog.DialogType.Single);
                // On failure onCompleteCallback is never invoked, whichever branch is taken.
                dialog.Setup(titleMessage, completeMessage, (ignored) => { });
            }
        );
    }

    /// <summary>
    /// 装備最大数の増設回数が上限まで増設しきっている場合に表示するダイアログを表示する
    /// </summary>
    private static void ShowCurrentInventoryLimitIsOverLimitErrorDialog(ResMng res)
    {
        var titleMessage = Localization.Get("DIC_EXPAND_BOX_DIALOG_TITLE");
        var errorMessage = Localization.Get("DIC_EXPAND_BOX_DIALOG_EQUIPMENT_INVENTORY_LIMIT");
        var dialog = UIDialog.Create(res, UIDialog.DialogType.Single);
        dialog.Setup(titleMessage, errorMessage, (buttonType) => { });
    }

    /// <summary>
    /// プレイヤーの所持石数が0個の場合に表示するダイアログを表示する
    /// </summary>
    private static void ShowPurchasedCoinShortErrorDialog(ResMng res)
    {
        var titleMessage = Localization.Get("DIC_EXPAND_BOX_DIALOG_TITLE");
        var errorMessage = Localization.Get("DIC_EXPAND_BOX_DIALOG_SHORT_COIN");
        var dialog = UIDialog.Create(res, UIDialog.DialogType.Single);
        dialog.Setup(titleMessage, errorMessage, (buttonType) => { });
    }
}
