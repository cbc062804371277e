/*
 * Builds the shop product list. The first product reuses the template cell, and every further one
 * gets a copy under the table, each wired to the purchase callback. An empty list hides the
 * template instead. The two notice buttons forward to handlers stored by SetUp, so SetUp must run
 * before they are pressed.
 */
using System;
using UnityEngine;

public class UIPageShop : MonoBehaviour
{
    Action actOnSettlementHandler;
    Action actOnSpecifiedHandler;

    [SerializeField]
    UITable table;
    [SerializeField]
    ShopCell baseCell;

    [SerializeField]
    UIButton actOnSettlementButton;
    [SerializeField]
    UIButton actOnSpecifiedButton;

    [SerializeField]
    GameObject freeStoneRoot;

    void Awake()
    {
        actOnSettlementButton.onClick.Add(new EventDelegate(OnActOnSettlementClick));
        actOnSpecifiedButton.onClick.Add(new EventDelegate(OnActOnSpecifiedClick));
    }

    public void SetUp(ShopProduct[] products, Action<ShopProduct> callback, Action actOnSettlementCallback, Action actOnSpecifiedCallback)
    {
        actOnSettlementHandler = actOnSettlementCallback;
        actOnSpecifiedHandler = actOnSpecifiedCallback;

        if (0 < products.Length)
        {
            var parent = table.gameObject.transform;

            for (int i = 0; i < products.Length; ++i)
            {
                var cell = i == 0 ? baseCell : U.Instantiate(baseCell.gameObject, parent).GetComponent<ShopCell>();
                cell.SetUp(products[i], callback);
                // Cells are named by zero-padded index, so 7 becomes "007" and name order matches
                // list order.
                cell.name = i.ToString("000");
            }
        }
        else
        {
            baseCell.gameObject.SetActive(false);
        }
        table.Reposition();

        // The free-stone area is hidden when the review flag is set.
        freeStoneRoot.SetActive(!StylishVersion.IsReview);
    }

    private void OnActOnSettlementClick()
    {
        actOnSettlementHandler();
    }

    private void OnActOnSpecifiedClick()
    {
        actOnSpecifiedHandler();
    }
}
