/*
 * Adds typed views of a character row: gender and bust size casts, the lowest Rarity among its
 * CharacterParameters rows, its CharacterEquipments, and an array of non-accessory categories
 * built once per instance and ordered by ComparableCharacterEquipment.
 */
using System.Collections.Generic;
using System.Linq;

public class Characters : BaseCharacters
{
	public enum GenderType {
		UnKnown = 0,
		Man = 1,
		Woman = 2,
		Unisex = 3,
	}
	private ulong[] mEquippableWeaponCategorys;



	public GenderType Gender { get { return (GenderType)gender; } }

	public BustSizeType BustSize() { return (BustSizeType)bust_size; }

	public ulong MinRarity {
		get {
			var list = CharacterParametersPeer.RetrieveByCharacterId(this.Id(), null);
			// Needs at least one parameter row, since Min throws on an empty list.
			return list.Min(d => d.Rarity()) ;
		}
	}


	public List<CharacterEquipments> CharacterEquipments
	{
		get
		{
			return CharacterEquipmentsPeer.RetrieveByCharacterId(this.id);
		}
	}



	public ulong[] EquippableWeaponCategorys
	{

		get
		{
			if (mEquippableWeaponCategorys == null)
			{

				mEquippableWeaponCategorys = this.CharacterEquipments
					.Where(ce => !ce.EquipmentCategoryType.IsAccessoryCategory()) // アクセサリを除く
					.OrderByDescending(x => ComparableCharacterEquipment(x))
					.Select(ce => ce.Category()).ToArray();
			}
			return mEquippableWeaponCategorys;
		}
	}

	/// <summary>
	/// A weapon category scores 10, plus 1 if proficient, and any other category scores 0 or 1;
	/// OrderByDescending is stable, so ties keep row order.
	/// </summary>
	private static int ComparableCharacterEquipment ( CharacterEquipments characterEquipment )
	{
		var point = 0;

		if ( characterEquipment.EquipmentCategoryType.IsWeaponCategory() )
			point += 10;

		if ( characterEquipment.IsProficient() )
			point += 1;

		return point;

	}
}
