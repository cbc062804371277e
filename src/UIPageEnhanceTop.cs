/*
 * Relays button presses to the controller. Setup stores one callback, and each click handler
 * passes its own fixed EnhanceMenu value to that callback, so Setup must run before any handler
 * fires.
 */
using UnityEngine;

public class UIPageEnhanceTop : MonoBehaviour 
{

	/// <summary>
	/// Set by Setup; each later Setup call replaces the previous callback.
	/// </summary>
	private System.Action<EnhanceTopCtrl.EnhanceMenu> onMenuClick;
	
	//========================================
	// メソッド
	//========================================
	public void Setup(System.Action<EnhanceTopCtrl.EnhanceMenu> onMenuClick)
	{
		this.onMenuClick = onMenuClick;
	}

	//========================================
	// コールバックメソッド
	//========================================
	public void OnCharacterEnhanceClick()
	{
		onMenuClick(EnhanceTopCtrl.EnhanceMenu.CharacterEnhance);
	}

	public void OnCharacterEvolutionClick()
	{
		onMenuClick(EnhanceTopCtrl.EnhanceMenu.CharacterEvolution);
	}

	public void OnEquipmentEnhanceClick()
	{
		onMenuClick(EnhanceTopCtrl.EnhanceMenu.EquipmentEnhance);
	}

	public void OnEquipmentEvolutionClick()
	{
		onMenuClick(EnhanceTopCtrl.EnhanceMenu.EquipmentEvolution);
	}

	public void OnSellEquipmentsClick()
	{
		onMenuClick(EnhanceTopCtrl.EnhanceMenu.SellEquipments);
	}

	public void OnItemEvolutionListClick()
	{
		onMenuClick (EnhanceTopCtrl.EnhanceMenu.ItemEvolutionList);
	}
}
