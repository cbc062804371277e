/*
 * Builds a POST to clans/search that holds only the filters the caller supplied; every argument
 * defaults to null, and a null argument adds no key.
 */
using BestHTTP;
using System;

/// <summary>
/// 条件絞込でクランを検索する
/// </summary>
public class ClansSearchCond : BaseCond
{
    public ClansSearchCond(
        ulong? clan_id = null,
        string name = null,
        ulong? requirement_total_power = null,
        bool? is_auto_approval = null
    ) : base(HTTPMethods.Post, "clans/search", true)
    {
        if (clan_id != null)
        {
            // The cast unwraps the nullable, which the null check above guarantees has a value.
            AddParam("clan_id", (ulong)clan_id);
        }
        // An empty name is treated like null, so it adds no name filter.
        if (!String.IsNullOrEmpty(name))
        {
            AddParam("name", name);
        }
        if (requirement_total_power != null)
        {
            AddParam("requirement_total_power", (ulong)requirement_total_power);
        }
        if (is_auto_approval != null)
        {
            AddParam("is_auto_approval", (bool)is_auto_approval);
        }
    }
}
