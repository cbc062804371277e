/// <summary>
/// Empty subclass of BaseAcquireItemEachRarityAndElements; everything it does comes from the base
/// class.
/// </summary>
public class AcquireItemEachRarityAndElements : BaseAcquireItemEachRarityAndElements
{
}
