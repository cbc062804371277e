/// <summary>
/// Peer type for Waves; it adds no members to BaseWavesPeer.
/// </summary>
public class WavesPeer : BaseWavesPeer
{
}
