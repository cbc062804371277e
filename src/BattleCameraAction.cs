/// <summary>
/// バトル用: 基準の姿勢のまま動かない(演出はBattleCameraWorkが行う)
/// </summary>
public class BattleCameraAction : BaseCameraAction
{
}
