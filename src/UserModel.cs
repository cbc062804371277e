/*
 * Keeps a client-side cache of one player's account and game state and wraps the server requests
 * that read or change it. StartPlayersSelfSync fills every cached list and the player record from
 * a single response. Most request methods then send a condition object through Model.Api.Request,
 * unpack the MessagePack body with ObjectPacker on success, merge the returned entities into the
 * same lists, and only then call the completion callback. Query methods read those lists to build
 * view data such as UnitInfo, party and equipment list entries, follow relations and promotion
 * offers. Account identity (uuid, player code, social-link flag, policy agreement) lives in
 * PlayerPrefs, and the registration, token refresh and transfer methods decide when it is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using BestHTTP;
using System.Security.Cryptography;
using MsgPack;


public class UserModel : BaseModel
{
    /// <summary>
    /// Transfer type that DataTransferByTransferCode passes to DataTransfer; the social path passes
    /// the value from GetSocialTransferType instead.
    /// </summary>
    private const int TRANSFER_TYPE_TRANSFER_CODE = 3;

    /// <summary>
    /// Public bounds for a transfer-code password length, at most 22 and at least 8;
    /// ChangeTransferCodePassword sends the password as given without checking them itself.
    /// </summary>
    public static readonly int TransferCodePasswordMaxLength = 22;
    public static readonly int TransferCodePasswordMinLength = 8;
    /// <summary>
    /// Accessory slots per unit: GetUnitInfo queries accessory numbers 1 through this value, and
    /// GetUpdatedEquipmentList builds three accessory ids to match.
    /// </summary>
    private const int ACCESSORY_MAX_NUMBER = 3;
    /// <summary>
    /// IsAdult returns true when the age it obtains is at least this value.
    /// </summary>
    private const int AGE_BORDER_LINE = 20;

    /// <summary>
    /// PlayerPrefs key for the player code that each StartPlayersSelfSync copies from the server;
    /// ResetPlayerPrefsForTransfer deletes it.
    /// </summary>
    private const string PP_PLAYER_CODE = "PP_PLAYER_CODE";
    /// <summary>
    /// PlayerPrefs int key for the social-link flag, 1 when linked and 0 otherwise, written by
    /// SetAccountLinkFlag and read by IsLinkedAccount.
    /// </summary>
    private const string PP_ACCOUNT_LINK = "PP_ACCOUNT_LINK";
    /// <summary>
    /// PlayerPrefs key for the uuid sent with token requests; SaveUuid is the only writer, and it
    /// is called only after a registration or transfer request succeeds.
    /// </summary>
    private const string PP_ACCOUNT_UUID_KEY = "PP_ACCOUNT_UUID_KEY";

    /// <summary>
    /// Unity serializes this field; it is the cached player record that SetPlayer guards and
    /// StartPlayersInitialize resets to null.
    /// </summary>
    [SerializeField]
    Players player;
    public Players Player { get { return player; } }
    /// <summary>
    /// In-memory copy of the uuid, filled lazily by the Uuid getter and overwritten by SaveUuid.
    /// </summary>
    string uuid;
    /// <summary>
    /// Resolves the uuid in three steps: the field if non-empty, else the PlayerPrefs value, else a
    /// new value from GenerateUuid. Whichever is found is cached in the field, so later reads
    /// return it directly. A generated value stays only in the field, because PlayerPrefs is
    /// written only through SaveUuid.
    /// </summary>
    public string Uuid
    {
        get
        {
            if (!string.IsNullOrEmpty(uuid))
            {
                return uuid;
            }
            // 次回以降はローカルに保存されたUuidをセットする．
            if (PlayerPrefs.HasKey(PP_ACCOUNT_UUID_KEY))
            {
                uuid = PlayerPrefs.GetString(PP_ACCOUNT_UUID_KEY);
            }
            else
            {
                // 未Uuid保存→GenerateUuid→Generate(サーバー新規登録を試みて失敗)する場合はUuidは存在しない．
                // そんな場合はGenerateで新規にUuidを作成し，一応仮保存しておく．
                uuid = GenerateUuid();
            }
            return uuid;
        }
    }

    string GenerateUuid()
    {
        // Format "N" yields 32 hex digits without hyphens. Every call gives a new value, so a
        // caller that sends an id and later saves the same id must keep it in a local, as
        // RegisterAccount and DataTransfer do.
        var id = System.Guid.NewGuid().ToString("N");
        return id;
    }

    void SaveUuid(string uuid)
    {
        // Field and PlayerPrefs are updated together and Save is called at once, so the next Uuid
        // read and a later app start both see this id.
        this.uuid = uuid;
        PlayerPrefs.SetString(PP_ACCOUNT_UUID_KEY, uuid);
        PlayerPrefs.Save();
    }

    public string PlayerCode
    {
        get
        {
            // Read straight from PlayerPrefs on every access; with no stored key the null default
            // comes back.
            return PlayerPrefs.GetString(PP_PLAYER_CODE, null);
        }
    }

    /// <summary>
    /// The GameModel goes to BaseModel; the Model member used throughout supplies Api, Mst,
    /// IsDuringPeriod and OnNetworkError.
    /// </summary>
    public UserModel(GameModel model) : base(model) { }

    /// <summary>
    /// Immutable pair of a transfer code and its expiry as an unsigned number, both set once in the
    /// constructor.
    /// </summary>
    public class TransferCode
    {
        public TransferCode(string code, ulong expireTime)
        {
            Code = code;
            ExpireTime = expireTime;
        }

        public string Code { get; private set; }
        public ulong ExpireTime { get; private set; }
    }
    // 本体
    List<Parties> parties = new List<Parties>();

    /// <summary>
    /// These public properties return the live lists rather than copies; ReplaceListFromArray
    /// clears and refills in place, so a reference taken earlier still shows the current contents.
    /// </summary>
    public List<Parties> Parties { get { return parties; } }
    List<PlayerUnits> playerUnits = new List<PlayerUnits>();
    public List<PlayerUnits> PlayerUnits { get { return playerUnits; } }
    List<EquipmentInventory> equipmentInventories = new List<EquipmentInventory>();
    List<QuestResults> questResults = new List<QuestResults>();
    List<ItemInventory> itemInventories = new List<ItemInventory>();

    public List<ItemInventory> ItemInventories { get { return itemInventories; } }
    List<OptionalEquipments> optionalEquipments = new List<OptionalEquipments>();
    public List<OptionalEquipments> OptionalEquipments { get { return optionalEquipments; } }
    List<PlayerUnitEquipments> playerUnitEquipments = new List<PlayerUnitEquipments>();
    public List<PlayerUnitEquipments> PlayerUnitEquipmentList { get { return playerUnitEquipments; } }
    List<Follows> follows = new List<Follows>();
    List<PlayerStamps> playerChatStamps = new List<PlayerStamps>();
    List<PlayerMissionResults> playerMissionResults = new List<PlayerMissionResults>();
    public List<PlayerMissionResults> PlayerMissionResults { get { return playerMissionResults; } }
    List<PlayerReleasedChapters> playerReleasedChapters = new List<PlayerReleasedChapters>();
    public List<PlayerReleasedChapters> PlayerReleasedChapters { get { return playerReleasedChapters; } }
    List<PlayerQuestStamps> playerQuestStamps = new List<PlayerQuestStamps>();
    List<PlayerGachaCounts> playerGachaCounts = new List<PlayerGachaCounts>();
    public List<PlayerGachaCounts> PlayerGachaCounts { get { return playerGachaCounts; } }
    List<PlayerPromotionPresents> playerPromotionPresents = new List<PlayerPromotionPresents>();

    #region SetterGetter
    /// <summary>
    /// Accepts a new player record only when it is at least as fresh as the cached one. With no
    /// cached player the value is stored at once, so the later checks compare it with itself and it
    /// stays. Example: cached id 7 updated at 100; a value with id 7 and 120 replaces it, one with
    /// 90 is ignored, one with id 8 is ignored, and null leaves the cache as it is. Because
    /// StartPlayersInitialize sets player to null, the next call after it accepts whatever record
    /// arrives.
    /// </summary>
    public void SetPlayer(Players value)
    {
        // 初回Nullは特別に格納OKとする．
        if (player == null)
        {
            player = value;
        }
        // 渡す(尻尾の)オブジェクト情報がなければ更新は必要ない．
        if (value == null)
        {
            return;
        }
        // 既存のキャッシュと渡す情報のIDが異なる場合は何かの不具合がある．
        if (value.Id() != player.Id())
        {
            return;
        }
        // 既存のキャッシュにあるupdated_atが渡す情報より新しい場合は更新しない．
        if (value.UpdatedAt() < player.UpdatedAt())
        {
            return;
        }
        // updated_atが渡す情報と同じ場合は何もしない．意味はないが．
        // updated_atが渡す情報より古い場合は更新する．キャッシュが破棄された場合などはNullになってしまうので．
        player = value;
    }

    public void SetPlayerCode(string code)
    {
        // Stored and saved at once so PlayerCode returns it immediately and after a restart.
        PlayerPrefs.SetString(PP_PLAYER_CODE, code);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Compares the player's numeric tutorial progress with the enum's value, so any progress at or
    /// beyond that value counts as cleared; example: progress 5 clears every type valued 5 or less.
    /// While no player is cached the answer is false.
    /// </summary>
    public bool IsCleardTutorial(TutorialClearType clearType)
    {
        if (Player == null)
        {
            return false;
        }

        return Player.Tutorial() >= (ulong)clearType;
    }

    /// <summary>
    /// プレイヤーが保持しているアイテムを追加または更新する
    /// </summary>
    /// <param name="item">プレイヤーが持っている or 増減があったItemInventoryオブジェクト</param>
    public void AddOrUpdateItemInventories(ItemInventory item)
    {
        // Merging is delegated to UpdatableEntity.AddOrUpdate; these single and array overloads
        // all target the same lists that StartPlayersSelfSync replaces wholesale.
        UpdatableEntity.AddOrUpdate(item, itemInventories);
    }

    public void AddOrUpdateItemInventories(ItemInventory[] items)
    {
        UpdatableEntity.AddOrUpdate(items, itemInventories);
    }

    /// <summary>
    /// プレイヤーが保持しているアイテムを追加または更新する
    /// </summary>
    /// <param name="equip">プレイヤーが持っているor増減があったEquipmentInventoryオブジェクト</param>
    public void AddOrUpdateEquipmentInventory(EquipmentInventory equip)
    {
        UpdatableEntity.AddOrUpdate(equip, equipmentInventories);
    }

    public void AddOrUpdateEquipmentInventory(EquipmentInventory[] equips)
    {
        UpdatableEntity.AddOrUpdate(equips, equipmentInventories);
    }

    public void AddOrUpdateOptionalEquipments(OptionalEquipments[] optionalEquips)
    {
        UpdatableEntity.AddOrUpdate(optionalEquips, optionalEquipments);
    }

    public void AddOrUpdateQuestResults(QuestResults[] results)
    {
        UpdatableEntity.AddOrUpdate(results, questResults);
    }

    public void AddOrUpdatePlayerUnits(PlayerUnits unit)
    {
        UpdatableEntity.AddOrUpdate(unit, playerUnits);
    }

    public void AddOrUpdatePlayerUnits(PlayerUnits[] units)
    {
        UpdatableEntity.AddOrUpdate(units, playerUnits);
    }

    public void AddOrUpdatePlayerQuestStamps(PlayerQuestStamps playerQuestStamps)
    {
        UpdatableEntity.AddOrUpdate(playerQuestStamps, this.playerQuestStamps);
    }

    public void AddOrUpdatePlayerGachaCounts(PlayerGachaCounts newPlayerGachaCount)
    {
        UpdatableEntity.AddOrUpdate(newPlayerGachaCount, playerGachaCounts);
    }

    public void AddOrUpdatePlayerChatStamps(PlayerStamps[] playerChatStamps)
    {
        UpdatableEntity.AddOrUpdate(playerChatStamps, this.playerChatStamps);
    }
    #endregion

    #region Masterとの仮リンク
    //プレイヤーの選択中パーティー
    public Parties GetParty(ulong? id)
    {
        // The match also requires id.HasValue, so a null id finds nothing instead of a party whose
        // id is 0; the first match wins.
        return parties.Find((e) => e.Id() == id.GetValueOrDefault() && id.HasValue);
    }

    public Parties GetSelectedParty()
    {
        // Reads SelectedPartyId from the cached player, so a player must be cached; returns null
        // when that id is null or not among the cached parties.
        return GetParty(player.SelectedPartyId());
    }

    public List<Parties> GetNumberSortedParties()
    {
        // Sorting a copy keeps the cached parties in load order, which GetPartySelectInfos
        // iterates; List.Sort is unstable, so parties with equal Number may come back in either
        // order.
        var sortedParties = new List<Parties>(parties);
        sortedParties.Sort(((a, b) => a.Number().CompareTo(b.Number())));
        return sortedParties;

    }
    //パーティー中のユニットのID取得
    public PlayerUnits GetPlayerUnit(ulong? id)
    {
        // Same null rule as GetParty: a null id returns null.
        return playerUnits.Find((e) => e.Id() == id.GetValueOrDefault() && id.HasValue);
    }

    public PlayerUnits GetPlayerUnitByCharacter(Characters character)
    {
        // First unit whose CharacterId equals the character's Id, or null when no such unit is
        // cached; GetPromotionPresentsForPromotion uses the null case to detect characters the
        // player does not own.
        return playerUnits.Find(e => e.CharacterId() == character.Id());
    }
    //選択中パーティーのID取得
    public PlayerUnits[] GetSelectedPartyUnits()
    {
        Parties party = GetSelectedParty();

        // With no selected party the result is an empty array, so CalcTotalStatusOfCurrentParty
        // sums to zero.
        if (party == null)
        {
            return new PlayerUnits[0];
        }
        // Results follow the order of the cached unit list, not the party's slot order, and empty
        // or uncached slots simply drop out; GetSelectedPartiesSortUnits keeps slot positions
        // instead.
        return playerUnits.FindAll(e => e.Id() == party.PlayerUnit1Id() || e.Id() == party.PlayerUnit2Id() || e.Id() == party.PlayerUnit3Id()).ToArray();
    }

    public PlayerUnits[] GetSelectedPartiesSortUnits()
    {
        Parties party = GetSelectedParty();
        if (party == null)
        {
            return new PlayerUnits[0];
        }

        return GetSortUnits(party);
    }
    /// <summary>
    /// Same slot-ordered result as the selected-party variant but for any party the caller passes;
    /// the party must be non-null.
    /// </summary>
    public PlayerUnits[] GetCurrentPartiesSortUnits(Parties party)
    {
        return GetSortUnits(party);
    }
    private PlayerUnits[] GetSortUnits(Parties party)
    {
        // Always three entries indexed by slot: leader, then member 1, then member 2. An id of 0
        // leaves the slot null without searching, and an id with no cached unit also yields null;
        // example: ids (4, 0, 9) with unit 9 not cached give [unit 4, null, null].
        PlayerUnits[] units = new PlayerUnits[3];
        units[0] = party.PlayerUnit1Id() != 0 ?
                        playerUnits.Find(e => e.Id() == party.PlayerUnit1Id()) : null;
        units[1] = party.PlayerUnit2Id() != 0 ?
                        playerUnits.Find(e => e.Id() == party.PlayerUnit2Id()) : null;
        units[2] = party.PlayerUnit3Id() != 0 ?
                        playerUnits.Find(e => e.Id() == party.PlayerUnit3Id()) : null;
        return units;
    }

    public PlayerUnits GetLeaderUnit()
    {
        // Reads LeaderUnitId from the player record, which is a separate value from slot 1 of the
        // selected party used by GetSelectedPartyLeaderUnit.
        return GetPlayerUnit(player.LeaderUnitId());
    }
    public PlayerUnits GetSelectedPartyLeaderUnit()
    {
        // Expects GetSelectedParty to return a party, since its slot ids are read directly; the
        // result is the unit in slot 1 or null if that unit is not cached.
        Parties party = GetSelectedParty();
        PlayerUnits leaderUnit = playerUnits.Find(e => e.Id() == party.PlayerUnit1Id());
        return leaderUnit;
    }

    public PlayerUnits GetSelectedPartyMember1Unit()
    {
        Parties party = GetSelectedParty();
        // Member 1 is slot 2 and member 2 is slot 3, so member numbers run one behind slot
        // numbers.
        return playerUnits.Find(e => e.Id() == party.PlayerUnit2Id());
    }

    public PlayerUnits GetSelectedPartyMember2Unit()
    {
        Parties party = GetSelectedParty();
        return playerUnits.Find(e => e.Id() == party.PlayerUnit3Id());
    }

    public List<PlayerUnits> GetEvolutionAvailableUnits()
    {
        // A unit qualifies only when it has reached its parameter's MaxLevel and the parameter
        // names an evolution type; max-level units without an evolution type are left out.
        return playerUnits.FindAll(d => d.Level() >= d.CharacterParameter.MaxLevel() && d.CharacterParameter.EvolutionTypeId().HasValue);
    }

    public QuestResults[] GetQuestResults(ulong questId)
    {
        // All results for the quest; an empty array when none are cached.
        return questResults.FindAll(e => e.QuestId() == questId).ToArray();
    }

    public bool IsCleardQuest(ulong questId)
    {
        // Any cached result for the quest counts as cleared, whatever that result holds.
        return questResults.Any(result => result.QuestId() == questId);
    }

    public ulong GetQuestClearCount(ulong questId)
    {
        // The clear count comes from the quest stamp record, not from questResults; no stamp means
        // 0.
        var count = playerQuestStamps.Find(e => e.QuestId() == questId);
        return count != null ? count.Count() : 0;
    }

    public bool IsChapterReleased(ulong chapterID)
    {
        // A chapter counts as released only while its own start/end window is current according to
        // Model.IsDuringPeriod, so a cached record outside its period reads as not released.
        return playerReleasedChapters.Find(d => d.ChapterId() == chapterID && Model.IsDuringPeriod(d.StartsAtDateTime(), d.EndsAtDateTime())) != null;
    }

    public EquipmentInventory GetEquipmentInventory(ulong? equipmentInventoryId)
    {
        // A null id returns null, as in GetParty.
        return equipmentInventories.Find(d => d.Id() == equipmentInventoryId.GetValueOrDefault() && equipmentInventoryId.HasValue);
    }

    public EquipmentInventory GetEquipmentInventory(ulong unitID, Equipments.EquipmentType equipmentType, ulong number = 0)
    {
        // Two-step lookup: the slot entry in playerUnitEquipments gives a stock equipment id,
        // which is then found in equipmentInventories. The result is null when the slot entry is
        // missing, its stock id is null, or that inventory is not cached. number defaults to 0,
        // which matches only entries stored with number 0.
        PlayerUnitEquipments pue = GetPlayerUnitEquipment(unitID, equipmentType, number);
        return pue != null ? equipmentInventories.Find(d => d.Id() == pue.StockEquipmentId().GetValueOrDefault() && pue.StockEquipmentId().HasValue) : null;
    }

    public EquipmentInventory GetBareHandEquipmentInventory()
    {
        // First bare-hand entry in the inventory, or null when there is none.
        return equipmentInventories.Find(d => d.EquipmentType == Equipments.EquipmentType.BareHand);
    }

    public List<EquipmentInventory> GetEquipmentInventoriesByEquipmentType(Equipments.EquipmentType equipmentType)
    {
        return equipmentInventories.FindAll(d => d.EquipmentType == equipmentType);
    }

    public List<EquipmentInventory> GetEquipmentInventoriesWithoutBareHand()
    {
        // IsEquipInventoryFull counts this list, so bare-hand entries never count against the
        // inventory limit.
        return equipmentInventories.FindAll(d => d.EquipmentType != Equipments.EquipmentType.BareHand);
    }

    public ItemInventory GetItemInventoryByItemId(ulong itemId)
    {
        // First entry for the item id, or null when the player holds none.
        return itemInventories.Find(d => d.ItemId() == itemId);
    }

    public ulong GetItemInventoryCountByItemId(ulong itemId)
    {
        var itemInventory = GetItemInventoryByItemId(itemId);
        // An item that is not in the inventory counts as 0.
        return itemInventory != null ? itemInventory.Count() : 0;
    }

    public ulong GetItemInventoryCountByKeyItemType(Items.KeyItemType keyItemType)
    {
        // The enum's numeric value is used directly as the item id, so each KeyItemType member
        // must equal the id of its item.
        return GetItemInventoryCountByItemId((ulong)keyItemType);
    }

    public List<ItemInventory> GetItemInventoriesForCharacterEnhance(PlayerUnits unit)
    {

        // && binds tighter than ||, so the character check applies only to
        // SpecialSkillLevelUpBasedOnChara items and the rarity check only to
        // SpecialSkillLevelUpBasedOnRarity items; CharacterEnhance and parameter-up items are
        // always included. Example: a BasedOnChara item whose Value is 12 is listed only for a
        // unit whose CharacterId is 12.
        return itemInventories.FindAll
        (
            d =>
            d.ItemType == global::ItemType.CharacterEnhance ||
            d.ItemType.IsParameterUpItem() ||
            d.ItemType == global::ItemType.SpecialSkillLevelUpBasedOnChara && d.Value == unit.CharacterId() ||
            d.ItemType == global::ItemType.SpecialSkillLevelUpBasedOnRarity && d.Value == unit.Character.MinRarity
        );
    }

    public List<EquipmentInventory> GetEnhanceAvailableEquipmentInventories()
    {
        // Only equipment still below its MaxLevel can be enhanced.
        return equipmentInventories.FindAll(d => d.Level() < d.EquipmentParameter.MaxLevel());
    }

    public List<EquipmentInventory> GetEvolutionAvailableEquipmentInventories()
    {
        // Equipment counterpart of GetEvolutionAvailableUnits: at max level and with an evolution
        // type id.
        return equipmentInventories.FindAll(d => d.Level() >= d.EquipmentParameter.MaxLevel() && d.Equipment.EvolutionTypeId().HasValue);
    }

    public bool IsEquipmentBeingUnitEquipped(ulong equipmentInventoryId)
    {
        // True when any unit slot holds the given stock id; slots with a null id never match, even
        // when the id asked for is 0.
        PlayerUnitEquipments result = playerUnitEquipments.Find(e => e.StockEquipmentId().GetValueOrDefault() == equipmentInventoryId && e.StockEquipmentId().HasValue);
        return result != null;
    }

    public bool IsEquipmentBeingUnitEquipped(EquipmentInventory equipmentInventory)
    {
        // Same test as the id overload, taking the id from the inventory record.
        PlayerUnitEquipments result = playerUnitEquipments.Find(e => e.StockEquipmentId().GetValueOrDefault() == equipmentInventory.Id() && e.StockEquipmentId().HasValue);
        return result != null;
    }

    public bool IsEquipmentBeingOptionalEquipped(EquipmentInventory equipmentInventory)
    {

        // Linear scan over the optional slots; null stock ids are skipped by the HasValue check.
        foreach (OptionalEquipments optionalEquip in optionalEquipments)
        {
            if (optionalEquip.StockEquipmentId().GetValueOrDefault() == equipmentInventory.Id() && optionalEquip.StockEquipmentId().HasValue)
            {
                return true;
            }
        }
        return false;
    }

    public List<EquipmentInventory> GetOptionalEquippedInventories()
    {
        // Calls IsEquipmentBeingOptionalEquipped for every inventory entry, so the cost grows with
        // inventory size times optional-slot count.
        return equipmentInventories.FindAll(d => IsEquipmentBeingOptionalEquipped(d));
    }

    /// <summary>
    /// Gathers a unit's equipment slot by slot: weapon numbers 1 and 2 (main and sub), accessory
    /// numbers 1 to 3, armor number 1, and armor number 2 both as the raw slot entry and as its
    /// inventory record. Empty slots become null entries, so the accessories array always has three
    /// elements. The element type comes from the unit's status at its current level, and the
    /// optional-equipment list passed in does not depend on the unit.
    /// </summary>
    public UnitInfo GetUnitInfo(PlayerUnits unit)
    {
        // プレイヤーキャラ情報
        EquipmentInventory weapon = GetEquipmentInventory(unit.Id(), Equipments.EquipmentType.Weapon, 1);
        EquipmentInventory subWeapon = GetEquipmentInventory(unit.Id(), Equipments.EquipmentType.Weapon, 2);
        List<EquipmentInventory> accessories = new List<EquipmentInventory>();
        // accessoryNumber runs 0, 1, 2 and becomes slot numbers 1, 2, 3 through the +1.
        for (ulong accessoryNumber = 0; accessoryNumber < ACCESSORY_MAX_NUMBER; accessoryNumber++)
        {
            EquipmentInventory acc = GetEquipmentInventory(unit.Id(), Equipments.EquipmentType.Accessory, accessoryNumber + 1);
            accessories.Add(acc);
        }
        EquipmentInventory armor = GetEquipmentInventory(unit.Id(), Equipments.EquipmentType.Armor, 1);
        PlayerUnitEquipments looksArmor = GetPlayerUnitEquipment(unit.Id(), Equipments.EquipmentType.Armor, 2);
        EquipmentInventory looksArmorInv = GetEquipmentInventory(unit.Id(), Equipments.EquipmentType.Armor, 2);
        ElementType highestElementType = unit.CharacterParameter.GetStatus(unit.Level()).HighestElementType;

        return new UnitInfo(unit, weapon, subWeapon, accessories.ToArray(), armor, looksArmor, looksArmorInv,
                            GetOptionalEquippedInventories(), highestElementType);
    }

    public List<UnitInfo> GetUnitInfos(List<PlayerUnits> units)
    {
        // One UnitInfo per input unit, in input order; nothing is filtered here.
        List<UnitInfo> unitInfos = new List<UnitInfo>();
        foreach (var unit in units)
        {
            UnitInfo unitInfo = GetUnitInfo(unit);
            unitInfos.Add(unitInfo); // Add
        }
        return unitInfos;
    }

    public List<CharacterListInfo> GetSortedFilteredCharacterListInfos(List<PlayerUnits> units, SortType sortType, SortOrder sortOrder, FilterType filterTypeBits)
    {

        // Filter with the filter bits and Sort with the sort type and order run on the full
        // UnitInfo list before any entries are made, so the output follows the sorted order. The
        // label text depends on the sort type, and rarity stars show only when sorting by rarity.
        IEnumerable<UnitInfo> sortedUnitInfos = GetUnitInfos(units).Filter(filterTypeBits).Sort(sortType, sortOrder);

        List<CharacterListInfo> characterListInfos = new List<CharacterListInfo>();
        foreach (var unitInfo in sortedUnitInfos)
        {
            CharacterListInfo characterListInfo = new CharacterListInfo
                (
                    unitInfo: unitInfo,
                    labelText: unitInfo.GetUnitThumbnailLabelAlongWithSortType(sortType),
                    showRarityStars: sortType == SortType.Rarity
                );

            characterListInfos.Add(characterListInfo);
        }

        return characterListInfos;
    }
    /// <summary>
    /// Same filter-then-sort pipeline as the character list, adding an evolution flag that is true
    /// only when the unit is at max level and has a post-evolution parameter, so units that cannot
    /// evolve yet still appear but unflagged.
    /// </summary>
    public List<CharacterEvolutionListInfo> GetSortedFilteredCharacterEvolutionListInfos(List<PlayerUnits> units, SortType sortType, SortOrder sortOrder, FilterType filterTypeBits)
    {
        IEnumerable<UnitInfo> sortedUnitInfos = GetUnitInfos(units).Filter(filterTypeBits).Sort(sortType, sortOrder);

        List<CharacterEvolutionListInfo> characterEvolutionListInfos = new List<CharacterEvolutionListInfo>();
        foreach (var unitInfo in sortedUnitInfos)
        {
            CharacterEvolutionListInfo characEvoListInfo = new CharacterEvolutionListInfo
            (
                unitInfo: unitInfo,
                labelText: unitInfo.GetUnitThumbnailLabelAlongWithSortType(sortType),
                showRarityStars: sortType == SortType.Rarity,
                isEvolutionaryLevel: unitInfo.unit.Level() >= unitInfo.unit.CharacterParameter.MaxLevel() && unitInfo.unit.CharacterParameterAfterEvolution != null
            );

            characterEvolutionListInfos.Add(characEvoListInfo);
        }

        return characterEvolutionListInfos;
    }

    /// <summary>
    /// The parameter named equipmentInventories shadows the field, so only the list the caller
    /// passes is filtered and sorted, not the whole cache. Each entry also records whether any unit
    /// slot or any optional slot holds that item.
    /// </summary>
    public List<EquipmentInfo> GetSortedFilteredEquipmentListInfos(List<EquipmentInventory> equipmentInventories, SortType sortType, SortOrder sortOrder, FilterType filterTypeBits)
    {
        IEnumerable<EquipmentInventory> sortedFilteredEquipmentInventories = equipmentInventories.Filter(filterTypeBits).Sort(sortType, sortOrder);

        List<EquipmentInfo> equipmentInfos = new List<EquipmentInfo>();
        foreach (var equipmentInventory in sortedFilteredEquipmentInventories)
        {
            EquipmentInfo equipInfo = new EquipmentInfo
                (
                    equipmentInventory: equipmentInventory,
                    labelText: equipmentInventory.GetEquipmentThumbnailLabelAlongWithSortType(sortType),
                    isUnitEquipped: IsEquipmentBeingUnitEquipped(equipmentInventory),
                    isOptionalEquipped: IsEquipmentBeingOptionalEquipped(equipmentInventory)
                );

            equipmentInfos.Add(equipInfo);
        }

        return equipmentInfos;
    }

    /// <summary>
    /// Same as the equipment list plus an evolution flag: level at or above MaxLevel and a non-null
    /// EvolutionEquipment.
    /// </summary>
    public List<EquipmentEvolutionListInfo> GetSortedFilteredEquipmentEvolutionListInfos(List<EquipmentInventory> equipmentInventories, SortType sortType, SortOrder sortOrder, FilterType filterTypeBits)
    {
        IEnumerable<EquipmentInventory> sortedFilteredEquipmentInventories = equipmentInventories.Filter(filterTypeBits).Sort(sortType, sortOrder);

        List<EquipmentEvolutionListInfo> equipmentEvlutionInfos = new List<EquipmentEvolutionListInfo>();
        foreach (var equipmentInventory in sortedFilteredEquipmentInventories)
        {
            EquipmentEvolutionListInfo equipEvoInfo = new EquipmentEvolutionListInfo
            (
                equipmentInventory: equipmentInventory,
                labelText: equipmentInventory.GetEquipmentThumbnailLabelAlongWithSortType(sortType),
                isUnitEquipped: IsEquipmentBeingUnitEquipped(equipmentInventory),
                isOptionalEquipped: IsEquipmentBeingOptionalEquipped(equipmentInventory),
                isEvolutionaryLevel: equipmentInventory.Level() >= equipmentInventory.EquipmentParameter.MaxLevel() && equipmentInventory.EvolutionEquipment != null
            );

            equipmentEvlutionInfos.Add(equipEvoInfo);
        }

        return equipmentEvlutionInfos;
    }

    public ulong GetPlayerUnitLooksArmorID(ulong? unitID)
    {
        // A null or unknown unit id returns 0; otherwise a full UnitInfo is built just to read
        // LooksArmorID.
        PlayerUnits playerUnit = GetPlayerUnit(unitID);

        if (playerUnit == null)
            return 0;

        UnitInfo unitInfo = GetUnitInfo(playerUnit);
        return unitInfo.LooksArmorID;
    }

    /// <summary>
    /// 指定したプレイヤーユニットが持つ指定したタイプの装備の、指定した番号(1~ただし4以上はない)の装備のマスター上での装備IDを取得する。
    /// </summary>
    /// <returns></returns>
    public PlayerUnitEquipments GetPlayerUnitEquipment(ulong unitID, Equipments.EquipmentType type, ulong number = 0)
    {
        // Unit id, type and number must all match; the first matching entry is returned, or null
        // when the unit has nothing in that slot.
        return playerUnitEquipments.Find
        (
            e => e.PlayerUnitId() == unitID &&
                 e.EquipmentType == type &&
                 e.Number() == number
        );
    }

    public ulong? GetPlayerUnitEquipmentId(ulong unitId, Equipments.EquipmentType equipmentType, ulong number = 0)
    {
        ulong? equipmentId = null;
        PlayerUnitEquipments playerUnitEquipment = GetPlayerUnitEquipment(unitId, equipmentType, number);
        // Null both when no slot entry exists and when the entry's stock id is null, so callers
        // cannot tell the two apart.
        equipmentId = playerUnitEquipment == null ? null : playerUnitEquipment.StockEquipmentId();
        return equipmentId;
    }

    public PlayerUnits GetPlayerUnitEquippingThisInventory(ulong equipmentInventoryId)
    {
        // Finds the unit slot that holds the item, then the unit owning that slot; null when no
        // unit slot holds it. Optional slots are not considered.
        PlayerUnitEquipments pue = playerUnitEquipments.Find(e => e.StockEquipmentId().GetValueOrDefault() == equipmentInventoryId && e.StockEquipmentId().HasValue);
        if (pue != null)
        {
            PlayerUnits pu = playerUnits.Find(d => d.Id() == pue.PlayerUnitId());
            return pu;
        }
        return null;
    }

    /// <summary>
    /// Builds one inner list per group in Items.EVOLUTION_SOURCE_ITEM_ID_LIST, keeping group and
    /// item order. Each entry carries the item id, the owned count (0 when not in the inventory),
    /// the count from its evolution requirement (0 when none), and the name and type from the item
    /// master. Example: a group of two ids yields an inner list of two entries in the same order.
    /// </summary>
    public List<List<EnhanceSpendItemInfo>> GetItemEvolutionInfoLists()
    {
        List<List<EnhanceSpendItemInfo>> evolutionInfoList = new List<List<EnhanceSpendItemInfo>>();
        foreach (var sourceItemIDList in Items.EVOLUTION_SOURCE_ITEM_ID_LIST)
        {
            List<EnhanceSpendItemInfo> currentVolutionInfoList = new List<EnhanceSpendItemInfo>();
            for (var idIndex = 0; idIndex < sourceItemIDList.Length; idIndex++)
            {
                // The master record for each id must exist, because its Name and ItemType are read
                // directly.
                var item = BaseItemsPeer.RetrieveByPK(sourceItemIDList[idIndex]);
                // 必須アイテム何個持っているか
                var itemInventory = GetItemInventoryByItemId(sourceItemIDList[idIndex]);
                var currentItemEvolutionInfo = ItemEvolutionRequirementsPeer.RetrieveBySourceItemId(sourceItemIDList[idIndex]);
                EnhanceSpendItemInfo evolutionInfo = new EnhanceSpendItemInfo(
                                                                    sourceItemIDList[idIndex],
                                                                    (ulong)(itemInventory == null ? 0 : itemInventory.Count()),
                                                                    (ulong)(currentItemEvolutionInfo == null ? 0 : currentItemEvolutionInfo.Count()),
                                                                    item.Name(),
                                                                    item.ItemType()
                                                                    );
                // 必須アイテム必要個数
                // 残りの所持数=所持数-必要数
                currentVolutionInfoList.Add(evolutionInfo);
            }
            evolutionInfoList.Add(currentVolutionInfoList);
        }
        return evolutionInfoList;
    }

    private UnitInfo GetUnitInfoOrDefault(PlayerUnits unit)
    {
        // Guards GetUnitInfo, which reads the unit's id immediately; a null unit gets
        // default(UnitInfo) instead.
        return unit != null ? GetUnitInfo(unit) : default(UnitInfo);
    }

    public List<PartySelectInfo> GetPartySelectInfos()
    {
        // One PartySelectInfo per cached party, built slot by slot as leader, member 1 and member
        // 2.
        List<PartySelectInfo> partyInfoList = new List<PartySelectInfo>();

        // ロード時はすでに時系列に並んでいるので並び替えはしない
        foreach (var party in parties)
        {
            // An empty slot or a unit that is not cached gives a default UnitInfo for that slot.
            UnitInfo unitInfo = GetUnitInfoOrDefault(GetPlayerUnit(party.PlayerUnit1Id()));
            UnitInfo unitInfo2 = GetUnitInfoOrDefault(GetPlayerUnit(party.PlayerUnit2Id()));
            UnitInfo unitInfo3 = GetUnitInfoOrDefault(GetPlayerUnit(party.PlayerUnit3Id()));
            PartySelectInfo partyInfo = new PartySelectInfo(
                                                        party: party,
                                                        leaderUnit: unitInfo,
                                                        member1Unit: unitInfo2,
                                                        member2Unit: unitInfo3);
            partyInfoList.Add(partyInfo);
        }

        return partyInfoList;
    }

    /// <summary>
    /// 現在のユーザと[PlayerID]idのフォロー関係があるかを判定する
    /// </summary>
    /// <param name="playerId"></param>
    /// <returns><c>true</c>, if following target was ised, <c>false</c> otherwise.</returns>
    public bool IsFollowingTarget(ulong playerId)
    {
        // Excludes the current player's own id, then looks for any cached follow whose target is
        // playerId; a player must be cached.
        return playerId != Player.Id() && follows.Find(d => d.TargetId() == playerId) != null;
    }

    public bool IsFollower(ulong playerId)
    {
        // Same self-exclusion, but looks for a cached follow created by playerId, meaning that
        // player follows someone in the cache.
        return playerId != Player.Id() && follows.Find(d => d.PlayerId() == playerId) != null;
    }

    /// <summary>
    /// フォロー状態(相互)フォローかを判定する
    /// </summary>
    /// <returns><c>true</c>, if mutual following was ised, <c>false</c> otherwise.</returns>
    /// <param name="playerId"></param>
    public bool IsMutualFollowing(ulong playerId)
    {
        // Mutual only when both records exist; each side scans the whole follows list.
        return IsFollowingTarget(playerId) && IsFollower(playerId);
    }

    /// <summary>
    /// 現在のユーザがフォローしている全てのフォロー対象Playerのリスト
    /// </summary>
    public List<Follows> GetFollowingTargets()
    {
        // Follows created by the current player; a player must be cached.
        return follows.FindAll(d => d.PlayerId() == Player.Id());
    }

    /// <summary>
    /// 現在のユーザをフォローしている全てのフォロワーのリスト
    /// </summary>
    public List<Follows> GetFollowers()

    {
        // Follows whose target is the current player.
        return follows.FindAll(d => d.TargetId() == Player.Id());
    }

    /// <summary>
    /// 現在のユーザをフォローされている（片思い)の人のリスト
    /// </summary>
    /// <returns></returns>
    public List<Follows> GetFollowersWithoutMutuals()
    {
        // Keeps followers the current player does not follow back; each follower runs
        // IsMutualFollowing, so the cost is the follower count times two list scans.
        List<Follows> result = new List<Follows>();

        var followers = GetFollowers();
        foreach (var follower in followers)
        {
            if (!IsMutualFollowing(follower.PlayerId()))
            {
                result.Add(follower);
            }
        }

        return result;
    }

    public IEnumerable<StampCategories> GetSendableChatStampCategories()
    {
        // One category per owned stamp entry, so two stamps in the same category yield that
        // category twice. Select and OrderBy are deferred, so the list is read when the result is
        // enumerated, not when this method returns.
        return playerChatStamps.Select(x => x.StampCategorie()).OrderBy(category => category.Id());
    }

    // 現在所持している装備の数がそのユーザが持てる最大装備数を満たしているか
    public bool IsEquipInventoryFull()
    {
        // The count leaves out bare-hand entries and is compared as ulong; example: a limit of 100
        // with 100 non-bare-hand items returns true, with 99 returns false.
        return (ulong)GetEquipmentInventoriesWithoutBareHand().Count >= player.EquipmentInventoryLimit;
    }

    public bool IsNullBirthday()
    {
        // True when the cached player has no birthday set; a player must be cached.
        return !player.BirthdayDateTime().HasValue;

    }

    public bool IsAdult(int currentYear, int currentMonth)
    {
        // No birthday counts as not adult.
        if (!player.BirthdayDateTime().HasValue)
            return false;
        DateTime birthDayTime = player.BirthdayDateTime().Value;
        // Only the year and month of the birthday are passed along with the given year and month;
        // the result is compared with AGE_BORDER_LINE, so 20 or more is adult.
        int age = U.CalcAge(currentYear, currentMonth, birthDayTime.Year, birthDayTime.Month);
        return age >= AGE_BORDER_LINE;
    }
    #endregion

    #region Api

    public void RegisterAccount(Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // A fresh uuid is sent with the API's encryption key and stored by SaveUuid only when the
        // server accepts it, after which Uuid returns it; onFailCallback receives the
        // isAppHandleError flag from the API layer.
        var uuid = GenerateUuid();
        Model.Api.Request(new AccountsRegisterCond(Model.Api.EncryptSecretKey, uuid),
        (isSucceeded, isAppHandleError, response) =>
        {
            // サーバーからAccounts新規登録が保留された際に使ったuuidを捨てる．
            if (!isSucceeded)
            {
                onFailCallback(isAppHandleError);
                return;
            }
            SaveUuid(uuid);
            onCompleteCallback();
        });
    }

    public void RefreshToken(Action<string> onSuccess, Action onTransferred, Action onNoRelatedAccount, Action<bool> onFailCallback)
    {
        // Requests a token for the current Uuid. Failures are checked in order: transferred
        // account, then no related account, each with its own callback, and anything else reaches
        // onFailCallback.
        Model.Api.Request(new AccountsRefreshTokenCond(Model.Api.EncryptSecretKey, Uuid),
        (succeeded, isAppHandledError, response) =>
        {
            if (succeeded)
            {
                var packer = new ObjectPacker();
                var body = packer.Unpack<AccountsRefreshTokenBody>(response.Data);
                // The body's token and expiry are installed with SetToken before onSuccess runs,
                // so code reacting to success already has them in place.
                Model.Api.SetToken(body.data, body.expires_at);
                // The master-data version is read from the response header and handed to onSuccess
                // as whatever GetFirstHeaderValue returns for that key.
                var masterDataVersion = response.GetFirstHeaderValue(ApiManager.MASTER_DATA_VERSION_HEADER_KEY);
                onSuccess(masterDataVersion);
                return;
            }

            // HTTPステータス： 404
            // Transferredの時はregisterが成功した状態なのでアプリとしては正常な状態で、ユーザ側が引継ぎに成功した時
            if (ApiManager.IsTransferredAccount(response))
            {
                onTransferred();
                return;
            }

            // HTTPステータス： 404
            // Transferredが希なのに対してNoRelatedAccountはたまに起こる。
            if (ApiManager.IsNoRelatedAccount(response))
            {
                onNoRelatedAccount();
                return;
            }


            // dataが取れないことは正しくは来ないハズなので
            onFailCallback(isAppHandledError);
            return;
        });
    }

    public void RefreshTokenOnAuthenticationError(Action onSuccess, Action<bool> onFailCallback)
    {
        // Wraps RefreshToken for re-authentication: the master-data version is dropped, and the
        // transferred and no-related-account outcomes are both reported as onFailCallback(false).
        RefreshToken(
            onSuccess: (masterDataVersion) =>
            {
                onSuccess();
            },
            onTransferred: () => { onFailCallback(false); },
            onNoRelatedAccount: () => { onFailCallback(false); },
            onFailCallback: onFailCallback
        );
    }

    /// <summary>
    /// 認証トークンが切れた際に再認証を行う
    /// </summary>
    /// <returns></returns>
    public bool IsNeedPlayersInitialize()
    {
        // True when no player is cached or the cached player has no selected party id.
        if (player == null) { return true; }
        return !player.SelectedPartyId().HasValue;
    }

    /// <summary>
    /// 認証トークンが切れた際に再認証を行う用
    /// </summary>
    /// <param name="onCompleteCallback"></param>
    /// <param name="onFailCallback"></param>
    public void StartPlayersInitialize(Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Failure goes to onFailCallback except for status 400, which takes the completion path.
        // Completing clears the cached player, so the next SetPlayer accepts whatever record
        // arrives regardless of id or updated_at.
        Model.Api.Request(new PlayersInitializeCond(),
        (isSucceeded, isAppHandleError, response) =>
        {
            // 認証トークンが切れた時にしか呼んでないので
            // 他のリクエストも成功してるのに、↑これ以外でStatus:400 203が来る想定はしないものとする
            if (!isSucceeded && response.StatusCode != 400)
            {
                onFailCallback(isAppHandleError);
                return;
            }
            // Model.Playersを削除して、ステージをリロードし、Players/self叩いて初期化処理を行う。
            player = null;
            onCompleteCallback();
        });
    }
    /// <summary>
    /// Full resync: on success the player record passes through SetPlayer and every cached list is
    /// replaced from one body. onCompleteCallback runs only when unpacking, replacing and the
    /// service-status check all pass.
    /// </summary>
    public void StartPlayersSelfSync(Action onCompleteCallback, Action<ApplicationStatus> onEndService, Action<bool, Exception> onFailCallback)
    {
        // Without an onEndService handler, an out-of-service status is turned into
        // onFailCallback(false, exception).
        if (onEndService == null)
            onEndService = status =>
            {
                onFailCallback(false, new System.Exception("サービス終了"));
            };
        Model.Api.Request(
            cond: new PlayersSelCond(),
            callback: (isSucceeded, isAppHandleError, response) =>
            {
                if (!isSucceeded)
                {
                    // A request failure is reported with a new empty Exception, so the callback
                    // always receives a non-null exception.
                    onFailCallback(isAppHandleError, new System.Exception());
                    return;
                }

                // Anything thrown while unpacking or copying goes to onFailCallback with that
                // exception; lists already replaced before the throw keep their new contents.
                try
                {
                    var packer = new ObjectPacker();

                    var body = packer.Unpack<PlayersSelfBody>(response.Data);

                    SetPlayer(body.player);
                    // ReplaceListFromArray clears first and treats a null array as empty, so a
                    // section missing from the body empties that cache.
                    ReplaceListFromArray(parties, body.parties);
                    ReplaceListFromArray(questResults, body.quest_results);
                    ReplaceListFromArray(playerUnits, body.player_units);
                    ReplaceListFromArray(equipmentInventories, body.equipment_inventory);
                    ReplaceListFromArray(itemInventories, body.item_inventory);
                    ReplaceListFromArray(optionalEquipments, body.optional_equipments);
                    ReplaceListFromArray(playerUnitEquipments, body.player_unit_equipments);
                    ReplaceListFromArray(follows, body.follows);
                    ReplaceListFromArray(playerChatStamps, body.player_stamps);
                    ReplaceListFromArray(playerMissionResults, body.player_mission_results);
                    ReplaceListFromArray(playerReleasedChapters, body.player_released_chapters);
                    ReplaceListFromArray(playerQuestStamps, body.player_quest_stamps);
                    ReplaceListFromArray(playerGachaCounts, body.player_gacha_counts);
                    ReplaceListFromArray(playerPromotionPresents, body.player_promotion_presents);

                    // Needs a cached player after SetPlayer; the server's player code is written
                    // to PlayerPrefs on every sync.
                    SetPlayerCode(player.PlayerCode());

                    // The status check comes after the cache update, so an out-of-service response
                    // still leaves the synced data in place but skips onCompleteCallback.
                    if (body.ApplicationStatus != ApplicationStatus.InService)
                    {
                        onEndService(body.ApplicationStatus);
                        return;
                    }
                }
                catch (Exception e)
                {
                    onFailCallback(isAppHandleError, e);

                    return;
                }

                // After a successful sync, the player id as text and the selected party's total
                // power cast to int are passed to the helper's SetUserID and SetUserLevel calls.
                if (player != null)
                {
                    TapjoyHelper.SetUserID(player.Id().ToString());
                    var totalPartyPower = CalcTotalStatusOfCurrentParty();
                    TapjoyHelper.SetUserLevel((int)totalPartyPower);
                }

                onCompleteCallback();
            }
        );
    }

    public void CheckFinishTutorial(string masterDataVersion, Action<bool> isFinishTutorial, Action<ApplicationStatus, Players> onEndService, Action<bool> onFailCallback)
    {
        // The extra master-data-version header is added just before the request, and ResetHeaders
        // runs first in the callback, so the header applies to this request only and is cleared on
        // both success and failure.
        Model.Api.AddHeader(new ApiManager.RequestHeader { key = ApiManager.MASTER_DATA_VERSION_HEADER_KEY, value = masterDataVersion });
        Model.Api.Request(
            cond: new PlayersSelCond(),
            callback: (bool isSucceeded, bool isAppHandleError, HTTPResponse response) =>
            {
                Model.Api.ResetHeaders();

                if (!isSucceeded)
                {
                    onFailCallback(isAppHandleError);
                    return;
                }

                var packer = new ObjectPacker();
                PlayersSelfBody body = packer.Unpack<PlayersSelfBody>(response.Data);
                // Nothing from this response is written to the cache; an out-of-service status
                // hands the unpacked player to onEndService instead of storing it.
                if (body.ApplicationStatus != ApplicationStatus.InService)
                {
                    onEndService(body.ApplicationStatus, body.player);
                    return;
                }

                // チュートリアルの最後「育成しよう」が完了した後、playersを更新する。
                // そこで送信されるプレイヤー名で最後のチュートリアル完了を保存する。
                isFinishTutorial(!string.IsNullOrEmpty(body.player.Name()));
            }
        );
    }

    // playerのnameやdescriptionを更新してキャッシュにセットする
    public void UpdatePlayers(Action onCompleteCallback, Action<bool, int> onFailCallback,
                            string name = null, string description = null)
    {
        // description,nameはnullを許容してるタイミングがある
        // (playerが決まっていない初回チュートリアル時など)
        var sendingName = name == null ? player.Name() : name;

        // A null name falls back to the cached player's name, so a player must be cached in that
        // case; description is sent as given, null included. Success stores the returned Players
        // through SetPlayer, and failure passes the HTTP status code along.
        Model.Api.Request(
            cond: new PlayersSelCond(sendingName, description),
            callback: (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    // モデルに更新
                    var packer = new ObjectPacker();
                    Players body = packer.Unpack<Players>(response.Data);
                    SetPlayer(body);
                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError, response.StatusCode);
                }
            }
        );
    }

    /// <summary>
    /// The body carries both unit slot entries and optional entries; slot entries merge through
    /// AddOrUpdatePlayerUnitEquipment and optional entries go one by one through
    /// UpdateOptionalEquipmentCache.
    /// </summary>
    public void UpdatePlayerUnitEquipments(PlayerUnitsEquipmentsCond.UpdatedEquipmentList[] equipmentLists, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        Model.Api.Request(
            new PlayerUnitsEquipmentsCond(equipmentLists),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    UpdatePlayerUnitsEquipmentBody.Body body = packer.Unpack<UpdatePlayerUnitsEquipmentBody.Body>(response.Data);
                    // モデルに更新
                    AddOrUpdatePlayerUnitEquipment(body.player_unit_equipments);

                    for (int i = 0; i < body.optional_equipments.Length; i++)
                    {
                        // Each returned optional entry replaces the cached one with the same Id,
                        // or is appended when none matches.
                        UpdateOptionalEquipmentCache(body.optional_equipments[i]);
                    }

                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    /// <summary>
    /// The three arrays give the optional slot ids per equipment type; RemoveOptionalEquipments
    /// builds them from the whole cached list. Returned optional entries replace cached ones by Id,
    /// and unit slot entries are merged only when the body includes them.
    /// </summary>
    public void UpdateOptionalEquipments(ulong?[] weaponIds, ulong?[] armorIds, ulong?[] accessoryIds,
                                        Action onCompleteCallback, Action<bool> onFailCallback)
    {
        Model.Api.Request(
            new OptionalEquipmentsCond(weaponIds, armorIds, accessoryIds),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    UpdateOptionalEquipmentBody.Body body = packer.Unpack<UpdateOptionalEquipmentBody.Body>(response.Data);
                    // モデルに更新
                    for (int i = 0; i < body.optional_equipments.Length; i++)
                    {
                        UpdateOptionalEquipmentCache(body.optional_equipments[i]);
                    }
                    // オプショナル装備を変更した際にPlayerUnitの入れ替わりもあった場合
                    if (body.player_unit_equipments != null)
                    {
                        AddOrUpdatePlayerUnitEquipment(body.player_unit_equipments);
                    }
                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    /// <summary>
    /// OptionalEquipmentから指定の装備を削除
    /// ※目的意識高めのメソッド付けてる
    /// </summary>
    /// <param name="removeInventoryIds">削除対象の装備Id</param>
    /// <param name="onCompleteCallback"></param>
    /// <param name="onFailCallback"></param>
    public void RemoveOptionalEquipments(ulong[] removeInventoryIds, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Rebuilds every optional slot per type in cached-list order, putting null where the stock
        // id is one being removed and keeping every other id. Example: weapon slots holding 5 and
        // 7 with removeInventoryIds [7] send weaponIds [5, null]. Entries of any other equipment
        // type are skipped by the switch.
        List<ulong?> weaponIds = new List<ulong?>();
        List<ulong?> armorIds = new List<ulong?>();
        List<ulong?> accessoryIds = new List<ulong?>();

        foreach (var equip in optionalEquipments)
        {
            // Empty slots stay null; only a present id found in removeInventoryIds becomes null.
            ulong? id = equip.StockEquipmentId().HasValue && removeInventoryIds.Contains(equip.StockEquipmentId().Value) ? null : equip.StockEquipmentId();
            switch ((Equipments.EquipmentType)equip.EquipmentType())
            {
                case Equipments.EquipmentType.Weapon:
                    weaponIds.Add(id);
                    break;
                case Equipments.EquipmentType.Armor:
                    armorIds.Add(id);
                    break;
                case Equipments.EquipmentType.Accessory:
                    accessoryIds.Add(id);
                    break;
            }
        }

        UpdateOptionalEquipments(weaponIds.ToArray(), armorIds.ToArray(), accessoryIds.ToArray(),
                                 onCompleteCallback, onFailCallback);
    }

    /// <summary>
    /// Sends only the parties whose unit-id sequence changed, then switches the selected party. The
    /// comparison is order-sensitive: [1, 2, 3] against [2, 1, 3] counts as changed. With no
    /// changes it goes straight to UpdateCurrentParty, or completes at once when selectPartyId is
    /// already selected.
    /// </summary>
    public void UpdateParties(ulong selectPartyId, IEnumerable<Parties.SimpleParty> parties, Action onCompleteCallback, Action<bool> onFailCallback)
    {

        // Where is deferred, so this predicate runs again each time updateParties is enumerated:
        // once for Count and again inside UpdateParty's ToArray.
        var updateParties = parties.Where(newParty =>
        {
            // パーティを見つける。どのIDのパーティが見つからなくても、上流でおかしいのでnullでクラッシュさせます。
            var oldParty = GetParty(newParty.id);

            // 格パーティのもつユニットIDのシーケンスが違うとき更新
            return !oldParty.GetUnitIDs().SequenceEqual(newParty.unitIds);
        });

        if (updateParties.Count() <= 0)
        {
            // パーティ更新なしパターン
            if (GetSelectedParty().Id() == selectPartyId)
            {
                // 現在パーティと同じIdの現在パーティ変更なしパターン
                onCompleteCallback();
            }
            else
            {
                // 現在パーティと違うIdの現在パーティ変更ありパターン
                UpdateCurrentParty(selectPartyId, onCompleteCallback, onFailCallback);
            }
        }
        else
        {
            // パーティ更新ありパターン

            UpdateParty(updateParties,
                onCompleteCallback: () =>
                {
                    // The selected-party change is sent only after the party update succeeds, so a
                    // failure there leaves the selection untouched.
                    UpdateCurrentParty(selectPartyId, onCompleteCallback, onFailCallback);
                },
                onFailCallback: onFailCallback);
        }
    }

    void UpdateParty(IEnumerable<Parties.SimpleParty> parties, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Each party returned in the body replaces the cached party with the same Number through
        // UpdatePartyCache.
        Model.Api.Request(
            new PartiesCond(parties.ToArray()),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    UpdateParties.Body body = packer.Unpack<UpdateParties.Body>(response.Data);
                    // モデルに更新
                    for (int i = 0; i < body.parties.Length; i++)
                    {
                        UpdatePartyCache(body.parties[i]);
                    }

                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void UpdateCurrentParty(ulong partyId, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // The response is unpacked as a Players record and stored through SetPlayer, which is
        // where GetSelectedParty reads the selected party id from.
        Model.Api.Request(
            new UpdateCurrentPartyCond(partyId),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    Players body = packer.Unpack<Players>(response.Data);

                    // モデルに更新
                    SetPlayer(body);

                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    /// <summary>
    /// Only the unit comes back from the server; item counts and gold are adjusted locally. itemIds
    /// and counts are parallel arrays, counts[i] being the amount of itemIds[i], and every id must
    /// be in the cached inventory. Example: itemIds [101] and counts [3] with 10 held leave 7, and
    /// spendGold is subtracted from the cached gold.
    /// </summary>
    public void EnhancePlayerUnit(ulong unitId, ulong[] itemIds, ulong[] counts, ulong spendGold, Action<PlayerUnits> onCompleteCallback, Action<bool> onFailCallback)
    {
        Model.Api.Request(
            new EnhancePlayerUnitCond(unitId, itemIds.ToArray(), counts.ToArray()),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    PlayerUnits body = packer.Unpack<PlayerUnits>(response.Data);
                    // モデルに更新
                    AddOrUpdatePlayerUnits(body);
                    for (int i = 0; i < itemIds.Length; i++)
                    {
                        // The lambda captures i, but List.Find runs synchronously inside the loop,
                        // so it sees the current index.
                        var itemInventory = itemInventories.Find(d => d.ItemId() == itemIds[i]);
                        var count = itemInventory.Count() - counts[i];
                        itemInventory.SetCount(count);
                    }
                    player.SetGold(player.Gold() - spendGold);
                    onCompleteCallback(body);
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void EvolvePlayerUnit(PlayerUnits unit, Action<PlayerUnits> onCompleteCallback, Action<bool> onFailCallback)
    {
        // The body carries the unit, the changed item stocks and the player; all three are merged
        // before the callback receives the returned unit.
        Model.Api.Request(
            new EvolvePlayerUnitCond(unit.Id()),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    EvolvePlayerUnitBody.Body body = packer.Unpack<EvolvePlayerUnitBody.Body>(response.Data);
                    // モデルに更新
                    AddOrUpdatePlayerUnits(body.player_unit);
                    AddOrUpdateItemInventories(body.stock_items);
                    SetPlayer(body.player);
                    onCompleteCallback(body.player_unit);
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void EnhanceEquipment(ulong baseStockEquipmentId, ulong[] compositeStockEquipmentIds, ulong spendGold, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // The server returns only the enhanced base item; each consumed material is removed from
        // the cache by id and spendGold is subtracted locally from the cached gold.
        Model.Api.Request(
            new EnhanceEquipmentCond(baseStockEquipmentId, compositeStockEquipmentIds),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    EquipmentInventory body = packer.Unpack<EquipmentInventory>(response.Data);
                    // モデルに更新
                    AddOrUpdateEquipmentInventory(body);
                    //いらない合成素材を外す
                    foreach (var spentEquipId in compositeStockEquipmentIds)
                    {
                        // A material id not in the cache gives null, and List.Remove then removes
                        // nothing.
                        var ei = equipmentInventories.Find(d => d.Id() == spentEquipId);
                        equipmentInventories.Remove(ei);
                    }
                    player.SetGold(player.Gold() - spendGold);
                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void EvolveEquipment(EquipmentInventory equipmentInventory, Action<EquipmentInventory> onCompleteCallback, Action<bool> onFailCallback)
    {
        // Merges the evolved equipment, the item stocks and the player from the body, then hands
        // the evolved equipment to the callback.
        Model.Api.Request(
            new EvolveEquipmentCond(equipmentInventory.Id()),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    EvolveEquipmentBody.Body body = packer.Unpack<EvolveEquipmentBody.Body>(response.Data);
                    // モデルに更新
                    AddOrUpdateEquipmentInventory(body.stock_equipment);
                    AddOrUpdateItemInventories(body.stock_items);
                    SetPlayer(body.player);
                    onCompleteCallback(body.stock_equipment);
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void ProtectEquipment(EquipmentInventory equipmentInventory, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // The response is the updated inventory record, merged by AddOrUpdateEquipmentInventory.
        Model.Api.Request(
            new ProtectEquipmentCond(equipmentInventory.Id()),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    EquipmentInventory body = packer.Unpack<EquipmentInventory>(response.Data);
                    // モデルに更新
                    AddOrUpdateEquipmentInventory(body);
                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void UnprotectEquipment(EquipmentInventory equipmentInventory, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Same shape as ProtectEquipment with the opposite request.
        Model.Api.Request(
            new UnprotectEquipmentCond(equipmentInventory.Id()),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    EquipmentInventory body = packer.Unpack<EquipmentInventory>(response.Data);
                    // モデルに更新
                    AddOrUpdateEquipmentInventory(body);
                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void SellEquipments(ulong[] sellEquipInventoryIds, Action<SellEquipmentsGainItemInfo[]> onCompleteCallback,
                              Action<bool> onFailCallback)
    {
        // Applies the returned player and item stocks and removes the sold ids from the cache,
        // then turns each gained item into an info with its master name from Model.Mst.GetItem and
        // its count, in response order.
        Model.Api.Request(
            new SellEquipmentsCond(sellEquipInventoryIds),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    SellEquipmentsBody.Body body = packer.Unpack<SellEquipmentsBody.Body>(response.Data);

                    SetPlayer(body.player);
                    AddOrUpdateItemInventories(body.stock_items);
                    RemoveEquipmentInventories(sellEquipInventoryIds);

                    var gainItemInfos = new List<SellEquipmentsGainItemInfo>();
                    foreach (var gainItem in body.gain_items)
                    {
                        var itemInfo = new SellEquipmentsGainItemInfo(
                                                gainItem.item_id,
                                                Model.Mst.GetItem(gainItem.item_id).Name(),
                                                gainItem.count);
                        gainItemInfos.Add(itemInfo);
                    }

                    onCompleteCallback(gainItemInfos.ToArray());
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            }
        );
    }

    public void EvolveItem(ulong evolvedItemId, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Merges both the evolved item's stock and the changed source stocks from the body.
        Model.Api.Request(
            new EvolveItemCond(evolvedItemId),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    EvolveItemBody.Body body = packer.Unpack<EvolveItemBody.Body>(response.Data);

                    AddOrUpdateItemInventories(body.evolved_stock_item);
                    AddOrUpdateItemInventories(body.stock_items);

                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            });
    }

    public void FollowTargets(ulong[] targetIds, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Each returned follow replaces the cached entry with the same Id, or is appended when
        // none matches.
        Model.Api.Request(
            new FollowCond(targetIds),
        (isSucceeded, isAppHandleError, response) =>
        {
            if (isSucceeded)
            {
                var packer = new ObjectPacker();
                FollowsBody.Body body = packer.Unpack<FollowsBody.Body>(response.Data);

                for (int i = 0; i < body.follows.Length; i++)
                {
                    UpdateFollowCache(body.follows[i]);
                }
                onCompleteCallback();
            }
            else
            {
                onFailCallback(isAppHandleError);
            }
        });
    }

    public void UnFollow(ulong playerId, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // The follow record is looked up by target before the request, so a follow of that player
        // must be cached; the same record's id is removed from the cache on success.
        Follows followData = follows.Find(d => d.TargetId() == playerId);
        Model.Api.Request(
            new UnFollowCond(followData.Id()),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    RemoveFollows(followData.Id());
                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            });
    }

    public void UpdateFollows(Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Replaces the whole follows cache, where FollowTargets only merges.
        Model.Api.Request(
            new GetFollowsCond(), (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    var packer = new ObjectPacker();
                    FollowsBody.Body body = packer.Unpack<FollowsBody.Body>(response.Data);
                    ReplaceListFromArray(follows, body.follows);
                    onCompleteCallback();
                }
                else
                {
                    onFailCallback(isAppHandleError);
                }
            });
    }

    public void UpdatePlayerMissionResult(Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // Merges the returned mission results into the cached list rather than replacing it.
        Model.Api.Request(new MissionsCond(), (isSucceeded, isAppHandleError, httpResponse) =>
        {
            if (isSucceeded)
            {
                var packer = new ObjectPacker();
                PlayerMissionResultBody.Body body = packer.Unpack<PlayerMissionResultBody.Body>(httpResponse.Data);
                AddOrUpdatePlayerMissionResults(body.player_mission_results);
                onCompleteCallback();
            }
            else
            {
                onFailCallback(isAppHandleError);
            }
        });
    }

    public void RequestInventorySpread(Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // The response is a Players record stored through SetPlayer; no other cache changes.
        Model.Api.Request(new InventorySpreadCond(), (isSucceeded, isAppHandleError, httpResponse) =>
        {
            if (isSucceeded)
            {
                var packer = new ObjectPacker();
                Players body = packer.Unpack<Players>(httpResponse.Data);
                SetPlayer(body);
                onCompleteCallback();
            }
            else
            {
                onFailCallback(isAppHandleError);
            }
        });
    }

    /// <summary>
    /// 全員は結果をキャッシュで持っているか、わからないので上書きする。
    /// </summary>
    /// <param name="updatedPlayerUnitEquipments"></param>
    public void AddOrUpdatePlayerUnitEquipment(PlayerUnitEquipments[] updatedPlayerUnitEquipments)
    {
        UpdatableEntity.AddOrUpdate(updatedPlayerUnitEquipments, playerUnitEquipments);
    }

    public void AddOrUpdatePlayerMissionResults(PlayerMissionResults[] playerMissionResults)
    {
        UpdatableEntity.AddOrUpdate(playerMissionResults, this.playerMissionResults);
    }

    public void RegisterPlayerBirthday(int year, int month, Action onCompleteCallback, Action<bool> onFailCallback)
    {
        // The returned Players goes through SetPlayer, which is where IsAdult and IsNullBirthday
        // read the birthday.
        Model.Api.Request(
            cond: new PlayerRegisterBirthdayCond(year, month),
        callback: (isSucceeded, isAppHandleError, response) =>
        {
            if (isSucceeded)
            {
                var packer = new ObjectPacker();
                Players body = packer.Unpack<Players>(response.Data);
                SetPlayer(body);
                onCompleteCallback();
            }
            else
            {
                onFailCallback(isAppHandleError);
            }
        });
    }

    public void AddOrUpdatePlayerReleasedChapters(PlayerReleasedChapters playerReleasedChapter)
    {
        // Single and array overloads both merge into the released-chapters list read by
        // IsChapterReleased.
        UpdatableEntity.AddOrUpdate(playerReleasedChapter, this.playerReleasedChapters);
    }

    public void AddOrUpdatePlayerReleasedChapters(PlayerReleasedChapters[] playerReleasedChapters)
    {
        UpdatableEntity.AddOrUpdate(playerReleasedChapters, this.playerReleasedChapters);
    }

    void ResetPlayerPrefsForTransfer()
    {
        // Clears prefs tied to the previous account before DataTransfer saves the new uuid; the
        // uuid key is not deleted because SaveUuid overwrites it right after. Deleting the link
        // key makes IsLinkedAccount read false until SetAccountLinkFlag writes it again.
        PlayerPrefs.DeleteKey(PP_PLAYER_CODE);
        PlayerPrefs.DeleteKey("ShopParentAgreement");
        PlayerPrefs.DeleteKey(PP_ACCOUNT_LINK);

        PlayerPrefs.Save();
    }

    #endregion
    #region TransferCode

    public void GetTransferCode(Action<string> onComplete, Action onNotFoundError, Action<Stylish.Error> onFail)
    {
        // Typed request whose response carries Error and Body. The not-found check runs first,
        // because a not-found response also has an Error and would otherwise reach onFail.
        Model.Api.Request<TransferCodeBody.Body>(new PlayersSelfTransferCodeGetCond(), response =>
        {
            if (ApiManager.IsErrorCode(response.Error, ErrorCode.TransferCodeNotFound))
            {
                onNotFoundError();
                return;
            }

            if (response.Error != null)
            {
                onFail(response.Error);
                return;
            }

            onComplete(response.Body.code);
        });
    }

    public void ChangeTransferCodePassword(string password, Action<string> onComplete, Action<Stylish.Error> onFail)
    {
        // The password is sent as given; on success the code from the body goes to onComplete.
        Model.Api.Request<TransferCodeBody.Body>(new PlayersSelfTransferCodePostCond(password), response =>
        {
            if (response.Error != null)
            {
                onFail(response.Error);
                return;
            }

            onComplete(response.Body.code);
        });
    }

    public void DataTransferByTransferCode(
        string code,
        string password,
        Action successCallback,
        Action<bool> errorCallback)
    {
        // Uses TRANSFER_TYPE_TRANSFER_CODE and passes the password; the master-data version from
        // the transfer is dropped.
        DataTransfer(
            TRANSFER_TYPE_TRANSFER_CODE,
            code,
            (masterDataVersion) => { successCallback(); },
            errorCallback,
            password);
    }

    #endregion
    #region Socialgame

    public void RequestEngageSocialGame(
        Action successCallback,
        Action socialLoginError,
        Action alreadyExistAnotherLinkedAccountError,
        Action<bool> errorCallback)
    {
        // Returns without doing anything when any callback is null.
        if (
            successCallback == null ||
            socialLoginError == null ||
            alreadyExistAnotherLinkedAccountError == null ||
            errorCallback == null)
        {
            return;
        }

        // The login request is sent only after authentication produces a social user id;
        // authentication failure goes to socialLoginError. Success stores the link flag as 1, and
        // an already-linked response gets its own callback.
        SocialHelper.Authenticate(
            (socialUserId) =>
            {
                Model.Api.Request(
                    new AccountsLoginCond(
                        encryptSecretKey: Model.Api.EncryptSecretKey,
                        social: GetSocialTransferType(),
                        social_id: socialUserId),
                    callback: (isSucceeded, isAppHandleError, response) =>
                    {
                        if (isSucceeded)
                        {
                            SetAccountLinkFlag(true);
                            successCallback();
                        }
                        else if (ApiManager.IsAlreadyLinkedSocialAccount(response))
                        {
                            alreadyExistAnotherLinkedAccountError();
                        }
                        else
                        {
                            errorCallback(isAppHandleError);
                        }
                    }
                );
            },
            () => { socialLoginError(); });
    }

    public void RequestUnlinkSocialGame(Action successCallback, Action<bool> errorCallback)
    {
        // Sends the logout for the same social type used by login and clears the link flag on
        // success.
        Model.Api.Request(
            new AccountsLogoutCond
            (
                social: GetSocialTransferType()
            ),
            callback: (isSucceeded, isAppHandleError, response) =>
            {
                if (isSucceeded)
                {
                    SetAccountLinkFlag(false);
                    successCallback();
                }
                else
                {
                    errorCallback(isAppHandleError);
                }
            }
        );
    }

    public bool IsLinkedAccount()
    {
        // A missing key reads as 0, so a device that was never linked reports false.
        return PlayerPrefs.GetInt(PP_ACCOUNT_LINK, 0) == 1;
    }

    void SetAccountLinkFlag(bool link)
    {
        PlayerPrefs.SetInt(PP_ACCOUNT_LINK, link ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void DataTransferBySocialGame(string socialUserId, Action<string> successCallback, Action<bool> errorCallback)
    {
        // On success the link flag is set before successCallback, which may be null; errorCallback
        // is called without a null check.
        DataTransfer(GetSocialTransferType(), socialUserId,
            (masterDataVersion) => { SetAccountLinkFlag(true); if (successCallback != null) successCallback(masterDataVersion); },
            errorCallback);
    }

    #endregion
    #region TransferType Common

    /// <summary>
    /// Key for the user policy version the player last agreed to; NeedAgreeUserPolicy and
    /// AgreeUserPolicy use it.
    /// </summary>
    private const string PP_KEY_AGREED_USER_POLICY_VERSION = "AGREED_USER_POLICY_VERSION";

    /// <summary>
    /// Shared by code and social transfers. A fresh uuid goes with the request; on success old
    /// account prefs are cleared, the uuid saved, the body's token installed and the master-data
    /// version passed on. On failure nothing local changes, so the device keeps its previous uuid.
    /// </summary>
    void DataTransfer(int transferType, string code, Action<string> successCallback, Action<bool> errorCallback, string password = null)
    {
        var uuid = GenerateUuid();
        Model.Api.Request(
            new AccountsTransferCond(Model.Api.EncryptSecretKey, transferType, code, uuid, password),
            (isSucceeded, isAppHandleError, response) =>
            {
                if (!isSucceeded)
                {
                    errorCallback(isAppHandleError);
                    return;
                }
                ResetPlayerPrefsForTransfer();
                SaveUuid(uuid);
                var packer = new ObjectPacker();
                var body = packer.Unpack<AccountsTransferBody>(response.Data);
                Model.Api.SetToken(body.data, body.expires_at);
                var masterDataVersion = response.GetFirstHeaderValue(ApiManager.MASTER_DATA_VERSION_HEADER_KEY);
                successCallback(masterDataVersion);
            }
        );
    }

    #endregion
    #region 今か

    private int GetSocialTransferType()
    {
        // Fixed social transfer type shared by login, logout and social data transfer.
        return 2;
    }

    #endregion


    #region Player


    void ReplaceListFromArray<T>(List<T> list, T[] array)
    {
        // Clears and refills in place so the list objects returned by the public properties stay
        // the same; a null array leaves the list empty.
        list.Clear();
        if (array != null) { list.AddRange(array); }
    }

    void UpdatePartyCache(Parties updateParty)
    {
        // なんてめんどくさいAPI１枚目
        var oldParty = parties.Find(data => data.Number() == updateParty.Number());
        parties.Remove(oldParty);
        parties.Add(updateParty);
    }

    void UpdateOptionalEquipmentCache(OptionalEquipments updatedOptionalEquipment)
    {
        // なんてめんどくさいAPI
        var oldOpEquip = optionalEquipments.Find(data => data.Id() == updatedOptionalEquipment.Id());
        optionalEquipments.Remove(oldOpEquip);
        optionalEquipments.Add(updatedOptionalEquipment);
    }

    void UpdateFollowCache(Follows updatedFollows)
    {
        // なんてめんどくさいAPI
        var oldFollows = follows.Find(data => data.Id() == updatedFollows.Id());
        follows.Remove(oldFollows);
        follows.Add(updatedFollows);
    }

    void RemoveFollows(ulong followsId)
    {
        // An id not in the cache removes nothing.
        var oldFollows = follows.Find(d => d.Id() == followsId);
        follows.Remove(oldFollows);
    }

    void RemoveEquipmentInventories(ulong[] removeEquipmentInventoryIds)
    {
        // Each id is looked up and removed separately, and an id not in the cache removes nothing;
        // SellEquipments calls this after a sale.
        foreach (var removeId in removeEquipmentInventoryIds)
        {
            var ei = equipmentInventories.Find(d => d.Id() == removeId);
            equipmentInventories.Remove(ei);
        }
    }

    /// <summary>
    /// Status.csで定義した能力値要素群の、現在登録しているパーティの能力値合計の計算。
    /// </summary>
    /// <returns></returns>
    public ulong CalcTotalStatusOfCurrentParty()
    {
        // Sums GetTotalPower over the selected party's units; with no selected party the result is
        // 0.
        var playerUnits = GetSelectedPartyUnits();
        ulong totalPower = 0;

        for (int ui = 0; ui < playerUnits.Length; ui++)
        {
            var unitInfo = GetUnitInfo(playerUnits[ui]);
            totalPower += unitInfo.GetTotalPower();
        }

        return totalPower;
    }

    /// <summary>
    /// Describes the new loadout of the unit wearing the given item: every weapon and accessory
    /// slot keeps its current id except the one holding the removed item, which becomes null; armor
    /// slots are not part of the list. The item must be equipped by some unit, since playerUnit is
    /// used directly. Example: weapon 10, sub weapon 11, accessories 12, empty, 13 with 12 removed
    /// give weaponId 10, subWeaponId 11 and accessoryIds [null, null, 13].
    /// </summary>
    public PlayerUnitsEquipmentsCond.UpdatedEquipmentList GetUpdatedEquipmentList(EquipmentInventory removedEquipmentInventory)
    {
        var updatedEquipmentList = new PlayerUnitsEquipmentsCond.UpdatedEquipmentList();
        PlayerUnits playerUnit = GetPlayerUnitEquippingThisInventory(removedEquipmentInventory.Id());
        EquipmentInventory weapon = GetEquipmentInventory(playerUnit.Id(), Equipments.EquipmentType.Weapon, 1);
        EquipmentInventory subWeapon = GetEquipmentInventory(playerUnit.Id(), Equipments.EquipmentType.Weapon, 2);
        EquipmentInventory accessory1 = GetEquipmentInventory(playerUnit.Id(), Equipments.EquipmentType.Accessory, 1);
        EquipmentInventory accessory2 = GetEquipmentInventory(playerUnit.Id(), Equipments.EquipmentType.Accessory, 2);
        EquipmentInventory accessory3 = GetEquipmentInventory(playerUnit.Id(), Equipments.EquipmentType.Accessory, 3);

        updatedEquipmentList.playerUnitId = playerUnit.Id();
        updatedEquipmentList.weaponId = (weapon == null || weapon.Id() == removedEquipmentInventory.Id()) ? null : (ulong?)weapon.Id();
        updatedEquipmentList.subWeaponId = (subWeapon == null || subWeapon.Id() == removedEquipmentInventory.Id()) ? null : (ulong?)subWeapon.Id();
        var accId1 = (accessory1 == null || accessory1.Id() == removedEquipmentInventory.Id()) ? null : (ulong?)accessory1.Id();
        var accId2 = (accessory2 == null || accessory2.Id() == removedEquipmentInventory.Id()) ? null : (ulong?)accessory2.Id();
        var accId3 = (accessory3 == null || accessory3.Id() == removedEquipmentInventory.Id()) ? null : (ulong?)accessory3.Id();
        updatedEquipmentList.accessoryIds = new ulong?[] { accId1, accId2, accId3 };
        return updatedEquipmentList;
    }
    #endregion

    #region Gacha

    public ulong GetGachaCount(ulong gachaId)
    {
        // Reads through the public property, which is the same list; no record for the gacha means
        // 0.
        PlayerGachaCounts playerGachaCount = this.PlayerGachaCounts.Find(e => e.GachaId() == gachaId);

        if (playerGachaCount == null)
            return 0;

        return playerGachaCount.Count();
    }

    #endregion
    #region Tutorial

    public void UpdateTutorial(TutorialClearType clearType, Action onCompleteCallback = null, Action<bool> onFailCallback = null)
    {
        // Progress only moves forward: a type at or below current progress returns at once. The
        // new value is set locally before the request and restored on failure; example: progress 3
        // and clearType 5 reads as 5 until the response, falling back to 3 on failure. Without
        // onFailCallback a failure goes to Model.OnNetworkError with the type's name.
        if (Player.Tutorial() >= (ulong)clearType) { return; }
        var prevTutorial = Player.Tutorial();
        Player.SetTutorial((ulong)clearType);

        Model.Api.Request(
            cond: new PlayersUpdateTutorialCond(clearType),
            callback: (isSucceeded, isAppHandleError, response) =>
                {
                    if (isSucceeded)
                    {
                        // 成功レスポンスには現在のPlayerが返ってくるのでセットする。
                        var body = new ObjectPacker().Unpack<PlayersUpdateTutorial.Body>(response.Data);
                        SetPlayer(body);
                        if (onCompleteCallback != null) { onCompleteCallback(); }
                    }
                    else
                    {
                        Player.SetTutorial(prevTutorial);
                        if (onFailCallback != null)
                        {
                            onFailCallback(isAppHandleError);
                        }
                        else
                        {
                            Model.OnNetworkError(clearType.ToString());
                        }
                    }
                }
        );
    }
    #endregion

    #region Promotion

    public IEnumerable<UserModel.Promotion> GetDisplayablePromotions()
    {
        // Lazily lists promotions whose period is current. LimitCount is 1 when none of the
        // received promotion presents belong to this promotion and 0 otherwise, so receiving any
        // one present of a promotion drops it to 0. Each Promotion constructor queries master data
        // and throws when the promotion has no presents, which surfaces during enumeration.
        return BasePromotionsPeer.RetrieveAll().Where(p => Model.IsDuringPeriod(p.StartsAtDateTime(), p.EndsAtDateTime()))
                    .Select(p => new Promotion(
                        Id: p.Id(),
                        Title: p.Title(),
                        LimitCount: playerPromotionPresents.Where(ppp => BasePromotionPresentsPeer.RetrieveByPK(ppp.PromotionPresentId()).PromotionId() == p.Id()).Count() == 0 ? 1ul : 0ul));
    }

    public IEnumerable<PromotionPresent> GetPromotionPresentsForPromotion(Promotion promotion, ulong[] characterIdsInPresentBox)
    {
        // Presents come in Priority order. A character present is selectable only when the
        // promotion's LimitCount is above 0, the player owns no unit of that character and the
        // present box ids do not contain it; any other present needs only LimitCount above 0.
        return PromotionPresentsPeer.RetrieveByPromotionId(promotion.Id)
            .OrderBy(p => p.Priority())
            .Select(promotionPresent =>
            {
                var present = BasePresentsPeer.RetrieveByPK(promotionPresent.PresentId());
                var selectable = false;
                if (present.PresentType() == (uint)PresentType.Character)
                {
                    var chara = BaseCharactersPeer.RetrieveByPK(present.PresentElementId());
                    selectable = promotion.LimitCount > 0 &&
                        GetPlayerUnitByCharacter(chara) == null &&
                        !characterIdsInPresentBox.Contains(present.PresentElementId());
                }
                else
                {
                    selectable = promotion.LimitCount > 0;
                }
                return new PromotionPresent(promotionPresent.Id(), present, selectable);
            });
    }

    public void ReceivePromotionPresent(PromotionPresent promotionPresent, Action onSuccess, Action<bool> onFail)
    {
        // Success appends the returned record to playerPromotionPresents, so the next
        // GetDisplayablePromotions call reports LimitCount 0 for that promotion.
        Model.Api.Request(new PromotionsReceiveCond(promotionPresent.PromotionPresentId), (isSucceeded, isAppHandleError, response) =>
        {
            if (!isSucceeded)
            {
                onFail(isAppHandleError);
                return;
            }
            var body = new ObjectPacker().Unpack<PromotionsReceiveBody>(response.Data);
            playerPromotionPresents.Add(body.player_promotion_present);
            onSuccess();
        });
    }

    /// <summary>
    /// PresentType is taken from the promotion's first present in master data; the constructor
    /// throws when the promotion has none.
    /// </summary>
    public class Promotion
    {
        public Promotion(ulong Id, string Title, ulong LimitCount)
        {
            this.Id = Id;
            this.Title = Title;
            this.LimitCount = LimitCount;

            var presents = PromotionPresentsPeer.RetrieveByPromotionId(Id);
            var promoPresent = presents.FirstOrDefault();
            if (promoPresent == null)
            {
                throw new System.Exception("プレゼントが存在しないプロモーションとか意味わからんし");
            }

            var present = BasePresentsPeer.RetrieveByPK(promoPresent.PresentId());
            this.PresentType = (PresentType)present.PresentType();
        }

        public ulong Id { get; private set; }
        public string Title { get; private set; }
        public ulong LimitCount { get; private set; }
        public PresentType PresentType { get; private set; }
    }

    /// <summary>
    /// Immutable view of one offered present: its promotion present id, the master present and
    /// whether it can be chosen now.
    /// </summary>
    public class PromotionPresent
    {
        public PromotionPresent(ulong PromotionPresentId, Presents Present, bool IsSelectable)
        {
            this.PromotionPresentId = PromotionPresentId;
            this.Present = Present;
            this.IsSelectable = IsSelectable;
        }
        public ulong PromotionPresentId { get; private set; }
        public Presents Present { get; private set; }
        public bool IsSelectable { get; private set; }
    }

    #endregion

    /// <summary>
    /// 利用規約の同意が必要か
    /// </summary>
    /// <returns></returns>
    public bool NeedAgreeUserPolicy()
    {
        // A missing key reads as 0, so agreement is needed until a version at least equal to
        // StylishVersion.USER_POLICY_VERSION is stored; raising that constant makes every earlier
        // agreement need renewing.
        return PlayerPrefs.GetInt(PP_KEY_AGREED_USER_POLICY_VERSION, 0) < StylishVersion.USER_POLICY_VERSION;
    }

    /// <summary>
    /// 利用規約に同意した
    /// </summary>
    public void AgreeUserPolicy()
    {
        // Stores the current policy version, saves at once so NeedAgreeUserPolicy turns false,
        // then reports the AcceptedUserPolicy event through the helper.
        PlayerPrefs.SetInt(PP_KEY_AGREED_USER_POLICY_VERSION, StylishVersion.USER_POLICY_VERSION);
        PlayerPrefs.Save();
        TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.AcceptedUserPolicy);
    }
}
