/*
 * Fills one party slot. Both setup methods clone the hidden character-cell template under the
 * placeholder, activate it, wire its long-press callback, and set the level label, the total power
 * label and the slot title. Setup takes all of these from a unit's info and computes power through
 * StatusUtility. SetupPartner instead reads values already stored in PartySelectInfo and uses a
 * fixed partner title. Each call adds a new character cell under the placeholder.
 */
using System;
using UnityEngine;

/// <summary>
/// パーティ選択：キャラクターサムネイル.
/// </summary>
public class UIPartySelectThumbnail : MonoBehaviour
{
	/// <summary>
	/// リーダーラベル.
	/// </summary>
	[SerializeField]
	private UILabel leaderLabel;

	/// <summary>
	/// トータルパワーラベル.
	/// </summary>
	[SerializeField]
	private UILabel totalPowerLabel;

	/// <summary>
	/// キャラクターサムネイル（サムネイルベース）.
	/// </summary>
	[SerializeField]
	private UICharacterCell charaThumbnailBaseCell;

	/// <summary>
	/// キャラクターサムネイル（プレースホルダー）.
	/// </summary>
	[SerializeField]
	private Transform charaCellPlaceholder;

	/// <summary>
	/// Setup the specified unitInfo, leaderLabelText and onCharaThumbnailPress.
	/// </summary>
	/// <param name="unitInfo">Unit info.</param>
	/// <param name="leaderLabelText">Leader label text.</param>
	/// <param name="onCharaThumbnailPress">On chara thumbnail press.</param>
	public void Setup(UnitInfo unitInfo, string leaderLabelText, Action<UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler)
	{
		// The clone is parented to the placeholder, so its position comes from the prefab layout.
		UICharacterCell charaCell = U.Instantiate (this.charaThumbnailBaseCell.gameObject, this.charaCellPlaceholder).GetComponent<UICharacterCell> ();
		charaCell.gameObject.SetActive (true);
		charaCell.Setup (unitInfo, charaThumbnailLoadHandler);
		charaCell.onLongPress = onCharaThumbnailPress;
		// The level is read from the unit itself and formatted through a one-argument localization
		// string.
		charaCell.ShowLabel (Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", unitInfo.unit.Level()));
		// Total power is derived from the whole unit info rather than read from a stored field.
		this.totalPowerLabel.text = StatusUtility.GetTotalPower (unitInfo).ToString ();
		this.leaderLabel.text = leaderLabelText;
	}

	public void SetupPartner(PartySelectInfo partySelectInfo, Action<UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler)
	{
		UICharacterCell charaCell = U.Instantiate (this.charaThumbnailBaseCell.gameObject, this.charaCellPlaceholder).GetComponent<UICharacterCell> ();
		charaCell.gameObject.SetActive (true);
		// Partner slots have no unit info, so the cell is built from the character id, element
		// type and rarity.
		charaCell.Setup (partySelectInfo.partnerCharacterId, partySelectInfo.partnerElementType, partySelectInfo.partnerRarity, charaThumbnailLoadHandler);
		charaCell.onLongPress = onCharaThumbnailPress;
		charaCell.ShowLabel (Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", partySelectInfo.partnerLeaderUnitLevel));
		// Power is taken as stored rather than recomputed, because only the partner's summary
		// values are available.
		this.totalPowerLabel.text = partySelectInfo.partnerTotalPower.ToString ();
		this.leaderLabel.text = Localization.Get ("DIC_PARTY_PARTNER");
	}
}
