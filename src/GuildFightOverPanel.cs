/*
 * Empty panel that only registers under the name GuildFightOverPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class GuildFightOverPanel:PanelLogic
{

    public GuildFightOverPanel():base("GuildFightOverPanel")
    {
        
    }
}
