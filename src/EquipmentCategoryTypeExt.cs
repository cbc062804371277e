/// <summary>
/// Classifies equipment categories by the enum's numeric values. A category is a weapon if its
/// value lies between Dagger and Knuckle inclusive, and armor if it lies between ManArmor and
/// WomanArmor inclusive, so any enum member declared inside those ranges joins that group. Only
/// Accessory counts as an accessory.
/// </summary>
internal static class EquipmentCategoryTypeExt
{
    private const int WEAPON_CATEGORY_MIN = (int)EquipmentCategoryType.Dagger;
    private const int WEAPON_CATEGORY_MAX = (int)EquipmentCategoryType.Knuckle;
    private const int ARMOR_CATEGORY_MIN = (int)EquipmentCategoryType.ManArmor;
    private const int ARMOR_CATEGORY_MAX = (int)EquipmentCategoryType.WomanArmor;

    public static bool IsWeaponCategory(this EquipmentCategoryType category)
    {
        return WEAPON_CATEGORY_MIN <= (int)category && (int)category <= WEAPON_CATEGORY_MAX;
    }

    public static bool IsArmorCategory(this EquipmentCategoryType category)
    {
        return ARMOR_CATEGORY_MIN <= (int)category && (int)category <= ARMOR_CATEGORY_MAX;
    }

    public static bool IsAccessoryCategory(this EquipmentCategoryType category)
    {
        return category == EquipmentCategoryType.Accessory;
    }
}
