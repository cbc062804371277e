/*
 * Peer for CharacterGachas adding nothing to the BaseCharacterGachasPeer methods.
 */
using UnityEngine;

public class CharacterGachasPeer : BaseCharacterGachasPeer
{
  public CharacterGachasPeer ()
  {
  }
}
