/*
 * Chapter entity whose CanMultiPlay holds only for world_id 2 or 4.
 */
using UnityEngine;

public class Chapters : BaseChapters
{
  public Chapters ()
  {
    // Default Constructor
  }

  public bool CanMultiPlay {
    get{ return this.world_id == 2 || this.world_id == 4; }
  }
}
