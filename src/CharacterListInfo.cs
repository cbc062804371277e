/*
 * Holds one row of a character list, built either from an owned UnitInfo or from a bare Character
 * (id, element, rarity), plus a label and display flags. Each constructor sets its own source and
 * nulls the other. CharacterId reads whichever source is present, preferring UnitInfo.
 */
using UnityEngine;

/// <summary>
/// キャラクター一覧ViewModelクラス。
/// </summary>
public class CharacterListInfo {

	/// <summary>
	/// Mask and check badge default to off. ShowCheckBadge is the only property with a public
	/// setter, so it can be toggled after construction.
	/// </summary>
	public CharacterListInfo( UnitInfo unitInfo , string labelText , bool showRarityStars , bool showMask = false , bool showCheckBadge = false  ) {
		this.UnitInfo = unitInfo ;
		this.CharacterInfo = null ;
		this.LabelText = labelText ;
		this.ShowRarityStars = showRarityStars;
		this.ShowMask = showMask ;
		this.ShowCheckBadge = showCheckBadge ;
	}

	public CharacterListInfo( Character characterInfo , string labelText , bool showRarityStars , bool showMask = false , bool showCheckBadge = false  ) {
		this.UnitInfo = null ;
		this.CharacterInfo = characterInfo ;
		this.LabelText = labelText ;
		this.ShowRarityStars = showRarityStars;
		this.ShowMask = showMask;
		this.ShowCheckBadge = showCheckBadge;
	}

	//===================================
	// プロパティ
	//===================================

	/// <summary>
	/// キャラクター情報が格納されたユニットの情報を取得する。
	/// </summary>
	public UnitInfo UnitInfo { get ; private set ; }

	/// <summary>
	/// キャラクターの情報を取得する。
	/// </summary>
	public Character CharacterInfo { get ; private set ; }

	/// <summary>
	/// キャラクターのidを取得する。
	/// </summary>
	public ulong CharacterId {
		 // Falls back to CharacterInfo when UnitInfo is null. If both are null, the second access
		 // throws NullReferenceException.
		 get {
			if ( this.UnitInfo != null ) {
				return this.UnitInfo.unit.CharacterId() ;
			}
			return this.CharacterInfo.CharacterId ;
		}
	}

	/// <summary>
	/// 表示するラベル
	/// </summary>
	public string LabelText { get ; private set ; }

	/// <summary>
	/// 星評価を表示するかどうか
	/// </summary>
	public bool ShowRarityStars { get ; private set ; }

	/// <summary>
	/// マスク画像を表示するかどうか
	/// </summary>
	public bool ShowMask { get ; private set ; }

	/// <summary>
	/// チェックバッジを表示するかどうか
	/// </summary>
	public bool ShowCheckBadge { get ; set ; }


	/// <summary>
	/// キャラクター情報
	/// </summary>
	public class Character {
		/// <summary>
		/// The parameters share the property names, so the this. qualifier is what assigns the
		/// properties instead of the parameters.
		/// </summary>
		public Character( ulong CharacterId , ElementType ElementType , ulong Rarity ) {
			this.CharacterId = CharacterId;
			this.ElementType = ElementType;
			this.Rarity = Rarity;
		}

		/// <summary>
		/// キャラクターのid
		/// </summary>
		public ulong CharacterId { get ; private set ; }

		/// <summary>
		/// キャラクターの属性タイプ
		/// </summary>
		public ElementType ElementType { get ; private set ; }

		/// <summary>
		/// キャラクターのレアリティ
		/// </summary>
		public ulong Rarity { get ; private set ; }
	}
}
