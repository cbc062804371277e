/*
 * Shows one stamp reward in a list. Setup picks the reward kind from the runtime type of the
 * present and shows the matching thumbnail widget. It then fills either an index label with clear
 * mark and selection state, or a plain amount label. Character and equipment thumbnails are cloned
 * from serialized templates on first use and reused on later Setup calls, while item and chat
 * stamp textures arrive later through loader callbacks. Selection comes from a click or, once,
 * automatically for the next stamp, and both paths report to the onClick callback given in the
 * Setting.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIStampIncentiveCell : MonoBehaviour, ICellSetup<UIStampIncentiveCell.Setting>
{
	private StampIncentiveInfo stampIncentiveInfo = null;

	[SerializeField] private Transform thumbnailPlaceholder = null;
	[SerializeField] private UISprite iconSprite = null;
	[SerializeField] private UICharacterCell charaBaseCell = null;
	[SerializeField] private UIEquipmentCell equipBaseCell = null;
	[SerializeField] private UICommonItemCell itemCell = null;
	[SerializeField] private UILabel indexLabel = null;
	[SerializeField] private UILabel countLabel = null;
	[SerializeField] private UISprite outlineSprite = null;
	[SerializeField] private UISprite indexBadge = null;
	[SerializeField] private UISprite clearMark = null;
	[SerializeField] private GameObject stampAnimation = null;

	private UIEquipmentCell equipCell = null;
	private UICharacterCell charaCell = null;

	/// <summary>
	/// Looked up with GetComponent on each access rather than cached.
	/// </summary>
	public UIDragScrollView uiDragScrollView
	{
		get
		{
			return this.GetComponent<UIDragScrollView>();
		}
	}

	/// <summary>
	/// セルがクリックされた時に呼び出すコールバック.
	/// </summary>
	public Action<UIStampIncentiveCell> onClick;
	
	/// <summary>
	/// The selection outline starts hidden; SetSelected shows it again.
	/// </summary>
	void Awake()
	{
		if (this.outlineSprite != null)
		{
			this.outlineSprite.gameObject.SetActive(false);
		}
	}

	public StampIncentiveInfo IncentiveInfo{get;set;}

	public void Setup(UIStampIncentiveCell.Setting setting)
	{
		// A null setting or null info hides the cell and returns before any field is touched.
		if (setting == null || setting.Info == null)
		{
			this.gameObject.SetActive(false);
			return;
		}
		this.gameObject.SetActive(true);

		this.onClick = setting.OnCellClick;

		this.IncentiveInfo = setting.Info;

		var thumbnailLoader = setting.PresentThumbnailTexturesLoader;

		// The chain below takes the first non-null cast in this order; a present of none of these
		// types throws ArgumentException.
		var presentAsCharacter = this.IncentiveInfo.Present as CharacterPresentInfo;
		var presentAsEquipment = this.IncentiveInfo.Present as EquipmentPresentInfo;
		var presentAsItem = this.IncentiveInfo.Present as ItemPresentInfo;
		var presentAsEtc = this.IncentiveInfo.Present as EtcPresentInfo;
		var presentAsChatStamp = this.IncentiveInfo.Present as ChatStampPresentInfo;

		if (presentAsCharacter != null)
		{
			SetActiveThumbnail(ThumbnailType.characterThumbnail);
			// The clone's collider is disabled, so the thumbnail itself takes no touches.
			this.charaCell.Setup(presentAsCharacter.Character.Id(), presentAsCharacter.ElementType, presentAsCharacter.Rarity, thumbnailLoader.LoadCharacterThumbnailTexture);
			this.charaCell.gameObject.collider.enabled = false;
		}
		else if (presentAsEquipment != null)
		{
			SetActiveThumbnail(ThumbnailType.equipmentThumbnail);
			this.equipCell.SetupNormalCell(presentAsEquipment.Equipment.Id(), presentAsEquipment.Equipment.Rarity(), presentAsEquipment.Equipment.GetElementType(), thumbnailLoader.LoadEquipmentThumbnailTexture);
			this.equipCell.gameObject.collider.enabled = false;
		}
		else if (presentAsItem != null)
		{
			SetActiveThumbnail(ThumbnailType.itemThumbnail);
			// The texture arrives later in a callback; Unity's overloaded null test on itemCell
			// skips the update if that cell has been destroyed by then.
			thumbnailLoader.LoadItemThumbnailTexture(presentAsItem.Item.Id(), delegate(ulong itemId, Texture2D texture) {
				if( this.itemCell )
				{
					this.itemCell.Setup(texture);					
				}
			});
		}
		else if (presentAsEtc != null)
		{
			SetActiveThumbnail(ThumbnailType.etcThumbnail);
			this.iconSprite.spriteName = presentAsEtc.IconSpriteName;
		}
		else if (presentAsChatStamp != null)
		{
			// Chat stamps reuse the item thumbnail slot; only the loader call differs.
			SetActiveThumbnail(ThumbnailType.itemThumbnail);
			thumbnailLoader.LoadChatStampThumbnailTexture(presentAsChatStamp.StampCategory.Id(), delegate (ulong chatStampCategoryId, Texture2D texture) {
				if (this.itemCell)
				{
					this.itemCell.Setup(texture);
				}
			});
		}
		else
		{
			throw new ArgumentException("想定外の StampIncentiveInfo が来た!");
		}

		// Cells with an index label show the stamp number, clear mark and selection state; cells
		// without one show only the present amount in the else branch.
		if (this.indexLabel != null)
		{
			this.indexLabel.text = this.IncentiveInfo.Count.ToString();
			this.clearMark.gameObject.SetActive(this.IncentiveInfo.IsCleared);

			if (this.IncentiveInfo.IsPostBattle)
			{
				// 報酬獲得後にスタンプを除外しているので、整合性のため調べモードでもタッチさせない
				this.gameObject.collider.enabled = false;
			}

			// wasInitialSelected limits the automatic selection to once per component instance, so
			// a later Setup with the same next stamp goes to SetSelected instead.
			if (this.IncentiveInfo.IsNext && !this.IncentiveInfo.IsSelected && !wasInitialSelected)
			{
				// 次に引き継ぐべきスタンプが未選択なら、選択状態にする
				SetInitialSelected();
			}
			else
			{
				// それ以外は、後工程に任せる
				SetSelected(this.IncentiveInfo.IsSelected);
			}
		}
		else
		{
			// 個数表記 "×99" みたいな
			this.countLabel.text = Localization.Format("DIC_COUNT_FORMAT1", this.IncentiveInfo.Present.Amount.ToString());
		}
	}

	/// <summary>
	/// Runs on a click message and from SetInitialSelected; stamps already selected or post-battle
	/// ignore it. onClick is invoked without a null check, so Setup must have supplied a callback
	/// before any click.
	/// </summary>
	void OnClick()
	{
		if (!this.IncentiveInfo.IsSelected && !this.IncentiveInfo.IsPostBattle)
		{
			this.SetSelected(true);
			this.onClick(this);
		}		
	}

	/// <summary>
	/// Only the visuals change: the outline toggles and the badge swaps between its selected and
	/// default sprite names.
	/// </summary>
	public void SetSelected(bool selected)
	{
		this.outlineSprite.gameObject.SetActive(selected);
		this.indexBadge.SetSpriteIfExist(selected ? "stamp_badge_select" : "stamp_badge_default");
	}

	bool wasInitialSelected = false;
	void SetInitialSelected()
	{
		wasInitialSelected = true;
		// 次に引き継ぐべきものは初期選択状態に
		OnClick();
	}

	/// <summary>
	/// onFinish runs half a second after the call, at the moment the animation object is switched
	/// on, not when its animation ends.
	/// </summary>
	public void ShowStampAnimation(Action onFinish)
	{
		StartCoroutine(_ShowStampAnimation(onFinish));
	}

	private IEnumerator _ShowStampAnimation(Action onFinish)
	{
		yield return new WaitForSeconds(0.5f);
		this.stampAnimation.SetActive(true);
		onFinish();
	}

	/// <summary>
	/// Exactly one of the four widgets stays active for the given type. Both clones are created
	/// here even for item or etc rewards, so both templates and the placeholder must be assigned.
	/// </summary>
	private void SetActiveThumbnail(ThumbnailType celltype)
	{
		// 同じサムネイルのインスタンスを使いまわす場合は、
		// インスタンスを生成していないなら生成しておき、ロードするサムネイルに応じてどちらか一つをアクティブにする
		this.charaCell = this.charaCell ?? U.Instantiate(this.charaBaseCell.gameObject, this.thumbnailPlaceholder).GetComponent<UICharacterCell>();
		this.charaCell.gameObject.SetActive(ThumbnailType.characterThumbnail == celltype);

		this.equipCell = this.equipCell ?? U.Instantiate(this.equipBaseCell.gameObject, this.thumbnailPlaceholder).GetComponent<UIEquipmentCell>();
		this.equipCell.gameObject.SetActive(ThumbnailType.equipmentThumbnail == celltype);

		// こちらは削除した際にリソース破棄の予約をしているので、インスタンスを使いまわさない
		this.itemCell.gameObject.SetActive(ThumbnailType.itemThumbnail == celltype);

		this.iconSprite.gameObject.SetActive(ThumbnailType.etcThumbnail == celltype);
	}

	/// <summary>
	/// Immutable inputs for one Setup call: the reward data, the click callback and the loader used
	/// for thumbnail textures.
	/// </summary>
	public class Setting
	{
		public Setting(StampIncentiveInfo info, Action<UIStampIncentiveCell> onCellClick, PresentThumbnailTexturesLoader presentThumbnailTexturesLoader)
		{
			this.Info = info;
			this.OnCellClick = onCellClick;
			this.PresentThumbnailTexturesLoader = presentThumbnailTexturesLoader;
		}

		public StampIncentiveInfo Info { get; private set; }
		public Action<UIStampIncentiveCell> OnCellClick { get; private set; }
		public PresentThumbnailTexturesLoader PresentThumbnailTexturesLoader { get; private set; }
	}
}
