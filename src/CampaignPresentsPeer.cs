/*
 * Peer for CampaignPresents with no members beyond BaseCampaignPresentsPeer's own.
 */
using UnityEngine;

public class CampaignPresentsPeer : BaseCampaignPresentsPeer
{
  public CampaignPresentsPeer ()
  {
  }
}
