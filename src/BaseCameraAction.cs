/*
 * The first Init records the attached transform's local position and rotation as the base. Every
 * Init, including later ones, snaps the transform back to that base, and subclasses then offset
 * from it.
 */
using UnityEngine;

/// <summary>
/// カメラの動きのベースクラス. 付けたカメラの最初の姿勢を基準にする.
/// </summary>
public abstract class BaseCameraAction : MonoBehaviour
{
    protected Vector3 basePosition;
    protected Quaternion baseRotation;
    bool hasBase;

    /// <summary>
    /// 基準の姿勢に戻す
    /// </summary>
    public virtual void Init()
    {
        if (!hasBase)
        {
            basePosition = transform.localPosition;
            baseRotation = transform.localRotation;
            hasBase = true;
        }
        transform.localPosition = basePosition;
        transform.localRotation = baseRotation;
    }
}
