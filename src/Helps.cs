
/// <summary>
/// Entity type inheriting everything from BaseHelps, adding no members.
/// </summary>
public class Helps : BaseHelps
{
}
