/*
 * One unit's panel on the battle result screen. Setup takes over the given spine object and clears
 * the level label, EXP gauge and level-up sprite. StartAnimaion then counts the level up while the
 * slider plays the EXP bar segments. ShowLevelUpEffect is the slider's per-segment callback: it
 * floats a level-up sprite upward and plays an effect movie. OnDisable jumps to the final level
 * and stops the gauge.
 */
using System.IO;
using UnityEngine;

public class UIPageBattleResultUnitCell : MonoBehaviour {

  [SerializeField]
  private UILabel     lvLabel;
  [SerializeField]
  private UISlider    expSlider;
  [SerializeField]
  private Transform   spineCharaParent;
  [SerializeField]
  private UISprite    levelUpSprite;
  [SerializeField]
  private UIUSMPlayer usmPlayer;

  /// <summary>
  /// This scale is applied to the spine character when it is placed under this cell.
  /// </summary>
  private readonly Vector3 SPINE_SCALE = Vector3.one* 35;
  private const float LEVEL_UP_LABEL_MOVE_Y_DISTANCE = 200f;
  private const float LEVEL_UP_LABEL_MOVE_DURATION = 0.5f;
  private const string EFFECT_USM_FILE_PATH = "skill_effect/usm/skill_effect_301310001.usm";

  private BattleResultUnitInfo info;
  private float expGaugeUpDuration;
  private Vector3 levelupLabelPos;
  private LTDescr levelUpTween;


  public void Setup(BattleResultUnitInfo info, GameObject spineObj) {
    this.info = info;

    levelUpSprite.gameObject.SetActive(false);
    lvLabel.text = string.Empty;
    expSlider.value = 0;
    levelupLabelPos = levelUpSprite.transform.localPosition;

    SetSpintUnit(spineObj);
  }

  public void StartAnimaion() {
    float duration = 0;
    // The level count runs over all segments except the last. For example, segment durations 0.5,
    // 0.5 and 0.3 give 1.0s, so the count ends when the final segment begins.
    for (int i = 0; i < info.ExpBarArgs.Length; i++) {
      if (i < info.ExpBarArgs.Length - 1) {
        duration += info.ExpBarArgs[i].durationSecond;
      }
    }
    lvLabel.StartCount(info.BeforeLevel, info.AfterLevel, duration, value => {
      return Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", value);
    });
    // The first segment's duration caps the level-up float time. At least one segment is required
    // here.
    expGaugeUpDuration = info.ExpBarArgs[0].durationSecond;
    expSlider.StartAnimation(info.ExpBarArgs, ShowLevelUpEffect);
  }

  /// <summary>
  /// The spine object is re-parented, centred, moved to the NGUI layer and activated.
  /// </summary>
  private void SetSpintUnit(GameObject spineObj) {
    spineObj.transform.parent = spineCharaParent;
    spineObj.transform.localScale = SPINE_SCALE;
    spineObj.transform.localPosition = Vector3.zero;
    spineObj.layer = LayerType.NGUI.GetIndex();
    spineObj.gameObject.SetActive(true);
  }

  /// <summary>
  /// If Setup never ran, there is no info to finish with, so it returns early.
  /// </summary>
  private void OnDisable() {
    if (info == null) {
      return;
    }

    lvLabel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.AfterLevel);
    expSlider.StopAnimation(info.ExpBarArgs);
  }

  private void ShowLevelUpEffect(int index) {
    // The effect plays only if the unit leveled up and this segment ended with a full bar, meaning
    // endVal is about 1.
    if (info.BeforeLevel == info.AfterLevel || !Mathf.Approximately(1f, info.ExpBarArgs[index].endVal)) {
      return;
    }
    // A float still running from an earlier level-up is cancelled, so the sprite restarts from its
    // original position.
    if (levelUpTween != null) {
      levelUpTween.cancel();
    }

    // The float lasts at most 0.5s. If the first segment takes only 0.3s, the float lasts 0.3s.
    float duration = Mathf.Min(expGaugeUpDuration, LEVEL_UP_LABEL_MOVE_DURATION);
    levelUpSprite.transform.localPosition = levelupLabelPos;
    levelUpSprite.gameObject.SetActive(true);
    levelUpTween = LeanTween.moveLocalY(levelUpSprite.gameObject, levelupLabelPos.y + LEVEL_UP_LABEL_MOVE_Y_DISTANCE, duration).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
      levelUpSprite.gameObject.SetActive(false);
    });

    usmPlayer.Play(Path.Combine(PathUtil.CacheDataPath, EFFECT_USM_FILE_PATH));
  }
}
