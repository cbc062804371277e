/*
 * Tints a background texture by element and feeds the tint plus four alpha values to its shader.
 * EementType sets the tint from a fixed colour per element, and Awake caches shader property ids.
 * Each frame Update writes the values to the NGUI draw call's dynamic material once that exists.
 */
using UnityEngine;

public class UIUltimatebreakBackground : MonoBehaviour
{
    private static readonly Color TINT_COLOR_FIRE = new Color(0.854f, 0.313f, 0.313f, 1.0f);
    private static readonly Color TINT_COLOR_WATER = new Color(0.172f, 0.713f, 0.933f, 1.0f);
    private static readonly Color TINT_COLOR_WOOD = new Color(0.45f, 0.78f, 0.521f, 1.0f);
    private static readonly Color TINT_COLOR_LIGHT = new Color(0.949f, 0.929f, 0.772f, 1.0f);
    private static readonly Color TINT_COLOR_DARK = new Color(0.482f, 0.345f, 0.623f, 1.0f);

	/// <summary>
	/// Set by EementType or in the inspector; an element with no case below leaves it unchanged.
	/// </summary>
	[SerializeField] Color tintColor;
	[SerializeField] UITexture uiTexture;

    [Range(0f, 1f)]
    [SerializeField] float alpha1;
    [Range(0f, 1f)]
    [SerializeField] float alpha2;
    [Range(0f, 1f)]
    [SerializeField] float alpha3;
    [Range(0f, 1f)]
    [SerializeField] float alpha4;

	private int propertyIdTintColor;
	private int propertyIdAlpha1;
	private int propertyIdAlpha2;
	private int propertyIdAlpha3;
	private int propertyIdAlpha4;

    public ElementType EementType
    {
        set {
            switch (value)
            {
                case ElementType.Fire:
                    tintColor = TINT_COLOR_FIRE;
                    break;
                case ElementType.Water:
                    tintColor = TINT_COLOR_WATER;
                    break;
                case ElementType.Wood:
                    tintColor = TINT_COLOR_WOOD;
                    break;
                case ElementType.Light:
                    tintColor = TINT_COLOR_LIGHT;
                    break;
                case ElementType.Dark:
                    tintColor = TINT_COLOR_DARK;
                    break;
            }
        }
    }

    void Awake()
    {
        // Property ids are looked up once so the per-frame calls avoid string lookups.
        propertyIdTintColor = Shader.PropertyToID("_Color");
        propertyIdAlpha1 = Shader.PropertyToID("_Alpha1");
        propertyIdAlpha2 = Shader.PropertyToID("_Alpha2");
        propertyIdAlpha3 = Shader.PropertyToID("_Alpha3");
        propertyIdAlpha4 = Shader.PropertyToID("_Alpha4");
    }

    void Update()
    {
        // The draw call and its material may not exist yet, so nothing is written until both are
        // present.
        if (uiTexture.drawCall && uiTexture.drawCall.dynamicMaterial != null)
        {
            // Values are written every frame, so changes to the tint or alpha fields reach the
            // material on the next frame.
            uiTexture.drawCall.dynamicMaterial.SetColor(propertyIdTintColor, tintColor);
            uiTexture.drawCall.dynamicMaterial.SetFloat(propertyIdAlpha1, alpha1);
            uiTexture.drawCall.dynamicMaterial.SetFloat(propertyIdAlpha2, alpha2);
            uiTexture.drawCall.dynamicMaterial.SetFloat(propertyIdAlpha3, alpha3);
            uiTexture.drawCall.dynamicMaterial.SetFloat(propertyIdAlpha4, alpha4);
        }
    }
}
