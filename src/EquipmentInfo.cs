using UnityEngine;

/// <summary>
/// 装備画面向けのViewModel。装備一覧、アフターフォロー画面一覧向け。
/// </summary>
public class EquipmentInfo {

	/// <summary>
	/// badgeNumber and isRemove are not set here and must be assigned by the caller.
	/// </summary>
	public EquipmentInfo( EquipmentInventory equipmentInventory , string labelText , bool isUnitEquipped , bool isOptionalEquipped ) {
		this.equipmentInventory = equipmentInventory ;
		this.labelText = labelText ;
		this.isUnitEquipped = isUnitEquipped ;
		this.isOptionalEquipped = isOptionalEquipped ;
	}

	//====================================
	// フィールド
	//====================================

	/// <summary>
	/// 装備の情報
	/// </summary>
	public EquipmentInventory equipmentInventory ;

	/// <summary>
	/// ラベルに表示する文字列
	/// </summary>
	public string labelText ;

	/// <summary>
	/// ユニットが装備しているかどうか
	/// </summary>
	public bool isUnitEquipped ;

	/// <summary>
	/// おまかせ装備が決定しているかどうか
	/// </summary>
	public bool isOptionalEquipped ;

	/// <summary>
	/// 使用可能なバッジ
	/// </summary>
	public ulong badgeNumber ;

	/// <summary>
	/// 売却可能なフラグ
	/// </summary>
	public bool isRemove ;
}
