/*
 * Shows one boss entry with its icon and one of three status objects, and forwards taps to the
 * shared static selectBossCallBack with its BossInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class BossItem : SubPanelLogic
{
    UGUISprite head;
    GameObject[] state;
    Button btn;
    public BossInfo info;
    public static Action<BossInfo,BossItem> selectBossCallBack;
    protected override void OnInit()
    {
        head = gameObject.FindChild<UGUISprite>("Image");
        // The array order maps state values to children: 0 shows Status02, 1 shows Status03 and 2
        // shows Status01.
        state= new GameObject[]
        {
            gameObject.FindChild("Status02"),gameObject.FindChild("Status03"),gameObject.FindChild("Status01"),
        };
        btn = gameObject.GetComponent<Button>();
        base.OnInit();
    }
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // args[0] must be a BossInfo, since the next line reads its template.
        info = args[0] as BossInfo;
        head.spriteName = info.tplBoss.IconPath;
        
        BindButton(btn, () =>
        {
            //如果模型加载还未完成不响应点击事件
            if (!BossPanel.modelLoadComplete)
                return;

            if (selectBossCallBack != null)
            {
                selectBossCallBack(info, this);
            }
        }, UIBase.ButtonAniType.shake, true, 0.8f);
        // Before a refresh window every item shows state 1, whatever state the server sent.
        if (BossPanel.beforeFreshOpen)
        {
            SetBossState(1);
        }
        else
        {
            SetBossState(info.state);
        }

    }

    void SetBossState(int state)
    {
        // All three objects are hidden first so only the chosen one stays active.
        for (int i = 0; i < 3; i++)
        {
            if (this.state[i] == null)
            {
                return;
            }

            this.state[i].SetActive(false);
        }
        this.state[state].SetActive(true);
    }
    protected override void OnClose()
    {
        base.OnClose();
    }
}
