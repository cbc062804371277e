/*
 * Drives one unit's battle panel: a thumbnail, a special-skill gauge and one special button plus
 * four skill buttons picked by flicking. SetUp must run first, because it stores the callbacks and
 * max gauge, initialises every button and collects the child widgets that Disable and Enable tint.
 * A flick gesture either selects the special button (centre) or one directional button, and
 * releasing in a direction fires that button's OnClick. Clicks come back through OnClickSkill as
 * (UnitID, skill number) to the owner. Server round trips are reflected on buttons found by
 * GetSkillButton.
 */
using UnityEngine;
using System;

public class UIPageBattleUnitFlickCell : MonoBehaviour
{
    [SerializeField] UITexture thumbnailTexture;
    [SerializeField] public UISprite sspBarSprite;
    [SerializeField] public UIBattleSpecialSkillButton specialSkillButton;
    [SerializeField] public UIBattleSkillButton main1SkillButton;
    [SerializeField] public UIBattleSkillButton main2SkillButton;
    [SerializeField] public UIBattleSkillButton sub1SkillButton;
    [SerializeField] public UIBattleSkillButton sub2SkillButton;
    [SerializeField] UISprite playerNumberSprite;

    /// <summary>
    /// Copied from the unit info in SetUp and passed to each button's Init; the flick handler does
    /// not check it.
    /// </summary>
    protected bool isOperable;

    public ulong UnitID { get; private set; }

	/// <summary>
	/// Pushes the same point value to the four directional buttons only; the special button gets
	/// its value through SpecialSkillPoint instead.
	/// </summary>
	public ulong SkillPoint
	{
		set {
			main1SkillButton.SkillPoint = value;
			main2SkillButton.SkillPoint = value;
			sub1SkillButton.SkillPoint = value;
			sub2SkillButton.SkillPoint = value;
		}
	}

	protected ulong ssp;
	protected ulong sspMax;
	public ulong SpecialSkillPoint
	{
		set {
			if (value < 0) {
				value = 0;
			}
			else if (value > sspMax) {
				value = sspMax;
			}
			ssp = value;
			// Animates the gauge to the ratio, e.g. 30 of 120 gives 0.25; a max of zero shows a
			// full bar rather than dividing by zero.
			sspBarSprite.StartFillAmountAnime((sspMax == 0) ? 1.0f : (float)ssp / (float)sspMax);

			specialSkillButton.SpecialSkillPoint = ssp;
		}
	}

	public ulong WaitingSkillNumber
	{
		// Exactly the button whose SkillNumber equals the value is flagged as waiting, and every
		// other directional button is cleared, so a number that matches none clears them all.
		set {
			main1SkillButton.IsSendWaiting = (main1SkillButton.SkillNumber == value);
			main2SkillButton.IsSendWaiting = (main2SkillButton.SkillNumber == value);
			sub1SkillButton.IsSendWaiting = (sub1SkillButton.SkillNumber == value);
			sub2SkillButton.IsSendWaiting = (sub2SkillButton.SkillNumber == value);
		}
	}

	public bool PauseRecast
	{
		set{
			main1SkillButton.PauseRecast = value;
			main2SkillButton.PauseRecast = value;
			sub1SkillButton.PauseRecast = value;
			sub2SkillButton.PauseRecast = value;
		}
	}

	/// <summary>
	/// Receives (UnitID, skill number) from OnClickSkill; cleared in OnDestroy.
	/// </summary>
	protected Action<ulong, ulong> useSkillCallback;

	private static readonly Color DISABLE_COLOR = Color.grey;
	private static readonly Color ENABLE_COLOR = Color.white;

	protected UISprite[] allSprites;
	protected UITexture[] allTextures;
	protected UIButton[] allButtons;

    /// <summary>
    /// Told which skill is highlighted during a flick, or FlickPositionType.None with null when the
    /// gesture ends.
    /// </summary>
    Action<UIBattleButtonBase.FlickPositionType, SoldierSkillInfo> selectSkillCallback;

