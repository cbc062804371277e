/*
 * Shop list cell: SetUp fills the title, description and localized price from the product and
 * keeps the product and callback; OnClick hands that product to the callback, so SetUp must come
 * first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopCell : MonoBehaviour
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel descLabel;
    [SerializeField]
    private UILabel priceLabel;

    private ShopProduct product;
    private Action<ShopProduct> handler;

    public void SetUp(ShopProduct product, Action<ShopProduct> callback)
    {
        this.product = product;
        titleLabel.text = product.Title;
        descLabel.text = product.Description;
        priceLabel.text = product.LocalizedPrice;
        this.handler = callback;
    }

    private void OnClick()
    {
        // 購入
        handler(product);
    }
}
