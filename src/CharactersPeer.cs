/// <summary>
/// Derives from BaseCharactersPeer and adds no members of its own.
/// </summary>
public class CharactersPeer : BaseCharactersPeer {


}
