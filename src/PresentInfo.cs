/*
 * Turns present data into typed present objects, taking it either from a present-list response or
 * from a Presents record. Create reads the present type and picks the subclass: character,
 * equipment, item, chat stamp, or one shared class for purchased coin, gold and extra equipment
 * inventory. Any other type throws ArgumentOutOfRangeException. The base constructor copies type,
 * title, description and amount. Each subclass constructor then checks the type again and looks up
 * its element by the present element id through a Peer class.
 */
using System;

public abstract class PresentInfo
{
    public PresentType PresentType { get; private set; }
    public string Title { get; private set; }
    public string Description { get; private set; }
    public ulong Amount { get; private set; }

    public PresentInfo(PresentListBody.PlayerPresent.Present response)
    {
        // The raw value is cast to PresentType without a range check. An undefined value is caught
        // only by Create's default branch or by a subclass's type check.
        PresentType = (PresentType)response.present_type;
        Title = response.title;
        Description = response.description;
        Amount = response.amount;
    }

    public PresentInfo(Presents present)
    {
        PresentType = (PresentType)present.PresentType();
        Title = present.Title();
        Description = present.Description();
        Amount = present.Amount();
    }

    public PresentInfo(PresentType presentType, string title, string description, ulong amount)
    {
        PresentType = presentType;
        Title = title;
        Description = description;
        Amount = amount;
    }

    /// <summary>
    /// Dispatches on the response's present type. Each subclass constructor repeats the check, so
    /// building a subclass directly with the wrong type still fails, but with ArgumentException.
    /// </summary>
    public static PresentInfo Create(PresentListBody.PlayerPresent.Present response)
    {
        switch ((PresentType)response.present_type)
        {
            case PresentType.Character:
                return new CharacterPresentInfo(response);
            case PresentType.Equipment:
                return new EquipmentPresentInfo(response);
            case PresentType.Item:
                return new ItemPresentInfo(response);
            case PresentType.PurchasedCoin:
            case PresentType.Gold:
            case PresentType.AdditionalEquipmentInventory:
                return new EtcPresentInfo(response);
			case PresentType.ChatStamp:
				return new ChatStampPresentInfo(response);
            default:
                throw new ArgumentOutOfRangeException("response");
        }
    }

    public static PresentInfo Create(Presents present)
    {
        switch ((PresentType)present.PresentType())
        {
            case PresentType.Character:
                return new CharacterPresentInfo(present);
            case PresentType.Equipment:
                return new EquipmentPresentInfo(present);
            case PresentType.Item:
                return new ItemPresentInfo(present);
            case PresentType.PurchasedCoin:
            case PresentType.Gold:
            case PresentType.AdditionalEquipmentInventory:
                return new EtcPresentInfo(present);
			case PresentType.ChatStamp:
				return new ChatStampPresentInfo(present);
            default:
                throw new ArgumentOutOfRangeException("present");
        }
    }

    /// <summary>
    /// Builds the usual typed present first, then overwrites its title and description with the
    /// given strings. The private setters allow this because the code runs inside PresentInfo.
    /// </summary>
    public static PresentInfo Create(Presents present, string title, string description)
    {
        var baseInfo = Create(present);
        baseInfo.Title       = title;
        baseInfo.Description = description;
        return baseInfo;
    }
}

/// <summary>
/// A character present also carries an element type and rarity, read from the character's
/// parameters at its minimum rarity.
/// </summary>
public class CharacterPresentInfo : PresentInfo
{
    public Characters Character { get; private set; }
    public ElementType ElementType { get; private set; }
    public ulong Rarity { get; private set; }

    public CharacterPresentInfo(PresentListBody.PlayerPresent.Present response) : base(response)
    {
        // Data of any other present type is rejected with ArgumentException, even though Create
        // has already filtered by type.
        if (response.present_type != (byte)PresentType.Character)
        {
            throw new ArgumentException("present_type が違う!");
        }

        SetupCharacter(BaseCharactersPeer.RetrieveByPK(response.present_element_id));
    }

    public CharacterPresentInfo(Presents present) : base(present)
    {
        if (present.PresentType() != (ulong)PresentType.Character)
        {
            throw new ArgumentException("present_type が違う!");
        }

        SetupCharacter(BaseCharactersPeer.RetrieveByPK(present.PresentElementId()));
    }

    /// <summary>
    /// Takes an already loaded character, with amount fixed at one and no type check.
    /// </summary>
    public CharacterPresentInfo(Characters character, string title, string description) : base(PresentType.Character, title, description, 1UL)
    {
        SetupCharacter(character);
    }

