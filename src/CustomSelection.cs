/*
 * Holds the single current selection as static state and decides which scene objects may be
 * selected. SetSelection filters an ident down to a candidate in findobj, opens or updates
 * PlayerMainPanel for it, and hands it to ChanageSelect. When nothing qualifies, it clears the
 * selection and tells an open panel to hide its third-player view. ChanageSelect removes the
 * effect from the previous selection, notifies mSelectChange listeners with the new and old
 * object, and records the effect name for the new one.
 */
using UnityEngine;
using System;
using DataStructDef;

/// <summary>
/// 这个自定义选择要处理的事情如下：
/// 1,为NPC 怪 之类处理 特效
/// 2,处理选中对象，同时 call用户面板
/// </summary>
public class CustomSelection
{
    //需要解决的问题最严重的时选中后 界面联动 多次问题。 然后就是 可能会下函数多次后 调用 SetSelection
    public static CGameObject mSelectObj = null;

    /// <summary>
    /// Last candidate produced by SetSelection, passed to the panel together with mSelectObj.
    /// </summary>
    public static CGameObject findobj = null;

    public static UserDelegate mSelectChange = new UserDelegate();

    /// <summary>
    /// Effect name chosen for the current selection; used to remove that effect when the selection
    /// changes.
    /// </summary>
    private static string curSelectEffect = string.Empty;

    private static string mFriendEff = "E3000001";

    private static string mEnemyEff = "E3000002";

    /// <summary>
    /// 全局变化函数
    /// </summary>
    public static void Clear()
    {
        // Listeners are removed and the selection is reset without removing any effect from the
        // old object.
        mSelectObj = null;
        mSelectChange.ClearCalls();
        curSelectEffect = null;
    }

    private static void OnCallPlayerMainViewPanel(PanelLogic view, params object[] args)
    {
        if (view != null)
        {
            PlayerMainPanel pp = view as PlayerMainPanel;
            if (pp != null )
            {
                pp.OnSelectionThirdPlayer(findobj, mSelectObj);
            }
        }
    }

    /// <summary>
    /// 设置选择对象
    /// </summary>
    /// <param name="strIdent"></param>
    public static void SetSelection(string strIdent)
    {
        if (mSelectObj != null)
        {
            // Reselecting the ident the panel already shows does nothing while the panel exists.
            if (getSelectionIdent() == strIdent&&   UIManager.HasPanel<PlayerMainPanel>())
            {
                return;
            }
        }
        // The player's own ident leaves the current selection unchanged.
        if (Instance.Get<Galletro.Client.Logic.Game>().GetCore().IsPlayer(strIdent))
        {
            return;
        }
        findobj = null;
        if (!string.IsNullOrEmpty(strIdent))
        {
            findobj = ObjectManager.FindObject(strIdent);
            if (findobj != null)
            {
                //被攻击的才能显示第三人称头像
                if (findobj.CantBeAttack == false || findobj.Dead)
                {
                    findobj = null;
                }
                else
                {
                    CNpcObject npc = CNpcObject.CObjAsCNpc(findobj);
                    //功能npc 才可为第三人称
                    if (npc != null && CNpcObject.bBattleNpc(npc) == false
                        && npc.mNpcInfo.NpcType != 2
                        && npc.mNpcInfo.NpcType != 121
                        && npc.mNpcInfo.NpcType != 3 && npc.mNpcInfo.NpcType != 8)
                    {
                        findobj = null;
                    }
                }
            }
        }


        if (findobj != null)
        {
            if (UIManager.HasPanel<PlayerMainPanel>()== false )
            {
                UIManager.CreatePanel<PlayerMainPanel>();
            }
            UIManager.CallPanelFunc<PlayerMainPanel>(OnCallPlayerMainViewPanel);

            ChanageSelect(findobj);
        }
        else
        {
            ChanageSelect(null);
            if (UIManager.HasPanel<PlayerMainPanel>() )
            {
                UIManager.CallPanelFunc<PlayerMainPanel>(OnCallPlayerMainViewPanel_no_findobj);
            }
        }
    }

    public static void OnCallPlayerMainViewPanel_no_findobj(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
        PlayerMainPanel pp = view as PlayerMainPanel;
        if (pp != null )
        {
            pp.HidingThirdPlayerView();
        }
    }

    /// <summary>
    /// 执行具体选择
    /// </summary>
    /// <param name="selectObj"></param>
    private static void ChanageSelect(CGameObject selectObj)
    {
        if (mSelectObj != selectObj)
        {
            if (mSelectObj != null)
            {
                // Removal uses the effect name recorded when the old object was selected.
                EffectControl.RemoveEffectGo(mSelectObj,curSelectEffect, true);
            }
            try
            {
                // Listener exceptions are caught and logged, so the selection still updates.
                mSelectChange.ExecuteCalls(selectObj, mSelectObj);
            }
            catch (Exception ec)
            {
                LogSystem.Log("[CostomSelection]", ec);
            }

            mSelectObj = selectObj;

            if (mSelectObj != null)
            {
                curSelectEffect = GetEffectStr(mSelectObj);
                if (!string.IsNullOrEmpty(curSelectEffect))
                {
                  
                }
            }
        }
    }

    /// <summary>
    /// 获取特效，先要判定敌人
    /// </summary>
    /// <param name="SelectObj"></param>
    /// <returns></returns>
    private static string GetEffectStr(CGameObject SelectObj)
    {
          if (SelectObj == null)
        {
            return string.Empty;
        }
    
        MessageDefine.CampRela myRela = SkillDetermination.CheckIsEnemy(SelectObj);
        // Only NATION_BATTLE_ENEMY gets the enemy effect; every other relation gets the friend
        // effect.
        if (myRela == MessageDefine.CampRela.NATION_BATTLE_ENEMY)
        {
            return mEnemyEff;
        }
        else
        {
            return mFriendEff;
        }
    }

    public static string getSelectionIdent()
    {
        // Returns an empty string when the role has no player main panel.
        PlayerMainPanel playerPanel = ObjectManager.mRole.mPlayerMainPanel;
        if (playerPanel != null)
            return playerPanel.GetThirdPlayerSelecteIdent();
        return string.Empty;
    }
}
