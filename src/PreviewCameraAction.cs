/// <summary>
/// キャラプレビュー用: 基準の姿勢のまま動かない
/// </summary>
public class PreviewCameraAction : BaseCameraAction
{
}
