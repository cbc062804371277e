/// <summary>
/// Peer type for Promotions; it adds no members to BasePromotionsPeer.
/// </summary>
public class PromotionsPeer : BasePromotionsPeer
{
}
