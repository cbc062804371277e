/// <summary>
/// Derives from BaseEquipmentsPeer; its regions are empty, so it adds no members.
/// </summary>
public class EquipmentsPeer : BaseEquipmentsPeer {

	#region アクセサ
	#endregion

    #region カスタムメソッド
    #endregion
}
