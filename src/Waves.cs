/// <summary>
/// Wave record; it adds no members beyond BaseWaves.
/// </summary>
public class Waves : BaseWaves
{
}
