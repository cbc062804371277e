/*
 * Lists partner candidates. Setup clears the old cells, returns with an empty list when given
 * null, and otherwise clones the template for each partner. It repositions the table at once and
 * calls the scroll view's ResetPosition by name 0.3 seconds later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UIPageQuestPartner : MonoBehaviour
{
    // サポーター選択画面のテーブル
    [SerializeField]
    private UITable table;

    // サポーター選択画面のスクロールビュー
    [SerializeField]
    private UIScrollView scrollView;

    // サポーター選択画面のセルのレイアウト
    [SerializeField]
    private UIPageQuestPartnerCell baseCell;

    private List<UIPageQuestPartnerCell> cells = new List<UIPageQuestPartnerCell>();


    // サポーター選択画面のセルをサポーターの情報で更新
    public void Setup(List<QuestPartnerInfo> infos, Action<QuestPartnerInfo> onSelectCallback,
            Action<ulong, UICharacterCell> onCharaThumbnailPress,
            Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailHandler)
    {
        CleanupCells();
        // A null list only empties the view; an empty list gives the same result through the loop.
        if (infos == null) return;

        // サポーター選択初回時にセルをプレハブから生成し情報からセットアップして表示
        for (int i = 0; i < infos.Count; ++i)
        {
            UIPageQuestPartnerCell cell = U.Instantiate(baseCell.gameObject, table.transform).GetComponent<UIPageQuestPartnerCell>();
            cell.gameObject.SetActive(true);
            cell.Setup(infos[i], onSelectCallback, onCharaThumbnailPress, loadThumbnailHandler);
            cells.Add(cell);
        }
        // Invoke calls ResetPosition on the UIScrollView by name after a 0.3-second delay, rather
        // than through the table's onReposition as the other lists do.
        scrollView.Invoke("ResetPosition", 0.3f);
        // Lays out the table right away rather than on its next update.
        table.Reposition();
    }

    // サポーター選択画面のキャラサムネイルセルを破棄
    private void CleanupCells()
    {
        baseCell.gameObject.SetActive(false);
        foreach (UIPageQuestPartnerCell cell in cells)
        {
            cell.transform.parent = null;
            GameObject.Destroy(cell.gameObject);
        }
        cells.Clear();
    }
}
