/*
 * Shows a row of page dots laid out by the sibling UITable, highlighting the dot for the current
 * page. Awake builds a fixed pool of seven dots, SetNumberOfPages activates the first N of them,
 * and SetCurrentPage moves the highlight. Pages are counted from 1, and page 0 highlights no dot;
 * any page above seven has no dot to show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(UITable))]
public class UIPageControl : MonoBehaviour
{
    [SerializeField] UIAtlas atlas;
    [SerializeField] string hilightSpriteName;
    [SerializeField] string normalSpriteName;

    /// <summary>
    /// Serialized, so it can already hold dots when Awake runs; AllocateDotSprite destroys those
    /// before making new ones.
    /// </summary>
    [SerializeField, HideInInspector] List<UISprite> dotSpriteList = new List<UISprite>();

    int currentPage;
    int numberOfPages;
    bool hidesForSinglePage;

    /// <summary>
    /// Set the total number of pages.
    /// </summary>
    public void SetNumberOfPages(int pages)
    {
        // The equality check runs before clamping, so a negative count still resets the dots if
        // the stored count is not already 0.
        if (numberOfPages == pages) return;
        if (pages < 0) pages = 0;
        numberOfPages = pages;
        ResetDotSprite();
    }

    /// <summary>
    /// Change the current page
    /// </summary>
    public void SetCurrentPage(int page)
    {
        if (currentPage == page) return;

        // Clamps to 0..numberOfPages; with 3 pages, asking for page 5 gives page 3 and highlights
        // the third dot.
        if (page < 0)
        {
            page = 0;
        }
        else if (page > numberOfPages)
        {
            page = numberOfPages;
        }

        // The old dot is returned to the normal sprite before the index changes, so only one dot
        // is highlighted at a time.
        SetHilightCurrentSprite(false);
        currentPage = page;
        SetHilightCurrentSprite(true);
    }

    static Action<UISprite> btv;

    UITable table;
    UITable Table
    {
        get {
            if (!table) table = GetComponent<UITable>();
            return table;
        }
    }

    void Awake()
    {
        AllocateDotSprite(7);
    }

    /// <summary>
    /// ドット用スプライトを確保
    /// </summary>
    void AllocateDotSprite(int amount)
    {
        dotSpriteList.ForEach(e =>
        {
            if (e)
            {
                UnityEngine.Object.Destroy(e.gameObject);
            }
        });
        dotSpriteList.Clear();

        for (int i = 0; i < amount; i++)
        {
            var sprite = new GameObject("Sprite (Pager Dot)").AddComponent<UISprite>();
            // The dot takes this object's layer so it renders with the rest of this UI, and the
            // high depth draws it above sibling widgets.
            NGUITools.SetLayer(sprite.gameObject, gameObject.layer);
            sprite.transform.parent = Table.transform;
            sprite.atlas = atlas;
            sprite.spriteName = normalSpriteName;
            sprite.MakePixelPerfect();
            sprite.depth = 100000;
            dotSpriteList.Add(sprite);
        }

        Table.Reposition();
        SetHilightCurrentSprite(true);
    }

    /// <summary>
    /// ドット用スプライトをリセット
    /// </summary>
    void ResetDotSprite()
    {
        var amount = dotSpriteList.Count;
        for (int i = 0; i < amount; i++)
        {
            var dotSprite = dotSpriteList[i];
            // Dot i is active only when i + 1 <= numberOfPages, so with 3 pages dots 0 to 2 show;
            // the table is then repositioned to close the gaps.
            dotSprite.gameObject.SetActive(i + 1 <= numberOfPages);
        }

        Table.Reposition();
        SetHilightCurrentSprite(true);
    }

    void SetHilightCurrentSprite(bool hilight)
    {
        // currentPage is 1-based, so page 1 uses dot 0 and page 0 or a page past the pool changes
        // nothing.
        if (currentPage > 0 && currentPage <= dotSpriteList.Count)
        {
            var current = dotSpriteList[currentPage - 1];
            current.spriteName = hilight ? hilightSpriteName : normalSpriteName;
        }
    }
}
