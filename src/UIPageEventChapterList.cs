/*
 * Scroll list of event chapters, plus six key-count labels. Setup writes each count through the
 * same count format. It destroys any previous cells and clones the hidden template once per
 * chapter. Then it asks the table to lay out and resets the scroll view after that layout
 * finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//  章選択コンテンツの章スクロールビュー部分
public class UIPageEventChapterList : MonoBehaviour
{
    //  ビジュアル
    [SerializeField]
    private UIPageEventChapterCell baseCell;
    //  スクロール位置の修正に使います
    [SerializeField]
    private UIScrollView scroll;
    //  章をこのテーブルの下に置いていきます
    [SerializeField]
    private UITable table;

    [SerializeField]
    private UILabel goldKeyCountLabel;

    [SerializeField]
    private UILabel silverKeyCountLabel;

    [SerializeField]
    private UILabel trainingKeyCountLabel;

    [SerializeField]
    private UILabel goldGoldKeyCountLabel;

    [SerializeField]
    private UILabel silverGoldKeyCountLabel;

    [SerializeField]
    private UILabel trainingGoldKeyCountLabel;

    private List<UIPageEventChapterCell> cells = new List<UIPageEventChapterCell>();

    //  章情報でリスト更新
    //  onEventChapterClickは、イベントミッションがタップされた時のコールバック。
    public void Setup(string staticDataUrl, ChapterInfo[] infos, System.Action<UIPageEventChapterCell> onEventChapterClick, ulong goldKeyCount, ulong silverKeyCount, ulong trainingKeyCount, ulong goldGoldKeyCount, ulong silverGoldKeyCount, ulong trainingGoldKeyCount)
    {
        this.goldKeyCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", goldKeyCount);
        this.silverKeyCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", silverKeyCount);
        this.trainingKeyCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", trainingKeyCount);
        this.goldGoldKeyCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", goldGoldKeyCount);
        this.silverGoldKeyCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", silverGoldKeyCount);
        this.trainingGoldKeyCountLabel.text = Localization.Format("DIC_COUNT_FORMAT1", trainingGoldKeyCount);
        
        // Removes the previous cells first, so calling Setup again replaces the list instead of
        // adding to it.
        CleanupCells();

        //  プレハブから生成して章情報からセットアップして表示
        foreach (ChapterInfo info in infos)
        {
            UIPageEventChapterCell cell = U.Instantiate(baseCell.gameObject, table.transform).GetComponent<UIPageEventChapterCell>();
            // The clone is activated explicitly because CleanupCells has hidden the template, and
            // clones copy that inactive state.
            cell.gameObject.SetActive(true);
            cell.Setup(staticDataUrl, info, onEventChapterClick);
            cells.Add(cell);
        }

        table.repositionNow = true;
        // This handler is replaced on every Setup call; the scroll view is reset only after the
        // table has placed the new cells.
        table.onReposition = () =>
        {
            scroll.ResetPosition();
        };
    }

    private void CleanupCells()
    {
        baseCell.gameObject.SetActive(false);
        foreach (UIPageEventChapterCell cell in cells) 
        {
            // Unity's Destroy takes effect at the end of the frame, so unparenting first removes
            // the cell from the table right away and keeps it out of a layout pass in the same
            // frame.
            cell.transform.parent = null;
            GameObject.Destroy(cell.gameObject);
        }
        cells.Clear();
    }
}
