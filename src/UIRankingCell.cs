/*
 * Renders one ranking row. Awake clones charaBaseCell under thumbnailPlaceholder. Setup passes the
 * score to SetupCell, which sets the frame, crown, rank, name and status fields and activates the
 * row. Setup then fills the cloned cell with the leader unit and hooks the press callbacks. Setup
 * depends on Awake having run first, because charaCell stays null until then.
 */
using System;
using UnityEngine;

public class UIRankingCell : MonoBehaviour
{
	private const string BACKGROUND_SELF_SPRITE_NAME = "thumbnail_equipment_frame_blue";

	private const string BACKGROUND_NORMAL_SPRITE_NAME = "thumbnail_equipment_frame_normal";

	private const string BACKGROUND_GOLD_SPRITE_NAME = "thumbnail_equipment_frame_gold";

	[SerializeField]
	private UISprite background;

	[SerializeField]
	private UISprite crown;

	[SerializeField]
	private UISprite rankSprite;

	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private Transform thumbnailPlaceholder;

	[SerializeField]
	private UICharacterCell charaBaseCell;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel statusTitle;

	[SerializeField]
	private UILabel statusLabel;

	private UICharacterCell charaCell;

	private void Awake()
	{
		// Only one copy is made per row. Each later Setup call reuses it when the table recycles
		// the row.
		charaCell = global::U.Instantiate(this.charaBaseCell.gameObject, this.thumbnailPlaceholder).GetComponent<UICharacterCell>();
	}

	public void Setup(string statusTitleStr, RankingInfo.Score score, Action<ulong, Action<ulong, Texture2D>> loadCharaThumbnailTexture, Action<ulong, UICharacterCell> onCharaThumbnailPress)
	{
		this.SetupCell(score, score.Rank, score.Value, score.Profile.name, statusTitleStr);
		this.charaCell.gameObject.SetActive(true);
		UICharacterCell uICharacterCell = this.charaCell;
		ulong character_id = score.Profile.leader_unit.character_id;
		ulong? element = score.Profile.leader_unit.element;
		// The nullable element id is cast to ElementType only when it has a value. A missing
		// element reaches the character cell as null.
		uICharacterCell.Setup(character_id, (element.HasValue ? new ElementType?((ElementType)((int)element.Value)) : null), score.Profile.leader_unit.rarity, loadCharaThumbnailTexture);
		this.charaCell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", new object[]
		{
			score.Profile.leader_unit.level
		}));
		// Only Player profiles get handlers. Click and long press both forward the profile id and
		// the pressed cell to the same callback.
		if (score.ProfileType == RankingInfo.ProfileType.Player)
		{
			this.charaCell.onClick = delegate(UICharacterCell pressedCell)
			{
				onCharaThumbnailPress(score.Profile.id, pressedCell);
			};
			this.charaCell.onLongPress = delegate(UICharacterCell pressedCell)
			{
				onCharaThumbnailPress(score.Profile.id, pressedCell);
			};
		}
	}

	private void SetupCell(RankingInfo.Score score, long rank, long statusValue, string name, string statusTitleStr)
	{
		// The self check comes before the rank check, so your own entry at rank 1 gets the blue
		// frame, not the gold one.
		if (score.IsSelfScore)
		{
			this.background.spriteName = BACKGROUND_SELF_SPRITE_NAME;
		}
		else if (rank == 1L)
		{
			this.background.spriteName = BACKGROUND_GOLD_SPRITE_NAME;
		}
		else
		{
			this.background.spriteName = BACKGROUND_NORMAL_SPRITE_NAME;
		}
		// Any rank of 3 or less, including zero or negative, shows the crown and rank sprites and
		// leaves rankLabel empty. Rank 4 hides both sprites and writes the formatted "4".
		this.crown.gameObject.SetActive(rank <= 3L);
		this.rankSprite.gameObject.SetActive(rank <= 3L);
		if (rank <= 3L)
		{
			this.crown.SetSpriteIfExist(NameHelper.GetRankingCrownSpriteName(rank));
			this.rankSprite.SetSpriteIfExist(NameHelper.GetRankingLabelSpriteName(rank));
		}
		this.statusTitle.text = statusTitleStr;
		this.rankLabel.text = ((rank > 3L) ? Localization.Format("DIC_RANKING_RANK_FORMAT1", new object[]
		{
			rank.ToString()
		}) : string.Empty);
		this.nameLabel.text = name;
		this.statusLabel.text = statusValue.ToString();
		// The row is activated last. The table view hides the cell before calling Setup, so it
		// reappears only once it is filled.
		base.gameObject.SetActive(true);
	}
}
