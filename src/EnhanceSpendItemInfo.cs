using UnityEngine;

/// <summary>
/// 強化画面の消費アイテムViewModelクラス。
/// </summary>
public class EnhanceSpendItemInfo {

	/// <summary>
	/// 値からインスタンスを生成するコンストラクタ。
	/// </summary>
	/// <param name="id">アイテムのID</param>
	/// <param name="inventoryCount">所持数</param>
	/// <param name="requiredOrSpendCount">要求数または消費数</param>
	public EnhanceSpendItemInfo( ulong id , ulong inventoryCount , ulong requiredOrSpendCount , string itemName , ulong itemType ) {
		// The count meaning (required or spent) depends on the screen using it.
		this.id = id ;
		this.inventoryCount = inventoryCount ;
		this.requiredOrSpendCount = requiredOrSpendCount ;
		this.itemName = itemName ;
		this.itemType = itemType ;
	}

	//===========================
	// フィールド
	//===========================

	/// <summary>
	/// アイテムのID
	/// </summary>
	public ulong id ;

	/// <summary>
	/// アイテムの所持数
	/// </summary>
	public ulong inventoryCount ;

	/// <summary>
	/// 要求数、消費数
	/// </summary>
	public ulong requiredOrSpendCount ;

	/// <summary>
	/// 名前
	/// </summary>
	public string itemName ;

	/// <summary>
	/// 種類
	/// </summary>
	public ulong itemType ;
}
