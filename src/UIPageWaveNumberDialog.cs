/*
 * Plays a wave banner showing the current and last wave numbers, each drawn as two digit sprites.
 * Play updates the digits, rewinds the Animation clip and alpha tween, and yields until the clip
 * finishes, so callers can wait on it as a coroutine. Numbers are capped at 99.
 */
using UnityEngine;
using System.Collections;

public class UIPageWaveNumberDialog : MonoBehaviour
{
    private const string SPRITE_NAME_FORMAT = "battle_wave_num_{0}";
    private const string ANIMATION_CRIP_NAME = "WaveNumberDialog";

    [SerializeField] UISprite currentWaveSprite01;
    [SerializeField] UISprite currentWaveSprite10;
    [SerializeField] UISprite lastWaveSprite01;
    [SerializeField] UISprite lastWaveSprite10;
    [SerializeField] TweenAlpha tweenAlpha;
    [SerializeField] Animation anime;

    private ulong currentWaveNumber;
    private ulong lastWaveNumber;

    /// <summary>
    /// Lazily finds or adds an Animation component; an added one has no clips, so Play then ends at
    /// once.
    /// </summary>
    private Animation Anime
    {
        get {
            if (anime == null) {
                anime = gameObject.GetComponent<Animation>();
                if (anime == null) {
                    anime = gameObject.AddComponent<Animation>();
                }
            }
            return anime;
        }
    }

    public IEnumerator Play(ulong currentWaveNumber, ulong lastWaveNumber)
    {
        // With no clip the coroutine ends immediately and the wave numbers are left unchanged.
        if ( Anime.GetClip(ANIMATION_CRIP_NAME) == null ) {
            yield break;
        }

        CurrentWaveNumber = currentWaveNumber;
        LastWaveNumber = lastWaveNumber;

        // Stopping and setting the time to zero replays the clip from the start even if it was
        // already running or finished.
        Anime.Stop();
        Anime[ANIMATION_CRIP_NAME].time = 0.0f;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
        Anime.Play(ANIMATION_CRIP_NAME);

        while (Anime.IsPlaying(ANIMATION_CRIP_NAME)) {
            yield return null;
        }
        Anime.Stop();
    }

    private ulong CurrentWaveNumber
    {
        set {
            // Compared against the stored value, which starts at 0, so the first assignment of 0
            // leaves the sprites as authored.
            if (value == currentWaveNumber) {
                return;
            }

            // Capped at 99 because only two digit sprites exist; e.g. 120 shows as 99.
            currentWaveNumber = (value < 100) ? value : 99;
            SetSpriteName(currentWaveNumber, ref currentWaveSprite01, ref currentWaveSprite10);
        }
    }

    private ulong LastWaveNumber
    {
        set {
            if (value == lastWaveNumber) {
                return;
            }

            lastWaveNumber = (value < 100) ? value : 99;

            // Below 10 the two sprites swap roles: for 7 the digit goes to the tens sprite and the
            // ones sprite is blanked, so the single digit takes the tens position.
            if (lastWaveNumber < 10) {
                SetSpriteName(lastWaveNumber, ref lastWaveSprite10, ref lastWaveSprite01);
            }
            else {
                SetSpriteName(lastWaveNumber, ref lastWaveSprite01, ref lastWaveSprite10);
            }
        }
    }

    private void SetSpriteName(ulong num, ref UISprite sprite01, ref UISprite sprite10)
    {
        // Formats to two digits, e.g. 7 becomes "07" and 42 becomes "42"; a leading '0' blanks the
        // tens sprite instead of drawing a zero.
        string numStr = string.Format("{0:D2}", num);

        if (numStr[0] == '0') {
            sprite10.spriteName = null;
        }
        else {
            sprite10.spriteName = string.Format(SPRITE_NAME_FORMAT, numStr[0]);
        }
        sprite01.spriteName = string.Format(SPRITE_NAME_FORMAT, numStr[1]);
    }
}
