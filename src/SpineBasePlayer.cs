using System.Collections;
using UnityEngine;

/// <summary>
/// Spine使用時につかうコンポーネント
/// ゲームオブジェクトにアタッチすれば使える
/// </summary>
public abstract class SpineBasePlayer : MonoBehaviour
{
    /// <summary> Spineのデータ </summary>
    private SkeletonAnimation spine;

    /// <summary> 再生中のアニメーションの完了時に実行する処理 </summary>
    private System.Action<bool> playFinishCallback;

    /*---------------------------------------------------------------------------
     * publicメソッド
     *-------------------------------------------------------------------------*/

    /// <summary>
    /// Spineを初期化する
    /// </summary>
    /// <param name="spineObject">Spineのゲームオブジェクト</param>
    /// <param name="onSetup">スパインがセットアップされた時のアクション</param>
    public void Setup(GameObject spineObject, System.Action<SkeletonAnimation> onSetup)
    {
        // Setup is deferred one frame by the coroutine, so spine is null until then and Play
        // reports false.
        StartCoroutine(StartSetup(spineObject, onSetup));
    }

    /// <summary>
    /// Spineを後片付けして、ゲームオブジェクトを破棄する
    /// </summary>
    public void Cleanup()
    {
        // This destroys the Spine object passed to Setup, which needs Setup to have finished
        // first.
        Destroy(spine.gameObject);
    }

    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="animation">アニメーションタイプ</param>
    /// <param name="finishCallback">再生後に実行する処理　※失敗した時もコールバック、再生は失敗通知用に受取り可能</param>
    public void Play(string animation, System.Action<bool> finishCallback = null)
    {
        // スパインのデータがなければアニメーションはできない
        if (spine == null)
        {
            // With no Spine yet, failure is reported at once through the same callback.
            if (finishCallback != null)
	        {
		        finishCallback(false);
	        }
            return;
        }

        // An unknown animation name also reports failure instead of throwing.
        if (spine.skeleton.Data.FindAnimation(animation) == null)
        {
            if (finishCallback != null)
            {
                finishCallback(false);
            }

            return;
        }

        spine.AnimationName = animation;
        // Completion is reported through the state's Complete event, hooked once at setup.
        playFinishCallback = finishCallback;
    }

    /// <summary>
    /// 1フレーム待ってからSpineデータのセットアップ
    /// </summary>
    /// <param name="spineObject">SpineのGameObject</param>
    /// <param name="onSetup">セットアップされた時の処理</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator StartSetup(GameObject spineObject, System.Action<SkeletonAnimation> onSetup)
    {
        // One frame is waited so the Spine object has finished its own start-up before it is read.
        yield return null;

        spine = spineObject.GetComponent<SkeletonAnimation>();
        // The skeleton is reset before the setup callback sees it.
        spine.Reset();
        spine.state.Complete += (state, trackIndex, loopCount) =>
        {
            if (playFinishCallback != null)
            {
                playFinishCallback(true);
            }
        };
        onSetup(spine);
    }
}
