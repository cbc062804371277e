/// <summary>
/// Promotion record; it adds no members beyond BasePromotions.
/// </summary>
public class Promotions : BasePromotions
{
}
