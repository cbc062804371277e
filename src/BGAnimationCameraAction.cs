/*
 * Pulls the camera back to its base position from START_DISTANCE behind it over duration seconds,
 * starting on each Init. Update advances a linear interpolation each frame while isMoving is set.
 * Reaching the end or calling CancelMotion clears isMoving, which stops all movement until the
 * next Init.
 */
using System;
using UnityEngine;

/// <summary>
/// 背景の遠近演出: 背景カメラを遠くから基準の位置まで寄せる. 寄せ終わるとonCameraMotionEndを呼ぶ.
/// CancelMotionで中断したときは基準の位置で止まり, onCameraMotionEndは呼ばない.
/// </summary>
public class BGAnimationCameraAction : BaseCameraAction
{
    const float DEFAULT_DURATION = 3f;
    const float START_DISTANCE = 10f;   // 基準の位置から後ろに下げた距離

    public Action onCameraMotionEnd;

    float duration = DEFAULT_DURATION;
    float elapsed;
    bool isMoving;

    /// <summary>
    /// 演出の秒数 (Initより前に設定すること)
    /// </summary>
    public void SetDuration(float seconds)
    {
        duration = seconds;
    }

    public override void Init()
    {
        base.Init();
        elapsed = 0f;
        isMoving = true;
        transform.localPosition = basePosition - Vector3.forward * START_DISTANCE;
    }

    public void CancelMotion()
    {
        isMoving = false;
        transform.localPosition = basePosition;
    }

    void Update()
    {
        if (!isMoving)
        {
            return;
        }

        elapsed += Time.deltaTime;
        // With a zero or negative duration, t is 1 on the first frame, so the camera snaps to the
        // base and the end callback fires at once.
        float t = duration > 0f ? elapsed / duration : 1f;
        // Example: with distance 10 and duration 3, after 1.5 s t is 0.5, so the camera sits 5
        // units toward negative z from the base.
        transform.localPosition = basePosition - Vector3.forward * (START_DISTANCE * (1f - Mathf.Clamp01(t)));
        if (t >= 1f)
        {
            isMoving = false;
            if (onCameraMotionEnd != null)
            {
                onCameraMotionEnd();
            }
        }
    }
}
