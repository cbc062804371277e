/*
 * Character stat table whose GetStatus turns each stat's stored minimum and maximum into that
 * stat's value for a given level.
 */
using UnityEngine;

public class CharacterParameters : BaseCharacterParameters
{
  public CharacterParameters ()
  {
    // Default Constructor
  }


  /// <summary>
  /// Each of the thirteen stats goes to StatusUtility.GetParameterAtLevel with its min and max,
  /// level 1 as the lowest level and max_level as the highest. The results are passed to StatusData
  /// in a fixed order, from HP through the dark element, so the argument order must match that
  /// constructor's parameters.
  /// </summary>
  public StatusData GetStatus(ulong level){
    return new StatusData(
      StatusUtility.GetParameterAtLevel(level, this.min_hp, this.max_hp, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_attack, this.max_attack, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_defense, this.max_defense, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_magic_attack, this.max_magic_attack, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_magic_defense, this.max_magic_defense, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_agility, this.max_agility, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_dexterity, this.max_dexterity, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_critical, this.max_critical, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_element_fire, this.max_element_fire, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_element_water, this.max_element_water, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_element_wood, this.max_element_wood, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_element_light, this.max_element_light, 1ul, this.max_level),
      StatusUtility.GetParameterAtLevel(level, this.min_element_dark, this.max_element_dark, 1ul, this.max_level)
    );

  }

}
