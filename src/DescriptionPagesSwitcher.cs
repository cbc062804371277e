/*
 * Drives a list of description pages held on one scroll-view object, centering the previous or
 * next page and skipping pages whose GameObject is inactive. SetupGetComponents must run first,
 * because every other method uses the components it caches from that object. SetParent keeps
 * active pages under that object for the grid and moves inactive ones to another parent.
 * CountActivePages sets the value ChangePage wraps by. The onCenter hook installed by
 * SetupCenterOnChild keeps centerIndex in step with whichever page ends up centered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 複数の説明ページを切り替えて表示するクラス
/// </summary>
public class DescriptionPagesSwitcher
{
    /*-------------------------------------------------------------------------------------------
	 * privateメンバ変数 
	 *-----------------------------------------------------------------------------------------*/

    /// <summary> 表示するページのサイズ </summary>
    private int activePageCount;

    /// <summary> 表示ページの位置を中心に持ってくるスクリプト </summary>
    private UICenterOnChild centerOnChild;

    /// <summary> 中心に表示されているページの番号 </summary>
    private int centerIndex = -1;

    /// <summary> パネルにゲームオブジェクトを保持しているところ　</summary>
    private UIScrollView scrollView;

    /// <summary> UIパネルのスクリプト </summary>
    private UIPanel uiPanel;

    /// <summary> UIグリッドのスクリプト </summary>
    private UIGrid uiGrid;

    /*-------------------------------------------------------------------------------------------
     * publicメソッド
     *-----------------------------------------------------------------------------------------*/

    /// <summary>
    /// ページのスクロールビューのオブジェクトを取得。
    /// Setupのタイミングで必ず呼ぶ
    /// </summary>
    public void SetupGetComponents(GameObject pagesScrollViewObj)
    {
        // All four components are read from the same object, so that object must carry
        // UICenterOnChild, UIScrollView, UIPanel and UIGrid together.
        centerOnChild = pagesScrollViewObj.GetComponent<UICenterOnChild>();
        scrollView = pagesScrollViewObj.GetComponent<UIScrollView>();
        uiPanel = pagesScrollViewObj.GetComponent<UIPanel>();
        uiGrid = pagesScrollViewObj.GetComponent<UIGrid>();
    }

    /// <summary>
    /// UICenterOnChildのセットアップ
    /// </summary>
    /// <param name="descriptionPages">説明ページのリスト</param>
    public void SetupCenterOnChild(List<GameObject> descriptionPages)
    {
        // Each time a page is centered, centerIndex becomes its position in the list, or -1 if the
        // centered object is not in it; ChangePage steps from this value.
        centerOnChild.onCenter =
            delegate(GameObject gameObject) { centerIndex = descriptionPages.IndexOf(gameObject); };
        // First() throws on an empty list, so at least one page is required here.
        centerOnChild.CenterOn(descriptionPages.First().transform);
    }

    /// <summary>
    /// 前か次のページへ遷移する
    /// </summary>
    /// <param name="isRight">右か左か？ Left,-1 Right,1</param>
    /// <param name="descriptionPages">説明ページのリスト</param>
    public void ChangePage(bool isRight, List<GameObject> descriptionPages)
    {
        // ループ用の値
        var num = isRight ? 1 : -1;
        // 右か左かでDescriptionPagesListの位置を決める
        var number = (centerIndex + num + activePageCount) % activePageCount;

        //  遷移先の説明ページを解放不可の説明ページだった場合再帰的に再計算して実行する
        if (descriptionPages[number].activeSelf == false)
        {
            // Treating the skipped inactive page as current makes the recursive call step one
            // further in the same direction; e.g. with 4 pages, centerIndex 1 and page 2 inactive,
            // moving right gives (1+1+4)%4 = 2, then (2+1+4)%4 = 3. Adding activePageCount keeps a
            // left step from 0 non-negative: (0-1+4)%4 = 3.
            centerIndex = number;
            ChangePage(isRight, descriptionPages);
            return;
        }
        //  解放可能であれば、そのページを表示する
        centerOnChild.CenterOn(descriptionPages[number].transform);
    }

    /// <summary>
    /// 説明ページを、開放されているページとそれ以外で親を決める
    /// </summary>
    /// <param name="descriptionPages">説明ページのリスト</param>
    /// <param name="notActiveObjParent">非表示の親オブジェクト</param>
    public void SetParent(List<GameObject> descriptionPages, GameObject notActiveObjParent)
    {
        foreach (var descriptionPage in descriptionPages)
        {
            // 表示するページ
            if (descriptionPage.activeSelf)
            {
                // Active pages become children of the scroll-view object itself, where the grid on
                // that same object lays them out.
                descriptionPage.transform.parent = centerOnChild.gameObject.transform;
            }
            // 表示しないページ
            else
            {
                // Inactive pages are moved elsewhere so only active pages remain children of the
                // grid's object.
                descriptionPage.transform.parent = notActiveObjParent.gameObject.transform;
            }

            // ローカル座標は全て0にしとく
            descriptionPage.transform.localPosition = Vector3.zero;
        }
        // 位置を再配置
        uiGrid.Reposition();

        // スクロールを０に戻す
        scrollView.ResetPosition();

        // パネルのクリップオフセットを0に戻す
        uiPanel.clipOffset = Vector2.zero;
    }

    /// <summary>
    /// ページの数を数える
    /// </summary>
    public void CountActivePages(List<GameObject> descriptionPages)
    {
        // ChangePage wraps its index by this value, so call this before paging; if the value is
        // zero, its modulo throws DivideByZeroException.
        activePageCount = descriptionPages.Select(d => d.gameObject.activeSelf).Count();
    }
}
