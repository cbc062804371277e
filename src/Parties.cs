
/// <summary>
/// Party entity that returns its three player unit ids as an array. SimpleParty copies the party id
/// together with those same three unit ids.
/// </summary>
public class Parties : BaseParties
{
	public struct SimpleParty
	{
		public ulong id;
		public ulong[] unitIds;

		public SimpleParty(Parties party)
		{
			id = party.Id();
			unitIds = party.GetUnitIDs();
			unitIds = new ulong[] {
				party.PlayerUnit1Id(),
				party.PlayerUnit2Id(),
				party.PlayerUnit3Id()
			};
		}
	}

	public ulong[] GetUnitIDs()
	{
		return new ulong[]
		{
			PlayerUnit1Id(),
			PlayerUnit2Id(),
			PlayerUnit3Id()
		};
	}
}
