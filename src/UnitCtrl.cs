using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

public class UnitCtrl: BasePageCtrl
{
    public enum MotionPackType {
        Basic,
        Preview,
        Battle,
    }
    /// <summary>
    /// Replaced by every CreateUnits call, so the most recent caller receives the batch result.
    /// </summary>
    private System.Action<SpineUnit[]> createUnitsFinishHandler;
    private Queue<Request> reqUnitQueue = new Queue<Request>();
    /// <summary>
    /// Holds units created so far in the current batch; cleared after delivery.
    /// </summary>
    private List<SpineUnit> createdTempUnitList = new List<SpineUnit>();

    public UnitCtrl(){
    }

    public void CreatePreviewUnitFromUnit(ulong? unitID, System.Action<SpineUnit> callback)
    {
        // CreatePreviewUnitFromUnit builds the preview from the unit's weapon equipped in slot 1
        // of type Weapon and the unit's selected looks armor. When no such equipment is found,
        // null is passed as the inventory id.
        PlayerUnits unit = Main.Model.User.GetPlayerUnit(unitID);
        PlayerUnitEquipments equip = Main.Model.User.GetPlayerUnitEquipment(unit.Id(), Equipments.EquipmentType.Weapon, 1);
        Characters character = unit.Character;
        ulong selectedUnitLooksArmorID = Main.Model.User.GetPlayerUnitLooksArmorID(unitID);
        // Builds Spine character units from three asset names (body, armor, weapon) and a motion
        // pack name. Preview creation resolves a player's unit or equipment ids into those names,
        // sets the breath animation, then hands back the unit. Batch creation queues requests and
        // creates units one after another, with each completion starting the next. All units go,
        // in request order, to one stored callback. The queue, temporary list and callback are
        // instance state shared by every batch call.
        CreatePreviewUnitFromEquipments(unit.CharacterId(), equip != null ? equip.StockEquipmentId() : null, selectedUnitLooksArmorID, character.WeaponId(), character.BustSize(), callback);
    }

    public void CreatePreviewUnitFromEquipments(ulong characterID,
        ulong? inventoryMainWeaponID,
        ulong armorID,
        ulong defaultWeaponID,
        BustSizeType bustSizeType,
        System.Action<SpineUnit> callback)
    {
        // When the lookup returns null, bare hands and the Unarmed animation are used.
        var weapon = Main.Model.User.GetEquipmentInventory(inventoryMainWeaponID);
        var weaponModelId = weapon == null ? Equipments.BARE_HAND_ID : weapon.EquipmentId();
        var weaponCategory = weapon == null ? Equipments.AnimationType.Unarmed : weapon.AnimationType;
        this.CreatePreviewUnit(weaponCategory, characterID, armorID, weaponModelId, bustSizeType, callback);
    }

    public void CreatePreviewUnit(Equipments.AnimationType weaponCategory,
        ulong bodyID,
        ulong armorID,
        ulong weaponID,
        BustSizeType bustSizeType,
        System.Action<SpineUnit> callback)
    {
        // Create a preview unit.
        SpineHelper.UnitData unitData = new SpineHelper.UnitData(
            CreateMotionType(MotionPackType.Preview, weaponCategory),
            bustSizeType,
            CreateAssetName(bodyID, armorID, weaponID));

        // The breath animation is set before the callback runs, so callers receive a unit already
        // set to breathe.
        Main.Unit.CreateSpineUnit(
            unitData,
            (SpineUnit unit) => {
                // 待機アニメを再生
                unit.SetAnimation(
                    MotionPreviewAnimationNames.breath.GetAnimationName(),
                    true,
                    null);
                    callback(unit);
            });
    }
        
    /// <summary>
    /// Requests join the shared queue. With an empty array and an empty queue, the callback is
    /// invoked at once with an empty array.
    /// </summary>
    public void CreateUnits(Request[] requests, System.Action<SpineUnit[]> callback)
    {
        // Convert to queue from requests array.
        foreach (Request req in requests) {
            reqUnitQueue.Enqueue(req);
        }

        // Store to callback handler object.
        createUnitsFinishHandler = callback;

        // Creating a unit with a stored request queue.
        ProcessCreatingUnitFromRequestQueue();
    }

    /// <summary>
    /// The next request is dequeued only from the previous creation's callback, which keeps
    /// creations sequential and results in request order.
    /// </summary>
    private void ProcessCreatingUnitFromRequestQueue() {
        if (reqUnitQueue.Count > 0) {
            // Create a unit.
            Request req = reqUnitQueue.Dequeue();

            // Create SpineUnit.
            Main.Unit.CreateSpineUnit(
                req.motionType,
                req.bustSizeType,
                req.assetNames,
                (SpineUnit newUnit) => {

                    // Store the created unit.
                    createdTempUnitList.Add(newUnit);

                    // For creating next unit.
                    ProcessCreatingUnitFromRequestQueue();
            });
        } else {

            // Callback units.
            createUnitsFinishHandler(createdTempUnitList.ToArray());

            // Clear units for next callback.
            createdTempUnitList.Clear();
        }
    }

    /// <summary>
    /// Order is body, armor, weapon. Example: characterId 12 gives "character_sd_12" as the first
    /// name.
    /// </summary>
    public static string[] CreateAssetName(ulong characterId, ulong armorID, ulong weaponID)
    {
        return new string[] { 
            string.Format("character_sd_{0}", characterId),
            NameHelper.GetAvatarArmorAssetName(armorID),
            NameHelper.GetAvatarWeaponAssetName(weaponID)};
    }

    /// <summary>
    /// Fields are passed unchanged to Main.Unit.CreateSpineUnit; motionType is a name in the form
    /// CreateMotionType produces.
    /// </summary>
    public class Request
    {
        public string motionType;
        public string[] assetNames;
        public BustSizeType bustSizeType;
        public Request(string motionType, string[] assetNames, BustSizeType bustSizeType)
        {
            this.motionType = motionType;
            this.assetNames = assetNames;
            this.bustSizeType = bustSizeType;
        }
    }

    /// <summary>
    /// Uses the lowercase weapon enum name. Example: Preview with Sword gives
    /// "motion_preview_sword", while Basic ignores the weapon. A pack type outside the switch
    /// returns null.
    /// </summary>
    public static string CreateMotionType(MotionPackType motionPackType, Equipments.AnimationType weaponType) {
        string motionName = null;

        // None falls back to sword motions, since there is no motion asset name for it.
        if (weaponType == Equipments.AnimationType.None) { weaponType = Equipments.AnimationType.Sword; }
        string weaponTypeStr = weaponType.ToString().ToLower();
        switch (motionPackType) {
            case MotionPackType.Preview:
                motionName = string.Format("motion_preview_{0}", weaponTypeStr);
                break;
            case MotionPackType.Basic:
                motionName = "motion_basic";
                break;
            case MotionPackType.Battle:
                motionName = string.Format("motion_weapon_{0}", weaponTypeStr);
                break;
        }

        return motionName;
    }
}
