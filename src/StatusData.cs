/// <summary>
/// ステータス(基本8項目と属性5項目)
/// </summary>
public struct StatusData
{
	/// <summary>
	/// ステータスバーの最大値(満タンで表示する値)
	/// </summary>
	public static readonly StatusData CHARACTER_MAX_STATUS = new StatusData(20000, 5000, 5000, 5000, 5000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000);
	/// <summary>
	/// These maxima use the constructor's field order: hp, attack, defense, magicAttack,
	/// magicDefense, agility, dexterity, critical, then the five element values.
	/// </summary>
	public static readonly StatusData WEAPON_MAX_STATUS = new StatusData(5000, 2000, 1000, 2000, 1000, 500, 500, 500, 500, 500, 500, 500, 500);
	public static readonly StatusData ARMOR_MAX_STATUS = new StatusData(10000, 1000, 2000, 1000, 2000, 500, 500, 500, 500, 500, 500, 500, 500);
	public static readonly StatusData ACCESSORY_MAX_STATUS = new StatusData(3000, 1000, 1000, 1000, 1000, 300, 300, 300, 300, 300, 300, 300, 300);

	/// <summary>
	/// Every field is zero, which is the same value as default(StatusData).
	/// </summary>
	public static readonly StatusData ZERO = new StatusData();

	public ulong hp;
	public ulong attack;
	public ulong defense;
	public ulong magicAttack;
	public ulong magicDefense;
	public ulong agility;
	public ulong dexterity;
	public ulong critical;
	public ulong fire;
	public ulong water;
	public ulong wood;
	public ulong light;
	public ulong dark;

	public StatusData(ulong hp, ulong attack, ulong defense, ulong magicAttack, ulong magicDefense, ulong agility, ulong dexterity, ulong critical,
		ulong fire, ulong water, ulong wood, ulong light, ulong dark)
	{
		this.hp = hp;
		this.attack = attack;
		this.defense = defense;
		this.magicAttack = magicAttack;
		this.magicDefense = magicDefense;
		this.agility = agility;
		this.dexterity = dexterity;
		this.critical = critical;
		this.fire = fire;
		this.water = water;
		this.wood = wood;
		this.light = light;
		this.dark = dark;
	}

	/// <summary>
	/// 全項目が0(default(StatusData))なら true。比較なしの印に使われる
	/// </summary>
	public bool IsDefault()
	{
		// Equals on a struct compares every field, so any non-zero field gives false.
		return this.Equals(default(StatusData));
	}

	/// <summary>
	/// 属性値の一番高い属性。同値なら Fire, Water, Wood, Light, Dark の順で先のもの、全て0なら Unknown
	/// </summary>
	public ElementType HighestElementType
	{
		get
		{
			var type = ElementType.Unknown;
			ulong highest = 0;
			var values = new ulong[] { fire, water, wood, light, dark };
			for (int i = 0; i < values.Length; i++)
			{
				// The strict comparison keeps the earlier element on ties, and a value of 0 never
				// wins. For example, fire 10, water 30 and dark 30 give Water.
				if (values[i] > highest)
				{
					highest = values[i];
					// Index i maps to the value i steps after Fire in ElementType's numbering.
					type = ElementType.Fire + i;
				}
			}
			return type;
		}
	}

	/// <summary>
	/// Adds field by field, element values included. StatusUtility uses this to stack equipment
	/// onto base stats.
	/// </summary>
	public static StatusData operator +(StatusData a, StatusData b)
	{
		return new StatusData(a.hp + b.hp, a.attack + b.attack, a.defense + b.defense, a.magicAttack + b.magicAttack, a.magicDefense + b.magicDefense,
			a.agility + b.agility, a.dexterity + b.dexterity, a.critical + b.critical,
			a.fire + b.fire, a.water + b.water, a.wood + b.wood, a.light + b.light, a.dark + b.dark);
	}

	/// <summary>
	/// Scales every field by a whole number; for example, attack 300 times 3 gives 900.
	/// </summary>
	public static StatusData operator *(StatusData a, ulong n)
	{
		return new StatusData(a.hp * n, a.attack * n, a.defense * n, a.magicAttack * n, a.magicDefense * n,
			a.agility * n, a.dexterity * n, a.critical * n,
			a.fire * n, a.water * n, a.wood * n, a.light * n, a.dark * n);
	}
}
