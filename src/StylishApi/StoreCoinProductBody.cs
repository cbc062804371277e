/*
 * Purchase bodies: products that can be bought, each with an optional remaining count, a delivery
 * result that adds the player, and a product list.
 */
namespace StylishApi
{
	public class PurchasableProduct {
		public ulong store_coin_product_id; //nullable
		public ulong? rest;
	}

	public class PurchasesDeliverBody : BaseBody {
		public Players player;
		public PurchasableProduct[] products;
	}

	public class PurchasesProductsBody : BaseBody {
		public PurchasableProduct[] products;
	}
}
