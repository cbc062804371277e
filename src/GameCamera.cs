/*
 * SetAction destroys any existing BaseCameraAction on the camera, adds the requested type and
 * calls its Init before returning it.
 */
using UnityEngine;

/// <summary>
/// メインカメラに付けるカメラ制御. カメラの動き(演出)はBaseCameraActionの派生を差し替えて使う.
/// </summary>
public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// カメラの動きを差し替える(前の動きは破棄される). 付けた動きを返す.
    /// </summary>
    public T SetAction<T>() where T : BaseCameraAction
    {
        BaseCameraAction old = GetComponent<BaseCameraAction>();
        if (old)
        {
            Destroy(old);
        }
        T next = gameObject.AddComponent<T>();
        // Init records the base from the transform as it stands now.
        next.Init();
        return next;
    }
}
