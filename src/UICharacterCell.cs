/*
 * A character thumbnail cell. It shows the element icon, a rarity frame, rarity stars or a text
 * label, a gray mask, a check badge and an owner icon. It forwards click, long-press and drag-drop
 * events to handlers. Setup(Setting) fills it from a UnitInfo when one is present, and otherwise
 * from a raw character id, element and rarity. Thumbnails come through a loader supplied by the
 * caller; its callback may run later, and it is ignored if the cell was destroyed or given another
 * character in the meantime. On release of a drag, the cell is passed to the nearest
 * IDropEventHandler above the drop surface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UICharacterCell :
	MonoBehaviour,
	ICellSetup<UICharacterCell.Setting>,
	UIGhostDragDropItem.IGhostCallback
{
	public PlayerUnits PlayerUnit
	{
		get
		{
			return playerUnit;
		}
	}

	public ulong CharacterId
	{
		get
		{
			return characterId;
		}
	}

	public Action<UICharacterCell> onClick;
	public Action<UICharacterCell> onLongPress;
	/// <summary>
	/// Null when the cell was set up from a raw character id rather than from a UnitInfo.
	/// </summary>
	private PlayerUnits playerUnit;
	private ulong characterId;

	[SerializeField]
	private UIButton button;

	[SerializeField]
	private UITexture characterThumbnail;

	[SerializeField]
	private UILabel label;

	[SerializeField]
	private UISprite frameSprite;

	[SerializeField]
	private UISprite elementSprite;

	[SerializeField]
	private UITable rarityStarsTable;

	[SerializeField]
	private GameObject rarityStarBase;

	/// <summary>
	/// Star clones kept across setups. They are only ever added to, and stars beyond the current
	/// rarity are deactivated.
	/// </summary>
	private List<GameObject> rarityStars = new List<GameObject>();

	[SerializeField]
	private UILabel selectedLabel;

	[SerializeField]
	private GameObject checkBadge;

	[SerializeField]
	private UISprite ownerSprite;

	private void Awake()
	{
		label.text = String.Empty;
		label.gameObject.SetActive(false);
		rarityStarsTable.gameObject.SetActive(false);
		rarityStarBase.SetActive(false);
		selectedLabel.gameObject.SetActive(false);
		checkBadge.SetActive(false);
		ownerSprite.gameObject.SetActive(false);

		var longPress = gameObject.AddOrGetComponent<LongPress>();
		longPress.SetActionHoldPress(OnLongPress);

		// Registers this cell for the UIGhostDragDropItem callbacks, OnClone and the drag-drop
		// events.
		GetComponent<UIGhostDragDropItem>().Setup(this);
	}

	/// <summary>
	/// Gives this copy the same unit, character id and handlers as the original cell, so it reports
	/// the same character and fires the same callbacks.
	/// </summary>
	public void OnClone(GameObject original)
	{
		var originalCell = original.GetComponent<UICharacterCell>();
		this.playerUnit = originalCell.playerUnit;
		this.characterId = originalCell.characterId;
		this.onClick = originalCell.onClick;
		this.onLongPress = originalCell.onLongPress;
	}

	public void Setup(UnitInfo unitInfo, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
	{
		this.playerUnit = unitInfo.unit;
		this.characterId = unitInfo.unit.CharacterId();

		this.elementSprite.SetSpriteIfExist(NameHelper.GetElementSpriteName(unitInfo.elementType));
		this.frameSprite.SetSpriteIfExist(NameHelper.GetCharacterThumbnailFrameSpriteName(unitInfo.unit.Rarity(), true));

		SetRarityStars(unitInfo.unit.Rarity());

		if (loadThumbnailTexture != null)
		{
			loadThumbnailTexture(this.characterId, (passedCharaId, texture) =>
			{
				// Unity's overloaded == reports a destroyed component as null, so a late texture
				// is not applied to a destroyed cell.
				if (this == null)
				{
					return;
				}

				// The cell may have been set up for another character before the load finished; a
				// texture for the old id is dropped.
				if (this.characterId == passedCharaId)
				{
					this.characterThumbnail.mainTexture = texture;
				}
			});
		}
	}

	/// <summary>
	/// Clears playerUnit, so PlayerUnit is null on this path. The element icon is hidden when no
	/// element is given, and the frame name is chosen with elementType.HasValue instead of the
	/// fixed true used above.
	/// </summary>
	public void Setup(ulong characterId, ElementType? elementType, ulong rarity, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
	{
		playerUnit = null;
		this.characterId = characterId;

		if (elementType.HasValue)
		{
			elementSprite.gameObject.SetActive(true);
			elementSprite.SetSpriteIfExist(NameHelper.GetElementSpriteName(elementType.Value));
		}
		else
		{
			elementSprite.gameObject.SetActive(false);
		}

		frameSprite.SetSpriteIfExist(NameHelper.GetCharacterThumbnailFrameSpriteName(rarity, elementType.HasValue));
		SetRarityStars(rarity);

		if (loadThumbnailTexture != null)
		{
			loadThumbnailTexture(characterId, (passedCharaId, texture) =>
			{
				//load async
				if (this == null)
				{
					return;
				}

				if (this.characterId == passedCharaId)
				{
					this.characterThumbnail.mainTexture = texture;
				}
			});
		}
	}

	public void Setup(Setting setting)
	{
		// A null setting or Info hides the cell, which lets a list leave empty slots blank.
		if (setting == null || setting.Info == null)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);

		// When UnitInfo is null, CharacterInfo is read and must be set.
		if (setting.Info.UnitInfo != null)
		{
			Setup(setting.Info.UnitInfo, setting.LoadThumbnailTexture);
		}
		else
		{
			Setup(
				setting.Info.CharacterInfo.CharacterId,
				setting.Info.CharacterInfo.ElementType,
				setting.Info.CharacterInfo.Rarity,
				setting.LoadThumbnailTexture);
		}

		onClick = setting.OnCellClick;
		onLongPress = setting.OnCellLongPress;

		// Stars and label take the same place: each Show method hides the other one.
		if (setting.Info.ShowRarityStars)
		{
			ShowRarityStars();
		}
		else
		{
			ShowLabel(setting.Info.LabelText);
		}

		ShowMask(setting.Info.ShowMask);

		ShowCheckBadge(setting.Info.ShowCheckBadge);

		// Party list entries get vertical-only dragging and show whether they are already in the
		// party.
		if (setting.Info is PartyCharacterListInfo)
		{
			SetDragDropItem(UIDragDropItem.Restriction.Vertical);
			ShowSelected(((PartyCharacterListInfo)setting.Info).IsInParty);
		}
	}

	public void SetDragDropItem(UIDragDropItem.Restriction restriction = UIDragDropItem.Restriction.None)
	{
		var dd = GetComponent<UIDragDropItem>();
		dd.restriction = restriction;
		dd.interactable = true;
	}

	/// <summary>
	/// A selected cell is also grayed out.
	/// </summary>
	public void ShowSelected(bool show)
	{
		selectedLabel.gameObject.SetActive(show);
		ShowMask(show);
	}

	/// <summary>
	/// For example, with 3 stored stars and rarity 5, two clones are added and all five are active.
	/// A later rarity of 2 keeps all five clones but deactivates stars 2 to 4.
	/// </summary>
	private void SetRarityStars(ulong rarity)
	{
		var count = rarityStars.Count;

		for (var i = count; i < (int)rarity; i++)
		{
			var star = U.Instantiate(rarityStarBase, rarityStarsTable.transform);
			rarityStars.Add(star);
		}

		for (var i = 0; i < rarityStars.Count; i++)
		{
			rarityStars[i].SetActive(i < (int)rarity);
		}

		rarityStarsTable.Reposition();
	}

	public void ShowRarityStars()
	{
		label.gameObject.SetActive(false);
		rarityStarsTable.gameObject.SetActive(true);

		rarityStarsTable.Reposition();
	}

	public void ShowLabel(string text)
	{
		rarityStarsTable.gameObject.SetActive(false);
		label.text = text;
		label.gameObject.SetActive(true);
	}

	/// <summary>
	/// Every button state gets the same color, so hover or press does not undo the gray.
	/// UpdateColor(true) applies it at once.
	/// </summary>
	public void ShowMask(bool show)
	{
		var color = show ? Color.gray : Color.white;
		characterThumbnail.color = color;
		frameSprite.color = color;
		elementSprite.color = color;

		button.defaultColor = color;
		button.hover = color;
		button.pressed = color;
		button.disabledColor = color;

		button.UpdateColor(true);
	}

	public void ShowCheckBadge(bool show)
	{
		checkBadge.SetActive(show);
	}

	public void ShowOwnerIcon(bool show)
	{
		ownerSprite.gameObject.SetActive(show);
	}

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	private void OnLongPress()
	{
		if (onLongPress != null)
		{
			onLongPress(this);
		}
	}

	public void OnDragDropStart()
	{
	}

	/// <summary>
	/// ExecuteHierarchy walks up from surface to the first GameObject with an IDropEventHandler and
	/// calls it. The event data passed is null.
	/// </summary>
	public void OnDragDropRelease(GameObject surface)
	{
		ExecuteEvents.ExecuteHierarchy<IDropEventHandler>(surface, null, (handler, eventData) =>
		{
			handler.OnCharacterCellDrop(this);
		});
	}

	/// <summary>
	/// Holds the data and callbacks for Setup(Setting). Every property is set only by the
	/// constructor.
	/// </summary>
	public class Setting
	{
		public CharacterListInfo Info
		{
			get;
			private set;
		}

		public Action<UICharacterCell> OnCellClick
		{
			get;
			private set;
		}

		public Action<UICharacterCell> OnCellLongPress
		{
			get;
			private set;
		}

		public Action<ulong, Action<ulong, Texture2D>> LoadThumbnailTexture
		{
			get;
			private set;
		}

		public Setting(
			CharacterListInfo info,
			Action<UICharacterCell> onCellClick,
			Action<UICharacterCell> onCellLongPress,
			Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
		{
			Info = info;
			OnCellClick = onCellClick;
			OnCellLongPress = onCellLongPress;
			LoadThumbnailTexture = loadThumbnailTexture;
		}
	}

	/// <summary>
	/// Derives from IEventSystemHandler so that ExecuteEvents can find it on drop targets.
	/// </summary>
	public interface IDropEventHandler : IEventSystemHandler
	{
		void OnCharacterCellDrop(UICharacterCell cell);
	}
}
