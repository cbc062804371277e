/*
 * Builds a POST request to clans/create that carries the new clan's five settings as parameters.
 */
using BestHTTP;

public class ClansCreateCond : BaseCond
{
    public ClansCreateCond(string name, string message, string announcement, ulong requirement_total_power, bool is_auto_approval) : base(HTTPMethods.Post, "clans/create", true)
    {
        AddParam("name", name);
        AddParam("message", message);
        AddParam("announcement", announcement);
        // The numeric and boolean values go to AddParam unconverted, while many other requests
        // here call ToString first.
        AddParam("requirement_total_power", requirement_total_power);
        AddParam("is_auto_approval", is_auto_approval);
    }
}
