/*
 * One toggle in the filter list. It holds its filter type and reports clicks to the owner's
 * callback. It shows active or inactive by swapping the button's state and sprites and dimming its
 * icon. Setup hides the whole item when the owner marks it as masked.
 */
using System;
using UnityEngine;

public class UIFilterItem : MonoBehaviour
{
    private const float DISABLED_ALPHA = 0.6f;

    [SerializeField]
    FilterType filterType;

    [SerializeField]
    UIButton button;
    [SerializeField]
    GameObject filterIcon;

    Action<FilterType> onClick;

    string normalStateSprite;
    string disabledStateSprite;

    public FilterType FilterType
    {
        get
        {
            return filterType;
        }
    }

    void Awake()
    {
        // The prefab's original sprites are captured once, because UpdateButtonState overwrites
        // normalSprite and would otherwise lose them.
        normalStateSprite = button.normalSprite;
        disabledStateSprite = button.disabledSprite;
    }

    public void Setup(bool isActive, bool isMask, Action<FilterType> onClick)
    {
        this.onClick = onClick;

        UpdateButtonState(isActive);
        gameObject.SetActive(!isMask);
    }

    public void OnClick()
    {
        onClick(filterType);
    }

    public void UpdateButtonState(bool isActive)
    {
        var state = isActive ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
        button.SetState(state, true);
        
        // Normal, hover and pressed all get the same sprite, so the look stays fixed while hovered
        // or pressed.
        button.normalSprite = isActive ? normalStateSprite : disabledStateSprite;
        button.hoverSprite = isActive ? normalStateSprite : disabledStateSprite;
        button.pressedSprite = isActive ? normalStateSprite : disabledStateSprite;

        // Inactive icons drop to an alpha of 0.6.
        filterIcon.GetComponent<UIWidget>().alpha = isActive ? 1.0f : DISABLED_ALPHA;
    }
}
