/// <summary>
/// Promotion present record; it adds no members beyond BasePromotionPresents.
/// </summary>
public class PromotionPresents : BasePromotionPresents
{
}
