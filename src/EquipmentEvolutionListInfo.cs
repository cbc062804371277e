using UnityEngine;

public class EquipmentEvolutionListInfo : EquipmentInfo {
	/// <summary>
	/// Adds the evolution-level flag to the base equipment list entry.
	/// </summary>
	public EquipmentEvolutionListInfo( EquipmentInventory equipmentInventory , string labelText , bool isUnitEquipped , bool isOptionalEquipped , bool isEvolutionaryLevel  ) : base( equipmentInventory , labelText , isUnitEquipped , isOptionalEquipped ) {
		this.IsEvolutionaryLevel = isEvolutionaryLevel ;
	}

	public bool IsEvolutionaryLevel{ get ; private set ; }
}
