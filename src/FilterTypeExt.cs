/// <summary>
/// Checks whether a FilterType bit mask selects a given element, gender, equipment type or
/// equipment category. Each domain enum value is first mapped to its single matching FilterType bit
/// by a GetFilterType overload, and that bit is then tested against the mask with HasFlag. Values
/// with no mapping become None, and every IsMatch method returns false for them instead of testing
/// the mask. Two static masks define which bits belong to the character group and to the equipment
/// group. The IsNo...Bits methods report whether a mask has no bit set in one dimension.
/// </summary>
internal static class FilterTypeExt
{
    /// <summary>
    /// Five element bits plus the two gender bits. IsMatchFilterGroup tests against this mask when
    /// the group is Character.
    /// </summary>
    private static readonly FilterType characterFilterGroupBits = FilterType.Fire
        | FilterType.Water
        | FilterType.Wood
        | FilterType.Light
        | FilterType.Dark
        | FilterType.Man
        | FilterType.Woman;

    /// <summary>
    /// Holds the same element bits as the character mask plus every equipment-type and category
    /// bit, but no gender bits.
    /// </summary>
    private static readonly FilterType equipmentFilterGroupBits = FilterType.Fire
        | FilterType.Water
        | FilterType.Wood
        | FilterType.Light
        | FilterType.Dark
        | FilterType.Weapon
        | FilterType.Armor
        | FilterType.Accessory
        | FilterType.ManArmor
        | FilterType.WomanArmor
        | FilterType.Dagger
        | FilterType.Sword
        | FilterType.Sword_shield
        | FilterType.Sword_both
        | FilterType.Ax
        | FilterType.Spear
        | FilterType.Bow
        | FilterType.Magic_black
        | FilterType.Magic_white
        | FilterType.Magic_tool_black
        | FilterType.Magic_tool_white
        | FilterType.Knuckle;

    /// <summary>
    /// True only when every bit of targetType is also set in filterBits. A target made of several
    /// bits therefore needs all of them, not just one.
    /// </summary>
    public static bool HasFlag(this FilterType filterBits, FilterType targetType)
    {
        return (filterBits & targetType) == targetType;
    }

    public static bool IsMatchFilterGroup(this FilterType filterType, FilterGroupType filterGroup)
    {
        switch (filterGroup)
        {
            case FilterGroupType.Character:
                // The group mask is the receiver and filterType is the target, so every bit of
                // filterType must belong to the group. For example, Fire|Man matches Character,
                // but Fire|Weapon does not, because Weapon is outside the character mask.
                return characterFilterGroupBits.HasFlag(filterType);
            case FilterGroupType.Equipment:
                return equipmentFilterGroupBits.HasFlag(filterType);
            // Any other group value matches nothing.
            default:
                return false;
        }
    }

    public static bool IsMatchElementType(this FilterType filterBits, ElementType elementType)
    {
        var targetFilterType = GetFilterType(elementType);
        // An element without a FilterType bit is reported as no match rather than being tested
        // against the mask.
        if (targetFilterType == FilterType.None)
        {
            return false;
        }

        return filterBits.HasFlag(targetFilterType);
    }

    public static bool IsMatchGenderType(this FilterType filterBits, Characters.GenderType genderType)
    {
        // Only Man and Woman map to a bit. Any other gender value ends here with false.
        var targetFilterType = GetFilterType(genderType);
        if (targetFilterType == FilterType.None)
        {
            return false;
        }

        return filterBits.HasFlag(targetFilterType);
    }

    public static bool IsMatchEquipmentType(this FilterType filterBits, Equipments.EquipmentType equipmentType)
    {
        var targetFilterType = GetFilterType(equipmentType);
        if (targetFilterType == FilterType.None)
        {
            return false;
        }

        return filterBits.HasFlag(targetFilterType);
    }

    public static bool IsMatchWeaponCategory(this FilterType filterBits, EquipmentCategoryType equipmentCategory)
    {
        // Categories that IsWeaponCategory and IsArmorCategory both reject fail before any
        // mapping. Only categories that pass this check and have a case in GetFilterType can
        // match.
        if (!equipmentCategory.IsWeaponCategory() && !equipmentCategory.IsArmorCategory())
        {
            return false;
        }

        var targetFilterType = GetFilterType(equipmentCategory);
        if (targetFilterType == FilterType.None)
        {
            return false;
        }

        return filterBits.HasFlag(targetFilterType);
    }

    /// <summary>
    /// Looks only at the five element bits and ignores all others. For example, Man|Weapon gives
    /// true, while Fire|Man gives false.
    /// </summary>
    public static bool IsNoElementTypeBits(this FilterType filterBits)
    {
        return !filterBits.HasFlag(FilterType.Fire)
            && !filterBits.HasFlag(FilterType.Water)
            && !filterBits.HasFlag(FilterType.Wood)
            && !filterBits.HasFlag(FilterType.Light)
            && !filterBits.HasFlag(FilterType.Dark);
    }

