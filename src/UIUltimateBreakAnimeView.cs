/*
 * Plays a four-panel break animation, each panel holding a unit texture over an element-tinted
 * background. SetUnitTexture fills panels 0 to 3, and Play restarts every configured tweener and
 * completes after a fixed 0.6 seconds. One frame after Start, FitSize picks each texture's
 * aspect-ratio mode from the panel's view size so the images cover their strip.
 */
using UnityEngine;
using System.Collections;

public class UIUltimateBreakAnimeView : MonoBehaviour
{
    const float IMAGE_ASPECT_RATIO = 2f;

    [SerializeField] UIPanel mainPanel;

    [SerializeField] UITexture unit1Texture;
    [SerializeField] UITexture unit2Texture;
    [SerializeField] UITexture unit3Texture;
    [SerializeField] UITexture unit4Texture;

    [SerializeField] UIUltimatebreakBackground background1;
    [SerializeField] UIUltimatebreakBackground background2;
    [SerializeField] UIUltimatebreakBackground background3;
    [SerializeField] UIUltimatebreakBackground background4;

    [SerializeField] UITweener[] animeTweeners;

    public IEnumerator Play()
    {
        // Callers can yield on this to wait the full 0.6 s sequence.
        yield return StartCoroutine(_Play());
    }

    public void SetUnitTexture(int index, Texture2D unitTex, ElementType elementType)
    {
        // Indices outside 0 to 3 are ignored.
        switch (index)
        {
            case 0:
                unit1Texture.mainTexture = unitTex;
                background1.EementType = elementType;
                break;
            case 1:
                unit2Texture.mainTexture = unitTex;
                background2.EementType = elementType;
                break;
            case 2:
                unit3Texture.mainTexture = unitTex;
                background3.EementType = elementType;
                break;
            case 3:
                unit4Texture.mainTexture = unitTex;
                background4.EementType = elementType;
                break;
        }
    }

    void Start()
    {
        StartCoroutine(_FitSize());
    }

    IEnumerator _FitSize()
    {
        yield return null;
        FitSize();
    }

    IEnumerator _Play()
    {
        // Waits one frame before starting the tweeners.
        yield return null;

        var length = animeTweeners.Length;
        for (int i = 0; i < length; i++)
        {
            animeTweeners[i].ResetToBeginning();
            animeTweeners[i].PlayForward();
        }
        // Completion depends on this fixed wait, not on how long the tweeners actually run.
        yield return new WaitForSeconds(0.6f);
    }

    [ContextMenu("Fit Size")]
    private void FitSize() {

        // Each strip is the full view width by a quarter of its height, matching the four panels.
        Vector2 bgSize = new Vector2(mainPanel.GetViewSize().x, mainPanel.GetViewSize().y * 0.25f);

        var heightBasedRatio = bgSize.x / bgSize.y;

        // E.g. a 1080 x 1920 view gives 1080 x 480 strips, a ratio of 2.25 >= 2, so the textures
        // follow the width; a ratio below 2 makes them follow the height.
        UIWidget.AspectRatioSource aspectRatioSrc = 
            heightBasedRatio >= IMAGE_ASPECT_RATIO ?
            UIWidget.AspectRatioSource.BasedOnWidth :
            UIWidget.AspectRatioSource.BasedOnHeight;

        unit1Texture.keepAspectRatio = aspectRatioSrc;
        unit2Texture.keepAspectRatio = aspectRatioSrc;
        unit3Texture.keepAspectRatio = aspectRatioSrc;
        unit4Texture.keepAspectRatio = aspectRatioSrc;

        // Anchors are refreshed so the new aspect mode takes effect immediately.
        unit1Texture.UpdateAnchors();
        unit2Texture.UpdateAnchors();
        unit3Texture.UpdateAnchors();
        unit4Texture.UpdateAnchors();
    }

    [ContextMenu("Test Play")]
    private void TestPlay()
    {
        StartCoroutine(_Play());
    }
}
