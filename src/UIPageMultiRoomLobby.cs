/*
 * Shows a multiplayer room lobby and turns button presses and quest picks into the callbacks that
 * Setup stores; Awake wires the buttons and the popup once. Setup fills the quest popup with quest
 * names and IDs. SetRoom shows the titles and shows either the owner's controls or a member's.
 * SetMembers writes every member into one label, and SetReady relabels the ready button.
 * isSettingQuests keeps popup changes made by code from reaching the quest-change callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// マルチルームロビーのUI: 部屋名, クエスト名, メンバー一覧(準備状態つき), 準備・出発・クエスト変更・部屋名変更のボタン
/// </summary>
public class UIPageMultiRoomLobby : MonoBehaviour
{
  /// <summary>部屋名</summary>
  [SerializeField] private UILabel roomTitleLabel;
  /// <summary>クエスト名</summary>
  [SerializeField] private UILabel questTitleLabel;
  /// <summary>メンバー一覧 (1人1行)</summary>
  [SerializeField] private UILabel membersLabel;
  /// <summary>準備ボタン (部屋主以外)</summary>
  [SerializeField] private UIButton readyButton;
  /// <summary>
  /// The ready button's text, which SetReady switches between ready and cancel.
  /// </summary>
  [SerializeField] private UILabel readyButtonLabel;
  /// <summary>出発ボタン (部屋主のみ)</summary>
  [SerializeField] private UIButton startButton;
  /// <summary>部屋名変更ボタン (部屋主のみ)</summary>
  [SerializeField] private UIButton roomTitleButton;
  /// <summary>クエスト選択 (部屋主のみ)</summary>
  [SerializeField] private UIPopupList questPopupList;

  private Action onReadyClick;
  private Action onStartClick;
  private Action onRoomTitleClick;
  private Action<ulong> onQuestChange;
  /// <summary>
  /// True only while this class changes the popup itself, so OnChangeQuest reports only the user's
  /// own picks.
  /// </summary>
  private bool isSettingQuests;

  void Awake()
  {
    EventDelegate.Add(readyButton.onClick, OnClickReady);
    EventDelegate.Add(startButton.onClick, OnClickStart);
    EventDelegate.Add(roomTitleButton.onClick, OnClickRoomTitle);
    EventDelegate.Add(questPopupList.onChange, OnChangeQuest);
  }

  /// <summary>UIの設定</summary>
  /// <param name="quests">部屋主が選べるクエスト (id, 名前)</param>
  public void Setup(IEnumerable<KeyValuePair<ulong, string>> quests, Action onReadyClick, Action onStartClick, Action onRoomTitleClick, Action<ulong> onQuestChange)
  {
    this.onReadyClick = onReadyClick;
    this.onStartClick = onStartClick;
    this.onRoomTitleClick = onRoomTitleClick;
    this.onQuestChange = onQuestChange;

    // Clearing the popup and adding items may raise onChange; the flag keeps those events from
    // reaching onQuestChange.
    isSettingQuests = true;
    questPopupList.Clear();
    foreach (var quest in quests)
    {
      // Each item shows the quest name and carries the quest ID as its data, which OnChangeQuest
      // casts back to ulong.
      questPopupList.AddItem(quest.Value, quest.Key);
    }
    isSettingQuests = false;
  }

  /// <summary>部屋の情報をセットする</summary>
  public void SetRoom(string roomTitle, string questTitle, bool isOwner)
  {
    roomTitleLabel.text = roomTitle;
    questTitleLabel.text = questTitle;
    isSettingQuests = true;
    // The popup is selected by its shown name, not by ID, so this selects a quest only when
    // questTitle equals a name passed to Setup.
    questPopupList.value = questTitle;
    isSettingQuests = false;

    // The owner and the other members see separate controls: only non-owners get the ready button,
    // and only the owner gets start, rename and quest choice.
    readyButton.gameObject.SetActive(!isOwner);
    startButton.gameObject.SetActive(isOwner);
    roomTitleButton.gameObject.SetActive(isOwner);
    questPopupList.gameObject.SetActive(isOwner);
  }

  /// <summary>メンバー一覧をセットする</summary>
  public void SetMembers(IEnumerable<MultiRoomLobbyInfo> members, Func<ulong, bool> isReady)
  {
    var text = new StringBuilder();
    foreach (var member in members)
    {
      var player = member.friendBody.player;
      // Each line reads: the formatted rank, the name, the leader tag if the member is the leader,
      // then ready or not ready, taken from isReady with the player's ID.
      text.Append(Localization.Format("DIC_COMMON_STATUS_RANK_FORMAT1", player.rank)).Append(' ').Append(player.name);
      if (member.isLeader)
      {
        text.Append(' ').Append(Localization.Get("DIC_MULTI_LOBBY_LEADER"));
      }
      text.Append(' ').Append(Localization.Get(isReady(player.id) ? "DIC_MULTI_LOBBY_READY" : "DIC_MULTI_LOBBY_NOT_READY"));
      text.Append('\n');
    }
    // The trailing newline is trimmed so the label has no empty last line; with no members the
    // label is empty.
    membersLabel.text = text.ToString().TrimEnd('\n');
  }

  /// <summary>自分の準備状態をボタンに出す</summary>
  public void SetReady(bool isReady)
  {
    // While the player is ready, the button offers to cancel.
    readyButtonLabel.text = Localization.Get(isReady ? "DIC_MULTI_LOBBY_BUTTON_CANCEL_READY" : "DIC_MULTI_LOBBY_BUTTON_READY");
  }

  /// <summary>「準備」ボタンを押したときの処理</summary>
  public void OnClickReady()
  {
    if (onReadyClick != null)
    {
      onReadyClick();
    }
  }

  /// <summary>「出発」ボタンを押したときの処理</summary>
  public void OnClickStart()
  {
    if (onStartClick != null)
    {
      onStartClick();
    }
  }

  /// <summary>「部屋名変更」ボタンを押したときの処理</summary>
  public void OnClickRoomTitle()
  {
    if (onRoomTitleClick != null)
    {
      onRoomTitleClick();
    }
  }

  /// <summary>クエストを選び直したときの処理</summary>
  public void OnChangeQuest()
  {
    // Nothing is reported during code-made changes, when no handler is set, or when the chosen
    // item has no ID attached.
    if (isSettingQuests || onQuestChange == null || questPopupList.data == null)
    {
      return;
    }
    onQuestChange((ulong)questPopupList.data);
  }
}
