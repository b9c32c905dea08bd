/*
 * Row item that binds an assign button when initialized; its open, refresh and close overrides
 * forward to SubPanelLogic.
 */
using UnityEngine;
using UnityEngine.UI;

using Galletro.Protocol;
using Galletro.Client.Core.Common;

public class GuildFightRoleItem : SubPanelLogic
{
	public GuildFightRoleItem()
    { }

    protected override void OnInit()
	{
		base.OnInit();
        BindButton("btnDistribution", OnClickAssignBtn, UIBase.ButtonAniType.shake);
	}

	protected override void OnOpen(params object[] args)
	{
		base.OnOpen(args);
	}

	protected override void OnRefresh(params object[] args)
	{
		base.OnRefresh(args);

		// A refresh with an empty argument array returns right after the base refresh.
		if (args.Length <= 0)
			return;
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	#region 辅助函数
	// 被点击了下派按钮
	private void OnClickAssignBtn()
	{
	   
	}
    #endregion
}
