/// <summary>
/// 通常背景用: 基準の姿勢のまま動かない
/// </summary>
public class BGBasicCameraAction : BaseCameraAction
{
}
