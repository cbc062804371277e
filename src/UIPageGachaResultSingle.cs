/*
 * Fills the detail view of a single gacha result, either a character through SetupCharacter or a
 * piece of equipment through SetupEquipmentSingle. Awake hides the star template and prepares the
 * switcher that pages through descriptionPages with the arrow buttons. Both setup paths set the
 * element, level and name labels, fill a shared UIStatus (created once and reused), and clone one
 * star per rarity point. The character path also clones an icon for each equippable weapon
 * category, places the cut-in image, and passes spineParent to a preview callback. The equipment
 * path shows the skill sections for its type. Stars are removed by DestroyUI and category icons by
 * DestroyCharaUI.
 */
using StylishRPG;
using System.Collections.Generic;
using UnityEngine;

public class UIPageGachaResultSingle : MonoBehaviour
{
	/// <summary>
	/// DETAIL_SIZE / FULL_SIZE = 900 / 1024 = 0.87890625, the scale applied to the character cut-in
	/// position in SetupCharacter.
	/// </summary>
	const int DETAIL_SIZE = 900;
	const int FULL_SIZE = 1024;

	[SerializeField] UISprite elementSprite = default;

	[SerializeField] UILabel levelLabel = default;

	[SerializeField] UILabel nameLabel = default;

	[SerializeField] Transform statusUiParent = default;

	// キャラクター
	[SerializeField] UITexture characterImage = default;
	[SerializeField] UISprite characterStand = default;

	// 装備
	[SerializeField] UITexture equipmentImage = default;

	// 共通
	[SerializeField] GameObject spineParent = default;
	/// <summary>
	/// The pages the arrow buttons move between; the switcher counts the active ones before each
	/// view is shown.
	/// </summary>
	[SerializeField] System.Collections.Generic.List<GameObject> descriptionPages = new System.Collections.Generic.List<GameObject>();
	[SerializeField] UISprite baseStar = default;
	[SerializeField] UITable starUITable = default;

	[SerializeField] GameObject statusRoot = default;

	// 装備情報表示
	[SerializeField] GameObject activeSkillsRoot = default;
	[SerializeField] GameObject attackAndPassiveSkillRoot = default;
	[SerializeField] GameObject passiveSkillsRoot = default;

	// キャラクター情報表示
	[SerializeField] UILabel specialSkillNameLabel = default;
	[SerializeField] UILabel specialSkillLevelLabel = default;
	[SerializeField] UILabel specialSkillDescriptionLabel = default;
	[SerializeField] UILabel characterVoiceLabel = default;
	[SerializeField] UILabel charactrDescriptionLabel = default;
	[SerializeField] UITable equippablesTable = default;
	[SerializeField] UISprite equippableSpriteBase = default;

	// 装備情報
	[SerializeField] UILabel activeSkill1Name = default;
	[SerializeField] UILabel activeSkill1Description = default;
	[SerializeField] UILabel activeSkill1Level = default;
	[SerializeField] UISprite activeSkill1Icon = default;

	[SerializeField] UILabel activeSkill2Name = default;
	[SerializeField] UILabel activeSkill2Description = default;
	[SerializeField] UILabel activeSkill2Level = default;
	[SerializeField] UISprite activeSkill2Icon = default;

	[SerializeField] UILabel attackSkillName = default;
	[SerializeField] UILabel attackSkillDescription = default;
	[SerializeField] UILabel attackSkillLevel = default;

	[SerializeField] UILabel weaponPassiveSkillName = default;
	[SerializeField] UILabel weaponPassiveSkillDescription = default;
	[SerializeField] UILabel weaponPassiveSkillLevel = default;

	[SerializeField] UILabel passiveSkill1Name = default;
	[SerializeField] UILabel passiveSkill1Description = default;
	[SerializeField] UILabel passiveSkill1Level = default;

	[SerializeField] UILabel passiveSkill2Name = default;
	[SerializeField] UILabel passiveSkill2Description = default;
	[SerializeField] UILabel passiveSkill2Level = default;

	[SerializeField] GameObject pagesScrollViewObj = default;
	[SerializeField] GameObject notActiveObjParent = default;

	/// <summary>
	/// Star clones created by SetupStar; DestroyStars destroys them and empties the list.
	/// </summary>
	List<GameObject> stars = new List<GameObject>();
	/// <summary>
	/// The position the description pages' scroll view takes in the equipment view.
	/// </summary>
	readonly Vector3 DEFAULT_EQUIP_ROOT_POSITION = new Vector3(0f, -60f, 0f);
	List<GameObject> equippableSprites = new List<GameObject>();
	/// <summary>
	/// Stored by SetupCharacter and called by OnVoiceButtonClick with charaID.
	/// </summary>
	System.Action<ulong> onVoiceButtonClick;
	UIStatus statusUi;
	ulong charaID;
	DescriptionPagesSwitcher descriptionPagesSwitcher = new DescriptionPagesSwitcher();

