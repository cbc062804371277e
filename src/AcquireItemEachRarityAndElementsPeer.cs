/// <summary>
/// Empty subclass of BaseAcquireItemEachRarityAndElementsPeer; everything it does comes from the
/// base class.
/// </summary>
public class AcquireItemEachRarityAndElementsPeer : BaseAcquireItemEachRarityAndElementsPeer
{
}
