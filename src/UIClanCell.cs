/*
 * Shows one clan in a list: its name, the localized power requirement, member count against
 * capacity, approval mode and message, plus the owner's thumbnail labeled with the owner's level.
 * Awake clones the character cell template into the placeholder once and hides the row. Setup
 * fills the row and shows it, and OnClick forwards to the handler given to Setup.
 */
using System;
using UnityEngine;

public class UIClanCell : MonoBehaviour
{
	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel requirementTotalPowerLabel;

	[SerializeField]
	private UILabel memberCountLabel;

	[SerializeField]
	private UILabel approvalTypeLabel;

	[SerializeField]
	private UILabel messageLabel;

	[SerializeField]
	private Transform thumbnailPlaceholder;

	[SerializeField]
	private UICharacterCell charaBaseCell;

	private Action onCellClick;

	private UICharacterCell charaCell;

	private void Awake()
	{
		charaCell = U.Instantiate(charaBaseCell.gameObject, thumbnailPlaceholder).GetComponent<UICharacterCell>();
		gameObject.SetActive(false);
	}

	public void Setup(
		ClanModel.Clan clan,
		Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler,
		Action onCellClick)
	{
		this.onCellClick = onCellClick;

		nameLabel.text = clan.Name;
		requirementTotalPowerLabel.text = Localization.Format("DIC_CLAN_CELL_REQUIREMENT_TOTAL_POWER_FORMAT1", clan.RequirementTotalPower);
		memberCountLabel.text = Localization.Format("DIC_CLAN_CELL_MEMBER_COUNT_FORMAT2", clan.MemberCount, clan.Capacity);
		approvalTypeLabel.text = clan.IsAutoApproval ? Localization.Get("DIC_CLAN_CELL_AUTO_APPROVAL") : Localization.Get("DIC_CLAN_CELL_MANUAL_APPROVAL");
		messageLabel.text = clan.Message;

		charaCell.gameObject.SetActive(true);
		// Uses the raw-id Setup, so this cell has no PlayerUnit. ShowLabel then replaces the stars
		// with the level text.
		charaCell.Setup(clan.OwnerCharacterId, clan.OwnerElementType, clan.OwnerRarity, charaThumbnailLoadHandler);
		charaCell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", clan.OwnerLevel));

		gameObject.SetActive(true);
	}

	public void OnClick()
	{
		if (onCellClick != null)
		{
			onCellClick();
		}
	}
}
