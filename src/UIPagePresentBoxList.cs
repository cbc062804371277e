/*
 * Shows the present box as a scrollable table of PresentBoxCell clones, one per present passed to
 * Setup, with a label shown in place of the list when there are none. Setup can be called again:
 * it destroys the previous cells first and stores the receive-all action that
 * OnAllPresentsReceiveButtonClick forwards to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPagePresentBoxList : MonoBehaviour
{
    [SerializeField]
    UIScrollView uiScrollView;

    [SerializeField]
    UITable listTable;

    [SerializeField]
    PresentBoxCell baseCell;

    [SerializeField]
    UILabel notHavePresentLabel;

    [SerializeField]
    UIMarquee marquee;

    /// <summary>
    /// Holds only the live clones; baseCell is hidden in Awake and serves as the template.
    /// </summary>
    List<PresentBoxCell> cells = new List<PresentBoxCell>();

    Action onAllPresentsReceiveButtonClick;

    void Awake()
    {
        notHavePresentLabel.gameObject.SetActive(false);
        notHavePresentLabel.text = Localization.Get("DIC_PRESENT_NOT_HAVE");

        baseCell.gameObject.SetActive(false);
    }

    public void Setup(
        IEnumerable<PlayerPresentInfo> playerPresents,
        ulong nowUnixTimestampMilliSec,
        Action<PlayerPresentInfo> callback,
        Action onAllPresentsReceiveButtonClick,
        PresentThumbnailTexturesLoader presentThumbnailTexturesLoader
    )
    {
        DeleteCells();

        marquee.Setup(Localization.Get("DIC_PRESENT_MESSAGE"));

        this.onAllPresentsReceiveButtonClick = onAllPresentsReceiveButtonClick;

        foreach (var playerPresent in playerPresents) {
            var cell = U.Instantiate(baseCell.gameObject, listTable.gameObject.transform).GetComponent<PresentBoxCell>();
            cell.gameObject.SetActive(true);
            cell.Setup(playerPresent, nowUnixTimestampMilliSec, presentThumbnailTexturesLoader, callback);
            cells.Add(cell);
        }

        notHavePresentLabel.gameObject.SetActive(cells.Count == 0);

        if (cells.Count == 0) {
            return;
        }

        // Repositions the table and then resets the scroll view for the new list; this is skipped
        // when the list is empty.
        listTable.repositionNow = true;
        listTable.onReposition = () => uiScrollView.ResetPosition();
    }

    void DeleteCells()
    {
        for (var i = 0; i < cells.Count; i++) {
            // Detaching first takes the cell out of the table at once, because Destroy only
            // removes the object at the end of the frame.
            cells[i].transform.parent = null;
            Destroy(cells[i].gameObject);
        }
        cells.Clear();
    }

    public void OnAllPresentsReceiveButtonClick()
    {
        onAllPresentsReceiveButtonClick();
    }
}