    /// <summary>
    /// True when neither gender bit is set, whatever other bits the mask holds.
    /// </summary>
    public static bool IsNoGenderTypeBits(this FilterType filterBits)
    {
        return !filterBits.HasFlag(FilterType.Man)
            && !filterBits.HasFlag(FilterType.Woman);
    }

    /// <summary>
    /// Covers only the three equipment-type bits. Category bits such as Sword do not count here.
    /// </summary>
    public static bool IsNoEquipmentTypeBits(this FilterType filterBits)
    {
        return !filterBits.HasFlag(FilterType.Weapon)
            && !filterBits.HasFlag(FilterType.Armor)
            && !filterBits.HasFlag(FilterType.Accessory);
    }

    /// <summary>
    /// Covers all fourteen category bits that GetFilterType(EquipmentCategoryType) can return,
    /// including ManArmor and WomanArmor. This keeps it in line with IsMatchWeaponCategory.
    /// </summary>
    public static bool IsNoWeaponCategoryBits(this FilterType filterBits)
    {
        return !filterBits.HasFlag(FilterType.Dagger)
            && !filterBits.HasFlag(FilterType.Sword)
            && !filterBits.HasFlag(FilterType.Sword_shield)
            && !filterBits.HasFlag(FilterType.Sword_both)
            && !filterBits.HasFlag(FilterType.Ax)
            && !filterBits.HasFlag(FilterType.Spear)
            && !filterBits.HasFlag(FilterType.Bow)
            && !filterBits.HasFlag(FilterType.Magic_black)
            && !filterBits.HasFlag(FilterType.Magic_white)
            && !filterBits.HasFlag(FilterType.Magic_tool_black)
            && !filterBits.HasFlag(FilterType.Magic_tool_white)
            && !filterBits.HasFlag(FilterType.Knuckle)
            && !filterBits.HasFlag(FilterType.ManArmor)
            && !filterBits.HasFlag(FilterType.WomanArmor);
    }

    /// <summary>
    /// Maps each element one-to-one onto the FilterType bit of the same name. Other values return
    /// None.
    /// </summary>
    private static FilterType GetFilterType(ElementType elementType)
    {
        switch (elementType)
        {
            case ElementType.Fire:
                return FilterType.Fire;
            case ElementType.Water:
                return FilterType.Water;
            case ElementType.Wood:
                return FilterType.Wood;
            case ElementType.Light:
                return FilterType.Light;
            case ElementType.Dark:
                return FilterType.Dark;
            default:
                return FilterType.None;
        }
    }

    /// <summary>
    /// Gender counterpart of the element mapping. Only Man and Woman have bits.
    /// </summary>
    private static FilterType GetFilterType(Characters.GenderType genderType)
    {
        switch (genderType)
        {
            case Characters.GenderType.Man:
                return FilterType.Man;
            case Characters.GenderType.Woman:
                return FilterType.Woman;
            default:
                return FilterType.None;
        }
    }

    /// <summary>
    /// Maps Weapon, Armor and Accessory to their bits. Anything else returns None.
    /// </summary>
    private static FilterType GetFilterType(Equipments.EquipmentType equipmentType)
    {
        switch (equipmentType)
        {
            case Equipments.EquipmentType.Weapon:
                return FilterType.Weapon;
            case Equipments.EquipmentType.Armor:
                return FilterType.Armor;
            case Equipments.EquipmentType.Accessory:
                return FilterType.Accessory;
            default:
                return FilterType.None;
        }
    }

    /// <summary>
    /// Gives each of the fourteen listed categories its own FilterType bit. Any other category
    /// returns None, which IsMatchWeaponCategory turns into false.
    /// </summary>
    private static FilterType GetFilterType(EquipmentCategoryType weaponCategoryType)
    {
        switch (weaponCategoryType)
        {
            case EquipmentCategoryType.Dagger:
                return FilterType.Dagger;
            case EquipmentCategoryType.Sword:
                return FilterType.Sword;
            case EquipmentCategoryType.Sword_shield:
                return FilterType.Sword_shield;
            case EquipmentCategoryType.Sword_both:
                return FilterType.Sword_both;
            case EquipmentCategoryType.Ax:
                return FilterType.Ax;
            case EquipmentCategoryType.Spear:
                return FilterType.Spear;
            case EquipmentCategoryType.Bow:
                return FilterType.Bow;
            case EquipmentCategoryType.Magic_black:
                return FilterType.Magic_black;
            case EquipmentCategoryType.Magic_white:
                return FilterType.Magic_white;
            case EquipmentCategoryType.Magic_tool_black:
                return FilterType.Magic_tool_black;
            case EquipmentCategoryType.Magic_tool_white:
                return FilterType.Magic_tool_white;
            case EquipmentCategoryType.Knuckle:
                return FilterType.Knuckle;
            case EquipmentCategoryType.ManArmor:
                return FilterType.ManArmor;
            case EquipmentCategoryType.WomanArmor:
                return FilterType.WomanArmor;
            default:
                return FilterType.None;
        }
    }
}
