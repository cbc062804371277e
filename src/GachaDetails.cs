
/// <summary>
/// ガチャ詳細
/// ガチャDB
/// </summary>
public class GachaDetails : BaseGachaDetails
{
}
