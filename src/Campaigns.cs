/*
 * Campaign entity with only a constructor, inheriting everything from BaseCampaigns.
 */
using UnityEngine;

public class Campaigns : BaseCampaigns
{
  public Campaigns ()
  {
    // Default Constructor
  }
}
