/*
 * Holds the client-side state of one battle: player soldiers, waves of enemies, drop tables,
 * participating users and the shared SP gauge. The constructor puts every player and every wave
 * enemy into one map keyed by unit ID. GetSoldier and UpdateParameter use that map to route server
 * updates to the right soldier. Wave progress starts before the first wave and only moves forward
 * through ProceedNextWave, which also swaps in that wave's enemies. UpdateParameter takes SP only
 * from updates newer than the last one it applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class BattleInfo
{
    [SerializeField] private WaveInfo[] waves;
    [SerializeField] private SoldierInfo[] players;
    /// <summary>
    /// The constructor does not set this. Setup or ProceedNextWave assigns it from a wave, so it is
    /// null until one of them runs.
    /// </summary>
    [SerializeField] private SoldierInfo[] enemies;
    [SerializeField] private Dictionary<ulong, DropInfo[]> dropMap;

    /// <summary>
    /// Maps unit ID to soldier for the players and the enemies of all waves together. It is filled
    /// once in the constructor.
    /// </summary>
    private Dictionary<ulong, SoldierInfo> soldierMap = new Dictionary<ulong, SoldierInfo>();

    private RoomsBattleBody.Player[] users;

    private ulong sp;
    private ulong maxSp;

    /// <summary>
    /// Sequence number of the last update whose SP was taken. It starts at 0, so an update with seq
    /// 0 never sets SP.
    /// </summary>
    private ulong currentSeq;

    private List<BPContinueBonusType> continueBonus = new List<BPContinueBonusType>();

    /// <summary>
    /// A value of -1 means no wave has started; the first ProceedNextWave moves it to 0.
    /// </summary>
    private int currentWaveIndex;

    public bool isRetired;
    public bool isOwnerRetired;
    public bool isTutorial;

    public BattleInfo(ulong battleId, ulong playerID, SoldierInfo[] players, WaveInfo[] waves, Dictionary<ulong, DropInfo[]> dropMap, ulong sp, ulong maxSp, RoomsBattleBody.Player[] users, ulong roomId, Quests quest)
    {
        BattleId = battleId;

        PlayerID = playerID;

        this.waves = waves;
        this.players = players;

        this.dropMap = dropMap;

        // Dictionary.Add throws on a repeated key, so unit IDs must be unique across all players
        // and every wave's enemies.
        foreach (var player in this.players)
        {
            soldierMap.Add(player.UnitID, player);
        }

        foreach (var wave in this.waves)
        {
            foreach (var enemy in wave.enemies)
            {
                soldierMap.Add(enemy.UnitID, enemy);
            }
        }

        this.sp = sp;
        this.maxSp = maxSp;

        this.users = users;

        RoomID = roomId;

        Quest = quest;

        currentWaveIndex = -1; 
    }

    public WaveInfo[] Waves
    {
        get { return waves; }
    }

    public SoldierInfo[] Players
    {
        get { return players; }
    }

    public SoldierInfo[] Enemies
    {
        get { return enemies; }
    }

    public SoldierInfo[] AllSoldiers
    {
        get { return soldierMap.Values.ToArray(); }
    }

    public ulong CurrentWaveIndex
    {
        get { return (ulong)currentWaveIndex; }
    }

    public ulong CurrentWaveNumber
    {
        // Before the first wave the index is -1. Cast to ulong it wraps to the maximum, and adding
        // 1 wraps again to 0, so this reads 0 until ProceedNextWave runs.
        get { return (ulong)currentWaveIndex + 1; }
    }

    public ulong LastWaveNumber
    {
        // A null waves array counts as 0 waves.
        get { return (ulong)(waves != null ? waves.Length : 0); }
    }

    public RoomsBattleBody.Player[] Users
    {
        get { return users; }
    }

    public ulong BattleId { get; private set; }

    public bool IsAllDead
    {
        // True when no player is alive, and also when players is null or empty.
        get
        {
            if (players != null)
            {
                foreach (var player in players)
                {
                    if (!player.IsDead)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public ulong[] AllPlayerIDs
    {
        get
        {
            var list = new List<ulong>();
            if (users != null)
            {
                foreach (var user in users)
                {
                    list.Add(user.id);
                }
            }
            return list.ToArray();
        }
    }

    public bool HasNextWave
    {
        get
        {
            // With 3 waves, index -1, 0 or 1 gives true and index 2 gives false.
            return (currentWaveIndex + 1) < waves.Length;
        }
    }

    public WaveInfo CurrentWaveInfo
    {
        get
        {
            // Null before the first wave (index -1) and for any index past the end.
            return (currentWaveIndex >= 0 && currentWaveIndex < waves.Length) ?
                waves[currentWaveIndex] : null;
        }
    }

    public BPContinueBonusType[] ContinueBonus
    { get { return continueBonus.ToArray(); } }

    public ulong MaxSP
    {
        get
        {
            return maxSp;
        }
    }

    public ulong SP
    {
        get
        {
            return sp;
        }
        set
        {
            // Values above the maximum are capped: with maxSp 100, setting 130 stores 100.
            if (value > maxSp)
            {
                sp = maxSp;
            }
            else if (value < 0)
            {
                sp = 0;
            }
            else
            {
                sp = value;
            }
        }
    }

    public ulong FieldID
    {
        get
        {
            // Uses the first wave's field, or a fixed fallback when there are no waves.
            if (waves != null && waves.Length > 0)
            {
                return waves[0].FieldID;
            }
            else
            {
                return 1;
            }
        }
    }

    public ulong PlayerID { get; private set; }

    public ulong RoomID { get; private set; }

    public Quests Quest { get; private set; }

    public WaveInfo Setup(ulong currentWave)
    {
        // Loads the given wave's enemies without moving currentWaveIndex, so CurrentWaveInfo and
        // HasNextWave are unaffected. An index past the end throws.
        var waveInfo = waves[currentWave];
        this.enemies = waveInfo.enemies;
        return waveInfo;
    }

    public SoldierInfo GetSoldier(ulong unitID)
    {
        SoldierInfo soldier = null;
        // Null when the unit ID is not among the players or the wave enemies.
        return soldierMap.TryGetValue(unitID, out soldier) ? soldier : null;
    }

    public DropInfo[] GetDropInfos(ulong unitID)
    {
        DropInfo[] infos;
        return dropMap.TryGetValue(unitID, out infos) ? infos : null;
    }

    public bool ProceedNextWave()
    {
        var nwave = currentWaveIndex + 1;
        // At the last wave nothing changes and false is returned; enemies keeps pointing at the
        // final wave.
        if (nwave >= waves.Length)
        {
            return false;
        }

        currentWaveIndex = nwave;
        var waveInfo = waves[currentWaveIndex];
        this.enemies = waveInfo.enemies;

        return true;
    }

    public RoomsBattleBody.Player GetUser(ulong playerID)
    {
        // Linear search by ID; null when no user matches.
        foreach (var user in users)
        {
            if (user.id == playerID)
            {
                return user;
            }
        }

        return null;
    }

    public string UserName(ulong playerID)
    {
        foreach (var user in users)
        {
            if (user.id == playerID)
            {
                return user.name;
            }
        }

        // Unknown IDs give an empty name rather than null.
        return string.Empty;
    }

    public void UpdateParameter(BPUnitBase unitBase, ulong seq)
    {
        // Updates for units that are not in the map are ignored.
        var soldier = GetSoldier(unitBase.id);
        if (soldier != null)
        {
            soldier.UpdateParameter(unitBase, seq);

            // SP follows only the newest seq seen from an operable soldier. With currentSeq 5, seq
            // 5 is ignored, while seq 6 sets SP and becomes the new currentSeq. The soldier itself
            // receives every update, whatever its seq.
            if (seq > currentSeq && soldier.IsOperable)
            {
                SP = unitBase.sp;
                currentSeq = seq;
            }
        }
    }

    public void UpdateParameter(BPUnitBase[] unitBases, ulong seq)
    {
        if (unitBases != null)
        {
            // All units here share one seq. The first operable soldier in the array therefore sets
            // SP and currentSeq, and later ones see a seq equal to currentSeq and leave SP alone.
            for (int i = 0, count = unitBases.Length; i < count; ++ i)
            {
                var unitBase = unitBases[i];
                UpdateParameter(unitBase, seq);
            }
        }
    }

    public bool IsLeaderUnit(ulong unitID)
    {
        // Returns false when users is null; otherwise true if the unit is any user's leader.
        if (users == null)
        {
            return false;
        }
        else
        {
            for (int i = 0, count = users.Length; i < count; ++ i)
            {
                if (unitID == users[i].leader_unit_id)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public SoldierInfo LeaderSoldierInfo(ulong playerID)
    {
        // Finds the user first, then the player soldier whose unit ID matches that user's leader
        // unit; null if no soldier matches.
        var user = GetUser(playerID);

        for (int i = 0; i < players.Length; ++i)
        {
            if (players[i].UnitID == user.leader_unit_id)
            {
                return players[i];
            }
        }
        return null;
    }

    public void UpdateContinueBonus(BPContinueBonusType[] newContinueBonus, ulong seq)
    {
        // Replaces the whole bonus list with the new array.
        continueBonus.Clear();
        continueBonus.AddRange(newContinueBonus);
    }

    public ulong OpeningBgmID
    {
        get
        {
            // Uses the first wave's BGM, or a fixed fallback ID when there are no waves.
            if (waves != null && waves.Length > 0)
            {
                return waves[0].BgmID;
            }
            else
            {
                return 6;
            }
        }
    }

    public string[] AllUsmAssetBundleKeys
    {
        get
        {
            var usmAssetBundleKeyList = new List<string>();

            foreach (var playerInfo in players)
            {
                usmAssetBundleKeyList.AddRange(playerInfo.AllUsmAssetBundleKeys);
            }

            foreach (var wave in Waves)
            {
                // Each wave enemy is cast to EnemySoldierInfo, so every enemy must be of that type
                // or the loop throws.
                foreach (EnemySoldierInfo enemyInfo in wave.enemies)
                {
                    usmAssetBundleKeyList.AddRange(enemyInfo.AllUsmAssetBundleKeys);
                }
            }

            // Distinct drops keys that several soldiers share, so each bundle key appears once.
            return usmAssetBundleKeyList.Distinct().ToArray();
        }
    }
}
