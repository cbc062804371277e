/// <summary>
/// Builds a StatusData for a level by passing each stat's min and max to
/// StatusUtility.GetParameterAtLevel over the levels 1 to max_level. The thirteen values go in the
/// order HP, attack, defense, magic attack, magic defense, agility, dexterity and critical, then
/// fire, water, wood, light and dark. EquipmentInventory computes the same values one at a time
/// with the same arguments.
/// </summary>
public class EquipmentParameters : BaseEquipmentParameters {
	public StatusData GetStatus(ulong level)
	{
		return new StatusData(
			StatusUtility.GetParameterAtLevel(level, min_hp, max_hp, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_attack, max_attack, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_defense, max_defense, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_magic_attack, max_magic_attack, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_magic_defense, max_magic_defense, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_agility, max_agility, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_dexterity, max_dexterity, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_critical, max_critical, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_element_fire, max_element_fire, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_element_water, max_element_water, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_element_wood, max_element_wood, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_element_light, max_element_light, 1,  max_level),
			StatusUtility.GetParameterAtLevel(level, min_element_dark, max_element_dark, 1,  max_level)
		);
	}
}
