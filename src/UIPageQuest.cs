/*
 * Lists regular chapters with the same steps as the event list: clear old cells, clone the hidden
 * template for each chapter, lay out the table, then reset the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIPageQuest : MonoBehaviour
{
    [SerializeField]
    private UITable chapterTable;

    [SerializeField]
    private UIScrollView chapterScrollView;

    //  プレハブとして作成したものを入れます
    [SerializeField]
    private UIPageQuestChapterCell chapterBaseCell;

    private List<UIPageQuestChapterCell> cells = new List<UIPageQuestChapterCell>();

    //  章情報でリスト更新
    public void Setup(ChapterInfo[] infos, Action<ulong> onSelectCallback)
    {
        // Makes repeated Setup calls replace the list; the same call hides the template.
        CleanupCells();

        //  プレハブから生成して章情報からセットアップして表示
        for (int i = 0; i < infos.Length; ++i)
        {
            UIPageQuestChapterCell cell = U.Instantiate(chapterBaseCell.gameObject, chapterTable.transform).GetComponent<UIPageQuestChapterCell>();
            // Clones copy the template's inactive state, so each one is turned on here.
            cell.gameObject.SetActive(true);
            cell.Setup(infos[i], onSelectCallback);
            cells.Add(cell);
        }

        chapterTable.repositionNow = true;
        chapterTable.onReposition = () =>
        {
            chapterScrollView.ResetPosition();
        };
    }

    /// <summary>
    /// Public, so a caller can empty the list without building a new one.
    /// </summary>
    public void CleanupCells()
    {
        chapterBaseCell.gameObject.SetActive(false);
        foreach (UIPageQuestChapterCell cell in cells) 
        {
            cell.transform.parent = null;
            GameObject.Destroy(cell.gameObject);
        }
        cells.Clear();
    }
}
