/*
 * Template dictionary of guild donation options; Init adds nothing beyond the base
 * TemplateDict.Init.
 */
using UnityEngine;

public class GuildDonateData : TemplateDict<int, GuildDonateTpl>
{

    public override void Init()
    {
        base.Init();
    }

}
