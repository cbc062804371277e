using UnityEngine;

/// <summary>
/// キャラクター強化画面の消費アイテムViewModelクラス。
/// </summary>
public class CharacterEnhanceSpendItemInfo : EnhanceSpendItemInfo {

	/// <summary>
	/// 値からインスタンスを生成するコンストラクタ。
	/// </summary>
	/// <param name="itemName">アイテムの名前</param>
	/// <param name="itemDescription">アイテムの説明</param>
	/// <param name="inventoryCount">所持数</param>
	/// <param name="isPlusAvailable">プラスアイコンを表示するかどうか</param>
	/// <param name="isMinusAvailable">マイナスアイコンを表示するかどうか</param>
	/// <param name="requiredOrSpendCount">要求数または消費数</param>
	public CharacterEnhanceSpendItemInfo(ulong id , ulong inventoryCount , ulong requiredOrSpendCount , string itemName , ulong itemType , string itemDescription , bool isPlusAvailable , bool isMinusAvailable ) : base( id , inventoryCount , requiredOrSpendCount , itemName , itemType ) {
		// Adds the description and the plus and minus button visibility to the base count data.
		this.ItemDescription = itemDescription ;
		this.IsPlusAvailable = isPlusAvailable ;
		this.IsMinusAvailable = isMinusAvailable ;
	}

	//===========================
	// プロパティ
	//===========================


	/// <summary>
	/// アイテムの説明
	/// </summary>
	public string ItemDescription { get ; private set ; }

	/// <summary>
	/// プラスアイコンを表示するかどうか
	/// </summary>
	public bool IsPlusAvailable { get ; private set ; }

	/// <summary>
	/// マイナスアイコンを表示するかどうか
	/// </summary>
	public bool IsMinusAvailable { get ; private set ; }
}
