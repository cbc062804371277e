/*
 * Peer for Campaigns relying entirely on the inherited BaseCampaignsPeer methods.
 */
using UnityEngine;

public class CampaignsPeer : BaseCampaignsPeer
{
  public CampaignsPeer ()
  {
  }
}
