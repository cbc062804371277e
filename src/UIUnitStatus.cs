/*
 * Drives one unit's battle status bar: the name label, HP slider, element icon and a child effect
 * display. Init styles the bar by unit type and boss flag and shifts sprite depths using a static
 * count of initialised bars, which OnDestroy lowers again. Setup then pushes the HP fraction and
 * the effect list on to the slider and the effect display. PlayDamageAnimation restarts an
 * optional animation. The name label is optional, and every access to it is guarded.
 */
using UnityEngine;

public class UIUnitStatus : MonoBehaviour 
{
    private const string DAMAGE_BOSS_ANIMATION_NAME = "UnitStatusBarBossAnimation";

    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UISlider slider;
    [SerializeField] private UISprite sliderFrameSprite;
    [SerializeField] private UISprite sliderValueSprite;
    [SerializeField] private UISprite sliderBGSprite;
    [SerializeField] private UISprite foregroundSprite;
    [SerializeField] private UISprite elementSprite;
    [SerializeField] private UIUnitStatusEffect effect;
    [SerializeField] private Animation _animation;

    /// <summary>
    /// Number of bars that have run Init and not yet been destroyed; it sets each new bar's depth
    /// offset, so bars initialised later draw further back.
    /// </summary>
    private static int instance_count = 0;
    private static readonly Color COLOR_ENEMY_NAME = new Color(0.98809195f, 0.713622f, 0.71754295f);
    private static readonly Color COLOR_ENEMY_NAME_OUTLINE = new Color(0.133314f, 0.007842f, 0.011762999f);


    /// <summary>
    /// Toggles whole GameObjects of the slider, effect display and label. It does not undo the
    /// label component disabled in Init, so non-enemy names stay hidden either way.
    /// </summary>
    public bool Hidden {
        set {
            slider.gameObject.SetActive(!value);
            effect.gameObject.SetActive(!value);

            if (nameLabel) {
                nameLabel.gameObject.SetActive(!value);
            }
        }
    }

    public bool IsBoss { get; private set; }

    public void Init(
        string      name,
        BattleUnit.UnitType unitType,
        ElementType         elementType,
        bool                isBoss)
    {
        Name = name;
        elementSprite.spriteName = elementType.BattleSpriteName();
        UnitType = unitType;
        IsBoss = isBoss;

        // Boss enemies keep the prefab's label colours and gauge sprites; only ordinary enemies
        // get the enemy palette and gauge.
        if (BattleUnit.UnitType.Enemy == UnitType) {
            if (!IsBoss) {
                EnemyNameTextColor = COLOR_ENEMY_NAME;
                EnemyNameTextOutlineColor = COLOR_ENEMY_NAME_OUTLINE;

                sliderFrameSprite.spriteName = "battle_gauge_front_enemy";
                sliderValueSprite.spriteName = "battle_gauge_front_enemy1";
                sliderBGSprite.spriteName = "battle_gauge_front_enemy_bg";
            }
        } else {
            effect.gameObject.SetActive(false);
            elementSprite.gameObject.SetActive(false);

            if (nameLabel) {
                nameLabel.enabled = false;
            }
        }

        // For example, the third bar initialised while two others still live gets -10 on each
        // depth. Calling Init again on the same bar applies a second offset and counts the bar
        // twice.
        int depthOffset = -5 * instance_count;

        sliderFrameSprite.depth += depthOffset;
        sliderValueSprite.depth += depthOffset;
        sliderBGSprite.depth += depthOffset;

        if (nameLabel) {
            nameLabel.depth += depthOffset;
        }

        instance_count++;
    }


    public void Setup(ulong hp, ulong maxHP, BPUnitEffect[] effects)
    {
        // Fill fraction: hp 250 of maxHP 1000 gives 0.25.
        float val = (float)hp / (float)maxHP;
        slider.value = val;

        effect.Effects = effects;
    }


    public void PlayDamageAnimation()
    {
        if(_animation) {
            // Rewinding before playing makes a hit during an ongoing play restart the animation
            // from the beginning.
            _animation[DAMAGE_BOSS_ANIMATION_NAME].time = 0f;
            _animation.Play(DAMAGE_BOSS_ANIMATION_NAME);
        }
    }

    public BattleUnit.UnitType UnitType { get; private set; }

    private void OnDestroy()
    {
        instance_count--;
    }


    private string Name {
        get { return (nameLabel != null) ? nameLabel.text : string.Empty; }
        set {
            if (nameLabel != null) {
                nameLabel.text = value;
            }
        }
    }

    private Color EnemyNameTextColor {
        set {
            if (nameLabel != null) {
                nameLabel.color = value;
            }
        }
    }

    private Color EnemyNameTextOutlineColor {
        set {
            if (nameLabel != null) {
                nameLabel.effectColor = value;
            }
        }
    }
}