    /// <summary>
    /// Looks up the parameter row for the character at its minimum rarity. The element is the
    /// highest element of the Pow status, and Rarity is that row's rarity, so the present shows the
    /// character at its starting rarity.
    /// </summary>
    private void SetupCharacter(Characters character)
    {
        Character = character;
        var characterParameters = CharacterParametersPeer.RetrieveByCharacterIdAndRarity(Character.Id(), Character.MinRarity);
        ElementType = characterParameters.GetStatus((ulong)BasicParameter.Pow).HighestElementType;
        Rarity = characterParameters.Rarity();
    }
}

public class EquipmentPresentInfo : PresentInfo
{
    public Equipments Equipment { get; private set; }

    public EquipmentPresentInfo(PresentListBody.PlayerPresent.Present response) : base(response)
    {
        if (response.present_type != (byte)PresentType.Equipment)
        {
            throw new ArgumentException("present_type が違う!");
        }

        var equipmentId = response.present_element_id;
        Equipment = BaseEquipmentsPeer.RetrieveByPK(equipmentId);
    }

    public EquipmentPresentInfo(Presents present) : base(present)
    {
        if (present.PresentType() != (ulong)PresentType.Equipment)
        {
            throw new ArgumentException("present_type が違う!");
        }

        var equipmentId = present.PresentElementId();
        Equipment = BaseEquipmentsPeer.RetrieveByPK(equipmentId);
    }

    /// <summary>
    /// Takes an already loaded equipment; amount defaults to one.
    /// </summary>
    public EquipmentPresentInfo(Equipments equipment, string title, string description, ulong amount = 1) : base(PresentType.Equipment, title, description, amount)
    {
        Equipment = equipment;
    }
}

/// <summary>
/// Has no direct constructor, so item presents come only from response or Presents data.
/// </summary>
public class ItemPresentInfo : PresentInfo
{
    public Items Item { get; private set; }

    public ItemPresentInfo(PresentListBody.PlayerPresent.Present response) : base(response)
    {
        if (response.present_type != (byte)PresentType.Item)
        {
            throw new ArgumentException("present_type が違う!");
        }

        var itemId = response.present_element_id;
        Item = BaseItemsPeer.RetrieveByPK(itemId);
    }

    public ItemPresentInfo(Presents present) : base(present)
    {
        if (present.PresentType() != (ulong)PresentType.Item)
        {
            throw new ArgumentException("present_type が違う!");
        }

        var itemId = present.PresentElementId();
        Item = BaseItemsPeer.RetrieveByPK(itemId);
    }
}

/// <summary>
/// One class serves the three currency-like present types, which have no element record. In place
/// of an element it carries a localized name and an icon sprite name.
/// </summary>
public class EtcPresentInfo : PresentInfo
{
    public string PresentName { get; private set; }
    public string IconSpriteName { get; private set; }

    public EtcPresentInfo(PresentListBody.PlayerPresent.Present response) : base(response)
    {
        // PresentType here is the property the base constructor has already set from the data.
        SetupForPresentType(PresentType);
    }

    public EtcPresentInfo(Presents present) : base(present)
    {
        SetupForPresentType(PresentType);
    }

    /// <summary>
    /// Maps each accepted type to its localization key. Any other type throws before the icon name
    /// is set.
    /// </summary>
    private void SetupForPresentType(PresentType type)
    {
        switch (type)
        {
            case PresentType.PurchasedCoin:
                PresentName = Localization.Get("DIC_COMMON_PURCHASE_COIN");
                break;
            case PresentType.Gold:
                PresentName = Localization.Get("DIC_COMMON_FREE_COIN");
                break;
            case PresentType.AdditionalEquipmentInventory:
                PresentName = Localization.Get("DIC_PRESENT_TYPE_ADDITIONAL_EQUIPMENT_INVENTORY");
                break;
            default:
                throw new ArgumentException("present_type が違う!");
        }

        IconSpriteName = NameHelper.GetCommonAtlasPresentIcon(type);
    }
}

/// <summary>
/// A chat stamp present; its element id names a stamp category.
/// </summary>
public class ChatStampPresentInfo : PresentInfo
{
	public StampCategories StampCategory { get; private set; }
	
	public ChatStampPresentInfo(PresentListBody.PlayerPresent.Present response) : base(response)
	{
		if (response.present_type != (byte)PresentType.ChatStamp)
        {
            throw new ArgumentException("present_type が違う!");
        }

        var id = response.present_element_id;
        StampCategory = BaseStampCategoriesPeer.RetrieveByPK(id);
	}

	public ChatStampPresentInfo(Presents present) : base(present)
	{
		if (present.PresentType() != (ulong)PresentType.ChatStamp)
        {
            throw new ArgumentException("present_type が違う!");
        }

        var id = present.PresentElementId();
        StampCategory = BaseStampCategoriesPeer.RetrieveByPK(id);
	}
}
