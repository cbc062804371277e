/// <summary>
/// マルチクエスト(クランロビー)用: 基準の姿勢のまま動かない
/// </summary>
public class QuestMultiCameraAction : BaseCameraAction
{
}
