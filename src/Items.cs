/*
 * Item master entity that casts its raw item type to ItemType, walks evolution links through
 * ItemEvolutionRequirementsPeer and defines key item ids. It also adds ItemType extension checks.
 * EvolvedItem builds on EvolutionRequirementWhenBecomeSource, and
 * EvolutionRequirementsOfSameSourceItem builds on EvolvedItem, so each access runs all the lookups
 * beneath it again.
 */
using System.Collections.Generic;

public class Items : BaseItems
{
	public static readonly List<ulong[]> EVOLUTION_SOURCE_ITEM_ID_LIST = new List<ulong[]>
	{
		new ulong[]
		{
			1,
			2,
			3,
			4,
			5
		},
		new ulong[]
		{
			11,
			12,
			13,
			14,
			15
		},
		new ulong[]
		{
			21,
			22,
			23,
			24,
			25
		},
		new ulong[]
		{
			40
		}
	};

	public ItemType GetItemType()
	{
		return (ItemType)ItemType();
	}

	/// <summary>
	/// 進化元になるアイテムの進化先アイテムを取得するのに利用する
	/// 「進化途中アイテムID」Idは、実際は「進化先アイテム」Idであるため
	/// </summary>
	/// <value>The evolved item.</value>
	public Items EvolvedItem
	{
		get
		{
			// EvolutionRequirementWhenBecomeSource is read twice, and each read is a new lookup.
			// Null means no item_evolution_requirements row has this item as source_item_id.
			if (EvolutionRequirementWhenBecomeSource == null)
			{
				return null;
			}

			// Follows item_id of the requirement row whose source is this item.
			return ItemsPeer.RetrieveByPK(EvolutionRequirementWhenBecomeSource.ItemId());
		}
	}

	/// <summary>
	/// 進化元になるときの進化要件,進化元になるとき：「進化途中アイテムを取得するのに利用する」
	/// </summary>
	/// <value>The evolution requirement when become source.</value>
	public ItemEvolutionRequirements EvolutionRequirementWhenBecomeSource
	{
		get
		{
			return ItemEvolutionRequirementsPeer.RetrieveBySourceItemId(Id());
		}
	}

	/// <summary>
	/// 同じ進化先アイテムを持つ「進化途中アイテム」へ向かうすべての進化要件
	/// </summary>
	/// <value>The evolution requirements of same source item.</value>
	public List<ItemEvolutionRequirements> EvolutionRequirementsOfSameSourceItem
	{
		get
		{
			// EvolvedItem is evaluated twice, each time repeating both lookups. The result is
			// null, not an empty list, when there is no evolved item.
			return EvolvedItem == null ? null : ItemEvolutionRequirementsPeer.RetrieveByItemId(EvolvedItem.Id());
		}
	}

	public enum KeyItemType : ulong
	{
		/// <summary>
		/// Values are explicit and not sequential: 3001 to 3003 and 3011 to 3013. Casting between
		/// ulong ids and members relies on these exact numbers.
		/// </summary>
		Gold					= 3001, /**< 近衛武士団の黄金札 */
		Silver					= 3002, /**< 近衛武士団の白銀札 */
		Training				= 3003, /**< 各隊の極意書 */
		GoldGold				= 3011, /**< 極位_黄金の札 */
		SilverGold				= 3012, /**< 極位_白銀の札 */
		TrainingGold			= 3013  /**< 極位_秘伝の書 */
	}
}

internal static class ItemTypeExt
{
	public static bool IsParameterUpItem(this ItemType itemType)
	{
		// True for exactly the five Add* parameter types; every other ItemType gives false.
		return itemType == ItemType.AddHp
		|| itemType == ItemType.AddAttack
		|| itemType == ItemType.AddDefense
		|| itemType == ItemType.AddMagicAttack
		|| itemType == ItemType.AddMagicDefense
		;
	}

	public static bool IsSpecialSkillLevelUpItem(this ItemType itemType)
	{
		// True only for the two special skill level-up types.
		return itemType == ItemType.SpecialSkillLevelUpBasedOnChara
		|| itemType == ItemType.SpecialSkillLevelUpBasedOnRarity;
	}
}
