/*
 * Builds a GET for a battle's result, e.g. battles/42/result.
 */
using BestHTTP;

public class BattleResultCond : BaseCond {
	public BattleResultCond(ulong battleId) : base(HTTPMethods.Get, string.Format("battles/{0}/result", battleId), true) {}
}
