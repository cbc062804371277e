/*
 * Rebuilds the mission list on each Setup. The cells from the previous call are destroyed, the
 * marquee gets the under-comment, and each mission gets a cell cloned from the template that Awake
 * hid. Each cell is named after its mission ID and given the thumbnail loaders and the receive and
 * description callbacks. The cells are kept in a list so the next Setup can remove them, and the
 * table lays out again with its scroll reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッション一覧ページ: ミッション1件に1セル(隠したテンプレートから複製), 下部に流れるコメント.
/// </summary>
public class UIPageMission : MonoBehaviour
{
    [SerializeField]
    UIScrollView uiScrollView;

    [SerializeField]
    UITable listTable;

    [SerializeField]
    MissionCell baseCell;

    [SerializeField]
    UIMarquee marquee;

    List<MissionCell> cells = new List<MissionCell>();

    void Awake()
    {
        baseCell.gameObject.SetActive(false);
    }

    public void Setup(
        MissionInfo[] missionInfos,
        string underComment,
        Action<ulong, Action<ulong, Texture2D>> loadCharaThumbnailTexture,
        Action<ulong, Action<ulong, Texture2D>> loadEquipThumbnailTexture,
        Action<ulong, Action<ulong, Texture2D>> loadItemThumbnailTexture,
        Action<ulong> onReceive,
        Action<ulong> onDescription
    )
    {
        DeleteCells();

        marquee.Setup(underComment);

        foreach (var info in missionInfos) {
            var cell = U.Instantiate(baseCell.gameObject, listTable.gameObject.transform).GetComponent<MissionCell>();
            // For example, missionId 12 gives "MissionCell12".
            cell.gameObject.name = string.Format("MissionCell{0}", info.missionId);
            cell.gameObject.SetActive(true);
            cell.SetUp(info, loadCharaThumbnailTexture, loadEquipThumbnailTexture, loadItemThumbnailTexture, onReceive, onDescription);
            cells.Add(cell);
        }

        listTable.repositionNow = true;
        listTable.onReposition = () => uiScrollView.ResetPosition();
    }

    void DeleteCells()
    {
        for (var i = 0; i < cells.Count; i++) {
            // Destroy takes effect only at the end of the frame, so each old cell is detached
            // first; otherwise this frame's table layout would still count it.
            cells[i].transform.parent = null;
            Destroy(cells[i].gameObject);
        }
        cells.Clear();
    }
}
