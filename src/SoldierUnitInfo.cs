/*
 * Holds the body, armor and weapon ids, weapon animation type and bust size that determine a
 * soldier's model. Request builds a new UnitCtrl request on every read. It uses battle motions for
 * the weapon type, an asset name built from the three ids, and the bust size.
 */
using System;

[Serializable]
public class SoldierUnitInfo
{
    public ulong BodyID { get { return bodyID; } }
    public ulong ArmorID { get { return armorID; } }
    public ulong WeaponID { get { return weaponID; } }
    public Equipments.AnimationType WeaponType { get { return weaponType; } }
    public BustSizeType BustSizeType { get { return bustSizeType; } }
    public UnitCtrl.Request Request
    {
        get
        {
            return new UnitCtrl.Request(UnitCtrl.CreateMotionType(UnitCtrl.MotionPackType.Battle, weaponType), UnitCtrl.CreateAssetName(bodyID, armorID, weaponID), bustSizeType);
        }
    }

    private ulong bodyID;
    private ulong armorID;
    private ulong weaponID;
    private Equipments.AnimationType weaponType;
    private BustSizeType bustSizeType;

    public SoldierUnitInfo(ulong bodyID, ulong armorID, ulong weaponID, Equipments.AnimationType weaponType, BustSizeType bustSizeType)
    {
        this.bodyID = bodyID;
        this.armorID = armorID;
        this.weaponID = weaponID;
        this.weaponType = weaponType;
        this.bustSizeType = bustSizeType;
    }
}
