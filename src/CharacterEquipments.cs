/*
 * Equipment entity exposing its numeric Category as an EquipmentCategoryType value.
 */
using UnityEngine;

public class CharacterEquipments : BaseCharacterEquipments
{
  public CharacterEquipments ()
  {
    // Default Constructor
  }

  public EquipmentCategoryType EquipmentCategoryType {
    get{
      return (EquipmentCategoryType)this.Category ();
    }
  }
}