    public virtual void SetUp(SoldierInfo info, bool isMulti, Action<ulong, ulong> useSkillCallback,Action<UIBattleButtonBase.FlickPositionType, SoldierSkillInfo> onSelectSkillCallback,ulong charaId, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler)
    {
		isOperable = info.IsOperable;
        UnitID = info.UnitID;
        this.useSkillCallback = useSkillCallback;
        selectSkillCallback = onSelectSkillCallback;

		// The max is stored before SpecialSkillPoint is reassigned, so the current ssp is clamped
		// to the new max and the bar is redrawn; on the first call ssp is still 0.
		sspMax = info.MaxSSP;
		SpecialSkillPoint = ssp;

		// The handler decides when the callback runs; the returned id is ignored and the texture
		// is simply applied whenever it arrives.
		charaThumbnailLoadHandler(charaId, delegate(ulong id, Texture2D thumTex) {
			thumbnailTexture.mainTexture = thumTex;
		});

        if (isMulti)
        {
            // In multiplayer the sprite name is built from the player number, e.g. player 2 gives
            // "battle_player_num_2"; in single play the sprite is hidden.
            playerNumberSprite.spriteName = string.Format("battle_player_num_{0}", info.PlayerNumber);
        }
        else
        {
            playerNumberSprite.gameObject.SetActive(false);
        }

        // All five buttons share OnClickSkill, so any click is forwarded through useSkillCallback
        // with this cell's UnitID.
        specialSkillButton.Init(isOperable, info.SpecialSkillInfo(), OnClickSkill);
        main1SkillButton.Init(isOperable, info.MainActiveSkill1Info(), OnClickSkill);
        main2SkillButton.Init(isOperable, info.MainActiveSkill2Info(), OnClickSkill);
        sub1SkillButton.Init(isOperable, info.SubActiveSkill1Info(), OnClickSkill);
        sub2SkillButton.Init(isOperable, info.SubActiveSkill2Info(), OnClickSkill);

		// Collected with includeInactive true and after the buttons are initialised, so hidden
		// widgets are tinted as well; Disable or Enable before SetUp finds these arrays null and
		// changes nothing.
		allSprites = GetComponentsInChildren<UISprite>(true);
		allTextures = GetComponentsInChildren<UITexture>(true);
		allButtons = GetComponentsInChildren<UIButton>(true);

        var flickButton = this.GetComponent<UIFlickButton>();
        flickButton.Setup(
            delegate(UIFlickButton.EventType flickEventType)
            {
                switch (flickEventType)
                {
                    // Touching or returning to the centre drops any directional selection and
                    // highlights the special button, reporting it as Center only when it is
                    // operable.
                    case UIFlickButton.EventType.TouchBegin:
                    case UIFlickButton.EventType.TouchMoveCenter:
                        SelectedSkillButton = null;
                        specialSkillButton.IsSelectd = true;
						if (specialSkillButton.IsOperable && selectSkillCallback != null)
                        {
							selectSkillCallback(UIBattleButtonBase.FlickPositionType.Center, specialSkillButton.SkillInfo);
                        }
                        break;
                    // Releasing at the centre only clears the highlight and does not fire the
                    // special skill; a double click is what fires it.
                    case UIFlickButton.EventType.TouchUpCenter:
                        SelectedSkillButton = null;
                        specialSkillButton.IsSelectd = false;
                        if (selectSkillCallback != null)
                        {
							selectSkillCallback(UIBattleButtonBase.FlickPositionType.None, null);
                        }
                        break;
                    // OnClick runs before the selection is cleared, so the button fires while
                    // still in its selected state.
                    case UIFlickButton.EventType.DoubleClick:
                        specialSkillButton.OnClick();
                        SelectedSkillButton = null;
                        specialSkillButton.IsSelectd = false;
                        if (selectSkillCallback != null)
                        {
							selectSkillCallback(UIBattleButtonBase.FlickPositionType.None, null);
                        }
                        break;
                    // Each directional release fires its button (top main1, right main2, bottom
                    // sub1, left sub2), then resets both selections and reports None.
                    case UIFlickButton.EventType.TouchUpTop:
                        main1SkillButton.OnClick();
                        SelectedSkillButton = null;
                        specialSkillButton.IsSelectd = false;
                        if (selectSkillCallback != null)
                        {
							selectSkillCallback(UIBattleButtonBase.FlickPositionType.None, null);
                        }
                        break;
                    case UIFlickButton.EventType.TouchUpRight:
                        main2SkillButton.OnClick();
                        SelectedSkillButton = null;
                        specialSkillButton.IsSelectd = false;
                        if (selectSkillCallback != null)
                        {
							selectSkillCallback(UIBattleButtonBase.FlickPositionType.None, null);
                        }
                        break;
                    case UIFlickButton.EventType.TouchUpBottom:
                        sub1SkillButton.OnClick();
                        SelectedSkillButton = null;
                        specialSkillButton.IsSelectd = false;
                        if (selectSkillCallback != null)
                        {
							selectSkillCallback(UIBattleButtonBase.FlickPositionType.None, null);
                        }
                        break;
                    case UIFlickButton.EventType.TouchUpLeft:
                        sub2SkillButton.OnClick();
                        SelectedSkillButton = null;
                        specialSkillButton.IsSelectd = false;
                        if (selectSkillCallback != null)
                        {
							selectSkillCallback(UIBattleButtonBase.FlickPositionType.None, null);
                        }
                        break;
                    // Moving into a direction only changes the selection; the setter handles
                    // highlighting and notification.
                    case UIFlickButton.EventType.TouchMoveTop:
                        SelectedSkillButton = main1SkillButton;
                        break;
                    case UIFlickButton.EventType.TouchMoveRight:
                        SelectedSkillButton = main2SkillButton;
                        break;
                    case UIFlickButton.EventType.TouchMoveBottom:
                        SelectedSkillButton = sub1SkillButton;
                        break;
                    case UIFlickButton.EventType.TouchMoveLeft:
                        SelectedSkillButton = sub2SkillButton;
                        break;
                }
            });
    }

