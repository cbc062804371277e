/*
 * Sort-and-filter dialog with two panels switched by tabs. Setup records the starting sort type,
 * order and filter bits. It makes one sort cell per SortType value from a hidden template and
 * configures the existing filter items, hiding those outside the requested group. Clicks update
 * the selections and button states. OK sends the current selections to the callback and closes;
 * the Android back key closes without calling it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISortDialog : UIDialogBase
{
    private const string RES_PATH = "PageSortDialog/UISortDialog";

    // Sort
    [SerializeField]
    GameObject sortUi;
    [SerializeField]
    UITable sortItemsTable;
    [SerializeField]
    UISortItem sortitemBaseCell;
    [SerializeField]
    UISortItem ascendantButton;
    [SerializeField]
    UISortItem descendantButton;

    // Filter
    [SerializeField]
    GameObject filterUi;
    [SerializeField]
    UITable filterItemsTable;
    /// <summary>
    /// Found among the filter table's children in SetupFilterUi rather than created.
    /// </summary>
    UIFilterItem[] filterItems;

    SortType selectedSortType;
    SortOrder selectedSortOrder;
    /// <summary>
    /// Bit set of the chosen filters; each cell click toggles the clicked type's bits.
    /// </summary>
    FilterType selectedFilterTypeBits;

    private Action<SortType, SortOrder, FilterType> onOkClick;

    /// <summary>
    /// Sort cells created in SetupSortUi. OnSortItemClick walks them so that only the cells
    /// matching the selected type are highlighted.
    /// </summary>
    List<UISortItem> sortItems = new List<UISortItem>();

    public static UISortDialog Create(ResMng res)
    {
        var resName = RES_PATH;
        var prefab = Resources.Load(resName);
        return res.CreateDialog(prefab).GetComponent<UISortDialog>();
    }

    public void SetupCharacter(SortType firstSelectSortType, SortOrder firstSortOrder, FilterType firstSelectFilterTypeBits, Action<SortType, SortOrder, FilterType> onOkClick)
    {
        Setup(firstSelectSortType, firstSortOrder, FilterGroupType.Character, firstSelectFilterTypeBits, onOkClick);
    }

    public void SetupEquipment(SortType firstSelectSortType, SortOrder firstSortOrder, FilterType firstSelectFilterTypeBits, Action<SortType, SortOrder, FilterType> onOkClick)
    {
        Setup(firstSelectSortType, firstSortOrder, FilterGroupType.Equipment, firstSelectFilterTypeBits, onOkClick);        
    }
    
    public void OnSortItemClick(SortType sortType)
    {
        selectedSortType = sortType;

        foreach (var sortItem in sortItems)
        {
            sortItem.UpdateButtonState(sortItem.MySortType == selectedSortType);
        }
    }

    public void OnOkClick()
    {
        if (null != onOkClick)
        {
            onOkClick(selectedSortType, selectedSortOrder, selectedFilterTypeBits);
        }

        Destroy(gameObject);
    }

    public void OnAscendantClick()
    {
        selectedSortOrder = SortOrder.Ascendant;

        ascendantButton.UpdateButtonState(true);
        descendantButton.UpdateButtonState(false);
    }

    public void OnDescendantClick()
    {
        selectedSortOrder = SortOrder.Descendant;

        ascendantButton.UpdateButtonState(false);
        descendantButton.UpdateButtonState(true);
    }

    public void OnFilterClick()
    {
        sortUi.SetActive(false);
        filterUi.SetActive(true);
    }

    public void OnSortClick()
    {
        sortUi.SetActive(true);
        filterUi.SetActive(false);
    }

    public void OnFilterCellClick(FilterType clickedFilterType)
    {
        // XOR toggles the clicked filter: bits 0101 with a click on 0100 become 0001. Every item
        // is then redrawn from the new bits.
        selectedFilterTypeBits ^= clickedFilterType;

        foreach (var filterItem in filterItems)
        {
            var isActive = FilterTypeExt.HasFlag(selectedFilterTypeBits, filterItem.FilterType);
            filterItem.UpdateButtonState(isActive);
        }
    }

    private void Setup(SortType firstSelectSortType, SortOrder firstSortOrder, FilterGroupType filterGroupType, FilterType firstSelectFilterTypeBits, Action<SortType, SortOrder, FilterType> onOkClick)
    {
        this.onOkClick = onOkClick;

        SetupSortUi(firstSelectSortType, firstSortOrder);
        SetupFilterUi(filterGroupType, firstSelectFilterTypeBits);
        // The dialog opens on the sort panel; the filter panel is built but hidden.
        filterUi.SetActive(false);
		TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpSortAndFilter);
    }

    private void SetupSortUi(SortType firstSelectSortType, SortOrder firstSortOrder)
    {
        // The template stays hidden, and only its copies are shown.
        sortitemBaseCell.gameObject.SetActive(false);

        selectedSortType = firstSelectSortType;
        selectedSortOrder = firstSortOrder;
        ascendantButton.UpdateButtonState(firstSortOrder == SortOrder.Ascendant);
        descendantButton.UpdateButtonState(firstSortOrder == SortOrder.Descendant);

        // Sort types are treated as single-bit flags. With four enum values the loop tries 1, 2, 4
        // and 8, skipping any value equal to None.
        for (int i = 0; i < Enum.GetValues(typeof(SortType)).Length; ++i)
        {
            SortType sortType = (SortType)(1 << i);
            if (sortType == SortType.None)
            {
                continue;
            }

            UISortItem cell = U.Instantiate(sortitemBaseCell.gameObject, sortItemsTable.transform).GetComponent<UISortItem>();
            cell.gameObject.SetActive(true);
            cell.Setup(sortType, OnSortItemClick);
            sortItems.Add(cell);

            cell.UpdateButtonState(sortType == selectedSortType);
        }

        // Asks the table to lay out the new cells on its next update.
        sortItemsTable.repositionNow = true;
    }

    private void SetupFilterUi(FilterGroupType filterGroup, FilterType firstSelectFilterTypeBits)
    {
        selectedFilterTypeBits = firstSelectFilterTypeBits;

        this.filterItems = filterItemsTable.GetComponentsInChildren<UIFilterItem>();
        foreach (var item in filterItems)
        {
            var isActive = FilterTypeExt.HasFlag(firstSelectFilterTypeBits, item.FilterType);
            // Items whose type is outside the group are masked, and Setup hides a masked item.
            var isMask = !item.FilterType.IsMatchFilterGroup(filterGroup);

            item.Setup(isActive, isMask, OnFilterCellClick);
        }

        filterItemsTable.repositionNow = true;
    }
    
    protected override void OnAndroidBackClick()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
