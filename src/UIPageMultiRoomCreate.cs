/*
 * The view for room creation: it shows the quest title and room name, holds three target toggles,
 * and forwards button presses to callbacks given in Setup. TargetRoomToggle maps between the
 * toggles and MultiRoomTargetRoomType, and the create button passes on its current value.
 */
using System;
using UnityEngine;

/// <summary>
/// クエスト入場画面のUI
/// </summary>
public class UIPageMultiRoomCreate : MonoBehaviour
{
  /// <summary>クエストタイトル</summary>
  [SerializeField] private UILabel titleLabel;
  /// <summary>マルチ部屋名</summary>
  [SerializeField] private UILabel roomNameLabel;
  /// <summary>全員対象</summary>
  [SerializeField] private UIToggle everyoneToggle;
  /// <summary>フレンド対象</summary>
  [SerializeField] private UIToggle friendOnlyToggle;
  ///<summary>チーム対象</summary>
  [SerializeField] private UIToggle clanMemberOnlyToggle;

  /// <summary>部屋結成ボタン押下処理</summary>
  private Action<MultiRoomTargetRoomType> onCreateRoomButtonClick;
  /// <summary>LINEボタン押下処理</summary>
  private Action onClickLine;
  /// <summary>ルーム名ボタン押下処理</summary>
  private Action onRoomNameButtonClick;

  /// <summary>トグルの切り替え制御</summary>
  private MultiRoomTargetRoomType TargetRoomToggle
  {
    get
    {
      // The read order sets priority: FriendOnly wins over ClanMemberOnly, and with neither on the
      // result is Everyone, even if the everyone toggle is also off.
      if (friendOnlyToggle.value) return MultiRoomTargetRoomType.FriendOnly;
      if (clanMemberOnlyToggle.value) return MultiRoomTargetRoomType.ClanMemberOnly;
      return MultiRoomTargetRoomType.Everyone;
    }
    set
    {
      // Each toggle is set to whether it matches, so exactly one is on for each of the three named
      // values.
      everyoneToggle.value = value == MultiRoomTargetRoomType.Everyone;
      friendOnlyToggle.value = value == MultiRoomTargetRoomType.FriendOnly;
      clanMemberOnlyToggle.value = value == MultiRoomTargetRoomType.ClanMemberOnly;
    }
  }

  /// <summary>UIの設定</summary>
  /// <param name="roomName">ルーム名</param>
  /// <param name="questTitle">クエスト名</param>
  public void Setup(string roomName, string questTitle, MultiRoomTargetRoomType targetRoom, Action<MultiRoomTargetRoomType> onCreateRoomButtonClick, Action onClickLine, Action onRoomNameButtonClick)
  {
    SetRoomName(roomName);
    titleLabel.text = questTitle;
    this.onCreateRoomButtonClick = onCreateRoomButtonClick;
    this.onClickLine = onClickLine;
    this.onRoomNameButtonClick = onRoomNameButtonClick;
    TargetRoomToggle = targetRoom;
  }

  /// <summary>UIの部屋名をセットする</summary>
  /// <param name="roomName">ルーム名</param>
  public void SetRoomName(string roomName)
  {
    roomNameLabel.text = roomName;
  }

  /// <summary>「ルーム名変更」ボタンを押したときの処理</summary>
  public void OnClickRoomNameChange()
  {
    // Each button handler does nothing when no callback was supplied through Setup.
    if (onRoomNameButtonClick != null)
    {
      onRoomNameButtonClick();
    }
  }

  /// <summary>「部屋結成」ボタンを押したときの処理</summary>
  public void OnClickCreateRoom()
  {
    if (onCreateRoomButtonClick != null)
    {
      // The target type is read from the toggles at press time, not from the value given to Setup.
      onCreateRoomButtonClick(TargetRoomToggle);
    }
  }

  /// <summary>「LINE」ボタンを押したときの処理</summary>
  public void OnClickLine()
  {
    if (onClickLine != null)
    {
      onClickLine();
    }
  }
}
