/*
 * Builds a PUT to debug/gold that sends the gold amount as a string.
 */
using BestHTTP;

public class DebugGoldCond : BaseCond
{
    public DebugGoldCond(int gold) : base(HTTPMethods.Put, "debug/gold", true)
    {
        AddParam("gold", gold.ToString());
    }
}
