/*
 * Shows a character detail dialog for one of three sources: a unit the player owns, a friend's
 * unit, or a bare character looked up by id. Each public Show method builds a TargetCharacter that
 * puts its source's data into one shape, then Init loads or reuses the UI prefab and SetupUi fills
 * the header, status panel, cut-in image and an animated Spine preview. The image and preview
 * arrive through callbacks that check isShowing and the current character or texture name, so
 * results that land after closing or switching are dropped. Close destroys the preview, turns the
 * main camera back on and runs onBack only for a back-button close.
 */
using System;
using UnityEngine;

public sealed class CharaDescriptionDialog : BasePageCtrl, IPageEventReceiver
{
	private const string RES_KEY_UI_CHARA_DESCRIPTION = "ui_character_description";

	private const string RES_PATH_UI_CHARA_DESCRIPTION = "PageCharaDescription/UICharaDescription";

	private const string BACK_BUTTON_KEY = "character_description_back";

	/// <summary>
	/// Pool for OnVoiceButtonClick, which plays one of these eight entries at random on each press.
	/// </summary>
	private static readonly VoiceType[] voiceTypes = new VoiceType[]
	{
		VoiceType.Conversation1,
		VoiceType.Conversation2,
		VoiceType.Conversation3,
		VoiceType.Conversation4,
		VoiceType.Service1,
		VoiceType.Service2,
		VoiceType.Service3,
		VoiceType.Service4
	};

	private EquipmentCtrl equipCtrl;

	private UICharaDescription charaDescriptionUi;

	private UIStatus statusUi;

	private SpineUnit spineUnit;

	private System.Action onBack;

	private bool isShowing;

	/// <summary>
	/// Describes the preview request still in flight, or Null when none is pending;
	/// CreatePreviewUnit compares texture names against it to skip duplicate requests and discard
	/// stale results.
	/// </summary>
	private SpineHelper.UnitData loadingUnitData = SpineHelper.UnitData.Null;

	private CharaDescriptionDialog.TargetCharacter targetCharacter;

	/// <summary>
	/// Any page change while the dialog is open closes it with isBack false, so onBack is not
	/// called.
	/// </summary>
	public override void OnChange(Type oldCtrl, Type newCtrl)
	{
		base.OnChange(oldCtrl, newCtrl);
		if (this.isShowing)
		{
			this.Close(false);
		}
	}