	void Awake()
	{
		// baseStar is only a template; SetupStar activates each clone.
		if (baseStar != null) baseStar.gameObject.SetActive(false);

		// The switcher gets its components from the scroll view first, then is given the pages to
		// center on.
		descriptionPagesSwitcher.SetupGetComponents(pagesScrollViewObj);
		descriptionPagesSwitcher.SetupCenterOnChild(descriptionPages);
	}

	public void SetupCharacter(UnitInfo unitInfo, Texture2D charaCutinImage, Vector2 positionFromCenter, System.Action<GameObject> createPreviewUnitCallBack, System.Action<ulong> onVoiceButtonClick)
	{
		// The character path counts active pages before anything else, while the equipment path
		// counts them just before SetParent.
		descriptionPagesSwitcher.CountActivePages(descriptionPages);

		this.onVoiceButtonClick = onVoiceButtonClick;

		elementSprite.SetSpriteIfExist(NameHelper.GetElementSpriteName(unitInfo.elementType));

		levelLabel.text = Localization.Format("DIC_LEVEL_EMPHASIZED_WITH_LV_FORMAT1",
			unitInfo.unit.Level());

		nameLabel.text = unitInfo.unit.Character.Name();

		specialSkillNameLabel.text = unitInfo.unit.SpecialSkill.Name();

		specialSkillLevelLabel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1",
					unitInfo.unit.SpecialSkillLevel());

		specialSkillDescriptionLabel.text = unitInfo.unit.SpecialSkill.Description();
		characterVoiceLabel.text = Localization.Format("DIC_DOWNLOAD_TIPS_CV_FORMAT1",
			unitInfo.unit.Character.CharacterVoice());

		charactrDescriptionLabel.text = unitInfo.unit.Character.Description();

		charaID = unitInfo.unit.CharacterId();

		// One icon per equippable category, cloned from the hidden template and recorded in
		// equippableSprites so DestroyCharaUI can remove them.
		var equippableCategories = unitInfo.unit.Character.EquippableWeaponCategorys;

		for (int i = 0; i < equippableCategories.Length; i++)
		{
			var equippableSprite = U.Instantiate(equippableSpriteBase.gameObject, equippablesTable.gameObject.transform).GetComponent<UISprite>();
			equippableSprite.SetSpriteIfExist(NameHelper.GetEquipmentCategorySpriteName(equippableCategories[i]));
			equippableSprite.gameObject.SetActive(true);
			equippableSprites.Add(equippableSprite.gameObject);
		}

		equippablesTable.Reposition();

		characterImage.mainTexture = charaCutinImage;
		// The position is scaled by 900/1024 to match the 900px detail size; for example, (100,
		// 50) becomes about (87.89, 43.95).
		characterImage.transform.localPosition = positionFromCenter * 0.87890625f; // 900px分にしないといけない

		characterStand.SetSpriteIfExist(NameHelper.GetCharacterStandSpriteName(unitInfo.unit.Rarity()));

		// Unity's bool conversion on the component makes this true while no UIStatus has been
		// made, so both setup paths create one and then reuse it.
		if (!statusUi)
		{
			statusUi = UIStatus.Create(statusUiParent);
		}

		var unit = unitInfo.unit;

		// Combines the base parameters, level, equipped inventories and additional status into the
		// figures shown.
		var status = StatusUtility.GetStatusData(
			unit.CharacterEquipments,
			unit.CharacterParameter,
			unit.Level(),
			unitInfo.mainWeaponInventory,
			unitInfo.subWeaponInventory,
			unitInfo.accessoryInventories,
			unitInfo.armorInventory,
			unit.AdditionalStatus,
			unitInfo.optionalEquippedInventories);

		// default(StatusData) is passed as the second argument.
		statusUi.SetupCharacter(status, default(StatusData));

		SetupStar(unit.Rarity());