    UIBattleSkillButton selectedSkillButton;
    /// <summary>
    /// Setting the same button again returns early, so selectSkillCallback fires once per change,
    /// not on every move event; null clears the highlight without a callback.
    /// </summary>
    UIBattleSkillButton SelectedSkillButton
    {
        get { return selectedSkillButton; }
        set {
            if (selectedSkillButton == value) return;

            // Unity object truthiness, so a destroyed button is treated like null and is not
            // touched.
            if (selectedSkillButton)
            {
                selectedSkillButton.Selectd = false;
            }

            selectedSkillButton = value;

            if (selectedSkillButton)
            {
                selectedSkillButton.Selectd = true;

                // Non-operable buttons are still highlighted but are not reported to
                // selectSkillCallback.
                if (selectedSkillButton.IsOperable && selectSkillCallback != null)
                {
					selectSkillCallback(selectedSkillButton.FlickPosition, selectedSkillButton.SkillInfo);
                }
            }
        }
    }

	/// <summary>
	/// Skill numbers outside 0 to 3 map to no button, so the call does nothing.
	/// </summary>
	public void StartRecast(ulong skillNumber)
	{
        var skillButton = GetSkillButton(skillNumber);
        if (skillButton)
        {
            skillButton.StartRecast();
        }
	}

	public void SetOugiCount(ulong count)
	{
		specialSkillButton.SetOugiCount(count);
	}

	public void HilightOugiEff(bool isHilight = true, bool force = false)
	{
		specialSkillButton.HilightOugiEff(isHilight, force);
	}

	public void Disable()
	{
		ChangeTintColor(DISABLE_COLOR);
	}

	public void Enable()
	{
		ChangeTintColor(ENABLE_COLOR);
	}

	/// <summary>
	/// Sprites and textures are tinted directly, but buttons get defaultColor so their normal state
	/// keeps the tint and does not restore the old colour.
	/// </summary>
	private void ChangeTintColor(Color color)
	{
		if (allSprites != null) {
			for (int index = 0; index < allSprites.Length; index++) {
				allSprites[index].color = color;
			}
		}

		if (allTextures != null) {
			for (int index = 0; index < allTextures.Length; index++) {
				allTextures[index].color = color;
			}
		}

		if (allButtons != null) {
			for (int index = 0; index < allButtons.Length; index++) {
				allButtons[index].defaultColor = color;
			}
		}
	}

	/// <summary>
	/// Marks the button as waiting for the server result after a use request is sent; it is settled
	/// by UpdateWhenReceiveUseSkillResult with the same number.
	/// </summary>
	public void UpdateWhenSendSkill(ulong skillNumber)
	{
        var skillButton = GetSkillButton(skillNumber);
        if (skillButton)
        {
            skillButton.StartResultWait();
        }
	}

	public void UpdateWhenReceiveUseSkillResult(bool isSuccess, ulong skillNumber)
	{
        var skillButton = GetSkillButton(skillNumber);
        if (skillButton)
        {
            skillButton.OnReceiveUseSkillResult(isSuccess);
        }
	}

    protected void OnClickSkill(ulong skillNumber)
    {
        if (useSkillCallback != null)
        {
            useSkillCallback.Invoke(UnitID, skillNumber);
        }
    }

    /// <summary>
    /// Dropping the callback means any click that arrives after destruction is ignored by the null
    /// check in OnClickSkill.
    /// </summary>
    void OnDestroy()
    {
        useSkillCallback = null;
    }

    /// <summary>
    /// Maps 0 to main1, 1 to main2, 2 to sub1 and 3 to sub2; any other value, including the special
    /// skill, gives null.
    /// </summary>
    UIBattleSkillButton GetSkillButton(ulong skillNumber)
    {
        switch (skillNumber)
        {
            case 0:
                return main1SkillButton;
            case 1:
                return main2SkillButton;
            case 2:
                return sub1SkillButton;
            case 3:
                return sub2SkillButton;
		}
        return null;
    }
}
