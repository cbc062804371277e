using UnityEngine;

/// <summary>
/// Extends BaseBlocks and adds nothing.
/// </summary>
public class Blocks : BaseBlocks
{
  public Blocks ()
  {
    // Default Constructor
  }
}
