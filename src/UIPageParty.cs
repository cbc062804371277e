/*
 * Drives the party screen by switching between the top view and the party-change view, building
 * one cell per party under a table, and sliding that table so the chosen party's cell is in view.
 * On a first setup the cells are rebuilt. The shown party's cell is set up only after the table's
 * layout callback has recorded one slide target per party index. Later setups reuse those cells
 * and targets. Callbacks from the caller are passed straight down to the child views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPageParty : MonoBehaviour {
    /// <summary>
    /// Duration in seconds of each linear slide of the party cell table.
    /// </summary>
    private const float PARTY_CELL_MOVE_TIME = 0.25f;

    [SerializeField] private UIPartyTop partyTopRoot;
    [SerializeField] private UIPartyChange partyChangeRoot;
    [SerializeField] private UITable partyCellsParent;
    [SerializeField] private UIPartyCell partyCellBase;

    private List<UIPartyCell> partyCells = new List<UIPartyCell>();
    /// <summary>
    /// Slide target per party index: the table's local position that puts that party's cell where
    /// cell 0 sits at the base position. It is filled only by the layout callback in
    /// InitPartyCells.
    /// </summary>
    private Dictionary<int, Vector3> swipePositionDic = new Dictionary<int, Vector3>();
    private Vector3 swipeBasePosition;

    public UIPartyTop PartyTop {
        get { return partyTopRoot; }
    }

    private void Awake() {
        // Records the table's starting local position; every slide target is measured from it.
        swipeBasePosition = partyCellsParent.transform.localPosition;
    }

    public void SetupUiTop(bool isInit, PartyCtrl.ViewMode viewMode, List<UnitInfo> partyUnitInfos, int selectedUnitIndex,
        int displayingPartyIndex,
        int partiesCount,
        PartyCtrl.PartyTotalPower partyTotalPower,
        bool canOptionalEquipment,
        System.Action<int> onDropCellClick, System.Action<int, UInt64> onUnitExchange, System.Action onPartyButtonClick, System.Action onCharactersButtonClick,
        System.Action onOptionalEquipmentButtonClick, System.Action<PlayerUnits> onPartyUnitLongPress, System.Action<UICharacterCell> onCharaListCellLongPress, 
        System.Action<UInt64, System.Action<UInt64, Texture2D>> charaThumbnailLoadHandler, System.Action<UIEquipmentCell> onEquipCellClick, 
        System.Action<UIEquipmentCell> onEquipCellLongPress, System.Action<UInt64, System.Action<UInt64, Texture2D>> equipThumbnailLoadHandler) {
        ChangeViewMode(viewMode, displayingPartyIndex, selectedUnitIndex, canOptionalEquipment);
        partyTopRoot.Setup(partyUnitInfos, selectedUnitIndex, onPartyButtonClick, onCharactersButtonClick, onOptionalEquipmentButtonClick,
            onCharaListCellLongPress, charaThumbnailLoadHandler, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler);
        // Building new cells must wait for the table layout, because the slide target for
        // displayingPartyIndex exists only after it. Otherwise the existing cells and targets are
        // reused right away.
        if (isInit) {
            InitPartyCells(partiesCount, () => {
                SetupPartyCell(viewMode, displayingPartyIndex, selectedUnitIndex, partyUnitInfos, partyTotalPower, onDropCellClick,
                    onUnitExchange, onPartyUnitLongPress);
            });
        }
        else {
            SetupPartyCell(viewMode, displayingPartyIndex, selectedUnitIndex, partyUnitInfos, partyTotalPower, onDropCellClick, onUnitExchange,
                onPartyUnitLongPress);
        }
    }

    public void SetupUiPartyChange(bool isInPartyChangeAvailableCondition, PartyCtrl.ViewMode viewMode, List<PartyCharacterListInfo> charaListInfos, 
        SortType sortType, int selectedUnitIndex, int displayingPartyIndex, int partiesCount, bool canOptionalEquipment,
        System.Action<int, UInt64> onUnitExchange, System.Action<UICharacterCell> onCharaListCellLongPress, 
        System.Action<UInt64, System.Action<UInt64, Texture2D>> charaThumbnailLoadHandler, System.Action onEnterClick, System.Action onSortButtonClick, 
        System.Action<bool> onArrowClick, System.Action<bool> onPartySwipe) {
        ChangeViewMode(viewMode, displayingPartyIndex, selectedUnitIndex, canOptionalEquipment);
        partyChangeRoot.Setup(isInPartyChangeAvailableCondition, charaListInfos, sortType, displayingPartyIndex, partiesCount, onUnitExchange, onEnterClick, onSortButtonClick,
            onCharaListCellLongPress, onArrowClick, onPartySwipe, charaThumbnailLoadHandler);
    }

    public void ChangeViewMode(PartyCtrl.ViewMode viewMode, int partyIndex, int unitIndex, bool canOptionalEquipment)
    {
        switch (viewMode)
        {
            case PartyCtrl.ViewMode.PartyTop:
                partyTopRoot.gameObject.SetActive(true);
                partyTopRoot.IsEnableOptionalEquipmentButton = canOptionalEquipment;
                partyChangeRoot.gameObject.SetActive(false);
                break;
            case PartyCtrl.ViewMode.PartyChange:
                partyTopRoot.gameObject.SetActive(false);
                partyChangeRoot.gameObject.SetActive(true);
                break;
        }

        // The guard skips the cell update when the cells are not built yet or the index is past
        // the last cell; the panel switch above still happens.
        if (partyCells.Count > partyIndex) {
            partyCells[partyIndex].ChangeViewMode(viewMode, unitIndex);
        }
    }

    public void UpdateCharacterList(List<PartyCharacterListInfo> charaListInfos, bool isInPartyChangeAvailableCondition) {
        partyChangeRoot.UpdateCharaListCells(charaListInfos, isInPartyChangeAvailableCondition);
    }

    public void SetPreviewUnit(GameObject unitObj, int partyIndex, int unitIndex, bool isSelected) {
        partyCells[partyIndex].SetPreviewUnit(unitObj, unitIndex, isSelected);
    }

    private void InitPartyCells(int partiesCount, System.Action onInitEnd) {
        CleanupPartyCells();

        for (var i = 0; i < partiesCount; i++) {
            // Each clone is switched on by itself, since CleanupPartyCells deactivates the
            // template it is copied from.
            var cell = U.Instantiate(partyCellBase.gameObject, partyCellsParent.transform).GetComponent<UIPartyCell>();
            cell.gameObject.SetActive(true);
            partyCells.Add(cell);
        }

        // repositionNow only asks the table to lay out on a later frame, so the callback assigned
        // next is in place when that happens.
        partyCellsParent.repositionNow = true;
        partyCellsParent.onReposition = () => {
            swipePositionDic.Clear();
            // Reading cell 0 needs at least one party. Example: with cells at x 0, 600 and 1200
            // and a base x of 0, the targets are x 0, -600 and -1200.
            Vector3 cell0Pos = partyCells[0].transform.localPosition;
            // Snapping the table back to the base makes each target relative to that base rather
            // than to wherever the last slide left the table.
            partyCellsParent.transform.localPosition = swipeBasePosition;
            for (int i = 0; i < partyCells.Count; i++) {
                Vector3 cellPos = partyCells[i].transform.localPosition;
                float diff = Mathf.Abs(cellPos.x - cell0Pos.x);
                swipePositionDic.Add(i, new Vector3(partyCellsParent.transform.localPosition.x - diff, partyCellsParent.transform.localPosition.y,
                    partyCellsParent.transform.localPosition.z));
            }
            // The deferred cell setup runs only here, once every target exists.
            onInitEnd();
        };
    }

    private void SetupPartyCell(PartyCtrl.ViewMode viewMode, int partiesIndex, int selectedUnitIndex, List<UnitInfo> partyUnitInfos
        , PartyCtrl.PartyTotalPower partyTotalPower, System.Action<int> onDropCellClick, System.Action<int, UInt64> onUnitExchange, 
        System.Action<PlayerUnits> onCharaLongPress) {
        partyCells[partiesIndex].SetUp(viewMode, selectedUnitIndex, partyTotalPower.partyTotalPower, partyTotalPower.unitTotalPowers, partyUnitInfos.ToArray(),
            onDropCellClick, onUnitExchange, onCharaLongPress);
        // partiesIndex must already have a recorded target in swipePositionDic, or the dictionary
        // lookup throws.
        SpringPartyCellPosition(swipePositionDic[partiesIndex]);
    }

    private void CleanupPartyCells() {
        partyCellBase.gameObject.SetActive(false);

        foreach (var c in partyCells) {
            // Unparenting first takes the cell out of the table at once, because Destroy only
            // takes effect at the end of the frame; the next layout then sees only the new cells.
            c.transform.parent = null;
            Destroy(c.gameObject);
        }
        partyCells.Clear();
    }

    private void SpringPartyCellPosition(Vector3 toPosition) {
        iTween.MoveTo(partyCellsParent.gameObject, CreatePartyCellTweenHash(toPosition));
    }

    private Hashtable CreatePartyCellTweenHash(Vector3 p) {
        return iTween.Hash(new object[] {
            "x", p.x, "y", p.y, "z", p.z,
            "islocal", true,
            "easetype", iTween.EaseType.linear,
            "time", PARTY_CELL_MOVE_TIME
        });
    }
}
