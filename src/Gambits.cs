using Gee.External.Capnp;
using Mono.Data.Sqlite;

/// <summary>
/// Adds nothing to its base class.
/// </summary>
public class Gambits : BaseGambits
{
}
