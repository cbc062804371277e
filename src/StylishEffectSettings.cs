/*
 * Recolors and rescales an effect hierarchy from one Color and one Scale value. Awake collects
 * every descendant transform and applies the settings; afterwards they are applied again only by
 * calling UpdateChildren or, with IsRealtime set, from Update when either value differs from the
 * last applied one. Scaling is relative: the root's localScale, particle start sizes and light
 * ranges are multiplied by the ratio of the new Scale to the previous one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StylishEffectSettings : MonoBehaviour
{
	/// <summary>
	/// Lower bound for Scale, keeping oldScale, the ratio's denominator, from becoming zero.
	/// </summary>
	private const float SCALE_MIN = 0.00001f;

    public Color Color;
    public float Scale = 1.0f;
    public List<Transform> DoNotChangeTrnList; //これらのオブジェクトは変更対象外になります。
    public bool IsRealtime;                    //エディタテスト用
    public bool IgnoreLightRange; //ライト効果の範囲を拡大/縮小しないようにする


    private List<Transform> children = new List<Transform>();
    private Color oldColor;
    /// <summary>
    /// Starts at 1 so the first update multiplies by Scale itself; Scale 2 doubles sizes, and a
    /// later change to 3 multiplies them by 1.5.
    /// </summary>
    private float oldScale = 1.0f;

    void Awake()
    {
        // Collected once, so transforms added to the hierarchy later are not updated.
        children = GetChildList(transform);
        UpdateChildren();
    }

    void Update()
    {
        if (!IsRealtime || (oldScale == Scale && oldColor == Color))
        {
            return;
        }

        UpdateChildren();
    }

    /// <summary>
    /// 子どもたちを更新します。
    /// </summary>
    public void UpdateChildren()
    {
        if (Scale < SCALE_MIN)
        {
            Scale = SCALE_MIN;
        }
        
        // Transform のサイズを修正
        transform.localScale *= Scale / oldScale;

        // Child transforms are not rescaled themselves; they inherit the root's localScale, and
        // only particle sizes and light ranges change per child.
        foreach (Transform trn in children)
        {
            // 対象外の Transform だったら何もしない
            if (IsInDoNotChangeList(trn))
            {
                //do nothing
            }
            else
            {
                // 色を変更します
                SetColor(trn, Color);

                // 大きさを変更します
                SetScale(trn, Scale);
            }
        }

        // Recording the applied values makes the next scale ratio relative to them and stops
        // Update from reapplying unchanged settings.
        oldColor = Color;
        oldScale = Scale;
    }

    /// <summary>
    /// 色を変更します。
    /// </summary>
    private void SetColor(Transform trn, Color color)
    {
        // Material があればセット
        if (trn.renderer != null && trn.renderer.material != null)
        {
            trn.renderer.material.color = color;
            // Sets both the main color and the _TintColor property, so shaders using either one
            // take the color.
            trn.renderer.material.SetColor("_TintColor", color);
        }

        // Particle なら個別にセット
        ParticleSystem particle = trn.GetComponent<ParticleSystem>();
        if (particle != null)
        {
            particle.startColor = color;
        }

        // Light なら個別にセット
        Light light = trn.GetComponent<Light>();
        if (light!= null)
        {
            light.color = color;
        }
    }

    /// <summary>
    /// 大きさを変更します。
    /// </summary>
    private void SetScale(Transform trn, float scale)
    {
        // Particle なら個別にセット
        ParticleSystem particle = trn.GetComponent<ParticleSystem>();
        if (particle != null)
        {
            particle.startSize *= scale / oldScale;
        }

        // Light なら個別にセット
        Light light = trn.GetComponent<Light>();
        if (light != null && !IgnoreLightRange)
        {
            // With IgnoreLightRange set the range keeps its size while the color still changes.
            light.range *= scale / oldScale;
        }
    }

    /// <summary>
    /// 変更対象外に設定された場合は、trueを返します。
    /// </summary>
    private bool IsInDoNotChangeList(Transform trn)
    {
        // A null list excludes nothing; only the listed transforms themselves are skipped, while
        // their descendants are separate entries and still change.
        return DoNotChangeTrnList != null && DoNotChangeTrnList.Contains(trn);
    }

    /// <summary>
    /// Depth-first walk that returns each descendant before its own children; the parent itself is
    /// not included, so the root's renderer is never recolored.
    /// </summary>
    private List<Transform> GetChildList(Transform parent)
    {
        List<Transform> ret = new List<Transform>();

        foreach (Transform trn in parent)
        {
            ret.Add(trn);
            ret.AddRange(GetChildList(trn));
        }

        return ret;
    }

}
