/// <summary>
/// Describes one purchasable coin product. It pairs the game's store coin product id with the
/// store's product id, title, description, price as both a localized display string and a decimal
/// amount, and currency code. All values are fixed at construction.
/// </summary>
public class ShopProduct
{
    public ulong StoreCoinProductId { get; private set; }
    public string ProductId { get; private set; }
    public string Title { get; private set; }
    public string Description { get; private set; }
    public string LocalizedPrice { get; private set; }
    public decimal Price { get; private set; }
    public string CurrencyCode { get; private set; }

    public ShopProduct(ulong storeCoinProductId, string productID, string title, string desc,
        string localizedPrice, decimal price, string currencyCode)
    {
        StoreCoinProductId = storeCoinProductId;
        ProductId = productID;
        Title = title;
        Description = desc;
        LocalizedPrice = localizedPrice;
        Price = price;
        CurrencyCode = currencyCode;
    }
}
