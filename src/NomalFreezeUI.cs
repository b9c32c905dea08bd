/*
 * Counts a skill's cooldown down by Time.deltaTime on each timer tick, updating the label and the
 * mask fill; normal attacks show no cooldown.
 */
using System;
using UnityEngine;

public class NomalFreezeUI : FreezeUI
{
    private SkillInfo sInfo;

    #region 重载-部分

    protected override void FreezeInit()
    {
        sInfo = Instance.Get<SkillControl>().GetSkillInfo(mSkillID);
    }

    public override void StartFn(float fCD)
    {
        if (sInfo != null && sInfo.Type == SkillT.NormalAttack) return;

        base.StartFn(fCD);

        mfTotalCD = GetSkillTotalCD();

        mfCurCD = fCD;
        
        SetGoActive(label, true);
        SetMaskActive(true);
        SetGoEnabled(mboxcolider, false);

        //开启FUI组件
        SetEnable(true);
    }

    protected override void FreezeUpdate()
    {
        if (mfCurCD > 0)
        {
            mfCurCD -= Time.deltaTime;
            SetLabCD(mfCurCD);

            // Fill is elapsed time over total: a total of 10 with 2.5 left gives 0.75. A last tick
            // past zero yields 1 or more, which plays the finish effect before End.
            SetMaskFillAmount((mfTotalCD - mfCurCD) / mfTotalCD);
        }
        else
        {
            End();
        }
    }

    #endregion
}
