/*
 * Describes one selectable party: its id, number, name and three member units, with per-member and
 * summed total power computed once in the constructor. The partner fields are separate. They stay
 * at 0 and the enum's zero value until SetPartner copies them from a QuestPartnerInfo.
 */
using UnityEngine;

/// <summary>
/// パーティ選択クラス。
/// </summary>
public class PartySelectInfo {
	public ulong					partyId;
	public ulong					partyNumber;
	public string					partyName;
	public ulong					partyTotalPower;
	public UnitInfo					leaderUnit;
	public UnitInfo					member1Unit;
	public UnitInfo					member2Unit;
	public ulong					leaderUnitTotalPower ;
	public ulong					member1UnitTotalPower ;
	public ulong					member2UnitTotalPower ;

	public ulong					partnerCharacterId;					//パートナーキャラクターID
	public ulong					partnerLeaderUnitLevel;				//パートナーキャラクターのレベル
	public ulong					partnerRarity;						//パートナーキャラクターのレアリティ
	public ulong					partnerTotalPower;					//パートナーキャラクターの総合戦闘力
	public ElementType				partnerElementType;					//パートナーキャラクターの属性タイプ


	/// <param name="party">パーティ情報</param>
	/// <param name="leaderUnit">リーダーユニット</param>
	/// <param name="member1Unit">メンバー1ユニット</param>
	/// <param name="member2Unit">メンバー2ユニット</param>
	public PartySelectInfo( Parties party , UnitInfo leaderUnit , UnitInfo member1Unit , UnitInfo member2Unit ) {
		this.partyId            = party.Id();
		this.partyNumber        = party.Number();
		this.partyName          = party.Name();
		this.leaderUnit         = leaderUnit;
		this.member1Unit        = member1Unit;
		this.member2Unit        = member2Unit;

		// Each member's power is computed once here. Later changes to the units are not reflected
		// unless a new instance is built.
		this.leaderUnitTotalPower = StatusUtility.GetTotalPower( leaderUnit ) ;
		this.member1UnitTotalPower = StatusUtility.GetTotalPower( member1Unit ) ;
		this.member2UnitTotalPower = StatusUtility.GetTotalPower( member2Unit ) ;
		// Example: 1200 + 900 + 800 gives a partyTotalPower of 2900.
		this.partyTotalPower = this.leaderUnitTotalPower + this.member1UnitTotalPower + this.member2UnitTotalPower ;
	}

	/// <summary>
	/// パートナーの情報をセットする。
	/// </summary>
	public void SetPartner( QuestPartnerInfo partnerInfo ) {
		// Copies the partner's values only. partnerTotalPower is not added to partyTotalPower, and
		// calling SetPartner again overwrites the previous partner.
		this.partnerCharacterId = partnerInfo.characterId ;
		this.partnerLeaderUnitLevel = partnerInfo.leaderUnitLevel ;
		this.partnerRarity = partnerInfo.rarity ;
		this.partnerElementType = partnerInfo.elementType ;
		this.partnerTotalPower = partnerInfo.totalPower ;
	}
}
