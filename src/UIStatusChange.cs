/*
 * Shows status changes as one label per parameter and per element, each formatted from the new
 * value and its signed difference from the old one. SetupCharacter and SetupEquipment behave
 * identically. Each treats a default new status as no change, so every label then uses the neutral
 * format with a difference of 0. Labels are picked from the serialized arrays by enum value.
 */
using System;
using UnityEngine;


public class UIStatusChange : MonoBehaviour
{
	private const string RES_PATH_UI_STATUS = "PageCommon/UIStatusChange";

	[SerializeField] private UILabel[] paramLabels;
	[SerializeField] private UILabel[] elementLabels;

	public static UIStatusChange Create(Transform parent)
	{
		var original = Resources.Load(RES_PATH_UI_STATUS);
		var uiStatusChange = U.Instantiate(original, parent).GetComponent<UIStatusChange>();
		// Moves the clone and its children to the parent's layer.
		NGUITools.SetLayer(uiStatusChange.gameObject, parent.gameObject.layer);
		return uiStatusChange;
	}

	public void SetupCharacter(StatusData oldCharacterData, StatusData newCharacterData = default(StatusData))
	{
		newCharacterData = newCharacterData.IsDefault() ? oldCharacterData : newCharacterData;
		this.Setup(oldCharacterData, newCharacterData);
	}

	public void SetupEquipment(StatusData oldEquipmentData, StatusData newEquipmentData = default(StatusData))
	{
		newEquipmentData = newEquipmentData.IsDefault() ? oldEquipmentData : newEquipmentData;
		this.Setup(oldEquipmentData, newEquipmentData);
	}
	
	
	private void Setup(StatusData oldData, StatusData newData)
	{
		this.SetupParameterLabel(StatusParameterType.Hp, oldData.hp, newData.hp);
		this.SetupParameterLabel(StatusParameterType.Attack, oldData.attack, newData.attack);
		this.SetupParameterLabel(StatusParameterType.Defense, oldData.defense, newData.defense);
		this.SetupParameterLabel(StatusParameterType.MagicAttack, oldData.magicAttack, newData.magicAttack);
		this.SetupParameterLabel(StatusParameterType.MagicDefense, oldData.magicDefense, newData.magicDefense);
		this.SetupParameterLabel(StatusParameterType.Agility, oldData.agility, newData.agility);
		this.SetupParameterLabel(StatusParameterType.Dexterity, oldData.dexterity, newData.dexterity);
		this.SetupParameterLabel(StatusParameterType.Critical, oldData.critical, newData.critical);
		this.SetupElementLabel(StatusElementType.Fire, oldData.fire, newData.fire);
		this.SetupElementLabel(StatusElementType.Water, oldData.water, newData.water);
		this.SetupElementLabel(StatusElementType.Wood, oldData.wood, newData.wood);
		this.SetupElementLabel(StatusElementType.Light, oldData.light, newData.light);
		this.SetupElementLabel(StatusElementType.Dark, oldData.dark, newData.dark);
	}

	/// <summary>
	/// paramLabels and elementLabels are indexed by enum value, so their inspector order must
	/// follow the enums.
	/// </summary>
	private void SetupParameterLabel(StatusParameterType type, ulong oldValue, ulong newValue)
	{
		var label = this.paramLabels[(int)type];
		this.SetupLabel(label, oldValue, newValue);
	}

	private void SetupElementLabel(StatusElementType type, ulong oldValue, ulong newValue)
	{
		var label = this.elementLabels[(int)type];
		this.SetupLabel(label, oldValue, newValue);
	}

	private void SetupLabel(UILabel label, ulong oldValue, ulong newValue)
	{
		// Both values go through long so the difference can be negative; old 120 and new 100 give
		// -20. Convert.ToInt64 throws OverflowException for values above long.MaxValue.
		var diff = Convert.ToInt64(newValue) - Convert.ToInt64(oldValue);
		var formatSting = string.Empty;
		// The sign of diff picks the positive, negative or neutral format key.
		if (diff > 0)
		{
			formatSting =  "DIC_OPTIONAL_EQUIPMENT_STATUS_CHANGE_POSITIVE_FORMAT2";
		}
		else if (diff < 0)
		{
			formatSting = "DIC_OPTIONAL_EQUIPMENT_STATUS_CHANGE_NEGATIVE_FORMAT2";
		}
		else
		{
			formatSting = "DIC_OPTIONAL_EQUIPMENT_STATUS_CHANGE_NEUTRAL_FORMAT2";
		}

		// Each format receives the new value and the difference text, which carries a minus sign
		// only when negative.
		label.text = Localization.Format(formatSting, newValue, diff.ToString());		
	}
}
