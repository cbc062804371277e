/*
 * Campaign present entity keeping all behaviour of BaseCampaignPresents unchanged.
 */
using UnityEngine;

public class CampaignPresents : BaseCampaignPresents
{
  public CampaignPresents ()
  {
    // Default Constructor
  }
}
