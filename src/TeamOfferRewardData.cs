/*
 * Template dictionary of TplTeamOfferReward records keyed by their string RewardID.
 */
using System.Xml.Serialization;
using UnityEngine;

public class TeamOfferRewardData : TemplateDict<string, TplTeamOfferReward>
{
   
}
