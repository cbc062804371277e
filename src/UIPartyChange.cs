/*
 * Runs the party-change panel: a wrapping, horizontally paged character list of five by three
 * cells per page with one dot per page, arrows and a party number for moving between parties, and
 * a confirm button enabled or greyed out by a condition from the caller. Setup stores the caller's
 * callbacks, then starts a coroutine that builds per-character settings, rebuilds the dots and
 * refreshes the recycle table one frame later. The table then pulls each page through the delegate
 * methods. Button and swipe handlers only forward to the stored callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPartyChange : MonoBehaviour, IUIRecycleTableDelegate {
    private const float DISABLED_TEXT_ALPHA = 0.6f;
    private const int CELL_COUNT_PER_LINE = 5;
    private const int LINE_COUNT_PER_PAGE = 3;
    /// <summary>
    /// Every page count rounds up by this value, so a partial last page still gets its own page and
    /// dot.
    /// </summary>
    private const int CELL_COUNT_PER_PAGE = CELL_COUNT_PER_LINE * LINE_COUNT_PER_PAGE;
    /// <summary>
    /// Width of one page, given to the recycle table as its item size.
    /// </summary>
    private const int PAGE_WIDTH = 640;
    private const string PAGE_DOTS_ACTIVE_NAME = "carrousel_pointer";
    private const string PAGE_DOTS_INACTIVE_NAME = "carrousel_pointer_bg";

    [SerializeField] private UILabel sortLabel;
    [SerializeField] private UILabel partyCountLabel;
    [SerializeField] private GameObject leftArrow;
    [SerializeField] private GameObject rightArrow;

    [SerializeField] private UIButton partyChangeButton;
    [SerializeField] private UILabel partyChangeButtonLabel;

    [SerializeField] private UISprite basePageDot;
    [SerializeField] private UITable pageDotsTable;
    [SerializeField] private UIRecycleTable recycleTable;
    [SerializeField] private UISwipeReceiver currentPartySwipeReceiver;
    [SerializeField] private UICenterOnChild centerOnChild;

    [SerializeField] private GameObject lockObject;

    private const float SPRING_PANEL_STRENGTH = 8f;

    private Action onEnterClick;
    private Action onSortButtonClick;
    private Action<bool> onArrowClick;
    private Action<bool> onPartySwipe;

    private List<UISprite> pageDots = new List<UISprite>();
    private List<UICharacterCell.Setting> charaListCellSettings;
    private SpringPanel panelTween;
    private Vector3 tweenDestination;
    private Action<UICharacterCell> onCharaListCellLongPress;

    private System.Action<UInt64, System.Action<UInt64, Texture2D>> loadThumbnailHandler;

    public void Setup(bool isInPartyChangeAvailableCondition, List<PartyCharacterListInfo> charaListInfos, SortType sortType, int currentPartyIndex,
        int partiesCount,
        System.Action<int, UInt64> onUnitExchange, System.Action onEnterClick, System.Action onSortButtonClick,
        System.Action<UICharacterCell> onCharaListCellLongPress, System.Action<bool> onArrowClick, System.Action<bool> onPartySwipe,
        System.Action<UInt64, System.Action<UInt64, Texture2D>> loadThumbnailHandler) {
        this.panelTween = null;
        this.tweenDestination = Vector3.zero;
        this.lockObject.SetActive(false);
        this.onEnterClick = onEnterClick;
        this.onSortButtonClick = onSortButtonClick;
        this.onArrowClick = onArrowClick;
        this.onPartySwipe = onPartySwipe;
        currentPartySwipeReceiver.Setup(OnCurrentPartySwipe);
        InitCharaListCells(charaListInfos, sortType, onCharaListCellLongPress, loadThumbnailHandler);
        ActivateArrow(currentPartyIndex, partiesCount);
        // The label is 1-based: party index 0 of 3 is passed as 1 and 3.
        SetCurrentPartyNumber(currentPartyIndex + 1, partiesCount);
        SetupPartyChangeButton(isInPartyChangeAvailableCondition);
    }

    private void InitCharaListCells(List<PartyCharacterListInfo> charaListInfos, SortType sortType,
        System.Action<UICharacterCell> onCharaListCellLongPress, 
        System.Action<UInt64, System.Action<UInt64, Texture2D>> loadThumbnailHandler) {
        // Runs as a coroutine so the table refresh can wait a frame; Setup returns before the list
        // is built.
        StartCoroutine(_InitCharaListCells(charaListInfos, sortType, onCharaListCellLongPress, loadThumbnailHandler));
    }

    private IEnumerator _InitCharaListCells(List<PartyCharacterListInfo> charaListInfos, SortType sortType,
        System.Action<UICharacterCell> onCharaListCellLongPress, System.Action<UInt64, System.Action<UInt64, Texture2D>> loadThumbnailHandler) {
        // The handlers are stored before the settings are built, because
        // SetupCharaListCellSettings reads them from these fields.
        this.onCharaListCellLongPress = onCharaListCellLongPress;
        this.loadThumbnailHandler = loadThumbnailHandler;
        SetupCharaListCellSettings(charaListInfos);
        sortLabel.text = NameHelper.GetSortLabel(sortType);

        CleanupPageDots();
        // Centering a page lights its dot. Centered objects without a list cell component are
        // ignored.
        centerOnChild.onCenter = (GameObject centerObject) => {
            var cell = centerObject.GetComponent<UICharacterListCell>();
            if (!cell) {
                return;
            }
            UpdatePageDots(cell.PageIndex);
        };

        // Waits one frame before configuring and refreshing the table, which then asks the
        // delegate methods for the page count and each page's contents.
        yield return null;
        recycleTable.ItemSize = PAGE_WIDTH;
        recycleTable.IsWrap = true;
        recycleTable.Refresh();

        SetupPageDots();
    }

    public void UpdateCharaListCells(List<PartyCharacterListInfo> charaListInfos, bool isInPartyChangeAvailableCondition) {
        SetupCharaListCellSettings(charaListInfos);
        // Only updates the selected mark on cells that already exist, matched by unit Id, and
        // leaves the page layout as it is. The stored settings are rebuilt too, so pages drawn
        // later use the new data.
        for (var index = 0; index < recycleTable.AllCells.Length; ++index) {
            var charaCells = recycleTable.AllCells[index].GetComponentsInChildren<UICharacterCell>();
            foreach (var cell in charaCells) {
                var targetCharaList = charaListInfos.Find(d => {
                    return d.UnitInfo.unit.Id() == cell.PlayerUnit.Id();
                });
                cell.ShowSelected(targetCharaList.IsInParty);
            }
        }
        SetupPartyChangeButton(isInPartyChangeAvailableCondition);
    }

    public void OnSortButtonClick() {
        onSortButtonClick();
    }

    public void OnPartyOkButtonClick() {
        onEnterClick();
    }

    public void OnLeftArrowButtonClick() {
        onArrowClick(false);
    }

    public void OnRightArrowButtonClick() {
        onArrowClick(true);
    }

    public void ActivateArrow(int currentPartyIndex, int partiesCount) {
        // Example with three parties: index 0 shows only the right arrow, index 1 shows both, and
        // index 2 only the left. With a single party both stay hidden.
        leftArrow.SetActive(currentPartyIndex > 0);
        rightArrow.SetActive(currentPartyIndex < partiesCount - 1);
    }

    private void SetCurrentPartyNumber(int index, int partyCount) {
        partyCountLabel.text = Localization.Format("DIC_PARTY_NUMBER_FORMAT2", index, partyCount);
    }

    private void SetupPartyChangeButton(bool isInPartyChangeAvailableCondition) {
        // The component is disabled as well as put in the Disabled state, so the button ignores
        // clicks and also looks disabled, with its label faded to 60 percent alpha.
        if (isInPartyChangeAvailableCondition) {
            partyChangeButton.enabled = true;
            partyChangeButton.SetState(UIButton.State.Normal, true);
            partyChangeButtonLabel.alpha = 1f;
        }
        else {
            partyChangeButton.enabled = false;
            partyChangeButton.SetState(UIButton.State.Disabled, true);
            partyChangeButtonLabel.alpha = DISABLED_TEXT_ALPHA;
        }
    }

    private void OnCurrentPartySwipe(SwipeGesture gesture) {
        switch (gesture.Direction) {
            // A left swipe reports true, matching the right arrow, and a right swipe reports
            // false; other directions do nothing.
            case FingerGestures.SwipeDirection.Left:
                onPartySwipe(true);
                break;
            case FingerGestures.SwipeDirection.Right:
                onPartySwipe(false);
                break;
        }
    }

    private void MoveScroll(int amount) {
        if (tweenDestination != Vector3.zero) {
            tweenDestination += new Vector3(amount, 0);
        }
        else {
            tweenDestination = recycleTable.Scroll.transform.localPosition + new Vector3(amount, 0);
        }

        lockObject.SetActive(true);
        panelTween = SpringPanel.Begin(recycleTable.Scroll.gameObject, tweenDestination, SPRING_PANEL_STRENGTH);
        panelTween.onFinished = () => {
            lockObject.SetActive(false);
            tweenDestination = Vector3.zero;
        };
    }

    private void SetupPageDots() {
        // Example: 31 characters give (31 + 14) / 15 = 3 dots. An empty list gives none, and
        // UpdatePageDots(0) then changes nothing.
        var pageDotsCount = (charaListCellSettings.Count + CELL_COUNT_PER_PAGE - 1) / CELL_COUNT_PER_PAGE;
        for (int i = 0; i < pageDotsCount; i++) {
            UISprite dot = U.Instantiate(basePageDot.gameObject, pageDotsTable.gameObject.transform).GetComponent<UISprite>();
            dot.gameObject.SetActive(true);
            pageDots.Add(dot);
        }
        // Lays out the new dots and marks page 0 as current.
        pageDotsTable.Reposition();
        UpdatePageDots(0);
    }

    private void UpdatePageDots(int index) {
        for (int i = 0; i < pageDots.Count; i++) {
            pageDots[i].spriteName = (i == index) ? PAGE_DOTS_ACTIVE_NAME : PAGE_DOTS_INACTIVE_NAME;
        }
    }

    private void CleanupPageDots() {
        basePageDot.gameObject.SetActive(false);

        foreach (var p in pageDots) {
            // Unparented before Destroy so the table no longer counts them while the deferred
            // destruction is pending.
            p.transform.parent = null;
            Destroy(p.gameObject);
        }
        pageDots.Clear();
    }

    #region IUIRecycleTableDelegate

    public int RecycleTableNumberOfRows(UIRecycleTable table) {
        // Returns 0 before any settings are built, so a refresh at that point shows no pages.
        return charaListCellSettings == null ? 0 : ((charaListCellSettings.Count + CELL_COUNT_PER_PAGE - 1) / CELL_COUNT_PER_PAGE);
    }

    public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index) {
        var pageCell = cell.GetComponent<UICharacterListCell>();
        pageCell.SetPaging(CELL_COUNT_PER_LINE, LINE_COUNT_PER_PAGE);
        pageCell.PageIndex = index;
        // Example: page 2 starts at setting 30 and takes up to 15. The last page may get fewer,
        // while SetupCells is still told the full page size.
        var beginIndex = index * CELL_COUNT_PER_PAGE;
        pageCell.SetupCells(CELL_COUNT_PER_PAGE, charaListCellSettings.Skip(beginIndex).Take(CELL_COUNT_PER_PAGE).ToArray());
    }

    #endregion

    private void SetupCharaListCellSettings(List<PartyCharacterListInfo> charaListInfos) {
        charaListCellSettings = charaListInfos.Select(x => {
            // Each setting carries the most recently stored long-press and thumbnail handlers,
            // with null in its second slot.
            return new UICharacterCell.Setting(x, null, onCharaListCellLongPress, loadThumbnailHandler);
        }).ToList();
    }
}
