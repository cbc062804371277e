/*
 * Bundles a player unit with its equipped inventories to answer two questions: which armor the
 * unit shows, and what its total status is. GetStatus computes the status from the unit's
 * equipment parameters, level, equipped inventories and extra status. It computes this only on the
 * first call and keeps the result for later calls.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UnitInfo
{
    public PlayerUnits unit { get; private set; }
    public EquipmentInventory mainWeaponInventory { get; private set; }
    public EquipmentInventory subWeaponInventory { get; private set; }
    public EquipmentInventory[] accessoryInventories { get; private set; }
    public EquipmentInventory armorInventory { get; private set; }
    public PlayerUnitEquipments looksArmorUnitEquipment { get; private set; }
    public EquipmentInventory looksArmorInventory { get; private set; }
    public List<EquipmentInventory> optionalEquippedInventories { get; private set; }
    public ElementType elementType { get; private set; }

    public ulong LooksArmorID
    {
        get
        {
            // A looks entry with a stock equipment id takes priority. If it is marked as default
            // armor, the character's own armor is shown. Otherwise the looks inventory's equipment
            // is shown, or the character's armor if that inventory is null. With no such entry,
            // the equipped armor is used, or the character's armor if none is equipped.
            if (looksArmorUnitEquipment != null && looksArmorUnitEquipment.StockEquipmentId() != null)
            {
                if (looksArmorUnitEquipment.IsDefaultArmor)
                {
                    return unit.Character.ArmorId();
                }
                else
                {
                    return looksArmorInventory != null ? looksArmorInventory.EquipmentId() : unit.Character.ArmorId();
                }
            }
            else
            {
                return armorInventory != null ? armorInventory.EquipmentId() : unit.Character.ArmorId();
            }
        }
    }

    private StatusData? cachedStatus;

    public UnitInfo(PlayerUnits unit,
        EquipmentInventory mainWeaponInventory,
        EquipmentInventory subWeaponInventory,
        EquipmentInventory[] accessoryInventories,
        EquipmentInventory armorInventory,
        PlayerUnitEquipments looksArmorUnitEquipment,
        EquipmentInventory looksArmorInventory,
        List<EquipmentInventory> optionalEquippedInventories,
        ElementType elementType)
    {
        this.unit = unit;
        this.mainWeaponInventory = mainWeaponInventory;
        this.subWeaponInventory = subWeaponInventory;
        this.accessoryInventories = accessoryInventories;
        this.armorInventory = armorInventory;
        this.looksArmorUnitEquipment = looksArmorUnitEquipment;
        this.looksArmorInventory = looksArmorInventory;
        this.optionalEquippedInventories = optionalEquippedInventories;
        this.elementType = elementType;
    }

    /// <summary>
    /// Applies the same rule to raw ids. An appearance id of 0 falls to the character's armor
    /// without consulting the effectual id. A null appearance id uses the effectual id, and two
    /// nulls use the character's armor. So (0, 7) gives the character's armor, while (null, 7)
    /// gives 7.
    /// </summary>
    public static ulong GetLooksArmorId(ulong? appearanceArmorId, ulong? effectualArmorId, ulong characterId)
    {
        if (appearanceArmorId != null)
        {
            if (appearanceArmorId.Value != 0)
            {
                return appearanceArmorId.Value;
            }
        }
        else if (effectualArmorId != null)
        {
            return effectualArmorId.Value;
        }

        return BaseCharactersPeer.RetrieveByPK(characterId).ArmorId();
    }

    public StatusData GetStatus()
    {
        // The cache is never cleared, so every call after the first returns the first computed
        // value.
        if (cachedStatus != null) return cachedStatus.Value;

        cachedStatus = StatusUtility.GetStatusData(
            unit.CharacterEquipments,
            unit.CharacterParameter,
            unit.Level(),
            mainWeaponInventory,
            subWeaponInventory,
            accessoryInventories,
            armorInventory,
            unit.AdditionalStatus,
            optionalEquippedInventories);

        return cachedStatus.Value;
    }
}
