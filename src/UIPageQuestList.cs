/*
 * Builds the quest list the same way as the chapter lists. After layout, it resets the scroll view
 * and starts RestrictScroll. That coroutine waits two end-of-frames, then checks the vertical
 * scroll bar. If the bar's alpha is about zero, it disables UIDragScrollView on each cell, so
 * dragging a cell no longer scrolls the list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class UIPageQuestList : MonoBehaviour
{
    [SerializeField]
    private UITable questTable;

    [SerializeField]
    private UIScrollView questScrollView;

    [SerializeField]
    private UIPageQuestListCell baseCell;

    private List<UIPageQuestListCell> cells = new List<UIPageQuestListCell>();

    public void Setup(QuestInfo[] infos, Action<ulong> onQuestSelect, Action<ulong> onStampButtonPress, 
            Action<QuestInfo> onQuestIncentiveButtonPress)
    {
        // Removes the previous cells so that repeated calls replace the list.
        CleanupCells();
        
        for (int i = 0; i < infos.Length; ++i)
        {
            UIPageQuestListCell cell = U.Instantiate(baseCell.gameObject, questTable.transform).GetComponent<UIPageQuestListCell>();
            cell.gameObject.SetActive(true);
            cell.Setup(infos[i], onQuestSelect, onStampButtonPress, onQuestIncentiveButtonPress);
            cells.Add(cell);
        }

        questTable.repositionNow = true;
        questTable.onReposition = () =>
        {
            questScrollView.ResetPosition();

            // Runs only after the layout pass, so the scroll bar's alpha reflects the new content.
            StartCoroutine(this.RestrictScroll());
        };
    }

    private void CleanupCells()
    {
        baseCell.gameObject.SetActive(false);
        foreach (UIPageQuestListCell cell in cells)
        {
            cell.transform.parent = null;
            GameObject.Destroy(cell.gameObject);
        }
        cells.Clear();
    }

    private IEnumerator RestrictScroll()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();   //  2回分待つ。母艦でのシーン移行時には1回分だと足らない。
        // Mathf.Approximately allows for float rounding in the alpha value.
        if (Mathf.Approximately(0f, this.questScrollView.verticalScrollBar.alpha) == true)
        {
            for (int i = 0; i < cells.Count; ++i)
            {
                // Each cell must carry a UIDragScrollView component, because GetComponent is
                // dereferenced here without a check.
                cells[i].GetComponent<UIDragScrollView>().enabled = false;
            }
        }
    }
}
