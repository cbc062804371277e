/*
 * Shows a dialog that lists one quest's clear conditions. Create loads the prefab and builds the
 * dialog through ResMng. Setup then writes the title and the cleared/total count, and fills the
 * table. SetupIncentiveTable always clones six cells from the serialized template. It gives
 * required conditions to the first slots and optional ones to the slots after them. Cells that get
 * no condition stay without info, so their Start hides everything but the empty background.
 * Closing by button or by the Android back key destroys the dialog's GameObject.
 */
using UnityEngine;


public class UIDialogQuestIncentive : UIDialogBase
{
    // アセットバンドルフォルダからの相対パス
    private const string RES_PATH = "PageQuest/UIDialogQuestIncentive";

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UIButton closeButton;

    [SerializeField]
    private UITable incentiveTable;

    // コンディションのセルのプレハブ
    [SerializeField]
    private UIDialogQuestIncentiveCell incentiveCell;

    [SerializeField]
    private UILabel incentiveCountStatusLabel;

    // 表示するコンディションのリスト
    private System.Collections.Generic.List<UIDialogQuestIncentiveCell> incentives = new System.Collections.Generic.List<UIDialogQuestIncentiveCell>();

    /// <summary>
    /// Loads the prefab from RES_PATH and lets ResMng build the dialog; the caller must then call
    /// Setup on the returned component.
    /// </summary>
    public static UIDialogQuestIncentive Create(ResMng res)
    {
        var prefab = Resources.Load(RES_PATH);
        GameObject instance = res.CreateDialog(prefab, false);
        return instance.GetComponent<UIDialogQuestIncentive>();
    }

    void Awake()
    {
        // Registered once in Awake, so the close button works before and after Setup.
        this.closeButton.onClick.Add(new EventDelegate(this.OnCloseButtonClick));
    }

    /// <summary>
    /// クリア条件表示ダイアログのセットアップ(クリア条件のセル生成も行われる)
    /// </summary>
    /// <param name="info">表示したいクリア条件情報</param>
    public void Setup(QuestInfo info)
    {
        this.titleLabel.text = info.title;

        // Both arrays count toward the total: for example, 3 required and 2 optional conditions
        // give 5, which the status label shows beside the cleared count.
        int conditionCount = info.incentiveInfos.Length + info.optionalIncentiveInfos.Length;
        int clearedConditionCount = info.ClearedIncentiveConditionCount;
        
        this.incentiveCountStatusLabel.text = Localization.Format(
                "DIC_QUEST_INCENTIVE_STATUS_TITLE_FORMAT2",
                clearedConditionCount, conditionCount);

        SetupIncentiveTable(info);
    }

    public void Close()
    {
        GameObject.Destroy(this.gameObject);
    }

    protected override void OnAndroidBackClick()
    {
        this.OnCloseButtonClick();
    }

    void OnCloseButtonClick()
    {
        Close();
    }
    
    /// <summary>
    /// テーブルのセットアップ
    /// </summary>
    /// <param name="info">コンディション情報</param>
    private void SetupIncentiveTable(QuestInfo info)
    {
        // 最大６セルの生成
        for (int i = 0; i < 6; i++)
        {
            // The slot count is fixed at six, and the loops below index into these slots, so
            // required plus optional conditions must total at most six.
            UIDialogQuestIncentiveCell cell = U.Instantiate(this.incentiveCell.gameObject, this.incentiveTable.transform).GetComponent<UIDialogQuestIncentiveCell>();
            this.incentives.Add(cell);
        }

        for (int i = 0; i < info.incentiveInfos.Length; i++)
        {
            this.incentives[i].Setup(info.incentiveInfos[i]);
        }

        for (int i = 0; i < info.optionalIncentiveInfos.Length; i++)
        {
            // Optional conditions start right after the required ones: with 2 required conditions,
            // optional condition 0 goes to slot 2 and optional condition 1 to slot 3.
            this.incentives[info.incentiveInfos.Length+i].Setup(info.optionalIncentiveInfos[i]);
        }

        // The template is hidden only after cloning, so the six clones keep the template's active
        // state while the template itself stays out of the list.
        this.incentiveCell.gameObject.SetActive(false);

        // Asks the UITable to lay out its new children on its next update.
        this.incentiveTable.repositionNow = true;
    }
}


/// <summary>
/// クリア条件のセル
/// </summary>
public class UIDialogQuestIncentiveCell : MonoBehaviour
{
    [SerializeField]
    private UISprite activeBG;
    [SerializeField]
    private UISprite emptyBG;
    [SerializeField]
    private UISprite star;
    [SerializeField]
    private UISprite starBG;
    [SerializeField]
    private UISprite coin;
    [SerializeField]
    private UILabel label;

    /// <summary>
    /// Stays null until Setup is called. Start reads it, so Setup must run before Start; this holds
    /// because the dialog calls Setup in the same step that instantiates the cell.
    /// </summary>
    private QuestIncentiveInfo incentiveInfo;

    private void Start()
    {
        // A slot with no condition shows only its empty background.
        if (this.incentiveInfo == null)
        {
            this.activeBG.gameObject.SetActive(false);
            this.star.gameObject.SetActive(false);
            this.starBG.gameObject.SetActive(false);
            this.coin.gameObject.SetActive(false);
            this.label.gameObject.SetActive(false);
        }
        else
        {
            // For a condition that has not been achieved, the star and coin are hidden, while the
            // star background and the label stay visible.
            if (!this.incentiveInfo.IsGot)
            {
                this.star.gameObject.SetActive(false);
                this.coin.gameObject.SetActive(false);
            }
            this.label.text = this.incentiveInfo.ConditionText;
        }
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="info">表示するクリア条件情報</param>
    public void Setup(QuestIncentiveInfo info)
    {
        this.incentiveInfo = info;
    }
}
