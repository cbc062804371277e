/*
 * Fills a status panel of eight parameter rows and five element rows, each a number label plus a
 * gauge slider. Setup scales each gauge by a per-type maximum and colors each label by comparing
 * it with a second status, which shows gains and losses against that status. The public methods
 * only choose the StatusType and fill in the comparison default. The two SetupLabelAndSlider
 * overloads index the serialized arrays by enum value.
 */
using UnityEngine;


public class UIStatus : MonoBehaviour
{
	private const string RES_PATH_UI_STATUS = "PageCommon/UIStatus";

	public enum StatusType
	{
		Character = 0,
		Weapon,
		Accessory,
		Armor
	}

	/// <summary>
	/// These arrays are indexed by (int)StatusParameterType and (int)StatusElementType, so their
	/// inspector order must match the enum order.
	/// </summary>
	[SerializeField] private UILabel[] paramLabels;
	[SerializeField] private UISlider[] paramSliders;
	[SerializeField] private UILabel[] elementLabels;
	[SerializeField] private UISlider[] elementSliders;
	/// <summary>
	/// Blue marks a value above the comparison value, red one below it.
	/// </summary>
	private static readonly Color UP_COLOR = new Color32(0x00, 0x60, 0xff, 0xff);
	private static readonly Color DOWN_COLOR = new Color32(0xff, 0x00, 0x00, 0xff);
	private Color DEFAULT_COLOR { get; set; }

	public static UIStatus Create(Transform parent)
	{
		// Loads the prefab from Resources and clones it under parent.
		var original = Resources.Load(RES_PATH_UI_STATUS);
		return U.Instantiate(original, parent).GetComponent<UIStatus>();
	}

	private void Awake()
	{
		// The first parameter label's inspector color becomes the color for unchanged values, so
		// paramLabels needs at least one entry before Awake.
		this.DEFAULT_COLOR = this.paramLabels[0].color;
	}

	public void SetupCharacter(StatusData data, StatusData compareData = default(StatusData))
	{
		// A default compareData means no comparison: data is compared with itself, and every label
		// keeps the default color.
		compareData = compareData.IsDefault() ? data : compareData;
		this.Setup(StatusType.Character, data, compareData);
	}

	public void SetupEquipment(StatusData data, Equipments.EquipmentType equipmentType, StatusData compareData = default(StatusData))
	{
		compareData = compareData.IsDefault() ? data : compareData;
		// Any equipment type other than Accessory or Armor uses the weapon maxima.
		var type = StatusType.Weapon;

		switch (equipmentType) {
		case Equipments.EquipmentType.Accessory:
			type = StatusType.Accessory;
			break;
		case Equipments.EquipmentType.Armor:
			type = StatusType.Armor;
			break;
		}
		this.Setup(type, data, compareData);
	}

	private StatusData LoadMaxStatusValues(StatusType type)
	{
		switch (type)
		{
		case StatusType.Character:
			// A character gauge is scaled against the largest full loadout: the character maximum
			// plus two weapons, one armor and three accessories.
			return StatusData.CHARACTER_MAX_STATUS +
					StatusData.WEAPON_MAX_STATUS * 2 +
					StatusData.ARMOR_MAX_STATUS +
					StatusData.ACCESSORY_MAX_STATUS * 3;
		case StatusType.Weapon:
			return StatusData.WEAPON_MAX_STATUS;
		case StatusType.Armor:
			return StatusData.ARMOR_MAX_STATUS;
		case StatusType.Accessory:
			return StatusData.ACCESSORY_MAX_STATUS;
		}
		return StatusData.ZERO;
	}

	private void Setup(StatusType statusType, StatusData data, StatusData compareData)
	{
		var maxStatus = this.LoadMaxStatusValues(statusType);

		this.SetupLabelAndSlider(StatusParameterType.Hp, data.hp, compareData.hp, maxStatus.hp);
		this.SetupLabelAndSlider(StatusParameterType.Attack, data.attack, compareData.attack, maxStatus.attack);
		this.SetupLabelAndSlider(StatusParameterType.Defense, data.defense, compareData.defense, maxStatus.defense);
		this.SetupLabelAndSlider(StatusParameterType.MagicAttack, data.magicAttack, compareData.magicAttack, maxStatus.magicAttack);
		this.SetupLabelAndSlider(StatusParameterType.MagicDefense, data.magicDefense, compareData.magicDefense, maxStatus.magicDefense);
		this.SetupLabelAndSlider(StatusParameterType.Agility, data.agility, compareData.agility, maxStatus.agility);
		this.SetupLabelAndSlider(StatusParameterType.Dexterity, data.dexterity, compareData.dexterity, maxStatus.dexterity);
		this.SetupLabelAndSlider(StatusParameterType.Critical, data.critical, compareData.critical, maxStatus.critical);
		this.SetupLabelAndSlider(StatusElementType.Fire, data.fire, compareData.fire, maxStatus.fire);
		this.SetupLabelAndSlider(StatusElementType.Water, data.water, compareData.water, maxStatus.water);
		this.SetupLabelAndSlider(StatusElementType.Wood, data.wood, compareData.wood, maxStatus.wood);
		this.SetupLabelAndSlider(StatusElementType.Light, data.light, compareData.light, maxStatus.light);
		this.SetupLabelAndSlider(StatusElementType.Dark, data.dark, compareData.dark, maxStatus.dark);
	}

	private void SetupLabelAndSlider(StatusParameterType type, ulong value, ulong compareValue, ulong maxValue)
	{
		var label = this.paramLabels[(int)type];
		label.text = value.ToString();
		label.color = this.GetColor(value, compareValue);
		var slider = this.paramSliders[(int)type];
		// Gauge fill is value over maximum, capped at 1; for example, 450 against 900 gives 0.5,
		// and 1200 against 900 gives 1.
		slider.value = Mathf.Min(1.0f, value / (float)maxValue);
	}

	private void SetupLabelAndSlider(StatusElementType type, ulong value, ulong compareValue, ulong maxValue)
	{
		var label = this.elementLabels[(int)type];
		label.text = value.ToString();
		label.color = this.GetColor(value, compareValue);
		var slider = this.elementSliders[(int)type];
		slider.value = Mathf.Min(1.0f, value / (float)maxValue);
	}

	private Color GetColor(ulong value, ulong compareValue)
	{
		// Equal values get the default color. Otherwise a value above compareValue gets UP_COLOR
		// and one below gets DOWN_COLOR; for example, 120 against 100 is blue.
		if (compareValue == value)
		{
			return this.DEFAULT_COLOR;
		}
		return compareValue < value ? UP_COLOR : DOWN_COLOR;
	}
}
