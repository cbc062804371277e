/*
 * A clan page that shows one of two containers: a recycle-table list of clans, or the lobby with
 * chat, character spots, a speech balloon and action buttons. SetupEmpty, SetupForClanList and
 * SetupForLobby switch between the hidden, list and lobby layouts, and store the callbacks that
 * the public OnClick handlers forward to. In list mode the page supplies the table's rows: the
 * clans list it fills is what the row-count and cell-setup methods read. In lobby mode,
 * AddChatMessage adds chat cells under chatTable and scrolls to each new one once the table
 * repositions, and AttachSpineUnit places characters through the holders by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// クラン一覧とクランロビーのページ
/// クランの有無などで表示を切り替えることもできる
/// </summary>
public class UIPageClanLobby : MonoBehaviour, IUIRecycleTableDelegate
{
    /*-------------------------------------------------------------------------------------------
	 * [SerializeField] private メンバ変数;
	 *-----------------------------------------------------------------------------------------*/

    /// <summary> クラン一覧オブジェクト </summary>
    [SerializeField]
    private GameObject clanListContainer;

    /// <summary> クランロビーオブジェクト </summary>
    [SerializeField]
    private GameObject mainLobbyContainer;

    /// <summary> クラン一覧セル表示用のテーブル </summary>
    [SerializeField]
    private UIRecycleTable clanTable;

    /// <summary> チャットフレーム </summary>
    [SerializeField]
    private GameObject chatFrame;

    /// <summary> チャットメッセージのPrefab </summary>
    [SerializeField]
    private GameObject chatMessageCellPrefab;

    /// <summary> チャットを表示しているScrollView </summary>
    [SerializeField]
    private UIScrollView chatScrollView;

    /// <summary> チャットメッセージを表示しているTable </summary>
    [SerializeField]
    private UITable chatTable;

    /// <summary> クランロビーでキャラクターを表示するAnchor </summary>
    [SerializeField]
    private UISpineUnitHolder[] spineHolders;

    /// <summary> 吹き出しオブジェクト </summary>
    [SerializeField]
    private GameObject baloon;

    /// <summary> 吹き出し文字 </summary>
    [SerializeField]
    private UILabel baloonLabel;

    /// <summary> イベントボタン </summary>
    [SerializeField]
    private UIButton EventButton;

    /// <summary> 承認一覧ボタン </summary>
    [SerializeField]
    private GameObject ApprovalListButton;

    /// <summary> 設定ボタン </summary>
    [SerializeField]
    private GameObject ConfigureButton;

    /// <summary> 承認一覧の申請者数バッジ </summary>
    [SerializeField]
    private UINotificationBadge approvalListBadge;

    /// <summary> クラン選択画面で紐づけるイベント </summary>
    private Action<ClanModel.Clan> onClickClanCell;

    /// <summary> チャットなどでのキャラクターのサムネイルロードの時 </summary>
    private Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler;

    /// <summary> チャットが押された </summary>
    private Action onClickChat;

    /// <summary> メンバー一覧が押された </summary>
    private Action onClickMemberList;

    /// <summary> 承認一覧が押された </summary>
    private Action onClickApprovalList;

    /// <summary> 設定が押された </summary>
    private Action onClickConfigure;

    /// <summary> 吹き出しが押された </summary>
    private Action onClickBaloon;

    /// <summary> NEWSが押された </summary>
    private Action onClickNews;

    /// <summary> ランキングが押された </summary>
    private Action onClickRanking;

    /// <summary> イベントが押された </summary>
    private Action onClickEvent;

    /// <summary>
    /// クランのデータ一覧
    /// </summary>
    private List<ClanModel.Clan> clans = new List<ClanModel.Clan>();

    /*-------------------------------------------------------------------------------------------
	 * publicプロパティ(アクセサ)
	 *-----------------------------------------------------------------------------------------*/
    /// <summary>
    /// チャットが表示されているかどうか
    /// </summary>
    public bool IsChatVisible { get { return chatFrame.activeInHierarchy; } set { chatFrame.SetActive(value); } }

    /*-------------------------------------------------------------------------------------------
     * OnEvents
     *-----------------------------------------------------------------------------------------*/
    /// <summary>
    /// チャットが押された
    /// </summary>
    public void OnClickChat()
    {
        // Each of these handlers forwards to the callback stored by SetupForLobby and does nothing
        // if no callback is set.
        if (onClickChat != null)
        {
            onClickChat();
        }
    }

    /// <summary>
    /// メンバー一覧が押された
    /// </summary>
    public void OnClickMemberList()
    {
        if (onClickMemberList != null)
        {
            onClickMemberList();
        }
    }

    /// <summary>
    /// 承認一覧が押された
    /// </summary>
    public void OnClickApprovalList()
    {
        if (onClickApprovalList != null)
        {
            onClickApprovalList();
        }
    }

    /// <summary>
    /// クラン設定が押された
    /// </summary>
    public void OnClickConfigure()
    {
        if (onClickConfigure != null)
        {
            onClickConfigure();
        }
    }

    /// <summary>
    /// 吹き出しが押された
    /// </summary>
    public void OnClickBaloon()
    {
        if (onClickBaloon != null)
        {
            onClickBaloon();
        }
    }

    /// <summary>
    /// NEWSが押された
    /// </summary>
    public void OnClickNews()
    {
        if (onClickNews != null)
        {
            onClickNews();
        }
    }

    /// <summary>
    /// ランキングが押された
    /// </summary>
    public void OnClickRanking()
    {
        if (onClickRanking != null)
        {
            onClickRanking();
        }
    }

    /// <summary>
    /// イベントが押された
    /// </summary>
    public void OnClickEvent()
    {
        // EventButton is disabled when this callback is null, but the check still guards direct
        // calls.
        if (onClickEvent != null)
        {
            onClickEvent();
        }
    }

    /// <summary>
    /// クランページのレイアウトバリエーション１
    /// </summary>
    public void SetupEmpty()
    {
        // Hides both containers; the stored callbacks and clan data are left as they were.
        clanListContainer.gameObject.SetActive(false);
        mainLobbyContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// クランページのクラン一覧画面
    /// </summary>
    /// <param name="clan">クランモデル</param>
    /// <param name="charaThumbnailLoadHandler">キャラのサムネロードのハンドラ</param>
    /// <param name="onClickClanCell">クランセルが押された</param>
    public void SetupForClanList(ClanModel.Clan clan, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler,
        Action<ClanModel.Clan> onClickClanCell)
    {
        // Wraps the single clan in a one-element array and reuses the list overload.
        SetupForClanList(new ClanModel.Clan[]
        {
            clan
        }, charaThumbnailLoadHandler, onClickClanCell);
    }

    /// <summary>
    /// クランページのクラン一覧画面
    /// </summary>
    /// <param name="clans">クランモデル</param>
    /// <param name="charaThumbnailLoadHandler">キャラのサムネロードのハンドラ</param>
    /// <param name="onClickClanCell">クランセルが押された</param>
    public void SetupForClanList(IEnumerable<ClanModel.Clan> clans, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler,
        Action<ClanModel.Clan> onClickClanCell)
    {
        clanListContainer.gameObject.SetActive(true);
        mainLobbyContainer.gameObject.SetActive(false);

        // Read later by RecycleTableCellForRowAtIndex when cells are set up.
        this.charaThumbnailLoadHandler = charaThumbnailLoadHandler;
        this.onClickClanCell = onClickClanCell;

        // Copies the caller's sequence into the page's own list, replacing the previous clans.
        this.clans.Clear();
        this.clans.AddRange(clans);
        // Refreshed only after clans is filled, since the row count and the cells come from that
        // list.
        clanTable.Refresh();
    }

    /// <summary>
    /// クランページのロビー画面
    /// </summary>
    /// <param name="countRequestsOrNull">申請者数 ※クランに所属していて権限がある場合、非null</param>
    /// <param name="onClickChat">チャットが押された</param>
    /// <param name="onClickMemberList">メンバー一覧が押された</param>
    /// <param name="onClickApprovalList">申請者一覧が押された ※nullの場合、申請者一覧ボタンは非表示</param>
    /// <param name="onClickConfigure">設定が押された ※nullの場合、設定ボタンは非表示</param>
    /// <param name="onClickBaloon">吹き出しが押された</param>
    /// <param name="onClickNews">NEWSが押された</param>
    /// <param name="onClickRanking">ランキングが押された</param>
    /// <param name="onClickEvent">イベントが押された ※nullの場合、ボタンは非活性</param>
    public void SetupForLobby(long? countRequestsOrNull, Action onClickChat, Action onClickMemberList,
        Action onClickApprovalList,
        Action onClickConfigure, Action onClickBaloon, Action onClickNews, Action onClickRanking, Action onClickEvent)
    {
        clanListContainer.gameObject.SetActive(false);
        mainLobbyContainer.gameObject.SetActive(true);

        this.onClickChat = onClickChat;
        this.onClickMemberList = onClickMemberList;
        this.onClickApprovalList = onClickApprovalList;
        this.onClickConfigure = onClickConfigure;
        this.onClickBaloon = onClickBaloon;
        this.onClickNews = onClickNews;
        this.onClickRanking = onClickRanking;
        this.onClickEvent = onClickEvent;

        // Chat, member list, news and ranking callbacks are required; the approval-list,
        // configure, balloon and event callbacks may be null.
        if (onClickChat == null || onClickMemberList == null || onClickNews == null || onClickRanking == null)
        {
            throw new ArgumentNullException("onClickChat or onClickMemberList or onClickNews or onClickRanking");
        }

        // 申請者数の設定
        if (countRequestsOrNull != null && 0 < countRequestsOrNull)
        {
            approvalListBadge.ShowCount(countRequestsOrNull.Value);
        }
        else
        {
            approvalListBadge.Hide();
        }

        // The event button stays visible but disabled without a callback, while the approval and
        // configure buttons below are hidden instead.
        EventButton.isEnabled = (onClickEvent != null);

        ApprovalListButton.SetActive(onClickApprovalList != null);
        ConfigureButton.SetActive(onClickConfigure != null);
        // Lobby setup always starts with the balloon hidden.
        ShowBaloon(null);
    }

    /// <summary>
    /// クランの数
    /// </summary>
    public int RecycleTableNumberOfRows(UIRecycleTable table)
    {
        // Row count for the recycle table, taken from the list filled by SetupForClanList.
        return clans.Count;
    }

    /// <summary>
    /// １セルのセットアップ
    /// </summary>
    public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
    {
        var cellComponent = cell.GetComponent<UIClanCell>();
        // Cells without a UIClanCell component, and indexes past the end of the list, are left
        // untouched.
        if (cellComponent && index < clans.Count)
        {
            // Captured per cell, so each click reports the clan shown in that row; the
            // onClickClanCell field is read at click time, so a later SetupForClanList changes
            // which callback runs.
            var item = clans[index];
            cellComponent.Setup(item, charaThumbnailLoadHandler, () =>
            {
                if (onClickClanCell != null)
                {
                    onClickClanCell(item);
                }
            });
        }
    }

    /*-------------------------------------------------------------------------------------------
	 * public メソッド
	 *-----------------------------------------------------------------------------------------*/
    /// <summary>
    /// 紐づいた場所にキャラクターを表示する
    /// </summary>
    /// <param name="spineUnit">表示するキャラクター</param>
    /// <param name="name">名前</param>
    /// <param name="index">アタッチ番号</param>
    public void AttachSpineUnit(SpineUnit spineUnit, string name, int index)
    {
        // Out-of-range indexes are ignored; e.g. with 3 holders, only 0, 1 and 2 attach anything.
        if (index < 0 || index >= spineHolders.Length)
        {
            return;
        }

        spineHolders[index].Attach(spineUnit, name);
    }

    /// <summary>
    /// チャットメッセージを消す
    /// </summary>
    public void CleanupChatMessages()
    {
        // メッセージを消す
        foreach (Transform child in chatTable.transform)
        {
            // Unity defers destruction until the end of the frame, so the children still exist
            // while this loop enumerates them.
            DestroyObject(child.gameObject);
        }
    }

    /// <summary>
    /// チャットメッセージを追加し、一番下にスクロールする
    /// </summary>
    /// <param name="characterId">キャラクターID</param>
    /// <param name="name">名前</param>
    /// <param name="dete">日付</param>
    /// <param name="message">メッセージ</param>
    /// <param name="charaThumbnailLoadHandler">キャラクターのサムネイル読み込みアクション</param>
    /// <param name="withAnimation">アニメーションするかしないか</param>
    public void AddChatMessage(ulong characterId, string name, string dete, string message,
        Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler,
        bool withAnimation)
    {
        // チャットメッセージの追加
        var cell = U.Instantiate(chatMessageCellPrefab, chatTable.transform).GetComponent<UIClanLobbyChatMessageCell>();
        cell.Setup(characterId, name, dete, message, charaThumbnailLoadHandler);
        
        // 追加したメッセージが一番下に表示されるようにスクロールする
        chatTable.onReposition = () =>
        {
            // Corners 0 and 2 are opposite corners of the panel, so their average is the center of
            // the visible area in world space.
            var corners = chatScrollView.panel.worldCorners;
            var viewCenter = (corners[2] + corners[0]) * 0.5f;
            var panelTransform = chatScrollView.panel.cachedTransform;
            // The cell and the view center are both converted into the panel's local space, so
            // their difference is a local offset.
            var cellLocalPosition = panelTransform.InverseTransformPoint(cell.transform.position);
            var viewCenterLocalPosition = panelTransform.InverseTransformPoint(viewCenter);

            // セルの中心と、スクロールビューの中心の距離
            var offset =
                new Vector3(0,
                    chatScrollView.panel.GetViewSize().y - chatScrollView.panel.clipSoftness.y * 2 - cell.Height * 2, 0)
                +
                cellLocalPosition - viewCenterLocalPosition;

            // Only vertical scrolling is wanted, so x and z are dropped. The y term also adds the
            // view height minus twice the clip softness minus twice the cell height; e.g. 400 -
            // 2*4 - 2*50 = 292.
            offset.x = 0;
            offset.z = 0;

            // Strength 8 springs the panel over several frames; float.MaxValue makes the move
            // effectively immediate when withAnimation is false.
            SpringPanel.Begin(chatScrollView.panel.cachedGameObject, panelTransform.localPosition - offset, withAnimation ? 8 : float.MaxValue);
            // One-shot: cleared so that later repositions of the table do not scroll back to this
            // cell.
            chatTable.onReposition = null;
        };

        // Set after the callback is assigned, so the requested reposition runs with the callback
        // in place.
        chatTable.repositionNow = true;
    }

    /// <summary>
    /// 吹き出しを表示する
    /// </summary>
    /// <param name="message">表示メッセージ、ヌルだと消える</param>
    public void ShowBaloon(string message)
    {
        // A null or empty message hides the balloon; the label text is assigned either way.
        baloon.SetActive(!string.IsNullOrEmpty(message));
        baloonLabel.text = message;
    }
}
