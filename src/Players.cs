/*
 * Player record that sums coin balances from Apple, Google and service sources and reports them
 * split into service and store-bought coins. It computes the equipment inventory limit as a base
 * of 100 plus the purchased extension. It spends coins from the service balance first, then takes
 * any remainder from one store balance.
 */
using System;

public class Players : BasePlayers
{
	public struct PurchasedCoinDetails
	{
		public ulong Service;   	// 課金/サービス
		public ulong Purchased;		// Apple 店舗/Google 店舗

		public PurchasedCoinDetails(ulong service, ulong purchased)
		{
			Service = service;
			Purchased = purchased;
		}
	}

	public const ulong DEFAULT_EQUIPMENT_INVENTORY_LIMIT = 100;
	public static Nullable<ulong> maxEquipmentInventoryLimit;

	public ulong PurchasedCoin()
	{
		return PurchasedCoinApple() + PurchasedCoinGoogle() + PurchasedCoinService();
	}

	public PurchasedCoinDetails GetPurchasedCoinDetails()
	{
		// Apple and Google balances are combined into the Purchased field.
		return new PurchasedCoinDetails(PurchasedCoinService(), PurchasedCoinApple() + PurchasedCoinGoogle());
	}

	public ulong EquipmentInventoryLimit {
		get {
			// For example, with 20 additional slots the limit is 100 + 20 = 120.
			return DEFAULT_EQUIPMENT_INVENTORY_LIMIT + AdditionalEquipmentInventory();
		}
	}
	public ulong MaxFriend() {
		// The friend limit comes from the rank table row for the player's current rank.
		return PlayerRanksPeer.RetrieveByRank (Rank ()).MaxFriend ();
	}

	// 課金コインを消費します
	public bool ConsumePurchasedCoin(ulong amount)
	{
		// Rejects the spend and leaves every balance untouched when the total is too small.
		if (PurchasedCoin() < amount) {
			return false;
		}

		// サービスから減らす
		if (PurchasedCoinService() >= amount) {
			SetPurchasedCoinService(PurchasedCoinService() - amount);
		}
		else {
			// どっちかに課金コインをもたせているはずなので、
			// ここに来たら、あきらかにバグ
			ulong tempAmount = amount - PurchasedCoinService();
			// For example, with service 30, Apple 100 and an amount of 50, service becomes 0 and
			// Apple 80. The whole remainder comes from Apple when it is nonzero, otherwise from
			// Google.
			SetPurchasedCoinService(0);
			if (PurchasedCoinApple() != 0) {
				SetPurchasedCoinApple(PurchasedCoinApple() - tempAmount);
			}
			else {
				SetPurchasedCoinGoogle(PurchasedCoinGoogle() - tempAmount);
			}
		}

		return true;
	}
}
