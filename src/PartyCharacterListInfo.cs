/*
 * Re-wraps an existing list entry for party editing, keeping its UnitInfo, label and stars but
 * forcing mask and badge off and dropping CharacterInfo.
 */
using UnityEngine;

public class PartyCharacterListInfo : CharacterListInfo {
	public PartyCharacterListInfo( CharacterListInfo baseInfo , bool isInParty ) : base( baseInfo.UnitInfo ,baseInfo.LabelText ,baseInfo.ShowRarityStars, false, false  ) {
		this.IsInParty = isInParty;
	}

	/// <summary>
	/// パーティ編成中かどうか
	/// </summary>
	public bool IsInParty{ get ; private set ; }
	public bool UseDragDropItem{ get ; set ; }
}
