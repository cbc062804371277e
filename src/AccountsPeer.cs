/// <summary>
/// Empty subclass of BaseAccountsPeer; everything it does comes from the base class.
/// </summary>
public class AccountsPeer : BaseAccountsPeer
{
}
