/*
 * Tilts the camera around its base rotation. Yaw and Pitch each update one clamped angle, either
 * set as a -1 to 1 fraction of the limit or nudged by a drag in pixels. Apply then rebuilds the
 * rotation from both angles.
 */
using UnityEngine;

/// <summary>
/// ホーム用: ジャイロとドラッグでカメラを左右(Yaw)上下(Pitch)に振る. Initで正面に戻る.
/// </summary>
public class HomeCameraAction : BaseCameraAction
{
    const float MAX_YAW = 10f;          // 左右に振れる角度の上限
    const float MAX_PITCH = 5f;         // 上下に振れる角度の上限
    const float DRAG_DEGREE_PER_PIXEL = 0.05f;

    float yaw;
    float pitch;

    public override void Init()
    {
        base.Init();
        yaw = 0f;
        pitch = 0f;
    }

    /// <summary>
    /// 左右に振る. add=falseなら-1～1の値で振れ幅を指定, add=trueならドラッグ量(ピクセル)を足す
    /// </summary>
    public void Yaw(float value, bool add = false)
    {
        // Example: Yaw(0.5) gives 5 degrees, and a 100 pixel drag with add adds 5 degrees, with
        // the sum held within -10 to 10.
        yaw = Mathf.Clamp(add ? yaw + value * DRAG_DEGREE_PER_PIXEL : value * MAX_YAW, -MAX_YAW, MAX_YAW);
        Apply();
    }

    /// <summary>
    /// 上下に振る. 値の意味はYawと同じ
    /// </summary>
    public void Pitch(float value, bool add = false)
    {
        pitch = Mathf.Clamp(add ? pitch + value * DRAG_DEGREE_PER_PIXEL : value * MAX_PITCH, -MAX_PITCH, MAX_PITCH);
        Apply();
    }

    void Apply()
    {
        transform.localRotation = baseRotation * Quaternion.Euler(pitch, yaw, 0f);
    }
}
