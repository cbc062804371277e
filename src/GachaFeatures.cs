
/// <summary>
/// ガチャ機能
/// ガチャDB
/// </summary>
public class GachaFeatures : BaseGachaFeatures
{
}