	/// <summary>
	/// Claims only the back-button key that SetupHeaderAndFooter registers; returning false leaves
	/// every other event for other receivers.
	/// </summary>
	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		if (ArgsPageEventParser.Parse(pageEvent, BACK_BUTTON_KEY))
		{
			this.OnBackButtonClick();
			return true;
		}
		return false;
	}

	public void Show(PlayerUnits unit, System.Action onBack, System.Action onSetupFinished = null, bool isRestricted = false)
	{
		// The long-press handler opens the equipment description only for cells with a nonzero
		// EquipmentId, so empty slots do nothing.
		this.targetCharacter = new CharaDescriptionDialog.TargetCharacter(Main.Model.User.GetUnitInfo(unit), Main.Model.User, isRestricted, delegate(UIEquipmentCell equipCell)
		{
			if (equipCell.EquipmentId > 0UL)
			{
				this.ShowEquipDescriptionForPlayer(equipCell);
			}
		});
		this.Init(onBack, onSetupFinished);
	}

	public void ShowForFirend(FriendBody.Body friendBody, System.Action onBack, System.Action onSetupFinished = null, bool isRestricted = false)
	{
		this.targetCharacter = new CharaDescriptionDialog.TargetCharacter(friendBody, Main.Model.Mst, isRestricted, delegate(UIEquipmentCell equipCell)
		{
			if (equipCell.EquipmentId > 0UL)
			{
				this.ShowEquipDescriptionForFriend(equipCell, friendBody);
			}
		});
		this.Init(onBack, onSetupFinished);
	}

	public void ShowForCharacterOnly(ulong characterId, System.Action onBack, System.Action onSetupFinished = null, bool isRestricted = false)
	{
		// The TargetCharacter built here never gets a long-press handler and never allows the jump
		// to the equipment page.
		this.targetCharacter = new CharaDescriptionDialog.TargetCharacter(characterId, Main.Model.Mst, Main.Model.User);
		this.Init(onBack, onSetupFinished);
	}

	private void Init(System.Action onBack, System.Action onSetupFinished)
	{
		this.onBack = onBack;
		this.isShowing = true;
		// The main camera stays off while the dialog is open; Close turns it back on.
		Main.Cam.camera.enabled = false;
		ResMng.Item[] itms = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI_CHARA_DESCRIPTION, RES_PATH_UI_CHARA_DESCRIPTION)
		};
		// When the prefab is already cached, this branch reuses charaDescriptionUi and statusUi
		// and expects both to have been created by an earlier load on this instance.
		if (Main.Res.ContainsKey(itms))
		{
			this.charaDescriptionUi.gameObject.SetActive(this.isShowing);
			this.SetupUi(onSetupFinished);
		}
		else
		{
			// The load finishes later, so the UI is activated with the current isShowing; if Close
			// ran in between, the UI is created hidden and SetupUi returns at its guard.
			Main.Res.Load(itms, delegate
			{
				this.charaDescriptionUi = Main.Res.CreateUI(RES_KEY_UI_CHARA_DESCRIPTION, false).GetComponent<UICharaDescription>();
				this.charaDescriptionUi.gameObject.SetActive(this.isShowing);
				this.statusUi = UIStatus.Create(this.charaDescriptionUi.StatusUiParent);
				this.SetupUi(onSetupFinished);
			});
		}
	}

	private void SetupUi(System.Action onSetupFinished)
	{
		// Lets a late load callback stop quietly after the dialog has been closed.
		if (!this.isShowing)
		{
			return;
		}
		AudioPlayer.GetInstance().LoadVoice(this.targetCharacter.Character.Id(), null, null);
		this.SetupHeaderAndFooter();
		this.charaDescriptionUi.SetUp(this.targetCharacter.CharaDescriptionInfo, this.targetCharacter.Character, new System.Action<bool>(this.ChangeZoom), new System.Action(this.OnVoiceButtonClick), new System.Action<UIEquipmentCell>(this.OnEquipCellClick), this.targetCharacter.OnEquipCellLongPress, new System.Action<ulong, System.Action<ulong, Texture2D>>(this.EquipThumbnailLoadHandler), this.targetCharacter.IsPlayerBelongings, this.targetCharacter.CharacterRarity);
		this.statusUi.SetupCharacter(this.targetCharacter.StatusData, default(StatusData));
		// The cut-in image and the preview load asynchronously, so RepositionTable below runs
		// before either one has arrived.
		this.LoadAndSetCharacterImage();
		this.CreatePreviewUnit(this.targetCharacter.Character.Id(), this.targetCharacter.Character.BustSize(), this.targetCharacter.WeaponId, this.targetCharacter.LooksArmorId, this.targetCharacter.WeaponAnimation);
		this.charaDescriptionUi.RepositionTable();
		// Only the owned-unit constructor sets a placement; the friend and character-only cases
		// leave it null.
		if (this.targetCharacter.TapjoyPlacement != null)
		{
			TapjoyHelper.ShowContentOnlyOnce(this.targetCharacter.TapjoyPlacement.Value);
		}
		if (onSetupFinished != null)
		{
			onSetupFinished();
		}
	}

	private void SetupHeaderAndFooter()
	{
		// Only the friend case sets UpperRightAreaText (the friend's player code); otherwise no
		// upper-right area is passed.
		HomeCtrl.UpperRightAreaSetting areaSetting = (this.targetCharacter.UpperRightAreaText != null) ? new HomeCtrl.UpperRightAreaSetting(this.targetCharacter.UpperRightAreaText) : null;
		Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(this.targetCharacter.Character.Name(), this.targetCharacter.CharacterRarity, this.targetCharacter.CharacterElement, false), null, new string[]
		{
			BACK_BUTTON_KEY
		}, areaSetting);
	}

	private void LoadAndSetCharacterImage()
	{
		// The id is captured when the request starts; the callback compares it with the current
		// target so an image for a character that is no longer shown is dropped.
		ulong loadingCharacterId = this.targetCharacter.Character.Id();
		ulong characterId = this.targetCharacter.Character.Id();
		Main.Image.LoadCharacterCutinImage(characterId, delegate(Texture2D cutinImage, Vector2 facePosition)
		{
			if (!this.isShowing || loadingCharacterId != this.targetCharacter.Character.Id())
			{
				return;
			}
			this.charaDescriptionUi.SetCharacterImage(cutinImage, facePosition);
		});
	}

	private void CreatePreviewUnit(ulong characterID, BustSizeType bustSize, ulong weaponID, ulong armorID, Equipments.AnimationType weaponAnimationType)
	{
		// Any existing preview is destroyed before a new one is requested, so at most one is kept.
		if (this.spineUnit != null)
		{
			this.DestroyPreviewUnit();
		}
		string[] assetName = UnitCtrl.CreateAssetName(characterID, armorID, weaponID);
		SpineHelper.UnitData unitData = new SpineHelper.UnitData(UnitCtrl.CreateMotionType(UnitCtrl.MotionPackType.Preview, weaponAnimationType), bustSize, assetName);
		// A matching texture name means the same preview is already loading, so no second request
		// is made; for example, two quick Show calls for the same unit send one request.
		if (unitData.TextureName == this.loadingUnitData.TextureName)
		{
			return;
		}
		this.loadingUnitData = unitData;
		Main.Unit.CreateSpineUnit(unitData, delegate(SpineUnit newUnit)
		{
			// Closed before the load finished: loadingUnitData is cleared only if it still names
			// this request, so a newer pending request is not forgotten, and the new unit is
			// destroyed.
			if (!this.isShowing)
			{
				if (unitData.TextureName == this.loadingUnitData.TextureName)
				{
					this.loadingUnitData = SpineHelper.UnitData.Null;
				}
				UnityEngine.Object.Destroy(newUnit.gameObject);
				return;
			}
			// A later request has replaced this one, so its result is discarded.
			if (unitData.TextureName != this.loadingUnitData.TextureName)
			{
				UnityEngine.Object.Destroy(newUnit.gameObject);
				return;
			}
			newUnit.SetAnimation(MotionPreviewAnimationExt.GetAnimationName(MotionPreviewAnimationNames.breath), true, null);
			// Puts the preview on the NGUIDialog layer together with the dialog's UI.
			newUnit.gameObject.layer = LayerTypeExt.GetIndex(LayerType.NGUIDialog);
			this.spineUnit = newUnit;
			this.charaDescriptionUi.SetSpineUnit(this.spineUnit);
			// Clearing the marker lets a later request with the same texture name go ahead.
			this.loadingUnitData = SpineHelper.UnitData.Null;
		});
	}

	private void DestroyPreviewUnit()
	{
		if (this.spineUnit != null)
		{
			UnityEngine.Object.Destroy(this.spineUnit.gameObject);
			// Unloads unused assets once the preview object is destroyed.
			Main.UnloadUnusedAssets();
		}
	}

	private void ChangeZoom(bool zoomIn)
	{
		// Zooming in hides the header and footer completely; zooming out rebuilds them from the
		// current target.
		if (zoomIn)
		{
			Main.Pages.HomeCtrl.SetupHeaderFooter(false, false, false, false, null, null, null, null);
		}
		else
		{
			this.SetupHeaderAndFooter();
		}
	}

	private void OnVoiceButtonClick()
	{
		// The integer Random.Range excludes its upper bound, so the index falls in 0 to 7.
		int num = UnityEngine.Random.Range(0, CharaDescriptionDialog.voiceTypes.Length);
		AudioPlayer.GetInstance().PlayVoice(this.targetCharacter.Character.Id(), CharaDescriptionDialog.voiceTypes[num]);
	}

	private void OnBackButtonClick()
	{
		this.Close(true);
	}

	private void OnEquipCellClick(UIEquipmentCell equipCell)
	{
		// Restricted owned units, friend units and character-only views all stop here.
		if (!this.targetCharacter.CanChangePageEquipmentCtrl)
		{
			return;
		}
		// The EquipmentCtrl on the same GameObject is looked up once and then cached.
		this.equipCtrl = (this.equipCtrl ?? base.GetComponent<EquipmentCtrl>());
		// The unit and slot are set before the page change so the equipment page opens on this
		// cell's slot; Close(false) afterwards skips onBack.
		this.equipCtrl.SelectedUnitId = this.targetCharacter.UnitInfo.unit.Id();
		this.equipCtrl.SelectedEquipType = equipCell.EquipType;
		this.equipCtrl.SelectedEquipNumber = equipCell.EquipNumber;
		Main.ChangePage<EquipmentCtrl>(null, true);
		this.Close(false);
	}

	private void ShowEquipDescriptionForPlayer(UIEquipmentCell equipCell)
	{
		// Cells with no inventory entry open nothing.
		if (equipCell.EquipmentInventory != null)
		{
			// The first callback runs when the equipment description closes: it reloads the cell
			// from the user model if the favorite flag changed, then shows this dialog and
			// restores its header. The second callback hides this dialog while the description is
			// open.
			Main.Pages.EquipmentDescriptionCtrl.Show(equipCell.EquipmentInventory, delegate(bool changedFavoriteStatus)
			{
				if (changedFavoriteStatus)
				{
					equipCell.UpdateCell(Main.Model.User.GetEquipmentInventory(equipCell.EquipmentInventory.Id()));
				}
				this.charaDescriptionUi.gameObject.SetActive(true);
				this.SetupHeaderAndFooter();
			}, delegate
			{
				this.charaDescriptionUi.gameObject.SetActive(false);
			}, equipCell.EquipmentInfo.isUnitEquipped, equipCell.EquipmentInfo.isOptionalEquipped);
		}
	}

	private void ShowEquipDescriptionForFriend(UIEquipmentCell equipCell, FriendBody.Body friendBody)
	{
		FriendBody.Equipment equipment = null;
		// The cell's id is matched against main weapon, sub weapon, armor and then each accessory,
		// in that order, and the first match wins; if none matches, null is passed to the
		// description page.
		if (friendBody.player_unit.main_weapon != null && equipCell.EquipmentId == friendBody.player_unit.main_weapon.equipment_id)
		{
			equipment = friendBody.player_unit.main_weapon;
		}
		else if (friendBody.player_unit.sub_weapon != null && equipCell.EquipmentId == friendBody.player_unit.sub_weapon.equipment_id)
		{
			equipment = friendBody.player_unit.sub_weapon;
		}
		else if (friendBody.player_unit.effectual_armor != null && equipCell.EquipmentId == friendBody.player_unit.effectual_armor.equipment_id)
		{
			equipment = friendBody.player_unit.effectual_armor;
		}
		else
		{
			// A null accessories array counts as zero accessories.
			int num = (friendBody.player_unit.accessories == null) ? 0 : friendBody.player_unit.accessories.Length;
			int i = 0;
			while (i < num)
			{
				if (equipCell.EquipmentId == friendBody.player_unit.accessories[i].equipment_id)
				{
					equipment = friendBody.player_unit.accessories[i];
					break;
				}
				i++;
			}
		}
		Main.Pages.EquipmentDescriptionCtrl.Show(equipment, delegate(bool changedFavoriteStatus)
		{
			this.charaDescriptionUi.gameObject.SetActive(true);
			this.SetupHeaderAndFooter();
		}, delegate
		{
			this.charaDescriptionUi.gameObject.SetActive(false);
		});
	}

	private void Close(bool isBack)
	{
		// isShowing is cleared first so callbacks still in flight discard their results.
		this.isShowing = false;
		this.DestroyPreviewUnit();
		Main.Cam.camera.enabled = true;
		// The UI may not exist yet if Close runs before the first load completes.
		if (this.charaDescriptionUi)
		{
			this.charaDescriptionUi.Cleanup();
			this.charaDescriptionUi.gameObject.SetActive(false);
		}
		if (isBack && this.onBack != null)
		{
			this.onBack();
		}
		// Clearing onBack means it runs at most once per Show.
		this.onBack = null;
	}

	/// <summary>
	/// Holds everything the dialog displays for one character, filled by one of three constructors:
	/// owned unit, friend unit, or character id only.
	/// </summary>
	private class TargetCharacter
	{
		public UnitInfo UnitInfo;

		public FriendBody.Body FriendBody;

		public CharaDescriptionInfo CharaDescriptionInfo;

		public Characters Character;

		public bool IsPlayerBelongings;

		public string UpperRightAreaText;

		public ulong CharacterRarity;

		public ElementType CharacterElement;

		public StatusData StatusData;

		public ulong WeaponId;

		public Equipments.AnimationType WeaponAnimation;

		public ulong LooksArmorId;

		public bool CanChangePageEquipmentCtrl;

		public Action<UIEquipmentCell> OnEquipCellLongPress;

		public TapjoyHelper.PlacementType? TapjoyPlacement;

		public TargetCharacter(UnitInfo unitInfo, UserModel user, bool isRestricted, Action<UIEquipmentCell> onEquipCellLongPress)
		{
			this.UnitInfo = unitInfo;
			this.FriendBody = null;
			PlayerUnits unit = unitInfo.unit;
			this.Character = unit.Character;
			this.CharaDescriptionInfo = new CharaDescriptionInfo(unitInfo);
			this.IsPlayerBelongings = true;
			this.UpperRightAreaText = null;
			this.CharacterRarity = unitInfo.unit.Rarity();
			this.CharacterElement = unitInfo.elementType;
			this.StatusData = this.UnitInfo.GetStatus();
			// The preview weapon is the unit's weapon in slot 1.
			EquipmentInventory equipmentInventory = user.GetEquipmentInventory(unit.Id(), Equipments.EquipmentType.Weapon, 1UL);
			this.WeaponId = equipmentInventory.EquipmentId();
			this.WeaponAnimation = equipmentInventory.Equipment.GetAnimationType();
			this.LooksArmorId = unitInfo.LooksArmorID;
			this.CanChangePageEquipmentCtrl = !isRestricted;
			// isRestricted turns off both the equipment page jump and the long-press description.
			this.OnEquipCellLongPress = (isRestricted ? null : onEquipCellLongPress);
			this.TapjoyPlacement = new TapjoyHelper.PlacementType?(TapjoyHelper.PlacementType.HelpCharacterDetail);
		}

		public TargetCharacter(FriendBody.Body friendBody, MstModel mst, bool isRestricted, Action<UIEquipmentCell> onEquipCellLongPress)
		{
			this.UnitInfo = null;
			this.FriendBody = friendBody;
			// main_weapon is dereferenced without a null check here, so the friend data must
			// include a main weapon, unlike the sub weapon and armor.
			Equipments equipments = BaseEquipmentsPeer.RetrieveByPK(friendBody.player_unit.main_weapon.equipment_id, null);
			this.Character = BaseCharactersPeer.RetrieveByPK(friendBody.player_unit.character_id, null);
			this.CharaDescriptionInfo = CharaDescriptionDialog.TargetCharacter.CreateCharaDescriptionInfoForFriend(friendBody, this.Character, mst);
			this.IsPlayerBelongings = false;
			this.UpperRightAreaText = Localization.Format("DIC_COMMON_PLAYER_CODE_FORMAT1", new object[]
			{
				friendBody.player.player_code
			});
			this.CharacterRarity = friendBody.player_unit.rarity;
			// The friend's element comes from player_activity rather than from the unit status.
			this.CharacterElement = (ElementType)friendBody.player_activity.Element();
			this.StatusData = friendBody.player_unit_status.GetStatus();
			this.WeaponId = friendBody.player_unit.main_weapon.equipment_id;
			this.WeaponAnimation = equipments.GetAnimationType();
			this.LooksArmorId = friendBody.player_unit.LooksArmorID;
			this.CanChangePageEquipmentCtrl = false;
			this.OnEquipCellLongPress = (isRestricted ? null : onEquipCellLongPress);
			this.TapjoyPlacement = null;
		}

		public TargetCharacter(ulong characterId, MstModel mst, UserModel user)
		{
			this.Character = BaseCharactersPeer.RetrieveByPK(characterId, null);
			// Parameters are taken at the character's minimum rarity and status at level 1, and
			// the element is then the status's highest element type.
			CharacterParameters characterParameters = CharacterParametersPeer.RetrieveByCharacterIdAndRarity(characterId, this.Character.MinRarity, null);
			// With no owned unit, the user's bare-hand equipment is shown as the weapon and drives
			// the preview animation.
			EquipmentInventory bareHandEquipmentInventory = user.GetBareHandEquipmentInventory();
			Equipments equipments = bareHandEquipmentInventory.Equipment;
			this.CharaDescriptionInfo = new CharaDescriptionInfo(characterParameters.MaxLevel(), bareHandEquipmentInventory, this.Character.Description(), mst.GetSkill(this.Character.SpecialSkillId()), this.Character.EquippableWeaponCategorys);
			this.IsPlayerBelongings = false;
			this.UpperRightAreaText = null;
			this.CharacterRarity = this.Character.MinRarity;
			this.StatusData = characterParameters.GetStatus(1UL);
			this.CharacterElement = this.StatusData.HighestElementType;
			this.WeaponId = bareHandEquipmentInventory.EquipmentId();
			this.WeaponAnimation = equipments.GetAnimationType();
			this.LooksArmorId = this.Character.ArmorId();
			this.CanChangePageEquipmentCtrl = false;
			this.OnEquipCellLongPress = null;
			this.TapjoyPlacement = null;
		}

		private static CharaDescriptionInfo CreateCharaDescriptionInfoForFriend(FriendBody.Body friendBody, Characters character, MstModel mst)
		{
			// A missing sub weapon or armor gets rarity 0; accessory rarities keep the same order
			// and count as the friend's accessories array.
			ulong rarity = mst.GetEquipment(friendBody.player_unit.main_weapon.equipment_id).Rarity();
			ulong subWeaponRarity = (friendBody.player_unit.sub_weapon == null) ? 0UL : mst.GetEquipment(friendBody.player_unit.sub_weapon.equipment_id).Rarity();
			ulong armorRarity = (friendBody.player_unit.effectual_armor == null) ? 0UL : mst.GetEquipment(friendBody.player_unit.effectual_armor.equipment_id).Rarity();
			int accessoryCount = (friendBody.player_unit.accessories == null) ? 0 : friendBody.player_unit.accessories.Length;
			ulong[] accessoryRarities = new ulong[accessoryCount];
			for (int i = 0; i < accessoryCount; i++)
			{
				accessoryRarities[i] = mst.GetEquipment(friendBody.player_unit.accessories[i].equipment_id).Rarity();
			}
			return new CharaDescriptionInfo(friendBody, character.Description(), mst.GetSkill(character.SpecialSkillId()), rarity, subWeaponRarity, armorRarity, accessoryRarities, character.EquippableWeaponCategorys);
		}
	}
}
