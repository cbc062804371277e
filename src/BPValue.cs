/// <summary>
/// Holds a value with a flag bit mask, and IsWeak is true exactly when bit 0x20 of flag is set.
/// </summary>
public class BPValue
{
	public ulong value;

	public ulong flag;

	public bool IsWeak {
		get {
			if ((flag & 0x20) == 0x20)
			{
				return true;
			}
			return false;
		}
	}

	public BPValue(ulong value, ulong flag)
	{
		this.value = value;
		this.flag = flag;
	}
}
