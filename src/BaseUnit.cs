/*
 * Base component for a touchable unit in a scene. Init stores the character ID and gender, then
 * adds a trigger BoxCollider so the unit can be hit by touches. Touch forwards to the overridable
 * OnTouch, which does nothing here, so subclasses supply the actual reaction.
 */
using System;
using UnityEngine;

/// <summary>
/// 操作可能物体.
/// 拠点やバトルでUnityのColliderをタッチしたらButtonのようにメソッドを呼べる機能.
/// </summary>
public abstract class BaseUnit : MonoBehaviour
{
    /// <summary>性別.</summary>
    [SerializeField]
    public Characters.GenderType GenderType
    {
        get;
        private set;
    }

    /// <summary>キャラID.</summary>
    public ulong CharaID
    {
        get;
        private set;
    }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init(ulong charaID, Characters.GenderType gender = Characters.GenderType.Man)
    {
        this.CharaID = charaID;
        this.GenderType = gender;

        // Every call adds a new BoxCollider. The box is 2.6 wide, 4.8 tall and has no depth, and
        // it is centered 2.4 up, so it spans from the object's origin to 4.8 above it.
        BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
        collider.size = new Vector3(2.6f, 4.8f, 0f);
        collider.center = Vector3.up * 2.4f;
        collider.isTrigger = true;
    }

    /// <summary>
    /// タッチイベント.
    /// </summary>
    public void Touch(string animationName, Action callback)
    {
        this.OnTouch(animationName, callback);
    }

    /// <summary>
    /// タッチイベント.
    /// </summary>
    protected virtual void OnTouch(string animationName, Action callback)
    {
    }
}
