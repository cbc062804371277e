/*
 * Plays the item-consumption effect of an enhancement. For each spent item it fades the item
 * panel, spawns a flash sprite at the item's right edge, scales it up and moves it to the central
 * flash. The first flash to arrive starts the central punch scale, the optional level-up label and
 * the USM video. IsPlayingAnimation turns false only in that video's completion callback.
 * StopEhanceAnimation hides the effect objects, removes the panel's tweener, restores its alpha
 * and destroys the spawned flash copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class EnhanceAnimationPlayer : MonoBehaviour
{
    private const string EFFECT_USM_FILE_PATH = "skill_effect/usm/skill_effect_301310001.usm";

    [SerializeField]
    private UIPanel itemsParentPanel = null;
    [SerializeField]
    private GameObject levelUpObj = null;
    [SerializeField]
    private GameObject itemFlashEffectBaseObj = null;
    [SerializeField]
    private GameObject flashEffectObj = null;
    [SerializeField]
    private UIUSMPlayer usmPlayer = null;

    /// <summary>
    /// Set true when playback starts and cleared only by the USM completion callback.
    /// </summary>
    private bool isPlayingAnimation = false;
    /// <summary>
    /// Tween durations and the delay are in seconds as passed to the tween calls.
    /// </summary>
    private EffectAnimationParameters effParams = new EffectAnimationParameters()
    {
        itemFadeOutDuration = 0.2f,
        itemFlashScaleUpDuration = 0.2f,
        itemFlashMoveDuration = 0.5f,
        flashScaleUpFactor = 1.8f,
        flashScaleUpDuration = 1.2f,
        levelUpObjTweenDelay = 0.2f,
        levelUpObjMoveDistance = 100.0f,
        levelUpObjMoveDuration = 1.0f,
    };
    /// <summary>
    /// Spawned flash clones are tracked so that StopEhanceAnimation can destroy them and clear the
    /// list.
    /// </summary>
    private List<GameObject> itemFlashObjs = new List<GameObject>();

    public bool IsPlayingAnimation
    {
        get { return isPlayingAnimation; }
    }

    /// <summary>
    /// The templates start hidden; only clones and the shared objects switched on during playback
    /// become visible.
    /// </summary>
    private void Awake()
    {
        itemFlashEffectBaseObj.SetActive(false);
        flashEffectObj.SetActive(false);
        levelUpObj.SetActive(false);
    }

    public void PlayEnhanceAnimation(bool isLevelUp, GameObject[] spendItems)
    {
        isPlayingAnimation = true;
        // Shared by every closure from this call, so only the first flash to finish moving starts
        // the central effect, level-up label and video; later flashes just hide themselves.
        bool isItemEffectMoveEnd = false;
        // With an empty spendItems array no callbacks are scheduled, so isPlayingAnimation stays
        // true.
        for (int i = 0; i < spendItems.Length; i++)
        {
            GameObject item = spendItems[i].gameObject;
            // The same fade is started on the whole item panel on each pass, not on the individual
            // item.
            TweenAlpha.Begin(itemsParentPanel.gameObject, effParams.itemFadeOutDuration, 0.0f);
            GameObject itemFlashEffect = U.Instantiate(itemFlashEffectBaseObj, itemFlashEffectBaseObj.transform.parent);
            itemFlashObjs.Add(itemFlashEffect);
            itemFlashEffect.SetActive(true);
            float itemWidth = item.GetComponent<UIWidget>().width;
            // Offsets x by half the item's width, so an item at local x 100 with width 80 places
            // the flash at 140. That point is then converted through the item's parent into a
            // world position.
            Vector3 itemFlashLocalPosAfter = new Vector3(item.transform.localPosition.x + (itemWidth / 2),
                                                        item.transform.localPosition.y,
                                                        item.transform.localPosition.z);
            itemFlashEffect.transform.position = item.transform.parent.TransformPoint(itemFlashLocalPosAfter);
            // Starts at zero scale and zero alpha so the fade-in and scale-up grow from nothing.
            itemFlashEffect.transform.localScale = Vector3.zero;
            itemFlashEffect.GetComponent<UISprite>().alpha = 0;
            TweenAlpha.Begin(itemFlashEffect, effParams.itemFlashScaleUpDuration, 1.0f);
            LeanTween.scale(itemFlashEffect, Vector3.one, effParams.itemFlashScaleUpDuration)
                     .setOnComplete(() =>
                     {
                         LeanTween.move(itemFlashEffect, flashEffectObj.transform.position, effParams.itemFlashMoveDuration)
                                  .setOnComplete(() =>
                                  {
                                      itemFlashEffect.SetActive(false);
                                      if (isItemEffectMoveEnd)
                                      {
                                          return;
                                      }

                                      isItemEffectMoveEnd = true;
                                      flashEffectObj.SetActive(true);
                                      flashEffectObj.transform.localScale = Vector3.zero;
                                      // The central flash punches toward 1.8 times its size over
                                      // 1.2 s and is hidden when done.
                                      LeanTween.scale(flashEffectObj, Vector3.one * effParams.flashScaleUpFactor, effParams.flashScaleUpDuration)
                                               .setEase(LeanTweenType.punch)
                                               .setOnComplete(() =>
                                               {
                                                   flashEffectObj.SetActive(false);
                                               });

                                      if (isLevelUp)
                                      {
                                          Action levelUpAction = () =>
                                                     {
                                                         levelUpObj.transform.position = usmPlayer.transform.position;
                                                         levelUpObj.SetActive(true);
                                                         LeanTween.moveLocalY(levelUpObj,
                                                                              levelUpObj.transform.transform.localPosition.y + effParams.levelUpObjMoveDistance,
                                                                              effParams.levelUpObjMoveDuration)
                                                                  .setEase(LeanTweenType.easeOutBounce)
                                                                  .setOnComplete(() =>
                                                                  {
                                                                      levelUpObj.SetActive(false);
                                                                  });
                                                     };
                                          // After a 0.2 s delay the level-up label appears at the
                                          // video player's position and rises 100 local units with
                                          // a bounce ease.
                                          LeanTween.delayedCall(effParams.levelUpObjTweenDelay, levelUpAction);
                                      }

                                      // The effect video is read from the cache data path.
                                      usmPlayer.Play(Path.Combine(PathUtil.CacheDataPath, EFFECT_USM_FILE_PATH), () =>
                                      {
                                          isPlayingAnimation = false;
                                      });
                                  });
                     });
        }
    }

    public void StopEhanceAnimation()
    {
        itemFlashEffectBaseObj.SetActive(false);
        flashEffectObj.SetActive(false);
        levelUpObj.SetActive(false);
        Destroy(itemsParentPanel.GetComponent<UITweener>());
        itemsParentPanel.alpha = 1.0f;

        for (int i = 0; i < itemFlashObjs.Count; i++)
        {
            Destroy(itemFlashObjs[i]);
        }
        itemFlashObjs.Clear();
    }

    private struct EffectAnimationParameters
    {
        public float itemFadeOutDuration;
        public float itemFlashScaleUpDuration;
        public float itemFlashMoveDuration;

        public float flashScaleUpFactor;
        public float flashScaleUpDuration;

        public float levelUpObjTweenDelay;
        public float levelUpObjMoveDistance;
        public float levelUpObjMoveDuration;
    }
}
