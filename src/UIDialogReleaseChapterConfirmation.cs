/*
 * Asks the player to confirm spending a key item to unlock a chapter. Setup requests the item
 * thumbnail through the caller's handler and applies it whenever the handler answers. It also
 * fills in the key count, the chapter title and a message that includes the unlock time. OK runs
 * the stored callback and then destroys the dialog; cancel and the Android back key only destroy
 * it.
 */
using UnityEngine;


public class UIDialogReleaseChapterConfirmation : UIDialogBase
{
    // アセットバンドルフォルダからの相対パス
    private const string RES_PATH = "PageQuest/UIDialogReleaseChapterConfirmation";

    // 確認メッセージ
    [SerializeField]
    private UILabel messageLabel;

    // キャンセルボタン
    [SerializeField]
    private UIButton cancelButton;

    // 解放ボタン
    [SerializeField]
    private UIButton okButton;

    // キーアイテムスプライト
    [SerializeField]
    private UITexture keyItemSprite;

    [SerializeField]
    private UILabel keyCountLabel;

    // ミッション名
    [SerializeField]
    private UILabel titleLabel;

    private System.Action onOk;

    public static UIDialogReleaseChapterConfirmation Create(ResMng res)
    {
        var prefab = Resources.Load(RES_PATH);
        GameObject instance = res.CreateDialog(prefab, false);
        return instance.GetComponent<UIDialogReleaseChapterConfirmation>();
    }

    void Awake()
    {
        this.cancelButton.onClick.Add(new EventDelegate(this.OnCloseButtonClick));
        this.okButton.onClick.Add(new EventDelegate(this.OnReleaseButtonClick));
    }

    /// <summary>
    /// ダイアログのセットアップ(キーアイテムアイコンの取得と数値の更新なども内部で行われる)
    /// </summary>
    /// <param name="chapter">開放するミッション情報</param>
    /// <param name="keyItemInventory">開放に使うアイテム</param>
    /// <param name="onOk">解放按下時のコールバック</param>
    /// <param name="loadItemThumbnailHandler">キーアイテムのサムネイルの取得のためのハンドラ</param>
    public void Setup(ChapterInfo chapter, ItemInventory keyItemInventory, System.Action onOk, System.Action<ulong, System.Action<ulong, Texture2D>> loadItemThumbnailHandler)
    {
        // The handler gets the item id and a callback. The texture is set whenever that callback
        // runs, and the item id it passes back is ignored.
        loadItemThumbnailHandler(keyItemInventory.ItemId(), (itemId, texture) =>
        {
            this.keyItemSprite.mainTexture = texture;
        });

        this.keyCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", keyItemInventory.Count());

        // The inventory's Value is treated as a number of seconds and turned into hours or minutes
        // text.
        string unlockTime = UnlockTimeStringFromSecond(keyItemInventory.Value);

        this.titleLabel.text = chapter.Title;
        this.messageLabel.text = Localization.Format(
                "DIC_QUEST_EVENT_UNLOCK_CONFIRMATION_DIALOG_MESSAGE_FORMAT3",
                keyItemInventory.Name, chapter.Title, unlockTime);

        // Stored for OnReleaseButtonClick, which calls it without a null check, so Setup must run
        // before OK can be pressed.
        this.onOk = onOk;
    }

    private string UnlockTimeStringFromSecond(ulong second)
    {
        // Uses integer division. 7200 gives 2 hours and 5400 gives 1 hour, because the remainder
        // is dropped. 1800 gives 30 minutes, and anything under 60 gives 0 minutes.
        return second >= 60 * 60 ?
            Localization.Format("DIC_QUEST_EVENT_UNLOCK_TIME_HOURS_FORMAT1", second / (60 * 60)) :
            Localization.Format("DIC_QUEST_EVENT_UNLOCK_TIME_MINUTES_FORMAT1", second / 60);
    }

    void OnCloseButtonClick()
    {
        GameObject.Destroy(this.gameObject);
    }

    void OnReleaseButtonClick()
    {
        // The callback runs before the dialog is destroyed.
        this.onOk();
        GameObject.Destroy(this.gameObject);
    }

    protected override void OnAndroidBackClick()
    {
        OnCloseButtonClick();
    }
}
