/*
 * Shows a point total as a slider fill and a counting label, clamped to a maximum set by Setup.
 * Setup must run before SetPoint because the clamp and fill ratio read maxPoint. One frame after
 * Start, the label's font size is rescaled by how much the label's width has changed since Awake.
 */
using UnityEngine;
using System.Collections;

public class UISkillPointBar : MonoBehaviour
{
    [SerializeField] UISlider slider;
    [SerializeField] UILabel pointLabel;
    [SerializeField] UISprite barSprite;

    float point;
    ulong maxPoint;

    public void Setup(ulong maxPoint, ulong point)
    {
        this.maxPoint = maxPoint;
        SetPoint(point);
    }

    public void SetPoint(ulong newPoint)
    {
        SetPoint((float)newPoint);
    }

    public void SetPoint(float newPoint)
    {
        // The old value is kept so the label can count from it to the new value.
        var oldPoint = point;

        // Clamps to [0, maxPoint]; the float overload can receive negatives, the ulong one cannot.
        if (newPoint > maxPoint) newPoint = maxPoint;
		else if (newPoint < 0) newPoint = 0;

        point = newPoint;

        // A zero point sets the fill directly, which also covers a max of 0, where the ratio would
        // be 0/0.
        if (point == 0)
        {
            slider.value = 0;
        }
        else
        {
            // E.g. 50 of 200 gives a fill of 0.25.
            slider.value = point / maxPoint;
        }
        
        // Both values are cast to ulong, so fractional points are truncated in the label, e.g.
        // 12.7 shows as 12.
        pointLabel.StartCount((ulong)oldPoint, (ulong)point, 0.2f);
    }

    float initPointLabelSizeX;

    void Awake()
    {
        initPointLabelSizeX = pointLabel.localSize.x;
    }

    void Start()
    {
        StartCoroutine(_ReFontSize());
    }

    IEnumerator _ReFontSize()
    {
        yield return null;
        ReFontSize();
    }

    void ReFontSize()
    {
        // Scales the font by current width over the width seen in Awake, e.g. 200 to 300 wide
        // turns size 20 into 30; reading it one frame after Start picks up later size changes.
        pointLabel.fontSize = (int)(pointLabel.fontSize * (pointLabel.localSize.x / initPointLabelSizeX));
    }
}
