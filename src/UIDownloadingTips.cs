/*
 * Shows character tips as a carousel: one cell sits at the centre while the others wait at the
 * right-hand slot. A left swipe, or the automatic step every INTERVAL_TIME seconds, springs the
 * current cell out to the left and the next one in from the right; a right swipe does the reverse
 * with the previous cell. A row of page dots highlights the index now shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIDownloadingTips : MonoBehaviour
{
    const string PAGE_DOTS_ACTIVE_NAME = "carrousel_pointer";
    const string PAGE_DOTS_DISACTIVE_NAME = "carrousel_pointer_bg";
    const float INTERVAL_TIME = 8.0f;
    const float BANNER_SPRING_STRENGTH = 6.0f;

    [SerializeField]
    private UITipsCell baseTipsCell;

    [SerializeField]
    private GameObject tipsParent;

    [SerializeField]
    private Transform tipsLeftPosition;

    [SerializeField]
    private Transform tipsRightPosition;

    [SerializeField]
    private UISprite basePageDots;

    [SerializeField]
    private UITable pageDotsTable;
    /// <summary>
    /// Keeps the auto-advance coroutine looping; it is checked only between waits.
    /// </summary>
    private bool isSwipeMove = false;

    private List<UITipsCell> cells = new List<UITipsCell>();
    /// <summary>
    /// Index into cells of the centred cell; it starts at 0, the cell SetupTips places at the
    /// centre.
    /// </summary>
    private int displayingBannerIndex;

    private List<UISprite> pageDots = new List<UISprite>();

    public void SetupTips(CharacterTipsInfo[] infos)
    {
        this.isSwipeMove = false;

        for (var i = 0; i < infos.Length; i++)
        {
            var uiTipsCell = U.Instantiate(this.baseTipsCell.gameObject, this.tipsParent.transform).GetComponent<UITipsCell>();
            // Only the first cell starts centred, matching displayingBannerIndex 0; the rest wait
            // at the right-hand slot.
            uiTipsCell.transform.localPosition = (i == 0) ? Vector3.zero : this.tipsRightPosition.localPosition;
            uiTipsCell.gameObject.SetActive(true);
            uiTipsCell.Setup(infos[i]);
            this.cells.Add(uiTipsCell);
        }

        this.SetupPageDots(infos.Length);
        this.UpdatePageDots(this.displayingBannerIndex);

        // 自動スクロール開始
        this.isSwipeMove = true;
        StartCoroutine(StartSwipeMove());
    }

    /// <summary>
    /// Hides the templates so only the clones, which are activated explicitly, are visible.
    /// </summary>
    void Awake()
    {
        this.basePageDots.gameObject.SetActive(false);
        this.baseTipsCell.gameObject.SetActive(false);
    }

    /// <summary>
    /// Gives the active sprite to the dot at index and the inactive one to all others; an index
    /// outside the list leaves every dot inactive.
    /// </summary>
    private void UpdatePageDots(int index)
    {
        if (this.pageDots != null)
        {
            for (var i = 0; i < this.pageDots.Count; i++)
            {
                if (i == index)
                {
                    this.pageDots[i].spriteName = UIDownloadingTips.PAGE_DOTS_ACTIVE_NAME;
                }
                else
                {
                    this.pageDots[i].spriteName = UIDownloadingTips.PAGE_DOTS_DISACTIVE_NAME;
                }
            }
        }
    }


    public void OnSwipe(SwipeGesture gesture)
    {
        // Ignores swipes while this object is inactive.
        if (!this.gameObject.activeSelf)
        {
            // 非表示中
            return;
        }

        switch (gesture.Direction)
        {
            case FingerGestures.SwipeDirection.Left:
                SpringBannerPosition(true);
                break;
            case FingerGestures.SwipeDirection.Right:
                SpringBannerPosition(false);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Before springing, the incoming cell jumps to the side it enters from, so it slides to the
    /// centre while the current cell slides out the opposite side. Indices wrap: with 3 cells at
    /// index 2, going left gives (2+1)%3 = 0; at index 0, going right gives (0+3-1)%3 = 2. The
    /// empty check avoids a modulo by zero.
    /// </summary>
    private void SpringBannerPosition(bool toLeft)
    {
        if (this.cells.Count == 0)
        {
            return;
        }

        var afterInx = 0;
        var afterPos = Vector3.zero;

        if (toLeft)
        {
            afterInx = (this.displayingBannerIndex + 1) % this.cells.Count;
            this.cells[afterInx].transform.localPosition = this.tipsRightPosition.localPosition;
            afterPos = this.tipsLeftPosition.localPosition;
        }
        else
        {
            afterInx = (this.displayingBannerIndex + this.cells.Count - 1) % this.cells.Count;
            this.cells[afterInx].transform.localPosition = this.tipsLeftPosition.localPosition;
            afterPos = this.tipsRightPosition.localPosition;
        }

        SpringPosition.Begin(this.cells[this.displayingBannerIndex].gameObject, afterPos, UIDownloadingTips.BANNER_SPRING_STRENGTH);
        SpringPosition.Begin(this.cells[afterInx].gameObject, Vector3.zero, UIDownloadingTips.BANNER_SPRING_STRENGTH);
        this.displayingBannerIndex = afterInx;

        this.UpdatePageDots(this.displayingBannerIndex);
    }

    /// <summary>
    /// Detaches earlier dots from the table, creates makeGridCount clones of the hidden template,
    /// and lets the table lay them out.
    /// </summary>
    private void SetupPageDots(int makeGridCount)
    {
        foreach (var new_name in this.pageDots)
        {
            new_name.gameObject.transform.parent = null;
            GameObject.Destroy(new_name);
        }

        for (var i = 0; i < makeGridCount; ++i)
        {
            var obj = U.Instantiate(this.basePageDots.gameObject, this.pageDotsTable.gameObject.transform).GetComponent<UISprite>();
            obj.gameObject.SetActive(true);
            this.pageDots.Add(obj);
        }
        this.pageDotsTable.Reposition();
    }

    /// <summary>
    /// Waits first, so the first auto-advance comes INTERVAL_TIME seconds after setup.
    /// </summary>
    IEnumerator StartSwipeMove()
    {
        while (this.isSwipeMove)
        {
            yield return new WaitForSeconds(INTERVAL_TIME);
            AutoSwipe();
        }
    }

    /// <summary>
    /// 自動で次の画像をスクロールさせる
    /// </summary>
    private void AutoSwipe()
    {
        this.SpringBannerPosition(true);
    }
}
