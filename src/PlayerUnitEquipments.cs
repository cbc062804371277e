
/// <summary>
/// EquipmentType + StockEquipmentId = 一意:プレイヤー所有武器
/// Unity装備であるかは，この関係での取得を行う必要がある，（装備テーブルの
/// 　武器タイプと，
/// 　プレイヤー所有装備（ここから取得することになる）の StockEquipmentID を組み合わせた時に，
/// 　該当する武器が取得できる場合にUnity装備であるかつプレイヤーの所有障害）
/// </summary>
public class PlayerUnitEquipments : BasePlayerUnitEquipments, IUpdatableEntity
{
	//武器
	public const ulong MAIN_WEAPON_NUMBER	= 1;	//武器
	/// <summary>
	/// Slot numbers repeat across kinds, so a slot is identified by equipment type and number
	/// together.
	/// </summary>
	public const ulong SUB_WEAPON_NUMBER	= 2;	//盾
	//防具
	public const ulong ARMOR_NUMBER			= 1;	//鎧
	/// <summary>
	/// Shares number 2 with SUB_WEAPON_NUMBER; the equipment type tells the two apart.
	/// </summary>
	public const ulong LOOK_ONLY_ARMOR_NUMBER = 2;	//見た目装備

	/// <summary>
	/// デフォルトの鎧のstock_equipment_id
	/// 鎧に対するStock（Playerが所持しているInstance）がない状態（無防備な状態）で完成した状態として扱うために,初期データで作成しているレコードが保有するID
	/// 値を特別変えることはまずないと思うが、鎧の初期状態、イコール無防備状態である事を手動で保証しなければならない。
	/// 装備変更ロジックの時に、このIDが設定されていなければ、生成を抑止する。
	/// </summary>
	public const ulong DEFAULT_ARMOR_STOCK_EQUIPMENT_ID = 0;

	/// <summary>
	/// 防具、初期、無防備な状態における鎧を参照しているかどうか
	/// ＊！！レコードの作成及び，初期レコードの作成は常に外部ロジックに委ねる
	/// </summary>
	/// <value><c>true</c> if is default armor; otherwise, <c>false</c>.</value>
	public bool IsDefaultArmor
	{
		get
		{
			// Because the id is nullable, a null stock id never equals 0, so a missing id is never
			// treated as the default armor.
			return (EquipmentType == Equipments.EquipmentType.Armor
			&& StockEquipmentId() == DEFAULT_ARMOR_STOCK_EQUIPMENT_ID
			&& StockEquipmentId().HasValue);
		}
	}

	/// <summary>
	/// 装備タイプ
	/// </summary>
	public Equipments.EquipmentType	EquipmentType	{ get { return (Equipments.EquipmentType) base.EquipmentType(); } }

	
	/// <summary>
	/// Exposes the base Id and UpdatedAt through IUpdatableEntity.
	/// </summary>
	ulong IUpdatableEntity.Id()
	{
		return this.Id();
	}

	long IUpdatableEntity.UpdatedAt()
	{
		return this.UpdatedAt();
	}
}
