/// <summary>
/// Peer type for WavePatterns; it adds no members to its base class.
/// </summary>
public class WavePatternsPeer : BaseWavePatternsPeer
{
}
