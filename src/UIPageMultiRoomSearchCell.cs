/*
 * Fills one room row from a MultiRoomSearchInfo: it sets the text labels and clones a leader
 * character icon into the thumbnail slot. A long press on that icon reports the room owner's
 * player id.
 */
using System;
using UnityEngine;

public class UIPageMultiRoomSearchCell : MonoBehaviour
{
	[SerializeField]
	private UILabel ownerPlayerName;
	[SerializeField]
	private UILabel roomTitleLabel;
	[SerializeField]
	private UILabel targetLabel;
	[SerializeField]
	private UILabel rankLabel;
	[SerializeField]
	private Transform thumbnailPlaceholder;
    [SerializeField]
    private UICharacterCell charaBaseCell;
    [SerializeField]
    private UILabel roomNameLabel;


    private MultiRoomSearchInfo roomInfo;

	Action<MultiRoomSearchInfo> onClickAction;

	public void SetUp(MultiRoomSearchInfo roomInfo, Action<MultiRoomSearchInfo> onClickAction, Action<ulong, UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> loadThumbnailHandler)
	{
		this.roomInfo = roomInfo;
		this.onClickAction = onClickAction;

		this.ownerPlayerName.text = roomInfo.playerName;
		this.roomTitleLabel.text = roomInfo.QuestName;
	    // Rank and level text come from localized format strings filled in with the number.
	    this.rankLabel.text = Localization.Format("DIC_COMMON_STATUS_RANK_FORMAT1", roomInfo.rank);
	    this.targetLabel.text = roomInfo.roomTarget.ToDisplayString();
        this.roomNameLabel.text = roomInfo.roomTitle;

        // Each SetUp call clones a new icon under the placeholder.
        UICharacterCell icon = U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
		icon.Setup(roomInfo.leaderCharacterId, roomInfo.elementType, roomInfo.rarity, loadThumbnailHandler);
		icon.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", roomInfo.leaderUnitLevel));
		// The lambda captures this row's roomInfo, so the press reports this row's owner.
		icon.onLongPress = (pressedCell) => onCharaThumbnailPress(roomInfo.playerId, pressedCell);
    }

    private void OnClick()
	{
        // SetUp must have run first; until then onClickAction is null and this call throws.
        this.onClickAction(this.roomInfo);
	}
}
