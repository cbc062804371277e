/*
 * A character list entry that also records whether the unit is at an evolvable level. The base
 * mask is shown exactly when it is not.
 */
using UnityEngine;

public class CharacterEvolutionListInfo : CharacterListInfo {
	public CharacterEvolutionListInfo( UnitInfo unitInfo , string labelText, bool showRarityStars, bool isEvolutionaryLevel ) : base( unitInfo , labelText, showRarityStars, !isEvolutionaryLevel ) {
		this.IsEvolutionaryLevel = isEvolutionaryLevel ;
	}

	public bool IsEvolutionaryLevel{ get ; private set ; }
}
