/*
 * One cell in the quest list. Setup stores the quest info and three callbacks. It sets the button
 * background from the quest type and fills in the title, the join condition text, the badges and
 * the stamp button. DisplayQuestIncentive then hides the incentive area for ScenarioOnly quests.
 * For other quests, it shows the complete or not-complete box and a cleared/total count. Each
 * click handler passes the stored quest's id or info to its callback.
 */
using System;
using UnityEngine;


public class UIPageQuestListCell : MonoBehaviour
{
    // BGボタン
    [SerializeField]
    private UIButton bg;

    // タイトル名
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UISprite boxCompleteSprite;

    [SerializeField]
    private UISprite boxNotCompleteSprite;

    // クエストクリア条件表示エリア
    [SerializeField]
    private GameObject questIncentiveObject;

    // クリア条件表示画像(旧)
    [SerializeField]
    private UISprite starClearSprite;

    [SerializeField]
    private UILabel incentiveCountLabel;

    [SerializeField]
    private UISprite progressNewSprite;

    [SerializeField]
    private UISprite progressClearedSprite;

    // スタンプボタン
    [SerializeField]
    private UIButton stampButton;

    // クエスト開始条件
    [SerializeField]
    private UILabel conditionText;

    // 表示しているクエスト情報
    private QuestInfo info;

    // UIDでクエストが選択された時の動作（コールバック
    private Action<ulong> onQuestSelect;

    // スタンプボタンが押された時の動作（コールバック）
    private Action<ulong> onStampButtonPress;

    // クエストクリア条件の「？」ボタンが押された時の動作（コールバック）
    private Action<QuestInfo> onQuestIncentiveButtonPress;

    //  クエスト情報、コールバック、クエストが停止されてる時のテキストを設定して、個々のセルのエリアに反映させます
    public virtual void Setup(QuestInfo info,
            Action<ulong> onQuestSelect,
            Action<ulong> onStampButtonPress,
            Action<QuestInfo> onQuestIncentiveButtonPress)
    {
        this.info = info;
        this.onQuestSelect = onQuestSelect;
        this.onStampButtonPress = onStampButtonPress;
        this.onQuestIncentiveButtonPress = onQuestIncentiveButtonPress;

        string bgName = NameHelper.GetQuestListCellBgName(info.questType);
        // The same sprite name goes to all three states, so the button's look does not change on
        // hover or press.
        this.bg.normalSprite = bgName;
        this.bg.hoverSprite = bgName;
        this.bg.pressedSprite = bgName;

        this.titleLabel.text = info.title;

        this.conditionText.text = info.joinConditionText;

        this.progressNewSprite.gameObject.SetActive(info.isNew);
        // The cleared badge shows only for quests that are not new.
        this.progressClearedSprite.gameObject.SetActive(info.isNew == false && info.isClear == true);

        this.stampButton.gameObject.SetActive(info.hasStamp);

        DisplayQuestIncentive(info);

    }
    //  セルがクリックされた時の反応
    private void OnClick()
    {
        // Called without a null check, so Setup must run before a click.
        onQuestSelect(info.id);
    }

    // スタンプボタンを押した時のコールバック
    public void OnStampButtonClick()
    {
        this.onStampButtonPress(this.info.id);
    }

    // クエストクリア条件の「？」ボタンが押された時のコールバック
    public void OnIncentiveButtonClick()
    {
        this.onQuestIncentiveButtonPress(this.info); 
    }

    /// <summary>
    /// クエストクリア条件エリアの描画
    /// </summary>
    /// <param name="info">表示するクエスト情報</param>
    private void DisplayQuestIncentive(QuestInfo info)
    {
        // ScenarioOnly quests hide the whole incentive area and return early, leaving the box and
        // count untouched.
        bool isMission = (info.questType == Quests.QuestType.ScenarioOnly);
        if (isMission == true)
        {
            this.questIncentiveObject.SetActive(false);
            return;
        }

        bool isCleard = info.isComplete;
        this.boxCompleteSprite.gameObject.SetActive(isCleard);
        this.boxNotCompleteSprite.gameObject.SetActive(!isCleard);

        int conditionCount = info.incentiveInfos.Length + info.optionalIncentiveInfos.Length;
        int clearedCondtionCount = info.ClearedIncentiveConditionCount;
        // This branch only hides the sprite; with a nonzero count, the sprite keeps whatever
        // active state it already had.
        if (clearedCondtionCount == 0)
        {
            this.starClearSprite.gameObject.SetActive(false);
        }
        // Uses plain string.Format rather than Localization: 2 cleared out of 5 shows as "2/5".
        this.incentiveCountLabel.text = string.Format("{0}/{1}", clearedCondtionCount, conditionCount);
    }
}
