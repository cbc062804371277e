/*
 * Shows one party as a total power label and a fixed row of unit cells. It switches them between
 * the top view, where party power is shown and unit status is hidden, and the change view, which
 * is the reverse, and marks one unit as selected.
 */
using System;
using UnityEngine;

public class UIPartyCell : MonoBehaviour {
    [SerializeField] private GameObject partyTotalPowerRoot;
    [SerializeField] private UILabel partyTotalPowerLabel;
    [SerializeField] private UIPartyUnitCell[] uiPartyUnitCells;

    public void SetUp(PartyCtrl.ViewMode viewMode, int unitIndex, UInt64 partyTotalPower, UInt64[] unitTotalPowers,
        UnitInfo[] unitInfos, System.Action<int> onDropCellClick, System.Action<int, UInt64> onUnitExchange, Action<PlayerUnits> onCharaLongPress) {
        partyTotalPowerLabel.text = U.PartyTotalPowerLabelText(partyTotalPower);
        // The loop is bounded by unitTotalPowers, so unitInfos and the unit cell array need at
        // least that many entries. Each unit cell gets its slot index n.
        for (var n = 0; n < unitTotalPowers.Length; ++n) {
            uiPartyUnitCells[n].SetUp(viewMode, unitTotalPowers[n], unitInfos[n], n, onDropCellClick, onUnitExchange, onCharaLongPress);
        }
        ChangeViewMode(viewMode, unitIndex);
    }

    public void ChangeViewMode(PartyCtrl.ViewMode viewMode, int unitIndex)
    {
        switch (viewMode) {
            case PartyCtrl.ViewMode.PartyTop:
                partyTotalPowerRoot.SetActive(true);
                ActivateUnitStatus(false);
                break;
            case PartyCtrl.ViewMode.PartyChange:
                partyTotalPowerRoot.SetActive(false);
                ActivateUnitStatus(true);
                break;
        }
        ChangeSelectedUnit(viewMode, unitIndex);
    }

    public void SetPreviewUnit(GameObject unitObj, int index, bool isSelected) {
        uiPartyUnitCells[index].SetPreviewUnit(unitObj, isSelected);
    }

    private void ActivateUnitStatus(bool isActive) {
        foreach (var uiPartyUnitCell in uiPartyUnitCells) {
            uiPartyUnitCell.ActivateUnitStatus(isActive);
        }
    }

    private void ChangeSelectedUnit(PartyCtrl.ViewMode viewMode, int index) {
        for (int n = 0; n < uiPartyUnitCells.Length; ++n) {
            // Exactly one cell is marked when index is in range; an out-of-range index such as -1
            // leaves none selected.
            uiPartyUnitCells[n].SetSelectedState(n == index, viewMode);
        }
    }
}
