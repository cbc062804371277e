/*
 * Builds a GET for one battle, e.g. id 42 gives battles/42.
 */
using BestHTTP;

public class BattleCond : BaseCond {
	public BattleCond(ulong battleId) : base(HTTPMethods.Get, string.Format("battles/{0}", battleId), true) {}
}
