/*
 * Runs one dialog prefab in three modes: creating a clan, searching clans, and editing a clan's
 * settings. Each mode hides its own set of objects, sets the title and submit label, and presets
 * the approval toggles. The shared Setup then fills the name and message inputs, the
 * required-total-power popup and the button callbacks. Create instantiates the prefab, and
 * SetupCreateDialog, SetupSearchDialog or SetupConfigureDialog is then called on the result. The
 * positive callback receives the dialog itself so it can read Name, Message,
 * RequirementTotalPower, the toggle properties or Setting, and returning false keeps the dialog
 * open. Cancel and the Android back button run the negative callback and then destroy the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// クラン作成・検索・設定ダイアログ
/// 専用に作ったUIを紐づけて使う
/// </summary>
public class UIDialogClanSetting : UIDialogBase
{
    /*---------------------------------------------------------------------------------------------
	 * 定数など
	 *--------------------------------------------------------------------------------------------*/
    /// <summary> リソースパス </summary>
    private const string RES_PATH = "PageClanLobby/UIDialogClanSetting";

    /// <summary>
    /// 承認タイプ
    /// </summary>
    public enum ApprovalType
    {
        Auto,
        Manual
    }

    /// <summary>
    /// 検索時の承認タイプ
    /// </summary>
    public enum SearchApprovalType
    {
        Auto,
        Manual,
        /// <summary>
        /// All is not chosen only through its own toggle: the SearchApprovalToggle getter also
        /// returns it whenever neither the auto nor the manual search toggle is on.
        /// </summary>
        All
    }

    /*---------------------------------------------------------------------------------------------
     * privateメンバ変数
     *--------------------------------------------------------------------------------------------*/
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UIInput nameInput;
    [SerializeField] private UIPopupList requirementTotalPowerPopupList;
    [SerializeField] private UIToggle autoApprovalToggle;
    [SerializeField] private UIToggle manualApprovalToggle;
    [SerializeField] private UIToggle searchAutoApprovalToggle;
    [SerializeField] private UIToggle searchManualApprovalToggle;
    [SerializeField] private UIToggle searchAllApprovalToggle;
    [SerializeField] private UIInput messageInput;
    [SerializeField] private UILabel positiveButtonLabel;
    [SerializeField] private UILabel negativeButtonLabel;
    /// <summary>
    /// Deactivated by SetupCreateDialog and SetupConfigureDialog; nothing in this class reactivates
    /// them.
    /// </summary>
    [SerializeField] private GameObject[] hideWhenCreateOrConfigure;
    /// <summary>
    /// Deactivated by SetupSearchDialog.
    /// </summary>
    [SerializeField] private GameObject[] hideWhenSearch;

    /// <summary>
    /// Returns whether the dialog may close; OnClickPositive leaves the dialog open when this
    /// returns false.
    /// </summary>
    private Func<UIDialogClanSetting, bool> onClickPositive;
    private Action onClickNegative;

    /// <summary>
    /// Currently selected popup entry. SetupRequirementTotalPowerPopupList sets it when an entry
    /// equals popupSelect, and every popup change replaces it; RequirementTotalPower reads it, so
    /// it must be set before that property is used.
    /// </summary>
    private TotalPowerPopupItem currentTotalPowerPopupItem;

    /*---------------------------------------------------------------------------------------------
	 * publicプロパティ(アクセサ)
	 *--------------------------------------------------------------------------------------------*/
    /// <summary> 承認タイプ </summary>
    public ApprovalType ApprovalToggle
    {
        // Only the auto toggle is read, so any state with it off reports Manual.
        get { return autoApprovalToggle.value ? ApprovalType.Auto : ApprovalType.Manual; }
        set
        {
            // Both toggles are written, so exactly one of the two is on after assignment.
            autoApprovalToggle.value = value == ApprovalType.Auto;
            manualApprovalToggle.value = value == ApprovalType.Manual;
        }
    }

    /// <summary>
    /// 検索する時の承認タイプ
    /// </summary>
    public SearchApprovalType SearchApprovalToggle
    {
        get
        {
            // Checked in order auto, then manual; e.g. auto off and manual on gives Manual, and
            // both off gives All, whatever the All toggle shows.
            return
                searchAutoApprovalToggle.value
                ? SearchApprovalType.Auto
                : searchManualApprovalToggle.value
                    ? SearchApprovalType.Manual : SearchApprovalType.All;
        }
        set
        {
            // Each toggle is true only for its own value, so exactly one of the three is on after
            // assignment.
            searchAutoApprovalToggle.value = value == SearchApprovalType.Auto;
            searchManualApprovalToggle.value = value == SearchApprovalType.Manual;
            searchAllApprovalToggle.value = value == SearchApprovalType.All;
        }
    }

    /// <summary> クラン名 </summary>
    public string Name { get { return nameInput.value; } }

    /// <summary> 総合力 </summary>
    public ulong? RequirementTotalPower { get { return currentTotalPowerPopupItem.Data; } }

    /// <summary> メッセージ </summary>
    public string Message { get { return messageInput.value; } }

    /// <summary> クラン設定 </summary>
    public ClanSetting Setting
    {
        // Builds a new snapshot from the current inputs on each read. RequirementTotalPower.Value
        // throws InvalidOperationException when the selected entry carries null, so this works
        // only when a concrete power is selected.
        get
        {
            return new ClanSetting
            {
                Name = Name,
                RequirementTotalPower = RequirementTotalPower.Value,
                Message = Message,
                IsAutoApproval = ApprovalToggle == ApprovalType.Auto
            };
        }
    }

    /*---------------------------------------------------------------------------------------------
	 * public static メソッド
	 *--------------------------------------------------------------------------------------------*/
    /// <summary> クラン設定ダイアログ生成 </summary>
    /// <param name="res">ResMngオブジェクト</param>
    /// <returns>UIDialogClanSetting</returns>
    public static UIDialogClanSetting Create(ResMng res)
    {
        // Resources.Load returns the prefab at RES_PATH, ResMng creates a dialog object from it,
        // and the UIDialogClanSetting component on that object is returned.
        return res.CreateDialog(Resources.Load(RES_PATH), false).GetComponent<UIDialogClanSetting>();
    }

    /// <summary>
    /// クラン作成ダイアログのセットアップ
    /// </summary>
    public void SetupCreateDialog(
        IEnumerable<ulong?> popupList,
        ulong? popupSelect,
        Func<UIDialogClanSetting, bool> onClickPositive,
        Action onClickNegative
    )
    {
        // A new clan starts with an empty name and the localized default message.
        var defaultName = string.Empty;
        var defaultMessage = Localization.Get("DIC_CLAN_SETTING_DIALOG_DEFAULT_MESSAGE");

        HideGameObjects(hideWhenCreateOrConfigure);
        titleLabel.text = Localization.Get("DIC_CLAN_SETTING_DIALOG_CREATE_TITLE");
        positiveButtonLabel.text = Localization.Get("DIC_CLAN_SETTING_DIALOG_CREATE_SUBMIT_BUTTON");
        // Create mode presets automatic approval; the search toggles are not touched here.
        ApprovalToggle = ApprovalType.Auto;

        Setup(defaultName, defaultMessage, popupList, popupSelect, onClickPositive, onClickNegative);
    }

    /// <summary>
    /// クラン検索ダイアログのセットアップ
    /// </summary>
    public void SetupSearchDialog(
        string name,
        SearchApprovalType approvalType,
        IEnumerable<ulong?> popupList,
        ulong? popupSelect,
        Func<UIDialogClanSetting, bool> onClickPositive,
        Action onClickNegative
    )
    {
        // Search starts with an empty message, while the caller's name prefills the name input.
        var defaultMessage = string.Empty;

        HideGameObjects(hideWhenSearch);
        titleLabel.text = Localization.Get("DIC_CLAN_SETTING_DIALOG_SEARCH_TITLE");
        positiveButtonLabel.text = Localization.Get("DIC_CLAN_SETTING_DIALOG_SEARCH_SUBMIT_BUTTON");
        // Only the three search toggles are set here; the auto and manual approval toggles keep
        // their prefab state.
        SearchApprovalToggle = approvalType;

        Setup(name, defaultMessage, popupList, popupSelect, onClickPositive, onClickNegative);
    }

    /// <summary>
    /// クラン設定ダイアログのセットアップ
    /// </summary>
    public void SetupConfigureDialog(
        string name,
        string message,
        IEnumerable<ulong?> popupList,
        ulong? popupSelect,
        ApprovalType approvalType,
        Func<UIDialogClanSetting, bool> onClickPositive,
        Action onClickNegative
    )
    {
        // Configure hides the same objects as create, and prefills the name, message and approval
        // from the caller's values.
        HideGameObjects(hideWhenCreateOrConfigure);
        titleLabel.text = Localization.Get("DIC_CLAN_SETTING_DIALOG_CONFIGURE_TITLE");
        positiveButtonLabel.text = Localization.Get("DIC_CLAN_SETTING_DIALOG_CONFIGURE_SUBMIT_BUTTON");

        ApprovalToggle = approvalType;

        Setup(name, message, popupList, popupSelect, onClickPositive, onClickNegative);
    }

    /// <summary>
    /// 要求総合力と表示するテキストのデータモデル
    /// </summary>
    private class TotalPowerPopupItem
    {
        /// <summary>
        /// Text is what the popup shows; Data is the power threshold, with null standing for the
        /// entry without a requirement.
        /// </summary>
        public string Text { get; set; }
        public ulong? Data { get; set; }

        public TotalPowerPopupItem(string Text, ulong? Data)
        {
            this.Text = Text;
            this.Data = Data;
        }
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    private void Setup(
        string name,
        string message,
        IEnumerable<ulong?> popupList,
        ulong? popupSelect,
        Func<UIDialogClanSetting, bool> onClickPositive,
        Action onClickNegative
    )
    {
        // Builds the popup entries and the initial selection before the inputs and callbacks are
        // set.
        SetupRequirementTotalPowerPopupList(popupList, popupSelect);

        // Each input is prepared as a single-line field holding the given initial text.
        UserInputFilter.SetupInputForSingleLine(nameInput, name);
        UserInputFilter.SetupInputForSingleLine(messageInput, message);

        // Either callback may be null, because both click handlers check before invoking.
        this.onClickPositive = onClickPositive;
        this.onClickNegative = onClickNegative;

        // The cancel label is the same in all three modes.
        negativeButtonLabel.text = Localization.Get("DIC_CLAN_SETTING_DIALOG_CANCEL_BUTTON");
    }

    /// <summary>
    /// ゲーム オブジェクトを非表示に
    /// </summary>
    /// <param name="objects">非表示対象のオブジェクト</param>
    private void HideGameObjects(IEnumerable<GameObject> objects)
    {
        foreach (var value in objects)
        {
            // Only deactivates the objects; they are not destroyed.
            value.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 削除
    /// </summary>
    public void Delete()
    {
        // Closes the dialog without running either callback, unlike the button handlers.
        DestroyObject(gameObject);
    }

    /*---------------------------------------------------------------------------------------------
	 * OnEvents
	 *--------------------------------------------------------------------------------------------*/
    /// <summary>
    /// キャンセルが押された
    /// </summary>
    public void OnClickNegative()
    {
        if (onClickNegative != null)
        {
            onClickNegative();
        }

        // Destroyed after the callback returns, so the callback can still read the dialog's
        // inputs.
        DestroyObject(gameObject);
    }

    /// <summary>
    /// はいが押された
    /// </summary>
    public void OnClickPositive()
    {
        if (onClickPositive != null)
        {
            // A false return, such as for input the caller rejects, leaves the dialog open so the
            // user can change it; true, or no callback at all, closes it.
            if (!onClickPositive(this))
            {
                return;
            }
        }

        DestroyObject(gameObject);
    }

    /// <summary>
    /// Androidのバックボタンが押された
    /// </summary>
    protected override void OnAndroidBackClick()
    {
        // Back behaves exactly like cancel, including running the negative callback.
        OnClickNegative();
    }

    /// <summary>
    /// ＜要求総合力＞をPopupList用文字列に変換する
    /// </summary>
    /// <param name="totalPower">総合力</param>
    /// <returns>PopupListに表示する文字列</returns>
    private string RequirementTotalPowerToString(ulong? totalPower)
    {
        // e.g. 5000 goes through the FORMAT1 template, while null gives the localized label for
        // all total powers. The same strings serve as entry texts and as the selection value, so
        // both must come from this method.
        if (totalPower.HasValue)
        {
            return Localization.Format("DIC_CLAN_REQUIREMENT_TOTAL_POWER_FORMAT1", totalPower.Value);
        }
        else
        {
            return Localization.Get("DIC_CLAN_SETTING_DIALOG_ALL_TOTAL_POWER");
        }
    }

    /// <summary>
    /// 要求総合力のPopupListをセットアップ
    /// </summary>
    /// <param name="popupList">Popupに設定する総合力のリスト</param>
    /// <param name="popupSelect">Popupで選択されている総合力</param>
    private void SetupRequirementTotalPowerPopupList(IEnumerable<ulong?> popupList, ulong? popupSelect)
    {
        // Hooked before the entries and the value are set, so the handler is already registered
        // when the value is assigned below.
        EventDelegate.Add(requirementTotalPowerPopupList.onChange, OnChangeRequirementTotalPowerPopupList);

        // Lazy projection: the items are created once, as the foreach below enumerates it.
        var popupItemList = popupList.Select(x => new TotalPowerPopupItem(RequirementTotalPowerToString(x), x));

        foreach (var popupItem in popupItemList)
        {
            // Each entry carries its TotalPowerPopupItem as data, which
            // OnChangeRequirementTotalPowerPopupList reads back.
            requirementTotalPowerPopupList.AddItem(popupItem.Text, popupItem);

            // Lifted nullable equality: a null popupSelect matches the null entry, and 1000
            // matches only an entry holding 1000; with duplicate entries, the last match wins.
            if (popupItem.Data == popupSelect)
            {
                currentTotalPowerPopupItem = popupItem;
            }
        }

        // Selection is made by text, using the same conversion as the entries, so it lands on the
        // entry whose label matches popupSelect.
        requirementTotalPowerPopupList.value = RequirementTotalPowerToString(popupSelect);
    }

    /// <summary>
    /// 要求総合力が変更された時の処理
    /// </summary>
    private void OnChangeRequirementTotalPowerPopupList()
    {
        // The cast relies on every entry's data being the TotalPowerPopupItem passed to AddItem
        // above.
        currentTotalPowerPopupItem = (TotalPowerPopupItem)requirementTotalPowerPopupList.data;
    }

    /// <summary>
    /// クラン情報
    /// </summary>
    public class ClanSetting
    {
        /// <summary>
        /// Plain record built by the Setting property; here RequirementTotalPower is non-nullable,
        /// unlike the dialog's property.
        /// </summary>
        public string Name { get; set; }
        public ulong RequirementTotalPower { get; set; }
        public string Message { get; set; }
        public bool IsAutoApproval { get; set; }
    }
}
