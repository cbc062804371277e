/*
 * Describes one battle wave: its enemies, its field id and its background music id, which is also
 * cast to BgmType.
 */
using System;

[Serializable]
public class WaveInfo
{
    [UnityEngine.SerializeField]
    public EnemySoldierInfo[] enemies;
    private ulong fieldID;

    public BgmType BgmType { get; private set; }
    public ulong BgmID { get; private set; }

    public ulong FieldID
    {
        get { return fieldID; }
    }

    public bool IsContainsBoss
    {
        get
        {
            // Scans the enemies and returns true at the first boss. An empty array gives false,
            // and a null array throws.
            var count = enemies.Length;
            for (var i = 0; i < count; i++)
            {
                if (enemies[i].IsBoss)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public WaveInfo(EnemySoldierInfo[] enemies, ulong fieldID, ulong bgm)
    {
        this.enemies = enemies;
        this.fieldID = fieldID;
        BgmID = bgm;
        BgmType = (BgmType)bgm;
    }
}