		// The preview unit is built by the caller under spineParent; HideSpineParent can hide it
		// later.
		createPreviewUnitCallBack(spineParent);
	}

	public void SetupEquipmentSingle(EquipmentInventory equipmentInventory, Texture2D equipmentImage)
	{
		var equip = new EquipDescriptionInfo(equipmentInventory);

		elementSprite.SetSpriteIfExist(NameHelper.GetElementSpriteName(equipmentInventory.ElementType));

		levelLabel.text = Localization.Format("DIC_LEVEL_EMPHASIZED_WITH_LV_FORMAT1",
			equipmentInventory.Level());

		nameLabel.text = equipmentInventory.Equipment.Name(equipmentInventory.AttackSkillLevel());

		this.equipmentImage.mainTexture = equipmentImage;
		this.equipmentImage.MakePixelPerfect();

		// Weapons show the active and attack/passive sections; armor and accessories show only the
		// passive section. Any other type leaves all three roots as they were.
		switch (equipmentInventory.EquipmentType)
		{
			case Equipments.EquipmentType.Weapon:

				activeSkillsRoot.SetActive(true);
				attackAndPassiveSkillRoot.SetActive(true);
				passiveSkillsRoot.SetActive(false);

				activeSkill1Name.text = equip.activeSkill1Name;
				// A level of 0 leaves the label empty, while a level of 3 shows the formatted
				// level; the same rule holds for every skill level below.
				activeSkill1Level.text = equip.activeSkill1Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equip.activeSkill1Level) : string.Empty;
				activeSkill1Description.text = equip.activeSkill1Description;
				activeSkill1Icon.SetSpriteIfExist(NameHelper.GetSkillIconSpriteName(equip.activeSkill1Icon));

				activeSkill2Name.text = equip.activeSkill2Name;
				activeSkill2Level.text = equip.activeSkill2Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equip.activeSkill2Level) : string.Empty;
				activeSkill2Description.text = equip.activeSkill2Description;
				activeSkill2Icon.SetSpriteIfExist(NameHelper.GetSkillIconSpriteName(equip.activeSkill2Icon));

				attackSkillName.text = equip.attackSkillName;
				attackSkillLevel.text = equip.attackSkillLevel > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equip.attackSkillLevel) : string.Empty;
				attackSkillDescription.text = equip.attackSkillDescription;

				// The weapon's single passive row shows the passiveSkill1 fields of the
				// description info.
				weaponPassiveSkillName.text = equip.passiveSkill1Name;
				weaponPassiveSkillLevel.text = equip.passiveSkill1Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equip.passiveSkill1Level) : string.Empty;
				weaponPassiveSkillDescription.text = equip.passiveSkill1Description;
				break;
			case Equipments.EquipmentType.Armor:
			case Equipments.EquipmentType.Accessory:

				activeSkillsRoot.SetActive(false);
				attackAndPassiveSkillRoot.SetActive(false);
				passiveSkillsRoot.SetActive(true);

				passiveSkill1Name.text = equip.passiveSkill1Name;
				passiveSkill1Level.text = equip.passiveSkill1Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equip.passiveSkill1Level) : string.Empty;
				passiveSkill1Description.text = equip.passiveSkill1Description;

				passiveSkill2Name.text = equip.passiveSkill2Name;
				passiveSkill2Level.text = equip.passiveSkill2Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equip.passiveSkill2Level) : string.Empty;
				passiveSkill2Description.text = equip.passiveSkill2Description;
				break;
		}

		if (!statusUi)
		{
			statusUi = UIStatus.Create(statusUiParent);
		}

		// The equipment status is taken from its parameter table at the inventory's current level.
		var status = equipmentInventory.EquipmentParameter.GetStatus(equipmentInventory.Level());

		statusUi.SetupEquipment(status, equipmentInventory.EquipmentType, default(StatusData));

		SetupStar(equipmentInventory.Equipment.Rarity());

		descriptionPagesSwitcher.CountActivePages(descriptionPages);
		descriptionPagesSwitcher.SetParent(descriptionPages, notActiveObjParent);

		// キャラクターと高さを合わせた
		pagesScrollViewObj.transform.localPosition = DEFAULT_EQUIP_ROOT_POSITION;
	}

	public void HideSpineParent()
	{
		spineParent.SetActive(false);
	}

	/// <summary>
	/// Appends one clone per rarity point to stars, then repositions the table; rarity 5 adds five
	/// clones and rarity 0 adds none.
	/// </summary>
	void SetupStar(ulong rarity)
	{
		for (ulong i = 0; i < rarity; i++)
		{
			var star = U.Instantiate(baseStar.gameObject, starUITable.gameObject.transform);
			star.SetActive(true);
			stars.Add(star);
		}

		starUITable.Reposition();
	}

	void DestroyStars()
	{
		for (int i = 0; i < stars.Count; i++)
		{
			Destroy(stars[i].gameObject);
		}

		stars.Clear();
	}

	/// <summary>
	/// Passes charaID, which only SetupCharacter sets.
	/// </summary>
	public void OnVoiceButtonClick()
	{
		onVoiceButtonClick(charaID);
	}

	/// <summary>
	/// false turns the switcher one page to the left; OnRightArrowClick passes true.
	/// </summary>
	public void OnLeftArrowClick()
	{
		descriptionPagesSwitcher.ChangePage(false, descriptionPages);
	}

	public void OnRightArrowClick()
	{
		descriptionPagesSwitcher.ChangePage(true, descriptionPages);
	}

	/// <summary>
	/// Removes only the stars; the equippable category icons are removed by DestroyCharaUI.
	/// </summary>
	public void DestroyUI()
	{
		DestroyStars();
	}

	/// <summary>
	/// Hides the template, then destroys every cloned category icon and empties the list.
	/// </summary>
	public void DestroyCharaUI()
	{
		equippableSpriteBase.gameObject.SetActive(false);
		for (int i = 0; i < equippableSprites.Count; i++)
		{
			Destroy(equippableSprites[i]);
		}

		equippableSprites.Clear();
	}
}
