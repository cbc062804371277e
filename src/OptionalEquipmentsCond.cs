/*
 * Builds a PUT to optional_equipments that passes three nullable id arrays, one for each of the
 * weapon, armor and accessory keys, to AddCommaSeparatedParam.
 */
using BestHTTP;


public class OptionalEquipmentsCond : BaseCond
{
    public OptionalEquipmentsCond(ulong?[] weaponIds, ulong?[] armorIds, ulong?[] accessoryIds) : base(HTTPMethods.Put, "optional_equipments", true)
    {
        AddCommaSeparatedParam("weapon", weaponIds);
        AddCommaSeparatedParam("armor", armorIds);
        AddCommaSeparatedParam("accessory", accessoryIds);
    }
}
