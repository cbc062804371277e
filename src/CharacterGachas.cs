/*
 * Character gacha entity inheriting all behaviour from BaseCharacterGachas unchanged.
 */
using UnityEngine;

public class CharacterGachas : BaseCharacterGachas
{
  public CharacterGachas ()
  {
    // Default Constructor
  }
}
