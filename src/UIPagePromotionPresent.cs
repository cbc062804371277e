/*
 * Holds a row of header buttons and a set of sub pages, one pair per promotion, in two
 * dictionaries keyed by promotion id. AddSubPage fills both dictionaries together and
 * RemoveAllSubPages clears them together. Buttons and pages are cloned from hidden templates. A
 * button shows a spinner until loadHeaderButtonTextureForPromotionId delivers its texture, and
 * only then gets its click action. ShowSubPage selects one id: it marks the matching button, hides
 * every other sub page and reports the shown page through didShowSubPage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPagePromotionPresent : MonoBehaviour
{
    [SerializeField]
    UIWidget uiContainer;
    [SerializeField]
    UIGrid headerButtonsGrid;
    [SerializeField]
    UISubPageHeaderButton headerButtonBase;
    [SerializeField]
    UIPromotionPresent subPageTemplate;
    [SerializeField]
    GameObject spinnerPrefab;

    Dictionary<ulong, UISubPageHeaderButton> headerButtonsForPromotionId = new Dictionary<ulong, UISubPageHeaderButton>();
    Dictionary<ulong, UIPromotionPresent> promotionPagesForPromotionId = new Dictionary<ulong, UIPromotionPresent>();

    public Action<UIPromotionPresent> didShowSubPage;
    /// <summary>
    /// Must be set before AddSubPage is called, since AddHeaderButton invokes it with no null
    /// check.
    /// </summary>
    public Action<ulong, Action<Texture2D>> loadHeaderButtonTextureForPromotionId;

    void Awake()
    {
        headerButtonBase.gameObject.SetActive(false);
        subPageTemplate.gameObject.SetActive(false);
    }

    public void RemoveAllSubPages()
    {
        foreach (var promotionId in headerButtonsForPromotionId.Keys) {
            Destroy(headerButtonsForPromotionId[promotionId].gameObject);
            // Relies on both dictionaries holding the same keys, which AddSubPage ensures by
            // adding to both.
            Destroy(promotionPagesForPromotionId[promotionId].gameObject);
        }
        headerButtonsForPromotionId.Clear();
        promotionPagesForPromotionId.Clear();
    }

    public void AddSubPage(UserModel.Promotion promotion, Action<UIPromotionPresent> onSetting)
    {
        AddHeaderButton(promotion);

        var newSubPage = NGUITools.AddChild(uiContainer.gameObject, subPageTemplate.gameObject);
        newSubPage.transform.localPosition = subPageTemplate.transform.localPosition;
        newSubPage.name = newSubPage.name + " " + promotion.Title;
        newSubPage.SetActive(true);

        var subPage = newSubPage.GetComponent<UIPromotionPresent>();
        // onSetting runs before the page is registered, and it receives an already active clone.
        onSetting(subPage);
        promotionPagesForPromotionId[promotion.Id] = subPage;
    }

    private void AddHeaderButton(UserModel.Promotion promotion)
    {
        var obj = NGUITools.AddChild(headerButtonsGrid.gameObject, headerButtonBase.gameObject);
        obj.SetActive(true);

        var spinnerObj = NGUITools.AddChild(obj, spinnerPrefab);

        var headerButton = obj.GetComponent<UISubPageHeaderButton>();
        headerButton.Priority = 1;

        loadHeaderButtonTextureForPromotionId(promotion.Id, (texture) => {
            // The texture can arrive after this component is destroyed; Unity's null check on this
            // then skips the rest.
            if (!this) {
                return;
            }

            Destroy(spinnerObj);

            headerButton.Setup(texture, () => ShowSubPage(promotion.Id));
        });

        headerButtonsForPromotionId[promotion.Id] = headerButton;
        headerButtonsGrid.repositionNow = true;
    }

    public void ShowSubPage(ulong promotionId)
    {
        SwitchHeaderSelectedButton(promotionId);

        foreach (var _promotionId in promotionPagesForPromotionId.Keys) {
            var subPage = promotionPagesForPromotionId[_promotionId];
            // Every sub page except the requested one is hidden. promotionId must have been added,
            // or the lookup below throws KeyNotFoundException.
            subPage.Hidden(!(_promotionId == promotionId));
        }

        if (didShowSubPage != null) {
            didShowSubPage(promotionPagesForPromotionId[promotionId]);
        }
    }

    private void SwitchHeaderSelectedButton(ulong promotionId)
    {
        foreach (var _promotionId in headerButtonsForPromotionId.Keys) {
            headerButtonsForPromotionId[_promotionId].SetSelected(_promotionId == promotionId);
        }
    }
}
