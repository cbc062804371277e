using UnityEngine;

/// <summary>
/// ホームに置いたキャラクターに付ける, そのキャラクターの情報
/// </summary>
public class UnitData : MonoBehaviour
{
    public ulong charaID;
    public Characters.GenderType gender;
}
