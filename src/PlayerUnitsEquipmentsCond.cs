/*
 * Builds a PUT to player_units/equipment that sets the full loadout of several units in one
 * request. Each UpdatedEquipmentList is flattened into keys indexed by its position in the array,
 * so all the values for the unit at index i share that index.
 */
using BestHTTP;

public class PlayerUnitsEquipmentsCond : BaseCond
{
    /// <summary>
    /// One unit's equipment; each slot id is nullable, and accessoryIds may hold any number of
    /// entries.
    /// </summary>
    public class UpdatedEquipmentList
    {
        public ulong playerUnitId;
        public ulong? weaponId;
        public ulong? subWeaponId;
        public ulong? effectualArmorId;
        public ulong? appearanceArmorId;
        public ulong?[] accessoryIds;
    }

    public PlayerUnitsEquipmentsCond(UpdatedEquipmentList[] equipmentLists) : base(HTTPMethods.Put, "player_units/equipment", true)
    {
        for (var i = 0; i < equipmentLists.Length; i++)
        {
            AddParam(string.Format("player_unit_id[{0}]", i), equipmentLists[i].playerUnitId.ToString());
            // Null slot ids are still passed to AddParam, so every slot key is sent for every unit
            // rather than skipped.
            AddParam(string.Format("main_weapon_id[{0}]", i), equipmentLists[i].weaponId.ToString());
            AddParam(string.Format("sub_weapon_id[{0}]", i), equipmentLists[i].subWeaponId.ToString());
            AddParam(string.Format("effectual_armor_id[{0}]", i), equipmentLists[i].effectualArmorId.ToString());
            AddParam(string.Format("appearance_armor_id[{0}]", i), equipmentLists[i].appearanceArmorId.ToString());
            for (var j = 0; j < equipmentLists[i].accessoryIds.Length; j++)
            {
                // Accessory keys carry two indices, the unit and then the slot; unit 1 with two
                // accessories adds accessory_id[1][0] and accessory_id[1][1].
                AddParam(string.Format("accessory_id[{0}][{1}]", i, j), equipmentLists[i].accessoryIds[j].ToString());
            }
        }
    }
}
