/*
 * Peer for Blocks that adds nothing to the inherited BaseBlocksPeer methods.
 */
using UnityEngine;

public class BlocksPeer : BaseBlocksPeer
{
  public BlocksPeer ()
  {
  }
}
